/*
 * Adapts a parameterless action and an optional predicate to WPF's ICommand. The command parameter
 * is ignored, a missing predicate means the command can always execute, and CanExecuteChanged is
 * forwarded to CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace syroto.Garlador.JalbeVan.Display.Helpers
{
	public class DelegateCommand : ICommand
	{
		private readonly Action _command;
		private readonly Func<bool> _canExecute;

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public DelegateCommand(Action command, Func<bool> canExecute = null)
		{
			if (command == null)
				throw new ArgumentNullException();

			_canExecute = canExecute;
			_command = command;
		}

		public void Execute(object parameter)
		{
			_command();
		}

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute();
		}
	}
}
