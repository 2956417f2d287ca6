namespace owo230N
{
	internal class hXd
	{
		public string n, K, V, G;

		public int v, A;

		public string x, F, m;

		public bool g;
	}
}
