/*
 * Reads a SEQUENCE of up to three optional integers, each recognised by its tag: a universal
 * INTEGER, then primitive [0] and [1]. Fields that are not present keep their previous values.
 */
using System;

namespace QueryRewriting
{
    internal sealed class ExtendedParameters
    {
        public int Version = 0;
        public int OptionalFirst = 0;
        public int OptionalSecond = 0;

        public void ReadOptionalFields(AsnParser a)
        {
            a.BeginSequence();

            if (a.HasMoreChildren() && a.PeekTag() == 2)
                this.Version = a.DecodeInteger();
            if (a.HasMoreChildren() && a.PeekTag() == 128)
                this.OptionalFirst = a.DecodeInteger();
            if (a.HasMoreChildren() && a.PeekTag() == 129)
                this.OptionalSecond = a.DecodeInteger();

            a.EndSequence();
        }

        public void WriteOptionalFields(AsnBuilder a)
        {
            a.BeginSequence();
            // Zero or negative values count as absent and are omitted, so a 0 read from input is
            // not written back.
            if (this.Version > 0)
                a.WriteInteger(this.Version);
            if (this.OptionalFirst > 0)
                a.WriteTaggedInteger(128, this.OptionalFirst);
            if (this.OptionalSecond > 0)
                a.WriteTaggedInteger(129, this.OptionalSecond);
            a.EndSequence();
        }
    }
}
