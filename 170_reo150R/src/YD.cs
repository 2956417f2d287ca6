/*
 * Adds no behavior and passes both constructor arguments unchanged to Yl.
 */
namespace reo150R
{
	internal class YD : Yl
	{
		public YD(object provider, object dataFeedServer) : base(provider, dataFeedServer)
		{
		}
	}
}
