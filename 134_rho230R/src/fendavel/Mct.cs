/*
 * Five public static ints, not const; g equals c and R equals o.
 */
namespace fendavel
{
	class Mct
	{
		public static int g = 1;
		public static int R = 2;
		public static int n = 3;
		public static int c = 1;
		public static int o = 2;
	}
}
