/*
 * Decodes a certificate body in fixed order: an optional 0xA0 version, then serial, signature
 * algorithm, issuer, validity, subject and subject key, then three optional sets tagged 0xA1, 0xA2
 * and 0xA3. A required child that is still incomplete ends the call at its offset. Private flags
 * record which optional tags were already tested, so a later call with more data resumes at the
 * same point. Encode writes the version only when Version.U holds, then the required fields and
 * the optional sets.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// A class representing the ASN.1 TBSCertificate type
	/// </summary>
	internal sealed class TbsCertificate2 : Asn1Object
	{
		#region Protected Fields

		internal TaggedObject Version = new TaggedObject(0xA0);
		internal CertificateSerial SerialNumber = new CertificateSerial();
		internal AlgorithmIdentifier Signature = new AlgorithmIdentifier();
		internal DistinguishedName Issuer = new DistinguishedName();
		internal BinaryPair Validity = new BinaryPair();
		internal DistinguishedName Subject = new DistinguishedName();
		internal SubjectPublicKeyInfo2 SubjectKey = new SubjectPublicKeyInfo2();
		internal AttributeSet2 IssuerUniqueId = new AttributeSet2();
		internal AttributeSet2 SubjectUniqueId = new AttributeSet2();
		internal AttributeSet2 Extensions = new AttributeSet2();

		#endregion

		#region Private Data

		/// <summary>
		/// Each of these flags is set once its tag test has run. The presence choice is then kept
		/// across partial decodes.
		/// </summary>
		private bool issuerUniqueIdChecked = false;
		private bool subjectUniqueIdChecked = false;
		private bool extensionsChecked = false;
		private bool versionStarted = false;

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public TbsCertificate2()
		{
			fqj = 0x30;
			// The optional sets get tags 0xA1, 0xA2 and 0xA3 and start with t(false). Only a
			// matching tag in the data switches one on.
			this.IssuerUniqueId.G(0xA1);
			this.SubjectUniqueId.G(0xA2);
			this.Extensions.G(0xA3);
			this.IssuerUniqueId.t(false);
			this.SubjectUniqueId.t(false);
			this.Extensions.t(false);

			// The version wrapper decodes its content as an Integer2 through TaggedObject.Decode.
			this.Version.Inner = new Integer2();
		}

		#endregion

		#region Public Methods
		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			if(this.Version.U)
			{
				this.Version.Encode(builder);
			}
			this.SerialNumber.Encode(builder);
			this.Signature.Encode(builder);
			this.Issuer.Encode(builder);
			this.Validity.Encode(builder);
			this.Subject.Encode(builder);
			this.SubjectKey.Encode(builder);

			builder.VOS(fqj);
			if(this.IssuerUniqueId.j())
			{
				this.IssuerUniqueId.G(0xA1);
				this.IssuerUniqueId.Encode(builder);
			}
			if(this.SubjectUniqueId.j())
			{
				this.SubjectUniqueId.G(0xA2);
				this.SubjectUniqueId.Encode(builder);
			}
			if(this.Extensions.j())
			{
				this.Extensions.G(0xA3);
				this.Extensions.Encode(builder);
			}

			writer.VOm(builder.VdK());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// With no byte at offset, the call returns at once, before any tag test.
			if(offset >= data.Length)
			{
				return offset;
			}

			// The [0] version is optional; when another tag comes first it is marked absent. A
			// version only partly present is resumed on the next call.
			if(versionStarted || t(data, offset) == 0xA0)
			{
				versionStarted = true;
				offset = this.Version.Decode(data, offset);
				if(!this.Version.O)
				{
					return offset;
				}
			}
			else
			{
				if(!this.Version.O)
				{
					this.Version.t(false);
				}
			}
			// SerialNumber through SubjectKey are required, and the offset where the first
			// incomplete one stopped is returned.
			offset = this.SerialNumber.Decode(data, offset);
			if(!this.SerialNumber.O)
			{
				return offset;
			}

			offset = this.Signature.Decode(data, offset);
			if(!this.Signature.O)
			{
				return offset;
			}

			offset = this.Issuer.Decode(data, offset);
			if(!this.Issuer.O)
			{
				return offset;
			}

			offset = this.Validity.Decode(data, offset);
			if(!this.Validity.O)
			{
				return offset;
			}

			offset = this.Subject.Decode(data, offset);
			if(!this.Subject.O)
			{
				return offset;
			}

			offset = this.SubjectKey.Decode(data, offset);
			if(!this.SubjectKey.O)
			{
				return offset;
			}

			// Each optional test needs a byte at offset. When the data ends here, the call returns
			// before the flag is set. Example: offset equal to data.Length after SubjectKey
			// returns that offset with issuerUniqueIdChecked still false.
			if(!issuerUniqueIdChecked)
			{
				if(offset >= data.Length)
				{
					return offset;
				}
				this.CheckIssuerUniqueId(data, offset);
			}

			// The set's result is used without checking its O.
			if(this.IssuerUniqueId.j())
			{
				offset = this.IssuerUniqueId.Decode(data, offset);
			}

			if(!subjectUniqueIdChecked)
			{
				if(offset >= data.Length)
				{
					return offset;
				}
				this.CheckSubjectUniqueId(data, offset);
			}

			if(this.SubjectUniqueId.j())
			{
				offset = this.SubjectUniqueId.Decode(data, offset);
			}


			if(!extensionsChecked)
			{
				if(offset >= data.Length)
				{
					return offset;
				}

				this.CheckExtensions(data, offset);
			}

			if(this.Extensions.j())
			{
				offset = this.Extensions.Decode(data, offset);
			}

			offset = this.Y(data, offset);

			return offset;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Unlike TaggedEnvelopedData, these checks only switch a set on; a non-matching byte
		/// leaves the constructor's t(false).
		/// </summary>
		private void CheckIssuerUniqueId(byte[] data, int offset)
		{
			if(t(data, offset) == 0xA1)
			{
				this.IssuerUniqueId.t(true);
			}

			issuerUniqueIdChecked = true;
		}

		private void CheckSubjectUniqueId(byte[] data, int offset)
		{
			if(t(data, offset) == 0xA2)
			{
				this.SubjectUniqueId.t(true);
			}

			subjectUniqueIdChecked = true;
		}

		private void CheckExtensions(byte[] data, int offset)
		{
			// Example: if the byte after SubjectKey gives 0xA3, the two earlier checks fail. Both
			// unique IDs stay off, and Extensions is read from that same offset.
			if(t(data, offset) == 0xA3)
			{
				this.Extensions.t(true);
			}

			extensionsChecked = true;
		}
		#endregion
	}
}
