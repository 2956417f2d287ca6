/*
 * Decodes an outer SEQUENCE that holds an inner SEQUENCE of AlgorithmEntry items and, optionally,
 * a second SEQUENCE of DistinguishedName2 values. It only reads; there is no matching writer.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class AlgorithmSetWithNames
    {
        public List<AlgorithmEntry> Algorithms = new List<AlgorithmEntry>();
        public List<DistinguishedName2> Names = null;

        public void ReadAlgorithmSet(AsnParser a)
        {
            a.BeginSequence();

            a.BeginSequence();
            while (a.HasMoreChildren())
            {
                AlgorithmEntry entry = new AlgorithmEntry();
                entry.ReadAlgorithmEntry(a);
                this.Algorithms.Add(entry);
            }
            a.EndSequence();

            // Names stays null when the outer sequence ends after the algorithm list, so an absent
            // name list differs from an empty one.
            if (a.HasMoreChildren())
            {
                this.Names = new List<DistinguishedName2>();
                a.BeginSequence();
                DistinguishedName2.ReadDistinguishedNames(a, this.Names);
                a.EndSequence();
            }
            a.EndSequence();
        }
    }
}
