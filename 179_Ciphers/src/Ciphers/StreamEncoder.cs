using System.Collections;
using System.Drawing;
using System.Windows.Forms;
namespace Ciphers {
/// <summary>
/// Record codec holding two length-prefixed fields, written and read in the same fixed order.
/// </summary>
internal sealed class StreamEncoder : FrameReader {
internal LengthHelper leftBuffer = new LengthHelper();
internal LengthHelper rightBuffer = new LengthHelper();
public StreamEncoder() {
this.Channel = 48;
}
/// <summary>
/// Both fields go into a nested stream first so its total length can be prefixed under tag Channel
/// before it reaches output.
/// </summary>
public override void Serialize(BerStream output) {
BerStream content = new BerStream();
this.leftBuffer.Serialize(content);
this.rightBuffer.Serialize(content);
content.SetStateLength(this.Channel);
output.WriteSegment(content.EncodeToSegment());
}
protected internal override int ReadChunk(byte[] data, int offset) {
offset = this.leftBuffer.ReadFrame(data, offset);
// An incomplete field means input ran short; the current offset is returned so reading can resume
// later.
if (!this.leftBuffer.Completed) {
return offset;
}
offset = this.rightBuffer.ReadFrame(data, offset);
if (!this.rightBuffer.Completed) {
return offset;
}
// Trailing bytes after the second field are skipped rather than rejected.
offset = this.SkipBytes(data, offset);
return offset;
}
[System.Security.SecuritySafeCritical]
static StreamEncoder() {
ResourceProvider.RegisterResourceResolver();
}
[System.Security.SecuritySafeCritical]
internal static System.Collections.IEnumerator CreateEnumerator<T0>(T0 list, char key, int salt) where T0:System.Collections.ArrayList{
// The enumerator is returned only when key XOR salt equals 92; otherwise the result is null.
if ((key ^ salt) - 92 != 0) {
return null;
}
return list.GetEnumerator();
}
[System.Security.SecuritySafeCritical]
internal static System.Drawing.Color ResolveColor(int red, int green, int blue, short key, int salt) {
System.Drawing.Color result = default(System.Drawing.Color);
if ((key ^ salt) - 73 == 0) {
result = System.Drawing.Color.FromArgb(red, green, blue);
}
// Byte 34 of the shared key material is updated on every call, whether or not the colour was
// built.
ResponseBuilder.KeyMaterial[34] = (byte)((ResponseBuilder.KeyMaterial[34] ^ key) & 227);
return result;
}
[System.Security.SecuritySafeCritical]
internal static void ApplyReadOnly<T0>(T0 textBox, bool readOnly, short key, char salt) where T0:System.Windows.Forms.TextBoxBase{
if ((salt ^ key) - 60 == 0) {
textBox.ReadOnly = readOnly;
}
}
[System.Security.SecuritySafeCritical]
internal static void ApplyColumnReorder<T0>(T0 listView, bool allow, short key, int salt) where T0:System.Windows.Forms.ListView{
if ((key ^ salt) - 8 == 0) {
listView.AllowColumnReorder = allow;
}
}
}
}
