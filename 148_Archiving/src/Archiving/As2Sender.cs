/*
 * Exposes the settings, certificates, payload, receipt and events of one wrapped As2Sender2 as a
 * flat set of virtual methods, and passes events on to an optional IEventSink. Each accessor
 * reaches its data through the private sender field in one of three ways: directly, through an
 * indexed collection (GetAttachments, GetCemDetails, RO, GetEncryptionCerts) with a cast to the
 * element type, or through a single object returned by a getter such as GetPayload, GetMdn, Uy,
 * bP, GetSigningCert or UM. Clear and Add methods hand newly built objects to the sender for those
 * single objects. Setters and action calls turn an EdiException into a ClientException, while most
 * plain getters let it through unwrapped. Integer codes and their upper-case names are translated
 * by paired switch statements. Whole byte arrays handed in are cloned first, the constructor seeds
 * defaults in a fixed order, and Dispose clears sender so nothing else works afterwards.
 */
using System;
using System.IO;

namespace Archiving {
	/// <summary>
	/// Holds only two fields, sender and eventSink; every member delegates to one of them. All
	/// methods are virtual, and the name-mapping methods read their codes through sibling virtual
	/// getters, so a subclass override of a getter also changes the name its mapping returns.
	/// </summary>
	internal class As2Sender :  ComponentBase2 , ISecureClient, IDisposable    {
		/// <summary>
		/// Chains through the one-argument constructor to the full one, so an instance made this
		/// way has no sink and every Fire* call on it does nothing.
		/// </summary>
		public As2Sender() : this((IEventSink)null) {
		}

		/// <summary>
		/// Passes a null owner on, which makes the full constructor use this instance as the owner
		/// of the wrapped sender.
		/// </summary>
		public As2Sender(IEventSink sink) : this(sink, (object)null) {
		}

		/// <summary>
		/// The wrapped As2Sender2 that holds all state and does the work. It is null only if its
		/// construction failed or after Dispose, and then any method that dereferences it throws
		/// NullReferenceException rather than ClientException.
		/// </summary>
		private As2Sender2 sender = null;

        /// <summary>
        /// Receiver for the Fire* methods; it is set once in the constructor, and when it is null
        /// those methods return without doing anything.
        /// </summary>
        private IEventSink eventSink = null;

        /// <summary>
        /// Full constructor: stores the sink, builds the As2Sender2 and seeds its defaults. The
        /// other two constructors end here with null arguments.
        /// </summary>
        public As2Sender(IEventSink sink, object owner) {
			// Assigned before As2Sender2 is built, so the sink is already in place should that
			// constructor or any setup call below reach a Fire* method on this wrapper.
			this.eventSink = sink;
			// If any call in this block throws EdiException, the remaining defaults are skipped
			// and the exception is dropped, so the object is still returned with only the defaults
			// set up to that point.
			try {
				// The wrapper goes in as the first argument; owner falls back to this when the
				// caller passed none. For example, new As2Sender() reaches here with owner null,
				// so this is passed twice.
				this.sender = new As2Sender2(this, (owner == null ? this : owner));
				// The identity, directory, address and subject defaults set here are empty
				// strings; ProfileName2, SignatureAlgorithm, CompressionMethod, InboxPath,
				// RemoteUser and ReceiptEnabled later read them back through the matching getters.
				this.sender.SetAs2From("");
				this.sender.SetAs2To("");
                this.sender.SetAsyncMdnInfoDir("");
				// Compression format 0 is the code CompressionName maps to NONE, and PartCount
				// returns this same value.
				this.sender.SetCompressionFormat(0);
				// Default encryption algorithm string; OutboxPath() reads it back through
				// GetEncryptionAlgorithm and OutboxPath(string) replaces it.
				this.sender.SetEncryptionAlgorithm("3DES");
				this.sender.SetEtag("");
				this.sender.SetLogDirectory("");
				this.sender.SetAsyncMdnUrl("");
				// Default MDN options string, read and replaced later through MessageSubject() and
				// MessageSubject(string).
				this.sender.SetMdnOptions("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
				this.sender.SetMdnTo("");
				// ParseReceivedMic is called with an empty string here; ReceiptPath(string) later
				// calls the same method with the caller's value.
				this.sender.ParseReceivedMic("");
				this.sender.SetRestartInfoDir("");
				// Default signing algorithm string, read back by CertificatePath() through
				// GetSigningAlgorithm.
				this.sender.SetSigningAlgorithm("sha-256");
				// Code 0 here is what AutoSignModeName maps to AUTOMATIC; AutoSignMode(int) writes
				// through the same su method.
				this.sender.su(0);
				this.sender.SetSubject("");
				// The value 60 is what ConnectionTimeout() returns through pd() until
				// ConnectionTimeout(int) writes a new one through ddE.
				this.sender.ddE(60);
				// jS is the same method LogFile(string) calls; here it receives an empty string.
				this.sender.jS("");
				// Boolean.Parse("False") yields false, so both flags read by LogEnabled() and
				// LogVerbose() start out false.
				this.sender.SetUseOaep(Boolean.Parse("False"));
				this.sender.SetUsePss(Boolean.Parse("False"));
				// Oc receives a fixed string; UserAgent(string) later calls the same method and
				// UserAgent() reads the value back through bc().
				this.sender.Oc("IPWorks EDI AS2Sender Component - www.component-vendor.example");
			} catch (EdiException) {
			}
		}

		/// <summary>
		/// Disposes the wrapped sender and then clears the reference, so a second Dispose call sees
		/// null and returns without doing anything.
		/// </summary>
		public void Dispose() {
			// flag is true when Dispose has already run or construction of the sender failed; only
			// a non-null sender is disposed.
			bool flag = sender == null;
			if (!flag) {
				this.sender.Dispose();
				this.sender = null;
			}
		}
  
		/// <summary>
		/// Returns the wrapped sender's As2From value. ProfileName(string) is the matching setter,
		/// while ProfileName() with no argument reads UM().dWW() instead.
		/// </summary>
		public virtual string ProfileName2() {
			string result = this.sender.GetAs2From();
			return result;
		}

		/// <summary>
		/// Writes As2From; an EdiException from the sender, for example on a value it rejects,
		/// reaches the caller as ClientException.
		/// </summary>
		public virtual void ProfileName(string value) {
			try {
				this.sender.SetAs2From(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads GetAs2To; the one-string overload below writes the same value through SetAs2To.
		/// </summary>
		public virtual string SignatureAlgorithm() {
			string result = this.sender.GetAs2To();
			return result;
		}

		/// <summary>
		/// Writes As2To, wrapping any EdiException; the constructor started this value as an empty
		/// string.
		/// </summary>
		public virtual void SignatureAlgorithm(string value) {
			try {
				this.sender.SetAs2To(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads GetAs2Version; this wrapper has no matching setter for it.
		/// </summary>
		public virtual string EncryptionAlgorithm() {
			string result = this.sender.GetAs2Version();
			return result;
		}
        /// <summary>
        /// Reads GetAsyncMdnInfoDir. The string overload below writes it, while
        /// CompressionMethod(int) writes the compression format instead, so the argument type picks
        /// which setting changes.
        /// </summary>
        public virtual string CompressionMethod() {
            string result = this.sender.GetAsyncMdnInfoDir();
            return result;
        }

        /// <summary>
        /// Writes the async MDN info directory; a call with a string argument binds to this
        /// overload, never to the int one.
        /// </summary>
        public virtual void CompressionMethod(string value) {
			try {
				this.sender.SetAsyncMdnInfoDir(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Indexes GetAttachments, casts the element to RoutedPayload and returns its n() value.
		/// There is no try here, so an EdiException or a failed cast reaches the caller unwrapped,
		/// and out-of-range indexes are left to the collection.
		/// </summary>
		public virtual string PartContent(int index) {
			string result = ((RoutedPayload)this.sender.GetAttachments()[index]).n();
			return result;
		}

		/// <summary>
		/// Writes dhR on the attachment at index; only an EdiException is turned into
		/// ClientException, so a failed cast or a bad index still surfaces as its own exception
		/// type.
		/// </summary>
		public virtual void PartContent(int index, string value) {
			try {
				((RoutedPayload)this.sender.GetAttachments()[index]).dhR(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns whatever GetPayloadBytes hands back for the attachment; no copy is made in this
		/// method.
		/// </summary>
		public virtual byte[] PartBytes(int index) {
			byte[] result = ((RoutedPayload)this.sender.GetAttachments()[index]).GetPayloadBytes();
			return result;
		}

		/// <summary>
		/// Reads the same bytes as PartBytes(int) and decodes them with TextCodec2.n, passing the
		/// sender's ov() value; unlike the plain getters this one wraps EdiException.
		/// </summary>
		public virtual string PartText(int index) {
			try {
				return TextCodec2.n(((RoutedPayload)this.sender.GetAttachments()[index]).GetPayloadBytes(), this.sender.ov());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The array is cloned before it is stored, so changes the caller makes to its own array
		/// afterwards do not reach the one handed over; a null value is passed on as null.
		/// </summary>
		public virtual void PartBytes(int pos, byte[] value) {
			try {
				((RoutedPayload)this.sender.GetAttachments()[pos]).SetPayloadBytes((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Takes the bytes through ByteConverter.BQ with the given offset and length instead of
		/// cloning the whole array, so only that slice's handling in BQ decides what is stored.
		/// </summary>
		public virtual void PartBytes(int pos, byte[] value, int byteOffset, int byteLen) {
			try {
				((RoutedPayload)this.sender.GetAttachments()[pos]).SetPayloadBytes((byte[])ByteConverter.BQ(value, byteOffset, byteLen));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Converts the string to bytes with ByteConverter.sQ and stores them as the attachment
		/// payload; PartText(int) is the reading side.
		/// </summary>
		public virtual void PartText(int pos, string value) {
			try {
				((RoutedPayload)this.sender.GetAttachments()[pos]).SetPayloadBytes(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads ddJ of the attachment at index; dgv in the overload below writes the same field.
		/// </summary>
		public virtual string PartFileName(int index) {
			string result = ((RoutedPayload)this.sender.GetAttachments()[index]).ddJ();
			return result;
		}

		/// <summary>
		/// Writes the attachment's file name through dgv, wrapping EdiException.
		/// </summary>
		public virtual void PartFileName(int index, string value) {
			try {
				((RoutedPayload)this.sender.GetAttachments()[index]).dgv(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
        /// <summary>
        /// Reads P() of the attachment; note that this is a different type from the MessageHeader
        /// and KeyMaterial elements used elsewhere.
        /// </summary>
        public virtual string PartContentType(int index) {
			string result = ((RoutedPayload)this.sender.GetAttachments()[index]).P();
			return result;
		}

		/// <summary>
		/// Writes the attachment's content type through dhQ.
		/// </summary>
		public virtual void PartContentType(int index, string value) {
			try {
				((RoutedPayload)this.sender.GetAttachments()[index]).dhQ(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns GetPrimaryAddress of the attachment cast to Stream; a null result stays null
		/// through the cast.
		/// </summary>
		public virtual Stream PartStream(int index) {
			Stream result = (Stream)((RoutedPayload)this.sender.GetAttachments()[index]).GetPrimaryAddress();
			return result;
		}

		/// <summary>
		/// The Stream is cast to NativeStream before it is stored; any exception from that cast
		/// that is not an EdiException passes through unwrapped.
		/// </summary>
		public virtual void PartStream(int pos, Stream value) {
			try {
				((RoutedPayload)this.sender.GetAttachments()[pos]).SetPrimaryAddress((NativeStream)value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads s() of the attachment at index; dgz below writes it.
		/// </summary>
		public virtual string PartEncoding(int index) {
			string result = ((RoutedPayload)this.sender.GetAttachments()[index]).s();
			return result;
		}

		/// <summary>
		/// Writes the attachment's encoding through dgz, wrapping EdiException.
		/// </summary>
		public virtual void PartEncoding(int index, string value) {
			try {
				((RoutedPayload)this.sender.GetAttachments()[index]).dgz(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns GetSecondaryAddress cast to Stream, the second stream slot of the attachment
		/// next to PartStream's primary one.
		/// </summary>
		public virtual Stream PartWriter(int index) {
			Stream result = (Stream)((RoutedPayload)this.sender.GetAttachments()[index]).GetSecondaryAddress();
			return result;
		}

		/// <summary>
		/// Same cast to NativeStream as PartStream(int, Stream), but stored through
		/// SetSecondaryAddress.
		/// </summary>
		public virtual void PartWriter(int pos, Stream value) {
			try {
				((RoutedPayload)this.sender.GetAttachments()[pos]).SetSecondaryAddress((NativeStream)value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dha() of the MessageHeader at index in GetCemDetails; the Header* methods that
		/// take an index all use this collection, while those without one go through GetSslCert.
		/// </summary>
		public virtual bool HeaderEnabled(int index) {
			bool result = ((MessageHeader)this.sender.GetCemDetails()[index]).dha();
			return result;
		}

		/// <summary>
		/// Writes the header flag through H, wrapping EdiException.
		/// </summary>
		public virtual void HeaderEnabled(int index, bool value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).H(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// HeaderName(int) reads the indexed header's dhE(); HeaderName() without an index reads a
		/// field of GetSslCert instead.
		/// </summary>
		public virtual string HeaderName(int index) {
			string result = ((MessageHeader)this.sender.GetCemDetails()[index]).dhE();
			return result;
		}

		/// <summary>
		/// Writes the indexed header's name through M.
		/// </summary>
		public virtual void HeaderName(int index, string value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).M(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dhB() of the indexed header; G below writes it.
		/// </summary>
		public virtual string HeaderValue(int index) {
			string result = ((MessageHeader)this.sender.GetCemDetails()[index]).dhB();
			return result;
		}

		/// <summary>
		/// Writes the indexed header's value through G.
		/// </summary>
		public virtual void HeaderValue(int index, string value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).G(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// HeaderDescription(int) reads dhN() of the indexed header, unlike HeaderDescription()
		/// which reads the SslCert object.
		/// </summary>
		public virtual string HeaderDescription(int index) {
			string result = ((MessageHeader)this.sender.GetCemDetails()[index]).dhN();
			return result;
		}

		/// <summary>
		/// With an int first argument this overload writes the indexed header through r;
		/// HeaderDescription(string) alone writes the SslCert object.
		/// </summary>
		public virtual void HeaderDescription(int index, string value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).r(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the dho() bytes of the indexed header as given, without copying.
		/// </summary>
		public virtual byte[] HeaderBytes(int index) {
			byte[] result = ((MessageHeader)this.sender.GetCemDetails()[index]).dho();
			return result;
		}
		/// <summary>
		/// Decodes the same dho() bytes with TextCodec2.n and the sender's ov() value, wrapping
		/// EdiException.
		/// </summary>
		public virtual string HeaderText(int index) {
			try {
				return TextCodec2.n(((MessageHeader)this.sender.GetCemDetails()[index]).dho(), this.sender.ov());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the whole array before handing it to Z; null stays null.
		/// </summary>
		public virtual void HeaderBytes(int pos, byte[] value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[pos]).Z((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes the slice through ByteConverter.BQ to Z; no clone is made here.
		/// </summary>
		public virtual void HeaderBytes(int pos, byte[] value, int byteOffset, int byteLen) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[pos]).Z((byte[])ByteConverter.BQ(value, byteOffset, byteLen));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes the string with ByteConverter.sQ and stores it through Z, the same store
		/// HeaderBytes uses.
		/// </summary>
		public virtual void HeaderText(int pos, string value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[pos]).Z(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dhp() of the indexed header; xG below writes it.
		/// </summary>
		public virtual string HeaderCharset(int index) {
			string result = ((MessageHeader)this.sender.GetCemDetails()[index]).dhp();
			return result;
		}

		/// <summary>
		/// Writes the indexed header's charset through xG.
		/// </summary>
		public virtual void HeaderCharset(int index, string value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).xG(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the indexed header's dhF() integer; no range is enforced in this wrapper.
		/// </summary>
		public virtual int HeaderPriority(int index) {
			int result = ((MessageHeader)this.sender.GetCemDetails()[index]).dhF();
			return result;
		}

		/// <summary>
		/// Writes the integer through K with no range check here; any rejection comes from K as an
		/// EdiException.
		/// </summary>
		public virtual void HeaderPriority(int index, int value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).K(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dhv() of the indexed header.
		/// </summary>
		public virtual string HeaderOrigin(int index) {
			string result = ((MessageHeader)this.sender.GetCemDetails()[index]).dhv();
			return result;
		}

		/// <summary>
		/// Writes the indexed header through xr.
		/// </summary>
		public virtual void HeaderOrigin(int index, string value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).xr(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the indexed header's dhJ() integer.
		/// </summary>
		public virtual int HeaderSize(int index) {
			int result = ((MessageHeader)this.sender.GetCemDetails()[index]).dhJ();
			return result;
		}

		/// <summary>
		/// Writes the integer through O; values are not checked in this wrapper.
		/// </summary>
		public virtual void HeaderSize(int index, int value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).O(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dhY() of the indexed header.
		/// </summary>
		public virtual string HeaderTarget(int index) {
			string result = ((MessageHeader)this.sender.GetCemDetails()[index]).dhY();
			return result;
		}

		/// <summary>
		/// Writes the indexed header through t.
		/// </summary>
		public virtual void HeaderTarget(int index, string value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).t(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dhu() of the indexed header.
		/// </summary>
		public virtual string HeaderSource(int index) {
			string result = ((MessageHeader)this.sender.GetCemDetails()[index]).dhu();
			return result;
		}

		/// <summary>
		/// Writes the indexed header through D.
		/// </summary>
		public virtual void HeaderSource(int index, string value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).D(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dhC() of the indexed header.
		/// </summary>
		public virtual string HeaderLabel(int index) {
			string result = ((MessageHeader)this.sender.GetCemDetails()[index]).dhC();
			return result;
		}

		/// <summary>
		/// Writes the indexed header through V, wrapping EdiException.
		/// </summary>
		public virtual void HeaderLabel(int index, string value) {
			try {
				((MessageHeader)this.sender.GetCemDetails()[index]).V(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the sender's compression format code, the same integer CompressionName
		/// translates; the constructor set it to 0.
		/// </summary>
		public virtual int PartCount() {
			int result = this.sender.GetCompressionFormat();
			return result;
		}

		/// <summary>
		/// Translates the code from PartCount() into a name. For example a code of 1 gives "ZLIB";
		/// a code of 2 reaches the default branch and ends as a ClientException whose inner message
		/// names the value 2.
		/// </summary>
		public virtual string CompressionName() {
			string result;
			try {
				// Calls the virtual PartCount rather than the sender directly, so a subclass
				// override of PartCount changes the name returned here.
				int code = this.PartCount();
				switch (code) {
				case 0:
					result = "NONE";
					break;
				case 1:
					result = "ZLIB";
					break;
				default:
					// Thrown inside the try so the catch below wraps it like any EdiException from
					// the sender.
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Sets the compression format code; CompressionMethod2 routes its names here, and any
		/// code, even one CompressionName cannot name, is passed on unchecked.
		/// </summary>
		public virtual void CompressionMethod(int value) {
			try {
				this.sender.SetCompressionFormat(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Maps a case-insensitive name to a compression code: "zlib" becomes "ZLIB" and calls
		/// CompressionMethod(1). A null or unknown name raises EdiException inside the try and
		/// leaves as ClientException.
		/// </summary>
		public virtual void CompressionMethod2(string name) {
			try {
				// flag is true for a non-null name, so the throw below runs only when name is null
				// and ToUpper is never called on null.
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				// ToUpper without arguments uses the current culture, so matching depends on that
				// culture's casing rules.
				string upper = name.ToUpper();
				switch (upper) {
				case "NONE":
					// The int overload does its own wrapping, so a sender error there already
					// comes back as ClientException.
					this.CompressionMethod(0);
					break;
				case "ZLIB":
					this.CompressionMethod(1);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads P() of the AttributeItem at index in the sender's RO() collection; the Receipt*
		/// methods that take an index all use it.
		/// </summary>
		public virtual string ReceiptName(int index) {
			string result = ((AttributeItem)this.sender.RO()[index]).P();
			return result;
		}

		/// <summary>
		/// Reads s() of the indexed AttributeItem; this wrapper has no setter for it.
		/// </summary>
		public virtual string ReceiptEmail(int index) {
			string result = ((AttributeItem)this.sender.RO()[index]).s();
			return result;
		}

		/// <summary>
		/// Reads A() of the indexed AttributeItem; U in the overload below writes it.
		/// </summary>
		public virtual string ReceiptUrl(int index) {
			string result = ((AttributeItem)this.sender.RO()[index]).A();
			return result;
		}

		/// <summary>
		/// Writes the indexed AttributeItem through U, wrapping EdiException.
		/// </summary>
		public virtual void ReceiptUrl(int index, string value) {
			try {
				((AttributeItem)this.sender.RO()[index]).U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads G() of the indexed AttributeItem, read-only here.
		/// </summary>
		public virtual string ReceiptSubject(int index) {
			string result = ((AttributeItem)this.sender.RO()[index]).G();
			return result;
		}

		/// <summary>
		/// Returns the O() flag of the indexed AttributeItem.
		/// </summary>
		public virtual bool ReceiptRequired(int index) {
			bool result = ((AttributeItem)this.sender.RO()[index]).O();
			return result;
		}

		/// <summary>
		/// Reads n() of the indexed AttributeItem; r below writes it.
		/// </summary>
		public virtual string ReceiptCertificate(int index) {
			string result = ((AttributeItem)this.sender.RO()[index]).n();
			return result;
		}

		/// <summary>
		/// Writes the indexed AttributeItem through r.
		/// </summary>
		public virtual void ReceiptCertificate(int index, string value) {
			try {
				((AttributeItem)this.sender.RO()[index]).r(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Hands a default-built SendRequest to SetPayload; the Payload* accessors then work on
		/// whatever GetPayload returns.
		/// </summary>
		public virtual void ClearPayloads() {
			try {
				this.sender.SetPayload(new SendRequest());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds a SendRequest from a clone of the bytes and the type string, so later changes to
		/// the caller's array do not affect the request.
		/// </summary>
		public virtual void AddPayload(byte[] value, string type) {
			try {
				this.sender.SetPayload(new SendRequest((byte[])((value == null) ? null : ((byte[])value.Clone())), type));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// String form of AddPayload; the text goes into the SendRequest constructor as is.
		/// </summary>
		public virtual void AddPayload(string value, string type) {
			try {
				this.sender.SetPayload(new SendRequest(value, type));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Lets callers test for a payload first, because the Payload* getters dereference
		/// GetPayload() without a null check and would throw NullReferenceException.
		/// </summary>
		public virtual bool PayloadAbsent() {
			try {
				return this.sender.GetPayload() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dhJ() of the current payload as given.
		/// </summary>
		public virtual byte[] PayloadBytes() {
			byte[] result = this.sender.GetPayload().dhJ();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it with dSQ on the current payload.
		/// </summary>
		public virtual void PayloadBytes(byte[] value) {
			try {
				this.sender.GetPayload().dSQ((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the slice produced by ByteConverter.BQ through dSQ, the same store as the
		/// whole-array overload.
		/// </summary>
		public virtual void PayloadBytes(byte[] value, int offset, int length) {
			try {
				this.sender.GetPayload().dSQ((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes the text with ByteConverter.sQ and stores it through dSQ.
		/// </summary>
		public virtual void PayloadText(string value) {
			try {
				this.sender.GetPayload().dSQ(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dhx() of the current payload; dSE below writes it.
		/// </summary>
		public virtual string PayloadFileName() {
			string result = this.sender.GetPayload().dhx();
			return result;
		}

		/// <summary>
		/// Writes the payload file name through dSE.
		/// </summary>
		public virtual void PayloadFileName(string value) {
			try {
				this.sender.GetPayload().dSE(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dhY() of the current payload.
		/// </summary>
		public virtual string PayloadMimeType() {
			string result = this.sender.GetPayload().dhY();
			return result;
		}

		/// <summary>
		/// Writes the payload's MIME type through dSu.
		/// </summary>
		public virtual void PayloadMimeType(string value) {
			try {
				this.sender.GetPayload().dSu(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dha() of the current payload cast to Stream.
		/// </summary>
		public virtual Stream PayloadStream() {
			Stream result = (Stream)this.sender.GetPayload().dha();
			return result;
		}

		/// <summary>
		/// Casts the Stream to NativeStream and stores it through dSx; only EdiException is
		/// wrapped.
		/// </summary>
		public virtual void PayloadStream(Stream value) {
			try {
				this.sender.GetPayload().dSx((NativeStream)value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dho() of the current payload.
		/// </summary>
		public virtual string PayloadDescription() {
			string result = this.sender.GetPayload().dho();
			return result;
		}

		/// <summary>
		/// Writes the payload description through dSa.
		/// </summary>
		public virtual void PayloadDescription(string value) {
			try {
				this.sender.GetPayload().dSa(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the payload's dhF() value cast to Stream, a second stream slot next to
		/// PayloadStream.
		/// </summary>
		public virtual Stream PayloadEncoding() {
			Stream result = (Stream)this.sender.GetPayload().dhF();
			return result;
		}

		/// <summary>
		/// Casts to NativeStream and stores through dSY.
		/// </summary>
		public virtual void PayloadEncoding(Stream value) {
			try {
				this.sender.GetPayload().dSY((NativeStream)value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the encryption algorithm string, which starts as the constructor's default.
		/// </summary>
		public virtual string OutboxPath() {
			string result = this.sender.GetEncryptionAlgorithm();
			return result;
		}

		/// <summary>
		/// Replaces the encryption algorithm string; validation, if any, is up to the sender.
		/// </summary>
		public virtual void OutboxPath(string value) {
			try {
				this.sender.SetEncryptionAlgorithm(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the sender's Etag value, an empty string until InboxPath(string) changes it.
		/// </summary>
		public virtual string InboxPath() {
			string result = this.sender.GetEtag();
			return result;
		}

		/// <summary>
		/// Writes the Etag value through SetEtag.
		/// </summary>
		public virtual void InboxPath(string value) {
			try {
				this.sender.SetEtag(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes a new ResetRequest to the sender's wR; the Certificate* and Proxy* accessors that
		/// follow read Uy().
		/// </summary>
		public virtual void ClearCertificates() {
			try {
				this.sender.wR(new ResetRequest());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Lets callers check Uy() for null before the Certificate* and Proxy* getters, which
		/// dereference it directly.
		/// </summary>
		public virtual bool CertificateAbsent() {
			try {
				return this.sender.Uy() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the M() flag of Uy().
		/// </summary>
		public virtual bool CertificateEnabled() {
			bool result = this.sender.Uy().M();
			return result;
		}

		/// <summary>
		/// Writes the flag through Uy().D.
		/// </summary>
		public virtual void CertificateEnabled(bool value) {
			try {
				this.sender.Uy().D(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the K() code of Uy(), the value CertificateModeName translates.
		/// </summary>
		public virtual int CertificateMode() {
			int result = this.sender.Uy().K();
			return result;
		}

		/// <summary>
		/// Maps codes 0 to 3 and 10 to names; 10 gives "SOCKS4A", while 4 to 9 and anything else
		/// fall to the default branch and end as ClientException.
		/// </summary>
		public virtual string CertificateModeName() {
			string result;
			try {
				// Reads through the virtual CertificateMode() so overrides are honoured here.
				int code = this.CertificateMode();
				switch (code) {
				case 0:
					result = "NONE";
					break;
				case 1:
					result = "TUNNEL";
					break;
				case 2:
					result = "SOCKS4";
					break;
				case 3:
					result = "SOCKS5";
					break;
				case 10:
					result = "SOCKS4A";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes any code through Uy().K with no check against the names table.
		/// </summary>
		public virtual void CertificateMode(int value) {
			try {
				this.sender.Uy().K(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same name lookup pattern as CompressionMethod2: "socks4a" becomes "SOCKS4A" and calls
		/// CertificateMode(10); null or unknown names end as ClientException.
		/// </summary>
		public virtual void CertificateMode(string name) {
			try {
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				string upper = name.ToUpper();
				switch (upper) {
				case "NONE":
					this.CertificateMode(0);
					break;
				case "TUNNEL":
					this.CertificateMode(1);
					break;
				case "SOCKS4":
					this.CertificateMode(2);
					break;
				case "SOCKS5":
					this.CertificateMode(3);
					break;
				case "SOCKS4A":
					this.CertificateMode(10);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads f() of Uy(); n below writes it.
		/// </summary>
		public virtual string ProxyHost() {
			string result = this.sender.Uy().f();
			return result;
		}

		/// <summary>
		/// Writes the value through Uy().n.
		/// </summary>
		public virtual void ProxyHost(string value) {
			try {
				this.sender.Uy().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads L() of Uy().
		/// </summary>
		public virtual string ProxyUser() {
			string result = this.sender.Uy().L();
			return result;
		}

		/// <summary>
		/// Writes the value through Uy().G.
		/// </summary>
		public virtual void ProxyUser(string value) {
			try {
				this.sender.Uy().G(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns t() of Uy() as an integer with no range applied here.
		/// </summary>
		public virtual int ProxyPort() {
			int result = this.sender.Uy().t();
			return result;
		}

		/// <summary>
		/// Writes the integer through Uy().c; any range check belongs to that method.
		/// </summary>
		public virtual void ProxyPort(int value) {
			try {
				this.sender.Uy().c(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads b() of Uy().
		/// </summary>
		public virtual string ProxyPassword() {
			string result = this.sender.Uy().b();
			return result;
		}

		/// <summary>
		/// Writes the value through Uy().I.
		/// </summary>
		public virtual void ProxyPassword(string value) {
			try {
				this.sender.Uy().I(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads bs() directly on the sender, not on Uy().
		/// </summary>
		public virtual string ProxyHostName() {
			string result = this.sender.bs();
			return result;
		}

		/// <summary>
		/// Writes the value through the sender's OI.
		/// </summary>
		public virtual void ProxyHostName(string value) {
			try {
				this.sender.OI(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads pY() on the sender.
		/// </summary>
		public virtual string ProxyType() {
			string result = this.sender.pY();
			return result;
		}

		/// <summary>
		/// Writes the value through the sender's ddv.
		/// </summary>
		public virtual void ProxyType(string value) {
			try {
				this.sender.ddv(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads GetLogOutputFile, while the string overload below writes SetLogDirectory, so what
		/// is read here is not the value that overload stores.
		/// </summary>
		public virtual string LocalAddress() {
			string result = this.sender.GetLogOutputFile();
			return result;
		}

		/// <summary>
		/// Writes the log directory; RemoteHost() is the method that reads it back through
		/// GetLogDirectory.
		/// </summary>
		public virtual void LocalAddress(string value) {
			try {
				this.sender.SetLogDirectory(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads GetLogDirectory, set to an empty string by the constructor and changed by
		/// LocalAddress(string).
		/// </summary>
		public virtual string RemoteHost() {
			string result = this.sender.GetLogDirectory();
			return result;
		}

		/// <summary>
		/// Reads GetAsyncMdnUrl; MessageId(string) is the method that writes it.
		/// </summary>
		public virtual string RemoteUser() {
			string result = this.sender.GetAsyncMdnUrl();
			return result;
		}

		/// <summary>
		/// Writes the async MDN URL, which RemoteUser() then reads.
		/// </summary>
		public virtual void MessageId(string value) {
			try {
				this.sender.SetAsyncMdnUrl(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the MDN options string seeded in the constructor.
		/// </summary>
		public virtual string MessageSubject() {
			string result = this.sender.GetMdnOptions();
			return result;
		}

		/// <summary>
		/// Replaces the MDN options string through SetMdnOptions.
		/// </summary>
		public virtual void MessageSubject(string value) {
			try {
				this.sender.SetMdnOptions(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Hands a default-built MimeMessage to ParseMdn; the Signature* accessors then read
		/// GetMdn().
		/// </summary>
		public virtual void ClearSignatures() {
			try {
				this.sender.ParseMdn(new MimeMessage());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds a MimeMessage from the type and a clone of the image bytes, then passes it to
		/// ParseMdn.
		/// </summary>
		public virtual void AddSignature(string type, byte[] image) {
			try {
				this.sender.ParseMdn(new MimeMessage(type, (byte[])((image == null) ? null : ((byte[])image.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Lets callers check GetMdn() for null before the Signature* getters, which dereference it
		/// directly.
		/// </summary>
		public virtual bool SignatureAbsent() {
			try {
				return this.sender.GetMdn() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns GetBody of the current MDN as given.
		/// </summary>
		public virtual byte[] SignatureBytes() {
			byte[] result = this.sender.GetMdn().GetBody();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through SetBody.
		/// </summary>
		public virtual void SignatureBytes(byte[] value) {
			try {
				this.sender.GetMdn().SetBody((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the slice from ByteConverter.BQ through SetBody.
		/// </summary>
		public virtual void SignatureBytes(byte[] value, int offset, int length) {
			try {
				this.sender.GetMdn().SetBody((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes the text with ByteConverter.sQ and stores it through SetBody.
		/// </summary>
		public virtual void SignatureText(string value) {
			try {
				this.sender.GetMdn().SetBody(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns GetPartCount of the current MDN.
		/// </summary>
		public virtual int SignatureSize() {
			int result = this.sender.GetMdn().GetPartCount();
			return result;
		}

		/// <summary>
		/// Returns GetCurrentPartName, which works together with the part index set by
		/// SignatureIndex(int).
		/// </summary>
		public virtual string SignatureName() {
			string result = this.sender.GetMdn().GetCurrentPartName();
			return result;
		}

		/// <summary>
		/// Reads the MDN's current part index.
		/// </summary>
		public virtual int SignatureIndex() {
			int result = this.sender.GetMdn().GetPartIndex();
			return result;
		}

		/// <summary>
		/// Moves the MDN's part index; SignatureName() and SignatureIssuer() read through
		/// GetCurrentPartName and GetCurrentPartBody of the same MDN.
		/// </summary>
		public virtual void SignatureIndex(int value) {
			try {
				this.sender.GetMdn().SetPartIndex(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the MDN's content type header.
		/// </summary>
		public virtual string SignatureType() {
			string result = this.sender.GetMdn().GetContentTypeHeader();
			return result;
		}

		/// <summary>
		/// Writes the MDN's content type header through SetContentTypeHeader.
		/// </summary>
		public virtual void SignatureType(string value) {
			try {
				this.sender.GetMdn().SetContentTypeHeader(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns GetCurrentPartBody, the body at the part index chosen through
		/// SignatureIndex(int).
		/// </summary>
		public virtual string SignatureIssuer() {
			string result = this.sender.GetMdn().GetCurrentPartBody();
			return result;
		}

		/// <summary>
		/// Returns GetPlainText of the current MDN.
		/// </summary>
		public virtual string SignatureSerial() {
			string result = this.sender.GetMdn().GetPlainText();
			return result;
		}

		/// <summary>
		/// Returns GetHumanReadable of the current MDN.
		/// </summary>
		public virtual string SignatureThumbprint() {
			string result = this.sender.GetMdn().GetHumanReadable();
			return result;
		}

		/// <summary>
		/// Returns GetReceivedMic of the current MDN.
		/// </summary>
		public virtual string SignatureSubject() {
			string result = this.sender.GetMdn().GetReceivedMic();
			return result;
		}

		/// <summary>
		/// Returns GetProtocolType of the current MDN.
		/// </summary>
		public virtual string SignatureValidity() {
			string result = this.sender.GetMdn().GetProtocolType();
			return result;
		}

		/// <summary>
		/// Reads GetMdnTo, an empty string until the overload below changes it.
		/// </summary>
		public virtual string ReceiptEnabled() {
			string result = this.sender.GetMdnTo();
			return result;
		}

		/// <summary>
		/// Writes the MDN-To value through SetMdnTo.
		/// </summary>
		public virtual void ReceiptEnabled(string value) {
			try {
				this.sender.SetMdnTo(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads GetMessageId from the sender.
		/// </summary>
		public virtual string ReceiptHost() {
			string result = this.sender.GetMessageId();
			return result;
		}

		/// <summary>
		/// Writes the message id through SetMessageId.
		/// </summary>
		public virtual void ReceiptHost(string value) {
			try {
				this.sender.SetMessageId(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads GetOriginalMic, while the overload below passes its value to ParseReceivedMic, so
		/// reading and writing go through different sender members.
		/// </summary>
		public virtual string ReceiptPath() {
			string result = this.sender.GetOriginalMic();
			return result;
		}

		/// <summary>
		/// Passes the caller's string to ParseReceivedMic, the same call the constructor makes with
		/// an empty string.
		/// </summary>
		public virtual void ReceiptPath(string value) {
			try {
				this.sender.ParseReceivedMic(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Hands a default AuthorizationEntry to jP; the Attachment* and Authentication* accessors
		/// below read bP().
		/// </summary>
		public virtual void ClearAttachments() {
			try {
				this.sender.jP(new AuthorizationEntry());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds an AuthorizationEntry from address and port only.
		/// </summary>
		public virtual void AddAttachment(string bypassAddr, int bypassPort) {
			try {
				this.sender.jP(new AuthorizationEntry(bypassAddr, bypassPort));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds an AuthorizationEntry that also carries the user and password strings.
		/// </summary>
		public virtual void AddAttachment(string bypassAddr, int bypassPort, string bypassUser, string bypassPassword
		) {
			try {
				this.sender.jP(new AuthorizationEntry(bypassAddr, bypassPort, bypassUser, bypassPassword));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Lets callers check bP() for null before the getters below, which dereference it
		/// directly.
		/// </summary>
		public virtual bool AttachmentAbsent() {
			try {
				return this.sender.bP() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns n() of bP(), the code AuthenticationName translates.
		/// </summary>
		public virtual int AttachmentCount() {
			int result = this.sender.bP().n();
			return result;
		}

		/// <summary>
		/// Maps codes 0 to 5 to names; for example 4 gives "NTLM", and 6 or more ends as
		/// ClientException naming the value.
		/// </summary>
		public virtual string AuthenticationName() {
			string result;
			try {
				// Reads through the virtual AttachmentCount(), so an override changes the name
				// returned.
				int code = this.AttachmentCount();
				switch (code) {
				case 0:
					result = "BASIC";
					break;
				case 1:
					result = "DIGEST";
					break;
				case 2:
					result = "PROPRIETARY";
					break;
				case 3:
					result = "NONE";
					break;
				case 4:
					result = "NTLM";
					break;
				case 5:
					result = "NEGOTIATE";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code through bP().U with no range check here.
		/// </summary>
		public virtual void AuthenticationScheme(int value) {
			try {
				this.sender.bP().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Name lookup for the scheme: "negotiate" becomes "NEGOTIATE" and calls
		/// AuthenticationScheme(5); null and unknown names end as ClientException.
		/// </summary>
		public virtual void AuthenticationScheme(string name) {
			try {
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				string upper = name.ToUpper();
				switch (upper) {
				case "BASIC":
					this.AuthenticationScheme(0);
					break;
				case "DIGEST":
					this.AuthenticationScheme(1);
					break;
				case "PROPRIETARY":
					this.AuthenticationScheme(2);
					break;
				case "NONE":
					this.AuthenticationScheme(3);
					break;
				case "NTLM":
					this.AuthenticationScheme(4);
					break;
				case "NEGOTIATE":
					this.AuthenticationScheme(5);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the w() flag of bP().
		/// </summary>
		public virtual bool AuthenticationEnabled() {
			bool result = this.sender.bP().w();
			return result;
		}

		/// <summary>
		/// Writes the flag through bP().q.
		/// </summary>
		public virtual void AuthenticationEnabled(bool value) {
			try {
				this.sender.bP().q(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads X() of bP().
		/// </summary>
		public virtual string AuthenticationUser() {
			string result = this.sender.bP().X();
			return result;
		}

		/// <summary>
		/// Writes the value through bP().K.
		/// </summary>
		public virtual void AuthenticationUser(string value) {
			try {
				this.sender.bP().K(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns U() of bP() as an integer.
		/// </summary>
		public virtual int AuthenticationLevel() {
			int result = this.sender.bP().U();
			return result;
		}

		/// <summary>
		/// Writes the integer through bP().s.
		/// </summary>
		public virtual void AuthenticationLevel(int value) {
			try {
				this.sender.bP().s(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads K() of bP().
		/// </summary>
		public virtual string AuthenticationRealm() {
			string result = this.sender.bP().K();
			return result;
		}

		/// <summary>
		/// Writes the value through bP().H.
		/// </summary>
		public virtual void AuthenticationRealm(string value) {
			try {
				this.sender.bP().H(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns t() of bP(), the code TunnelModeName translates.
		/// </summary>
		public virtual int TunnelMode() {
			int result = this.sender.bP().t();
			return result;
		}

		/// <summary>
		/// Maps codes 0 to 3 to names; for example 2 gives "NEVER", and any other code ends as
		/// ClientException.
		/// </summary>
		public virtual string TunnelModeName() {
			string result;
			try {
				int code = this.TunnelMode();
				switch (code) {
				case 0:
					result = "AUTOMATIC";
					break;
				case 1:
					result = "ALWAYS";
					break;
				case 2:
					result = "NEVER";
					break;
				case 3:
					result = "TUNNEL";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code through bP().M with no check against the names.
		/// </summary>
		public virtual void TunnelMode(int value) {
			try {
				this.sender.bP().M(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Name lookup for tunnel mode: "always" becomes "ALWAYS" and calls TunnelMode(1); null and
		/// unknown names end as ClientException.
		/// </summary>
		public virtual void TunnelMode(string name) {
			try {
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				string upper = name.ToUpper();
				switch (upper) {
				case "AUTOMATIC":
					this.TunnelMode(0);
					break;
				case "ALWAYS":
					this.TunnelMode(1);
					break;
				case "NEVER":
					this.TunnelMode(2);
					break;
				case "TUNNEL":
					this.TunnelMode(3);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads O() of bP().
		/// </summary>
		public virtual string TunnelHost() {
			string result = this.sender.bP().O();
			return result;
		}

		/// <summary>
		/// Writes the value through bP().b.
		/// </summary>
		public virtual void TunnelHost(string value) {
			try {
				this.sender.bP().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes a default-built KeyMaterial to SetReceiptSignerCert; the File* methods without an
		/// index then go through GetReceiptSignerCert.
		/// </summary>
		public virtual void ClearFiles() {
			try {
				this.sender.SetReceiptSignerCert(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from a single string and passes it to SetReceiptSignerCert.
		/// </summary>
		public virtual void AddFile(string pin) {
			try {
				this.sender.SetReceiptSignerCert(new KeyMaterial(pin));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the bytes before building the KeyMaterial, so the caller's array is not handed
		/// over.
		/// </summary>
		public virtual void AddFile(byte[] pin) {
			try {
				this.sender.SetReceiptSignerCert(new KeyMaterial((byte[])((pin == null) ? null : ((byte[])pin.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from an encoding code, a certificate string, a subject and an
		/// algorithm name.
		/// </summary>
		public virtual void AddFile(int encoding, string publicKeyCert, string keyCertSubject, string algorithm
		) {
			try {
				this.sender.SetReceiptSignerCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, algorithm));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same as the four-argument string form with a user name added.
		/// </summary>
		public virtual void AddFile(int encoding, string publicKeyCert, string keyCertSubject, string algorithm, string userName
		) {
			try {
				this.sender.SetReceiptSignerCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, algorithm, userName));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the password bytes before they go into the KeyMaterial; null stays null.
		/// </summary>
		public virtual void AddFile(int encoding, string publicKeyCert, string keyCertSubject, byte[] password
		) {
			try {
				this.sender.SetReceiptSignerCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, (byte[])((password == null) ? null : ((byte[])password.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Byte form of the certificate: the certificate array is cloned, the other arguments pass
		/// as given.
		/// </summary>
		public virtual void AddFile(int encoding, byte[] publicKeyCert, string keyCertSubject, string algorithm
		) {
			try {
				this.sender.SetReceiptSignerCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, algorithm));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the certificate bytes and adds a user name to the KeyMaterial.
		/// </summary>
		public virtual void AddFile(int encoding, byte[] publicKeyCert, string keyCertSubject, string algorithm, string userName
		) {
			try {
				this.sender.SetReceiptSignerCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, algorithm, userName));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both the certificate and password arrays are cloned separately before the KeyMaterial is
		/// built.
		/// </summary>
		public virtual void AddFile(int encoding, byte[] publicKeyCert, string keyCertSubject, byte[] password
		) {
			try {
				this.sender.SetReceiptSignerCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, (byte[])((password == null) ? null : ((byte[])password.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Lets callers check GetReceiptSignerCert() for null before the File* getters without an
		/// index, which dereference it directly.
		/// </summary>
		public virtual bool FileAbsent() {
			try {
				return this.sender.GetReceiptSignerCert() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWW() of the receipt signer certificate; FileName(int) reads the same field from
		/// GetEncryptionCerts instead.
		/// </summary>
		public virtual string FileName() {
			string result = this.sender.GetReceiptSignerCert().dWW();
			return result;
		}

		/// <summary>
		/// Returns ddu() of the receipt signer certificate as given.
		/// </summary>
		public virtual byte[] FileBytes() {
			byte[] result = this.sender.GetReceiptSignerCert().ddu();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through K.
		/// </summary>
		public virtual void FileBytes(byte[] value) {
			try {
				this.sender.GetReceiptSignerCert().K((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through K.
		/// </summary>
		public virtual void FileBytes(byte[] value, int offset, int length) {
			try {
				this.sender.GetReceiptSignerCert().K((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes the text with ByteConverter.sQ and stores it through K.
		/// </summary>
		public virtual void FileText(string value) {
			try {
				this.sender.GetReceiptSignerCert().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWi() of the receipt signer certificate.
		/// </summary>
		public virtual string FileMimeType() {
			string result = this.sender.GetReceiptSignerCert().dWi();
			return result;
		}

		/// <summary>
		/// Reads dWm(); y below writes it.
		/// </summary>
		public virtual string FileDescription() {
			string result = this.sender.GetReceiptSignerCert().dWm();
			return result;
		}

		/// <summary>
		/// Writes the value through y; FileDescription(int, string) writes the encryption
		/// certificate at an index instead.
		/// </summary>
		public virtual void FileDescription(string value) {
			try {
				this.sender.GetReceiptSignerCert().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dih() of the receipt signer certificate.
		/// </summary>
		public virtual string FileContentId() {
			string result = this.sender.GetReceiptSignerCert().dih();
			return result;
		}

		/// <summary>
		/// Reads dik() of the receipt signer certificate.
		/// </summary>
		public virtual string FileContentType() {
			string result = this.sender.GetReceiptSignerCert().dik();
			return result;
		}

		/// <summary>
		/// Reads diR() of the receipt signer certificate.
		/// </summary>
		public virtual string FileCharset() {
			string result = this.sender.GetReceiptSignerCert().diR();
			return result;
		}

		/// <summary>
		/// Reads dWR() of the receipt signer certificate.
		/// </summary>
		public virtual string FileEncoding() {
			string result = this.sender.GetReceiptSignerCert().dWR();
			return result;
		}

		/// <summary>
		/// Reads dWB() as a string.
		/// </summary>
		public virtual string FileCompressed() {
			string result = this.sender.GetReceiptSignerCert().dWB();
			return result;
		}

		/// <summary>
		/// Returns the dWS() flag.
		/// </summary>
		public virtual bool FileEncrypted() {
			bool result = this.sender.GetReceiptSignerCert().dWS();
			return result;
		}

		/// <summary>
		/// Reads dWl() as a string.
		/// </summary>
		public virtual string FileSignedFlag() {
			string result = this.sender.GetReceiptSignerCert().dWl();
			return result;
		}

		/// <summary>
		/// Reads dWN() of the receipt signer certificate.
		/// </summary>
		public virtual string FileOriginalName() {
			string result = this.sender.GetReceiptSignerCert().dWN();
			return result;
		}

		/// <summary>
		/// Reads dWx(); j below writes it.
		/// </summary>
		public virtual string FileTargetName() {
			string result = this.sender.GetReceiptSignerCert().dWx();
			return result;
		}

		/// <summary>
		/// Writes the value through j.
		/// </summary>
		public virtual void FileTargetName(string value) {
			try {
				this.sender.GetReceiptSignerCert().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dWY() as an integer.
		/// </summary>
		public virtual int FileSize() {
			int result = this.sender.GetReceiptSignerCert().dWY();
			return result;
		}

		/// <summary>
		/// Reads dWa() of the receipt signer certificate.
		/// </summary>
		public virtual string FileSource() {
			string result = this.sender.GetReceiptSignerCert().dWa();
			return result;
		}

		/// <summary>
		/// Reads dWF() of the receipt signer certificate.
		/// </summary>
		public virtual string FileLabel() {
			string result = this.sender.GetReceiptSignerCert().dWF();
			return result;
		}

		/// <summary>
		/// Returns ddS() bytes as given.
		/// </summary>
		public virtual byte[] FileHash() {
			byte[] result = this.sender.GetReceiptSignerCert().ddS();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through H.
		/// </summary>
		public virtual void FileHash(byte[] value) {
			try {
				this.sender.GetReceiptSignerCert().H((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through H.
		/// </summary>
		public virtual void FileHash(byte[] value, int offset, int length) {
			try {
				this.sender.GetReceiptSignerCert().H((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes the text with ByteConverter.sQ and stores it through H, the same store as
		/// FileHash.
		/// </summary>
		public virtual void FileHashText(string value) {
			try {
				this.sender.GetReceiptSignerCert().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads ddB(); X below writes it.
		/// </summary>
		public virtual string FileHashAlgorithm() {
			string result = this.sender.GetReceiptSignerCert().ddB();
			return result;
		}

		/// <summary>
		/// Writes the value through X.
		/// </summary>
		public virtual void FileHashAlgorithm(string value) {
			try {
				this.sender.GetReceiptSignerCert().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns ddN(), the code FileKindName translates.
		/// </summary>
		public virtual int FileKind() {
			int result = this.sender.GetReceiptSignerCert().ddN();
			return result;
		}

		/// <summary>
		/// Maps codes 0 to 23 and 99 to names; for example 3 gives "PFXBLOB" and 99 gives "AUTO",
		/// while 24 to 98 and other codes end as ClientException.
		/// </summary>
		public virtual string FileKindName() {
			string result;
			try {
				// Reads through the virtual FileKind() so an override is honoured.
				int code = this.FileKind();
				switch (code) {
				case 0:
					result = "USER";
					break;
				case 1:
					result = "MACHINE";
					break;
				case 2:
					result = "PFXFILE";
					break;
				case 3:
					result = "PFXBLOB";
					break;
				case 4:
					result = "JKSFILE";
					break;
				case 5:
					result = "JKSBLOB";
					break;
				case 6:
					result = "PEMKEY_FILE";
					break;
				case 7:
					result = "PEMKEY_BLOB";
					break;
				case 8:
					result = "PUBLIC_KEY_FILE";
					break;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					result = "P7BFILE";
					break;
				case 12:
					result = "P7BBLOB";
					break;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					result = "PPKFILE";
					break;
				case 15:
					result = "PPKBLOB";
					break;
				case 16:
					result = "XMLFILE";
					break;
				case 17:
					result = "XMLBLOB";
					break;
				case 18:
					result = "JWKFILE";
					break;
				case 19:
					result = "JWKBLOB";
					break;
				case 20:
					result = "SECURITY_KEY";
					break;
				case 21:
					result = "BCFKSFILE";
					break;
				case 22:
					result = "BCFKSBLOB";
					break;
				case 23:
					result = "PKCS11";
					break;
				case 99:
					result = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code through n on the receipt signer certificate. A one-int FileKind overload
		/// already exists as the indexed getter on GetEncryptionCerts, so FileKind(5) would read
		/// index 5 instead of setting anything; this setter is reached as FileKind2.
		/// </summary>
		public virtual void FileKind2(int value) {
			try {
				this.sender.GetReceiptSignerCert().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Name lookup that calls FileKind2: "pemkey_file" becomes "PEMKEY_FILE" and sets code 6;
		/// null and unknown names end as ClientException.
		/// </summary>
		public virtual void FileKind(string name) {
			try {
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				string upper = name.ToUpper();
				switch (upper) {
				case "USER":
					this.FileKind2(0);
					break;
				case "MACHINE":
					this.FileKind2(1);
					break;
				case "PFXFILE":
					this.FileKind2(2);
					break;
				case "PFXBLOB":
					this.FileKind2(3);
					break;
				case "JKSFILE":
					this.FileKind2(4);
					break;
				case "JKSBLOB":
					this.FileKind2(5);
					break;
				case "PEMKEY_FILE":
					this.FileKind2(6);
					break;
				case "PEMKEY_BLOB":
					this.FileKind2(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.FileKind2(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.FileKind2(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.FileKind2(10);
					break;
				case "P7BFILE":
					this.FileKind2(11);
					break;
				case "P7BBLOB":
					this.FileKind2(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.FileKind2(13);
					break;
				case "PPKFILE":
					this.FileKind2(14);
					break;
				case "PPKBLOB":
					this.FileKind2(15);
					break;
				case "XMLFILE":
					this.FileKind2(16);
					break;
				case "XMLBLOB":
					this.FileKind2(17);
					break;
				case "JWKFILE":
					this.FileKind2(18);
					break;
				case "JWKBLOB":
					this.FileKind2(19);
					break;
				case "SECURITY_KEY":
					this.FileKind2(20);
					break;
				case "BCFKSFILE":
					this.FileKind2(21);
					break;
				case "BCFKSBLOB":
					this.FileKind2(22);
					break;
				case "PKCS11":
					this.FileKind2(23);
					break;
				case "AUTO":
					this.FileKind2(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWh(); U below writes it.
		/// </summary>
		public virtual string FileAlias() {
			string result = this.sender.GetReceiptSignerCert().dWh();
			return result;
		}

		/// <summary>
		/// Writes the value through U.
		/// </summary>
		public virtual void FileAlias(string value) {
			try {
				this.sender.GetReceiptSignerCert().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dda() of the receipt signer certificate.
		/// </summary>
		public virtual string FileCategory() {
			string result = this.sender.GetReceiptSignerCert().dda();
			return result;
		}

		/// <summary>
		/// Reads dWo() of the receipt signer certificate.
		/// </summary>
		public virtual string FileNote() {
			string result = this.sender.GetReceiptSignerCert().dWo();
			return result;
		}

		/// <summary>
		/// Reads dWp() of the receipt signer certificate.
		/// </summary>
		public virtual string FileTag() {
			string result = this.sender.GetReceiptSignerCert().dWp();
			return result;
		}

		/// <summary>
		/// Reads dWv() of the receipt signer certificate.
		/// </summary>
		public virtual string FileOwner() {
			string result = this.sender.GetReceiptSignerCert().dWv();
			return result;
		}

		/// <summary>
		/// Reads dWz(); b below writes it.
		/// </summary>
		public virtual string FileGroup() {
			string result = this.sender.GetReceiptSignerCert().dWz();
			return result;
		}

		/// <summary>
		/// Writes the value through b.
		/// </summary>
		public virtual void FileGroup(string value) {
			try {
				this.sender.GetReceiptSignerCert().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dim() as an integer.
		/// </summary>
		public virtual int FileRank() {
			int result = this.sender.GetReceiptSignerCert().dim();
			return result;
		}

		/// <summary>
		/// Writes the integer through nV. FileRank(int) is already the indexed getter on
		/// GetEncryptionCerts, so this setter has to be called as FileRank2.
		/// </summary>
		public virtual void FileRank2(int value) {
			try {
				this.sender.GetReceiptSignerCert().nV(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads did() of the receipt signer certificate.
		/// </summary>
		public virtual string FileReference() {
			string result = this.sender.GetReceiptSignerCert().did();
			return result;
		}

		/// <summary>
		/// The indexed File* methods from here on cast elements of GetEncryptionCerts to
		/// KeyMaterial and use the same KeyMaterial members as the unindexed ones; a failed cast or
		/// bad index is not wrapped in the getters.
		/// </summary>
		public virtual string FileName(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWW();
			return result;
		}

		/// <summary>
		/// Returns ddu() of the indexed certificate as given.
		/// </summary>
		public virtual byte[] FileBytes(int index) {
			byte[] result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).ddu();
			return result;
		}

		/// <summary>
		/// Decodes the indexed certificate's ddu() bytes with TextCodec2.n and the sender's ov()
		/// value, wrapping EdiException.
		/// </summary>
		public virtual string FileText(int index) {
			try {
				return TextCodec2.n(((KeyMaterial)this.sender.GetEncryptionCerts()[index]).ddu(), this.sender.ov());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the array before storing it through K on the indexed certificate.
		/// </summary>
		public virtual void FileBytes(int pos, byte[] value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[pos]).K((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through K on the indexed certificate.
		/// </summary>
		public virtual void FileBytes(int pos, byte[] value, int byteOffset, int byteLen) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[pos]).K((byte[])ByteConverter.BQ(value, byteOffset, byteLen));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through K on the indexed certificate.
		/// </summary>
		public virtual void FileText(int pos, string value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[pos]).K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWi() of the indexed certificate.
		/// </summary>
		public virtual string FileMimeType(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWi();
			return result;
		}

		/// <summary>
		/// Reads dWm() of the indexed certificate.
		/// </summary>
		public virtual string FileDescription(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWm();
			return result;
		}

		/// <summary>
		/// Writes the indexed certificate through y.
		/// </summary>
		public virtual void FileDescription(int index, string value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[index]).y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dih() of the indexed certificate.
		/// </summary>
		public virtual string FileContentId(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dih();
			return result;
		}

		/// <summary>
		/// Reads dik() of the indexed certificate.
		/// </summary>
		public virtual string FileContentType(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dik();
			return result;
		}

		/// <summary>
		/// Reads diR() of the indexed certificate.
		/// </summary>
		public virtual string FileCharset(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).diR();
			return result;
		}

		/// <summary>
		/// Reads dWR() of the indexed certificate.
		/// </summary>
		public virtual string FileEncoding(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWR();
			return result;
		}

		/// <summary>
		/// Reads dWB() of the indexed certificate.
		/// </summary>
		public virtual string FileCompressed(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWB();
			return result;
		}

		/// <summary>
		/// Returns the dWS() flag of the indexed certificate.
		/// </summary>
		public virtual bool FileEncrypted(int index) {
			bool result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWS();
			return result;
		}

		/// <summary>
		/// Reads dWl() of the indexed certificate.
		/// </summary>
		public virtual string FileSignedFlag(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWl();
			return result;
		}

		/// <summary>
		/// Reads dWN() of the indexed certificate.
		/// </summary>
		public virtual string FileOriginalName(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWN();
			return result;
		}

		/// <summary>
		/// Reads dWx() of the indexed certificate.
		/// </summary>
		public virtual string FileTargetName(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWx();
			return result;
		}

		/// <summary>
		/// Writes the indexed certificate through j.
		/// </summary>
		public virtual void FileTargetName(int index, string value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[index]).j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dWY() of the indexed certificate.
		/// </summary>
		public virtual int FileSize(int index) {
			int result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWY();
			return result;
		}

		/// <summary>
		/// Reads dWa() of the indexed certificate.
		/// </summary>
		public virtual string FileSource(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWa();
			return result;
		}

		/// <summary>
		/// Reads dWF() of the indexed certificate.
		/// </summary>
		public virtual string FileLabel(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWF();
			return result;
		}

		/// <summary>
		/// Returns ddS() of the indexed certificate as given.
		/// </summary>
		public virtual byte[] FileHash(int index) {
			byte[] result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).ddS();
			return result;
		}

		/// <summary>
		/// Decodes the indexed certificate's ddS() bytes with TextCodec2.n, wrapping EdiException.
		/// </summary>
		public virtual string FileHashText(int index) {
			try {
				return TextCodec2.n(((KeyMaterial)this.sender.GetEncryptionCerts()[index]).ddS(), this.sender.ov());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the array before storing it through H on the indexed certificate.
		/// </summary>
		public virtual void FileHash(int pos, byte[] value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[pos]).H((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through H on the indexed certificate.
		/// </summary>
		public virtual void FileHash(int pos, byte[] value, int byteOffset, int byteLen) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[pos]).H((byte[])ByteConverter.BQ(value, byteOffset, byteLen));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through H on the indexed certificate.
		/// </summary>
		public virtual void FileHashText(int pos, string value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[pos]).H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads ddB() of the indexed certificate.
		/// </summary>
		public virtual string FileHashAlgorithm(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).ddB();
			return result;
		}

		/// <summary>
		/// Writes the indexed certificate through X.
		/// </summary>
		public virtual void FileHashAlgorithm(int index, string value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[index]).X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// This one-int overload is the indexed getter, which is why the unindexed setter is named
		/// FileKind2.
		/// </summary>
		public virtual int FileKind(int index) {
			int result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).ddN();
			return result;
		}

		/// <summary>
		/// Writes the code through n on the indexed certificate; there is no name lookup for the
		/// indexed form.
		/// </summary>
		public virtual void FileKind(int index, int value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[index]).n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWh() of the indexed certificate.
		/// </summary>
		public virtual string FileAlias(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWh();
			return result;
		}

		/// <summary>
		/// Writes the indexed certificate through U.
		/// </summary>
		public virtual void FileAlias(int index, string value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[index]).U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dda() of the indexed certificate.
		/// </summary>
		public virtual string FileCategory(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dda();
			return result;
		}

		/// <summary>
		/// Reads dWo() of the indexed certificate.
		/// </summary>
		public virtual string FileNote(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWo();
			return result;
		}

		/// <summary>
		/// Reads dWp() of the indexed certificate.
		/// </summary>
		public virtual string FileTag(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWp();
			return result;
		}

		/// <summary>
		/// Reads dWv() of the indexed certificate.
		/// </summary>
		public virtual string FileOwner(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWv();
			return result;
		}

		/// <summary>
		/// Reads dWz() of the indexed certificate.
		/// </summary>
		public virtual string FileGroup(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dWz();
			return result;
		}

		/// <summary>
		/// Writes the indexed certificate through b.
		/// </summary>
		public virtual void FileGroup(int index, string value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[index]).b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// One-int getter for the indexed certificate's dim(); it shadows a one-int setter, hence
		/// FileRank2 above.
		/// </summary>
		public virtual int FileRank(int index) {
			int result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).dim();
			return result;
		}

		/// <summary>
		/// Writes the indexed certificate through nV.
		/// </summary>
		public virtual void FileRank(int index, int value) {
			try {
				((KeyMaterial)this.sender.GetEncryptionCerts()[index]).nV(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads did() of the indexed certificate.
		/// </summary>
		public virtual string FileReference(int index) {
			string result = ((KeyMaterial)this.sender.GetEncryptionCerts()[index]).did();
			return result;
		}

		/// <summary>
		/// Reads the restart info directory, an empty string after construction.
		/// </summary>
		public virtual string Reference() {
			string result = this.sender.GetRestartInfoDir();
			return result;
		}

		/// <summary>
		/// Writes the restart info directory through SetRestartInfoDir.
		/// </summary>
		public virtual void Reference(string value) {
			try {
				this.sender.SetRestartInfoDir(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes a default KeyMaterial to SetRolloverSigningCert; the Message* accessors below
		/// read GetRolloverSigningCert.
		/// </summary>
		public virtual void ClearMessages() {
			try {
				this.sender.SetRolloverSigningCert(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from one string.
		/// </summary>
		public virtual void AddMessage(string pin) {
			try {
				this.sender.SetRolloverSigningCert(new KeyMaterial(pin));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the bytes before building the KeyMaterial.
		/// </summary>
		public virtual void AddMessage(byte[] pin) {
			try {
				this.sender.SetRolloverSigningCert(new KeyMaterial((byte[])((pin == null) ? null : ((byte[])pin.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from encoding code, certificate string, subject and algorithm.
		/// </summary>
		public virtual void AddMessage(int encoding, string publicKeyCert, string keyCertSubject, string algorithm
		) {
			try {
				this.sender.SetRolloverSigningCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, algorithm));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Adds a user name to the four-argument string form.
		/// </summary>
		public virtual void AddMessage(int encoding, string publicKeyCert, string keyCertSubject, string algorithm, string userName
		) {
			try {
				this.sender.SetRolloverSigningCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, algorithm, userName));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the password bytes before building the KeyMaterial.
		/// </summary>
		public virtual void AddMessage(int encoding, string publicKeyCert, string keyCertSubject, byte[] password
		) {
			try {
				this.sender.SetRolloverSigningCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, (byte[])((password == null) ? null : ((byte[])password.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the certificate bytes; the other arguments pass as given.
		/// </summary>
		public virtual void AddMessage(int encoding, byte[] publicKeyCert, string keyCertSubject, string algorithm
		) {
			try {
				this.sender.SetRolloverSigningCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, algorithm));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the certificate bytes and adds a user name.
		/// </summary>
		public virtual void AddMessage(int encoding, byte[] publicKeyCert, string keyCertSubject, string algorithm, string userName
		) {
			try {
				this.sender.SetRolloverSigningCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, algorithm, userName));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones both certificate and password arrays.
		/// </summary>
		public virtual void AddMessage(int encoding, byte[] publicKeyCert, string keyCertSubject, byte[] password
		) {
			try {
				this.sender.SetRolloverSigningCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, (byte[])((password == null) ? null : ((byte[])password.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Lets callers check GetRolloverSigningCert() for null before the Message* getters, which
		/// dereference it directly.
		/// </summary>
		public virtual bool MessageAbsent() {
			try {
				return this.sender.GetRolloverSigningCert() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWW() of the rollover signing certificate.
		/// </summary>
		public virtual string MessageName() {
			string result = this.sender.GetRolloverSigningCert().dWW();
			return result;
		}

		/// <summary>
		/// Returns ddu() as given.
		/// </summary>
		public virtual byte[] MessageBytes() {
			byte[] result = this.sender.GetRolloverSigningCert().ddu();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through K.
		/// </summary>
		public virtual void MessageBytes(byte[] value) {
			try {
				this.sender.GetRolloverSigningCert().K((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through K.
		/// </summary>
		public virtual void MessageBytes(byte[] value, int offset, int length) {
			try {
				this.sender.GetRolloverSigningCert().K((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through K.
		/// </summary>
		public virtual void MessageText(string value) {
			try {
				this.sender.GetRolloverSigningCert().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWi() of the rollover certificate.
		/// </summary>
		public virtual string MessageMimeType() {
			string result = this.sender.GetRolloverSigningCert().dWi();
			return result;
		}

		/// <summary>
		/// Reads dWm(); y below writes it.
		/// </summary>
		public virtual string MessageDescription() {
			string result = this.sender.GetRolloverSigningCert().dWm();
			return result;
		}

		/// <summary>
		/// Writes the value through y.
		/// </summary>
		public virtual void MessageDescription(string value) {
			try {
				this.sender.GetRolloverSigningCert().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dih() of the rollover certificate.
		/// </summary>
		public virtual string MessageContentId() {
			string result = this.sender.GetRolloverSigningCert().dih();
			return result;
		}

		/// <summary>
		/// Reads dik() of the rollover certificate.
		/// </summary>
		public virtual string MessageContentType() {
			string result = this.sender.GetRolloverSigningCert().dik();
			return result;
		}

		/// <summary>
		/// Reads diR() of the rollover certificate.
		/// </summary>
		public virtual string MessageCharset() {
			string result = this.sender.GetRolloverSigningCert().diR();
			return result;
		}

		/// <summary>
		/// Reads dWR() of the rollover certificate.
		/// </summary>
		public virtual string MessageEncoding() {
			string result = this.sender.GetRolloverSigningCert().dWR();
			return result;
		}

		/// <summary>
		/// Reads dWB() of the rollover certificate.
		/// </summary>
		public virtual string MessageCompressed() {
			string result = this.sender.GetRolloverSigningCert().dWB();
			return result;
		}

		/// <summary>
		/// Returns the dWS() flag.
		/// </summary>
		public virtual bool MessageEncrypted() {
			bool result = this.sender.GetRolloverSigningCert().dWS();
			return result;
		}

		/// <summary>
		/// Reads dWl() of the rollover certificate.
		/// </summary>
		public virtual string MessageSignedFlag() {
			string result = this.sender.GetRolloverSigningCert().dWl();
			return result;
		}

		/// <summary>
		/// Reads dWN() of the rollover certificate.
		/// </summary>
		public virtual string MessageOriginalName() {
			string result = this.sender.GetRolloverSigningCert().dWN();
			return result;
		}

		/// <summary>
		/// Reads dWx(); j below writes it.
		/// </summary>
		public virtual string MessageTargetName() {
			string result = this.sender.GetRolloverSigningCert().dWx();
			return result;
		}

		/// <summary>
		/// Writes the value through j.
		/// </summary>
		public virtual void MessageTargetName(string value) {
			try {
				this.sender.GetRolloverSigningCert().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dWY() as an integer.
		/// </summary>
		public virtual int MessageSize() {
			int result = this.sender.GetRolloverSigningCert().dWY();
			return result;
		}

		/// <summary>
		/// Reads dWa() of the rollover certificate.
		/// </summary>
		public virtual string MessageSource() {
			string result = this.sender.GetRolloverSigningCert().dWa();
			return result;
		}

		/// <summary>
		/// Reads dWF() of the rollover certificate.
		/// </summary>
		public virtual string MessageLabel() {
			string result = this.sender.GetRolloverSigningCert().dWF();
			return result;
		}

		/// <summary>
		/// Returns ddS() as given.
		/// </summary>
		public virtual byte[] MessageHash() {
			byte[] result = this.sender.GetRolloverSigningCert().ddS();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through H.
		/// </summary>
		public virtual void MessageHash(byte[] value) {
			try {
				this.sender.GetRolloverSigningCert().H((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through H.
		/// </summary>
		public virtual void MessageHash(byte[] value, int offset, int length) {
			try {
				this.sender.GetRolloverSigningCert().H((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through H.
		/// </summary>
		public virtual void MessageHashText(string value) {
			try {
				this.sender.GetRolloverSigningCert().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads ddB(); X below writes it.
		/// </summary>
		public virtual string MessageHashAlgorithm() {
			string result = this.sender.GetRolloverSigningCert().ddB();
			return result;
		}

		/// <summary>
		/// Writes the value through X.
		/// </summary>
		public virtual void MessageHashAlgorithm(string value) {
			try {
				this.sender.GetRolloverSigningCert().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns ddN(), the code MessageKindName translates.
		/// </summary>
		public virtual int MessageKind() {
			int result = this.sender.GetRolloverSigningCert().ddN();
			return result;
		}

		/// <summary>
		/// Same table as FileKindName: 0 to 23 and 99 have names, for example 13 gives
		/// "SSHPUBLIC_KEY_FILE"; any other code ends as ClientException.
		/// </summary>
		public virtual string MessageKindName() {
			string result;
			try {
				int code = this.MessageKind();
				switch (code) {
				case 0:
					result = "USER";
					break;
				case 1:
					result = "MACHINE";
					break;
				case 2:
					result = "PFXFILE";
					break;
				case 3:
					result = "PFXBLOB";
					break;
				case 4:
					result = "JKSFILE";
					break;
				case 5:
					result = "JKSBLOB";
					break;
				case 6:
					result = "PEMKEY_FILE";
					break;
				case 7:
					result = "PEMKEY_BLOB";
					break;
				case 8:
					result = "PUBLIC_KEY_FILE";
					break;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					result = "P7BFILE";
					break;
				case 12:
					result = "P7BBLOB";
					break;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					result = "PPKFILE";
					break;
				case 15:
					result = "PPKBLOB";
					break;
				case 16:
					result = "XMLFILE";
					break;
				case 17:
					result = "XMLBLOB";
					break;
				case 18:
					result = "JWKFILE";
					break;
				case 19:
					result = "JWKBLOB";
					break;
				case 20:
					result = "SECURITY_KEY";
					break;
				case 21:
					result = "BCFKSFILE";
					break;
				case 22:
					result = "BCFKSBLOB";
					break;
				case 23:
					result = "PKCS11";
					break;
				case 99:
					result = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Unlike the File* case, no one-int MessageKind getter exists, so the setter keeps the
		/// plain name.
		/// </summary>
		public virtual void MessageKind(int value) {
			try {
				this.sender.GetRolloverSigningCert().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Name lookup over the shared key-kind table: "jwkblob" becomes "JWKBLOB" and calls
		/// MessageKind(19); null or unknown names end as ClientException.
		/// </summary>
		public virtual void MessageKind(string name) {
			try {
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				string upper = name.ToUpper();
				switch (upper) {
				case "USER":
					this.MessageKind(0);
					break;
				case "MACHINE":
					this.MessageKind(1);
					break;
				case "PFXFILE":
					this.MessageKind(2);
					break;
				case "PFXBLOB":
					this.MessageKind(3);
					break;
				case "JKSFILE":
					this.MessageKind(4);
					break;
				case "JKSBLOB":
					this.MessageKind(5);
					break;
				case "PEMKEY_FILE":
					this.MessageKind(6);
					break;
				case "PEMKEY_BLOB":
					this.MessageKind(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.MessageKind(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.MessageKind(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.MessageKind(10);
					break;
				case "P7BFILE":
					this.MessageKind(11);
					break;
				case "P7BBLOB":
					this.MessageKind(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.MessageKind(13);
					break;
				case "PPKFILE":
					this.MessageKind(14);
					break;
				case "PPKBLOB":
					this.MessageKind(15);
					break;
				case "XMLFILE":
					this.MessageKind(16);
					break;
				case "XMLBLOB":
					this.MessageKind(17);
					break;
				case "JWKFILE":
					this.MessageKind(18);
					break;
				case "JWKBLOB":
					this.MessageKind(19);
					break;
				case "SECURITY_KEY":
					this.MessageKind(20);
					break;
				case "BCFKSFILE":
					this.MessageKind(21);
					break;
				case "BCFKSBLOB":
					this.MessageKind(22);
					break;
				case "PKCS11":
					this.MessageKind(23);
					break;
				case "AUTO":
					this.MessageKind(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWh(); U below writes it.
		/// </summary>
		public virtual string MessageAlias() {
			string result = this.sender.GetRolloverSigningCert().dWh();
			return result;
		}

		/// <summary>
		/// Writes the value through U.
		/// </summary>
		public virtual void MessageAlias(string value) {
			try {
				this.sender.GetRolloverSigningCert().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dda() of the rollover certificate.
		/// </summary>
		public virtual string MessageCategory() {
			string result = this.sender.GetRolloverSigningCert().dda();
			return result;
		}

		/// <summary>
		/// Reads dWo() of the rollover certificate.
		/// </summary>
		public virtual string MessageNote() {
			string result = this.sender.GetRolloverSigningCert().dWo();
			return result;
		}

		/// <summary>
		/// Reads dWp() of the rollover certificate.
		/// </summary>
		public virtual string MessageTag() {
			string result = this.sender.GetRolloverSigningCert().dWp();
			return result;
		}

		/// <summary>
		/// Reads dWv() of the rollover certificate.
		/// </summary>
		public virtual string MessageOwner() {
			string result = this.sender.GetRolloverSigningCert().dWv();
			return result;
		}

		/// <summary>
		/// Reads dWz(); b below writes it.
		/// </summary>
		public virtual string MessageGroup() {
			string result = this.sender.GetRolloverSigningCert().dWz();
			return result;
		}

		/// <summary>
		/// Writes the value through b.
		/// </summary>
		public virtual void MessageGroup(string value) {
			try {
				this.sender.GetRolloverSigningCert().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dim() as an integer.
		/// </summary>
		public virtual int MessageRank() {
			int result = this.sender.GetRolloverSigningCert().dim();
			return result;
		}

		/// <summary>
		/// Writes the integer through nV.
		/// </summary>
		public virtual void MessageRank(int value) {
			try {
				this.sender.GetRolloverSigningCert().nV(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads did() of the rollover certificate.
		/// </summary>
		public virtual string MessageReference() {
			string result = this.sender.GetRolloverSigningCert().did();
			return result;
		}

		/// <summary>
		/// Reads the signing algorithm string, which is "sha-256" after construction.
		/// </summary>
		public virtual string CertificatePath() {
			string result = this.sender.GetSigningAlgorithm();
			return result;
		}

		/// <summary>
		/// Replaces the signing algorithm string through SetSigningAlgorithm.
		/// </summary>
		public virtual void CertificatePath(string value) {
			try {
				this.sender.SetSigningAlgorithm(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes a default KeyMaterial to SetSigningCert; the Recipient* accessors below read
		/// GetSigningCert.
		/// </summary>
		public virtual void ClearRecipients() {
			try {
				this.sender.SetSigningCert(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from one string.
		/// </summary>
		public virtual void AddRecipient(string pin) {
			try {
				this.sender.SetSigningCert(new KeyMaterial(pin));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the bytes before building the KeyMaterial.
		/// </summary>
		public virtual void AddRecipient(byte[] pin) {
			try {
				this.sender.SetSigningCert(new KeyMaterial((byte[])((pin == null) ? null : ((byte[])pin.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from encoding code, certificate string, subject and algorithm.
		/// </summary>
		public virtual void AddRecipient(int encoding, string publicKeyCert, string keyCertSubject, string algorithm
		) {
			try {
				this.sender.SetSigningCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, algorithm));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Adds a user name to the four-argument string form.
		/// </summary>
		public virtual void AddRecipient(int encoding, string publicKeyCert, string keyCertSubject, string algorithm, string userName
		) {
			try {
				this.sender.SetSigningCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, algorithm, userName));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the password bytes before building the KeyMaterial.
		/// </summary>
		public virtual void AddRecipient(int encoding, string publicKeyCert, string keyCertSubject, byte[] password
		) {
			try {
				this.sender.SetSigningCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, (byte[])((password == null) ? null : ((byte[])password.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the certificate bytes; the rest pass as given.
		/// </summary>
		public virtual void AddRecipient(int encoding, byte[] publicKeyCert, string keyCertSubject, string algorithm
		) {
			try {
				this.sender.SetSigningCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, algorithm));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the certificate bytes and adds a user name.
		/// </summary>
		public virtual void AddRecipient(int encoding, byte[] publicKeyCert, string keyCertSubject, string algorithm, string userName
		) {
			try {
				this.sender.SetSigningCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, algorithm, userName));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones both certificate and password arrays.
		/// </summary>
		public virtual void AddRecipient(int encoding, byte[] publicKeyCert, string keyCertSubject, byte[] password
		) {
			try {
				this.sender.SetSigningCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, (byte[])((password == null) ? null : ((byte[])password.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Lets callers check GetSigningCert() for null before the Recipient* getters, which
		/// dereference it directly.
		/// </summary>
		public virtual bool RecipientAbsent() {
			try {
				return this.sender.GetSigningCert() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWW() of the signing certificate.
		/// </summary>
		public virtual string RecipientName() {
			string result = this.sender.GetSigningCert().dWW();
			return result;
		}

		/// <summary>
		/// Returns ddu() as given.
		/// </summary>
		public virtual byte[] RecipientBytes() {
			byte[] result = this.sender.GetSigningCert().ddu();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through K.
		/// </summary>
		public virtual void RecipientBytes(byte[] value) {
			try {
				this.sender.GetSigningCert().K((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through K.
		/// </summary>
		public virtual void RecipientBytes(byte[] value, int offset, int length) {
			try {
				this.sender.GetSigningCert().K((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through K.
		/// </summary>
		public virtual void RecipientText(string value) {
			try {
				this.sender.GetSigningCert().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWi() of the signing certificate.
		/// </summary>
		public virtual string RecipientMimeType() {
			string result = this.sender.GetSigningCert().dWi();
			return result;
		}

		/// <summary>
		/// Reads dWm(); y below writes it.
		/// </summary>
		public virtual string RecipientDescription() {
			string result = this.sender.GetSigningCert().dWm();
			return result;
		}

		/// <summary>
		/// Writes the value through y.
		/// </summary>
		public virtual void RecipientDescription(string value) {
			try {
				this.sender.GetSigningCert().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dih() of the signing certificate.
		/// </summary>
		public virtual string RecipientContentId() {
			string result = this.sender.GetSigningCert().dih();
			return result;
		}

		/// <summary>
		/// Reads dik() of the signing certificate.
		/// </summary>
		public virtual string RecipientContentType() {
			string result = this.sender.GetSigningCert().dik();
			return result;
		}

		/// <summary>
		/// Reads diR() of the signing certificate.
		/// </summary>
		public virtual string RecipientCharset() {
			string result = this.sender.GetSigningCert().diR();
			return result;
		}

		/// <summary>
		/// Reads dWR() of the signing certificate.
		/// </summary>
		public virtual string RecipientEncoding() {
			string result = this.sender.GetSigningCert().dWR();
			return result;
		}

		/// <summary>
		/// Reads dWB() of the signing certificate.
		/// </summary>
		public virtual string RecipientCompressed() {
			string result = this.sender.GetSigningCert().dWB();
			return result;
		}

		/// <summary>
		/// Returns the dWS() flag.
		/// </summary>
		public virtual bool RecipientEncrypted() {
			bool result = this.sender.GetSigningCert().dWS();
			return result;
		}

		/// <summary>
		/// Reads dWl() of the signing certificate.
		/// </summary>
		public virtual string RecipientSignedFlag() {
			string result = this.sender.GetSigningCert().dWl();
			return result;
		}

		/// <summary>
		/// Reads dWN() of the signing certificate.
		/// </summary>
		public virtual string RecipientOriginalName() {
			string result = this.sender.GetSigningCert().dWN();
			return result;
		}

		/// <summary>
		/// Reads dWx(); j below writes it.
		/// </summary>
		public virtual string RecipientTargetName() {
			string result = this.sender.GetSigningCert().dWx();
			return result;
		}

		/// <summary>
		/// Writes the value through j.
		/// </summary>
		public virtual void RecipientTargetName(string value) {
			try {
				this.sender.GetSigningCert().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dWY() as an integer.
		/// </summary>
		public virtual int RecipientSize() {
			int result = this.sender.GetSigningCert().dWY();
			return result;
		}

		/// <summary>
		/// Reads dWa() of the signing certificate.
		/// </summary>
		public virtual string RecipientSource() {
			string result = this.sender.GetSigningCert().dWa();
			return result;
		}

		/// <summary>
		/// Reads dWF() of the signing certificate.
		/// </summary>
		public virtual string RecipientLabel() {
			string result = this.sender.GetSigningCert().dWF();
			return result;
		}

		/// <summary>
		/// Returns ddS() as given.
		/// </summary>
		public virtual byte[] RecipientHash() {
			byte[] result = this.sender.GetSigningCert().ddS();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through H.
		/// </summary>
		public virtual void RecipientHash(byte[] value) {
			try {
				this.sender.GetSigningCert().H((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through H.
		/// </summary>
		public virtual void RecipientHash(byte[] value, int offset, int length) {
			try {
				this.sender.GetSigningCert().H((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through H.
		/// </summary>
		public virtual void RecipientHashText(string value) {
			try {
				this.sender.GetSigningCert().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads ddB(); X below writes it.
		/// </summary>
		public virtual string RecipientHashAlgorithm() {
			string result = this.sender.GetSigningCert().ddB();
			return result;
		}

		/// <summary>
		/// Writes the value through X.
		/// </summary>
		public virtual void RecipientHashAlgorithm(string value) {
			try {
				this.sender.GetSigningCert().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns ddN(), the code RecipientKindName translates.
		/// </summary>
		public virtual int RecipientKind() {
			int result = this.sender.GetSigningCert().ddN();
			return result;
		}

		/// <summary>
		/// Same key-kind table as FileKindName; for example 21 gives "BCFKSFILE", and codes outside
		/// 0 to 23 and 99 end as ClientException.
		/// </summary>
		public virtual string RecipientKindName() {
			string result;
			try {
				int code = this.RecipientKind();
				switch (code) {
				case 0:
					result = "USER";
					break;
				case 1:
					result = "MACHINE";
					break;
				case 2:
					result = "PFXFILE";
					break;
				case 3:
					result = "PFXBLOB";
					break;
				case 4:
					result = "JKSFILE";
					break;
				case 5:
					result = "JKSBLOB";
					break;
				case 6:
					result = "PEMKEY_FILE";
					break;
				case 7:
					result = "PEMKEY_BLOB";
					break;
				case 8:
					result = "PUBLIC_KEY_FILE";
					break;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					result = "P7BFILE";
					break;
				case 12:
					result = "P7BBLOB";
					break;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					result = "PPKFILE";
					break;
				case 15:
					result = "PPKBLOB";
					break;
				case 16:
					result = "XMLFILE";
					break;
				case 17:
					result = "XMLBLOB";
					break;
				case 18:
					result = "JWKFILE";
					break;
				case 19:
					result = "JWKBLOB";
					break;
				case 20:
					result = "SECURITY_KEY";
					break;
				case 21:
					result = "BCFKSFILE";
					break;
				case 22:
					result = "BCFKSBLOB";
					break;
				case 23:
					result = "PKCS11";
					break;
				case 99:
					result = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes any code through n on the signing certificate without checking the names table.
		/// </summary>
		public virtual void RecipientKind(int value) {
			try {
				this.sender.GetSigningCert().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Name lookup over the key-kind table: "pfxfile" becomes "PFXFILE" and calls
		/// RecipientKind(2); null or unknown names end as ClientException.
		/// </summary>
		public virtual void RecipientKind(string name) {
			try {
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				string upper = name.ToUpper();
				switch (upper) {
				case "USER":
					this.RecipientKind(0);
					break;
				case "MACHINE":
					this.RecipientKind(1);
					break;
				case "PFXFILE":
					this.RecipientKind(2);
					break;
				case "PFXBLOB":
					this.RecipientKind(3);
					break;
				case "JKSFILE":
					this.RecipientKind(4);
					break;
				case "JKSBLOB":
					this.RecipientKind(5);
					break;
				case "PEMKEY_FILE":
					this.RecipientKind(6);
					break;
				case "PEMKEY_BLOB":
					this.RecipientKind(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.RecipientKind(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.RecipientKind(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.RecipientKind(10);
					break;
				case "P7BFILE":
					this.RecipientKind(11);
					break;
				case "P7BBLOB":
					this.RecipientKind(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.RecipientKind(13);
					break;
				case "PPKFILE":
					this.RecipientKind(14);
					break;
				case "PPKBLOB":
					this.RecipientKind(15);
					break;
				case "XMLFILE":
					this.RecipientKind(16);
					break;
				case "XMLBLOB":
					this.RecipientKind(17);
					break;
				case "JWKFILE":
					this.RecipientKind(18);
					break;
				case "JWKBLOB":
					this.RecipientKind(19);
					break;
				case "SECURITY_KEY":
					this.RecipientKind(20);
					break;
				case "BCFKSFILE":
					this.RecipientKind(21);
					break;
				case "BCFKSBLOB":
					this.RecipientKind(22);
					break;
				case "PKCS11":
					this.RecipientKind(23);
					break;
				case "AUTO":
					this.RecipientKind(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWh(); U below writes it.
		/// </summary>
		public virtual string RecipientAlias() {
			string result = this.sender.GetSigningCert().dWh();
			return result;
		}

		/// <summary>
		/// Writes the value through U.
		/// </summary>
		public virtual void RecipientAlias(string value) {
			try {
				this.sender.GetSigningCert().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dda() of the signing certificate.
		/// </summary>
		public virtual string RecipientCategory() {
			string result = this.sender.GetSigningCert().dda();
			return result;
		}

		/// <summary>
		/// Reads dWo() of the signing certificate.
		/// </summary>
		public virtual string RecipientNote() {
			string result = this.sender.GetSigningCert().dWo();
			return result;
		}

		/// <summary>
		/// Reads dWp() of the signing certificate.
		/// </summary>
		public virtual string RecipientTag() {
			string result = this.sender.GetSigningCert().dWp();
			return result;
		}

		/// <summary>
		/// Reads dWv() of the signing certificate.
		/// </summary>
		public virtual string RecipientOwner() {
			string result = this.sender.GetSigningCert().dWv();
			return result;
		}

		/// <summary>
		/// Reads dWz(); b below writes it.
		/// </summary>
		public virtual string RecipientGroup() {
			string result = this.sender.GetSigningCert().dWz();
			return result;
		}

		/// <summary>
		/// Writes the value through b.
		/// </summary>
		public virtual void RecipientGroup(string value) {
			try {
				this.sender.GetSigningCert().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dim() as an integer.
		/// </summary>
		public virtual int RecipientRank() {
			int result = this.sender.GetSigningCert().dim();
			return result;
		}

		/// <summary>
		/// Writes the integer through nV.
		/// </summary>
		public virtual void RecipientRank(int value) {
			try {
				this.sender.GetSigningCert().nV(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads did() of the signing certificate.
		/// </summary>
		public virtual string RecipientReference() {
			string result = this.sender.GetSigningCert().did();
			return result;
		}

		/// <summary>
		/// Passes a default KeyMaterial to SetSslCert; the Header* methods without an index read
		/// GetSslCert, while those with an index work on GetCemDetails.
		/// </summary>
		public virtual void ClearHeaders() {
			try {
				this.sender.SetSslCert(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from one string.
		/// </summary>
		public virtual void AddHeader(string pin) {
			try {
				this.sender.SetSslCert(new KeyMaterial(pin));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the bytes before building the KeyMaterial.
		/// </summary>
		public virtual void AddHeader(byte[] pin) {
			try {
				this.sender.SetSslCert(new KeyMaterial((byte[])((pin == null) ? null : ((byte[])pin.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from encoding code, certificate string, subject and algorithm.
		/// </summary>
		public virtual void AddHeader(int encoding, string publicKeyCert, string keyCertSubject, string algorithm
		) {
			try {
				this.sender.SetSslCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, algorithm));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Adds a user name to the four-argument string form.
		/// </summary>
		public virtual void AddHeader(int encoding, string publicKeyCert, string keyCertSubject, string algorithm, string userName
		) {
			try {
				this.sender.SetSslCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, algorithm, userName));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the password bytes before building the KeyMaterial.
		/// </summary>
		public virtual void AddHeader(int encoding, string publicKeyCert, string keyCertSubject, byte[] password
		) {
			try {
				this.sender.SetSslCert(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, (byte[])((password == null) ? null : ((byte[])password.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the certificate bytes; the rest pass as given.
		/// </summary>
		public virtual void AddHeader(int encoding, byte[] publicKeyCert, string keyCertSubject, string algorithm
		) {
			try {
				this.sender.SetSslCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, algorithm));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the certificate bytes and adds a user name.
		/// </summary>
		public virtual void AddHeader(int encoding, byte[] publicKeyCert, string keyCertSubject, string algorithm, string userName
		) {
			try {
				this.sender.SetSslCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, algorithm, userName));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones both certificate and password arrays.
		/// </summary>
		public virtual void AddHeader(int encoding, byte[] publicKeyCert, string keyCertSubject, byte[] password
		) {
			try {
				this.sender.SetSslCert(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, (byte[])((password == null) ? null : ((byte[])password.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Lets callers check GetSslCert() for null before the unindexed Header* getters, which
		/// dereference it directly.
		/// </summary>
		public virtual bool HeaderAbsent() {
			try {
				return this.sender.GetSslCert() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWW() of the SSL certificate; HeaderName(int) reads a MessageHeader instead.
		/// </summary>
		public virtual string HeaderName() {
			string result = this.sender.GetSslCert().dWW();
			return result;
		}

		/// <summary>
		/// Returns ddu() of the SSL certificate as given.
		/// </summary>
		public virtual byte[] HeaderBytes() {
			byte[] result = this.sender.GetSslCert().ddu();
			return result;
		}

		/// <summary>
		/// One-array overload: stores a clone through K on the SSL certificate, not on an indexed
		/// header.
		/// </summary>
		public virtual void HeaderBytes(byte[] value) {
			try {
				this.sender.GetSslCert().K((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Three-argument overload with the array first writes the SSL certificate; the one taking
		/// an int first writes an indexed header.
		/// </summary>
		public virtual void HeaderBytes(byte[] value, int offset, int length) {
			try {
				this.sender.GetSslCert().K((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through K on the SSL certificate.
		/// </summary>
		public virtual void HeaderText(string value) {
			try {
				this.sender.GetSslCert().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWi() of the SSL certificate.
		/// </summary>
		public virtual string HeaderMimeType() {
			string result = this.sender.GetSslCert().dWi();
			return result;
		}

		/// <summary>
		/// Reads dWm() of the SSL certificate.
		/// </summary>
		public virtual string HeaderDescription() {
			string result = this.sender.GetSslCert().dWm();
			return result;
		}

		/// <summary>
		/// Writes the SSL certificate through y.
		/// </summary>
		public virtual void HeaderDescription(string value) {
			try {
				this.sender.GetSslCert().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dih() of the SSL certificate.
		/// </summary>
		public virtual string HeaderContentId() {
			string result = this.sender.GetSslCert().dih();
			return result;
		}

		/// <summary>
		/// Reads dik() of the SSL certificate.
		/// </summary>
		public virtual string HeaderContentType() {
			string result = this.sender.GetSslCert().dik();
			return result;
		}

		/// <summary>
		/// Reads diR(); HeaderCharset(int) reads the indexed header's dhp() instead.
		/// </summary>
		public virtual string HeaderCharset() {
			string result = this.sender.GetSslCert().diR();
			return result;
		}

		/// <summary>
		/// Reads dWR() of the SSL certificate.
		/// </summary>
		public virtual string HeaderEncoding() {
			string result = this.sender.GetSslCert().dWR();
			return result;
		}

		/// <summary>
		/// Reads dWB() of the SSL certificate.
		/// </summary>
		public virtual string HeaderCompressed() {
			string result = this.sender.GetSslCert().dWB();
			return result;
		}

		/// <summary>
		/// Returns the dWS() flag.
		/// </summary>
		public virtual bool HeaderEncrypted() {
			bool result = this.sender.GetSslCert().dWS();
			return result;
		}

		/// <summary>
		/// Reads dWl() of the SSL certificate.
		/// </summary>
		public virtual string HeaderSignedFlag() {
			string result = this.sender.GetSslCert().dWl();
			return result;
		}

		/// <summary>
		/// Reads dWN() of the SSL certificate.
		/// </summary>
		public virtual string HeaderOriginalName() {
			string result = this.sender.GetSslCert().dWN();
			return result;
		}

		/// <summary>
		/// Reads dWx(); j below writes it.
		/// </summary>
		public virtual string HeaderTargetName() {
			string result = this.sender.GetSslCert().dWx();
			return result;
		}

		/// <summary>
		/// Writes the value through j.
		/// </summary>
		public virtual void HeaderTargetName(string value) {
			try {
				this.sender.GetSslCert().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dWY() of the SSL certificate; HeaderSize(int) reads the indexed header's dhJ().
		/// </summary>
		public virtual int HeaderSize() {
			int result = this.sender.GetSslCert().dWY();
			return result;
		}

		/// <summary>
		/// Reads dWa(); HeaderSource(int) reads the indexed header instead.
		/// </summary>
		public virtual string HeaderSource() {
			string result = this.sender.GetSslCert().dWa();
			return result;
		}

		/// <summary>
		/// Reads dWF(); HeaderLabel(int) reads the indexed header instead.
		/// </summary>
		public virtual string HeaderLabel() {
			string result = this.sender.GetSslCert().dWF();
			return result;
		}

		/// <summary>
		/// Returns ddS() as given.
		/// </summary>
		public virtual byte[] HeaderHash() {
			byte[] result = this.sender.GetSslCert().ddS();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through H.
		/// </summary>
		public virtual void HeaderHash(byte[] value) {
			try {
				this.sender.GetSslCert().H((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through H.
		/// </summary>
		public virtual void HeaderHash(byte[] value, int offset, int length) {
			try {
				this.sender.GetSslCert().H((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through H.
		/// </summary>
		public virtual void HeaderHashText(string value) {
			try {
				this.sender.GetSslCert().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads ddB(); X below writes it.
		/// </summary>
		public virtual string HeaderHashAlgorithm() {
			string result = this.sender.GetSslCert().ddB();
			return result;
		}

		/// <summary>
		/// Writes the value through X.
		/// </summary>
		public virtual void HeaderHashAlgorithm(string value) {
			try {
				this.sender.GetSslCert().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns ddN(), the code HeaderKindName translates.
		/// </summary>
		public virtual int HeaderKind() {
			int result = this.sender.GetSslCert().ddN();
			return result;
		}

		/// <summary>
		/// Same key-kind table as the other *KindName methods; for example 7 gives "PEMKEY_BLOB",
		/// and unlisted codes end as ClientException.
		/// </summary>
		public virtual string HeaderKindName() {
			string result;
			try {
				int code = this.HeaderKind();
				switch (code) {
				case 0:
					result = "USER";
					break;
				case 1:
					result = "MACHINE";
					break;
				case 2:
					result = "PFXFILE";
					break;
				case 3:
					result = "PFXBLOB";
					break;
				case 4:
					result = "JKSFILE";
					break;
				case 5:
					result = "JKSBLOB";
					break;
				case 6:
					result = "PEMKEY_FILE";
					break;
				case 7:
					result = "PEMKEY_BLOB";
					break;
				case 8:
					result = "PUBLIC_KEY_FILE";
					break;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					result = "P7BFILE";
					break;
				case 12:
					result = "P7BBLOB";
					break;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					result = "PPKFILE";
					break;
				case 15:
					result = "PPKBLOB";
					break;
				case 16:
					result = "XMLFILE";
					break;
				case 17:
					result = "XMLBLOB";
					break;
				case 18:
					result = "JWKFILE";
					break;
				case 19:
					result = "JWKBLOB";
					break;
				case 20:
					result = "SECURITY_KEY";
					break;
				case 21:
					result = "BCFKSFILE";
					break;
				case 22:
					result = "BCFKSBLOB";
					break;
				case 23:
					result = "PKCS11";
					break;
				case 99:
					result = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code through n on the SSL certificate, unchecked here.
		/// </summary>
		public virtual void HeaderKind(int value) {
			try {
				this.sender.GetSslCert().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Name lookup over the key-kind table: "xmlfile" becomes "XMLFILE" and calls
		/// HeaderKind(16); null or unknown names end as ClientException.
		/// </summary>
		public virtual void HeaderKind(string name) {
			try {
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				string upper = name.ToUpper();
				switch (upper) {
				case "USER":
					this.HeaderKind(0);
					break;
				case "MACHINE":
					this.HeaderKind(1);
					break;
				case "PFXFILE":
					this.HeaderKind(2);
					break;
				case "PFXBLOB":
					this.HeaderKind(3);
					break;
				case "JKSFILE":
					this.HeaderKind(4);
					break;
				case "JKSBLOB":
					this.HeaderKind(5);
					break;
				case "PEMKEY_FILE":
					this.HeaderKind(6);
					break;
				case "PEMKEY_BLOB":
					this.HeaderKind(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.HeaderKind(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.HeaderKind(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.HeaderKind(10);
					break;
				case "P7BFILE":
					this.HeaderKind(11);
					break;
				case "P7BBLOB":
					this.HeaderKind(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.HeaderKind(13);
					break;
				case "PPKFILE":
					this.HeaderKind(14);
					break;
				case "PPKBLOB":
					this.HeaderKind(15);
					break;
				case "XMLFILE":
					this.HeaderKind(16);
					break;
				case "XMLBLOB":
					this.HeaderKind(17);
					break;
				case "JWKFILE":
					this.HeaderKind(18);
					break;
				case "JWKBLOB":
					this.HeaderKind(19);
					break;
				case "SECURITY_KEY":
					this.HeaderKind(20);
					break;
				case "BCFKSFILE":
					this.HeaderKind(21);
					break;
				case "BCFKSBLOB":
					this.HeaderKind(22);
					break;
				case "PKCS11":
					this.HeaderKind(23);
					break;
				case "AUTO":
					this.HeaderKind(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWh(); U below writes it.
		/// </summary>
		public virtual string HeaderAlias() {
			string result = this.sender.GetSslCert().dWh();
			return result;
		}

		/// <summary>
		/// Writes the value through U.
		/// </summary>
		public virtual void HeaderAlias(string value) {
			try {
				this.sender.GetSslCert().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dda() of the SSL certificate.
		/// </summary>
		public virtual string HeaderCategory() {
			string result = this.sender.GetSslCert().dda();
			return result;
		}

		/// <summary>
		/// Reads dWo() of the SSL certificate.
		/// </summary>
		public virtual string HeaderNote() {
			string result = this.sender.GetSslCert().dWo();
			return result;
		}

		/// <summary>
		/// Reads dWp() of the SSL certificate.
		/// </summary>
		public virtual string HeaderTag() {
			string result = this.sender.GetSslCert().dWp();
			return result;
		}

		/// <summary>
		/// Reads dWv() of the SSL certificate.
		/// </summary>
		public virtual string HeaderOwner() {
			string result = this.sender.GetSslCert().dWv();
			return result;
		}

		/// <summary>
		/// Reads dWz(); b below writes it.
		/// </summary>
		public virtual string HeaderGroup() {
			string result = this.sender.GetSslCert().dWz();
			return result;
		}

		/// <summary>
		/// Writes the value through b.
		/// </summary>
		public virtual void HeaderGroup(string value) {
			try {
				this.sender.GetSslCert().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dim() as an integer.
		/// </summary>
		public virtual int HeaderRank() {
			int result = this.sender.GetSslCert().dim();
			return result;
		}

		/// <summary>
		/// Writes the integer through nV.
		/// </summary>
		public virtual void HeaderRank(int value) {
			try {
				this.sender.GetSslCert().nV(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads did() of the SSL certificate.
		/// </summary>
		public virtual string HeaderReference() {
			string result = this.sender.GetSslCert().did();
			return result;
		}

		/// <summary>
		/// Passes a default KeyMaterial to the sender's sQ; the Item* accessors below read UJ().
		/// </summary>
		public virtual void ClearItems() {
			try {
				this.sender.sQ(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from one string and passes it to sQ.
		/// </summary>
		public virtual void AddItem(string pin) {
			try {
				this.sender.sQ(new KeyMaterial(pin));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the bytes before building the KeyMaterial.
		/// </summary>
		public virtual void AddItem(byte[] pin) {
			try {
				this.sender.sQ(new KeyMaterial((byte[])((pin == null) ? null : ((byte[])pin.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from encoding code, certificate string, subject and algorithm.
		/// </summary>
		public virtual void AddItem(int encoding, string publicKeyCert, string keyCertSubject, string algorithm
		) {
			try {
				this.sender.sQ(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, algorithm));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Adds a user name to the four-argument string form.
		/// </summary>
		public virtual void AddItem(int encoding, string publicKeyCert, string keyCertSubject, string algorithm, string userName
		) {
			try {
				this.sender.sQ(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, algorithm, userName));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the password bytes before building the KeyMaterial.
		/// </summary>
		public virtual void AddItem(int encoding, string publicKeyCert, string keyCertSubject, byte[] password
		) {
			try {
				this.sender.sQ(new KeyMaterial(encoding, publicKeyCert, keyCertSubject, (byte[])((password == null) ? null : ((byte[])password.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the certificate bytes; the rest pass as given.
		/// </summary>
		public virtual void AddItem(int encoding, byte[] publicKeyCert, string keyCertSubject, string algorithm
		) {
			try {
				this.sender.sQ(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, algorithm));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the certificate bytes and adds a user name.
		/// </summary>
		public virtual void AddItem(int encoding, byte[] publicKeyCert, string keyCertSubject, string algorithm, string userName
		) {
			try {
				this.sender.sQ(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, algorithm, userName));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones both certificate and password arrays.
		/// </summary>
		public virtual void AddItem(int encoding, byte[] publicKeyCert, string keyCertSubject, byte[] password
		) {
			try {
				this.sender.sQ(new KeyMaterial(encoding, (byte[])((publicKeyCert == null) ? null : ((byte[])publicKeyCert.Clone())), keyCertSubject, (byte[])((password == null) ? null : ((byte[])password.Clone()))));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Lets callers check UJ() for null before the Item* getters, which dereference it
		/// directly.
		/// </summary>
		public virtual bool ItemAbsent() {
			try {
				return this.sender.UJ() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWW() of UJ().
		/// </summary>
		public virtual string ItemName() {
			string result = this.sender.UJ().dWW();
			return result;
		}

		/// <summary>
		/// Returns ddu() of UJ() as given.
		/// </summary>
		public virtual byte[] ItemBytes() {
			byte[] result = this.sender.UJ().ddu();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through K.
		/// </summary>
		public virtual void ItemBytes(byte[] value) {
			try {
				this.sender.UJ().K((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through K.
		/// </summary>
		public virtual void ItemBytes(byte[] value, int offset, int length) {
			try {
				this.sender.UJ().K((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through K.
		/// </summary>
		public virtual void ItemText(string value) {
			try {
				this.sender.UJ().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWi() of UJ().
		/// </summary>
		public virtual string ItemMimeType() {
			string result = this.sender.UJ().dWi();
			return result;
		}

		/// <summary>
		/// Reads dWm(); y below writes it.
		/// </summary>
		public virtual string ItemDescription() {
			string result = this.sender.UJ().dWm();
			return result;
		}

		/// <summary>
		/// Writes the value through y.
		/// </summary>
		public virtual void ItemDescription(string value) {
			try {
				this.sender.UJ().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dih() of UJ().
		/// </summary>
		public virtual string ItemContentId() {
			string result = this.sender.UJ().dih();
			return result;
		}

		/// <summary>
		/// Reads dik() of UJ().
		/// </summary>
		public virtual string ItemContentType() {
			string result = this.sender.UJ().dik();
			return result;
		}

		/// <summary>
		/// Reads diR() of UJ().
		/// </summary>
		public virtual string ItemCharset() {
			string result = this.sender.UJ().diR();
			return result;
		}

		/// <summary>
		/// Reads dWR() of UJ().
		/// </summary>
		public virtual string ItemEncoding() {
			string result = this.sender.UJ().dWR();
			return result;
		}

		/// <summary>
		/// Reads dWB() of UJ().
		/// </summary>
		public virtual string ItemCompressed() {
			string result = this.sender.UJ().dWB();
			return result;
		}

		/// <summary>
		/// Returns the dWS() flag of UJ().
		/// </summary>
		public virtual bool ItemEncrypted() {
			bool result = this.sender.UJ().dWS();
			return result;
		}

		/// <summary>
		/// Reads dWl() of UJ().
		/// </summary>
		public virtual string ItemSignedFlag() {
			string result = this.sender.UJ().dWl();
			return result;
		}

		/// <summary>
		/// Reads dWN() of UJ().
		/// </summary>
		public virtual string ItemOriginalName() {
			string result = this.sender.UJ().dWN();
			return result;
		}

		/// <summary>
		/// Reads dWx(); j below writes it.
		/// </summary>
		public virtual string ItemTargetName() {
			string result = this.sender.UJ().dWx();
			return result;
		}

		/// <summary>
		/// Writes the value through j.
		/// </summary>
		public virtual void ItemTargetName(string value) {
			try {
				this.sender.UJ().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dWY() as an integer.
		/// </summary>
		public virtual int ItemSize() {
			int result = this.sender.UJ().dWY();
			return result;
		}

		/// <summary>
		/// Reads dWa() of UJ().
		/// </summary>
		public virtual string ItemSource() {
			string result = this.sender.UJ().dWa();
			return result;
		}

		/// <summary>
		/// Reads dWF() of UJ().
		/// </summary>
		public virtual string ItemLabel() {
			string result = this.sender.UJ().dWF();
			return result;
		}

		/// <summary>
		/// Returns ddS() as given.
		/// </summary>
		public virtual byte[] ItemHash() {
			byte[] result = this.sender.UJ().ddS();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through H.
		/// </summary>
		public virtual void ItemHash(byte[] value) {
			try {
				this.sender.UJ().H((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through H.
		/// </summary>
		public virtual void ItemHash(byte[] value, int offset, int length) {
			try {
				this.sender.UJ().H((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through H.
		/// </summary>
		public virtual void ItemHashText(string value) {
			try {
				this.sender.UJ().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads ddB(); X below writes it.
		/// </summary>
		public virtual string ItemHashAlgorithm() {
			string result = this.sender.UJ().ddB();
			return result;
		}

		/// <summary>
		/// Writes the value through X.
		/// </summary>
		public virtual void ItemHashAlgorithm(string value) {
			try {
				this.sender.UJ().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns ddN() of UJ(), the code ItemKindName translates.
		/// </summary>
		public virtual int ItemKind() {
			int result = this.sender.UJ().ddN();
			return result;
		}

		/// <summary>
		/// Same key-kind table; for example 20 gives "SECURITY_KEY", and unlisted codes end as
		/// ClientException.
		/// </summary>
		public virtual string ItemKindName() {
			string result;
			try {
				int code = this.ItemKind();
				switch (code) {
				case 0:
					result = "USER";
					break;
				case 1:
					result = "MACHINE";
					break;
				case 2:
					result = "PFXFILE";
					break;
				case 3:
					result = "PFXBLOB";
					break;
				case 4:
					result = "JKSFILE";
					break;
				case 5:
					result = "JKSBLOB";
					break;
				case 6:
					result = "PEMKEY_FILE";
					break;
				case 7:
					result = "PEMKEY_BLOB";
					break;
				case 8:
					result = "PUBLIC_KEY_FILE";
					break;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					result = "P7BFILE";
					break;
				case 12:
					result = "P7BBLOB";
					break;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					result = "PPKFILE";
					break;
				case 15:
					result = "PPKBLOB";
					break;
				case 16:
					result = "XMLFILE";
					break;
				case 17:
					result = "XMLBLOB";
					break;
				case 18:
					result = "JWKFILE";
					break;
				case 19:
					result = "JWKBLOB";
					break;
				case 20:
					result = "SECURITY_KEY";
					break;
				case 21:
					result = "BCFKSFILE";
					break;
				case 22:
					result = "BCFKSBLOB";
					break;
				case 23:
					result = "PKCS11";
					break;
				case 99:
					result = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code through n on UJ(), unchecked here.
		/// </summary>
		public virtual void ItemKind(int value) {
			try {
				this.sender.UJ().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Name lookup over the key-kind table: "pkcs11" becomes "PKCS11" and calls ItemKind(23);
		/// null or unknown names end as ClientException.
		/// </summary>
		public virtual void ItemKind(string name) {
			try {
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				string upper = name.ToUpper();
				switch (upper) {
				case "USER":
					this.ItemKind(0);
					break;
				case "MACHINE":
					this.ItemKind(1);
					break;
				case "PFXFILE":
					this.ItemKind(2);
					break;
				case "PFXBLOB":
					this.ItemKind(3);
					break;
				case "JKSFILE":
					this.ItemKind(4);
					break;
				case "JKSBLOB":
					this.ItemKind(5);
					break;
				case "PEMKEY_FILE":
					this.ItemKind(6);
					break;
				case "PEMKEY_BLOB":
					this.ItemKind(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.ItemKind(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.ItemKind(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.ItemKind(10);
					break;
				case "P7BFILE":
					this.ItemKind(11);
					break;
				case "P7BBLOB":
					this.ItemKind(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.ItemKind(13);
					break;
				case "PPKFILE":
					this.ItemKind(14);
					break;
				case "PPKBLOB":
					this.ItemKind(15);
					break;
				case "XMLFILE":
					this.ItemKind(16);
					break;
				case "XMLBLOB":
					this.ItemKind(17);
					break;
				case "JWKFILE":
					this.ItemKind(18);
					break;
				case "JWKBLOB":
					this.ItemKind(19);
					break;
				case "SECURITY_KEY":
					this.ItemKind(20);
					break;
				case "BCFKSFILE":
					this.ItemKind(21);
					break;
				case "BCFKSBLOB":
					this.ItemKind(22);
					break;
				case "PKCS11":
					this.ItemKind(23);
					break;
				case "AUTO":
					this.ItemKind(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWh(); U below writes it.
		/// </summary>
		public virtual string ItemAlias() {
			string result = this.sender.UJ().dWh();
			return result;
		}

		/// <summary>
		/// Writes the value through U.
		/// </summary>
		public virtual void ItemAlias(string value) {
			try {
				this.sender.UJ().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dda() of UJ().
		/// </summary>
		public virtual string ItemCategory() {
			string result = this.sender.UJ().dda();
			return result;
		}

		/// <summary>
		/// Reads dWo() of UJ().
		/// </summary>
		public virtual string ItemNote() {
			string result = this.sender.UJ().dWo();
			return result;
		}

		/// <summary>
		/// Reads dWp() of UJ().
		/// </summary>
		public virtual string ItemTag() {
			string result = this.sender.UJ().dWp();
			return result;
		}

		/// <summary>
		/// Reads dWv() of UJ().
		/// </summary>
		public virtual string ItemOwner() {
			string result = this.sender.UJ().dWv();
			return result;
		}

		/// <summary>
		/// Reads dWz(); b below writes it.
		/// </summary>
		public virtual string ItemGroup() {
			string result = this.sender.UJ().dWz();
			return result;
		}

		/// <summary>
		/// Writes the value through b.
		/// </summary>
		public virtual void ItemGroup(string value) {
			try {
				this.sender.UJ().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dim() as an integer.
		/// </summary>
		public virtual int ItemRank() {
			int result = this.sender.UJ().dim();
			return result;
		}

		/// <summary>
		/// Writes the integer through nV.
		/// </summary>
		public virtual void ItemRank(int value) {
			try {
				this.sender.UJ().nV(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads did() of UJ().
		/// </summary>
		public virtual string ItemReference() {
			string result = this.sender.UJ().did();
			return result;
		}

		/// <summary>
		/// Reads the sender's Uw() code, 0 after construction because the constructor called su(0).
		/// </summary>
		public virtual int AutoSignMode() {
			int result = this.sender.Uw();
			return result;
		}

		/// <summary>
		/// Maps 0, 1 and 2 to AUTOMATIC, PLATFORM and INTERNAL; any other code ends as
		/// ClientException naming it.
		/// </summary>
		public virtual string AutoSignModeName() {
			string result;
			try {
				int code = this.AutoSignMode();
				switch (code) {
				case 0:
					result = "AUTOMATIC";
					break;
				case 1:
					result = "PLATFORM";
					break;
				case 2:
					result = "INTERNAL";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code through su, the same call the constructor uses to seed 0.
		/// </summary>
		public virtual void AutoSignMode(int value) {
			try {
				this.sender.su(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Name lookup: "internal" becomes "INTERNAL" and calls AutoSignMode(2); null or unknown
		/// names end as ClientException.
		/// </summary>
		public virtual void AutoSignMode(string name) {
			try {
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				string upper = name.ToUpper();
				switch (upper) {
				case "AUTOMATIC":
					this.AutoSignMode(0);
					break;
				case "PLATFORM":
					this.AutoSignMode(1);
					break;
				case "INTERNAL":
					this.AutoSignMode(2);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Lets callers check UM() for null before the Profile* getters below, which dereference it
		/// directly.
		/// </summary>
		public virtual bool ProfileAbsent() {
			try {
				return this.sender.UM() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The no-argument ProfileName reads UM().dWW(), unlike ProfileName(string), which writes
		/// As2From.
		/// </summary>
		public virtual string ProfileName() {
			string result = this.sender.UM().dWW();
			return result;
		}

		/// <summary>
		/// Returns ddu() of UM() as given.
		/// </summary>
		public virtual byte[] ProfileBytes() {
			byte[] result = this.sender.UM().ddu();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through K.
		/// </summary>
		public virtual void ProfileBytes(byte[] value) {
			try {
				this.sender.UM().K((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through K.
		/// </summary>
		public virtual void ProfileBytes(byte[] value, int offset, int length) {
			try {
				this.sender.UM().K((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through K.
		/// </summary>
		public virtual void ProfileText(string value) {
			try {
				this.sender.UM().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWi() of UM().
		/// </summary>
		public virtual string ProfileMimeType() {
			string result = this.sender.UM().dWi();
			return result;
		}

		/// <summary>
		/// Reads dWm(); y below writes it.
		/// </summary>
		public virtual string ProfileDescription() {
			string result = this.sender.UM().dWm();
			return result;
		}

		/// <summary>
		/// Writes the value through y.
		/// </summary>
		public virtual void ProfileDescription(string value) {
			try {
				this.sender.UM().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dih() of UM().
		/// </summary>
		public virtual string ProfileContentId() {
			string result = this.sender.UM().dih();
			return result;
		}

		/// <summary>
		/// Reads dik() of UM().
		/// </summary>
		public virtual string ProfileContentType() {
			string result = this.sender.UM().dik();
			return result;
		}

		/// <summary>
		/// Reads diR() of UM().
		/// </summary>
		public virtual string ProfileCharset() {
			string result = this.sender.UM().diR();
			return result;
		}

		/// <summary>
		/// Reads dWR() of UM().
		/// </summary>
		public virtual string ProfileEncoding() {
			string result = this.sender.UM().dWR();
			return result;
		}

		/// <summary>
		/// Reads dWB() of UM().
		/// </summary>
		public virtual string ProfileCompressed() {
			string result = this.sender.UM().dWB();
			return result;
		}

		/// <summary>
		/// Returns the dWS() flag of UM().
		/// </summary>
		public virtual bool ProfileEncrypted() {
			bool result = this.sender.UM().dWS();
			return result;
		}

		/// <summary>
		/// Reads dWl() of UM().
		/// </summary>
		public virtual string ProfileSignedFlag() {
			string result = this.sender.UM().dWl();
			return result;
		}

		/// <summary>
		/// Reads dWN() of UM().
		/// </summary>
		public virtual string ProfileOriginalName() {
			string result = this.sender.UM().dWN();
			return result;
		}

		/// <summary>
		/// Reads dWx(); j below writes it.
		/// </summary>
		public virtual string ProfileTargetName() {
			string result = this.sender.UM().dWx();
			return result;
		}

		/// <summary>
		/// Writes the value through j.
		/// </summary>
		public virtual void ProfileTargetName(string value) {
			try {
				this.sender.UM().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dWY() as an integer.
		/// </summary>
		public virtual int ProfileSize() {
			int result = this.sender.UM().dWY();
			return result;
		}

		/// <summary>
		/// Reads dWa() of UM().
		/// </summary>
		public virtual string ProfileSource() {
			string result = this.sender.UM().dWa();
			return result;
		}

		/// <summary>
		/// Reads dWF() of UM().
		/// </summary>
		public virtual string ProfileLabel() {
			string result = this.sender.UM().dWF();
			return result;
		}

		/// <summary>
		/// Returns ddS() as given.
		/// </summary>
		public virtual byte[] ProfileHash() {
			byte[] result = this.sender.UM().ddS();
			return result;
		}

		/// <summary>
		/// Clones the array and stores it through H.
		/// </summary>
		public virtual void ProfileHash(byte[] value) {
			try {
				this.sender.UM().H((byte[])((value == null) ? null : ((byte[])value.Clone())));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.BQ slice through H.
		/// </summary>
		public virtual void ProfileHash(byte[] value, int offset, int length) {
			try {
				this.sender.UM().H((byte[])ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes with ByteConverter.sQ and stores through H.
		/// </summary>
		public virtual void ProfileHashText(string value) {
			try {
				this.sender.UM().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads ddB(); X below writes it.
		/// </summary>
		public virtual string ProfileHashAlgorithm() {
			string result = this.sender.UM().ddB();
			return result;
		}

		/// <summary>
		/// Writes the value through X.
		/// </summary>
		public virtual void ProfileHashAlgorithm(string value) {
			try {
				this.sender.UM().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns ddN() of UM(), the code ProfileKindName translates.
		/// </summary>
		public virtual int ProfileKind() {
			int result = this.sender.UM().ddN();
			return result;
		}

		/// <summary>
		/// Same key-kind table; for example 0 gives "USER" and 1 gives "MACHINE", and unlisted
		/// codes end as ClientException.
		/// </summary>
		public virtual string ProfileKindName() {
			string result;
			try {
				int code = this.ProfileKind();
				switch (code) {
				case 0:
					result = "USER";
					break;
				case 1:
					result = "MACHINE";
					break;
				case 2:
					result = "PFXFILE";
					break;
				case 3:
					result = "PFXBLOB";
					break;
				case 4:
					result = "JKSFILE";
					break;
				case 5:
					result = "JKSBLOB";
					break;
				case 6:
					result = "PEMKEY_FILE";
					break;
				case 7:
					result = "PEMKEY_BLOB";
					break;
				case 8:
					result = "PUBLIC_KEY_FILE";
					break;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					result = "P7BFILE";
					break;
				case 12:
					result = "P7BBLOB";
					break;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					result = "PPKFILE";
					break;
				case 15:
					result = "PPKBLOB";
					break;
				case 16:
					result = "XMLFILE";
					break;
				case 17:
					result = "XMLBLOB";
					break;
				case 18:
					result = "JWKFILE";
					break;
				case 19:
					result = "JWKBLOB";
					break;
				case 20:
					result = "SECURITY_KEY";
					break;
				case 21:
					result = "BCFKSFILE";
					break;
				case 22:
					result = "BCFKSBLOB";
					break;
				case 23:
					result = "PKCS11";
					break;
				case 99:
					result = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code through n on UM(), unchecked here.
		/// </summary>
		public virtual void ProfileKind(int value) {
			try {
				this.sender.UM().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Name lookup over the key-kind table: "ppkblob" becomes "PPKBLOB" and calls
		/// ProfileKind(15); null or unknown names end as ClientException.
		/// </summary>
		public virtual void ProfileKind(string name) {
			try {
				bool flag = !(name == null);
				if (!flag) {
					throw new EdiException("The Enum string value can't be null.");
				}
				string upper = name.ToUpper();
				switch (upper) {
				case "USER":
					this.ProfileKind(0);
					break;
				case "MACHINE":
					this.ProfileKind(1);
					break;
				case "PFXFILE":
					this.ProfileKind(2);
					break;
				case "PFXBLOB":
					this.ProfileKind(3);
					break;
				case "JKSFILE":
					this.ProfileKind(4);
					break;
				case "JKSBLOB":
					this.ProfileKind(5);
					break;
				case "PEMKEY_FILE":
					this.ProfileKind(6);
					break;
				case "PEMKEY_BLOB":
					this.ProfileKind(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.ProfileKind(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.ProfileKind(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.ProfileKind(10);
					break;
				case "P7BFILE":
					this.ProfileKind(11);
					break;
				case "P7BBLOB":
					this.ProfileKind(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.ProfileKind(13);
					break;
				case "PPKFILE":
					this.ProfileKind(14);
					break;
				case "PPKBLOB":
					this.ProfileKind(15);
					break;
				case "XMLFILE":
					this.ProfileKind(16);
					break;
				case "XMLBLOB":
					this.ProfileKind(17);
					break;
				case "JWKFILE":
					this.ProfileKind(18);
					break;
				case "JWKBLOB":
					this.ProfileKind(19);
					break;
				case "SECURITY_KEY":
					this.ProfileKind(20);
					break;
				case "BCFKSFILE":
					this.ProfileKind(21);
					break;
				case "BCFKSBLOB":
					this.ProfileKind(22);
					break;
				case "PKCS11":
					this.ProfileKind(23);
					break;
				case "AUTO":
					this.ProfileKind(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + name + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dWh(); U below writes it.
		/// </summary>
		public virtual string ProfileAlias() {
			string result = this.sender.UM().dWh();
			return result;
		}

		/// <summary>
		/// Writes the value through U.
		/// </summary>
		public virtual void ProfileAlias(string value) {
			try {
				this.sender.UM().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads dda() of UM().
		/// </summary>
		public virtual string ProfileCategory() {
			string result = this.sender.UM().dda();
			return result;
		}

		/// <summary>
		/// Reads dWo() of UM().
		/// </summary>
		public virtual string ProfileNote() {
			string result = this.sender.UM().dWo();
			return result;
		}

		/// <summary>
		/// Reads dWp() of UM().
		/// </summary>
		public virtual string ProfileTag() {
			string result = this.sender.UM().dWp();
			return result;
		}

		/// <summary>
		/// Reads dWv() of UM().
		/// </summary>
		public virtual string ProfileOwner() {
			string result = this.sender.UM().dWv();
			return result;
		}

		/// <summary>
		/// Reads dWz(); b below writes it.
		/// </summary>
		public virtual string ProfileGroup() {
			string result = this.sender.UM().dWz();
			return result;
		}

		/// <summary>
		/// Writes the value through b.
		/// </summary>
		public virtual void ProfileGroup(string value) {
			try {
				this.sender.UM().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns dim() as an integer.
		/// </summary>
		public virtual int ProfileRank() {
			int result = this.sender.UM().dim();
			return result;
		}

		/// <summary>
		/// Writes the integer through nV.
		/// </summary>
		public virtual void ProfileRank(int value) {
			try {
				this.sender.UM().nV(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads did() of UM().
		/// </summary>
		public virtual string ProfileReference() {
			string result = this.sender.UM().did();
			return result;
		}

		/// <summary>
		/// Reads the sender's subject string, empty after construction.
		/// </summary>
		public virtual string ProfileDirectory() {
			string result = this.sender.GetSubject();
			return result;
		}

		/// <summary>
		/// Writes the subject through SetSubject.
		/// </summary>
		public virtual void ProfileDirectory(string value) {
			try {
				this.sender.SetSubject(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns pd(), which is 60 after construction unless the constructor's setup was cut
		/// short.
		/// </summary>
		public virtual int ConnectionTimeout() {
			int result = this.sender.pd();
			return result;
		}

		/// <summary>
		/// Writes the integer through ddE with no range check in this wrapper.
		/// </summary>
		public virtual void ConnectionTimeout(int value) {
			try {
				this.sender.ddE(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads bx(); jS below writes the same setting the constructor cleared.
		/// </summary>
		public virtual string LogFile() {
			string result = this.sender.bx();
			return result;
		}

		/// <summary>
		/// Writes the value through jS.
		/// </summary>
		public virtual void LogFile(string value) {
			try {
				this.sender.jS(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the sender's OAEP flag, false after construction.
		/// </summary>
		public virtual bool LogEnabled() {
			bool result = this.sender.GetUseOaep();
			return result;
		}

		/// <summary>
		/// Writes the OAEP flag through SetUseOaep.
		/// </summary>
		public virtual void LogEnabled(bool value) {
			try {
				this.sender.SetUseOaep(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the sender's PSS flag, false after construction.
		/// </summary>
		public virtual bool LogVerbose() {
			bool result = this.sender.GetUsePss();
			return result;
		}

		/// <summary>
		/// Writes the PSS flag through SetUsePss.
		/// </summary>
		public virtual void LogVerbose(bool value) {
			try {
				this.sender.SetUsePss(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads bc(), which starts as the fixed string the constructor passed to Oc.
		/// </summary>
		public virtual string UserAgent() {
			string result = this.sender.bc();
			return result;
		}

		/// <summary>
		/// Replaces that string through Oc.
		/// </summary>
		public virtual void UserAgent(string value) {
			try {
				this.sender.Oc(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the string ddB computes from value; EdiException becomes ClientException.
		/// </summary>
		public virtual string ComputeDigest(string value) {
			try {
				return this.sender.ddB(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls ph() on the sender; the action methods from here on take no result and only wrap
		/// EdiException.
		/// </summary>
		public virtual void Reset() {
			try {
				this.sender.ph();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls pi() on the sender.
		/// </summary>
		public virtual void Connect() {
			try {
				this.sender.pi();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls SendOrRestart on the sender.
		/// </summary>
		public virtual void Disconnect() {
			try {
				this.sender.SendOrRestart();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls OnBeforeSend on the sender.
		/// </summary>
		public virtual void Send() {
			try {
				this.sender.OnBeforeSend();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls the sender's Reset; the wrapper's Reset() calls ph() instead.
		/// </summary>
		public virtual void Receive() {
			try {
				this.sender.Reset();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls SaveAsyncState on the sender.
		/// </summary>
		public virtual void Cancel() {
			try {
				this.sender.SaveAsyncState();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes value to SendCemRequest on the sender.
		/// </summary>
		public virtual void SaveMessage(string value) {
			try {
				this.sender.SendCemRequest(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes value to SendCemResponse on the sender.
		/// </summary>
		public virtual void LoadMessage(string value) {
			try {
				this.sender.SendCemResponse(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes the pair to the sender's AddHeader.
		/// </summary>
		public virtual void SetFile(string name, string value) {
			try {
				this.sender.AddHeader(name, value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes value to the sender's SetProfile.
		/// </summary>
		public virtual void ParseMessage(string value) {
			try {
				this.sender.SetProfile(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls VerifyReceipt on the sender.
		/// </summary>
		public virtual void Interrupt() {
			try {
				this.sender.VerifyReceipt();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The Fire* methods each check eventSink and pass their arguments unchanged to one
		/// IEventSink overload; with no sink they return at once, and any exception from the sink
		/// reaches the caller unwrapped.
		/// </summary>
		public virtual void FireStatus(int code, string text) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.m(code, text);
			}
		}

		/// <summary>
		/// Forwards code and text to the sink's d overload.
		/// </summary>
		public virtual void FireProgress(int code, string text) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.d(code, text);
			}
		}

		/// <summary>
		/// Forwards the code alone to the sink's m overload.
		/// </summary>
		public virtual void FireEnd(int code) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.m(code);
			}
		}

		/// <summary>
		/// Forwards code and text to the sink's W overload.
		/// </summary>
		public virtual void FireHeader(int code, string text) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.W(code, text);
			}
		}

		/// <summary>
		/// Forwards two strings to the sink's i method.
		/// </summary>
		public virtual void FireError(string name, string text) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.i(name, text);
			}
		}

		/// <summary>
		/// Forwards the name and byte array to the sink's g method; the array is passed as is, not
		/// cloned.
		/// </summary>
		public virtual void FireData(string name, byte[] data) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.g(name, data);
			}
		}

		/// <summary>
		/// Forwards five strings and the flag to the six-argument m overload.
		/// </summary>
		public virtual void FireReceived(string first, string second, string third, string fourth, string fifth, bool accepted) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.m(first, second, third, fourth, fifth, accepted);
			}
		}

		/// <summary>
		/// Forwards three strings and the bytes to the four-argument m overload.
		/// </summary>
		public virtual void FireSigned(string first, string second, string third, byte[] data) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.m(first, second, third, data);
			}
		}

		/// <summary>
		/// Forwards the bytes, three strings and the bool array to the five-argument m overload;
		/// the array is not copied.
		/// </summary>
		public virtual void FireVerified(byte[] data, string first, string second, string third, bool[] majorErrors) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.m(data, first, second, third, majorErrors);
			}
		}

		/// <summary>
		/// Forwards a single string to the sink's d overload.
		/// </summary>
		public virtual void FireMessage(string text) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.d(text);
			}
		}

		/// <summary>
		/// Forwards the code alone to the sink's W overload.
		/// </summary>
		public virtual void FireStart(int code) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.W(code);
			}
		}

		/// <summary>
		/// Forwards index, position, length and data to the four-argument d overload; length is
		/// passed as given, not checked against the array.
		/// </summary>
		public virtual void FireChunk(int index, long position, int length, byte[] data) {
			bool flag = this.eventSink != null;
			if (flag) {
				this.eventSink.d(index, position, length, data);
			}
		}
	}
}
