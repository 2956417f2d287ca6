/*
 * Models PKCS#7/CMS messages, X.509 certificate parts and related ASN.1 structures as objects that
 * encode and decode themselves. Each composite type follows one pattern: OY writes its members in
 * order into a fresh fTr, passes its d value to i, then copies four values from that buffer into
 * the caller's fTr with k. Ob takes an inner reader from input.d(), passes it to A, reads the same
 * members in the same order and ends with inner.g(). The values given to d match DER tag bytes: 48
 * for SEQUENCE, 49 for SET, and 160 to 163 for context-specific constructed [0] to [3]. Optional
 * members are detected by comparing inner.QA() with the expected tag, and content is dispatched by
 * comparing object identifier strings, so ContentInfo, SignedData and CompressedData can nest
 * inside one another. Unrecognised identifiers, unexpected tags and wrongly typed list entries
 * throw Boo with a numeric code.
 */
namespace ralriRen
{
	/// <summary>
	/// Sequence of salt followed by iterationCount, with no optional members, so both are always
	/// written and always read.
	/// </summary>
	internal sealed class PbeParameters : fTM
	{
		internal fTn salt = new fTn();
		internal fTw iterationCount = new fTw();

		public PbeParameters()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			// Members go into a separate fTr first; i is given d on that buffer, and only
			// afterwards are its four values passed to output.k. Every composite OY below uses
			// this same build-then-copy order.
			fTr encoded = new fTr();
			this.salt.OY(encoded);
			this.iterationCount.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			// Members must be read in exactly the order OY writes them; reordering either side
			// alone breaks the round trip.
			fTr inner = input.d();
			this.A(inner);
			this.salt.Ob(inner);
			this.iterationCount.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// Certificate bag: an identifier followed by a value under tag 160. On decode only the
	/// identifier 1.2.840.113549.1.9.22.1, the PKCS#9 x509Certificate type, is accepted, and its
	/// value is read as X509CertificateOctets.
	/// </summary>
	internal sealed class CertBag : fTM
	{
		internal CertBagId certId = new CertBagId();
		/// <summary>
		/// 160 is 0xA0, the context-specific constructed [0] tag byte; the ExplicitContent
		/// constructor stores it in certValue's d.
		/// </summary>
		internal ExplicitContent certValue = new ExplicitContent(160);

		public CertBag()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.certId.OY(encoded);
			this.certValue.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.certId.Ob(inner);
			// The error is only built here and is thrown after inner.g(), so inner.g() runs on
			// both paths; when the identifier is rejected, certValue is not read at all.
			Boo error = null;
			bool unknown = !(this.certId.U.Equals("1.2.840.113549.1.9.22.1"));
			if (!unknown)
			{
				this.certValue.DecodeAs(inner, new X509CertificateOctets());
			}
			else
			{
				error = new Boo(224, "Unrecognized Content-Type object identifier " + this.certId.U);
			}
			inner.g();
			if (error != null)
			{
				throw error;
			}
		}
	}

	/// <summary>
	/// Adds nothing to fTP; it is read and written exactly as an fTP.
	/// </summary>
	internal sealed class CertBagId : fTP
	{
		public CertBagId()
		{
		}
	}

	/// <summary>
	/// Adds nothing to fTn; CertBag passes a new instance to DecodeAs as the concrete type of the
	/// certificate value.
	/// </summary>
	internal sealed class X509CertificateOctets : fTn
	{
		public X509CertificateOctets()
		{
		}
	}

	internal sealed class AttributeType : fTP
	{
		public AttributeType()
		{
		}
	}

	/// <summary>
	/// An attribute type identifier followed by a value of any type, held as a plain fTM.
	/// </summary>
	internal sealed class AttributeTypeAndValue : fTM
	{
		internal AttributeType type = new AttributeType();
		internal fTM value = new fTM();

		public AttributeTypeAndValue()
		{
			this.d = 48;
			// value is given o(false) here, and after reading, Ob also calls value.H(inner) before
			// inner.g().
			this.value.o(false);
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.type.OY(encoded);
			this.value.OY(encoded);
			encoded.ll();
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.type.Ob(inner);
			this.value.Ob(inner);
			this.value.H(inner);
			inner.g();
		}
	}

	/// <summary>
	/// SET (49) of attribute values of any type.
	/// </summary>
	internal sealed class AttributeValueSet : fTM
	{
		internal BVw values = new BVw();

		public AttributeValueSet()
		{
			this.d = 49;
		}

		public void AddValue(fTM value)
		{
			this.values.Add(value);
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			// Elements are written in list order. A non-fTM entry throws Boo 222 before anything
			// reaches output, because output.k runs only after the loop; an empty list writes only
			// the wrapped empty content.
			for (int index = 0; index < this.values.g(); index++)
			{
				bool valid = this.values.n(index) is fTM;
				if (!valid)
				{
					throw new Boo(222, "Type validation error in SetOfAttributeValues.");
				}
				((fTM)this.values.n(index)).OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			// A fresh BVw is assigned before reading, so decoding into a reused object replaces
			// earlier entries instead of appending to them.
			this.values = new BVw();
			while (!inner.c())
			{
				// Each element is read as a plain fTM given o(false), then L receives inner.k()
				// for that element before it is stored.
				fTM value = new fTM();
				value.o(false);
				value.Ob(inner);
				value.L(inner.k());
				this.values.Add(value);
			}
			inner.g();
		}
	}

	/// <summary>
	/// SET (49) of fVZ attributes. SignerInfo uses one for its authenticated attributes and
	/// replaces d with 160 there.
	/// </summary>
	internal sealed class AttributeSet : fTM
	{
		internal BVw attributes = new BVw();

		public AttributeSet()
		{
			this.d = 49;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			for (int index = 0; index < this.attributes.g(); index++)
			{
				// Only fVZ entries pass; any other object in attributes throws Boo 222 and nothing
				// is written to output.
				bool valid = this.attributes.n(index) is fVZ;
				if (!valid)
				{
					throw new Boo(222, "Type validation error in SetOfAttributeValues.");
				}
				((fVZ)this.attributes.n(index)).OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.attributes = new BVw();
			while (!inner.c())
			{
				fVZ attribute = new fVZ();
				attribute.o(false);
				attribute.Ob(inner);
				this.attributes.Add(attribute);
			}
			inner.g();
		}
	}

	/// <summary>
	/// SET (49) of AttributeTypeAndValue entries, forming one element of an RdnSequence.
	/// </summary>
	internal sealed class RelativeDistinguishedName : fTM
	{
		internal BVw entries = new BVw();

		public RelativeDistinguishedName()
		{
			this.d = 49;
		}

		public void Add(AttributeTypeAndValue entry)
		{
			this.entries.Add(entry);
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			for (int index = 0; index < this.entries.g(); index++)
			{
				bool valid = this.entries.n(index) is AttributeTypeAndValue;
				if (!valid)
				{
					throw new Boo(222, "Type validation error in RDNSequence.");
				}
				((AttributeTypeAndValue)this.entries.n(index)).OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			// Entries are decoded one AttributeTypeAndValue per loop pass until inner.c() returns
			// true. Any previous list is discarded first.
			this.entries = new BVw();
			while (!inner.c())
			{
				AttributeTypeAndValue entry = new AttributeTypeAndValue();
				entry.Ob(inner);
				this.entries.Add(entry);
			}
			inner.g();
		}
	}

	/// <summary>
	/// SEQUENCE (48) of RelativeDistinguishedName sets, the layout of an X.501 name. For example, a
	/// name with two RDNs decodes to names holding two RelativeDistinguishedName objects, each with
	/// its own entries list.
	/// </summary>
	internal sealed class RdnSequence : fTM
	{
		internal BVw names = new BVw();

		public RdnSequence()
		{
			this.d = 48;
		}

		public void Add(RelativeDistinguishedName name)
		{
			this.names.Add(name);
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			for (int index = 0; index < this.names.g(); index++)
			{
				// Entries are written in list order. This is a SEQUENCE, so the order they were
				// added in is the order they are encoded in.
				bool valid = this.names.n(index) is RelativeDistinguishedName;
				if (!valid)
				{
					throw new Boo(222, "Type validation error in RDNSequence.");
				}
				((RelativeDistinguishedName)this.names.n(index)).OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.names = new BVw();
			while (!inner.c())
			{
				RelativeDistinguishedName name = new RelativeDistinguishedName();
				name.Ob(inner);
				this.names.Add(name);
			}
			inner.g();
		}
	}

	/// <summary>
	/// Adds nothing to fTA; serial numbers are read and written exactly as fTA values.
	/// </summary>
	internal sealed class CertificateSerialNumber : fTA
	{
		public CertificateSerialNumber()
		{
		}
	}

	/// <summary>
	/// Identifies a certificate by issuer name (fEM) and then serial number; RecipientInfo and
	/// SignerInfo both embed it.
	/// </summary>
	internal sealed class IssuerAndSerialNumber : fTM
	{
		internal fEM issuer = new fEM();
		internal CertificateSerialNumber serialNumber = new CertificateSerialNumber();

		public IssuerAndSerialNumber()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.issuer.OY(encoded);
			this.serialNumber.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.issuer.Ob(inner);
			this.serialNumber.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// Algorithm identifier with optional parameters. It is not sealed: the key-encryption,
	/// content-encryption, signature, digest, digest-encryption, compression, generic and other
	/// identifiers in this file derive from it without adding members.
	/// </summary>
	internal class AlgorithmIdentifier : fTM
	{
		internal fTP algorithm = new fTP();
		public fTM parameters = new fTM();

		public AlgorithmIdentifier()
		{
			this.d = 48;
			// The constructor gives parameters o(false) and f(true). OY writes parameters only
			// when parameters.g() returns true, and Ob sets the f value again from the input.
			this.parameters.o(false);
			this.parameters.f(true);
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.algorithm.OY(encoded);
			// When hasParameters is false, the sequence holds only the algorithm identifier.
			bool hasParameters = this.parameters.g();
			if (hasParameters)
			{
				this.parameters.OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.algorithm.Ob(inner);
			// Parameters are optional: f receives the negation of inner.c() right after the
			// identifier, and the value then read back through parameters.g() decides whether
			// parameters is decoded.
			this.parameters.f(!inner.c());
			bool hasParameters = this.parameters.g();
			// Both branches end with inner.g(); the present branch also calls parameters.H(inner)
			// after reading the parameters.
			if (!hasParameters)
			{
				inner.g();
			}
			else
			{
				this.parameters.Ob(inner);
				this.parameters.H(inner);
				inner.g();
			}
		}
	}

	/// <summary>
	/// Adds nothing to AlgorithmIdentifier; RecipientInfo uses it for the key-encryption algorithm.
	/// </summary>
	internal sealed class KeyEncryptionAlgorithmIdentifier : AlgorithmIdentifier
	{
		public KeyEncryptionAlgorithmIdentifier()
		{
		}
	}

	internal sealed class ContentEncryptionAlgorithmIdentifier : AlgorithmIdentifier
	{
		public ContentEncryptionAlgorithmIdentifier()
		{
		}
	}

	/// <summary>
	/// Adds nothing to fTn; it holds RecipientInfo's encrypted key octets.
	/// </summary>
	internal sealed class EncryptedKey : fTn
	{
		public EncryptedKey()
		{
		}
	}

	/// <summary>
	/// Adds nothing to fTw. Every version field in this file uses it, including the one
	/// TbsCertificate wraps in tag 160.
	/// </summary>
	internal sealed class CmsVersion : fTw
	{
		public CmsVersion()
		{
		}
	}

	/// <summary>
	/// One recipient: version, issuer and serial number, key-encryption algorithm and encrypted
	/// key, always all four and in that order.
	/// </summary>
	internal sealed class RecipientInfo : fTM
	{
		internal CmsVersion version = new CmsVersion();
		internal IssuerAndSerialNumber issuerAndSerialNumber = new IssuerAndSerialNumber();
		internal KeyEncryptionAlgorithmIdentifier keyEncryptionAlgorithm = new KeyEncryptionAlgorithmIdentifier();
		internal EncryptedKey encryptedKey = new EncryptedKey();

		public RecipientInfo()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.version.OY(encoded);
			this.issuerAndSerialNumber.OY(encoded);
			this.keyEncryptionAlgorithm.OY(encoded);
			this.encryptedKey.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.version.Ob(inner);
			this.issuerAndSerialNumber.Ob(inner);
			this.keyEncryptionAlgorithm.Ob(inner);
			this.encryptedKey.Ob(inner);
			inner.g();
		}
	}

	internal sealed class ContentType : fTP
	{
		public ContentType()
		{
		}
	}

	/// <summary>
	/// Octet content that may be omitted. When O is null or has length 0, OY calls output.n(false)
	/// and writes no octets. Ob calls the base reader only when input.B() returns false.
	/// </summary>
	internal sealed class EncryptedContent : fTn
	{
		public override void OY(fTr output)
		{
			bool isEmpty = this.O == null || this.O.Length == 0;
			if (isEmpty)
			{
				output.n(false);
			}
			else
			{
				base.OY(output);
			}
		}

		public override void Ob(fTr input)
		{
			bool skip = input.B();
			if (!skip)
			{
				base.Ob(input);
			}
		}

		public EncryptedContent()
		{
		}
	}

	/// <summary>
	/// SET (49) of RecipientInfo entries, one per recipient of an EnvelopedData.
	/// </summary>
	internal sealed class RecipientInfos : fTM
	{
		internal BVw recipients = new BVw();

		public RecipientInfos()
		{
			this.d = 49;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			for (int index = 0; index < this.recipients.g(); index++)
			{
				// Only RecipientInfo entries pass; anything else throws Boo 222 before output
				// receives any bytes.
				bool valid = this.recipients.n(index) is RecipientInfo;
				if (!valid)
				{
					throw new Boo(222, "Type validation error in RDNSequence.");
				}
				((RecipientInfo)this.recipients.n(index)).OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.recipients = new BVw();
			while (!inner.c())
			{
				RecipientInfo recipient = new RecipientInfo();
				recipient.Ob(inner);
				this.recipients.Add(recipient);
			}
			inner.g();
		}
	}

	/// <summary>
	/// Content type, content-encryption algorithm and encrypted content, read and written in that
	/// order.
	/// </summary>
	internal sealed class EncryptedContentInfo : fTM
	{
		internal ContentType contentType = new ContentType();
		internal ContentEncryptionAlgorithmIdentifier contentEncryptionAlgorithm = new ContentEncryptionAlgorithmIdentifier();
		internal EncryptedContent encryptedContent = new EncryptedContent();

		public EncryptedContentInfo()
		{
			this.d = 48;
			// 128 is 0x80, the context-specific primitive [0] tag byte, and is given to
			// encryptedContent through L.
			this.encryptedContent.L(128);
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.contentType.OY(encoded);
			this.contentEncryptionAlgorithm.OY(encoded);
			this.encryptedContent.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.contentType.Ob(inner);
			this.contentEncryptionAlgorithm.Ob(inner);
			this.encryptedContent.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// Enveloped message: version, the recipient set, then the encrypted content info. ContentInfo
	/// selects it for identifier 1.2.840.113549.1.7.3.
	/// </summary>
	internal sealed class EnvelopedData : fTM
	{
		internal CmsVersion version = new CmsVersion();
		internal RecipientInfos recipientInfos = new RecipientInfos();
		internal EncryptedContentInfo encryptedContentInfo = new EncryptedContentInfo();

		public EnvelopedData()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.version.OY(encoded);
			this.recipientInfos.OY(encoded);
			this.encryptedContentInfo.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.version.Ob(inner);
			this.recipientInfos.Ob(inner);
			this.encryptedContentInfo.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// Places one inner element under a tag chosen at construction, 0 by default. Ob reads into the
	/// existing inner object through input.A() and does not call g. DecodeAs takes its reader from
	/// input.d(), substitutes the caller's content object, and calls g afterwards.
	/// </summary>
	internal sealed class ExplicitContent : fTM
	{
		internal fTM inner = new fTM();

		public ExplicitContent()
		{
			this.d = 0;
		}

		public ExplicitContent(int tag)
		{
			this.d = tag;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			// Only inner is written into the buffer; d is passed to i afterwards, so the tag given
			// at construction is the one that wraps it.
			this.inner.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr reader = input.A();
			this.A(reader);
			this.inner.Ob(reader);
		}

		/// <summary>
		/// The caller chooses the content's concrete type before decoding. ContentInfo and CertBag
		/// choose it from an object identifier they have already read.
		/// </summary>
		public void DecodeAs(fTr input, fTM content)
		{
			fTr reader = input.d();
			this.A(reader);
			// inner is replaced rather than filled, so after DecodeAs the field holds the caller's
			// object and any earlier inner value is dropped.
			this.inner = content;
			this.inner.Ob(reader);
			reader.g();
		}
	}

	/// <summary>
	/// Adds nothing to fTn; ContentInfo decodes plain data content (1.2.840.113549.1.7.1) into it.
	/// </summary>
	internal sealed class DataContent : fTn
	{
		public DataContent()
		{
		}
	}

	/// <summary>
	/// Content type identifier followed by optional content under tag 160. When content is present,
	/// Ob maps the identifier to a concrete type: 1.2.840.113549.1.7.3 to EnvelopedData,
	/// 1.2.840.113549.1.7.2 to SignedData, 1.2.840.113549.1.7.1 to DataContent,
	/// 1.2.840.113549.1.9.16.1.9 to CompressedData and 1.2.840.113549.1.7.6 to EncryptedData.
	/// </summary>
	internal sealed class ContentInfo : fTM
	{
		internal ContentType contentType = new ContentType();
		internal ExplicitContent content = new ExplicitContent(160);
		internal bool isInner = false;

		public ContentInfo()
		{
			this.d = 48;
		}

		public ContentInfo(bool inner)
		{
			this.d = 48;
			this.isInner = inner;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.contentType.OY(encoded);
			// Content is written only when content.g() returns true; otherwise the sequence holds
			// only the content type.
			bool hasContent = this.content.g();
			if (hasContent)
			{
				this.content.OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.contentType.Ob(inner);
			// Presence follows !inner.c() after the type. When content is absent, no identifier
			// check happens, so any content type is accepted without error.
			this.content.f(!inner.c());
			Boo error;
			bool hasContent = this.content.g();
			if (!hasContent)
			{
				inner.g();
			}
			else
			{
				error = null;
				// Example: a contentType.U of 1.2.840.113549.1.7.2 makes content.inner a new
				// SignedData. That object's own contentInfo is decoded by this same method, so
				// nested content recurses through this chain.
				if (this.contentType.U.Equals("1.2.840.113549.1.7.3"))
				{
					this.content.DecodeAs(inner, new EnvelopedData());
				}
				else if (this.contentType.U.Equals("1.2.840.113549.1.7.2"))
				{
					this.content.DecodeAs(inner, new SignedData());
				}
				else if (this.contentType.U.Equals("1.2.840.113549.1.7.1"))
				{
					this.content.DecodeAs(inner, new DataContent());
				}
				else if (this.contentType.U.Equals("1.2.840.113549.1.9.16.1.9"))
				{
					this.content.DecodeAs(inner, new CompressedData());
				}
				else if (this.contentType.U.Equals("1.2.840.113549.1.7.6"))
				{
					this.content.DecodeAs(inner, new EncryptedData());
				}
				else
				{
					// Any identifier outside the five listed throws Boo 224, naming the identifier
					// in the message.
					error = new Boo(224, "Unrecognized Content-Type object identifier " + this.contentType.U);
				}
				// inner.g() runs before the stored error is thrown, so the error path and the
				// success path both reach it.
				inner.g();
				if (error == null)
				{
					return;
				}
				throw error;
			}
		}
	}

	/// <summary>
	/// RSA public key as a sequence of modulus then public exponent, both fTA. SubjectPublicKeyInfo
	/// builds it from the key bit string.
	/// </summary>
	internal sealed class RsaPublicKey : fTM
	{
		internal fTA modulus = new fTA();
		internal fTA publicExponent = new fTA();

		public RsaPublicKey()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.modulus.OY(encoded);
			this.publicExponent.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.modulus.Ob(inner);
			this.publicExponent.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// Certificate validity period: notBefore then notAfter, both fTx, with no optional members.
	/// </summary>
	internal sealed class Validity : fTM
	{
		internal fTx notBefore = new fTx();
		internal fTx notAfter = new fTx();

		public Validity()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.notBefore.OY(encoded);
			this.notAfter.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.notBefore.Ob(inner);
			this.notAfter.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// Algorithm identifier plus a bit string whose bytes are parsed a second time into publicKey
	/// according to the algorithm. publicKey stays null until Ob succeeds, and OY never reads it;
	/// OY writes only algorithm and subjectPublicKey.
	/// </summary>
	internal sealed class SubjectPublicKeyInfo : fTM
	{
		internal AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
		internal fTS subjectPublicKey = new fTS();
		internal fTM publicKey = null;

		public SubjectPublicKeyInfo()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.algorithm.OY(encoded);
			this.subjectPublicKey.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.algorithm.Ob(inner);
			this.subjectPublicKey.Ob(inner);
			byte[] bits = this.subjectPublicKey.Y;
			// The first content byte of a DER BIT STRING gives the count of unused bits. A nonzero
			// value here is rejected with Boo 225.
			bool hasUnusedBits = bits[0] != 0;
			if (hasUnusedBits)
			{
				throw new Boo(225, "Unrecognized public key format.");
			}
			// Example: a 271-byte Y whose first byte is 0 yields a 270-byte keyBytes holding Y[1]
			// through Y[270]. That array then gets its own fTr reader, separate from inner.
			byte[] keyBytes = new byte[bits.Length - 1];
			BVM.h(bits, 1, keyBytes, 0, keyBytes.Length);
			fTr keyReader = new fTr(keyBytes);
			// 1.2.840.113549.1.1.1 is rsaEncryption and yields an RsaPublicKey. 1.2.840.10040.4.1
			// is DSA and yields a single fTA. Any other algorithm throws Boo 225 before inner.g()
			// runs.
			if (this.algorithm.algorithm.U.Equals("1.2.840.113549.1.1.1"))
			{
				this.publicKey = new RsaPublicKey();
				this.publicKey.Ob(keyReader);
			}
			else if (this.algorithm.algorithm.U.Equals("1.2.840.10040.4.1"))
			{
				this.publicKey = new fTA();
				this.publicKey.Ob(keyReader);
			}
			else
			{
				throw new Boo(225, "Unrecognized public key format.");
			}
			inner.g();
		}
	}

	/// <summary>
	/// The signed body of an X.509 certificate: an optional version under 160, then serial number,
	/// signature algorithm, issuer, validity, subject and public key info, then optional members
	/// under 161, 162 and 163.
	/// </summary>
	internal sealed class TbsCertificate : fTM
	{
		internal ExplicitContent version = new ExplicitContent(160);
		internal CertificateSerialNumber serialNumber = new CertificateSerialNumber();
		internal AlgorithmIdentifier signature = new AlgorithmIdentifier();
		internal fEM issuer = new fEM();
		internal Validity validity = new Validity();
		internal fEM subject = new fEM();
		internal SubjectPublicKeyInfo subjectPublicKeyInfo = new SubjectPublicKeyInfo();
		internal fTl issuerUniqueId = new fTl();
		internal fTl subjectUniqueId = new fTl();
		internal fTl extensions = new fTl();

		public TbsCertificate()
		{
			this.d = 48;
			// 161, 162 and 163 are the context-specific constructed tag bytes for [1], [2] and
			// [3]. All three members start with f(false).
			this.issuerUniqueId.L(161);
			this.subjectUniqueId.L(162);
			this.extensions.L(163);
			this.issuerUniqueId.f(false);
			this.subjectUniqueId.f(false);
			this.extensions.f(false);
			// version always wraps a CmsVersion. ExplicitContent.Ob reads into the existing inner,
			// so a decoded version lands in this pre-made object.
			this.version.inner = new CmsVersion();
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			// The version is written only when version.I is true. On decode, Ob passes false to
			// version.f when no 160 element leads the sequence.
			if (this.version.I)
			{
				this.version.OY(encoded);
			}
			this.serialNumber.OY(encoded);
			this.signature.OY(encoded);
			this.issuer.OY(encoded);
			this.validity.OY(encoded);
			this.subject.OY(encoded);
			this.subjectPublicKeyInfo.OY(encoded);
			encoded.i(this.d);
			if (this.issuerUniqueId.g())
			{
				this.issuerUniqueId.L(161);
				this.issuerUniqueId.OY(encoded);
			}
			if (this.subjectUniqueId.g())
			{
				this.subjectUniqueId.L(162);
				this.subjectUniqueId.OY(encoded);
			}
			if (this.extensions.g())
			{
				this.extensions.L(163);
				this.extensions.OY(encoded);
			}
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			// The version is optional: it is read only when inner.QA() returns 160, and otherwise
			// version.f(false) records that it is absent.
			if (inner.QA() == 160)
			{
				this.version.Ob(inner);
			}
			else
			{
				this.version.f(false);
			}
			this.serialNumber.Ob(inner);
			this.signature.Ob(inner);
			this.issuer.Ob(inner);
			this.validity.Ob(inner);
			this.subject.Ob(inner);
			this.subjectPublicKeyInfo.Ob(inner);
			// The three trailing optional members are tested in the fixed order 161, 162, 163.
			// Each can be present or absent independently, but they are only recognised in that
			// order.
			if (inner.QA() == 161)
			{
				this.issuerUniqueId.f(true);
				this.issuerUniqueId.Ob(inner);
			}
			if (inner.QA() == 162)
			{
				this.subjectUniqueId.f(true);
				this.subjectUniqueId.Ob(inner);
			}
			if (inner.QA() == 163)
			{
				this.extensions.f(true);
				this.extensions.Ob(inner);
			}
			inner.g();
		}
	}

	/// <summary>
	/// Full certificate: the to-be-signed body, the signature algorithm and the signature bit
	/// string, in that order.
	/// </summary>
	internal sealed class CertificateStructure : fTM
	{
		internal TbsCertificate tbsCertificate = new TbsCertificate();
		internal AlgorithmIdentifier signatureAlgorithm = new AlgorithmIdentifier();
		internal fTS signatureValue = new fTS();

		public CertificateStructure()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.tbsCertificate.OY(encoded);
			this.signatureAlgorithm.OY(encoded);
			this.signatureValue.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.tbsCertificate.Ob(inner);
			this.signatureAlgorithm.Ob(inner);
			this.signatureValue.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// Adds nothing to AlgorithmIdentifier; ExtendedCertificate uses it for its signature
	/// algorithm.
	/// </summary>
	internal sealed class SignatureAlgorithmIdentifier : AlgorithmIdentifier
	{
		public SignatureAlgorithmIdentifier()
		{
		}
	}

	/// <summary>
	/// Extended certificate body: version, an embedded CertificateStructure, then attributes as an
	/// fTl, all read unconditionally.
	/// </summary>
	internal sealed class ExtendedCertificateInfo : fTM
	{
		internal CmsVersion version = new CmsVersion();
		internal CertificateStructure certificate = new CertificateStructure();
		internal fTl attributes = new fTl();

		public ExtendedCertificateInfo()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.version.OY(encoded);
			this.certificate.OY(encoded);
			this.attributes.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.version.Ob(inner);
			this.certificate.Ob(inner);
			this.attributes.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// Extended certificate: info, signature algorithm and signature bit string, mirroring
	/// CertificateStructure's three-part layout.
	/// </summary>
	internal sealed class ExtendedCertificate : fTM
	{
		internal ExtendedCertificateInfo info = new ExtendedCertificateInfo();
		internal SignatureAlgorithmIdentifier signatureAlgorithm = new SignatureAlgorithmIdentifier();
		internal fTS signature = new fTS();

		public ExtendedCertificate()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.info.OY(encoded);
			this.signatureAlgorithm.OY(encoded);
			this.signature.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.info.Ob(inner);
			this.signatureAlgorithm.Ob(inner);
			this.signature.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// Choice between a plain certificate and an extended certificate, with no wrapper of its own:
	/// whichever is chosen is written straight into output.
	/// </summary>
	internal sealed class ExtendedCertificateOrCertificate : fTH
	{
		internal CertificateStructure certificate = null;
		internal ExtendedCertificate extendedCertificate = null;

		public ExtendedCertificateOrCertificate()
		{
		}

		public override void OY(fTr output)
		{
			bool hasChoice = this.certificate != null || this.extendedCertificate != null;
			if (!hasChoice)
			{
				throw new Boo(226, "None of the choices were specified in ExtendedCertificateOrCertificate.");
			}
			// When both fields are set, certificate is written and extendedCertificate is ignored.
			// When neither is set, the check above throws Boo 226.
			if (this.certificate != null)
			{
				this.certificate.OY(output);
			}
			else if (this.extendedCertificate != null)
			{
				this.extendedCertificate.OY(output);
			}
		}

		public override void Ob(fTr input)
		{
			// Both fields are cleared first, so after a decode exactly one of them is non-null.
			// Example: a tag of 160 builds an ExtendedCertificate, 48 builds a
			// CertificateStructure, and anything else throws Boo 222.
			this.certificate = null;
			this.extendedCertificate = null;
			if (input.QA() == 160)
			{
				this.extendedCertificate = new ExtendedCertificate();
				this.extendedCertificate.Ob(input);
			}
			else if (input.QA() == 48)
			{
				this.certificate = new CertificateStructure();
				this.certificate.Ob(input);
			}
			else
			{
				throw new Boo(222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
			}
		}
	}

	/// <summary>
	/// SET (49) of certificate choices, with Count returning the number of stored items. SignedData
	/// replaces d with 160.
	/// </summary>
	internal sealed class ExtendedCertificatesAndCertificates : fTM
	{
		internal BVw items = new BVw();

		public ExtendedCertificatesAndCertificates()
		{
			this.d = 49;
		}

		public int Count()
		{
			int count = this.items.g();
			return count;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			for (int index = 0; index < this.items.g(); index++)
			{
				bool valid = this.items.n(index) is fTM;
				if (!valid)
				{
					throw new Boo(222, "Type validation error in ExtendedCertificatesAndCertificates.");
				}
				((ExtendedCertificateOrCertificate)this.items.n(index)).OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.items = new BVw();
			while (!inner.c())
			{
				ExtendedCertificateOrCertificate item = new ExtendedCertificateOrCertificate();
				item.Ob(inner);
				this.items.Add(item);
			}
			inner.g();
		}
	}

	internal sealed class DigestAlgorithmIdentifier : AlgorithmIdentifier
	{
		public DigestAlgorithmIdentifier()
		{
		}
	}

	/// <summary>
	/// SET (49) of DigestAlgorithmIdentifier entries. Ob reads them until inner.c() returns true,
	/// replacing any previous list.
	/// </summary>
	internal sealed class DigestAlgorithmIdentifiers : fTM
	{
		internal BVw algorithms = new BVw();

		public DigestAlgorithmIdentifiers()
		{
			this.d = 49;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			for (int index = 0; index < this.algorithms.g(); index++)
			{
				bool valid = this.algorithms.n(index) is DigestAlgorithmIdentifier;
				if (!valid)
				{
					throw new Boo(222, "Type validation error in DigestAlgorithmIdentifiers.");
				}
				((DigestAlgorithmIdentifier)this.algorithms.n(index)).OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.algorithms = new BVw();
			while (!inner.c())
			{
				DigestAlgorithmIdentifier algorithm = new DigestAlgorithmIdentifier();
				algorithm.Ob(inner);
				this.algorithms.Add(algorithm);
			}
			inner.g();
		}
	}

	/// <summary>
	/// Adds nothing to fTn; it holds the signature octets in SignerInfo.
	/// </summary>
	internal sealed class EncryptedDigest : fTn
	{
		public EncryptedDigest()
		{
		}
	}

	internal sealed class DigestEncryptionAlgorithmIdentifier : AlgorithmIdentifier
	{
		public DigestEncryptionAlgorithmIdentifier()
		{
		}
	}

	/// <summary>
	/// One signer: version, issuer and serial, digest algorithm, optional authenticated attributes
	/// under 160, digest-encryption algorithm, encrypted digest, and optional unauthenticated
	/// attributes under 161.
	/// </summary>
	internal sealed class SignerInfo : fTM
	{
		internal CmsVersion version = new CmsVersion();
		internal IssuerAndSerialNumber issuerAndSerialNumber = new IssuerAndSerialNumber();
		internal DigestAlgorithmIdentifier digestAlgorithm = new DigestAlgorithmIdentifier();
		internal AttributeSet authenticatedAttributes = new AttributeSet();
		internal DigestEncryptionAlgorithmIdentifier digestEncryptionAlgorithm = new DigestEncryptionAlgorithmIdentifier();
		internal EncryptedDigest encryptedDigest = new EncryptedDigest();
		internal fTl unauthenticatedAttributes = new fTl();

		public SignerInfo()
		{
			this.d = 48;
			this.authenticatedAttributes.f(false);
			this.unauthenticatedAttributes.f(false);
			// authenticatedAttributes is an AttributeSet whose SET value 49 is replaced by 160, so
			// it is encoded as the [0] element rather than a bare SET. OY gives both blocks their
			// tag again through L just before writing them.
			this.authenticatedAttributes.d = 160;
			this.unauthenticatedAttributes.d = 161;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.version.OY(encoded);
			this.issuerAndSerialNumber.OY(encoded);
			this.digestAlgorithm.OY(encoded);
			if (this.authenticatedAttributes.g())
			{
				this.authenticatedAttributes.L(160);
				this.authenticatedAttributes.OY(encoded);
			}
			this.digestEncryptionAlgorithm.OY(encoded);
			this.encryptedDigest.OY(encoded);
			if (this.unauthenticatedAttributes.g())
			{
				this.unauthenticatedAttributes.L(161);
				this.unauthenticatedAttributes.OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.version.Ob(inner);
			this.issuerAndSerialNumber.Ob(inner);
			this.digestAlgorithm.Ob(inner);
			// The presence of each optional block is taken from the tag at its position, and f is
			// set on both branches. A reused SignerInfo therefore keeps no presence state from an
			// earlier decode.
			if (inner.QA() == 160)
			{
				this.authenticatedAttributes.f(true);
				this.authenticatedAttributes.Ob(inner);
			}
			else
			{
				this.authenticatedAttributes.f(false);
			}
			this.digestEncryptionAlgorithm.Ob(inner);
			this.encryptedDigest.Ob(inner);
			if (inner.QA() == 161)
			{
				this.unauthenticatedAttributes.f(true);
				this.unauthenticatedAttributes.Ob(inner);
			}
			else
			{
				this.unauthenticatedAttributes.f(false);
			}
			inner.g();
		}
	}

	/// <summary>
	/// SET (49) of SignerInfo entries. Only SignerInfo objects pass the OY type check; any other
	/// entry throws Boo 222.
	/// </summary>
	internal sealed class SignerInfos : fTM
	{
		internal BVw signers = new BVw();

		public SignerInfos()
		{
			this.d = 49;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			for (int index = 0; index < this.signers.g(); index++)
			{
				bool valid = this.signers.n(index) is SignerInfo;
				if (!valid)
				{
					throw new Boo(222, "Type validation error in SignerInfos.");
				}
				((SignerInfo)this.signers.n(index)).OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.signers = new BVw();
			while (!inner.c())
			{
				SignerInfo signer = new SignerInfo();
				signer.Ob(inner);
				this.signers.Add(signer);
			}
			inner.g();
		}
	}

	/// <summary>
	/// SignedData: version, digest algorithms, encapsulated ContentInfo, optional certificates
	/// under 160, optional CRLs under 161, then signer infos. contentInfo is a full ContentInfo, so
	/// embedded content goes through the same identifier dispatch.
	/// </summary>
	internal sealed class SignedData : fTM
	{
		internal CmsVersion version = new CmsVersion();
		internal DigestAlgorithmIdentifiers digestAlgorithms = new DigestAlgorithmIdentifiers();
		internal ContentInfo contentInfo = new ContentInfo(true);
		internal ExtendedCertificatesAndCertificates certificates = new ExtendedCertificatesAndCertificates();
		internal fTl crls = new fTl();
		internal SignerInfos signerInfos = new SignerInfos();

		public SignedData()
		{
			this.d = 48;
			this.certificates.d = 160;
			this.crls.f(false);
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.version.OY(encoded);
			this.digestAlgorithms.OY(encoded);
			this.contentInfo.OY(encoded);
			if (this.certificates.g())
			{
				this.certificates.L(160);
				this.certificates.OY(encoded);
			}
			if (this.crls.g())
			{
				this.crls.L(161);
				this.crls.OY(encoded);
			}
			this.signerInfos.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.version.Ob(inner);
			this.digestAlgorithms.Ob(inner);
			this.contentInfo.Ob(inner);
			// certificates and crls are optional and are recognised only in this order, both
			// before signerInfos, which must always be present.
			if (inner.QA() == 160)
			{
				this.certificates.f(true);
				this.certificates.Ob(inner);
			}
			else
			{
				this.certificates.f(false);
			}
			if (inner.QA() == 161)
			{
				this.crls.f(true);
				this.crls.Ob(inner);
			}
			else
			{
				this.crls.f(false);
			}
			this.signerInfos.Ob(inner);
			inner.g();
		}
	}

	internal sealed class Digest : fTn
	{
		public Digest()
		{
		}
	}

	/// <summary>
	/// Digest algorithm followed by digest octets, always both.
	/// </summary>
	internal sealed class DigestInfo : fTM
	{
		internal DigestAlgorithmIdentifier digestAlgorithm = new DigestAlgorithmIdentifier();
		internal Digest digest = new Digest();

		public DigestInfo()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.digestAlgorithm.OY(encoded);
			this.digest.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.digestAlgorithm.Ob(inner);
			this.digest.Ob(inner);
			inner.g();
		}
	}

	internal sealed class CompressionAlgorithmIdentifier : AlgorithmIdentifier
	{
		public CompressionAlgorithmIdentifier()
		{
		}
	}

	/// <summary>
	/// Version, compression algorithm and an encapsulated ContentInfo. That ContentInfo is decoded
	/// with the same dispatch, so compressed content can itself hold signed or enveloped data.
	/// </summary>
	internal sealed class CompressedData : fTM
	{
		internal CmsVersion version = new CmsVersion();
		internal CompressionAlgorithmIdentifier compressionAlgorithm = new CompressionAlgorithmIdentifier();
		internal ContentInfo encapContentInfo = new ContentInfo();

		public CompressedData()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.version.OY(encoded);
			this.compressionAlgorithm.OY(encoded);
			this.encapContentInfo.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.version.Ob(inner);
			this.compressionAlgorithm.Ob(inner);
			this.encapContentInfo.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// Version followed by an EncryptedContentInfo. It has no recipients, unlike EnvelopedData.
	/// </summary>
	internal sealed class EncryptedData : fTM
	{
		internal CmsVersion version = new CmsVersion();
		internal EncryptedContentInfo encryptedContentInfo = new EncryptedContentInfo();

		public EncryptedData()
		{
			this.d = 48;
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.version.OY(encoded);
			this.encryptedContentInfo.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.version.Ob(inner);
			this.encryptedContentInfo.Ob(inner);
			inner.g();
		}
	}

	internal sealed class GenericAlgorithmIdentifier : AlgorithmIdentifier
	{
		public GenericAlgorithmIdentifier()
		{
		}
	}

	/// <summary>
	/// Certificate extension: identifier, optional critical flag, then value octets.
	/// </summary>
	internal sealed class Extension : fTM
	{
		internal fTP extnId = new fTP();
		internal fTM critical = new fTM();
		internal fTn extnValue = new fTn();

		public Extension()
		{
			this.d = 48;
			// 1 is the universal BOOLEAN tag. OY writes critical only when critical.g() returns
			// true, and Ob reads it only when inner.QA() returns 1.
			this.critical.L(1);
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			this.extnId.OY(encoded);
			if (this.critical.g())
			{
				this.critical.OY(encoded);
			}
			this.extnValue.OY(encoded);
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.extnId.Ob(inner);
			if (inner.QA() == 1)
			{
				this.critical.f(true);
				this.critical.Ob(inner);
			}
			else
			{
				this.critical.f(false);
			}
			this.extnValue.Ob(inner);
			inner.g();
		}
	}

	/// <summary>
	/// SEQUENCE (48) of Extension items, kept and encoded in the order they were added.
	/// </summary>
	internal sealed class Extensions : fTM
	{
		internal BVw items = new BVw();

		public Extensions()
		{
			this.d = 48;
		}

		public void Add(Extension extension)
		{
			this.items.Add(extension);
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			for (int index = 0; index < this.items.g(); index++)
			{
				bool valid = this.items.n(index) is Extension;
				if (!valid)
				{
					throw new Boo(222, "Type validation error in Extensions.");
				}
				((Extension)this.items.n(index)).OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.items = new BVw();
			while (!inner.c())
			{
				Extension extension = new Extension();
				extension.Ob(inner);
				this.items.Add(extension);
			}
			inner.g();
		}
	}

	/// <summary>
	/// SEQUENCE (48) of purpose object identifiers. An empty list encodes as an empty sequence, and
	/// decoding replaces any previous purposes.
	/// </summary>
	internal sealed class ExtKeyUsage : fTM
	{
		internal BVw purposes = new BVw();

		public ExtKeyUsage()
		{
			this.d = 48;
		}

		public void Add(fTP purpose)
		{
			this.purposes.Add(purpose);
		}

		public override void OY(fTr output)
		{
			fTr encoded = new fTr();
			for (int index = 0; index < this.purposes.g(); index++)
			{
				bool valid = this.purposes.n(index) is fTP;
				if (!valid)
				{
					throw new Boo(222, "Type validation error in ExtKeyUsage.");
				}
				((fTP)this.purposes.n(index)).OY(encoded);
			}
			encoded.i(this.d);
			output.k(encoded.lB(), encoded.lk(), encoded.lW(), encoded.lI());
		}

		public override void Ob(fTr input)
		{
			fTr inner = input.d();
			this.A(inner);
			this.purposes = new BVw();
			while (!inner.c())
			{
				fTP purpose = new fTP();
				purpose.Ob(inner);
				this.purposes.Add(purpose);
			}
			inner.g();
		}
	}

	internal sealed class GenericOctetString : fTn
	{
		public GenericOctetString()
		{
		}
	}

	internal sealed class OtherAlgorithmIdentifier : AlgorithmIdentifier
	{
		public OtherAlgorithmIdentifier()
		{
		}
	}
}
