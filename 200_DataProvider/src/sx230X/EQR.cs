/*
 * Holds one option value, m, which EQJ sets from bav before asking each EQv rule.
 */
namespace sx230X
{
	internal sealed class EQR
	{
		public EJv m;
	}
}
