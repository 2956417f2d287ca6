/*
 * Runs both sides of an SSL 3.0 and TLS 1.0–1.2 connection over an IBufferStream. Received bytes
 * enter WriteRecords and are cut into records by ExtractRecord. Each record is decrypted with the
 * read side (tormenex) of activeContext and dispatched by content type to the handshake, alert,
 * ChangeCipherSpec or application-data handler. Outgoing data passes through SendRecordData, which
 * encrypts with the write side (bcm) once that is active, and then WriteOutput. A handshake fills
 * pendingContext, which becomes active at each ChangeCipherSpec, and the integer state decides
 * which message may come next. X509ChainValidator checks peer chains and supplies the DER
 * authority names for CertificateRequest.
 */
using System;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Collections;

namespace SapConnector
{
    /// <summary>
    /// Holds one connection's state, and isClient chooses which side of the handshake it plays.
    /// writeLock serializes outgoing application data. readLock guards only the joining of inbound
    /// bytes, so record parsing and handshake processing run outside any lock.
    /// </summary>
    internal sealed class SslRecordProtocol : ISecureStream
    {
        /// <summary>
        /// Receives callbacks from CertificateVerifier-style enumeration through IFileWriter:
        /// WriteChunk reports a chain status and WriteFlagged reports each certificate subject
        /// seen. Results are therefore gathered in fields rather than returned by the
        /// CertificateVisitor calls.
        /// </summary>
        private sealed class X509ChainValidator : IFileWriter
        {
            /// <summary>
            /// Last status delivered through WriteChunk. VerifyPeerCertificate treats zero as a
            /// chain that checked out.
            /// </summary>
            private int chainStatus;
            /// <summary>
            /// certificates maps each subject string to its DER-encoded name and is filled only
            /// while BuildRootStore runs. attributeOids maps short attribute keys such as CN to
            /// dotted OIDs for EncodeAttribute.
            /// </summary>
            private Hashtable certificates,attributeOids;
            /// <summary>
            /// Passes itself as both callback arguments, runs q and then mb, and returns whatever
            /// status WriteChunk stored. If no WriteChunk callback arrives, the result is the value
            /// left by an earlier call, or zero on a fresh instance.
            /// </summary>
            public int ValidateChain(Certificate certificate)
            {
                CertificateVisitor visitor = new CertificateVisitor(this,this);
                visitor.q(certificate);
                visitor.mb();
                int status=this.chainStatus;
                return status;}
            
            /// <summary>
            /// Collects the distinct subjects of the store named "Root" and returns their
            /// DER-encoded names, in hash table order, for the authorities list in
            /// SendCertificateRequest. InitializeOids must run first because WriteFlagged encodes
            /// each subject as it arrives.
            /// </summary>
            public ObjectList BuildRootStore()
            {
                InitializeOids();
                CertificateVisitor visitor=new CertificateVisitor(this,this);
                visitor.a(CertificateEncoder.vP("Root"));
                visitor.w(1);
                // The table is created just before my(), so WriteFlagged has a table to fill
                // during enumeration. The value given to w changes from 1 to 0 once enumeration is
                // done.
                this.certificates=new Hashtable();
                visitor.my();
                visitor.mV();
                visitor.a(CertificateEncoder.vP("Root"));
                visitor.w(0);
                ObjectList names=new ObjectList();
                // Enumerates the table through BufferCopier.w and looks each entry up with
                // BufferCopier.Y, the same lookup ResolveOid uses, so the list holds the encoded
                // name byte arrays.
                IEnumerator enumerator=BufferCopier.w(this.certificates);
                while(enumerator.MoveNext())
                {
                    names.Add(BufferCopier.Y(this.certificates,enumerator.Current));
                }
                return names;
            }
            
            /// <summary>
            /// Only the status argument is kept; the data, names and index are ignored.
            /// </summary>
            public void WriteChunk(byte[] data,string subject,string issuer,string info,int status,int index)
            {
                this.chainStatus=status;
            }
            
            /// <summary>
            /// A subject is encoded and added the first time it is reported; later reports of the
            /// same subject keep the first encoding. The data, issuer, info and flag arguments are
            /// not used.
            /// </summary>
            public void WriteFlagged(byte[] data,string subject,string issuer,string info,bool flag)
            {
                bool known=this.certificates.ContainsKey(subject);
                if(!known)
                {
                    BufferCopier.p(this.certificates,subject,this.EncodeDistinguishedName(subject));
                }
            }
            
            /// <summary>
            /// These callbacks exist only to satisfy IFileWriter and do nothing.
            /// </summary>
            public void WriteLine(int code,string text)
            {
            }
            
            public void WriteIndexed(string text,int index,string value,int count)
            {
            }
            
            public void WriteText(string text)
            {
            }
            
            /// <summary>
            /// Parses a comma-separated name such as CN=Foo, O=Bar into a DER SEQUENCE holding one
            /// SET per attribute. Spaces are dropped only while a key is being read, and double
            /// quotes let a value hold commas, as in O="A, B"; the quote characters themselves are
            /// not copied. For CN=Foo, O=Bar the comma closes CN with value Foo, the following
            /// space is skipped as part of the next key, and the last character closes O with value
            /// Bar.
            /// </summary>
            private byte[] EncodeDistinguishedName(string name)
            {
                Asn1Reader sequence=new Asn1Reader();
                TextBuilder key=new TextBuilder();
                TextBuilder value=new TextBuilder();
                bool readingKey=true;
                bool quoted=false;
                bool complete=false;
                for(int index=0;index<name.Length;index++)
                {
                    char c=name[index];
                    if(readingKey)
                    {
                        if(c=='=')
                        {
                            readingKey=false;
                        }
                        else
                        {
                            if(c!=' ')
                            {
                                key.mC(c);
                            }
                        }
                    }
                    else
                    {
                        if(quoted)
                        {
                            if(c=='"')
                            {
                                quoted=false;
                            }
                            else
                            {
                                value.mC(c);
                            }
                        }
                        else
                        {
                            if(c=='"')
                            {
                                quoted=true;
                            }
                            else
                            {
                                if(c==',')
                                {
                                    readingKey=true;
                                    complete=true;
                                }
                                else
                                {
                                    value.mC(c);
                                }
                            }
                        }
                        // The final character always closes the current attribute, so a name
                        // without a trailing comma still emits its last pair. This check sits in
                        // the value branch, so a trailing key with no '=' after it is never
                        // emitted, and input with no '=' at all yields an empty SEQUENCE.
                        if(index==name.Length-1)
                        {
                            complete=true;
                        }
                        if(complete)
                        {
                            Asn1Reader attribute=this.EncodeAttribute(key.H(),value.H());
                            Asn1Reader set=this.WrapInSet(attribute);
                            sequence.hP(set);
                            // Both builders are cleared with t(0) before the next key and value
                            // are collected, and complete is reset so a single comma emits exactly
                            // one attribute.
                            value.t(0);
                            key.t(0);
                            complete=false;
                        }
                    }
                }
                // Tag 48 is the DER SEQUENCE tag and is applied once, around the whole list of
                // SETs.
                sequence.j(48);
                byte[] encoded=sequence.XU();
                return encoded;}
            
            /// <summary>
            /// Tag 49 is the DER SET tag; each attribute gets its own single-element SET.
            /// </summary>
            private Asn1Reader WrapInSet(Asn1Reader attribute)
            {
                Asn1Reader set=new Asn1Reader();
                set.j(49);
                set.hP(attribute);
                Asn1Reader result=set;
                return result;}
            
            /// <summary>
            /// Writes the OID with tag 6, the DER OBJECT IDENTIFIER tag, followed by the value
            /// bytes from CertificateEncoder.vF tagged with the string type GetStringTag picks for
            /// that OID.
            /// </summary>
            private Asn1Reader EncodeAttribute(string key,string value)
            {
                Asn1Reader attribute=new Asn1Reader();
                string oid=this.ResolveOid(key);
                attribute.J(oid,6);
                attribute.H(CertificateEncoder.vF(value),this.GetStringTag(oid));
                attribute.XX();
                Asn1Reader result=attribute;
                return result;}
            
            private string ResolveOid(string key)
            {
                string oid=(string)BufferCopier.Y(this.attributeOids,key);
                string result;
                bool unknown=oid==null;
                if(unknown)
                {
                    oid=key;
                }
                result=oid;
                return result;}
            
            /// <summary>
            /// Chooses the DER string type: 19 (PrintableString) for the OIDs mapped from C,
            /// SERIALNUMBER and UNSTRUCTUREDADDRESS; 22 (IA5String) for those of E, DC and
            /// UNSTRUCTUREDNAME and for 0.9.2342.19200300.100.1.3; and 12 (UTF8String) for
            /// everything else. Matching is on the exact dotted string, which is why keys pass
            /// through ResolveOid first.
            /// </summary>
            private int GetStringTag(string oid)
            {
                int tag;
                bool matches=oid.Equals("2.5.4.6") || oid.Equals("2.5.4.5") || oid.Equals("1.2.840.113549.1.9.8");
                if(matches)
                {
                    tag=19;
                }
                else
                {
                    matches=oid.Equals("1.2.840.113549.1.9.1") || oid.Equals("0.9.2342.19200300.100.1.2.25") || oid.Equals("0.9.2342.19200300.100.1.3") || oid.Equals("1.2.840.113549.1.9.2");
                    if(matches)
                    {
                        tag=22;
                    }
                    else
                    {
                        tag=12;
                    }
                }
                return tag;}
            
            /// <summary>
            /// Rebuilds the table on every call. Lookups go through the Hashtable's default key
            /// comparison, which is case-sensitive, so a lower-case key such as cn is not found and
            /// ResolveOid passes it through unchanged.
            /// </summary>
            private void InitializeOids()
            {
                this.attributeOids=new Hashtable();
                BufferCopier.p(this.attributeOids,"E","1.2.840.113549.1.9.1");
                BufferCopier.p(this.attributeOids,"DC","0.9.2342.19200300.100.1.2.25");
                BufferCopier.p(this.attributeOids,"CN","2.5.4.3");
                BufferCopier.p(this.attributeOids,"C","2.5.4.6");
                BufferCopier.p(this.attributeOids,"L","2.5.4.7");
                BufferCopier.p(this.attributeOids,"S","2.5.4.8");
                BufferCopier.p(this.attributeOids,"STREET","2.5.4.9");
                BufferCopier.p(this.attributeOids,"O","2.5.4.10");
                BufferCopier.p(this.attributeOids,"OU","2.5.4.11");
                BufferCopier.p(this.attributeOids,"T","2.5.4.12");
                BufferCopier.p(this.attributeOids,"PostalCode","2.5.4.17");
                BufferCopier.p(this.attributeOids,"SERIALNUMBER","2.5.4.5");
                BufferCopier.p(this.attributeOids,"UNSTRUCTUREDNAME","1.2.840.113549.1.9.2");
                BufferCopier.p(this.attributeOids,"UNSTRUCTUREDADDRESS","1.2.840.113549.1.9.8");
            }}
        /// <summary>
        /// Handshake role. It is set by the constructor, copied into each SslContext by
        /// CreateContext, and decides which random field CreateContext fills.
        /// </summary>
        private bool isClient=true;
        private object writeLock=new object();
        private object readLock=new object();
        /// <summary>
        /// Bytes from earlier WriteRecords calls that did not yet form a whole record. They are
        /// prepended to the next input and then replaced or cleared by SavePendingInput.
        /// </summary>
        private byte[] pendingInput=null;
        /// <summary>
        /// Context whose read (tormenex) and write (bcm) cipher states protect current traffic. It
        /// is null until the first ChangeCipherSpec; while it is null or not encrypting, records go
        /// out and come in as plaintext.
        /// </summary>
        private SslContext activeContext=null;
        /// <summary>
        /// Context being negotiated by the current handshake. CreateContext builds it from
        /// SendClientHello, ProcessClientHello or ProcessSsl2ClientHello, and it becomes
        /// activeContext at ChangeCipherSpec.
        /// </summary>
        private SslContext pendingContext=null;
        /// <summary>
        /// Handshake position. The values used are: 0 after ClientHello is sent, 1 after
        /// ServerHello, 2 for a server awaiting ClientHello, 3 after CertificateRequest, 4 after a
        /// client Certificate, 8 once keys are exchanged and Finished is awaited, 10 established,
        /// and 20 closed.
        /// </summary>
        private int state=0;
        /// <summary>
        /// Transcript of handshake messages that CertificateVerify and Finished hash. Every
        /// ClientHello resets it, and CompleteHandshake sets it to null.
        /// </summary>
        private SshBlobReader handshakeMessages=null;
        private bool requestClientCertificate=false;
        private Certificate localCertificate=null;
        private SessionInfo sessionInfo=null;
        /// <summary>
        /// When true, CreateContext reuses a cached session only if the session's host matches
        /// targetHost.
        /// </summary>
        private bool verifySessionHost=true;
        private bool connectionClosed=false;
        /// <summary>
        /// True while the current handshake reuses a cached session. ProcessHandshakeMessage reads
        /// it to decide which side answers the peer's Finished.
        /// </summary>
        private bool resumingSession=false;
        /// <summary>
        /// Server-side session cache hooks: FindSession looks up a client's session id and
        /// StoreSession saves a new session.
        /// </summary>
        private CertificateSelector sessionCallback=null;
        /// <summary>
        /// Bit mask read in pairs of bits by the Supports methods (48, 192, 768, 3072). The default
        /// 65535 sets all of them.
        /// </summary>
        private int securityProtocols=65535;
        private string targetHost=null;
        /// <summary>
        /// When non-null, WriteOutput appends here instead of writing, so a whole flight of
        /// handshake messages leaves in one stream write at FlushBatch.
        /// </summary>
        private SshBlobReader outputBatch=null;
        private string cipherFilter="*";
        /// <summary>
        /// Decrypted application data the stream has not accepted yet. It is kept in order ahead of
        /// any newer data.
        /// </summary>
        private byte[] pendingPlaintext=null;
        /// <summary>
        /// Start of a handshake message that ran past the end of its record. ProcessRecord joins it
        /// with the next record's payload.
        /// </summary>
        private byte[] partialHandshake=null;
        private int flags=0;
        private bool renegotiationAllowed=true;
        /// <summary>
        /// Comma list of hash-signature pairs. It feeds the TLS 1.2 signature_algorithms extension
        /// and the check of the server certificate's signature algorithm.
        /// </summary>
        private string hashAlgorithms="sha1-rsa,sha1-dsa,sha224-rsa,sha224-dsa,sha256-rsa,sha256-dsa,sha384-rsa,sha384-dsa,sha512-rsa,sha512-dsa";
        private bool allowWeakKeys=false;
        /// <summary>
        /// Size passed to DiffieHellmanParams.R when a server generates its DH parameters.
        /// </summary>
        private int dhKeySize=1024;
        private static long DefaultByteLimit=1073741824L;
        private long bytesProcessed=0L;
        private long byteLimit=DefaultByteLimit;
        /// <summary>
        /// Error last handed to a ProxyClientSocket sink by NotifyHandshakeComplete; null after a
        /// clean completion.
        /// </summary>
        protected internal RfcException2 lastException=null;
        private IBufferStream stream=null;
        /// <summary>
        /// Optional receiver of log text and certificate decisions. Error reports are also sent
        /// when it is an EmptyBuffers, and handshake completion when it is a ProxyClientSocket.
        /// </summary>
        private IFileReader eventSink=null;
        /// <summary>
        /// flags is kept for VerifyPeerCertificate, where its top bit turns off the server name
        /// check.
        /// </summary>
        public SslRecordProtocol(bool isClient,int flags)
        {
            this.isClient=isClient;
            this.flags=flags;
        }
        
        public void SetLocalCertificate(Certificate certificate)
        {
            this.localCertificate=certificate;
        }
        
        /// <summary>
        /// On a server, this makes SendServerHandshake send CertificateRequest and makes
        /// ProcessCertificate insist on a client certificate. It is also passed to CipherSuite.y
        /// when a suite is chosen.
        /// </summary>
        public void SetRequestClientCertificate(bool value)
        {
            this.requestClientCertificate=value;
        }
        
        /// <summary>
        /// On a client, this holds the session saved at ChangeCipherSpec, which can be handed to a
        /// later connection through SetSessionInfo.
        /// </summary>
        public object GetSessionInfo()
        {
            object session=this.sessionInfo;
            return session;}
        
        /// <summary>
        /// Any argument that is not a SessionInfo, including null, is ignored and leaves the
        /// current value in place.
        /// </summary>
        public void SetSessionInfo(object session)
        {
            bool notSession=!(session is SessionInfo);
            if(!notSession)
            {
                this.sessionInfo=(SessionInfo)session;
            }
        }
        
        public void SetSessionCallback(CertificateSelector callback)
        {
            this.sessionCallback=callback;
        }
        
        public void SetSecurityProtocols(int protocols)
        {
            this.securityProtocols=protocols;
        }
        
        /// <summary>
        /// Besides signature_algorithms, this list is consulted by VerifyPeerCertificate, and
        /// CertificateEncoder.vO on it decides whether that extension and check apply at all.
        /// </summary>
        public void SetHashAlgorithms(string algorithms)
        {
            this.hashAlgorithms=algorithms;
        }
        
        /// <summary>
        /// Passed to cipher suite selection. It also lets ProcessDhServerKeyExchange accept DH
        /// primes shorter than 1024 bits.
        /// </summary>
        public void SetAllowWeakKeys(bool value)
        {
            this.allowWeakKeys=value;
        }
        
        public void SetDhKeySize(int size)
        {
            this.dhKeySize=size;
        }
        
        /// <summary>
        /// Either of the two bits enables a version, e.g. protocols 16 or 32 both enable SSL 3.0.
        /// GetHighestProtocol, NegotiateProtocol, IsProtocolEnabled and StartClientHandshake all
        /// build on these four checks.
        /// </summary>
        public bool SupportsSsl3()
        {
            bool supported=(this.securityProtocols&48)!=0;
            return supported;}
        
        public bool SupportsTls10()
        {
            bool supported=(this.securityProtocols&192)!=0;
            return supported;}
        
        public bool SupportsTls11()
        {
            bool supported=(this.securityProtocols&768)!=0;
            return supported;}
        
        public bool SupportsTls12()
        {
            bool supported=(this.securityProtocols&3072)!=0;
            return supported;}
        
        public void SetTargetHost(string host)
        {
            this.targetHost=host;
        }
        
        /// <summary>
        /// Null or empty becomes "*". The value is upper-cased so CipherSuite matching always sees
        /// one case.
        /// </summary>
        public void SetCipherFilter(string filter)
        {
            bool hasValue=filter!=null && filter.Length!=0;
            if(!hasValue)
            {
                filter="*";
            }
            this.cipherFilter=filter.ToUpper();
        }
        
        /// <summary>
        /// Read by CreateContext when it decides whether a cached session may be reused for
        /// targetHost.
        /// </summary>
        public void SetVerifySessionHost(bool value)
        {
            this.verifySessionHost=value;
        }
        
        public bool IsConnectionClosed()
        {
            bool closed=this.connectionClosed;
            return closed;}
        
        public void SetConnectionClosed(bool value)
        {
            this.connectionClosed=value;
        }
        
        /// <summary>
        /// Consulted when a HelloRequest or a ClientHello arrives on an established connection.
        /// </summary>
        public void SetRenegotiationAllowed(bool value)
        {
            this.renegotiationAllowed=value;
        }
        
        public bool IsRenegotiationAllowed()
        {
            bool allowed=this.renegotiationAllowed;
            return allowed;}
        
        /// <summary>
        /// True in every state except 10 and 20, so a closed connection does not block writers
        /// waiting for the handshake.
        /// </summary>
        public bool IsHandshaking()
        {
            bool handshaking=!(this.state==10 ||this.state==20);
            return handshaking;}
        
        public object GetNullState()
        {
            object result=null;
            return result;}
        
        /// <summary>
        /// Clears both contexts so nothing from a previous connection is reused. A client sends its
        /// hello at once, while a server only enters state 2 and waits for ProcessClientHello. Any
        /// failure is reported through HandleException before being rethrown wrapped in
        /// RfcException2.
        /// </summary>
        public void BeginHandshake(IBufferStream stream)
        {
            this.stream=stream;
            try
            {
                this.activeContext=this.pendingContext=null;
                bool isServer=!(this.isClient);
                if(!isServer)
                {
                    this.StartClientHandshake();
                }
                else
                {
                    this.state=2;
                }
            }
            catch(Exception ex)
            {
                this.HandleException(ex);
                throw new RfcException2(ex);
            }
        }
        
        /// <summary>
        /// The first call sends a warning-level alert with description 0, which ProcessAlert treats
        /// as close notify. Any error from sending it is ignored, and the connection is marked
        /// closed. A call on an already closed connection only drops the stream reference.
        /// </summary>
        public void Close()
        {
            bool closed=this.state==20;
            if(!closed)
            {
                try
                {
                    this.SendAlert(1,0);
                }
                catch(Exception)
                {}
                this.state=20;
            }
            else
            {
                this.stream=null;
            }
        }
        
        public bool HasPendingPlaintext()
        {
            bool pending=!(this.pendingPlaintext==null);
            return pending;}
        
        /// <summary>
        /// Copies as much of pendingPlaintext as fits within both count and the buffer space after
        /// offset, and keeps the rest queued. With 10 bytes queued, a 100-byte buffer, offset 96
        /// and count 8, count becomes 4, four bytes are copied and six remain. Callers check
        /// HasPendingPlaintext first, because the queue is read here without a null check.
        /// </summary>
        public int ReadPendingPlaintext(byte[] buffer,int offset,int count)
        {
            count=Math.Min(buffer.Length-offset,count);
            count=Math.Min(this.pendingPlaintext.Length,count);
            ArrayHelper.G(this.pendingPlaintext,0,buffer,offset,count);
            int result;
            bool consumed=count>=this.pendingPlaintext.Length;
            if(!consumed)
            {
                this.pendingPlaintext=CertificateEncoder.P(this.pendingPlaintext,count,this.pendingPlaintext.Length-count);
            }
            else
            {
                this.pendingPlaintext=null;
            }
            result=count;
            return result;}
        
        /// <summary>
        /// Entry point for bytes received from the network. The leftover partial record and the new
        /// bytes are joined into one buffer while readLock is held, then parsed outside the lock,
        /// and ProcessInput stores any new incomplete tail back in pendingInput. Zero-length input
        /// returns at once.
        /// </summary>
        public void WriteRecords(byte[] buffer,int offset,int count)
        {
            bool flag=count==0;
            if(flag)
            {
                return;
            }
            Exception error=null;
            SshBlobReader input=null;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.readLock, ref lockTaken);
                int pendingLength=this.pendingInput!=null ? this.pendingInput.Length : 0;
                input=new SshBlobReader(pendingLength+count);
                flag=pendingLength>0;
                if(flag)
                {
                    input.f(this.pendingInput);
                }
                input.Y(buffer,offset,count);
            }
            finally
            {
                flag=lockTaken;
                if (flag)
                {
                    System.Threading.Monitor.Exit(this.readLock);
                }
            }
            // Failures are reported once through HandleException and rethrown as RfcException2,
            // reusing the original exception when it already is one.
            try
            {
                this.ProcessInput(input);
            }
            catch(Exception ex)
            {
                error=ex;
            }
            flag=error!=null;
            if(flag)
            {
                this.HandleException(error);
                flag=error is RfcException2;
                if(flag)
                {
                    throw (RfcException2)error;
                }
                throw new RfcException2(error);
            }
            // If this input closed the connection, for example through a close notify alert, the
            // stream is told so with SetFlushed(true).
            flag=this.state==20 && this.stream!=null;
            if(flag)
            {
                this.stream.SetFlushed(true);
            }
        }
        
        /// <summary>
        /// Serializes outgoing application data on writeLock. After close, the bytes bypass record
        /// protection and go straight to the stream through CopyBuffer. Otherwise the call loops on
        /// WaitForHandshake until the handshake is done and then sends the data as protected
        /// records.
        /// </summary>
        public void WriteApplicationData(byte[] buffer,int offset,int count,int mode)
        {
            bool lockTaken = false;
            bool flag;
            try
            {
                System.Threading.Monitor.Enter(this.writeLock, ref lockTaken);
                flag=this.state==20 && this.stream!=null;
                if(flag)
                {
                    this.stream.CopyBuffer(buffer,offset,count,mode,count);
                    return;
                }
                while(this.IsHandshaking())
                {
                    this.WaitForHandshake();
                }
                try
                {
                    this.WriteApplicationRecords(buffer,offset,count,mode);
                }
                catch(Exception ex)
                {
                    this.HandleException(ex);
                    flag=ex is RfcException2;
                    if(flag)
                    {
                        throw;
                    }
                    throw new RfcException2(ex);
                }
            }
            finally
            {
                flag=lockTaken;
                if (flag)
                {
                    System.Threading.Monitor.Exit(this.writeLock);
                }
            }
        }
        
        public void SetEventSink(IFileReader sink)
        {
            this.eventSink=sink;
        }
        
        /// <summary>
        /// Uses CryptoUtilities.X when the active context, or failing that the pending one, has d()
        /// true and both H() and l() false. Otherwise it uses CryptoUtilities.P.
        /// </summary>
        private HashAlgorithm CreateHashAlgorithm(string name)
        {
            bool useFirst=this.activeContext!=null && this.activeContext.d() && !this.activeContext.H() && !this.activeContext.l();
            HashAlgorithm algorithm;
            bool flag=useFirst;
            if(!flag)
            {
                useFirst=this.pendingContext!=null && this.pendingContext.d() && !this.pendingContext.H() && !this.pendingContext.l();
            }
            flag=!useFirst;
            if(!flag)
            {
                algorithm=CryptoUtilities.X(name);
            }
            else
            {
                algorithm=CryptoUtilities.P(name);
            }
            return algorithm;}
        
        /// <summary>
        /// Sends an error to the stream and, when the sink is an EmptyBuffers, to its h callback.
        /// Unlike HandleException it does not end the handshake.
        /// </summary>
        private void ReportError(int code,string message)
        {
            bool flag=this.stream==null;
            if(!flag)
            {
                this.stream.WriteError(new RfcException2(code,message));
            }
            flag=this.eventSink==null;
            if(!flag)
            {
                EmptyBuffers target=(object)this.eventSink as EmptyBuffers;
                flag=target==null;
                if(!flag)
                {
                    target.h(code,message);
                }
            }
        }
        
        /// <summary>
        /// Normalizes any exception to RfcException2 and reports it to the stream and the sink.
        /// Unless the connection is established (state 10), it then calls NotifyHandshakeComplete
        /// with that error; this also applies in the closed state 20.
        /// </summary>
        private void HandleException(Exception exception)
        {
            bool flag=!(exception is RfcException2);
            RfcException2 error;
            if(!flag)
            {
                error=(RfcException2)exception;
            }
            else
            {
                error=new RfcException2(exception);
            }
            flag=this.stream==null;
            if(!flag)
            {
                this.stream.WriteError(error);
            }
            flag=this.eventSink==null;
            if(!flag)
            {
                EmptyBuffers target=(object)this.eventSink as EmptyBuffers;
                flag=target==null;
                if(!flag)
                {
                    target.h(error.N(),exception.Message);
                }
            }
            flag=this.state==10;
            if(!flag)
            {
                this.NotifyHandshakeComplete(error);
            }
        }
        
        private void Log(string message)
        {
            bool flag=this.eventSink==null;
            if(!flag)
            {
                this.eventSink.ReadText(message);
            }
        }
        
        /// <summary>
        /// Without a sink, the certificate is accepted only when status equals TlsConstants.A. With
        /// a sink, accept[0] starts at that same result and the sink's ReadFlags may change it. For
        /// any other status the message is prefixed with the status, formatted by
        /// CertificateEncoder.vi, in square brackets.
        /// </summary>
        private bool ConfirmCertificate(byte[] encoded,Certificate certificate,uint status,string message)
        {
            bool[] accept;
            bool result;
            bool flag=this.eventSink==null;
            if(!flag)
            {
                bool[] values=new bool[]
                {
                    status==TlsConstants.A
                };
                accept=values;
                flag=status==TlsConstants.A;
                if(!flag)
                {
                    message="["+CertificateEncoder.vi((int)status)+"] "+message;
                }
                this.eventSink.ReadFlags(encoded,certificate.dX(),certificate.dV(),message,accept);
                result=accept[0];
            }
            else
            {
                result=status==TlsConstants.A;
            }
            return result;}
        
        /// <summary>
        /// A null error signals success, as CompleteHandshake passes, and a non-null error signals
        /// failure. The stream is flushed in both cases.
        /// </summary>
        private void NotifyHandshakeComplete(RfcException2 error)
        {
            bool flag=this.eventSink==null;
            if(!flag)
            {
                ProxyClientSocket socket=(object)this.eventSink as ProxyClientSocket;
                flag=socket==null;
                if(!flag)
                {
                    this.lastException=error;
                    socket.OnSslHandshakeComplete(error);
                }
            }
            flag=this.stream==null;
            if(!flag)
            {
                this.stream.Flush();
            }
        }
        
        /// <summary>
        /// Called in loops that repeat while IsHandshaking is true. The only action here is closing
        /// the stream, and only when an event sink is set; no state is changed.
        /// </summary>
        private void WaitForHandshake()
        {
            bool flag=this.eventSink==null;
            if(!flag)
            {
                this.stream.Close();
            }
        }
        
        /// <summary>
        /// 16384 is the starting capacity of the batch buffer.
        /// </summary>
        private void BeginBatch()
        {
            this.outputBatch=new SshBlobReader(16384);
        }
        
        /// <summary>
        /// The field is cleared before WriteOutput so the batch goes to the stream instead of being
        /// appended to itself. Callers invoke this from finally blocks, so messages already queued
        /// are still written if a later step throws.
        /// </summary>
        private void FlushBatch()
        {
            SshBlobReader batch=this.outputBatch;
            this.outputBatch=null;
            this.WriteOutput(batch);
        }
        
        /// <summary>
        /// Splits data into records of at most 16384 bytes; 40000 bytes become 16384, 16384 and
        /// 7232. Each chunk is sent with content type 23 and the active context's version. Mode 2
        /// also hands a copy of each chunk to stream.WriteBuffer, and mode 3 calls
        /// WriteBuffer(null) once per chunk.
        /// </summary>
        private void WriteApplicationRecords(byte[] buffer,int offset,int count,int mode)
        {
            int remaining=count;
            while(remaining>0)
            {
                int chunk=Math.Min(16384,remaining);
                while(this.IsHandshaking())
                {
                    this.WaitForHandshake();
                }
                this.SendRecordData((byte)23,this.activeContext.bcf,buffer,offset,chunk);
                bool flag=mode==2 && this.stream!=null;
                if(flag)
                {
                    byte[] copy=CertificateEncoder.P(buffer,offset,chunk);
                    this.stream.WriteBuffer(copy);
                }
                else
                {
                    flag=mode==3 && this.stream!=null;
                    if(flag)
                    {
                        this.stream.WriteBuffer(null);
                    }
                }
                offset+=chunk;
                remaining-=chunk;
            }
        }
        
        private void SendRecord(byte contentType,short version,SshBlobReader payload)
        {
            this.SendRecordData(contentType,version,payload.M(),0,payload.w());
        }
        
        /// <summary>
        /// Builds a plaintext record of type, version, two-byte length and payload. If the active
        /// write side is encrypting (u()), the record is rewound with B() so EncryptAndSend can
        /// parse its header back out; otherwise it is written as is.
        /// </summary>
        private void SendRecordData(byte contentType,short version,byte[] buffer,int offset,int count)
        {
            SshBlobReader record=this.CreateRecordHeader(contentType,version);
            record.g(count);
            record.Y(buffer,offset,count);
            bool plain=this.activeContext==null || !this.activeContext.u();
            if(!plain)
            {
                record.B();
                this.EncryptAndSend(record);
            }
            else
            {
                this.WriteOutput(record);
            }
        }
        
        /// <summary>
        /// Patches the 3-byte body length, appends the whole message to the transcript before
        /// sending it, and sends it at the pending context's version. Every outgoing handshake
        /// message must pass through here, so that the Finished and CertificateVerify hashes
        /// include it.
        /// </summary>
        private void SendHandshakeMessage(SshBlobReader message)
        {
            this.SetHandshakeLength(message);
            this.handshakeMessages.f(message.M());
            this.SendRecord((byte)22,this.pendingContext.bcf,message);
        }
        
        /// <summary>
        /// The body length excludes the 4-byte header (type plus 3-byte length) and is written at
        /// offset 1, over the zero placeholder from CreateHandshakeMessage. A 40-byte message gets
        /// length 36.
        /// </summary>
        private void SetHandshakeLength(SshBlobReader message)
        {
            int length=message.w()-4;
            message.D(1,length);
        }
        
        /// <summary>
        /// Turns a plaintext record into a protected one. The optional explicit IV, the payload, a
        /// MAC over the payload and the block padding are encrypted together by the write cipher
        /// bcm.v. The MAC uses the write sequence number bcm.j() and the record's own content type.
        /// </summary>
        private void EncryptAndSend(SshBlobReader record)
        {
            byte contentType=record.a();
            short version=record.c();
            int length=record.c();
            SshBlobReader plain=new SshBlobReader();
            int blockSize=this.activeContext.bcm.v.H();
            // An explicit random IV of one block is prepended only for block ciphers (v.l()
            // false), and only when activeContext.j() is true.
            bool flag=this.activeContext.bcm.v.l() || !this.activeContext.j();
            if(!flag)
            {
                byte[] iv=CryptoUtilities.I(blockSize);
                plain.f(iv);
            }
            byte[] payload=record.ny(length);
            plain.f(payload);
            long sequence=this.activeContext.bcm.j();
            this.AppendMac(payload,plain,sequence,contentType);
            flag=this.activeContext.bcm.v.l();
            if(!flag)
            {
                // Padding makes payload, pad bytes and the pad-length byte a multiple of the block
                // size. With block size 16 and 37 bytes so far, (37+1)%16 is 6, so 10 pad bytes of
                // value 10 plus a length byte 10 give 48. With 47 bytes, (47+1)%16 is 0, padding
                // becomes 0, and only the single length byte 0 is added, again giving 48.
                int size=plain.w();
                int padding=blockSize-(size+1)%blockSize;
                flag=padding==blockSize;
                if(flag)
                {
                    padding=0;
                }
                for(int index=0;index<padding;index++)
                {
                    plain.M(padding);
                }
                plain.M(padding);
            }
            byte[] encrypted=this.activeContext.bcm.v.H(plain.I());
            SshBlobReader output=this.CreateRecordHeader(contentType,version);
            output.g(encrypted.Length);
            output.f(encrypted);
            this.WriteOutput(output);
        }
        
        /// <summary>
        /// Only the first data.w() bytes of the builder's buffer are sent. Output is dropped when
        /// there is neither a batch nor a stream.
        /// </summary>
        private void WriteOutput(SshBlobReader data)
        {
            byte[] buffer=data.M();
            int length=data.w();
            bool batching=!(this.outputBatch==null);
            if(!batching)
            {
                bool noStream=this.stream==null;
                if(!noStream)
                {
                    this.stream.CopyBuffer(buffer,0,length,1,length);
                }
            }
            else
            {
                this.outputBatch.Y(buffer,0,length);
            }
        }
        
        /// <summary>
        /// Writes type and version only; SendRecordData adds the length.
        /// </summary>
        private SshBlobReader CreateRecordHeader(byte contentType,short version)
        {
            SshBlobReader record=new SshBlobReader();
            record.a(contentType);
            record.j(version);
            SshBlobReader result=record;
            return result;}
        
        /// <summary>
        /// Writes the type byte and a zero length placeholder that SetHandshakeLength later
        /// overwrites at offset 1.
        /// </summary>
        private SshBlobReader CreateHandshakeMessage(byte messageType)
        {
            SshBlobReader message=new SshBlobReader();
            message.a(messageType);
            message.B(0);
            SshBlobReader result=message;
            return result;}
        
        /// <summary>
        /// Dispatches one complete record by content type. Once the connection is closed (state
        /// 20), the record bytes, header included, are passed to the stream without decryption.
        /// </summary>
        private void ProcessRecord(SshBlobReader record)
        {
            SshBlobReader data=record;
            bool flag=!(this.state==20);
            if(!flag)
            {
                this.DeliverPlaintext(data.M(),0,data.w());
            }
            else
            {
                // Decryption comes first, so everything below sees a plaintext record with a
                // 5-byte header.
                flag=this.activeContext==null || !this.activeContext.I();
                if(!flag)
                {
                    data=this.DecryptRecord(data);
                }
                byte contentType=0;
                // This is only a default: in the normal branch it is replaced by the record's own
                // version, and none of the cases below reads it.
                int version=this.activeContext!=null ? this.activeContext.bcf : this.pendingContext!=null ? this.pendingContext.bcf : this.GetHighestProtocol();
                int length=0;
                // When a handshake message was split across records, the new record's payload
                // (after its 5-byte header) is appended to the saved fragment. The result is
                // parsed as a headerless handshake stream whose length is the whole combined
                // array.
                flag=this.partialHandshake==null;
                if(!flag)
                {
                    byte[] combined=TlsConstants.g(this.partialHandshake,data.I(5));
                    data=new SshBlobReader(combined);
                    contentType=22;
                    length=combined.Length;
                    this.partialHandshake=null;
                }
                else
                {
                    contentType=data.a();
                    version=data.c();
                    length=data.c();
                }
                switch(contentType)
                {
                    case 22:
                        this.ProcessHandshakeRecord(data,length);
                        break;
                    case 21:
                        this.ProcessAlert(data);
                        break;
                    case 20:
                        this.ProcessChangeCipherSpec();
                        break;
                    case 23:
                        this.ProcessApplicationData(data,length);
                        break;
                    default:
                        // An unknown type is accepted only by a server still waiting for a
                        // ClientHello. The original unparsed record is then read as an SSL
                        // 2.0-format hello.
                        flag=!(this.state==2);
                        if(!flag)
                        {
                            this.ProcessSsl2Record(record);
                        }
                        else
                        {
                            throw new RfcException2(278,"SSL data packet with unknown Content Type"
                                );
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// An SSL 2.0 header is two bytes with the top bit set, and masking with 32767 keeps the
        /// 15-bit length. Only message type 1 is accepted. The transcript starts fresh and receives
        /// the message from offset 2, i.e. without the header, before it is parsed.
        /// </summary>
        private void ProcessSsl2Record(SshBlobReader record)
        {
            record.B();
            int length=record.c()&32767;
            byte messageType=record.a();
            if(messageType!=1)
            {
                throw new RfcException2(278,"SSL 2.0 not supported"
                    );
            }
            this.handshakeMessages=new SshBlobReader();
            this.AppendHandshakeHash(messageType,record,2,length);
            this.ProcessSsl2ClientHello(record);
        }
        
        /// <summary>
        /// Type 0 messages are never added to the transcript. Every other type is copied from the
        /// message's own buffer.
        /// </summary>
        private void AppendHandshakeHash(byte messageType,SshBlobReader data,int offset,int length)
        {
            bool skip=messageType==0;
            if(skip)
            {
                return;
            }
            this.handshakeMessages.Y(data.M(),offset,length);
        }
        
        /// <summary>
        /// Decrypts the record body with the read cipher and strips the explicit IV, padding and
        /// MAC. It returns a new record with the same type and version and the plaintext length.
        /// Every failure sends an alert with level 2 and description 20, then throws.
        /// </summary>
        private SshBlobReader DecryptRecord(SshBlobReader record)
        {
            SshBlobReader result=new SshBlobReader();
            byte contentType=record.a();
            result.a(contentType);
            short version=record.c();
            result.j(version);
            int length=record.c();
            byte[] encrypted=record.ny(length);
            byte[] plain=this.activeContext.tormenex.v.a(encrypted);
            int plainLength=plain.Length;
            int padding=0;
            int start=0;
            bool streamCipher=this.activeContext.tormenex.v.l();
            bool flag=streamCipher;
            if(!flag)
            {
                // For block ciphers, the first block is an explicit IV to skip when
                // activeContext.j() is true.
                flag=!this.activeContext.j();
                if(!flag)
                {
                    start +=this.activeContext.tormenex.v.H();
                }
            }
            int macLength=this.activeContext.tormenex.v.u();
            // The body must hold at least the IV, the MAC and, for block ciphers, the pad-length
            // byte. Shorter input is rejected before any indexing from the end.
            flag=plainLength<start+macLength+(streamCipher ? 0 : 1);
            if(flag)
            {
                this.SendAlert(2,20);
                throw new RfcException2(286,"Invalid MAC found in encrypted packet"
                    );
            }
            bool paddingValid=true;
            // The last byte gives the pad length, which must leave room for itself, the IV and the
            // MAC. If it does not, padding is treated as zero so the MAC is still computed over a
            // defined span, and the error is raised only after the MAC comparison. With 48 bytes,
            // a 16-byte IV, a 20-byte MAC and pad byte 7, the check is 8 <= 12, and the data is
            // bytes 16 to 20, four bytes.
            if(!streamCipher)
            {
                padding=(int)plain[plainLength-1];
                flag=padding+1<=plainLength-start-macLength;
                if(!flag)
                {
                    paddingValid=false;
                    padding=0;
                }
            }
            int dataEnd=plainLength-macLength-(streamCipher ? 0 : padding+1);
            long sequence=this.activeContext.tormenex.j();
            byte[] mac=this.ComputeMac(this.activeContext.tormenex,plain,start,dataEnd-start,sequence,contentType);
            flag=streamCipher;
            // When activeContext.d() is true, every pad byte must equal the pad length.
            // Differences are ORed together across all pad bytes instead of stopping at the first
            // mismatch.
            if(!flag)
            {
                flag=!this.activeContext.d();
                if(!flag)
                {
                    int paddingDifference=0;
                    for(int index=plainLength-2;index>plainLength-1-padding;index--)
                    {
                        paddingDifference|=(int)plain[index]^padding;
                    }
                    paddingValid=paddingValid && paddingDifference==0;
                }
            }
            // The MAC is compared by ORing the XOR of each byte pair, so the loop always runs
            // macLength times whatever the contents.
            int macDifference=0;
            for(int index=0;index<macLength;index++)
            {
                macDifference|=plain[dataEnd+index]^mac[index];
            }
            flag=paddingValid;
            if(!flag)
            {
                this.SendAlert(2,20);
                throw new RfcException2(286,"Invalid padding found in encrypted packet"
                    );
            }
            flag=macDifference==0;
            if(!flag)
            {
                this.SendAlert(2,20);
                throw new RfcException2(286,"Invalid MAC found in encrypted packet"
                    );
            }
            // The returned builder is rewound with B() so ProcessRecord reads its header from the
            // start.
            result.g(dataEnd-start);
            result.Y(plain,start,dataEnd-start);
            result.B();
            SshBlobReader decrypted=result;
            return decrypted;}
        
        /// <summary>
        /// Keeps the input from offset onward for the next WriteRecords call. When nothing is left,
        /// pendingInput becomes null, which is how a fully consumed input clears it.
        /// </summary>
        private void SavePendingInput(SshBlobReader input,int offset)
        {
            int remaining=input.w()-offset;
            bool empty=remaining==0;
            if(empty)
            {
                this.pendingInput=null;
            }
            else
            {
                this.pendingInput=input.I(offset);
            }
        }
        
        /// <summary>
        /// Returns the next whole record starting at offset, or null after saving the incomplete
        /// tail. Fewer than 5 bytes never form a record. A TLS record's length is read at offset+3
        /// and the record spans length+5 bytes, so a length of 256 needs 261 bytes.
        /// </summary>
        private SshBlobReader ExtractRecord(SshBlobReader input,int offset)
        {
            int remaining=input.w()-offset;
            bool flag=remaining>=5;
            SshBlobReader record;
            if(!flag)
            {
                this.SavePendingInput(input,offset);
                record=null;
            }
            else
            {
                byte contentType=input.w(offset);
                // A first byte that TlsConstants.q rejects is accepted only by a server, as an SSL
                // 2.0 hello spanning its 15-bit length plus the 2-byte header. A client throws
                // instead.
                flag=TlsConstants.q(contentType);
                if(!flag)
                {
                    flag=!this.isClient;
                    if(flag)
                    {
                        int length=input.t(0)&32767;
                        flag=remaining>=length+2;
                        if(!flag)
                        {
                            this.SavePendingInput(input,offset);
                            record=null;
                        }
                        else
                        {
                            record=new SshBlobReader(input.M(),offset,length+2);
                        }
                    }
                    else
                    {
                        throw new RfcException2(276,"Unrecognized SSL packet data received."
                            );
                    }
                }
                else
                {
                    int length=input.t(offset+3);
                    flag=remaining>=length+5;
                    if(!flag)
                    {
                        this.SavePendingInput(input,offset);
                        record=null;
                    }
                    else
                    {
                        int recordLength=length+5;
                        record=new SshBlobReader(input.M(),offset,recordLength);
                    }
                }
            }
            return record;}
        
        /// <summary>
        /// Processes every complete record in order, advancing offset by each record's size. The
        /// loop ends when ExtractRecord returns null, which it does only after storing the
        /// remainder.
        /// </summary>
        private void ProcessInput(SshBlobReader input)
        {
            int offset=0;
            bool more=true;
            while(more)
            {
                SshBlobReader record=this.ExtractRecord(input,offset);
                // A zero-length record also stops the loop.
                bool done=record==null || record.w()==0;
                if(!done)
                {
                    offset+=record.w();
                    this.ProcessRecord(record);
                }
                else
                {
                    more=false;
                }
            }
        }
        
        /// <summary>
        /// Hands decrypted data to the stream while keeping order with anything still queued. If
        /// queued data cannot all be delivered, the new bytes are appended behind it and are not
        /// offered yet. Otherwise the new bytes are offered, and whatever the stream refuses
        /// becomes the queue. With no stream the data is not kept.
        /// </summary>
        private void ProcessApplicationData(SshBlobReader data,int length)
        {
            bool noStream=this.stream==null;
            if(!noStream)
            {
                int delivered=0;
                // data.H() is the read position after the header fields, i.e. the first payload
                // byte.
                int offset=data.H();
                byte[] buffer=data.M();
                bool flag=this.pendingPlaintext!=null;
                if(flag)
                {
                    delivered=this.DeliverPlaintext(this.pendingPlaintext,0,this.pendingPlaintext.Length);
                    flag=delivered>=this.pendingPlaintext.Length;
                    if(!flag)
                    {
                        SshBlobReader combined=new SshBlobReader(this.pendingPlaintext.Length-delivered+length);
                        combined.Y(this.pendingPlaintext,delivered,this.pendingPlaintext.Length-delivered);
                        combined.Y(buffer,offset,length);
                        this.pendingPlaintext=combined.M();
                        return;
                    }
                }
                delivered=this.DeliverPlaintext(buffer,offset,length);
                flag=delivered>=length;
                if(!flag)
                {
                    this.pendingPlaintext=CertificateEncoder.P(buffer,offset+delivered,length-delivered);
                    }
                else
                {
                    this.pendingPlaintext=null;
                }
            }
        }
        
        /// <summary>
        /// Returns how many bytes the stream took; with no stream, everything counts as delivered.
        /// </summary>
        private int DeliverPlaintext(byte[] buffer,int offset,int count)
        {
            int delivered;
            bool noStream=this.stream==null;
            if(!noStream)
            {
                delivered=this.stream.ReadBuffer(buffer,offset,count);
            }
            else
            {
                delivered=count;
            }
            return delivered;}
        
        /// <summary>
        /// Offers the queue once more before close, keeping whatever is still refused.
        /// </summary>
        private void FlushPendingPlaintext()
        {
            bool nothing=this.stream==null || this.pendingPlaintext==null;
            if(!nothing)
            {
                int delivered=this.DeliverPlaintext(this.pendingPlaintext,0,this.pendingPlaintext.Length);
                bool flag=delivered>=this.pendingPlaintext.Length;
                if(!flag)
                {
                    this.pendingPlaintext=CertificateEncoder.P(this.pendingPlaintext,delivered,this.pendingPlaintext.Length-delivered);
                }
                else
                {
                    this.pendingPlaintext=null;
                }
            }
        }
        
        /// <summary>
        /// Description 0 is close notify: queued plaintext is offered first, a close alert is sent
        /// back unless the connection is already closed, and the state becomes 20. Any other alert
        /// at level 2 goes to HandleException, which reports it and ends the handshake without
        /// throwing. Alerts at other levels are only logged.
        /// </summary>
        private void ProcessAlert(SshBlobReader data)
        {
            byte level=data.a();
            byte description=data.a();
            string name=TlsConstants.e(description);
            bool flag=description==0;
            if(!flag)
            {
                flag=level==2;
                if(flag)
                {
                    this.HandleException(new RfcException2(286,"Received fatal alert: "+name));
                }
                else
                {
                    this.Log("Warning Alert: "+name)
                        ;
                }
            }
            else
            {
                this.FlushPendingPlaintext();
                this.Log("Received ALERT_CLOSE_NOTIFY, closing SSL connection")
                    ;
                flag=this.state==20;
                if(!flag)
                {
                    try
                    {
                        this.SendAlert(1,0);
                    }
                    catch(RfcException2)
                    {}
                }
                this.state=20;
            }
        }
        
        /// <summary>
        /// Switches only the read side: the pending read cipher state becomes active and q() is
        /// called on it, then activeContext.t takes the pending context's negotiated data. The
        /// write side switches separately in SendChangeCipherSpec. activeContext is set earlier on
        /// every path, by SendServerHandshake, by ProcessServerHello on resumption, or by the
        /// client's own SendChangeCipherSpec.
        /// </summary>
        private void ProcessChangeCipherSpec()
        {
            this.activeContext.tormenex=this.pendingContext.tormenex;
            this.activeContext.tormenex.q();
            this.Log("ChangeCipherSpec message received. Switching read context"
                );
            this.activeContext.t(this.pendingContext);
            this.activeContext.v();
        }
        
        /// <summary>
        /// A record may hold several handshake messages or only part of one. Each message is 4
        /// header bytes plus the 3-byte length read at start+1. A message that fills the rest
        /// exactly is handled in place, a shorter one is copied out and handled, and one running
        /// past the end is saved in partialHandshake. A 60-byte record with 40- and 20-byte
        /// messages handles both, while a 36-byte remainder claiming 40 bytes is saved.
        /// </summary>
        private void ProcessHandshakeRecord(SshBlobReader data,int length)
        {
            while(length>0)
            {
                int start=data.H();
                int messageLength=data.q(start+1);
                int total=messageLength+4;
                bool flag=total==length;
                if(!flag)
                {
                    flag=total<length;
                    if(!flag)
                    {
                        this.partialHandshake=data.I(start);
                        length=0;
                    }
                    else
                    {
                        SshBlobReader message=new SshBlobReader(data.ny(total));
                        this.ProcessHandshakeMessage(message);
                        this.partialHandshake=null;
                        length-=total;
                    }
                }
                else
                {
                    this.ProcessHandshakeMessage(data);
                    this.partialHandshake=null;
                    length-=total;
                }
            }
        }
        
        /// <summary>
        /// Dispatches by message type and keeps the transcript in step. Most messages are added
        /// before they are handled, and ClientHello first resets the transcript. CertificateVerify
        /// and Finished are handled before being added, because their checks hash only the messages
        /// that precede them. Type 0 is never added.
        /// </summary>
        private void ProcessHandshakeMessage(SshBlobReader data)
        {
            int start=data.H();
            byte messageType=data.a();
            int length=data.R();
            int total=length+4;
            switch(messageType)
            {
                case 1:
                    this.handshakeMessages=new SshBlobReader();
                    this.AppendHandshakeHash(messageType,data,start,total);
                    this.ProcessClientHello(data,length);
                    break;
                case 2:
                    this.AppendHandshakeHash(messageType,data,start,total);
                    this.ProcessServerHello(data,length);
                    break;
                case 11:
                    this.AppendHandshakeHash(messageType,data,start,total);
                    this.ProcessCertificate(data,length);
                    break;
                case 12:
                    this.AppendHandshakeHash(messageType,data,start,total);
                    this.ProcessServerKeyExchange(data,length);
                    break;
                case 13:
                    this.AppendHandshakeHash(messageType,data,start,total);
                    this.ProcessCertificateRequest(data,length);
                    break;
                case 15:
                    this.ProcessCertificateVerify(data,length);
                    this.AppendHandshakeHash(messageType,data,start,total);
                    break;
                case 14:
                    this.AppendHandshakeHash(messageType,data,start,total);
                    this.ProcessServerHelloDone(length);
                    break;
                // After the client's key exchange the server has the master secret and derives its
                // record keys at once.
                case 16:
                    this.AppendHandshakeHash(messageType,data,start,total);
                    this.ProcessClientKeyExchange(data,length);
                    this.DeriveKeys(this.pendingContext);
                    break;
                case 20:
                    this.ProcessFinished(data,length);
                    this.AppendHandshakeHash(messageType,data,start,total);
                    // The side that receives Finished first answers with its own ChangeCipherSpec
                    // and Finished: the client when resuming, the server in a full handshake. In
                    // the other cases this side already sent them, so the handshake simply
                    // completes.
                    bool respond=(this.isClient && this.resumingSession) || (!this.isClient && !this.resumingSession);
                    if(respond)
                    {
                        this.SendChangeCipherSpec();
                        this.SendFinished(this.pendingContext);
                    }
                    this.CompleteHandshake();
                    break;
                case 0:
                    this.ProcessHelloRequest(data,length);
                    break;
                default:
                    this.Log("Unexpected Handshake message: "+messageType);
                    break;
            }
        }
        
        /// <summary>
        /// Ignored unless the connection is established. If renegotiation is allowed, a fresh
        /// ClientHello restarts the handshake; otherwise a warning alert 100 is sent and the
        /// connection carries on.
        /// </summary>
        private void ProcessHelloRequest(SshBlobReader data,int length)
        {
            this.Log("HelloRequest message received; server wants to renegotiate connection"
                );
            bool flag=this.state==10;
            if(!flag)
            {
                return;
            }
            flag=!this.IsRenegotiationAllowed();
            if(!flag)
            {
                this.SendClientHello();
                return;
            }
            this.Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message."
                );
            this.SendAlert(1,100);
        }
        
        /// <summary>
        /// Server side. On an established connection with renegotiation disabled, a warning alert
        /// is sent and the hello is ignored. Otherwise only states 10 and 2 accept it.
        /// </summary>
        private void ProcessClientHello(SshBlobReader data,int length)
        {
            this.Log("ClientHello message received"
                );
            bool flag=this.state!=10 || this.IsRenegotiationAllowed();
            if(!flag)
            {
                this.Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message."
                    );
                this.SendAlert(1,100);
            }
            else
            {
                flag=this.state==10 || this.state==2;
                if(!flag)
                {
                    this.FailUnexpectedMessage("ClientHello");
                }
                this.pendingContext=this.CreateContext();
                // bcg keeps the version the client offered, which ProcessRsaClientKeyExchange
                // later checks in the pre-master secret; bcf holds the version actually chosen.
                short version=data.c();
                this.pendingContext.bcg=version;
                version=this.NegotiateProtocol(version);
                this.pendingContext.bcf=version;
                this.pendingContext.bcj=data.ny(32);
                // A session id the callback recognizes is echoed back for resumption. Any other
                // id, including an empty one, is replaced with a fresh 32-byte id.
                byte[] sessionId=data.ny(data.a());
                SessionInfo session=this.FindSession(sessionId);
                flag=session==null;
                if(flag)
                {
                    sessionId=this.GenerateSessionId();
                }
                // Suites are two bytes each, so a 6-byte list gives three suites.
                int suiteCount=data.c()/2;
                int[] suites=new int[suiteCount];
                for(int index=0;index<suiteCount;index++)
                {
                    suites[index]=data.c();
                }
                // CipherSuite.y chooses from the client's list using the local certificate, the
                // filter, the client-authentication setting and the weak-key policy. Null means no
                // match and leads to a fatal alert 40.
                CipherSuite suite=CipherSuite.y(suites,this.localCertificate,this.cipherFilter,this.requestClientCertificate,this.allowWeakKeys);
                flag=suite==null;
                if(flag)
                {
                    this.SendAlert(2,40);
                    throw new RfcException2(278,"Could not agree on a cipher suite"
                        );
                }
                this.Log("Choosing Cipher Suite "+suite);
                byte[] compressionMethods=data.ny(data.a());
                // Only compression method 0 is acceptable; a list without it fails with a fatal
                // alert 40.
                int compression=-1;
                for(int index=0;index<compressionMethods.Length;index++)
                {
                    flag=compressionMethods[index]==0;
                    if(flag)
                    {
                        compression=(int)compressionMethods[index];
                        break;
                    }
                }
                flag=compression==0;
                if(!flag)
                {
                    this.SendAlert(2,40);
                    throw new RfcException2(278,"Could not agree on a compression method"
                        );
                }
                // The read side (tormenex) gets the chosen suite and the write side (bcm) gets
                // suite.dE(); both get the same compression method.
                this.pendingContext.bch=sessionId;
                this.pendingContext.tormenex.q(suite);
                this.pendingContext.tormenex.H(compression);
                this.pendingContext.bcm.q(suite.dE());
                this.pendingContext.bcm.H(compression);
                this.pendingContext.v();
                this.SendServerHandshake(session);
            }
        }
        
        /// <summary>
        /// Handles an SSL 2.0-format hello from a client that supports version 768 or later; lower
        /// versions are refused. Cipher specs are three bytes each. The session id in the message
        /// is read but replaced by a new one, so such a hello never resumes a session.
        /// </summary>
        private void ProcessSsl2ClientHello(SshBlobReader data)
        {
            this.Log("ClientHello (SSL2) message received"
                );
            short version=data.c();
            bool flag=version>=768;
            if(!flag)
            {
                throw new RfcException2(278,"SSL2 not supported"
                    );
            }
            this.pendingContext=this.CreateContext();
            this.pendingContext.bcg=version;
            version=this.NegotiateProtocol(version);
            this.pendingContext.bcf=version;
            int suiteCount=data.c()/3;
            int sessionIdLength=data.c();
            int challengeLength=data.c();
            int[] suites=new int[suiteCount];
            for(int index=0;index<suiteCount;index++)
            {
                suites[index]=data.R();
            }
            CipherSuite suite=CipherSuite.y(suites,this.localCertificate,this.cipherFilter,this.requestClientCertificate,this.allowWeakKeys);
            flag=suite==null;
            if(flag)
            {
                this.SendAlert(2,40);
                throw new RfcException2(278,"Could not agree on a cipher suite"
                    );
            }
            this.Log("Choosing Cipher Suite "+suite);
            byte[] sessionId=data.ny(sessionIdLength);
            sessionId=this.GenerateSessionId();
            byte[] challenge=data.ny(challengeLength);
            // The challenge becomes the 32-byte client random. Lengths of 16 to 32 are accepted: a
            // shorter challenge is right-aligned after zero bytes, and a longer one keeps its last
            // 32 bytes. A 16-byte challenge fills bytes 16 to 31, matching what
            // SendSsl2ClientHello produces.
            flag=challengeLength<16;
            if(flag)
            {
                throw new RfcException2(278,"SSL2 ClientHello challenge too short"
                    );
            }
            if(challengeLength<32)
            {
                byte[] padded=new byte[32];
                ArrayHelper.G(challenge,0,padded,padded.Length-challengeLength,challengeLength);
                challenge=padded;
            }
            else
            {
                flag=challengeLength>32;
                if(flag)
                {
                    byte[] truncated=new byte[32];
                    ArrayHelper.G(challenge,challenge.Length-truncated.Length,truncated,0,truncated.Length);
                    challenge=truncated;
                }
            }
            this.pendingContext.bch=sessionId;
            this.pendingContext.bcj=challenge;
            this.pendingContext.tormenex.q(suite);
            this.pendingContext.bcm.q(suite);
            this.pendingContext.tormenex.H(0);
            this.pendingContext.bcm.H(0);
            this.pendingContext.v();
            this.SendServerHandshake(null);
        }
        
        /// <summary>
        /// Sends ServerHello, moves to state 8 and makes sure an active context exists for the
        /// later read switch. A new session sends Certificate, ServerKeyExchange, an optional
        /// CertificateRequest (which sets state 3 instead) and ServerHelloDone as one batch. A
        /// resumed session reuses the stored master secret, derives keys, and sends
        /// ChangeCipherSpec and Finished at once, so the client's Finished comes next.
        /// </summary>
        private void SendServerHandshake(SessionInfo session)
        {
            this.SendServerHello(this.pendingContext);
            this.state=8;
            bool flag=this.activeContext!=null;
            if(!flag)
            {
                this.activeContext=this.CreateContext();
            }
            flag=session!=null;
            if(!flag)
            {
                this.BeginBatch();
                try
                {
                    // No certificate is sent when none is set or when the suite's dn() is true;
                    // the same dn() also suppresses the certificate request.
                    flag=this.localCertificate==null || this.pendingContext.tormenex.v.dn();
                    if(!flag)
                    {
                        this.SendCertificate();
                    }
                    this.SendServerKeyExchange();
                    flag=!this.requestClientCertificate || this.pendingContext.tormenex.v.dn();
                    if(!flag)
                    {
                        this.SendCertificateRequest();
                    }
                    this.SendServerHelloDone();
                }
                finally
                {
                    this.FlushBatch();
                }
            }
            else
            {
                this.pendingContext.bci=session.w();
                this.resumingSession=true;
                this.DeriveKeys(this.pendingContext);
                this.SendChangeCipherSpec();
                this.SendFinished(this.pendingContext);
            }
        }
        
        /// <summary>
        /// Client side, valid only in state 0, and the chosen version must be enabled here. length
        /// is reduced field by field (version, 32-byte random, session id, suite and compression),
        /// so any remaining bytes are known to be extensions, which are skipped.
        /// </summary>
        private void ProcessServerHello(SshBlobReader data,int length)
        {
            this.Log("ServerHello message received"
                );
            bool flag=this.state==0;
            if(!flag)
            {
                this.FailUnexpectedMessage("ServerHello");
            }
            short version=data.c();
            flag=this.IsProtocolEnabled(version);
            if(!flag)
            {
                throw new RfcException2(276,"Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm."
                    );
            }
            length-=2;
            this.pendingContext.Y=data.ny(32);
            length-=32;
            byte[] sessionId=data.ny(data.a());
            length-=sessionId.Length+1;
            int suite=data.c();
            byte compression=data.a();
            length-=3;
            this.pendingContext.bcf=version;
            this.pendingContext.bch=sessionId;
            this.pendingContext.tormenex.Y(suite);
            this.pendingContext.tormenex.H((int)compression);
            this.pendingContext.bcm.Y(suite);
            this.pendingContext.bcm.H((int)compression);
            this.pendingContext.v();
            flag=length>0;
            if(flag)
            {
                int extensionsLength=data.c();
                flag=extensionsLength>0;
                if(flag)
                {
                    data.ny(extensionsLength);
                }
            }
            this.Log("Selected "+this.pendingContext.tormenex.v+" cipher suite"
                );
            this.state=1;
            this.resumingSession=false;
            // If the server echoed a non-empty session id that the cached sessionInfo recognizes,
            // the handshake resumes. Keys are derived now from the cached master secret, the state
            // jumps to 8, and the server's ChangeCipherSpec and Finished are expected next.
            // Otherwise state 1 waits for the full handshake.
            flag=this.sessionInfo!=null && sessionId.Length>0;
            if(!flag)
            {
                return;
            }
            flag=!this.sessionInfo.w(sessionId);
            if(!flag)
            {
                this.state=8;
                this.DeriveKeys(this.pendingContext);
                flag=this.activeContext!=null;
                if(!flag)
                {
                    this.activeContext=this.pendingContext;
                }
                else
                {
                    this.activeContext.t(this.pendingContext);
                }
                this.resumingSession=true;
                this.Log("Resuming previous SSL session."
                    );
            }
        }
        
        /// <summary>
        /// A client accepts this in state 1, a server in state 3 after requesting one. The list and
        /// each entry carry 3-byte lengths, and an empty entry advances only by its 3 length bytes.
        /// The first certificate is the peer's own and is kept in pendingContext.o, while the full
        /// list goes to VerifyPeerCertificate. A server then moves to state 4.
        /// </summary>
        private void ProcessCertificate(SshBlobReader data,int length)
        {
            this.Log("Certificate message received"
                );
            bool flag=(this.isClient && this.state==1) || (!this.isClient && this.state==3);
            if(!flag)
            {
                this.FailUnexpectedMessage("Certificate");
            }
            ObjectList certificates=new ObjectList();
            int listLength=data.R();
            int read=0;
            while(read<listLength)
            {
                int certificateLength=data.R();
                read+=3;
                flag=certificateLength>0;
                if(!flag)
                {
                    continue;
                }
                byte[] encoded=data.ny(certificateLength);
                certificates.Add(encoded);
                read+=certificateLength;
                flag=this.IsConnectionClosed();
                if(flag)
                {
                    break;
                }
            }
            flag=certificates.Y()>0;
            if(flag)
            {
                this.pendingContext.o=new Certificate((byte[])certificates.d(0));
            }
            flag=this.pendingContext.o!=null;
            if(!flag)
            {
                flag=this.isClient || !this.requestClientCertificate;
                if(!flag)
                {
                    throw new RfcException2(276,"Client did not send any certificates and SSLAuthenticateClients is true"
                        );
                }
            }
            this.VerifyPeerCertificate(this.pendingContext.o,certificates);
            flag=this.isClient;
            if(!flag)
            {
                this.state=4;
            }
        }
        
        /// <summary>
        /// Server side, state 4 only. Under TLS 1.2 (l()) the two-byte signature algorithm is
        /// skipped. The transcript hash is built the SSL 3.0 way when H() is true, otherwise with
        /// M() when the client key's du() is 1 or with SHA1 directly. It is checked with the client
        /// certificate, and success moves to state 8.
        /// </summary>
        private void ProcessCertificateVerify(SshBlobReader data,int length)
        {
            this.Log("CertificateVerify message received"
                );
            bool flag=this.state==4;
            if(!flag)
            {
                this.FailUnexpectedMessage("CertificateVerify");
            }
            flag=!this.pendingContext.l();
            if(!flag)
            {
                data.c();
            }
            byte[] signature=data.ny(data.c());
            byte[] messages=this.GetHandshakeMessages();
            byte[] hash=null;
            flag=!this.pendingContext.H();
            if(!flag)
            {
                hash=this.ComputeSsl3Hash(null,this.pendingContext.bci,messages);
            }
            else
            {
                hash=this.pendingContext.o.du()==1 ? this.pendingContext.M(messages) : CryptoUtilities.X("SHA1"
                    ).ComputeHash(messages);
            }
            // The name passed to the check follows du(): 1 gives SHA256 under TLS 1.2 or MD5SHA1
            // otherwise, and any other value gives SHA1.
            string algorithm=this.pendingContext.o.du()==1 ? (this.pendingContext.l() ? "SHA256"
                    : "MD5SHA1") : "SHA1";
            flag=this.pendingContext.l(hash,signature,algorithm);
            if(!flag)
            {
                this.Log("Could not validate client certificate verify message");
                throw new RfcException2(276,"Could not verify certificate verify signature"
                    );
            }
            this.state=8;
        }
        
        /// <summary>
        /// Client side, state 1. Key exchange kinds 1 and 2 carry RSA parameters; every other kind
        /// is parsed as Diffie-Hellman.
        /// </summary>
        private void ProcessServerKeyExchange(SshBlobReader data,int length)
        {
            this.Log("ServerKeyExchange message received");
            bool flag=this.state==1;
            if(!flag)
            {
                this.FailUnexpectedMessage("ServerKeyExchange");
            }
            switch(this.pendingContext.tormenex.v.f())
            {
                case 1:
                case 2:
                    this.ProcessRsaServerKeyExchange(data,length);
                    break;
                default:
                    this.ProcessDhServerKeyExchange(data,length);
                    break;
            }
        }
        
        /// <summary>
        /// The requested types and authority names are read only to step past them. What matters is
        /// bce, which makes ProcessServerHelloDone send a Certificate and a CertificateVerify.
        /// </summary>
        private void ProcessCertificateRequest(SshBlobReader data,int length)
        {
            this.Log("CertificateRequest message received");
            bool flag=this.state==1;
            if(!flag)
            {
                this.FailUnexpectedMessage("CertificateRequest");
            }
            int typeCount=(int)(data.a()&65535);
            int[] certificateTypes=new int[typeCount];
            for(int index=0;index<typeCount;index++)
            {
                certificateTypes[index]=data.a();
            }
            int authoritiesLength=data.c();
            data.ny(authoritiesLength);
            this.pendingContext.bce=true;
        }
        
        /// <summary>
        /// Reads the prime, the generator and the server public value, each with a 2-byte length.
        /// It remembers their exact byte span, because the signature covers that span together with
        /// both randoms.
        /// </summary>
        private void ProcessDhServerKeyExchange(SshBlobReader data,int length)
        {
            DiffieHellmanParams parameters=DiffieHellmanParams.d();
            int start=data.H();
            parameters.H(data.ny(data.c()));
            parameters.t(data.ny(data.c()));
            parameters.I(data.ny(data.c()));
            // Checks the prime's length in bits: a 128-byte prime (1024 bits) passes, while a
            // 96-byte one (768 bits) is refused with a fatal alert unless allowWeakKeys is set.
            bool weak=!this.allowWeakKeys && parameters.f().Length*8<1024;
            if(weak)
            {
                this.SendAlert(2,47);
                throw new RfcException2(286,"Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message."
                    );
            }
            int end=data.H();
            int paramsLength=end-start;
            byte[] signedParams=data.H(start,paramsLength);
            bool flag=this.pendingContext.tormenex.v.dn();
            if(!flag)
            {
                // The default digest is MD5SHA1 when dS() holds and SHA1 otherwise. Under TLS 1.2
                // the 2-byte signature algorithm is read: dS() selects SHA256, and 513 forces
                // SHA1, since 513 is the pair sha1 (2) and rsa (1) as EncodeSignatureAlgorithms
                // writes it.
                string algorithm=this.pendingContext.tormenex.v.dS() ? "MD5SHA1" : "SHA1";
                flag=!this.pendingContext.l();
                if(!flag)
                {
                    int signatureAlgorithm=data.c();
                    flag=this.pendingContext.tormenex.v.dS();
                    if(flag)
                    {
                        algorithm="SHA256";
                    }
                    flag=signatureAlgorithm==513;
                    if(flag)
                    {
                        algorithm="SHA1";
                    }
                }
                this.VerifyKeyExchangeSignature(signedParams,data,algorithm);
            }
            this.pendingContext.G=parameters;
        }
        
        /// <summary>
        /// Uses the same layout and digest choice as the DH case, with modulus and exponent
        /// instead. Here the signature is always checked, and the key is stored with
        /// pendingContext.g.
        /// </summary>
        private void ProcessRsaServerKeyExchange(SshBlobReader data,int length)
        {
            RSAParameters parameters;
            parameters = new RSAParameters();
            int start=data.H();
            parameters.Modulus=data.ny(data.c());
            parameters.Exponent=data.ny(data.c());
            int end=data.H();
            byte[] signedParams=data.H(start,end-start);
            string algorithm=this.pendingContext.tormenex.v.dS() ? "MD5SHA1" : "SHA1";
            bool flag=!this.pendingContext.l();
            if(!flag)
            {
                int signatureAlgorithm=data.c();
                flag=this.pendingContext.tormenex.v.dS();
                if(flag)
                {
                    algorithm="SHA256";
                }
                flag=signatureAlgorithm==513;
                if(flag)
                {
                    algorithm="SHA1";
                }
            }
            this.VerifyKeyExchangeSignature(signedParams,data,algorithm);
            this.pendingContext.g(parameters);
        }
        
        /// <summary>
        /// Sends the client's whole flight as one batch: Certificate and CertificateVerify only
        /// when requested, ClientKeyExchange (which also derives keys), ChangeCipherSpec and
        /// Finished. The order matters, because CertificateVerify hashes a transcript that already
        /// includes ClientKeyExchange and Finished must go out after the write side switches. State
        /// 8 is set first so the server's Finished is accepted.
        /// </summary>
        private void ProcessServerHelloDone(int length)
        {
            this.Log("ServerHelloDone message received"
                );
            this.state=8;
            this.BeginBatch();
            try
            {
                bool flag=!this.pendingContext.bce;
                if(!flag)
                {
                    this.SendCertificate();
                }
                this.SendClientKeyExchange();
                flag=!this.pendingContext.bce;
                if(!flag)
                {
                    this.SendCertificateVerify();
                }
                this.SendChangeCipherSpec();
                this.SendFinished(this.pendingContext);
            }
            finally
            {
                this.FlushBatch();
            }
        }
        
        /// <summary>
        /// Valid only in state 8. The expected value uses the active context and the label for the
        /// peer's side (j(false)), over the transcript before this Finished is added. The length
        /// difference is folded into the same OR, so a message of the wrong length never matches.
        /// </summary>
        private void ProcessFinished(SshBlobReader data,int length)
        {
            bool flag=this.state==8;
            if(!flag)
            {
                this.FailUnexpectedMessage("Finished");
            }
            byte[] received=data.ny(length);
            byte[] label=this.activeContext.j(false);
            byte[] expected=this.ComputeFinishedData(this.activeContext,label);
            int difference=received.Length^expected.Length;
            for(int index=0;index<expected.Length && index<received.Length;index++)
            {
                difference|=expected[index]^received[index];
            }
            flag=difference==0;
            if(!flag)
            {
                this.SendAlert(2,40);
                throw new RfcException2(286,"Could not verify the Finished message received"
                    );
            }
            this.Log("Finished message received and verified successfully"
                );
        }
        
        /// <summary>
        /// Server side: state 8, or 4 when a client certificate came first.
        /// </summary>
        private void ProcessClientKeyExchange(SshBlobReader data,int length)
        {
            bool flag=this.state==8 || this.state==4;
            if(!flag)
            {
                this.FailUnexpectedMessage("ClientKeyExchange");
            }
            switch(this.pendingContext.tormenex.v.f())
            {
                case 1:
                case 2:
                    this.ProcessRsaClientKeyExchange(data,length);
                    break;
                default:
                    this.ProcessDhClientKeyExchange(data,length);
                    break;
            }
        }
        
        /// <summary>
        /// When pendingContext.d() is true the encrypted secret has its own 2-byte length;
        /// otherwise it fills the message. The first two decrypted bytes must equal the offered
        /// version bcg, e.g. 3 and 3 for 771. On a mismatch a random 48-byte secret is used and
        /// nothing is raised here, so the handshake fails later, when Finished does not verify.
        /// </summary>
        private void ProcessRsaClientKeyExchange(SshBlobReader data,int length)
        {
            this.Log("ClientKeyExchange message with rsa encrypted pre-master-secret received"
                );
            int encryptedLength=length;
            bool flag=this.pendingContext.d();
            if(flag)
            {
                encryptedLength=data.c();
            }
            byte[] encrypted=data.ny(encryptedLength);
            byte[] preMasterSecret=this.pendingContext.N(encrypted);
            short major=(byte)(this.pendingContext.bcg >> 8);
            short minor=(byte)(this.pendingContext.bcg & 255);
            flag=preMasterSecret[0]==major && preMasterSecret[1]==minor;
            if(!flag)
            {
                preMasterSecret=CryptoUtilities.I(48);
                this.Log("Failed to decrypt Client RSA pre-master-secret, generating new random one");
            }
            this.GenerateMasterSecret(preMasterSecret);
            this.ClearBytes(preMasterSecret);
        }
        
        /// <summary>
        /// The client's public value is set on the DH state that SendDhServerKeyExchange stored,
        /// and the shared secret, after SslContext.d, becomes the pre-master secret. An empty
        /// public value always ends in an exception.
        /// </summary>
        private void ProcessDhClientKeyExchange(SshBlobReader data,int length)
        {
            this.Log("ClientKeyExchange with client's diffie-hellman public key received"
                );
            byte[] publicKey=data.ny(data.c());
            bool flag=publicKey.Length==0;
            if(!flag)
            {
                this.pendingContext.G.I(publicKey);
            }
            else
            {
                flag=this.pendingContext.o!=null;
                if(!flag)
                {
                    throw new RfcException2(276,"Client has no certificate and didn't provide DH keys"
                        );
                }
                throw new RfcException2(278,"Certificates with Fixed Diffie-Hellman keys not supported at this time"
                    );
            }
            byte[] sharedSecret=this.pendingContext.G.B();
            this.GenerateMasterSecret(SslContext.d(sharedSecret));
            this.ClearBytes(sharedSecret);
        }
        
        /// <summary>
        /// Logs the negotiated parameters, drops the transcript, enters state 10 and signals
        /// success. A version outside 768 to 771 only leaves the protocol name blank in the log.
        /// </summary>
        private void CompleteHandshake()
        {
            string summary="Negotiated SSL parameters:";
            summary+=" Protocol: ";
            short protocol=this.activeContext.bcf;
            switch(protocol)
            {
                case 768:
                    summary+="SSL3";
                    break;
                case 769:
                    summary+="TLS1";
                    break;
                case 770:
                    summary+="TLS1.1";
                    break;
                case 771:
                    summary+="TLS1.2";
                    break;
            }
            CipherSuite suite=this.activeContext.tormenex.v;
            summary+=" Cipher: "+suite.d()+" Cipher strength: "+ suite.B()*8;
            summary+=" Hash: "+suite.dg();
            summary+=" Hash Strength: "+CertificateEncoder.M(suite.u(),4);
            summary+=" Key exchange: "+suite.a();
            summary+=" Key exchange strength: "+ this.activeContext.t();
            this.Log(summary);
            this.handshakeMessages=null;
            this.state=10;
            this.NotifyHandshakeComplete(null);
        }
        
        /// <summary>
        /// Always throws after sending a fatal alert, so callers that check the state need no else
        /// branch.
        /// </summary>
        private void FailUnexpectedMessage(string messageName)
        {
            this.SendAlert(2,10);
            this.Log("Unexpected "+ messageName+ " message received from peer. Aborting."
                );
            throw new RfcException2(276,messageName);
        }
        
        /// <summary>
        /// When any SSL 3.0 bit is enabled, the hello goes out in SSL 2.0 format; otherwise it is a
        /// normal ClientHello.
        /// </summary>
        private void StartClientHandshake()
        {
            bool flag=!this.SupportsSsl3();
            if(!flag)
            {
                this.SendSsl2ClientHello();
            }
            else
            {
                this.SendClientHello();
            }
        }
        
        /// <summary>
        /// Builds an SSL 2.0-format hello: a 2-byte header, type 1, the highest enabled version,
        /// and the lengths of the cipher list (3 bytes per suite), the session id and the 16-byte
        /// challenge, followed by those three fields. A missing session id is replaced by
        /// EmptyBuffers.L.
        /// </summary>
        private void SendSsl2ClientHello()
        {
            this.state=0;
            this.partialHandshake=null;
            this.handshakeMessages=new SshBlobReader();
            this.pendingContext=this.CreateContext();
            SshBlobReader message=new SshBlobReader();
            message.g(0);
            message.a((byte)1);
            this.pendingContext.bcg=this.GetHighestProtocol();
            message.j(this.pendingContext.bcg);
            int[] suites=CipherSuite.d(this.cipherFilter,(int)this.pendingContext.bcg,this.allowWeakKeys);
            byte[] sessionId=this.pendingContext.bch;
            bool flag=sessionId==null;
            if(flag)
            {
                sessionId=EmptyBuffers.L;
            }
            message.g(suites.Length*3);
            message.g(sessionId.Length);
            message.g(16);
            for(int index=0;index<suites.Length;index++)
            {
                message.B(suites[index]);
            }
            message.f(sessionId);
            // The challenge is the last 16 bytes of the client random, and its first 16 bytes are
            // zeroed first. A server that right-aligns a short challenge into 32 bytes, as
            // ProcessSsl2ClientHello does, then ends up with the same client random used later in
            // key derivation.
            for(int index=0;index<16;index++)
            {
                this.pendingContext.bcj[index]=0;
            }
            message.Y(this.pendingContext.bcj,16,16);
            // The header holds the length after the two header bytes with the top bit set, so 46
            // bytes after the header give 32814. The transcript gets the message without those two
            // bytes, matching ProcessSsl2Record.
            int length=message.w()-2;
            length=(length&32767)|32768;
            message.P(0,length);
            this.handshakeMessages.Y(message.M(),2,message.w()-2);
            this.WriteOutput(message);
            this.Log("ClientHello (SSL2) message sent");
        }
        
        /// <summary>
        /// Starts a full handshake from state 0 with a fresh transcript and pending context; it
        /// also answers HelloRequest. The message holds the highest enabled version, the 32-byte
        /// client random, any session id CreateContext took over, 2-byte suite codes, one
        /// compression method (0) and, if present, extensions behind a 2-byte total length.
        /// </summary>
        private void SendClientHello()
        {
            this.state=0;
            this.partialHandshake=null;
            this.handshakeMessages=new SshBlobReader();
            this.pendingContext=this.CreateContext();
            SshBlobReader message=this.CreateHandshakeMessage(1);
            this.pendingContext.bcg=this.GetHighestProtocol();
            this.pendingContext.bcf=this.pendingContext.bcg;
            message.j(this.pendingContext.bcg);
            message.f(this.pendingContext.bcj);
            // A session id taken from sessionInfo or from the previous active context offers the
            // server a resumption.
            bool flag=this.pendingContext.bch==null;
            if(!flag)
            {
                message.M(this.pendingContext.bch.Length);
                message.f(this.pendingContext.bch);
            }
            else
            {
                message.M(0);
            }
            int[] suites=CipherSuite.d(this.cipherFilter,(int)this.pendingContext.bcg,this.allowWeakKeys);
            message.g(suites.Length*2);
            for(int index=0;index<suites.Length;index++)
            {
                message.g(suites[index]);
            }
            message.M(1);
            message.M(0);
            SshBlobReader extensions=this.BuildClientHelloExtensions();
            flag=extensions.w()>0;
            if(flag)
            {
                message.g(extensions.w());
                message.f(extensions.I());
            }
            this.SendHandshakeMessage(message);
            this.Log("ClientHello message sent");
        }
        
        /// <summary>
        /// Adds the server_name extension (type 0) when IsIpAddress returns true, which happens for
        /// a non-empty host that IPAddress.Parse rejects. For a 10-byte host name the lengths
        /// written are 15 for the extension and 13 for the list, then name type 0 and the 2-byte
        /// name length 10.
        /// </summary>
        private SshBlobReader BuildClientHelloExtensions()
        {
            SshBlobReader extensions=new SshBlobReader();
            bool flag=!SslRecordProtocol.IsIpAddress(this.targetHost);
            if(!flag)
            {
                byte[] hostName=CertificateEncoder.vF(this.targetHost);
                extensions.g(0);
                extensions.g(hostName.Length+1+2+2);
                extensions.g(hostName.Length+1+2);
                extensions.M(0);
                extensions.g(hostName.Length);
                extensions.f(hostName);
            }
            // The signature_algorithms extension (type 13) is added only when TLS 1.2 is enabled
            // and vO does not hold for hashAlgorithms. A list that encodes to nothing adds no
            // extension.
            flag=!this.SupportsTls12() || CertificateEncoder.vO(this.hashAlgorithms);
            if(!flag)
            {
                byte[] algorithms=SslRecordProtocol.EncodeSignatureAlgorithms(this.hashAlgorithms);
                flag=algorithms.Length>0;
                if(flag)
                {
                    extensions.g(13);
                    extensions.g(algorithms.Length+2);
                    extensions.g(algorithms.Length);
                    extensions.f(algorithms);
                }
            }
            SshBlobReader result=extensions;
            return result;
        }
        
        /// <summary>
        /// Echoes the negotiated version, the server random Y, the session id chosen for this
        /// connection, the suite code dd() and the compression method.
        /// </summary>
        private void SendServerHello(SslContext context)
        {
            SshBlobReader message=this.CreateHandshakeMessage(2);
            message.j(context.bcf);
            message.f(context.Y);
            message.M(context.bch.Length);
            message.f(context.bch);
            message.g(context.tormenex.v.dd());
            message.M(context.tormenex.Y());
            this.SendHandshakeMessage(message);
            this.Log("ServerHello message sent");
        }
        
        private void SendServerHelloDone()
        {
            SshBlobReader message=this.CreateHandshakeMessage(14);
            this.SendHandshakeMessage(message);
            this.Log("ServerHelloDone message sent");
        }
        
        /// <summary>
        /// Lists certificate types 1 and 2 (count 2), then for TLS 1.2 the sha256-rsa and sha1-dsa
        /// pairs, then the DER names from the store named Root. A name is added only while the
        /// message stays within 16384 bytes, and the first one that would overflow ends the list
        /// with a log entry. The 2-byte list length is written as 0 first and patched afterwards.
        /// </summary>
        private void SendCertificateRequest()
        {
            SshBlobReader message=this.CreateHandshakeMessage(13)
                ;
            message.M(2);
            message.M(1);
            message.M(2);
            bool flag=!this.pendingContext.l();
            if(!flag)
            {
                byte[] algorithms=SslRecordProtocol.EncodeSignatureAlgorithms("sha256-rsa,sha1-dsa");
                message.g(algorithms.Length);
                message.f(algorithms);
            }
            SslRecordProtocol.X509ChainValidator validator=new SslRecordProtocol.X509ChainValidator();
            ObjectList authorities=validator.BuildRootStore();
            int lengthOffset=message.H();
            message.g(0);
            int total=0;
            for(int index=0;index<authorities.Y();index++)
            {
                byte[] name=(byte[])authorities.d(index);
                flag=message.H()+name.Length+2>16384;
                if(!flag)
                {
                    message.g(name.Length);
                    message.f(name);
                    total+=name.Length+2;
                    continue;
                }
                this.Log("CA certificates list exceeds 16K. The list will be truncated."
                    );
                break;
            }
            message.P(lengthOffset,total);
            this.SendHandshakeMessage(message);
            this.state=3;
            this.Log("CertificateRequest message sent");
        }
        
        /// <summary>
        /// Sends the 1-byte ChangeCipherSpec under the old write state, then switches writing to
        /// the pending bcm. The client saves the session in sessionInfo, tagged with targetHost,
        /// and the server offers it to the session callback. A client that already has an active
        /// context keeps that object and replaces only its write side; otherwise the pending
        /// context becomes active.
        /// </summary>
        private void SendChangeCipherSpec()
        {
            SshBlobReader payload=new SshBlobReader();
            payload.M(1);
            this.SendRecord((byte)20,this.pendingContext.bcf,payload);
            bool flag=!this.isClient;
            if(!flag)
            {
                this.sessionInfo=this.pendingContext.a();
                this.sessionInfo.o(this.targetHost);
            }
            else
            {
                this.StoreSession(this.pendingContext.a());
            }
            flag=this.isClient && this.activeContext!=null;
            if(!flag)
            {
                this.activeContext=this.pendingContext;
            }
            this.activeContext.bcm=this.pendingContext.bcm;
            this.activeContext.bcm.q();
            this.Log("ChangeCipherSpec message sent. Switching write context"
                );
        }
        
        /// <summary>
        /// Uses the label for this side (j(true)). SendHandshakeMessage adds this Finished to the
        /// transcript, so a Finished the peer sends afterwards covers it.
        /// </summary>
        private void SendFinished(SslContext context)
        {
            byte[] label=context.j(true);
            SshBlobReader message=this.CreateHandshakeMessage(20);
            message.f(this.ComputeFinishedData(context,label));
            this.SendHandshakeMessage(message);
            this.Log("Finished message sent"
                );
        }
        
        /// <summary>
        /// Level 1 is a warning and level 2 is fatal, as ProcessAlert reads them. The version comes
        /// from the pending context if there is one, else from the active one, and the record is
        /// encrypted once the active write side is.
        /// </summary>
        private void SendAlert(int level,int description)
        {
            SshBlobReader payload=new SshBlobReader(2);
            payload.M(level);
            payload.M(description);
            short version=this.pendingContext!=null ? this.pendingContext.bcf : this.activeContext.bcf;
            this.SendRecord((byte)21,version,payload);
        }
        
        private byte[] GetHandshakeMessages()
        {
            byte[] messages=this.handshakeMessages.I();
            return messages;}
        
        /// <summary>
        /// Sends the local certificate chain with 3-byte lengths, or an empty list when there is no
        /// local certificate. If the chain cannot be built, the single certificate is sent and the
        /// error reported. With more than one entry the last one is left out, so a chain of three
        /// sends the first two. Entries with no encoding are skipped.
        /// </summary>
        private void SendCertificate()
        {
            SshBlobReader message=this.CreateHandshakeMessage(11)
                ;
            bool flag=this.localCertificate==null;
            if(!flag)
            {
                SshBlobReader list=new SshBlobReader();
                Certificate[] chain=null;
                try
                {
                    chain=this.localCertificate.c();
                }
                catch(RfcException2)
                {
                    this.ReportError(279,"Could not get certificate chain for our certificate"
                        );
                    Certificate[] single=new Certificate[]
                    {
                        this.localCertificate
                    };
                    chain=single;
                }
                for(int index=0;index<chain.Length;index++)
                {
                    flag=index!=chain.Length-1 || index<=0;
                    if(!flag)
                    {
                        break;
                    }
                    byte[] encoded=chain[index].e();
                    flag=encoded==null || encoded.Length<=0;
                    if(!flag)
                    {
                        list.B(encoded.Length);
                        list.f(encoded);
                    }
                }
                message.B(list.w());
                message.Y(list.M(),0,list.w());
            }
            else
            {
                message.B(0);
            }
            this.SendHandshakeMessage(message);
            this.Log("Certificate sent to peer"
                );
        }
        
        /// <summary>
        /// Kind 2 sends ephemeral RSA parameters only when pendingContext.s() holds, and kinds 5 to
        /// 10 always send DH parameters. Other kinds send no ServerKeyExchange.
        /// </summary>
        private void SendServerKeyExchange()
        {
            int keyExchange=this.pendingContext.tormenex.v.f();
            switch(keyExchange)
            {
                case 2:
                    bool flag=this.pendingContext.s();
                    if(flag)
                    {
                        this.SendRsaServerKeyExchange();
                    }
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    this.SendDhServerKeyExchange();
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Generates an RSA key, stores it in pendingContext with g, and sends the modulus and
        /// exponent with 2-byte lengths. A signature over both randoms and those bytes follows.
        /// Under TLS 1.2 the signature algorithm pair comes before the signature.
        /// </summary>
        private void SendRsaServerKeyExchange()
        {
            RSAParameters parameters=SslContext.HE();
            byte[] modulus=SslContext.d(parameters.Modulus);
            byte[] exponent=SslContext.d(parameters.Exponent);
            this.pendingContext.g(parameters);
            SshBlobReader keyData=new SshBlobReader(modulus.Length+exponent.Length+4);
            keyData.g(modulus.Length);
            keyData.f(modulus);
            keyData.g(exponent.Length);
            keyData.f(exponent);
            byte[] encodedParams=keyData.I();
            SshBlobReader message=this.CreateHandshakeMessage(12)
                ;
            message.f(encodedParams);
            string algorithm=this.pendingContext.tormenex.v.dS() ? "MD5SHA1" : "SHA1";
            bool flag=!this.pendingContext.l();
            if(!flag)
            {
                message.f(this.pendingContext.tormenex.v.dS() ? SslRecordProtocol.EncodeSignatureAlgorithms("sha256-rsa") : SslRecordProtocol.EncodeSignatureAlgorithms("sha1-dsa"));
                flag=this.pendingContext.tormenex.v.dS();
                if(flag)
                {
                    algorithm="SHA256";
                }
            }
            byte[] signature=this.SignKeyExchange(encodedParams,algorithm);
            message.g(signature.Length);
            message.f(signature);
            this.SendHandshakeMessage(message);
            this.Log("ServerKeyExchange message with ephemeral RSA keys sent"
                );
        }
        
        /// <summary>
        /// Generates DH parameters from dT() and dhKeySize and sends the prime, generator and
        /// public value with 2-byte lengths, signed unless dn() is true. The parameters are kept so
        /// ProcessDhClientKeyExchange can combine them with the client's value.
        /// </summary>
        private void SendDhServerKeyExchange()
        {
            DiffieHellmanParams parameters=DiffieHellmanParams.u();
            parameters.R(this.pendingContext.tormenex.v.dT(),this.dhKeySize);
            byte[] prime=SslContext.d(parameters.f());
            byte[] generator=parameters.M();
            byte[] publicKey=SslContext.d(parameters.hF());
            SshBlobReader keyData=new SshBlobReader(prime.Length+generator.Length+publicKey.Length+6);
            keyData.g(prime.Length);
            keyData.f(prime);
            keyData.g(generator.Length);
            keyData.f(generator);
            keyData.g(publicKey.Length);
            keyData.f(publicKey);
            byte[] encodedParams=keyData.I();
            SshBlobReader message=this.CreateHandshakeMessage(12)
                ;
            message.f(encodedParams);
            string algorithm;
            bool flag=this.pendingContext.tormenex.v.dn();
            if(!flag)
            {
                algorithm=this.pendingContext.tormenex.v.dS() ? "MD5SHA1" : "SHA1";
                flag=!this.pendingContext.l();
                if(!flag)
                {
                    message.f(this.pendingContext.tormenex.v.dS() ? SslRecordProtocol.EncodeSignatureAlgorithms("sha256-rsa") : SslRecordProtocol.EncodeSignatureAlgorithms("sha1-dsa"));
                    flag=this.pendingContext.tormenex.v.dS();
                    if(flag)
                    {
                        algorithm="SHA256";
                    }
                }
                byte[] signature=this.SignKeyExchange(encodedParams,algorithm);
                message.g(signature.Length);
                message.f(signature);
            }
            this.pendingContext.G=parameters;
            this.SendHandshakeMessage(message);
            this.Log("ServerKeyExchange message with Diffie-Hellman keys sent"
                );
        }
        
        /// <summary>
        /// Chooses by the write-side suite's kind, then derives the record keys from the master
        /// secret just computed.
        /// </summary>
        private void SendClientKeyExchange()
        {
            switch(this.pendingContext.bcm.v.f())
            {
                case 1:
                case 2:
                    this.SendRsaClientKeyExchange();
                    break;
                default:
                    this.SendDhClientKeyExchange();
                    break;
            }
            this.DeriveKeys(this.pendingContext);
        }
        
        /// <summary>
        /// The 48-byte secret starts with the offered version bcg; 771 gives bytes 3 and 3, which
        /// the server checks. The master secret is derived before pendingContext.f encrypts the
        /// secret into the message, and the secret is zeroed afterwards.
        /// </summary>
        private void SendRsaClientKeyExchange()
        {
            byte[] preMasterSecret=CryptoUtilities.I(48);
            preMasterSecret[0]=(byte)(this.pendingContext.bcg >> 8);
            preMasterSecret[1]=(byte)(this.pendingContext.bcg & 255);
            this.GenerateMasterSecret(preMasterSecret);
            SshBlobReader message=this.CreateHandshakeMessage(16)
                ;
            this.pendingContext.f(preMasterSecret,message);
            this.SendHandshakeMessage(message);
            this.Log("ClientKeyExchange message with encrypted pre-master-secret sent"
                );
            this.ClearBytes(preMasterSecret);
        }
        
        /// <summary>
        /// Generates the client's DH key with e() on the server's parameters and sends its public
        /// value with a 2-byte length. An odd-length value is sent without its first byte. The
        /// shared secret then becomes the pre-master secret.
        /// </summary>
        private void SendDhClientKeyExchange()
        {
            this.pendingContext.G.e();
            byte[] publicKey=this.pendingContext.G.hF();
            SshBlobReader message=this.CreateHandshakeMessage(16)
                ;
            bool even=(publicKey.Length&1)==0;
            if(!even)
            {
                message.g(publicKey.Length-1);
                message.Y(publicKey,1,publicKey.Length-1);
            }
            else
            {
                message.g(publicKey.Length);
                message.f(publicKey);
            }
            this.SendHandshakeMessage(message);
            this.Log("ClientKeyExchange message with Diffie-Hellman public key sent");
            byte[] sharedSecret=this.pendingContext.G.B();
            this.GenerateMasterSecret(SslContext.d(sharedSecret));
            this.ClearBytes(sharedSecret);
        }
        
        /// <summary>
        /// Signs the transcript so far, which already includes ClientKeyExchange. The hash is built
        /// as in ProcessCertificateVerify, but chosen by the local certificate's du(). With no
        /// local certificate, nothing is sent.
        /// </summary>
        private void SendCertificateVerify()
        {
            bool flag=this.localCertificate==null;
            if(!flag)
            {
                SshBlobReader message=this.CreateHandshakeMessage(15)
                    ;
                byte[] messages=this.GetHandshakeMessages();
                byte[] hash=null;
                flag=!this.pendingContext.H();
                if(!flag)
                {
                    hash=this.ComputeSsl3Hash(null,this.pendingContext.bci,messages);
                }
                else
                {
                    hash=this.pendingContext.R.du() == 1 ? this.pendingContext.M(messages) : CryptoUtilities.X("SHA1"
                    ).ComputeHash(messages);
                    }
                byte[] signature=this.pendingContext.B(hash);
                flag=!this.pendingContext.l();
                if(!flag)
                {
                    message.f(this.pendingContext.R.du() == 1 ? SslRecordProtocol.EncodeSignatureAlgorithms("sha256-rsa")
                    : SslRecordProtocol.EncodeSignatureAlgorithms("sha1-dsa"));
                }
                message.g(signature.Length);
                message.f(signature);
                this.SendHandshakeMessage(message);
            }
        }
        
        /// <summary>
        /// For SSL 3.0 (H()) this returns the 36-byte MD5 and SHA-1 construction of
        /// ComputeSsl3Hash. Otherwise it hashes the transcript with M() and runs activeContext.i
        /// over the master secret, label and hash, passing du() of the write-side suite or, when
        /// that is null, of the read-side suite.
        /// </summary>
        private byte[] ComputeFinishedData(SslContext context,byte[] label)
        {
            byte[] masterSecret=context.bci;
            byte[] messages=this.GetHandshakeMessages();
            bool flag=!context.H();
            byte[] result;
            if(!flag)
            {
                result=this.ComputeSsl3Hash(label,masterSecret,messages);
            }
            else
            {
                byte[] hash=context.M(messages);
                CipherSuite suite=context.bcm.v;
                flag=suite!=null;
                if(!flag)
                {
                    suite=context.tormenex.v;
                }
                result=this.activeContext.i(masterSecret,label,hash,suite.du());
            }
            return result;
        }
        
        /// <summary>
        /// Builds MD5 and SHA-1 values as hash(secret, pad2, hash(messages, label, secret, pad1)),
        /// using the pad arrays from CipherSuite, and joins them into 16 plus 20 bytes.
        /// CertificateVerify passes a null label, which leaves it out.
        /// </summary>
        private byte[] ComputeSsl3Hash(byte[] label,byte[] masterSecret,byte[] messages)
        {
            HashAlgorithm md5=HashAlgorithm.Create("MD5");
            HashAlgorithm sha1=HashAlgorithm.Create("SHA1");
            SshBlobReader input=new SshBlobReader();
            input.f(messages);
            bool flag=label!=null;
            if(flag)
            {
                input.f(label);
            }
            input.f(masterSecret);
            byte[] md5Hash=this.HashOuter(md5,masterSecret,CipherSuite.m,this.HashInner(md5,input.I(),CipherSuite.bbm));
            byte[] sha1Hash=this.HashOuter(sha1,masterSecret,CipherSuite.O,this.HashInner(sha1,input.I(),CipherSuite.E));
            byte[] result=TlsConstants.g(md5Hash,sha1Hash);
            return result;}
        
        /// <summary>
        /// d() picks the TLS seed layout, otherwise the SSL 3.0 one. Both produce 48 bytes in bci,
        /// which DeriveKeys and ComputeFinishedData then use.
        /// </summary>
        private void GenerateMasterSecret(byte[] preMasterSecret)
        {
            this.LogBytes("pre-master-secret",preMasterSecret);
            this.pendingContext.bci=this.pendingContext.d() ? this.DeriveTlsMasterSecret(preMasterSecret) : this.DeriveSsl3MasterSecret(preMasterSecret);
            this.LogBytes("master-secret",this.pendingContext.bci);
            this.Log("Master Secret Key generated"
                );
        }
        
        /// <summary>
        /// The TLS seed is the label, then the client random, then the server random.
        /// </summary>
        private byte[] DeriveTlsMasterSecret(byte[] preMasterSecret)
        {
            byte[] label=TlsConstants.I;
            byte[] clientRandom=this.pendingContext.bcj;
            this.LogBytes("client-random",clientRandom);
            byte[] serverRandom=this.pendingContext.Y;
            this.LogBytes("server-random",serverRandom);
            byte[] seed=TlsConstants.w(label,clientRandom,serverRandom);
            byte[] masterSecret=this.pendingContext.I(preMasterSecret,seed,48);
            return masterSecret;}
        
        /// <summary>
        /// The SSL 3.0 seed is the client random followed by the server random, with no label.
        /// </summary>
        private byte[] DeriveSsl3MasterSecret(byte[] preMasterSecret)
        {
            byte[] clientRandom=this.pendingContext.bcj;
            this.LogBytes("client-random",clientRandom);
            byte[] serverRandom=this.pendingContext.Y;
            this.LogBytes("server-random",serverRandom);
            byte[] seed=TlsConstants.g(clientRandom,serverRandom);
            byte[] masterSecret=this.pendingContext.I(preMasterSecret,seed,48);
            return masterSecret;}
        
        /// <summary>
        /// Initialize resets the algorithm so the same instance can be reused for the outer pass.
        /// The data goes in first and the pad last.
        /// </summary>
        private byte[] HashInner(HashAlgorithm algorithm,byte[] data,byte[] pad)
        {
            algorithm.Initialize();
            algorithm.TransformBlock(data,0,data.Length,data,0);
            algorithm.TransformFinalBlock(pad,0,pad.Length);
            byte[] hash=CryptoUtilities.J(algorithm);
            return hash;}
        
        /// <summary>
        /// Feeds secret, pad and the inner hash in that order.
        /// </summary>
        private byte[] HashOuter(HashAlgorithm algorithm,byte[] secret,byte[] pad,byte[] innerHash)
        {
            algorithm.Initialize();
            algorithm.TransformBlock(secret,0,secret.Length,secret,0);
            algorithm.TransformBlock(pad,0,pad.Length,pad,0);
            algorithm.TransformFinalBlock(innerHash,0,innerHash.Length);
            byte[] hash=CryptoUtilities.J(algorithm);
            return hash;}
        
        /// <summary>
        /// Every context starts at version 769 with the local certificate. It inherits the session
        /// id, peer certificate and master secret of the active context, and a cached sessionInfo
        /// overrides the id and master secret when its q() holds and, with verifySessionHost set,
        /// its host matches. The generated random goes to bcj on a client and to Y on a server, so
        /// bcj is always the client random.
        /// </summary>
        private SslContext CreateContext()
        {
            SslContext context=new SslContext();
            context.bcd=this.isClient;
            context.bcf=769;
            context.R=this.localCertificate;
            bool flag=this.activeContext==null;
            if(!flag)
            {
                context.bch=this.activeContext.bch;
                context.o=this.activeContext.o;
                context.bci=this.activeContext.bci;
            }
            flag=this.sessionInfo==null || !this.sessionInfo.q();
            if(!flag)
            {
                flag=!this.verifySessionHost || !this.sessionInfo.R(this.targetHost);
                if(!flag)
                {
                    context.bch=this.sessionInfo.H();
                    context.bci=this.sessionInfo.w();
                }
            }
            SshBlobReader random=new SshBlobReader();
            random.nP(ArrayHelper.f()/1000L);
            random.nD(28);
            flag=!this.isClient;
            if(!flag)
            {
                context.bcj=random.I();
            }
            else
            {
                context.Y=random.I();
            }
            return context;
        }
        
        /// <summary>
        /// Expands the master secret into a 256-byte key block, seeded with the server random then
        /// the client random. The label is EmptyBuffers.L when H() holds and TlsConstants.Y
        /// otherwise. The block is sliced in order into client MAC key, server MAC key, client key,
        /// server key, client IV and server IV; with 20-byte MACs, 16-byte keys and 16-byte IVs
        /// that uses 104 bytes.
        /// </summary>
        private void DeriveKeys(SslContext context)
        {
            byte[] masterSecret=context.bci;
            CipherSuite suite=context.tormenex.v;
            byte[] label=context.H() ? EmptyBuffers.L : TlsConstants.Y;
            byte[] seed=TlsConstants.g(context.Y,context.bcj);
            byte[] keyBlock=context.i(masterSecret,label,seed,256);
            this.LogBytes("Key Block",keyBlock);
            SshBlobReader reader=new SshBlobReader(keyBlock);
            byte[] clientMacKey=reader.ny(suite.u());
            this.LogBytes("Client MAC Key",clientMacKey);
            byte[] serverMacKey=reader.ny(suite.u());
            this.LogBytes("Server MAC Key",serverMacKey);
            byte[] clientKey=reader.ny(suite.B());
            byte[] serverKey=reader.ny(suite.B());
            // When dT() holds, both keys are re-expanded to suite.j() bytes with a
            // client-then-server seed. The IVs then come from a separate expansion with
            // EmptyBuffers.L as the secret instead of from the key block.
            bool flag=!suite.dT();
            if(!flag)
            {
                seed=TlsConstants.g(context.bcj,context.Y);
                clientKey=context.i(clientKey,TlsConstants.bcb,seed,suite.j());
                serverKey=context.i(serverKey,TlsConstants.R,seed,suite.j());
                reader=new SshBlobReader(context.i(EmptyBuffers.L,TlsConstants.bcc,seed, 2*suite.H()));
            }
            byte[] clientIv=reader.ny(suite.H());
            byte[] serverIv=reader.ny(suite.H());
            this.LogBytes("Client Encryption Key",clientKey);
            this.LogBytes("Server Encryption Key",serverKey);
            this.LogBytes("Client IV",clientIv);
            this.LogBytes("server IV",serverIv);
            context.M(clientMacKey,serverMacKey);
            context.c(clientKey,clientIv);
            context.w(serverKey,serverIv);
        }
        
        /// <summary>
        /// Maps each of the four versions to its Supports check; any other value, such as 772, is
        /// refused.
        /// </summary>
        private bool IsProtocolEnabled(short version)
        {
            bool enabled;
            bool flag=version!=768 || !this.SupportsSsl3();
            if(!flag)
            {
                enabled=true;
            }
            else
            {
                flag=version!=769 || !this.SupportsTls10();
                if(!flag)
                {
                    enabled=true;
                }
                else
                {
                    flag=version!=770 || !this.SupportsTls11();
                    if(!flag)
                    {
                        enabled=true;
                    }
                    else
                    {
                        flag=version!=771 || !this.SupportsTls12();
                        if(!flag)
                        {
                            enabled=true;
                        }
                        else
                        {
                            enabled=false;
                        }
                    }
                }
            }
            return enabled;}
        
        /// <summary>
        /// Collects a status and message for the peer certificate, then lets ConfirmCertificate
        /// accept or reject it. The validity check and the chain check can each set a non-OK
        /// status. The chain is re-encoded as CERTIFICATE blocks separated by CRLF and, with more
        /// than one certificate, passed to the validator as one combined Certificate. A validator
        /// exception sets status 275 instead of propagating.
        /// </summary>
        private bool VerifyPeerCertificate(Certificate certificate,ObjectList chain)
        {
            uint status=TlsConstants.A;
            string message="OK";
            int validity=certificate.dn();
            bool flag=validity==0;
            if(!flag)
            {
                message="A required certificate is not within its validity period."
                    ;
                status=TlsConstants.E;
            }
            string encodedChain="";
            for(int index=0;index<chain.Y();index++)
            {
                byte[] encoded=(byte[])chain.d(index);
                flag=encodedChain.Length>0;
                if(flag)
                {
                    encodedChain+="\r\n";
                }
                encodedChain+=CertificateEncoder.vC(CertificateEncoder.o(encoded,"CERTIFICATE"));
            }
            try
            {
                SslRecordProtocol.X509ChainValidator validator=new SslRecordProtocol.X509ChainValidator();
                Certificate target=certificate;
                flag=chain.Y()>1 && encodedChain.Length>0;
                if(flag)
                {
                    target=new Certificate(9,encodedChain,"",certificate.dX());
                }
                flag=validator.ValidateChain(target)==0;
                if(!flag)
                {
                    status=TlsConstants.T;
                    message="A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider."
                        ;
                }
            }
            catch(Exception ex)
            {
                this.ReportError(280,"Error verifying certificate chain: "+ex);
                status=275u;
                message="Error verifying certificate chain: "+ex.Message;
            }
            // Client only. The server name must match targetHost unless the top bit of flags is
            // set, and under TLS 1.2 the certificate's signature algorithm must appear in
            // hashAlgorithms. A signature algorithm not listed below throws at once, before
            // ConfirmCertificate is asked.
            flag=!this.isClient;
            if(!flag)
            {
                flag=(this.flags&2147483648L)!=0 || TlsConstants.d(certificate.dX(),this.targetHost);
                if(!flag)
                {
                    status=275u;
                    message="Server name does not match server certificate"
                        ;
                }
                flag=CertificateEncoder.vO(this.hashAlgorithms) || !this.pendingContext.l() || certificate==null || certificate.dF()==null;
                if(!flag)
                {
                    string signatureAlgorithm=certificate.dF().Trim();
                    bool supported=true;
                    // Names map to hash and signature pairs: sha1RSA and RSA_SHA1RSA to sha1-rsa,
                    // DATA_STRUCTURE to sha1-dsa, RSA_MD5 and RSA_MD5RSA to md5-rsa, and the
                    // RSA_SHA224, 256, 384 and 512 names to the matching sha-rsa pair.
                    flag=!CertificateEncoder.qr(signatureAlgorithm,"sha1RSA");
                    if(!flag)
                    {
                        supported=SslRecordProtocol.HasMatchingAlgorithm(this.hashAlgorithms,"sha1","rsa");
                    }
                    else
                    {
                        flag=!CertificateEncoder.qr(signatureAlgorithm,"DATA_STRUCTURE");
                        if(!flag)
                        {
                            supported=SslRecordProtocol.HasMatchingAlgorithm(this.hashAlgorithms,"sha1","dsa");
                        }
                        else
                        {
                            flag=!CertificateEncoder.qr(signatureAlgorithm,"RSA_MD5");
                            if(!flag)
                            {
                                supported=SslRecordProtocol.HasMatchingAlgorithm(this.hashAlgorithms,"md5","rsa");
                            }
                            else
                            {
                                flag=!CertificateEncoder.qr(signatureAlgorithm,"RSA_MD5RSA");
                                if(!flag)
                                {
                                    supported=SslRecordProtocol.HasMatchingAlgorithm(this.hashAlgorithms,"md5","rsa");
                                }
                                else
                                {
                                    flag=!CertificateEncoder.qr(signatureAlgorithm,"RSA_SHA1RSA");
                                    if(!flag)
                                    {
                                        supported=SslRecordProtocol.HasMatchingAlgorithm(this.hashAlgorithms,"sha1","rsa");
                                    }
                                    else
                                    {
                                        flag=!CertificateEncoder.qr(signatureAlgorithm,"RSA_SHA256RSA");
                                        if(!flag)
                                        {
                                            supported=SslRecordProtocol.HasMatchingAlgorithm(this.hashAlgorithms,"sha256","rsa");
                                        }
                                        else
                                        {
                                            flag=!CertificateEncoder.qr(signatureAlgorithm,"RSA_SHA384RSA");
                                            if(!flag)
                                            {
                                                supported=SslRecordProtocol.HasMatchingAlgorithm(this.hashAlgorithms,"sha384","rsa");
                                            }
                                            else
                                            {
                                                flag=!CertificateEncoder.qr(signatureAlgorithm,"RSA_SHA512RSA");
                                                if(!flag)
                                                {
                                                    supported=SslRecordProtocol.HasMatchingAlgorithm(this.hashAlgorithms,"sha512","rsa");
                                                }
                                                else
                                                {
                                                    flag=!CertificateEncoder.qr(signatureAlgorithm,"RSA_SHA224RSA");
                                                    if(!flag)
                                                    {
                                                        supported=SslRecordProtocol.HasMatchingAlgorithm(this.hashAlgorithms,"sha224","rsa");
                                                    }
                                                    else
                                                    {
                                                        message="Unrecognized server certificate signature algorithm ("
                                                            + signatureAlgorithm+").";
                                                        this.Log(message);
                                                        throw new RfcException2(280,message);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    flag=supported;
                    if(!flag)
                    {
                        message="Unsupported certificate signature algorithm ("
                            + signatureAlgorithm+"). Supported signature algorithms: "+ this.hashAlgorithms;
                        this.Log(message);
                        throw new RfcException2(280,message);
                    }
                }
            }
            string peer=this.isClient ? "Server" : "Client";
            flag=status!=TlsConstants.A;
            if(flag)
            {
                string error="Error verifying "+ peer+" certificate: "+ CertificateEncoder.l((long)status, 4, true)+" "
                    + message;
                this.Log(error);
                this.ReportError(280,error);
            }
            // The sink may accept a certificate with a bad status or reject a good one. A
            // rejection sends a fatal alert and throws.
            bool accepted=this.ConfirmCertificate(CertificateEncoder.vP(encodedChain),certificate,status,message);
            flag=accepted;
            if(!flag)
            {
                this.SendAlert(2,46);
                this.Log(peer+" certificate validation failed. Aborting connection...");
                throw new RfcException2(280,peer+" certificate validation failed. Connection aborted."
                    );
            }
            bool result=accepted;
            return result;}
        
        private void AppendMac(byte[] payload,SshBlobReader output,long sequence,byte contentType)
        {
            byte[] mac=this.ComputeMac(this.activeContext.bcm,payload,0,payload.Length,sequence,contentType);
            output.f(mac);
        }
        
        /// <summary>
        /// activeContext.d() picks the TLS MAC, otherwise the SSL 3.0 MAC, for both sending and
        /// receiving.
        /// </summary>
        private byte[] ComputeMac(CipherContext context,byte[] buffer,int offset,int count,long sequence,byte contentType)
        {
            byte[] mac;
            bool flag=!this.activeContext.d();
            if(!flag)
            {
                mac=this.ComputeTlsMac(context,buffer,offset,count,sequence,contentType);
            }
            else
            {
                mac=this.ComputeSsl3Mac(context,buffer,offset,count,sequence,contentType);
                }
            return mac;
        }
        
        /// <summary>
        /// The MAC input is the 8-byte sequence number, type, 2-byte version and 2-byte length (13
        /// bytes), followed by the data, and it is keyed inside context.v.q.
        /// </summary>
        private byte[] ComputeTlsMac(CipherContext context,byte[] buffer,int offset,int count,long sequence,byte contentType)
        {
            SshBlobReader input=new SshBlobReader(13+count);
            input.nn(sequence);
            input.a(contentType);
            input.j(this.activeContext.bcf);
            input.g(count);
            input.Y(buffer,offset,count);
            byte[] mac=context.v.q(input.I());
            return mac;}
        
        /// <summary>
        /// SSL 3.0 MAC: hash(secret, pad2, hash(secret, pad1, sequence, type, length, data)).
        /// Unlike the TLS MAC it has no version field, and the hash named by suite.dg() is used for
        /// both passes.
        /// </summary>
        private byte[] ComputeSsl3Mac(CipherContext context,byte[] buffer,int offset,int count,long sequence,byte contentType)
        {
            CipherSuite suite=context.v;
            byte[] secret=suite.w();
            byte[] innerPad=suite.p();
            SshBlobReader input=new SshBlobReader(secret.Length+8+1+2+count+innerPad.Length)
                ;
            input.f(secret);
            input.f(innerPad);
            input.nn(sequence);
            input.a(contentType);
            input.g(count);
            input.Y(buffer,offset,count);
            string hashName=suite.dg();
            byte[] innerHash=SslRecordProtocol.Hash(hashName,input.I());
            byte[] outer=TlsConstants.w(secret,suite.k(),innerHash);
            byte[] mac=SslRecordProtocol.Hash(hashName,outer);
            return mac;}
        
        private static byte[] Hash(string algorithm,byte[] data)
        {
            byte[] hash=HashAlgorithm.Create(algorithm).ComputeHash(data);
            return hash;}
        
        /// <summary>
        /// The signed data is the client random, the server random and the parameter bytes, hashed
        /// with the chosen algorithm. The signature follows in the message with a 2-byte length. A
        /// mismatch sends alert 40 at level 1 and throws.
        /// </summary>
        private void VerifyKeyExchangeSignature(byte[] signedParams,SshBlobReader data,string algorithm)
        {
            byte[] hash=TlsConstants.w(this.pendingContext.bcj,this.pendingContext.Y,signedParams);
            HashAlgorithm hasher=this.CreateHashAlgorithm(algorithm);
            hash=hasher.ComputeHash(hash);
            byte[] signature=data.ny(data.c());
            bool valid=this.pendingContext.l(hash,signature,algorithm);
            if(!valid)
            {
                this.SendAlert(1,40);
                throw new RfcException2(276,"Failed to verify key exchange signature"
                    );
            }
        }
        
        /// <summary>
        /// Server-side counterpart of VerifyKeyExchangeSignature over the same three inputs,
        /// signing with pendingContext.B.
        /// </summary>
        private byte[] SignKeyExchange(byte[] signedParams,string algorithm)
        {
            byte[] hash=TlsConstants.w(this.pendingContext.bcj,this.pendingContext.Y,signedParams);
            hash=this.CreateHashAlgorithm(algorithm).ComputeHash(hash);
            byte[] signature=this.pendingContext.B(hash);
            return signature;}
        
        private byte[] GenerateSessionId()
        {
            byte[] sessionId=CryptoUtilities.I(32);
            return sessionId;}
        
        /// <summary>
        /// Zeroes secrets in place after use, so the caller's own array is changed.
        /// </summary>
        private void ClearBytes(byte[] data)
        {
            for(int index=0;index<data.Length;index++)
            {
                data[index]=0;
            }
        }
        
        private void StoreSession(SessionInfo session)
        {
            bool flag=this.sessionCallback==null;
            if(!flag)
            {
                this.sessionCallback.d(session);
            }
        }
        
        /// <summary>
        /// Without a callback every lookup fails, so ProcessClientHello always runs a full
        /// handshake.
        /// </summary>
        private SessionInfo FindSession(byte[] sessionId)
        {
            SessionInfo session;
            bool flag=this.sessionCallback==null;
            if(!flag)
            {
                session=this.sessionCallback.w(sessionId);
            }
            else
            {
                session=null;
                }
            return session;}
        
        /// <summary>
        /// Picks the newest enabled version; with only TLS 1.0 bits set this is 769. It throws when
        /// no bit is set.
        /// </summary>
        private short GetHighestProtocol()
        {
            short version;
            bool flag=!this.SupportsTls12();
            if(!flag)
            {
                version=771;
            }
            else
            {
                flag=!this.SupportsTls11();
                if(!flag)
                {
                    version=770;
                }
                else
                {
                    flag=!this.SupportsTls10();
                    if(!flag)
                    {
                        version=769;
                    }
                    else
                    {
                        flag=!this.SupportsSsl3();
                        if(!flag)
                        {
                            version=768;
                        }
                        else
                        {
                            throw new RfcException2(278,"No supported protocol versions enabled"
                                    );
                        }
                    }
                }
            }
            return version;}
        
        /// <summary>
        /// Lowers the client's offer to the highest version this side allows. An offer of 771 with
        /// only TLS 1.0 enabled drops to 770, then to 769, and stays there because TLS 1.0 is on.
        /// Offers above 771 are capped at 771, offers below 768 are refused, and reaching 768 with
        /// SSL 3.0 disabled sends a fatal alert and throws.
        /// </summary>
        private short NegotiateProtocol(short version)
        {
            short result;
            bool flag=version>=768;
            if(!flag)
            {
                throw new RfcException2(278,"SSL 2.0 not supported"
                    );
            }
            flag=version<=771;
            if(!flag)
            {
                version=771;
            }
            flag=version<=770 || this.SupportsTls12();
            if(!flag)
            {
                version=770;
            }
            flag=version<=769 || this.SupportsTls11() || this.SupportsTls12();
            if(!flag)
            {
                version=769;
            }
            flag=version<=768 || this.SupportsTls10() || this.SupportsTls11() || this.SupportsTls12();
            if(!flag)
            {
                version=768;
            }
            flag=version!=768 || this.SupportsSsl3();
            if(!flag)
            {
                this.SendAlert(2,40);
                throw new RfcException2(276,"Client wants SSL3 protocol and it's disabled, or both SSL3 and TLS1 are disabled"
                    );
            }
            result=version;
            return result;}
        
        /// <summary>
        /// Returns true only for a non-empty host that IPAddress.Parse rejects, and false for null,
        /// empty or a parseable address. BuildClientHelloExtensions relies on this to send
        /// server_name only for host names.
        /// </summary>
        internal static bool IsIpAddress(string host)
        {
            bool result;
            bool flag=host!=null && host.Length!=0;
            if(!flag)
            {
                result=false;
            }
            else
            {
                try
                {
                    IPAddress.Parse(host);
                    result=false;
                }
                catch
                {
                    result=true;
                }
            }
            return result;}
        
        /// <summary>
        /// Turns a list such as "sha256-rsa,sha1-dsa" into (hash, signature) byte pairs: 04 01 02
        /// 02. Hash codes are none 0, md5 1, sha1 2, sha224 3, sha256 4, sha384 5 and sha512 6;
        /// signature codes are anonymous 0, rsa 1, dsa 2 and ecdsa 3; "all" gives 255 on either
        /// side. Entries that do not split into two parts, or that contain an unknown name, are
        /// skipped, so the result can be empty.
        /// </summary>
        internal static byte[] EncodeSignatureAlgorithms(string algorithms)
        {
            string[] entries=CertificateEncoder.S(algorithms,",",true,true);
            ByteBuffer buffer=new ByteBuffer();
            for(int index=0;index<entries.Length;index++)
            {
                string[] parts=CertificateEncoder.S(entries[index],"-",true,true);
                bool flag=parts.Length==2;
                if(!flag)
                {
                    continue;
                }
                int hashCode=-1;
                int signatureCode=-1;
                string hashName=parts[0].Trim().ToLower();
                string signatureName=parts[1].Trim().ToLower();
                flag=hashName.Equals("none");
                if(!flag)
                {
                    flag=hashName.Equals("md5");
                    if(!flag)
                    {
                        flag=hashName.Equals("sha1");
                        if(!flag)
                        {
                            flag=hashName.Equals("sha224");
                            if(!flag)
                            {
                                flag=hashName.Equals("sha256");
                                if(!flag)
                                {
                                    flag=hashName.Equals("sha384");
                                    if(!flag)
                                    {
                                        flag=hashName.Equals("sha512");
                                        if(!flag)
                                        {
                                            flag=hashName.Equals("all");
                                            if(flag)
                                            {
                                                hashCode=255;
                                            }
                                        }
                                        else
                                        {
                                            hashCode=6;
                                        }
                                    }
                                    else
                                    {
                                        hashCode=5;
                                    }
                                }
                                else
                                {
                                    hashCode=4;
                                }
                            }
                            else
                            {
                                hashCode=3;
                            }
                        }
                        else
                        {
                            hashCode=2;
                        }
                    }
                    else
                    {
                        hashCode=1;
                    }
                }
                else
                {
                    hashCode=0;
                    }
                flag=signatureName.Equals("anonymous");
                if(!flag)
                {
                    flag=signatureName.Equals("rsa");
                    if(!flag)
                    {
                        flag=signatureName.Equals("dsa");
                        if(!flag)
                        {
                            flag=signatureName.Equals("ecdsa");
                            if(!flag)
                            {
                                flag=signatureName.Equals("all");
                                if(flag)
                                {
                                    signatureCode=255;
                                }
                            }
                            else
                            {
                                signatureCode=3;
                            }
                        }
                        else
                        {
                            signatureCode=2;
                        }
                    }
                    else
                    {
                        signatureCode=1;
                    }
                }
                else
                {
                    signatureCode=0;
                    }
                flag=hashCode<0 || signatureCode<0;
                if(!flag)
                {
                    ByteBuffer target=buffer;
                    byte[] pair=new byte[2];
                    pair[0]=(byte)hashCode;
                    pair[1]=(byte)signatureCode;
                    target.Append(pair);
                }
            }
            byte[] encoded=buffer.ToArray();
            return encoded;}
        
        /// <summary>
        /// Scans the list, noting separately whether any entry's hash matches and whether any
        /// entry's signature matches, and stops once both have; "all" matches anything on its side.
        /// The two matches need not come from the same entry: for "sha1-dsa,sha256-rsa", asking for
        /// sha1 and rsa returns true.
        /// </summary>
        internal static bool HasMatchingAlgorithm(string algorithms,string hash,string signature)
        {
            string[] entries=CertificateEncoder.S(algorithms,",",true,true);
            bool hashMatched=false;
            bool signatureMatched=false;
            for(int index=0;index<entries.Length;index++)
            {
                string[] parts=CertificateEncoder.S(entries[index],"-",true,true);
                bool flag=parts.Length==2;
                if(!flag)
                {
                    continue;
                }
                string hashName=parts[0].Trim().ToLower();
                string signatureName=parts[1].Trim().ToLower();
                flag=hashMatched;
                if(!flag)
                {
                    flag=hashName.Equals("none") && hashName.Equals(hash);
                    if(!flag)
                    {
                        flag=hashName.Equals("md5") && hashName.Equals(hash);
                        if(!flag)
                        {
                            flag=hashName.Equals("sha1") && hashName.Equals(hash);
                            if(!flag)
                            {
                                flag=hashName.Equals("sha224") && hashName.Equals(hash);
                                if(!flag)
                                {
                                    flag=hashName.Equals("sha256") && hashName.Equals(hash);
                                    if(!flag)
                                    {
                                        flag=hashName.Equals("sha384") && hashName.Equals(hash);
                                        if(!flag)
                                        {
                                            flag=hashName.Equals("sha512") && hashName.Equals(hash);
                                            if(!flag)
                                            {
                                                flag=hashName.Equals("all");
                                                if(flag)
                                                {
                                                    hashMatched=true;
                                                }
                                            }
                                            else
                                            {
                                                hashMatched=true;
                                            }
                                        }
                                        else
                                        {
                                            hashMatched=true;
                                        }
                                    }
                                    else
                                    {
                                        hashMatched=true;
                                    }
                                }
                                else
                                {
                                    hashMatched=true;
                                }
                            }
                            else
                            {
                                hashMatched=true;
                            }
                        }
                        else
                        {
                            hashMatched=true;
                        }
                    }
                    else
                    {
                        hashMatched=true;
                    }
                }
                flag=signatureMatched;
                if(!flag)
                {
                    flag=signatureName.Equals("anonymous") && signatureName.Equals(signature);
                    if(!flag)
                    {
                        flag=signatureName.Equals("rsa") && signatureName.Equals(signature);
                        if(!flag)
                        {
                            flag=signatureName.Equals("dsa") && signatureName.Equals(signature);
                            if(!flag)
                            {
                                flag=signatureName.Equals("ecdsa") && signatureName.Equals(signature);
                                if(!flag)
                                {
                                    flag=signatureName.Equals("all");
                                    if(flag)
                                    {
                                        signatureMatched=true;
                                    }
                                }
                                else
                                {
                                    signatureMatched=true;
                                }
                            }
                            else
                            {
                                signatureMatched=true;
                            }
                        }
                        else
                        {
                            signatureMatched=true;
                        }
                    }
                    else
                    {
                        signatureMatched=true;
                        }
                }
                flag=hashMatched && signatureMatched;
                if(!flag)
                {
                    continue;
                }
                break;
            }
            bool result=hashMatched ? signatureMatched : false;
            return result;}
        
        internal void LogBytes(string label,byte[] data)
        {}
    }
}
