/*
 * Holds an int b, a string G and a Puu<string> T, and defines equality over all three in turn: b
 * directly, G through Equals with two nulls counting as equal, and T through H() and then ml(i)
 * for each index below that value.
 */
using System;
using MelmeTro;

namespace dwo220T
{
    internal sealed class rPM
    {
        public override bool Equals(object obj)
        {
            if (obj is rPM)
            {
                rPM other = (rPM)obj;
                if (other.b != b)
                {
                    return false;
                }
                if ((other.G == null) != (G == null) || (other.G != null && !other.G.Equals(G)))
                {
                    return false;
                }
                if ((other.T == null) != (T == null) || (other.T != null && other.T.H() != T.H()))
                {
                    return false;
                }
                if ((other.T != null) && (other.T.H() > 0))
                {
                    for (int i = 0; i < other.T.H(); i++)
                    {
                        if (!other.T.ml(i).Equals(T.ml(i)))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            // Any non-rPM object matches only when b is 0 and G is non-null and equal to it, so an
            // instance with b 0 and G "x" equals the string "x".
            return (b == 0) && (G != null) && G.Equals(obj);
        }

		// Fields
		public int b = 0;

		public string G = null;

		public Puu<string> T = null;
	}
}
