/*
 * Builds gS errors through Dt.S using the shared cvu instance, and translates keys to field names
 * through fieldNames.
 */
using System;

namespace rfo200D
{
	internal class WSz : X
	{
		private ffW<string, string> fieldNames = null;

		protected internal WSz()
		{
            fieldNames = new ffW<string, string>();
		}
		
		public static gS E(string a, string b)
		{
			gS c = n(a, b, new object[0]);
			
			return c;
		}
		
		public static gS n(string a, string b, object[] c)
		{
			gS d = Dt.S(cvu, a, b, c);
			
			return d;
		}

		public string w (string name, string key)
		{
			// Returns key unchanged unless name equals Dt.L and fieldNames holds a non-empty entry
			// for key.
			string returnVal = key;
			
			if (name.Equals (Dt.L))
			{
				string fieldname = fieldNames.n (key);
				
				if (!Dz.CT (fieldname))
				{
					returnVal = fieldname;
				}
			}
			
			return returnVal;
		}
		
		public static WSz cvu = new WSz ();
	}
}
