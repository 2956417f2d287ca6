/*
 * Drives a table-driven parser: LookupAction reads actions from two tables, and Shift pushes
 * entries until index 100, then StackOverflow unwinds and flags an error.
 */
using System.Windows.Forms;
using System.Data.Odbc;
namespace sno200J
{
	internal partial class FDF
	{
		private static int LookupAction(int state, int lookahead)
		{
			// The state's base offset plus the lookahead gives the index, e.g. base 40 and
			// lookahead 3 read fyd[43].
			int offset = FDF.fyg[state];
			offset += lookahead;
			int action = FDF.fyd[offset];
			return action;
		}

		private static void StackOverflow(FDF.mw parser, FDF.jx minor)
		{
			FDF.vn context = parser.p;
			FDF.mw mw = parser;
			int num = mw.T;
			// Undoes Shift's increment before unwinding.
			mw.T = num - 1;
			while (parser.T >= 0)
			{
				FDF.Gm(parser);
			}
			FDF.ya<FDF.jx>(minor);
			FDF.fT(context, "parser stack overflow", new object[0]);
			// t = 1 marks the parse as failed.
			context.t = 1;
			parser.p = context;
		}

		private static void Shift(FDF.mw parser, int newState, int major, FDF.jx minor)
		{
			FDF.mg mg = new FDF.mg();
			FDF.mw mw = parser;
			int num = mw.T;
			mw.T = num + 1;
			if (parser.T >= 100)
			{
				FDF.StackOverflow(parser, minor);
			}
			else
			{
				parser.F[parser.T] = mg;
				mg.T = newState;
				mg.Y = major;
				mg.gdj = minor;
			}
		}
	}
}
