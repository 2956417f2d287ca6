/*
 * Wraps a single Xnz relationship and forwards validity (et), naming (eA), operations (Cu) and
 * table lookups (Ct, CD) to it, letting subclasses reshape the returned tables through eP and eD.
 * The relationship is set only by lu, which also drops the list cached by eC. Those forwarding
 * members use it without a null check, so lu must run first.
 */
namespace dxo220r
{
	internal abstract class XCO : XiX
	{
		private Xnz relationship;
		protected XCO(string tableName, Xnv source)
			: base(tableName, source)
		{
		}
		protected Xnv F()
		{
			Xnv source = this.relationship;
			return source;
		}
		public override void lu(Xnz child, Xnz relationship)
		{
			this.relationship = relationship;
			relationships = null;
		}
		private DCO<Xnz> relationships;
		public override DCO<Xnz> eC()
		{
			DCO<Xnz> mirror;
			// The list is built lazily with the one relationship and cached until lu replaces it.
			// It is null while no relationship is set.
			if (this.relationships != null)
			{
				mirror = this.relationships;
			}
			else
			{
				if (this.relationship != null)
				{
					this.relationships = new DCO<Xnz>();
					this.relationships.Add(this.relationship);
				}
				mirror = this.relationships;
			}
			return mirror;
		}

		public override bool et()
		{
			bool lRelationshipValid = this.relationship.et();
			return lRelationshipValid;
		}
		public override string eA()
		{
			string lName = this.relationship.eA();
			return lName;
		}
		public override void Cu(XiJ op)
		{
			this.relationship.Cu(op);
		}
		protected override Xnf Ct(XiS filterList)
		{
			Xnf ltable = eP(this.relationship.CP(filterList));
			return ltable;
		}
		public override Xnf CD(XiS filterList)
		{
			Xnf lResult = eD(this.relationship.CD(filterList));
			return lResult;
		}
		protected override DAO ll(int columnIndex, int modifierFlags)
		{
			DAO dao = this.relationship == null ? F(columnIndex) : this.relationship.lP(columnIndex, modifierFlags);
			return dao;
		}
		protected abstract Xnf eP(Xnf match);
		protected abstract Xnf eD(Xnf subTable);
	}

}
