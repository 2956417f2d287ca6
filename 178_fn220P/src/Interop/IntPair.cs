namespace Interop
{
	// Token: 0x02000021 RID: 33
	internal sealed class IntPair
	{
		// Token: 0x04000166 RID: 358
		public int First;

		// Token: 0x04000167 RID: 359
		public int Second;
	}
}
