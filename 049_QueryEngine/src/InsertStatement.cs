/*
 * Concrete INSERT node. It reuses InsertBase parsing and overrides GetValue so clones keep this
 * type rather than InsertBase.
 */
namespace QueryEngine
{
	internal class InsertStatement : InsertBase
	{
		public InsertStatement(SqlDialect2 dialect)	: base(dialect)
		{
			this.keyword = "INSERT";
		}

		public InsertStatement(TokenReader reader, SqlDialect2 dialect)	: base(reader, dialect)
		{
			this.keyword = "INSERT";
		}

		public override object GetValue()
		{
			object obj = new InsertStatement(null);
			((InsertStatement)obj).CopyFrom(this);
			return obj;
		}
	}
}
