/*
 * Represents one relative distinguished name: a SET of attribute type-and-value entries, read and
 * written in list order. Equals treats two names as equal when they hold the same number of
 * entries and each entry here finds an equal entry in the other, in any order.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary> RelativeDistinguishedName (SET OF AttributeTypeAndValue)</summary>
    internal sealed class RelativeDistinguishedName
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSet();
            while (parser.HasMoreChildren())
            {
                AttributeTypeValue aTV = new AttributeTypeValue();
                aTV.Decode(parser);
                Attributes.Add(aTV);
            }
            parser.EndSet();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSet();

            for (int i = 0; i < Attributes.Count; i++)
            {
                AttributeTypeValue aTV = Attributes[i];
                aTV.Encode(builder);
            }

            builder.EndSet();
        }

        public override bool Equals(System.Object obj)
        {
            if (!(obj is RelativeDistinguishedName))
            {
                return false;
            }

            if ((object)this == obj)
            {
                return true;
            }

            RelativeDistinguishedName rdn2 = (RelativeDistinguishedName) obj;

            // The entry counts must match before any entry is searched for.
            int numRDN = Attributes.Count;

            if (numRDN != rdn2.Attributes.Count)
            {
                return false;
            }

            for (int j = 0; j < numRDN; j++)
            {
                AttributeTypeValue aTV = Attributes[j];
                bool foundIt = false;

                // Each entry is looked for among all of the other name's entries, so order does
                // not matter. Entries match under AttributeTypeValue.Equals, which compares tag,
                // OID and quoted value.
                for (int i = 0; i < numRDN; i++)
                {
                    if (aTV.Equals((System.Object)(rdn2.Attributes[i])))
                    {
                        foundIt = true;
                        break;
                    }
                }

                if (!foundIt)
                {
                    return false;
                }
            }

            // Reached when every entry found a partner; two empty sets also end here and compare
            // equal.
            return true;
        }

        public List<AttributeTypeValue> Attributes = new List<AttributeTypeValue>();
    }
}
