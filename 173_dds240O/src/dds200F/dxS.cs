/*
 * Node holding an integer N, a string C, a link G, child nodes g and NameValuePair entries e.
 */
namespace dds200F 
{	internal sealed class dxS
	{	
		public int N = 0;
		public dxS G = null;
		public string C = null;
		public jHy<dxS> g = new jHy<dxS>();
		public jHy<NameValuePair> e = new jHy<NameValuePair>();
		public dxS(int value)
		{	this.N = value;
		}
	}
}
