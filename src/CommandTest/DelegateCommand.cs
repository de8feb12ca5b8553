/*
 * Wraps a parameterless action and an optional predicate as an ICommand for data binding.
 * CanExecute and Execute both ignore the command parameter.
 */
using System;
using System.Windows.Input;

namespace FenbeTec
{
    public class DelegateCommand: ICommand
    {
        private Action command;
        private Func<bool> canExecuteCommand;

        public Action Command { get { return command; } }

        public DelegateCommand(Action cmd, Func<bool> canexecute)
        {
            canExecuteCommand = canexecute;
            command = cmd;
        }

        public DelegateCommand(Action cmd)
        {
            command = cmd;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate, as with the one-argument constructor, the command always reports
            // that it can run.
            return canExecuteCommand == null || canExecuteCommand();
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A null action makes Execute do nothing instead of throwing.
            if (command != null)
                command();
        }
    }
}
