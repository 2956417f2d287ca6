/*
 * Base for cloud jobs. One helper joins a folder and a name into an object path; the other copies
 * a header map onto a request.
 */
namespace lko230y
{
    internal abstract class JTm
    {
        /// <summary>
        /// Drops one leading '/', adds '/' if the folder part is not empty and lacks one, then
        /// appends d. ("/data", "f.csv") gives "data/f.csv". A folder accepted by aE.BF becomes
        /// "/", which is then stripped, leaving only d.
        /// </summary>
        public static string m(string b, string d)
        {
            JJE builder = new JJE();

            if (aE.BF(b))
                b = "/";

            if (b[0] == '/')
                builder.CM(b.Substring(1));
            else
                builder.CM(b);

            if (builder.P() > 0 && builder.o(builder.P() - 1) != '/')
                builder.CM("/");

            builder.CM(d);
            string path = builder.ToString();
            return path;
        }

        /// <summary>
        /// A null map adds nothing.
        /// </summary>
        public static void I(JD b, JBm d)
        {
            if (d != null)
            {
                JBV names = d.F();

                while (names.HL())
                {
                    string name = (string)names.HT();
                    string value = (string)d.h(name);
                    b.B(name, value);
                }
            }
        }

        protected JTm()
        {
        }
    }
}
