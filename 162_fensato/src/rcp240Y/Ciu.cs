/*
 * Static setup: E builds the Hy handler chain for a connection, and the static constructor fills
 * the dea settings table, keyed by GGu codes, and registers further objects with KRN and GKw.j,
 * once per application domain.
 */
using System;

namespace rcp240Y
{
	internal class Ciu
	{
		public static Gtt<string, Type> o;

		public static Gtt<string, Type> x;

		public static GGy dea;

		public static Hy E (mV connection, GGN mode)
		{
			Hy handler;

			// The mode is compared by reference; only GGN.g adds GOK, giving KKX over GOK over
			// CXN, and any other mode gives KKX over CXN.
			if (ReferenceEquals (mode, GGN.g)) {
				Hy baseHandler = new CXN (connection);
				Hy innerHandler = new GOK (connection, baseHandler);
				handler = new KKX (connection, innerHandler);
			} else {
				Hy baseHandler = new CXN (connection);
				handler = new KKX (connection, baseHandler);
			}

			return handler;
		}

		/// <summary>
		/// o starts empty and x null; dea receives strings, flags, the seven function names below,
		/// types and two date and time formats.
		/// </summary>
		static Ciu ()
		{
			o = new Gtt<string, Type> ();
			x = null;
			dea = new GGy ();
			dea.X ((GGu)15, "General");
			dea.X ((GGu)73, "${Server}:${Port}/${Database}");
			dea.X ((GGu)136, (object)true);
			string[] aggregates = new string[7];
			aggregates[0] = "AVG";
			aggregates[1] = "COUNT";
			aggregates[2] = "MAX";
			aggregates[3] = "MIN";
			aggregates[4] = "SUM";
			aggregates[5] = "JSON";
			aggregates[6] = "TOKEN";
			dea.X ((GGu)129, aggregates);
			dea.X ((GGu)139, "UnregisteredFunction");
			dea.X ((GGu)67, "\"");
			dea.X ((GGu)66, "\"");
			dea.X ((GGu)58, (object)true);
			dea.X ((GGu)79, Ksb.q ("-CoreFunctionSubstitute,+FunctionSubstitute"));
			dea.X ((GGu)159, (object)true);
			dea.X ((GGu)128, "database");
			dea.X ((GGu)141, "Customized");
			dea.X ((GGu)103, typeof (Cqt));
			string[] connectionParts = new string[2];
			connectionParts[0] = "Server";
			connectionParts[1] = "Database";
			dea.X ((GGu)74, connectionParts);
			dea.X ((GGu)92, "BatchSize=100");
			dea.X ((GGu)50, typeof (CXi));
			dea.X ((GGu)134, "yyyy-MM-dd");
			dea.X ((GGu)135, "HH:mm:ss.fffffffff");
			KRN.q ((KHq)new KHy ("JSON", 16, 1, 1));
			GKw.j.Add (new GKm ());
			GKw.j.Add (new GKt ());
			GKw.j.Add (new GKi ());
			GKw.j.Add (new GKX ());
			GKw.j.Add (new GKO ());
			GKw.j.Add (new GKq ());
			GKw.j.Add (new GKs ());
			GKw.j.Add (new GKy ());
		}
	}
}
