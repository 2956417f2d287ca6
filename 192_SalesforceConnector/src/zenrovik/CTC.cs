/*
 * Adapts a delimited-text parser (ws) to the CTX lifecycle. jy reads the delimiter, quoting,
 * trimming, row-delimiter and comment options from the item and builds the parser. jj attaches a
 * wC listener, XL feeds character chunks to the parser, and BO finishes parsing. Any failure in BO
 * is rethrown as a dM with code "300".
 */
using System;

namespace zenrovik
{
    internal class CTC : CTX
    {
        private ws parser;

        public override void jL(string contentType)
        {
        }

        public override void jy(XRV item)
        {
            string delimiter = fb.ha(item.Lw("Delimiter"), ",");
            bool trimSpaces = fb.hk(item.Lw("TrimSpaces"), false);
            string rowDelimiter = item.Lw("RowDelimiter");
            string quoteChar = fb.ha(item.Lw("QuoteChar"), "\"");
            string quoteEscapeChar = fb.ha(item.Lw("QuoteEscapeChar"), "\0");
            bool ignoreComments = fb.hk(item.Lw("IgnoreCommentsAtStartOfFile"), true);
            // A QuoteChar of NONE, compared through fb.he, turns quoting off by replacing the
            // quote character with NUL. An absent QuoteChar falls back to a double quote and stays
            // quoted.
            bool quoted = !fb.he(fb.ha(item.Lw("QuoteChar"), "\""), "NONE");
            if (!quoted)
            {
                quoteChar = "\0";
            }
            // The parser is built only on the first jy call, so later calls cannot change its
            // settings. Only the first character of each quote string is used.
            if (parser == null)
            {
                parser = new ws(new wY(item), delimiter, trimSpaces, rowDelimiter);
                parser.C(ignoreComments);
                parser.F(quoteChar[0]);
                parser.e(quoteEscapeChar[0]);
            }
        }

        public override void jj(object listener)
        {
            if (listener is wC)
            {
                parser.p((wC)listener);
            }
        }

        public override void Bn()
        {
        }

        public override void XL(char[] buffer, int offset, int count)
        {
            parser.B(buffer, offset, count);
        }

        public override void BO()
        {
            try
            {
                parser.j();
            }
            catch (Exception ex)
            {
                throw new dM("300", fb.qu(ex), ex);
            }
        }
    }
}
