/*
 * Holds the settings and input/output state for one key-based operation (signing, verifying or
 * deriving a shared secret) and carries it out through a CryptoFacade. Key material arrives
 * through LoadKey, the key slots or certificates, and LoadSigningKey or LoadVerificationKey
 * imports it into crypto. The algorithm id of that imported key then picks the hash name and
 * decides whether Sign and Verify work on the whole input or on a digest. A precomputed digest set
 * with SetInputData and raw input given as bytes, path or stream displace each other. OpenStreams
 * and CloseStreams bracket each pass over the input and record which streams this object must
 * close. ReadSetting exposes the named settings for reading with a bare key or writing with a
 * value, and Reset, run from the constructor, restores the per-operation defaults.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace DataProvider {
internal sealed class CryptoOperationSettings : ByteConstants {
private CryptoFacade crypto;
private int hashAlgorithm;
private int operationMode;
private bool encodeOutput;
private int signatureEncoding;
private int kdfHashId;
private int cipherMode;
private int encryptionKeySize;
private int hmacKeySize;
private bool overwriteOutput;
private bool closeOutputStream;
/// <summary>
/// Total input size that OpenStreams records for progress reporting; it is -1 when the length
/// lookup throws, which makes ReportInputProgress report percent -1.
/// </summary>
private long inputLength;
private long bytesProcessed;
private bool closeInputStream;
private int ecdsaSignatureFormat;
private bool useOldEciesKeyDerivation;
private bool useAesGcm;
private bool aesGcmAllZeroIv;
private bool useCng;
private bool strictValidation;
private bool compatibilityFlag;
private KeyMaterialBuilder senderKey = new KeyMaterialBuilder();
private KeyMaterialBuilder signerKey = new KeyMaterialBuilder();
private KeyMaterialBuilder recipientKey = new KeyMaterialBuilder();
/// <summary>
/// Sign writes the produced signature here, and Verify reads the signature to check from here, so a
/// caller sets it with SetResultBytes before calling Verify.
/// </summary>
private TextBuilder resultData = new TextBuilder();
/// <summary>
/// Digest of the input, either filled by PrepareInput or supplied through SetInputData; with
/// encodeOutput set it is held in encoded form and passed through Base64Encoder.T before signing or
/// verifying.
/// </summary>
private TextBuilder inputData = new TextBuilder();
/// <summary>
/// Receives the secret that Decrypt produces.
/// </summary>
private TextBuilder outputData = new TextBuilder();
private TextBuilder publicInfo = new TextBuilder();
private TextBuilder kdfName = new TextBuilder();
/// <summary>
/// Receives the contents of an internally created MemoryOutputStream when CloseStreams closes that
/// stream.
/// </summary>
private TextBuilder streamOutput = new TextBuilder();
private TextBuilder outputPath = new TextBuilder();
private IOperationProgressListener listener = null;
private StreamWrapper inputStream = null;
private StreamWrapper outputStream = null;
/// <summary>
/// Set by OpenStreams: true for an output stream it created, otherwise a copy of closeOutputStream.
/// </summary>
private bool closeOutputAfterUse = false;
private TextBuilder inputPath = new TextBuilder();
private TextBuilder inputBytes = new TextBuilder();
private CertStoreSettings senderCertificate = null;
private CertStoreSettings recipientCertificate = null;
/// <summary>
/// Set by OpenStreams: true for an input stream it created, otherwise a copy of closeInputStream,
/// so a caller's stream is closed only when that setting allows.
/// </summary>
private bool closeInputAfterUse = false;
private TextBuilder prependSecret = new TextBuilder();
private TextBuilder appendSecret = new TextBuilder();
private TextBuilder hmacKey = new TextBuilder();
private TextBuilder tlsLabel = new TextBuilder();
private TextBuilder tlsSeed = new TextBuilder();
private TextBuilder cngKey = new TextBuilder();
private TextBuilder concatAlgorithmId = new TextBuilder();
private TextBuilder concatPartyU = new TextBuilder();
private TextBuilder concatPartyV = new TextBuilder();
private TextBuilder concatSuppPub = new TextBuilder();
private TextBuilder concatSuppPriv = new TextBuilder();
private TextBuilder concatHashAlgorithm = new TextBuilder();
private TextBuilder kdfOptionalInfo = new TextBuilder();
private TextBuilder hmacOptionalInfo = new TextBuilder();
private TextBuilder edDsaContext = new TextBuilder();
public CryptoOperationSettings(Object listenerObject, Object owner) : base (owner) {
// The listener is kept only when it implements IOperationProgressListener; with any other object,
// progress and error reports are dropped.
if (listenerObject is IOperationProgressListener) {
{
this.listener = (IOperationProgressListener) listenerObject;
}

}

// s is called on these builders here but not in Reset, so values set through their setters or
// ReadSetting survive a Reset.
this.appendSecret.s();
this.prependSecret.s();
this.hmacKey.s();
this.tlsSeed.s();
this.tlsLabel.s();
this.concatAlgorithmId.s();
this.concatPartyU.s();
this.concatPartyV.s();
this.concatSuppPub.s();
this.concatSuppPriv.s();
this.concatHashAlgorithm.s();
this.edDsaContext.s();
this.ecdsaSignatureFormat = 0;
this.encryptionKeySize = 256;
this.hmacKeySize = 0;
this.closeInputStream = true;
this.closeOutputStream = true;
this.useOldEciesKeyDerivation = false;
this.useAesGcm = false;
this.aesGcmAllZeroIv = false;
// crypto has to exist before Reset runs, because Reset begins with crypto.TryCompleteOperation.
this.crypto = new CryptoFacade();
this.SetUseCng(false);
this.strictValidation = false;
this.compatibilityFlag = false;
this.Reset();
}

/// <summary>
/// A precomputed digest drops inputStream and calls s on inputBytes and inputPath, so PrepareInput
/// uses this value instead of hashing raw input.
/// </summary>
public void SetInputData(byte[] value) {
this.inputStream = null;
this.inputBytes.s();
this.inputPath.s();
this.inputData.Y(value);
}

public byte[] GetResultBytes() {
return this.resultData.l();
}

public void SetResultBytes(byte[] value) {
this.resultData.Y(value);
}

public byte[] GetOutputBytes() {
return this.outputData.l();
}

public void SetDigestId(int value) {
this.hashAlgorithm = value;
}

public void SetSignatureEncoding(int value) {
this.signatureEncoding = value;
}

public void SetKdfName(String value) {
this.kdfName.C(value);
}

public void SetCipherMode(int value) {
this.cipherMode = value;
}

public void SetKdfHashId(int value) {
this.kdfHashId = value;
}

/// <summary>
/// The raw-input setters call s on inputData so that PrepareInput hashes the new input; inputBytes
/// and inputPath are not cleared against each other, and OpenStreams prefers inputPath when both
/// are set.
/// </summary>
public void SetInputBytes(byte[] value) {
this.inputData.s();
this.inputBytes.Y(value);
}

public void SetInputPath(String value) {
this.inputData.s();
this.inputPath.C(value);
}

public void SetOutputPath(String value) {
this.outputPath.C(value);
}

public void SetOverwriteOutput(bool value) {
this.overwriteOutput = value;
}

public void SetPublicInfoBytes(byte[] value) {
this.publicInfo.Y(value);
}

/// <summary>
/// Reads fkl from the key currently imported into crypto, so the result follows the last LoadKey,
/// LoadSigningKey or LoadVerificationKey call and changes whenever crypto is replaced.
/// </summary>
public int GetKeyAlgorithm() {
return this.crypto.GetEdDsaKey().fkl;
}

public void SetEncodeOutput(bool value) {
this.encodeOutput = value;
}

public void SetOperationMode(int value) {
this.operationMode = value;
}

public void SetConcatHashAlgorithm(String value) {
this.concatHashAlgorithm.C(value);
}

public void SetHmacKey(String value) {
this.SetEncodedValue(value, this.hmacKey);
}

public String GetHmacKeyEncoded() {
// The encoded form is built in a fresh builder, so hmacKey keeps its stored bytes.
TextBuilder encoded = new TextBuilder();
Base64Encoder.U(this.hmacKey.l(), this.hmacKey.x(), encoded);
String text = encoded.E();
return text;
}

/// <summary>
/// Imports the given key into crypto, then places the same blob in all three key slots, so a later
/// Sign, Verify or Decrypt can find it in whichever slot it checks.
/// </summary>
public void LoadKey(String value) {
TextBuilder buffer = new TextBuilder();
EccKeyBlob key = new EccKeyBlob();
buffer.C(value);
// The value goes through Base64Encoder.T into key.U only when the builder's x() is at least 2 and
// both pH(0) and pH(1) pass Base64Encoder.F; otherwise key is imported in the state it was
// constructed in.
if (!(buffer.x() < 2 || !Base64Encoder.F(buffer.pH(0)) || !Base64Encoder.F(buffer.pH(1)))) {
{
buffer.s();
Base64Encoder.T(value, buffer);
key.U(buffer.l());
this.crypto.TryCompleteOperation();
}

}

try {
{
key.C(this.compatibilityFlag);
// Mode 1 is passed when useCng is set and 0 otherwise; each import in this class uses the same
// pattern.
this.crypto.ImportEdDsaKeyWithMode(key, this.useCng ? 1 : 0);
// The sender slot is filled, with flag true, only when fkg holds bytes, whereas the signer and
// recipient slots always take the blob with flag false.
if (key.fkg != null && key.fkg.Length > 0) {
this.senderKey.d(key, true);
}

this.signerKey.d(key, false);
this.recipientKey.d(key, false);
}

}
catch (CryptographicException ex) {
{
throw new ArchiveException((Exception) ex);
}

}

}

public String ExportCngKey(bool includePrivate, bool forKeyAgreement) {
// The export reads the key imported into crypto rather than the slots; ReadSetting asks for
// (false, false) on CNGECDSAKey and (false, true) on CNGECDHKey.
this.cngKey.Y(this.crypto.GetEdDsaKey().j(includePrivate, forKeyAgreement));
Base64Encoder.U(this.cngKey.l(), this.cngKey.x(), this.cngKey);
String text = this.cngKey.E();
return text;
}

public void SetTlsSeed(String value) {
this.SetEncodedValue(value, this.tlsSeed);
}

public int GetKeySize() {
// For example, if EccKeyBlob.d returns 48 the result is 384 bits; when the algorithm id is 2 the
// result is 521 whatever d returns.
int byteLength = EccKeyBlob.d(this.GetKeyAlgorithm());
int bits = this.GetKeyAlgorithm() == 2 ? 521 : byteLength * 8;
return bits;
}

public void SetConcatAlgorithmIdBytes(byte[] value) {
this.concatAlgorithmId.Y(value);
}

public void SetConcatAlgorithmId(String value) {
this.SetEncodedValue(value, this.concatAlgorithmId);
}

public void SetConcatPartyUBytes(byte[] value) {
this.concatPartyU.Y(value);
}

public void SetConcatPartyU(String value) {
this.SetEncodedValue(value, this.concatPartyU);
}

public void SetConcatPartyVBytes(byte[] value) {
this.concatPartyV.Y(value);
}

public void SetConcatPartyV(String value) {
this.SetEncodedValue(value, this.concatPartyV);
}

public void SetConcatSuppPubBytes(byte[] value) {
this.concatSuppPub.Y(value);
}

public void SetConcatSuppPub(String value) {
this.SetEncodedValue(value, this.concatSuppPub);
}

public void SetConcatSuppPrivBytes(byte[] value) {
this.concatSuppPriv.Y(value);
}

public void SetConcatSuppPriv(String value) {
this.SetEncodedValue(value, this.concatSuppPriv);
}

public void SetKdfOptionalInfo(String value) {
this.SetEncodedValue(value, this.kdfOptionalInfo);
}

public void SetHmacOptionalInfo(String value) {
this.SetEncodedValue(value, this.hmacOptionalInfo);
}

public void SetEdDsaContext(String value) {
// The check runs before anything is written, so when AllowLegacyHash is set the call throws and
// the previous context stays.
this.RequireNonFips();
this.edDsaContext.s();
this.SetEncodedValue(value, this.edDsaContext);
}

public void SetStrictValidation(bool value) {
this.strictValidation = value;
}

public bool IsStrictValidation() {
return this.strictValidation;
}

public KeyMaterialBuilder GetSenderKeySlot() {
return this.senderKey;
}

public void SetSenderKeySlot(KeyMaterialBuilder value) {
this.senderKey = value;
}

public void SetRecipientKeySlot(KeyMaterialBuilder value) {
this.recipientKey = value;
}

public void SetUseCng(bool value) {
// Acts only when base.o() differs from !value; l(!value) is applied first, and unless
// AllowLegacyHash is set, useCng takes the value and crypto is replaced, which drops any key
// imported earlier.
if (base.o() != !value) {
this.l(!value);
if (ByteConstants.AllowLegacyHash) {
return ;
}

this.useCng = value;
this.crypto = new CryptoFacade();
}

}

public void SetCompatibilityFlag(bool value) {
this.compatibilityFlag = value;
}

public bool GetCompatibilityFlag() {
return this.compatibilityFlag;
}

public void SetSenderCertificate(CertStoreSettings value) {
this.senderCertificate = value;
}

public void SetRecipientCertificate(CertStoreSettings value) {
this.recipientCertificate = value;
}

/// <summary>
/// Every key follows one pattern: a bare key returns the current value as text, and a key with a
/// value stores it and reaches the final return of an empty string. Set-only keys (TLSSeed, the
/// Concat*Info keys, KDFOptionalInfo, HMACOptionalInfo, EdDSAContext) and read-only keys (Curve,
/// KeySize) test IsBareKey in their condition, so the other form falls through to base.ReadSetting.
/// </summary>
sealed protected internal override String ReadSetting(ConfigEntry entry) {
if (entry.KeyIs("CloseInputStreamAfterProcessing")) {
if (entry.IsBareKey()) {
{
return Convert.ToString((bool) this.closeInputStream);
}

}

this.closeInputStream = entry.GetBoolean();
}
else if (entry.KeyIs("CloseOutputStreamAfterProcessing")) {
if (entry.IsBareKey()) {
{
return Convert.ToString((bool) this.closeOutputStream);
}

}

this.closeOutputStream = entry.GetBoolean();
}
else if (entry.IsBareKey() && entry.KeyIs("Curve")) {
return this.GetCurveName() ?? "";
}
else if (entry.IsBareKey() && entry.KeyIs("KeySize")) {
return Convert.ToString((int) this.GetKeySize());
}
else if (entry.KeyIs("PrependSecret")) {
if (entry.IsBareKey()) {
{
return this.prependSecret.E() ?? "";
}

}

// PrependSecret, AppendSecret and TLSLabel store GetRawValue directly, while HMACKey and TLSSeed
// take GetValue through SetEncodedValue and may be decoded.
this.prependSecret.C(entry.GetRawValue());
}
else if (entry.KeyIs("AppendSecret")) {
if (entry.IsBareKey()) {
{
return this.appendSecret.E() ?? "";
}

}

this.appendSecret.C(entry.GetRawValue());
}
else if (entry.KeyIs("TLSLabel")) {
if (entry.IsBareKey()) {
{
return this.tlsLabel.E() ?? "";
}

}

this.tlsLabel.C(entry.GetRawValue());
}
else if (entry.KeyIs("HMACKey")) {
if (entry.IsBareKey()) {
{
return this.GetHmacKeyEncoded() ?? "";
}

}

this.SetHmacKey(entry.GetValue());
}
else if (entry.KeyIs("TLSSeed") && !entry.IsBareKey()) {
this.SetTlsSeed(entry.GetValue());
}
else if (entry.KeyIs("CNGECDSAKey")) {
if (entry.IsBareKey()) {
{
return this.ExportCngKey(false, false) ?? "";
}

}

// Both CNG key entries load through LoadKey and so fill all three key slots; they differ only in
// how they are read back.
this.LoadKey(entry.GetValue());
}
else if (entry.KeyIs("CNGECDHKey")) {
if (entry.IsBareKey()) {
{
return this.ExportCngKey(false, true) ?? "";
}

}

this.LoadKey(entry.GetValue());
}
else if (entry.KeyIs("UseFIPSCompliantAPI")) {
if (entry.IsBareKey()) {
{
return base.ReadSetting(entry);
}

}

// Nothing changes when the requested value already equals AllowLegacyHash; on a change the base
// applies it and crypto is replaced, so a key imported under the previous setting is dropped.
if (ByteConstants.AllowLegacyHash != entry.GetBoolean()) {
{
base.ReadSetting(entry);
this.crypto = new CryptoFacade();
}

}

}
else if (entry.KeyIs("ConcatAlgorithmId") && !entry.IsBareKey()) {
this.SetConcatAlgorithmId(entry.GetValue());
}
else if (entry.KeyIs("ConcatPartyUInfo") && !entry.IsBareKey()) {
this.SetConcatPartyU(entry.GetValue());
}
else if (entry.KeyIs("ConcatPartyVInfo") && !entry.IsBareKey()) {
this.SetConcatPartyV(entry.GetValue());
}
else if (entry.KeyIs("ConcatSuppPubInfo") && !entry.IsBareKey()) {
this.SetConcatSuppPub(entry.GetValue());
}
else if (entry.KeyIs("ConcatSuppPrivInfo") && !entry.IsBareKey()) {
this.SetConcatSuppPriv(entry.GetValue());
}
else if (entry.KeyIs("ConcatHashAlgorithm")) {
if (entry.IsBareKey()) {
{
return this.concatHashAlgorithm.E();
}

}

this.concatHashAlgorithm.C(entry.GetValue());
}
else if (entry.KeyIs("UseInternalSecurityAPI")) {
if (entry.IsBareKey()) {
{
return Convert.ToString(base.a);
}

}

// The value is inverted: UseInternalSecurityAPI true means useCng false.
this.SetUseCng(!entry.GetBoolean());
}
else if (entry.KeyIs("ECDSASignatureFormat")) {
if (entry.IsBareKey()) {
{
return Convert.ToString((int) this.ecdsaSignatureFormat);
}

}

this.ecdsaSignatureFormat = entry.GetInt();
}
else if (!entry.IsBareKey() && entry.KeyIs("KDFOptionalInfo")) {
this.SetKdfOptionalInfo(entry.GetValue());
}
else if (!entry.IsBareKey() && entry.KeyIs("HMACOptionalInfo")) {
this.SetHmacOptionalInfo(entry.GetValue());
}
else if (entry.KeyIs("StrictKeyValidation")) {
if (entry.IsBareKey()) {
{
// StrictKeyValidation maps to compatibilityFlag, the value handed to key.C before every import.
return Convert.ToString((bool) this.GetCompatibilityFlag());
}

}

this.SetCompatibilityFlag(entry.GetBoolean());
}
else if (entry.KeyIs("EncryptionKeySize")) {
if (entry.IsBareKey()) {
{
return Convert.ToString((int) this.encryptionKeySize);
}

}

this.encryptionKeySize = entry.GetInt();
}
else if (entry.KeyIs("HMACKeySize")) {
if (entry.IsBareKey()) {
{
return Convert.ToString((int) this.hmacKeySize);
}

}

this.hmacKeySize = entry.GetInt();
}
else if (!entry.IsBareKey() && entry.KeyIs("EdDSAContext")) {
this.SetEdDsaContext(entry.GetValue());
}
else if (entry.KeyIs("useECIESOldKeyDerivation")) {
if (entry.IsBareKey()) {
{
return Convert.ToString((bool) this.useOldEciesKeyDerivation);
}

}

this.useOldEciesKeyDerivation = entry.GetBoolean();
}
else if (entry.KeyIs("UseAESGCM")) {
if (entry.IsBareKey()) {
{
return Convert.ToString((bool) this.useAesGcm);
}

}

this.useAesGcm = entry.GetBoolean();
}
else if (entry.KeyIs("AESGCMUseAllZeroIV")) {
if (entry.IsBareKey()) {
{
return Convert.ToString((bool) this.aesGcmAllZeroIv);
}

}

this.aesGcmAllZeroIv = entry.GetBoolean();
}
else {
return base.ReadSetting(entry);
}

return "";
}

public void Sign() {
// The key is imported first because UsePureEdDsa reads the algorithm of the imported key; Edwards
// keys without strictValidation sign the whole input in SignStream, and all other keys sign the
// digest from PrepareInput.
this.LoadSigningKey();
if (this.UsePureEdDsa()) {
{
this.SignStream();
}

}
else {
{
this.PrepareInput();
this.SignHash();
}

}

}

public bool Verify() {
// resultData must already hold the signature; the pure path checks it against the whole input, and
// the other path hashes the input and checks the digest.
this.LoadVerificationKey(false);
if (this.UsePureEdDsa()) {
{
return this.VerifyStream();
}

}

this.PrepareInput();
return this.VerifyHash();
}

public void Decrypt() {
EccKeyBlob key = new EccKeyBlob();
// The local key is imported into crypto through LoadSigningKey, and the peer key is taken from
// recipientKey and passed explicitly.
this.LoadSigningKey();
if (this.recipientKey.m()) {
{
throw new ArchiveException(102, "No recipientKey specified.");
}

}

this.recipientKey.W(ref key, false);
byte[] secret = null;
try {
{
// Mode 13 hands the concat fields to ComputeEdDsaPrehash, mode 12 passes tlsLabel and tlsSeed, and
// any other mode passes prependSecret and appendSecret; hmacKey is always the last argument. After
// Reset, operationMode is 1, so the prepend/append pair is used.
if (this.operationMode == 13) {
secret = this.crypto.ComputeEdDsaPrehash(key, this.concatHashAlgorithm.E(), this.concatAlgorithmId.l(), this.concatPartyU.l(), this.concatPartyV.l(), this.concatSuppPub.l(), this.concatSuppPriv.l());
}
else {
secret = this.crypto.ProcessEdDsaKeyOp(key, this.operationMode, this.operationMode == 12 ? this.tlsLabel.l() : this.prependSecret.l(), this.operationMode == 12 ? this.tlsSeed.l() : this.appendSecret.l(), this.hmacKey.l());
}

}

}
catch (CryptographicException ex) {
{
throw new ArchiveException((Exception) ex);
}

}

this.outputData.Y(secret);
if (this.encodeOutput) {
{
Base64Encoder.U(this.outputData.l(), this.outputData.x(), this.outputData);
}

}

}

public static EccKeyBlob ExtractKey(CertStoreSettings certificate) {
try {
{
// Any exception from the validator or from the cast, including a result that is not an EccKeyBlob,
// is reported as error 121.
return (EccKeyBlob) CertificateChainValidator2.x(certificate);
}

}
catch (Exception) {
{
throw new ArchiveException(121, "The specified certificate is not suitable for this operation.");
}

}

}

protected internal void Reset() {
// Pending work in crypto is completed before the slots and buffers are cleared and the streams are
// closed.
this.crypto.TryCompleteOperation();
this.senderKey.n();
this.signerKey.n();
this.recipientKey.n();
this.inputData.s();
this.resultData.s();
this.outputData.s();
this.inputBytes.s();
this.inputPath.s();
this.outputPath.s();
this.publicInfo.s();
this.SetStrictValidation(false);
this.CloseStreams();
this.signatureEncoding = 0;
// These defaults feed later steps; for example, hashAlgorithm 2 makes GetHashAlgorithmName return
// "SHA256". The certificates and the secret and concat builders are not touched here.
this.kdfHashId = 2;
this.kdfName.C("KDF2");
this.cipherMode = 2;
this.operationMode = 1;
this.hashAlgorithm = 2;
this.inputLength = 0L;
this.bytesProcessed = 0L;
this.encodeOutput = false;
this.overwriteOutput = false;
}

private void LoadSigningKey() {
bool hasCertificate = this.senderCertificate != null;
// An explicit sender key wins: the certificate is read only when senderKey.m() reports true, and
// with neither a key nor a certificate the call fails with 102.
if (!hasCertificate && this.senderKey.m()) {
throw new ArchiveException(102, "No Key specified.");
}

EccKeyBlob key = new EccKeyBlob();
if (hasCertificate && this.senderKey.m()) {
key = ExtractKey(this.senderCertificate);
}
else {
{
this.senderKey.W(ref key, true);
}

}

try {
{
key.C(this.compatibilityFlag);
this.crypto.ImportEdDsaKeyWithMode(key, this.useCng ? 1 : 0);
}

}
catch (CryptographicException ex) {
{
throw new ArchiveException((Exception) ex);
}

}

}

private void LoadVerificationKey(bool useRecipient) {
bool hasCertificate = this.recipientCertificate != null;
// With useRecipient the recipient slot is required and used; otherwise the signer slot is used,
// and the certificate serves only when that slot's m() reports true.
if (useRecipient && this.recipientKey.m()) {
throw new ArchiveException(102, "No RecipientKey specified.");
}

if (!useRecipient && !hasCertificate && this.signerKey.m()) {
throw new ArchiveException(102, "No SignerKey specified.");
}

EccKeyBlob key = new EccKeyBlob();
if (useRecipient) {
this.recipientKey.W(ref key, false);
}
else if (hasCertificate && this.signerKey.m()) {
key = ExtractKey(this.recipientCertificate);
}
else {
{
this.signerKey.W(ref key, false);
}

}

try {
{
key.C(this.compatibilityFlag);
this.crypto.ImportEdDsaKeyWithMode(key, this.useCng ? 1 : 0);
}

}
catch (CryptographicException ex) {
{
throw new ArchiveException((Exception) ex);
}

}

}

private void PrepareInput() {
// Raw input of any kind overwrites inputData with a fresh digest, encoded when encodeOutput is
// set; only when none is present must inputData already hold a digest, otherwise error 113 is
// raised.
if (this.inputPath.x() > 0 || this.inputBytes.x() > 0 || this.inputStream != null) {
this.ComputeInputHash(this.inputData);
if (this.encodeOutput) {
{
Base64Encoder.U(this.inputData.l(), this.inputData.x(), this.inputData);
}

}

}
else if (this.inputData.x() <= 0) {
throw new ArchiveException(113, "Input data or HashValue must be specified.");
}

}

private void OpenStreams() {
// The counters are zeroed on each pass so that progress restarts for every operation.
this.inputLength = this.bytesProcessed = 0L;
// The existence check applies only when this object will create the output file itself, a path is
// set and overwriteOutput is false; Base64Encoder.p decides whether the file is counted as
// existing.
if (this.outputStream == null && this.outputPath.x() > 0 && !this.overwriteOutput && Base64Encoder.p(this.outputPath.E())) {
throw new ArchiveException(111, "OutputFile already exists and Overwrite is False.");
}

this.closeInputAfterUse = this.closeOutputAfterUse = false;
bool fromFile = false;
if (this.inputStream == null) {
this.closeInputAfterUse = true;
if (this.inputPath.x() > 0) {
{
fromFile = true;
try {
{
this.inputStream = new FileReadStream(this.inputPath.E());
}

}
catch (FileNotFoundException ex) {
{
throw new ArchiveException(305, "An I/O exception has occurred: " + ArchiveException.A((Exception) ex));
}

}

}

}
else {
{
// With no path, a BufferStream over inputBytes is read, including when inputBytes was never set.
this.inputStream = new BufferStream(this.inputBytes.l());
}

}

}
else {
{
this.closeInputAfterUse = this.closeInputStream;
}

}

try {
{
if (fromFile) {
{
this.inputLength = Base64Encoder.H(this.inputPath.E());
}

}
else {
{
this.inputLength = this.inputStream.RemainingLength();
}

}

}

}
catch (Exception) {
{
// A failed length lookup is not fatal; progress is then reported with percent -1.
this.inputLength = -1L;
}

}

if (this.outputStream == null) {
{
this.closeOutputAfterUse = true;
if (this.outputPath.x() > 0) {
{
try {
{
this.outputStream = new FileWriteStream(this.outputPath.E());
}

}
catch (FileNotFoundException ex) {
{
// The input stream opened above is closed before the error propagates; FileNotFoundException
// becomes 306, and any other exception is rethrown unchanged.
this.CloseStreams();
throw new ArchiveException(306, "An I/O exception has occurred: " + ArchiveException.A((Exception) ex));
}

}
catch (Exception) {
{
this.CloseStreams();
throw;
}

}

}

}
else {
{
this.outputStream = new MemoryOutputStream();
}

}

}

}
else {
{
this.closeOutputAfterUse = this.closeOutputStream;
}

}

}

private void CloseStreams() {
try {
{
if (this.closeInputAfterUse && this.inputStream != null) {
{
this.inputStream.CloseStream();
this.inputStream = null;
}

}

if (this.closeOutputAfterUse && this.outputStream != null) {
{
// An in-memory output is copied into streamOutput before closing, because the stream reference is
// discarded right after.
if (this.outputStream is MemoryOutputStream) {
{
this.streamOutput.Y(((MemoryOutputStream) this.outputStream).x());
}

}

this.outputStream.CloseStream();
this.outputStream = null;
}

}

}

}
catch (IOException) {
{
// An IOException raised while closing either stream becomes error 304.
throw new ArchiveException(304, "Error writing data.");
}

}

}

/// <summary>
/// The digest runs in its own CryptoFacade instance, separate from crypto, and the streams are
/// closed in finally whether hashing succeeds or fails.
/// </summary>
private void ComputeInputHash(TextBuilder hash) {
String algorithm = this.GetHashAlgorithmName(this.hashAlgorithm);
// The input is read in chunks of 262144 bytes (256 KiB).
byte[] buffer = new byte[262144];
int count = 0;
CryptoFacade digest = new CryptoFacade();
this.OpenStreams();
try {
{
digest.InitHash(algorithm);
do {
{
count = this.inputStream.ReadBuffer(buffer);
if (count > 0) {
digest.AppendHashDataRange(buffer, 0, count, false);
}

// Called after every read; ReportInputProgress ignores counts of 0 or less, so the final empty
// read adds nothing.
this.ReportInputProgress(count);
}

} while (count > 0);

// A zero-length range with the final flag true completes the digest without adding data.
digest.AppendHashDataRange(ByteConstants.DefaultKey, 0, 0, true);
hash.Y(digest.GetHashResult());
}

}
catch (IOException ex) {
{
throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.A((Exception) ex));
}

}
catch (CryptographicException ex) {
{
throw new ArchiveException(106, ArchiveException.A((Exception) ex));
}

}
finally {
{
this.CloseStreams();
}
}

}

private void SignHash() {
TextBuilder hash = new TextBuilder();
this.resultData.s();
// With encodeOutput the digest is passed through Base64Encoder.T, which matches the encoding
// applied by PrepareInput.
if (this.encodeOutput) {
{
Base64Encoder.T(this.inputData.E(), hash);
}

}
else {
{
hash.C(this.inputData.l(), this.inputData.x());
}

}

try {
{
// Calls from Sign reach this branch with an Edwards key only when strictValidation is set, since
// UsePureEdDsa sends the other case to SignStream; such keys also require both non-FIPS and
// non-CNG.
if (this.IsEdwardsCurve()) {
{
this.RequireNonFips();
this.RequireNonCng();
this.resultData.Y(this.crypto.ProcessEdDsaBlockWithParams(hash.l(), this.strictValidation, this.edDsaContext.l()));
}

}
else {
{
// Other curves sign with ecdsaSignatureFormat selecting the output form.
this.resultData.Y(this.crypto.EdDsaSignWithContext(hash.l(), this.ecdsaSignatureFormat));
}

}

}

}
catch (CryptographicException ex) {
{
throw new ArchiveException((Exception) ex);
}

}

if (this.encodeOutput) {
{
Base64Encoder.U(this.resultData.l(), this.resultData.x(), this.resultData);
}

}

}

private bool VerifyHash() {
TextBuilder hash = new TextBuilder();
TextBuilder signature = new TextBuilder();
// The signature to check has to be supplied in resultData; otherwise error 124 is raised.
if (this.resultData.x() <= 0) {
throw new ArchiveException(124, "HashSignature must be specified.");
}

// With encodeOutput both the digest and the signature are passed through Base64Encoder.T.
if (this.encodeOutput) {
{
Base64Encoder.T(this.inputData.E(), hash);
Base64Encoder.T(this.resultData.E(), signature);
}

}
else {
{
hash.C(this.inputData.l(), this.inputData.x());
signature.C(this.resultData.l(), this.resultData.x());
}

}

try {
{
bool verified;
if (this.IsEdwardsCurve()) {
{
this.RequireNonFips();
this.RequireNonCng();
verified = this.crypto.VerifyEdDsaBlockWithParams(hash.l(), signature.l(), this.strictValidation, this.edDsaContext.l());
}

}
else {
{
verified = this.crypto.EdDsaVerify(hash.l(), signature.l());
}

}

return verified;
}

}
catch (CryptographicException ex) {
{
throw new ArchiveException((Exception) ex);
}

}

}

private void SignStream() {
// Checked before any stream is opened, so a FIPS or CNG setup fails without touching the input.
this.RequireNonFips();
this.RequireNonCng();
this.resultData.s();
TextBuilder data = new TextBuilder();
this.OpenStreams();
// The stream is handed to Base64Encoder.m and the collected bytes are signed in one call with
// strict validation false, so edDsaContext is the only setting that varies the result.
Base64Encoder.m(this.inputStream, data);
try {
{
this.resultData.Y(this.crypto.ProcessEdDsaBlockWithParams(data.l(), false, this.edDsaContext.l()));
if (this.encodeOutput) {
{
Base64Encoder.U(this.resultData.l(), this.resultData.x(), this.resultData);
}

}

}

}
catch (CryptographicException ex) {
{
throw new ArchiveException((Exception) ex);
}

}
finally {
{
this.CloseStreams();
}
}

}

private bool VerifyStream() {
this.RequireNonFips();
this.RequireNonCng();
TextBuilder data = new TextBuilder();
TextBuilder signature = new TextBuilder();
// The verification key is loaded again here, after Verify has already loaded it.
this.LoadVerificationKey(false);
bool verified;
if (this.resultData.x() <= 0) {
throw new ArchiveException(124, "HashSignature must be specified.");
}

if (this.encodeOutput) {
{
Base64Encoder.T(this.resultData.E(), signature);
}

}
else {
{
signature.C(this.resultData.l(), this.resultData.x());
}

}

try {
{
this.OpenStreams();
Base64Encoder.m(this.inputStream, data);
verified = this.crypto.VerifyEdDsaBlockWithParams(data.l(), signature.l(), false, this.edDsaContext.l());
}

}
catch (CryptographicException ex) {
{
throw new ArchiveException((Exception) ex);
}

}
finally {
{
this.CloseStreams();
}
}

return verified;
}

private String GetHashAlgorithmName(int algorithmId) {
// Edwards ids 3 and 4 with strictValidation ignore algorithmId and return "SHA512" or "SHAKE256";
// otherwise the table applies, and an unknown id gives an empty name.
int keyAlgorithm = this.GetKeyAlgorithm();
if (keyAlgorithm == 3 && this.IsStrictValidation()) {
return "SHA512";
}
else if (keyAlgorithm == 4 && this.IsStrictValidation()) {
return "SHAKE256";
}
else {
switch (algorithmId) {
case 0:
{
return "SHA1";
}

case 1:
{
return "SHA224";
}

case 2:
{
return "SHA256";
}

case 3:
{
return "SHA384";
}

case 4:
{
return "SHA512";
}

case 5:
{
return "MD2";
}

case 6:
{
return "MD4";
}

case 7:
{
return "MD5";
}

case 8:
{
return "MD5SHA1";
}

case 9:
{
return "RIPEMD160";
}

default:
{
return "";
}
}

}

}

private String GetCurveName() {
int keyAlgorithm = this.GetKeyAlgorithm();
// Ids 3 and 5 share one curve name, as do 4 and 6; any other id is named by EccKeyBlob.m.
if (keyAlgorithm == 3 || keyAlgorithm == 5) {
return "curve25519";
}
else if (keyAlgorithm == 4 || keyAlgorithm == 6) {
return "curve448";
}
else {
return EccKeyBlob.m(keyAlgorithm);
}

}

/// <summary>
/// Uses the same test as LoadKey: for example, a one-character value never reaches Base64Encoder.T
/// and stays as given.
/// </summary>
private void SetEncodedValue(String value, TextBuilder target) {
target.C(value);
if (!(target.x() < 2 || !Base64Encoder.F(target.pH(0)) || !Base64Encoder.F(target.pH(1)))) {
{
target.s();
Base64Encoder.T(value, target);
}

}

}

private bool IsEdwardsCurve() {
int keyAlgorithm = this.GetKeyAlgorithm();
// Only ids 3 and 4 count here, so ids 5 and 6 take the non-Edwards signing paths even though they
// share curve names.
return keyAlgorithm == 3 || keyAlgorithm == 4;
}

private bool UsePureEdDsa() {
return this.IsEdwardsCurve() && !this.IsStrictValidation();
}

internal void RequireNonFips() {
// Raised whenever ByteConstants.AllowLegacyHash is set.
if (ByteConstants.AllowLegacyHash) {
{
throw new ArchiveException("FIPS does not support this algorithm.");
}

}

}

private void RequireNonCng() {
if (this.useCng) {
{
// Raised with code 702 when useCng is set.
throw new ArchiveException(702, "Function not available in CNG.");
}

}

}

public void ReportInputProgress(long count) {
// Example: with inputLength 1000 and 250 bytes processed, percent is 25; the cap keeps it at 100
// if more bytes than expected arrive, and an unknown length gives -1.
if (count <= 0L) {
return ;
}

this.bytesProcessed += count;
int percent = -1;
if (this.inputLength > 0L) {
{
percent = (int) (this.bytesProcessed * 100L / this.inputLength);
if (percent > 100) {
percent = 100;
}

}

}

ReportProgress(this.bytesProcessed, percent);
}

sealed public override void ReportError(int code, String message) {
// Reports go only to a listener given to the constructor; without one they are dropped.
if (this.listener != null) {
this.listener.Ly(code, message);
}

}

public void ReportProgress(long bytes, int percent) {
if (this.listener != null) {
this.listener.LG(bytes, percent);
}

}

}
}
