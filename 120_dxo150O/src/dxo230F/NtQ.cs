namespace dxo230F
{
	// Token: 0x020000B6 RID: 182
	internal sealed class NtQ : xHd
	{
		// Token: 0x0600057F RID: 1407 RVA: 0x000061AA File Offset: 0x000043AA
		public NtQ(object value) : base(null, value)
		{
		}

		// Token: 0x060005D9 RID: 1497 RVA: 0x00013230 File Offset: 0x00011430
		protected internal override xwx zJ()
		{
			// Every call builds a new Nvj evaluator for this node, passing false as its first
			// argument.
			xwx result = new Nvj(false, this);
			return result;
		}
	}
}
