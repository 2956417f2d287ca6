/*
 * Implements the print keyword. The constructor gathers the keyword's body text and reads two
 * boolean attributes; any other attribute is rejected. At run time, pl encodes the text and writes
 * it to the context's current stream. When printtofeed is set, it also writes the same bytes to
 * the feed stream X. The text is either returned as written (literal) or compiled into an
 * expression on first use and then evaluated against each context. Because that compiled
 * expression is kept, text appended through u after the first evaluation does not reach it.
 */
using System;

namespace welleFen
{
    //====================================================================
    // START CLASS
    //====================================================================

    /// <summary>
    /// <p>Implements the rsb:print keyword that writes text
    /// to the output.</p>
    /// </summary>
    internal sealed class CHB : CRC
    {
        // the compiled expression of the text.
        private CyB _expression;
        // the keyword in the script hierarchy.
        private CjV _keyword;
        // the text to print.
        private CmV _text = new CmV();
        // indicates that the text is printed as is.
        internal bool r = false;
        // indicates that the text is also written to the feed.
        internal bool S = false;

        public CHB(CjV keyword)
        {
            _keyword = keyword;
            // The keyword's own body text goes into the buffer first; u can only add text after
            // it.
            _text.Jk(_keyword.cgi);
            Cis attributes = _keyword.cgg.s();
            while (attributes.Vk())
            {
                CjX attribute = (CjX)attributes.pz();
                string name = attribute.s();
                string value = attribute.v();
                // A recognised name whose value is not "true" in any letter case fails this test
                // and the next one, and so ends in the unknown-attribute error. For example,
                // literal="false" throws instead of clearing the flag.
                if (Cma.W(name, "printtofeed") && value.ToLower().Equals("true"))
                {
                    S = true;
                }
                else if (Cma.W(name, "literal") && value.ToLower().Equals("true"))
                {
                    r = true;
                }
                else
                {
                    throw new CRG("rsb:print", "Unknown attribute \"" + name + "\".", _keyword);
                }
            }
        }

        internal void u(string text)
        {
            _text.Jk(text);
        }

        /// <summary>
        /// Executes the reflector.
        /// </summary>
        public void pl(Cpl context)
        {
            context.e();
            context.Qo(_keyword.cgl);
            try
            {
                // The encoding choice comes from CdV.ciu, not from the caller as it does in v.
                byte[] output = v(context, CdV.ciu);
                CRy stream = context.u();
                if (stream != null)
                {
                    stream.VU(output);
                }
                // The feed receives exactly the bytes written to the current stream, and only when
                // the flag is set and X exists.
                if (S && context.X != null)
                {
                    context.X.VU(output);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including one from evaluation or from either stream write, is
                // rethrown as a CRG tied to this keyword.
                throw new CRG("rsb:print", Cjq.e(ex), _keyword);
            }
        }

        internal byte[] v(Cpl context, bool alternateEncoding)
        {
            // Both branches evaluate the text through x; they differ only in whether Cji.L or
            // Cji.H turns the string into bytes.
            if (alternateEncoding)
            {
                return Cji.L(x(context));
            }
            return Cji.H(x(context));
        }

        internal string x(Cpl context)
        {
            if (r)
            {
                return _text.ToString();
            }
            // The expression is compiled once, from the text gathered so far, and is reused on
            // every later call.
            if (_expression == null)
            {
                _expression = new CyB(_text.ToString(), _keyword, false);
            }
            return _expression.j(context);
        }
    }
    //====================================================================
    // END CLASS
    //====================================================================
}
