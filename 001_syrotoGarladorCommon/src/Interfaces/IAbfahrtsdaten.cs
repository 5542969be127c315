/*
 * Contract for one departure's data as read-write properties: trip id, vehicle kind, line, texts,
 * platform, and scheduled and forecast departure times.
 */
using System;

namespace syroto.Garlador.Common.Interfaces
{
	/// <summary>
	/// Schnittstelle für Abfahrtsdaten
	/// </summary>
	public interface IAbfahrtsdaten
	{
		string FahrtID { get; set; }

		Fahrzeugtyp Fahrzeugtyp { get; set; }

        string Liniennummer { get; set; }

        string Linientext { get; set; }

        string RichtungsText { get; set; }

        string ViaText { get; set; }

        string Steig { get; set; }

		DateTime AbfahrtszeitSoll { get; set; }

        DateTime AbfahrtszeitPrognose { get; set; }
	}
}
