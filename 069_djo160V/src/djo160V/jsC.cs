/*
 * jsK subclass that adds nothing beyond passing its executor through.
 */
namespace djo160V
{
	internal sealed class jsC : jsK
	{
		public jsC(jsH executor) : base(executor)
		{
		}
	}
}
