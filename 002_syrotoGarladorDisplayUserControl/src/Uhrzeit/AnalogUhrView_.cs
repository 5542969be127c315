using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace syroto.Garlador.Display.UserControls.Uhrzeit
{
	//*****************************************************************************************
	/// <summary>
	/// Presentation-Logic der Analog-Uhr-View.
	/// </summary>
	//*****************************************************************************************
	public partial class AnalogUhrView : UserControl
	{
		#region Initialization / Dispose
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Konstruktor
		/// </summary>
		//---------------------------------------------------------------------------------
		public AnalogUhrView()
		{
			// Loads the XAML. The named RotateTransforms xformHour, xformMinute and xformSecond
			// are set only after this call, so it must run before any code touches them.
			InitializeComponent();
		}
		#endregion
	}
}
