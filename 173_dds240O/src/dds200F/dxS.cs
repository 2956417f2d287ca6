namespace dds200F 
{	internal sealed class dxS
	{	
		public int N = 0;
		public dxS G = null;
		public string C = null;
		public jHy<dxS> g = new jHy<dxS>();
		public jHy<dxH> e = new jHy<dxH>();
		public dxS(int value)
		{	this.N = value;
		}
	}
}
