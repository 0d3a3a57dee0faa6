/*
 * Shows a wait window on its own background STA thread while long operations run. Begin and End
 * calls, or a LongOperation in a using block, change a shared static nesting counter. The first
 * Begin starts the thread, which shows a wait cursor and waits Timeout. It then creates the window
 * and polls the counter every 100 ms, hiding the window during interactions, until the counter
 * reaches zero. All state is static, so one window serves every caller.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using Worm.Core;

namespace Worm.Ui.Wpf.Forms
{
    public sealed partial class WaitWindow :DXWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Nesting depth of open operations; the window thread keeps running while it is above
        /// zero.
        /// </summary>
        private static int               _operationCounter;
        private static WaitWindow        _waitWindow;
        private static bool              _allowCancelStatic;
        private static Thread            _thread;
        /// <summary>
        /// Delay before the window appears, so operations shorter than this show only the wait
        /// cursor.
        /// </summary>
        public static  TimeSpan          Timeout        = TimeSpan.FromSeconds(0.5);
        private static bool              _interaction;
        private        bool              _allowCancel;
        public WaitWindow(bool allowCancel )
        {
            InitializeComponent();
            AllowCancel = allowCancel;
        }
        /// <summary>
        /// Created on first access and stored in Factory.Progress, so later calls return the same
        /// instance.
        /// </summary>
        public static IProgress Progress => Factory.Progress??(Factory.Progress = new Progress());

        public bool AllowCancel
        {
            get => _allowCancel;
            set
            {
                _allowCancel = value;
                OnPropertyChanged();
            }
        }

        

        public static void BeginLongOperation(string     message,bool allowCancel=false)
        {
            
            // Only the outermost call sets the cancel option and starts the thread; Begin followed
            // by Begin gives counter 2 and one thread.
            if (_operationCounter++ == 0)
            {
                _allowCancelStatic = allowCancel;
                Progress.Info   = message;
                
                // While a previous thread is still set, no second thread is started.
                if ( _thread == null )
                {
                    _thread                          =  new Thread(ShowWaitWindow){IsBackground = true,Priority = ThreadPriority.Lowest};
                    _thread.SetApartmentState(ApartmentState.STA);
                    _thread.Start();
                }
            }
            else
            {
                // Nested calls only update the existing window's cancel option and the message.
                if ( _waitWindow != null )
                  _waitWindow.AllowCancel = allowCancel;
                Progress.Info  = message;
            }
        }

        public sealed class LongOperation:IDisposable
        {
            public LongOperation(string message, bool allowCancel = false)
            {
                BeginLongOperation(message,allowCancel);
            }

            public void Dispose()
            {
                 EndLongOperation();
            }
        }
        /// <summary>
        /// Keeps the counter from going below zero; the window thread sees zero on its next poll.
        /// </summary>
        public static void EndLongOperation()
        {
            if (_operationCounter == 0 )
                return;
            _operationCounter--;
        }

        public static void BeginInteraction()
        {
            _interaction = true;
        }

        public static void EndInteraction()
        {
            _interaction = false;
        }
        public static void ResetLongOperations()
        {
            EndLongOperation();
            _operationCounter = 0;
        }

        private static void ShowWaitWindow()
        {
            // The window is shown only if an operation is still open when the thread starts.
            if (_operationCounter > 0)
            {
                WaitCursor();
                Thread.Sleep(Timeout);
                // Operations that finished during the delay never create the window.
                if (_operationCounter != 0 )
                {
                    if (_waitWindow == null)
                        _waitWindow                          = new WaitWindow(_allowCancelStatic);
                    while (_operationCounter > 0)
                    {
                        // BeginInteraction hides the window and restores the cursor;
                        // EndInteraction makes them return on the next poll.
                        if (_interaction && _waitWindow.IsVisible)
                        {
                            _waitWindow.Hide();
                            RestoreCursor();
                        }
                        else if ( !_interaction && !_waitWindow.IsVisible)
                        {
                            WaitCursor();
                            _waitWindow.Show();
                        }

                        // Pumps messages for the window on this thread, which runs no dispatcher
                        // loop of its own.
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(100);
                    }

                    _waitWindow.Close();
                    _waitWindow = null;
                }
            }
            // Clears the shared state so the next outermost BeginLongOperation starts a fresh
            // thread with no pending cancel.
            _waitWindow?.Close();
            _thread = null;
            _interaction = false;
            RestoreCursor();
            Progress.Cancel = false;
        }

        private static void WaitCursor()
        {
            SetCursor(Cursors.Wait);
        }

        private static void RestoreCursor()
        {
            SetCursor(null);
        }

        private static void SetCursor(Cursor cursor )
        {
            // The cursor is set through the host window's dispatcher when one exists, because this
            // method is called from the wait thread.
            if ( WindowHost.Instance != null )
                WindowHost.Instance.Dispatcher.BeginInvoke(
                    new Action(() => { Mouse.OverrideCursor = cursor; }), DispatcherPriority.Send);
            else
                Mouse.OverrideCursor = cursor;
        }

        /// <summary>
        /// A close request is cancelled and instead ends one operation level, so the polling loop
        /// finishes once the counter reaches zero.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            EndLongOperation();
            e.Cancel = true;
        }

        public static void SetMessage(string text)
        {
            Progress.Info = text;
        }
        
        private void BreakButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Nothing is stopped here; the request is only flagged through Progress for the
            // running operation to read.
            Progress.Cancel = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

       
    }
}
