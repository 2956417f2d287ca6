/*
 * Keeps a list of AttributeTypeAndValue items that are read from and written to one set element,
 * and compares two such lists without regard to order.
 */
namespace QueryRewriting
{
    internal sealed class AttributeSet
    {
        public System.Collections.Generic.List<AttributeTypeAndValue> Attributes = new System.Collections.Generic.List<AttributeTypeAndValue>();

        public void Decode(AsnParser parser)
        {
            // Items are appended in stream order until the set has no more children; an empty set
            // leaves the list empty.
            parser.BeginSet();
            while (parser.HasMoreChildren())
            {
                AttributeTypeAndValue item = new AttributeTypeAndValue();
                item.Decode(parser);
                this.Attributes.Add(item);
            }

            parser.EndSet();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSet();
            int index = 0;
            while (index < this.Attributes.Count)
            {
                AttributeTypeAndValue item = this.Attributes[index];
                item.Encode(builder);
                index++;
            }

            builder.EndSet();
        }

        /// <summary>
        /// Equality needs equal counts and each item of this list to equal some item of the other,
        /// so {a, b} equals {b, a}. Item equality comes from AttributeTypeAndValue.Equals, which
        /// also compares the private tag.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ( ! (obj is AttributeSet))
            {
                return false;
            }

            // The type check runs first, so a null argument returns false before the reference
            // shortcut is reached.
            if ((object)this == obj)
            {
                return true;
            }

            AttributeSet other = (AttributeSet)obj;
            int count = this.Attributes.Count;
            if (count != other.Attributes.Count)
            {
                return false;
            }

            int outer = 0;
            while (outer < count)
            {
                AttributeTypeAndValue item = this.Attributes[outer];
                bool found = false;
                int inner = 0;
                while (inner < count)
                {
                    if (item.Equals(other.Attributes[inner]))
                    {
                        found = true;
                        break;
                    }

                    inner++;
                }

                if ( ! found)
                {
                    return false;
                }

                outer++;
            }

            return true;
        }

    }
}
