/*
 * ICommand that hands execution and its availability check to delegates supplied by the caller. An
 * optional catch mode reports exceptions from either delegate in a message box instead of letting
 * them propagate.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Core.GUI
{
    public class RelayCommand: ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        /// <summary>
        /// Shared by all instances in catch mode. A Yes/No prompt comes first, and Yes then shows
        /// the full exception text.
        /// </summary>
        static private string _exceptionMessageText = "An unexpected error occured. The application will try to continue, but might crash at a later stage. Please restart the application soon.\n\nDo you want to open a detailed error report?";
        static private string _exceptionMessageCaption = "Core: Unexpected error";
        private bool _catchExceptions;

        public RelayCommand(Action<object> execute, bool catchExceptions = false)
            : this(execute, null, catchExceptions)
        {
        }
        public RelayCommand(Action<object> execute, Predicate<object> canExecute, bool catchExceptions = false)
        {
            // execute is required, while canExecute may be null.
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
            _catchExceptions = catchExceptions;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // In catch mode, a throwing check is reported and then disables the command by
            // returning false.
            if (_catchExceptions) {
                try {
                    return InternalCanExecute(parameter);
                } catch (Exception e) {
                    if (MessageBox.Show(_exceptionMessageText, _exceptionMessageCaption, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes) {
                        MessageBox.Show(e.ToString(), _exceptionMessageCaption);
                    }
                    return false;
                }
            } else {
                return InternalCanExecute(parameter);
            }

        }
        /// <summary>
        /// Forwarded to CommandManager.RequerySuggested, so WPF decides when to re-evaluate
        /// CanExecute; this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        public void Execute(object parameter)
        {
            if (_catchExceptions) {
                try {
                    InternalExecute(parameter);
                } catch (Exception e) {
                    // Unlike CanExecute, a failed execution returns normally after the prompt, so
                    // the caller cannot tell that it failed.
                    if (MessageBox.Show(_exceptionMessageText, _exceptionMessageCaption, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes) {
                        MessageBox.Show(e.ToString(), _exceptionMessageCaption);
                    }
                }
            } else {
                InternalExecute(parameter);
            }

        }

        private bool InternalCanExecute(object parameter)
        {
            // A null predicate means the command is always available.
            return _canExecute == null || _canExecute(parameter);
        }

        private void InternalExecute(object parameter)
        {
            _execute(parameter);
        }
    }
}
