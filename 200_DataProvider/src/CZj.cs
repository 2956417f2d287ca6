/*
 * Builds a layered S/MIME output stream around an input stream, and keeps the settings,
 * recipients, signer certificates and the last MIC digest stream that the layers use. BuildMessage
 * wraps the input in stages: optional transfer decoding, a MIC hashing stream, compression before
 * or after signing, detached or enveloping signing, and encryption on the outside. Each stage sets
 * headerText to the MIME header of the layer it just added and passes the previous header into the
 * next wrapper, so after the call GetHeaderText describes the outermost layer. LoggingStream is
 * the pass-through wrapper that copies a header and every byte read to a Logger under a suffix.
 */
using System;
using System.Text;
using System.Globalization;
namespace DataProvider{
	internal sealed class SmimeBuilder:ComponentBase{
	private bool includeCertificates=false;
	private bool compressing=false;
	private bool detached=true;
	private bool encrypting=false;
	private bool useOaep=false;
	private bool includeSigningTime=true;
	private bool includeSmimeCaps=true;
	private bool includeChain=false;
	private bool signing=false;
	private bool compressionAllowed=false;
	private bool includeHeaders=true;
	private bool autoDetectEncoding=false;
	private string hashAlgorithm="sha256";
	private string recipientKeyId="";
	private string originatorKeyId="";
	private string contentTypeOid="1.2.840.113549.1.7.1";
	private string messageId="";
	private bool addSmimeHeaders=false;
	private string headerText="";
	private string cipherOid="";
	private int keySize=0;
	private string hashAlgorithmName="";
	private ItemList recipients=new ItemList();
	private ItemList certificates=new ItemList();
	private int chunkSize=0;
	private int keyIdType=0;
	private int finishState=0;
	private MicHashingStream micStream=null;
	private Logger log=null;
	internal SmimeBuilder(object owner):base(owner){}
	/// <summary>
	/// Restores the defaults set in the field initializers. recipients is replaced rather than
	/// cleared because SetRecipients may have stored a caller's list by reference; certificates is
	/// cleared in place.
	/// </summary>
	public void Reset(){
		includeCertificates=false;
		compressing=false;
		detached=true;
		encrypting=false;
		useOaep=false;
		includeSigningTime=true;
		includeSmimeCaps=true;
		includeChain=false;
		signing=false;
		compressionAllowed=false;
		includeHeaders=true;
		hashAlgorithm="sha256";
		recipientKeyId="";
		originatorKeyId="";
		addSmimeHeaders=false;
		headerText="";
		cipherOid="";
		keySize=0;
		hashAlgorithmName="";
		recipients=new ItemList();
		certificates.Clear();
		micStream=null;
		log=null;
	}
	/// <summary>
	/// Returns null until BuildMessage has created micStream; afterwards it returns the digest of
	/// whichever MicHashingStream was created last, which is the one over the compressed output
	/// when compression runs before signing.
	/// </summary>
	public byte[] GetMessageBytes(){
		byte[] bytes;
		bool hasStream=!(micStream==null);
		if(!hasStream){bytes=null;} else{bytes=micStream.GetDigestCopy();}
		return bytes;
	}
	public ItemList GetRecipients(){ItemList list=recipients;return list;}
	public void SetRecipients(ItemList list){recipients=list;}
	public CertStoreSettings GetSignerCertificate(){
		CertStoreSettings certificate=certificates.Count>0?((CertStoreSettings)certificates[0]):null;
		return certificate;
	}
	/// <summary>
	/// Pads the list with nulls to at least two entries and stores the certificate at index 1,
	/// leaving index 0 as it was; a null certificate is ignored.
	/// </summary>
	public void SetSignerCertificate(CertStoreSettings certificate){
		bool missing=certificate==null;
		if(!missing){
			while(certificates.Count<2){certificates.Add(null);}
			certificates.SetAt(certificate,1);
		}
	}
	/// <summary>
	/// Places the certificate at index 0, which GetSignerCertificate reads, by adding it to an
	/// empty list or overwriting the first entry.
	/// </summary>
	public void AddSignerCertificate(CertStoreSettings certificate){
		bool missing=certificate==null;
		if(!missing){
			bool hasAny=!(certificates.Count==0);
			if(!hasAny){certificates.Add(certificate);} else{certificates.SetAt(certificate,0);}
		}
	}
	public void SetChunkSize(int size){chunkSize=size;}
	public void SetKeyIdType(int type){keyIdType=type;}
	/// <summary>
	/// Appends "CBC" and keySize to AES or RC2 names that StringHelper.sj accepts, unless
	/// StringHelper.yC is true for the name; for example "AES" with keySize 192 gives "AESCBC192".
	/// </summary>
	public string GetCipherName(){
		string name=AlgorithmTable.GetName(cipherOid);
		string result;
		bool plain=StringHelper.yC(name)||!StringHelper.sj(name,"AES")&&!StringHelper.sj(name,"RC2");
		if(!plain){name=name+"CBC"+keySize;}
		result=name;
		return result;
	}
	/// <summary>
	/// The upper-cased input is passed through StringHelper.C and compared with each cipher name
	/// and its paired dotted identifier to choose keySize; for example AESGCM192 or its identifier
	/// gives 192, and an unmatched value gives 0. After AlgorithmTable.GetOid converts the value,
	/// an RC2 or AES-128 CBC identifier with keySize still 0 defaults to 128.
	/// </summary>
	public void SetCipher(string cipher){
		cipher=cipher.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		cipherOid=StringHelper.C(cipher);
		bool other=!cipherOid.Equals("RC2CBC40");
		if(!other){keySize=40;} else{
		other=!cipherOid.Equals("RC2CBC64");
		if(!other){keySize=64;} else{
		other=!cipherOid.Equals("RC2CBC128")&&!cipherOid.Equals("1.2.840.113549.3.2");
		if(!other){keySize=128;} else{
		other=!cipherOid.Equals("AESCBC128")&&!cipherOid.Equals("2.16.840.1.101.3.4.1.2");
		if(!other){keySize=128;} else{
		other=!cipherOid.Equals("AESCBC192")&&!cipherOid.Equals("2.16.840.1.101.3.4.1.22");
		if(!other){keySize=192;} else{
		other=!cipherOid.Equals("AESCBC256")&&!cipherOid.Equals("2.16.840.1.101.3.4.1.42");
		if(!other){keySize=256;} else{
		other=!cipherOid.Equals("AESGCM")&&!cipherOid.Equals("AESGCM128")&&!cipherOid.Equals("2.16.840.1.101.3.4.1.6");
		if(!other){keySize=128;} else{
		other=!cipherOid.Equals("AESGCM192")&&!cipherOid.Equals("2.16.840.1.101.3.4.1.26");
		if(!other){keySize=192;} else{
		other=!cipherOid.Equals("AESGCM256")&&!cipherOid.Equals("2.16.840.1.101.3.4.1.46");
		if(!other){keySize=256;} else{keySize=0;}}}}}}}}}
		cipherOid=AlgorithmTable.GetOid(cipherOid);
		other=!cipherOid.Equals("1.2.840.113549.3.2")&&!cipherOid.Equals("2.16.840.1.101.3.4.1.2")||keySize!=0;
		if(!other){keySize=128;}
	}
	public bool GetUseOaep(){bool value=useOaep;return value;}
	public void SetUseOaep(bool value){useOaep=value;}
	public void SetAutoDetectEncoding(bool value){autoDetectEncoding=value;}
	public void SetHashAlgorithm(string value){hashAlgorithm=value;}
	public void SetRecipientKeyId(string value){recipientKeyId=value;}
	public void SetOriginatorKeyId(string value){originatorKeyId=value;}
	public void SetIncludeCertificates(bool value){includeCertificates=value;}
	public void SetDetached(bool value){detached=value;}
	public void SetIncludeSigningTime(bool value){includeSigningTime=value;}
	public void SetIncludeSmimeCaps(bool value){includeSmimeCaps=value;}
	public void SetIncludeChain(bool value){includeChain=value;}
	public void SetHashAlgorithmName(string value){hashAlgorithmName=value;}
	/// <summary>
	/// micStream is only assigned by BuildMessage, so call this after BuildMessage.
	/// </summary>
	public void SetHeaders(string first,string second,string third,string fourth){
		micStream.SetMdnParameters(first,second,third,fourth);
	}
	public string GetHeaderText(){string text=headerText;return text;}
	public bool GetCompressionAllowed(){bool value=compressionAllowed;return value;}
	public void SetCompressionAllowed(bool value){compressionAllowed=value;}
	public void SetLog(Logger logger){log=logger;}
	public bool HasLog(){bool value=log!=null&&log.bVS();return value;}
	public bool GetIncludeHeaders(){bool value=includeHeaders;return value;}
	public void SetIncludeHeaders(bool value){includeHeaders=value;}
	public void SetAddSmimeHeaders(bool value){addSmimeHeaders=value;}
	public bool GetAddSmimeHeaders(){bool value=addSmimeHeaders;return value;}
	public void SetMessageId(string value){messageId=value;}
	/// <summary>
	/// Later wrappers wrap earlier ones, so reading the result pulls data through encryption, then
	/// compression, then signing, then the MIC stream, then the input. base64 only takes effect on
	/// the outermost layer that is present; inner layers stay binary.
	/// </summary>
	public StreamWrapper BuildMessage(StreamWrapper input,bool encrypt,bool compress,bool sign,string headers,bool base64,int hashId){
		bool useBase64;
		StreamWrapper current;
		string micAlgorithm,boundary;
		StreamWrapper result;
		bool skip=StringHelper.yC(headers);
		if(!skip){Log(log,2,"Input headers: "+headers);}
		useBase64=base64;
		encrypting=encrypt;
		compressing=compress;
		signing=sign;
		// A hashId of 0 with signing enabled is resolved from hashAlgorithmName, which throws if
		// that name is not one GetHashAlgorithmId recognises.
		skip=!sign||hashId!=0;
		if(!skip){hashId=GetHashAlgorithmId(hashAlgorithmName);}
		skip=!HasLog();
		if(!skip){input=new LoggingStream(input,log,".input",headers);}
		// headers must be non-null here because ToLower is called on it. Declared base64 or
		// quoted-printable content is wrapped in the matching stream before hashing.
		skip=!autoDetectEncoding;
		if(!skip){
			skip=!headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64");
			if(!skip){input=new Base64EncodingStream(input);} else{
				skip=!headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable");
				if(!skip){input=new QuotedPrintableEncodingStream(input);}
			}
		}
		micStream=new MicHashingStream(input,headers,hashId);
		current=micStream;
		headerText="";
		// This compression runs before signing only when compressionAllowed is set. Its own base64
		// is used only when neither signing nor encryption will wrap it; for example base64=true
		// with sign=true leaves this layer binary.
		skip=!compress||!compressionAllowed;
		if(!skip){
			Log(log,2,"Compression enabled");
			Log(log,1,"Beginning compression");
			current=new CompressedDataStream(current,headerText,log);
			useBase64=base64&&!sign&&!encrypt;
			headerText="Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
			headerText+="Content-Disposition: attachment; filename=smime.p7z\r\n";
			headerText+="Content-Transfer-Encoding: "+(useBase64?"base64":"binary")+"\r\n\r\n";
			skip=!useBase64;
			if(!skip){current=new Base64EncodingStream(current);}
			skip=!HasLog();
			if(!skip){current=new LoggingStream(current,log,".compress",headerText);}
			// The MIC stream is rebuilt over the compressed data, so the signature and
			// GetMessageBytes cover the compressed form.
			micStream=new MicHashingStream(current,headerText,hashId);
		}
		skip=!sign;
		if(!skip){
			micAlgorithm=GetMicAlgorithmName(hashId);
			// Signed output is base64 only when no encryption follows and no compression follows;
			// compression follows when compress is set and compressionAllowed is not.
			useBase64=base64&&!encrypt&&(!compress||compressionAllowed);
			Log(log,1,"Beginning signing");
			// The detached branch writes multipart/signed with the generated boundary and never
			// adds a base64 wrapper; the other branch produces enveloping signed-data.
			skip=!detached;
			if(!skip){
				Log(log,2,"Signature detached");
				boundary=GenerateBoundary();
				Log(log,2,"Generated boundary: "+boundary);
				SignedMimeStream signedStream=new SignedMimeStream(micStream,boundary,includeCertificates,includeSigningTime,includeSmimeCaps,includeChain,hashId,certificates,includeHeaders,addSmimeHeaders,chunkSize);
				current=signedStream;
				signedStream.SetContentType(contentTypeOid);
				signedStream.SetFinished(!(finishState==0));
				signedStream.SetDescription(messageId);
				headerText="MIME-Version: 1.0\r\n";
				headerText+="Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg="+micAlgorithm+"; boundary=\""+boundary+"\"\r\n\r\n";
			} else{
				Log(log,2,"Signature non-detached");
				current=new SigningStream(micStream,includeSigningTime,includeSmimeCaps,includeChain,hashId,certificates,includeHeaders,addSmimeHeaders,chunkSize,contentTypeOid,log);
				headerText="Mime-Version: 1.0\r\n";
				headerText+="Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
				skip=!useBase64;
				if(!skip){headerText+="Content-Transfer-Encoding: base64\r\n";}
				headerText+="Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
				skip=!useBase64;
				if(!skip){current=new Base64EncodingStream(current);}
			}
			skip=!HasLog();
			if(!skip){current=new LoggingStream(current,log,".sign",headerText);}
		}
		// This is the other compression case, applied after signing when compress is set but
		// compressionAllowed is not.
		skip=!compress||compressionAllowed;
		if(!skip){
			Log(log,2,"Compression enabled");
			Log(log,1,"Beginning compression");
			current=new CompressedDataStream(current,headerText,log);
			useBase64=base64&&!encrypt;
			headerText="Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
			headerText+="Content-Disposition: attachment; filename=smime.p7z\r\n";
			headerText+="Content-Transfer-Encoding: "+(useBase64?"base64":"binary")+"\r\n\r\n";
			skip=!useBase64;
			if(!skip){current=new Base64EncodingStream(current);}
			skip=!HasLog();
			if(!skip){current=new LoggingStream(current,log,".compress",headerText);}
		}
		skip=!encrypt;
		if(!skip){
			Log(log,1,"Beginning encryption");
			// recipients.Count is passed alongside the list, and headerText at this point is the
			// header of the inner layer being encrypted.
			current=new CmsEncryptStream(current,headerText,recipients,recipients.Count,cipherOid,keySize,useOaep,hashAlgorithm,recipientKeyId,originatorKeyId,keyIdType,log);
			headerText="Mime-Version: 1.0\r\n";
			headerText+="Content-Type: application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\"\r\n";
			skip=!base64;
			if(!skip){headerText+="Content-Transfer-Encoding: base64\r\n";}
			headerText+="Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
			// For the three GCM identifiers that SetCipher pairs with the AESGCM names, the
			// smime-type becomes authEnveloped-data.
			skip=!(cipherOid=="2.16.840.1.101.3.4.1.6")&&!(cipherOid=="2.16.840.1.101.3.4.1.26")&&!(cipherOid=="2.16.840.1.101.3.4.1.46");
			if(!skip){headerText=headerText.Replace("smime-type=enveloped-data","smime-type=authEnveloped-data");}
			skip=!base64;
			if(!skip){current=new Base64EncodingStream(current);}
			skip=!HasLog();
			if(!skip){current=new LoggingStream(current,log,".encrypt",headerText);}
		}
		result=current;
		return result;
	}
	/// <summary>
	/// Names are matched case-insensitively, and dotted identifiers are matched exactly. Only the
	/// hyphenated forms are recognised, so "sha256" or an empty name throws ArchiveException 10194.
	/// The ids are 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384 and 6 sha-512.
	/// </summary>
	private static int GetHashAlgorithmId(string name){
		int id=0;
		int result;
		bool other=!name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1")&&!name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-1")&&!name.Equals("1.3.14.3.2.26");
		if(!other){id=1;} else{
		other=!name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5")&&!name.Equals("1.2.840.113549.2.5");
		if(!other){id=2;} else{
		other=!name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256")&&!name.Equals("2.16.840.1.101.3.4.2.1");
		if(!other){id=4;} else{
		other=!name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384")&&!name.Equals("2.16.840.1.101.3.4.2.2");
		if(!other){id=5;} else{
		other=!name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512")&&!name.Equals("2.16.840.1.101.3.4.2.3");
		if(!other){id=6;} else{
		other=!name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224")&&!name.Equals("2.16.840.1.101.3.4.2.4");
		if(!other){id=3;} else{throw new ArchiveException(10194,"Unrecognized hash algorithm.");}}}}}}
		result=id;
		return result;
	}
	/// <summary>
	/// This is the reverse of GetHashAlgorithmId for the micalg parameter; any other id yields an
	/// empty string.
	/// </summary>
	private static string GetMicAlgorithmName(int id){
		string name="";
		string result;
		bool other=!(id==1);
		if(!other){name="sha1";} else{
		other=!(id==2);
		if(!other){name="md5";} else{
		other=!(id==4);
		if(!other){name="sha-256";} else{
		other=!(id==5);
		if(!other){name="sha-384";} else{
		other=!(id==6);
		if(!other){name="sha-512";} else{
		other=!(id==3);
		if(!other){name="sha-224";}}}}}}
		result=name;
		return result;
	}
	/// <summary>
	/// The seed is derived from this object's GetHashCode. ArchiveException from m or Ky is
	/// swallowed, so the boundary is still built from whatever beM returns.
	/// </summary>
	private string GenerateBoundary(){
		byte[] seed=StringHelper.ru(GetHashCode());
		BerBuffer digest=new BerBuffer(null,new object());
		digest.C(seed);
		try{digest.m(1);digest.Ky(2);}catch(ArchiveException){}
		string boundary="boundary"+StringHelper.rG(digest.beM());
		return boundary;
	}
	/// <summary>
	/// Writes only when a logger exists, its bVZ level is at least the requested level, and bVS is
	/// true; level 1 marks stage starts and level 2 adds details.
	/// </summary>
	private static void Log(Logger logger,int level,string message){
		bool skip=logger==null||logger.bVZ()<level||!logger.bVS();
		if(!skip){logger.hN(level,message,"INFO");}
	}}
	internal sealed class LoggingStream:StreamWrapper{
	private string suffix="";
	private Logger log=null;
	private StreamWrapper inner=null;
	/// <summary>
	/// The header is logged once, at construction; a null name becomes an empty suffix.
	/// </summary>
	public LoggingStream(StreamWrapper stream,Logger logger,string name,string header){
		inner=stream;
		log=logger;
		bool hasName=!(name==null);
		if(!hasName){name="";}
		suffix=name;
		this.WriteHeader(header);
	}
	public override int RemainingLength(){int length=inner.RemainingLength();return length;}
	/// <summary>
	/// The end marker -1 is returned without logging; any other value is logged as a single byte.
	/// </summary>
	public override int ReadNextByte(){
		int value=inner.ReadNextByte();
		byte[] data;
		int result;
		bool atEnd=value==-1;
		if(!atEnd){
			byte[] single=new byte[1];
			single[0]=(byte)(value&255);
			data=single;
			WriteData(data,0,1);
		}
		result=value;
		return result;
	}
	/// <summary>
	/// Only the bytes actually returned by the inner stream are logged, and nothing is logged when
	/// it returns zero or less.
	/// </summary>
	public override int ReadInto(byte[] buffer,int offset,int count){
		count=inner.ReadInto(buffer,offset,count);
		int result;
		bool none=count<=0;
		if(!none){WriteData(buffer,offset,count);}
		result=count;
		return result;
	}
	public override void CloseStream(){inner.CloseStream();}
	/// <summary>
	/// Null or empty headers are not logged. Others are padded to end with a blank line; for
	/// example "A\r\n" becomes "A\r\n\r\n" and "A" gets the full "\r\n\r\n".
	/// </summary>
	private void WriteHeader(string header){
		string text=header;
		byte[] bytes;
		bool skip=log==null||!log.bVS();
		if(!skip){
			bool hasText=text!=null&&text.Length!=0;
			if(hasText){
				bool complete=text.EndsWith("\r\n\r\n",System.StringComparison.Ordinal);
				if(!complete){
					bool noLineEnd=!text.EndsWith("\r\n",System.StringComparison.Ordinal);
					if(!noLineEnd){text+="\r\n";} else{text+="\r\n\r\n";}
				}
				bytes=StringHelper.rZ(text);
				log.VD(suffix,bytes,0,bytes.Length);
			}
		}
	}
	private void WriteData(byte[] buffer,int offset,int count){
		bool skip=log==null||!log.bVS();
		if(!skip){log.VD(suffix,buffer,offset,count);}
	}}}
