/*
 * Stores one key whose type is chosen by l: 1 keeps RSA values in G, 2 keeps DSA values in W, 3
 * keeps EC values in evl, 4 keeps EdDSA values in J, and 0 means empty. B holds named extra values
 * such as a key name and a public key PEM body. Export methods check l, and the private ones also
 * check Q(), then copy fields into new structures; the RSA and DSA exports fill in derivable
 * values first. xx builds a public-only copy, and e compares two stores of the same type field by
 * field.
 */
using System;

namespace rho230R
{
	internal sealed class DMr
	{
		public System.Security.Cryptography.RSAParameters G = default(System.Security.Cryptography.RSAParameters);

		public System.Security.Cryptography.DSAParameters W = default(System.Security.Cryptography.DSAParameters);

		public int l;

		public Dtx evl = new Dtx();

		public Dtx J = new Dtx();

		public System.Collections.Hashtable B = new System.Collections.Hashtable();

		public DMr()
		{
			this.xW();
		}

		/// <summary>
		/// Reports whether private material is present. RSA accepts either D or the full set P, Q,
		/// DP and DQ, each non-empty; DSA needs P, Q, G and X; EC checks only evl.g, and EdDSA
		/// checks only J.emc. Any other l gives false.
		/// </summary>
		public bool Q()
		{
			bool result;
			switch (this.l)
			{
			case 1:
				result = (this.G.Modulus != null && this.G.Modulus.Length > 0 && ((this.G.D != null && this.G.D.Length > 0) || (this.G.P != null && this.G.P.Length > 0 && this.G.Q != null && this.G.Q.Length > 0 && this.G.DP != null && this.G.DP.Length > 0 && this.G.DQ != null && this.G.DQ.Length > 0)));
				break;
			case 2:
				result = (this.W.P != null && this.W.P.Length > 0 && this.W.Q != null && this.W.Q.Length > 0 && this.W.G != null && this.W.G.Length > 0 && this.W.X != null && this.W.X.Length > 0);
				break;
			case 3:
				result = (this.evl.g != null && this.evl.g.Length > 0);
				break;
			case 4:
				result = (this.J.emc != null && this.J.emc.Length > 0);
				break;
			default:
				result = false;
				break;
			}
			return result;
		}

		public bool x()
		{
			bool result = this.l == 1;
			return result;
		}

		public bool r()
		{
			bool result = this.l == 2;
			return result;
		}

		public bool P()
		{
			bool result = this.l == 3;
			return result;
		}

		public bool u()
		{
			bool result = this.l == 4;
			return result;
		}

		public System.Security.Cryptography.RSAParameters M()
		{
			System.Security.Cryptography.RSAParameters result;
			if (this.l != 1)
			{
				throw new SWO(288, "Cannot export RSA parameters from a non-RSA key store.");
			}
			// Only the public exponent and the modulus are copied; the private fields of G are
			// left out.
			result = new System.Security.Cryptography.RSAParameters
			{
				Exponent = this.G.Exponent,
				Modulus = this.G.Modulus
			};
			return result;
		}

		public System.Security.Cryptography.RSAParameters I()
		{
			System.Security.Cryptography.RSAParameters result;
			if (this.l != 1)
			{
				throw new SWO(288, "Cannot export RSA parameters from a non-RSA key store.");
			}
			if (!this.Q())
			{
				throw new SWO(288, "Cannot export RSA private parameters.");
			}
			System.Security.Cryptography.RSAParameters rsaparameters = default(System.Security.Cryptography.RSAParameters);
			rsaparameters.Exponent = this.G.Exponent;
			rsaparameters.Modulus = this.G.Modulus;
			rsaparameters.P = this.G.P;
			rsaparameters.Q = this.G.Q;
			rsaparameters.DP = this.G.DP;
			rsaparameters.DQ = this.G.DQ;
			rsaparameters.InverseQ = this.G.InverseQ;
			rsaparameters.D = this.G.D;
			// This may fill DP, DQ and InverseQ when D, Exponent, P and Q are all set. If Q()
			// passed through the prime set without D, the values come back unchanged.
			rsaparameters = this.CompleteRsaParameters(rsaparameters);
			result = rsaparameters;
			return result;
		}

		public System.Security.Cryptography.DSAParameters D()
		{
			System.Security.Cryptography.DSAParameters result;
			if (this.l != 2)
			{
				throw new SWO(288, "Cannot export DSA parameters from a non-DSA key store.");
			}
			System.Security.Cryptography.DSAParameters dsaparameters = default(System.Security.Cryptography.DSAParameters);
			dsaparameters.P = this.W.P;
			dsaparameters.Q = this.W.Q;
			dsaparameters.G = this.W.G;
			// A missing Y is derived from X and written back into W, so later calls see it. With
			// neither Y nor X present, the export fails.
			if (this.W.Y == null && this.W.X != null)
			{
				this.W = this.CompleteDsaParameters(this.W);
			}
			else if (this.W.Y == null)
			{
				string text = "DSA key data contained no public or private values.";
				throw new SWO(280, text);
			}
			dsaparameters.Y = this.W.Y;
			result = dsaparameters;
			return result;
		}

		public System.Security.Cryptography.DSAParameters H()
		{
			System.Security.Cryptography.DSAParameters result;
			if (this.l != 2)
			{
				throw new SWO(288, "Cannot export DSA parameters from a non-DSA key store.");
			}
			if (!this.Q())
			{
				throw new SWO(288, "Cannot export DSA private parameters.");
			}
			System.Security.Cryptography.DSAParameters dsaparameters = default(System.Security.Cryptography.DSAParameters);
			// This also writes the completed values back into W, deriving Y if it was missing.
			this.W = this.CompleteDsaParameters(this.W);
			dsaparameters.P = this.W.P;
			dsaparameters.Q = this.W.Q;
			dsaparameters.G = this.W.G;
			dsaparameters.Y = this.W.Y;
			dsaparameters.X = this.W.X;
			result = dsaparameters;
			return result;
		}

		public Dtx e()
		{
			Dtx result;
			if (this.l != 3)
			{
				throw new SWO(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
			}
			// Copies emd, emb and the point coordinates b and W; the private value g is left out.
			result = new Dtx
			{
				emd = this.evl.emd,
				emb = this.evl.emb,
				b = this.evl.b,
				W = this.evl.W
			};
			return result;
		}

		public Dtx L()
		{
			Dtx result;
			if (this.l != 3)
			{
				throw new SWO(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
			}
			if (!this.Q())
			{
				throw new SWO(288, "Cannot export ECDSA private parameters.");
			}
			result = new Dtx
			{
				emd = this.evl.emd,
				emb = this.evl.emb,
				b = this.evl.b,
				W = this.evl.W,
				g = this.evl.g
			};
			return result;
		}

		public Dtx N()
		{
			Dtx result;
			if (this.l != 4)
			{
				throw new SWO(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
			}
			// J.y() gates the public EdDSA export and J.J() the private one in T; emc is copied
			// only by T.
			if (!this.J.y())
			{
				throw new SWO(288, "Cannot export EdDSA public parameters.");
			}
			result = new Dtx
			{
				emd = this.J.emd,
				emb = this.J.emb,
				u = this.J.u
			};
			return result;
		}

		public Dtx T()
		{
			Dtx result;
			if (this.l != 4)
			{
				throw new SWO(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
			}
			if (!this.J.J())
			{
				throw new SWO(288, "Cannot export EdDSA private parameters.");
			}
			result = new Dtx
			{
				emd = this.J.emd,
				emb = this.J.emb,
				u = this.J.u,
				emc = this.J.emc
			};
			return result;
		}

		public int xQ()
		{
			int result;
			if (this.x())
			{
				// Rounds the byte length to the nearest multiple of 8 bytes, with a remainder of 4
				// rounding up, then converts to bits. For a 257-byte modulus, (257 + 4) / 8 = 32
				// and 32 * 8 * 8 = 2048; a 252-byte modulus also gives 2048. G.Modulus must not be
				// null here.
				result = (this.G.Modulus.Length + 4) / 8 * 8 * 8;
			}
			else if (this.r())
			{
				// The same rounding is applied to the DSA prime W.P.
				result = (this.W.P.Length + 4) / 8 * 8 * 8;
			}
			else if (this.P())
			{
				result = this.evl.T();
			}
			else if (this.u())
			{
				result = this.J.T();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public DMr xx()
		{
			// The copy starts from xW's empty state, so entries in B are not carried over.
			DMr copy = new DMr();
			copy.l = this.l;
			if (this.x())
			{
				// Each branch uses the public export, so private values are dropped. For DSA this
				// may also derive and store Y in this store, and for EdDSA it throws when J.y() is
				// false.
				copy.G = this.M();
			}
			else if (this.r())
			{
				copy.W = this.D();
			}
			else if (this.P())
			{
				copy.evl = this.e();
			}
			else if (this.u())
			{
				copy.J = this.N();
			}
			return copy;
		}

		public bool e(DMr other)
		{
			bool result;
			if (this.x() && other.x())
			{
				// RSA and DSA compare every field, private ones included, so a public-only copy
				// from xx does not equal a store that holds a private key.
				result = (this.BytesEqual(this.G.Exponent, other.G.Exponent) && this.BytesEqual(this.G.Modulus, other.G.Modulus) && this.BytesEqual(this.G.P, other.G.P) && this.BytesEqual(this.G.Q, other.G.Q) && this.BytesEqual(this.G.DP, other.G.DP) && this.BytesEqual(this.G.DQ, other.G.DQ) && this.BytesEqual(this.G.InverseQ, other.G.InverseQ) && this.BytesEqual(this.G.D, other.G.D));
			}
			else if (this.r() && other.r())
			{
				result = (this.BytesEqual(this.W.P, other.W.P) && this.BytesEqual(this.W.Q, other.W.Q) && this.BytesEqual(this.W.G, other.W.G) && this.BytesEqual(this.W.Y, other.W.Y) && this.BytesEqual(this.W.J, other.W.J) && this.BytesEqual(this.W.X, other.W.X) && this.BytesEqual(this.W.Seed, other.W.Seed) && this.W.Counter == other.W.Counter);
			}
			else if (this.P() && other.P())
			{
				// EC compares emd and the b, W and g arrays but not emb; EdDSA compares emd, u and
				// emc.
				result = (this.evl.emd == other.evl.emd && this.BytesEqual(this.evl.b, other.evl.b) && this.BytesEqual(this.evl.W, other.evl.W) && this.BytesEqual(this.evl.g, other.evl.g));
			}
			else if (this.u() && other.u())
			{
				result = (this.J.emd == other.J.emd && this.BytesEqual(this.J.u, other.J.u) && this.BytesEqual(this.J.emc, other.J.emc));
			}
			else
			{
				// Stores of different types, or two stores with l = 0, never compare equal.
				result = false;
			}
			return result;
		}

		public void xW()
		{
			this.l = 0;
			this.G = default(System.Security.Cryptography.RSAParameters);
			this.W = default(System.Security.Cryptography.DSAParameters);
			this.evl = new Dtx();
			this.J = new Dtx();
			this.B.Clear();
		}

		private System.Security.Cryptography.RSAParameters CompleteRsaParameters(System.Security.Cryptography.RSAParameters parameters)
		{
			if (parameters.Modulus == null)
			{
				string text = "RSA key data contained no modulus.";
				throw new SWO(280, text);
			}
			if (parameters.Exponent == null && parameters.D == null)
			{
				string text = "RSA key data contained no public or private values.";
				throw new SWO(280, text);
			}
			try
			{
				// Completion needs D, Exponent, P and Q together; otherwise only the presence
				// checks above apply, and missing values stay null.
				if (parameters.D != null && parameters.Exponent != null && parameters.P != null && parameters.Q != null)
				{
					Dpi privateExponent = new Dpi(1, parameters.D);
					Dpi primeP = new Dpi(1, parameters.P);
					Dpi primeQ = new Dpi(1, parameters.Q);
					if (parameters.DP == null)
					{
						// DP and DQ come from D with P and Q respectively, and InverseQ from Q and
						// P. Values already present are kept as given.
						parameters.DP = privateExponent.s(primeP.V(Dpi.epy)).T();
					}
					if (parameters.DQ == null)
					{
						parameters.DQ = privateExponent.s(primeQ.V(Dpi.epy)).T();
					}
					if (parameters.InverseQ == null)
					{
						parameters.InverseQ = primeQ.Q(primeP).T();
					}
				}
			}
			catch (Exception)
			{
				// Any arithmetic failure is reported as the generic validation error with code
				// 280.
				string text = "Could not validate RSA key data.";
				throw new SWO(280, text);
			}
			return parameters;
		}

		private System.Security.Cryptography.DSAParameters CompleteDsaParameters(System.Security.Cryptography.DSAParameters parameters)
		{
			if (this.W.P == null || this.W.Q == null || parameters.G == null)
			{
				string text = "DSA key data is missing one or more parameters.";
				throw new SWO(280, text);
			}
			if (parameters.Y == null && parameters.X == null)
			{
				string text = "DSA key data contained no public or private values.";
				throw new SWO(280, text);
			}
			// Only Y is derived, from G, X and P; P, Q and G are returned as given.
			if (parameters.Y == null)
			{
				Dpi generator = new Dpi(1, parameters.G);
				Dpi prime = new Dpi(1, parameters.P);
				Dpi privateValue = new Dpi(1, parameters.X);
				parameters.Y = generator.D(privateValue, prime).T();
			}
			return parameters;
		}

		public string xr()
		{
			string result;
			if (!this.B.ContainsKey("__KEY_NAME__"))
			{
				// An absent name gives an empty string rather than null.
				result = "";
			}
			else
			{
				result = (string)VWx.H(this.B, "__KEY_NAME__");
			}
			return result;
		}

		public void x(string name)
		{
			VWx.Q(this.B, "__KEY_NAME__", name);
		}

		public void f(byte[] body)
		{
			VWx.Q(this.B, "__PUBLIC_KEY_PEM_BODY__", body);
		}

		public byte[] xF()
		{
			byte[] result;
			if (!VWx.x(this.B, "__PUBLIC_KEY_PEM_BODY__"))
			{
				// An absent body gives WQy.dnq.
				result = WQy.dnq;
			}
			else
			{
				result = (byte[])VWx.H(this.B, "__PUBLIC_KEY_PEM_BODY__");
			}
			return result;
		}

		private bool BytesEqual(byte[] first, byte[] second)
		{
			bool result;
			// Two nulls count as equal, one null as unequal, and two arrays are left to VWA.M.
			if (first == null && second == null)
			{
				result = true;
			}
			else if (first != null && second != null && VWA.M(first, second))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
