/*
 * Passes the attribute value through WIS.dU, which the descriptor presents as URL encoding;
 * parameters are ignored, and jD returns that descriptor.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150s;

	internal class WPA : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | urlencode()]' desc='Converts the attribute value to a URL encoded string.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The result of URL encoding.'/></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{
			string WiEncoded = WIS.dU(WiString);

			return WiEncoded;
		}
	}
}
