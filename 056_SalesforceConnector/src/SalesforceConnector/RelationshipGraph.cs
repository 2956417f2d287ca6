/*
 * Turns the join relationships in a DescribeProvider into an ordered list of QueryState entries,
 * each saying how a related object is reached from one root object. EnsureBuilt runs once, lazily,
 * and every public getter except GetAliases calls it. Each related entity with criteria goes to
 * CreateState, which accepts only field-to-field comparisons where one side references the other's
 * Id. BuildState then fills a QueryState, and TryAttach checks whether it fits the relationships
 * already accepted. Rejected or failing entities go into the shared unmatched list. The first
 * accepted relationship sets the operation kind and root object for all later ones, while
 * joinCount and reparented limit extra joins and re-rooting.
 */
using System;
namespace SalesforceConnector
{
	internal class RelationshipGraph
	{
		/// <summary>
		/// Counts relationships moved to the active phase for inner joins; once it is non-zero,
		/// further joins that need a new active relationship are rejected.
		/// </summary>
		private int joinCount = 0;
		private bool built = false;
		/// <summary>
		/// Re-rooting through Reparent is allowed at most once per graph.
		/// </summary>
		private bool reparented = false;
		private readonly bool useFriendlyNames;
		private readonly ConfigProvider settings;
		private readonly EnumerableList<EntityDefinition> entities;
		private readonly DescribeProvider describe;
		private readonly ItemList<object> unmatched;
		/// <summary>
		/// Lower-cased table names that occur on more than one entity; filled in the constructor.
		/// </summary>
		private readonly ItemList<string> duplicateTables = new ItemList<string>();
		/// <summary>
		/// Accepted states in order; element 0 sets the root object and the operation kind.
		/// TryAttach may also add linking states here.
		/// </summary>
		private readonly ItemList<QueryState> relationships = new ItemList<QueryState>();
		public RelationshipGraph(ConfigProvider settings, DescribeProvider describe, ItemList<object> unmatched, EnumerableList<EntityDefinition> entities, bool useFriendlyNames)
		{
			this.entities = entities;
			this.settings = settings;
			this.useFriendlyNames = useFriendlyNames;
			this.describe = describe;
			this.unmatched = unmatched;
			// Duplicates are computed up front because ResolveAlias depends on them while
			// relationships are being built.
			this.CollectDuplicateTables(this.duplicateTables);
		}
		public void EnsureBuilt()
		{
			if (this.built)
			{
				return;
			}
			EnumerableList<RelatedEntity> related = this.describe.Po();
			EntityDefinition owner = ColumnResolver.FindOwner(this.describe.PN(), null);
			using (ItemEnumerator<RelatedEntity> enumerator = related.n())
			{
				while (enumerator.MoveNext())
				{
					RelatedEntity current = enumerator.Current;
					// Entities without criteria cannot be joined and go straight to unmatched.
					if (current.Q() == null)
					{
						this.unmatched.Add(current);
					}
					else
					{
						// Once 39 relationships are held, counting any linking states TryAttach
						// added, further entities are not tried and go to unmatched.
						if (this.relationships.Pk() == 39)
						{
							this.unmatched.Add(current);
						}
						else
						{
							try
							{
								QueryState state = this.CreateState(current, owner);
								if (state == null)
								{
									this.unmatched.Add(current);
								}
								else
								{
									this.relationships.Add(state);
								}
							}
							catch (Exception)
							{
								this.unmatched.Add(current);
							}
						}
					}
				}
			}
			// The graph counts as built even when some entities failed, so they are not retried.
			this.built = true;
		}
		/// <summary>
		/// Only left outer or inner joins whose criteria compare two FieldDescriptors are
		/// considered. The side that references the other side's Id becomes primary, and the left
		/// side is tried first. E.g. Contact.AccountId = Account.Id gives primary Contact and
		/// secondary Account.
		/// </summary>
		private QueryState CreateState(RelatedEntity entity, EntityDefinition owner)
		{
			QueryOperation operation = entity.O();
			IQueryTable criteria = entity.Q();
			if ((operation == QueryOperation.LeftOuter || operation == QueryOperation.Inner) && criteria is IReportFilterItem)
			{
				IReportFilterItem comparison = (IReportFilterItem)criteria;
				if (!(comparison.t() is FieldDescriptor) || !(comparison.S() is FieldDescriptor))
				{
					return null;
				}
				FieldDescriptor left = (FieldDescriptor)comparison.t();
				FieldDescriptor right = (FieldDescriptor)comparison.S();
				// A side for which PC().c() is true makes the relationship unusable.
				if (left.PC().c() || right.PC().c())
				{
					return null;
				}
				string leftTable = left.p();
				string rightTable = right.p();
				string leftAlias = left.PC().n();
				string rightAlias = right.PC().n();
				ColumnDescriptor leftField = MetadataHelper.Xe(this.settings, leftTable).E(left.j());
				ColumnDescriptor rightField = MetadataHelper.Xe(this.settings, rightTable).E(right.j());
				if (this.ReferencesId(leftField, rightTable, rightField.Q()))
				{
					return this.BuildState(operation, leftTable, leftAlias, leftField, rightTable, rightAlias, rightField, owner.U(), true);
				}
				if (this.ReferencesId(rightField, leftTable, leftField.Q()))
				{
					return this.BuildState(operation, rightTable, rightAlias, rightField, leftTable, leftAlias, leftField, owner.U(), true);
				}
			}
			return null;
		}
		/// <summary>
		/// With validate set, the state is returned only if TryAttach accepts it. Linking states
		/// made inside TryAttach pass false and are returned unchecked.
		/// </summary>
		private QueryState BuildState(QueryOperation operation, string primaryObject, string primaryAlias, ColumnDescriptor field, string secondaryObject, string secondaryAlias, ColumnDescriptor secondaryField, string rootTable, bool validate)
		{
			QueryState state = new QueryState();
			state.SetOperation(operation);
			state.primaryObject = primaryObject;
			state.secondaryObject = secondaryObject;
			// Once a relationship exists, every new state inherits the current root object instead
			// of rootTable.
			state.objectName = this.GetRootOrDefault(rootTable);
			state.primaryField = this.ResolveAlias(primaryObject, primaryAlias);
			state.secondaryField = this.ResolveAlias(secondaryObject, secondaryAlias);
			state.fieldName = this.ResolveAlias(state.objectName, null);
			state.alias = field.FM("relationshipname");
			state.hasPendingChanges = SafeStringUtil.yH(field.FM("isPolymorphic"), false);
			// A child relationship label is needed only for non-outer joins whose secondary object
			// is the root table; the lookup throws when none is found.
			state.label = ((operation == QueryOperation.LeftOuter || !SafeStringUtil.yA(secondaryObject, rootTable)) ? "" : this.FindChildRelationship(secondaryField, primaryObject, field.Q()));
			QueryState result = validate ? (this.TryAttach(state) ? state : null) : state;
			return result;
		}
		private bool TryAttach(QueryState state)
		{
			QueryOperation operation = state.GetOperation();
			string primaryObject = state.primaryObject;
			string secondaryObject = state.secondaryObject;
			string primaryField = state.primaryField;
			string secondaryField = state.secondaryField;
			// All relationships must share the first one's operation, so inner and left outer
			// joins are never mixed.
			if (this.relationships.Pk() > 0 && operation != this.relationships.lM(0).GetOperation())
			{
				return false;
			}
			if (operation == QueryOperation.LeftOuter)
			{
				// Polymorphic references are not accepted for left outer joins.
				if (state.hasPendingChanges)
				{
					return false;
				}
				// The first left outer relationship makes its own primary object the root and is
				// complete at once.
				if (this.relationships.Pk() == 0)
				{
					state.objectName = primaryObject;
					state.fieldName = primaryField;
					state.SetPhase(QueryState.QueryPhase.Complete);
					return true;
				}
				// If every accepted relationship has the same primary object and field as this
				// one, it is accepted without changes.
				bool allSame = true;
				using (ItemCursor<QueryState> gt = this.relationships.S())
				{
					while (gt.MoveNext())
					{
						QueryState current = gt.Current;
						if (!SafeStringUtil.yA(current.primaryObject, primaryObject) || !SafeStringUtil.yA(current.primaryField, primaryField))
						{
							allSame = false;
							break;
						}
					}
				}
				if (allSame)
				{
					return true;
				}
				// Otherwise this looks on the root object for a field that references the primary
				// object's key. If one is found, the state is reached through that field's
				// relationship name and is marked initial.
				ColumnDescriptor reference = this.FindReferenceField(primaryObject, SalesforceCommand.GetPrimaryKeyName(this.useFriendlyNames, this.settings, primaryObject), MetadataHelper.Xe(this.settings, this.relationships.lM(0).objectName));
				if (reference != null)
				{
					bool linked = false;
					using (ItemCursor<QueryState> gt = this.relationships.S())
					{
						QueryState current;
						while (gt.MoveNext())
						{
							current = gt.Current;
							if (SafeStringUtil.yA(current.secondaryObject, primaryObject) && SafeStringUtil.yA(current.secondaryField, primaryField))
							{
								linked = true;
							}
						}
					}
					// If nothing already links into the primary object and the root also
					// references the secondary object, the relationship would be ambiguous and is
					// rejected.
					if (!linked)
					{
						ColumnDescriptor secondaryReference = this.FindReferenceField(secondaryObject, SalesforceCommand.GetPrimaryKeyName(this.useFriendlyNames, this.settings, secondaryObject), MetadataHelper.Xe(this.settings, this.relationships.lM(0).objectName));
						if (secondaryReference != null)
						{
							return false;
						}
					}
					state.objectName = this.relationships.lM(0).objectName;
					state.SetPhase(QueryState.QueryPhase.Initial);
					state.description = reference.FM("relationshipname") + "." + state.alias;
					return true;
				}
				// Without a reference from the root, the graph may be re-rooted once, and only
				// when this state points back at the current root object and field.
				if (this.reparented)
				{
					return false;
				}
				if (SafeStringUtil.yA(secondaryObject, state.objectName) && SafeStringUtil.yA(secondaryField, state.fieldName))
				{
					this.reparented = true;
					this.Reparent(state.alias, primaryObject, primaryField);
					state.objectName = primaryObject;
					state.fieldName = primaryField;
					state.SetPhase(QueryState.QueryPhase.Complete);
					return true;
				}
				return false;
			}
			else
			{
				if (operation == QueryOperation.Inner)
				{
					// When MatchesAnyTarget is false, the state is joined through the root. The
					// first case is where the primary object holds a field referencing the root's
					// key.
					if (!state.MatchesAnyTarget())
					{
						if (state.hasPendingChanges)
						{
							return false;
						}
						string rootTable = state.objectName;
						ColumnListBuilder primaryColumns = MetadataHelper.Xe(this.settings, primaryObject);
						ColumnListBuilder rootColumns = MetadataHelper.Xe(this.settings, rootTable);
						ColumnDescriptor reference = this.FindReferenceField(rootTable, SalesforceCommand.GetPrimaryKeyName(this.useFriendlyNames, this.settings, rootTable), primaryColumns);
						if (reference != null)
						{
							QueryState existing = null;
							using (ItemCursor<QueryState> gt = this.relationships.S())
							{
								QueryState current;
								while (gt.MoveNext())
								{
									current = gt.Current;
									if (current.MatchesSecondaryTarget() && SafeStringUtil.yA(current.primaryObject, primaryObject) && SafeStringUtil.yA(current.primaryField, primaryField))
									{
										existing = current;
									}
								}
							}
							if (existing == null)
							{
								// Only one such linking relationship may be added per graph, so a
								// second one is rejected.
								if (joinCount > 0)
								{
									return false;
								}
								QueryState added = this.BuildState(operation, primaryObject, primaryField, reference, rootTable, state.fieldName, rootColumns.E(SalesforceCommand.GetPrimaryKeyName(this.useFriendlyNames, this.settings, rootTable)), rootTable, false);
								added.SetPhase(QueryState.QueryPhase.Active);
								this.relationships.Add(added);
								joinCount++;
							}
							state.SetPhase(QueryState.QueryPhase.Active);
							state.description = SalesforceCommand.ResolveConceptualName(this.useFriendlyNames, this.settings, primaryObject) + "." + state.alias;
							return true;
						}
						// The second case is where the root holds a field referencing the primary
						// object's key; a linking state from the root is added unless a complete
						// one already exists.
						reference = this.FindReferenceField(primaryObject, SalesforceCommand.GetPrimaryKeyName(this.useFriendlyNames, this.settings, primaryObject), rootColumns);
						if (reference != null)
						{
							QueryState existing = null;
							using (ItemCursor<QueryState> gt = this.relationships.S())
							{
								QueryState current;
								while (gt.MoveNext())
								{
									current = gt.Current;
									if (current.IsCompletePhase() && SafeStringUtil.yA(current.secondaryObject, primaryObject) && SafeStringUtil.yA(current.secondaryField, primaryField))
									{
										existing = current;
									}
								}
							}
							if (existing == null)
							{
								this.relationships.Add(this.BuildState(operation, rootTable, state.fieldName, reference, primaryObject, primaryField, null, rootTable, false));
							}
							state.SetPhase(QueryState.QueryPhase.Initial);
							// An existing linking state supplies its alias as the path; otherwise
							// the root field's relationship name is used.
							string relationshipName = (existing == null) ? reference.FM("relationshipname") : existing.alias;
							state.description = relationshipName + "." + state.alias;
							return true;
						}
						return false;
					}
					else
					{
						if (state.hasPendingChanges && !state.MatchesSecondaryTarget())
						{
							return false;
						}
						if (!state.MatchesSecondaryTarget())
						{
							// Only one active inner join is allowed, unless the new state shares a
							// label with an accepted relationship.
							if (joinCount > 0 && !this.HasSameLabel(state))
							{
								return false;
							}
							state.SetPhase(QueryState.QueryPhase.Active);
							joinCount++;
						}
						else
						{
							// A state that matches both the secondary and primary targets is
							// complete.
							if (state.MatchesPrimaryTarget())
							{
								state.SetPhase(QueryState.QueryPhase.Complete);
							}
						}
						return true;
					}
				}
				else
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Compares labels with the already accepted relationships, which do not yet include the
		/// state being tested; empty labels match each other.
		/// </summary>
		private bool HasSameLabel(QueryState state)
		{
			using (ItemCursor<QueryState> gt = this.relationships.S())
			{
				while (gt.MoveNext())
				{
					if (SafeStringUtil.yA(gt.Current.label, state.label))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Every state whose root differs from the new object becomes initial, is reached through
		/// relationshipName, and is re-rooted to objectName and fieldName.
		/// </summary>
		private void Reparent(string relationshipName, string objectName, string fieldName)
		{
			using (ItemCursor<QueryState> gt = this.relationships.S())
			{
				while (gt.MoveNext())
				{
					QueryState current = gt.Current;
					if (!SafeStringUtil.yA(current.objectName, objectName))
					{
						current.SetPhase(QueryState.QueryPhase.Initial);
						current.description = relationshipName + "." + current.alias;
						current.objectName = objectName;
						current.fieldName = fieldName;
					}
				}
			}
		}
		/// <summary>
		/// childtables, childtablerelatedfields and relationshipnames are parallel comma lists, and
		/// the last index where both table and column match wins. E.g. tables "Contact,Case",
		/// fields "AccountId,AccountId", names "Contacts,Cases" with Case/AccountId gives "Cases".
		/// No match throws.
		/// </summary>
		private string FindChildRelationship(ColumnDescriptor field, string table, string column)
		{
			column = SalesforceCommand.ResolveInternalName(this.useFriendlyNames, this.settings, table, column);
			table = SalesforceCommand.ResolveConceptualName(this.useFriendlyNames, this.settings, table);
			string[] childTables = SafeStringUtil.kf(field.FM("childtables"), ",");
			string[] childFields = SafeStringUtil.kf(field.FM("childtablerelatedfields"), ",");
			string text = "";
			for (int i = 0; i < childTables.Length; i++)
			{
				if (SafeStringUtil.yA(table, childTables[i]) && SafeStringUtil.yA(column, childFields[i]))
				{
					text = SafeStringUtil.kf(field.FM("relationshipnames"), ",")[i];
				}
			}
			if (SafeStringUtil.Pd(text))
			{
				throw new ConfigurationError("", "Could not find valid Parent To Child relationship for " + field.O() + "," + table + " tables!");
			}
			string result = text;
			return result;
		}
		/// <summary>
		/// A non-empty alias that differs from the table is kept, and so is an alias equal to a
		/// duplicated table. Otherwise the first entity whose U() equals the table supplies n(),
		/// and no such entity throws.
		/// </summary>
		private string ResolveAlias(string table, string alias)
		{
			if (!((SafeStringUtil.Pd(alias) || SafeStringUtil.yA(table, alias)) && (!SafeStringUtil.yA(alias, table) || !this.duplicateTables.Contains(table.ToLower()))))
			{
				return alias;
			}
			using (ItemEnumerator<EntityDefinition> enumerator = this.entities.n())
			{
				while (enumerator.MoveNext())
				{
					EntityDefinition current = enumerator.Current;
					if (SafeStringUtil.yA(table, current.U()))
					{
						return current.n();
					}
				}
			}
			throw new ConfigurationError("", "Error picking up alias for table: " + table);
		}
		private string GetRootOrDefault(string table)
		{
			if (this.relationships.Pk() > 0)
			{
				return this.relationships.lM(0).objectName;
			}
			return table;
		}
		/// <summary>
		/// The referenced column must resolve to "id". Polymorphic or name-pointing fields accept
		/// any comma-separated referenceto target, and other fields need an exact referenceto match
		/// plus a relationship name.
		/// </summary>
		private bool ReferencesId(ColumnDescriptor field, string table, string column)
		{
			column = SalesforceCommand.ResolveInternalName(this.useFriendlyNames, this.settings, table, column);
			table = SalesforceCommand.ResolveConceptualName(this.useFriendlyNames, this.settings, table);
			if (!SafeStringUtil.yA(column, "id"))
			{
				return false;
			}
			if (SafeStringUtil.yH(field.FM("isPolymorphic"), false) || SafeStringUtil.yH(field.FM("other:namepointing"), false))
			{
				string[] targets = SafeStringUtil.kf(field.FM("referenceto"), ",");
				for (int i = 0; i < targets.Length; i++)
				{
					string target = targets[i];
					if (SafeStringUtil.yA(target, table))
					{
						return true;
					}
				}
				return false;
			}
			return SafeStringUtil.yA(field.FM("referenceto"), table) && !SafeStringUtil.Pd(field.FM("relationshipName"));
		}
		/// <summary>
		/// Writes comma-separated entries in first-seen order, one per distinct key. Each root
		/// object is written with its resolved name and field, and each non-root primary object
		/// with its field. States not matching the secondary target add their alias with the
		/// secondary field, while the others add their bare label.
		/// </summary>
		public string BuildJoinColumnList()
		{
			this.EnsureBuilt();
			ItemList<string> order = new ItemList<string>();
			ConnectorTypeMap<string, string> entries = new ConnectorTypeMap<string, string>();
			using (ItemCursor<QueryState> gt = this.relationships.S())
			{
				while (gt.MoveNext())
				{
					QueryState current = gt.Current;
					string objectName = current.objectName;
					// Object names, aliases and labels share one key map, so a label equal to an
					// object name is written only once.
					if (!entries.ContainsKey(objectName))
					{
						entries.hA(objectName, SalesforceCommand.ResolveConceptualName(this.useFriendlyNames, this.settings, objectName) + "=" + current.fieldName);
						order.Add(objectName);
					}
					if (!SafeStringUtil.yA(this.GetRootTableName(), current.primaryObject) && !entries.ContainsKey(current.primaryObject))
					{
						entries.hA(current.primaryObject, current.primaryObject + "=" + current.primaryField);
						order.Add(current.primaryObject);
					}
					if (!current.MatchesSecondaryTarget())
					{
						if (!SafeStringUtil.Pd(current.alias) && !entries.ContainsKey(current.alias))
						{
							entries.hA(current.alias, current.alias + "=" + current.secondaryField);
							order.Add(current.alias);
						}
					}
					else
					{
						string label = current.label;
						if (!entries.ContainsKey(label))
						{
							entries.hA(label, label);
							order.Add(label);
						}
					}
				}
			}
			QueryTextBuilder builder = new QueryTextBuilder();
			using (ItemCursor<string> gt = order.S())
			{
				while (gt.MoveNext())
				{
					string key = gt.Current;
					if (builder.p() > 0)
					{
						builder.GD(",");
					}
					builder.GD(entries.U(key));
				}
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Returns the first column in the list that references the given table's key column, or
		/// null if none does.
		/// </summary>
		private ColumnDescriptor FindReferenceField(string table, string column, ColumnListBuilder columns)
		{
			ColumnDescriptor[] array = columns.XY();
			for (int i = 0; i < array.Length; i++)
			{
				ColumnDescriptor field = array[i];
				if (this.ReferencesId(field, table, column))
				{
					ColumnDescriptor result = field;
					return result;
				}
			}
			return null;
		}
		/// <summary>
		/// Counts entity table names case-insensitively and keeps those seen more than once,
		/// lower-cased.
		/// </summary>
		private void CollectDuplicateTables(ItemList<string> duplicates)
		{
			ConnectorTypeMap<string, int> counts = new ConnectorTypeMap<string, int>();
			using (ItemEnumerator<EntityDefinition> enumerator = this.entities.n())
			{
				while (enumerator.MoveNext())
				{
					EntityDefinition current = enumerator.Current;
					string text = current.U().ToLower();
					if (!counts.ContainsKey(text))
					{
						counts.hA(text, 1);
					}
					else
					{
						counts.hA(text, counts.U(text) + 1);
					}
				}
			}
			string[] array = SafeStringUtil.Mo<string, int>(counts);
			for (int i = 0; i < array.Length; i++)
			{
				string table = array[i];
				if (counts.U(table) > 1)
				{
					duplicates.Add(table);
				}
			}
		}
		public ItemList<string> GetAliases()
		{
			ItemList<string> result = this.duplicateTables;
			return result;
		}
		/// <summary>
		/// Returns null when no relationship was accepted.
		/// </summary>
		public string GetRootTableName()
		{
			this.EnsureBuilt();
			if (this.relationships.Pk() > 0)
			{
				return this.relationships.lM(0).objectName;
			}
			return null;
		}
		/// <summary>
		/// Returns None when no relationship was accepted.
		/// </summary>
		public QueryOperation GetRootKind()
		{
			this.EnsureBuilt();
			if (this.relationships.Pk() > 0)
			{
				return this.relationships.lM(0).GetOperation();
			}
			return QueryOperation.None;
		}
		public int GetJoinCount()
		{
			this.EnsureBuilt();
			int result = this.joinCount;
			return result;
		}
		public int GetRelationshipCount()
		{
			this.EnsureBuilt();
			int result = this.relationships.Pk();
			return result;
		}
		public ItemList<QueryState> GetRelationships()
		{
			this.EnsureBuilt();
			ItemList<QueryState> result = this.relationships;
			return result;
		}
	}
}
