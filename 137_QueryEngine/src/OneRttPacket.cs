/*
 * Short-header application packet. WriteBody puts the session's key phase into bit 2 of the first
 * byte, makes sure the application keys exist and encrypts with the client's keys. ReadBody picks
 * the server key generation that fits the packet's key phase and number, driving the session's
 * key-update state as it goes, then decrypts. Any failure in that step is rethrown as a
 * CertificateException.
 */
namespace QueryEngine {
internal sealed class OneRttPacket : Packet {

    protected internal byte[] Payload = SessionBase.EmptyBytes;

    public OneRttPacket() {
        FirstByte = (byte) 0x40;
    }

    public override int GetPacketType() {
        int response = 2;
        return response;
    }

    public void SetPayload(byte[] payload) {
        Payload = payload;
    }

    public override void WriteBody(QuicBuffer buffer, TlsHandshakeSession session) {
        int start = ((IBufferCursor) buffer).W();
        // Phase 1 turns 0x40 into 0x44; phase 0 leaves the byte unchanged.
        FirstByte |= (byte) (session.GetKeyPhase() << 2);
        buffer.k((int) FirstByte);
        buffer.x(Payload);

        try {
            session.EnsureAppKeys();
        }
        catch (System.Exception error) {
            throw new CertificateException("Failed to compute app keys: " + CertificateException.T(error));
        }

        WriteEncryptedPayload(buffer, start, session.GetClientAppKeys());
        PayloadEnd = ((IBufferCursor) buffer).W() - start;
    }

    public override void ReadBody(QuicBuffer buffer, TlsHandshakeSession session) {
        int start = ((IBufferCursor) buffer).W();
        FirstByte = (byte) (buffer.B() & 0xff);
        Payload = buffer.Wv(8);

        try {
            session.EnsureAppKeys();
        }
        catch (System.Exception error) {
            throw new CertificateException("Failed to compute app keys: " + CertificateException.T(error));
        }

        PacketProtectionKeys keys = session.GetServerAppKeys();
        // Captured before ReadPacketNumber runs and handed to DecryptPayload as the length.
        int payloadLength = buffer.M();

        try {
            ReadPacketNumber(buffer, start, keys);

            // During a key update, packets numbered below the one that started it still use the
            // previous keys, until Clock.F() reaches the session's key-update start time and the
            // update ends.
            if (session.IsKeyUpdating()) {
                if (Clock.F() >= session.GetKeyUpdateStartTime()) {
                    session.EndKeyUpdating();
                } else {
                    if (PacketNumber < session.GetKeyUpdatePacketNumber()) {
                        keys = session.GetPreviousKeys();
                    }
                }
            } else {
                // A key phase bit that differs from the session's starts an update: keys are
                // rotated, this packet number and its phase are recorded, and the new server keys
                // decrypt it.
                if ((FirstByte & 4) >> 2 != session.GetKeyPhase()) {
                    session.RotateKeys();
                    session.StartKeyUpdating(PacketNumber, (int) ((FirstByte & 4) >> 2));
                    keys = session.GetServerAppKeys();
                }
            }

            DecryptPayload(buffer, start, payloadLength, keys);
        }
        catch (System.Exception error) {
            throw new CertificateException(error);
        }

        PayloadEnd = ((IBufferCursor) buffer).W() - start;
    }

    public override string ToString() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("[APP        ] ");
        builder.Append("PkNum(" + PacketNumber + ") ");
        builder.Append("KeyPhaseBit(" + ((FirstByte & 4) >> 2) + ")");
        base.AppendFrames(builder);
        string str = builder.ToString();
        return str;
    }
}
}
