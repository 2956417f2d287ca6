/*
 * Parses delimited response text with an lp. Oy reads the delimiter, trim, row-delimiter, quote,
 * escape and comment parameters and builds the parser once. dz feeds it each chunk, and bg calls
 * parser.O, wrapping any failure in CQ with code "300".
 */
using System;



namespace ehp200V
{
	internal class SKl : SKd
	{
		private lp parser;

		public override void OP(string savedData)
		{
		}

		public override void Oy(gMn dBParms)
		{
			string delimiter = dZ.IF(dBParms.Wu("Delimiter"), ",");
			bool trimSpaces = dZ.Ij(dBParms.Wu("TrimSpaces"), false);
			string rowDelimiter = dBParms.Wu("RowDelimiter");
			string quoteChar = dZ.IF(dBParms.Wu("QuoteChar"), "\"");
			string quoteEscapeChar = dZ.IF(dBParms.Wu("QuoteEscapeChar"), "\0");
			bool ignoreComments = dZ.Ij(dBParms.Wu("IgnoreCommentsAtStartOfFile"), true);
			// A QuoteChar matching "NONE" through dZ.Ik becomes '\0', the same value used for the
			// escape default. Only the first char of the quote and escape strings reaches the
			// parser.
			if (dZ.Ik(dZ.IF(dBParms.Wu("QuoteChar"), "\""), "NONE"))
			{
				quoteChar = "\0";
			}
			// Oy runs from the base constructor, so the parser is created here; later calls keep
			// the first one and its settings.
			if (parser == null)
			{
				parser = new lp(new ld(dBParms), delimiter, trimSpaces, rowDelimiter);
				parser.I(ignoreComments);
				parser.F(quoteChar[0]);
				parser.w(quoteEscapeChar[0]);
			}
		}

		public override void OA(object curWriter)
		{
			// Writers that are not lC, null among them, are ignored.
			if (curWriter is lC)
			{
				parser.o((lC)curWriter);
			}
		}

		public override void bf()
		{
		}

		public override void dz(char[] queueData, int beginProcessing, int charactersProcessed)
		{
			parser.j(queueData, beginProcessing, charactersProcessed);
		}

		public override void bg()
		{
			try
			{
				parser.O();
			}
			catch (Exception ex)
			{
				throw new CQ("300", dZ.AE(ex), ex);
			}
		}
	}
}
