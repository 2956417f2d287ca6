namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150s;

	internal class WPN : WIN, Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | urldecode()]' desc='Converts the attribute value to a URL decoded string.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The result of URL decoding.'/></rsb:info>";

			return WiElement;
		}

		/// <summary>
		/// Passes the attribute value through WIS.di, which the descriptor presents as URL
		/// decoding; parameters are ignored, and jD returns that descriptor.
		/// </summary>
		public override string OB(string WiString, string[] WiParams)
		{
			string WiDecoded = WIS.di(WiString);

			return WiDecoded;
		}
	}
}
