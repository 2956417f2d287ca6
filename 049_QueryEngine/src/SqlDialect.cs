/*
 * Implements a DataProviderBase from a name and a ReplacementTemplate supplied at construction.
 * Most overrides return a fixed string or number. The five Supports checks pass their question on
 * to the template. The rename statement and the adapter copy are built from those same two values.
 */
namespace QueryEngine
{
	internal sealed class SqlDialect : DataProviderBase
	{
		private string defaultName;

		/// <summary>
		/// Shared by the Supports checks, GetQuoteOptions and BuildQualifiedName, and handed on
		/// unchanged by ResolveAdapter.
		/// </summary>
		private ReplacementTemplate quoting;

		public SqlDialect(string name, ReplacementTemplate quoteOptions) : base()
		{
			this.defaultName = name;
			this.quoting = quoteOptions;
		}

		public override string GetDefaultConnectionName()
		{
			string result = this.defaultName;
			return result;
		}

		public override string GetDriverClassName()
		{
			string result = "SMALLINT";
			return result;
		}

		public override string GetDatabaseTypeName()
		{
			string result = "BIT";
			return result;
		}

		public override string GetDefaultSchemaName()
		{
			string result = "INTEGER";
			return result;
		}

		public override string GetPrimaryKeyPrefix()
		{
			string result = "BIGINT";
			return result;
		}

		public override string GetConnectionKeyword()
		{
			string result = "DOUBLE";
			return result;
		}

		protected internal override int GetMaxPrecision()
		{
			int result = 31;
			return result;
		}

		public override string GetDefaultDecimalScale()
		{
			string result = "TIME";
			return result;
		}

		public override string GetIdentifierQuote()
		{
			string result = "DATE";
			return result;
		}

		public override string GetCatalogSeparator()
		{
			string result = "VARCHAR";
			return result;
		}

		/// <summary>
		/// Returns the same text whatever flag and size are passed.
		/// </summary>
		public override string FormatConstant(bool flag, int size)
		{
			string result = "VARCHAR";
			return result;
		}

		public override bool SupportsIdentityInsert()
		{
			// Like the other Supports methods, the answer depends only on the template given to
			// the constructor.
			bool result = this.quoting.a();
			return result;
		}

		public override bool SupportsQuotedNames()
		{
			bool result = this.quoting.B();
			return result;
		}

		public override bool SupportsNamedParameters()
		{
			bool result = this.quoting.L();
			return result;
		}

		public override bool SupportsReturningKeys()
		{
			bool result = this.quoting.C();
			return result;
		}

		public override bool SupportsUnicodeStrings()
		{
			bool result = this.quoting.R();
			return result;
		}

		public override ReplacementTemplate GetQuoteOptions()
		{
			ReplacementTemplate result = this.quoting;
			return result;
		}

		public override string BuildQualifiedName(string oldName, string newName)
		{
			TextBuilder builder = new TextBuilder();
			// Both names pass through the template's M before being joined. For old name "a" and
			// new name "b", the parts are appended as ALTER TABLE, M("a"), RENAME TO, M("b"), in
			// that order.
			ReplacementTemplate options = this.GetQuoteOptions();
			builder.NV("ALTER TABLE ");
			builder.NV(options.M(oldName));
			builder.NV(" RENAME TO ");
			builder.NV(options.M(newName));
			string result = builder.ToString();
			return result;
		}

		protected internal override DataProviderBase ResolveAdapter()
		{
			// Builds a new instance from the same name and template instead of returning this one.
			DataProviderBase result = new SqlDialect(this.defaultName, this.quoting);
			return result;
		}
	}
}
