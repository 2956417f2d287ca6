/*
 * Describes an elliptic curve by its field, two coefficients and an optional seed. The constructor
 * rejects a null field or coefficient, then runs CheckCoefficient on both before storing anything,
 * so a failed check leaves no half-built curve. The seed is stored as the result of VWr.s and
 * handed out the same way, and a null seed stays null. Equality and hashing use all four parts.
 */
using System;
using System.Linq;

namespace rho230R
{
	internal sealed class DrU
	{
		private DrN field = null;

		private Dpi firstCoefficient = null;

		private Dpi secondCoefficient = null;

		private byte[] seed = null;

		public DrU(DrN fieldValue, Dpi a, Dpi b, byte[] seedValue)
		{
			bool valid = !(fieldValue == null);
			if (!valid)
			{
				throw new NullReferenceException("field is null");
			}
			valid = !(a == null);
			if (!valid)
			{
				throw new NullReferenceException("first coefficient is null");
			}
			valid = !(b == null);
			if (!valid)
			{
				throw new NullReferenceException("second coefficient is null");
			}
			CheckCoefficient(fieldValue, a, "first coefficient");
			CheckCoefficient(fieldValue, b, "second coefficient");
			field = fieldValue;
			firstCoefficient = a;
			secondCoefficient = b;
			// A null seed is allowed and leaves the field null, and P(), Equals and GetHashCode
			// all handle that case.
			valid = seedValue == null;
			if (!valid)
			{
				seed = VWr.s(seedValue);
			}
		}

		public DrN o()
		{
			DrN result = field;
			return result;
		}

		public Dpi T()
		{
			Dpi result = firstCoefficient;
			return result;
		}

		public Dpi H()
		{
			Dpi result = secondCoefficient;
			return result;
		}

		public byte[] P()
		{
			byte[] result = ((seed != null) ? VWr.s(seed) : (null));
			return result;
		}

		public override bool Equals(object obj)
		{
			DrU other;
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
						other = (DrU)obj;
						// Seeds are compared byte by byte, so two distinct seed arrays
						// with equal bytes make curves equal.
						equal = (field.Equals(other.field) && firstCoefficient.Equals(other.firstCoefficient) && secondCoefficient.Equals(other.secondCoefficient) && ((seed == null) ? (other.seed == null) : (other.seed != null && seed.SequenceEqual(other.seed))));
					}
				}
			}
			return equal;
		}

		public override int GetHashCode()
		{
			// Shifts weight the parts differently before they are added. The seed counts only by
			// its length, so a 20-byte seed adds 20 and a missing seed adds 0. Curves that are
			// equal under Equals have equal seed lengths, so their hashes match.
			int hash = (field.GetHashCode() << 6) + (firstCoefficient.GetHashCode() << 4) + (secondCoefficient.GetHashCode() << 2) + ((seed != null) ? seed.Length : 0);
			return hash;
		}

		/// <summary>
		/// Range checks apply only to prime fields (DrQ); any other field type passes unchecked.
		/// For a prime field, prime.nF(coefficient) must return 1 and the coefficient's e() must be
		/// at least 0, or an ArgumentException names the coefficient.
		/// </summary>
		private static void CheckCoefficient(DrN fieldValue, Dpi coefficient, string description)
		{
			Dpi prime;
			bool valid = !(fieldValue is DrQ);
			if (!valid)
			{
				prime = ((DrQ)fieldValue).o();
				valid = (prime.nF(coefficient) == 1);
				if (!valid)
				{
					throw new ArgumentException(description + " is too large");
				}
				valid = (coefficient.e() >= 0);
				if (!valid)
				{
					throw new ArgumentException(description + " is negative");
				}
			}
		}
	}
}
