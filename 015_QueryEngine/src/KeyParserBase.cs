/*
 * Turns RSA, DSA and EC key material into provider key objects; the inputs are DER byte arrays,
 * DerSequenceReader streams, .NET RSAParameters or DSAParameters, or loose components. Each
 * concrete constructor only fills the BigNumber, point or curve fields of its algorithm base and
 * then calls that base's Initialize. Initialize checks that the required fields are present,
 * derives what it can, and asks a CryptoProvider from CreateProvider for a public Context and,
 * when a private value exists, private Parameters. Most failures surface as CryptoException with
 * code 280. The trailing ByteCodec types stand apart and delegate writing and reading a long in a
 * byte range to ByteConverter.
 */
using System;

#pragma warning disable 1591

namespace QueryEngine
{

	/// <summary>
	/// Shared result holder for every parser: Context comes from the provider's OR call with public
	/// values and Parameters from its Ol call with private values. Either stays null when the key
	/// lacks that half; for example, a public-only key leaves Parameters null.
	/// </summary>
	internal abstract class KeyParserBase
	{
		protected internal KeyMaterial Parameters = null;
		protected internal KeyPairHandle Context = null;
		/// <summary>
		/// Stays 0 here; the RSA, DSA and EC base constructors set it to 1, 2 and 3, and no other
		/// value is assigned in this code.
		/// </summary>
		protected internal int Kind = 0;
		public abstract int KeySize();
		public KeyMaterial GetParameters()
		{
			return this.Parameters;
		}
		public KeyPairHandle GetContext()
		{
			return this.Context;
		}
		public int GetKind()
		{
			return this.Kind;
		}
		/// <summary>
		/// A null or empty providerName uses the single-argument factory, and any other name, even
		/// whitespace, uses the two-argument one. Nothing is caught here; every Initialize calls
		/// this inside its try, so a provider failure becomes CryptoException 280.
		/// </summary>
		protected internal static CryptoProvider CreateProvider(string algorithm, string providerName)
		{
			CryptoProvider provider;
			if ((providerName != null) && (providerName.Length > 0))
				provider = CryptoProvider.S(algorithm, providerName);
			else
				provider = CryptoProvider.j(algorithm);
			return provider;
		}
	}

	/// <summary>
	/// Fields follow the PKCS#1 private key layout n, e, d, p, q, dP, dQ, qInv. Subclasses fill any
	/// subset, and Initialize decides which provider objects can be built from it.
	/// </summary>
	internal abstract class RsaKeyBase : KeyParserBase
	{
		protected internal BigNumber Modulus = null;
		protected internal BigNumber PublicExponent = null;
		protected internal BigNumber PrivateExponent = null;
		protected internal BigNumber Prime1 = null;
		protected internal BigNumber Prime2 = null;
		protected internal BigNumber Exponent1 = null;
		protected internal BigNumber Exponent2 = null;
		protected internal BigNumber Coefficient = null;
		protected internal RsaKeyBase()
		{
			this.Kind = 1;
		}
		/// <summary>
		/// Must run after a subclass has set its fields. It needs Modulus and at least one
		/// exponent; a public exponent yields Context and a private exponent yields Parameters, so
		/// a full private key sets both.
		/// </summary>
		protected internal void Initialize(string providerName)
		{
			string message = null;
			CryptoProvider provider = null;
			if (this.Modulus == null)
			{
				message = "RSA key data contained no modulus.";
				throw new CryptoException(280, message);
			}
			if ((this.PublicExponent == null) && (this.PrivateExponent == null))
			{
				message = "RSA key data contained no public or private values.";
				throw new CryptoException(280, message);
			}
			// Everything from provider creation on sits in this try, so any provider or arithmetic
			// failure on a malformed value is reported as the single 'Could not validate' error,
			// and the original exception is dropped.
			try
			{
				provider = KeyParserBase.CreateProvider("RSA", providerName);
				if (this.PublicExponent != null)
					this.Context = provider.OR(new RsaPublicParams(this.Modulus, this.PublicExponent));
				if (this.PrivateExponent != null)
				{
					// The CRT form also needs e, p and q. If any of them is missing, only the
					// modulus and d are passed, and any CRT values already set are ignored.
					if ((this.PublicExponent != null) && (this.Prime1 != null) && (this.Prime2 != null))
					{
						// Missing CRT exponents and the coefficient are filled from d, p and q, so
						// sources whose constructors never set Exponent1 and Exponent2 still reach
						// the CRT form. Values already set are kept as they are, with no check
						// against the others.
						if (this.Exponent1 == null)
						{
							BigNumber primeMinusOne = this.Prime1.e(BigNumber.etd);
							this.Exponent1 = this.PrivateExponent.H(primeMinusOne);
						}
						if (this.Exponent2 == null)
						{
							BigNumber primeMinusOne = this.Prime2.e(BigNumber.etd);
							this.Exponent2 = this.PrivateExponent.H(primeMinusOne);
						}
						if (this.Coefficient == null)
							this.Coefficient = this.Prime2.U(this.Prime1);
						this.Parameters = provider.Ol(new RsaPrivateCrtParams(this.Modulus, this.PublicExponent, this.PrivateExponent, this.Prime1, this.Prime2, this.Exponent1, this.Exponent2, this.Coefficient));
					}
					else
						this.Parameters = provider.Ol(new RsaPrivateParams(this.Modulus, this.PrivateExponent));
				}
			}
			catch (System.Exception)
			{
				message = "Could not validate RSA key data.";
				throw new CryptoException(280, message);
			}
		}
		/// <summary>
		/// Reports the modulus's x() value; the 0 branch applies only to a null Modulus, which a
		/// constructed object cannot have because Initialize throws first.
		/// </summary>
		public override int KeySize()
		{
			int keySize = ((this.Modulus != null) ? this.Modulus.x() : 0);
			return keySize;
		}
	}
	/// <summary>
	/// Accepts two DER layouts. In the wrapped one, the version INTEGER is followed by a SEQUENCE
	/// holding an OID and NULL, then an OCTET STRING whose content is another SEQUENCE with its own
	/// version and the eight RSA integers. In the bare one, the modulus follows the version
	/// directly. Both paths leave content holding the modulus and reader ready to give e, d, p, q,
	/// dP, dQ, qInv.
	/// </summary>
	internal sealed class EncryptedRsaKey : RsaKeyBase
	{
		public EncryptedRsaKey(byte[] data, string providerName)
		{
			string message = null;
			DerCodec reader = new DerCodec(data);
			try
			{
				// Failures on the outer SEQUENCE header or the version are reported with the
				// password message.
				reader.TrimToContent();
				reader.ReadInteger();
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			byte[] content = reader.ReadContentBytes();
			// Bit 0x10 is set in the SEQUENCE tag 0x30 but not in the INTEGER tag 0x02, so this
			// test tells the AlgorithmIdentifier layout from the bare one.
			if ((reader.GetTag() & 16) == 16)
			{
				DerCodec algorithm = new DerCodec(content);
				// The algorithm OID and NULL are read and discarded; the OID is not compared with
				// any RSA identifier.
				algorithm.ReadOidText();
				algorithm.ReadNull();
				content = reader.ReadContentBytes();
				// Bit 0x04 marks the OCTET STRING that wraps the inner key. A fresh reader over
				// its content skips the inner SEQUENCE header and version, so content again holds
				// the modulus.
				if ((reader.GetTag() & 4) == 4)
				{
					reader = new DerCodec(content);
					reader.TrimToContent();
					reader.ReadInteger();
					content = reader.ReadContentBytes();
				}
			}
			// The modulus element's tag must have bit 0x02 set, as INTEGER 0x02 does; the test
			// masks bits rather than comparing the whole tag.
			if ((reader.GetTag() & 2) != 2)
			{
				message = "Unknown ASN.1 format for RSA key.";
				throw new CryptoException(280, message);
			}
			try
			{
				// Each ReadContentBytes call takes the next element, so these lines must follow
				// the DER order exactly; a structure that ends early fails partway through and is
				// reported with the password message.
				this.Modulus = new BigNumber(1, content);
				this.PublicExponent = new BigNumber(1, reader.ReadContentBytes());
				this.PrivateExponent = new BigNumber(1, reader.ReadContentBytes());
				this.Prime1 = new BigNumber(1, reader.ReadContentBytes());
				this.Prime2 = new BigNumber(1, reader.ReadContentBytes());
				this.Exponent1 = new BigNumber(1, reader.ReadContentBytes());
				this.Exponent2 = new BigNumber(1, reader.ReadContentBytes());
				this.Coefficient = new BigNumber(1, reader.ReadContentBytes());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Reads only a public key: either SEQUENCE { AlgorithmIdentifier, BIT STRING } whose bit
	/// string wraps SEQUENCE { n, e }, or that inner SEQUENCE alone. Only Modulus and
	/// PublicExponent are set, so Initialize produces Context and leaves Parameters null.
	/// </summary>
	internal sealed class RsaPkcs8Key : RsaKeyBase
	{
		public RsaPkcs8Key(byte[] data, string providerName)
		{
			string message = null;
			DerCodec reader = new DerCodec(data);
			byte[] content = null;
			try
			{
				reader.TrimToContent();
				content = reader.ReadContentBytes();
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			// The same SEQUENCE test as in EncryptedRsaKey; the OID and NULL are skipped and
			// content moves to the next element.
			if ((reader.GetTag() & 0x10) == 16)
			{
				DerCodec algorithm = new DerCodec(content);
				algorithm.ReadOidText();
				algorithm.ReadNull();
				content = reader.ReadContentBytes();
			}
			// Tag 0x03 is BIT STRING, whose first content byte is the unused-bit count. The copy
			// therefore starts at offset 1 with length minus one, and the SEQUENCE inside is then
			// trimmed so content holds n.
			if ((reader.GetTag() & 3) == 3)
			{
				reader = new DerCodec(ByteConverter.W(content, 1, content.Length - 1));
				reader.TrimToContent();
				content = reader.ReadContentBytes();
			}
			if ((reader.GetTag() & 2) != 2)
			{
				message = "Unknown ASN.1 format for RSA key.";
				throw new CryptoException(280, message);
			}
			try
			{
				this.Modulus = new BigNumber(1, content);
				this.PublicExponent = new BigNumber(1, reader.ReadContentBytes());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Reads six values in the fixed order e, d, n, Coefficient, Prime2, Prime1 after a tP() call
	/// whose result is unused; Prime2 is assigned before Prime1. No CRT exponents are read, so
	/// Initialize derives Exponent1 and Exponent2 from the others.
	/// </summary>
	internal sealed class RsaPrivateKeyFields : RsaKeyBase
	{
		public RsaPrivateKeyFields(byte[] data, string providerName)
		{
			string message = null;
			try
			{
				DerSequenceReader reader = new DerSequenceReader(data);
				reader.tP();
				this.PublicExponent = new BigNumber(1, reader.tl());
				this.PrivateExponent = new BigNumber(1, reader.tl());
				this.Modulus = new BigNumber(1, reader.tl());
				this.Coefficient = new BigNumber(1, reader.tl());
				this.Prime2 = new BigNumber(1, reader.tl());
				this.Prime1 = new BigNumber(1, reader.tl());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// The caller supplies the reader already positioned at the values, and this constructor reads
	/// e before n.
	/// </summary>
	internal sealed class RsaPublicKeyFields : RsaKeyBase
	{
		public RsaPublicKeyFields(DerSequenceReader reader, string providerName)
		{
			string message = null;
			try
			{
				this.PublicExponent = new BigNumber(1, reader.tg());
				this.Modulus = new BigNumber(1, reader.tg());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Public values come from publicReader and private ones from privateReader. Because e, d, p
	/// and q are all set, Initialize takes the CRT path and derives Exponent1 and Exponent2.
	/// </summary>
	internal sealed class RsaCrtPrivateKeyFields : RsaKeyBase
	{
		public RsaCrtPrivateKeyFields(DerSequenceReader publicReader, DerSequenceReader privateReader, string providerName)
		{
			string message = null;
			try
			{
				this.PublicExponent = new BigNumber(1, publicReader.tg());
				this.Modulus = new BigNumber(1, publicReader.tg());
				this.PrivateExponent = new BigNumber(1, privateReader.tg());
				this.Prime1 = new BigNumber(1, privateReader.tg());
				this.Prime2 = new BigNumber(1, privateReader.tg());
				this.Coefficient = new BigNumber(1, privateReader.tg());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Null or zero-length arrays leave the matching field null rather than producing a zero value,
	/// so gaps reach Initialize's checks. DP and DQ are not read; Initialize recomputes them when
	/// Exponent, D, P and Q are present. Example: parameters carrying only Modulus and Exponent
	/// give a public-only key.
	/// </summary>
	internal sealed class RsaParametersKey : RsaKeyBase
	{
		public RsaParametersKey(System.Security.Cryptography.RSAParameters parameters, string providerName)
		{
			string message = null;
			try
			{
				if ((parameters.Exponent != null) && (parameters.Exponent.Length > 0))
					this.PublicExponent = new BigNumber(1, parameters.Exponent);
				if ((parameters.Modulus != null) && (parameters.Modulus.Length > 0))
					this.Modulus = new BigNumber(1, parameters.Modulus);
				if ((parameters.D != null) && (parameters.D.Length > 0))
					this.PrivateExponent = new BigNumber(1, parameters.D);
				if ((parameters.P != null) && (parameters.P.Length > 0))
					this.Prime1 = new BigNumber(1, parameters.P);
				if ((parameters.Q != null) && (parameters.Q.Length > 0))
					this.Prime2 = new BigNumber(1, parameters.Q);
				if ((parameters.InverseQ != null) && (parameters.InverseQ.Length > 0))
					this.Coefficient = new BigNumber(1, parameters.InverseQ);
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// In this base, Prime, SubPrime and Generator are the domain values and PublicValue and
	/// PrivateValue are the key values. Initialize needs all three domain values plus at least one
	/// key value.
	/// </summary>
	internal abstract class DsaKeyBase : KeyParserBase
	{
		protected internal BigNumber PrivateValue = null;
		protected internal BigNumber Prime = null;
		protected internal BigNumber SubPrime = null;
		protected internal BigNumber Generator = null;
		protected internal BigNumber PublicValue = null;
		protected internal DsaKeyBase()
		{
			this.Kind = 2;
		}
		protected internal void Initialize(string providerName)
		{
			string message = null;
			CryptoProvider provider = null;
			if ((this.Prime == null) || (this.SubPrime == null) || (this.Generator == null))
			{
				message = "DSA key data is missing one or more parameters.";
				throw new CryptoException(280, message);
			}
			if ((this.PublicValue == null) && (this.PrivateValue == null))
			{
				message = "DSA key data contained no public or private values.";
				throw new CryptoException(280, message);
			}
			// A private-only key gets its public value from Generator, PrivateValue and Prime
			// here, so the public branch below has something to use. This runs outside the try, so
			// a failure here is not converted to CryptoException 280.
			if (this.PublicValue == null)
				this.PublicValue = this.Generator.e(this.PrivateValue, this.Prime);
			try
			{
				provider = KeyParserBase.CreateProvider("DSA", providerName);
				if (this.PublicValue != null)
					this.Context = provider.OR(new DsaPublicParams(this.PublicValue, this.Prime, this.SubPrime, this.Generator));
				if (this.PrivateValue != null)
					this.Parameters = provider.Ol(new DsaPrivateParams(this.PrivateValue, this.Prime, this.SubPrime, this.Generator));
			}
			catch (System.Exception)
			{
				message = "Could not validate DSA key data.";
				throw new CryptoException(280, message);
			}
		}
		/// <summary>
		/// Size is taken from Prime through x(); 0 applies only to a null Prime, which Initialize
		/// rejects.
		/// </summary>
		public override int KeySize()
		{
			int keySize = ((this.Prime != null) ? this.Prime.x() : 0);
			return keySize;
		}
	}
	/// <summary>
	/// Accepts SEQUENCE { version, AlgorithmIdentifier { OID, SEQUENCE { p, q, g } }, OCTET STRING
	/// { INTEGER x } } or the flat SEQUENCE { version, p, q, g, y, x }. In the flat form
	/// parameterReader is the outer reader itself, so p, q and g follow the version and the same
	/// reader then yields y and x.
	/// </summary>
	internal sealed class DsaEncryptedKey : DsaKeyBase
	{
		internal DsaEncryptedKey(byte[] data, string providerName)
		{
			string message = null;
			try
			{
				DerCodec reader = new DerCodec(data);
				// Aliases reader until an AlgorithmIdentifier is found; after that the two readers
				// walk different structures.
				DerCodec parameterReader = reader;
				// The CryptoException thrown by this inner catch is caught again by the outer
				// catch and replaced by one with the same code and message.
				try
				{
					reader.TrimToContent();
					reader.ReadInteger();
				}
				catch (System.Exception)
				{
					message = "Error decoding key: password was incorrect.";
					throw new CryptoException(280, message);
				}
				byte[] content = reader.ReadContentBytes();
				if ((reader.GetTag() & 16) == 16)
				{
					DerCodec algorithm = new DerCodec(content);
					algorithm.ReadOidText();
					// The element after the OID is the parameter SEQUENCE; its contents become
					// parameterReader, and content takes p.
					parameterReader = new DerCodec(algorithm.ReadContentBytes());
					content = parameterReader.ReadContentBytes();
				}
				if ((parameterReader.GetTag() & 2) != 2)
				{
					message = "Unknown ASN.1 format for DSA key.";
					throw new CryptoException(280, message);
				}
				this.Prime = new BigNumber(1, content);
				this.SubPrime = new BigNumber(1, parameterReader.ReadContentBytes());
				this.Generator = new BigNumber(1, parameterReader.ReadContentBytes());
				// Back on the outer reader, the next element is either the OCTET STRING around x
				// or, in the flat form, y.
				content = reader.ReadContentBytes();
				if ((reader.GetTag() & 4) == 4)
				{
					// A new reader over the OCTET STRING content; its first element, the INTEGER
					// x, goes into content without any header trimming.
					reader = new DerCodec(content);
					content = reader.ReadContentBytes();
				}
				if ((reader.GetTag() & 2) != 2)
				{
					message = "Unknown ASN.1 format for DSA key.";
					throw new CryptoException(280, message);
				}
				// If another element follows, the current value was y and the next must be x;
				// otherwise the single value is x and y is left for Initialize to derive. The flat
				// form therefore sets both, and the wrapped form sets only x.
				if (reader.CanReadNext())
				{
					this.PublicValue = new BigNumber(1, content);
					content = reader.ReadContentBytes();
					if ((reader.GetTag() & 2) != 2)
					{
						message = "Unknown ASN.1 format for DSA key.";
						throw new CryptoException(280, message);
					}
				}
				this.PrivateValue = new BigNumber(1, content);
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Public counterpart: SEQUENCE { AlgorithmIdentifier { OID, SEQUENCE { p, q, g } }, BIT STRING
	/// { INTEGER y } }, or a flat SEQUENCE { p, q, g, y }. Only PublicValue is set among the key
	/// values, so Parameters stays null.
	/// </summary>
	internal sealed class DsaPkcs8Key : DsaKeyBase
	{
		internal DsaPkcs8Key(byte[] data, string providerName)
		{
			string message = null;
			try
			{
				DerCodec reader = new DerCodec(data);
				DerCodec parameterReader = reader;
				byte[] content = null;
				try
				{
					reader.TrimToContent();
					content = reader.ReadContentBytes();
				}
				catch (System.Exception)
				{
					message = "Error decoding key: password was incorrect.";
					throw new CryptoException(280, message);
				}
				if ((reader.GetTag() & 16) == 16)
				{
					DerCodec algorithm = new DerCodec(content);
					algorithm.ReadOidText();
					parameterReader = new DerCodec(algorithm.ReadContentBytes());
					content = parameterReader.ReadContentBytes();
				}
				if ((parameterReader.GetTag() & 2) != 2)
				{
					message = "Unknown ASN.1 format for DSA key.";
					throw new CryptoException(280, message);
				}
				this.Prime = new BigNumber(1, content);
				this.SubPrime = new BigNumber(1, parameterReader.ReadContentBytes());
				this.Generator = new BigNumber(1, parameterReader.ReadContentBytes());
				content = reader.ReadContentBytes();
				// The BIT STRING's leading unused-bit byte is skipped as in RsaPkcs8Key, and the
				// INTEGER y inside is read directly.
				if ((reader.GetTag() & 3) == 3)
				{
					reader = new DerCodec(ByteConverter.W(content, 1, content.Length - 1));
					content = reader.ReadContentBytes();
				}
				if ((reader.GetTag() & 2) != 2)
				{
					message = "Unknown ASN.1 format for DSA key.";
					throw new CryptoException(280, message);
				}
				this.PublicValue = new BigNumber(1, content);
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Two tP() calls with unused results precede the reads. Values arrive as p, g, q, y, x, so
	/// Generator is read before SubPrime, unlike the p, q, g, y order of DsaPublicKeyFields.
	/// </summary>
	internal sealed class DsaPrivateKeyFields : DsaKeyBase
	{
		public DsaPrivateKeyFields(byte[] data, string providerName)
		{
			string message = null;
			DerSequenceReader reader = new DerSequenceReader(data);
			try
			{
				reader.tP();
				reader.tP();
				this.Prime = new BigNumber(1, reader.tl());
				this.Generator = new BigNumber(1, reader.tl());
				this.SubPrime = new BigNumber(1, reader.tl());
				this.PublicValue = new BigNumber(1, reader.tl());
				this.PrivateValue = new BigNumber(1, reader.tl());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Reads p, q, g and y from a caller-positioned reader, so the result carries only a Context.
	/// </summary>
	internal sealed class DsaPublicKeyFields : DsaKeyBase
	{
		public DsaPublicKeyFields(DerSequenceReader reader, string providerName)
		{
			string message = null;
			try
			{
				this.Prime = new BigNumber(1, reader.tg());
				this.SubPrime = new BigNumber(1, reader.tg());
				this.Generator = new BigNumber(1, reader.tg());
				this.PublicValue = new BigNumber(1, reader.tg());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// p, q, g and y come from publicReader and x from privateReader. With both key values set,
	/// Initialize skips derivation and builds both Context and Parameters.
	/// </summary>
	internal sealed class DsaCompositeKey : DsaKeyBase
	{
		public DsaCompositeKey(DerSequenceReader publicReader, DerSequenceReader privateReader, string providerName)
		{
			string message = null;
			try
			{
				this.Prime = new BigNumber(1, publicReader.tg());
				this.SubPrime = new BigNumber(1, publicReader.tg());
				this.Generator = new BigNumber(1, publicReader.tg());
				this.PublicValue = new BigNumber(1, publicReader.tg());
				this.PrivateValue = new BigNumber(1, privateReader.tg());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Null or empty arrays stay null, so parameters carrying only X still pass because Y is
	/// derived. A missing P, Q or G fails in Initialize with its 'missing one or more parameters'
	/// message; Seed, Counter and J are not read.
	/// </summary>
	internal sealed class DsaParametersKey : DsaKeyBase
	{
		public DsaParametersKey(System.Security.Cryptography.DSAParameters parameters, string providerName)
		{
			string message = null;
			try
			{
				if ((parameters.P != null) && (parameters.P.Length > 0))
					this.Prime = new BigNumber(1, parameters.P);
				if ((parameters.Q != null) && (parameters.Q.Length > 0))
					this.SubPrime = new BigNumber(1, parameters.Q);
				if ((parameters.G != null) && (parameters.G.Length > 0))
					this.Generator = new BigNumber(1, parameters.G);
				if ((parameters.Y != null) && (parameters.Y.Length > 0))
					this.PublicValue = new BigNumber(1, parameters.Y);
				if ((parameters.X != null) && (parameters.X.Length > 0))
					this.PrivateValue = new BigNumber(1, parameters.X);
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Curve holds the full domain, and both the public and private provider objects need it.
	/// Initialize rejects a key that lacks it or lacks both the point and the private value.
	/// </summary>
	internal abstract class EcKeyBase : KeyParserBase
	{
		protected internal EcPoint PublicPoint = null;
		protected internal BigNumber EcPrivateValue = null;
		protected internal EcKeyParams Curve = null;
		protected internal EcKeyBase()
		{
			this.Kind = 3;
		}
		protected internal void Initialize(string providerName)
		{
			string message = null;
			CryptoProvider provider = null;
			if (this.Curve == null)
			{
				message = "EC key data contained no EC parameter.";
				throw new CryptoException(280, message);
			}
			if ((this.PublicPoint == null) && (this.EcPrivateValue == null))
			{
				message = "EC key data contained no public or private values.";
				throw new CryptoException(280, message);
			}
			try
			{
				provider = KeyParserBase.CreateProvider("EC", providerName);
				if (this.PublicPoint != null)
					this.Context = provider.OR(new EcPublicParams(this.PublicPoint, this.Curve));
				if (this.EcPrivateValue != null)
					this.Parameters = provider.Ol(new EcPrivateParams(this.EcPrivateValue, this.Curve));
			}
			catch (System.Exception)
			{
				message = "Could not validate EC key data.";
				throw new CryptoException(280, message);
			}
		}
		/// <summary>
		/// Prefers the private value; only a public-only key is measured through the point's o()
		/// value, and 0 means neither is set.
		/// </summary>
		public override int KeySize()
		{
			int result;
			if (this.EcPrivateValue != null)
			{
				result = this.EcPrivateValue.x();
			}
			else if (this.PublicPoint != null)
			{
				result = this.PublicPoint.o().x();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Writes the uncompressed SEC 1 form: byte 0x04, then x, then y. Each coordinate goes
		/// through EcMath.C with the EcMath.F value for curveId, the same figure DecodePoint uses
		/// as the coordinate length.
		/// </summary>
		public static byte[] EncodePoint(byte[] x, byte[] y, int curveId)
		{
			ByteBuilder builder = new ByteBuilder();
			builder.r((byte)4);
			builder.U(EcMath.C(x, EcMath.F(curveId)));
			builder.U(EcMath.C(y, EcMath.F(curveId)));
			byte[] encoded = builder.d();
			return encoded;
		}
		/// <summary>
		/// Accepts only the uncompressed form. Example: with a coordinate length of 32, data must
		/// be 65 bytes starting with 4, and x and y are copied from offsets 1 and 33, 32 bytes
		/// each. A null input returns null, which leaves the point unset.
		/// </summary>
		public static EcPoint DecodePoint(byte[] data, string curveName)
		{
			EcPoint result;
			if (data == null)
			{
				result = null;
			}
			else
			{
				// The checks below see the result of ByteFormat.Nk, not the raw argument.
				data = ByteFormat.Nk(data);
				int coordinateLength = EcMath.F(EcMath.G(curveName));
				if (coordinateLength < 0)
				{
					throw new CryptoException(280, "Error decoding key: unknown curve information.");
				}
				if (data[0] != 4 || data.Length != 2 * coordinateLength + 1)
				{
					throw new CryptoException(280, "Error decoding key: invalid EC public key.");
				}
				result = new EcPoint(new BigNumber(1, ByteConverter.W(data, 1, coordinateLength)), new BigNumber(1, ByteConverter.W(data, coordinateLength + 1, coordinateLength)));
			}
			return result;
		}
		/// <summary>
		/// Builds EcKeyParams from the table entry that EcMath.n returns for the name; a name with
		/// no entry throws 'unsupported EC curve'. The cofactor passed is always 1, whatever the
		/// entry holds.
		/// </summary>
		protected internal static EcKeyParams LookupCurve(string curveName)
		{
			EcKeyParams result = null;
			CurveParameters curve = EcMath.n(EcMath.G(curveName));
			if (curve == null)
			{
				throw new CryptoException(280, "Error decoding key: unsupported EC curve.");
			}
			EcDomainParams domain = new EcDomainParams(new EcFieldParams(new BigNumber(1, curve.dsb)), new BigNumber(1, curve.dsc), new BigNumber(1, curve.d), curve.v);
			result = new EcKeyParams(domain, new EcPoint(new BigNumber(1, curve.dsd), new BigNumber(1, curve.dse)), new BigNumber(1, curve.U), 1);
			return result;
		}
		/// <summary>
		/// Maps three names to the well-known OIDs of P-256, P-384 and P-521. Any other name, and
		/// null, give null, which callers hand straight to LookupCurve.
		/// </summary>
		public static string CurveOid(string curveName)
		{
			string result;
			if (curveName == null)
			{
				result = null;
			}
			else
			{
				string oid = null;
				if (TextUtil.e(curveName, "nistp256"))
				{
					oid = "1.2.840.10045.3.1.7";
				}
				else if (TextUtil.e(curveName, "nistp384"))
				{
					oid = "1.3.132.0.34";
				}
				else if (TextUtil.e(curveName, "nistp521"))
				{
					oid = "1.3.132.0.35";
				}
				result = oid;
			}
			return result;
		}
		/// <summary>
		/// Rebuilds a CurveParameters record from the curve's components through ToBytes, with an
		/// empty name, and returns EcMath.k's result for it. Callers pass that result to EcMath.a
		/// to get the curve name DecodePoint needs; a null curve gives -1.
		/// </summary>
		public static int CurveBitLength(EcKeyParams curve)
		{
			int result;
			if (curve == null)
			{
				result = -1;
			}
			else
			{
				EcFieldParams field = (EcFieldParams)curve.y().y();
				CurveParameters parameters = new CurveParameters(EcKeyBase.ToBytes(field.B()), EcKeyBase.ToBytes(curve.y().V()), EcKeyBase.ToBytes(curve.y().G()), EcKeyBase.ToBytes(curve.d().o()), EcKeyBase.ToBytes(curve.d().i()), EcKeyBase.ToBytes(curve.q()), curve.y().B(), "");
				result = EcMath.k(parameters);
			}
			return result;
		}
		protected internal static byte[] ToBytes(BigNumber value)
		{
			byte[] result;
			if (value == null)
			{
				result = null;
			}
			else
			{
				result = value.i();
			}
			return result;
		}
	}
	/// <summary>
	/// ReadKey parses SEQUENCE { version, private value, [0] parameters OPTIONAL, [1] public key
	/// OPTIONAL }. The protected constructor lets EcPrivateKeyInfo set Curve from its own
	/// AlgorithmIdentifier before calling ReadKey.
	/// </summary>
	internal class EcPublicKeyDer : EcKeyBase
	{
		protected internal EcPublicKeyDer()
		{
		}
		public EcPublicKeyDer(byte[] data, string providerName)
		{
			this.ReadKey(data, providerName, null);
		}
		/// <summary>
		/// Reads explicit curve parameters: version; SEQUENCE { field OID, prime }; SEQUENCE { a,
		/// b, optional seed BIT STRING }; the base point; the order; and an optional cofactor that
		/// defaults to 1. The field OID is read but not checked.
		/// </summary>
		protected internal static EcKeyParams ReadEcParameters(byte[] data)
		{
			EcKeyParams result = null;
			DerCodec parameterReader = new DerCodec(data);
			parameterReader.ReadInteger();
			DerCodec fieldReader = new DerCodec(parameterReader.ReadContentBytes());
			fieldReader.ReadOid();
			BigNumber prime = new BigNumber(1, fieldReader.ReadContentBytes());
			EcFieldParams field = new EcFieldParams(prime);
			DerCodec curveReader = new DerCodec(parameterReader.ReadContentBytes());
			BigNumber coefficientA = new BigNumber(1, curveReader.ReadContentBytes());
			BigNumber coefficientB = new BigNumber(1, curveReader.ReadContentBytes());
			byte[] seed = null;
			if (!curveReader.IsExhausted())
			{
				seed = curveReader.ReadBitString();
			}
			EcDomainParams domain = new EcDomainParams(field, coefficientA, coefficientB, seed);
			byte[] encodedBase = parameterReader.ReadContentBytes();
			// Treats the base point as 0x04 followed by x and y, so each coordinate is (length -
			// 1) / 2 bytes; a 65-byte base gives 32. baseX and baseY are passed by ref to
			// EcMath.L.
			int coordinateLength = (encodedBase.Length - 1) / 2;
			byte[] baseX = new byte[coordinateLength];
			byte[] baseY = new byte[coordinateLength];
			EcMath.L(encodedBase, ref baseX, ref baseY);
			EcPoint basePoint = new EcPoint(new BigNumber(1, baseX), new BigNumber(1, baseY));
			BigNumber order = new BigNumber(1, parameterReader.ReadContentBytes());
			int cofactor = 1;
			if (!parameterReader.IsExhausted())
			{
				cofactor = parameterReader.ReadInteger();
			}
			result = new EcKeyParams(domain, basePoint, order, cofactor);
			return result;
		}
		/// <summary>
		/// curveName is the name from an enclosing structure, or null; a [0] element here replaces
		/// both it and Curve.
		/// </summary>
		protected internal void ReadKey(byte[] data, string providerName, string curveName)
		{
			DerCodec reader = new DerCodec(data);
			string text = null;
			try
			{
				reader.TrimToContent();
				reader.ReadInteger();
			}
			catch (System.Exception)
			{
				text = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, text);
			}
			try
			{
				this.EcPrivateValue = new BigNumber(1, reader.ReadContentBytes());
			}
			catch (System.Exception)
			{
				text = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, text);
			}
			byte[] array = null;
			// Any trailing elements are optional, and the first may be [0] or [1].
			if (!reader.IsExhausted())
			{
				array = reader.ReadContentBytes();
			}
			// Tag bit 0x20 marks a constructed element and a low nibble of 0 means context tag [0]
			// (0xA0). It holds either an explicit parameter SEQUENCE or a named-curve OID.
			if (array != null && (reader.GetTag() & 32) == 32 && (reader.GetTag() & 15) == 0)
			{
				DerCodec parameterReader = new DerCodec(array);
				// PeekByte checks the next tag without consuming it: bit 0x10 means an explicit
				// SEQUENCE, and anything else is read as an OID.
				if ((parameterReader.PeekByte() & 16) == 16)
				{
					this.Curve = EcPublicKeyDer.ReadEcParameters(parameterReader.ReadContentBytes());
					curveName = EcMath.a(EcKeyBase.CurveBitLength(this.Curve));
				}
				else
				{
					curveName = parameterReader.ReadOidText();
					this.Curve = EcKeyBase.LookupCurve(curveName);
				}
				// Moves on to a possible [1] element.
				if (!reader.IsExhausted())
				{
					array = reader.ReadContentBytes();
				}
			}
			// Context tag [1] (0xA1) wraps a BIT STRING holding the encoded point, decoded with
			// the curve name found so far. DecodePoint throws when the length it derives from that
			// name is negative.
			if (array != null && (reader.GetTag() & 32) == 32 && (reader.GetTag() & 15) == 1)
			{
				DerCodec publicKeyReader = new DerCodec(array);
				this.PublicPoint = EcKeyBase.DecodePoint(publicKeyReader.ReadBitString(), curveName);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Handles SEQUENCE { version, AlgorithmIdentifier { OID, parameters }, OCTET STRING { inner
	/// key } }. The curve and its name come from the algorithm parameters and are handed to ReadKey
	/// with the inner bytes, and the OID itself is not compared. If the element after the version
	/// is not a SEQUENCE, nothing else runs and Initialize is not called.
	/// </summary>
	internal sealed class EcPrivateKeyInfo : EcPublicKeyDer
	{
		public EcPrivateKeyInfo(byte[] data, string providerName)
		{
			DerCodec reader = new DerCodec(data);
			string text;
			try
			{
				reader.TrimToContent();
				reader.ReadInteger();
			}
			catch (System.Exception)
			{
				text = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, text);
			}
			byte[] array = reader.ReadContentBytes();
			if ((reader.GetTag() & 16) == 16)
			{
				DerCodec algorithmReader = new DerCodec(array);
				algorithmReader.ReadOidText();
				string curveName = null;
				if ((algorithmReader.PeekByte() & 16) == 16)
				{
					this.Curve = EcPublicKeyDer.ReadEcParameters(algorithmReader.ReadContentBytes());
					curveName = EcMath.a(EcKeyBase.CurveBitLength(this.Curve));
				}
				else
				{
					curveName = algorithmReader.ReadOidText();
					this.Curve = EcKeyBase.LookupCurve(curveName);
				}
				array = reader.ReadContentBytes();
				this.ReadKey(array, providerName, curveName);
			}
		}
	}
	/// <summary>
	/// Parses SEQUENCE { AlgorithmIdentifier { OID, parameters }, BIT STRING point }. Unlike
	/// EcPrivateKeyInfo, it requires OID 1.2.840.10045.2.1 (id-ecPublicKey) and throws otherwise.
	/// Only PublicPoint is set, so Parameters stays null.
	/// </summary>
	internal sealed class EcSubjectPublicKeyInfo : EcKeyBase
	{
		public EcSubjectPublicKeyInfo(byte[] data, string providerName)
		{
			DerCodec reader = new DerCodec(data);
			string text;
			try
			{
				reader.TrimToContent();
			}
			catch (System.Exception)
			{
				text = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, text);
			}
			DerCodec algorithmReader = reader.OpenContent();
			if (!"1.2.840.10045.2.1".Equals(algorithmReader.ReadOidText()))
			{
				throw new CryptoException(280, "Unknown EC public key format.");
			}
			string curveName = null;
			if ((algorithmReader.PeekByte() & 16) == 16)
			{
				this.Curve = EcPublicKeyDer.ReadEcParameters(algorithmReader.ReadContentBytes());
				curveName = EcMath.a(EcKeyBase.CurveBitLength(this.Curve));
			}
			else
			{
				curveName = algorithmReader.ReadOidText();
				this.Curve = EcKeyBase.LookupCurve(curveName);
			}
			this.PublicPoint = EcKeyBase.DecodePoint(reader.ReadBitString(), curveName);
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Reads a curve name, maps it through CurveOid, then reads the point bytes. LookupCurve sits
	/// outside both try blocks, so an unsupported curve keeps its own message, while any failure in
	/// DecodePoint is replaced by the password message.
	/// </summary>
	internal sealed class EcNamedCurveKey : EcKeyBase
	{
		public EcNamedCurveKey(DerSequenceReader reader, string providerName)
		{
			string curveOid = null;
			string message;
			try
			{
				curveOid = EcKeyBase.CurveOid(reader.tW());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Curve = EcKeyBase.LookupCurve(curveOid);
			try
			{
				this.PublicPoint = EcKeyBase.DecodePoint(reader.tg(), curveOid);
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// After two tP() calls with unused results, reads the curve name and the private value. No
	/// point is read, so Context stays null and KeySize measures the private value.
	/// </summary>
	internal sealed class EcPrivateKeyNamedCurve : EcKeyBase
	{
		public EcPrivateKeyNamedCurve(byte[] data, string providerName)
		{
			string curveOid = null;
			DerSequenceReader reader = null;
			string message;
			try
			{
				reader = new DerSequenceReader(data);
				reader.tP();
				reader.tP();
				curveOid = EcKeyBase.CurveOid(reader.tW());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Curve = EcKeyBase.LookupCurve(curveOid);
			try
			{
				this.EcPrivateValue = new BigNumber(1, reader.tl());
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new CryptoException(280, message);
			}
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Either value may be null but not both, as Initialize checks. The point is stored as given,
	/// without the length checks DecodePoint applies.
	/// </summary>
	internal sealed class EcComponentsKey : EcKeyBase
	{
		public EcComponentsKey(string curveName, EcPoint publicPoint, BigNumber privateValue, string providerName)
		{
			this.Curve = EcKeyBase.LookupCurve(curveName);
			this.PublicPoint = publicPoint;
			this.EcPrivateValue = privateValue;
			this.Initialize(providerName);
		}
	}
	/// <summary>
	/// Writes a long into a byte range given by offset and length and reads one back. Callers can
	/// hold either concrete codec through this base and choose between them once.
	/// </summary>
	internal abstract class ByteCodec
	{
		public abstract void Encode(long value, byte[] buffer, int offset, int length);
		public abstract long Decode(byte[] buffer, int offset, int length);
		protected ByteCodec()
		{
		}
	}
	/// <summary>
	/// Both directions delegate to ByteConverter, n for encoding and o for decoding.
	/// </summary>
	internal sealed class BigEndianCodec : ByteCodec
	{
		public override void Encode(long value, byte[] buffer, int offset, int length)
		{
			ByteConverter.n(value, buffer, offset, length);
		}
		public override long Decode(byte[] buffer, int offset, int length)
		{
			long result = ByteConverter.o(buffer, offset, length);
			return result;
		}
		public BigEndianCodec()
		{
		}
	}
	/// <summary>
	/// Both directions delegate to ByteConverter: the (long, byte[], int, int) overload of W for
	/// encoding, a different overload from the (byte[], int, int) W used elsewhere in this file,
	/// and S for decoding.
	/// </summary>
	internal sealed class LittleEndianCodec : ByteCodec
	{
		public override void Encode(long value, byte[] buffer, int offset, int length)
		{
			ByteConverter.W(value, buffer, offset, length);
		}
		public override long Decode(byte[] buffer, int offset, int length)
		{
			return ByteConverter.S(buffer, offset, length);
		}
		public LittleEndianCodec()
		{
		}
	}
}
