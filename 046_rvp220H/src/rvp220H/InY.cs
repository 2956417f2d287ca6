/*
 * Ing subclass that adds static settings fields and forwards its constructors to Ing; its y method
 * returns null for any name.
 */
namespace rvp220H
{
	internal class InY : Ing
	{
		public static string F = "EvdeFen Provider";

		public static bool t = false;

		public static bool w = false;

		public static string l = "net";

		public InY()
		{
		}

		public InY(string path, string settings, ebl options, int flags) : base(path, settings, options, flags)
		{
		}

		public static string y(string name)
		{
			string result = null;
			return result;
		}
	}
}
