/*
 * Holds a named definition made of a column list, an ERh value and a null flag, returns them
 * through getters, passes itself to a visitor, and clones itself through a private copy
 * constructor.
 */
namespace sx230X
{
    public class EvB : EJK , EJs
	{
		private readonly string name;
		private readonly EoZ<string> columns;
		private readonly ERh value;
		private readonly bool hasNull;
		public EvB(string name, EoZ<string> columns, ERh value, bool hasNull)
		{
			this.name = name;
			this.columns = columns;
			this.value = value;
			this.hasNull = hasNull;
		}
		/// <summary>
		/// Used by lG. The column list and the value are duplicated through their own Clone and lG,
		/// while the name and the flag are taken as they are.
		/// </summary>
		private EvB(EvB other)
		{
			this.name = other.o();
			this.hasNull = other.X();
			this.columns = (EoZ<string>)other.b().Clone();
			this.value = (ERh)other.E().lG();
		}
		public ERh E()
		{
			return this.value;
		}
		public string o()
		{
			return this.name;
		}
		public EoZ<string> b()
		{
			return this.columns;
		}
		public void BZ(EIx visitor)
		{
			visitor.SA(this);
		}
		public object lG()
		{
			return new EvB(this);
		}
		public bool X()
		{
			return this.hasNull;
		}
	}
}
