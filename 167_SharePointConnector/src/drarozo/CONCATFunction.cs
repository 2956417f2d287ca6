/*
 * Feeds the text of each argument, in order, to one BBZ buffer via jE and returns the buffer's
 * ToString; if U holds for any argument the whole result is null.
 */
using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for ConcatFunction.
	/// </summary>
	internal class ConcatFunction : ud
	{
		public ConcatFunction()
			: base("CONCAT", 16, 1, -1)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			BBZ buff = new BBZ();
			int i = 0;
			while (i < args.Length)
			{
				object param = args[i];

				if (U(param))
				{
					return null;
				}
				else
				{
					buff.jE(ud.E.ln(param, ""));
				}
				i++;
			}

			return buff.ToString();
		}
	}
}
