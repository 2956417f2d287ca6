namespace dgp230B
{
	/// <summary>Implements the AlterTableStatement class for the MongoDB provider.</summary>
	/// <remarks>The AlterTableStatement class is used in the execution of SQL ALTER TABLE queries against the
	/// provider. It is used in combination with other classes to correctly execute a SQL ALTER TABLE query.</remarks>
	internal sealed class Pej : RZ
	{
		protected internal override void Mx()
		{
			base.Mx();
			// ALTER does not reset the cache, unlike CREATE and DROP.
			if (s && !bni.bK(Zy.A))
				throw Zc.q("AlterTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
							"ALTER"});
		}

		protected internal override eD Ms()
		{
			jPb execData = new jPb(C, E, null, null);
			Dc source = W();
			P = wr(source, execData);
			eD res = source.KM(P, u, bnl);
			return (res);
		}
	}
}
