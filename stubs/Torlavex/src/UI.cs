// Stand-in for the maker's UI library (Torlavex.UI, Torlavex.UI.Mvvm): view model base class,
// commands and small UI helpers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Torlavex.UI.Mvvm
{
    public class UICommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public UICommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public void Execute(object parameter) => _execute?.Invoke();
    }

    public class UICommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public UICommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(Cast(parameter));

        public void Execute(object parameter) => _execute?.Invoke(Cast(parameter));

        private static T Cast(object parameter)
        {
            if (parameter == null)
            {
                return default;
            }
            if (parameter is T value)
            {
                return value;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.Parse(type, parameter.ToString()) : Convert.ChangeType(parameter, type));
        }
    }

    public class UIVm : INotifyPropertyChanged
    {
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsInDesignMode => UIEx.IsInDesignMode();

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void OnPropertiesChanged(params string[] propertyNames)
        {
            foreach (var name in propertyNames)
            {
                OnPropertyChanged(name);
            }
        }

        /// <summary>Sets the field and raises PropertyChanged; false when the value is unchanged.</summary>
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetValue(ref field, value, null, propertyName);
        }

        /// <summary>As SetValue, then calls onChanged(newValue, oldValue).</summary>
        protected bool SetValue<T>(ref T field, T value, Action<T, T> onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            var oldValue = field;
            field = value;
            OnPropertyChanged(propertyName);
            onChanged?.Invoke(value, oldValue);
            return true;
        }

        /// <summary>One command per property (and handler), created on first use.</summary>
        protected ICommand EnsureCommand(Action execute, [CallerMemberName] string name = null)
        {
            return Ensure(name + "|" + execute?.Method, () => new UICommand(execute));
        }

        protected ICommand EnsureCommand<T>(Action<T> execute, [CallerMemberName] string name = null)
        {
            return Ensure(name + "|" + execute?.Method, () => new UICommand<T>(execute));
        }

        private ICommand Ensure(string key, Func<ICommand> create)
        {
            lock (_commands)
            {
                if (!_commands.TryGetValue(key, out var command))
                {
                    _commands[key] = command = create();
                }
                return command;
            }
        }

        // The view models name RelayCommand without importing another command library; where a file
        // also imports MvvmLight's commands, these nested ones are found first and avoid ambiguity.
        public class RelayCommand : UICommand
        {
            public RelayCommand(Action execute, Func<bool> canExecute = null) : base(execute, canExecute)
            {
            }
        }

        public class RelayCommand<T> : UICommand<T>
        {
            public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null) : base(execute, canExecute)
            {
            }
        }

        public class AsyncRelayCommand : UICommand
        {
            public AsyncRelayCommand(Func<Task> execute) : base(async () => await execute())
            {
            }
        }
    }
}

namespace Torlavex.UI
{
    public static class UIEx
    {
        internal static bool IsInDesignMode()
        {
            return DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject());
        }

        /// <summary>Runs the action on the UI thread (at once when already there or with no app).</summary>
        public static void RunOnUI(Action action)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        public static Task RunOnUI(Func<Task> action)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                return action();
            }
            return dispatcher.Invoke(action);
        }

        /// <summary>The app's string resource with this key, else defaultValue, else the key.</summary>
        public static string GetAppString(string key, string defaultValue = null)
        {
            return System.Windows.Application.Current?.TryFindResource(key) as string ?? defaultValue ?? key;
        }
    }

    public class UIThemeParameters
    {
        public double CaptionHeight { get; set; } = 32;
    }

    public class UITheme
    {
        public static UITheme Current { get; } = new UITheme();

        public UIThemeParameters Parameters { get; } = new UIThemeParameters();
    }

    public static class UIDialog
    {
        // Kept as object so the class loads where WPF is missing.
        private static object _defaultParentWindow;

        public static System.Windows.Window DefaultParentWindow
        {
            get => _defaultParentWindow as System.Windows.Window;
            set => _defaultParentWindow = value;
        }
    }
}
