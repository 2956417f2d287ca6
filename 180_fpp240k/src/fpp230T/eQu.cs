namespace fpp230T
{
    internal sealed class eQu : eLu
    {
        private int storedValue = 0x00;

        protected internal eQu(eWs statements, euT connection, eho query) : base(eQu.BuildScript(statements, connection), connection, query)
        {
            return;
        }

        protected internal override eAy Ib(eAz type, bool option1, bool option2)
        {
            eAy result;
            result = new eAv((eAz)0x05, option1, option2, w(), N(), this, "");
            return result;
        }

        /// <summary>
        /// Joins statements with ';' until the next one would go over the limit. Only statements
        /// that fit are removed from the queue; the rest are left for a later script.
        /// </summary>
        private static string BuildScript(eWs statements, euT connection)
        {
            string result;
            eeD builder;
            bool separatorNeeded;
            string statement;
            int lastLength;
            int maxLength;
            int batchIndex;
            eQF limiter;
            builder = new eeD();
            separatorNeeded = false;
            lastLength = 0x00;
            maxLength = connection.FF();
            batchIndex = 0x00;
            limiter = new eQF(maxLength, connection.FP());
            while (statements.J() > 0)
            {
                maxLength = limiter.L(builder, batchIndex++);
                statement = statements.w();
                if (separatorNeeded)
                {
                    builder.CS(";");
                }
                builder.CS(statement);
                // The check includes the ';' separator. When a statement is rejected, both the
                // separator and the statement are cut away. A first statement is always kept.
                if (builder.R() > maxLength && separatorNeeded)
                {
                    builder.L(lastLength);
                    break;
                }
                // The separator flag is set only after a statement is accepted, so the first
                // statement never gets a leading ';'.
                separatorNeeded = true;
                statements.H();
                lastLength = builder.R();
            }
            result = builder.ToString();
            return result;
        }

        public void w(int value)
        {
            storedValue = value;
            return;
        }

        public int J()
        {
            int value;
            value = storedValue;
            return value;
        }
    }
}
