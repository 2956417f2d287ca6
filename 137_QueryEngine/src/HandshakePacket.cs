/*
 * Handshake-level long-header packet. Writing protects its frames with the client's out keys.
 * Reading first has the session compute its keys and then removes protection with the server's out
 * keys. Both paths set PayloadEnd to the number of bytes from where the body started.
 */
namespace QueryEngine {
internal sealed class HandshakePacket : LongHeader {

    public HandshakePacket() {
        FirstByte = 224;
    }

    public override int GetPacketType() {
        int response = 1;
        return response;
    }

    public override void WriteBody(QuicBuffer buffer, TlsHandshakeSession session) {
        int start = ((IBufferCursor) buffer).W();
        WriteHeader(buffer);
        WriteProtectedPayload(buffer, start, session.GetClientOutKeys());
        PayloadEnd = ((IBufferCursor) buffer).W() - start;
    }

    public override void ReadBody(QuicBuffer buffer, TlsHandshakeSession session) {
        int start = ((IBufferCursor) buffer).W();
        ReadHeader(buffer);

        try {
            session.EnsureOutKeys();
        }
        catch (System.Exception error) {
            throw new CertificateException("Failed to compute handshake keys: " + CertificateException.T(error));
        }

        ReadProtectedPayload(buffer, start, session.GetServerOutKeys());
        PayloadEnd = ((IBufferCursor) buffer).W() - start;
    }

    public override string ToString() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("[HANDSHAKE  ] ");
        AppendHeader(builder);
        builder.Append(", PkNum(" + PacketNumber + ")");
        AppendFrames(builder);
        string str = builder.ToString();
        return str;
    }
}
}
