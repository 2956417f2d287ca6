/*
 * Builds DSA keys from key specs: jz accepts only a Dry and returns a public key, and iF accepts
 * only a DrA and returns a private key. Each nested key reads the spec's values once at
 * construction and groups p, q and g into a DsaParameters. Sj renders a key as DER bytes: an
 * algorithm identifier holding the DSA object identifier and the three parameters, followed by the
 * key value. Equality compares the parameters and the key value through interface getters, so keys
 * of other classes that implement those interfaces can match.
 */
using System;

namespace rho230R
{
	internal sealed class DrM : Dpz
	{
		/// <summary>
		/// Holds p, q and g behind nG, nE and nO, in that order. Both key classes encode and
		/// compare the parameters through these getters.
		/// </summary>
		private sealed class DsaParameters : Drr
		{
			private Dpi prime = null;

			private Dpi subPrime = null;

			private Dpi generator = null;

			internal DsaParameters(Dpi primeP, Dpi subPrimeQ, Dpi generatorG)
			{
				prime = primeP;
				subPrime = subPrimeQ;
				generator = generatorG;
			}

			public Dpi nG()
			{
				Dpi result = prime;
				return result;
			}

			public Dpi nE()
			{
				Dpi result = subPrime;
				return result;
			}

			public Dpi nO()
			{
				Dpi result = generator;
				return result;
			}
		}

		private sealed class DsaPublicKey : DrF, DrK, DpQ, DpN
		{
			private Dpi publicValue = null;

			private Drr parameters = null;

			internal DsaPublicKey(Dry spec)
			{
				publicValue = spec.B();
				// Dry's A, y and c supply p, q and g, and its B supplies the public value.
				parameters = new DsaParameters(spec.A(), spec.y(), spec.c());
			}

			public Dpi nX()
			{
				Dpi result = publicValue;
				return result;
			}

			public Drr nY()
			{
				Drr result = parameters;
				return result;
			}

			/// <summary>
			/// Builds the encoding in three stages. First p, q and g become INTEGERs (tag 2). Next
			/// the DSA identifier is followed by that block wrapped as a SEQUENCE (tag 48). Last
			/// the public value becomes an INTEGER, carried as a BIT STRING (tag 3) after the
			/// algorithm identifier.
			/// </summary>
			public byte[] Sj()
			{
				Dyz encoder = new Dyz();
				encoder.c(parameters.nG().T(), 2);
				encoder.c(parameters.nE().T(), 2);
				encoder.c(parameters.nO().T(), 2);
				byte[] parameterData = encoder.Nj();
				encoder = new Dyz();
				encoder.oW("1.2.840.10040.4.1");
				encoder.c(parameterData, 48);
				byte[] algorithmId = encoder.Nj();
				encoder = new Dyz();
				encoder.c(publicValue.T(), 2);
				byte[] keyData = encoder.Nj();
				byte[] bitString = new byte[keyData.Length + 1];
				Array.Copy(keyData, 0, bitString, 1, keyData.Length);
				keyData[0] = 0;
				encoder = new Dyz();
				encoder.c(algorithmId, 48);
				encoder.c(bitString, 3);
				encoder.NE();
				byte[] encoded = encoder.Nj();
				return encoded;
			}

			/// <summary>
			/// Hashing only the public value stays consistent with Equals, because keys that are
			/// equal must have equal public values.
			/// </summary>
			public override int GetHashCode()
			{
				int hash = publicValue.GetHashCode();
				return hash;
			}

			public override bool Equals(object obj)
			{
				DrF other;
				Drr otherParameters;
				bool equal;
				bool isKey = obj is DrF;
				if (!isKey)
				{
					equal = false;
				}
				else
				{
					other = (DrF)obj;
					otherParameters = other.nY();
					// Any DrF qualifies, not only DsaPublicKey. A key of another class with the
					// same p, q, g and public value compares equal.
					equal = (otherParameters.nG().Equals(parameters.nG()) && otherParameters.nE().Equals(parameters.nE()) && otherParameters.nO().Equals(parameters.nO()) && other.nX().Equals(publicValue));
				}
				return equal;
			}
		}

		private sealed class DsaPrivateKey : Drx, DrK, Dpj, DpN
		{
			private Dpi privateValue = null;

			private Drr parameters = null;

			internal DsaPrivateKey(DrA spec)
			{
				privateValue = spec.Q();
				parameters = new DsaParameters(spec.o(), spec.I(), spec.B());
			}

			public Dpi nU()
			{
				Dpi result = privateValue;
				return result;
			}

			public Drr nY()
			{
				Drr result = parameters;
				return result;
			}

			/// <summary>
			/// Uses the same parameter block as the public key. The private value is wrapped as an
			/// OCTET STRING (tag 4) after Rs(0) and the algorithm identifier, in the order PKCS #8
			/// uses.
			/// </summary>
			public byte[] Sj()
			{
				Dyz encoder = new Dyz();
				encoder.c(parameters.nG().T(), 2);
				encoder.c(parameters.nE().T(), 2);
				encoder.c(parameters.nO().T(), 2);
				byte[] parameterData = encoder.Nj();
				encoder = new Dyz();
				encoder.oW("1.2.840.10040.4.1");
				encoder.c(parameterData, 48);
				byte[] algorithmId = encoder.Nj();
				encoder = new Dyz();
				encoder.c(privateValue.T(), 2);
				byte[] keyData = encoder.Nj();
				encoder = new Dyz();
				encoder.Rs(0);
				encoder.c(algorithmId, 48);
				encoder.c(keyData, 4);
				encoder.NE();
				byte[] encoded = encoder.Nj();
				return encoded;
			}

			/// <summary>
			/// Hashes only the private value, which Equals also requires to match.
			/// </summary>
			public override int GetHashCode()
			{
				int hash = privateValue.GetHashCode();
				return hash;
			}

			public override bool Equals(object obj)
			{
				Drx other;
				Drr otherParameters;
				bool equal;
				bool isKey = obj is Drx;
				if (!isKey)
				{
					equal = false;
				}
				else
				{
					other = (Drx)obj;
					otherParameters = other.nY();
					// Any Drx with the same three parameters and private value is equal, whatever
					// its class.
					equal = (otherParameters.nG().Equals(parameters.nG()) && otherParameters.nE().Equals(parameters.nE()) && otherParameters.nO().Equals(parameters.nO()) && other.nU().Equals(privateValue));
				}
				return equal;
			}
		}

		/// <summary>
		/// With no provider name, the factory stores a null provider.
		/// </summary>
		internal DrM()
			: base(null)
		{
		}

		internal DrM(string providerName)
			: base(providerName)
		{
		}

		/// <summary>
		/// Any other spec type, including a DrA, throws a plain Exception.
		/// </summary>
		public override DpQ jz(DpE keySpec)
		{
			DpQ key;
			bool matches = keySpec is Dry;
			if (!matches)
			{
				throw new Exception("KeySpec must be a DSA public key spec.");
			}
			key = new DsaPublicKey((Dry)keySpec);
			return key;
		}

		/// <summary>
		/// Only a DrA is accepted here; a Dry throws.
		/// </summary>
		public override Dpj iF(DpE keySpec)
		{
			Dpj key;
			bool matches = keySpec is DrA;
			if (!matches)
			{
				throw new Exception("KeySpec must be a DSA public key spec.");
			}
			key = new DsaPrivateKey((DrA)keySpec);
			return key;
		}
	}
}
