namespace fpp220m
{
    internal sealed class BCq : BoJ
    {
        protected internal BCq(BTP statements, Bdn connection, BoT context) : base(BuildBatch(statements, connection), connection, context)
        {
        }
        /// <summary>
        /// Joins statements with ";" until the length limit is reached. Statements that fit are
        /// removed from the source, and the rest stay queued for later batches.
        /// </summary>
        private static string BuildBatch(BTP statements, Bdn connection)
        {
            Xrd batch = new Xrd();
            bool hasStatements = false;
            int lastLength = 0;
            int maxLength = connection.EE();
            int blockIndex = 0;
            Bwe calculator = new Bwe(maxLength, connection.EI());
            while (statements.n() > 0)
            {
                maxLength = calculator.H(batch, blockIndex++);
                string statement = statements.U();
                if (hasStatements)
                {
                    batch.Nx(";");
                }
                batch.Nx(statement);
                // hasStatements is set only after a statement is taken, so the separator before a
                // rejected statement is also cut off by the truncation.
                if (!(batch.O() > maxLength) || !hasStatements)
                {
                    hasStatements = true;
                    lastLength = batch.O();
                    statements.D();
                }
                else
                {
                    // This truncates to the last good length. A first statement is always taken,
                    // even when too long, so the batch is never empty.
                    batch.E(lastLength);
                    break;
                }
            }
            return batch.ToString();
        }
        /// <summary>
        /// The requested type is ignored and the result is always built with Big.tJ and an empty
        /// string.
        /// </summary>
        protected internal override Bum Fw(Big type, bool firstFlag, bool secondFlag)
        {
            return new Buz(Big.tJ, firstFlag, secondFlag, B(), H(), this, "");
        }
    }
}
