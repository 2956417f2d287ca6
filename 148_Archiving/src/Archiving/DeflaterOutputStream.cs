using System;

namespace Archiving {

/*<summary>Stream that forwards written data to a CmsDecoder.</summary>*/internal sealed class DeflaterOutputStream : NativeStream {
CmsDecoder decoder;
/*<summary>True if the decoder should be finished when this stream is closed.</summary>*/bool finishOnClose = false;
/*<summary>Constructs a new DeflaterOutputStream writing to the given CmsDecoder.</summary>*/public DeflaterOutputStream(CmsDecoder decoder, bool finishOnClose) {
this.decoder = decoder;
this.finishOnClose = finishOnClose;
}
/*<summary>Writes the given byte to the underlying decoder.</summary>*/public override void WriteByte(int value) {
DeflaterOutputStream stream = this;
// A one-byte array lets single bytes take the same Write path as block writes.
byte[] buffer = new byte[1];
buffer[0] = (byte)value;
stream.Write(buffer, 0, 1);
}
/*<summary>Writes the given data to the underlying decoder.</summary>*/public override void Write(byte[] buffer, int offset, int count) {
this.decoder.Process(buffer, offset, count, false);
}
/*<summary>Shuts this stream down, flushing any data that's still held by the decoder.</summary>*/public override void Close() {
try {
try {
// An empty call with the final flag set asks the decoder to emit whatever output it still holds;
// no new input is added.
this.decoder.Process(AuthenticatorBase.EmptyBytes, 0, 0, true);
} catch (Exception ex) {
// Any failure from the final flush reaches callers as EdiException, with the original kept as its
// cause.
throw new EdiException(ex);
}
} finally {
// This runs even when the flush throws, so the decoder is still finished whenever the constructor
// requested it.
bool skipFinish = !finishOnClose;
if (!skipFinish) {
this.decoder.Finish();
}
}
}
}
}
