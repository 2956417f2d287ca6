/*
 * Converts an array of restriction entries into column schema rows, and declares abstract bases
 * for parameter collections, parameters and provider factories, plus string keys for data source
 * information. The visitor shares one index across calls: each VisitColumn uses the entry at that
 * index and then advances it, so columns must be visited in the same order as the entries. Key,
 * index and view visits do nothing and leave the index unchanged.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security;
using System.Management;
using Microsoft.VisualBasic;

namespace CacheProvider
{
	internal sealed class SchemaVisitor : IMetaVisitor
	{
		public SchemaVisitor(ConnectionContext context, RestrictionEntry[] entries)
		{
			this.connection = context;
			this.restrictions = entries;
			this.index = 0;
			// Fetched once here, so every VisitColumn call passes the same value to
			// RestrictionFactory.Q.
			this.schemaContext = context.W();
		}

		public void VisitKey(KeyNode node)
		{
		}

		public void VisitColumn(ColumnNode node)
		{
			// Elements 0, 1 and 2 feed the descriptor's numeric arguments, so the returned array
			// must hold at least three values.
			int[] array = SchemaHelper.V(this.restrictions[this.index].H, "0", "0");
			ColumnSchemaRow row = new ColumnSchemaRow(new ColumnDescriptor(-1, "", "", "", "", this.restrictions[this.index].I, this.restrictions[this.index].H, array[0], array[1], array[2], SchemaHelper.Q(this.restrictions[this.index].H, ""), false, false, false, true, true, false, false, (string)null, (string)null, (DefaultValueInfo)null));
			node.S(row);
			// Cleared after node.S so that only the checks below decide these flags, whatever S
			// left in them.
			row.J = false;
			row.bql = false;
			row.S = this.restrictions[this.index].I;
			// For an argument node, J ends up true only when the current entry has no bjh value.
			bool flag = (object)node is ArgumentNode;
			if (flag)
			{
				row.bqm = node.Te();
				row.J = (this.restrictions[this.index].bjh == null);
			}
			flag = ((object)node is DisableRestriction);
			if (flag)
			{
				row.F = RestrictionFactory.Q(this.connection, this.schemaContext, null, (DisableRestriction)(object)node, null, null, "Disable");
				row.bql = true;
			}
			// Runs after the DisableRestriction branch, so a non-null bjh replaces any F built
			// there.
			flag = (this.restrictions[this.index].bjh != null);
			if (flag)
			{
				row.F = this.restrictions[this.index].bjh;
				row.bql = true;
			}
			// If more columns are visited than there are entries, the next call fails with an
			// IndexOutOfRangeException on the array access.
			this.index++;
		}

		public void VisitIndex(IndexNode node)
		{
		}

		public void VisitView(Scope node)
		{
		}

		private ConnectionContext connection;

		private RestrictionEntry[] restrictions;

		private int index;

		private SchemaContext schemaContext;
	}

	internal abstract class ParameterCollectionBase : DbParameterCollection
	{
		protected ParameterCollectionBase()
		{
		}
	}

	internal abstract class ParameterBase : DbParameter
	{
		/// <summary>
		/// Returns the type to Object; the other parameter settings are kept.
		/// </summary>
		public override void ResetDbType()
		{
			this.parameterDbType = DbType.Object;
		}

		public ParameterBase()
		{
			this.valueSet = false;
		}

		internal DbType parameterDbType;

		internal object rawValue;

		internal bool valueSet;
	}

	internal abstract class ProviderFactoryBase : DbProviderFactory
	{
		protected ProviderFactoryBase()
		{
		}
	}

	/// <summary>
	/// Each key's value equals its field name, except SupportsVerifySql, whose value writes SQL in
	/// capitals.
	/// </summary>
	internal sealed class DataSourceInfoKeys
	{
		internal static readonly string SupportsAnsi92Sql = "SupportsAnsi92Sql";

		internal static readonly string SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";

		internal static readonly string IdentifierOpenQuote = "IdentifierOpenQuote";

		internal static readonly string IdentifierCloseQuote = "IdentifierCloseQuote";

		internal static readonly string ParameterPrefix = "ParameterPrefix";

		internal static readonly string ParameterPrefixInName = "ParameterPrefixInName";

		internal static readonly string SupportsVerifySql = "SupportsVerifySQL";

		internal static readonly string ColumnAliasSupported = "ColumnAliasSupported";

		internal static readonly string TableAliasSupported = "TableAliasSupported";

		internal static readonly string TableSupported = "TableSupported";

		internal static readonly string UserSupported = "UserSupported";

		internal static readonly string SchemaSupported = "SchemaSupported";

		internal static readonly string CatalogSupported = "CatalogSupported";

		internal static readonly string SupportedJoinOperators = "SupportedJoinOperators";

		internal static readonly string GroupByBehavior = "GroupByBehavior";

		internal static readonly string Dialect = "Dialect";

		internal static readonly string ParameterNamePattern = "ParameterNamePattern";

		internal static readonly string ParameterMarkerFormat = "ParameterMarkerFormat";

		internal static readonly string ParameterNameMaxLength = "ParameterNameMaxLength";

		internal static readonly string DataSourceProductName = "DataSourceProductName";

		internal static readonly string DataSourceProductVersion = "DataSourceProductVersion";

		internal static readonly string NumberOfIdentifierParts = "NumberOfIdentifierParts";
	}

	internal class ProviderHelper
	{
		public ProviderHelper()
		{
		}
	}
}
