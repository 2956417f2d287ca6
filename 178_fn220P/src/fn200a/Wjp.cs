/*
 * Non-unique Wjj with a name, a parent and no order arrays.
 */
namespace fn200a
{
	internal sealed class Wjp : Wjj
	{
		public Wjp(string name, Wnd parent) : base(name, parent)
		{
		}
	}
}
