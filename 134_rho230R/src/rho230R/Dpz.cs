/*
 * Picks a key factory by algorithm name and declares its two operations: jz turns a key spec into
 * a public key, and iF turns one into a private key. Only the exact strings "RSA" (Drp) and "DSA"
 * (DrM) are accepted.
 */
using System;

namespace rho230R
{
	internal abstract class Dpz
	{
		public abstract DpQ jz(DpE keySpec);

		public abstract Dpj iF(DpE keySpec);

		protected string provider = null;

		protected Dpz(string providerName)
		{
			provider = providerName;
		}

		public static Dpz e(string algorithm)
		{
			Dpz factory = J(algorithm, null);
			return factory;
		}

		public static Dpz J(string algorithm, string providerName)
		{
			Dpz factory;
			// Equals is case-sensitive, so "rsa" falls through to the exception, and a null
			// algorithm throws NullReferenceException here.
			bool unmatched = !algorithm.Equals("RSA");
			if (!unmatched)
			{
				factory = new Drp(providerName);
			}
			else
			{
				unmatched = !algorithm.Equals("DSA");
				if (!unmatched)
				{
					factory = new DrM(providerName);
				}
				else
				{
					throw new Exception("Unknown private key algorithm: " + algorithm);
				}
			}
			return factory;
		}
	}
}
