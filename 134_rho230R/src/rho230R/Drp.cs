/*
 * Builds RSA keys from specs. jz turns a DrD into a public key, and iF turns a DrS into a private
 * key, choosing the CRT form when the spec is the richer DrV. Each key reads its values from the
 * spec once at construction. Equality compares the component values through interface getters, so
 * keys of other classes that implement the same interfaces can match.
 */
using System;

namespace rho230R
{
	internal sealed class Drp : Dpz
	{
		/// <summary>
		/// Public key made of a modulus and a public exponent, returned by Si and SS.
		/// </summary>
		private sealed class RsaPublicKey : DrL, DpQ, DpN, DrC
		{
			private Dpi modulus = null;

			private Dpi publicExponent = null;

			internal RsaPublicKey(DrD spec)
			{
				modulus = spec.N();
				publicExponent = spec.K();
			}

			public Dpi SS()
			{
				Dpi result = publicExponent;
				return result;
			}

			public Dpi Si()
			{
				Dpi result = modulus;
				return result;
			}

			/// <summary>
			/// Encodes a SubjectPublicKeyInfo-style structure. The rsaEncryption object identifier
			/// followed by NP() forms the algorithm identifier. The modulus and exponent become
			/// INTEGERs (tag 2) inside a BIT STRING (tag 3), and the algorithm identifier is
			/// wrapped with SEQUENCE tag 48.
			/// </summary>
			public byte[] Sj()
			{
				Dyz encoder = new Dyz();
				encoder.oW("1.2.840.113549.1.1.1");
				encoder.NP();
				byte[] algorithmId = encoder.Nj();
				encoder = new Dyz();
				encoder.c(modulus.T(), 2);
				encoder.c(publicExponent.T(), 2);
				encoder.NE();
				byte[] keyData = encoder.Nj();
				// The key bytes are copied one position in, and index 0 is set to 0, the DER count
				// of unused bits that must lead a BIT STRING.
				byte[] bitString = new byte[keyData.Length + 1];
				Array.Copy(keyData, 0, bitString, 1, keyData.Length);
				bitString[0] = 0;
				encoder = new Dyz();
				encoder.c(algorithmId, 48);
				encoder.c(bitString, 3);
				encoder.NE();
				byte[] encoded = encoder.Nj();
				return encoded;
			}

			public override int GetHashCode()
			{
				int hash = base.GetHashCode();
				return hash;
			}

			public override bool Equals(object obj)
			{
				DrL other;
				bool equal;
				bool isKey = obj is DrL;
				if (!isKey)
				{
					equal = false;
				}
				else
				{
					other = (DrL)obj;
					// Any DrL with the same modulus and exponent is equal, whatever its class.
					equal = (other.Si().Equals(modulus) && other.SS().Equals(publicExponent));
				}
				return equal;
			}
		}

		/// <summary>
		/// Private key holding only the modulus and private exponent, built when the spec is a
		/// plain DrS.
		/// </summary>
		private sealed class RsaPrivateKey : Drt, Dpj, DpN, DrC
		{
			private Dpi modulus = null;

			private Dpi privateExponent = null;

			internal RsaPrivateKey(DrS spec)
			{
				modulus = spec.H();
				privateExponent = spec.I();
			}

			public Dpi Sn()
			{
				Dpi result = privateExponent;
				return result;
			}

			public Dpi Si()
			{
				Dpi result = modulus;
				return result;
			}

			public byte[] Sj()
			{
				byte[] encoded = null;
				return encoded;
			}

			public override int GetHashCode()
			{
				int hash = base.GetHashCode();
				return hash;
			}

			public override bool Equals(object obj)
			{
				Drt other;
				bool equal;
				bool isKey = obj is Drt;
				if (!isKey)
				{
					equal = false;
				}
				else
				{
					other = (Drt)obj;
					// Only the modulus and private exponent are compared, so a CRT key, which also
					// implements Drt, matches from this side when those two values agree.
					equal = (other.Si().Equals(modulus) && other.Sn().Equals(privateExponent));
				}
				return equal;
			}
		}

		/// <summary>
		/// Private key holding all eight RSA CRT values; iF builds it only from a DrV.
		/// </summary>
		private sealed class RsaPrivateCrtKey : DrW, Drt, Dpj, DpN, DrC
		{
			private Dpi modulus = null;

			private Dpi privateExponent = null;

			private Dpi publicExponent = null;

			private Dpi primeP = null;

			private Dpi primeQ = null;

			private Dpi primeExponentP = null;

			private Dpi primeExponentQ = null;

			private Dpi crtCoefficient = null;

			internal RsaPrivateCrtKey(DrV spec)
			{
				modulus = spec.H();
				privateExponent = spec.I();
				publicExponent = spec.Q();
				primeP = spec.K();
				primeQ = spec.x();
				primeExponentP = spec.u();
				primeExponentQ = spec.D();
				crtCoefficient = spec.e();
			}

			public Dpi Sz()
			{
				Dpi result = publicExponent;
				return result;
			}

			public Dpi nF()
			{
				Dpi result = primeP;
				return result;
			}

			public Dpi nC()
			{
				Dpi result = primeQ;
				return result;
			}

			public Dpi nt()
			{
				Dpi result = primeExponentP;
				return result;
			}

			public Dpi np()
			{
				Dpi result = primeExponentQ;
				return result;
			}

			public Dpi nb()
			{
				Dpi result = crtCoefficient;
				return result;
			}

			public Dpi Sn()
			{
				Dpi result = privateExponent;
				return result;
			}

			public Dpi Si()
			{
				Dpi result = modulus;
				return result;
			}

			/// <summary>
			/// Builds the inner sequence with Rs(0) first, then n, e, d, p, q, dP, dQ and the
			/// coefficient as INTEGERs, the field order of a PKCS #1 RSA private key. It then
			/// places that sequence as an OCTET STRING (tag 4) after Rs(0) and the algorithm
			/// identifier, as PKCS #8 orders them.
			/// </summary>
			public byte[] Sj()
			{
				Dyz encoder = new Dyz();
				encoder.oW("1.2.840.113549.1.1.1");
				encoder.NP();
				byte[] algorithmId = encoder.Nj();
				encoder = new Dyz();
				encoder.Rs(0);
				encoder.c(modulus.T(), 2);
				encoder.c(publicExponent.T(), 2);
				encoder.c(privateExponent.T(), 2);
				encoder.c(primeP.T(), 2);
				encoder.c(primeQ.T(), 2);
				encoder.c(primeExponentP.T(), 2);
				encoder.c(primeExponentQ.T(), 2);
				encoder.c(crtCoefficient.T(), 2);
				encoder.NE();
				byte[] keyData = encoder.Nj();
				encoder = new Dyz();
				encoder.Rs(0);
				encoder.c(algorithmId, 48);
				encoder.c(keyData, 4);
				encoder.NE();
				byte[] encoded = encoder.Nj();
				return encoded;
			}

			public override int GetHashCode()
			{
				int hash = base.GetHashCode();
				return hash;
			}

			public override bool Equals(object obj)
			{
				DrW other;
				bool equal;
				bool isKey = obj is DrW;
				if (!isKey)
				{
					equal = false;
				}
				else
				{
					other = (DrW)obj;
					// Every one of the eight values must match, each read through DrW's getters.
					equal = (other.Si().Equals(modulus) && other.Sz().Equals(publicExponent) && other.Sn().Equals(privateExponent) && other.nF().Equals(primeP) && other.nC().Equals(primeQ) && other.nt().Equals(primeExponentP) && other.np().Equals(primeExponentQ) && other.nb().Equals(crtCoefficient));
				}
				return equal;
			}
		}

		internal Drp()
			: base(null)
		{
		}

		internal Drp(string providerName)
			: base(providerName)
		{
		}

		/// <summary>
		/// Only a DrD is accepted; a DrS or DrV passed here throws.
		/// </summary>
		public override DpQ jz(DpE keySpec)
		{
			DpQ key;
			bool matches = keySpec is DrD;
			if (!matches)
			{
				throw new Exception("KeySpec must be an RSA public key spec.");
			}
			key = new RsaPublicKey((DrD)keySpec);
			return key;
		}

		public override Dpj iF(DpE keySpec)
		{
			Dpj key;
			// DrV derives from DrS, so this check admits both kinds of private spec.
			bool matches = keySpec is DrS;
			if (!matches)
			{
				throw new Exception("KeySpec must be an RSA public key spec.");
			}
			// The DrV test must come after the DrS check and take priority over the plain case, or
			// a DrV would produce a key without its CRT values.
			matches = !(keySpec is DrV);
			if (!matches)
			{
				key = new RsaPrivateCrtKey((DrV)keySpec);
			}
			else
			{
				key = new RsaPrivateKey((DrS)keySpec);
			}
			return key;
		}
	}
}
