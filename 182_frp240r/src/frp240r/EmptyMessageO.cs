namespace frp240r {
/// <summary>
/// Message with an empty body; only its kind, FrontendMessageType.o, is sent.
/// </summary>
internal sealed class EmptyMessageO : OFH {
public override MessageType AK() {
MessageType kind = FrontendMessageType.o;
return kind;
}
protected internal override int bK(JMJ<byte[]> buffer, YJS statement) {
int written = 0;
return written;
}
}
}
