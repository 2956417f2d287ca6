namespace QueryRewriting
{
    internal sealed class TaggedOptionalAlgorithm
    {
        public byte[] Data = EmptyArrays.edg;
        public string Label = null;
        public OptionalAlgorithm Algorithm = null;

        /// <summary>
        /// Data is required; the time string and algorithm are optional, and the time string is
        /// read only when the next tag is a GeneralizedTime.
        /// </summary>
        public void ReadTaggedOptionalAlgorithm(AsnParser a, int tag)
        {
            a.BeginElement(tag);
            this.Data = a.ReadContent();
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
            a.EndElement();
        }

        public void WriteTaggedOptionalAlgorithm(AsnBuilder a, int tag)
        {
            a.BeginElement(tag);
            a.WriteOctetString(this.Data);
            if (this.Label != null) a.WriteGeneralizedTimeString(this.Label);
            if (this.Algorithm != null) this.Algorithm.WriteOptionalAlgorithm(a);
            a.EndElement();
        }        
    }
}
