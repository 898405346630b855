using System;
using System.Windows.Input;

namespace LanbeFen.MainParamCtrls.Command
{
    /// <summary>
    /// Routes execution and its enable check through delegates, so the bound view model decides
    /// both.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private Action<object> m_excute;
        private Predicate<object> m_canExcute;
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// WPF reads only CanExecuteChanged; this separately spelled event forwards to
        /// CommandManager.RequerySuggested, so re-query goes through the command manager.
        /// </summary>
        public event EventHandler CanExcuteChanged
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
            // With no predicate given, the command is always enabled.
            if (this.m_canExcute == null)
                return true;

            return this.m_canExcute(parameter);
        }

        public void Execute(object parameter)
        {
            this.m_excute(parameter);
        }
    }
}
