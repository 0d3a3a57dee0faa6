/*
 * Starts one instance of an external program over COM, logs it on to a database and runs work
 * through its factory, while tracking whether the instance is busy and still answering. Initialize
 * comes first, then LogOn, which sets the application object that CFactory and OpenDocument read.
 * _isLock marks the instance busy: Lock takes it for a caller, while Ping and InvokeAction set it
 * for their own duration and clear it when they end. Both of those also lock on the factory and
 * refresh _lastRespondingTime when answered, which IsNotResponding checks. Cleanup drops the COM
 * objects and kills the process found at start-up.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Worm;

namespace Forte.Api
{
    public sealed class ForteApp
    {
        private const string AppIniName = "HMF.AppIni";
        private const string AppProcessName = "AMHMSQL";

        private DateTime _startTime;
        private bool _isLock;
        private dynamic _appInitializer;
        internal dynamic _application;
        private CFactory _cFactory;
        public bool IsLogged;
        internal int? ProcessId;
        internal DateTime _lastRespondingTime;

        public ForteApp(int ordinalNo = 1) => OrdinalNo = ordinalNo;

        /// <summary>
        /// Created from the application's factory on first use and cached, so it needs a successful
        /// LogOn first.
        /// </summary>
        public CFactory CFactory => _cFactory ?? (_cFactory = new CFactory(_application.PropertyAp("HFactory")));

        public int OrdinalNo { get; }
        public double LastRespondMinutes => (DateTime.Now - _lastRespondingTime).TotalMinutes;
        public bool IsLock => _isLock;

        public Result Initialize()
        {
            Factory.SetProgress(p => p.Info = $"Tworzenie instancji programu Handel nr:{OrdinalNo}");
            Result result = new Result();
            Type initIniType = Type.GetTypeFromProgID(AppIniName);
            if (initIniType != null)
            {
                // Taken before the instance is created so GetProcessId can pick only processes
                // started after this moment.
                _startTime = DateTime.Now;
                _appInitializer = Activator.CreateInstance(initIniType);
                ProcessId = GetProcessId();
                _appInitializer.Visible = true;
            }
            else result.AddError("Nie udało się pobrać typu HMF.AppIni");
            return result;
        }

        private int GetProcessId()
        {
            // Of processes with that name, takes the earliest one started after _startTime, or 0
            // if none. For example, with one already running and one started by this call, only
            // the new one qualifies.
            var process = Process.GetProcessesByName(AppProcessName).OrderBy(p => p.StartTime).FirstOrDefault(p => p.StartTime > _startTime);
            return process?.Id ?? 0;
        }

        public Result LogOn(string server, string database, string user, string password)
        {
            Result result = new Result();
            Factory.SetProgress(p => p.Info = $"Logowanie się do firmy '{database}'");
            _appInitializer.OpenFirm(false, $"SERVER={server};DATABASE={database};", user, password);
            _application = _appInitializer.GetApplication;
            if (_application == null)
                result.AddError($"Otwarcie firmy '{database}' nie powiodło się.");
            else
            {
                string logOnSuccess = $"Firma '{database}' została pomyślnie otwarta.";
                result.AddInfo(logOnSuccess);
                Factory.SetProgress(p => p.Info = logOnSuccess);
                IsLogged = true;
                // Starts the response clock, so IsNotResponding measures from logon until the
                // first ping or action.
                _lastRespondingTime = DateTime.Now;
            }
            return result;
        }

        public void Cleanup()
        {
            Factory.SetProgress(p => p.Info = $"Zamykanie Handlu nr: {OrdinalNo}");
            _application = null;
            _appInitializer = null;
            _isLock = false;
            TryKill();
        }

        private void TryKill()
        {
            if (ProcessId != null)
            {
                try
                {
                    // An ArgumentException here means no process has that id any more, so there is
                    // nothing to kill.
                    Process p = Process.GetProcessById(ProcessId.Value);
                    p.Kill();
                    p.WaitForExit();
                }
                catch (ArgumentException)
                {
                }
            }
        }

        public Result LogOn(Credential credential) => LogOn(credential.Server, credential.Database, credential.HmUser, credential.HmPassword);
        /// <summary>
        /// True only while busy with the last answer over five minutes old; an idle instance never
        /// counts as hung, however long it waits.
        /// </summary>
        public bool IsNotResponding() => IsLock && LastRespondMinutes > 5;

        /// <summary>
        /// Synchronized locks on this instance, so two callers cannot both see the flag clear and
        /// both take it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool Lock()
        {
            if (IsLock) return false;
            _isLock = true;
            return true;
        }

        public bool Ping(int timeout)
        {
            try
            {
                _isLock = true;
                // Shares the factory lock with InvokeAction, so a ping waits for a running action
                // and vice versa.
                lock (CFactory)
                {
                    bool responded = false;
                    Thread thread = new Thread(f =>
                    {
                        try
                        {
                            ((CFactory)f).Ping();
                            _lastRespondingTime = DateTime.Now;
                            responded = true;
                        }
                        catch (ThreadAbortException)
                        {
                            Thread.ResetAbort();
                        }
                        catch (Exception)
                        {
                            // A ping that throws (the program died, RPC failed) is no answer, and
                            // must not end the process as an unhandled exception.
                        }
                    }) { IsBackground = true };
                    thread.Start(CFactory);
                    // Join waits up to timeout milliseconds; a ping that finished but threw leaves
                    // responded false.
                    if (thread.Join(timeout))
                    {
                        return responded;
                    }
                    // A thread cannot be aborted on this runtime: the hung one is left behind, as a background
                    // thread that does not keep the process alive.
                    return false;
                }
            }
            finally
            {
                _isLock = false;
            }
        }

        public Result InvokeAction(ActionDelegate action)
        {
            Result r = new Result();
            try
            {
                _isLock = true;
                lock (CFactory)
                {
                    // The action's Result is merged into r; if it throws, the exception becomes an
                    // error in r and _lastRespondingTime is left as it was.
                    r += action.Invoke(CFactory);
                }
                _lastRespondingTime = DateTime.Now;
            }
            catch (Exception e)
            {
                r.AddError(e);
            }
            finally
            {
                _isLock = false;
            }
            return r;
        }

        public void Unlock()
        {
            if (IsLock)
                _isLock = false;
        }

        public SbcDocumnent OpenDocument(string path)
        {
            return new SbcDocumnent(_application.Documents.OpenDocument(path));
        }
    }
}
