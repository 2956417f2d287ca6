/*
 * Three constructors forward to DST; the parameterless one passes code 0.
 */
namespace rqo150w
{
	internal class DSX : DST
	{
		internal static char[] In;


		public DSX() : base(0)
		{
		}

		public DSX(int code, string message) : base(code, message)
		{
		}

		public DSX(string message) : base(message)
		{
		}
	}
}
