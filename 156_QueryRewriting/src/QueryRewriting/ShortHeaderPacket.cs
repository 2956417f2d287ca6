/*
 * A short-header packet in the application packet-number space 2. Its first byte carries the
 * key-phase bit (value 4), its connection ID has a fixed size and it has no length field. Reading
 * decides which application key set opens the payload, following key updates through the
 * TlsSession.
 */
using System;
using System.Text;
namespace QueryRewriting {
    internal sealed class ShortHeaderPacket : QuicPacket {
        protected internal byte[] ConnectionId = CryptoSettings.a;
        public ShortHeaderPacket() {
            HeaderFlags = 64;
        }
        public override int PacketNumberSpace() {
            return 2;
        }
        public void SetConnectionId(byte[] connectionId) {
            ConnectionId = connectionId;
        }
        public override void WriteBody(PacketWriter buffer, TlsSession session) {
            int start = buffer.c();
            // The session's key phase is placed in bit 2 of the first byte before the byte is
            // written and protected.
            HeaderFlags |= session.GetKeyPhase() << 2;
            buffer.CX(HeaderFlags);
            buffer.b(ConnectionId);
            try {
                session.DeriveApplicationKeys();
            } catch (Exception ex) {
                throw new PgpException("Failed to compute app keys: " + PgpException.D(ex));
            }
            EncryptAndWriteShort(buffer, start, session.GetClientApplicationKeys());
            PacketLength = buffer.c() - start;
        }
        public override void ReadBody(PacketWriter buffer, TlsSession session) {
            int start = buffer.c();
            HeaderFlags = buffer.O() & 255;
            // The connection ID is a fixed 8 bytes, because the short header has no length that
            // gives its size.
            ConnectionId = buffer.CO(8);
            try {
                session.DeriveApplicationKeys();
            } catch (Exception ex) {
                throw new PgpException("Failed to compute app keys: " + PgpException.D(ex));
            }
            PacketProtection keys = session.GetServerApplicationKeys();
            // Taken before the packet number is read, so it spans the number, the ciphertext and
            // the tag, as DecryptFrames expects.
            int length = ((BitBuffer)buffer).F();
            try {
                ReadPacketNumber(buffer, start, keys);
                // During a key update, packets numbered below the update point still use the
                // previous keys until the deadline passes, after which the update ends. Outside an
                // update, a key-phase bit that differs from the session's starts an update at this
                // packet. For example, with session phase 0, packet 40 carrying bit 1 rotates the
                // keys and records 40. A later packet 38 that arrives before the deadline is then
                // opened with the previous keys.
                if (session.IsKeyUpdating()) {
                    if (ArrayUtil.t() >= session.GetKeyUpdateDeadline()) {
                        session.EndKeyUpdating();
                    } else {
                        keys = PacketNumber < session.GetKeyUpdatePacketNumber() ? session.GetPreviousKeys() : keys;
                    }
                } else if ((HeaderFlags & 4) >> 2 != session.GetKeyPhase()) {
                    session.RotateKeys();
                    session.StartKeyUpdating(PacketNumber, (HeaderFlags & 4) >> 2);
                    keys = session.GetServerApplicationKeys();
                }
                DecryptFrames(buffer, start, length, keys);
            } catch (Exception ex) {
                throw new PgpException(ex);
            }
            PacketLength = buffer.c() - start;
        }
        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[APP        ] ");
            builder.Append("PkNum(" + PacketNumber + ") ");
            builder.Append("KeyPhaseBit(" + ((HeaderFlags & 4) >> 2) + ")");
            AppendFrames(builder);
            return builder.ToString();
        }
    }
}
