/*
 * Wraps a value and builds IXR objects tied to this instance.
 */
namespace dgp230B
{
	internal sealed class IXP : kRk
	{
		public IXP(object value) : base (null, value)
		{
		}
		protected internal override kTc KKC()
		{
			// Each call makes a new IXR, passing false.
			kTc result = new IXR(false, this);
			return result;
		}
	}
}
