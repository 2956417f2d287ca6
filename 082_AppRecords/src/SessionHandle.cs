/*
 * Declares a sealed session type that adds no members and forwards both constructor arguments
 * unchanged to SessionBase.
 */
namespace App.Records
{
	internal sealed class SessionHandle : SessionBase
	{
		public SessionHandle(int itemCount, string comparer) : base(itemCount, comparer)
		{
		}
	}
}
