/*
 * Wraps a BigInteger characteristic checked at construction and exposes its bit length and value,
 * with equality and hashing based only on that characteristic.
 */
namespace ODBCm.Crypto
{
	internal sealed class PrimeField : IFiniteField
	{
		private BigInteger prime = null;

		public PrimeField(BigInteger characteristic)
		{
			bool valid = !(characteristic == null);
			if (!valid)
			{
				throw new System.NullReferenceException("P is null");
			}
			// Only a SignValue of exactly 1 passes this check; any other result throws.
			valid = characteristic.SignValue() == 1;
			if (!valid)
			{
				throw new System.ArgumentException("P is not positive");
			}
			prime = characteristic;
		}

		public int GetBitLength()
		{
			int result = prime.BitLength();
			return result;
		}

		public BigInteger GetCharacteristic()
		{
			BigInteger result = prime;
			return result;
		}

		public override bool Equals(object obj)
		{
			bool result;
			bool check = !object.ReferenceEquals((object)null, obj);
			if (!check)
			{
				result = false;
			}
			else
			{
				check = !object.ReferenceEquals((object)this, obj);
				if (!check)
				{
					result = true;
				}
				else
				{
					// Runtime types must match exactly before the cast below, so the cast cannot
					// fail.
					check = !(obj.GetType() != GetType());
					if (!check)
					{
						result = false;
					}
					else
					{
						result = prime.Equals((object)((PrimeField)obj).prime);
					}
				}
			}
			return result;
		}

		public override int GetHashCode()
		{
			// Hashing the same characteristic that Equals compares keeps equal fields hashing
			// alike.
			int result = prime.GetHashCode();
			return result;
		}
	}
}
