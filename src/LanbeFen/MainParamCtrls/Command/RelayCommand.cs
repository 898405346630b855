/*
 * Adapts an action delegate and an optional predicate to WPF's ICommand, so view models can expose
 * operations to bindings.
 */
using System;
using System.Windows.Input;

namespace LanbeFen.MainParamCtrls.Command
{
    public class RelayCommand : ICommand
    {
        private Action<object> m_excute;
        private Predicate<object> m_canExcute;
        /// <summary>
        /// Forwards to CommandManager.RequerySuggested, so bound controls re-query CanExecute
        /// through the command manager.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }

            remove { CommandManager.RequerySuggested -= value; }

        }

        public RelayCommand(Action<object> excute)
        {
            this.m_excute = excute;
        }
        public RelayCommand(Action<object> excute, Predicate<object> canExcute)
        {
            this.m_excute = excute;
            this.m_canExcute = canExcute;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate, as from the one-argument constructor, the command is always
            // executable.
            if (this.m_canExcute == null)
                return true;

            return this.m_canExcute(parameter);
        }

        public void Execute(object parameter)
        {
            // The predicate is not consulted here; the action runs unconditionally.
            this.m_excute(parameter);
        }
    }
}
