/*
 * Six void members, each keyed by a name or index, taking a flag, a uX or a string.
 */
namespace eeo160j
{
	internal interface SSR
	{
		void l(string name, bool flag);

		void s(string name, bool flag);

		void n(string name, uX value);

		void i(string name, uX value);

		void P(string name, uX value);

		void O(int index, string value);
	}
}
