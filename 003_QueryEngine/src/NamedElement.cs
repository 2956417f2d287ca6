/*
 * Holds a single name as a query expression that visitors do not descend into. Clone starts from
 * the private constructor and copies the name after the base copy.
 */
namespace QueryEngine
{
	internal class NamedElement : ISqlExpression
	{
		private string name;

		public NamedElement(string elementName, IQueryTranslator translator) : base(translator)
		{
			name = elementName;
		}

		private NamedElement(IQueryTranslator translator) : base(translator)
		{
		}

		public string GetName()
		{
			return name;
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public override object Clone()
		{
			NamedElement copy = new NamedElement(null);
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(ISqlExpression other)
		{
			base.CopyFrom(other);
			NamedElement source = (NamedElement)other;
			name = source.name;
		}
	}
}
