/*
 * Builds an HTML named anchor around the attribute value, using the first parameter as the anchor
 * name, and jD returns the matching descriptor.
 */
namespace rro150C
{
	using rro150k;
	using rro150V;
	using rro150s;

	internal class WEY : WIN, Yx
	{

		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "(url)]' desc='Creates a named anchor.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The named anchor.' /></rsb:info>";

			return WiElement;
		}

		public override string OB(string WiString, string[] WiParams)
		{

			// Fewer than one parameter throws CodedException, and any parameters after the first
			// are ignored.
			if (WiParams.Length < 1)
			{
				throw new CodedException(WIS.Px(this), "You must set one parameter.");
			}

			string WiAnchor = "<a name=\"" + WiParams[0] + "\">" + WiString + "</a>";

			return WiAnchor;
		}
	}
}
