/*
 * Holds one name in m and one value in r, both public fields set by the constructor.
 */
namespace dds200F 
{	internal sealed class NameValuePair
	{	public string m = "";
		public string r = null;
		public NameValuePair(string name, string value)
		{	this.m = name;
			this.r = value;
		}
	}
}
