/*
 * Read-only pseudo item built on CyC. Its mutators either throw CRt naming Q or do nothing. The
 * derived reads fh, wQ and wG all route through the virtual wE, which throws here, so a subclass
 * supplies values by overriding wE. Writes through wz and wl route through wO, which also throws
 * unless overridden. wA, VB and pE return empty results, and any value written to those results is
 * not kept.
 */
namespace welleFen
{
    using System;

    /// <summary>melmetro for .net
    /// This class is a supertype for pseudo items (items that should
    /// not be allowed to change).
    /// </summary>
    class CyU : CyC
    {
        /// <summary>
        /// Name shown in every error message; subclasses set their own in their constructors.
        /// </summary>
        public String Q = "_dyntemp";

        public override void wN(CyC v, bool y)
        {
            throw new CRt("mirorel:item", "CopyFrom operation is not supported by " + Q);
        }

        /// <summary>
        /// Only index 1 is accepted, because a pseudo item holds at most one value per attribute;
        /// any other index throws.
        /// </summary>
        public override String fh(String n, bool EB, int i)
        {
            string v;

            if (i == 1)
            {
                v = wE(n, EB);
            }
            else
            {
                throw new CRt("mirorel:item", "Invalid index, there is only a single value for the attribute " + n + " in item " + Q);
            }
            return v;
        }

        /// <summary>
        /// Counts 1 when wE yields a value and 0 when it yields null; an exception from wE
        /// propagates.
        /// </summary>
        public override int wQ(string n, bool EB)
        {
            int i = 1;

            if (wE(n, EB) == null)
            {
                i = 0;
            }

            return i;
        }

        public override String wE(string ne, bool EB)
        {
            throw new CRt("mirorel:item", "getAttr operation is not supported by " + Q);
        }

        /// <summary>
        /// Any exception from wE is swallowed. A missing value and a failing lookup both give null,
        /// otherwise a one-element list.
        /// </summary>
        public override Cid wG(string n, bool y)
        {
            Cid vs = new Cid();
            String s = null;

            try
            {
#pragma warning disable 1591
                s = wE((string)n, (bool)y);
#pragma warning restore 1591
            }
            catch (Exception) { }

            if (s != null)
            {
                vs.Add((string)s);
            }
            else
            {
                vs = null;
            }

            return vs;
        }

        /// <summary>
        /// Only the first element is written; a null or empty list is ignored, and failures from wO
        /// are swallowed.
        /// </summary>
        public override void wz(string n, Cid v)
        {
            if (v != null && v.b() > 0)
            {
                try
                {
                    wO((string)n, (string)v.D(0));
                }
                catch (Exception) { }
            }
        }

        public override void wz(string n, string s)
        {
            try
            {
                wO((string)n, (string)s);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns a new empty list each call, so name enumeration finds nothing unless a subclass
        /// overrides it.
        /// </summary>
        public override Cid wA(string ne, bool EB)
        {
            Cid vs = new Cid();

            Cid cs = vs;
            return cs;
        }

        public override void Yk(string b, string c)
        {
            // Not Allowed...
        }

        public override void Yf(string b, string c)
        {
            // Not Allowed...
        }

        /// <summary>
        /// Returns true only when wO returns without throwing; with this class's wO that is never
        /// the case.
        /// </summary>
        public override bool wl(string name, string value)
        {
            try
            {
                wO((string)name, (string)value);
                return true;
            }
            catch (Exception) { }

            return false;
        }

        public override void wO(string n, string s)
        {
            throw new CRt("mirorel:item", "setAttr operation is not supported by " + Q);
        }


        public override void wm(String n, String v)
        {
            throw new CRt("mirorel:item", "AppendAttr operation is not supported by " + Q);
        }

        public override string VB(string b)
        {
            string v = null;
            return v;
        }

        public override void VX(string n)
        {
            throw new CRt("mirorel:item", "ClearAttr operation is not supported by " + Q);
        }

        /// <summary>
        /// A fresh map is returned on each call, so entries put into it are not retained.
        /// </summary>
        public override Cmw pE()
        {
            Cmw hs = new Cmw();
            return hs;
        }
    }

#pragma warning restore 1591

}
