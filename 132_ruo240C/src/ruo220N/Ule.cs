namespace ruo220N
{
	/// <summary>
	/// One prelogin option: m is its type, k its offset, C its length and G its data.
	/// </summary>
	internal sealed class Ule
	{
		public readonly int m;
		public object G;
		public int C;
		public int k;
		protected internal Ule(int a)
		{
			this.m = a;
		}
	}
}
