/*
 * A fixed set of four transfer schemes held in static fields, with FromName looking one up by its
 * name. The constructor is public, but FromName searches only those four.
 */
namespace fn220P
{
    /// <summary>Transfer protocol schemes.</summary>
    internal class Scheme
    {
        /// <summary>The name.</summary>
        private readonly string name;

        public Scheme(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Walks the schemes in Values order and returns the first whose name fc.wO matches; it
        /// returns null when none match, so callers must handle a missing scheme.
        /// </summary>
        public static Scheme FromName(string name)
        {
            Scheme[] schemes = Values();
            int index = 0;
            while (index < schemes.Length)
            {
                Scheme scheme = schemes[index];
                if (fc.wO(scheme.GetName(), name))
                {
                    Scheme result = scheme;
                    return result;
                }

                index++;
            }

            return null;
        }

        /// <summary>
        /// Builds a new array on each call, so callers cannot change the shared order.
        /// </summary>
        private static Scheme[] Values()
        {
            Scheme[] values = new Scheme[4];
            values[0] = Http;
            values[1] = Https;
            values[2] = Ws;
            values[3] = Wss;
            Scheme[] result = values;
            return result;
        }

        private string GetName()
        {
            string result = name;
            return result;
        }

        /// <summary>http.</summary>
        public static Scheme Http = new Scheme("http");

        /// <summary>https.</summary>
        public static Scheme Https = new Scheme("https");

        /// <summary>ws.</summary>
        public static Scheme Ws = new Scheme("ws");

        /// <summary>wss.</summary>
        public static Scheme Wss = new Scheme("wss");
    }
}
