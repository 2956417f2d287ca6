/*
 * Writes a message made of header, body, footer and status blocks as one block, and reads those
 * four blocks back from a byte array in the same order, stopping at the first incomplete one.
 */
namespace App.Counters {
using System;
using System.Data.Common;

    internal sealed class CompositeMessage : MessageBase {
        internal HeaderBlock Header = new HeaderBlock();
        internal BodyBlock Body = new BodyBlock();
        internal FooterBlock Footer = new FooterBlock();
        internal StatusBlock Status = new StatusBlock();

        public CompositeMessage() {
            this.TypeCode = 48;
            this.Status.TypeCode = 160;
        }

        public override void Serialize(PacketWriter b) {
            // The blocks and the trailing type code byte are collected in a separate writer so
            // they reach b as a single WriteBlock.
            PacketWriter d = new PacketWriter();
            this.Header.Serialize(d);
            this.Body.Serialize(d);
            this.Footer.Serialize(d);
            this.Status.Serialize(d);
            d.WriteByte(this.TypeCode);
            b.WriteBlock(d.ToArray());
        }

        protected internal override int Deserialize(byte[] b, int d) {
            // Each Read takes the offset d and returns the offset after it.
            d = this.Header.Read(b, d);

            // An incomplete block returns the offset reached, skipping later blocks and
            // ReadCommon.
            if (!this.Header.IsComplete) {
                return d;
            }

            d = this.Body.Read(b, d);

            if (!this.Body.IsComplete) {
                return d;
            }

            d = this.Footer.Read(b, d);

            if (!this.Footer.IsComplete) {
                return d;
            }

            d = this.Status.Read(b, d);

            if (!this.Status.IsComplete) {
                return d;
            }

            return d = ReadCommon(b, d);
        }
    }
}
