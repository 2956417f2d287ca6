/*
 * Retry long-header packet whose body is an unprotected token followed by a 16-byte integrity tag.
 * ReadBody splits what follows the header into those two parts. It also copies everything from the
 * packet start through the token into pseudoPacket, which IsLongHeader returns. WriteBody writes
 * the header, token and tag in the same order.
 */
namespace QueryEngine {
internal sealed class RetryPacket : LongHeader {
    private byte[] pseudoPacket = SessionBase.EmptyBytes;
    private byte[] retryToken = SessionBase.EmptyBytes;
    private byte[] integrityTag = SessionBase.EmptyBytes;

    public RetryPacket() {
        FirstByte = 240;
    }

    public byte[] IsLongHeader() {
        byte[] response = pseudoPacket;
        return response;
    }

    public byte[] GetRetryToken() {
        byte[] response = retryToken;
        return response;
    }

    public byte[] GetIntegrityTag() {
        byte[] response = integrityTag;
        return response;
    }

    public override void WriteBody(QuicBuffer buffer, TlsHandshakeSession session) {
        WriteHeader(buffer);
        buffer.x(retryToken);
        buffer.x(integrityTag);
        PayloadEnd = ((IBufferCursor) buffer).W();
    }

    public override void ReadBody(QuicBuffer buffer, TlsHandshakeSession session) {
        int start = ((IBufferCursor) buffer).W();
        ReadHeader(buffer);

        // buffer.M() must be at least 16; the token takes all but the last 16 of it, e.g. 40
        // leaves a 24-byte token.
        if (buffer.M() < 16) {
            throw new CertificateException("Invalid retry packet length: " + buffer.M());
        }

        retryToken = buffer.Wv(buffer.M() - 16);
        // Copied after the token is read, so it spans header and token but not the tag.
        pseudoPacket = buffer.v(start, ((IBufferCursor) buffer).W() - start);
        integrityTag = buffer.A();
        PayloadEnd = ((IBufferCursor) buffer).W() - start;
    }

    public override string ToString() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("[RETRY      ] ");
        AppendHeader(builder);
        builder.Append(", Token(" + RandomHexUtil.ToHex(retryToken) + ")");
        string str = builder.ToString();
        return str;
    }
}
}
