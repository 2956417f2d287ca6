/*
 * Parses JSON, but in list-views mode it replaces normal token handling. In that mode it records
 * tokens seen before the first "[" into potentialPaths, which F returns; outside it, every handler
 * defers to the base parser.
 */
namespace belmelia
{
    using System;

    using belmelia;

    internal sealed class Qzd : dd, vz
    {
        private bool listViewsMode;
        private bool arrayStarted;
        private Ix potentialPaths;

        public Qzd(QQU settings)
            : base(settings)
        {
            this.listViewsMode = false;
            this.arrayStarted = false;
            this.potentialPaths = new Ix(new belmelia.BF(2, 1));
        }

        public void X(bool enabled)
        {
            this.listViewsMode = enabled;
        }

        /// <summary>
        /// Returns null instead of empty text, so QzA stores no feedpotentialxpath when nothing was
        /// collected.
        /// </summary>
        public string F()
        {
            string result;
            bool isEmpty = rH.Le(this.potentialPaths.ToString());
            if (!isEmpty)
            {
                result = this.potentialPaths.ToString();
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Before the first "[", every token except "{" is added; after it, tokens are ignored.
        /// </summary>
        public void fW(string token)
        {
            if (this.listViewsMode)
            {
                if (!this.arrayStarted)
                {
                    if (token.Equals("["))
                    {
                        this.arrayStarted = true;
                    }
                    else if (!token.Equals("{"))
                    {
                        this.potentialPaths.i(token);
                    }
                }
            }
            else
            {
                base.fW(token);
            }
        }

        public void fT(string token)
        {
            if (!this.listViewsMode)
            {
                base.fT(token);
            }
        }

        /// <summary>
        /// Before the array starts, any token other than "]" or "}" calls M on potentialPaths.
        /// After "[", nothing changes.
        /// </summary>
        public void fI(string token)
        {
            if (this.listViewsMode)
            {
                bool skip = this.arrayStarted || token.Equals("]") || token.Equals("}");
                if (!skip)
                {
                    this.potentialPaths.M();
                }
            }
            else
            {
                base.fI(token);
            }
        }
    }
}
