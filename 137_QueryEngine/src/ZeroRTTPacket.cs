/*
 * 0-RTT long-header packet: the header followed by a payload protected with the session's early
 * keys, the same accessor on both write and read, with PayloadEnd set to the bytes used since the
 * body started. Its ToString prints the header, packet number and frames.
 */
namespace QueryEngine {
internal sealed class ZeroRttPacket : LongHeader {
    public ZeroRttPacket() {
        FirstByte = 208;
    }

    public override int GetPacketType() {
        int response = 2;
        return response;
    }

    public override void WriteBody(QuicBuffer buffer, TlsHandshakeSession session) {
        int start = ((IBufferCursor) buffer).W();
        WriteHeader(buffer);
        // Writing and reading both use the early key accessor.
        WriteProtectedPayload(buffer, start, session.GetEarlyKeys());
        PayloadEnd = ((IBufferCursor) buffer).W() - start;
    }

    public override void ReadBody(QuicBuffer buffer, TlsHandshakeSession session) {
        int start = ((IBufferCursor) buffer).W();
        ReadHeader(buffer);
        ReadProtectedPayload(buffer, start, session.GetEarlyKeys());
        PayloadEnd = ((IBufferCursor) buffer).W() - start;
    }

    public override string ToString() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("[0-RTT      ] ");
        AppendHeader(builder);
        builder.Append(", PkNum(" + PacketNumber + ")");
        AppendFrames(builder);
        string str = builder.ToString();
        return str;
    }
}
}
