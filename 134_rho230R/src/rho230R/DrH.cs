/*
 * Represents a curve point by its affine coordinates. The static H is a sentinel with no
 * coordinates that equals only itself, and points built through the public constructor always
 * carry both coordinates.
 */
using System;

namespace rho230R
{
	internal sealed class DrH
	{
		public static readonly DrH H = new DrH();

		private Dpi affineX = null;

		private Dpi affineY = null;

		private DrH()
		{
			affineX = (affineY = null);
		}

		public DrH(Dpi x, Dpi y)
		{
			bool present = x != null && y != null;
			if (!present)
			{
				throw new NullReferenceException("Affine coordinate x or y is null");
			}
			affineX = x;
			affineY = y;
		}

		public Dpi J()
		{
			Dpi result = affineX;
			return result;
		}

		public Dpi y()
		{
			Dpi result = affineY;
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
					// Once the references differ, the sentinel H is unequal to everything, so its
					// null coordinates are never read when H is the receiver.
					check = !object.ReferenceEquals(this, H);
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
							// Coordinates are compared by value, so two separately built points
							// with the same x and y are equal.
							equal = (affineX.Equals(((DrH)obj).affineX) && affineY.Equals(((DrH)obj).affineY));
						}
					}
				}
			}
			return equal;
		}

		public override int GetHashCode()
		{
			int hash;
			// H hashes to 0 because the reference check in Equals matches it before any coordinate
			// is read.
			bool finite = !Equals(H);
			if (!finite)
			{
				hash = 0;
			}
			else
			{
				hash = affineX.GetHashCode() << (5 + affineY.GetHashCode());
			}
			return hash;
		}
	}
}
