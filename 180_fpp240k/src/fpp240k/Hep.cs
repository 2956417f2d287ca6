/*
 * Abstract request that keeps SQL text, an options mask, a label, an extra string and a count.
 * When qG.V(options) holds, the SQL may get a RETURNING clause appended at construction. aM
 * reports 1 when qG.K or qG.f holds, and count otherwise. The NZy from the connection's Sf() is
 * created on the first ah call, and ax reads through it.
 */
using System;

namespace fpp240k
{
    internal abstract class Hep : HeH
    {
        private string sql;

        private int options;

        private string label;

        private string extra;

        private int count;

        private NZy result;

        public Hep(Hey kind, bool active, bool sync, string sql, NBq connection, NAL context, int options, string label, string extra, int count)
            : base(kind, active, sync, connection, context)
        {
            this.sql = AppendReturning(sql, options);
            this.label = ((label != null) ? label : "");
            this.extra = ((extra != null) ? extra : "");
            this.options = options;
            this.count = count;
        }

        private static string AppendReturning(string sql, int options)
        {
            // Newlines and tabs become spaces before vG.Yn looks for " RETURNING ". When it does
            // not accept the text, "INSERT INTO t VALUES (1)" becomes "INSERT INTO t VALUES (1)
            // RETURNING *". A null sql skips the check and yields " RETURNING *".
            if (!qG.V(options))
            {
                return sql;
            }
            if (sql != null && vG.Yn(sql.Replace("\n", " ").Replace("\t", " "), " RETURNING ", true))
            {
                return sql;
            }
            return sql + " RETURNING *";
        }

        public string X()
        {
            return extra;
        }

        public string I()
        {
            return label;
        }

        public string O()
        {
            return sql;
        }

        public bool J()
        {
            return qG.K(options);
        }

        public bool C()
        {
            return qG.f(options);
        }

        public bool q()
        {
            bool found;
            // Returns true only when qG.V holds and the connection's GeneratedKeys setting is
            // accepted by neither vG.nv nor a vG.Yo match with All.
            if (qG.V(options))
            {
                string keys = T().Sx().Mo("GeneratedKeys");
                found = ((!vG.nv(keys) && !vG.Yo(keys, "All")) ? true : false);
            }
            else
            {
                found = false;
            }
            return found;
        }

        public override int aM()
        {
            return J() || C() ? 1 : count;
        }

        public override NZy ah()
        {
            if (result == null)
            {
                result = T().Sf();
            }
            return result;
        }

        public override NTL ax()
        {
            // Returns null until ah has created result.
            return (result == null) ? null : result.m();
        }
    }
}
