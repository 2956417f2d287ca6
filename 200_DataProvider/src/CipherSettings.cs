/*
 * Builds an AS2 message from configured EDI data, sends it over HTTP or writes it to a file, and
 * checks the receipt (MDN) that comes back. Settings live in fields changed through the Set
 * methods and through the named options in ResolveOptionValue. PrepareRequest turns the payload
 * into a stream: the EDI data, a multipart/related bundle with attachments, or a
 * certificate-exchange document. It builds the AS2 header block and lets the SmimeBuilder sign,
 * encrypt or compress the stream, leaving the content MIC in micDigest and micAlgorithm. Post
 * either sends the stream through Transmit or uses PostWithRestart, which keeps the body, headers,
 * URL and verification data under an etag in restartDirectory so a later call can resume from a
 * byte offset. Transmit wraps the HTTP reply in a MimeMessage and VerifyReceiptCore checks its
 * signature, disposition, MIC and message id, writing InSitu status files when an InSitu request
 * is active.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Web;
using System.Runtime.InteropServices;
namespace DataProvider{
/// <summary>
/// Holds one sender's state across calls. ResetSession returns the per-message fields to their
/// defaults but keeps certificates, attachments, log options, temp and restart directories.
/// </summary>
internal class CipherSettings:DnsHttpTransportBase,IEdiSettings,IHttpSource,LogSinkBase
{
/// <summary>
/// Set only when the constructor's component argument is a UbS. Every notification override below
/// checks it for null and does nothing without it.
/// </summary>
UbS owner;
#region Public Instance Fields


/// <summary>
/// Digest used as the expected Received-Content-MIC. Null means not computed yet, and several paths
/// then fill it from smime.GetMessageBytes. Its algorithm is kept separately in micAlgorithm.
/// </summary>
protected internal byte[] micDigest=null;


/// <summary>
/// Payload source. PrepareRequest tries the stream from GetHeader first, then the file named by
/// GetContentName, then the bytes from IsEnabled.
/// </summary>
public EdiMimePart ediData=new EdiMimePart();


private CertificateExchangeDocument certExchange=new CertificateExchangeDocument();


private string replyText="";


private string replyHeaders="";


protected internal bool enabled=true;


public string as2From="";


public string as2To="";


/// <summary>
/// Default AS2-Version value. ResetSession restores the same string.
/// </summary>
public string as2Version="1.2";


public string mdnTo="";


/// <summary>
/// Default options ask for a signed receipt. SelectMicAlgorithm picks the algorithm named earliest
/// in this text: "sha-256" appears before "sha1", so an empty signatureAlgorithm resolves to
/// sha-256.
/// </summary>
public string mdnOptions="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";


/// <summary>
/// Empty means a synchronous MDN is expected in the HTTP reply whenever mdnTo is set. Non-empty
/// marks the receipt as asynchronous, so the reply is not required to carry one.
/// </summary>
public string receiptDeliveryOption="";


/// <summary>
/// When non-empty, used as the Content-Type in place of ediData's type. BuildMultipartPayload sets
/// it to the multipart/related type it produces.
/// </summary>
public string contentTypeOverride="";


/// <summary>
/// Last receipt. Transmit sets it from the HTTP reply, ParseMdn from a message passed in.
/// </summary>
protected internal MimeMessage mdnMessage=null;


protected internal MimeMessage pendingMessage=new MimeMessage();


/// <summary>
/// Plain text that IsLogging searches for category names; it holds "all" by default.
/// </summary>
private string logOptions=LogAll;


private bool logHeadersSeparately=false;


public string signatureAlgorithm="";


protected internal FileLogger logger=null;


public string asyncMdnInfoDir="";


public string restartDirectory="";


/// <summary>
/// 0 sends uncompressed, 1 makes PrepareRequest compress. SetCompressionFormat rejects any other
/// value.
/// </summary>
public int compressionFormat=0;


/// <summary>
/// TransportEndpoint entries. Any entry makes PrepareRequest wrap the payload in a
/// multipart/related document.
/// </summary>
private ItemList attachments=new ItemList();


/// <summary>
/// Primary certificate offered to the receipt verifier. After a signed receipt is checked,
/// VerifyReceiptCore overwrites it with the certificate the verifier reports.
/// </summary>
public CertStoreSettings receiptSignerCert=null;


private CertStoreSettings secondaryReceiptSignerCert=null;


/// <summary>
/// Chooses the slot SetReceiptSignerCert fills: 1 selects secondaryReceiptSignerCert, any other
/// value selects receiptSignerCert.
/// </summary>
private int receiptSignerCertType=0;


/// <summary>
/// Message id of the previous request. If messageId still equals it at the next PrepareRequest, the
/// local part is regenerated, so posting twice without a new id does not resend the same
/// Message-Id.
/// </summary>
private string lastMessageId="";


/// <summary>
/// Form of the message id used for MDN placeholders and async MDN info. It is SHA-1 hashed when
/// hashLogNames is set and path-encoded otherwise.
/// </summary>
public string encodedMessageId="";


public string messageId="";


private bool hashLogNames=false;


/// <summary>
/// When true, AddMdnHeader wraps the encoded id in braces.
/// </summary>
private bool quoteEncodedMessageId=true;


protected internal bool customMessageId=false;


private bool binarySignature=false;


/// <summary>
/// Parallel to headerValues: a name and its value share an index, and FindHeader returns an index
/// valid in both lists.
/// </summary>
private ItemList headerNames=new ItemList();


private ItemList headerValues=new ItemList();


public string subject="";


protected internal string debugInfo="";


/// <summary>
/// The four AS2 header names are fields so they can be changed. An empty as2ToHeader drops the
/// whole AS2 identity block from BuildHeaders and skips the AS2To check in PrepareRequest.
/// </summary>
protected internal string as2FromHeader="AS2-From";


protected internal string as2ToHeader="AS2-To";


protected internal string as2VersionHeader="AS2-Version";


protected internal string featuresHeader="EDIINT-Features";


protected internal string features="CEM, multiple-attachments, AS2-Reliability";


/// <summary>
/// Selects transfer-encoding code 2 instead of 4 for MIME parts. When nothing is signed, encrypted
/// or compressed, it also makes PrepareRequest wrap the payload in a MimeDocument part.
/// </summary>
protected internal bool applyBase64Encoding=false;


/// <summary>
/// Sixteen slots, all filled by SetDefaultHeaders. BuildHeaders skips user headers whose names
/// match any slot, because those headers are written by dedicated code.
/// </summary>
private string[] reservedHeaders=new string[16];


/// <summary>
/// Outgoing header block. PrepareRequest builds it and later sends pass it to the transport;
/// PostWithRestart adds Etag and Content-Range lines in front.
/// </summary>
protected internal string messageHeaders="";


/// <summary>
/// Empty makes PostWithRestart write new restart files. Non-empty makes it resume the stored
/// request with that name. Post clears it before each restart post.
/// </summary>
private string etag="";


private bool acceptAnySignerCert=false;


/// <summary>
/// Value 1 makes cc and fi use the local eng field instead of the base class storage.
/// </summary>
private int sslAcceptServerCertType=0;


private MimeDocument mimeDocument=null;


protected internal SmimeBuilder smime=null;


/// <summary>
/// Empty makes BufferInput hold the request in memory. Otherwise the request is staged in a
/// temporary file in this directory.
/// </summary>
private string encodeTempDir="";


/// <summary>
/// Temporary file created by BufferInput. Transmit and PostToFile call its j method in their
/// finally blocks and clear the field.
/// </summary>
private FileHandle tempFile=null;


private bool sendContentTransferEncoding=true;


/// <summary>
/// Byte count read by the last BufferInput call. PostToFile sends it as Content-Length.
/// </summary>
private long tempLength=0;


private bool includeHeaders=true;


private string postedHeaders="";


/// <summary>
/// 0 sends the EDI data, 1 builds a certificate-exchange request, 2 a certificate-exchange
/// response. Only the PostToFile option sets 1 or 2, and its finally block puts 0 back.
/// </summary>
private int postMode=0;


private string customData="";


/// <summary>
/// When false, VerifyDisposition turns processed/warning dispositions into errors, except
/// duplicate-document.
/// </summary>
private bool allowMdnWarnings=false;


private bool useQuotesInHeaders=true;


/// <summary>
/// Passed to receiptVerifier.SetAllowLegacySignatures for each signed receipt.
/// </summary>
private bool normalizeMic=false;


/// <summary>
/// Passed to receiptVerifier.SetIgnoreInvalidCerts for each signed receipt.
/// </summary>
private bool acceptAnyHashAlgorithm=false;


private string requiredSignatureAlgorithms="";


/// <summary>
/// This field and the next two are copied into smime in PrepareRequest through SetHashAlgorithm,
/// SetRecipientKeyId and SetOriginatorKeyId.
/// </summary>
private string rsaHashAlgorithm="sha256";


private string mgf1HashAlgorithm="";


private string oaepParams="";


/// <summary>
/// Created anew for each signed receipt. While it exists, SetReceiptSignerCert also refreshes its
/// signer list.
/// </summary>
private SecureMimeDecoder receiptVerifier=null;


/// <summary>
/// Codes used throughout: 0 none, 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512.
/// </summary>
private int micAlgorithm=0;


/// <summary>
/// Raw request bytes. Transmit creates this buffer only when an InSitu request is active;
/// WriteInSituStatus writes it out.
/// </summary>
protected internal ByteBuffer requestCapture=null;


/// <summary>
/// Raw reply bytes. Transmit creates this buffer on every send, and yM fills it.
/// </summary>
protected internal ByteBuffer responseCapture=null;


/// <summary>
/// When non-empty, ParseMdn loads InSitu settings for the incoming receipt.
/// </summary>
protected internal string inSituMyId="";


protected internal string dataDir="";


protected internal string inSituRequestDir="";


protected internal string inSituLogDir="";


protected internal string inSituStatusDir="";


protected internal string inSituArchiveDir="";


protected internal string inSituPayloadDir="";


/// <summary>
/// Active InSitu test request. When set, PrepareRequest, Transmit and VerifyReceiptCore write
/// status files for it.
/// </summary>
protected Upq inSituRequest=null;


protected UpS inSituInfo=null;


/// <summary>
/// True only while VerifyReceiptCore runs. WriteInSituStatus uses it to choose which receipt bytes
/// to store.
/// </summary>
private bool mdnForced=false;
#endregion


#region Public Instance Constructors
/// <summary>
/// The helpers must exist before GenerateMessageId and SetDefaultHeaders run. Field initializers
/// have already set the header-name fields that SetDefaultHeaders copies.
/// </summary>
public CipherSettings(object component,object context):base(component,context)
{
{
// Any other component type leaves owner null, so owner notifications are dropped.
bool notOwner=(!(component is UbS));
if(!notOwner)
{
owner=(UbS)component;
}
}


logger=new FileLogger(this);


mimeDocument=new MimeDocument(null,context);


smime=new SmimeBuilder(context);


this.GenerateMessageId();


this.SetDefaultHeaders();


this.pb("1.1");


this.pK("IPWorks EDI AS2Sender Component - www.vendor.example");


this.fy(262144);


// Same template that ResetSession restores.
logger.SetFileNameTemplate("%Timestamp%-sent");
}
#endregion
#region Protected Instance Methods


/// <summary>
/// Copies the current header-name field values. If as2ToHeader or the other AS2 name fields change
/// later, call this again to update the reserved list. It assigns exactly 16 entries, matching the
/// array size, so adding a name also needs a larger array.
/// </summary>
protected internal virtual void SetDefaultHeaders()
{
int index=0;


reservedHeaders[index++]="Accept";


reservedHeaders[index++]="From";


reservedHeaders[index++]="Referer";


reservedHeaders[index++]="Pragma";


reservedHeaders[index++]="Date";


reservedHeaders[index++]=this.as2ToHeader;


reservedHeaders[index++]=as2FromHeader;


reservedHeaders[index++]=this.as2VersionHeader;


reservedHeaders[index++]=this.featuresHeader;


reservedHeaders[index++]="Subject";


reservedHeaders[index++]="Message-Id";


reservedHeaders[index++]="Disposition-Notification-To";


reservedHeaders[index++]="Disposition-Notification-Options";


reservedHeaders[index++]="Receipt-Delivery-Option";


reservedHeaders[index++]="Host";


reservedHeaders[index++]="Content-Length";
}
#endregion
#region Public Instance Methods


/// <summary>
/// Calls base SJ first, then restores per-message fields. A fresh message id is generated after
/// messageId is cleared, so the next post never starts with an empty id.
/// </summary>
public override void ResetSession()
{
{
base.SJ();
inSituRequest=null;
micDigest=null;
ediData=new EdiMimePart();
as2From="";
as2To="";
this.as2Version="1.2";
mdnTo="";
mdnOptions="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
receiptDeliveryOption="";
compressionFormat=0;
mdnMessage=null;
lastMessageId="";
signatureAlgorithm="";
messageId="";
customMessageId=false;
subject="";
etag="";
encodeTempDir="";
this.fZ(null);
replyText="";
replyHeaders="";
headerNames=new ItemList();
headerValues=new ItemList();
// Drops parts left over from a previous multipart payload.
mimeDocument.ClearDocument();
this.sendContentTransferEncoding=true;
includeHeaders=true;
postedHeaders="";
this.GenerateMessageId();
logger.SetFileNameTemplate("%Timestamp%-sent");
// Clears builder state, including the computed content digest that GetOriginalContentMic falls
// back to.
smime.Reset();
receiptVerifier=null;
}
}


public void SetAS2From(string value)
{
as2From=value;
}


public void SetAS2To(string value)
{
as2To=value;
}


public string GetAS2Version()
{
return this.as2Version;
}


public void SetAS2Version(string value)
{
this.as2Version=value;
}


public int GetCompressionFormat()
{
return compressionFormat;
}


/// <summary>
/// Only 0 and 1 are accepted. Any other value throws 511 and leaves the field unchanged.
/// </summary>
public void SetCompressionFormat(int value)
{
if(value!=0&&value!=1)
{
throw new ArchiveException(511,"Unsupported compression format.");
}
compressionFormat=value;
}


public EdiMimePart GetEdiData()
{
return ediData;
}


/// <summary>
/// PrepareRequest encrypts only when this name is non-empty and at least one recipient certificate
/// exists.
/// </summary>
public string GetEncryptionAlgorithm()
{
return smime.GetCipherName();
}


/// <summary>
/// Passes the value to the builder's cipher setting, which GetEncryptionAlgorithm reads back.
/// </summary>
public void SetLocation(string value)
{
smime.SetCipher(value);
}


public void SetLogDirectory(string value)
{
logger.SetDirectoryTemplate(value);
}


public string GetLogOptions()
{
return this.logOptions;
}


public void SetLogOptions(string value)
{
this.logOptions=value;
}


/// <summary>
/// Case-sensitive ordinal substring test. "all" anywhere enables every category. With
/// "status,errors", IsLogging("mdn") is false and IsLogging("errors") is true. The LogOptions
/// option lowercases its input, but SetLogOptions stores the value as given.
/// </summary>
protected internal bool IsLogging(string option)
{
return((this.logOptions.IndexOf(LogAll,System.StringComparison.Ordinal)!=-1)||(this.logOptions.IndexOf(option,System.StringComparison.Ordinal)!=-1));
}


public string GetAsyncMdnInfoDir()
{
return asyncMdnInfoDir;
}


/// <summary>
/// The field is cleared first, so a failure leaves it empty. A non-empty path gets the
/// FileHandle.ri separator appended when missing, and the directory handle's rj is called when H
/// reports false. Any exception becomes ArchiveException 614.
/// </summary>
public void SetAsyncMdnInfoDir(string value)
{
asyncMdnInfoDir="";
{
bool notEmpty=(!(value.Equals("")));
if(notEmpty)
{
try
{
asyncMdnInfoDir=new FileHandle(value).rc();
notEmpty=asyncMdnInfoDir.EndsWith(""+FileHandle.ri(),System.StringComparison.Ordinal);
if(!notEmpty)
{
asyncMdnInfoDir=asyncMdnInfoDir+FileHandle.ri();
}
notEmpty=new FileHandle(asyncMdnInfoDir).H();
if(!notEmpty)
{
new FileHandle(asyncMdnInfoDir).rj();
}
}
catch(System.Exception ex)
{
throw new ArchiveException(614,ArchiveException.A(ex));
}
}
}
}


public string GetReceiptDeliveryOption()
{
return receiptDeliveryOption;
}


public void SetReceiptDeliveryOption(string value)
{
receiptDeliveryOption=value;
}


public string GetMdnOptions()
{
return mdnOptions;
}


/// <summary>
/// A bare algorithm name, compared case-insensitively, expands to a full signed-receipt option
/// string. For example, "SHA-256" becomes "...signed-receipt-micalg=optional, sha-256". Any other
/// text is stored exactly as passed.
/// </summary>
public void SetMdnOptions(string value)
{
string lower=value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
if(lower.Equals("sha1")||lower.Equals("sha-1"))
{
value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha1";
}
else if(lower.Equals("md5"))
{
value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, md5";
}
else if(lower.Equals("sha-256"))
{
value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256";
}
else if(lower.Equals("sha-384"))
{
value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-384";
}
else if(lower.Equals("sha-512"))
{
value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-512";
}
else if(lower.Equals("sha-224"))
{
value="signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-224";
}
mdnOptions=value;
}


public void SetMdnTo(string value)
{
mdnTo=value;
}


public virtual string GetMessageId()
{
return messageId;
}


public void SetMessageId(string value)
{
customMessageId=false;
{
bool isEmpty=(value.Equals(""));
if(isEmpty)RegenerateMessageIdLocalPart();
else
{
isEmpty=!(value.StartsWith("@",System.StringComparison.Ordinal));
if(!isEmpty)
{
value=StringHelper.ss(value,1);
var invalidChars=new char[]{'"','(',')','<','>','[',']',':',';','@',',','.',' ','\x9','\r','\n'};
int index=0;
while(index<invalidChars.Length)
{
value=value.Replace(invalidChars[index],'_');
index++;
}
messageId="x@"+value;
RegenerateMessageIdLocalPart();
}else
{
messageId=value;
customMessageId=true;
}
}
}
}


/// <summary>
/// Accepts the GetOriginalContentMic format, "digest, algorithm" per CRLF-separated line. Each line
/// overwrites micDigest and micAlgorithm, so the last line wins. An empty value clears the digest;
/// an unknown or missing algorithm suffix throws 524. The suffix match is case-sensitive, and the
/// cut position comes from the lowercased copy.
/// </summary>
public void SetOriginalContentMic(string value)
{
if(value.Equals(""))
{
micDigest=null;
return;
}
PathSegment lines=new PathSegment(value,"\x0d"+"\x0a");
while(lines.p())
{
string line=lines.g();
string lower=line.ToLower(System.Globalization.CultureInfo.InvariantCulture);
if(line.EndsWith(", sha1",System.StringComparison.Ordinal))
{
micAlgorithm=1;
micDigest=StringHelper.wr(StringHelper.yN(line,0,lower.IndexOf(", sha1",System.StringComparison.Ordinal)));
}
else if(line.EndsWith(", sha-1",System.StringComparison.Ordinal))
{
micAlgorithm=1;
micDigest=StringHelper.wr(StringHelper.yN(line,0,lower.IndexOf(", sha-1",System.StringComparison.Ordinal)));
}
else if(line.EndsWith(", md5",System.StringComparison.Ordinal))
{
micAlgorithm=2;
micDigest=StringHelper.wr(StringHelper.yN(line,0,lower.IndexOf(", md5",System.StringComparison.Ordinal)));
}
else if(line.EndsWith(", sha-256",System.StringComparison.Ordinal))
{
micAlgorithm=4;
micDigest=StringHelper.wr(StringHelper.yN(line,0,lower.IndexOf(", sha-256",System.StringComparison.Ordinal)));
}
else if(line.EndsWith(", sha-384",System.StringComparison.Ordinal))
{
micAlgorithm=5;
micDigest=StringHelper.wr(StringHelper.yN(line,0,lower.IndexOf(", sha-384",System.StringComparison.Ordinal)));
}
else if(line.EndsWith(", sha-512",System.StringComparison.Ordinal))
{
micAlgorithm=6;
micDigest=StringHelper.wr(StringHelper.yN(line,0,lower.IndexOf(", sha-512",System.StringComparison.Ordinal)));
}
else if(line.EndsWith(", sha-224",System.StringComparison.Ordinal))
{
micAlgorithm=3;
micDigest=StringHelper.wr(StringHelper.yN(line,0,lower.IndexOf(", sha-224",System.StringComparison.Ordinal)));
}
else
{
string message="Unrecognized or absent hashing algorithm name in MIC value "+line;
throw new ArchiveException(524,message);
}
}
}


/// <summary>
/// If no digest is stored yet, the builder's digest is fetched and kept. The result is the encoded
/// digest plus ", algorithm" and CRLF, for example "...=, sha-256\r\n". It is empty when there is
/// no digest, and has no suffix when micAlgorithm is 0.
/// </summary>
public string GetOriginalContentMic()
{
string result="";
if(micDigest==null&&smime!=null)
{
micDigest=smime.GetMessageBytes();
}
if(micDigest!=null)
{
result+=StringHelper.rf(micDigest);
if(micAlgorithm==2)
{
result+=", md5\x0d"+"\x0a";
}
else if(micAlgorithm==1)
{
result+=", sha1\x0d"+"\x0a";
}
else if(micAlgorithm==4)
{
result+=", sha-256\x0d"+"\x0a";
}
else if(micAlgorithm==5)
{
result+=", sha-384\x0d"+"\x0a";
}
else if(micAlgorithm==6)
{
result+=", sha-512\x0d"+"\x0a";
}
else if(micAlgorithm==3)
{
result+=", sha-224\x0d"+"\x0a";
}
}
return result;
}


/// <summary>
/// The verifier list is rebuilt as in VerifyReceiptCore. Configured receipt signers come first, and
/// the first recipient certificate is used only when neither is set.
/// </summary>
public void SetReceiptSignerCert(CertStoreSettings cert)
{
if(receiptSignerCertType==1)
{
secondaryReceiptSignerCert=cert;
}
else
{
receiptSignerCert=cert;
}
if(receiptVerifier!=null)
{
ItemList certs=new ItemList();
if(receiptSignerCert!=null||secondaryReceiptSignerCert!=null)
{
if(receiptSignerCert!=null)
{
certs.Add(receiptSignerCert);
}
if(secondaryReceiptSignerCert!=null)
{
certs.Add(secondaryReceiptSignerCert);
}
}
else if(smime.GetRecipients().Count>0)
{
certs.Add(smime.GetRecipients()[0]);
}
receiptVerifier.SetSignerCertificates(certs);
}
}


/// <summary>
/// With sslAcceptServerCertType 1, the certificate is kept in eng and base.cc is not called. The fi
/// method below reads from the same place.
/// </summary>
public override void cc(CertStoreSettings cert)
{
if(sslAcceptServerCertType==1){
eng=cert;
}
else
{
base.cc(cert);
}
}


public override CertStoreSettings fi()
{
CertStoreSettings cert;
if(sslAcceptServerCertType==1){
cert=eng;
}else
cert=base.fi();
return cert;
}


/// <summary>
/// Stores the message, reads its headers and swaps the AS2 identities. The receipt's AS2-From value
/// becomes as2To and its AS2-To value becomes as2From, so both fields name the same parties as when
/// sending. Parsing failures are logged to .log, .err and .mdn as enabled, then reported as 611.
/// </summary>
public void ParseMdn(MimeMessage message)
{
mdnMessage=message;
try
{
ItemList headers=new ItemList();
HeaderBlock.ParseHeaders(headers,mdnMessage.GetContent());
as2To=UnquoteHeaderValue(SmimeProcessor2.GetHeaderValue(headers,as2FromHeader));
as2From=UnquoteHeaderValue(SmimeProcessor2.GetHeaderValue(headers,this.as2ToHeader));
// LoadInSituInfo looks up the request using the as2To and as2From values just swapped in.
if(inSituMyId!=null&&inSituMyId.Length>0)
{
this.LoadInSituInfo();
}
messageId=mdnMessage.GetOriginalMessageId();
if(hashLogNames)
{
encodedMessageId=HashMessageId(messageId);
}
}
catch(System.Exception ex)
{
// Creates a log file only when a log directory is set and no current log path exists yet.
if(!(logger.IsDirectoryUnset()||logger.HasCurrentPath()))
{
logger.CreateLogFile();
}
string error="Could not parse incoming message as an MDN: "+ArchiveException.A(ex);
if(IsLogging(LogStatus))
{
logger.WriteString(".log",error);
}
if(IsLogging(LogErrors))
{
logger.WriteString(".err",error);
}
if(IsLogging(LogMdn))
{
logger.WriteBytes(".mdn",StringHelper.rZ(mdnMessage.GetContent()+"\x0d"+"\x0a"));
logger.WriteBytes(".mdn",mdnMessage.GetContentBytes());
}
throw new ArchiveException(611,"Message was not a valid Message Disposition Notification.");
}
// A receipt without an original message id is rejected with the same 611 code, after the same
// logging.
if(!(messageId!=null&&!messageId.Equals("")))
{
string error="Could not parse Message Id in MDN.";
if(!(logger.IsDirectoryUnset()||logger.HasCurrentPath()))
{
logger.CreateLogFile();
}
if(IsLogging(LogStatus))
{
logger.WriteString(".log",error);
}
if(IsLogging(LogErrors))
{
logger.WriteString(".err",error);
}
if(IsLogging(LogMdn))
{
logger.WriteBytes(".mdn",StringHelper.rZ(mdnMessage.GetContent()+"\x0d"+"\x0a"));
logger.WriteBytes(".mdn",mdnMessage.GetContentBytes());
}
throw new ArchiveException(611,"Was not able to find a MessageId.");
}
}


public ItemList GetRecipientCerts()
{
return smime.GetRecipients();
}


public string GetSignatureAlgorithm()
{
return signatureAlgorithm;
}


/// <summary>
/// Invalid names become 601. A non-empty result also replaces mdnOptions through SetMdnOptions,
/// discarding any custom option text set earlier.
/// </summary>
public void SetSignatureAlgorithm(string value)
{
try
{
signatureAlgorithm=EdiHelpers.NormalizeHashName(value);
}
catch(ArchiveException){
throw new ArchiveException(601,"Unsupported signature algorithm.");
}
if(signatureAlgorithm.Length>0)
{
this.SetMdnOptions(signatureAlgorithm);
}
}


public CertStoreSettings GetSigningCert()
{
return smime.GetSignerCertificate();
}


/// <summary>
/// Null passes through to the builder. A non-null certificate for which XE returns false throws
/// 10223.
/// </summary>
public void SetSigningCert(CertStoreSettings cert)
{
{
bool missingKey=(!((cert==null)||((cert.XE()))));
if(missingKey)
{
throw new ArchiveException(10223,"SigningCert must have a private key.");
}
}
smime.AddSignerCertificate(cert);
}


public bool GetAcceptAnySignerCert()
{
return this.acceptAnySignerCert;
}


public void SetAcceptAnySignerCert(bool value)
{
this.acceptAnySignerCert=value;
}


/// <summary>
/// Forwards to smime.SetAddSmimeHeaders, the same setting as the UsePSS option.
/// </summary>
public void SetUsePss(bool value)
{
smime.SetAddSmimeHeaders(value);
}


public void SetUseOaep(bool value)
{
smime.SetUseOaep(value);
}


public string GetSubject()
{
return subject;
}


public void SetSubject(string value)
{
subject=value;
}


public ItemList GetAttachments()
{
return attachments;
}


public void SetEtag(string value)
{
etag=value;
}


public void SetRestartDirectory(string value)
{
restartDirectory=value;
}


public string GetLogFilename()
{
return logger.GetFileNameTemplate();
}


public void SetLogFilename(string value)
{
logger.SetFileNameTemplate(value);
}


public void SetRsaHashAlgorithm(string value)
{
rsaHashAlgorithm=value;
}


public string GetRsaHashAlgorithm()
{
return rsaHashAlgorithm;
}


public string GetMgf1HashAlgorithm()
{
return mgf1HashAlgorithm;
}


public void SetMgf1HashAlgorithm(string value)
{
mgf1HashAlgorithm=value;
}


public void SetOaepParams(string value)
{
oaepParams=value;
}


public string GetOaepParams()
{
return oaepParams;
}
#endregion


#region Private Instance Methods


/// <summary>
/// The local part and the domain are two separate StringHelper.E results joined by '@'.
/// </summary>
private void GenerateMessageId()
{
string localPart=StringHelper.E();
string domain=StringHelper.E();
messageId=localPart+"@"+domain;
customMessageId=false;
}


/// <summary>
/// Keeps the text from the existing '@' onward and puts a new StringHelper.E value in front of it.
/// If any step throws, a complete new id is generated instead.
/// </summary>
private void RegenerateMessageIdLocalPart()
{
try
{
string localPart=StringHelper.E();
messageId=localPart+StringHelper.ss(messageId,messageId.IndexOf('@'));
customMessageId=false;
}
catch(System.Exception)
{
this.GenerateMessageId();
}
}
#endregion


#region IEdiSettings Interface Implementation


/// <summary>
/// Each override in this group passes its arguments unchanged to the matching owner method and does
/// nothing when owner is null.
/// </summary>
public override void yJ(int code,string text)
{
{
bool hasOwner=(((owner!=null)?true:false));
if(hasOwner){
owner.Mt(code,text);
}
}
}


public override void yL(int code,string text)
{
{
bool hasOwner=(((owner!=null)?true:false));
if(hasOwner){
owner.MJ(code,text);
}
}
}


public override void NotifyReply(int code,string text)
{
{
bool hasOwner=(((owner!=null)?true:false));
if(hasOwner){
owner.MM(code,text);
}
}
}


public override void aw(string name,string value)
{
{
bool hasOwner=(((owner!=null)?true:false));
if(hasOwner){
owner.Mk(name,value);
}
}
}


public override void NotifyCode(int code)
{
{
bool hasOwner=(((owner!=null)?true:false));
if(hasOwner){
owner.bwS(code);
}
}
}


public override void NotifyStatus(int status)
{
{
bool hasOwner=(((owner!=null)?true:false));
if(hasOwner){
owner.bwf(status);
}
}
}


public override void NotifyChunk(int direction,long position,int length,byte[] data)
{
{
bool hasOwner=(((owner!=null)?true:false));
if(hasOwner){
owner.VX(direction,position,length,data);
}
}
}


public virtual void HandleDataReceived(string name,byte[] data)
{
{
bool hasOwner=(((owner!=null)?true:false));
if(hasOwner){
owner.ML(name,data);
}
}
}


/// <summary>
/// The base handler always runs first. Only on the thread held in base.S, with status logging on
/// and a message containing "Negotiated SSL parameters", is the text from that phrase onward added
/// to the .log file.
/// </summary>
public override void OnMessage(string message)
{
base.OnMessage(message);
{
bool logSsl=((!((base.S==null)))&&((SystemUtils.CurrentThread()==base.S)))&&(IsLogging(LogStatus))&&(message.Contains("Negotiated SSL parameters"));
if(logSsl)
{
int start=message.IndexOf("Negotiated SSL parameters",System.StringComparison.Ordinal);
message=StringHelper.ss(message,start);
logger.WriteString(".log","\x0d"+"\x0a"+message+"\x0d"+"\x0a");
}
}
}


public void CheckDuplicateFilename(string directory,string fileName,bool overwrite,bool rename,bool fail)
{
}


public void NotifyDataReceived(string name,string type,string fileName,string data)
{
}


public void NotifyDataBytesReceived(string name,string type,string fileName,byte[] data)
{
{
bool hasOwner=(((owner!=null)?true:false));
if(hasOwner){
owner.Va(name,type,fileName,data);
}
}
}


/// <summary>
/// The reply bytes are copied before the base class sees them. When endOfHeaders is true, the tI()
/// bytes are appended after the header data, giving responseCapture the full reply.
/// </summary>
public override void yM(byte[] data,bool endOfHeaders)
{
{
bool capture=((!((responseCapture==null))));
if(capture)
{
responseCapture.Append(data);
capture=(endOfHeaders);
if(capture)responseCapture.Append(tI());
}
}
base.yM(data,endOfHeaders);
}


/// <summary>
/// Outgoing bytes are copied into requestCapture, if it exists, before the base handler runs.
/// </summary>
public override void yk(int direction,byte[] data)
{
{
bool capture=((!((requestCapture==null))));
if(capture)
{
requestCapture.Append(data);
}
}
base.yk(direction,data);
}
#endregion


#region Public Instance Methods


/// <summary>
/// Linear search that returns the first matching index, or -1. With duplicate names, the earliest
/// added header is the one used.
/// </summary>
public int FindHeader(string name)
{
int index=0;
while(index<headerNames.Count)
{
if(StringHelper.sj(name,(string)(headerNames[index])))return index;
index++;
}
return-1;
}
#endregion


#region Private Instance Methods


private bool IsReservedHeader(string name)
{
int index=0;
while(index<reservedHeaders.Length)
{
if(StringHelper.sj(name,reservedHeaders[index]))return true;
index++;
}
return false;
}


private void ApplyStandardHeaders()
{
{
int index=0;
{
bool found=(((index=this.FindHeader("Accept"))!=-1)?true:false);
if(found){
this.pf((string)(headerValues[index]));
}
found=(((index=this.FindHeader("From"))!=-1)?true:false);
if(found)
{
this.pu((string)(headerValues[index]));
}
found=(((index=this.FindHeader("Referer"))!=-1)?true:false);
if(found)
{
this.pO((string)(headerValues[index]));
}
found=(((index=this.FindHeader("Pragma"))!=-1)?true:false);
if(found)
{
this.pl((string)(headerValues[index]));
}
}
}
}


/// <summary>
/// Writes headers in a fixed order. The AS2 block (To, From, Version, Features, Date, Subject,
/// Message-Id) appears only when as2ToHeader is non-empty, and Date uses a user value when one
/// exists. MDN options and delivery option follow only when mdnTo is non-empty. Non-reserved user
/// headers come last, in insertion order.
/// </summary>
public string BuildHeaders()
{
string headers="";
if(!this.as2ToHeader.Equals(""))
{
headers+=SmimeProcessor2.FormatHeaderLineUnbounded(this.as2ToHeader,QuoteHeaderValue(this.as2To));
headers+=SmimeProcessor2.FormatHeaderLineUnbounded(as2FromHeader,QuoteHeaderValue(this.as2From));
headers+=SmimeProcessor2.FormatHeaderLineUnbounded(this.as2VersionHeader,this.as2Version);
headers+=SmimeProcessor2.FormatHeaderLineUnbounded(this.featuresHeader,this.features);
int dateIndex=this.FindHeader("Date");
if(dateIndex==-1)
{
headers+=SmimeProcessor2.FormatHeaderLineUnbounded("Date",FormatHttpDate());
}
else
{
headers+=SmimeProcessor2.FormatHeaderLineUnbounded("Date",(string)(headerValues[dateIndex]));
}
headers+=SmimeProcessor2.FormatHeaderLineUnbounded("Subject",subject);
// The stored id has no angle brackets; they are added only here on the wire.
headers+=SmimeProcessor2.FormatHeaderLineUnbounded("Message-Id","<"+messageId+">");
}
headers+=SmimeProcessor2.FormatHeaderLineUnbounded("Disposition-Notification-To",mdnTo);
if(!mdnTo.Equals(""))
{
headers+=SmimeProcessor2.FormatHeaderLineUnbounded("Disposition-Notification-Options",mdnOptions);
headers+=SmimeProcessor2.FormatHeaderLineUnbounded("Receipt-delivery-option",receiptDeliveryOption);
}
int index=0;
while(index<headerNames.Count)
{
if(!IsReservedHeader((string)(headerNames[index])))
{
headers+=SmimeProcessor2.FormatHeaderLineUnbounded((string)(headerNames[index]),(string)(headerValues[index]));
}
index++;
}
return headers;
}


/// <summary>
/// An empty algorithm is taken from mdnOptions, falling back to sha-256, and the result is
/// lowercased. This runs before ResolveMicAlgorithm, which compares against lowercase names.
/// </summary>
private void ResolveSignatureAlgorithm()
{
{
bool hasAlgorithm=(((signatureAlgorithm.Length>0)?true:false));
if(!hasAlgorithm)
{
signatureAlgorithm=SelectMicAlgorithm(mdnOptions,"sha-256");
}
}
signatureAlgorithm=signatureAlgorithm.ToLower((System.Globalization.CultureInfo.InvariantCulture));
}


/// <summary>
/// Returns the algorithm whose name appears earliest in the options. Both dashed and undashed
/// spellings are searched, and the result uses the canonical names. For "micalg=optional, sha1,
/// md5", sha1 is at a smaller index than md5, so the result is "sha1". A null or empty options
/// string, or one naming no known algorithm, returns defaultAlgorithm.
/// </summary>
public static string SelectMicAlgorithm(string options,string defaultAlgorithm)
{
string result;
if(options==null||options.Length==0)
{
result=defaultAlgorithm;
}
else
{
options=options.ToLower((System.Globalization.CultureInfo.InvariantCulture));
int sha1Index=options.IndexOf("sha1",System.StringComparison.Ordinal);
if(sha1Index<0)
{
sha1Index=options.IndexOf("sha-1",System.StringComparison.Ordinal);
}
int md5Index=options.IndexOf("md5",System.StringComparison.Ordinal);
int sha256Index=options.IndexOf("sha-256",System.StringComparison.Ordinal);
if(sha256Index==-1)
{
sha256Index=options.IndexOf("sha256",System.StringComparison.Ordinal);
}
int sha384Index=options.IndexOf("sha-384",System.StringComparison.Ordinal);
if(sha384Index==-1)
{
sha384Index=options.IndexOf("sha384",System.StringComparison.Ordinal);
}
int sha512Index=options.IndexOf("sha-512",System.StringComparison.Ordinal);
if(sha512Index==-1)
{
sha512Index=options.IndexOf("sha512",System.StringComparison.Ordinal);
}
int sha224Index=options.IndexOf("sha-224",System.StringComparison.Ordinal);
if(sha224Index==-1)
{
sha224Index=options.IndexOf("sha224",System.StringComparison.Ordinal);
}
// A missing sha1 starts the minimum at Int32.MaxValue. An unmatched -1 index therefore never
// equals first, and a text with no names falls through to the default.
int first=sha1Index;
if(first==-1)
{
first=Int32.MaxValue;
}
if(md5Index!=-1)
{
first=Math.Min(first,md5Index);
}
if(sha256Index!=-1)
{
first=Math.Min(first,sha256Index);
}
if(sha384Index!=-1)
{
first=Math.Min(first,sha384Index);
}
if(sha512Index!=-1)
{
first=Math.Min(first,sha512Index);
}
if(sha224Index!=-1)
{
first=Math.Min(first,sha224Index);
}
if(first==sha1Index)
{
result="sha1";
}
else if(first==md5Index)
{
result="md5";
}
else if(first==sha256Index)
{
result="sha-256";
}
else if(first==sha384Index)
{
result="sha-384";
}
else if(first==sha512Index)
{
result="sha-512";
}
else if(first==sha224Index)
{
result="sha-224";
}
else
{
result=defaultAlgorithm;
}
}
return result;
}


/// <summary>
/// The code is reset to 0 and set only when a signing certificate exists, or both mdnTo and
/// mdnOptions are non-empty. A name outside the six known ones also leaves it 0.
/// </summary>
private void ResolveMicAlgorithm()
{
micAlgorithm=0;
if(!(this.GetSigningCert()==null&&(mdnTo.Equals("")||mdnOptions.Equals(""))))
{
string algorithm=signatureAlgorithm.ToLower((System.Globalization.CultureInfo.InvariantCulture));
if(algorithm.Equals("sha1"))
{
micAlgorithm=1;
}
else if(algorithm.Equals("md5"))
{
micAlgorithm=2;
}
else if(algorithm.Equals("sha-256"))
{
micAlgorithm=4;
}
else if(algorithm.Equals("sha-384"))
{
micAlgorithm=5;
}
else if(algorithm.Equals("sha-512"))
{
micAlgorithm=6;
}
else if(algorithm.Equals("sha-224"))
{
micAlgorithm=3;
}
}
}


/// <summary>
/// Line written at the start of each receipt log entry, with the formatted current time and the UTC
/// milliseconds.
/// </summary>
internal static string LogTimestamp()
{
string stamp="---TIMESTAMP "+FlexibleDate.FormatCurrent("")+" ["+IoUtil.UtcNowMillis()+"]---"+"\x0d"+"\x0a";
return stamp;
}


/// <summary>
/// UTC time in the .NET "r" pattern with invariant formatting, used when no Date header was
/// supplied.
/// </summary>
internal static string FormatHttpDate()
{
string date=System.DateTime.UtcNow.ToString("r",System.Globalization.DateTimeFormatInfo.InvariantInfo);
return date;
}


/// <summary>
/// Checks the Disposition header in a fixed order: failed/, processed/error, processed/failure, a
/// missing "processed", then the MIC, then the message id, then warnings. The raw disposition is
/// saved as the message note first, so the MDNDisposition option can report it even after a
/// failure.
/// </summary>
private void VerifyDisposition(bool checkMic,bool checkMessageId)
{
ItemList headers=new ItemList();
HeaderBlock.ParseHeaders(headers,mdnMessage.GetIsDirectory());
string disposition=SmimeProcessor2.GetHeaderValue(headers,"Disposition");
mdnMessage.SetNote(disposition);
string lower=disposition.ToLower((System.Globalization.CultureInfo.InvariantCulture));
int failedIndex=lower.IndexOf("failed/",System.StringComparison.Ordinal);
string detail;
string message;
if(failedIndex!=-1)
{
// Index + 7 skips "failed/", which is seven characters, so detail starts at the text after the
// slash.
detail=StringHelper.ss(disposition,failedIndex+7);
if(StringHelper.sj(detail,"Failure: unsupported format"))
{
throw new ArchiveException(600,"MDN Error: Unsupported signing protocol");
}
if(StringHelper.sj(detail,"Failure: unsupported MIC-algorithms"))
{
throw new ArchiveException(601,"MDN Error: Unsupported MIC algorithms");
}
throw new ArchiveException(602,"MDN Error: "+detail);
}
int errorIndex=lower.IndexOf("processed/error",System.StringComparison.Ordinal);
if(errorIndex!=-1)
{
// Index + 10 skips "processed/", which is ten characters. Detail therefore starts at "error..."
// and is compared with the "Error: ..." phrases.
detail=StringHelper.ss(disposition,errorIndex+10);
if(StringHelper.sj(detail,"Error: decryption-failed"))
{
throw new ArchiveException(611,"MDN Error: Decryption failed.");
}
if(StringHelper.sj(detail,"Error: authentication-failed"))
{
throw new ArchiveException(612,"MDN Error: Authentication failed.");
}
if(StringHelper.sj(detail,"Error: integrity-check-failed"))
{
throw new ArchiveException(613,"MDN Error: Could not verify content integrity.");
}
if(StringHelper.sj(detail,"Error: unexpected-processing-error"))
{
throw new ArchiveException(614,"MDN Error: Unexpected processing error.");
}
throw new ArchiveException(615,"MDN Error: "+detail);
}
int failureIndex=lower.IndexOf("processed/failure",System.StringComparison.Ordinal);
if(failureIndex!=-1)
{
detail=StringHelper.ss(disposition,failureIndex+10);
throw new ArchiveException(602,"MDN Error: "+detail);
}
if(lower.IndexOf("processed",System.StringComparison.Ordinal)==-1)
{
throw new ArchiveException(611,"Unable to parse MDN. Disposition: "+disposition);
}
if(checkMic)
{
string micHeader=SmimeProcessor2.GetHeaderValue(headers,"Received-Content-MIC");
if(micHeader.Equals(""))
{
message="A Message Integrity Check was requested, but not provided in the MDN.";
throw new ArchiveException(521,message);
}
int comma=micHeader.IndexOf(',');
if(comma==-1)
{
throw new ArchiveException(523,"Unable to parse Message Integrity Check.");
}
// The MIC header is split at its first comma: the digest is before it and the algorithm after it,
// both trimmed. "sha2_256", eight characters, is rewritten to "sha-256" before matching.
string algorithm=StringHelper.ss(micHeader,comma+1).Trim();
algorithm=algorithm.ToLower((System.Globalization.CultureInfo.InvariantCulture));
string received=StringHelper.yN(micHeader,0,comma).Trim();
string expected;
if(algorithm.Length==8&&algorithm.StartsWith("sha2_",System.StringComparison.Ordinal))
{
algorithm=algorithm.Replace("sha2_","sha-");
}
if(StringHelper.sj(algorithm,"sha1")||StringHelper.sj(algorithm,"sha-1"))
{
// Each algorithm branch needs a stored digest made with the same algorithm code. Otherwise 524 is
// thrown before any digest comparison.
if(!(micDigest!=null&&micAlgorithm==1))
{
message="Unexpected SHA1 hashing algorithm used. (Check MDNOptions.)";
throw new ArchiveException(524,message);
}
expected=StringHelper.rf(micDigest);
}
else if(StringHelper.sj(algorithm,"md5"))
{
if(!(micDigest!=null&&micAlgorithm==2))
{
message="Unexpected MD5 hashing algorithm used. (Check MDNOptions.)";
throw new ArchiveException(524,message);
}
expected=StringHelper.rf(micDigest);
}
else if(StringHelper.sj(algorithm,"sha-256")||StringHelper.sj(algorithm,"sha256"))
{
if(!(micDigest!=null&&micAlgorithm==4))
{
message="Unexpected SHA-256 hashing algorithm used. (Check MDNOptions.)";
throw new ArchiveException(524,message);
}
expected=StringHelper.rf(micDigest);
}
else if(StringHelper.sj(algorithm,"sha-384")||StringHelper.sj(algorithm,"sha384"))
{
if(!(micDigest!=null&&micAlgorithm==5))
{
message="Unexpected SHA-384 hashing algorithm used. (Check MDNOptions.)";
throw new ArchiveException(524,message);
}
expected=StringHelper.rf(micDigest);
}
else if(StringHelper.sj(algorithm,"sha-512")||StringHelper.sj(algorithm,"sha512"))
{
if(!(micDigest!=null&&micAlgorithm==6))
{
message="Unexpected SHA-512 hashing algorithm used. (Check MDNOptions.)";
throw new ArchiveException(524,message);
}
expected=StringHelper.rf(micDigest);
}
else if(StringHelper.sj(algorithm,"sha-224")||StringHelper.sj(algorithm,"sha224"))
{
if(!(micDigest!=null&&micAlgorithm==3))
{
message="Unexpected SHA-224 hashing algorithm used. (Check MDNOptions.)";
throw new ArchiveException(524,message);
}
expected=StringHelper.rf(micDigest);
}
else
{
message="Unsupported "+algorithm+" hashing algorithm used.";
throw new ArchiveException(524,message);
}
// Exact ordinal comparison of the encoded stored digest with the received text. Any difference,
// including case, gives 522.
if(!expected.Equals(received))
{
message="The Message Integrity Check returned by the server is incorrect. Expected: "+expected+"; Received : "+received;
throw new ArchiveException(522,message);
}
}
if(checkMessageId)
{
string originalId=SmimeProcessor2.GetHeaderValue(headers,"Original-Message-ID");
// One leading '<' and one trailing '>' are removed before comparing with the bare messageId.
if(originalId.StartsWith("<",System.StringComparison.Ordinal))
{
originalId=StringHelper.ss(originalId,1);
}
if(originalId.EndsWith(">",System.StringComparison.Ordinal))
{
originalId=StringHelper.yN(originalId,0,originalId.Length-1);
}
if(!originalId.Equals(messageId))
{
message="The Message ID returned by the server does not match. Expected: "+messageId+"; Received: "+originalId;
throw new ArchiveException(522,message);
}
}
if(!allowMdnWarnings)
{
int warningIndex=lower.IndexOf("processed/warning",System.StringComparison.Ordinal);
if(warningIndex!=-1)
{
detail=StringHelper.ss(disposition,warningIndex+10);
// A duplicate-document warning ends the checks without error. Any other warning throws 621 or 622.
if(StringHelper.sj(detail,"Warning: duplicate-document"))
{
return;
}
if(StringHelper.sj(detail,"Warning: authentication-failed, processing continued"))
{
message="MDN Warning: Authentication failed, processing continued by receiver.";
throw new ArchiveException(621,message);
}
throw new ArchiveException(622,"MDN Warning: "+detail);
}
}
}


/// <summary>
/// Reads the whole file in 4 KB chunks, splits it at the first header terminator and passes the
/// headers and body to ParseMdn. The terminator must come after at least one byte, otherwise 305 is
/// thrown. This method only parses; it does not verify anything.
/// </summary>
private void ProcessMdnFile(string path)
{
StreamWrapper input=null;
ByteBuffer content=new ByteBuffer();
try
{
input=new FileReadStream(path);
byte[] buffer=new byte[4096];
int count=input.ReadBuffer(buffer);
while(count>0)
{
content.AppendRange(buffer,0,count);
count=input.ReadBuffer(buffer);
}
}
catch(ArchiveException){
throw;
}
catch(System.Exception ex){
throw new ArchiveException(305,"Failed to process MDN file ("+ArchiveException.A(ex)+").");
}
finally{
if(input!=null)
{
try
{
input.CloseStream();
input=null;
}
catch(System.Exception){
}
}
}
int separator=content.IndexOfBytes(ByteConstants.HeaderTerminator);
if(separator>0)
{
string headers=StringHelper.rG(content.Slice(0,separator));
byte[] body=content.SliceFrom(separator+ByteConstants.HeaderTerminator.Length);
this.ParseMdn(new MimeMessage(headers,body,false));
}
else
{
throw new ArchiveException(305,"Cannot find headers separator(CRLFCRLF) of MDN file.");
}
}


private void VerifyReceipt(bool forceMdn)
{
this.VerifyReceiptCore(forceMdn,false);
}


/// <summary>
/// Signature problems are collected into error rather than thrown at once, so InSitu status files
/// are still written. The unsupported-format case (502) is thrown directly. mdnExpected is true
/// when forced, or when mdnTo is set with no delivery option. A signature is expected when the
/// options mention signed-receipt-protocol. The MIC is checked only for a signed receipt when the
/// options also mention signed-receipt-micalg.
/// </summary>
private void VerifyReceiptCore(bool forceMdn,bool skipMic)
{
ArchiveException error=null;
mdnForced=forceMdn;
if(IsLogging(LogMdn))
{
logger.WriteString(".log",LogTimestamp());
logger.WriteBytes(".mdn",StringHelper.rZ(mdnMessage.GetContent()+"\x0d"+"\x0a"));
logger.WriteBytes(".mdn",mdnMessage.GetContentBytes());
}
bool mdnExpected=forceMdn||(!mdnTo.Equals("")&&receiptDeliveryOption.Equals(""));
bool signedExpected=mdnExpected&&(mdnOptions.ToLower((System.Globalization.CultureInfo.InvariantCulture)).IndexOf("signed-receipt-protocol",System.StringComparison.Ordinal)!=-1);
bool checkMic=!skipMic&&mdnMessage.IsSigned()&&signedExpected&&(mdnOptions.ToLower((System.Globalization.CultureInfo.InvariantCulture)).IndexOf("signed-receipt-micalg",System.StringComparison.Ordinal)!=-1);
if(mdnMessage.IsSigned())
{
string protocol=mdnMessage.GetProtocol();
if(!(StringHelper.sj(protocol,"application/pkcs7-signature")||StringHelper.sj(protocol,"application/x-pkcs7-signature")))
{
string message="The receipt is signed with an unsupported signature format: "+mdnMessage.GetProtocol();
throw new ArchiveException(502,message);
}
try
{
receiptVerifier=new SecureMimeDecoder((LogSinkBase)this,((ByteConstants)this).P,new MemoryOutputStream(),true);
receiptVerifier.cy(this.fe());
receiptVerifier.SetAllowLegacySignatures(normalizeMic);
receiptVerifier.SetIgnoreInvalidCerts(acceptAnyHashAlgorithm);
receiptVerifier.SetRequiredAlgorithms(requiredSignatureAlgorithms);
ItemList certs=new ItemList();
if(receiptSignerCert!=null||secondaryReceiptSignerCert!=null)
{
if(receiptSignerCert!=null)
{
certs.Add(receiptSignerCert);
}
if(secondaryReceiptSignerCert!=null)
{
certs.Add(secondaryReceiptSignerCert);
}
}
else if(smime.GetRecipients().Count>0)
{
certs.Add(smime.GetRecipients()[0]);
}
receiptVerifier.SetSignerCertificates(certs);
receiptVerifier.ProcessMimeStream(mdnMessage.GetContent(),new BufferStream(mdnMessage.GetContentBytes()));
// A verified signature still fails with 532 when no receipt signer was configured, the verifier
// reports no certificate, and acceptAnySignerCert is off.
if(!(receiptSignerCert!=null||secondaryReceiptSignerCert!=null||receiptVerifier.GetVerifierCertificate()!=null||this.acceptAnySignerCert))
{
string message="Signature could be verified using the certificate included in the response, but authenticity could not be established.";
error=new ArchiveException(532,message);
}
// The certificate the verifier reports replaces the configured primary signer. Later receipts are
// therefore checked against it unless it is set again.
receiptSignerCert=receiptVerifier.GetVerifierCertificate();
}
catch(ArchiveException ex){
string message="The receipt signature could not be verified: "+ex.A();
error=new ArchiveException(ex,532,message);
}
}
else if(signedExpected)
{
string message="The receipt was unsigned, and a signed receipt was expected.";
error=new ArchiveException(531,message);
}
if(error==null)
{
// The disposition is checked only when the receipt has body text and either mdnTo is set or
// verification was forced. An expected but empty receipt gives 533.
if(mdnMessage.GetIsDirectory().Length>0)
{
if(!(mdnTo.Equals("")&&!forceMdn))
{
try
{
VerifyDisposition(checkMic,true);
}
catch(ArchiveException ex){
error=ex;
}
}
}
else if(mdnExpected)
{
string message="An MDN was expected in the HTTP reply, but was not returned.";
error=new ArchiveException(533,message);
}
}
debugInfo+="[AS2Sender] Doing InSitu? "+(inSituRequest==null)+"\x0d"+"\x0a";
string errorText=((error==null)?"":error.A());
// The same error text, empty on success, goes to each result status of the request. The first two
// are written as results, the optional third is not.
if(inSituRequest!=null&&mdnExpected)
{
WriteInSituStatus(errorText,inSituRequest.Y.W,true);
WriteInSituStatus(errorText,inSituRequest.Y.a,true);
if(inSituRequest.Y.G!=null){
WriteInSituStatus(errorText,inSituRequest.Y.G,false);
}
}
// The final status is skipped only when verification was not forced and both a delivery option and
// MDN options are set. Otherwise it is written and the result of inSituInfo.Ej is appended to
// debugInfo.
if(!(inSituRequest==null||!forceMdn&&!receiptDeliveryOption.Equals("")&&!mdnOptions.Equals("")))
{
WriteInSituStatus(errorText,inSituRequest.ive,false);
debugInfo+="[AS2Sender, InSitu] Results of moving file: "+inSituInfo.Ej(inSituRequest);
}
// Cleared before the error is rethrown, so the next WriteInSituStatus call uses the non-forced
// path.
mdnForced=false;
if(error!=null)
{
throw error;
}
}


/// <summary>
/// Looks up by the current as2To and as2From; after ParseMdn these hold the swapped receipt values.
/// </summary>
protected internal virtual Upq FindInSituRequest()
{
Upq request=LookupInSituRequest(as2To,as2From);
return request;
}


internal Upq LookupInSituRequest(string recipient,string originator)
{
Upq request=As2Receiver.FindInSituFileInDir(recipient,originator,false,inSituInfo,ref debugInfo);
return request;
}


/// <summary>
/// Copies every InSitu directory setting into a new UpS before the lookup. A found request with a
/// non-empty O value also sets receiptSignerCert from inSituRequestDir combined with that value.
/// </summary>
private void LoadInSituInfo()
{
inSituInfo=new UpS();
inSituInfo.E(dataDir);
inSituInfo.j(inSituRequestDir);
inSituInfo.I(inSituPayloadDir);
inSituInfo.g(inSituStatusDir);
inSituInfo.s(inSituArchiveDir);
inSituInfo.p(inSituLogDir);
inSituInfo.U(inSituMyId);
inSituRequest=FindInSituRequest();
if(inSituRequest!=null)
{
debugInfo+="[AS2Sender, InSitu] Found an InSitu test request.\x0d"+"\x0a";
if(inSituRequest.O!=null&&inSituRequest.O!="")
{
receiptSignerCert=new CertStoreSettings(System.IO.Path.Combine(inSituRequestDir,inSituRequest.O));
}
}
}


public virtual void OnPrepare()
{
}


public static string ReplaceAll(string text,string oldValue,string newValue)
{
string result=text.Replace(oldValue,newValue);
return result;
}


/// <summary>
/// Joins folded header lines: a CRLF followed by a space or tab is removed, keeping the whitespace.
/// "A: b\r\n c" becomes "A: b c".
/// </summary>
public static string UnfoldHeaders(string headers)
{
string spaces=ReplaceAll(headers,"\x0d"+"\x0a"+" "," ");
string tabs=ReplaceAll(spaces,"\x0d"+"\x0a"+"\x9","\x9");
return tabs;
}


/// <summary>
/// Quotes only values containing a space, a backslash or a double quote. Backslashes are escaped
/// before quotes, because the reverse order would double the backslashes just added for quotes. For
/// example, ab"c d becomes "ab\"c d". Null and empty are returned unchanged.
/// </summary>
public static string QuoteHeaderValue(string value)
{
string result;
if(value==null||value.Length==0)
{
result=value;
}
else
{
int space=value.IndexOf(" ",System.StringComparison.Ordinal);
int backslash=value.IndexOf("\\",System.StringComparison.Ordinal);
int quote=value.IndexOf("\"",System.StringComparison.Ordinal);
if(space==-1&&backslash==-1&&quote==-1)
{
result=value;
}
else
{
string escaped=ReplaceAll(value,"\\","\\\\");
escaped=ReplaceAll(escaped,"\"","\\\"");
result="\""+escaped+"\"";
}
}
return result;
}


/// <summary>
/// Only values starting with '"' are changed. The trimmed text loses its first character, and its
/// last one too when the untrimmed value ends with '"'. Then \" and \\ are unescaped in that order.
/// For example, "a b" becomes a b.
/// </summary>
public static string UnquoteHeaderValue(string value)
{
string result;
if(value==null||value.Length==0)
{
result=value;
}
else if(value[0]!='"')
{
result=value;
}
else
{
string trimmed=value.Trim();
bool closingQuote=(value[value.Length-1]=='"');
if(closingQuote)
{
trimmed=StringHelper.yN(trimmed,1,trimmed.Length-1);
}
else
{
trimmed=StringHelper.yN(trimmed,1,trimmed.Length);
}
trimmed=ReplaceAll(trimmed,"\\\"","\"");
trimmed=ReplaceAll(trimmed,"\\\\","\\");
result=trimmed;
}
return result;
}


protected internal virtual string GetOriginator()
{
return as2From;
}


protected internal virtual string GetRecipient()
{
return as2To;
}


/// <summary>
/// A bare key returns the current value as text. Booleans come back as "True"/"False". Key=value
/// sets the value and returns "" at the end. Keys combined with IsBareKey (MessageHeaders,
/// CEMRequestId, MDNDisposition) are read-only: with a value, they fall through to the base class.
/// The directory keys assign the raw value even when bare.
/// </summary>
protected internal override string ResolveOptionValue(ConfigEntry entry)
{
if(entry.KeyIs("AS2Version"))
{
if(entry.IsBareKey())return this.GetAS2Version();
this.SetAS2Version(entry.GetRawValue());
}
else if(entry.KeyIs("AuthScheme"))
{
if(entry.IsBareKey())return this.mO()+"";
this.pe(entry.GetInt());
}
else if(entry.KeyIs("BinarySignature"))
{
if(entry.IsBareKey())return binarySignature+"";
binarySignature=entry.GetBoolean();
}
else if(entry.KeyIs("Data-Dir"))
{
this.dataDir=entry.GetRawValue();
}
else if(entry.KeyIs("DebugInfo"))
{
return debugInfo;
}
else if(entry.KeyIs("AcceptAnySignerCert"))
{
if(entry.IsBareKey())return this.GetAcceptAnySignerCert()+"";
this.SetAcceptAnySignerCert(entry.GetBoolean());
}
else if(entry.KeyIs("FollowRedirects"))
{
if(entry.IsBareKey())return this.mc()+"";
this.pC(entry.GetInt());
}
else if(entry.KeyIs("From"))
{
if(entry.IsBareKey())return this.mK();
this.pu(entry.GetValue());
}
else if(entry.KeyIs("GetSSLUrl"))
{
if(entry.IsBareKey())return "";
this.s(entry.GetValue());
}
else if(entry.KeyIs("InSitu-Archive-Dir"))
{
this.inSituArchiveDir=entry.GetRawValue();
}
else if(entry.KeyIs("InSitu-File"))
{
// Builds a fresh UpS from the directory fields, parses the raw value with EE, and records its ivm
// text in debugInfo. InSitu-Start requires this to have been done.
inSituInfo=new UpS();
inSituInfo.U(inSituMyId);
inSituInfo.E(dataDir);
inSituInfo.j(inSituRequestDir);
inSituInfo.I(inSituPayloadDir);
inSituInfo.g(inSituStatusDir);
inSituInfo.s(inSituArchiveDir);
inSituInfo.p(inSituLogDir);
inSituInfo.EE(entry.GetRawValue());
debugInfo+="[AS2Sender, InSitu] -- InSitu log info from parsing test: \x0d"+"\x0a"+inSituInfo.ivm;
}
else if(entry.KeyIs("InSitu-Log-Dir"))
{
this.inSituLogDir=entry.GetRawValue();
}
else if(entry.KeyIs("InSitu-MyId"))
{
inSituMyId=entry.GetRawValue();
}
else if(entry.KeyIs("InSitu-Originator"))
{
return inSituInfo.x();
}
else if(entry.KeyIs("InSitu-Payload-Dir"))
{
this.inSituPayloadDir=entry.GetRawValue();
}
else if(entry.KeyIs("InSitu-Recipient"))
{
return inSituInfo.r();
}
else if(entry.KeyIs("InSitu-Request-Dir"))
{
inSituRequestDir=entry.GetRawValue();
}
else if(entry.KeyIs("InSitu-Start"))
{
debugInfo+="[AS2Sender, InSitu] Starting InSitu test.";
if(inSituInfo==null)
{
throw new ArchiveException(0,"InSituInfo is null.");
}
// Throws code 0 when no InSitu info exists. Otherwise it returns the result of inSituInfo.EI for
// this sender.
return inSituInfo.EI(this);
}
else if(entry.KeyIs("InSitu-Status-Dir"))
{
this.inSituStatusDir=entry.GetRawValue();
}
else if(entry.KeyIs("LogOptions"))
{
if(entry.IsBareKey())return this.GetLogOptions();
// Lowercased here because IsLogging matches case-sensitively against the lowercase category names.
this.SetLogOptions(entry.GetRawValue().ToLower((System.Globalization.CultureInfo.InvariantCulture)));
}
else if(entry.KeyIs("Password"))
{
if(entry.IsBareKey())return this.Si();
this.Sb(entry.GetValue());
}
else if(entry.KeyIs("PostToFile"))
{
if(entry.IsBareKey())return "";
string path=entry.GetRawValue();
string mode="";
int separator=path.IndexOf(";",System.StringComparison.Ordinal);
if(separator>0)
{
mode=StringHelper.ss(path,separator+1);
path=StringHelper.yN(path,0,separator);
}
if(StringHelper.sj(mode,"cemreq"))
{
postMode=1;
}
else if(StringHelper.sj(mode,"cemres"))
{
postMode=2;
}
try
{
this.PostToFile(path);
}
finally{
postMode=0;
}
}
else if(entry.KeyIs("IncludeHeaders"))
{
if(entry.IsBareKey())return includeHeaders?"True":"False";
includeHeaders=entry.GetBoolean();
}
else if(entry.KeyIs("MDNFile"))
{
if(entry.IsBareKey())return "";
// Only parses the receipt in the named file through ProcessMdnFile; nothing is verified.
this.ProcessMdnFile(entry.GetRawValue());
}
else if(entry.KeyIs("MessageHeaders")&&entry.IsBareKey())
{
return postedHeaders;
}
else if(entry.KeyIs("Subject"))
{
if(entry.IsBareKey())return GetSubject();
SetSubject(entry.GetValue());
}
else if(entry.KeyIs("User"))
{
if(entry.IsBareKey())return this.SO();
Su(entry.GetValue());
}
else if(entry.KeyIs("UserAgent"))
{
if(entry.IsBareKey())return this.mG();
pK(entry.GetValue());
}
else if(entry.KeyIs("EncodedMessageId"))
{
if(entry.IsBareKey())return encodedMessageId;
encodedMessageId=entry.GetValue();
}
else if(entry.KeyIs("HashLogNames"))
{
if(entry.IsBareKey())return hashLogNames+"";
hashLogNames=entry.GetBoolean();
}
else if(entry.KeyIs("QuoteEncodedMessageId"))
{
if(entry.IsBareKey())return quoteEncodedMessageId+"";
quoteEncodedMessageId=entry.GetBoolean();
}
else if(entry.KeyIs("EncodeToTempDir"))
{
if(entry.IsBareKey())return encodeTempDir;
encodeTempDir=entry.GetValue();
}
else if(entry.KeyIs("LogFilename"))
{
if(entry.IsBareKey())return GetLogFilename();
SetLogFilename(entry.GetValue());
}
else if(entry.KeyIs("SendContentTransferEncoding"))
{
if(entry.IsBareKey())return sendContentTransferEncoding+"";
sendContentTransferEncoding=entry.GetBoolean();
}
else if(entry.KeyIs("CompressFirst"))
{
if(entry.IsBareKey())return smime.GetCompressionAllowed()+"";
smime.SetCompressionAllowed(entry.GetBoolean());
}
else if(entry.KeyIs("UsePSS"))
{
if(entry.IsBareKey())return smime.GetAddSmimeHeaders()+"";
smime.SetAddSmimeHeaders(entry.GetBoolean());
}
else if(entry.KeyIs("LogDebug"))
{
if(entry.IsBareKey())return logger.IsRecording()+"";
logger.SetRecording(entry.GetBoolean());
}
else if(entry.KeyIs("LogHeadersToSeparateFile"))
{
if(entry.IsBareKey())return logHeadersSeparately+"";
logHeadersSeparately=entry.GetBoolean();
}
else if(entry.KeyIs("CEMRequestId")&&entry.IsBareKey())
{
return certExchange.GetRequestId();
}
else if(entry.KeyIs("CEMNormalizeIssuer"))
{
if(entry.IsBareKey())return certExchange.IsRequest()+"";
certExchange.SetIsRequest(entry.GetBoolean());
}
else if(entry.KeyIs("SSLAcceptServerCertType"))
{
if(entry.IsBareKey())return sslAcceptServerCertType+"";
sslAcceptServerCertType=entry.GetInt();
}
else if(entry.KeyIs("ReceiptSignerCertType"))
{
if(entry.IsBareKey())return receiptSignerCertType+"";
receiptSignerCertType=entry.GetInt();
}
else if(entry.KeyIs("CustomData"))
{
if(entry.IsBareKey())return customData;
customData=entry.GetValue();
}
else if(entry.KeyIs("MDNDisposition")&&entry.IsBareKey())
{
return ((mdnMessage==null)?"":mdnMessage.GetNote());
}
else if(entry.KeyIs("AllowMDNWarnings"))
{
if(entry.IsBareKey())return allowMdnWarnings+"";
allowMdnWarnings=entry.GetBoolean();
}
else if(entry.KeyIs("WrapDigestInfo"))
{
if(entry.IsBareKey())return smime.GetIncludeHeaders()+"";
smime.SetIncludeHeaders(entry.GetBoolean());
}
else if(entry.KeyIs("UseOAEP"))
{
if(entry.IsBareKey())return smime.GetUseOaep()+"";
smime.SetUseOaep(entry.GetBoolean());
}
else if(entry.KeyIs("NormalizeMIC"))
{
if(entry.IsBareKey())return normalizeMic+"";
normalizeMic=entry.GetBoolean();
}
else if(entry.KeyIs("RSAHashAlgorithm")||entry.KeyIs("OAEPRSAHashAlgorithm"))
{
if(entry.IsBareKey())return GetRsaHashAlgorithm()??"";
this.SetRsaHashAlgorithm(entry.GetRawValue());
}
else if(entry.KeyIs("MGF1HashAlgorithm")||entry.KeyIs("OAEPMGF1HashAlgorithm"))
{
if(entry.IsBareKey())return GetMgf1HashAlgorithm()??"";
this.SetMgf1HashAlgorithm(entry.GetRawValue());
}
else if(entry.KeyIs("OAEPParams"))
{
if(entry.IsBareKey())return GetOaepParams()??"";
this.SetOaepParams(entry.GetRawValue());
}
else if(entry.KeyIs("ApplyB64Encoding"))
{
if(entry.IsBareKey())return applyBase64Encoding+"";
applyBase64Encoding=entry.GetBoolean();
}
else if(entry.KeyIs("AcceptAnyHashAlgorithm"))
{
if(entry.IsBareKey())return acceptAnyHashAlgorithm+"";
acceptAnyHashAlgorithm=entry.GetBoolean();
}
else if(entry.KeyIs("RequiredSignatureAlgorithms"))
{
if(entry.IsBareKey())return requiredSignatureAlgorithms;
requiredSignatureAlgorithms=entry.GetRawValue();
}
else if(entry.KeyIs("UseQuotesInHeaders"))
{
if(entry.IsBareKey())return useQuotesInHeaders+"";
useQuotesInHeaders=entry.GetBoolean();
}
else if(entry.KeyIs("LazyCreateLogFile"))
{
if(entry.IsBareKey())return logger.GetKeepExistingLogs()+"";
logger.SetKeepExistingLogs(entry.GetBoolean());
return "";
}
else if(entry.KeyIs("IgnoreLoggingErrors"))
{
if(entry.IsBareKey())return logger.GetThrowOnError()+"";
logger.SetThrowOnError(entry.GetBoolean());
return "";
}
else
{
return base.ResolveOptionValue(entry);
}
return "";
}


/// <summary>
/// Reads all of input, closing it in the finally block, and counts the bytes into tempLength. It
/// returns a memory stream over the bytes, or, with encodeTempDir set, a read stream over a new
/// temp file. IOException becomes 751.
/// </summary>
private StreamWrapper BufferInput(StreamWrapper input)
{
tempFile=null;
StreamWrapper output=null;
int count=0;
tempLength=0;
try
{
if(encodeTempDir==null||encodeTempDir.Length==0)
{
ByteBuffer buffer=new ByteBuffer();
byte[] chunk=new byte[65536];
while((count=input.ReadInto(chunk,0,chunk.Length))>0)
{
buffer.AppendRange(chunk,0,count);
tempLength+=count;
}
return new BufferStream(buffer.RawBuffer(),0,buffer.Length());
}
tempFile=FileHandle.d(encodeTempDir);
output=new FileWriteStream(tempFile,false);
byte[] block=new byte[4096];
while((count=input.ReadInto(block,0,block.Length))>0)
{
output.WriteRange(block,0,count);
tempLength+=count;
}
output.FlushStream();
output.CloseStream();
return new FileReadStream(tempFile);
}
catch(System.IO.IOException ex)
{
throw new ArchiveException(751,ArchiveException.A(ex));
}
finally
{
if(output!=null)
{
try
{
output.CloseStream();
output=null;
}
catch(System.IO.IOException)
{
}
}
if(input!=null)
{
try
{
input.CloseStream();
input=null;
}
catch(System.IO.IOException)
{
}
}
}
}


/// <summary>
/// Makes the EDI stream the first part, named by ediData's file name, with a default type of
/// application/octet-stream. Each attachment follows as its own part. All parts get Content-IDs
/// "&lt;mime-part-N&gt;", so with two attachments the ids are 0, 1 and 2. contentTypeOverride is
/// set to multipart/related with start pointing at the main part. A null input throws 613.
/// </summary>
private StreamWrapper BuildMultipartPayload(StreamWrapper input)
{
if(input==null)
{
throw new ArchiveException(613,"EDI Data not specified.");
}
byte[] content=null;
try
{
MimePart mainPart=new MimePart(input);
if(useQuotesInHeaders)
{
mainPart.j("attachment; name=\""+ediData.GetFileName()+"\"; filename=\""+ediData.GetFileName()+"\"");
}
else
{
mainPart.j("attachment; name="+ediData.GetFileName()+"; filename="+ediData.GetFileName());
}
if(ediData.GetContentType()==null||ediData.GetContentType().Equals(""))
{
mainPart.F("application/octet-stream");
}
else
{
mainPart.F(ediData.GetContentType());
}
ItemList parts=mimeDocument.GetPartList();
parts.Clear();
parts.Add(mainPart);
int index=0;
while(index<attachments.Count)
{
TransportEndpoint attachment=(TransportEndpoint)attachments[index];
MimePart part=new MimePart();
// An attachment with a transport takes its stream from it and is marked "attachment". Otherwise
// the part is built from the attachment's bbc value.
if(attachment.GetTransport()!=null)
{
part.Oq(attachment.GetTransport());
part.buu(attachment.bbc());
part.j("attachment");
}
else
{
part.OT(attachment.bbc());
}
if(!StringHelper.yC(attachment.B()))
{
part.bub(attachment.B());
if(StringHelper.yC(part.bbc()))
{
part.buu(attachment.B());
}
}
string partType=attachment.s();
if(partType!=null&&partType.Length>0)
{
part.F(attachment.s());
}
parts.Add(part);
index++;
}
index=0;
while(index<parts.Count)
{
MimePart part=(MimePart)parts[index];
part.q("");
part.H("<mime-part-"+index+">");
if(applyBase64Encoding)
{
part.z(2);
}
else
{
part.z(4);
}
index++;
}
mimeDocument.SaveToMemory();
if(useQuotesInHeaders)
{
contentTypeOverride="multipart/related;  boundary=\""+mimeDocument.GetBoundary()+"\";  start=\""+mainPart.m()+"\";  type=\""+mainPart.s()+"\"";
}
else
{
contentTypeOverride="multipart/related;  boundary="+mimeDocument.GetBoundary()+";  start="+mainPart.m()+";  type="+mainPart.s();
}
content=mimeDocument.GetContentBytes();
}
finally
{
// The input is closed and the document's parts cleared even when building fails, so mimeDocument
// is empty for the next message.
try
{
input.CloseStream();
}
catch(System.IO.IOException)
{
}
mimeDocument.ClearParts();
}
int offset=0;
// A leading CRLF (bytes 13 and 10) is skipped so the body starts at the first boundary line.
if(content[0]==13&&content[1]==10)
{
offset=2;
}
return new BufferStream(content,offset,content.Length-offset);
}


/// <summary>
/// The XML part names as2From as the trading partner. A request also adds one certs-only part per
/// exchange entry; a response carries only the XML. The generated boundary is returned in
/// boundary[0] because PrepareRequest needs it for the Content-Type.
/// </summary>
private StreamWrapper BuildCertExchangePayload(string[] boundary)
{
bool isRequest=postMode==1;
ItemList entries=certExchange.GetEntries();
certExchange.SetTradingPartnerName(as2From);
string xml=isRequest?certExchange.BuildRequestXml():certExchange.BuildResponseXml();
MimeDocument document=new MimeDocument(null,new object());
ItemList parts=document.GetPartList();
document.SetLeadingBlankLine(false);
MimePart xmlPart=new MimePart();
xmlPart.Om(StringHelper.wC(xml));
xmlPart.F("application/ediint-cert-exchange+xml");
xmlPart.H("<"+CertificateExchangeDocument.GenerateId()+".xml>");
xmlPart.OI("");
parts.Add(xmlPart);
int index=0;
while(isRequest&&index<entries.Count)
{
CertificateTrustMessage entry=(CertificateTrustMessage)entries[index];
MimePart certPart=new MimePart();
certPart.Om(entry.GetCertificateData());
certPart.F("application/pkcs7-mime; smime-type=certs-only");
certPart.H("<"+entry.ReadContentId()+">");
certPart.OI("");
parts.Add(certPart);
index++;
}
document.SaveToMemory();
boundary[0]=document.GetBoundary();
return new BufferStream(document.GetContentBytes());
}


/// <summary>
/// Fills placeholders. MessageId strips one '&lt;' and one '&gt;' and then hashes or path-encodes
/// the id; "&lt;abc@host&gt;" becomes the encoding of "abc@host", in braces when
/// quoteEncodedMessageId is set. An empty id gives "NULL". Unknown names return false and add
/// nothing.
/// </summary>
public virtual bool AddMdnHeader(TextBuilder2 builder,string name)
{
if(StringHelper.sj(name,"AS2To"))
{
builder.byu(as2To);
return true;
}
if(StringHelper.sj(name,"MessageId"))
{
string id=messageId;
if(id==null||id.Length==0)
{
encodedMessageId="NULL";
}
else
{
int start=0;
if(id[0]=='<')
{
start++;
}
int end=id.Length;
if(id[end-1]=='>')
{
end--;
}
id=StringHelper.yN(id,start,end);
if(hashLogNames)
{
encodedMessageId=HashMessageId(id);
}
else
{
encodedMessageId=TradingProfile.EncodePathSegment(id);
}
}
if(quoteEncodedMessageId)
{
builder.byu("{"+encodedMessageId+"}");
}
else
{
builder.byu(encodedMessageId);
}
return true;
}
if(StringHelper.sj(name,"CustomData"))
{
builder.byu(customData);
return true;
}
return false;
}


/// <summary>
/// The id's bytes get a SHA-1 digest, which is passed with 8 to StringHelper.q and turned back into
/// text. Any failure is rethrown as ArchiveException.
/// </summary>
public static string HashMessageId(string id)
{
try
{
System.Security.Cryptography.HashAlgorithm hash=ArrayUtil.o("sha1");
byte[] digest=hash.ComputeHash(StringHelper.wr(id));
id=StringHelper.rG(StringHelper.q(8,digest));
}
catch(System.Exception ex)
{
throw new ArchiveException(ex);
}
return id;
}


/// <summary>
/// Request logging is enabled here. PostWithRestart calls PrepareRequest without it and logs the
/// resumed body itself.
/// </summary>
public StreamWrapper BuildRequest()
{
StreamWrapper request=PrepareRequest(true);
return request;
}


/// <summary>
/// Each call rebuilds the request from current settings. It clears the previous digest, opens the
/// log, checks the AS2 identities, picks the payload, resolves algorithms and a fresh message id,
/// builds the headers, and runs the S/MIME builder. The returned stream must be read to completion
/// before micDigest can be taken from the builder.
/// </summary>
private StreamWrapper PrepareRequest(bool captureRequest)
{
micDigest=null;
this.fZ(null);
debugInfo+="[ --- CAS2Sender --- ]\x0d"+"\x0a";
debugInfo=debugInfo+" AS2From = "+as2From+"\x0d"+"\x0a";
debugInfo=debugInfo+" AS2To = "+as2To+"\x0d"+"\x0a";
debugInfo=debugInfo+" URL: "+this.mm()+"\x0d"+"\x0a";
if(!logger.IsDirectoryUnset())
{
logger.CreateLogFile();
}
else
{
logger.ResetCurrentPath();
}
// Each identity is required only while its header name is non-empty.
if(!as2FromHeader.Equals("")&&as2From.Equals(""))
{
throw new ArchiveException(651,"You must set AS2From before posting.");
}
if(!this.as2ToHeader.Equals("")&&as2To.Equals(""))
{
throw new ArchiveException(651,"You must set AS2To before posting.");
}
// InSitu upload statuses are written with an empty error before sending. Transmit overwrites them
// with the error text if the send fails.
if(inSituRequest!=null&&inSituRequest.k.T!=null)
{
int index=0;
while(index<inSituRequest.k.T.Count)
{
USZ status=(USZ)inSituRequest.k.T[index];
WriteInSituStatus("",status,false);
index++;
}
}
StreamWrapper data=null;
string[] boundary=new string[]{""};
if(postMode==0)
{
data=ediData.GetHeader();
if(data==null)
{
if(ediData.GetContentName()!=null&&ediData.GetContentName().Length>0)
{
try
{
data=new FileReadStream(ediData.GetContentName());
}
catch(System.IO.IOException ex)
{
string message="Could not open EDI data file: "+ArchiveException.A(ex);
throw new ArchiveException(ex,303,message);
}
}
else if(ediData.IsEnabled()!=null)
{
data=new BufferStream(ediData.IsEnabled());
}
}
// Attachments wrap whatever stream was found. If none was found, BuildMultipartPayload throws 613.
if(attachments.Count>0)
{
data=BuildMultipartPayload(data);
}
}
else
{
data=BuildCertExchangePayload(boundary);
}
ResolveSignatureAlgorithm();
ResolveMicAlgorithm();
pw(null);
pY(0);
// Must run after the payload is built and before BuildHeaders, so the Message-Id header and
// lastMessageId use the final id.
if(lastMessageId.Equals(messageId))
{
RegenerateMessageIdLocalPart();
}
lastMessageId=messageId;
ApplyStandardHeaders();
this.messageHeaders=BuildHeaders();
bool encrypt=this.GetRecipientCerts().Count>0&&!this.GetEncryptionAlgorithm().Equals("");
bool sign=this.GetSigningCert()!=null;
bool compress=GetCompressionFormat()==1;
debugInfo=debugInfo+"[AS2Sender] Sign: "+sign+" Encrypt: "+encrypt+" Compress: "+compress+"\x0d"+"\x0a";
if(IsLogging(LogStatus))
{
if(!this.mm().Equals(""))
{
logger.WriteString(".log","OUTGOING TRANSMISSION TO "+this.mm()+"\x0d"+"\x0a");
}
logger.WriteString(".log","Originator: "+GetOriginator()+"\x0d"+"\x0a");
logger.WriteString(".log","Recipient: "+GetRecipient()+"\x0d"+"\x0a");
logger.WriteString(".log","Signature: "+(sign?"on ("+GetSignatureAlgorithm()+")":"off")+"\x0d"+"\x0a");
logger.WriteString(".log","Encryption: "+(encrypt?"on ("+this.GetEncryptionAlgorithm()+")":"off")+"\x0d"+"\x0a");
logger.WriteString(".log","Compression: "+(compress?"on":"off")+"\x0d"+"\x0a");
logger.WriteString(".log","Filename: "+ediData.GetFileName()+"\x0d"+"\x0a");
logger.WriteString(".log","MDN Requested: ");
if(!mdnTo.Equals("")&&receiptDeliveryOption.Equals(""))
{
logger.WriteString(".log","Synchronous\x0d"+"\x0a");
}
else if(!mdnTo.Equals(""))
{
logger.WriteString(".log","Asynchronous: "+receiptDeliveryOption+"\x0d"+"\x0a");
}
else
{
logger.WriteString(".log","None\x0d"+"\x0a");
}
if(!mdnTo.Equals(""))
{
logger.WriteString(".log","MDN Signature: "+(mdnOptions.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol",System.StringComparison.Ordinal)!=-1?"on":"off"));
}
}
smime.SetLog(IsLogging(LogPayload)?logger:null);
smime.SetHashAlgorithm(GetRsaHashAlgorithm());
smime.SetRecipientKeyId(GetMgf1HashAlgorithm());
smime.SetOriginatorKeyId(GetOaepParams());
if(IsLogging(LogPayload))
{
// The tee sits before signing and encryption, so the .dat log holds the plain payload.
data=new TeeStream(data,logger,".dat");
}
if(!(sign||encrypt||compress))
{
// Without signing, encryption or compression, the base64 path hashes the payload as it is encoded.
// It fixes the MIC to code 1, so this path always reports a sha1 MIC, and appends the document's
// root header text to messageHeaders.
if(applyBase64Encoding)
{
MicHashingStream hashing=new MicHashingStream(data,"",1);
MemoryOutputStream encoded=new MemoryOutputStream();
MimeDocument document=new MimeDocument(null,((ByteConstants)this).P);
MimePart part=new MimePart();
part.z(2);
if(contentTypeOverride.Equals(""))
{
part.F(ediData.GetContentType());
}
else
{
part.F(contentTypeOverride);
}
part.Oq(hashing);
document.GetPartList().Add(part);
document.ProcessStream(encoded);
this.messageHeaders+=document.GetRootName();
micAlgorithm=1;
micDigest=StringHelper.s(hashing.GetDigest(),false);
data=this.ToReadStream(encoded);
}
else
{
// Unprotected payloads put Content-Disposition and Content-Type in the outer HTTP headers.
// Certificate exchange uses a multipart/related type carrying the stored boundary.
data=smime.BuildMessage(data,false,false,false,"",false,micAlgorithm);
if(postMode==0)
{
if(!ediData.GetFileName().Equals(""))
{
if(useQuotesInHeaders)
{
this.messageHeaders+=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Disposition","Attachment; filename=\""+ediData.GetFileName()+"\"");
}
else
{
this.messageHeaders+=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Disposition","Attachment; filename="+ediData.GetFileName());
}
}
if(contentTypeOverride.Equals(""))
{
this.messageHeaders+=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Type",ediData.GetContentType());
}
else
{
this.messageHeaders+=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Type",contentTypeOverride);
}
}
else
{
if(useQuotesInHeaders)
{
this.messageHeaders+=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Type","multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\""+boundary[0]+"\"");
}
else
{
this.messageHeaders+=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Type","multipart/related; type=application/ediint-cert-exchange+xml; boundary="+boundary[0]);
}
}
}
}
else
{
// With protection, these part headers go inside the S/MIME envelope instead. An override type
// replaces all three part headers and is followed by an extra CRLF.
string partHeaders="";
if(postMode==0)
{
if(contentTypeOverride.Equals(""))
{
if(useQuotesInHeaders)
{
partHeaders=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Type",ediData.GetContentType())+(this.sendContentTransferEncoding?SmimeProcessor2.FormatHeaderLineUnbounded("Content-Transfer-Encoding","binary"):"")+SmimeProcessor2.FormatHeaderLineUnbounded("Content-Disposition","Attachment; filename=\""+ediData.GetFileName()+"\"");
}
else
{
partHeaders=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Type",ediData.GetContentType())+(this.sendContentTransferEncoding?SmimeProcessor2.FormatHeaderLineUnbounded("Content-Transfer-Encoding","binary"):"")+SmimeProcessor2.FormatHeaderLineUnbounded("Content-Disposition","Attachment; filename="+ediData.GetFileName());
}
}
else
{
partHeaders=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Type",contentTypeOverride)+"\x0d"+"\x0a";
}
}
else
{
if(useQuotesInHeaders)
{
partHeaders+=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Type","multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\""+boundary[0]+"\"");
}
else
{
partHeaders+=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Type","multipart/related; type=application/ediint-cert-exchange+xml; boundary="+boundary[0]);
}
}
if(binarySignature)
{
smime.SetIncludeCertificates(true);
}
smime.SetHashAlgorithmName(signatureAlgorithm);
data=smime.BuildMessage(data,encrypt,compress,sign,partHeaders,applyBase64Encoding,micAlgorithm);
string builtHeaders=smime.GetHeaderText();
// Quotes from the builder's headers are removed when quoting is turned off, and folded lines are
// joined before being appended.
if(!useQuotesInHeaders)
{
builtHeaders=builtHeaders.Replace("\"","");
}
this.messageHeaders+=UnfoldHeaders(builtHeaders);
}
// Both an async info directory and a receipt delivery option are needed. The id passed along is
// hashed when hashLogNames is set.
if(!(this.GetAsyncMdnInfoDir().Equals("")||this.GetReceiptDeliveryOption().Equals("")))
{
encodedMessageId=messageId;
if(hashLogNames)
{
encodedMessageId=HashMessageId(encodedMessageId);
}
smime.SetHeaders(this.GetAsyncMdnInfoDir(),GetMdnOptions(),encodedMessageId,customData);
}
if(captureRequest&&IsLogging(LogRequest))
{
string loggedHeaders=this.messageHeaders;
// Pads with CRLFs until the logged header text ends in a blank line. Text ending in one CRLF gets
// one more.
while(!loggedHeaders.EndsWith("\x0d"+"\x0a"+"\x0d"+"\x0a",System.StringComparison.Ordinal))
{
loggedHeaders+="\x0d"+"\x0a";
}
if(logHeadersSeparately)
{
logger.WriteString(".headers",loggedHeaders);
}
data=new TeeStream(data,logger,".req",logHeadersSeparately?null:loggedHeaders,true);
}
return data;
}


/// <summary>
/// With includeHeaders, the request is buffered first so its length is known. Content-Length plus
/// messageHeaders go to SD before the Nl("POST") bytes and the body are written. Without
/// includeHeaders, only the body is written, the length is counted while writing, and the
/// Ns("POST") text is kept for the MessageHeaders option. Errors become 614.
/// </summary>
private void PostToFile(string path)
{
StreamWrapper request=BuildRequest();
FileWriteStream output=null;
try
{
try
{
FileHandle file=new FileHandle(path);
output=new FileWriteStream(file);
byte[] buffer;
int count=0;
if(includeHeaders)
{
request=BufferInput(request);
this.SD("Content-Length: "+tempLength+"\x0d"+"\x0a"+this.messageHeaders);
output.Write(Nl("POST"));
buffer=new byte[4096];
while((count=request.ReadInto(buffer,0,buffer.Length))>0)
{
output.WriteRange(buffer,0,count);
}
}
else
{
buffer=new byte[4096];
long total=0;
while((count=request.ReadInto(buffer,0,buffer.Length))>0)
{
output.WriteRange(buffer,0,count);
total+=count;
}
this.SD("Content-Length: "+total+"\x0d"+"\x0a"+this.messageHeaders);
postedHeaders=Ns("POST");
}
}
catch(System.Exception ex)
{
throw new ArchiveException(614,ArchiveException.A(ex));
}
}
finally
{
try
{
// The stream has been read by now, so the builder's digest is available when none was recorded.
if(micDigest==null)
{
micDigest=smime.GetMessageBytes();
}
request.CloseStream();
if(tempFile!=null)
{
try
{
tempFile.j();
tempFile=null;
}
catch(System.Exception)
{
}
}
}
catch(System.IO.IOException)
{
}
try
{
if(output!=null)
{
output.CloseStream();
}
}
catch(System.IO.IOException)
{
}
}
}


/// <summary>
/// With a restart directory, the etag is cleared so PostWithRestart builds and stores a new request
/// instead of resuming an old one.
/// </summary>
public void Post()
{
if(restartDirectory.Length>0)
{
etag="";
PostWithRestart();
}
else
{
StreamWrapper request=BuildRequest();
this.Transmit(request);
}
}


/// <summary>
/// Two lowercase hex digits per byte: {0x0A, 0xFF} gives "0aff".
/// </summary>
private string ToHex(byte[] data)
{
System.Text.StringBuilder builder=new System.Text.StringBuilder(data.Length*2);
int index=0;
while(index<data.Length)
{
builder.AppendFormat("{0:x2}",data[index]);
index++;
}
return builder.ToString();
}


/// <summary>
/// With an empty etag, writes body, headers, URL and an XML of verification data to temp files,
/// then renames them to &lt;etag&gt;.body, .headers, .url and .info, replacing older copies. With
/// an etag, reloads those values instead. Both paths then send the Etag header and resume the body
/// at the offset the server reports. Returns the etag so a caller can resume later.
/// </summary>
public string PostWithRestart()
{
string headers="";
if(etag.Length==0)
{
FileHandle directory=new FileHandle(restartDirectory);
if(!directory.H())
{
directory.rj();
}
FileHandle urlFile=FileHandle.d(restartDirectory);
FileHandle headersFile=FileHandle.d(restartDirectory);
FileHandle bodyFile=FileHandle.d(restartDirectory);
FileHandle infoFile=FileHandle.d(restartDirectory);
StreamWrapper request=PrepareRequest(false);
FileWriteStream bodyOut=null;
FileWriteStream headersOut=null;
FileWriteStream urlOut=null;
FileWriteStream infoOut=null;
try
{
try
{
bodyOut=new FileWriteStream(bodyFile);
byte[] buffer=new byte[4096];
int count=0;
while((count=request.ReadInto(buffer,0,buffer.Length))>0)
{
bodyOut.WriteRange(buffer,0,count);
}
headersOut=new FileWriteStream(headersFile);
headers=this.messageHeaders;
headersOut.Write(StringHelper.wr(headers));
urlOut=new FileWriteStream(urlFile);
urlOut.Write(StringHelper.wr(this.mm()));
if(micDigest==null)
{
micDigest=smime.GetMessageBytes();
}
TextBuilder2 info=new TextBuilder2();
info.byu("<RestartMDNVerificationData>\n");
info.byu("<MessageId>"+messageId+"</MessageId>\n");
info.byu("<MDNTo>"+mdnTo+"</MDNTo>\n");
// Uses the GetOriginalContentMic format, which SetOriginalContentMic parses back when resuming.
info.byu("<OriginalContentMIC>"+this.GetOriginalContentMic()+"</OriginalContentMIC>\n");
info.byu("<OriginalMDNOptions>"+GetMdnOptions()+"</OriginalMDNOptions>\n");
if(!StringHelper.yC(customData))
{
info.byu("<CustomData>"+customData+"</CustomData>\n");
}
info.byu("</RestartMDNVerificationData>\n");
infoOut=new FileWriteStream(infoFile);
infoOut.Write(StringHelper.rZ(info.d()));
}
catch(System.Exception ex)
{
// Partially written temp files are removed before the 614 error is raised.
headersFile.j();
bodyFile.j();
urlFile.j();
infoFile.j();
throw new ArchiveException(614,ArchiveException.A(ex));
}
}
finally
{
// When no digest exists, a digest of a generated value is used, so the etag below always has a hex
// part.
if(micDigest==null)
{
micDigest=smime.GetMessageBytes();
if(micDigest==null)
{
string seed=StringHelper.E();
micDigest=Digest.q(StringHelper.rZ(seed));
}
}
try
{
if(request!=null)
{
request.CloseStream();
}
}
catch(System.IO.IOException)
{
}
try
{
if(urlOut!=null)
{
urlOut.CloseStream();
}
}
catch(System.IO.IOException)
{
}
try
{
if(bodyOut!=null)
{
bodyOut.CloseStream();
}
}
catch(System.IO.IOException)
{
}
try
{
if(headersOut!=null)
{
headersOut.CloseStream();
}
}
catch(System.IO.IOException)
{
}
try
{
if(infoOut!=null)
{
infoOut.CloseStream();
}
}
catch(System.IO.IOException)
{
}
// The etag combines StringHelper.rr of the as2To bytes with the hex digest. Different payloads
// sent to the same partner therefore get different restart files.
etag=StringHelper.rr(StringHelper.wr(as2To))+"_"+this.ToHex(micDigest);
if(IsLogging(LogEtag))
{
logger.WriteBytes(".etag",StringHelper.wr(etag));
}
string basePath=System.IO.Path.Combine(restartDirectory,etag);
FileHandle urlTarget=new FileHandle(basePath+".url");
if(urlTarget.H())
{
urlTarget.j();
}
SystemUtils.SamePath(urlFile,urlTarget);
FileHandle headersTarget=new FileHandle(basePath+".headers");
if(headersTarget.H())
{
headersTarget.j();
}
SystemUtils.SamePath(headersFile,headersTarget);
FileHandle bodyTarget=new FileHandle(basePath+".body");
if(bodyTarget.H())
{
bodyTarget.j();
}
SystemUtils.SamePath(bodyFile,bodyTarget);
FileHandle infoTarget=new FileHandle(basePath+".info");
if(infoTarget.H())
{
infoTarget.j();
}
SystemUtils.SamePath(infoFile,infoTarget);
}
}
else
{
FileHandle infoFile=new FileHandle(System.IO.Path.Combine(restartDirectory,etag+".info"));
try
{
if(infoFile.H())
{
MarkupParser parser=new MarkupParser(null,this);
parser.SetBuildDom(true);
parser.ParseFile(infoFile.rc());
if(parser.TrySelectNode("/RestartMDNVerificationData/CustomData"))
{
customData=parser.GetNodeContent();
}
parser.ValidateXPath("/RestartMDNVerificationData/OriginalContentMIC");
string mic=parser.GetNodeContent();
if(mic!=null)
{
this.SetOriginalContentMic(mic);
}
parser.ValidateXPath("/RestartMDNVerificationData/OriginalMDNOptions");
string options=parser.GetNodeContent();
if(options!=null)
{
SetMdnOptions(options);
}
parser.ValidateXPath("/RestartMDNVerificationData/MDNTo");
string to=parser.GetNodeContent();
if(to!=null)
{
SetMdnTo(to);
}
parser.ValidateXPath("/RestartMDNVerificationData/MessageId");
string id=parser.GetNodeContent();
if(id!=null)
{
this.SetMessageId(id);
}
}
}
catch(System.Exception)
{
}
if(!logger.IsDirectoryUnset())
{
logger.CreateLogFile();
}
else
{
logger.ResetCurrentPath();
}
FileReadStream headersIn=null;
FileReadStream urlIn=null;
try
{
try
{
headersIn=new FileReadStream(System.IO.Path.Combine(restartDirectory,etag+".headers"));
ByteBuffer buffer=new ByteBuffer();
byte[] chunk=new byte[4096];
int count=0;
while((count=headersIn.ReadBuffer(chunk))>0)
{
buffer.AppendRange(chunk,0,count);
}
headers=buffer.GetText();
// The stored URL is used only when no URL is set now.
if(this.mm().Length==0)
{
urlIn=new FileReadStream(System.IO.Path.Combine(restartDirectory,etag+".url"));
buffer.ResetCapacity();
while((count=urlIn.ReadBuffer(chunk))>0)
{
buffer.AppendRange(chunk,0,count);
}
this.pq(buffer.GetText());
}
}
catch(System.Exception ex)
{
throw new ArchiveException(303,ArchiveException.A(ex));
}
}
finally
{
try
{
if(headersIn!=null)
{
headersIn.CloseStream();
}
}
catch(System.IO.IOException)
{
}
try
{
if(urlIn!=null)
{
urlIn.CloseStream();
}
}
catch(System.IO.IOException)
{
}
}
}
headers=SmimeProcessor2.FormatHeaderLineUnbounded("Etag","\""+etag+"\"")+headers;
this.SD(headers);
bool savedFlag=md();
ps(false);
try
{
this.K(this.mm());
}
finally
{
ps(savedFlag);
}
ItemList responseHeaders=new ItemList();
HeaderBlock.ParseHeaders(responseHeaders,Nm());
// The reply's Content-Length is treated as the number of body bytes the server already has; a
// missing or negative value means start from 0.
long offset=0;
string lengthText=SmimeProcessor2.GetHeaderValue(responseHeaders,"Content-Length");
if(!(lengthText==null||lengthText.Equals("")))
{
offset=StringHelper.rj(lengthText);
}
if(offset<0)
{
offset=0;
}
StreamWrapper body=null;
try
{
try
{
FileHandle bodyFile=new FileHandle(System.IO.Path.Combine(restartDirectory,etag+".body"));
long total=bodyFile.s();
long last=total-1;
// Offsets at or beyond the body size are clamped to the last byte. An empty body sends "bytes
// 0-0/0". For a 1000-byte body with 400 reported, the header is "bytes 400-999/1000" and the
// stream skips 400 bytes.
if(offset>=total)
{
offset=last;
}
if(total==0)
{
offset=0;
last=0;
}
body=new FileReadStream(bodyFile);
headers=SmimeProcessor2.FormatHeaderLineUnbounded("Content-Range","bytes "+offset+"-"+last+"/"+total)+headers;
if(offset>0)
{
body.SeekRelative(offset);
}
this.messageHeaders=headers;
if(IsLogging(LogRequest))
{
if(logHeadersSeparately)
{
logger.WriteString(".headers",this.messageHeaders);
}
body=new TeeStream(body,logger,".req",logHeadersSeparately?null:this.messageHeaders,true);
}
this.Transmit(body);
}
catch(ArchiveException)
{
throw;
}
catch(System.Exception ex)
{
throw new ArchiveException(303,ArchiveException.A(ex));
}
}
finally
{
try
{
body.CloseStream();
}
catch(System.Exception)
{
}
}
return etag;
}


/// <summary>
/// Sends the request, then verifies the reply as a receipt. Every failure is collected into one
/// ArchiveException. The finally block closes the request, calls j on the temp file and clears it,
/// logs the failure, and writes InSitu error statuses unless success statuses were already written,
/// before rethrowing.
/// </summary>
private void Transmit(StreamWrapper request)
{
bool statusWritten=false;
ArchiveException error=null;
if(inSituRequest!=null)
{
requestCapture=new ByteBuffer();
}
responseCapture=new ByteBuffer();
try
{
try
{
// When my() is false, the request is buffered before it is handed to C.
if(this.my())
{
this.C(request);
}
else
{
request=BufferInput(request);
this.C(request);
}
this.SD(this.messageHeaders);
((DnsHttpTransportBase)this).l(this.mm());
// The digest is taken from the builder here unless one is already set, or a restart directory is
// used for a normal EDI post, where PostWithRestart already recorded it.
if(!(restartDirectory.Length!=0&&postMode!=1&&postMode!=2||micDigest!=null))
{
micDigest=smime.GetMessageBytes();
}
if(IsLogging(LogStatus))
{
logger.WriteString(".log","\x0d"+"\x0a"+"Transmission was successful.\x0d"+"\x0a");
}
if(inSituRequest!=null)
{
statusWritten=true;
WriteInSituStatus("",inSituRequest.k.Q,false);
if(inSituRequest.k.B!=null)
{
WriteInSituStatus("",inSituRequest.k.B,false);
}
}
mdnMessage=new MimeMessage(Nm(),Np(),false);
this.VerifyReceipt(false);
if(IsLogging(LogStatus))
{
if(!mdnTo.Equals("")&&receiptDeliveryOption.Equals(""))
{
if(mdnOptions.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol",System.StringComparison.Ordinal)!=-1)
{
logger.WriteString(".log","The MDN was signed and was successfully verified.");
}
else
{
logger.WriteString(".log","The MDN was successfully verified.");
}
}
else if(!receiptDeliveryOption.Equals(""))
{
logger.WriteString(".log","Verification of receipt is pending an asynchronous MDN.");
}
}
}
catch(System.Exception ex)
{
error=new ArchiveException(ex);
}
}
finally
{
this.C(null);
if(request!=null)
{
try
{
request.CloseStream();
request=null;
}
catch(System.IO.IOException)
{
}
}
if(tempFile!=null)
{
try
{
tempFile.j();
tempFile=null;
}
catch(System.Exception)
{
}
}
// An error held in ekk takes precedence over the one caught here.
if(ekk!=null)
{
error=ekk;
}
if(error!=null)
{
string message=error.A();
debugInfo=debugInfo+"[AS2Sender] ERROR: "+message+"\x0d"+"\x0a";
if(IsLogging(LogStatus))
{
logger.WriteString(".log","\x0d"+"\x0a"+"\x0d"+"\x0a"+"FAILURE: "+message);
}
if(IsLogging(LogErrors))
{
logger.WriteString(".err","FAILURE: "+message);
}
if(inSituRequest!=null&&!statusWritten)
{
if(inSituRequest.k.T!=null)
{
int index=0;
while(index<inSituRequest.k.T.Count)
{
USZ status=(USZ)inSituRequest.k.T[index];
WriteInSituStatus(message,status,false);
index++;
}
}
if(inSituRequest.k.B!=null)
{
WriteInSituStatus(message,inSituRequest.k.B,false);
}
WriteInSituStatus(message,inSituRequest.ive,false);
debugInfo=debugInfo+"[AS2Sender, InSitu] Results of moving file: "+inSituInfo.Ej(inSituRequest);
}
}
if(error!=null)
{
throw error;
}
}
}


/// <summary>
/// Flushes and copies the written bytes into a readable stream; an IOException becomes 751.
/// </summary>
public StreamWrapper ToReadStream(MemoryOutputStream output)
{
try
{
output.FlushStream();
return new BufferStream(output.x());
}
catch(System.IO.IOException ex)
{
throw new ArchiveException(ex,751,"Error reading stream.");
}
}
#endregion


#region Public Static Methods


/// <summary>
/// Returns false, without writing, for empty data, an empty encoding, or an encoding naming neither
/// gzip nor deflate. For gzip it checks the header bytes 31, 139 and method 8, and rejects reserved
/// flag bits (mask 224). It skips the time, extra-flags and OS bytes and any optional extra, name,
/// comment and header-CRC fields, then inflates the rest. Deflate data is inflated from offset 0.
/// </summary>
public static bool Decompress(byte[] data,string encoding,MemoryOutputStream output)
{
if(!(data!=null&&data.Length>0&&!StringHelper.yC(encoding)))
{
return false;
}
encoding=encoding.ToLower((System.Globalization.CultureInfo.InvariantCulture));
if(!(encoding.Contains("gzip")||encoding.Contains("deflate")))
{
return false;
}
int position=0;
if(encoding.Contains("gzip"))
{
byte[] header=data;
bool valid;
if(header[position++]==31&&header[position++]==139){valid=header[position++]==8;}else{valid=false;}
if(!valid)
{
throw new ArchiveException(102,"The GZIP header is invalid.");
}
int flags=header[position++];
if((flags&224)!=0)
{
throw new ArchiveException(102,"The GZIP header is invalid.");
}
position+=4;
position++;
position++;
if((flags&4)!=0)
{
int low=header[position++];
int high=header[position++];
int extraLength=low+(high<<8);
int skipped=0;
while(skipped<extraLength)
{
position++;skipped++;
}
}
bool more;
if((flags&8)!=0)
{
do
{
more=position<header.Length&&header[position++]!=0;
}while(more);
}
if((flags&16)!=0)
{
do
{
more=position<header.Length&&header[position++]!=0;
}while(more);
}
if((flags&2)!=0)
{
position++;position++;
}
}
// Inflated output is copied to output in 64 KB blocks until the inflater reports nothing left.
MessageInflater inflater=new MessageInflater();
byte[] buffer=new byte[65536];
inflater.U(data,position,data.Length-position);
int count=0;
do
{
count=inflater.r(buffer,0,buffer.Length);
output.WriteRange(buffer,0,count);
}while(inflater.r()>0);
return true;
}
#endregion


#region Public Instance Methods


public void SetInSituRequest(Upq request)
{
inSituRequest=request;
}


public void SetInSituInfo(UpS info)
{
inSituInfo=info;
}
#endregion


#region Protected Instance Methods


/// <summary>
/// Writes one InSitu status file under the inSituInfo.p() path, named from status.U. "_send" is
/// added when both identities are equal and non-empty. Upload statuses get ".uld", results ".sts",
/// others "_P.sts" on success or "_N.sts" on error. A status whose s is USy.T is skipped when there
/// is no error.
/// </summary>
protected void WriteInSituStatus(string error,USx status,bool isResult)
{
if(status.s==USy.T&&error.Equals(""))
{
return;
}
string path=inSituInfo.p();
path+=status.U;
if(as2From.Equals(as2To)&&!as2From.Equals(""))
{
path+="_send";
}
if(status is USZ)
{
path+=".uld";
}
else if(isResult)
{
path+=".sts";
}
else
{
path+=error.Equals("")?"_P.sts":"_N.sts";
}
byte[] content;
System.IO.FileStream stream;
// Non-result uploads store the captured request, a payload file selected by the upload's 1-based H
// index, or the EDI bytes or file.
if(status is USZ&&!isResult)
{
if(((USZ)status).m==USy.H)
{
content=requestCapture.ToArray();
}
else if(inSituRequest.ivb.Count>1)
{
try
{
USZ upload=(USZ)status;
int index=upload.H-1;
string name=(string)inSituRequest.ivb[index];
stream=new System.IO.FileStream(System.IO.Path.Combine(inSituPayloadDir,name),System.IO.FileMode.Open,System.IO.FileAccess.Read);
content=new byte[stream.Length];
stream.Read(content,0,(int)stream.Length);
stream.Close();
}
catch{
content=null;
}
}
else if(ediData.IsEnabled()!=null&&ediData.IsEnabled().Length>0)
{
content=ediData.IsEnabled();
}
else if(ediData.GetContentName()!=null)
{
stream=new System.IO.FileStream(ediData.GetContentName(),System.IO.FileMode.Open,System.IO.FileAccess.Read);
content=new byte[stream.Length];
stream.Read(content,0,(int)stream.Length);
stream.Close();
}
else
{
content=null;
}
}
else if(status is USZ&&isResult&&!mdnForced)
{
if(((USZ)status).m==USy.H)
{
content=responseCapture.ToArray();
}
else
{
content=StringHelper.rZ(mdnMessage.GetIsDirectory());
}
}
else if(status is USZ&&isResult&&mdnForced)
{
ByteBuffer combined=new ByteBuffer();
if(((USZ)status).m==USy.H)
{
combined.Append(StringHelper.rZ(mdnMessage.GetContent()+"\x0d"+"\x0a"));
}
combined.Append(mdnMessage.GetContentBytes());
content=combined.ToArray();
}
else
{
content=StringHelper.rZ(error);
}
if(content!=null)
{
stream=new System.IO.FileStream(path,System.IO.FileMode.Create,System.IO.FileAccess.Write,System.IO.FileShare.None);
stream.Write(content,0,content.Length);
stream.Close();
}
}
#endregion


#region Protected Internal Instance Fields


/// <summary>
/// Category names that IsLogging looks for in logOptions; "all" turns on every category.
/// </summary>
protected internal static string LogAll="all";


protected internal static string LogStatus="status";


protected internal static string LogErrors="errors";


protected internal static string LogRequest="request";


protected internal static string LogPayload="payload";


protected internal static string LogMdn="mdn";


protected internal static string LogEtag="etag";
#endregion
}
}
