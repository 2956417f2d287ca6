/*
 * Initial-level long-header packet that carries a token between the header and the protected
 * payload. WriteBody writes the token with a length prefix after the header. ReadBody reads the
 * varint length and then the token, in that order, before decrypting. Writing uses the client
 * in-keys and reading the server in-keys.
 */
namespace QueryEngine {
internal sealed class InitialPacket : LongHeader {
    /// <summary>
    /// Despite its name, this sets the token that WriteBody writes.
    /// </summary>
    public void SetPayload(byte[] payload) {
        token = payload;
    }

    private byte[] token = SessionBase.EmptyBytes;

    public InitialPacket() {
        FirstByte = (byte) 0xc0;
    }

    public override int GetPacketType() {
        int code = 0;
        return code;
    }

    public override void WriteBody(QuicBuffer buffer, TlsHandshakeSession session) {
        int start = ((IBufferCursor) buffer).W();
        WriteHeader(buffer);
        buffer.WriteLengthPrefixedBytes(token);
        WriteProtectedPayload(buffer, start, session.GetClientInKeys());
        PayloadEnd = ((IBufferCursor) buffer).W() - start;
    }

    public override void ReadBody(QuicBuffer buffer, TlsHandshakeSession session) {
        int start = ((IBufferCursor) buffer).W();
        ReadHeader(buffer);
        long tokenLength = buffer.ReadVarInt();

        // A negative length, or one larger than buffer.M(), is rejected before any bytes are
        // taken, e.g. 50 when M() is 40 throws.
        if (tokenLength < 0L || tokenLength > buffer.M()) {
            throw new CertificateException("Invalid token length: " + tokenLength);
        }

        token = buffer.Wv((int) tokenLength);
        ReadProtectedPayload(buffer, start, session.GetServerInKeys());
        PayloadEnd = ((IBufferCursor) buffer).W() - start;
    }

    public override string ToString() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("[INITIAL    ] ");
        AppendHeader(builder);
        builder.Append(", Token(" + RandomHexUtil.ToHex(token) + ")");
        builder.Append(", PkNum(" + PacketNumber + ")");
        AppendFrames(builder);
        string b = builder.ToString();
        return b;
    }
}
}
