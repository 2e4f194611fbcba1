// Stand-in for the maker's app bootstrap (Torlavex.AppBase.TorlavexAppBase<TApp>,
// AppBootstrapOptions): creates the WPF application and the main window, keeps a single instance
// (a second launch hands its arguments to the first through a named pipe, then exits) and passes
// unhandled exceptions to OnException.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;

namespace Torlavex.AppBase
{
    public class AppBootstrapOptions
    {
        public string[] Args { get; set; }
        public bool IsSingleInstance { get; set; }
        public bool ShowStartupWindowBeforeMainWindow { get; set; }
    }

    public class StartupNextAppInstanceEventArgs : EventArgs
    {
        public StartupNextAppInstanceEventArgs(string[] args)
        {
            Args = args ?? new string[0];
        }

        public string[] Args { get; }
    }

    public class AppExceptionEventArgs : EventArgs
    {
        public AppExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public abstract class TorlavexAppBase<TApp> where TApp : Application, new()
    {
        private Mutex _instanceMutex;

        public string[] Args { get; private set; } = new string[0];

        public TApp App { get; private set; }

        public void Run(AppBootstrapOptions options)
        {
            Args = options?.Args ?? new string[0];
            if (options != null && options.IsSingleInstance)
            {
                var name = "Torlavex_" + (System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? typeof(TApp).FullName) + "_" + Environment.UserName;
                _instanceMutex = new Mutex(true, name, out bool createdNew);
                if (!createdNew)
                {
                    SendArgsToFirstInstance(name, Args);
                    return;
                }
                ListenForNextInstances(name);
            }

            App = new TApp();
            App.ShutdownMode = ShutdownMode.OnMainWindowClose;
            App.DispatcherUnhandledException += (s, e) =>
            {
                var args = new AppExceptionEventArgs(e.Exception);
                OnException(args);
                e.Handled = args.Handled;
            };
            AppDomain.CurrentDomain.UnhandledException += (s, e) => OnException(new AppExceptionEventArgs(e.ExceptionObject as Exception));
            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                var args = new AppExceptionEventArgs(e.Exception);
                OnException(args);
                if (args.Handled)
                {
                    e.SetObserved();
                }
            };
            App.Startup += async (s, e) =>
            {
                OnStartup(e);
                var startupWindow = CreateStartupWindow();
                if (startupWindow != null && options != null && options.ShowStartupWindowBeforeMainWindow)
                {
                    startupWindow.Show();
                }
                if (!await StartupWindowLoadingHandler())
                {
                    App.Shutdown();
                    return;
                }
                var mainWindow = CreateMainWindow();
                App.MainWindow = mainWindow;
                mainWindow?.Show();
                startupWindow?.Close();
            };
            App.Exit += (s, e) => OnExit(e);
            App.Run();
            _instanceMutex?.ReleaseMutex();
        }

        private static void SendArgsToFirstInstance(string name, string[] args)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", name, PipeDirection.Out))
                {
                    client.Connect(5000);
                    using (var writer = new StreamWriter(client))
                    {
                        writer.Write(JsonConvert.SerializeObject(args));
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is TimeoutException)
            {
            }
        }

        private void ListenForNextInstances(string name)
        {
            var thread = new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        using (var server = new NamedPipeServerStream(name, PipeDirection.In))
                        {
                            server.WaitForConnection();
                            using (var reader = new StreamReader(server))
                            {
                                var args = JsonConvert.DeserializeObject<string[]>(reader.ReadToEnd()) ?? new string[0];
                                App?.Dispatcher.BeginInvoke(new Action(() => OnStartupNextApp(new StartupNextAppInstanceEventArgs(args))));
                            }
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            })
            {
                IsBackground = true,
                Name = "TorlavexSingleInstance",
            };
            thread.Start();
        }

        protected virtual void OnStartup(StartupEventArgs e)
        {
        }

        /// <summary>A second launch passed its arguments to this running instance, which comes to the front.</summary>
        protected virtual void OnStartupNextApp(StartupNextAppInstanceEventArgs e)
        {
            var main = App?.MainWindow;
            if (main != null)
            {
                main.Show();
                if (main.WindowState == WindowState.Minimized)
                {
                    main.WindowState = WindowState.Normal;
                }
                main.Activate();
            }
        }

        protected virtual Window CreateStartupWindow()
        {
            return null;
        }

        protected virtual Task<bool> StartupWindowLoadingHandler()
        {
            return Task.FromResult(true);
        }

        protected abstract Window CreateMainWindow();

        protected virtual void OnExit(ExitEventArgs e)
        {
        }

        protected virtual void OnException(AppExceptionEventArgs e)
        {
        }
    }
}
