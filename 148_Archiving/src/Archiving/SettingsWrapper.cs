/*
 * Presents a single As3Receiver, created in the constructor and held in _vOwner, as a flat set of
 * get and set methods. Callers never touch the receiver or the objects it hands out: attachments,
 * payload, MDN objects, certificate objects, the proxy object and the UM() object. Setters forward
 * one value and rethrow any EdiException as a ClientException, while most getters forward without
 * that wrapping. Several groups repeat one accessor pattern over different nested objects, each
 * with an *Missing check, because the group's other accessors dereference the nested object
 * without testing it for null. Integer codes for compression, proxy kind, key kind, validation
 * mode and encryption mode come with a name getter and a string setter that translate between code
 * and upper-case name. The Notify methods pass events to the optional EventSink2 given at
 * construction, and Dispose releases the receiver.
 */
namespace Archiving
{
	using System;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Implements IReceiverListener, ISecureClient and IDisposable. The constructor passes this
	/// instance to the As3Receiver it builds, so the wrapper is both the caller's front end and an
	/// argument held by the receiver.
	/// </summary>
	class SettingsWrapper : IReceiverListener, ISecureClient, IDisposable
	{
		/// <summary>
		/// With no event sink, every Notify method below does nothing. This constructor chains
		/// through the one-argument constructor to the full one.
		/// </summary>
		public SettingsWrapper()
			: this((EventSink2) null)
		{
		}

		/// <summary>
		/// Passes null for base0, which the full constructor replaces with this wrapper when it
		/// picks the receiver's second argument.
		/// </summary>
		public SettingsWrapper(EventSink2 evtSink)
			: this(evtSink, null) 
		{
		}

		/// <summary>
		/// The single receiver that almost every member delegates to. It is assigned once in the
		/// constructor and set back to null by Dispose, so any member that reads it after disposal
		/// dereferences null.
		/// </summary>
		private As3Receiver _vOwner = null;
		/// <summary>
		/// Optional listener that may stay null. Each Notify method tests it before forwarding, and
		/// Dispose leaves it as it is.
		/// </summary>
		private EventSink2 _sCBEvtSink = null;


		/// <summary>
		/// Stores the sink before the receiver is created, so a callback raised while the receiver
		/// is being built already finds the sink in place. A null base0 is replaced by this, so
		/// As3Receiver never gets null as its second argument from here.
		/// </summary>
		public SettingsWrapper(EventSink2 evtSink, object base0) 
		{
			_sCBEvtSink = evtSink;
            try
            {
				_vOwner = new As3Receiver(this, base0 == null ? this : base0);
				// The calls from here to the end of the block set the receiver's starting values.
				// Most of them are the same receiver call a public setter makes later, so each is
				// the default that setter overwrites: SetSubjectHeader for SetHost,
				// SetSenderAddress for SetUsername and SetRemoteHost for SetPassword.
				_vOwner.SetSubjectHeader("");
				_vOwner.SetSenderAddress("");
				// "1.0" stays the value behind SetRemoteHost until SetPassword, which makes the
				// same call, supplies another string.
				_vOwner.SetRemoteHost("1.0");
				// Code 0 is what SetCompression sends for "NONE", so compression starts at the
				// same code that name selects.
				_vOwner.SetCompressionFormat(0);
				// "3DES" stays the encryption algorithm until SetBody, which calls
				// SetEncryptionAlgorithm too, supplies another name.
				_vOwner.SetEncryptionAlgorithm("3DES");
				_vOwner.SetLogDirectory("");
				// Starting MDN options. SetReceiptProtocol replaces the whole string through the
				// same SetMdnOptions call, so it must be given in full rather than as a change to
				// this one.
				_vOwner.SetMdnOptions("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
				_vOwner.SetMdnTo("");
				// ParseReceivedMic, SetConnected, SetCredential, SetLocalPath and
				// SetAsyncMdnInfoDir are the calls that SetRecipient, SetUseTls, SetSubject,
				// SetComment and SetMessageId make later. SetConnected(true) is the one boolean
				// default in this block.
				_vOwner.ParseReceivedMic("");
				_vOwner.SetConnected(true);
				_vOwner.SetCredential("");
				_vOwner.SetLocalPath("");
				_vOwner.SetAsyncMdnInfoDir("");
				// Starts the signing algorithm at "sha-256", the same value as the micalg in the
				// MDN options above. SetHeaderText replaces it through this call.
				_vOwner.SetSigningAlgorithm("sha-256");
				// su(0) is the call SetValidationMode makes for "AUTOMATIC", which is code 0.
				_vOwner.su(0);
				// 3 is the code SetEncryptionMode sends for "NONE", through this same
				// SetBufferSize call.
				_vOwner.SetBufferSize(3);
				// Starts the subject as empty. SetLabel writes through the same call, and GetLabel
				// reads GetSubject.
				_vOwner.SetSubject("");
				// The timeout starts at 60. SetTimeoutSeconds passes its value unchanged through
				// this same SetTimeout call.
				_vOwner.SetTimeout(60);
				// SetAuthentication("") is also the call SetNote reaches, so an empty string is
				// its value until SetNote is used.
				_vOwner.SetAuthentication("");
			}
            catch(EdiException __dummyCatchVar0)
            {
			}
		}
	
		/// <summary>
		/// Disposes the receiver once and clears the field, so a second Dispose sees null and does
		/// nothing. The event sink is left alone, so Notify methods keep forwarding after disposal,
		/// while accessors that read _vOwner fail on the null field.
		/// </summary>
		public void Dispose()
		{
			bool __vOwnerNull = _vOwner == null;
			if (!__vOwnerNull)
            {
				_vOwner.Dispose();
				_vOwner = null;
			}
		}

		/// <summary>
		/// Getters like this have no try block, so an EdiException from the receiver reaches the
		/// caller as itself and not as the ClientException the setters produce.
		/// </summary>
		public virtual string GetHost()
		{
			string __retVal = _vOwner.GetAs2To();
			return __retVal;
		}

		/// <summary>
		/// This is the setter shape used throughout the class. It forwards the value and rethrows
		/// an EdiException as a ClientException that carries the original. Exceptions of other
		/// types, such as a NullReferenceException, pass through unchanged.
		/// </summary>
		public virtual void SetHost(string value)
		{
			try
            {
				_vOwner.SetSubjectHeader(value);
			}
            catch(EdiException __dummyCatchVar3)
            {
                throw new ClientException(__dummyCatchVar3);
			}
		}

		/// <summary>
		/// Reads the value straight from the receiver, so it reports whatever the receiver
		/// currently holds, including the constructor's defaults if nothing has been set.
		/// </summary>
		public virtual string GetUsername()
		{
			string __retVal = _vOwner.GetAs2Version();
			return __retVal;
		}

		/// <summary>
		/// The value goes to SetSenderAddress, replacing the empty string the constructor stored
		/// through the same call.
		/// </summary>
		public virtual void SetUsername(string value)
		{
			try
            {
				_vOwner.SetSenderAddress(value);
			}
            catch(EdiException __dummyCatchVar4)
            {
                throw new ClientException(__dummyCatchVar4);
			}
		}

		/// <summary>
		/// Reads GetAs2From on the receiver without wrapping; the string comes back as the receiver
		/// holds it.
		/// </summary>
		public virtual string GetPassword()
		{
			string __retVal = _vOwner.GetAs2From();
			return __retVal;
		}

		/// <summary>
		/// Replaces the "1.0" set in the constructor, which went through the same SetRemoteHost
		/// call.
		/// </summary>
		public virtual void SetPassword(string value)
		{
			try
            {
				_vOwner.SetRemoteHost(value);
			}
            catch(EdiException __dummyCatchVar5)
            {
                throw new ClientException(__dummyCatchVar5);
			}
		}

		/// <summary>
		/// The indexed accessors from here to SetPartBody fetch the attachment collection again on
		/// every call and cast the element at arrayIndex to RoutedPayload. Nothing checks the index
		/// here. The collection's own error for a bad index, or an InvalidCastException for an
		/// element of another type, passes through, since only EdiException is caught.
		/// </summary>
		public virtual string GetPartName(int arrayIndex)
		{
			string __retVal = ((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).n();
			return __retVal;
		}

		/// <summary>
		/// The whole lookup is inside the try, but only an EdiException from dhR or the lookup is
		/// converted. A bad index or element type still surfaces as its own exception type.
		/// </summary>
		public virtual void SetPartText(int arrayIndex, string value)
		{
			try
            {
				((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).dhR(value);
			}
            catch(EdiException __dummyCatchVar8)
            {
                throw new ClientException(__dummyCatchVar8);
			}
		}

		/// <summary>
		/// Returns GetPayloadBytes' array as it comes, with no Clone. Whether the caller then
		/// shares storage with the attachment depends on what GetPayloadBytes returns.
		/// </summary>
		public virtual byte[] GetPartBytes(int arrayIndex)
		{
			byte[] __retVal = ((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).GetPayloadBytes();
			return __retVal;
		}

		/// <summary>
		/// Passes the attachment's payload bytes and the receiver's ov() result to TextCodec2.n and
		/// returns that string. Unlike GetPartBytes it sits in a try, so an EdiException from
		/// either call becomes a ClientException.
		/// </summary>
		public virtual string GetPartEncodedText(int arrayIndex)
		{
            try
            {
                return TextCodec2.n(((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).GetPayloadBytes(), _vOwner.ov());
            }
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Clones the caller's array, so writes the caller makes to its own array afterwards do not
		/// reach the attachment through this reference. Null is checked first and passed as null,
		/// since calling Clone on null would throw.
		/// </summary>
		public virtual void SetPartBytes(int arrayIndex, byte[] value)
		{
			try
            {
				((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).SetPayloadBytes(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar6)
            {
                throw new ClientException(__dummyCatchVar6);
			}
		}

		/// <summary>
		/// Passes bytes, offset and len to ByteConverter.BQ and stores what it returns, with no
		/// Clone step. The offset and length limits are whatever BQ enforces, because this method
		/// checks neither.
		/// </summary>
		public virtual void SetPartBytesRange(int arrayIndex, byte[] bytes, int offset, int len)
		{
			try
            {
				((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).SetPayloadBytes(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar9)
            {
                throw new ClientException(__dummyCatchVar9);
			}
		}

		/// <summary>
		/// Converts the string with ByteConverter.sQ and stores the result through the same
		/// SetPayloadBytes call as the two array overloads. All three payload setters therefore
		/// replace one value, and the last call wins.
		/// </summary>
		public virtual void SetPartString(int arrayIndex, string value)
		{
			try
            {
				((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).SetPayloadBytes(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar7)
            {
                throw new ClientException(__dummyCatchVar7);
			}
		}

		/// <summary>
		/// Reads ddJ on the indexed attachment without a try, so errors surface unwrapped, as with
		/// the other part getters.
		/// </summary>
		public virtual string GetPartType(int arrayIndex)
		{
			string __retVal = ((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).ddJ();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to dgv on the attachment at arrayIndex. No check on the string is
		/// made here.
		/// </summary>
		public virtual void SetPartType(int arrayIndex, string value)
		{
			try
            {
				((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).dgv(value);
			}
            catch(EdiException __dummyCatchVar11)
            {
                throw new ClientException(__dummyCatchVar11);
			}
		}

		/// <summary>
		/// Reads P on the indexed attachment. The index rules are those described at GetPartName.
		/// </summary>
		public virtual string GetPartTitle(int arrayIndex)
		{
			string __retVal = ((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).P();
			return __retVal;
		}

		/// <summary>
		/// Forwards the title to dhQ on the indexed attachment, wrapping any EdiException.
		/// </summary>
		public virtual void SetPartTitle(int arrayIndex, string value)
		{
			try
            {
				((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).dhQ(value);
			}
            catch(EdiException __dummyCatchVar13)
            {
                throw new ClientException(__dummyCatchVar13);
			}
		}

		/// <summary>
		/// The (Stream) cast throws InvalidCastException if GetPrimaryAddress returns something
		/// that is not a Stream. A null result passes the cast and is returned as null.
		/// </summary>
		public virtual Stream GetPartStream(int arrayIndex)
		{
			Stream __retVal = (Stream) ((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).GetPrimaryAddress();
			return __retVal;
		}

		/// <summary>
		/// The caller's Stream must really be a NativeStream. The direct cast throws
		/// InvalidCastException for any other Stream, and that is outside what the handler catches.
		/// Null casts to null and is stored as null.
		/// </summary>
		public virtual void SetPartStream(int arrayIndex, Stream sinkedStream)
		{
			try
            {
				((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).SetPrimaryAddress((NativeStream) sinkedStream);
			}
            catch(EdiException __dummyCatchVar14)
            {
                throw new ClientException(__dummyCatchVar14);
			}
		}

		/// <summary>
		/// Reads s on the indexed attachment. The index and cast rules are those of the other part
		/// accessors.
		/// </summary>
		public virtual string GetPartLocation(int arrayIndex)
		{
			string __retVal = ((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).s();
			return __retVal;
		}

		/// <summary>
		/// Forwards the location string to dgz on the attachment at arrayIndex, wrapping
		/// EdiException.
		/// </summary>
		public virtual void SetPartLocation(int arrayIndex, string value)
		{
			try
            {
				((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).dgz(value);
			}
            catch(EdiException __dummyCatchVar15)
            {
                throw new ClientException(__dummyCatchVar15);
			}
		}

		/// <summary>
		/// Follows the same cast rules as GetPartStream, applied to GetSecondaryAddress: a
		/// non-Stream result throws, and null comes back as null.
		/// </summary>
		public virtual Stream GetPartBody(int arrayIndex)
		{
			Stream __retVal = (Stream) ((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).GetSecondaryAddress();
			return __retVal;
		}

		/// <summary>
		/// As in SetPartStream, a Stream that is not a NativeStream fails the cast before
		/// SetSecondaryAddress is reached. Null is stored as null.
		/// </summary>
		public virtual void SetPartBody(int arrayIndex, Stream sourcedStream)
		{
			try
            {
				((RoutedPayload) _vOwner.GetAttachments()[arrayIndex]).SetSecondaryAddress((NativeStream) sourcedStream);
			}
            catch(EdiException __dummyCatchVar16)
            {
                throw new ClientException(__dummyCatchVar16);
			}
		}

		/// <summary>
		/// Returns an int from As2Sender2's GetCompressionFormat. The cast decides which member
		/// runs: called on _vOwner's own type, the same name returns a string (see GetEncoding),
		/// which could not be assigned to an int.
		/// </summary>
		public virtual int GetPartCount()
		{
			int __retVal = ((As2Sender2) _vOwner).GetCompressionFormat();
			return __retVal;
		}

		/// <summary>
		/// Turns the code from GetPartCount into a name: 0 gives "NONE" and 1 gives "ZLIB". Any
		/// other code, say 2, throws an EdiException reading "The Enum value '2' is invalid.",
		/// which the catch just below turns into a ClientException. So the method never returns an
		/// unmapped code.
		/// </summary>
		public virtual string GetCompressionName()
		{
			int valueInt;
			string str;
            try
            {
				valueInt = this.GetPartCount(); 
                // The two cases assign str and break. The default throws, so str is always
                // assigned before the return below, which lets the compiler accept the
                // uninitialised local.
                switch (valueInt)
                {
	                case 0: 
    	            	str = "NONE";
						break;
	                case 1: 
    	            	str = "ZLIB";
						break;
					default:
                	    throw new EdiException(new StringBuilder("The Enum value '").Append(valueInt).Append("' is invalid.").ToString());                    
				}
			}
            catch(EdiException __dummyCatchVar17)
            {
                throw new ClientException(__dummyCatchVar17);
			}
			return str;
		}

		/// <summary>
		/// Passes the code on with no range check. Only the string overload limits input to the two
		/// known names, so for example 5 goes through here unchanged.
		/// </summary>
		public virtual void SetCompression(int value)
		{
			try
            {
				_vOwner.SetCompressionFormat(value);
			}
            catch(EdiException __dummyCatchVar18)
            {
                throw new ClientException(__dummyCatchVar18);
			}
		}

		/// <summary>
		/// Null is rejected with its own EdiException before ToUpper could throw. The input is
		/// upper-cased with the current culture, so "zlib" or "Zlib" both match "ZLIB" and set code
		/// 1 through the int overload. An unknown name such as "gzip" throws, and the message
		/// quotes the value as it was given, not upper-cased.
		/// </summary>
		public virtual void SetCompression(string value)
		{
            try
            {
                bool isValueNull = value == null;
                if (isValueNull)
                    throw new EdiException("The Enum string value can't be null.");
                string valType = value.ToUpper();
                switch (valType)
                {
                    case "NONE":
                        // Delegates to the int overload, which does its own EdiException wrapping
                        // for the receiver call.
                        this.SetCompression(0);
                        break;
                    case "ZLIB":
                        this.SetCompression(1);
                        break;
                    default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ___dummyCatchVar19) {
                throw new ClientException(___dummyCatchVar19);
            }
		}

		/// <summary>
		/// Reads the flag through GetLogOptions on the receiver, with no wrapping.
		/// </summary>
		public virtual bool GetSecure()
		{
			bool __retVal = _vOwner.GetLogOptions();
			return __retVal;
		}

		/// <summary>
		/// Forwards the flag to the receiver's SetSecure, converting any EdiException.
		/// </summary>
		public virtual void SetSecure(bool value)
		{
			try
            {
				_vOwner.SetSecure(value);
			}
            catch(EdiException __dummyCatchVar20)
            {
                throw new ClientException(__dummyCatchVar20);
			}
		}

		/// <summary>
		/// Hands SetPayload a SendRequest built with no arguments. The two SetCredential overloads
		/// below hand it one built from certificate bytes or a path, each with a password.
		/// </summary>
		public virtual void ClearCredential()
		{
			try
            {
				_vOwner.SetPayload(new SendRequest());
			}
            catch(EdiException __dummyCatchVar21)
            {
                throw new ClientException(__dummyCatchVar21);
			}
		}

		/// <summary>
		/// certBytes is cloned, and null is kept as null. The password string is passed as it is,
		/// strings being immutable.
		/// </summary>
		public virtual void SetCredential(byte[] certBytes, string password)
		{
			try
            {
				_vOwner.SetPayload(new SendRequest(certBytes == null ? null : (byte[]) certBytes.Clone(), password));
			}
            catch(EdiException __dummyCatchVar22)
            {
                throw new ClientException(__dummyCatchVar22);
			}
		}

		/// <summary>
		/// Takes a path in place of bytes. The path and password reach the SendRequest constructor
		/// unchanged.
		/// </summary>
		public virtual void SetCredential(string certPath, string password)
		{
			try
            {
				_vOwner.SetPayload(new SendRequest(certPath, password));
			}
            catch(EdiException __dummyCatchVar23)
            {
                throw new ClientException(__dummyCatchVar23);
			}
		}

		/// <summary>
		/// The certificate accessors below call a member on As2Sender2's GetPayload() result with
		/// no null test. Check this first: with no payload those accessors throw
		/// NullReferenceException, which is not converted to ClientException.
		/// </summary>
		public virtual bool IsCertificateMissing()
		{
            try
            {
				return ((As2Sender2) _vOwner).GetPayload() == null;
			}
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Returns dhJ's array without cloning. The certificate-data setters below write through
		/// dSQ instead.
		/// </summary>
		public virtual byte[] GetCertificateData()
		{
			byte[] __retVal = ((As2Sender2) _vOwner).GetPayload().dhJ();
			return __retVal;
		}

		/// <summary>
		/// Clones the array before dSQ, so later edits to the caller's array do not reach the
		/// payload through this reference. Null goes through as null.
		/// </summary>
		public virtual void SetCertificateData(byte[] value)
		{
			try
            {
				((As2Sender2) _vOwner).GetPayload().dSQ(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar24)
            {
                throw new ClientException(__dummyCatchVar24);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before dSQ. The offset and length are checked
		/// only as far as BQ checks them.
		/// </summary>
		public virtual void SetCertificateDataRange(byte[] bytes, int offset, int len)
		{
			try
            {
				((As2Sender2) _vOwner).GetPayload().dSQ(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar27)
            {
                throw new ClientException(__dummyCatchVar27);
			}
		}

		/// <summary>
		/// The string overload converts with ByteConverter.sQ and ends in the same dSQ call, so it
		/// replaces whatever either array overload set.
		/// </summary>
		public virtual void SetCertificateData(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetPayload().dSQ(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar25)
            {
                throw new ClientException(__dummyCatchVar25);
			}
		}

		/// <summary>
		/// Reads dhx on the payload object. The payload must exist, as noted at
		/// IsCertificateMissing.
		/// </summary>
		public virtual string GetCertificateSubject()
		{
			string __retVal = ((As2Sender2) _vOwner).GetPayload().dhx();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to dSE on the payload, converting any EdiException.
		/// </summary>
		public virtual void SetCertificateSubject(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetPayload().dSE(value);
			}
            catch(EdiException __dummyCatchVar28)
            {
                throw new ClientException(__dummyCatchVar28);
			}
		}

		/// <summary>
		/// Reads dhY on the payload object; a missing payload raises NullReferenceException here.
		/// </summary>
		public virtual string GetCertificateIssuer()
		{
			string __retVal = ((As2Sender2) _vOwner).GetPayload().dhY();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to dSu on the payload, wrapping EdiException.
		/// </summary>
		public virtual void SetCertificateIssuer(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetPayload().dSu(value);
			}
            catch(EdiException __dummyCatchVar29)
            {
                throw new ClientException(__dummyCatchVar29);
			}
		}

		/// <summary>
		/// Casts dha's result to Stream. A non-Stream result throws InvalidCastException, and null
		/// is returned as null.
		/// </summary>
		public virtual Stream GetCertificateStream()
		{
			Stream __retVal = (Stream) ((As2Sender2) _vOwner).GetPayload().dha();
			return __retVal;
		}

		/// <summary>
		/// The argument must be a NativeStream or null. Any other Stream fails the direct cast
		/// before dSx runs.
		/// </summary>
		public virtual void SetCertificateStream(Stream authPacket)
		{
			try
            {
				((As2Sender2) _vOwner).GetPayload().dSx((NativeStream) authPacket);
			}
            catch(EdiException __dummyCatchVar30)
            {
                throw new ClientException(__dummyCatchVar30);
			}
		}

		/// <summary>
		/// Reads dho on the payload without wrapping.
		/// </summary>
		public virtual string GetCertificateThumbprint()
		{
			string __retVal = ((As2Sender2) _vOwner).GetPayload().dho();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to dSa on the payload.
		/// </summary>
		public virtual void SetCertificateThumbprint(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetPayload().dSa(value);
			}
            catch(EdiException __dummyCatchVar31)
            {
                throw new ClientException(__dummyCatchVar31);
			}
		}

		/// <summary>
		/// Follows the same Stream cast rule as GetCertificateStream, applied to dhF.
		/// </summary>
		public virtual Stream GetCertificateContent()
		{
			Stream __retVal = (Stream) ((As2Sender2) _vOwner).GetPayload().dhF();
			return __retVal;
		}

		/// <summary>
		/// Applies the same NativeStream requirement as SetCertificateStream before calling dSY.
		/// </summary>
		public virtual void SetCertificateContent(Stream newTokenExcpPacket)
		{
			try
            {
				((As2Sender2) _vOwner).GetPayload().dSY((NativeStream) newTokenExcpPacket);
			}
            catch(EdiException __dummyCatchVar32)
            {
                throw new ClientException(__dummyCatchVar32);
			}
		}

		/// <summary>
		/// Reads the algorithm name through As2Sender2's GetEncryptionAlgorithm. SetBody writes
		/// through the receiver's SetEncryptionAlgorithm, the call that set "3DES" in the
		/// constructor.
		/// </summary>
		public virtual string GetBody()
		{
			string __retVal = ((As2Sender2) _vOwner).GetEncryptionAlgorithm();
			return __retVal;
		}

		/// <summary>
		/// Replaces the "3DES" default. The name is passed as given, with no check against a list
		/// here.
		/// </summary>
		public virtual void SetBody(string value)
		{
			try
            {
				_vOwner.SetEncryptionAlgorithm(value);
			}
            catch(EdiException __dummyCatchVar33)
            {
                throw new ClientException(__dummyCatchVar33);
			}
		}

		/// <summary>
		/// Hands SetStatus a ResetRequest built with no arguments. There is no input to check.
		/// </summary>
		public virtual void ClearAuthRecord()
		{
			try
            {
				_vOwner.SetStatus(new ResetRequest());
			}
            catch(EdiException __dummyCatchVar34)
            {
                throw new ClientException(__dummyCatchVar34);
			}
		}

		/// <summary>
		/// The proxy accessors below call a member on the receiver's own GetMessageId() result
		/// without testing it, so check this first. This GetMessageId returns an object.
		/// GetRecipientAddress reaches a string-returning GetMessageId through As2Sender2, so the
		/// two must not be swapped.
		/// </summary>
		public virtual bool IsProxyMissing()
		{
            try
            {
				return _vOwner.GetMessageId() == null;
			}
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Reads M on the proxy object; a null proxy object raises NullReferenceException here
		/// rather than ClientException.
		/// </summary>
		public virtual bool GetProxyEnabled()
		{
			bool __retVal = _vOwner.GetMessageId().M();
			return __retVal;
		}

		/// <summary>
		/// Forwards the flag to D on the proxy object, wrapping EdiException.
		/// </summary>
		public virtual void SetProxyEnabled(bool value)
		{
			try
            {
				_vOwner.GetMessageId().D(value);
			}
            catch(EdiException __dummyCatchVar35)
            {
                throw new ClientException(__dummyCatchVar35);
			}
		}

		/// <summary>
		/// Returns the raw code from K. GetProxyKindName below names it.
		/// </summary>
		public virtual int GetProxyKind()
		{
			int __retVal = _vOwner.GetMessageId().K();
			return __retVal;
		}

		/// <summary>
		/// The codes are not contiguous: 0 to 3 are NONE, TUNNEL, SOCKS4 and SOCKS5, and SOCKS4A is
		/// 10. So 4 through 9, negatives and anything above 10 reach the default and surface as
		/// ClientException. For example 10 gives "SOCKS4A" and 7 is rejected.
		/// </summary>
		public virtual string GetProxyKindName()
		{
			int valueInt;
			string str;
            try
            {
				valueInt = this.GetProxyKind(); 
                switch (valueInt)
                {
	                case 0: 
    	            	str = "NONE";
						break;
	                case 1: 
    	            	str = "TUNNEL";
						break;
	                case 2: 
    	            	str = "SOCKS4";
						break;
	                case 3: 
    	            	str = "SOCKS5";
						break;
	                case 10: 
    	            	str = "SOCKS4A";
						break;
					default:
                	    throw new EdiException(new StringBuilder("The Enum value '").Append(valueInt).Append("' is invalid.").ToString());                    
				}
			}
            catch(EdiException __dummyCatchVar36)
            {
                throw new ClientException(__dummyCatchVar36);
			}
			return str;
		}

		/// <summary>
		/// Passes any int to K. GetProxyKindName names only the five codes listed there.
		/// </summary>
		public virtual void SetProxyKind(int value)
		{
			try
            {
				_vOwner.GetMessageId().K(value);
			}
            catch(EdiException __dummyCatchVar37)
            {
                throw new ClientException(__dummyCatchVar37);
			}
		}

		/// <summary>
		/// The reverse of the table above: "socks4a" upper-cases to "SOCKS4A" and sets 10, while
		/// null or an unlisted name throws before any receiver call is made.
		/// </summary>
		public virtual void SetProxyKind(string value)
		{
            try
            {
                bool isValueNull = value == null;
                if (isValueNull)
                    throw new EdiException("The Enum string value can't be null.");
                string valType = value.ToUpper();
                switch (valType)
                {
                    case "NONE":
                        this.SetProxyKind(0);
                        break;
                    case "TUNNEL":
                        this.SetProxyKind(1);
                        break;
                    case "SOCKS4":
                        this.SetProxyKind(2);
                        break;
                    case "SOCKS5":
                        this.SetProxyKind(3);
                        break;
                    case "SOCKS4A":
                        this.SetProxyKind(10);
                        break;
                    default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ___dummyCatchVar38) {
                throw new ClientException(___dummyCatchVar38);
            }
		}

		/// <summary>
		/// Reads f on the proxy object, unwrapped.
		/// </summary>
		public virtual string GetProxyHost()
		{
			string __retVal = _vOwner.GetMessageId().f();
			return __retVal;
		}

		/// <summary>
		/// Forwards the host string to n on the proxy object.
		/// </summary>
		public virtual void SetProxyHost(string value)
		{
			try
            {
				_vOwner.GetMessageId().n(value);
			}
            catch(EdiException __dummyCatchVar39)
            {
                throw new ClientException(__dummyCatchVar39);
			}
		}

		/// <summary>
		/// Reads L on the proxy object; the proxy object must be present.
		/// </summary>
		public virtual string GetProxyUser()
		{
			string __retVal = _vOwner.GetMessageId().L();
			return __retVal;
		}

		/// <summary>
		/// Forwards the user name to G on the proxy object.
		/// </summary>
		public virtual void SetProxyUser(string value)
		{
			try
            {
				_vOwner.GetMessageId().G(value);
			}
            catch(EdiException __dummyCatchVar40)
            {
                throw new ClientException(__dummyCatchVar40);
			}
		}

		/// <summary>
		/// Returns t's int as it is.
		/// </summary>
		public virtual int GetProxyPort()
		{
			int __retVal = _vOwner.GetMessageId().t();
			return __retVal;
		}

		/// <summary>
		/// The port goes to c unchecked, so 0, negatives or values above 65535 are passed on and
		/// any limit is the proxy object's own.
		/// </summary>
		public virtual void SetProxyPort(int value)
		{
			try
            {
				_vOwner.GetMessageId().c(value);
			}
            catch(EdiException __dummyCatchVar41)
            {
                throw new ClientException(__dummyCatchVar41);
			}
		}

		/// <summary>
		/// Returns b's string. This wrapper keeps no copy in a field.
		/// </summary>
		public virtual string GetProxyPassword()
		{
			string __retVal = _vOwner.GetMessageId().b();
			return __retVal;
		}

		public virtual void SetProxyPassword(string value)
		{
			try
            {
				_vOwner.GetMessageId().I(value);
			}
            catch(EdiException __dummyCatchVar42)
            {
                throw new ClientException(__dummyCatchVar42);
			}
		}

		/// <summary>
		/// Forwards the value to SetMessageText, converting EdiException.
		/// </summary>
		public virtual void SetEncoding(string value)
		{
			try
            {
				_vOwner.SetMessageText(value);
			}
            catch(EdiException __dummyCatchVar43)
            {
                throw new ClientException(__dummyCatchVar43);
			}
		}

		/// <summary>
		/// The receiver's own GetCompressionFormat returns a string. GetPartCount reaches an
		/// int-returning member of the same name through As2Sender2, so keep the receiver's static
		/// type here.
		/// </summary>
		public virtual string GetEncoding()
		{
			string __retVal = _vOwner.GetCompressionFormat();
			return __retVal;
		}

		/// <summary>
		/// Reads pY on the receiver, unwrapped.
		/// </summary>
		public virtual string GetOrigin()
		{
			string __retVal = _vOwner.pY();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to ddv on the receiver.
		/// </summary>
		public virtual void SetOrigin(string value)
		{
			try
            {
				_vOwner.ddv(value);
			}
            catch(EdiException __dummyCatchVar44)
            {
                throw new ClientException(__dummyCatchVar44);
			}
		}

		/// <summary>
		/// Reads GetLogOutputFile through As2Sender2, where it returns a string.
		/// </summary>
		public virtual string GetSigner()
		{
			string __retVal = ((As2Sender2) _vOwner).GetLogOutputFile();
			return __retVal;
		}

		/// <summary>
		/// Replaces the empty string set by the constructor's SetLogDirectory call.
		/// </summary>
		public virtual void SetSigner(string value)
		{
			try
            {
				_vOwner.SetLogDirectory(value);
			}
            catch(EdiException __dummyCatchVar52)
            {
                throw new ClientException(__dummyCatchVar52);
			}
		}

		/// <summary>
		/// Reads GetLogDirectory through As2Sender2; the constructor's starting value went in
		/// through the receiver's SetLogDirectory.
		/// </summary>
		public virtual string GetRealm()
		{
			string __retVal = ((As2Sender2) _vOwner).GetLogDirectory();
			return __retVal;
		}

		/// <summary>
		/// As2Sender2's GetMdnOptions returns a string, while the receiver's own member of that
		/// name returns an int, which GetPriority reads. The cast picks the string form.
		/// </summary>
		public virtual string GetVersion()
		{
			string __retVal = ((As2Sender2) _vOwner).GetMdnOptions();
			return __retVal;
		}

		/// <summary>
		/// Replaces the whole MDN options string the constructor set through the same call.
		/// </summary>
		public virtual void SetReceiptProtocol(string value)
		{
			try
            {
				_vOwner.SetMdnOptions(value);
			}
            catch(EdiException __dummyCatchVar51)
            {
                throw new ClientException(__dummyCatchVar51);
			}
		}

		/// <summary>
		/// Hands ParseMdn a MimeMessage built with no arguments. AddRecipient below hands it one
		/// built from a key path and passphrase.
		/// </summary>
		public virtual void ClearRecipients()
		{
			try
            {
				_vOwner.ParseMdn(new MimeMessage());
			}
            catch(EdiException __dummyCatchVar54)
            {
                throw new ClientException(__dummyCatchVar54);
			}
		}

		/// <summary>
		/// The passphrase bytes are cloned before the MimeMessage gets them, and a null passphrase
		/// stays null. keyPath is passed as it is.
		/// </summary>
		public virtual void AddRecipient(string keyPath, byte[] passphrase)
		{
			try
            {
				_vOwner.ParseMdn(new MimeMessage(keyPath, passphrase == null ? null : (byte[]) passphrase.Clone()));
			}
            catch(EdiException __dummyCatchVar55)
            {
                throw new ClientException(__dummyCatchVar55);
			}
		}

		/// <summary>
		/// The session accessors use As2Sender2's GetMdn, whose result offers GetBody, GetPartCount
		/// and similar members. The Secure group uses the receiver's own GetMdn, whose result has
		/// the dWW-style members instead. Each session accessor calls into the result without a
		/// null test, so check this first.
		/// </summary>
		public virtual bool IsSessionMissing()
		{
            try
            {
				return ((As2Sender2) _vOwner).GetMdn() == null;
			}
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Returns GetBody's array with no Clone, unlike the setters below, which clone on the way
		/// in.
		/// </summary>
		public virtual byte[] GetSessionData()
		{
			byte[] __retVal = ((As2Sender2) _vOwner).GetMdn().GetBody();
			return __retVal;
		}

		/// <summary>
		/// Clones the caller's array before SetBody, so the MDN object does not see later edits
		/// through this reference. Null stays null.
		/// </summary>
		public virtual void SetSessionData(byte[] value)
		{
			try
            {
				((As2Sender2) _vOwner).GetMdn().SetBody(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar56)
            {
                throw new ClientException(__dummyCatchVar56);
			}
		}

		/// <summary>
		/// Runs the range through ByteConverter.BQ before SetBody, with no range check here.
		/// </summary>
		public virtual void SetSessionDataRange(byte[] bytes, int offset, int len)
		{
			try
            {
				((As2Sender2) _vOwner).GetMdn().SetBody(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar58)
            {
                throw new ClientException(__dummyCatchVar58);
			}
		}

		/// <summary>
		/// Converts the string with ByteConverter.sQ and stores it through the same SetBody call,
		/// replacing any earlier body.
		/// </summary>
		public virtual void SetSessionData(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetMdn().SetBody(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar57)
            {
                throw new ClientException(__dummyCatchVar57);
			}
		}

		/// <summary>
		/// Returns the part count the MDN object reports.
		/// </summary>
		public virtual int GetSessionCount()
		{
			int __retVal = ((As2Sender2) _vOwner).GetMdn().GetPartCount();
			return __retVal;
		}

		/// <summary>
		/// Returns GetCurrentPartName's value, unwrapped.
		/// </summary>
		public virtual string GetSessionName()
		{
			string __retVal = ((As2Sender2) _vOwner).GetMdn().GetCurrentPartName();
			return __retVal;
		}

		public virtual int GetSessionFlags()
		{
			int __retVal = ((As2Sender2) _vOwner).GetMdn().GetPartIndex();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to SetPartIndex unchecked. Any limit is the MDN object's own.
		/// </summary>
		public virtual void SetSessionFlags(int value)
		{
			try
            {
				((As2Sender2) _vOwner).GetMdn().SetPartIndex(value);
			}
            catch(EdiException __dummyCatchVar59)
            {
                throw new ClientException(__dummyCatchVar59);
			}
		}

		/// <summary>
		/// Reads the MDN object's content-type header, unwrapped.
		/// </summary>
		public virtual string GetSessionAddress()
		{
			string __retVal = ((As2Sender2) _vOwner).GetMdn().GetContentTypeHeader();
			return __retVal;
		}

		/// <summary>
		/// Forwards the header string to SetContentTypeHeader.
		/// </summary>
		public virtual void SetSessionAddress(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetMdn().SetContentTypeHeader(value);
			}
            catch(EdiException __dummyCatchVar60)
            {
                throw new ClientException(__dummyCatchVar60);
			}
		}

		/// <summary>
		/// Returns GetCurrentPartBody's string unwrapped.
		/// </summary>
		public virtual string GetSessionToken()
		{
			string __retVal = ((As2Sender2) _vOwner).GetMdn().GetCurrentPartBody();
			return __retVal;
		}

		/// <summary>
		/// Returns GetPlainText from the MDN object.
		/// </summary>
		public virtual string GetSessionKind()
		{
			string __retVal = ((As2Sender2) _vOwner).GetMdn().GetPlainText();
			return __retVal;
		}

		/// <summary>
		/// Returns GetHumanReadable from the MDN object.
		/// </summary>
		public virtual string GetSessionOwner()
		{
			string __retVal = ((As2Sender2) _vOwner).GetMdn().GetHumanReadable();
			return __retVal;
		}

		/// <summary>
		/// Returns GetReceivedMic from the MDN object. SetRecipient reaches the receiver's
		/// ParseReceivedMic, a separate call.
		/// </summary>
		public virtual string GetSessionId()
		{
			string __retVal = ((As2Sender2) _vOwner).GetMdn().GetReceivedMic();
			return __retVal;
		}

		/// <summary>
		/// Returns GetProtocolType from the MDN object.
		/// </summary>
		public virtual string GetSessionState()
		{
			string __retVal = ((As2Sender2) _vOwner).GetMdn().GetProtocolType();
			return __retVal;
		}

		/// <summary>
		/// As2Sender2's GetMdnTo returns a string, while the receiver's own GetMdnTo returns an
		/// int, read by GetRetryCount. The cast chooses the string one.
		/// </summary>
		public virtual string GetSenderAddress()
		{
			string __retVal = ((As2Sender2) _vOwner).GetMdnTo();
			return __retVal;
		}

		/// <summary>
		/// Replaces the empty string set by the constructor's SetMdnTo call.
		/// </summary>
		public virtual void SetSender(string value)
		{
			try
            {
				_vOwner.SetMdnTo(value);
			}
            catch(EdiException __dummyCatchVar53)
            {
                throw new ClientException(__dummyCatchVar53);
			}
		}

		/// <summary>
		/// Uses As2Sender2's string-returning GetMessageId, not the object-returning one the proxy
		/// accessors use.
		/// </summary>
		public virtual string GetRecipientAddress()
		{
			string __retVal = ((As2Sender2) _vOwner).GetMessageId();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to the receiver's SetMessageId, wrapping EdiException.
		/// </summary>
		public virtual void SetRecipientAddress(string value)
		{
			try
            {
				_vOwner.SetMessageId(value);
			}
            catch(EdiException __dummyCatchVar50)
            {
                throw new ClientException(__dummyCatchVar50);
			}
		}

		/// <summary>
		/// As2Sender2's GetOriginalMic is a string, while the receiver's own is a bool, read by
		/// IsUseTls.
		/// </summary>
		public virtual string GetReplyAddress()
		{
			string __retVal = ((As2Sender2) _vOwner).GetOriginalMic();
			return __retVal;
		}

		/// <summary>
		/// Replaces the empty string the constructor passed to ParseReceivedMic.
		/// </summary>
		public virtual void SetRecipient(string value)
		{
			try
            {
				_vOwner.ParseReceivedMic(value);
			}
            catch(EdiException __dummyCatchVar49)
            {
                throw new ClientException(__dummyCatchVar49);
			}
		}

		/// <summary>
		/// Reads the bool-returning GetOriginalMic on the receiver's own type. Adding an As2Sender2
		/// cast here would select the string member instead.
		/// </summary>
		public virtual bool IsUseTls()
		{
			bool __retVal = _vOwner.GetOriginalMic();
			return __retVal;
		}

		/// <summary>
		/// Uses the same SetConnected call the constructor makes with true.
		/// </summary>
		public virtual void SetUseTls(bool value)
		{
			try
            {
				_vOwner.SetConnected(value);
			}
            catch(EdiException __dummyCatchVar48)
            {
                throw new ClientException(__dummyCatchVar48);
			}
		}

		/// <summary>
		/// Returns GetAsyncMdnUrl from the receiver.
		/// </summary>
		public virtual string GetSubject()
		{
			string __retVal = _vOwner.GetAsyncMdnUrl();
			return __retVal;
		}

		/// <summary>
		/// Replaces the empty string set by the constructor's SetCredential call.
		/// </summary>
		public virtual void SetSubject(string value)
		{
			try
            {
				_vOwner.SetCredential(value);
			}
            catch(EdiException __dummyCatchVar47)
            {
                throw new ClientException(__dummyCatchVar47);
			}
		}

		/// <summary>
		/// Each AddContent* overload builds one KeyMaterial and hands it to SetReceiptSignerCert.
		/// The nine overloads differ only in what the KeyMaterial is built from: nothing, a path,
		/// raw bytes, or a store code with a store path or store bytes, an optional trust store,
		/// and a string or byte password.
		/// </summary>
		public virtual void AddBlankContent()
		{
			try
            {
				_vOwner.SetReceiptSignerCert(new KeyMaterial());
			}
            catch(EdiException __dummyCatchVar62)
            {
                throw new ClientException(__dummyCatchVar62);
			}
		}

		/// <summary>
		/// certPath goes to the KeyMaterial constructor as it is.
		/// </summary>
		public virtual void AddContentText(string certPath)
		{
			try
            {
				_vOwner.SetReceiptSignerCert(new KeyMaterial(certPath));
			}
            catch(EdiException __dummyCatchVar63)
            {
                throw new ClientException(__dummyCatchVar63);
			}
		}

		/// <summary>
		/// Clones the bytes so later edits to the caller's array do not reach the KeyMaterial. Null
		/// stays null.
		/// </summary>
		public virtual void AddContentBytes(byte[] certBytes)
		{
			try
            {
				_vOwner.SetReceiptSignerCert(new KeyMaterial(certBytes == null ? null : (byte[]) certBytes.Clone()));
			}
            catch(EdiException __dummyCatchVar64)
            {
                throw new ClientException(__dummyCatchVar64);
			}
		}

		/// <summary>
		/// Passes the store code, path, subject and password as given. certStore is an int code
		/// passed through unchecked.
		/// </summary>
		public virtual void AddContentDetails(int certStore, string storePath, string subject, string password)
		{
			try
            {
				_vOwner.SetReceiptSignerCert(new KeyMaterial(certStore, storePath, subject, password));
			}
            catch(EdiException __dummyCatchVar65)
            {
                throw new ClientException(__dummyCatchVar65);
			}
		}

		/// <summary>
		/// Adds trustStore between subject and password, which selects the five-argument
		/// KeyMaterial constructor.
		/// </summary>
		public virtual void AddContentFull(int certStore, string storePath, string subject, string trustStore, string password)
		{
			try
            {
				_vOwner.SetReceiptSignerCert(new KeyMaterial(certStore, storePath, subject, trustStore, password));
			}
            catch(EdiException __dummyCatchVar66)
            {
                throw new ClientException(__dummyCatchVar66);
			}
		}

		/// <summary>
		/// The byte-array password is cloned just as key bytes are, while the string-password
		/// overloads pass the string as it is.
		/// </summary>
		public virtual void AddContentDetails(int certStore, string storePath, string subject, byte[] password)
		{
			try
            {
				_vOwner.SetReceiptSignerCert(new KeyMaterial(certStore, storePath, subject, password == null ? null : (byte[]) password.Clone()));
			}
            catch(EdiException __dummyCatchVar67)
            {
                throw new ClientException(__dummyCatchVar67);
			}
		}

		/// <summary>
		/// Store bytes instead of a path are cloned, and null stays null. The string password is
		/// not copied.
		/// </summary>
		public virtual void AddContentDetails(int certStore, byte[] certStoreB, string subject, string password)
		{
			try
            {
				_vOwner.SetReceiptSignerCert(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, password));
			}
            catch(EdiException __dummyCatchVar68)
            {
                throw new ClientException(__dummyCatchVar68);
			}
		}

		/// <summary>
		/// Takes store bytes, cloned, together with a trust store and a string password.
		/// </summary>
		public virtual void AddContentFull(int certStore, byte[] certStoreB, string subject, string trustStore, string password)
		{
			try
            {
				_vOwner.SetReceiptSignerCert(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, trustStore, password));
			}
            catch(EdiException __dummyCatchVar69)
            {
                throw new ClientException(__dummyCatchVar69);
			}
		}

		/// <summary>
		/// Both arrays are cloned independently, and either may be null without the other being
		/// affected.
		/// </summary>
		public virtual void AddContentDetails(int certStore, byte[] certStoreB, string subject, byte[] password)
		{
			try
            {
				_vOwner.SetReceiptSignerCert(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, password == null ? null : (byte[]) password.Clone()));
			}
            catch(EdiException __dummyCatchVar70)
            {
                throw new ClientException(__dummyCatchVar70);
			}
		}

		/// <summary>
		/// The Envelope accessors reach GetReceiptSignerCert through As2Sender2 and call into the
		/// result without a null test, so check this first. The Archive group calls the same-named
		/// member on the receiver's own type and uses the same member names on the result.
		/// </summary>
		public virtual bool IsEnvelopeMissing()
		{
            try
            {
				return ((As2Sender2) _vOwner).GetReceiptSignerCert() == null;
			}
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Reads dWW on the receipt signer object, unwrapped.
		/// </summary>
		public virtual string GetEnvelopeName()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWW();
			return __retVal;
		}

		/// <summary>
		/// Returns ddu's array without cloning.
		/// </summary>
		public virtual byte[] GetEnvelopeData()
		{
			byte[] __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().ddu();
			return __retVal;
		}

		/// <summary>
		/// The Data setters write through K and the Bytes setters through H. The two trios are
		/// separate, so a Data call does not pass through H.
		/// </summary>
		public virtual void SetEnvelopeData(byte[] value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().K(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar71)
            {
                throw new ClientException(__dummyCatchVar71);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ, with no range check here, before K.
		/// </summary>
		public virtual void SetEnvelopeDataRange(byte[] bytes, int offset, int len)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().K(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar73)
            {
                throw new ClientException(__dummyCatchVar73);
			}
		}

		/// <summary>
		/// Converts the string with ByteConverter.sQ and writes through the same K, replacing
		/// either array form.
		/// </summary>
		public virtual void SetEnvelopeData(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().K(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar72)
            {
                throw new ClientException(__dummyCatchVar72);
			}
		}

		/// <summary>
		/// Reads dWi, unwrapped.
		/// </summary>
		public virtual string GetEnvelopeType()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWi();
			return __retVal;
		}

		/// <summary>
		/// Reads dWm; SetEnvelopeMime below writes through y.
		/// </summary>
		public virtual string GetEnvelopeMime()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWm();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to y, converting EdiException.
		/// </summary>
		public virtual void SetEnvelopeMime(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().y(value);
			}
            catch(EdiException __dummyCatchVar74)
            {
                throw new ClientException(__dummyCatchVar74);
			}
		}

		/// <summary>
		/// Reads dih from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeCharset()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dih();
			return __retVal;
		}

		/// <summary>
		/// Reads dik from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeEncoding()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dik();
			return __retVal;
		}

		/// <summary>
		/// Reads diR from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeDisposition()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().diR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWR from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeLabel()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWB from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeTitle()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWB();
			return __retVal;
		}

		/// <summary>
		/// Returns dWS's bool unwrapped. A null object throws NullReferenceException here.
		/// </summary>
		public virtual bool IsEnvelopeFlag()
		{
			bool __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWS();
			return __retVal;
		}

		/// <summary>
		/// Reads dWl from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeUrl()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWl();
			return __retVal;
		}

		/// <summary>
		/// Reads dWN from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeLocation()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWN();
			return __retVal;
		}

		/// <summary>
		/// Reads dWx; SetEnvelopeRef writes through j.
		/// </summary>
		public virtual string GetEnvelopeRef()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWx();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to j, wrapping EdiException.
		/// </summary>
		public virtual void SetEnvelopeRef(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().j(value);
			}
            catch(EdiException __dummyCatchVar75)
            {
                throw new ClientException(__dummyCatchVar75);
			}
		}

		/// <summary>
		/// Returns dWY's int as it is.
		/// </summary>
		public virtual int GetEnvelopeIndex()
		{
			int __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWY();
			return __retVal;
		}

		/// <summary>
		/// Reads dWa from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeAddress()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWa();
			return __retVal;
		}

		/// <summary>
		/// Reads dWF from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeHash()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWF();
			return __retVal;
		}

		/// <summary>
		/// Returns ddS's array without cloning. It is a separate member from ddu, which
		/// GetEnvelopeData reads.
		/// </summary>
		public virtual byte[] GetEnvelopeBytes()
		{
			byte[] __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().ddS();
			return __retVal;
		}

		/// <summary>
		/// Clones before H, and null stays null.
		/// </summary>
		public virtual void SetEnvelopeBytes(byte[] value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().H(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar76)
            {
                throw new ClientException(__dummyCatchVar76);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before H.
		/// </summary>
		public virtual void SetEnvelopeBytesRange(byte[] bytes, int offset, int len)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().H(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar78)
            {
                throw new ClientException(__dummyCatchVar78);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ, then writes through H, replacing either array form.
		/// </summary>
		public virtual void SetEnvelopeBytes(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().H(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar77)
            {
                throw new ClientException(__dummyCatchVar77);
			}
		}

		/// <summary>
		/// Reads ddB with no argument. GetTextFor calls a one-argument ddB on the receiver itself,
		/// which is a different call.
		/// </summary>
		public virtual string GetEnvelopeText()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().ddB();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to X on the receipt signer object.
		/// </summary>
		public virtual void SetEnvelopeText(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().X(value);
			}
            catch(EdiException __dummyCatchVar79)
            {
                throw new ClientException(__dummyCatchVar79);
			}
		}

		/// <summary>
		/// Returns the raw kind code from ddN. GetEnvelopeKindName turns it into a name.
		/// </summary>
		public virtual int GetEnvelopeKind()
		{
			int __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().ddN();
			return __retVal;
		}

		/// <summary>
		/// This table appears in all five kind-name getters and, in reverse, in their string
		/// setters, so a change to one copy needs the same change in all ten. Codes 0 to 23 run
		/// from USER to PKCS11 and AUTO is 99, so 24 to 98, negatives and codes above 99 become
		/// ClientException. The FILE and BLOB pairs are not always adjacent: 10 is
		/// "SSHPUBLIC_KEY_BLOB" but 13 is "SSHPUBLIC_KEY_FILE".
		/// </summary>
		public virtual string GetEnvelopeKindName()
		{
			int valueInt;
			string str;
            try
            {
				valueInt = this.GetEnvelopeKind(); 
                switch (valueInt)
                {
	                case 0: 
    	            	str = "USER";
						break;
	                case 1: 
    	            	str = "MACHINE";
						break;
	                case 2: 
    	            	str = "PFXFILE";
						break;
	                case 3: 
    	            	str = "PFXBLOB";
						break;
	                case 4: 
    	            	str = "JKSFILE";
						break;
	                case 5: 
    	            	str = "JKSBLOB";
						break;
	                case 6: 
    	            	str = "PEMKEY_FILE";
						break;
	                case 7: 
    	            	str = "PEMKEY_BLOB";
						break;
	                case 8: 
    	            	str = "PUBLIC_KEY_FILE";
						break;
	                case 9: 
    	            	str = "PUBLIC_KEY_BLOB";
						break;
	                case 10: 
    	            	str = "SSHPUBLIC_KEY_BLOB";
						break;
	                case 11: 
    	            	str = "P7BFILE";
						break;
	                case 12: 
    	            	str = "P7BBLOB";
						break;
	                case 13: 
    	            	str = "SSHPUBLIC_KEY_FILE";
						break;
	                case 14: 
    	            	str = "PPKFILE";
						break;
	                case 15: 
    	            	str = "PPKBLOB";
						break;
	                case 16: 
    	            	str = "XMLFILE";
						break;
	                case 17: 
    	            	str = "XMLBLOB";
						break;
	                case 18: 
    	            	str = "JWKFILE";
						break;
	                case 19: 
    	            	str = "JWKBLOB";
						break;
	                case 20: 
    	            	str = "SECURITY_KEY";
						break;
	                case 21: 
    	            	str = "BCFKSFILE";
						break;
	                case 22: 
    	            	str = "BCFKSBLOB";
						break;
	                case 23: 
    	            	str = "PKCS11";
						break;
	                case 99: 
    	            	str = "AUTO";
						break;
					default:
                	    throw new EdiException(new StringBuilder("The Enum value '").Append(valueInt).Append("' is invalid.").ToString());                    
				}
			}
            catch(EdiException __dummyCatchVar80)
            {
                throw new ClientException(__dummyCatchVar80);
			}
			return str;
		}

		/// <summary>
		/// Accepts any int and passes it to n. Only the string overload limits input to the named
		/// kinds.
		/// </summary>
		public virtual void SetEnvelopeKind(int value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().n(value);
			}
            catch(EdiException __dummyCatchVar81)
            {
                throw new ClientException(__dummyCatchVar81);
			}
		}

		/// <summary>
		/// Names are matched after upper-casing, so "pemkey_file" sets 6. The underscores must be
		/// present: "PEMKEYFILE" reaches the default and throws.
		/// </summary>
		public virtual void SetEnvelopeKind(string value)
		{
            try
            {
                bool isValueNull = value == null;
                if (isValueNull)
                    throw new EdiException("The Enum string value can't be null.");
                string valType = value.ToUpper();
                switch (valType)
                {
                    case "USER":
                        this.SetEnvelopeKind(0);
                        break;
                    case "MACHINE":
                        this.SetEnvelopeKind(1);
                        break;
                    case "PFXFILE":
                        this.SetEnvelopeKind(2);
                        break;
                    case "PFXBLOB":
                        this.SetEnvelopeKind(3);
                        break;
                    case "JKSFILE":
                        this.SetEnvelopeKind(4);
                        break;
                    case "JKSBLOB":
                        this.SetEnvelopeKind(5);
                        break;
                    case "PEMKEY_FILE":
                        this.SetEnvelopeKind(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.SetEnvelopeKind(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.SetEnvelopeKind(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.SetEnvelopeKind(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.SetEnvelopeKind(10);
                        break;
                    case "P7BFILE":
                        this.SetEnvelopeKind(11);
                        break;
                    case "P7BBLOB":
                        this.SetEnvelopeKind(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SetEnvelopeKind(13);
                        break;
                    case "PPKFILE":
                        this.SetEnvelopeKind(14);
                        break;
                    case "PPKBLOB":
                        this.SetEnvelopeKind(15);
                        break;
                    case "XMLFILE":
                        this.SetEnvelopeKind(16);
                        break;
                    case "XMLBLOB":
                        this.SetEnvelopeKind(17);
                        break;
                    case "JWKFILE":
                        this.SetEnvelopeKind(18);
                        break;
                    case "JWKBLOB":
                        this.SetEnvelopeKind(19);
                        break;
                    case "SECURITY_KEY":
                        this.SetEnvelopeKind(20);
                        break;
                    case "BCFKSFILE":
                        this.SetEnvelopeKind(21);
                        break;
                    case "BCFKSBLOB":
                        this.SetEnvelopeKind(22);
                        break;
                    case "PKCS11":
                        this.SetEnvelopeKind(23);
                        break;
                    case "AUTO":
                        this.SetEnvelopeKind(99);
                        break;
                    default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ___dummyCatchVar82) {
                throw new ClientException(___dummyCatchVar82);
            }
		}

		/// <summary>
		/// Reads dWh; the Owner setters write through U.
		/// </summary>
		public virtual string GetEnvelopeOwner()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWh();
			return __retVal;
		}

		/// <summary>
		/// Forwards the owner string to U, wrapping EdiException.
		/// </summary>
		public virtual void SetEnvelopeOwner(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().U(value);
			}
            catch(EdiException __dummyCatchVar83)
            {
                throw new ClientException(__dummyCatchVar83);
			}
		}

		/// <summary>
		/// Reads dda from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeAlias()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dda();
			return __retVal;
		}

		/// <summary>
		/// Reads dWo, unwrapped.
		/// </summary>
		public virtual string GetEnvelopeSecret()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWo();
			return __retVal;
		}

		/// <summary>
		/// Reads dWp from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeTag()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWp();
			return __retVal;
		}

		/// <summary>
		/// Reads dWv from the receipt signer object.
		/// </summary>
		public virtual string GetEnvelopeNote()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWv();
			return __retVal;
		}

		/// <summary>
		/// Reads dWz; SetEnvelopeSource writes through b.
		/// </summary>
		public virtual string GetEnvelopeSource()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dWz();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to b on the receipt signer object.
		/// </summary>
		public virtual void SetEnvelopeSource(string value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().b(value);
			}
            catch(EdiException __dummyCatchVar84)
            {
                throw new ClientException(__dummyCatchVar84);
			}
		}

		/// <summary>
		/// Returns dim's int. SetEnvelopeSize writes through nV.
		/// </summary>
		public virtual int GetEnvelopeSize()
		{
			int __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().dim();
			return __retVal;
		}

		/// <summary>
		/// Passes the size to nV unchecked, so zero or a negative number goes through.
		/// </summary>
		public virtual void SetEnvelopeSize(int value)
		{
			try
            {
				((As2Sender2) _vOwner).GetReceiptSignerCert().nV(value);
			}
            catch(EdiException __dummyCatchVar85)
            {
                throw new ClientException(__dummyCatchVar85);
			}
		}

		/// <summary>
		/// Reads did, returned as a string.
		/// </summary>
		public virtual string GetEnvelopeNumber()
		{
			string __retVal = ((As2Sender2) _vOwner).GetReceiptSignerCert().did();
			return __retVal;
		}

		/// <summary>
		/// The Content accessors index As2Sender2's GetEncryptionCerts and cast the element to
		/// KeyMaterial. The As2Sender2 cast is required, because the receiver's own
		/// GetEncryptionCerts returns an int (read by GetEncryptionMode), which cannot be indexed.
		/// </summary>
		public virtual string GetContentName(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWW();
			return __retVal;
		}

		/// <summary>
		/// Returns ddu's array for the element at arrayIndex, without cloning.
		/// </summary>
		public virtual byte[] GetContentData(int arrayIndex)
		{
			byte[] __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).ddu();
			return __retVal;
		}

		/// <summary>
		/// Follows the same TextCodec2.n path as GetPartEncodedText, fed from ddu and ov(). It is
		/// wrapped, so an EdiException becomes a ClientException.
		/// </summary>
		public virtual string GetContentEncodedText(int arrayIndex)
		{
            try
            {
                return TextCodec2.n(((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).ddu(), _vOwner.ov());
            }
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Clones before K, and null stays null. The index and cast rules are those noted at
		/// GetContentName.
		/// </summary>
		public virtual void SetContentData(int arrayIndex, byte[] value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).K(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar86)
            {
                throw new ClientException(__dummyCatchVar86);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before K on the indexed element.
		/// </summary>
		public virtual void SetContentDataRange(int arrayIndex, byte[] bytes, int offset, int len)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).K(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar89)
            {
                throw new ClientException(__dummyCatchVar89);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ and writes through K, replacing any array set for that
		/// element.
		/// </summary>
		public virtual void SetContentData(int arrayIndex, string value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).K(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar87)
            {
                throw new ClientException(__dummyCatchVar87);
			}
		}

		/// <summary>
		/// Reads dWi on the indexed element.
		/// </summary>
		public virtual string GetContentType(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWi();
			return __retVal;
		}

		/// <summary>
		/// Reads dWm on the indexed element.
		/// </summary>
		public virtual string GetContentMime(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWm();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to y on the indexed element.
		/// </summary>
		public virtual void SetContentMime(int arrayIndex, string value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).y(value);
			}
            catch(EdiException __dummyCatchVar90)
            {
                throw new ClientException(__dummyCatchVar90);
			}
		}

		/// <summary>
		/// Reads dih on the indexed element.
		/// </summary>
		public virtual string GetContentCharset(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dih();
			return __retVal;
		}

		/// <summary>
		/// Reads dik on the indexed element.
		/// </summary>
		public virtual string GetContentEncoding(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dik();
			return __retVal;
		}

		/// <summary>
		/// Reads diR on the indexed element.
		/// </summary>
		public virtual string GetContentDisposition(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).diR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWR on the indexed element.
		/// </summary>
		public virtual string GetContentLabel(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWB on the indexed element.
		/// </summary>
		public virtual string GetContentTitle(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWB();
			return __retVal;
		}

		/// <summary>
		/// Returns dWS's bool for the element at arrayIndex.
		/// </summary>
		public virtual bool IsContentFlag(int arrayIndex)
		{
			bool __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWS();
			return __retVal;
		}

		/// <summary>
		/// Reads dWl on the indexed element.
		/// </summary>
		public virtual string GetContentUrl(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWl();
			return __retVal;
		}

		/// <summary>
		/// Reads dWN on the indexed element.
		/// </summary>
		public virtual string GetContentLocation(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWN();
			return __retVal;
		}

		/// <summary>
		/// Reads dWx on the indexed element.
		/// </summary>
		public virtual string GetContentRef(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWx();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to j on the indexed element.
		/// </summary>
		public virtual void SetContentRef(int arrayIndex, string value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).j(value);
			}
            catch(EdiException __dummyCatchVar91)
            {
                throw new ClientException(__dummyCatchVar91);
			}
		}

		/// <summary>
		/// Returns dWY for the indexed element.
		/// </summary>
		public virtual int GetContentIndex(int arrayIndex)
		{
			int __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWY();
			return __retVal;
		}

		/// <summary>
		/// Reads dWa on the indexed element.
		/// </summary>
		public virtual string GetContentAddress(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWa();
			return __retVal;
		}

		/// <summary>
		/// Reads dWF on the indexed element.
		/// </summary>
		public virtual string GetContentHash(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWF();
			return __retVal;
		}

		/// <summary>
		/// Returns ddS's array for the element, without cloning.
		/// </summary>
		public virtual byte[] GetContentBytes(int arrayIndex)
		{
			byte[] __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).ddS();
			return __retVal;
		}

		/// <summary>
		/// Like GetContentEncodedText but fed from ddS instead of ddu, so it matches
		/// GetContentBytes rather than GetContentData.
		/// </summary>
		public virtual string GetContentBytesText(int arrayIndex)
		{
            try
            {
                return TextCodec2.n(((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).ddS(), _vOwner.ov());
            }
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Clones before H on the indexed element, and null stays null.
		/// </summary>
		public virtual void SetContentBytes(int arrayIndex, byte[] value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).H(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar92)
            {
                throw new ClientException(__dummyCatchVar92);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ, then H.
		/// </summary>
		public virtual void SetContentBytesRange(int arrayIndex, byte[] bytes, int offset, int len)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).H(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar94)
            {
                throw new ClientException(__dummyCatchVar94);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ, then writes through H.
		/// </summary>
		public virtual void SetContentBytes(int arrayIndex, string value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).H(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar93)
            {
                throw new ClientException(__dummyCatchVar93);
			}
		}

		/// <summary>
		/// Reads ddB with no argument on the indexed element.
		/// </summary>
		public virtual string GetContentText(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).ddB();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to X on the indexed element.
		/// </summary>
		public virtual void SetContentText(int arrayIndex, string value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).X(value);
			}
            catch(EdiException __dummyCatchVar95)
            {
                throw new ClientException(__dummyCatchVar95);
			}
		}

		/// <summary>
		/// Returns the numeric kind code. It is the same set of codes the kind tables above name,
		/// for example 2 for PFXFILE.
		/// </summary>
		public virtual int GetContentKind(int arrayIndex)
		{
			int __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).ddN();
			return __retVal;
		}

		/// <summary>
		/// Passes the code to n unchecked. There is no string form for the indexed kind here, so
		/// callers supply the number.
		/// </summary>
		public virtual void SetContentKind(int arrayIndex, int value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).n(value);
			}
            catch(EdiException __dummyCatchVar96)
            {
                throw new ClientException(__dummyCatchVar96);
			}
		}

		/// <summary>
		/// Reads dWh, the member the Owner getters of the other groups use.
		/// </summary>
		public virtual string GetFennoNixwner(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWh();
			return __retVal;
		}

		/// <summary>
		/// Writes through U, as the other Owner setters do.
		/// </summary>
		public virtual void SetFennoNixwner(int arrayIndex, string value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).U(value);
			}
            catch(EdiException __dummyCatchVar97)
            {
                throw new ClientException(__dummyCatchVar97);
			}
		}

		/// <summary>
		/// Reads dda on the indexed element.
		/// </summary>
		public virtual string GetContentAlias(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dda();
			return __retVal;
		}

		/// <summary>
		/// Reads dWo on the indexed element.
		/// </summary>
		public virtual string GetContentSecret(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWo();
			return __retVal;
		}

		/// <summary>
		/// Reads dWp on the indexed element.
		/// </summary>
		public virtual string GetContentTag(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWp();
			return __retVal;
		}

		/// <summary>
		/// Reads dWv on the indexed element.
		/// </summary>
		public virtual string GetContentNote(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWv();
			return __retVal;
		}

		/// <summary>
		/// Reads dWz on the indexed element.
		/// </summary>
		public virtual string GetContentSource(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dWz();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to b on the indexed element.
		/// </summary>
		public virtual void SetContentSource(int arrayIndex, string value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).b(value);
			}
            catch(EdiException __dummyCatchVar98)
            {
                throw new ClientException(__dummyCatchVar98);
			}
		}

		/// <summary>
		/// Returns dim for the indexed element.
		/// </summary>
		public virtual int GetContentSize(int arrayIndex)
		{
			int __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).dim();
			return __retVal;
		}

		/// <summary>
		/// Passes the size to nV unchecked.
		/// </summary>
		public virtual void SetContentSize(int arrayIndex, int value)
		{
			try
            {
				((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).nV(value);
			}
            catch(EdiException __dummyCatchVar99)
            {
                throw new ClientException(__dummyCatchVar99);
			}
		}

		/// <summary>
		/// Reads did on the indexed element.
		/// </summary>
		public virtual string GetContentNumber(int arrayIndex)
		{
			string __retVal = ((KeyMaterial) ((As2Sender2) _vOwner).GetEncryptionCerts()[arrayIndex]).did();
			return __retVal;
		}

		/// <summary>
		/// Returns GetHostName from the receiver.
		/// </summary>
		public virtual string GetComment()
		{
			string __retVal = _vOwner.GetHostName();
			return __retVal;
		}

		/// <summary>
		/// Replaces the empty string set by the constructor's SetLocalPath call.
		/// </summary>
		public virtual void SetComment(string value)
		{
			try
            {
				_vOwner.SetLocalPath(value);
			}
            catch(EdiException __dummyCatchVar100)
            {
                throw new ClientException(__dummyCatchVar100);
			}
		}

		/// <summary>
		/// The receiver's own GetPayload returns a string. The certificate accessors reach an
		/// object-returning GetPayload through As2Sender2, so adding a cast here would break the
		/// assignment.
		/// </summary>
		public virtual string GetMessageId()
		{
			string __retVal = _vOwner.GetPayload();
			return __retVal;
		}

		/// <summary>
		/// Replaces the empty string set by the constructor's SetAsyncMdnInfoDir call.
		/// </summary>
		public virtual void SetMessageId(string value)
		{
			try
            {
				_vOwner.SetAsyncMdnInfoDir(value);
			}
            catch(EdiException __dummyCatchVar101)
            {
                throw new ClientException(__dummyCatchVar101);
			}
		}

		/// <summary>
		/// Reads the int-returning GetMdnOptions on the receiver's own type, not the string form
		/// GetVersion uses.
		/// </summary>
		public virtual int GetPriority()
		{
			int __retVal = _vOwner.GetMdnOptions();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to SetRetryInterval unchecked.
		/// </summary>
		public virtual void SetPriority(int value)
		{
			try
            {
				_vOwner.SetRetryInterval(value);
			}
            catch(EdiException __dummyCatchVar102)
            {
                throw new ClientException(__dummyCatchVar102);
			}
		}

		/// <summary>
		/// Returns the receiver's signing algorithm, which starts as "sha-256".
		/// </summary>
		public virtual string GetHeaderText()
		{
			string __retVal = _vOwner.GetSigningAlgorithm();
			return __retVal;
		}

		/// <summary>
		/// Replaces "sha-256" through the same call the constructor made, with no check of the name
		/// here.
		/// </summary>
		public virtual void SetHeaderText(string value)
		{
			try
            {
				_vOwner.SetSigningAlgorithm(value);
			}
            catch(EdiException __dummyCatchVar103)
            {
                throw new ClientException(__dummyCatchVar103);
			}
		}

		/// <summary>
		/// The nine AddEntry* overloads mirror AddContent*, but hand their KeyMaterial to
		/// SetSigningCert. The Stored accessors work on the object GetSigningCert returns.
		/// </summary>
		public virtual void AddBlankEntry()
		{
			try
            {
				_vOwner.SetSigningCert(new KeyMaterial());
			}
            catch(EdiException __dummyCatchVar106)
            {
                throw new ClientException(__dummyCatchVar106);
			}
		}

		/// <summary>
		/// The path is passed unchanged to KeyMaterial.
		/// </summary>
		public virtual void AddEntryText(string certPath)
		{
			try
            {
				_vOwner.SetSigningCert(new KeyMaterial(certPath));
			}
            catch(EdiException __dummyCatchVar107)
            {
                throw new ClientException(__dummyCatchVar107);
			}
		}

		/// <summary>
		/// Clones the certificate bytes, and null stays null.
		/// </summary>
		public virtual void AddEntryBytes(byte[] certBytes)
		{
			try
            {
				_vOwner.SetSigningCert(new KeyMaterial(certBytes == null ? null : (byte[]) certBytes.Clone()));
			}
            catch(EdiException __dummyCatchVar108)
            {
                throw new ClientException(__dummyCatchVar108);
			}
		}

		/// <summary>
		/// Store code, path, subject and string password are passed as given.
		/// </summary>
		public virtual void AddEntryDetails(int certStore, string storePath, string subject, string password)
		{
			try
            {
				_vOwner.SetSigningCert(new KeyMaterial(certStore, storePath, subject, password));
			}
            catch(EdiException __dummyCatchVar109)
            {
                throw new ClientException(__dummyCatchVar109);
			}
		}

		/// <summary>
		/// The trust-store form with a string password.
		/// </summary>
		public virtual void AddEntryFull(int certStore, string storePath, string subject, string trustStore, string password)
		{
			try
            {
				_vOwner.SetSigningCert(new KeyMaterial(certStore, storePath, subject, trustStore, password));
			}
            catch(EdiException __dummyCatchVar110)
            {
                throw new ClientException(__dummyCatchVar110);
			}
		}

		/// <summary>
		/// Clones the byte password, and null stays null.
		/// </summary>
		public virtual void AddEntryDetails(int certStore, string storePath, string subject, byte[] password)
		{
			try
            {
				_vOwner.SetSigningCert(new KeyMaterial(certStore, storePath, subject, password == null ? null : (byte[]) password.Clone()));
			}
            catch(EdiException __dummyCatchVar111)
            {
                throw new ClientException(__dummyCatchVar111);
			}
		}

		/// <summary>
		/// Store bytes are cloned; the string password is not.
		/// </summary>
		public virtual void AddEntryDetails(int certStore, byte[] certStoreB, string subject, string password)
		{
			try
            {
				_vOwner.SetSigningCert(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, password));
			}
            catch(EdiException __dummyCatchVar112)
            {
                throw new ClientException(__dummyCatchVar112);
			}
		}

		/// <summary>
		/// Cloned store bytes with a trust store and a string password.
		/// </summary>
		public virtual void AddEntryFull(int certStore, byte[] certStoreB, string subject, string trustStore, string password)
		{
			try
            {
				_vOwner.SetSigningCert(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, trustStore, password));
			}
            catch(EdiException __dummyCatchVar113)
            {
                throw new ClientException(__dummyCatchVar113);
			}
		}

		/// <summary>
		/// Both arrays are cloned independently.
		/// </summary>
		public virtual void AddEntryDetails(int certStore, byte[] certStoreB, string subject, byte[] password)
		{
			try
            {
				_vOwner.SetSigningCert(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, password == null ? null : (byte[]) password.Clone()));
			}
            catch(EdiException __dummyCatchVar114)
            {
                throw new ClientException(__dummyCatchVar114);
			}
		}

		/// <summary>
		/// The Stored accessors call GetSigningCert on the receiver's own type, with no cast and no
		/// null test, so check this first.
		/// </summary>
		public virtual bool IsStoredMissing()
		{
            try
            {
				return _vOwner.GetSigningCert() == null;
			}
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Reads dWW on the signing object.
		/// </summary>
		public virtual string GetStoredName()
		{
			string __retVal = _vOwner.GetSigningCert().dWW();
			return __retVal;
		}

		/// <summary>
		/// Returns ddu's array without cloning.
		/// </summary>
		public virtual byte[] GetStoredData()
		{
			byte[] __retVal = _vOwner.GetSigningCert().ddu();
			return __retVal;
		}

		/// <summary>
		/// Clones before K, and null stays null.
		/// </summary>
		public virtual void SetStoredData(byte[] value)
		{
			try
            {
				_vOwner.GetSigningCert().K(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar115)
            {
                throw new ClientException(__dummyCatchVar115);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before K.
		/// </summary>
		public virtual void SetStoredDataRange(byte[] bytes, int offset, int len)
		{
			try
            {
				_vOwner.GetSigningCert().K(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar117)
            {
                throw new ClientException(__dummyCatchVar117);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ, then writes through K.
		/// </summary>
		public virtual void SetStoredData(string value)
		{
			try
            {
				_vOwner.GetSigningCert().K(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar116)
            {
                throw new ClientException(__dummyCatchVar116);
			}
		}

		/// <summary>
		/// Reads dWi on the signing object.
		/// </summary>
		public virtual string GetStoredType()
		{
			string __retVal = _vOwner.GetSigningCert().dWi();
			return __retVal;
		}

		/// <summary>
		/// Reads dWm on the signing object.
		/// </summary>
		public virtual string GetStoredMime()
		{
			string __retVal = _vOwner.GetSigningCert().dWm();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to y.
		/// </summary>
		public virtual void SetStoredMime(string value)
		{
			try
            {
				_vOwner.GetSigningCert().y(value);
			}
            catch(EdiException __dummyCatchVar118)
            {
                throw new ClientException(__dummyCatchVar118);
			}
		}

		/// <summary>
		/// Reads dih on the signing object.
		/// </summary>
		public virtual string GetStoredCharset()
		{
			string __retVal = _vOwner.GetSigningCert().dih();
			return __retVal;
		}

		/// <summary>
		/// Reads dik on the signing object.
		/// </summary>
		public virtual string GetStoredEncoding()
		{
			string __retVal = _vOwner.GetSigningCert().dik();
			return __retVal;
		}

		/// <summary>
		/// Reads diR on the signing object.
		/// </summary>
		public virtual string GetStoredDisposition()
		{
			string __retVal = _vOwner.GetSigningCert().diR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWR on the signing object.
		/// </summary>
		public virtual string GetStoredLabel()
		{
			string __retVal = _vOwner.GetSigningCert().dWR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWB on the signing object.
		/// </summary>
		public virtual string GetStoredTitle()
		{
			string __retVal = _vOwner.GetSigningCert().dWB();
			return __retVal;
		}

		/// <summary>
		/// Returns dWS's bool.
		/// </summary>
		public virtual bool IsStoredFlag()
		{
			bool __retVal = _vOwner.GetSigningCert().dWS();
			return __retVal;
		}

		/// <summary>
		/// Reads dWl on the signing object.
		/// </summary>
		public virtual string GetStoredUrl()
		{
			string __retVal = _vOwner.GetSigningCert().dWl();
			return __retVal;
		}

		/// <summary>
		/// Reads dWN on the signing object.
		/// </summary>
		public virtual string GetStoredLocation()
		{
			string __retVal = _vOwner.GetSigningCert().dWN();
			return __retVal;
		}

		/// <summary>
		/// Reads dWx; SetStoredRef writes through j.
		/// </summary>
		public virtual string GetStoredRef()
		{
			string __retVal = _vOwner.GetSigningCert().dWx();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to j.
		/// </summary>
		public virtual void SetStoredRef(string value)
		{
			try
            {
				_vOwner.GetSigningCert().j(value);
			}
            catch(EdiException __dummyCatchVar119)
            {
                throw new ClientException(__dummyCatchVar119);
			}
		}

		/// <summary>
		/// Returns dWY's int.
		/// </summary>
		public virtual int GetStoredIndex()
		{
			int __retVal = _vOwner.GetSigningCert().dWY();
			return __retVal;
		}

		/// <summary>
		/// Reads dWa on the signing object.
		/// </summary>
		public virtual string GetStoredAddress()
		{
			string __retVal = _vOwner.GetSigningCert().dWa();
			return __retVal;
		}

		/// <summary>
		/// Reads dWF on the signing object.
		/// </summary>
		public virtual string GetStoredHash()
		{
			string __retVal = _vOwner.GetSigningCert().dWF();
			return __retVal;
		}

		/// <summary>
		/// Returns ddS's array without cloning.
		/// </summary>
		public virtual byte[] GetStoredBytes()
		{
			byte[] __retVal = _vOwner.GetSigningCert().ddS();
			return __retVal;
		}

		/// <summary>
		/// Clones before H, and null stays null.
		/// </summary>
		public virtual void SetStoredBytes(byte[] value)
		{
			try
            {
				_vOwner.GetSigningCert().H(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar120)
            {
                throw new ClientException(__dummyCatchVar120);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before H.
		/// </summary>
		public virtual void SetStoredBytesRange(byte[] bytes, int offset, int len)
		{
			try
            {
				_vOwner.GetSigningCert().H(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar122)
            {
                throw new ClientException(__dummyCatchVar122);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ, then writes through H.
		/// </summary>
		public virtual void SetStoredBytes(string value)
		{
			try
            {
				_vOwner.GetSigningCert().H(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar121)
            {
                throw new ClientException(__dummyCatchVar121);
			}
		}

		/// <summary>
		/// Reads ddB on the signing object.
		/// </summary>
		public virtual string GetStoredText()
		{
			string __retVal = _vOwner.GetSigningCert().ddB();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to X.
		/// </summary>
		public virtual void SetStoredText(string value)
		{
			try
            {
				_vOwner.GetSigningCert().X(value);
			}
            catch(EdiException __dummyCatchVar123)
            {
                throw new ClientException(__dummyCatchVar123);
			}
		}

		/// <summary>
		/// Returns the raw kind code from ddN.
		/// </summary>
		public virtual int GetStoredKind()
		{
			int __retVal = _vOwner.GetSigningCert().ddN();
			return __retVal;
		}

		/// <summary>
		/// Same table as GetEnvelopeKindName: for example 23 gives "PKCS11", while 24 falls to the
		/// default and becomes a ClientException.
		/// </summary>
		public virtual string GetStoredKindName()
		{
			int valueInt;
			string str;
            try
            {
				valueInt = this.GetStoredKind(); 
                switch (valueInt)
                {
	                case 0: 
    	            	str = "USER";
						break;
	                case 1: 
    	            	str = "MACHINE";
						break;
	                case 2: 
    	            	str = "PFXFILE";
						break;
	                case 3: 
    	            	str = "PFXBLOB";
						break;
	                case 4: 
    	            	str = "JKSFILE";
						break;
	                case 5: 
    	            	str = "JKSBLOB";
						break;
	                case 6: 
    	            	str = "PEMKEY_FILE";
						break;
	                case 7: 
    	            	str = "PEMKEY_BLOB";
						break;
	                case 8: 
    	            	str = "PUBLIC_KEY_FILE";
						break;
	                case 9: 
    	            	str = "PUBLIC_KEY_BLOB";
						break;
	                case 10: 
    	            	str = "SSHPUBLIC_KEY_BLOB";
						break;
	                case 11: 
    	            	str = "P7BFILE";
						break;
	                case 12: 
    	            	str = "P7BBLOB";
						break;
	                case 13: 
    	            	str = "SSHPUBLIC_KEY_FILE";
						break;
	                case 14: 
    	            	str = "PPKFILE";
						break;
	                case 15: 
    	            	str = "PPKBLOB";
						break;
	                case 16: 
    	            	str = "XMLFILE";
						break;
	                case 17: 
    	            	str = "XMLBLOB";
						break;
	                case 18: 
    	            	str = "JWKFILE";
						break;
	                case 19: 
    	            	str = "JWKBLOB";
						break;
	                case 20: 
    	            	str = "SECURITY_KEY";
						break;
	                case 21: 
    	            	str = "BCFKSFILE";
						break;
	                case 22: 
    	            	str = "BCFKSBLOB";
						break;
	                case 23: 
    	            	str = "PKCS11";
						break;
	                case 99: 
    	            	str = "AUTO";
						break;
					default:
                	    throw new EdiException(new StringBuilder("The Enum value '").Append(valueInt).Append("' is invalid.").ToString());                    
				}
			}
            catch(EdiException __dummyCatchVar124)
            {
                throw new ClientException(__dummyCatchVar124);
			}
			return str;
		}

		/// <summary>
		/// Accepts any int and passes it to n.
		/// </summary>
		public virtual void SetStoredKind(int value)
		{
			try
            {
				_vOwner.GetSigningCert().n(value);
			}
            catch(EdiException __dummyCatchVar125)
            {
                throw new ClientException(__dummyCatchVar125);
			}
		}

		/// <summary>
		/// Null throws before ToUpper would. "auto" upper-cases to "AUTO" and sets 99.
		/// </summary>
		public virtual void SetStoredKind(string value)
		{
            try
            {
                bool isValueNull = value == null;
                if (isValueNull)
                    throw new EdiException("The Enum string value can't be null.");
                string valType = value.ToUpper();
                switch (valType)
                {
                    case "USER":
                        this.SetStoredKind(0);
                        break;
                    case "MACHINE":
                        this.SetStoredKind(1);
                        break;
                    case "PFXFILE":
                        this.SetStoredKind(2);
                        break;
                    case "PFXBLOB":
                        this.SetStoredKind(3);
                        break;
                    case "JKSFILE":
                        this.SetStoredKind(4);
                        break;
                    case "JKSBLOB":
                        this.SetStoredKind(5);
                        break;
                    case "PEMKEY_FILE":
                        this.SetStoredKind(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.SetStoredKind(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.SetStoredKind(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.SetStoredKind(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.SetStoredKind(10);
                        break;
                    case "P7BFILE":
                        this.SetStoredKind(11);
                        break;
                    case "P7BBLOB":
                        this.SetStoredKind(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SetStoredKind(13);
                        break;
                    case "PPKFILE":
                        this.SetStoredKind(14);
                        break;
                    case "PPKBLOB":
                        this.SetStoredKind(15);
                        break;
                    case "XMLFILE":
                        this.SetStoredKind(16);
                        break;
                    case "XMLBLOB":
                        this.SetStoredKind(17);
                        break;
                    case "JWKFILE":
                        this.SetStoredKind(18);
                        break;
                    case "JWKBLOB":
                        this.SetStoredKind(19);
                        break;
                    case "SECURITY_KEY":
                        this.SetStoredKind(20);
                        break;
                    case "BCFKSFILE":
                        this.SetStoredKind(21);
                        break;
                    case "BCFKSBLOB":
                        this.SetStoredKind(22);
                        break;
                    case "PKCS11":
                        this.SetStoredKind(23);
                        break;
                    case "AUTO":
                        this.SetStoredKind(99);
                        break;
                    default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ___dummyCatchVar126) {
                throw new ClientException(___dummyCatchVar126);
            }
		}

		/// <summary>
		/// Reads dWh on the signing object.
		/// </summary>
		public virtual string GetStoredOwner()
		{
			string __retVal = _vOwner.GetSigningCert().dWh();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to U.
		/// </summary>
		public virtual void SetStoredOwner(string value)
		{
			try
            {
				_vOwner.GetSigningCert().U(value);
			}
            catch(EdiException __dummyCatchVar127)
            {
                throw new ClientException(__dummyCatchVar127);
			}
		}

		/// <summary>
		/// Reads dda on the signing object.
		/// </summary>
		public virtual string GetStoredAlias()
		{
			string __retVal = _vOwner.GetSigningCert().dda();
			return __retVal;
		}

		/// <summary>
		/// Reads dWo on the signing object.
		/// </summary>
		public virtual string GetStoredSecret()
		{
			string __retVal = _vOwner.GetSigningCert().dWo();
			return __retVal;
		}

		/// <summary>
		/// Reads dWp on the signing object.
		/// </summary>
		public virtual string GetStoredTag()
		{
			string __retVal = _vOwner.GetSigningCert().dWp();
			return __retVal;
		}

		/// <summary>
		/// Reads dWv on the signing object.
		/// </summary>
		public virtual string GetStoredNote()
		{
			string __retVal = _vOwner.GetSigningCert().dWv();
			return __retVal;
		}

		/// <summary>
		/// Reads dWz on the signing object.
		/// </summary>
		public virtual string GetStoredSource()
		{
			string __retVal = _vOwner.GetSigningCert().dWz();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to b.
		/// </summary>
		public virtual void SetStoredSource(string value)
		{
			try
            {
				_vOwner.GetSigningCert().b(value);
			}
            catch(EdiException __dummyCatchVar128)
            {
                throw new ClientException(__dummyCatchVar128);
			}
		}

		/// <summary>
		/// Returns dim's int.
		/// </summary>
		public virtual int GetStoredSize()
		{
			int __retVal = _vOwner.GetSigningCert().dim();
			return __retVal;
		}

		/// <summary>
		/// Passes the size to nV unchecked.
		/// </summary>
		public virtual void SetStoredSize(int value)
		{
			try
            {
				_vOwner.GetSigningCert().nV(value);
			}
            catch(EdiException __dummyCatchVar129)
            {
                throw new ClientException(__dummyCatchVar129);
			}
		}

		/// <summary>
		/// Reads did on the signing object.
		/// </summary>
		public virtual string GetStoredNumber()
		{
			string __retVal = _vOwner.GetSigningCert().did();
			return __retVal;
		}

		/// <summary>
		/// These nine overloads hand their KeyMaterial to SetCertificate, with the same argument
		/// shapes as AddEntry*.
		/// </summary>
		public virtual void AddBlankStoredEntry()
		{
			try
            {
				_vOwner.SetCertificate(new KeyMaterial());
			}
            catch(EdiException __dummyCatchVar132)
            {
                throw new ClientException(__dummyCatchVar132);
			}
		}

		/// <summary>
		/// The path is passed unchanged.
		/// </summary>
		public virtual void AddStoredEntryText(string certPath)
		{
			try
            {
				_vOwner.SetCertificate(new KeyMaterial(certPath));
			}
            catch(EdiException __dummyCatchVar133)
            {
                throw new ClientException(__dummyCatchVar133);
			}
		}

		/// <summary>
		/// Clones the bytes, and null stays null.
		/// </summary>
		public virtual void AddStoredEntryBytes(byte[] certBytes)
		{
			try
            {
				_vOwner.SetCertificate(new KeyMaterial(certBytes == null ? null : (byte[]) certBytes.Clone()));
			}
            catch(EdiException __dummyCatchVar134)
            {
                throw new ClientException(__dummyCatchVar134);
			}
		}

		/// <summary>
		/// Store code, path, subject and string password are passed as given.
		/// </summary>
		public virtual void AddStoredEntryDetails(int certStore, string storePath, string subject, string password)
		{
			try
            {
				_vOwner.SetCertificate(new KeyMaterial(certStore, storePath, subject, password));
			}
            catch(EdiException __dummyCatchVar135)
            {
                throw new ClientException(__dummyCatchVar135);
			}
		}

		/// <summary>
		/// The trust-store form with a string password.
		/// </summary>
		public virtual void AddStoredEntryFull(int certStore, string storePath, string subject, string trustStore, string password)
		{
			try
            {
				_vOwner.SetCertificate(new KeyMaterial(certStore, storePath, subject, trustStore, password));
			}
            catch(EdiException __dummyCatchVar136)
            {
                throw new ClientException(__dummyCatchVar136);
			}
		}

		/// <summary>
		/// Clones the byte password.
		/// </summary>
		public virtual void AddStoredEntryDetails(int certStore, string storePath, string subject, byte[] password)
		{
			try
            {
				_vOwner.SetCertificate(new KeyMaterial(certStore, storePath, subject, password == null ? null : (byte[]) password.Clone()));
			}
            catch(EdiException __dummyCatchVar137)
            {
                throw new ClientException(__dummyCatchVar137);
			}
		}

		/// <summary>
		/// Clones the store bytes.
		/// </summary>
		public virtual void AddStoredEntryDetails(int certStore, byte[] certStoreB, string subject, string password)
		{
			try
            {
				_vOwner.SetCertificate(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, password));
			}
            catch(EdiException __dummyCatchVar138)
            {
                throw new ClientException(__dummyCatchVar138);
			}
		}

		/// <summary>
		/// Cloned store bytes with a trust store.
		/// </summary>
		public virtual void AddStoredEntryFull(int certStore, byte[] certStoreB, string subject, string trustStore, string password)
		{
			try
            {
				_vOwner.SetCertificate(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, trustStore, password));
			}
            catch(EdiException __dummyCatchVar139)
            {
                throw new ClientException(__dummyCatchVar139);
			}
		}

		/// <summary>
		/// Both arrays are cloned independently.
		/// </summary>
		public virtual void AddStoredEntryDetails(int certStore, byte[] certStoreB, string subject, byte[] password)
		{
			try
            {
				_vOwner.SetCertificate(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, password == null ? null : (byte[]) password.Clone()));
			}
            catch(EdiException __dummyCatchVar140)
            {
                throw new ClientException(__dummyCatchVar140);
			}
		}

		/// <summary>
		/// Uses the receiver's own GetReceiptSignerCert, the name the Envelope group reaches
		/// through As2Sender2. Both groups call the same member names on the result. The Archive
		/// accessors dereference it without a test, so check this first.
		/// </summary>
		public virtual bool IsArchiveMissing()
		{
            try
            {
				return _vOwner.GetReceiptSignerCert() == null;
			}
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Reads dWW on the object GetReceiptSignerCert returns.
		/// </summary>
		public virtual string GetArchiveName()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWW();
			return __retVal;
		}

		/// <summary>
		/// Returns ddu's array without cloning.
		/// </summary>
		public virtual byte[] GetArchiveData()
		{
			byte[] __retVal = _vOwner.GetReceiptSignerCert().ddu();
			return __retVal;
		}

		/// <summary>
		/// Clones before K, and null stays null.
		/// </summary>
		public virtual void SetArchiveData(byte[] value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().K(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar141)
            {
                throw new ClientException(__dummyCatchVar141);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before K.
		/// </summary>
		public virtual void SetArchiveDataRange(byte[] bytes, int offset, int len)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().K(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar143)
            {
                throw new ClientException(__dummyCatchVar143);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ, then writes through K.
		/// </summary>
		public virtual void SetArchiveData(string value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().K(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar142)
            {
                throw new ClientException(__dummyCatchVar142);
			}
		}

		/// <summary>
		/// Reads dWi.
		/// </summary>
		public virtual string GetArchiveType()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWi();
			return __retVal;
		}

		/// <summary>
		/// Reads dWm.
		/// </summary>
		public virtual string GetArchiveMime()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWm();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to y.
		/// </summary>
		public virtual void SetArchiveMime(string value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().y(value);
			}
            catch(EdiException __dummyCatchVar144)
            {
                throw new ClientException(__dummyCatchVar144);
			}
		}

		/// <summary>
		/// Reads dih.
		/// </summary>
		public virtual string GetArchiveCharset()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dih();
			return __retVal;
		}

		/// <summary>
		/// Reads dik.
		/// </summary>
		public virtual string GetArchiveEncoding()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dik();
			return __retVal;
		}

		/// <summary>
		/// Reads diR.
		/// </summary>
		public virtual string GetArchiveDisposition()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().diR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWR.
		/// </summary>
		public virtual string GetArchiveLabel()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWB.
		/// </summary>
		public virtual string GetArchiveTitle()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWB();
			return __retVal;
		}

		/// <summary>
		/// Returns dWS's bool.
		/// </summary>
		public virtual bool IsArchiveFlag()
		{
			bool __retVal = _vOwner.GetReceiptSignerCert().dWS();
			return __retVal;
		}

		/// <summary>
		/// Reads dWl.
		/// </summary>
		public virtual string GetArchiveUrl()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWl();
			return __retVal;
		}

		/// <summary>
		/// Reads dWN.
		/// </summary>
		public virtual string GetArchiveLocation()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWN();
			return __retVal;
		}

		/// <summary>
		/// Reads dWx.
		/// </summary>
		public virtual string GetArchiveRef()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWx();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to j.
		/// </summary>
		public virtual void SetArchiveRef(string value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().j(value);
			}
            catch(EdiException __dummyCatchVar145)
            {
                throw new ClientException(__dummyCatchVar145);
			}
		}

		/// <summary>
		/// Returns dWY's int.
		/// </summary>
		public virtual int GetArchiveIndex()
		{
			int __retVal = _vOwner.GetReceiptSignerCert().dWY();
			return __retVal;
		}

		/// <summary>
		/// Reads dWa.
		/// </summary>
		public virtual string GetArchiveAddress()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWa();
			return __retVal;
		}

		/// <summary>
		/// Reads dWF.
		/// </summary>
		public virtual string GetArchiveHash()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWF();
			return __retVal;
		}

		/// <summary>
		/// Returns ddS's array without cloning.
		/// </summary>
		public virtual byte[] GetArchiveBytes()
		{
			byte[] __retVal = _vOwner.GetReceiptSignerCert().ddS();
			return __retVal;
		}

		/// <summary>
		/// Clones before H, and null stays null.
		/// </summary>
		public virtual void SetArchiveBytes(byte[] value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().H(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar146)
            {
                throw new ClientException(__dummyCatchVar146);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before H.
		/// </summary>
		public virtual void SetArchiveBytesRange(byte[] bytes, int offset, int len)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().H(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar148)
            {
                throw new ClientException(__dummyCatchVar148);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ, then writes through H.
		/// </summary>
		public virtual void SetArchiveBytes(string value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().H(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar147)
            {
                throw new ClientException(__dummyCatchVar147);
			}
		}

		/// <summary>
		/// Reads ddB.
		/// </summary>
		public virtual string GetArchiveText()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().ddB();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to X.
		/// </summary>
		public virtual void SetArchiveText(string value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().X(value);
			}
            catch(EdiException __dummyCatchVar149)
            {
                throw new ClientException(__dummyCatchVar149);
			}
		}

		/// <summary>
		/// Returns the raw kind code from ddN.
		/// </summary>
		public virtual int GetArchiveKind()
		{
			int __retVal = _vOwner.GetReceiptSignerCert().ddN();
			return __retVal;
		}

		/// <summary>
		/// Same table again: for example 3 gives "PFXBLOB" and 99 gives "AUTO", while 50 falls to
		/// the default and becomes a ClientException.
		/// </summary>
		public virtual string GetArchiveKindName()
		{
			int valueInt;
			string str;
            try
            {
				valueInt = this.GetArchiveKind(); 
                switch (valueInt)
                {
	                case 0: 
    	            	str = "USER";
						break;
	                case 1: 
    	            	str = "MACHINE";
						break;
	                case 2: 
    	            	str = "PFXFILE";
						break;
	                case 3: 
    	            	str = "PFXBLOB";
						break;
	                case 4: 
    	            	str = "JKSFILE";
						break;
	                case 5: 
    	            	str = "JKSBLOB";
						break;
	                case 6: 
    	            	str = "PEMKEY_FILE";
						break;
	                case 7: 
    	            	str = "PEMKEY_BLOB";
						break;
	                case 8: 
    	            	str = "PUBLIC_KEY_FILE";
						break;
	                case 9: 
    	            	str = "PUBLIC_KEY_BLOB";
						break;
	                case 10: 
    	            	str = "SSHPUBLIC_KEY_BLOB";
						break;
	                case 11: 
    	            	str = "P7BFILE";
						break;
	                case 12: 
    	            	str = "P7BBLOB";
						break;
	                case 13: 
    	            	str = "SSHPUBLIC_KEY_FILE";
						break;
	                case 14: 
    	            	str = "PPKFILE";
						break;
	                case 15: 
    	            	str = "PPKBLOB";
						break;
	                case 16: 
    	            	str = "XMLFILE";
						break;
	                case 17: 
    	            	str = "XMLBLOB";
						break;
	                case 18: 
    	            	str = "JWKFILE";
						break;
	                case 19: 
    	            	str = "JWKBLOB";
						break;
	                case 20: 
    	            	str = "SECURITY_KEY";
						break;
	                case 21: 
    	            	str = "BCFKSFILE";
						break;
	                case 22: 
    	            	str = "BCFKSBLOB";
						break;
	                case 23: 
    	            	str = "PKCS11";
						break;
	                case 99: 
    	            	str = "AUTO";
						break;
					default:
                	    throw new EdiException(new StringBuilder("The Enum value '").Append(valueInt).Append("' is invalid.").ToString());                    
				}
			}
            catch(EdiException __dummyCatchVar150)
            {
                throw new ClientException(__dummyCatchVar150);
			}
			return str;
		}

		/// <summary>
		/// Accepts any int and passes it to n.
		/// </summary>
		public virtual void SetArchiveKind(int value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().n(value);
			}
            catch(EdiException __dummyCatchVar151)
            {
                throw new ClientException(__dummyCatchVar151);
			}
		}

		/// <summary>
		/// For example "Machine" upper-cases to "MACHINE" and sets 1. Null or an unlisted name
		/// throws first.
		/// </summary>
		public virtual void SetArchiveKind(string value)
		{
            try
            {
                bool isValueNull = value == null;
                if (isValueNull)
                    throw new EdiException("The Enum string value can't be null.");
                string valType = value.ToUpper();
                switch (valType)
                {
                    case "USER":
                        this.SetArchiveKind(0);
                        break;
                    case "MACHINE":
                        this.SetArchiveKind(1);
                        break;
                    case "PFXFILE":
                        this.SetArchiveKind(2);
                        break;
                    case "PFXBLOB":
                        this.SetArchiveKind(3);
                        break;
                    case "JKSFILE":
                        this.SetArchiveKind(4);
                        break;
                    case "JKSBLOB":
                        this.SetArchiveKind(5);
                        break;
                    case "PEMKEY_FILE":
                        this.SetArchiveKind(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.SetArchiveKind(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.SetArchiveKind(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.SetArchiveKind(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.SetArchiveKind(10);
                        break;
                    case "P7BFILE":
                        this.SetArchiveKind(11);
                        break;
                    case "P7BBLOB":
                        this.SetArchiveKind(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SetArchiveKind(13);
                        break;
                    case "PPKFILE":
                        this.SetArchiveKind(14);
                        break;
                    case "PPKBLOB":
                        this.SetArchiveKind(15);
                        break;
                    case "XMLFILE":
                        this.SetArchiveKind(16);
                        break;
                    case "XMLBLOB":
                        this.SetArchiveKind(17);
                        break;
                    case "JWKFILE":
                        this.SetArchiveKind(18);
                        break;
                    case "JWKBLOB":
                        this.SetArchiveKind(19);
                        break;
                    case "SECURITY_KEY":
                        this.SetArchiveKind(20);
                        break;
                    case "BCFKSFILE":
                        this.SetArchiveKind(21);
                        break;
                    case "BCFKSBLOB":
                        this.SetArchiveKind(22);
                        break;
                    case "PKCS11":
                        this.SetArchiveKind(23);
                        break;
                    case "AUTO":
                        this.SetArchiveKind(99);
                        break;
                    default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ___dummyCatchVar152) {
                throw new ClientException(___dummyCatchVar152);
            }
		}

		/// <summary>
		/// Reads dWh.
		/// </summary>
		public virtual string GetArchiveOwner()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWh();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to U.
		/// </summary>
		public virtual void SetArchiveOwner(string value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().U(value);
			}
            catch(EdiException __dummyCatchVar153)
            {
                throw new ClientException(__dummyCatchVar153);
			}
		}

		/// <summary>
		/// Reads dda.
		/// </summary>
		public virtual string GetArchiveAlias()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dda();
			return __retVal;
		}

		/// <summary>
		/// Reads dWo.
		/// </summary>
		public virtual string GetArchiveSecret()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWo();
			return __retVal;
		}

		/// <summary>
		/// Reads dWp.
		/// </summary>
		public virtual string GetArchiveTag()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWp();
			return __retVal;
		}

		/// <summary>
		/// Reads dWv.
		/// </summary>
		public virtual string GetArchiveNote()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWv();
			return __retVal;
		}

		/// <summary>
		/// Reads dWz.
		/// </summary>
		public virtual string GetArchiveSource()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().dWz();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to b.
		/// </summary>
		public virtual void SetArchiveSource(string value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().b(value);
			}
            catch(EdiException __dummyCatchVar154)
            {
                throw new ClientException(__dummyCatchVar154);
			}
		}

		/// <summary>
		/// Returns dim's int.
		/// </summary>
		public virtual int GetArchiveSize()
		{
			int __retVal = _vOwner.GetReceiptSignerCert().dim();
			return __retVal;
		}

		/// <summary>
		/// Passes the size to nV unchecked.
		/// </summary>
		public virtual void SetArchiveSize(int value)
		{
			try
            {
				_vOwner.GetReceiptSignerCert().nV(value);
			}
            catch(EdiException __dummyCatchVar155)
            {
                throw new ClientException(__dummyCatchVar155);
			}
		}

		/// <summary>
		/// Reads did.
		/// </summary>
		public virtual string GetArchiveNumber()
		{
			string __retVal = _vOwner.GetReceiptSignerCert().did();
			return __retVal;
		}

		/// <summary>
		/// These nine overloads target SetCredentials (plural), which is a different call from the
		/// SetCredential the constructor makes with an empty string.
		/// </summary>
		public virtual void AddBlankArchiveEntry()
		{
			try
            {
				_vOwner.SetCredentials(new KeyMaterial());
			}
            catch(EdiException __dummyCatchVar156)
            {
                throw new ClientException(__dummyCatchVar156);
			}
		}

		/// <summary>
		/// The path is passed unchanged.
		/// </summary>
		public virtual void AddArchiveEntryText(string certPath)
		{
			try
            {
				_vOwner.SetCredentials(new KeyMaterial(certPath));
			}
            catch(EdiException __dummyCatchVar157)
            {
                throw new ClientException(__dummyCatchVar157);
			}
		}

		/// <summary>
		/// Clones the bytes, and null stays null.
		/// </summary>
		public virtual void AddArchiveEntryBytes(byte[] certBytes)
		{
			try
            {
				_vOwner.SetCredentials(new KeyMaterial(certBytes == null ? null : (byte[]) certBytes.Clone()));
			}
            catch(EdiException __dummyCatchVar158)
            {
                throw new ClientException(__dummyCatchVar158);
			}
		}

		/// <summary>
		/// Store code, path, subject and string password are passed as given.
		/// </summary>
		public virtual void AddArchiveEntryDetails(int certStore, string storePath, string subject, string password)
		{
			try
            {
				_vOwner.SetCredentials(new KeyMaterial(certStore, storePath, subject, password));
			}
            catch(EdiException __dummyCatchVar159)
            {
                throw new ClientException(__dummyCatchVar159);
			}
		}

		/// <summary>
		/// The trust-store form with a string password.
		/// </summary>
		public virtual void AddArchiveEntryFull(int certStore, string storePath, string subject, string trustStore, string password)
		{
			try
            {
				_vOwner.SetCredentials(new KeyMaterial(certStore, storePath, subject, trustStore, password));
			}
            catch(EdiException __dummyCatchVar160)
            {
                throw new ClientException(__dummyCatchVar160);
			}
		}

		/// <summary>
		/// Clones the byte password.
		/// </summary>
		public virtual void AddArchiveEntryDetails(int certStore, string storePath, string subject, byte[] password)
		{
			try
            {
				_vOwner.SetCredentials(new KeyMaterial(certStore, storePath, subject, password == null ? null : (byte[]) password.Clone()));
			}
            catch(EdiException __dummyCatchVar161)
            {
                throw new ClientException(__dummyCatchVar161);
			}
		}

		/// <summary>
		/// Clones the store bytes.
		/// </summary>
		public virtual void AddArchiveEntryDetails(int certStore, byte[] certStoreB, string subject, string password)
		{
			try
            {
				_vOwner.SetCredentials(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, password));
			}
            catch(EdiException __dummyCatchVar162)
            {
                throw new ClientException(__dummyCatchVar162);
			}
		}

		/// <summary>
		/// Cloned store bytes with a trust store.
		/// </summary>
		public virtual void AddArchiveEntryFull(int certStore, byte[] certStoreB, string subject, string trustStore, string password)
		{
			try
            {
				_vOwner.SetCredentials(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, trustStore, password));
			}
            catch(EdiException __dummyCatchVar163)
            {
                throw new ClientException(__dummyCatchVar163);
			}
		}

		/// <summary>
		/// Both arrays are cloned independently.
		/// </summary>
		public virtual void AddArchiveEntryDetails(int certStore, byte[] certStoreB, string subject, byte[] password)
		{
			try
            {
				_vOwner.SetCredentials(new KeyMaterial(certStore, certStoreB == null ? null : (byte[]) certStoreB.Clone(), subject, password == null ? null : (byte[]) password.Clone()));
			}
            catch(EdiException __dummyCatchVar164)
            {
                throw new ClientException(__dummyCatchVar164);
			}
		}

		/// <summary>
		/// The Secure accessors use the receiver's own GetMdn, whose result has the
		/// KeyMaterial-style members. These are not the GetBody and GetPartCount members the
		/// Session group gets through As2Sender2. Check this before the accessors below, which do
		/// not test for null.
		/// </summary>
		public virtual bool IsSecureMissing()
		{
            try
            {
				return _vOwner.GetMdn() == null;
			}
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Reads dWW on the MDN-side object.
		/// </summary>
		public virtual string GetSecureName()
		{
			string __retVal = _vOwner.GetMdn().dWW();
			return __retVal;
		}

		/// <summary>
		/// Returns ddu's array without cloning.
		/// </summary>
		public virtual byte[] GetSecureData()
		{
			byte[] __retVal = _vOwner.GetMdn().ddu();
			return __retVal;
		}

		/// <summary>
		/// Clones before K, and null stays null.
		/// </summary>
		public virtual void SetSecureData(byte[] value)
		{
			try
            {
				_vOwner.GetMdn().K(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar165)
            {
                throw new ClientException(__dummyCatchVar165);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before K.
		/// </summary>
		public virtual void SetSecureDataRange(byte[] bytes, int offset, int len)
		{
			try
            {
				_vOwner.GetMdn().K(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar167)
            {
                throw new ClientException(__dummyCatchVar167);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ, then writes through K.
		/// </summary>
		public virtual void SetSecureData(string value)
		{
			try
            {
				_vOwner.GetMdn().K(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar166)
            {
                throw new ClientException(__dummyCatchVar166);
			}
		}

		/// <summary>
		/// Reads dWi.
		/// </summary>
		public virtual string GetSecureType()
		{
			string __retVal = _vOwner.GetMdn().dWi();
			return __retVal;
		}

		/// <summary>
		/// Reads dWm.
		/// </summary>
		public virtual string GetSecureMime()
		{
			string __retVal = _vOwner.GetMdn().dWm();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to y.
		/// </summary>
		public virtual void SetSecureMime(string value)
		{
			try
            {
				_vOwner.GetMdn().y(value);
			}
            catch(EdiException __dummyCatchVar168)
            {
                throw new ClientException(__dummyCatchVar168);
			}
		}

		/// <summary>
		/// Reads dih.
		/// </summary>
		public virtual string GetSecureCharset()
		{
			string __retVal = _vOwner.GetMdn().dih();
			return __retVal;
		}

		/// <summary>
		/// Reads dik.
		/// </summary>
		public virtual string GetSecureEncoding()
		{
			string __retVal = _vOwner.GetMdn().dik();
			return __retVal;
		}

		/// <summary>
		/// Reads diR.
		/// </summary>
		public virtual string GetSecureDisposition()
		{
			string __retVal = _vOwner.GetMdn().diR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWR.
		/// </summary>
		public virtual string GetSecureLabel()
		{
			string __retVal = _vOwner.GetMdn().dWR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWB.
		/// </summary>
		public virtual string GetSecureTitle()
		{
			string __retVal = _vOwner.GetMdn().dWB();
			return __retVal;
		}

		/// <summary>
		/// Returns dWS's bool.
		/// </summary>
		public virtual bool IsSecureFlag()
		{
			bool __retVal = _vOwner.GetMdn().dWS();
			return __retVal;
		}

		/// <summary>
		/// Reads dWl.
		/// </summary>
		public virtual string GetSecureUrl()
		{
			string __retVal = _vOwner.GetMdn().dWl();
			return __retVal;
		}

		/// <summary>
		/// Reads dWN.
		/// </summary>
		public virtual string GetSecureLocation()
		{
			string __retVal = _vOwner.GetMdn().dWN();
			return __retVal;
		}

		/// <summary>
		/// Reads dWx.
		/// </summary>
		public virtual string GetSecureRef()
		{
			string __retVal = _vOwner.GetMdn().dWx();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to j.
		/// </summary>
		public virtual void SetSecureRef(string value)
		{
			try
            {
				_vOwner.GetMdn().j(value);
			}
            catch(EdiException __dummyCatchVar169)
            {
                throw new ClientException(__dummyCatchVar169);
			}
		}

		/// <summary>
		/// Returns dWY's int.
		/// </summary>
		public virtual int GetSecureIndex()
		{
			int __retVal = _vOwner.GetMdn().dWY();
			return __retVal;
		}

		/// <summary>
		/// Reads dWa.
		/// </summary>
		public virtual string GetSecureAddress()
		{
			string __retVal = _vOwner.GetMdn().dWa();
			return __retVal;
		}

		/// <summary>
		/// Reads dWF.
		/// </summary>
		public virtual string GetSecureHash()
		{
			string __retVal = _vOwner.GetMdn().dWF();
			return __retVal;
		}

		/// <summary>
		/// Returns ddS's array without cloning.
		/// </summary>
		public virtual byte[] GetSecureBytes()
		{
			byte[] __retVal = _vOwner.GetMdn().ddS();
			return __retVal;
		}

		/// <summary>
		/// Clones before H, and null stays null.
		/// </summary>
		public virtual void SetSecureBytes(byte[] value)
		{
			try
            {
				_vOwner.GetMdn().H(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar170)
            {
                throw new ClientException(__dummyCatchVar170);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before H.
		/// </summary>
		public virtual void SetSecureBytesRange(byte[] bytes, int offset, int len)
		{
			try
            {
				_vOwner.GetMdn().H(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar172)
            {
                throw new ClientException(__dummyCatchVar172);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ, then writes through H.
		/// </summary>
		public virtual void SetSecureBytes(string value)
		{
			try
            {
				_vOwner.GetMdn().H(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar171)
            {
                throw new ClientException(__dummyCatchVar171);
			}
		}

		/// <summary>
		/// Reads ddB.
		/// </summary>
		public virtual string GetSecureText()
		{
			string __retVal = _vOwner.GetMdn().ddB();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to X.
		/// </summary>
		public virtual void SetSecureText(string value)
		{
			try
            {
				_vOwner.GetMdn().X(value);
			}
            catch(EdiException __dummyCatchVar173)
            {
                throw new ClientException(__dummyCatchVar173);
			}
		}

		/// <summary>
		/// Returns the raw kind code.
		/// </summary>
		public virtual int GetSecureKind()
		{
			int __retVal = _vOwner.GetMdn().ddN();
			return __retVal;
		}

		/// <summary>
		/// Same kind table: for example 0 gives "USER", and -1 is rejected through the default.
		/// </summary>
		public virtual string GetSecureKindName()
		{
			int valueInt;
			string str;
            try
            {
				valueInt = this.GetSecureKind(); 
                switch (valueInt)
                {
	                case 0: 
    	            	str = "USER";
						break;
	                case 1: 
    	            	str = "MACHINE";
						break;
	                case 2: 
    	            	str = "PFXFILE";
						break;
	                case 3: 
    	            	str = "PFXBLOB";
						break;
	                case 4: 
    	            	str = "JKSFILE";
						break;
	                case 5: 
    	            	str = "JKSBLOB";
						break;
	                case 6: 
    	            	str = "PEMKEY_FILE";
						break;
	                case 7: 
    	            	str = "PEMKEY_BLOB";
						break;
	                case 8: 
    	            	str = "PUBLIC_KEY_FILE";
						break;
	                case 9: 
    	            	str = "PUBLIC_KEY_BLOB";
						break;
	                case 10: 
    	            	str = "SSHPUBLIC_KEY_BLOB";
						break;
	                case 11: 
    	            	str = "P7BFILE";
						break;
	                case 12: 
    	            	str = "P7BBLOB";
						break;
	                case 13: 
    	            	str = "SSHPUBLIC_KEY_FILE";
						break;
	                case 14: 
    	            	str = "PPKFILE";
						break;
	                case 15: 
    	            	str = "PPKBLOB";
						break;
	                case 16: 
    	            	str = "XMLFILE";
						break;
	                case 17: 
    	            	str = "XMLBLOB";
						break;
	                case 18: 
    	            	str = "JWKFILE";
						break;
	                case 19: 
    	            	str = "JWKBLOB";
						break;
	                case 20: 
    	            	str = "SECURITY_KEY";
						break;
	                case 21: 
    	            	str = "BCFKSFILE";
						break;
	                case 22: 
    	            	str = "BCFKSBLOB";
						break;
	                case 23: 
    	            	str = "PKCS11";
						break;
	                case 99: 
    	            	str = "AUTO";
						break;
					default:
                	    throw new EdiException(new StringBuilder("The Enum value '").Append(valueInt).Append("' is invalid.").ToString());                    
				}
			}
            catch(EdiException __dummyCatchVar174)
            {
                throw new ClientException(__dummyCatchVar174);
			}
			return str;
		}

		/// <summary>
		/// Accepts any int and passes it to n.
		/// </summary>
		public virtual void SetSecureKind(int value)
		{
			try
            {
				_vOwner.GetMdn().n(value);
			}
            catch(EdiException __dummyCatchVar175)
            {
                throw new ClientException(__dummyCatchVar175);
			}
		}

		/// <summary>
		/// For example "pkcs11" upper-cases to "PKCS11" and sets 23.
		/// </summary>
		public virtual void SetSecureKind(string value)
		{
            try
            {
                bool isValueNull = value == null;
                if (isValueNull)
                    throw new EdiException("The Enum string value can't be null.");
                string valType = value.ToUpper();
                switch (valType)
                {
                    case "USER":
                        this.SetSecureKind(0);
                        break;
                    case "MACHINE":
                        this.SetSecureKind(1);
                        break;
                    case "PFXFILE":
                        this.SetSecureKind(2);
                        break;
                    case "PFXBLOB":
                        this.SetSecureKind(3);
                        break;
                    case "JKSFILE":
                        this.SetSecureKind(4);
                        break;
                    case "JKSBLOB":
                        this.SetSecureKind(5);
                        break;
                    case "PEMKEY_FILE":
                        this.SetSecureKind(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.SetSecureKind(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.SetSecureKind(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.SetSecureKind(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.SetSecureKind(10);
                        break;
                    case "P7BFILE":
                        this.SetSecureKind(11);
                        break;
                    case "P7BBLOB":
                        this.SetSecureKind(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SetSecureKind(13);
                        break;
                    case "PPKFILE":
                        this.SetSecureKind(14);
                        break;
                    case "PPKBLOB":
                        this.SetSecureKind(15);
                        break;
                    case "XMLFILE":
                        this.SetSecureKind(16);
                        break;
                    case "XMLBLOB":
                        this.SetSecureKind(17);
                        break;
                    case "JWKFILE":
                        this.SetSecureKind(18);
                        break;
                    case "JWKBLOB":
                        this.SetSecureKind(19);
                        break;
                    case "SECURITY_KEY":
                        this.SetSecureKind(20);
                        break;
                    case "BCFKSFILE":
                        this.SetSecureKind(21);
                        break;
                    case "BCFKSBLOB":
                        this.SetSecureKind(22);
                        break;
                    case "PKCS11":
                        this.SetSecureKind(23);
                        break;
                    case "AUTO":
                        this.SetSecureKind(99);
                        break;
                    default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ___dummyCatchVar176) {
                throw new ClientException(___dummyCatchVar176);
            }
		}

		/// <summary>
		/// Reads dWh.
		/// </summary>
		public virtual string GetSecureOwner()
		{
			string __retVal = _vOwner.GetMdn().dWh();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to U.
		/// </summary>
		public virtual void SetSecureOwner(string value)
		{
			try
            {
				_vOwner.GetMdn().U(value);
			}
            catch(EdiException __dummyCatchVar177)
            {
                throw new ClientException(__dummyCatchVar177);
			}
		}

		/// <summary>
		/// Reads dda.
		/// </summary>
		public virtual string GetSecureAlias()
		{
			string __retVal = _vOwner.GetMdn().dda();
			return __retVal;
		}

		/// <summary>
		/// Reads dWo.
		/// </summary>
		public virtual string GetSecureSecret()
		{
			string __retVal = _vOwner.GetMdn().dWo();
			return __retVal;
		}

		/// <summary>
		/// Reads dWp.
		/// </summary>
		public virtual string GetSecureTag()
		{
			string __retVal = _vOwner.GetMdn().dWp();
			return __retVal;
		}

		/// <summary>
		/// Reads dWv.
		/// </summary>
		public virtual string GetSecureNote()
		{
			string __retVal = _vOwner.GetMdn().dWv();
			return __retVal;
		}

		/// <summary>
		/// Reads dWz.
		/// </summary>
		public virtual string GetSecureSource()
		{
			string __retVal = _vOwner.GetMdn().dWz();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to b.
		/// </summary>
		public virtual void SetSecureSource(string value)
		{
			try
            {
				_vOwner.GetMdn().b(value);
			}
            catch(EdiException __dummyCatchVar178)
            {
                throw new ClientException(__dummyCatchVar178);
			}
		}

		/// <summary>
		/// Returns dim's int.
		/// </summary>
		public virtual int GetSecureSize()
		{
			int __retVal = _vOwner.GetMdn().dim();
			return __retVal;
		}

		/// <summary>
		/// Passes the size to nV unchecked.
		/// </summary>
		public virtual void SetSecureSize(int value)
		{
			try
            {
				_vOwner.GetMdn().nV(value);
			}
            catch(EdiException __dummyCatchVar179)
            {
                throw new ClientException(__dummyCatchVar179);
			}
		}

		/// <summary>
		/// Reads did.
		/// </summary>
		public virtual string GetSecureNumber()
		{
			string __retVal = _vOwner.GetMdn().did();
			return __retVal;
		}

		/// <summary>
		/// Reads Uw. The setter below writes through su, which the constructor called with 0.
		/// </summary>
		public virtual int GetValidationMode()
		{
			int __retVal = _vOwner.Uw();
			return __retVal;
		}

		/// <summary>
		/// Code 0 is "AUTOMATIC", 1 is "PLATFORM" and 2 is "INTERNAL". Any other code, for example
		/// 3, becomes a ClientException.
		/// </summary>
		public virtual string GetValidationModeName()
		{
			int valueInt;
			string str;
            try
            {
				valueInt = this.GetValidationMode(); 
                switch (valueInt)
                {
	                case 0: 
    	            	str = "AUTOMATIC";
						break;
	                case 1: 
    	            	str = "PLATFORM";
						break;
	                case 2: 
    	            	str = "INTERNAL";
						break;
					default:
                	    throw new EdiException(new StringBuilder("The Enum value '").Append(valueInt).Append("' is invalid.").ToString());                    
				}
			}
            catch(EdiException __dummyCatchVar180)
            {
                throw new ClientException(__dummyCatchVar180);
			}
			return str;
		}

		/// <summary>
		/// Accepts any int and passes it to su, the same call the constructor makes.
		/// </summary>
		public virtual void SetValidationMode(int value)
		{
			try
            {
				_vOwner.su(value);
			}
            catch(EdiException __dummyCatchVar181)
            {
                throw new ClientException(__dummyCatchVar181);
			}
		}

		/// <summary>
		/// For example "platform" upper-cases to "PLATFORM" and sets 1. Null or an unknown name
		/// throws first.
		/// </summary>
		public virtual void SetValidationMode(string value)
		{
            try
            {
                bool isValueNull = value == null;
                if (isValueNull)
                    throw new EdiException("The Enum string value can't be null.");
                string valType = value.ToUpper();
                switch (valType)
                {
                    case "AUTOMATIC":
                        this.SetValidationMode(0);
                        break;
                    case "PLATFORM":
                        this.SetValidationMode(1);
                        break;
                    case "INTERNAL":
                        this.SetValidationMode(2);
                        break;
                    default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ___dummyCatchVar182) {
                throw new ClientException(___dummyCatchVar182);
            }
		}

		/// <summary>
		/// The Primary accessors call UM() again on every access and use the same KeyMaterial-style
		/// member names as the other groups, without testing for null. Check this first.
		/// </summary>
		public virtual bool IsPrimaryMissing()
		{
            try
            {
				return _vOwner.UM() == null;
			}
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Reads dWW on UM()'s result.
		/// </summary>
		public virtual string GetPrimaryName()
		{
			string __retVal = _vOwner.UM().dWW();
			return __retVal;
		}

		/// <summary>
		/// Returns ddu's array without cloning.
		/// </summary>
		public virtual byte[] GetPrimaryData()
		{
			byte[] __retVal = _vOwner.UM().ddu();
			return __retVal;
		}

		/// <summary>
		/// Clones before K, and null stays null.
		/// </summary>
		public virtual void SetPrimaryData(byte[] value)
		{
			try
            {
				_vOwner.UM().K(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar183)
            {
                throw new ClientException(__dummyCatchVar183);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before K.
		/// </summary>
		public virtual void SetPrimaryDataRange(byte[] bytes, int offset, int len)
		{
			try
            {
				_vOwner.UM().K(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar185)
            {
                throw new ClientException(__dummyCatchVar185);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ, then writes through K.
		/// </summary>
		public virtual void SetPrimaryData(string value)
		{
			try
            {
				_vOwner.UM().K(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar184)
            {
                throw new ClientException(__dummyCatchVar184);
			}
		}

		/// <summary>
		/// Reads dWi.
		/// </summary>
		public virtual string GetPrimaryType()
		{
			string __retVal = _vOwner.UM().dWi();
			return __retVal;
		}

		/// <summary>
		/// Reads dWm.
		/// </summary>
		public virtual string GetPrimaryMime()
		{
			string __retVal = _vOwner.UM().dWm();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to y.
		/// </summary>
		public virtual void SetPrimaryMime(string value)
		{
			try
            {
				_vOwner.UM().y(value);
			}
            catch(EdiException __dummyCatchVar186)
            {
                throw new ClientException(__dummyCatchVar186);
			}
		}

		/// <summary>
		/// Reads dih.
		/// </summary>
		public virtual string GetPrimaryCharset()
		{
			string __retVal = _vOwner.UM().dih();
			return __retVal;
		}

		/// <summary>
		/// Reads dik.
		/// </summary>
		public virtual string GetPrimaryEncoding()
		{
			string __retVal = _vOwner.UM().dik();
			return __retVal;
		}

		/// <summary>
		/// Reads diR.
		/// </summary>
		public virtual string GetPrimaryDisposition()
		{
			string __retVal = _vOwner.UM().diR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWR.
		/// </summary>
		public virtual string GetPrimaryLabel()
		{
			string __retVal = _vOwner.UM().dWR();
			return __retVal;
		}

		/// <summary>
		/// Reads dWB.
		/// </summary>
		public virtual string GetPrimaryTitle()
		{
			string __retVal = _vOwner.UM().dWB();
			return __retVal;
		}

		/// <summary>
		/// Returns dWS's bool.
		/// </summary>
		public virtual bool IsPrimaryFlag()
		{
			bool __retVal = _vOwner.UM().dWS();
			return __retVal;
		}

		/// <summary>
		/// Reads dWl.
		/// </summary>
		public virtual string GetPrimaryUrl()
		{
			string __retVal = _vOwner.UM().dWl();
			return __retVal;
		}

		/// <summary>
		/// Reads dWN.
		/// </summary>
		public virtual string GetPrimaryLocation()
		{
			string __retVal = _vOwner.UM().dWN();
			return __retVal;
		}

		/// <summary>
		/// Reads dWx.
		/// </summary>
		public virtual string GetPrimaryRef()
		{
			string __retVal = _vOwner.UM().dWx();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to j.
		/// </summary>
		public virtual void SetPrimaryRef(string value)
		{
			try
            {
				_vOwner.UM().j(value);
			}
            catch(EdiException __dummyCatchVar187)
            {
                throw new ClientException(__dummyCatchVar187);
			}
		}

		/// <summary>
		/// Returns dWY's int.
		/// </summary>
		public virtual int GetPrimaryIndex()
		{
			int __retVal = _vOwner.UM().dWY();
			return __retVal;
		}

		/// <summary>
		/// Reads dWa on UM()'s result. It is unrelated to the attachment-level GetPrimaryAddress
		/// that GetPartStream calls.
		/// </summary>
		public virtual string GetPrimaryAddress()
		{
			string __retVal = _vOwner.UM().dWa();
			return __retVal;
		}

		/// <summary>
		/// Reads dWF.
		/// </summary>
		public virtual string GetPrimaryHash()
		{
			string __retVal = _vOwner.UM().dWF();
			return __retVal;
		}

		/// <summary>
		/// Returns ddS's array without cloning.
		/// </summary>
		public virtual byte[] GetPrimaryBytes()
		{
			byte[] __retVal = _vOwner.UM().ddS();
			return __retVal;
		}

		/// <summary>
		/// Clones before H, and null stays null.
		/// </summary>
		public virtual void SetPrimaryBytes(byte[] value)
		{
			try
            {
				_vOwner.UM().H(value == null ? null : (byte[]) value.Clone());
			}
            catch(EdiException __dummyCatchVar188)
            {
                throw new ClientException(__dummyCatchVar188);
			}
		}

		/// <summary>
		/// Passes the range through ByteConverter.BQ before H.
		/// </summary>
		public virtual void SetPrimaryBytesRange(byte[] bytes, int offset, int len)
		{
			try
            {
				_vOwner.UM().H(ByteConverter.BQ(bytes, offset, len));
			}
            catch(EdiException __dummyCatchVar190)
            {
                throw new ClientException(__dummyCatchVar190);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ, then writes through H.
		/// </summary>
		public virtual void SetPrimaryBytes(string value)
		{
			try
            {
				_vOwner.UM().H(ByteConverter.sQ(value));
			}
            catch(EdiException __dummyCatchVar189)
            {
                throw new ClientException(__dummyCatchVar189);
			}
		}

		/// <summary>
		/// Reads ddB.
		/// </summary>
		public virtual string GetPrimaryText()
		{
			string __retVal = _vOwner.UM().ddB();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to X.
		/// </summary>
		public virtual void SetPrimaryText(string value)
		{
			try
            {
				_vOwner.UM().X(value);
			}
            catch(EdiException __dummyCatchVar191)
            {
                throw new ClientException(__dummyCatchVar191);
			}
		}

		/// <summary>
		/// Returns the raw kind code.
		/// </summary>
		public virtual int GetPrimaryKind()
		{
			int __retVal = _vOwner.UM().ddN();
			return __retVal;
		}

		/// <summary>
		/// Same kind table: for example 20 gives "SECURITY_KEY", and 100 is rejected.
		/// </summary>
		public virtual string GetPrimaryKindName()
		{
			int valueInt;
			string str;
            try
            {
				valueInt = this.GetPrimaryKind(); 
                switch (valueInt)
                {
	                case 0: 
    	            	str = "USER";
						break;
	                case 1: 
    	            	str = "MACHINE";
						break;
	                case 2: 
    	            	str = "PFXFILE";
						break;
	                case 3: 
    	            	str = "PFXBLOB";
						break;
	                case 4: 
    	            	str = "JKSFILE";
						break;
	                case 5: 
    	            	str = "JKSBLOB";
						break;
	                case 6: 
    	            	str = "PEMKEY_FILE";
						break;
	                case 7: 
    	            	str = "PEMKEY_BLOB";
						break;
	                case 8: 
    	            	str = "PUBLIC_KEY_FILE";
						break;
	                case 9: 
    	            	str = "PUBLIC_KEY_BLOB";
						break;
	                case 10: 
    	            	str = "SSHPUBLIC_KEY_BLOB";
						break;
	                case 11: 
    	            	str = "P7BFILE";
						break;
	                case 12: 
    	            	str = "P7BBLOB";
						break;
	                case 13: 
    	            	str = "SSHPUBLIC_KEY_FILE";
						break;
	                case 14: 
    	            	str = "PPKFILE";
						break;
	                case 15: 
    	            	str = "PPKBLOB";
						break;
	                case 16: 
    	            	str = "XMLFILE";
						break;
	                case 17: 
    	            	str = "XMLBLOB";
						break;
	                case 18: 
    	            	str = "JWKFILE";
						break;
	                case 19: 
    	            	str = "JWKBLOB";
						break;
	                case 20: 
    	            	str = "SECURITY_KEY";
						break;
	                case 21: 
    	            	str = "BCFKSFILE";
						break;
	                case 22: 
    	            	str = "BCFKSBLOB";
						break;
	                case 23: 
    	            	str = "PKCS11";
						break;
	                case 99: 
    	            	str = "AUTO";
						break;
					default:
                	    throw new EdiException(new StringBuilder("The Enum value '").Append(valueInt).Append("' is invalid.").ToString());                    
				}
			}
            catch(EdiException __dummyCatchVar192)
            {
                throw new ClientException(__dummyCatchVar192);
			}
			return str;
		}

		/// <summary>
		/// Accepts any int and passes it to n.
		/// </summary>
		public virtual void SetPrimaryKind(int value)
		{
			try
            {
				_vOwner.UM().n(value);
			}
            catch(EdiException __dummyCatchVar193)
            {
                throw new ClientException(__dummyCatchVar193);
			}
		}

		/// <summary>
		/// For example "jwkblob" upper-cases to "JWKBLOB" and sets 19.
		/// </summary>
		public virtual void SetPrimaryKind(string value)
		{
            try
            {
                bool isValueNull = value == null;
                if (isValueNull)
                    throw new EdiException("The Enum string value can't be null.");
                string valType = value.ToUpper();
                switch (valType)
                {
                    case "USER":
                        this.SetPrimaryKind(0);
                        break;
                    case "MACHINE":
                        this.SetPrimaryKind(1);
                        break;
                    case "PFXFILE":
                        this.SetPrimaryKind(2);
                        break;
                    case "PFXBLOB":
                        this.SetPrimaryKind(3);
                        break;
                    case "JKSFILE":
                        this.SetPrimaryKind(4);
                        break;
                    case "JKSBLOB":
                        this.SetPrimaryKind(5);
                        break;
                    case "PEMKEY_FILE":
                        this.SetPrimaryKind(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.SetPrimaryKind(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.SetPrimaryKind(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.SetPrimaryKind(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.SetPrimaryKind(10);
                        break;
                    case "P7BFILE":
                        this.SetPrimaryKind(11);
                        break;
                    case "P7BBLOB":
                        this.SetPrimaryKind(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SetPrimaryKind(13);
                        break;
                    case "PPKFILE":
                        this.SetPrimaryKind(14);
                        break;
                    case "PPKBLOB":
                        this.SetPrimaryKind(15);
                        break;
                    case "XMLFILE":
                        this.SetPrimaryKind(16);
                        break;
                    case "XMLBLOB":
                        this.SetPrimaryKind(17);
                        break;
                    case "JWKFILE":
                        this.SetPrimaryKind(18);
                        break;
                    case "JWKBLOB":
                        this.SetPrimaryKind(19);
                        break;
                    case "SECURITY_KEY":
                        this.SetPrimaryKind(20);
                        break;
                    case "BCFKSFILE":
                        this.SetPrimaryKind(21);
                        break;
                    case "BCFKSBLOB":
                        this.SetPrimaryKind(22);
                        break;
                    case "PKCS11":
                        this.SetPrimaryKind(23);
                        break;
                    case "AUTO":
                        this.SetPrimaryKind(99);
                        break;
                    default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ___dummyCatchVar194) {
                throw new ClientException(___dummyCatchVar194);
            }
		}

		/// <summary>
		/// Reads dWh.
		/// </summary>
		public virtual string GetPrimaryOwner()
		{
			string __retVal = _vOwner.UM().dWh();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to U.
		/// </summary>
		public virtual void SetPrimaryOwner(string value)
		{
			try
            {
				_vOwner.UM().U(value);
			}
            catch(EdiException __dummyCatchVar195)
            {
                throw new ClientException(__dummyCatchVar195);
			}
		}

		/// <summary>
		/// Reads dda.
		/// </summary>
		public virtual string GetPrimaryAlias()
		{
			string __retVal = _vOwner.UM().dda();
			return __retVal;
		}

		/// <summary>
		/// Reads dWo.
		/// </summary>
		public virtual string GetPrimarySecret()
		{
			string __retVal = _vOwner.UM().dWo();
			return __retVal;
		}

		/// <summary>
		/// Reads dWp.
		/// </summary>
		public virtual string GetPrimaryTag()
		{
			string __retVal = _vOwner.UM().dWp();
			return __retVal;
		}

		/// <summary>
		/// Reads dWv.
		/// </summary>
		public virtual string GetPrimaryNote()
		{
			string __retVal = _vOwner.UM().dWv();
			return __retVal;
		}

		/// <summary>
		/// Reads dWz.
		/// </summary>
		public virtual string GetPrimarySource()
		{
			string __retVal = _vOwner.UM().dWz();
			return __retVal;
		}

		/// <summary>
		/// Forwards the value to b.
		/// </summary>
		public virtual void SetPrimarySource(string value)
		{
			try
            {
				_vOwner.UM().b(value);
			}
            catch(EdiException __dummyCatchVar196)
            {
                throw new ClientException(__dummyCatchVar196);
			}
		}

		/// <summary>
		/// Returns dim's int.
		/// </summary>
		public virtual int GetPrimarySize()
		{
			int __retVal = _vOwner.UM().dim();
			return __retVal;
		}

		/// <summary>
		/// Passes the size to nV unchecked.
		/// </summary>
		public virtual void SetPrimarySize(int value)
		{
			try
            {
				_vOwner.UM().nV(value);
			}
            catch(EdiException __dummyCatchVar197)
            {
                throw new ClientException(__dummyCatchVar197);
			}
		}

		/// <summary>
		/// Reads did.
		/// </summary>
		public virtual string GetPrimaryNumber()
		{
			string __retVal = _vOwner.UM().did();
			return __retVal;
		}

		/// <summary>
		/// The receiver's own GetEncryptionCerts returns this int. The Content accessors index a
		/// different member of that name, reached through As2Sender2.
		/// </summary>
		public virtual int GetEncryptionMode()
		{
			int __retVal = _vOwner.GetEncryptionCerts();
			return __retVal;
		}

		/// <summary>
		/// Code 0 is "AUTOMATIC", 1 "IMPLICIT", 2 "EXPLICIT" and 3 "NONE". Other codes, such as 4,
		/// become a ClientException.
		/// </summary>
		public virtual string GetEncryptionModeName()
		{
			int valueInt;
			string str;
            try
            {
				valueInt = this.GetEncryptionMode(); 
                switch (valueInt)
                {
	                case 0: 
    	            	str = "AUTOMATIC";
						break;
	                case 1: 
    	            	str = "IMPLICIT";
						break;
	                case 2: 
    	            	str = "EXPLICIT";
						break;
	                case 3: 
    	            	str = "NONE";
						break;
					default:
                	    throw new EdiException(new StringBuilder("The Enum value '").Append(valueInt).Append("' is invalid.").ToString());                    
				}
			}
            catch(EdiException __dummyCatchVar198)
            {
                throw new ClientException(__dummyCatchVar198);
			}
			return str;
		}

		/// <summary>
		/// Passes any int to SetBufferSize, the call the constructor made with 3.
		/// </summary>
		public virtual void SetEncryptionMode(int value)
		{
			try
            {
				_vOwner.SetBufferSize(value);
			}
            catch(EdiException __dummyCatchVar199)
            {
                throw new ClientException(__dummyCatchVar199);
			}
		}

		/// <summary>
		/// For example "explicit" upper-cases to "EXPLICIT" and sets 2. Null or an unknown name
		/// throws first.
		/// </summary>
		public virtual void SetEncryptionMode(string value)
		{
            try
            {
                bool isValueNull = value == null;
                if (isValueNull)
                    throw new EdiException("The Enum string value can't be null.");
                string valType = value.ToUpper();
                switch (valType)
                {
                    case "AUTOMATIC":
                        this.SetEncryptionMode(0);
                        break;
                    case "IMPLICIT":
                        this.SetEncryptionMode(1);
                        break;
                    case "EXPLICIT":
                        this.SetEncryptionMode(2);
                        break;
                    case "NONE":
                        this.SetEncryptionMode(3);
                        break;
                    default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ___dummyCatchVar200) {
                throw new ClientException(___dummyCatchVar200);
            }
		}

		/// <summary>
		/// Returns the receiver's subject, which the constructor set to an empty string.
		/// </summary>
		public virtual string GetLabel()
		{
			string __retVal = _vOwner.GetSubject();
			return __retVal;
		}

		/// <summary>
		/// Writes through the same SetSubject call the constructor made.
		/// </summary>
		public virtual void SetLabel(string value)
		{
			try
            {
				_vOwner.SetSubject(value);
			}
            catch(EdiException __dummyCatchVar201)
            {
                throw new ClientException(__dummyCatchVar201);
			}
		}

		/// <summary>
		/// Reads the int-returning GetMdnTo on the receiver's own type, not the string form
		/// GetSenderAddress reads.
		/// </summary>
		public virtual int GetRetryCount()
		{
			int __retVal = _vOwner.GetMdnTo();
			return __retVal;
		}

		/// <summary>
		/// Replaces the 60 the constructor set, with no range check here.
		/// </summary>
		public virtual void SetTimeoutSeconds(int value)
		{
			try
            {
				_vOwner.SetTimeout(value);
			}
            catch(EdiException __dummyCatchVar202)
            {
                throw new ClientException(__dummyCatchVar202);
			}
		}

		/// <summary>
		/// Returns GetAsyncMdnInfoDir from the receiver.
		/// </summary>
		public virtual string GetNote()
		{
			string __retVal = _vOwner.GetAsyncMdnInfoDir();
			return __retVal;
		}

		/// <summary>
		/// Writes through SetAuthentication, which the constructor called with an empty string.
		/// </summary>
		public virtual void SetNote(string value)
		{
			try
            {
				_vOwner.SetAuthentication(value);
			}
            catch(EdiException __dummyCatchVar203)
            {
                throw new ClientException(__dummyCatchVar203);
			}
		}

		public virtual void ClearMessageId()
		{
			try
            {
				_vOwner.GetEncryptionAlgorithm();
			}
            catch(EdiException __dummyCatchVar217)
            {
                throw new ClientException(__dummyCatchVar217);
			}
		}

		/// <summary>
		/// Forwards the value to SetUserName, converting EdiException.
		/// </summary>
		public virtual void SetMarker(string value)
		{
			try
            {
				_vOwner.SetUserName(value);
			}
            catch(EdiException __dummyCatchVar218)
            {
                throw new ClientException(__dummyCatchVar218);
			}
		}

		/// <summary>
		/// Unlike most getters this one is wrapped, so an EdiException from ddB(folder) comes back
		/// as a ClientException.
		/// </summary>
		public virtual string GetTextFor(string folder)
		{
            try
            {
				return _vOwner.ddB(folder);
			}
            catch(EdiException _e)
            {
                throw new ClientException(_e);
            }
		}

		/// <summary>
		/// Forwards the value to SetAccount.
		/// </summary>
		public virtual void SetFilter(string value)
		{
			try
            {
				_vOwner.SetAccount(value);
			}
            catch(EdiException __dummyCatchVar219)
            {
                throw new ClientException(__dummyCatchVar219);
			}
		}

		public virtual void SetPrefix(string value)
		{
			try
            {
				_vOwner.GetRemoteSize(value);
			}
            catch(EdiException __dummyCatchVar220)
            {
                throw new ClientException(__dummyCatchVar220);
			}
		}

		public virtual void SetSuffix(string value)
		{
			try
            {
				_vOwner.GetRemoteInfo(value);
			}
            catch(EdiException __dummyCatchVar221)
            {
                throw new ClientException(__dummyCatchVar221);
			}
		}

		/// <summary>
		/// The single-argument methods from here on keep nothing in the wrapper. Each passes its
		/// value to one receiver call, here ConnectTo, and wraps any EdiException.
		/// </summary>
		public virtual void SetFormat(string value)
		{
			try
            {
				_vOwner.ConnectTo(value);
			}
            catch(EdiException __dummyCatchVar222)
            {
                throw new ClientException(__dummyCatchVar222);
			}
		}

		/// <summary>
		/// Passes the value to LoginTo on the receiver.
		/// </summary>
		public virtual void SetPattern(string value)
		{
			try
            {
				_vOwner.LoginTo(value);
			}
            catch(EdiException __dummyCatchVar223)
            {
                throw new ClientException(__dummyCatchVar223);
			}
		}

		public virtual void ResetSubject()
		{
			try
            {
				_vOwner.GetLogOutputFile();
			}
            catch(EdiException __dummyCatchVar224)
            {
                throw new ClientException(__dummyCatchVar224);
			}
		}

		public virtual void ClearSignature()
		{
			try
            {
				_vOwner.GetLogDirectory();
			}
            catch(EdiException __dummyCatchVar225)
            {
                throw new ClientException(__dummyCatchVar225);
			}
		}

		/// <summary>
		/// Passes the value to ReceiveMdn on the receiver.
		/// </summary>
		public virtual void SetKeyword(string value)
		{
			try
            {
				_vOwner.ReceiveMdn(value);
			}
            catch(EdiException __dummyCatchVar226)
            {
                throw new ClientException(__dummyCatchVar226);
			}
		}

		/// <summary>
		/// Delegates to the receiver's Reset. The wrapper's own fields, including the sink, are not
		/// changed.
		/// </summary>
		public virtual void Reset()
		{
			try
            {
				_vOwner.Reset();
			}
            catch(EdiException __dummyCatchVar227)
            {
                throw new ClientException(__dummyCatchVar227);
			}
		}

		/// <summary>
		/// Passes the value to SendMessage on the receiver.
		/// </summary>
		public virtual void SetLocale(string value)
		{
			try
            {
				_vOwner.SendMessage(value);
			}
            catch(EdiException __dummyCatchVar228)
            {
                throw new ClientException(__dummyCatchVar228);
			}
		}

		/// <summary>
		/// Passes the value to SetMdnOptions2, a separate call from the SetMdnOptions that
		/// SetReceiptProtocol uses.
		/// </summary>
		public virtual void SetScope(string value)
		{
			try
            {
				_vOwner.SetMdnOptions2(value);
			}
            catch(EdiException __dummyCatchVar229)
            {
                throw new ClientException(__dummyCatchVar229);
			}
		}

		/// <summary>
		/// Calls VerifyReceipt on the receiver, wrapping any EdiException.
		/// </summary>
		public virtual void Commit()
		{
			try
            {
				_vOwner.VerifyReceipt();
			}
            catch(EdiException __dummyCatchVar230)
            {
                throw new ClientException(__dummyCatchVar230);
			}
		}

		/// <summary>
		/// Each Notify method passes its arguments unchanged to one EventSink2 member and does
		/// nothing when no sink was given. Nothing is wrapped, so an exception thrown by the sink
		/// reaches whoever called the Notify method.
		/// </summary>
		public virtual void NotifyProgress(string certId, int verifyType, string trustStore)
		{
			bool __sCBEvtSinkNull = _sCBEvtSink == null;
			if (!__sCBEvtSinkNull)
            {
				_sCBEvtSink.m(certId, verifyType, trustStore);
			}
		}

		/// <summary>
		/// m has several overloads on EventSink2. The (string, string, bool, long, string) argument
		/// types select this one.
		/// </summary>
		public virtual void NotifyTransfer(string name, string value, bool isSpecial, long privInfo, string tlsCipherInfo)
		{
			bool __sCBEvtSinkNull = _sCBEvtSink == null;
			if (!__sCBEvtSinkNull)
            {
				_sCBEvtSink.m(name, value, isSpecial, privInfo, tlsCipherInfo);
			}
		}

		/// <summary>
		/// Forwards id to A when a sink exists.
		/// </summary>
		public virtual void NotifyStage(int id)
		{
			bool __sCBEvtSinkNull = _sCBEvtSink == null;
			if (!__sCBEvtSinkNull)
            {
				_sCBEvtSink.A(id);
			}
		}

		/// <summary>
		/// Forwards the id and value to X on the sink.
		/// </summary>
		public virtual void NotifyPart(int id, string value)
		{
			bool __sCBEvtSinkNull = _sCBEvtSink == null;
			if (!__sCBEvtSinkNull)
            {
				_sCBEvtSink.X(id, value);
			}
		}

		/// <summary>
		/// value is passed without cloning, so the sink sees the caller's array itself.
		/// </summary>
		public virtual void NotifyBytes(string name, byte[] value)
		{
			bool __sCBEvtSinkNull = _sCBEvtSink == null;
			if (!__sCBEvtSinkNull)
            {
				_sCBEvtSink.l(name, value);
			}
		}

		/// <summary>
		/// Forwards port and nextProtocol to h; the port is not range-checked here.
		/// </summary>
		public virtual void NotifyField(int port, string nextProtocol)
		{
			bool __sCBEvtSinkNull = _sCBEvtSink == null;
			if (!__sCBEvtSinkNull)
            {
				_sCBEvtSink.h(port, nextProtocol);
			}
		}

		/// <summary>
		/// outIsCompressed is an array reference, so any element the sink writes is visible to the
		/// caller after return. With no sink, the array is left as it was.
		/// </summary>
		public virtual void NotifyResult(byte[] reqEncCert, string sigCert, string sigCertPass, string digestAlg, bool[] outIsCompressed)
		{
			bool __sCBEvtSinkNull = _sCBEvtSink == null;
			if (!__sCBEvtSinkNull)
            {
				_sCBEvtSink.d(reqEncCert, sigCert, sigCertPass, digestAlg, outIsCompressed);
			}
		}

		/// <summary>
		/// Forwards previewData to T when a sink exists.
		/// </summary>
		public virtual void NotifyCancel(string previewData)
		{
			bool __sCBEvtSinkNull = _sCBEvtSink == null;
			if (!__sCBEvtSinkNull)
            {
				_sCBEvtSink.T(previewData);
			}
		}

		/// <summary>
		/// Forwards id to o when a sink exists.
		/// </summary>
		public virtual void NotifyCount(int id)
		{
			bool __sCBEvtSinkNull = _sCBEvtSink == null;
			if (!__sCBEvtSinkNull)
            {
				_sCBEvtSink.o(id);
			}
		}

		/// <summary>
		/// The (int, long, int, byte[]) signature picks this use of m. body is passed without
		/// cloning.
		/// </summary>
		public virtual void NotifyRange(int relatedMsgId, long number, int type, byte[] body)
		{
			bool __sCBEvtSinkNull = _sCBEvtSink == null;
			if (!__sCBEvtSinkNull)
            {
				_sCBEvtSink.m(relatedMsgId, number, type, body);
			}
		}

	}
}
