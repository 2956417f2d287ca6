/*
 * Wraps one SenderEngine behind a flat get/set API covering headers, entries, connection and proxy
 * settings, attachments, message fields, a trading partner, the payload, certificate, key and
 * encoding material, and logging. The three constructors chain down to one that builds the engine,
 * hands it this object and an owner, and seeds its starting values; after that, every member
 * except the event forwarders reads or writes through that single engine field. Setters and adders
 * catch EdiException and rethrow it as ClientException, while plain getters let engine exceptions
 * through unchanged. Enum-like settings are exposed both as raw int codes and as upper-case names,
 * converted by matching switch tables. The On...Event methods pass their arguments to the optional
 * event sink, and Dispose releases the engine.
 */
namespace Archiving
{

	using System;
	using System.IO;

	/// <summary>
	/// The object owns its engine from construction until Dispose. After Dispose, any member that
	/// goes through the engine dereferences a null field and throws NullReferenceException, which
	/// no catch here converts.
	/// </summary>
	internal class GisbSender : ComponentBase3, ISecureClient, IDisposable
	{
		/// <summary>
		/// Without an event sink every On...Event call is dropped. This constructor chains through
		/// the one-argument constructor to the three-argument one.
		/// </summary>
		public GisbSender() : this((IGisbEventSink)null)
		{
		}

		/// <summary>
		/// Keeps the given sink and passes a null owner, which the three-argument constructor
		/// replaces with this instance.
		/// </summary>
		public GisbSender(IGisbEventSink sink) : this(sink, (object)null)
		{

		}

		/// <summary>
		/// The one engine that every accessor delegates to. It is null before the constructor
		/// assigns it, null if the SenderEngine constructor throws EdiException, and null again
		/// after Dispose.
		/// </summary>
		private SenderEngine engine = null;

		/// <summary>
		/// Optional receiver for forwarded events. When it is null, the On...Event methods do
		/// nothing.
		/// </summary>
		private IGisbEventSink eventSink = null;

		/// <summary>
		/// Builds the engine, then seeds it through the same engine calls the public setters use,
		/// so the seeded values are what the matching getters start from.
		/// </summary>
		public GisbSender(IGisbEventSink sink, object owner)
		{
			// Assigned outside the try block, so the sink is kept even if engine creation or
			// seeding fails.
			eventSink = sink;
			// An EdiException from any call in this block ends it silently. The remaining seeding
			// calls are skipped, and the object is returned with engine either null or only partly
			// seeded.
			try
			{
				// When no owner is supplied, this sender becomes its own owner. For example, new
				// GisbSender(sink) reaches this line with owner null and passes (this, this).
				engine = new SenderEngine(this, owner == null ? this : owner);
				// G, f and O are the calls SetLocalHost, SetLocalPort and SetSecure delegate to.
				// Local host and port therefore start empty and secure mode starts off.
				engine.G("");
				engine.f("");
				engine.O(false);
				// L is the call SetMessageId makes, so the message id is seeded with "1.6".
				engine.L("1.6");
				// D is the call SetMessageSender makes, so the sender starts empty.
				engine.D("");
				// Z is the call behind SetPayloadBytes, SetPayloadBytesRange and SetPayloadText.
				// The payload therefore starts as a zero-length array rather than null.
				engine.Z(new byte[0]);
				// X is the engine call SetPayloadCharset makes, and the constructor seeds it with
				// the receipt-options string shown.
				engine.X("signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5");
				// c is the call SetPayloadType makes, so the payload type starts empty.
				engine.c("");
				// H is the call SetPayloadName makes, so the payload name starts as this fixed
				// receipt name.
				engine.H("gisb-acknowledgement-receipt");
				// t with a byte array is the call behind all three payload-signature setters, so
				// the signature starts as a zero-length array.
				engine.t(new byte[0]);
				// U is the call SetPayloadCompressed makes, so compression starts off.
				engine.U(false);
				// su is the call SetEncodingCode makes. Code 0 is the one GetEncodingType names
				// "AUTOMATIC".
				engine.su(0);
				// y is the call SetLogFile makes, so the log file starts empty.
				engine.y("");
				// ddE is the call SetLogLevel makes, which gives a starting level of 60.
				engine.ddE(60);
				// jS is the call SetLogName makes, so the log name starts empty.
				engine.jS("");
				// Oc is the call SetLogTag makes, seeding the tag with a fixed descriptive string.
				engine.Oc("IPWorks EDI GISBSender Component - www.nsoftware.com");
			}
			catch(EdiException)
			{
			}
		}

		/// <summary>
		/// Releases the engine at most once. The null check turns a second Dispose into a no-op,
		/// and clearing the field makes later engine-backed calls fail instead of reaching a
		/// disposed engine. eventSink is left as it was.
		/// </summary>
		public void Dispose()
		{
			bool flag = engine == null;
			if (!flag)
			{
				engine.Dispose();
				engine = null;
			}
		}

		/// <summary>
		/// Header accessors index the collection from engine.RO() and cast the element to
		/// AttributeItem. The getters have no try block, so an EdiException reaches the caller
		/// unwrapped, while the header setters convert it to ClientException.
		/// </summary>
		public virtual string GetHeaderName(int index)
		{
			// If the element at index is not an AttributeItem, the cast throws
			// InvalidCastException, which no catch here handles.
			return ((AttributeItem)engine.RO()[index]).P();
		}

		/// <summary>
		/// Same index-and-cast path as GetHeaderName, but returns the element's s result.
		/// </summary>
		public virtual string GetHeaderValue(int index)
		{
			return ((AttributeItem)engine.RO()[index]).s();
		}

		/// <summary>
		/// Reads the element's A result; SetHeaderDescription writes through r on the same element.
		/// </summary>
		public virtual string GetHeaderDescription(int index)
		{
			return ((AttributeItem)engine.RO()[index]).A();
		}

		/// <summary>
		/// The new value goes to the U call of the element at index. This method does no bounds
		/// check of its own.
		/// </summary>
		public virtual void SetHeaderValue(int index,string value)
		{
			try
			{
				((AttributeItem)engine.RO()[index]).U(value);
			}
			catch(EdiException e)
			{
				// The original EdiException is passed to the ClientException constructor, so it is
				// available to whoever catches the wrapper.
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Reads the element's G result; no setter for it exists in this class.
		/// </summary>
		public virtual string GetHeaderExtra(int index)
		{
			return ((AttributeItem)engine.RO()[index]).G();
		}

		/// <summary>
		/// Returns the element's O result as a bool; the flag can only be read here.
		/// </summary>
		public virtual bool IsHeaderFlagged(int index)
		{
			return ((AttributeItem)engine.RO()[index]).O();
		}

		/// <summary>
		/// Reads the element's n result through the same index-and-cast path.
		/// </summary>
		public virtual string GetHeaderParameter(int index)
		{
			return ((AttributeItem)engine.RO()[index]).n();
		}

		/// <summary>
		/// Same pattern as SetHeaderValue, but it writes through the element's r call.
		/// </summary>
		public virtual void SetHeaderDescription(int index,string value)
		{
			try
			{
				((AttributeItem)engine.RO()[index]).r(value);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Entry accessors mirror the header ones but index engine.IC() and cast to EntryItem.
		/// Entry and header indexes therefore count positions in collections reached through
		/// different engine calls.
		/// </summary>
		public virtual string GetEntryKey(int index)
		{
			return ((EntryItem)engine.IC()[index]).G();
		}

		/// <summary>
		/// Writes the key through the element's e call; an EdiException becomes ClientException.
		/// </summary>
		public virtual void SetEntryKey(int index,string value)
		{
			try
			{
				((EntryItem)engine.IC()[index]).e(value);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Reads the value through r; SetEntryValue writes through n on the same element.
		/// </summary>
		public virtual string GetEntryValue(int index)
		{
			return ((EntryItem)engine.IC()[index]).r();
		}

		public virtual void SetEntryValue(int index,string value)
		{
			try
			{
				((EntryItem)engine.IC()[index]).n(value);
			}
			catch(EdiException e)
			{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Connection settings: each getter reads straight from the engine, and each setter
		/// forwards to the same call the constructor used to seed it.
		/// </summary>
		public virtual string GetLocalHost()
		{
			return engine.K();
		}

		public virtual void SetLocalHost(string value)
		{
			try
			{
				engine.G(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// GetLocalPort returns a string, matching the string argument SetLocalPort takes.
		/// </summary>
		public virtual string GetLocalPort()
		{
			return engine.D();
		}

		public virtual void SetLocalPort(string value)
		{
			try
			{
				engine.f(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads through engine.j() with no arguments. The one-argument j is used elsewhere in this
		/// class to add attachments.
		/// </summary>
		public virtual bool IsSecure()
		{
			return engine.j();
		}

		/// <summary>
		/// Forwards to O, the call the constructor seeded with false.
		/// </summary>
		public virtual void SetSecure(bool value)
		{
			try
			{
				engine.O(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes a fresh ResetRequest to the engine's wR call. Which settings change is decided
		/// inside the engine, not here.
		/// </summary>
		public virtual void ResetSettings()
		{
			try
			{
				engine.wR(new ResetRequest());
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Proxy settings live on the object from engine.Uy(). The other proxy members dereference
		/// Uy() directly and throw NullReferenceException when it is null, so callers should test
		/// this first.
		/// </summary>
		public virtual bool HasNoProxy()
		{
			try
			{
				return engine.Uy() == null;
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// No try block and no null check: a null proxy object gives NullReferenceException, and an
		/// engine error stays an EdiException.
		/// </summary>
		public virtual bool IsProxyEnabled()
		{
			return engine.Uy().M();
		}

		/// <summary>
		/// Writes the flag through the proxy object's D call.
		/// </summary>
		public virtual void SetProxyEnabled(bool value)
		{
			try
			{
				engine.Uy().D(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Raw code accessor; GetFirewallType turns this value into a name.
		/// </summary>
		public virtual int GetFirewallTypeCode()
		{
			return engine.Uy().K();
		}

		/// <summary>
		/// Maps codes 0 to 3 and 10 to names; codes 4 to 9 and any other value reach the default
		/// branch. For example, a stored 10 returns "SOCKS4A", while a stored 4 throws EdiException
		/// "The Enum value '4' is invalid.", which the catch rethrows as ClientException.
		/// </summary>
		public virtual string GetFirewallType()
		{
			try
			{
				int code = GetFirewallTypeCode();
				switch (code)
				{
				case 0:
					return "NONE";
				case 1:
					return "TUNNEL";
				case 2:
					return "SOCKS4";
				case 3:
					return "SOCKS5";
				case 10:
					return "SOCKS4A";
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// No range check is done here, so any int, including codes GetFirewallType cannot name, is
		/// passed to the engine unchanged.
		/// </summary>
		public virtual void SetFirewallTypeCode(int code)
		{
			try
			{
				engine.Uy().K(code);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Inverse of GetFirewallType. Matching uses text.ToUpper(), so "socks5" and "Socks5" both
		/// become code 3, and null or an unknown name raises EdiException here, which the catch
		/// converts.
		/// </summary>
		public virtual void SetFirewallType(string text)
		{
			try
			{
				// Checked first because ToUpper on null would throw NullReferenceException, which
				// the EdiException catch would not convert.
				if (text == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (text.ToUpper())
				{
				case "NONE":
					// Goes through SetFirewallTypeCode, so a named set writes the engine by the
					// same path as a direct code set.
					SetFirewallTypeCode(0);
					break;
				case "TUNNEL":
					SetFirewallTypeCode(1);
					break;
				case "SOCKS4":
					SetFirewallTypeCode(2);
					break;
				case "SOCKS5":
					SetFirewallTypeCode(3);
					break;
				case "SOCKS4A":
					SetFirewallTypeCode(10);
					break;
				default:
					throw new EdiException("The Enum string value '" + text + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The host, user, port and password members all work on engine.Uy() with no null check on
		/// the proxy object. The setters wrap EdiException; the getters do not.
		/// </summary>
		public virtual string GetFirewallHost()
		{
			return engine.Uy().f();
		}

		/// <summary>
		/// Writes the host through the proxy object's n call.
		/// </summary>
		public virtual void SetFirewallHost(string value)
		{
			try
			{
				engine.Uy().n(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetFirewallUser()
		{
			return engine.Uy().L();
		}

		/// <summary>
		/// Writes the user through the proxy object's G call.
		/// </summary>
		public virtual void SetFirewallUser(string value)
		{
			try
			{
				engine.Uy().G(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the port as an int; its setter is SetFirewallPort.
		/// </summary>
		public virtual int GetFirewallPortCode()
		{
			return engine.Uy().t();
		}

		public virtual void SetFirewallPort(int value)
		{
			try
			{
				engine.Uy().c(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetFirewallPassword()
		{
			return engine.Uy().b();
		}

		/// <summary>
		/// The password string is handed over as given and read back unchanged by
		/// GetFirewallPassword's call to b.
		/// </summary>
		public virtual void SetFirewallPassword(string value)
		{
			try
			{
				engine.Uy().I(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Attachment adders hand a new Attachment to engine.j. This one uses the parameterless
		/// Attachment constructor.
		/// </summary>
		public virtual void AddDefaultAttachment()
		{
			try
			{
				engine.j(new Attachment());
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the caller's array before building the Attachment, so later writes to data by the
		/// caller do not reach the stored copy. A null array is passed on as null instead of being
		/// cloned.
		/// </summary>
		public virtual void AddAttachment(byte[] data,string name)
		{
			try
			{
				engine.j(new Attachment(data != null ? (byte[])data.Clone() : null,name));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// This overload takes a source string instead of bytes; nothing is read or copied here.
		/// </summary>
		public virtual void AddAttachment(string source,string name)
		{
			try
			{
				engine.j(new Attachment(source,name));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// True when engine.y() returns null. The attachment getters and setters below call
		/// engine.y() without a check, so call this first.
		/// </summary>
		public virtual bool HasNoAttachment()
		{
			try
			{
				return engine.y() == null;
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the array from dhJ as it comes; no clone is made here on the way out.
		/// </summary>
		public virtual byte[] GetAttachmentData()
		{
			return engine.y().dhJ();
		}

		/// <summary>
		/// Clones before storing, so the stored bytes are independent of the caller's array.
		/// </summary>
		public virtual void SetAttachmentData(byte[] data)
		{
			try
			{
				engine.y().dSQ(data != null ? (byte[])data.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes data, offset and length to ByteConverter.BQ and stores the result through dSQ.
		/// This method does no range check of its own.
		/// </summary>
		public virtual void SetAttachmentDataRange(byte[] data,int offset,int length)
		{
			try
			{
				engine.y().dSQ(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The string goes through ByteConverter.sQ, and the result replaces the attachment data
		/// through the same dSQ call the byte setters use.
		/// </summary>
		public virtual void SetAttachmentText(string text)
		{
			try
			{
				engine.y().dSQ(ByteConverter.sQ(text));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetAttachmentName()
		{
			return engine.y().dhx();
		}

		/// <summary>
		/// Writes through dSE; GetAttachmentName reads back through dhx.
		/// </summary>
		public virtual void SetAttachmentName(string value)
		{
			try
			{
				engine.y().dSE(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetAttachmentType()
		{
			return engine.y().dhY();
		}

		public virtual void SetAttachmentType(string value)
		{
			try
			{
				engine.y().dSu(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Casts the engine's stream object to Stream for the caller; the setter below casts the
		/// other way before storing.
		/// </summary>
		public virtual Stream GetAttachmentStream()
		{
			return (Stream)engine.y().dha();
		}

		public virtual void SetAttachmentStream(Stream stream)
		{
			try
			{
				engine.y().dSx((NativeStream)stream);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encoding is read through dho and written through dSa on the attachment object.
		/// </summary>
		public virtual string GetAttachmentEncoding()
		{
			return engine.y().dho();
		}

		public virtual void SetAttachmentEncoding(string value)
		{
			try
			{
				engine.y().dSa(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// A second stream slot on the attachment, separate from the one GetAttachmentStream reads.
		/// </summary>
		public virtual Stream GetAttachmentSource()
		{
			return (Stream)engine.y().dhF();
		}

		/// <summary>
		/// Stored through dSY, not the dSx call SetAttachmentStream uses.
		/// </summary>
		public virtual void SetAttachmentSource(Stream stream)
		{
			try
			{
				engine.y().dSY((NativeStream)stream);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Message id and sender are engine-level values with no intermediate object, so they need
		/// no null test. Their setters use L and D, the calls that seeded "1.6" and an empty sender
		/// in the constructor.
		/// </summary>
		public virtual string GetMessageId()
		{
			return engine.e();
		}

		public virtual void SetMessageId(string value)
		{
			try
			{
				engine.L(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Subject is read through pY and written through ddv.
		/// </summary>
		public virtual string GetMessageSubject()
		{
			return engine.pY();
		}

		public virtual void SetMessageSubject(string value)
		{
			try
			{
				engine.ddv(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetMessageSender()
		{
			return engine.M();
		}

		public virtual void SetMessageSender(string value)
		{
			try
			{
				engine.D(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The recipient can only be read through this class.
		/// </summary>
		public virtual string GetMessageRecipient()
		{
			return engine.w();
		}

		/// <summary>
		/// Partner adders pass a new AuthorizationEntry to engine.jP. The overloads differ only in
		/// which AuthorizationEntry constructor builds the entry.
		/// </summary>
		public virtual void AddTradingPartner()
		{
			try
			{
				engine.jP(new AuthorizationEntry());
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// code is passed into the entry as given; nothing here checks it against the
		/// PartnerAuthType table.
		/// </summary>
		public virtual void AddTradingPartner(string name,int code)
		{
			try
			{
				engine.jP(new AuthorizationEntry(name,code));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// user and password go into the entry as given; no copy or check is made here.
		/// </summary>
		public virtual void AddTradingPartner(string name,int code,string user,string password)
		{
			try
			{
				engine.jP(new AuthorizationEntry(name,code,user,password));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// True when engine.bP() returns null. Every partner getter and setter below dereferences
		/// bP() directly.
		/// </summary>
		public virtual bool HasNoPartner()
		{
			try
			{
				return engine.bP() == null;
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Raw code read by GetPartnerAuthType.
		/// </summary>
		public virtual int GetPartnerAuthCode()
		{
			return engine.bP().n();
		}

		/// <summary>
		/// Codes 0 to 5 map to BASIC, DIGEST, PROPRIETARY, NONE, NTLM and NEGOTIATE. Anything else,
		/// such as -1 or 6, raises the invalid-value EdiException that becomes ClientException.
		/// </summary>
		public virtual string GetPartnerAuthType()
		{
			try
			{
				int code = GetPartnerAuthCode();
				switch (code)
				{
				case 0:
					return "BASIC";
				case 1:
					return "DIGEST";
				case 2:
					return "PROPRIETARY";
				case 3:
					return "NONE";
				case 4:
					return "NTLM";
				case 5:
					return "NEGOTIATE";
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes the code through the partner object's U call with no range check.
		/// </summary>
		public virtual void SetPartnerAuthCode(int code)
		{
			try
			{
				engine.bP().U(code);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Case-insensitive inverse of GetPartnerAuthType; for example "ntlm" upper-cases to "NTLM"
		/// and is stored as code 4.
		/// </summary>
		public virtual void SetPartnerAuthType(string text)
		{
			try
			{
				if (text == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (text.ToUpper())
				{
				case "BASIC":
					SetPartnerAuthCode(0);
					break;
				case "DIGEST":
					SetPartnerAuthCode(1);
					break;
				case "PROPRIETARY":
					SetPartnerAuthCode(2);
					break;
				case "NONE":
					SetPartnerAuthCode(3);
					break;
				case "NTLM":
					SetPartnerAuthCode(4);
					break;
				case "NEGOTIATE":
					SetPartnerAuthCode(5);
					break;
				default:
					throw new EdiException("The Enum string value '" + text + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Flag read through w and written through q on the partner object.
		/// </summary>
		public virtual bool IsPartnerEnabled()
		{
			return engine.bP().w();
		}

		public virtual void SetPartnerEnabled(bool value)
		{
			try
			{
				engine.bP().q(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPartnerName()
		{
			return engine.bP().X();
		}

		public virtual void SetPartnerName(string value)
		{
			try
			{
				engine.bP().K(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the port as an int; SetPartnerPort writes it through s.
		/// </summary>
		public virtual int GetPartnerPortCode()
		{
			return engine.bP().U();
		}

		public virtual void SetPartnerPort(int value)
		{
			try
			{
				engine.bP().s(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPartnerHost()
		{
			return engine.bP().K();
		}

		public virtual void SetPartnerHost(string value)
		{
			try
			{
				engine.bP().H(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Raw transport code read by GetPartnerTransport.
		/// </summary>
		public virtual int GetPartnerTransportCode()
		{
			return engine.bP().t();
		}

		/// <summary>
		/// Transport names cover codes 0 to 3 only. Here "TUNNEL" is code 3, while the firewall
		/// table uses "TUNNEL" for code 1, so codes from the two tables cannot be swapped.
		/// </summary>
		public virtual string GetPartnerTransport()
		{
			try
			{
				int code = GetPartnerTransportCode();
				switch (code)
				{
				case 0:
					return "AUTOMATIC";
				case 1:
					return "ALWAYS";
				case 2:
					return "NEVER";
				case 3:
					return "TUNNEL";
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes through the partner object's M call, with no range check.
		/// </summary>
		public virtual void SetPartnerTransportCode(int code)
		{
			try
			{
				engine.bP().M(code);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Uses the same null check and upper-casing as the other enum setters, against the
		/// four-name transport table.
		/// </summary>
		public virtual void SetPartnerTransport(string text)
		{
			try
			{
				if (text == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (text.ToUpper())
				{
				case "AUTOMATIC":
					SetPartnerTransportCode(0);
					break;
				case "ALWAYS":
					SetPartnerTransportCode(1);
					break;
				case "NEVER":
					SetPartnerTransportCode(2);
					break;
				case "TUNNEL":
					SetPartnerTransportCode(3);
					break;
				default:
					throw new EdiException("The Enum string value '" + text + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The password is returned as stored by the partner object.
		/// </summary>
		public virtual string GetPartnerPassword()
		{
			return engine.bP().O();
		}

		public virtual void SetPartnerPassword(string value)
		{
			try
			{
				engine.bP().b(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Payload accessors call the engine directly rather than a child object, so they have no
		/// HasNo check.
		/// </summary>
		public virtual byte[] GetPayloadBytes()
		{
			return engine.Iy();
		}

		/// <summary>
		/// Hands the caller's array to engine.Z as it is; no Clone is made here.
		/// </summary>
		public virtual void SetPayloadBytes(byte[] value)
		{
			try
			{
				engine.Z(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes the array, offset and length through ByteConverter.BQ and stores the result with
		/// the same Z call.
		/// </summary>
		public virtual void SetPayloadBytesRange(byte[] data,int offset,int length)
		{
			try
			{
				engine.Z(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Converts text with TextCodec2.V, using the engine's ov() result as the second argument,
		/// and stores the bytes through Z. The bytes produced therefore depend on engine state read
		/// at call time.
		/// </summary>
		public virtual void SetPayloadText(string text)
		{
			try
			{
				engine.Z(TextCodec2.V(text,engine.ov()));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through engine.G() and written through engine.X(), so the two directions use
		/// different engine calls.
		/// </summary>
		public virtual string GetPayloadCharset()
		{
			return engine.G();
		}

		public virtual void SetPayloadCharset(string value)
		{
			try
			{
				engine.X(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encoding can only be read here, through engine.Z() with no argument.
		/// </summary>
		public virtual string GetPayloadEncoding()
		{
			return engine.Z();
		}

		public virtual string GetPayloadType()
		{
			return engine.L();
		}

		/// <summary>
		/// Written through c, the call the constructor seeded with an empty string.
		/// </summary>
		public virtual void SetPayloadType(string value)
		{
			try
			{
				engine.c(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through engine.X() with no argument; SetPayloadName writes through H.
		/// </summary>
		public virtual string GetPayloadName()
		{
			return engine.X();
		}

		public virtual void SetPayloadName(string value)
		{
			try
			{
				engine.H(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Header, footer and digest can only be read; only the signature has setters.
		/// </summary>
		public virtual string GetPayloadHeader()
		{
			return engine.II();
		}

		public virtual string GetPayloadFooter()
		{
			return engine.IK();
		}

		public virtual byte[] GetPayloadSignature()
		{
			return engine.IB();
		}

		public virtual byte[] GetPayloadDigest()
		{
			return engine.Ie();
		}

		/// <summary>
		/// SetPayloadSignature, its Range form and its Text form all end in engine.t, the call the
		/// constructor seeded with an empty array.
		/// </summary>
		public virtual void SetPayloadSignature(byte[] value)
		{
			try
			{
				engine.t(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same ByteConverter.BQ path as the other Range setters, with no range check here.
		/// </summary>
		public virtual void SetPayloadSignatureRange(byte[] data,int offset,int length)
		{
			try
			{
				engine.t(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Uses the same TextCodec2.V conversion as SetPayloadText, with engine.ov() as its second
		/// argument.
		/// </summary>
		public virtual void SetPayloadSignatureText(string text)
		{
			try
			{
				engine.t(TextCodec2.V(text,engine.ov()));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// engine.t() with no argument serves this read, while engine.t(byte[]) serves the
		/// signature writes; overload resolution picks the call.
		/// </summary>
		public virtual bool IsPayloadCompressed()
		{
			return engine.t();
		}

		public virtual void SetPayloadCompressed(bool value)
		{
			try
			{
				// U with a bool is the call the constructor seeded with false.
				engine.U(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Certificate adders pass a new KeyMaterial to engine.ddY. Byte-array arguments are
		/// cloned, null stays null, and strings are passed as given.
		/// </summary>
		public virtual void AddDefaultCertificate()
		{
			try
			{
				engine.ddY(new KeyMaterial());
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The encoded string goes to KeyMaterial unchanged.
		/// </summary>
		public virtual void AddCertificate(string encoded)
		{
			try
			{
				engine.ddY(new KeyMaterial(encoded));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Cloned so the caller can reuse the array after the call.
		/// </summary>
		public virtual void AddCertificate(byte[] encoded)
		{
			try
			{
				engine.ddY(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// storeType, store, password and subject go into KeyMaterial unchanged.
		/// </summary>
		public virtual void AddCertificate(int storeType,string store,string password,string subject)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType,store,password,subject));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same as the four-argument form, plus an options string passed through.
		/// </summary>
		public virtual void AddCertificate(int storeType,string store,string password,string subject,string options)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType,store,password,subject,options));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Only subject is cloned here, because it is the only byte-array argument.
		/// </summary>
		public virtual void AddCertificate(int storeType,string store,string password,byte[] subject)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType,store,password,subject != null ? (byte[])subject.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// store is cloned because it is a byte array; password and subject strings are passed as
		/// given.
		/// </summary>
		public virtual void AddCertificate(int storeType,byte[] store,string password,string subject)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType,store != null ? (byte[])store.Clone() : null,password,subject));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void AddCertificate(int storeType,byte[] store,string password,string subject,string options)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType,store != null ? (byte[])store.Clone() : null,password,subject,options));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both byte arrays are cloned independently, and each null is passed on as null.
		/// </summary>
		public virtual void AddCertificate(int storeType,byte[] store,string password,byte[] subject)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType,store != null ? (byte[])store.Clone() : null,password,subject != null ? (byte[])subject.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// True when engine.pu() returns null. Every certificate and key-store member below calls
		/// pu() without a check.
		/// </summary>
		public virtual bool HasNoCertificate()
		{
			try
			{
				return engine.pu() == null;
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through dWW; the key and encoding blocks read their name from the same dWW call on
		/// other objects.
		/// </summary>
		public virtual string GetCertificateSubject()
		{
			return engine.pu().dWW();
		}

		public virtual byte[] GetCertificateData()
		{
			return engine.pu().ddu();
		}

		/// <summary>
		/// Writes through pu().K. The Range and Text forms feed the same call with ByteConverter
		/// results.
		/// </summary>
		public virtual void SetCertificateData(byte[] data)
		{
			try
			{
				engine.pu().K(data != null ? (byte[])data.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetCertificateDataRange(byte[] data,int offset,int length)
		{
			try
			{
				engine.pu().K(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The string goes through ByteConverter.sQ before K stores it.
		/// </summary>
		public virtual void SetCertificateText(string text)
		{
			try
			{
				engine.pu().K(ByteConverter.sQ(text));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateIssuer()
		{
			return engine.pu().dWi();
		}

		public virtual string GetCertificatePassword()
		{
			return engine.pu().dWm();
		}

		/// <summary>
		/// Written through y and read back through dWm.
		/// </summary>
		public virtual void SetCertificatePassword(string value)
		{
			try
			{
				engine.pu().y(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateStore()
		{
			return engine.pu().dih();
		}

		public virtual string GetCertificateAlias()
		{
			return engine.pu().dik();
		}

		public virtual string GetCertificateThumbprint()
		{
			return engine.pu().diR();
		}

		public virtual string GetCertificateSerial()
		{
			return engine.pu().dWR();
		}

		public virtual string GetCertificateKeyName()
		{
			return engine.pu().dWB();
		}

		public virtual bool IsCertificateExportable()
		{
			return engine.pu().dWS();
		}

		public virtual string GetCertificateContainer()
		{
			return engine.pu().dWl();
		}

		public virtual string GetCertificateProvider()
		{
			return engine.pu().dWN();
		}

		public virtual string GetCertificatePath()
		{
			return engine.pu().dWx();
		}

		/// <summary>
		/// Written through j; GetCertificatePath reads through dWx.
		/// </summary>
		public virtual void SetCertificatePath(string value)
		{
			try
			{
				engine.pu().j(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the int from dWY.
		/// </summary>
		public virtual int GetCertificateKeyType()
		{
			return engine.pu().dWY();
		}

		public virtual string GetCertificateFormat()
		{
			return engine.pu().dWa();
		}

		public virtual string GetCertificateFile()
		{
			return engine.pu().dWF();
		}

		/// <summary>
		/// A second byte slot on the certificate object, read by ddS and written by H, separate
		/// from the K slot used by SetCertificateData.
		/// </summary>
		public virtual byte[] GetCertificateBytes()
		{
			return engine.pu().ddS();
		}

		public virtual void SetCertificateBytes(byte[] data)
		{
			try
			{
				engine.pu().H(data != null ? (byte[])data.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Range form of SetCertificateBytes, routed through ByteConverter.BQ into H.
		/// </summary>
		public virtual void SetCertificateBytesRange(byte[] data,int offset,int length)
		{
			try
			{
				engine.pu().H(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Text form of SetCertificateBytes, routed through ByteConverter.sQ into H.
		/// </summary>
		public virtual void SetCertificateBase64(string text)
		{
			try
			{
				engine.pu().H(ByteConverter.sQ(text));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateInfo()
		{
			return engine.pu().ddB();
		}

		/// <summary>
		/// Written through X; GetCertificateInfo reads through ddB.
		/// </summary>
		public virtual void SetCertificateInfo(string value)
		{
			try
			{
				engine.pu().X(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Raw store code, which GetKeyStoreType turns into a name.
		/// </summary>
		public virtual int GetKeyStoreCode()
		{
			return engine.pu().ddN();
		}

		/// <summary>
		/// Codes 0 to 23 and 99 have names; 24 to 98 and every other value make this throw. For
		/// example, 23 returns "PKCS11", 99 returns "AUTO", and 24 fails with the invalid-value
		/// ClientException.
		/// </summary>
		public virtual string GetKeyStoreType()
		{
			try
			{
				int code = GetKeyStoreCode();
				switch (code)
				{
				case 0:
					return "USER";
				case 1:
					return "MACHINE";
				case 2:
					return "PFXFILE";
				case 3:
					return "PFXBLOB";
				case 4:
					return "JKSFILE";
				case 5:
					return "JKSBLOB";
				case 6:
					return "PEMKEY_FILE";
				case 7:
					return "PEMKEY_BLOB";
				case 8:
					return "PUBLIC_KEY_FILE";
				case 9:
					return "PUBLIC_KEY_BLOB";
				case 10:
					return "SSHPUBLIC_KEY_BLOB";
				case 11:
					return "P7BFILE";
				case 12:
					return "P7BBLOB";
				case 13:
					return "SSHPUBLIC_KEY_FILE";
				case 14:
					return "PPKFILE";
				case 15:
					return "PPKBLOB";
				case 16:
					return "XMLFILE";
				case 17:
					return "XMLBLOB";
				case 18:
					return "JWKFILE";
				case 19:
					return "JWKBLOB";
				case 20:
					return "SECURITY_KEY";
				case 21:
					return "BCFKSFILE";
				case 22:
					return "BCFKSBLOB";
				case 23:
					return "PKCS11";
				case 99:
					return "AUTO";
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes through pu().n with no range check.
		/// </summary>
		public virtual void SetKeyStoreCode(int code)
		{
			try
			{
				engine.pu().n(code);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Null is rejected before ToUpper, then the name is looked up in the same table
		/// GetKeyStoreType uses, so every name that method can return is accepted here.
		/// </summary>
		public virtual void SetKeyStoreType(string text)
		{
			try
			{
				if (text == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (text.ToUpper())
				{
				case "USER":
					SetKeyStoreCode(0);
					break;
				case "MACHINE":
					SetKeyStoreCode(1);
					break;
				case "PFXFILE":
					SetKeyStoreCode(2);
					break;
				case "PFXBLOB":
					SetKeyStoreCode(3);
					break;
				case "JKSFILE":
					SetKeyStoreCode(4);
					break;
				case "JKSBLOB":
					SetKeyStoreCode(5);
					break;
				case "PEMKEY_FILE":
					SetKeyStoreCode(6);
					break;
				case "PEMKEY_BLOB":
					SetKeyStoreCode(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetKeyStoreCode(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetKeyStoreCode(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetKeyStoreCode(10);
					break;
				case "P7BFILE":
					SetKeyStoreCode(11);
					break;
				case "P7BBLOB":
					SetKeyStoreCode(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetKeyStoreCode(13);
					break;
				case "PPKFILE":
					SetKeyStoreCode(14);
					break;
				case "PPKBLOB":
					SetKeyStoreCode(15);
					break;
				case "XMLFILE":
					SetKeyStoreCode(16);
					break;
				case "XMLBLOB":
					SetKeyStoreCode(17);
					break;
				case "JWKFILE":
					SetKeyStoreCode(18);
					break;
				case "JWKBLOB":
					SetKeyStoreCode(19);
					break;
				case "SECURITY_KEY":
					SetKeyStoreCode(20);
					break;
				case "BCFKSFILE":
					SetKeyStoreCode(21);
					break;
				case "BCFKSBLOB":
					SetKeyStoreCode(22);
					break;
				case "PKCS11":
					SetKeyStoreCode(23);
					break;
				case "AUTO":
					SetKeyStoreCode(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + text + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through dWh and written through U on the certificate object.
		/// </summary>
		public virtual string GetKeyStoreName()
		{
			return engine.pu().dWh();
		}

		public virtual void SetKeyStoreName(string value)
		{
			try
			{
				engine.pu().U(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetKeyStoreAlias()
		{
			return engine.pu().dda();
		}

		public virtual string GetKeyStorePassword()
		{
			return engine.pu().dWo();
		}

		public virtual string GetKeyStoreUser()
		{
			return engine.pu().dWp();
		}

		public virtual string GetKeyStoreSecret()
		{
			return engine.pu().dWv();
		}

		public virtual string GetKeyStoreLocation()
		{
			return engine.pu().dWz();
		}

		/// <summary>
		/// Written through b; GetKeyStoreLocation reads through dWz.
		/// </summary>
		public virtual void SetKeyStoreLocation(string value)
		{
			try
			{
				engine.pu().b(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Flags are a plain int, read through dim and written through nV with no validation here.
		/// </summary>
		public virtual int GetKeyStoreFlags()
		{
			return engine.pu().dim();
		}

		public virtual void SetKeyStoreFlags(int value)
		{
			try
			{
				engine.pu().nV(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetKeyStoreSubject()
		{
			return engine.pu().did();
		}

		/// <summary>
		/// Key adders use engine.sQ with the same KeyMaterial overloads as the certificate adders,
		/// cloning byte arrays the same way.
		/// </summary>
		public virtual void AddDefaultKey()
		{
			try
			{
				engine.sQ(new KeyMaterial());
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The encoded string goes to KeyMaterial unchanged.
		/// </summary>
		public virtual void AddKey(string encoded)
		{
			try
			{
				engine.sQ(new KeyMaterial(encoded));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Cloned so the caller can reuse the array after the call.
		/// </summary>
		public virtual void AddKey(byte[] encoded)
		{
			try
			{
				engine.sQ(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// All four arguments go into KeyMaterial unchanged.
		/// </summary>
		public virtual void AddKey(int storeType,string store,string password,string subject)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType,store,password,subject));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void AddKey(int storeType,string store,string password,string subject,string options)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType,store,password,subject,options));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Only subject is cloned here, because it is the only byte-array argument.
		/// </summary>
		public virtual void AddKey(int storeType,string store,string password,byte[] subject)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType,store,password,subject != null ? (byte[])subject.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void AddKey(int storeType,byte[] store,string password,string subject)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType,store != null ? (byte[])store.Clone() : null,password,subject));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void AddKey(int storeType,byte[] store,string password,string subject,string options)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType,store != null ? (byte[])store.Clone() : null,password,subject,options));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both byte arrays are cloned independently, and each null is passed on as null.
		/// </summary>
		public virtual void AddKey(int storeType,byte[] store,string password,byte[] subject)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType,store != null ? (byte[])store.Clone() : null,password,subject != null ? (byte[])subject.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// True when engine.UJ() returns null. The key members below call UJ() without a check.
		/// </summary>
		public virtual bool HasNoKey()
		{
			try
			{
				return engine.UJ() == null;
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetKeyName()
		{
			return engine.UJ().dWW();
		}

		public virtual byte[] GetKeyBytes()
		{
			return engine.UJ().ddu();
		}

		/// <summary>
		/// Uses the same K, H and y calls as the certificate block, but on the object from UJ()
		/// instead of pu().
		/// </summary>
		public virtual void SetKeyBytes(byte[] data)
		{
			try
			{
				engine.UJ().K(data != null ? (byte[])data.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetKeyBytesRange(byte[] data,int offset,int length)
		{
			try
			{
				engine.UJ().K(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The string goes through ByteConverter.sQ, then K.
		/// </summary>
		public virtual void SetKeyText(string text)
		{
			try
			{
				engine.UJ().K(ByteConverter.sQ(text));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetKeyIssuer()
		{
			return engine.UJ().dWi();
		}

		public virtual string GetKeyPassword()
		{
			return engine.UJ().dWm();
		}

		/// <summary>
		/// Written through y and read back through dWm, as in the certificate block.
		/// </summary>
		public virtual void SetKeyPassword(string value)
		{
			try
			{
				engine.UJ().y(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetKeyStore()
		{
			return engine.UJ().dih();
		}

		public virtual string GetKeyAlias()
		{
			return engine.UJ().dik();
		}

		public virtual string GetKeyThumbprint()
		{
			return engine.UJ().diR();
		}

		public virtual string GetKeySerial()
		{
			return engine.UJ().dWR();
		}

		public virtual string GetKeyContainer()
		{
			return engine.UJ().dWB();
		}

		public virtual bool IsKeyExportable()
		{
			return engine.UJ().dWS();
		}

		public virtual string GetKeyProvider()
		{
			return engine.UJ().dWl();
		}

		public virtual string GetKeyPath()
		{
			return engine.UJ().dWN();
		}

		public virtual string GetKeyFormat()
		{
			return engine.UJ().dWx();
		}

		public virtual void SetKeyFormat(string value)
		{
			try
			{
				engine.UJ().j(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetKeyLength()
		{
			return engine.UJ().dWY();
		}

		public virtual string GetKeyUsage()
		{
			return engine.UJ().dWa();
		}

		public virtual string GetKeyFile()
		{
			return engine.UJ().dWF();
		}

		public virtual byte[] GetKeyData()
		{
			return engine.UJ().ddS();
		}

		/// <summary>
		/// Writes the H slot, which is separate from the K slot SetKeyBytes writes.
		/// </summary>
		public virtual void SetKeyDataBytes(byte[] data)
		{
			try
			{
				engine.UJ().H(data != null ? (byte[])data.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetKeyDataRange(byte[] data,int offset,int length)
		{
			try
			{
				engine.UJ().H(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetKeyDataText(string text)
		{
			try
			{
				engine.UJ().H(ByteConverter.sQ(text));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetKeyInfo()
		{
			return engine.UJ().ddB();
		}

		public virtual void SetKeyInfo(string value)
		{
			try
			{
				engine.UJ().X(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Raw code read through UJ().ddN().
		/// </summary>
		public virtual int GetKeyFormatCode()
		{
			return engine.UJ().ddN();
		}

		/// <summary>
		/// Same code table as GetKeyStoreType, codes 0 to 23 and 99, but a separate copy, so a
		/// change to one switch does not reach the other.
		/// </summary>
		public virtual string GetKeyFormatType()
		{
			try
			{
				int code = GetKeyFormatCode();
				switch (code)
				{
				case 0:
					return "USER";
				case 1:
					return "MACHINE";
				case 2:
					return "PFXFILE";
				case 3:
					return "PFXBLOB";
				case 4:
					return "JKSFILE";
				case 5:
					return "JKSBLOB";
				case 6:
					return "PEMKEY_FILE";
				case 7:
					return "PEMKEY_BLOB";
				case 8:
					return "PUBLIC_KEY_FILE";
				case 9:
					return "PUBLIC_KEY_BLOB";
				case 10:
					return "SSHPUBLIC_KEY_BLOB";
				case 11:
					return "P7BFILE";
				case 12:
					return "P7BBLOB";
				case 13:
					return "SSHPUBLIC_KEY_FILE";
				case 14:
					return "PPKFILE";
				case 15:
					return "PPKBLOB";
				case 16:
					return "XMLFILE";
				case 17:
					return "XMLBLOB";
				case 18:
					return "JWKFILE";
				case 19:
					return "JWKBLOB";
				case 20:
					return "SECURITY_KEY";
				case 21:
					return "BCFKSFILE";
				case 22:
					return "BCFKSBLOB";
				case 23:
					return "PKCS11";
				case 99:
					return "AUTO";
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes through UJ().n with no range check.
		/// </summary>
		public virtual void SetKeyFormatCode(int code)
		{
			try
			{
				engine.UJ().n(code);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Null check, then upper-casing, then the shared store-type table; for example "jwkfile"
		/// is stored as 18.
		/// </summary>
		public virtual void SetKeyFormatType(string text)
		{
			try
			{
				if (text == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (text.ToUpper())
				{
				case "USER":
					SetKeyFormatCode(0);
					break;
				case "MACHINE":
					SetKeyFormatCode(1);
					break;
				case "PFXFILE":
					SetKeyFormatCode(2);
					break;
				case "PFXBLOB":
					SetKeyFormatCode(3);
					break;
				case "JKSFILE":
					SetKeyFormatCode(4);
					break;
				case "JKSBLOB":
					SetKeyFormatCode(5);
					break;
				case "PEMKEY_FILE":
					SetKeyFormatCode(6);
					break;
				case "PEMKEY_BLOB":
					SetKeyFormatCode(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetKeyFormatCode(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetKeyFormatCode(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetKeyFormatCode(10);
					break;
				case "P7BFILE":
					SetKeyFormatCode(11);
					break;
				case "P7BBLOB":
					SetKeyFormatCode(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetKeyFormatCode(13);
					break;
				case "PPKFILE":
					SetKeyFormatCode(14);
					break;
				case "PPKBLOB":
					SetKeyFormatCode(15);
					break;
				case "XMLFILE":
					SetKeyFormatCode(16);
					break;
				case "XMLBLOB":
					SetKeyFormatCode(17);
					break;
				case "JWKFILE":
					SetKeyFormatCode(18);
					break;
				case "JWKBLOB":
					SetKeyFormatCode(19);
					break;
				case "SECURITY_KEY":
					SetKeyFormatCode(20);
					break;
				case "BCFKSFILE":
					SetKeyFormatCode(21);
					break;
				case "BCFKSBLOB":
					SetKeyFormatCode(22);
					break;
				case "PKCS11":
					SetKeyFormatCode(23);
					break;
				case "AUTO":
					SetKeyFormatCode(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + text + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through dWh and written through U on the key object.
		/// </summary>
		public virtual string GetKeyAlgorithm()
		{
			return engine.UJ().dWh();
		}

		public virtual void SetKeyAlgorithm(string value)
		{
			try
			{
				engine.UJ().U(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetKeyAlias2()
		{
			return engine.UJ().dda();
		}

		public virtual string GetKeyCurve()
		{
			return engine.UJ().dWo();
		}

		public virtual string GetKeyCipher()
		{
			return engine.UJ().dWp();
		}

		public virtual string GetKeySignature()
		{
			return engine.UJ().dWv();
		}

		public virtual string GetKeyDigest()
		{
			return engine.UJ().dWz();
		}

		public virtual void SetKeyDigest(string value)
		{
			try
			{
				engine.UJ().b(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through dim and written through nV, with no bounds applied here.
		/// </summary>
		public virtual int GetKeyRounds()
		{
			return engine.UJ().dim();
		}

		public virtual void SetKeyRounds(int value)
		{
			try
			{
				engine.UJ().nV(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetKeyNote()
		{
			return engine.UJ().did();
		}

		/// <summary>
		/// The encoding code is engine-level: Uw reads it and su writes it. The constructor seeds
		/// it with su(0), the code this table names "AUTOMATIC".
		/// </summary>
		public virtual int GetEncodingCode()
		{
			return engine.Uw();
		}

		/// <summary>
		/// Only codes 0, 1 and 2 have names; any other value, for example 3, raises the
		/// invalid-value ClientException.
		/// </summary>
		public virtual string GetEncodingType()
		{
			try
			{
				int code = GetEncodingCode();
				switch (code)
				{
				case 0:
					return "AUTOMATIC";
				case 1:
					return "PLATFORM";
				case 2:
					return "INTERNAL";
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Any int is forwarded to su without a range check.
		/// </summary>
		public virtual void SetEncodingCode(int code)
		{
			try
			{
				engine.su(code);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Null check, then case-insensitive match against the three encoding names.
		/// </summary>
		public virtual void SetEncodingType(string text)
		{
			try
			{
				if (text == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (text.ToUpper())
				{
				case "AUTOMATIC":
					SetEncodingCode(0);
					break;
				case "PLATFORM":
					SetEncodingCode(1);
					break;
				case "INTERNAL":
					SetEncodingCode(2);
					break;
				default:
					throw new EdiException("The Enum string value '" + text + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Unlike the encoding code, the remaining encoding members work on the object from
		/// engine.UM(), which may be null; test it here first.
		/// </summary>
		public virtual bool HasNoEncoding()
		{
			try
			{
				return engine.UM() == null;
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetEncodingName()
		{
			return engine.UM().dWW();
		}

		public virtual byte[] GetEncodingBytes()
		{
			return engine.UM().ddu();
		}

		/// <summary>
		/// Clones before storing in the K slot of the UM() object.
		/// </summary>
		public virtual void SetEncodingBytes(byte[] data)
		{
			try
			{
				engine.UM().K(data != null ? (byte[])data.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetEncodingBytesRange(byte[] data,int offset,int length)
		{
			try
			{
				engine.UM().K(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The string goes through ByteConverter.sQ, then K.
		/// </summary>
		public virtual void SetEncodingText(string text)
		{
			try
			{
				engine.UM().K(ByteConverter.sQ(text));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetEncodingCharset()
		{
			return engine.UM().dWi();
		}

		public virtual string GetEncodingPassword()
		{
			return engine.UM().dWm();
		}

		/// <summary>
		/// Written through y and read back through dWm.
		/// </summary>
		public virtual void SetEncodingPassword(string value)
		{
			try
			{
				engine.UM().y(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetEncodingKey()
		{
			return engine.UM().dih();
		}

		public virtual string GetEncodingIv()
		{
			return engine.UM().dik();
		}

		public virtual string GetEncodingMode()
		{
			return engine.UM().diR();
		}

		public virtual string GetEncodingPadding()
		{
			return engine.UM().dWR();
		}

		public virtual string GetEncodingFile()
		{
			return engine.UM().dWB();
		}

		public virtual bool IsEncodingEnabled()
		{
			return engine.UM().dWS();
		}

		public virtual string GetEncodingAlgorithm()
		{
			return engine.UM().dWl();
		}

		public virtual string GetEncodingHash()
		{
			return engine.UM().dWN();
		}

		public virtual string GetEncodingSalt()
		{
			return engine.UM().dWx();
		}

		public virtual void SetEncodingSalt(string value)
		{
			try
			{
				engine.UM().j(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the int from dWY.
		/// </summary>
		public virtual int GetEncodingIterations()
		{
			return engine.UM().dWY();
		}

		public virtual string GetEncodingFormat()
		{
			return engine.UM().dWa();
		}

		public virtual string GetEncodingLabel()
		{
			return engine.UM().dWF();
		}

		public virtual byte[] GetEncodingRaw()
		{
			return engine.UM().ddS();
		}

		/// <summary>
		/// Writes the H slot of the UM() object, separate from the K slot SetEncodingBytes uses.
		/// </summary>
		public virtual void SetEncodingRaw(byte[] data)
		{
			try
			{
				engine.UM().H(data != null ? (byte[])data.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetEncodingRawRange(byte[] data,int offset,int length)
		{
			try
			{
				engine.UM().H(ByteConverter.BQ(data,offset,length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetEncodingRawText(string text)
		{
			try
			{
				engine.UM().H(ByteConverter.sQ(text));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetEncodingTag()
		{
			return engine.UM().ddB();
		}

		public virtual void SetEncodingTag(string value)
		{
			try
			{
				engine.UM().X(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetEncodingKeyCode()
		{
			return engine.UM().ddN();
		}

		/// <summary>
		/// A third copy of the store-type table, here applied to UM().ddN().
		/// </summary>
		public virtual string GetEncodingKeyType()
		{
			try
			{
				int code = GetEncodingKeyCode();
				switch (code)
				{
				case 0:
					return "USER";
				case 1:
					return "MACHINE";
				case 2:
					return "PFXFILE";
				case 3:
					return "PFXBLOB";
				case 4:
					return "JKSFILE";
				case 5:
					return "JKSBLOB";
				case 6:
					return "PEMKEY_FILE";
				case 7:
					return "PEMKEY_BLOB";
				case 8:
					return "PUBLIC_KEY_FILE";
				case 9:
					return "PUBLIC_KEY_BLOB";
				case 10:
					return "SSHPUBLIC_KEY_BLOB";
				case 11:
					return "P7BFILE";
				case 12:
					return "P7BBLOB";
				case 13:
					return "SSHPUBLIC_KEY_FILE";
				case 14:
					return "PPKFILE";
				case 15:
					return "PPKBLOB";
				case 16:
					return "XMLFILE";
				case 17:
					return "XMLBLOB";
				case 18:
					return "JWKFILE";
				case 19:
					return "JWKBLOB";
				case 20:
					return "SECURITY_KEY";
				case 21:
					return "BCFKSFILE";
				case 22:
					return "BCFKSBLOB";
				case 23:
					return "PKCS11";
				case 99:
					return "AUTO";
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes through UM().n with no range check.
		/// </summary>
		public virtual void SetEncodingKeyCode(int code)
		{
			try
			{
				engine.UM().n(code);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same null check, upper-casing and table as SetKeyStoreType, applied to the encoding
		/// object.
		/// </summary>
		public virtual void SetEncodingKeyType(string text)
		{
			try
			{
				if (text == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (text.ToUpper())
				{
				case "USER":
					SetEncodingKeyCode(0);
					break;
				case "MACHINE":
					SetEncodingKeyCode(1);
					break;
				case "PFXFILE":
					SetEncodingKeyCode(2);
					break;
				case "PFXBLOB":
					SetEncodingKeyCode(3);
					break;
				case "JKSFILE":
					SetEncodingKeyCode(4);
					break;
				case "JKSBLOB":
					SetEncodingKeyCode(5);
					break;
				case "PEMKEY_FILE":
					SetEncodingKeyCode(6);
					break;
				case "PEMKEY_BLOB":
					SetEncodingKeyCode(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetEncodingKeyCode(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetEncodingKeyCode(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetEncodingKeyCode(10);
					break;
				case "P7BFILE":
					SetEncodingKeyCode(11);
					break;
				case "P7BBLOB":
					SetEncodingKeyCode(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetEncodingKeyCode(13);
					break;
				case "PPKFILE":
					SetEncodingKeyCode(14);
					break;
				case "PPKBLOB":
					SetEncodingKeyCode(15);
					break;
				case "XMLFILE":
					SetEncodingKeyCode(16);
					break;
				case "XMLBLOB":
					SetEncodingKeyCode(17);
					break;
				case "JWKFILE":
					SetEncodingKeyCode(18);
					break;
				case "JWKBLOB":
					SetEncodingKeyCode(19);
					break;
				case "SECURITY_KEY":
					SetEncodingKeyCode(20);
					break;
				case "BCFKSFILE":
					SetEncodingKeyCode(21);
					break;
				case "BCFKSBLOB":
					SetEncodingKeyCode(22);
					break;
				case "PKCS11":
					SetEncodingKeyCode(23);
					break;
				case "AUTO":
					SetEncodingKeyCode(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + text + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetEncodingKeyName()
		{
			return engine.UM().dWh();
		}

		public virtual void SetEncodingKeyName(string value)
		{
			try
			{
				engine.UM().U(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetEncodingKeyAlias()
		{
			return engine.UM().dda();
		}

		public virtual string GetEncodingKeyFile()
		{
			return engine.UM().dWo();
		}

		public virtual string GetEncodingKeyPath()
		{
			return engine.UM().dWp();
		}

		public virtual string GetEncodingKeyData()
		{
			return engine.UM().dWv();
		}

		public virtual string GetEncodingKeyInfo()
		{
			return engine.UM().dWz();
		}

		public virtual void SetEncodingKeyInfo(string value)
		{
			try
			{
				engine.UM().b(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetEncodingKeyLength()
		{
			return engine.UM().dim();
		}

		/// <summary>
		/// Read through dim and written through nV on the encoding object.
		/// </summary>
		public virtual void SetEncodingKeyLength(int value)
		{
			try
			{
				engine.UM().nV(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetEncodingKeyNote()
		{
			return engine.UM().did();
		}

		/// <summary>
		/// Log settings are engine-level. Their setters use y, ddE, jS and Oc, the same calls the
		/// constructor seeded, so the level starts at 60 and file and name start empty.
		/// </summary>
		public virtual string GetLogFile()
		{
			return engine.ID();
		}

		public virtual void SetLogFile(string value)
		{
			try
			{
				engine.y(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads through pd; no range is applied to the value by SetLogLevel.
		/// </summary>
		public virtual int GetLogLevel()
		{
			return engine.pd();
		}

		public virtual void SetLogLevel(int value)
		{
			try
			{
				engine.ddE(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through engine.H() with no argument, a different overload from the H(string) the
		/// constructor used for the payload name.
		/// </summary>
		public virtual string GetLogPath()
		{
			return engine.H();
		}

		public virtual string GetLogName()
		{
			return engine.bx();
		}

		public virtual void SetLogName(string value)
		{
			try
			{
				engine.jS(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetLogTag()
		{
			return engine.bc();
		}

		public virtual void SetLogTag(string value)
		{
			try
			{
				engine.Oc(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Named log entries are read by name through ddB and written by SetLogEntry through
		/// w(name, value); both wrap EdiException.
		/// </summary>
		public virtual string GetLogEntry(string name)
		{
			try
			{
				return engine.ddB(name);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// ClearLog, FlushLog and ReleaseLog each make one argument-free engine call (ph, IR and
		/// pR) and add only exception wrapping.
		/// </summary>
		public virtual void ClearLog()
		{
			try
			{
				engine.ph();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void FlushLog()
		{
			try
			{
				engine.IR();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void ReleaseLog()
		{
			try
			{
				engine.pR();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes name and value together through w; neither is checked here.
		/// </summary>
		public virtual void SetLogEntry(string name,string value)
		{
			try
			{
				engine.w(name,value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Casts to NativeStream before handing the stream to the engine's dWJ call.
		/// </summary>
		public virtual void SetLogStream(Stream stream)
		{
			try
			{
				engine.dWJ((NativeStream)stream);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Event forwarders check eventSink and pass their arguments on unchanged; with no sink the
		/// call does nothing. They never touch the engine, so they still run after Dispose.
		/// </summary>
		public virtual void OnHeaderEvent(int code,string text)
		{
			if (eventSink != null)
			{
				eventSink.R(code,text);
			}
		}

		public virtual void OnEntryEvent(int code,string text)
		{
			if (eventSink != null)
			{
				eventSink.m(code,text);
			}
		}

		/// <summary>
		/// OnStatusEvent and OnPayloadEvent both call the sink's Q; overload resolution picks the
		/// int or the five-argument form.
		/// </summary>
		public virtual void OnStatusEvent(int code)
		{
			if (eventSink != null)
			{
				eventSink.Q(code);
			}
		}

		public virtual void OnProgressEvent(int code,string text)
		{
			if (eventSink != null)
			{
				eventSink.k(code,text);
			}
		}

		public virtual void OnMessageEvent(string name,string value)
		{
			if (eventSink != null)
			{
				eventSink.q(name,value);
			}
		}

		public virtual void OnDataEvent(string name,byte[] data)
		{
			if (eventSink != null)
			{
				eventSink.W(name,data);
			}
		}

		/// <summary>
		/// accepted is passed by value and the method returns nothing, so no change the sink makes
		/// to it flows back through this method.
		/// </summary>
		public virtual void OnSecurityEvent(string encoded,string subject,string issuer,string status,string detail,bool accepted)
		{
			if (eventSink != null)
			{
				eventSink.A(encoded,subject,issuer,status,detail,accepted);
			}
		}

		/// <summary>
		/// flags is an array, so the sink receives the same bool[] instance, and its writes to that
		/// array are visible to whoever called OnPayloadEvent.
		/// </summary>
		public virtual void OnPayloadEvent(byte[] data,string name,string type,string detail,bool[] flags)
		{
			if (eventSink != null)
			{
				eventSink.Q(data,name,type,detail,flags);
			}
		}

		/// <summary>
		/// The message string is passed on as given, with no null check of its own.
		/// </summary>
		public virtual void OnErrorEvent(string message)
		{
			if (eventSink != null)
			{
				eventSink.l(message);
			}
		}

		public virtual void OnCodeEvent(int code)
		{
			if (eventSink != null)
			{
				eventSink.N(code);
			}
		}

		/// <summary>
		/// The arguments pass through untouched; this method does not range-check percentDone.
		/// </summary>
		public virtual void OnTransferEvent(int direction,long bytesTransferred,int percentDone,byte[] data)
		{
			if (eventSink != null)
			{
				eventSink.d(direction,bytesTransferred,percentDone,data);
			}
		}
	}

}
