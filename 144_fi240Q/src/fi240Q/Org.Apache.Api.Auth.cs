/*
 * Converts key-specification objects into key objects that can produce byte output, and defines
 * value types for elliptic-curve parameters. KeyFactory.GetInstance chooses RsaKeyFactory or
 * DsaKeyFactory from an exact algorithm string. The chosen factory's GeneratePublic or
 * GeneratePrivate checks the spec's runtime type and wraps the spec's values in a private key
 * class. Each key class reads the spec's values into its own fields at construction, and its
 * getters and MMO work from those fields. MMO builds its bytes in stages, using a fresh CLj
 * encoder for each stage. The elliptic-curve classes check their arguments in their constructors
 * and compare by value in Equals and GetHashCode.
 */
using System;

namespace fi240Q
{
	/// <summary>
	/// Base for the algorithm-specific factories. Callers get one through GetInstance and then pass
	/// a spec of the matching type to GeneratePublic or GeneratePrivate.
	/// </summary>
	internal abstract class KeyFactory
	{
		public abstract CAt GeneratePublic(CAG keySpec);
		public abstract CAd GeneratePrivate(CAG keySpec);
		/// <summary>
		/// Holds the provider name given to the constructor; it is null when the one-argument
		/// GetInstance is used.
		/// </summary>
		protected string provider = null;

		protected KeyFactory(string provider)
		{
			this.provider = provider;
		}

		/// <summary>
		/// Calls the two-argument overload with a null provider, so the returned factory's provider
		/// field is null.
		/// </summary>
		public static KeyFactory GetInstance(string algorithm)
		{
			KeyFactory factory = GetInstance(algorithm, (string)null);
			return factory;
		}

		/// <summary>
		/// Matching is exact and case-sensitive: "RSA" yields RsaKeyFactory and "DSA" yields
		/// DsaKeyFactory, each given the provider. Any other string, such as "rsa" or "EC", throws
		/// System.Exception with the string in the message. A null algorithm throws
		/// NullReferenceException, because Equals is called on the argument itself.
		/// </summary>
		public static KeyFactory GetInstance(string algorithm, string provider)
		{
			KeyFactory factory;

			// The flag is true when the names differ; it is reused for the DSA comparison.
			bool notMatched = !algorithm.Equals("RSA");
			if (!notMatched)
			{
				factory = new RsaKeyFactory(provider);
			}
			else
			{
				notMatched = !algorithm.Equals("DSA");
				if (!notMatched)
				{
					factory = new DsaKeyFactory(provider);
				}
				else
				{
					throw new System.Exception("Unknown private key algorithm: " + algorithm);
				}
			}
			return factory;
		}
	}


	/// <summary>
	/// Holds a modulus and a public exponent exactly as given, with no checks.
	/// RsaKeyFactory.GeneratePublic accepts only this type.
	/// </summary>
	internal sealed class RsaPublicKeySpec : CAG
	{
		private CAB modulus = null;
		private CAB publicExponent = null;

		public RsaPublicKeySpec(CAB modulus, CAB publicExponent)
		{
			this.modulus = modulus;
			this.publicExponent = publicExponent;
		}

		public CAB GetModulus()
		{
			CAB result = modulus;
			return result;
		}

		public CAB GetPublicExponent()
		{
			CAB result = publicExponent;
			return result;
		}
	}

	/// <summary>
	/// Not sealed, because RsaPrivateCrtKeySpec derives from it. An instance of either type passes
	/// the first type test in RsaKeyFactory.GeneratePrivate.
	/// </summary>
	internal class RsaPrivateKeySpec : CAG
	{
		private CAB modulus = null;
		private CAB privateExponent = null;

		public RsaPrivateKeySpec(CAB modulus, CAB privateExponent)
		{
			this.modulus = modulus;
			this.privateExponent = privateExponent;
		}

		public CAB GetModulus()
		{
			CAB result = modulus;
			return result;
		}

		public CAB GetPrivateExponent()
		{
			CAB result = this.privateExponent;
			return result;
		}
	}

	/// <summary>
	/// Adds the public exponent and the five CRT values to the base's modulus and private exponent.
	/// The constructor takes publicExponent before privateExponent, an order that differs from the
	/// base constructor's.
	/// </summary>
	internal sealed class RsaPrivateCrtKeySpec : RsaPrivateKeySpec
	{
		private CAB publicExponent = null;
		private CAB primeP = null;
		private CAB primeQ = null;
		private CAB primeExponentP = null;
		private CAB primeExponentQ = null;
		private CAB crtCoefficient = null;

		public RsaPrivateCrtKeySpec(CAB modulus, CAB publicExponent, CAB privateExponent, CAB primeP, CAB primeQ, CAB primeExponentP, CAB primeExponentQ, CAB crtCoefficient) : base(modulus, privateExponent)
		{
			this.publicExponent = publicExponent;
			this.primeP = primeP;
			this.primeQ = primeQ;
			this.primeExponentP = primeExponentP;
			this.primeExponentQ = primeExponentQ;
			this.crtCoefficient = crtCoefficient;
		}

		public CAB GetPublicExponent()
		{
			CAB result = publicExponent;
			return result;
		}

		public CAB GetPrimeP()
		{
			CAB result = this.primeP;
			return result;
		}

		public CAB GetPrimeQ()
		{
			CAB result = primeQ;
			return result;
		}

		public CAB GetPrimeExponentP()
		{
			CAB result = primeExponentP;
			return result;
		}

		public CAB GetPrimeExponentQ()
		{
			CAB result = primeExponentQ;
			return result;
		}

		public CAB GetCrtCoefficient()
		{
			CAB result = crtCoefficient;
			return result;
		}
	}

	internal sealed class RsaKeyFactory : KeyFactory
	{
		/// <summary>
		/// A null or non-RsaPublicKeySpec argument fails the is test and throws System.Exception,
		/// so the method never returns null.
		/// </summary>
		public override CAt GeneratePublic(CAG keySpec)
		{
			CAt key;

			bool matches = (object)keySpec is RsaPublicKeySpec;
			if (!matches)
			{
				throw new System.Exception("KeySpec must be an RSA public key spec.");
			}
			key = new RsaKeyFactory.RsaPublicKeyImpl((RsaPublicKeySpec)(object)keySpec);
			return key;
		}

		public override CAd GeneratePrivate(CAG keySpec)
		{
			CAd key;

			// This test admits both private spec types, because RsaPrivateCrtKeySpec derives from
			// RsaPrivateKeySpec. A null or other spec throws.
			bool matches = (object)keySpec is RsaPrivateKeySpec;
			if (!matches)
			{
				throw new System.Exception("KeySpec must be an RSA private key spec.");
			}

			// A CRT spec yields RsaPrivateCrtKeyImpl with all eight values; a plain spec yields
			// RsaPrivateKeyImpl with the modulus and private exponent only. Checking only the base
			// type would lose the CRT values.
			matches = !((object)keySpec is RsaPrivateCrtKeySpec);
			if (!matches)
			{
				key = new RsaKeyFactory.RsaPrivateCrtKeyImpl((RsaPrivateCrtKeySpec)(object)keySpec);
			}
			else
			{
				key = new RsaKeyFactory.RsaPrivateKeyImpl((RsaPrivateKeySpec)(object)keySpec);
			}
			return key;
		}

		/// <summary>
		/// Leaves provider null, the same as GetInstance("RSA").
		/// </summary>
		internal RsaKeyFactory() : base(null)
		{
		}

		internal RsaKeyFactory(string provider) : base(provider)
		{
		}

		/// <summary>
		/// Public key built from an RsaPublicKeySpec. MMG returns the modulus and MMH returns the
		/// public exponent.
		/// </summary>
		private sealed class RsaPublicKeyImpl : CAP, CAt, CAK, CAV
		{
			private CAB modulus = null;
			private CAB publicExponent = null;

			internal RsaPublicKeyImpl(RsaPublicKeySpec spec)
			{
				modulus = spec.GetModulus();
				this.publicExponent = spec.GetPublicExponent();
			}

			public CAB MMH()
			{
				CAB result = this.publicExponent;
				return result;
			}

			public CAB MMG()
			{
				CAB result = modulus;
				return result;
			}

			/// <summary>
			/// Builds the output in three stages, each with a new CLj. The first stage produces the
			/// algorithm bytes from the RSA identifier string. The second produces the key bytes
			/// from the modulus and public exponent, each passed to o with 2. The third combines
			/// the algorithm bytes, passed with 48, and a bit string, passed with 3. The values 2,
			/// 3 and 48 match DER's INTEGER, BIT STRING and SEQUENCE tags.
			/// </summary>
			public byte[] MMO()
			{
				CLj encoder = new CLj();
				encoder.z("1.2.840.113549.1.1.1");
				encoder.eG();
				byte[] algorithmBytes = encoder.eP();

				encoder = new CLj();
				encoder.o(modulus.A(), 2);
				encoder.o(this.publicExponent.A(), 2);
				encoder.es();
				byte[] keyBytes = encoder.eP();

				// The key bytes are shifted up one position, and position 0 holds zero, which in a
				// DER bit string means no unused bits. For example, 270 key bytes give a 271-byte
				// array with bitString[1..270] equal to keyBytes[0..269].
				byte[] bitString = new byte[keyBytes.Length + 1];
				Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);
				bitString[0] = 0;

				encoder = new CLj();
				encoder.o(algorithmBytes, 48);
				encoder.o(bitString, 3);
				encoder.es();

				byte[] encoded = encoder.eP();
				return encoded;
			}

			public override int GetHashCode()
			{
				int hash = base.GetHashCode();
				return hash;
			}

			/// <summary>
			/// Compares by value against any CAP, not only this class: the other key's MMG and MMH
			/// results must equal this modulus and public exponent. A null or non-CAP argument
			/// gives false.
			/// </summary>
			public override bool Equals(object obj)
			{
				CAP other;
				bool equal;

				bool matches = obj is CAP;
				if (!matches)
				{
					equal = false;
				}
				else
				{
					other = (CAP)obj;
					equal = other.MMG().Equals((object)modulus) && other.MMH().Equals((object)this.publicExponent);
				}
				return equal;
			}
		}

		/// <summary>
		/// Holds only the modulus and private exponent. GeneratePrivate builds this class for a
		/// plain RsaPrivateKeySpec.
		/// </summary>
		private sealed class RsaPrivateKeyImpl : CAW, CAd, CAK, CAV
		{
			private CAB modulus = null;
			private CAB privateExponent = null;

			internal RsaPrivateKeyImpl(RsaPrivateKeySpec spec)
			{
				this.modulus = spec.GetModulus();
				this.privateExponent = spec.GetPrivateExponent();
			}

			public CAB MMK()
			{
				CAB result = this.privateExponent;
				return result;
			}

			public CAB MMG()
			{
				CAB result = this.modulus;
				return result;
			}

			public byte[] MMO()
			{
				byte[] encoded = null;
				return encoded;
			}

			public override int GetHashCode()
			{
				int hash = base.GetHashCode();
				return hash;
			}

			/// <summary>
			/// Equal to any CAW whose MMG and MMK results match. The CRT key class also implements
			/// CAW, so it can pass this test.
			/// </summary>
			public override bool Equals(object obj)
			{
				CAW other;
				bool equal;

				bool matches = obj is CAW;
				if (!matches)
				{
					equal = false;
				}
				else
				{
					other = (CAW)obj;
					equal = other.MMG().Equals((object)this.modulus) && other.MMK().Equals((object)this.privateExponent);
				}
				return equal;
			}
		}

		/// <summary>
		/// Private key holding all eight RSA values, built only from an RsaPrivateCrtKeySpec. The
		/// constructor casts to the base type to read the private exponent, because that getter is
		/// declared there.
		/// </summary>
		private sealed class RsaPrivateCrtKeyImpl : CAU, CAW, CAd, CAK, CAV
		{
			private CAB modulus = null;
			private CAB privateExponent = null;
			private CAB publicExponent = null;
			private CAB primeP = null;
			private CAB primeQ = null;
			private CAB primeExponentP = null;
			private CAB primeExponentQ = null;
			private CAB crtCoefficient = null;

			internal RsaPrivateCrtKeyImpl(RsaPrivateCrtKeySpec spec)
			{
				this.modulus = spec.GetModulus();
				this.privateExponent = ((RsaPrivateKeySpec)spec).GetPrivateExponent();
				publicExponent = spec.GetPublicExponent();
				primeP = spec.GetPrimeP();
				this.primeQ = spec.GetPrimeQ();
				this.primeExponentP = spec.GetPrimeExponentP();
				primeExponentQ = spec.GetPrimeExponentQ();
				crtCoefficient = spec.GetCrtCoefficient();
			}

			public CAB MMa()
			{
				CAB result = publicExponent;
				return result;
			}

			public CAB MMi()
			{
				CAB result = primeP;
				return result;
			}

			public CAB MMN()
			{
				CAB result = this.primeQ;
				return result;
			}

			public CAB MMZ()
			{
				CAB result = this.primeExponentP;
				return result;
			}

			public CAB MJc()
			{
				CAB result = primeExponentQ;
				return result;
			}

			public CAB MJM()
			{
				CAB result = crtCoefficient;
				return result;
			}

			public CAB MMK()
			{
				CAB result = this.privateExponent;
				return result;
			}

			public CAB MMG()
			{
				CAB result = this.modulus;
				return result;
			}

			/// <summary>
			/// Follows the same staged layout as the public key, with two differences. The inner
			/// stage starts with w(0) and then passes the eight values with 2 in this fixed order:
			/// modulus, public exponent, private exponent, primeP, primeQ, primeExponentP,
			/// primeExponentQ, crtCoefficient. Reordering them changes the output bytes. The outer
			/// stage also starts with w(0) and passes the key bytes with 4, which matches DER's
			/// OCTET STRING tag, instead of a bit string.
			/// </summary>
			public byte[] MMO()
			{
				CLj encoder = new CLj();
				encoder.z("1.2.840.113549.1.1.1");
				encoder.eG();
				byte[] algorithmBytes = encoder.eP();

				encoder = new CLj();
				encoder.w(0);
				encoder.o(this.modulus.A(), 2);
				encoder.o(publicExponent.A(), 2);
				encoder.o(this.privateExponent.A(), 2);
				encoder.o(primeP.A(), 2);
				encoder.o(this.primeQ.A(), 2);
				encoder.o(this.primeExponentP.A(), 2);
				encoder.o(primeExponentQ.A(), 2);
				encoder.o(crtCoefficient.A(), 2);
				encoder.es();
				byte[] keyBytes = encoder.eP();

				encoder = new CLj();
				encoder.w(0);
				encoder.o(algorithmBytes, 48);
				encoder.o(keyBytes, 4);
				encoder.es();

				byte[] encoded = encoder.eP();
				return encoded;
			}

			public override int GetHashCode()
			{
				int hash = base.GetHashCode();
				return hash;
			}

			public override bool Equals(object obj)
			{
				CAU other;
				bool equal;

				bool matches = obj is CAU;
				if (!matches)
				{
					equal = false;
				}
				else
				{
					other = (CAU)obj;
					// Only a CAU can be equal. All eight getters are compared in the order shown,
					// and the && chain stops at the first value that differs.
					equal = other.MMG().Equals((object)this.modulus) && other.MMa().Equals((object)publicExponent) && other.MMK().Equals((object)this.privateExponent) && other.MMi().Equals((object)primeP) && other.MMN().Equals((object)this.primeQ) && other.MMZ().Equals((object)this.primeExponentP) && other.MJc().Equals((object)primeExponentQ) && other.MJM().Equals((object)crtCoefficient);
				}
				return equal;
			}
		}
	}

	/// <summary>
	/// Holds y and the domain values p, q and g exactly as given, with no checks.
	/// </summary>
	internal sealed class DsaPublicKeySpec : CAG
	{
		private CAB y = null;
		private CAB p = null;
		private CAB q = null;
		private CAB g = null;

		public DsaPublicKeySpec(CAB y, CAB p, CAB q, CAB g)
		{
			this.y = y;
			this.p = p;
			this.q = q;
			this.g = g;
		}

		public CAB GetY()
		{
			CAB result = y;
			return result;
		}

		public CAB GetP()
		{
			CAB result = this.p;
			return result;
		}

		public CAB GetQ()
		{
			CAB result = q;
			return result;
		}

		public CAB GetG()
		{
			CAB result = g;
			return result;
		}
	}

	internal sealed class DsaPrivateKeySpec : CAG
	{
		private CAB x = null;
		private CAB p = null;
		private CAB q = null;
		private CAB g = null;

		public DsaPrivateKeySpec(CAB x, CAB p, CAB q, CAB g)
		{
			this.x = x;
			this.p = p;
			this.q = q;
			this.g = g;
		}

		public CAB GetX()
		{
			CAB result = x;
			return result;
		}

		public CAB GetP()
		{
			CAB result = this.p;
			return result;
		}

		public CAB GetQ()
		{
			CAB result = q;
			return result;
		}

		public CAB GetG()
		{
			CAB result = g;
			return result;
		}
	}

	internal sealed class DsaKeyFactory : KeyFactory
	{
		public override CAt GeneratePublic(CAG keySpec)
		{
			CAt key;

			// Accepts only DsaPublicKeySpec; a null or other spec throws System.Exception.
			bool matches = (object)keySpec is DsaPublicKeySpec;
			if (!matches)
			{
				throw new System.Exception("KeySpec must be a DSA public key spec.");
			}
			key = new DsaKeyFactory.DsaPublicKeyImpl((DsaPublicKeySpec)(object)keySpec);
			return key;
		}

		public override CAd GeneratePrivate(CAG keySpec)
		{
			CAd key;

			// Accepts only DsaPrivateKeySpec; a null or other spec throws.
			bool matches = (object)keySpec is DsaPrivateKeySpec;
			if (!matches)
			{
				throw new System.Exception("KeySpec must be a DSA private key spec.");
			}
			key = new DsaKeyFactory.DsaPrivateKeyImpl((DsaPrivateKeySpec)(object)keySpec);
			return key;
		}

		internal DsaKeyFactory() : base(null)
		{
		}

		internal DsaKeyFactory(string provider) : base(provider)
		{
		}

		/// <summary>
		/// Groups p, q and g so that both key classes expose them through one CAe. MJJ returns p,
		/// MJq returns q and MJW returns g.
		/// </summary>
		private sealed class DsaParamsImpl : CAe
		{
			private CAB p = null;
			private CAB q = null;
			private CAB g = null;

			internal DsaParamsImpl(CAB p, CAB q, CAB g)
			{
				this.p = p;
				this.q = q;
				this.g = g;
			}

			public CAB MJJ()
			{
				CAB result = p;
				return result;
			}

			public CAB MJq()
			{
				CAB result = q;
				return result;
			}

			public CAB MJW()
			{
				CAB result = g;
				return result;
			}
		}

		private sealed class DsaPublicKeyImpl : CAY, CAs, CAt, CAK
		{
			private CAB y = null;
			private CAe parameters = null;

			internal DsaPublicKeyImpl(DsaPublicKeySpec spec)
			{
				y = spec.GetY();
				// Each key gets its own DsaParamsImpl holding the spec's p, q and g, and MJd
				// always returns that same object.
				this.parameters = new DsaKeyFactory.DsaParamsImpl(spec.GetP(), spec.GetQ(), spec.GetG());
			}

			public CAB MJl()
			{
				CAB result = y;
				return result;
			}

			public CAe MJd()
			{
				CAe result = this.parameters;
				return result;
			}

			/// <summary>
			/// Builds the output in four stages. First, p, q and g are passed with 2 to form the
			/// parameter bytes. Second, the DSA identifier string and those bytes, passed with 48,
			/// form the algorithm bytes. Third, y passed with 2 forms the key bytes. Fourth, the
			/// algorithm bytes with 48 and a bit string with 3 form the outer structure.
			/// </summary>
			public byte[] MMO()
			{
				CLj encoder = new CLj();
				encoder.o(this.parameters.MJJ().A(), 2);
				encoder.o(this.parameters.MJq().A(), 2);
				encoder.o(this.parameters.MJW().A(), 2);
				byte[] parameterBytes = encoder.eP();

				encoder = new CLj();
				encoder.z("1.2.840.10040.4.1");
				encoder.o(parameterBytes, 48);
				byte[] algorithmBytes = encoder.eP();

				encoder = new CLj();
				encoder.o(y.A(), 2);
				byte[] keyBytes = encoder.eP();

				// bitString[0] is zero because new byte arrays are zero-filled; positions 1 onward
				// hold keyBytes. For example, 131 key bytes give a 132-byte bit string.
				byte[] bitString = new byte[keyBytes.Length + 1];
				Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);
				keyBytes[0] = 0;

				encoder = new CLj();
				encoder.o(algorithmBytes, 48);
				encoder.o(bitString, 3);
				encoder.es();

				byte[] encoded = encoder.eP();
				return encoded;
			}

			public override int GetHashCode()
			{
				// The hash depends only on y. This agrees with Equals, because keys that compare
				// equal have equal y.
				int hash = this.y.GetHashCode();
				return hash;
			}

			public override bool Equals(object obj)
			{
				CAY other;
				CAe otherParameters;
				bool equal;

				bool matches = obj is CAY;
				if (!matches)
				{
					equal = false;
				}
				else
				{
					other = (CAY)obj;
					otherParameters = other.MJd();
					// Compares p, q and g, then y, stopping at the first value that differs. If
					// the other key's MJd returns null, this line throws.
					equal = otherParameters.MJJ().Equals((object)this.parameters.MJJ()) && otherParameters.MJq().Equals((object)this.parameters.MJq()) && otherParameters.MJW().Equals((object)this.parameters.MJW()) && other.MJl().Equals((object)y);
				}
				return equal;
			}
		}

		/// <summary>
		/// Private counterpart of the public key class, holding x and its own DsaParamsImpl.
		/// </summary>
		private sealed class DsaPrivateKeyImpl : CAN, CAs, CAd, CAK
		{
			private CAB x = null;
			private CAe parameters = null;

			internal DsaPrivateKeyImpl(DsaPrivateKeySpec spec)
			{
				this.x = spec.GetX();
				this.parameters = new DsaKeyFactory.DsaParamsImpl(spec.GetP(), spec.GetQ(), spec.GetG());
			}

			public CAB MJE()
			{
				CAB result = this.x;
				return result;
			}

			public CAe MJd()
			{
				CAe result = this.parameters;
				return result;
			}

			/// <summary>
			/// The algorithm bytes are built the same way as in the public key. The key bytes come
			/// from x passed with 2. The outer stage starts with w(0) and then passes the algorithm
			/// bytes with 48 and the key bytes with 4, with no leading zero byte added.
			/// </summary>
			public byte[] MMO()
			{
				CLj encoder = new CLj();
				encoder.o(this.parameters.MJJ().A(), 2);
				encoder.o(this.parameters.MJq().A(), 2);
				encoder.o(this.parameters.MJW().A(), 2);
				byte[] parameterBytes = encoder.eP();

				encoder = new CLj();
				encoder.z("1.2.840.10040.4.1");
				encoder.o(parameterBytes, 48);
				byte[] algorithmBytes = encoder.eP();

				encoder = new CLj();
				encoder.o(this.x.A(), 2);
				byte[] keyBytes = encoder.eP();

				encoder = new CLj();
				encoder.w(0);
				encoder.o(algorithmBytes, 48);
				encoder.o(keyBytes, 4);
				encoder.es();

				byte[] encoded = encoder.eP();
				return encoded;
			}

			public override int GetHashCode()
			{
				// The hash depends only on x, which keys that compare equal share.
				int hash = this.x.GetHashCode();
				return hash;
			}

			public override bool Equals(object obj)
			{
				CAN other;
				CAe otherParameters;
				bool equal;

				bool matches = obj is CAN;
				if (!matches)
				{
					equal = false;
				}
				else
				{
					other = (CAN)obj;
					otherParameters = other.MJd();
					// Compares p, q and g, then x, stopping at the first value that differs.
					equal = otherParameters.MJJ().Equals((object)this.parameters.MJJ()) && otherParameters.MJq().Equals((object)this.parameters.MJq()) && otherParameters.MJW().Equals((object)this.parameters.MJW()) && other.MJE().Equals((object)this.x);
				}
				return equal;
			}
		}
	}

	/// <summary>
	/// A point with two coordinates. The public constructor rejects null coordinates, so only
	/// PointInfinity, made by the private constructor, has null coordinates.
	/// </summary>
	internal sealed class EcPoint
	{
		private CAB affineX = null;
		private CAB affineY = null;

		/// <summary>
		/// Used only for PointInfinity. Equals and GetHashCode identify it by reference before
		/// reading any coordinates.
		/// </summary>
		private EcPoint()
		{
			this.affineX = this.affineY = null;
		}

		public EcPoint(CAB affineX, CAB affineY)
		{
			// Throws NullReferenceException rather than ArgumentNullException when either
			// coordinate is null.
			bool valid = affineX != null && affineY != null;
			if (!valid)
			{
				throw new System.NullReferenceException("Affine coordinate x or y is null");
			}
			this.affineX = affineX;
			this.affineY = affineY;
		}

		public CAB GetAffineX()
		{
			CAB result = this.affineX;
			return result;
		}

		public CAB GetAffineY()
		{
			CAB result = this.affineY;
			return result;
		}

		/// <summary>
		/// Checks in order: null gives false, the same reference gives true, this being
		/// PointInfinity gives false, and a different runtime type gives false. Otherwise both
		/// coordinates must be equal. As a result, PointInfinity equals only itself. The infinity
		/// check must come before the coordinate comparison, because PointInfinity's null
		/// coordinates would throw when dereferenced.
		/// </summary>
		public override bool Equals(object obj)
		{
			bool equal;

			bool check = !object.ReferenceEquals(null, obj);
			if (!check)
			{
				equal = false;
			}
			else
			{
				check = !object.ReferenceEquals(this, obj);
				if (!check)
				{
					equal = true;
				}
				else
				{
					check = !object.ReferenceEquals(this, PointInfinity);
					if (!check)
					{
						equal = false;
					}
					else
					{
						check = !(obj.GetType() != GetType());
						if (!check)
						{
							equal = false;
						}
						else
						{
							equal = this.affineX.Equals((object)((EcPoint)obj).affineX) && this.affineY.Equals((object)((EcPoint)obj).affineY);
						}
					}
				}
			}
			return equal;
		}

		public override int GetHashCode()
		{
			int hash;

			// Equals(PointInfinity) is true only when this object is PointInfinity, through the
			// reference check. So infinity hashes to 0 and its null coordinates are never read.
			bool notInfinity = !Equals((object)PointInfinity);
			if (!notInfinity)
			{
				hash = 0;
			}
			else
			{
				hash = this.affineX.GetHashCode() << 5 + this.affineY.GetHashCode();
			}
			return hash;
		}

		/// <summary>
		/// Shared instance; code compares against it by reference.
		/// </summary>
		public static readonly EcPoint PointInfinity = new EcPoint();
	}

	/// <summary>
	/// Holds a curve, a generator, an order and a cofactor. Every argument is checked before any
	/// field is assigned.
	/// </summary>
	internal sealed class EcParameterSpec
	{
		private EllipticCurve curve = null;
		private EcPoint generator = null;
		private CAB order = null;
		private int cofactor = 0;

		/// <summary>
		/// The checks run in this order: curve null, generator null, order null, order.I() == 1,
		/// cofactor &gt; 0. The first one that fails throws, so a null curve with cofactor 0
		/// reports "Curve is null". The null checks throw NullReferenceException and the other two
		/// throw ArgumentException.
		/// </summary>
		public EcParameterSpec(EllipticCurve curve, EcPoint generator, CAB order, int cofactor)
		{
			bool valid = !(curve == null);
			if (!valid)
			{
				throw new System.NullReferenceException("Curve is null");
			}

			valid = !(generator == null);
			if (!valid)
			{
				throw new System.NullReferenceException("G is null");
			}

			valid = !(order == null);
			if (!valid)
			{
				throw new System.NullReferenceException("N is null");
			}

			valid = order.I() == 1;
			if (!valid)
			{
				throw new System.ArgumentException("N is not positive");
			}

			valid = cofactor > 0;
			if (!valid)
			{
				throw new System.ArgumentException("H is not positive");
			}
			this.curve = curve;
			this.generator = generator;
			this.order = order;
			this.cofactor = cofactor;
		}

		public EllipticCurve GetCurve()
		{
			EllipticCurve result = curve;
			return result;
		}

		public EcPoint GetGenerator()
		{
			EcPoint result = generator;
			return result;
		}

		public CAB GetOrder()
		{
			CAB result = order;
			return result;
		}
	}

	/// <summary>
	/// Holds a field, coefficients a and b, and an optional seed. Equality covers all four.
	/// </summary>
	internal sealed class EllipticCurve
	{
		private CeK field = null;
		private CAB a = null;
		private CAB b = null;
		private byte[] seed = null;

		public EllipticCurve(CeK field, CAB a, CAB b, byte[] seed)
		{
			bool valid = !(field == null);
			if (!valid)
			{
				throw new System.NullReferenceException("field is null");
			}

			valid = !(a == null);
			if (!valid)
			{
				throw new System.NullReferenceException("first coefficient is null");
			}

			valid = !(b == null);
			if (!valid)
			{
				throw new System.NullReferenceException("second coefficient is null");
			}
			// The null checks above run first, so CheckValidity never sees a null coefficient. The
			// fields are set only after both coefficients pass.
			CheckValidity(field, a, "first coefficient");
			CheckValidity(field, b, "second coefficient");
			this.field = field;
			this.a = a;
			this.b = b;

			// A seed is optional. When one is given, the field stores the result of KWe.C(seed)
			// rather than the caller's array.
			valid = seed == null;
			if (!valid)
			{
				this.seed = KWe.C(seed);
			}
		}

		public CeK GetField()
		{
			CeK result = field;
			return result;
		}

		public CAB GetA()
		{
			CAB result = this.a;
			return result;
		}

		public CAB GetB()
		{
			CAB result = b;
			return result;
		}

		public byte[] GetSeed()
		{
			// Returns null when no seed was given; otherwise returns KWe.C of the stored array.
			byte[] result = seed == null ? null : KWe.C(seed);
			return result;
		}

		public override bool Equals(object obj)
		{
			EllipticCurve other;
			bool equal;

			bool check = !object.ReferenceEquals(null, obj);
			if (!check)
			{
				equal = false;
			}
			else
			{
				check = !object.ReferenceEquals(this, obj);
				if (!check)
				{
					equal = true;
				}
				else
				{
					check = !(obj.GetType() != GetType());
					if (!check)
					{
						equal = false;
					}
					else
					{
						other = (EllipticCurve)obj;
						// For the seeds: two nulls are equal, and one null is unequal. Otherwise
						// the seeds are compared element by element, so two distinct arrays with
						// the same bytes are equal.
						equal = field.Equals((object)other.field) && this.a.Equals((object)other.a) && b.Equals((object)other.b) && (seed == null ? other.seed == null : other.seed != null && System.Linq.Enumerable.SequenceEqual(seed, other.seed));
					}
				}
			}
			return equal;
		}

		public override int GetHashCode()
		{
			// For example, a field hash of 1, a hash of 2, b hash of 3 and a seed length of 20
			// give 64 + 32 + 12 + 20 = 128. Large hashes wrap around in the default unchecked
			// context. The seed contributes only its length, which equal seeds share.
			int hash = (field.GetHashCode() << 6) + (this.a.GetHashCode() << 4) + (b.GetHashCode() << 2) + (seed == null ? 0 : seed.Length);
			return hash;
		}

		/// <summary>
		/// Checks apply only when the field is an EcFieldFp; other CeK types are accepted without
		/// checks. The coefficient must give prime.eu(coefficient) == 1 and coefficient.I() &gt;=
		/// 0. Otherwise an ArgumentException is thrown with the label in front, for example "first
		/// coefficient is too large".
		/// </summary>
		private static void CheckValidity(CeK field, CAB coefficient, string label)
		{
			CAB prime;

			bool notPrimeField = !((object)field is EcFieldFp);
			if (!notPrimeField)
			{
				prime = ((EcFieldFp)(object)field).GetPrime();
				bool valid = prime.eu(coefficient) == 1;
				if (!valid)
				{
					throw new System.ArgumentException(label + " is too large");
				}
				valid = coefficient.I() >= 0;
				if (!valid)
				{
					throw new System.ArgumentException(label + " is negative");
				}
			}
		}
	}

	/// <summary>
	/// A field defined by one value, prime. Equality and the hash depend only on that value.
	/// </summary>
	internal sealed class EcFieldFp : CeK
	{
		private CAB prime = null;

		public EcFieldFp(CAB prime)
		{
			bool valid = !(prime == null);
			if (!valid)
			{
				throw new System.NullReferenceException("P is null");
			}

			// After the null check, prime.I() must return 1, or an ArgumentException is thrown.
			valid = prime.I() == 1;
			if (!valid)
			{
				throw new System.ArgumentException("P is not positive");
			}
			this.prime = prime;
		}

		/// <summary>
		/// Returns prime.Q().
		/// </summary>
		public int MJX()
		{
			int size = this.prime.Q();
			return size;
		}

		public CAB GetPrime()
		{
			CAB result = this.prime;
			return result;
		}

		public override bool Equals(object obj)
		{
			bool equal;

			bool check = !object.ReferenceEquals(null, obj);
			if (!check)
			{
				equal = false;
			}
			else
			{
				check = !object.ReferenceEquals(this, obj);
				if (!check)
				{
					equal = true;
				}
				else
				{
					check = !(obj.GetType() != GetType());
					if (!check)
					{
						equal = false;
					}
					else
					{
						// Runs only when both objects have the same runtime type, so the cast
						// cannot fail.
						equal = this.prime.Equals((object)((EcFieldFp)obj).prime);
					}
				}
			}
			return equal;
		}

		public override int GetHashCode()
		{
			int hash = this.prime.GetHashCode();
			return hash;
		}
	}
}
