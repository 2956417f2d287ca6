/*
 * Abstract base that holds shared state for batch operations: the context Q, the connection r and
 * its settings a, the writer w, and the per-item results drm and M with a count drl. L writes a
 * "q" field matching "_id" to one value. It accepts only a PTL comparison between a PLX column
 * named "_id" and a PNe, in either order, and throws otherwise. ur clears drl and w, so w must be
 * set again before L is next used.
 */
using System;

namespace dgp230B
{
    internal abstract class vMZ : vsL
    {
        protected internal vsH w;
        protected internal readonly MH Q;
        protected internal readonly vTL a;
        protected internal readonly vHR r;
        protected internal string drk;
        protected internal PcF k = null;
        protected internal int[] drm;
        protected internal Exception[] M;
        protected internal int drl = 0;

        protected internal vMZ(MH context, vHR connection)
        {
            this.Q = context;
            this.a = connection.U();
            this.r = connection;
        }

        protected internal void L(PHR statement, jPW parameters)
        {

            PTM criteria = statement.AQ();
            if (!(criteria is PTL))
            {
                var reason = "The query '{0}' is not supported.";
                var args = new[] { statement.ToString() };
                throw vTO.G(null, reason, args);
            }

            PTL comparison = (PTL)statement.AQ();
            PNe parameter = null;
            PLX idColumn = null;

            // Accepts both `_id = ?` and `? = _id`. Any other column, operand kind or shape raises
            // "not supported".
            if (comparison.G() is PLX && Ga.uQ("_id", comparison.J()) && comparison.m() is PNe)
            {
                idColumn = (PLX)comparison.G();
                parameter = (PNe)comparison.m();
            }
            else if (comparison.m() is PLX && Ga.uQ("_id", comparison.o()) && comparison.G() is PNe)
            {
                idColumn = (PLX)comparison.m();
                parameter = (PNe)comparison.G();
            }
            else
            {
                var reason = "The query '{0}' is not supported.";
                var args = new[] { statement.ToString() };
                throw vTO.G(null, reason, args);
            }

            this.w.c("q", 3);

            // The column type comes from the context, drk, the table's D() and idColumn's type
            // chain, so idColumn.W() must be non-null.
            int columnType = vRs.b(this.Q, this.drk, statement.AY().D(), "_id", idColumn.W().J().R());

            if (parameter.sK())
            {
                vRs.f("_id", PMa.EqualTo, parameter, columnType, this.w, this.a);
            }
            else
            {
                // When sK() is false, the value is looked up in parameters by parameter.D(). A
                // missing or null value leaves PNu.W(), and anything else is sent as its ToString
                // text tagged PNO.OTHER.
                var value = PNu.W();
                if (parameters != null)
                {
                    jWZ boundParameter = RW.k(parameters, parameter.D());
                    if (boundParameter != null && boundParameter.o() != null)
                    {
                        value = new PNu(PNO.OTHER, boundParameter.o().ToString());
                    }
                }

                vRs.f("_id", value, columnType, false, this.w);
            }

            this.w.v();
        }

        /// <summary>
        /// Throws for every call. code is ignored and only message is kept.
        /// </summary>
        public void xV(int code, string message)
        {
            throw new Exception(message);
        }

        /// <summary>
        /// Reads by index with no range check, so an index outside drm (or M in we) throws.
        /// </summary>
        public int uZ(int index)
        {
            int r = drm[index];
            return r;
        }

        public Exception we(int index)
        {
            Exception r = M[index];
            return r;
        }

        public int uP()
        {
            int r = drl;
            return r;
        }

        /// <summary>
        /// Does nothing with the name or value.
        /// </summary>
        public void KB(string name, string value)
        {
        }

        public void ur()
        {
            this.drl = 0;
            this.w = (vsH)null;
        }
    }
}
