namespace frp240r {
/// <summary>
/// Message whose body is only the given text; the kind comes from FrontendMessageType.C.
/// </summary>
internal sealed class TextMessage : OFH {
public TextMessage(string text) {
this.text = text;
}
public override MessageType AK() {
MessageType kind = FrontendMessageType.C;
return kind;
}
protected internal override int bK(JMJ<byte[]> buffer, YJS statement) {
// Returns the byte count that n reports writing, passing false as its flag.
int written = n(buffer, this.text, false);
return written;
}
private string text;
}
}
