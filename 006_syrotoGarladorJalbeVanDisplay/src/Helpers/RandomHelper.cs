using System;
using System.Text;

namespace syroto.Garlador.JalbeVan.Display.Helpers
{
	/// <summary>
	/// Zufallswerte für die Testdaten des Debug-Menüs.
	/// </summary>
	public static class RandomHelper
	{
		private static readonly Random random = new Random();

		/// <summary>
		/// Zufallszahl von min bis einschließlich max.
		/// </summary>
		public static int RandomInt(int min, int max)
		{
			return random.Next(min, max + 1);
		}

		public static DateTime RandomDate(DateTime from, DateTime to)
		{
			return from.AddTicks((long)(random.NextDouble() * (to - from).Ticks));
		}

		public static bool RandomBool()
		{
			return random.Next(2) == 1;
		}

		/// <summary>
		/// Zufällige Buchstaben A-Z, bei lowerCase in Kleinschreibung.
		/// </summary>
		public static string RandomString(int length, bool lowerCase)
		{
			StringBuilder sb = new StringBuilder(length);
			for (int i = 0; i < length; i++)
				sb.Append((char)('A' + random.Next(26)));
			return lowerCase ? sb.ToString().ToLower() : sb.ToString();
		}
	}
}
