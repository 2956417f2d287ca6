/*
 * Holds four static string arrays filled by the static constructor: the /json/error/message and
 * /json/error/status paths, /json/error/code in two separate arrays, and the string 429.
 */
using MelmeTro;

namespace fx230n
{
	internal class HGL
	{
		public HGL()
		{
		}

		static HGL()
		{
			string[] array = new string[2];
			array[0] = "/json/error/message";
			array[1] = "/json/error/status";
			HGL.V = array;
			string[] array2 = new string[1];
			array2[0] = "/json/error/code";
			HGL.Y = array2;
			string[] array3 = new string[1];
			array3[0] = "/json/error/code";
			HGL.T = array3;
			string[] array4 = new string[1];
			array4[0] = "429";
			HGL.p = array4;
		}

		public static string[] V;

		public static string[] Y;

		public static string[] T;

		public static string[] p;
	}
}
