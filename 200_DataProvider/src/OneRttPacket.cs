/*
 * Reads and writes short-header packets protected with the application keys. The header is one
 * flags byte plus the destination ID with no length prefix, and there is no length field, so the
 * payload runs to the end of the buffer. On read it follows key updates: a changed key-phase bit
 * rotates the keys, and until a deadline, packets numbered below the update point still use the
 * previous keys.
 */
using System;
using System.Text;

namespace DataProvider {
    internal sealed class OneRttPacket : QuicPacket {
        protected internal byte[] DestinationConnectionId = ByteConstants.DefaultKey;

        public OneRttPacket() {
            // 64 leaves the long-header bit clear, and ReadPacket treats any first byte without
            // that bit as this type.
            HeaderFlags = 64;
        }

        public override int GetTypeCode() {
            return 2;
        }

        public void SetDestinationConnectionId(byte[] connectionId) {
            DestinationConnectionId = connectionId;
        }

        public override void WriteBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            int start = buffer.GetPosition();
            // Puts the handshake's key phase into bit 2 before the flags byte is written.
            HeaderFlags |= handshake.GetKeyPhase() << 2;
            buffer.WriteByteValue(HeaderFlags);
            buffer.Append(DestinationConnectionId);
            try {
                handshake.DeriveApplicationKeys();
            }
            catch (Exception e) {
                throw new ArchiveException("Failed to compute app keys: " + ArchiveException.A(e));
            }

            WriteEncryptedPacket(buffer, start, handshake.GetClientAppKeys());
            EncodedLength = buffer.GetPosition() - start;
        }

        public override void ReadBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            int start = buffer.GetPosition();
            HeaderFlags = buffer.ReadByte() & 255;
            // Always reads exactly 8 bytes of destination ID, since the short header carries no
            // length.
            DestinationConnectionId = buffer.ReadBytes(8);
            try {
                handshake.DeriveApplicationKeys();
            }
            catch (Exception e) {
                throw new ArchiveException("Failed to compute app keys: " + ArchiveException.A(e));
            }

            PacketKeys keys = handshake.GetServerAppKeys();
            // Taken before the packet number is read, so it covers the packet number, ciphertext
            // and 16-byte tag, which DecryptFrames subtracts.
            int length = buffer.RemainingCount();
            try {
                ReadProtectedHeader(buffer, start, keys);
                // Read only after header protection is removed, because the key-phase bit is
                // masked on the wire.
                int keyPhase = (HeaderFlags & 4) >> 2;
                if (handshake.IsKeyUpdating()) {
                    // Before the deadline, packets numbered below the one that started the update
                    // are decrypted with the previous keys; after it, the update is ended and the
                    // current keys are used.
                    if (IoUtil.UtcNowMillis() < handshake.GetKeyUpdateDeadline()) {
                        keys = PacketNumber < handshake.GetKeyUpdatePacketNumber() ? handshake.GetPreviousKeys() : keys;
                    }
                    else {
                        handshake.EndKeyUpdate();
                    }
                }
                else if (keyPhase != handshake.GetKeyPhase()) {
                    handshake.RotateKeys();
                    handshake.BeginKeyUpdate(PacketNumber, keyPhase);
                    keys = handshake.GetServerAppKeys();
                }

                DecryptFrames(buffer, start, length, keys);
            }
            catch (Exception e) {
                throw new ArchiveException(e);
            }

            EncodedLength = buffer.GetPosition() - start;
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[APP        ] ");
            builder.Append("PkNum(" + PacketNumber + ") ");
            builder.Append("KeyPhaseBit(" + ((HeaderFlags & 4) >> 2) + ")");
            AppendFrameDescriptions(builder);
            return builder.ToString();
        }
    }
}
