namespace QueryRewriting
{
    internal sealed class PbeParameters
    {
        public byte[] Salt = EmptyArrays.edg;
        public string Label = null;
        public OptionalAlgorithm Algorithm = null;

        /// <summary>
        /// Salt is required; the time string and algorithm are optional, and the time string is
        /// read only when the next tag is a GeneralizedTime.
        /// </summary>
        public void ReadPbeParameters(AsnParser a)
        {
            a.BeginSequence();
            this.Salt = a.ReadContent();
            if (a.HasMoreChildren())
            {
                if (a.PeekTag() == 0x18)
                {
                    this.Label = a.ReadGeneralizedTimeString();
                }
                if (a.HasMoreChildren())
                {
                    this.Algorithm = new OptionalAlgorithm();
                    this.Algorithm.ReadOptionalAlgorithm(a);
                }
            }
            a.EndSequence();
        }

        public void WritePbeParameters(AsnBuilder a)
        {
            a.BeginSequence();
            a.WriteOctetString(this.Salt);
            if (this.Label != null) a.WriteGeneralizedTimeString(this.Label);
            if (this.Algorithm != null) this.Algorithm.WriteOptionalAlgorithm(a);
            a.EndSequence();
        }
    }
}
