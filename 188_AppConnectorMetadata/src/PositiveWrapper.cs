/*
 * Wraps a SignValue that passes a constructor check and exposes its p() result, with equality and
 * hashing both delegated to the wrapped value.
 */
using System;

namespace App.Connector.Metadata
{
	internal sealed class PositiveWrapper : WrapperBase
	{
		private SignValue source = null;

		public PositiveWrapper(SignValue source)
		{
			if (source == null)
			{
				throw new NullReferenceException("P is null");
			}
			// Construction fails unless d() returns exactly 1, so every instance holds a non-null
			// source that met this check.
			if (source.d() != 1)
			{
				throw new ArgumentException("P is not positive");
			}
			this.source = source;
		}

		public int ReadValue()
		{
			return this.source.p();
		}

		public SignValue GetSource()
		{
			return this.source;
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(null, obj))
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			// Only another PositiveWrapper can compare equal; two wrappers are then equal exactly
			// when their sources are equal.
			if (obj.GetType() != base.GetType())
			{
				return false;
			}
			return this.source.Equals((object)((PositiveWrapper)obj).source);
		}

		public override int GetHashCode()
		{
			return this.source.GetHashCode();
		}
	}
}
