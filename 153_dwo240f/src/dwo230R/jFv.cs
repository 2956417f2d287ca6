/*
 * Parses response characters as CSV through a KR parser configured from the context inputs; a Kc
 * target can be attached through k.
 */
using System;
using MelmeTro;
using dwo230R;
using cwh230R;
namespace dwo230R
{
	internal class jFv : jFp
	{
		private KR csvParser = null;

		/// <summary>
		/// sj, run by the base constructor, has already created csvParser here. The field's null
		/// initializer runs before the base constructor, so it does not clear the parser.
		/// </summary>
		public jFv(MelmeTro.RSBContext context, Kc target) : base(context)
		{
			bool skip = target == null;
			if (!skip)
			{
				csvParser.k(target);
			}
		}

		public override void sl(string text)
		{
		}

		/// <summary>
		/// Defaults are a ',' delimiter, no trimming, a '"' quote, a '\0' escape, and comments at
		/// the start of the file ignored. A QuoteChar that KK.Rd matches to 'NONE' becomes '\0'.
		/// Only the first character of the quote and escape strings is passed on, and the parser is
		/// built only once.
		/// </summary>
		public override void sj(MelmeTro.RSBContext context)
		{
			string delimiter = KK.Rx(context.GetInput("Delimiter"), ",");
			bool trimSpaces = KK.Rk(context.GetInput("TrimSpaces"), false);
			string rowDelimiter = context.GetInput("RowDelimiter");
			string quoteChar = KK.Rx(context.GetInput("QuoteChar"), "\"");
			string quoteEscapeChar = KK.Rx(context.GetInput("QuoteEscapeChar"), "\0");
			bool ignoreComments = KK.Rk(context.GetInput("IgnoreCommentsAtStartOfFile"), true);
			bool skip = !KK.Rd(KK.Rx(context.GetInput("QuoteChar"), "\""), "NONE");
			if (!skip)
			{
				quoteChar = "\0";
			}

			skip = !(csvParser == null);
			if (!skip)
			{
				csvParser = new KR(new KF(context), delimiter, trimSpaces, rowDelimiter);
				csvParser.J(ignoreComments);
				csvParser.F(quoteChar[0]);
				csvParser.U(quoteEscapeChar[0]);
			}
		}

		public override void sy(object target)
		{
			bool skip;
			skip = !(target is Kc);
			if (!skip)
			{
				csvParser.k((Kc)target);
			}
		}

		public override void nn()
		{
		}

		public override void Of(char[] buffer, int offset, int count)
		{
			csvParser.jy(buffer, offset, count);
		}

		/// <summary>
		/// Parser failures at the end are rethrown as RSBException with code 300.
		/// </summary>
		public override void nc()
		{
			try
			{
				csvParser.je();
			}
			catch (System.Exception ex)
			{
				throw new MelmeTro.RSBException("300", KK.BG(ex), ex);
			}
		}
	}
}
