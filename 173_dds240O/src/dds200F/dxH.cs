namespace dds200F 
{	internal sealed class dxH
	{	public string m = "";
		public string r = null;
		public dxH(string name, string value)
		{	this.m = name;
			this.r = value;
		}
	}
}
