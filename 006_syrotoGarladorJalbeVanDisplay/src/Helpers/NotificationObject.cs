using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace syroto.Garlador.JalbeVan.Display.Helpers
{
	/// <summary>
	/// Base for view models: raises PropertyChanged with the name taken from a property expression.
	/// </summary>
	public abstract class NotificationObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called as RaisePropertyChanged(() => Property), so a renamed property can't leave a stale name behind.
		/// </summary>
		protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(((MemberExpression)propertyExpression.Body).Member.Name));
		}
	}
}
