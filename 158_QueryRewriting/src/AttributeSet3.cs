/*
 * Keeps an ordered list of labelled ByteStringList attributes, read from and written to one
 * element whose tag defaults to 49, the universal constructed SET. Attributes arrive by decoding,
 * by AddAttribute with a single value, or in two steps: BeginAttribute hands out a fresh
 * AsnBuilder, and CommitPendingAttribute stores its bytes as the attribute's only item.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QueryRewriting
{
    internal sealed class AttributeSet3
    {
        public AttributeSet3() : this(49) { }

        public int Tag = 49;

        List<ByteStringList> attributes = new List<ByteStringList>();
        AsnBuilder pendingBuilder = null;
        ByteStringList pendingAttribute = null;

        public AttributeSet3(int tag) { Tag = tag; }

        /// <summary>
        /// Clears the list first, so a reused instance holds only this element's attributes; the
        /// element is opened with the current Tag, so set Tag before calling.
        /// </summary>
        public void ReadAttributes(AsnParser parser)
        {
            attributes.Clear();
            parser.BeginElement(Tag);
            while (parser.HasMoreChildren())
            {
                ByteStringList attribute = new ByteStringList();
                attribute.Decode(parser);
                attributes.Add(attribute);
            }
            parser.EndElement();
        }

        public void WriteAttributes(AsnBuilder writer)
        {
            writer.BeginElement(Tag);
            for (int i = 0; i < attributes.Count; ++i)
            {
                ByteStringList x = attributes[i];
                x.Encode(writer);
            }
            writer.EndElement();
        }

        /// <summary>
        /// Returns the first attribute whose Label equals label, or null; later attributes with the
        /// same label are never reached.
        /// </summary>
        public ByteStringList FindAttribute(string label)
        {
            int count = attributes.Count;
            for (int i = 0; i < count; ++i)
            {
                ByteStringList s = attributes[i];

                if (s.Label.Equals(label))
                    return s;
            }
            return null;
        }

        public bool HasAttribute(string label) { return (FindAttribute(label) != null); }

        /// <summary>
        /// Appends without looking for an existing label, so duplicates can occur and FindAttribute
        /// returns the earlier one.
        /// </summary>
        public void AddAttribute(string label, byte[] value)
        {
            ByteStringList attribute = new ByteStringList();
            attribute.Label = label;
            attribute.Items.Add(value);
            this.attributes.Add(attribute);
        }

        /// <summary>
        /// Copies the tag and the list entries only: the ByteStringList objects are shared with
        /// other, so changing one attribute's items affects both sets.
        /// </summary>
        public void CopyAttributesFrom(AttributeSet3 other)
        {
            this.Tag = other.Tag;
            this.attributes.Clear();
            this.attributes.AddRange(other.attributes);
        }

        /// <summary>
        /// Only one attribute can be pending; calling this again before committing discards the
        /// previous builder and label.
        /// </summary>
        public AsnBuilder BeginAttribute(string label)
        {
            pendingAttribute = new ByteStringList();
            pendingAttribute.Label = label;
            pendingBuilder = new AsnBuilder();
            return pendingBuilder;
        }

        /// <summary>
        /// Does nothing unless BeginAttribute ran since the last commit, and clears both pending
        /// fields afterwards, so a repeated call is a no-op.
        /// </summary>
        public void CommitPendingAttribute()
        {
            if (pendingBuilder != null && pendingAttribute != null)
            {
                pendingAttribute.Items.Add(pendingBuilder.GetBytes());
                this.attributes.Add(pendingAttribute);
                pendingBuilder = null;
                pendingAttribute = null;
            }
        }

        public byte[] ToBytes()
        {
            AsnBuilder encoder = new AsnBuilder();
            this.WriteAttributes(encoder);
            byte[] result = encoder.GetBytes();
            return result;
        }
    }
}
