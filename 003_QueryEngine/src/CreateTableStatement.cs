/*
 * Parses and holds a CREATE TABLE statement: the table name, an optional IF NOT EXISTS flag and
 * the column definitions. The parsing constructor reads the keyword tokens and stores the name
 * into the inherited bmu and bmv fields, then hands the column list to ParameterKind.f. Clone
 * rebuilds through the translator-only constructor and CopyFrom, which copies the columns through
 * QN along with the flag.
 */
using System;


namespace QueryEngine
{
	internal class CreateTableStatement : ISqlExpression
	{
		
		private ExpressionList<ColumnDefinition> columns = new ExpressionList<ColumnDefinition>();
		private bool ifNotExists = false;

		public bool IsIfNotExists()
		{
			bool value = ifNotExists;
			return value;
		}

		public ExpressionList<ColumnDefinition> GetColumns()
		{
			ExpressionList<ColumnDefinition> value = columns;
			return value;
		}

		public CreateTableStatement(IQueryTranslator translator) : base(translator)
		{
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public CreateTableStatement(AggregateFormatter tokens, IQueryTranslator translator) : base(translator)
		{
			tokens.y();
			tokens.D("TABLE");
			ParseTableName(tokens);
			ParameterKind.f(tokens, columns);
		}

		/// <summary>
		/// IF must be followed by NOT and EXISTS, which sets ifNotExists. An empty token where the
		/// name belongs throws the premature-end error.
		/// </summary>
		private void ParseTableName(AggregateFormatter tokens)
		{
			SqlToken token = tokens.y();
			bool flag = !token.Equals("IF");
			if (!flag)
			{
				tokens.E("NOT");
				tokens.E("EXISTS");
				ifNotExists = true;
				token = tokens.y();
			}
			flag = !token.IsEmpty();
			if (!flag)
			{
				throw tokens.Di(ErrorFactory2.v("Expected table name but statement ended prematurely.", new object[0]));
			}			
			bmu = token.Text;
			bmv = new TableReference2(bmu);
		}

		public override object Clone()
		{
			CreateTableStatement copy = new CreateTableStatement(null);
			copy.CopyFrom(this);
			CreateTableStatement result = copy;
			return result;
		}

		protected override void CopyFrom(ISqlExpression source)
		{
			base.CopyFrom(source);
			CreateTableStatement other = (CreateTableStatement)source;
			columns = ((other.columns == null) ? null : ((ExpressionList<ColumnDefinition>)other.columns.QN()));
			ifNotExists = other.ifNotExists;
		}
	}
}
