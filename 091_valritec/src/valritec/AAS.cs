/*
 * Holds state as public mutable fields, with no methods; each field starts with the default shown.
 */
namespace valritec
{
	internal sealed class AAS
	{
		public bool bgt;

		public bool U;

		public string F = null;

		public string M = "";

		public string u = "";

		/// <summary>
		/// Unlike the other strings, c starts as "*" and F starts as null.
		/// </summary>
		public string c = "*";

		public string r = "";

		public bool L = false;

		public string B = "";

		public string Y = "";

		public string s = "";

		public string E = "";

		public string bgr = "";

		public string J = "";

		public string k = "";

		public string O = "";

		public string P = "";

		public AhD bgs = new AhD();

		public bool x = true;

		public bool bgu = true;

		public Ahn bgv = new Ahn();
	}
}
