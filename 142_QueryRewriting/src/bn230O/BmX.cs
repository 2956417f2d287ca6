/*
 * Subclasses mrD; each rej call returns a fresh BBn wrapping this instance.
 */
using System;

namespace bn230O
{
   internal sealed class BmX : mrD
    {
		public BmX(System.Object context): base(null,context) {}
		protected internal override mfm rej()
		{
			mfm result = new BBn(false, this);
			return result;
		}
    }
}
