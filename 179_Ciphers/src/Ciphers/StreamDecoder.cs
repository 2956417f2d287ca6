using System;
using System.Windows.Forms;
namespace Ciphers {
/// <summary>
/// Record codec pairing an identifier field with a block payload, then choosing a reader for the
/// payload by that identifier.
/// </summary>
internal sealed class StreamDecoder : FrameReader {
internal BufferedCodec leftState = new BufferedCodec();
internal SerializedBlock rightState = new SerializedBlock();
internal FrameReader activeReader = null;
public StreamDecoder() {
this.Channel = 48;
}
public override void Serialize(BerStream output) {
BerStream content = new BerStream();
this.leftState.Serialize(content);
this.rightState.Serialize(content);
content.SetStateLength(this.Channel);
output.WriteSegment(content.EncodeToSegment());
}
protected internal override int ReadChunk(byte[] data, int offset) {
offset = this.leftState.ReadFrame(data, offset);
if (!this.leftState.Completed) {
return offset;
}
offset = this.rightState.ReadFrame(data, offset);
// Nothing is interpreted until both fields are complete, so partial input returns early without
// side effects.
if (!((FrameReader)this.rightState).Completed) {
return offset;
}
byte[] payload = (byte[])this.rightState.Payload;
// The payload's first byte must be zero; it is dropped and the remaining bytes are handed to the
// chosen reader. An empty payload throws on this index.
if (payload[0] != 0) {
throw new TextCodecException(225, ContextHolder.DecodeString(110436517, 6, typeof(CipherTransform2)));
}
byte[] keyBytes = new byte[payload.Length - 1];
GeneralHelpers.CopyArray(payload, 1, keyBytes, 0, keyBytes.Length);
// Each recognised identifier maps to one reader; the third reuses the block itself instead of
// re-parsing the bytes.
if (PrimeSieve.StringEquals<string, string>(this.leftState.Output.Flags, SecureBlobLoader.DecodeString(0, 1889559566, '\u0004'), 457, 'ǃ')) {
activeReader = new Decompressor();
activeReader.ReadFrame(keyBytes, 0);
} else if (PrimeSieve.StringEquals<string, string>(this.leftState.Output.Flags, ConfigWriter.DecodeString(1221375518, 7L, 0), 306, 'ĸ')) {
activeReader = new BranchNode();
activeReader.ReadFrame(keyBytes, 0);
} else if (PrimeSieve.StringEquals<string, string>(this.leftState.Output.Flags, EncodedRecord.DecodeString(null, 2130590883, 3, offset), 201, 'Ã')) {
activeReader = this.rightState;
} else {
throw new TextCodecException(225, ContextHolder.DecodeString(110436523, 8, typeof(TextHelpers.LayoutBlock48)));
}
offset = this.SkipBytes(data, offset);
return offset;
}
[System.Security.SecuritySafeCritical]
static StreamDecoder() {
ResourceProvider.RegisterResourceResolver();
}
[System.Security.SecuritySafeCritical]
internal static byte ExtractAlpha(ref System.Drawing.Color color, char key, short salt) {
// Result stays 8 unless key XOR salt equals 95.
byte result = 8;
if ((salt ^ key) - 95 == 0) {
result = color.B;
}
return result;
}
[System.Security.SecuritySafeCritical]
internal static void RegisterToolTip<T0, T1, T2>(T0 toolTip, T2 control, T1 text, int key, short salt) where T0:System.Windows.Forms.ToolTip where T1 : class where T2:System.Windows.Forms.Control{
if ((salt ^ key) - 67 == 0) {
toolTip.SetToolTip((System.Windows.Forms.Control)control, (string)(object)text);
}
}
internal sealed class FrameState {
internal int frameIndex = 0;
internal int frameLength = default;
internal FrameState() {
}
}
internal sealed class ServiceMonitor {
internal System.ServiceProcess.ServiceControllerStatus serviceStatus = default;
internal System.DateTime lastChecked = default;
internal System.Timers.Timer pollTimer = null;
internal System.EventHandler<System.EventArgs> statusChanged = null;
internal ServiceMonitor() {
}
}
}
}
