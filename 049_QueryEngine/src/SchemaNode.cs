/*
 * Column wrapper around a BinaryExpression2 operand, with an optional name passed as both base
 * constructor arguments. It counts as an identifier only when its expression exists and is one; it
 * then borrows that expression's token, and otherwise reports null metadata. Equals(string) always
 * returns false, and HasDifferentAlias is true whenever a name is set.
 */
namespace QueryEngine
{
	internal sealed class SchemaNode : ColumnBase, IVisitable
	{
		public SchemaNode(BinaryExpression2 expression)	: base(null, null)
		{
			this.expression = expression;
		}

		public SchemaNode(string name, BinaryExpression2 expression)	: base(name, name)
		{
			this.expression = expression;
		}

		public override ExpressionBase GetOperand()
		{
			return this.expression;
		}

		public override bool Equals(string name)
		{
			bool result = false;
			return result;
		}

		public override bool IsIdentifier()
		{
			bool result = this.expression != null && this.expression.IsIdentifier();
			return result;
		}

		public override ColumnMeta GetToken()
		{
			ColumnMeta result;
			if (this.IsIdentifier())
			{
				result = this.expression.GetToken();
			}
			else
			{
				result = ColumnMeta.GetNull();
			}
			return result;
		}

		public override object GetValue()
		{
			object obj = new SchemaNode(this.GetAlias(), this.expression);
			((SchemaNode)obj).CopyFrom(this);
			return obj;
		}

		public override bool HasDifferentAlias()
		{
			bool result;
			if (this.GetName() != null)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private readonly BinaryExpression2 expression;
	}
}
