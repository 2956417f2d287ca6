namespace EvdeFen.ODBCm.OracleSalesCloud
{
	using System;

	/// <summary>
	/// Represents a CREATE TABLE SQL statement
	/// </summary>
	class CreateTable:CoC
	{
		/// <summary>
		/// Constructs an empty CREATE TABLE statement
		/// </summary>
		/// <param name="catalog">catalog for this statement</param>
		public CreateTable(CCJ catalog):base(catalog)
		{

		}
		/// <summary>
		/// Consumes the CREATE keyword and requires TABLE before reading the name and column
		/// definitions.
		/// </summary>
		public CreateTable(CAE q, CCJ catalog):base(catalog)
		{
			q.g();
			q.g("TABLE");
			ParseTableName(q);
			CmG.q(q, this.columnDefinitions);
		}
		
		private void ParseTableName(CAE p)
		{
            CAC t = p.g();
			// IF must be followed by NOT EXISTS; the next token is then the table name.
			if (t.Equals("IF"))
			{
				p.c("NOT");
				p.c("EXISTS");
				ifNotExists = true;

				t = p.g();
			}

			// Reaching the end of the statement instead of a name is a parse error.
			if (t.b())
			{
				throw p.v(CmT.l("Expected table name but statement ended prematurely.", new object[] {}));
			}
			bjo = t.K;
			h = new CmI(bjo);
		}
		
		/// <summary>
		/// Creates an empty object which can be initialized using
		/// item.Copy(object)
		/// </summary>
		public override object pG()
		{
			CreateTable n = new CreateTable(null);
			n.pV((CoC) this);
			return n;
		}
		
		/// <summary>
		/// Copies the base and CREATE TABLE expressions
		/// </summary>
		/// <param name="o">An object created by the empty constructor</param>
		protected override void pV(CoC o)
		{
			base.pV(o);
			CreateTable ct = (CreateTable) o;
			
			// Column definitions are copied so the copy can change them without touching this
			// statement.
			this.columnDefinitions = (ct.columnDefinitions == null) ? null : (Cod<CoG>) ct.columnDefinitions.pG();
			this.ifNotExists = ct.ifNotExists;
		}

		/// <summary>
		/// Returns treu if "IF NOT EXISTS" was specified 
		/// </summary>
		/// <returns> </returns>
		public bool IfNotExists() { return ifNotExists;}

		public Cod<CoG> GetColumnDefinitions() { return columnDefinitions;}

		public override void pX(WZ visitor) { }

		/// <summary>
		/// Column definitions of the table
		/// </summary>
		private Cod<CoG> columnDefinitions = new Cod<CoG>();
		
		/// <summary>
		/// True If "IF NOT EXISTS" was specified
		/// </summary>
		private bool ifNotExists = false;
	}
}
