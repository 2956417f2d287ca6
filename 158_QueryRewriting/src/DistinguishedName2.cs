/*
 * Each instance is a SEQUENCE of an OID Label and an optional nested SEQUENCE of NameValuePair
 * entries. The static helpers read or write a run of such sequences at the current position and
 * leave the surrounding container to the caller, as AlgorithmSetWithNames does.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class DistinguishedName2
    {
        public string Label = "";
        public List<NameValuePair> Pairs = null;

        public void ReadDistinguishedName(AsnParser d)
        {
            d.BeginSequence();
            this.Label = d.ReadObjectIdentifier();
            // Pairs stays null when nothing follows the OID, and write omits the inner sequence
            // only in that case, so an empty but present sequence is preserved.
            if (d.HasMoreChildren())
            {
                this.Pairs = new List<NameValuePair>();
                d.BeginSequence();
                while (d.HasMoreChildren())
                {
                    NameValuePair val = new NameValuePair();
                    val.ReadNameValuePair(d);
                    this.Pairs.Add(val);
                }
                d.EndSequence();
            }
            d.EndSequence();
        }

        public void WriteDistinguishedName(AsnBuilder e)
        {
            e.BeginSequence();
            e.WriteObjectIdentifier(this.Label);
            if (this.Pairs != null)
            {
                e.BeginSequence();
                for (int i = 0; i < this.Pairs.Count; ++i)
                {
                    NameValuePair val = this.Pairs[i];
                    val.WriteNameValuePair(e);
                }
                e.EndSequence();
            }
            e.EndSequence();
        }

        /// <summary>
        /// Consumes every remaining child of the open container and appends to l without clearing
        /// it.
        /// </summary>
        public static void ReadDistinguishedNames(AsnParser d, List<DistinguishedName2> l)
        {
            while (d.HasMoreChildren())
            {
                DistinguishedName2 name = new DistinguishedName2();
                name.ReadDistinguishedName(d);
                l.Add(name);
            }
        }

        public static void WriteDistinguishedNames(List<DistinguishedName2> l, AsnBuilder e)
        {
            for (int i = 0; i < l.Count; ++i)
            {
                DistinguishedName2 name = l[i];
                name.WriteDistinguishedName(e);
            }
        }
    }
}
