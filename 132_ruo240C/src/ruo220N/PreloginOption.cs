/*
 * Holds one prelogin option parsed by UlM: the type byte in m, the first value read into k, the
 * payload length in C and the payload bytes in G.
 */
namespace ruo220N
{
	internal sealed class PreloginOption
	{
		public readonly int m;
		public object G;
		public int C;
		public int k;
		protected internal PreloginOption(int a)
		{
			this.m = a;
		}
	}
}
