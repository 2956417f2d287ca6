namespace fpp240k
{
    /// <summary>
    /// ReadyForQuery (B): the server is ready for a new query.
    /// </summary>
    internal sealed class HLK : HKy
    {

        /// <summary>
        /// Transaction status:
        /// 
        /// 'I' if idle (not in a transaction block); 'T' if in a transaction block;
        /// or 'E' if in a failed transaction block (queries will be rejected until block is ended). 
        /// </summary>
        private string status;

        public override MessageType Qj()
        {
            return BackendMessageType.Q;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            // Only the first byte is read; it is the one-letter transaction status.
            status = A(data, 0, 1);
            return data;
        }

        public NGO R()
        {
            // Any status other than T or E, including a null status before parsing, maps to Idle.
            string st = status;
            if (Npe.O(st, "T"))
            {
                return NGO.IdleWithBlock;
            }
            else if (Npe.O(st, "E"))
            {
                return NGO.FailedBlock;
            }
            else
            {
                return NGO.Idle;
            }
        }

        public override string ToString()
        {
            return base.ToString() + "(trans. status: " + status + ")";
        }
    }
}
