/*
 * Parses fixed-length records that have no segment start character. A segment begins once the
 * leading buffer holds tagLength characters, taken from syntax.GetMaxNesting(). It ends when the
 * element buffer reaches the record length supplied by the context node, or at the base terminator
 * when no positive length is set. While no context is set, a two-character element buffer is
 * passed to the syntax as its version code and reported.
 */
namespace DataProvider
{
	internal sealed class LengthLimitedParser : ParserBase
	{
		private int tagLength;
		private int recordLength;
		private SyntaxBase syntax;

		public LengthLimitedParser(SyntaxBase a)
		{
			syntax = a;
			tagLength = syntax.GetMaxNesting();
			recordLength = -1;
		}

		public override void SetContext(EdiNodeValue a)
		{
			bool c;
			base.SetContext(a);
			c = a == null;
			if (!c)
			{
				recordLength = a.C();
			}
		}

		public override void Finish()
		{
			bool a;
			a = this.GetState() != 1 || !(this.GetBufferLength() > 0);
			if (!a)
			{
				ParseElementChar('\n');
			}
			base.Finish();
		}

		protected internal override bool IsSegmentEnd(char a)
		{
			bool c;
			bool f;
			f = recordLength <= 0;
			if (!f)
			{
				c = this.GetBufferLength() == recordLength;
			}
			else
			{
				c = base.IsSegmentEnd(a);
			}
			return c;
		}

		protected internal override bool IsSegmentStart(char a)
		{
			bool c;
			c = false;
			return c;
		}

		protected internal override void ParseLeadingChar(Counter a, char c)
		{
			base.ParseLeadingChar(a, c);
			bool f;
			f = !(this.GetBufferLength() == tagLength);
			if (!f)
			{
				// Passing false keeps the base StartSegment from subtracting one for a start
				// character, since none was consumed.
				StartSegment(a, false);
			}
		}

		protected internal override void StartSegment(Counter a, bool c)
		{
			// Cleared so a previous record length does not apply until SetContext supplies a new
			// one.
			recordLength = -1;
			base.StartSegment(a, c);
		}

		protected internal override void ParseElementChar(char a)
		{
			bool c;
			base.ParseElementChar(a);
			c = syntax == null || GetContext() != null || !(this.GetBufferLength() == 2);
			if (!c)
			{
				syntax.SetVersionCode(GetBufferText());
				NotifyParsed(syntax);
			}
		}
	}
}
