// Working replacement for the input framework's threaded window: runs a window (e.g. a splash screen)
// on its own UI thread so it stays responsive while the main thread is busy.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace InputFramework.MultiUserControls.Dialogs
{
    public class ThreadedWindowHandle<T> : IDisposable where T : Window
    {
        private Dispatcher _dispatcher;

        /// <summary>
        /// The window; use it only inside <see cref="ExecuteOnCurrentWindowThread"/>.
        /// </summary>
        public T CurrentWindow { get; private set; }

        /// <summary>
        /// Starts a UI thread that creates the window with <paramref name="createWindow"/> and shows it.
        /// Returns when the window is shown if <paramref name="waitUntilShown"/>, else when the thread is ready.
        /// Actions passed to <see cref="ExecuteOnCurrentWindowThread"/> run after the window is shown.
        /// </summary>
        public void Create(Func<T> createWindow, bool waitUntilShown)
        {
            using (var ready = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    if (!waitUntilShown)
                    {
                        ready.Set();
                    }
                    CurrentWindow = createWindow();
                    CurrentWindow.Closed += (s, e) => _dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    CurrentWindow.Show();
                    if (waitUntilShown)
                    {
                        ready.Set();
                    }
                    Dispatcher.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                ready.Wait();
            }
        }

        /// <summary>
        /// Queues the action on the window's thread; does nothing once the window has closed.
        /// </summary>
        public void ExecuteOnCurrentWindowThread(Action action)
        {
            _dispatcher?.BeginInvoke(action);
        }

        public void Activate()
        {
            ExecuteOnCurrentWindowThread(() => CurrentWindow.Activate());
        }

        /// <summary>
        /// Closes the window, which ends its thread.
        /// </summary>
        public void Dispose()
        {
            ExecuteOnCurrentWindowThread(() => CurrentWindow.Close());
        }
    }
}
