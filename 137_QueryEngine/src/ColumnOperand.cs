/*
 * Represents a column operand that writes itself as bracketed SQL and can be copied with its
 * level, weight and pseudo-column flag kept. The public constructor reads the pseudo-column flag
 * from the column's metadata. The copy constructor rebuilds every field through the
 * ColumnReference2 getters. SetParent merges another reference's ordinal, name and table into this
 * one.
 */
namespace QueryEngine
{
	internal class ColumnOperand : OperandBase
	{
		public ColumnOperand(Expression column, IExpression parent, TableInfo tableInfo)
			: this(column, column.fG(), column.e(), tableInfo, column.n(), null, parent)
		{
			// The pseudo-column flag keeps its default unless the column spec and its column info
			// both exist and the info's "IsPseudoColumn" value matches "true".
			ColumnSpec spec = column.I();
			if (spec != null)
			{
				IColumnInfo info = spec.M();
				if (info != null)
				{
					this.SetExpanded(IdentifierUtil.NamesEqual(info.cD("IsPseudoColumn"), "true"));
				}
			}
		}

        protected ColumnOperand(ColumnReference2 column)
			: this(column.GetContent(), column.GetAttributes(), column.GetTag(), column.GetKey(), column.GetTitle(), column.GetText(), column.GetParent())
		{
			this.SetLevel(column.GetLevel());
			this.SetWeight(column.GetWeight());
			this.SetExpanded(column.IsEmpty());
		}

        protected ColumnOperand(Expr columnExpression, Expr valueSource, string name, TableInfo tableInfo, string title, string qualifierName, IExpression parentExpression)
			: base(columnExpression, valueSource, name, tableInfo, title, qualifierName, parentExpression)
		{
		}

        public override void SetParent(ColumnReference2 other)
		{
			if (other.IsLeaf())
			{
				return;
			}
			// When the ordinals of a non-leaf reference are equal,
			// SelectPlanBuilder.ThrowAmbiguousColumn is called before any field is overwritten.
			if (this.GetSize2() == other.GetSize2())
			{
				SelectPlanBuilder.ThrowAmbiguousColumn(GetTag(), GetKey());
			}
			SetOrdinal(other.GetSize2());
			SetName(other.GetTag());
			this.SetKey(other.GetKey());
		}

        protected override OperandBase CreateCopy()
		{
			OperandBase copy = new ColumnOperand(this);
			return copy;
		}

        public override string ToString()
		{
			string result = "<" + GetTag() + (":" + GetKey()) + (":" + GetText()) + ">";
			return result;
		}

        public override SqlBuilder Transform(SqlBuilder builder)
		{
			// A non-blank qualifier prefixes the column, so qualifier "t" and tag "id" give
			// "[t].[id]".
			if (!IdentifierUtil.IsBlank(GetText()))
			{
				builder = AppendBracketed(builder, GetText()).Py(".");
			}
			SqlBuilder result = AppendBracketed(builder, GetTag());
			return result;
		}

        public override  void Reset()
		{
		}

        public static SqlBuilder AppendBracketed (SqlBuilder builder, string name)
		{
			// The name passes through TextHelper.x with the bracket characters before it is
			// wrapped. The same builder instance is returned, so calls can be chained.
			name = TextHelper.x(name, "[", "]");
			builder.Py("[").Py(name).Py("]");
			SqlBuilder result = builder;
			return result;
		}
	}
}
