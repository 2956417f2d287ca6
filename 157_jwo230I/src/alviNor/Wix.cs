/*
 * Sends REST operations on to WkP. Other connection types do nothing.
 */
namespace alviNor
{
	using SystemUtils = alviNor.Utilities.SystemUtils;
	using CaseInsensitiveStringComparer = alviNor.Utilities.CaseInsensitiveStringComparer;

	class Wix : LP
	{
		public string Uy ()
		{
			string s = "";
			return s;
		}

		public void Ug (WWY op)
		{
			DW conn = WiR.e (op);
			LP ai = null;
			int connType = WiR.f (conn);
			switch (connType) {
			case 2:
				ai = new WkP ();
				break;
			}
			if (ai != null) {
				ai.Ug (op);
			}
		}
	}
}
