/*
 * Extends njx with a list of Slp schema columns. SlM hands this list to Slg and walks it when it
 * emits schema-only rows.
 */
namespace ehp200V
{
	internal class Slj : njx
    {
        private nlQ<Slp> schemaColumns = new nlQ<Slp>();

        public Slj(nja source, nlQ<nMh> tables)
            : base(source.Vj(), source.VC(), source.VC(), source.ee(), source.eW(), source.eH(), tables, source.m(), source.eX(), source.x(), source.v(), source.R(), new Sdr())
        {
        }

        public Slj(Sdr settings)
            : base(settings)
        {
        }

        /// <summary>
        /// An njx source contributes all of its tables; any other source contributes only its
        /// single VK() table.
        /// </summary>
        public static nlQ<nMh> U(nja source)
        {
            nlQ<nMh> tables = new nlQ<nMh>();
            if (source is njx)
                tables.L(((njx)source).s());
            else
                tables.Add(source.VK());
            return tables;
        }

        public nlQ<Slp> p()
        {
            return schemaColumns;
        }

        public void L(nlQ<Slp> columns)
        {
            schemaColumns = columns;
        }

        public override object VT()
        {
            Slj rval = new Slj(new Sdr());
            rval.m(this);
            return rval;
        }

        protected internal void m(nlg other)
        {
            base.AQ(other);
            Slj source = (Slj)other;
            // Null stays null; otherwise the list's VT() result is stored. The cast requires other
            // to be an Slj.
            schemaColumns = source.schemaColumns == null ? null : (nlQ<Slp>)source.schemaColumns.VT();
        }
    }
}
