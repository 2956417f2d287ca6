/*
 * Satisfies the cSc contract with inert results: array-returning members hand back fresh
 * zero-length arrays, object-returning members return null, Cv returns 0, CX returns false, and
 * every void member does nothing. Callers can loop over any array result without a null check but
 * must check object results for null.
 */
namespace eg220n
{
    /// <summary>Empty implementation of cSc.</summary>
    internal sealed class EmptyDataSource : cSc
    {
        public cSc CW()
        {
            return null;
        }

        public int Cv()
        {
            return 0;
        }

        public bool CX()
        {
            return false;
        }

        public EyS[] CP()
        {
            // Each call allocates a new empty array, so results are distinct instances.
            return new EyS[0];
        }

        public EGh[] In(string name)
        {
            return new EGh[0];
        }

        /// <summary>
        /// Arguments are never read, so null inputs cause no error.
        /// </summary>
        public EGR[] nI(string catalog, string schema, string name, string[] values)
        {
            return new EGR[0];
        }

        public Eyh[] uy(string catalog, string schema, string name)
        {
            return new Eyh[0];
        }

        public EGX[] uq(string catalog, string schema, string name)
        {
            return new EGX[0];
        }

        public Eyl[] nJ(string catalog, string schema, string name, int option)
        {
            return new Eyl[0];
        }

        public Eyy[] uo(string catalog, string schema, string name)
        {
            return new Eyy[0];
        }

        public EGJ[] ul(string catalog, string schema, string name)
        {
            return new EGJ[0];
        }

        public EGn[] uC(string catalog, string schema, string name)
        {
            return new EGn[0];
        }

        /// <summary>
        /// A null connection chained into Iy, uI or Il is never dereferenced.
        /// </summary>
        public cnu Iu(EGI settings)
        {
            return null;
        }

        public EGf Iy(cnu connection)
        {
            return null;
        }

        public chI uI(cnu connection, EGw command, int option)
        {
            return null;
        }

        public void Ch()
        {
        }

        public void Cb()
        {
        }

        public void Cd()
        {
        }

        public void Cr()
        {
        }

        public void Iq(bool value)
        {
        }

        public void CE()
        {
        }

        public void CS()
        {
        }

        public void CG()
        {
        }

        /// <summary>
        /// The value is discarded; nothing is stored, so Cv still returns 0.
        /// </summary>
        public void Io(int value)
        {
        }

        public void Il(cnu connection)
        {
        }
    }
}
