namespace QueryRewriting
{
    internal sealed class TaggedOptionalAlgorithm
    {
        public byte[] Data = EmptyArrays.edg;
        public string Label = null;
        public OptionalAlgorithm Algorithm = null;

        /// <summary>
        /// Data is required; the time string and algorithm are optional, and the algorithm is read
        /// only after a time string.
        /// </summary>
        public void ReadTaggedOptionalAlgorithm(AsnParser a, int tag)
        {
            a.BeginElement(tag);
            this.Data = a.ReadContent();
            if (a.HasMoreChildren())
            {
                this.Label = a.ReadGeneralizedTimeString();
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
            // As in PbeParameters, an algorithm written without a label will not read back in the
            // same place.
            if (this.Label != null) a.WriteGeneralizedTimeString(this.Label);
            if (this.Algorithm != null) this.Algorithm.WriteOptionalAlgorithm(a);
            a.EndElement();
        }        
    }
}
