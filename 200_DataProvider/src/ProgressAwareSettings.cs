/*
 * Holds the settings, input buffers and progress counters for an operation whose working code sits
 * outside these members, sharing ByteConstants as its base with CryptoOperationSettings. A session
 * key, an authentication tag and an encoding name displace each other as input, and Reset restores
 * the defaults and closes the data stream. ReadSetting exposes key size, key format, hash
 * signature format and stream-closing behaviour, and it replaces crypto when the FIPS setting
 * changes. Progress and error reports go to an IProgressListener when the constructor receives
 * one.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace DataProvider {
internal sealed class ProgressAwareSettings : ByteConstants {
private CryptoFacade crypto;
private int outputFormat;
private bool streaming;
private long totalLength;
private long processedBytes;
private int keySize;
private int hashSignatureFormat;
private bool closeInputStream;
private KeyFormatState keyFormat = new KeyFormatState();
private KeyFormatState secondaryKeyFormat = new KeyFormatState();
private TextBuilder primaryInput = new TextBuilder();
private TextBuilder sessionKey = new TextBuilder();
private CertStoreSettings certificate = null;
private CertStoreSettings peerCertificate = null;
private IProgressListener listener = null;
protected internal StreamWrapper dataStream = null;
protected internal TextBuilder encodingBuffer = new TextBuilder();
protected internal TextBuffer macBuffer = new TextBuffer();
private bool closeDataStream = false;
/// <summary>
/// The listener is kept only when it implements IProgressListener; otherwise reports are dropped.
/// </summary>
public ProgressAwareSettings(Object listenerObject, Object owner) : base (owner) {
if (listenerObject is IProgressListener) {
{
this.listener = (IProgressListener) listenerObject;
}

}

this.keySize = 1024;
this.hashSignatureFormat = 0;
this.closeInputStream = true;
// crypto must exist before Reset, which starts with crypto.TryCompleteOperation.
this.crypto = new CryptoFacade();
this.Reset();
}

public void SetSessionKey(byte[] value) {
// Setting the session key drops dataStream and calls Clear on macBuffer and s on encodingBuffer,
// so the newest input wins.
this.dataStream = null;
this.macBuffer.Clear();
this.encodingBuffer.s();
this.sessionKey.Y(value);
}

public void SetPrimaryInput(byte[] value) {
this.primaryInput.Y(value);
}

public void SetOutputFormat(int value) {
this.outputFormat = value;
}

public void SetAuthenticationTag(byte[] value) {
// The tag and the encoding name each call s on sessionKey, so neither can coexist with a session
// key.
this.sessionKey.s();
this.macBuffer.SetBytes(value);
}

public void SetEncodingName(String value) {
this.sessionKey.s();
this.encodingBuffer.C(value);
}

public void SetStreaming(bool value) {
this.streaming = value;
}

sealed protected internal override String ReadSetting(ConfigEntry entry) {
// ExchangeAlgorithm returns an empty string whether read or written and stores nothing.
if (entry.KeyIs("ExchangeAlgorithm")) {
return "";
}
else if (entry.KeyIs("KeySize") && entry.IsBareKey()) {
return Convert.ToString((int) this.keySize);
}
else if (entry.KeyIs("KeySize")) {
this.keySize = entry.GetInt();
}
else if (entry.KeyIs("SignatureAlgorithm")) {
// Only the bare form answers with a fixed URI; a value given for SignatureAlgorithm is ignored and
// an empty string returned.
if (entry.IsBareKey()) {
{
return "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
}

}

}
else if (entry.KeyIs("CloseInputStreamAfterProcessing") && entry.IsBareKey()) {
return Convert.ToString((bool) this.closeInputStream);
}
else if (entry.KeyIs("CloseInputStreamAfterProcessing")) {
this.closeInputStream = entry.GetBoolean();
}
else if (entry.KeyIs("KeyFormat") && entry.IsBareKey()) {
return Convert.ToString((int) this.keyFormat.GetKeyFormat());
}
else if (entry.KeyIs("KeyFormat")) {
{
// One value sets both format states, keeping them equal.
this.keyFormat.SetKeyFormat(entry.GetInt());
this.secondaryKeyFormat.SetKeyFormat(entry.GetInt());
}

}
else if (entry.KeyIs("UseFIPSCompliantAPI") && entry.IsBareKey()) {
{
return base.ReadSetting(entry);
}

}
else if (entry.KeyIs("UseFIPSCompliantAPI")) {
// Acts only when the value differs from AllowLegacyHash; the base applies it and crypto is
// replaced.
if (ByteConstants.AllowLegacyHash != entry.GetBoolean()) {
{
base.ReadSetting(entry);
this.crypto = new CryptoFacade();
}

}

}
else if (entry.KeyIs("HashSignatureFormat") && entry.IsBareKey()) {
return Convert.ToString((int) this.hashSignatureFormat);
}
else if (entry.KeyIs("HashSignatureFormat")) {
this.hashSignatureFormat = entry.GetInt();
}
else {
return base.ReadSetting(entry);
}

return "";
}

protected internal void Reset() {
this.crypto.TryCompleteOperation();
this.keyFormat.GetText();
this.secondaryKeyFormat.GetText();
this.sessionKey.s();
this.primaryInput.s();
this.macBuffer.Clear();
this.encodingBuffer.s();
this.CloseDataStream();
// outputFormat returns to 2, and a totalLength of 0 makes progress report percent -1 until it is
// set.
this.outputFormat = 2;
this.totalLength = 0L;
this.processedBytes = 0L;
this.streaming = false;
}

private void CloseDataStream() {
try {
// The stream is closed only when closeDataStream is set; an IOException while closing becomes
// error 304.
if (this.closeDataStream && this.dataStream != null) {
{
this.dataStream.CloseStream();
this.dataStream = null;
}

}

}
catch (IOException) {
throw new ArchiveException(304, "Error writing data.");
}

}

public void AddProcessedBytes(long count) {
// Example: with totalLength 400 and 100 bytes processed, percent is 25, capped at 100, and -1
// while totalLength is 0 or less.
if (count <= 0L) {
return ;
}

this.processedBytes += count;
int percent = -1;
if (this.totalLength > 0L) {
{
percent = (int) (this.processedBytes * 100L / this.totalLength);
if (percent > 100) {
percent = 100;
}

}

}

ReportProgress(this.processedBytes, percent);
}

sealed public override void ReportError(int code, String message) {
if (this.listener != null) {
this.listener.LX(code, message);
}

}

public void ReportProgress(long bytes, int percent) {
if (this.listener != null) {
this.listener.La(bytes, percent);
}

}

}
}
