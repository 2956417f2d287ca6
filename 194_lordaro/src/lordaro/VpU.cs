/*
 * Holds four static arrays set once by the static constructor: y lists the error message and
 * status paths, W and G each hold the error code path in separate arrays, and E holds "429".
 */
namespace lordaro
{
	using MelmeTroClr;
	
	using EvdeFenClr;
	
	internal class VpU
	{
		public static string[] y;

		public static string[] W;

		public static string[] G;

		public static string[] E;

		static VpU()
		{
            var serr = new[]
            {
                "/json/error/message",
                "/json/error/status"
            };
            y = serr;
			W = new string[1]
			{
				"/json/error/code"
			};
            G = new[]
			{
				"/json/error/code"
			};
            E = new[]
            {
                "429"
            };
        }
    }
}
