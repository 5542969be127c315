/*
 * Turns an analog clock by setting the angles of three hand rotations from the current local time,
 * once at construction and then on each tick of a one-second DispatcherTimer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace syroto.Garlador.Display.UserControls.Uhrzeit
{
	//*****************************************************************************************
	/// <summary>
	/// Presentation-Logic der Analog-Uhr-View.
	/// </summary>
	//*****************************************************************************************
	public partial class AnalogUhrView : UserControl
	{
		// Timer für Aktualisierung der Zeiger
		private DispatcherTimer timer;

		#region Initialization / Dispose
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Konstruktor
		/// </summary>
		//---------------------------------------------------------------------------------
		public AnalogUhrView()
		{
			// Must run before the first TimerTick call, which writes to the transforms it creates.
			InitializeComponent();

			// Stellt die Zeiger sofort und dann jede Sekunde auf die aktuelle Uhrzeit
			TimerTick(this, EventArgs.Empty);
			timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 1) };
			timer.Tick += this.TimerTick;
			timer.Start();
		}
		#endregion

		#region private Functions
		private void TimerTick(object sender, EventArgs e)
		{
			DateTime now = DateTime.Now;
			// 30 degrees per hour plus 0.5 per minute, so 14:30 gives 2*30 + 15 = 75 degrees; the
			// modulo folds 24-hour values onto the dial.
			xformHour.Angle = (now.Hour % 12) * 30 + now.Minute * 0.5;
			// 6 degrees per minute plus 0.1 per second, so the minute hand moves between minutes,
			// while the second hand jumps 6 degrees per tick.
			xformMinute.Angle = now.Minute * 6 + now.Second * 0.1;
			xformSecond.Angle = now.Second * 6;
		}
		#endregion
	}
}
