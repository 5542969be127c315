/*
 * Holds what a view binds to for showing special messages: a list of SpecialInfoData items and
 * three timing values. Each integer setter first clamps its value into a fixed range, then stores
 * it and raises PropertyChanged with the property's name only if the clamped value differs from
 * the stored one. The constructor assigns the collection and defaults through these setters, so
 * the same clamping applies to them; no handler can be attached yet, so construction raises no
 * events.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace syroto.Garlador.Display.UserControls.Sonderinformation
{
	//*****************************************************************************************
	/// <summary>
	/// Datenkontext für die Sonderinformation
	/// </summary>
	//*****************************************************************************************
	public class SpecialInfoViewModel : INotifyPropertyChanged
	{
		#region Fields
		/// <summary>
		/// The three int fields are written only by their setters, after clamping, so they always
		/// lie inside the setters' ranges.
		/// </summary>
		private int messageMinSeconds;
		private int messageMaxSeconds;
		private int charsPerSecond;
		private ObservableCollection<SpecialInfoData> specialInfos;
		#endregion

		#region Initialization / Dispose
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Konstruktor. Initialisiert die ChaersPerSecond auf 10
		/// </summary>
		//---------------------------------------------------------------------------------
		public SpecialInfoViewModel()
		{
			this.SpecialInfos = new ObservableCollection<SpecialInfoData>();

			this.CharsPerSecond = 10;
			this.MessageMinSeconds = 5;
			this.MessageMaxSeconds = 120;
		}
		#endregion

		#region Properties
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Mindestanzeigezeit der Sondermeldung
		/// </summary>
		//---------------------------------------------------------------------------------
		public int MessageMinSeconds
		{
			get
			{
				return this.messageMinSeconds;
			}
			set
			{
				// Below 1 becomes 1 and above 60 becomes 60, so setting 0 stores 1 and setting 90
				// stores 60; this is clamped on its own, without looking at MessageMaxSeconds.
				if (value < 1)
				{
					value = 1;
				}
				if (value > 60)
				{
					value = 60;
				}

				// The check uses the clamped value, so setting 90 while 60 is stored changes
				// nothing and raises no event.
				if (value != this.messageMinSeconds)
				{
					this.messageMinSeconds = value;
					Notify("MessageMinSeconds");
				}
			}
		}
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Maximalanzeigezeit der Sondermeldung
		/// </summary>
		//---------------------------------------------------------------------------------
		public int MessageMaxSeconds
		{
			get
			{
				return this.messageMaxSeconds;
			}
			set
			{
				if (value < 1)
				{
					value = 1;
				}
				// The range here is 1 to 120, so the constructor's default of 120 is the upper
				// bound.
				if (value > 120)
				{
					value = 120;
				}
				if (value != this.messageMaxSeconds)
				{
					this.messageMaxSeconds = value;
					Notify("MessageMaxSeconds");
				}
			}
		}
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Anzahl Zeichen, die pro Sekunde angezeigt werden sollen
		/// </summary>
		//---------------------------------------------------------------------------------
		public int CharsPerSecond
		{
			get
			{
				return this.charsPerSecond;
			}
			set
			{
				if (value < 1)
				{
					value = 1;
				}
				// Also limited to 1 to 120, so 0 or a negative value stores 1.
				if (value > 120)
				{
					value = 120;
				}
				if (value != this.charsPerSecond)
				{
					this.charsPerSecond = value;
					Notify("CharsPerSecond");
				}
			}
		}
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Liste der Sondermeldungen
		/// </summary>
		//---------------------------------------------------------------------------------
		public ObservableCollection<SpecialInfoData> SpecialInfos
		{
			get
			{
				return this.specialInfos;
			}
			set
			{
				// Compared by reference: a different collection instance, null included, is stored
				// and announced, while adding or removing items in the current collection raises
				// only that collection's own change events.
				if (value != this.specialInfos)
				{
					this.specialInfos = value;
					Notify("SpecialInfos");
				}
			}
		}
		#endregion

		#region Notify-of-change
		//*********************************************************************************
		/// <summary>
		/// Implementiert INotifyPropertyChanged und sorgt dafür, dass die View
		/// benachrichtigt wird.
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
			// With no subscriber the event is null, and the change is only stored.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
