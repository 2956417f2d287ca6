/*
 * Assembles a URL string from stored parts. w writes the scheme followed by "://", then the
 * authority from x, then the path from Y. v then appends "?" and the query from R, but only when
 * that query is not jd.tP. The bool argument is passed down unchanged and decides whether each
 * path segment, query key and query value goes through jd.tU first. ToString always uses true.
 */
using dds240O;

namespace dds240O
{
    internal class Osn
    {
        private string scheme;

        private string host;

        private readonly LCd<string> pathSegments = new LCd<string>();

        private readonly gUk<string, string> queryParameters = new gUk<string, string>();

        /// <summary>
        /// A negative port, including the default -1, means no ":port" is written after the host.
        /// </summary>
        private int port = -1;

        private bool trailingSlash = false;

        public Osn()
        {
        }

        public override string ToString()
        {
            string text = this.v(true);
            return text;
        }

        public string v(bool a)
        {
            string text = this.w(a);
            OFj oFj = new OFj(text);
            string text2 = this.R(a);

            bool flag2 = jd.tP(text2);
            if (!flag2)
            {
                oFj.WW("?").WW(text2);
            }
            string result = oFj.ToString();
            return result;
        }

        public string w(bool a)
        {
            OFj oFj = new OFj();

            bool flag = this.scheme != null;
            if (flag)
            {
                oFj.WW(this.scheme).WW("://");
            }

            string text = this.x();
            flag = text != null;
            if (flag)
            {
                oFj.WW(text);
            }
            string text2 = this.Y(a);
            oFj.WW(text2);
            string result = oFj.ToString();
            return result;
        }

        public string Y(bool a)
        {
            LCd<string> segments;

            // notEncoded is the inverse of a, so the jd.tU copy is made only when a is true. The
            // copy leaves pathSegments itself unchanged.
            bool notEncoded = !a;
            if (!notEncoded)
            {
                segments = new LCd<string>(this.pathSegments.jD());

                using (Okz<string> enumerator = this.pathSegments.a())
                {
                    while (enumerator.MoveNext())
                    {
                        string item = enumerator.Current;
                        segments.Add(jd.tU(item));
                    }
                }
            }
            else
            {
                segments = this.pathSegments;
            }

            OFj builder = new OFj();

            // With no segments, only the trailing slash can be written. An empty path with
            // trailingSlash set gives "/", and without it gives an empty string.
            bool hasSegments = segments.jD() != 0;
            if (hasSegments)
            {
                builder.WW("/").WW(jd.Ik("/", segments));
            }

            bool noTrailingSlash = !this.trailingSlash;
            if (!noTrailingSlash)
            {
                builder.WW("/");
            }
            string result = builder.ToString();
            return result;
        }

        public string R(bool a)
        {
            OFj builder = new OFj();

            string[] keys = jd.Lw<string, string>(this.queryParameters);

            int index = 0;
            while (index < keys.Length)
            {
                string key = keys[index];
                string value = this.queryParameters.T(key);
                string encodedKey = (a ? jd.tU(key) : key);
                string encodedValue = (a ? jd.tU(value) : value);
                // Every pair ends with "&". For {a=1, b=2} the builder holds a=1&b=2& until the
                // last character is cut below.
                builder.WW(encodedKey).WW("=").WW(encodedValue).WW("&");
                index++;
            }
            // The cut runs only when something was written. No parameters therefore gives an empty
            // query, and v then adds no "?".
            bool hasContent = builder.F() != 0;
            if (hasContent)
            {
                builder.C(builder.F() - 1);
            }
            string result = builder.ToString();
            return result;
        }

        public string x()
        {
            string result;

            // A null host makes the authority null, and w then writes nothing between the scheme
            // and the path.
            bool flag = this.host == null;
            if (flag)
            {
                result = null;
            }
            else
            {
                bool flag2 = this.port < 0;
                if (flag2)
                {
                    result = this.host;
                }
                else
                {
                    result = this.host + ":" + this.port;
                }
            }
            return result;
        }
    }
}
