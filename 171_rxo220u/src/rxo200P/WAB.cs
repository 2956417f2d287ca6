/*
 * Holds four public string fields, each starting as an empty string.
 */
namespace rxo200P
{
	internal class WAB
	{
		public string r;
		public string l;
		public string C;
		public string A;

		public WAB()
		{
			r = "";
			l = "";
			C = "";
			this.A = "";
		}
	}
}
