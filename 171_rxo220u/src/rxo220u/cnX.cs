/*
 * Column node for a JnB function call. Copies go through the copy constructor, rN hands target.Mg
 * a list holding only this call, and uD always returns true.
 */
namespace rxo220u
{
	internal class cnX : clA, clS, cdc, cdY, cpZ, cpG
	{
		public cnX(JnB function, cdY owner, JMk table) : base((JhX)function, owner, table)
		{
		}
		protected cnX(cnX other) : base((clS)other)
		{
		}
		protected override clW ko()
		{
			clW copy = new cnX(this);
			return copy;
		}
		public override ckS rN(ckS target)
		{
			JhJ factory = JhJ.h();
			Jhp<JhX> columns = new Jhp<JhX>();
			columns.Add((JnB)(object)this.kI());
			ckS result = target.Mg(factory.mr(columns));
			return result;
		}
		public override bool uD()
		{
			bool result = true;
			return result;
		}
	}
}
