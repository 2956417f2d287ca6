/*
 * Parses a keyword, a table name and free text: the first token is skipped, the next token names
 * the table, q.O() supplies the remaining text, and CmG.W then receives the statement.
 */
namespace EvdeFen.ODBCm.OracleSalesCloud
{
    /// <summary>
    /// A statement of the form '[keyword] table text'
    /// </summary>
    class TableStatement : CoC
    {
        /// <summary>
        /// The text following the table name
        /// </summary>
        private string text;

        public TableStatement(CAE q, CCJ catalog) : base(catalog)
        {
            q.g();
            bjo = q.t().K;
            h = new CmI(bjo);
            text = q.O();
            CmG.W(this, q);
        }

        private TableStatement(CCJ catalog) : base(catalog)
        {
        }

        public string GetText()
        {
            return text;
        }

        public override object pG()
        {
            TableStatement n = new TableStatement(null);
            // Copies work in two steps: the private constructor creates an empty statement, and pV
            // then copies the base state along with the text.
            n.pV(this);
            return n;
        }

        protected override void pV(CoC o)
        {
            base.pV(o);
            TableStatement n = (TableStatement)o;
            text = n.text;
        }

        public override void pX(WZ visitor) { }
    }
}
