/*
 * Holds a node linking to its parent p, a DMI k and the string O, all set at construction.
 */
using EvdeFen.ODBCm.Workday.a;


namespace jwo230I {
	internal class Dlg {
		internal Dlg p = null;
		internal DMI k = null;
		internal string b = null;
		internal string O = null;
		public Dlg(DMI a, Dlg d, string e) {
			k = a; p = d;
			O = e;
		}
	}
}
