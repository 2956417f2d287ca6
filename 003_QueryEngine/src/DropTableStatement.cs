/*
 * Represents DROP TABLE with an optional IF EXISTS flag. The parsing constructor takes the first
 * token from y(), requires TABLE, then reads the table name into the inherited bmu and bmv fields.
 * Clone copies base state and the flag.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal class DropTableStatement : ISqlExpression
	{
		private bool ifExists = false;

		public bool IsIfExists()
		{
			bool value = ifExists;
			return value;
		}

		public DropTableStatement(IQueryTranslator translator) : base(translator)
		{
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public DropTableStatement(AggregateFormatter tokens, IQueryTranslator translator) : base(translator)
		{
			tokens.y();
			tokens.D("TABLE");
			ParseTableName(tokens);
		}

		public override object Clone()
		{
			DropTableStatement copy = new DropTableStatement(null);
			copy.CopyFrom(this);
			object result = copy;
			return result;
		}

		protected override void CopyFrom(ISqlExpression source)
		{
			base.CopyFrom(source);
			DropTableStatement other = (DropTableStatement)source;
			ifExists = other.ifExists;
		}

		/// <summary>
		/// Only EXISTS is required after IF, which sets ifExists. An empty name token throws the
		/// premature-end error.
		/// </summary>
		private void ParseTableName(AggregateFormatter tokens)
		{
			SqlToken token = tokens.y();
			bool flag = !token.Equals("IF");
			if (!flag)
			{
				tokens.E("EXISTS");
				ifExists = true;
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
	}
}
