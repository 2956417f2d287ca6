/*
 * Holds a read-only description of one column found in a JSON schema. Wkg.ReadColumns creates it,
 * and ToString renders it for display.
 */
namespace alviNor
{
	class WkB
	{
		//~ Instance fields ------------------------------------------------------

		public readonly string q;

		public readonly string N;

		public readonly string m;
		
		public readonly string F;

		//~ Constructors ---------------------------------------------------------

		public WkB(string name, string path, string type, string description)
		{
			q = name;
			N = path;
			F = type;
			m = description;
		}

		//~ Methods --------------------------------------------------------------

		public override string ToString()
		{
			// The placeholders take q, N and F in that order. The m value does not appear in the
			// rendered text.
			string format = "<JsonSchemaColumn {0}({1}) : {2}>";
			bool flag = false;
			string result = sR.KF(format, flag, q, N, F);
			return result;
		}
	}
}
