//custom using


namespace rxo200P
{
	class WgM
	{
		public int e;
		public string r;
		public bool dii;
	}
}
