using System;
using System.Windows.Input;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>Implements <see cref="ICommand"/>.</summary>
    /// <typeparam name="T"> The type of the command parameter. When the type is object, then all commands can be relayed. </typeparam>
    /// <auf-doku ref="https://stackoverflow.com/a/29483627"/>
    public class RelayCommand<T> : ICommand
    {
        #region Private members

        /// <summary>Holds a delegate that will be invoked when the command is executed.</summary>
        private readonly Action<T> _action;

        /// <summary>Holds a delegate that performs the actual checks.</summary>
        private readonly Func<T, bool> _canExecuteFunc;

        #endregion // Private members

        #region Constructor

        /// <summary>Creates a new relay command.</summary>
        /// <param name="action"> Method to be executed by the command. Given parameter can be null. </param>
        /// <param name="canExecuteFunc"> Execution status logic. </param>
        public RelayCommand(Action<T> action, Func<T, bool> canExecuteFunc)
        {
            // A null action is rejected here, while a null canExecuteFunc is allowed.
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            _action = action;
            // With a null check function, CanExecute is always true. Both CanExecute and Execute
            // cast the parameter to T, so a null parameter with a value-type T throws
            // NullReferenceException.
            _canExecuteFunc = canExecuteFunc;
        }

        /// <summary>Creates a new relay command.</summary>
        /// <param name="action"> Method to be executed by the command. Given parameter can be null. </param>
        public RelayCommand(Action<T> action)
       : this(action, null)
        {
        }

        #endregion // Constructor

        #region ICommand

        ///<summary>Defines the method that determines whether the command can execute in its current state.</summary>
        ///<param name="parameter"> Data used by the command. If the command does not require data to be passed, this object can be set to null. </param>
        public bool CanExecute(object parameter) => _canExecuteFunc == null || _canExecuteFunc((T)parameter);

        /// <summary>Defines the method to be called when the command is invoked.</summary>
        /// <param name="parameter"> Data used by the command. If the command does not require data to be passed, this object can be set to null. </param>
        public void Execute(object parameter) => _action((T)parameter);

        ///<summary>Occurs when changes occur that affect whether or not the command should execute.</summary>
        public event EventHandler CanExecuteChanged
        {
            // WPF raises RequerySuggested on input and focus changes, and this class never raises
            // it itself. CommandManager.InvalidateRequerySuggested forces a recheck.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        #endregion // ICommand
    }

    /// <summary>Implements <see cref="ICommand"/>.</summary>
    /// <auf-doku ref="https://stackoverflow.com/a/29483627"/>
    public class RelayCommand : RelayCommand<object>
    {
        /// <summary>Creates a new relay command.</summary>
        /// <param name="action"> Method to be executed by the command. </param>
        /// <param name="canExecuteFunc"> Execution status logic. </param>
        public RelayCommand(Action action, Func<bool> canExecuteFunc)
            : base(
                unused => action(),
                canExecuteFunc != null ? (Func<object, bool>)(unused => canExecuteFunc()) : null)
        {
        }

        /// <summary>Creates a new relay command.</summary>
        /// <param name="action"> Method to be executed by the command. </param>
        public RelayCommand(Action action)
            : this(action, null)
        {
        }
    }
}
