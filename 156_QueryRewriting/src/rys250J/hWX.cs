/*
 * An hBg whose nnn creates each part as hWe(false, this).
 */
using rys250J;

namespace rys250J
{
	internal sealed class hWX : hBg
	{
		public hWX(object owner) : base(null, owner)
		{
		}

        protected internal override eSY nnn()
		{
			eSY result = new hWe(false, this);
			return result;
		}
	}
}
