/*
 * Builds one parenthesized sub-select over a single parent-to-child relationship and appends it to
 * an outer query text builder. CollectJoinColumns matches each field against the
 * RelationshipGraph's relationships and passes each match to RegisterColumn. RegisterColumn turns
 * the match into a qualified column, records the relationship label, and records a prefix for each
 * source table. AppendSelectStatement then writes " ( SELECT cols FROM root.relationship [WHERE
 * ...]) ". The columns list, tableAliases map and parentRelationship field build up across
 * RegisterColumn calls, so AppendSelectStatement must run after them. A second, different
 * relationship label raises a ConfigurationError.
 */
using System;
namespace SalesforceConnector
{
	internal sealed class JoinQueryBuilder
	{
		/// <summary>
		/// Set by the first matching relationship and fixed after that by SetParentRelationship;
		/// AppendSelectStatement uses it as the FROM source.
		/// </summary>
		private string parentRelationship;
		private readonly bool useFriendlyNames;
		private readonly ConfigProvider settings;
		private ItemList<string> columns;
		/// <summary>
		/// Maps a lower-cased source table name to the prefix written before its columns; the first
		/// entry for a table wins.
		/// </summary>
		private ConnectorTypeMap<string, string> tableAliases;
		private readonly string selectTemplate;
		/// <summary>
		/// Table names that occur on more than one entity in the graph, passed to every
		/// ColumnResolver match.
		/// </summary>
		private readonly ItemList<string> aliases;
		private readonly bool convertCurrency;
		private readonly RelationshipGraph graph;
		public JoinQueryBuilder(bool useFriendlyNames, bool convertCurrency, ConfigProvider settings, DescribeProvider describe, RelationshipGraph graph)
		{
			this.parentRelationship = null;
			this.settings = settings;
			this.useFriendlyNames = useFriendlyNames;
			this.columns = new ItemList<string>();
			this.tableAliases = new ConnectorTypeMap<string, string>();
			// {0} is the select list, {1} the relationship source and {2} an optional WHERE
			// clause; e.g. "Contact.Name" with source "Account.Contacts" and no filter gives " (
			// SELECT Contact.Name FROM Account.Contacts ) ".
			this.selectTemplate = " ( SELECT {0} FROM {1} {2}) ";
			this.graph = graph;
			this.convertCurrency = convertCurrency;
			this.aliases = graph.GetAliases();
		}
		public void CollectJoinColumns(ItemList<FieldDescriptor> fields, QueryTextBuilder builder)
		{
			using (ItemCursor<FieldDescriptor> s = fields.S())
			{
				while (s.MoveNext())
				{
					FieldDescriptor field = s.Current;
					// Relationships are scanned in graph order, and the first one passing either
					// test registers the field and ends the scan, so each field is registered at
					// most once; a field that matches none is skipped.
					using (ItemCursor<QueryState> u = this.graph.GetRelationships().S())
					{
						while (u.MoveNext())
						{
							QueryState current = u.Current;
							if (ColumnResolver.MatchesKey(current, field.PC(), this.aliases) && current.MatchesSecondaryTarget())
							{
								this.RegisterColumn(field, current);
								break;
							}
							// The foreign-key test is only tried for relationships that are not in
							// the initial phase.
							if (!current.IsInitialPhase() && ColumnResolver.MatchesForeignKey(current, field.PC(), this.aliases))
							{
								this.RegisterColumn(field, current);
								break;
							}
						}
					}
				}
			}
			// The statement is appended even when no field matched, in which case its select list
			// is empty.
			this.AppendSelectStatement(builder);
		}
		public void RegisterColumn(FieldDescriptor field, QueryState state)
		{
			string column;
			string root = SalesforceCommand.ResolveConceptualName(this.useFriendlyNames, this.settings, state.objectName);
			string table = SalesforceCommand.ResolveConceptualName(this.useFriendlyNames, this.settings, field.p());
			string name = SalesforceCommand.ResolveInternalName(this.useFriendlyNames, this.settings, field.p(), field.j());
			// This repeats the first test from CollectJoinColumns; a field accepted there by the
			// foreign-key test lands in the else branch.
			if (ColumnResolver.MatchesKey(state, field.PC(), this.aliases) && state.MatchesSecondaryTarget())
			{
				this.SetParentRelationship(state.label);
				column = table + "." + name;
				if (!this.tableAliases.ContainsKey(field.p().ToLower()))
				{
					this.tableAliases.hA(field.p().ToLower(), table);
				}
			}
			else
			{
				// Foreign-key matches must also be in the active phase here; otherwise the else
				// branch throws. The label comes from a sibling relationship with the same primary
				// object that matches the secondary target.
				if (ColumnResolver.MatchesForeignKey(state, field.PC(), this.aliases) && state.IsActivePhase())
				{
					using (ItemCursor<QueryState> cursor = this.graph.GetRelationships().S())
					{
						QueryState other;
						while (cursor.MoveNext())
						{
							other = cursor.Current;
							if (SafeStringUtil.yA(other.primaryObject, state.primaryObject) && other.MatchesSecondaryTarget())
							{
								this.SetParentRelationship(other.label);
								break;
							}
						}
					}
					// If neither this search nor an earlier call has set a label, the join cannot
					// be written, so the error names the root and primary objects.
					if (SafeStringUtil.Pd(this.parentRelationship))
					{
						throw new ConfigurationError("", "Could not find the p2c relation between " + root + " AND " + state.primaryObject);
					}
					// The column is prefixed with the relationship's description path rather than
					// with the table name.
					column = state.description + "." + name;
					if (!this.tableAliases.ContainsKey(field.p().ToLower()))
					{
						this.tableAliases.hA(field.p().ToLower(), state.description);
					}
				}
				else
				{
					throw new ConfigurationError("", "Could not find valid relationship for column " + field.p() + "." + field.j());
				}
			}
			// Wrapping happens before the duplicate check, so the check compares the final column
			// text.
			if (this.convertCurrency)
			{
				ColumnDescriptor descriptor = MetadataHelper.Xe(this.settings, field.p()).E(field.j());
				column = ColumnResolver.WrapCurrency(descriptor, column, true);
			}
			// A column produced twice is kept once, in first-seen order.
			if (!this.ContainsColumn(this.columns, column))
			{
				this.columns.Add(column);
			}
		}
		public void AppendSelectStatement(QueryTextBuilder builder)
		{
			QueryTextBuilder selectList = new QueryTextBuilder();
			QueryTextBuilder filters = new QueryTextBuilder();
			using (ItemCursor<string> gt = this.columns.S())
			{
				while (gt.MoveNext())
				{
					string current = gt.Current;
					// A comma is written only between items, never before the first.
					if (selectList.p() > 0)
					{
						selectList.GD(", ");
					}
					selectList.GD(current);
				}
			}
			// The sub-select is separated from whatever the outer builder already holds.
			if (builder.p() > 0)
			{
				builder.GD(",");
			}
			// Only when ExposeConceptualEntities is true: each aliased table whose metadata has a
			// record type id adds "prefix.RecordTypeId='value'", and the filters are joined with
			// AND.
			if (SafeStringUtil.yH(this.settings.sG("ExposeConceptualEntities"), false))
			{
				string[] array = SafeStringUtil.MC<string, string>(this.tableAliases);
				for (int i = 0; i < array.Length; i++)
				{
					string text = array[i];
					IFieldDescription description = MetadataHelper.c(this.settings, text, true);
					if (!SafeStringUtil.Pd(description.FM(RecordTypeViewReader.RecordTypeIdColumn)))
					{
						if (filters.p() > 0)
						{
							filters.GD(" AND ");
						}
						filters.GD(this.tableAliases.U(text) + ".RecordTypeId='" + description.FM(RecordTypeViewReader.RecordTypeIdColumn) + "'");
					}
				}
			}
			// The source is the resolved root table name, a dot, and the chosen child relationship
			// label.
			string source = SalesforceCommand.ResolveConceptualName(this.useFriendlyNames, this.settings, this.graph.GetRootTableName()) + "." + this.parentRelationship;
			builder.GD(SafeStringUtil.kB(this.selectTemplate, new object[]
			{
				selectList.ToString(),
				source,
				(filters.p() == 0) ? "" : ("WHERE " + filters.ToString())
			}));
		}
		/// <summary>
		/// The first call sets the label. Later calls with the same label do nothing, and a
		/// different label throws.
		/// </summary>
		private void SetParentRelationship(string relationship)
		{
			if (this.parentRelationship == null)
			{
				this.parentRelationship = relationship;
				return;
			}
			if (!SafeStringUtil.yA(this.parentRelationship, relationship))
			{
				throw new ConfigurationError("", "Only one parent-to-child relationship is allowed when executing joins!");
			}
		}
		/// <summary>
		/// Linear scan that compares each stored column with the candidate.
		/// </summary>
		private bool ContainsColumn(ItemList<string> list, string column)
		{
			using (ItemCursor<string> s = list.S())
			{
				while (s.MoveNext())
				{
					if (SafeStringUtil.yA(s.Current, column))
					{
						bool result = true;
						return result;
					}
				}
			}
			return false;
		}
	}
}
