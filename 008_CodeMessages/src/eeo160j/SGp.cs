/*
 * Twelve void members that take only strings, apart from one index and two flags; three of them
 * pair a name with either one value or a string array.
 */
namespace eeo160j
{
	internal interface SGp
	{
		void yG(string value);

		void yf(string value);

		void c(string first, string second, string third, bool flag);

		void yL(string value);

		void jy(int index, string value);

		void jS(string name, string[] values);

		void yq(string value);

		void ya(string value);

		void yc(string value);

		void jG(string name, string value);

		void N(string first, string second, string third, bool flag);

		void jf(string name, string value);
	}
}
