/*
 * Presents a single query string as a one-row result. FQ gives true once when a query is set, and
 * every column read returns that string, converted by the BA converter to the requested type when
 * a converter is given. Only the columns for which columns.ek holds are kept as fields, and the
 * index passed in is reported back by Fj.
 */
namespace EvdeFen.Cassandra
{
    internal class LiteralResultSet : IB
    {
        private int                    index;

        private eDD[]                  fields;

        private string                 query;

        private int                    position;

        private BA                     converter;

        /// <summary>
        /// With no query this result has no fields, and FQ always returns false.
        /// </summary>
        public LiteralResultSet(int index)
            : this(index, (jR)null, (string)null, (BA)null)
        {
        }

        public LiteralResultSet(int index, jR columns, string query, BA converter)
        {
            this.converter = converter;

            this.index = index;

            eLF<eDD> fields = new eLF<eDD>();

            if (columns != null)
            {
                for (int j = 0; j < columns.P(); j++)
                {
                    if (columns.ek(j))
                    {
                        fields.Add(((DA<eDD>)columns).D(j));
                    }
                }
            }

            this.fields = fields.y(typeof(eDD));

            this.query = query;

            position = -1;
        }

        public void IN(Bz generator)
        {
        }

        public bool FF()
        {
            bool result = false;
            return result;
        }

        public bool FQ()
        {
            // position starts at -1, so the first call compares -1 < 0 and returns true, while
            // later calls find 0 or more and return false.
            bool result = query != null && position++ < 0;
            return result;
        }

        public bool Io(int index)
        {
            bool result = false;
            return result;
        }

        public void Fb()
        {
        }

        public eDD[] FT()
        {
            eDD[] result = this.fields;
            return result;
        }

        /// <summary>
        /// The position does not pick the value; the type comes from the first field, or 16 when
        /// there are no fields.
        /// </summary>
        public object Ie(int position)
        {
            object result;

            if (this.fields != null && this.fields.Length > 0)
            {
                result = GG(position, this.fields[0].U());
            }
            else
            {
                result = GG(position, 16);
            }

            return result;
        }

        public object GG(int position, int type)
        {
            object result;

            if (query != null && converter != null)
            {
                result = converter.J(query, type, 0);
            }
            else
            {
                result = query;
            }

            return result;
        }

        public int Fc()
        {
            int result = this.fields.Length;
            return result;
        }

        public int Fj()
        {
            int result = this.index;
            return result;
        }
    }
}
