/*
 * Describes a prime field by its prime. The constructor requires the prime to be non-null and to
 * give e() == 1. Equality and hashing depend only on the prime, so two instances with equal primes
 * act as one key in hashed collections. DrU's coefficient check reads the prime through o().
 */
using System;

namespace rho230R
{
	internal sealed class DrQ : DrN
	{
		private Dpi prime = null;

		public DrQ(Dpi primeValue)
		{
			bool valid = !(primeValue == null);
			if (!valid)
			{
				throw new NullReferenceException("P is null");
			}
			valid = (primeValue.e() == 1);
			if (!valid)
			{
				throw new ArgumentException("P is not positive");
			}
			prime = primeValue;
		}

		public int nh()
		{
			int size = prime.o();
			return size;
		}

		public Dpi o()
		{
			Dpi result = prime;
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
						equal = prime.Equals(((DrQ)obj).prime);
					}
				}
			}
			return equal;
		}

		public override int GetHashCode()
		{
			int hash = prime.GetHashCode();
			return hash;
		}
	}
}
