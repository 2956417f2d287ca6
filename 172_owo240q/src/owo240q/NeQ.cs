namespace owo240q
{
    /// <summary>
    /// Collects the rows parsed from a JSON chunk
    /// </summary>
    internal sealed class NeQ : RzX
    {
        private epX<Rfz> rows;

        public NeQ()
        {
            this.rows = new epX<Rfz>();
        }

        public epX<Rfz> w()
        {
            epX<Rfz> result = this.rows;
            return result;
        }

        public void OI(Rfz row)
        {
            // Each row is cloned, as the parser may reuse the row object it passes in.
            this.rows.Add((Rfz)row.Clone());
        }
    }
}
