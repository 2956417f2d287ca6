/*
 * Builds JSON text in a uuI buffer through chainable calls. The hasValue flag lets q() put a comma
 * before a member or element whenever something was already written at that level. Opening a brace
 * or bracket clears the flag, so the first entry inside gets no comma. Callers must pair c with f
 * and Y with i themselves, because nothing here tracks nesting. p() empties the buffer and flag
 * for reuse.
 */
namespace sx220t
{
    internal class Now
    {
        private bool hasValue = false;
        private uuI buffer = new uuI();

        public Now c()
        {
            // Trace for c(), u(a), u(b), f(). The first q writes nothing, and the brace clears the
            // flag. The first member sets the flag, so the second member's q writes a comma. f
            // sets the flag again, so a following sibling object also gets a comma.
            this.q();
            this.buffer.Jg('{');
            this.hasValue = false;
            Now result = this;
            return result;
        }

        public Now f()
        {
            this.buffer.Jg('}');
            this.hasValue = true;
            Now result = this;
            return result;
        }

        public Now Y()
        {
            this.q();
            this.buffer.Jg('[');
            this.hasValue = false;
            Now result = this;
            return result;
        }

        public Now i()
        {
            this.buffer.Jg(']');
            this.hasValue = true;
            Now result = this;
            return result;
        }

        public Now t(string name)
        {
            Now result = this.D(name, true);
            return result;
        }

        /// <summary>
        /// D writes a standalone value, such as an array element, after a separator. G is instead
        /// used right after the colon from M and must not add one.
        /// </summary>
        public Now D(string name, bool quote)
        {
            this.q();
            Now result = this.G(name, quote);
            return result;
        }

        public Now u(string name, string value)
        {
            Now result = this.n(name, value, true);
            return result;
        }

        public Now n(string name, string value, bool quote)
        {
            Now result = this.M(name).G(value, quote);
            return result;
        }

        /// <summary>
        /// The comma from q goes before the name. The name is passed through tQr.TG, just as quoted
        /// values are.
        /// </summary>
        public Now M(string name)
        {
            this.q();
            this.buffer.Jg(tQr.TG(name));
            this.buffer.Jg(':');
            Now result = this;
            return result;
        }

        public Now G(string value, bool quote)
        {
            if ( value == null)
            {
                this.buffer.Jg("null");
            }
            else
            {
                // With quote false the text is written verbatim, so it must already be valid JSON
                // such as a number or true.
                this.buffer.Jg(quote ? Quote(value) : value);
            }
            this.hasValue = true;
            Now result = this;
            return result;
        }

        /// <summary>
        /// Appends a prebuilt JSON fragment as one value, with a leading comma when something
        /// precedes it at this level.
        /// </summary>
        public Now v(string json)
        {
            this.q();
            this.buffer.Jg(json);
            this.hasValue = true;
            Now result = this;
            return result;
        }

        public Now q()
        {
            if (this.hasValue)
            {
                this.buffer.Jg(',');
            }
            this.hasValue = false;
            Now result = this;
            return result;
        }

        public Now p()
        {
            this.hasValue = false;
            this.buffer.p(0);
            Now result = this;
            return result;
        }

        public override string ToString()
        {
            string result = this.buffer.ToString();
            return result;
        }

        private static string Quote(string source)
        {
            // Empty text becomes "" without calling tQr.TG. Any other text is passed to tQr.TG.
            string result;
            if ( source == null)
            {
                result = "null";
            }
            else if ( source.Length <= 0)
            {
                result = "\"\"";
            }
            else
            {
                result = tQr.TG(source);
            }
            return result;
        }
    }
}
