using System.ComponentModel;

namespace syroto.Garlador.Display.UserControls.Sonderinformation
{
	//*****************************************************************************************
	/// <summary>
	/// Eine Sondermeldung
	/// </summary>
	//*****************************************************************************************
	public class SpecialInfoData : INotifyPropertyChanged
	{
		#region Enumerations
		//-----------------------------------------------------------------------------------------
		/// <summary>
		/// Typ der Meldung, definiert das anzuzeigende Icon
		/// </summary>
		public enum IconType
		{
			/// <summary>
			/// NONE is the first member and so the value 0; a default IconType, or an unset field,
			/// means no icon.
			/// </summary>
			NONE,
			INFO,
			WARNING,
			ERROR,
		}
		#endregion

		#region Fields
		private string header;
		private string message;
		private IconType icon;
		#endregion

		#region Initialization / Dispose
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Konstruktor. Setzt alle Eigenschaften mit NULL/NONE vor
		/// </summary>
		//---------------------------------------------------------------------------------
		public SpecialInfoData()
		{
			// The fields already hold null and NONE, so these setters find no change and raise no
			// PropertyChanged.
			this.Header = null;
			this.Message = null;
			this.Icon = IconType.NONE;
		}
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="header">Header/Überschrift der Sondermeldung</param>
		/// <param name="message">Text der Sondermeldung</param>
		//---------------------------------------------------------------------------------
		public SpecialInfoData(string header, string message)
		{
			this.Header = header;
			this.Message = message;
			// Messages built with only header and text carry NONE as their icon.
			this.Icon = IconType.NONE;
		}
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="header">Header/Überschrift der Sondermeldung</param>
		/// <param name="message">Text der Sondermeldung</param>
		/// <param name="icontype">Typ des Icons, das bei dieser Meldung dargestellt werden wird</param>
		//---------------------------------------------------------------------------------
		public SpecialInfoData(string header, string message, IconType icontype)
		{
			this.Header = header;
			this.Message = message;
			this.Icon = icontype;
		}
		#endregion

		#region Properties
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Header/Überschrift der Sondermeldung
		/// </summary>
		//---------------------------------------------------------------------------------
		public string Header
		{
			get
			{
				return header;
			}
			set
			{
				// String != compares by content, so assigning an equal text, or null over null,
				// raises no notification.
				if (value != header)
				{
					header = value;
					// The name passed must match the property name exactly, or bound views will
					// not refresh.
					Notify("Header");
				}
			}
		}
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Text der Sondermeldung
		/// </summary>
		//---------------------------------------------------------------------------------
		public string Message
		{
			get
			{
				return message;
			}
			set
			{
				if (value != message)
				{
					message = value;
					Notify("Message");
				}
			}
		}
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Typ des Icons, das bei dieser Meldung dargestellt wird
		/// </summary>
		//---------------------------------------------------------------------------------
		public IconType Icon
		{
			get
			{
				return icon;
			}
			set
			{
				// Reassigning the current icon raises no Icon notification.
				if(value != icon)
				{
					icon = value;
					Notify("Icon");
				}
			}
		}
		#endregion

		#region Notify-of-change
		//*********************************************************************************
		/// <summary>
		/// Implementiert das Interface INotifyPropertyChanged.
		/// </summary>
		//*********************************************************************************
		public event PropertyChangedEventHandler PropertyChanged;
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Benachrichtigungsmethode, die dafür sorgt, dass die anzuzeigenden Werte
		/// (Labels) aktualisiert werden.
		/// </summary>
		/// <param name="propertyName">Name der zu ändernden Eigenschaft</param>
		//---------------------------------------------------------------------------------
		protected void Notify(string propertyName)
		{
			// PropertyChanged is null while nobody subscribes; the check keeps Notify from
			// throwing a NullReferenceException then.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
