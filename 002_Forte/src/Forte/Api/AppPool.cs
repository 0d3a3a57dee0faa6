/*
 * Keeps a pool of ForteApp instances that are all initialized and logged on with one shared
 * credential, and runs actions on whichever instance is free. Initialize must fill the pool before
 * InvokeAction can run anything. InvokeAction polls GetAndLockInstance until it gets a locked
 * instance, then passes the delegate to it. ReinitBlockedInstances looks at instances silent for
 * over a minute and cleans up and rebuilds those that seem stuck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Worm;

namespace Forte.Api
{
    public sealed class AppPool
    {
        private readonly Credential _credential;
        /// <summary>
        /// Order in this list decides which free instance is picked first; ordinal numbers start at
        /// 1.
        /// </summary>
        internal readonly List<ForteApp> Instances = new List<ForteApp>();

        public AppPool(Credential credential)
        {
            _credential = credential;
        }

        public Result Initialize(int instancesCount)
        {
            var result = new Result();
            for (var i = 0; i < instancesCount; i++)
            {
                var app = new ForteApp(i + 1);
                // Added before initialization, so an instance stays in the pool even when
                // initialization or logon fails.
                Instances.Add(app);
                var r = InitializeInstance(ref app);
                if (r.Fail) result.AddError($"Błąd przy tworzeniu instancji Handlu nr:{app.OrdinalNo} {r}");
            }
            return result;
        }

        private Result InitializeInstance(ref ForteApp app)
        {
            var r = app.Initialize();
            // Logon is attempted only after a successful Initialize, so the first failing result
            // is what gets returned.
            if (r.Succeed) r = app.LogOn(_credential);
            return r;
        }

        public void Cleanup()
        {
            foreach (var instance in Instances) instance.Cleanup();
        }

        public int ReinitBlockedInstances(Result result)
        {
            // The count returned is the number of candidates found here, not the number actually
            // rebuilt.
            var blocked = Instances.Where(i => i.LastRespondMinutes > 1).ToArray();
            // Because of short-circuiting, Lock and Ping(500) run only when IsNotResponding
            // returns false.
            foreach (var blockedApp in blocked)
                if (blockedApp.IsNotResponding() || (blockedApp.Lock() && !blockedApp.Ping(500)))
                {
                    var app = blockedApp;
                    Factory.SetProgress(p => p.Info = $"Znaleziona zablokowną instancje Handlu nr: {app.OrdinalNo}");
                    app.Cleanup();
                    var r = InitializeInstance(ref app);
                    if (r.Fail) result.AddError($"Błąd przy tworzeniu instancji Handlu nr:{app.OrdinalNo} {r}");
                }
            return blocked.Length;
        }

        /// <summary>
        /// Synchronized keeps two threads from choosing the same free instance between the search
        /// and the Lock call.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal ForteApp GetAndLockInstance()
        {
            var instance = Instances.FirstOrDefault(x => !x.IsLock);
            // Returns null when no instance is free or when Lock fails, and callers retry in that
            // case.
            return instance != null && !instance.Lock() ? null : instance;
        }

        public Result InvokeAction(ActionDelegate action)
        {
            var result = new Result();
            // Without this check an empty pool would leave the wait loop below spinning forever.
            if (Instances.Count <= 0) return result.AddError("Brak otwartych instancji Handlu.");

            var instance = GetAndLockInstance();
            // There is no timeout, so this keeps waiting in 10 ms steps for as long as every
            // instance stays locked.
            while (instance == null)
            {
                Thread.Sleep(10);
                instance = GetAndLockInstance();
            }

            result += instance.InvokeAction(action);
            return result;
        }
    }
}
