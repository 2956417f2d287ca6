using System;

namespace ExcelCore.Internal
{
	internal abstract class CloneableBase : ICloneable
	{
		/// <summary>
		/// Returns a shallow copy of the current Object.
		/// </summary>
		/// <returns></returns>
		public virtual object Clone()
		{
			return this.MemberwiseClone();
		}

		public override bool Equals(object obj)
		{
			return (base.Equals(obj));
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
