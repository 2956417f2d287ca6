/*
 * Feeds decoded characters into an Lk CSV parser configured from context inputs. At fB, parser
 * failures become an RSBException with code "300".
 */
namespace dwo240f
{
	internal class JYq : JYA
	{
		private Lk parser;

		public JYq(MelmeTro.RSBContext context, LB handler) : base(context)
		{
			// Tg has already run from the base constructor, so the parser exists here.
			if (handler != null)
			{
				parser.y(handler);
			}
		}

		public override void Ts(string contentType)
		{
		}
		public override void Tg(MelmeTro.RSBContext context)
		{
			string delimiter = LA.LU(context.GetInput("Delimiter"), ",");
			bool trimSpaces = LA.LS(context.GetInput("TrimSpaces"), false);
			string rowDelimiter = context.GetInput("RowDelimiter");
			string quoteChar = LA.LU(context.GetInput("QuoteChar"), "\"");
			string quoteEscapeChar = LA.LU(context.GetInput("QuoteEscapeChar"), "\0");
			bool ignoreComments = LA.LS(context.GetInput("IgnoreCommentsAtStartOfFile"), true);
			// A QuoteChar of "NONE" disables quoting by using '\0'. Only the first character of
			// each quote setting reaches the parser.
			if (LA.NL(LA.LU(context.GetInput("QuoteChar"), "\""), "NONE"))
			{
				quoteChar = "\0";
			}
			// Later Tg calls keep the first parser and its settings.
			if (parser == null)
			{
				parser = new Lk(new LN(context), delimiter, trimSpaces, rowDelimiter);
				parser.Q(ignoreComments);
				parser.S(quoteChar[0]);
				parser.a(quoteEscapeChar[0]);
			}
		}
		public override void TD(object handler)
		{
			if (handler is LB)
			{
				parser.y((LB) handler);
			}
		}
		public override void fu()
		{
		}
		public override void WV(char[] buffer, int offset, int count)
		{
			parser.gD(buffer, offset, count);
		}
		public override void fB()
		{
			try
			{
				parser.gJ();
			}
			catch (System.Exception error)
			{
				throw new MelmeTro.RSBException("300", LA.hx(error), error);
			}
		}
	}
}
