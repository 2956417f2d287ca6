/*
 * Builds and parses RosettaNet business messages in one of two layouts chosen by rnifVersion.
 * Version 0 is a binary object holding length-prefixed MIME content and an optional signature.
 * Version 1 is a multipart/related HTTP body whose service header, content and attachments may be
 * encrypted, and whose message may be signed, through the shared smime object. Most public members
 * forward values to the preamble, deliveryHeader and serviceHeader objects, and a few write one
 * value to two of them. Sending runs the setters, then uT, then YF; receiving runs BU, then XY,
 * then uc, because the 2.0 parser reads the message entity that XY leaves behind. ul clears
 * per-message state so an instance can be reused.
 */
using rys250J;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace rys250J
{
	internal sealed class hWh : eBY
	{
		private hWQ preamble = null;
		private hgm deliveryHeader = null;
		private hWF serviceHeader = null;
		private XhW smime = null;
		private hBg httpBody = null;
		private hWX message = null;
		private hWX payload = null;
		/// <summary>
		/// Digest from the last signing or signature check; kd reports a null value as eBg.elh.
		/// </summary>
		private byte[] messageDigest = eBg.elh;
		/// <summary>
		/// Checked against 0..2 by c; the constructor's ul call replaces this initial 2 with 0
		/// through c(0).
		/// </summary>
		private int encryptionType = 2;
		private string serviceContent = "";
		private string attachmentDirectory = "";
		private string baseDirectory = "";
		private bool bracketContentIds = false;
		private bool prependCrlf = false;
		/// <summary>
		/// 0 selects the binary 1.1 object layout and 1 the MIME 2.0 layout; reads go through
		/// GetRnifVersion, which rejects other values.
		/// </summary>
		private int rnifVersion = 1;
		/// <summary>
		/// Holds the built or received 1.1 object; its layout is laid out at ParseRnif11Message.
		/// </summary>
		private byte[] rnifObject = eBg.elh;
		/// <summary>
		/// When false, ParseHttpBody also requires the HTTP header text to mention multipart/signed
		/// before it accepts a signed part.
		/// </summary>
		private bool lenientContentType = true;
		private bool requireEncryption = false;
		private bool requireSignature = false;
		/// <summary>
		/// Raw service header XML captured during 2.0 parsing and returned by YW.
		/// </summary>
		private string serviceHeaderXml = "";

		/// <summary>
		/// Handles only the PrependMessageWithCRLF setting: when attributes.i() holds it reports
		/// the flag as text, otherwise it stores attributes.W() and returns an empty string; any
		/// other name goes to the base class.
		/// </summary>
		protected internal override string nfK(XYk attributes)
		{
			string result;
			if (attributes.T("PrependMessageWithCRLF"))
			{
				if (attributes.i())
				{
					result = this.prependCrlf.ToString();
					return result;
				}
				this.prependCrlf = attributes.W();
				result = "";
				return result;
			}
			result = base.nfK(attributes);
			return result;
		}

		/// <summary>
		/// Version 0 fills rnifObject and version 1 fills httpBody; YF later returns whichever one
		/// matches the version.
		/// </summary>
		public void uT()
		{
			if (this.GetRnifVersion() == 0)
			{
				this.BuildRnif11Message();
				return;
			}
			if (this.GetRnifVersion() == 1)
			{
				this.BuildRnif20Message();
			}
		}

		/// <summary>
		/// Only version 1 has an HTTP body to split, so version 0 does nothing here; for version 1
		/// this must run before uc.
		/// </summary>
		public void XY(bool parse)
		{
			if (this.GetRnifVersion() != 0 && this.GetRnifVersion() == 1)
			{
				this.ParseHttpBody(parse);
			}
		}

		/// <summary>
		/// Loads httpBody's single part into message; a signed part is unwrapped first, so message
		/// ends up holding the inner multipart/related entity either way.
		/// </summary>
		private void ParseHttpBody(bool validate)
		{
			this.httpBody.z();
			string contentType = this.httpBody.eu();
			if (validate && !XYn.lj(contentType, "multipart/related"))
			{
				throw new htc(3005, "Unable to parse response: Invalid MIME content type header.");
			}
			string headers = this.httpBody.es();
			// More than one part throws 3005 even when validate is false.
			if (this.httpBody.eq().Count > 1)
			{
				throw new htc(3005, "Too many parts in MIME entity.");
			}
			string partType = this.httpBody.Te(0).k();
			// Signed case: the part goes through smime, then httpBody is reloaded with that part,
			// so httpBody.eu() later matches multipart/signed in ParseRnif20Message and its part 0
			// is the signed content.
			if (XYn.lj(partType, "multipart/signed"))
			{
				if (!this.lenientContentType && headers.IndexOf("multipart/signed", StringComparison.Ordinal) < 0)
				{
					throw new htc(3005, "Unable to parse response: Invalid MIME content type header.");
				}
				this.smime.rb(this.httpBody.Te(0).et());
				XWU data = new XWU(this.httpBody.Te(0).eu());
				XWS output = new XWS();
				this.smime.y(data);
				this.smime.F(output);
				this.httpBody.TT(this.httpBody.Te(0).et());
				this.httpBody.z(this.httpBody.Te(0).eu());
				this.httpBody.z();
			}
			this.message.TT(this.httpBody.Te(0).et());
			this.message.z(this.httpBody.Te(0).eu());
			this.message.z();
			contentType = this.message.eu();
			// Without validate the content type is not checked and the preamble and delivery
			// header stay unparsed.
			if (validate)
			{
				if (!XYn.lj(contentType, "multipart/related"))
				{
					throw new htc(3005, "Unable to parse response: Invalid MIME content type header.");
				}
				// Parts 0 and 1 are the preamble and delivery header, in the order
				// BuildRnif20Message adds them.
				this.preamble.T(XYn.nHv(this.message.Te(0).eu()), false);
				this.deliveryHeader.T(XYn.nHv(this.message.Te(1).eu()), false);
			}
		}

		/// <summary>
		/// Reads the service header, content and attachments from part 2 onward. Example for a
		/// sender using encryptionType 1: part 2 is the cleartext service header and part 3 is
		/// pkcs7-mime, whose decrypted entity has the content at index 0. With type 2 the decrypted
		/// entity holds the header at 0 and the content at 1; with type 0 parts 2 and 3 are header
		/// and content in the clear.
		/// </summary>
		private void ParseRnif20Message()
		{
			int index = 2;
			this.payload = this.message;
			this.serviceHeaderXml = "";
			string contentType = this.payload.Te(index).k();
			// This keys on httpBody, which ParseHttpBody replaced with the signed entity; an
			// unsigned body fails only when requireSignature is set.
			if (XYn.lj(this.httpBody.eu(), "multipart/signed"))
			{
				this.smime.i(false, true, false, this.requireSignature);
			}
			else if (this.requireSignature)
			{
				throw new htc(1240, "A signature was expected and not provided.");
			}
			this.messageDigest = this.smime.Ax();
			bool headerFound = false;
			// A cleartext service header at part 2 is rejected outright when requireEncryption is
			// set.
			if (XYn.lj(contentType, "application/XML"))
			{
				if (this.requireEncryption)
				{
					throw new htc(1240, "Encryption was expected, and an unencrypted message was received.");
				}
				this.serviceHeaderXml = XYn.nHv(this.payload.Te(index++).eu());
				contentType = this.payload.Te(index).k();
				headerFound = true;
			}
			// After decryption index restarts at 0 inside the new payload entity, and the header
			// is read there only if none was found in the clear.
			if (XYn.lj(contentType, "application/pkcs7-mime"))
			{
				this.smime.rb(this.message.Te(index).et());
				XWU data = new XWU(this.message.Te(index).eu());
				XWS output = new XWS();
				this.smime.y(data);
				this.smime.F(output);
				this.smime.i(true, false, this.requireEncryption, false);
				this.payload = new hWX(this.elw);
				this.payload.TI(this.smime.Ar());
				this.payload.z(output.k());
				this.payload.z();
				index = 0;
				if (!headerFound)
				{
					this.serviceHeaderXml = XYn.nHv(this.payload.Te(index++).eu());
					contentType = this.payload.Te(index).k();
				}
				else
				{
					contentType = this.payload.Te(index).k();
				}
				if (!XYn.lj(contentType, "application/XML"))
				{
					throw new htc(3003, "Cannot find service header. The expected content type is: application/XML  but was: " + contentType);
				}
			}
			// Both paths must now be positioned on an application/XML part, which is taken as the
			// service content.
			if (!XYn.lj(contentType, "application/XML"))
			{
				throw new htc(3005, "Unable to parse response: Invalid MIME content type header.");
			}
			// index++ leaves index on the first attachment part, which is what serviceHeader.P
			// receives.
			this.U(XYn.nHv(this.payload.Te(index++).eu()));
			try
			{
				// Path.Combine returns attachmentDirectory alone when it is rooted, ignoring
				// baseDirectory.
				this.serviceHeader.P(this.payload, index, Path.Combine(this.baseDirectory, this.attachmentDirectory));
				this.serviceHeader.T(this.serviceHeaderXml, false);
			}
			finally
			{
				// Runs even when parsing throws, so serviceHeader does not keep the payload entity
				// or the directory past this call.
				this.serviceHeader.P((hWX)null, 0, "");
			}
		}

		/// <summary>
		/// The offsets and checks imply this layout: a 4-byte field at 0 that must read 65792, a
		/// content length L at 4, L content bytes from 8, a signature length S at 8+L, and S
		/// signature bytes from 12+L. For example, L=100 and S=0 need at least 112 bytes.
		/// </summary>
		private void ParseRnif11Message()
		{
			if (this.rnifObject == null || this.rnifObject.Length < 4 || XYn.lR(this.rnifObject, 0) != 65792)
			{
				throw new htc(3009, "Invalid version number.");
			}
			if (this.rnifObject.Length < 8)
			{
				throw new htc(3010, "Unable get content length: Bad RosettaNet Object format.");
			}
			int contentLength = XYn.lR(this.rnifObject, 4);
			if (this.rnifObject.Length < contentLength + 8)
			{
				throw new htc(3010, "Invalid content length: Bad RosettaNet Object format.");
			}
			// The content is split at the first CRLF CRLF into header text and body, and the body
			// starts four characters later. Its parts 0, 1 and 2 are the preamble, service header
			// and service content; this layout has no delivery header.
			string content = elr.r(this.rnifObject, 8, contentLength);
			int headerEnd = content.IndexOf("\r\n\r\n", StringComparison.Ordinal);
			if (headerEnd < 0)
			{
				throw new htc(3005, "Cannot find mime header: Invalid MIME.");
			}
			hBg entity = new hBg(null, this.elw);
			entity.TT(XYn.V(content, 0, headerEnd));
			entity.z(XYn.lt(XYn.lv(content, headerEnd + 4), elr.r()));
			entity.z();
			this.preamble.T(elr.b(entity.Te(0).eu()), false);
			this.serviceHeader.T(elr.b(entity.Te(1).eu()), false);
			this.U(elr.b(entity.Te(2).eu()));
			// The three parts are stored before the signature fields are checked, so a truncated
			// signature throws after preamble, service header and content are already set.
			if (this.rnifObject.Length < contentLength + 12)
			{
				throw new htc(3010, "Unable get signature length: Bad RosettaNet Object format.");
			}
			int signatureLength = XYn.lR(this.rnifObject, contentLength + 8);
			if (this.rnifObject.Length < signatureLength + contentLength + 12)
			{
				throw new htc(3010, "Invalid signature length: Bad RosettaNet Object format.");
			}
			// A zero length means the object was sent unsigned, so the digest is cleared.
			if (signatureLength > 0)
			{
				// The signature is checked over the same L content bytes that BuildRnif11Message
				// signs.
				this.smime.X(XYn.q(this.rnifObject, 8, contentLength), XYn.q(this.rnifObject, contentLength + 12, signatureLength));
				this.messageDigest = this.smime.Ax();
			}
			else
			{
				this.messageDigest = eBg.elh;
				if (this.requireSignature)
				{
					throw new htc(1240, "A signature was expected and not provided.");
				}
			}
		}

		/// <summary>
		/// Keeps a value that already ends in / or a backslash; otherwise appends a backslash, so
		/// att becomes att followed by a backslash.
		/// </summary>
		public void Xo(string directory)
		{
			if (directory != null && (directory.EndsWith("/", StringComparison.Ordinal) || directory.EndsWith("\\", StringComparison.Ordinal)))
			{
				this.attachmentDirectory = directory;
				return;
			}
			this.attachmentDirectory = directory + "\\";
		}

		public string uj()
		{
			return this.attachmentDirectory;
		}

		/// <summary>
		/// Same normalization as Xo, for the base directory that ParseRnif20Message combines with
		/// attachmentDirectory.
		/// </summary>
		public void Xp(string directory)
		{
			if (directory != null && (directory.EndsWith("/", StringComparison.Ordinal) || directory.EndsWith("\\", StringComparison.Ordinal)))
			{
				this.baseDirectory = directory;
				return;
			}
			this.baseDirectory = directory + "\\";
		}

		/// <summary>
		/// Joins name, a fixed infix, a suffix and .cid, wrapped in angle brackets when
		/// bracketContentIds is set. The suffix is XWP.V() modulo 100000, so its magnitude stays
		/// below 100000; a value of 1234567 gives 34567 before XYn.nHm turns it into text.
		/// </summary>
		private string CreateContentId(string name)
		{
			string suffix = XYn.nHm((int)(XWP.V() % 100000L));
			string result;
			if (this.bracketContentIds)
			{
				result = "<" + name + ".IPWorksRNIF." + suffix + ".cid>";
				return result;
			}
			result = name + ".IPWorksRNIF." + suffix + ".cid";
			return result;
		}

		/// <summary>
		/// Only 0 and 1 pass; anything else throws 3004.
		/// </summary>
		private void ValidateRnifVersion()
		{
			if (this.rnifVersion < 0 || this.rnifVersion >= 2)
			{
				throw new htc(3004, "Invalid RNIF version value.");
			}
		}

		/// <summary>
		/// Resets for a new message: sets encryption type 0, clears the values set through G, Bd
		/// and e, and empties the header objects, the attachment list and the captured header XML.
		/// </summary>
		public void ul()
		{
			this.c(0);
			this.httpBody.W();
			this.message.W();
			this.smime.h();
			this.G(null);
			this.Bd(null);
			this.e(null);
			this.preamble.nDD();
			this.deliveryHeader.nDD();
			this.serviceHeader.nDD();
			this.serviceHeader.ri().Clear();
			this.serviceHeaderXml = "";
		}

		/// <summary>
		/// Adds the preamble and delivery header, then places the service header and content by
		/// encryptionType. Type 0 keeps everything in messageEntity; type 1 keeps the header there
		/// and encrypts the content plus attachments; type 2 encrypts header, content and
		/// attachments together. The encrypted part is appended last, at part 2 for type 2 and part
		/// 3 for type 1, where ParseRnif20Message looks for it.
		/// </summary>
		private void BuildRnif20Message()
		{
			hBg messageEntity = new hBg(null, this.elw);
			// Both ids are created up front because either one can become the start parameter of
			// the encrypted payload.
			string serviceHeaderId = this.CreateContentId("service-headers");
			string serviceContentId = this.CreateContentId("service-content");
			eLF attachments = this.serviceHeader.ri();
			// An attachment without an id gets one named by its index, for example
			// service-attachment0 for the first.
			for (int i = 0; i < attachments.Count; i++)
			{
				hWe attachment = (hWe)attachments[i];
				string attachmentId = attachment.P();
				if (XYn.nHS(attachmentId))
				{
					attachmentId = this.CreateContentId("service-attachment" + i);
					attachment.W(attachmentId);
				}
			}
			eSY preamblePart = new eSY("Content-Type: application/XML\r\nContent-Location: RN-Preamble\r\nContent-Description: RosettaNet-Preamble-Header\r\nContent-ID: " + this.CreateContentId("preamble"), 3, ((hgo)this.preamble).N());
			eSY deliveryHeaderPart = new eSY("Content-Type: application/XML\r\nContent-Location: RN-Delivery-Header\r\nContent-Description: RosettaNet-Delivery-Header\r\nContent-ID: " + this.CreateContentId("delivery-header"), 3, this.deliveryHeader.N());
			eSY serviceHeaderPart = new eSY("Content-Type: application/XML\r\nContent-Location: RN-Service-Header\r\nContent-Description: RosettaNet-Service-Header\r\nContent-ID: " + serviceHeaderId, 3, this.serviceHeader.N());
			eSY serviceContentPart = new eSY("Content-Type: application/XML; charset=utf-8\r\nContent-Location: RN-Service-Content\r\nContent-Description: RosettaNet-Service-Content\r\nContent-ID: " + serviceContentId, 3, XYn.nHC(this.serviceContent));
			messageEntity.eq().Add(preamblePart);
			messageEntity.eq().Add(deliveryHeaderPart);
			string contentId = "";
			string payloadDescription = "";
			hBg payloadEntity = messageEntity;
			// For type 0 payloadEntity aliases messageEntity, so the later Adds go straight into
			// the message.
			if (this.encryptionType != 0)
			{
				payloadEntity = new hBg(null, this.elw);
			}
			if (this.encryptionType == 2)
			{
				contentId = serviceHeaderId;
				payloadDescription = "Content-Description: This is the payload container.\r\n";
				payloadEntity.eq().Add(serviceHeaderPart);
			}
			else
			{
				contentId = serviceContentId;
				payloadDescription = "Content-Description: This is the payload.\r\n";
				messageEntity.eq().Add(serviceHeaderPart);
			}
			payloadEntity.eq().Add(serviceContentPart);
			// Attachments always follow the service content in whichever entity holds the payload.
			for (int i = 0; i < attachments.Count; i++)
			{
				hWe attachment = (hWe)attachments[i];
				// The leading-bracket check keeps an id that already starts with < from being
				// wrapped twice.
				if (this.bracketContentIds && !attachment.P().StartsWith("<", StringComparison.Ordinal))
				{
					attachment.l("<" + attachment.P() + ">");
				}
				else
				{
					attachment.l(attachment.P());
				}
				if (attachment.i().Length == 0 && attachment.nfm().Length > 0)
				{
					attachment.k(attachment.nfm(), true);
				}
				payloadEntity.eq().Add(attachment);
			}
			// The payload is serialized with its own boundary and its start id and passed through
			// smime; smime.AI() plus the description become the headers of the appended part.
			if (this.encryptionType != 0)
			{
				payloadEntity.b("boundary-IPWRNIF-Payload");
				payloadEntity.ee();
				string payloadHeaders = "MIME-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/XML\";\r\n\tboundary=\"boundary-IPWRNIF-Payload\";\r\n\tstart=\"" + contentId + "\"";
				XWU dataIn = new XWU(payloadEntity.ec());
				XWS output = new XWS();
				this.smime.rp(payloadHeaders);
				this.smime.y(dataIn);
				this.smime.F(output);
				this.smime.F(false, false, true, 0);
				eSY encryptedPart = new eSY(this.smime.AI() + payloadDescription, 3, output.k());
				messageEntity.eq().Add(encryptedPart);
			}
			messageEntity.b("boundary-IPWRNIF-Msg");
			messageEntity.ee();
			this.httpBody.eV();
			this.httpBody.b("boundary-IPWRNIF-HTTP-Body");
			this.httpBody.X("multipart/related");
			// Signing happens only when s() returns a value; messageDigest is then refreshed and
			// the single HTTP part carries the signed message. The outer type parameter
			// (multipart/signed or multipart/related) is what ParseHttpBody checks when
			// lenientContentType is false.
			if (this.s() != null)
			{
				this.smime.W(true);
				XWU dataIn2 = new XWU(messageEntity.ec());
				XWS output = new XWS();
				this.smime.rp("MIME-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\tboundary=\"boundary-IPWRNIF-Msg\"\r\n");
				this.smime.y(dataIn2);
				this.smime.F(output);
				this.smime.F(false, true, false, 0);
				this.messageDigest = this.smime.Ax();
				this.httpBody.eq().Add(new eSY(this.smime.AI() + "Content-Description: This is a Signed RosettaNet Business Message.\r\n", 3, output.k()));
				this.httpBody.TT("MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/signed\"");
			}
			else
			{
				this.httpBody.eq().Add(new eSY("MIME-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\tboundary=\"boundary-IPWRNIF-Msg\"\r\nContent-Description: This is the RosettaNet Business Message.\r\n", 3, messageEntity.ec()));
				this.httpBody.TT("MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/related\"");
			}
			// The CRLF flag comes from the PrependMessageWithCRLF setting handled in nfK.
			this.httpBody.TU(this.prependCrlf);
			this.httpBody.ee();
		}

		/// <summary>
		/// Writes the layout ParseRnif11Message reads: the 65792 field, the combined length of
		/// entity.eH() and entity.ec(), those two in order, then either a signature length plus the
		/// signature or a zero length when s() is null. The signature is computed over exactly the
		/// eH() and ec() bytes.
		/// </summary>
		private void BuildRnif11Message()
		{
			XYc writer = new XYc();
			hBg entity = new hBg(null, this.elw);
			eSY preamblePart = new eSY("Content-Type: Application/XML; RNSubType=\"preamble-header\"\r\nContent-Description: Preamble of business message", 3, ((hgo)this.preamble).N());
			eSY serviceHeaderPart = new eSY("Content-Type: Application/XML; RNSubType=\"service-header\"\r\nContent-Description: Service headr of business message", 3, this.serviceHeader.N());
			eSY serviceContentPart = new eSY("Content-Type: Application/XML; RNSubType=\"service-content\"\r\nContent-Description: Service content of business message", 3, XYn.nHC(this.serviceContent));
			entity.eq().Add(preamblePart);
			entity.eq().Add(serviceHeaderPart);
			entity.eq().Add(serviceContentPart);
			entity.TT("MIME-Version: 1.0\r\nContent-Type: Multipart/Related;\r\n\tboundary=\"boundary-IPWRNIF-Msg\";\r\n\ttype=\"Application/x-RosettaNet\"\r\nContent-Description: RosettaNet business message");
			entity.b("boundary-IPWRNIF-Msg");
			entity.ee();
			writer.V(65792, 4);
			writer.V(entity.eH().Length + entity.ec().Length, 4);
			writer.k(entity.eH());
			writer.W(entity.ec());
			if (this.s() != null)
			{
				XYc signedContent = new XYc();
				signedContent.k(entity.eH());
				signedContent.W(entity.ec());
				byte[] signature = this.smime.rn(signedContent.s());
				writer.V(signature.Length, 4);
				writer.W(signature);
			}
			else
			{
				writer.V(0, 4);
			}
			this.rnifObject = writer.s();
		}

		/// <summary>
		/// Extracts headers, content and digest; for version 1, XY must have loaded message first.
		/// </summary>
		public void uc()
		{
			if (this.GetRnifVersion() == 0)
			{
				this.ParseRnif11Message();
				return;
			}
			if (this.GetRnifVersion() == 1)
			{
				this.ParseRnif20Message();
			}
		}

		/// <summary>
		/// Creates the header objects and smime with the same owner and sets smime defaults,
		/// including the value BV can change later (initially sha-256). It then resets through ul;
		/// any exception from ul is swallowed, so construction still succeeds.
		/// </summary>
		public hWh(object owner) : base(owner)
		{
			this.serviceHeader = new hWF(owner);
			this.deliveryHeader = new hgm(owner);
			this.preamble = new hWQ(owner);
			this.smime = new XhW(null, owner);
			this.smime.rE(true);
			this.smime.rv("sha-256");
			this.httpBody = new hBg(null, owner);
			this.httpBody.T(true);
			this.message = new hWX(owner);
			this.message.T(true);
			try
			{
				this.ul();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns the live attachment list that BuildRnif20Message assigns ids to and ul clears.
		/// </summary>
		public eLF d()
		{
			return this.serviceHeader.ri();
		}

		public string k()
		{
			return this.serviceContent;
		}

		public int V()
		{
			return this.encryptionType;
		}

		public bool N()
		{
			return this.bracketContentIds;
		}

		public void d(bool value)
		{
			this.bracketContentIds = value;
		}

		public bool T()
		{
			return this.preamble.k();
		}

		/// <summary>
		/// Pushes one flag to all three header objects.
		/// </summary>
		public void V(bool value)
		{
			this.preamble.A(value);
			this.serviceHeader.Ak(value);
			this.deliveryHeader.s(value);
		}

		private int GetRnifVersion()
		{
			this.ValidateRnifVersion();
			return this.rnifVersion;
		}

		/// <summary>
		/// The value is stored before it is validated, so a rejected value stays stored and later
		/// GetRnifVersion calls throw as well; a valid one is also pushed to all three header
		/// objects.
		/// </summary>
		public void X(int version)
		{
			this.rnifVersion = version;
			this.ValidateRnifVersion();
			this.preamble.r(version);
			this.serviceHeader.r(version);
			this.deliveryHeader.r(version);
		}

		public bool j()
		{
			return this.requireEncryption;
		}

		public void F(bool value)
		{
			this.requireEncryption = value;
		}

		public bool l()
		{
			return this.requireSignature;
		}

		public void i(bool value)
		{
			this.requireSignature = value;
		}

		public string F()
		{
			return this.smime.Ak();
		}

		/// <summary>
		/// Returns null for an empty AE list, otherwise its first entry; e replaces that list with
		/// at most one entry.
		/// </summary>
		public eLA b()
		{
			if (this.smime.AE().Count == 0)
			{
				eLA result = null;
				return result;
			}
			return (eLA)this.smime.AE()[0];
		}

		public eLA s()
		{
			return this.smime.T();
		}

		public eLA i()
		{
			return this.smime.P();
		}

		public string W()
		{
			return this.smime.Ah();
		}

		public bool z()
		{
			return this.smime.AT();
		}

		public void W(bool value)
		{
			this.smime.rS(value);
		}

		public byte[] kd()
		{
			byte[] result = (this.messageDigest == null) ? eBg.elh : this.messageDigest;
			return result;
		}

		public string kk()
		{
			return ((hgo)this.preamble).T();
		}

		public string ka()
		{
			return this.preamble.V();
		}

		public string kY()
		{
			return this.preamble.N();
		}

		public string ku()
		{
			return this.deliveryHeader.T();
		}

		/// <summary>
		/// Version 1 reads from the delivery header and version 0 from the preamble, since the 1.1
		/// layout has no delivery header part.
		/// </summary>
		public string kg()
		{
			string result;
			if (this.GetRnifVersion() == 1)
			{
				result = this.deliveryHeader.V();
			}
			else if (this.GetRnifVersion() == 0)
			{
				result = this.preamble.c();
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Version 1 reads the delivery header and version 0 the service header; kb and kQ split
		/// the same way.
		/// </summary>
		public string kV()
		{
			string result;
			if (this.GetRnifVersion() == 1)
			{
				result = this.deliveryHeader.i();
			}
			else if (this.GetRnifVersion() == 0)
			{
				result = this.serviceHeader.rX();
			}
			else
			{
				result = "";
			}
			return result;
		}

		public string kN()
		{
			return this.serviceHeader.rP();
		}

		public string kT()
		{
			return this.serviceHeader.rd();
		}

		public string kc()
		{
			return this.serviceHeader.rV();
		}

		public string kj()
		{
			return this.serviceHeader.rF();
		}

		public string km()
		{
			return this.serviceHeader.rt();
		}

		public string kl()
		{
			return this.serviceHeader.rj();
		}

		public string kF()
		{
			return this.deliveryHeader.P();
		}

		public string kb()
		{
			string result;
			if (this.GetRnifVersion() == 1)
			{
				result = this.deliveryHeader.e();
			}
			else if (this.GetRnifVersion() == 0)
			{
				result = this.serviceHeader.re();
			}
			else
			{
				result = "";
			}
			return result;
		}

		public string ko()
		{
			return this.serviceHeader.rh();
		}

		public string kx()
		{
			return this.deliveryHeader.d();
		}

		public string kQ()
		{
			string result;
			if (this.GetRnifVersion() == 1)
			{
				result = this.deliveryHeader.W();
			}
			else if (this.GetRnifVersion() == 0)
			{
				result = this.serviceHeader.h();
			}
			else
			{
				result = "";
			}
			return result;
		}

		public bool kE()
		{
			return this.deliveryHeader.c();
		}

		public string kH()
		{
			return this.serviceHeader.T();
		}

		public bool ks()
		{
			return this.serviceHeader.Qr();
		}

		public string ki()
		{
			return this.serviceHeader.Qi();
		}

		public string kW()
		{
			return this.serviceHeader.Qe();
		}

		public string kp()
		{
			return this.serviceHeader.Qh();
		}

		public string kR()
		{
			return this.serviceHeader.X();
		}

		public bool kz()
		{
			return this.serviceHeader.QX();
		}

		public string ad()
		{
			return this.serviceHeader.QP();
		}

		public string ak()
		{
			return this.serviceHeader.Qd();
		}

		public string aV()
		{
			return this.serviceHeader.d();
		}

		public string aN()
		{
			return this.serviceHeader.V();
		}

		public bool aT()
		{
			return this.serviceHeader.F();
		}

		public string ac()
		{
			return this.serviceHeader.j();
		}

		public string aj()
		{
			return this.serviceHeader.W();
		}

		public string al()
		{
			return this.serviceHeader.k();
		}

		public string aF()
		{
			return this.serviceHeader.A();
		}

		public string ab()
		{
			return this.serviceHeader.U();
		}

		public string @as()
		{
			return this.serviceHeader.c();
		}

		/// <summary>
		/// Version 1 reads serviceHeader and version 0 the preamble.
		/// </summary>
		public int ai()
		{
			int result;
			if (this.GetRnifVersion() == 1)
			{
				result = this.serviceHeader.QV();
			}
			else if (this.GetRnifVersion() == 0)
			{
				result = this.preamble.T();
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public string aW()
		{
			return this.serviceHeader.QF();
		}

		public string az()
		{
			return this.serviceHeader.Qj();
		}

		public string Yd()
		{
			return this.serviceHeader.QW();
		}

		public string Yk()
		{
			return this.serviceHeader.Qk();
		}

		public string YV()
		{
			return this.serviceHeader.QA();
		}

		public eLF YN()
		{
			return this.serviceHeader.QU();
		}

		public bool YT()
		{
			return this.serviceHeader.Qc();
		}

		public string Yc()
		{
			return this.serviceHeader.rB();
		}

		public string Yj()
		{
			return this.serviceHeader.rQ();
		}

		public string Yl()
		{
			return this.serviceHeader.rr();
		}

		public void U(string content)
		{
			this.serviceContent = content;
		}

		/// <summary>
		/// Accepts 0, 1 or 2, the three placements BuildRnif20Message handles; other values throw
		/// 3004.
		/// </summary>
		public void c(int type)
		{
			if (type < 0 || type >= 3)
			{
				throw new htc(3004, "Invalid encryption type value.");
			}
			this.encryptionType = type;
		}

		public void l(string value)
		{
			this.smime.j(value);
		}

		/// <summary>
		/// Replaces the list rather than appending to it, so a null argument leaves it empty.
		/// </summary>
		public void e(eLA cert)
		{
			this.smime.AE().Clear();
			if (cert != null)
			{
				this.smime.AE().Add(cert);
			}
		}

		/// <summary>
		/// A non-null value must pass Vt(), or 10223 is thrown and smime is left unchanged; null
		/// passes through, as ul relies on.
		/// </summary>
		public void G(eLA value)
		{
			if (value != null && !value.Vt())
			{
				throw new htc(10223, "Certificate must have a private key.");
			}
			this.smime.q(value);
		}

		public void Bd(eLA value)
		{
			this.smime.i(value);
		}

		public void BV(string value)
		{
			this.smime.rv(value);
		}

		/// <summary>
		/// Values for which XYn.nHS is true are ignored and the current preamble is kept; BW and Vp
		/// do the same for the delivery and service headers.
		/// </summary>
		public void BX(string value)
		{
			if (!XYn.nHS(value))
			{
				this.preamble.T(value, true);
			}
		}

		public void BF(string value)
		{
			this.preamble.O(value);
		}

		public void Bi(string value)
		{
			this.preamble.l(value);
		}

		public void BW(string value)
		{
			if (!XYn.nHS(value))
			{
				this.deliveryHeader.T(value, true);
			}
		}

		/// <summary>
		/// Version 0 returns the stored array reference itself, and version 1 the bytes from
		/// httpBody.ec().
		/// </summary>
		public byte[] YF()
		{
			byte[] result;
			if (this.GetRnifVersion() == 0)
			{
				result = this.rnifObject;
			}
			else
			{
				result = this.httpBody.ec();
			}
			return result;
		}

		/// <summary>
		/// Counterpart of YF for incoming data; bytes for version 1 go into httpBody for XY to
		/// split.
		/// </summary>
		public void BU(byte[] value)
		{
			if (this.GetRnifVersion() == 0)
			{
				this.rnifObject = value;
				return;
			}
			this.httpBody.z(value);
		}

		/// <summary>
		/// Only version 1 has HTTP headers, so version 0 gives an empty string here and Bc ignores
		/// its value.
		/// </summary>
		public string Yb()
		{
			string result;
			if (this.GetRnifVersion() == 1)
			{
				result = this.httpBody.eH();
			}
			else
			{
				result = "";
			}
			return result;
		}

		public void Bc(string value)
		{
			if (this.GetRnifVersion() == 1)
			{
				this.httpBody.TT(value);
			}
		}

		/// <summary>
		/// Bl, Be, VK, VY, Kd and XV each write one value into two header objects.
		/// </summary>
		public void Bl(string value)
		{
			this.deliveryHeader.k(value);
			this.preamble.T(value);
		}

		public void Be(string value)
		{
			this.deliveryHeader.c(value);
			this.serviceHeader.Ac(value);
		}

		public void BG(string value)
		{
			this.serviceHeader.Af(value);
		}

		public void Vd(string value)
		{
			this.serviceHeader.AZ(value);
		}

		public void VB(string value)
		{
			this.serviceHeader.kB(value);
		}

		public void VV(string value)
		{
			this.deliveryHeader.N(value);
		}

		public void VK(string value)
		{
			this.deliveryHeader.h(value);
			this.serviceHeader.AP(value);
		}

		public void VX(string value)
		{
			this.serviceHeader.AS(value);
		}

		public void VF(string value)
		{
			this.deliveryHeader.W(value);
		}

		public void VY(string value)
		{
			this.deliveryHeader.j(value);
			this.serviceHeader.d(value);
		}

		public void Vo(bool value)
		{
			this.deliveryHeader.q(value);
		}

		public void Vp(string value)
		{
			if (!XYn.nHS(value))
			{
				this.serviceHeader.T(value, true);
			}
		}

		public void Va(bool value)
		{
			this.serviceHeader.Ad(value);
		}

		public void VS(string value)
		{
			this.serviceHeader.Aw(value);
		}

		public void Vt(string value)
		{
			this.serviceHeader.Av(value);
		}

		public void VQ(string value)
		{
			this.serviceHeader.AG(value);
		}

		public void Vi(string value)
		{
			this.serviceHeader.G(value);
		}

		public void VW(bool value)
		{
			this.serviceHeader.Al(value);
		}

		public void VR(string value)
		{
			this.serviceHeader.AQ(value);
		}

		public void VU(string value)
		{
			this.serviceHeader.Am(value);
		}

		public void Vc(string value)
		{
			this.serviceHeader.r(value);
		}

		public void Vl(string value)
		{
			this.serviceHeader.N(value);
		}

		public void VJ(bool value)
		{
			this.serviceHeader.U(value);
		}

		public void Vn(string value)
		{
			this.serviceHeader.h(value);
		}

		public void Ve(string value)
		{
			this.serviceHeader.T(value);
		}

		public void VG(string value)
		{
			this.serviceHeader.P(value);
		}

		public void Vm(string value)
		{
			this.serviceHeader.c(value);
		}

		public void VH(string value)
		{
			this.serviceHeader.AB(value);
		}

		public void VZ(string value)
		{
			this.serviceHeader.AA(value);
		}

		public void Kd(int value)
		{
			this.serviceHeader.Ar(value);
			this.preamble.M(value);
		}

		public void KV(string value)
		{
			this.serviceHeader.AI(value);
		}

		public void KX(string value)
		{
			this.serviceHeader.AN(value);
		}

		public void KF(string value)
		{
			this.serviceHeader.Ao(value);
		}

		public void Ki(string value)
		{
			this.serviceHeader.AY(value);
		}

		public void KW(string value)
		{
			this.serviceHeader.AJ(value);
		}

		public void KU(bool value)
		{
			this.serviceHeader.AE(value);
		}

		public void Kc(string value)
		{
			this.serviceHeader.Ah(value);
		}

		public void Kl(string value)
		{
			this.serviceHeader.Ax(value);
		}

		public void Ke(string value)
		{
			this.serviceHeader.AT(value);
		}

		public void KG(string value)
		{
			this.serviceHeader.kA(value);
		}

		public void Xd(string value)
		{
			this.serviceHeader.kk(value);
		}

		public void XB(string value)
		{
			this.serviceHeader.kd(value);
		}

		public string Ys()
		{
			return this.serviceHeader.P();
		}

		public void XV(string value)
		{
			this.deliveryHeader.T(value);
			this.serviceHeader.l(value);
		}

		public bool Yi()
		{
			return this.lenientContentType;
		}

		/// <summary>
		/// Passing false enables the multipart/signed header-text check in ParseHttpBody.
		/// </summary>
		public void XK(bool value)
		{
			this.lenientContentType = value;
		}

		/// <summary>
		/// Empty until ParseRnif20Message runs; ul clears it again.
		/// </summary>
		public string YW()
		{
			return this.serviceHeaderXml;
		}
	}
}
