/*
 * Shapes Dataverse column metadata. ApplyEntityRules adjusts each descriptor and, depending on the
 * flags, registers hidden _display and _lookuplogicalname variants of it. With change tracking on
 * it also adds the DeltaToken, NextDeltaToken and DeltaIsDeleted pseudo columns when the table
 * changes. DisplayColumnTracker is recreated in CreateColumnTracker and fed by BuildAttribute. It
 * pairs SourceIndex 1 columns with a matching _name column, and ApplyEntityRules exposes paired
 * columns as Edm.String. ProcessManagedProperties marks one managed-property member
 * "other:supportsfilter" false, which BuildAttribute carries into IsVisible.
 */
using System;

namespace DataProvider.Metadata
{
	internal class ColumnMetadataProcessor : ReadOnlyKeyHandler, ICommand
	{
		private bool formattedValues;
		private bool changeTracking;
		private DisplayColumnTracker containsNameColumnMap;

		/// <summary>
		/// Holds the last table checked for pseudo columns, so consecutive columns of one table
		/// trigger the HasChangeTrackingEntity check only once.
		/// </summary>
		string changeTrackingTableName = null;
		/// <summary>
		/// Becomes true after the first BooleanManagedProperty is handled. Later boolean managed
		/// properties on this instance are left unmarked.
		/// </summary>
		private bool disableService = false;


		#region Interface Implementations

		/// <summary>
		/// The two flags are read after PrepareRequest and before ProcessRequest. ApplyEntityRules
		/// depends on them.
		/// </summary>
		public void Execute(ExecutionContext scanContext)
		{
			this.dqn = false;
			this.PrepareRequest(scanContext);
			formattedValues = dqq.dM("IncludeFormattedValues", false);
			changeTracking = dqq.dM("EnableChangeTracking", false);

			this.ProcessRequest(scanContext, new DataverseConnectionSettings());
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Excluded entity sets return before any base call. Other descriptors may reach
		/// base.ApplyEntityRules up to three times, because the same descriptor is renamed in place
		/// for each variant.
		/// </summary>
		protected internal override void ApplyEntityRules(ColumnDescriptor columns)
		{
			// Entity sets that are excluded from the schema get no columns.
			if (EntitySetLoader.IsExcludedEntity(columns.SchemaKind))
				return;

			// The column stays registered but is hidden. Because of the else-if, the ownerid rule
			// is never applied to this entity set.
			if (columns.SchemaKind.Equals("GlobalOptionSetDefinitions"))
				columns.IsVisible = false;
			// Owner lookups always resolve to the systemusers entity set.
			else if (columns.SourceName.Equals("ownerid"))
			{
				columns.NavigationEntitySet = "systemusers";
				columns.NavigationReferenceTable = "systemusers";
			}

			// Columns that have a matching _name column are exposed as strings.
			if (containsNameColumnMap != null && containsNameColumnMap.IsDisplayColumn(columns.SourceName))
			{
				// Uses SourceIndex 16, the same value the _display and lookup variants below use.
				columns.SourceIndex = 16;
				columns.InternalDataType = "Edm.String";
				columns.IsFixedWidth = true;
			}

			if (changeTracking)
			{
				string entityName = columns.SchemaKind;
				if (!StringUtil.Mh(entityName, changeTrackingTableName))
				{
					// This is updated before AddPseudoColumns, whose ApplyEntityRules calls carry
					// the same SchemaKind and reach this comparison with it.
					changeTrackingTableName = entityName;

					if (DataverseConnectionSettings.HasChangeTrackingEntity(dqq, entityName))
						AddPseudoColumns(columns);

				}
			}

			base.ApplyEntityRules(columns);

			// hasLookUpLogicalName reads IncludeLookUpLogicalName on every call. It holds for
			// non-navigation columns with a usable n, and for _ownerid_value regardless.
			bool hasDisplayName = formattedValues
											&& !columns.IsAbstract
											&& !StringUtil.u(columns.SourceName, "etag", true)
											&& !columns.IsNavigation;

			bool hasLookUpLogicalName = StringUtil.My(dqq.Ye("IncludeLookUpLogicalName"), false)
													&& (!columns.IsNavigation && !StringUtil.Xp(columns.n) || columns.SourceName.Equals("_ownerid_value"));

			// The original name is captured here, so the lookup variant becomes
			// name_lookuplogicalname and not name_display_lookuplogicalname.
			string columnName = columns.SourceName;

			if (hasDisplayName)
			{
				columns.SourceName = columnName + "_display";
				columns.SourceIndex = 16;
				columns.IsFixedWidth = true;
				columns.DisplayValue = null;
				columns.NamespaceName = null;
				columns.IsVisible = false;
				columns.IsSelectable = false;
				base.ApplyEntityRules(columns);
			}

			if (hasLookUpLogicalName)
			{
				columns.SourceName = columnName + "_lookuplogicalname";
				columns.SourceIndex = 16;
				columns.DisplayValue = "255";
				columns.IsVisible = false;
				columns.IsSelectable = false;
				columns.NamespaceName = null;
				columns.IsFixedWidth = true;
				base.ApplyEntityRules(columns);
			}
		}

		/// <summary>
		/// A new tracker per call keeps pairs from earlier schemas out. BuildAttribute uses it
		/// without a null check, so this must run first.
		/// </summary>
		protected internal override void CreateColumnTracker(ColumnSchema tables, ExecutionContext query, string viewName, ColumnType entry, ColumnFlags container, ColumnOptions coverage, string tableNamePrefix)
		{
			this.containsNameColumnMap = new DisplayColumnTracker();
			base.CreateColumnTracker(tables, query, viewName, entry, container, coverage, tableNamePrefix);
		}

		/// <summary>
		/// For example, a tracked statuscode followed by statuscode_name passed to TrackNameColumn
		/// marks statuscode as paired, whichever of the two arrives first.
		/// </summary>
		protected internal override ColumnDescriptor BuildAttribute(ColumnSchema tables, string viewName, ColumnType entry, ManagedPropertyInfo child, string name, string displayName, string description, string tableNamePrefix)
		{
			ColumnDescriptor columns = base.BuildAttribute(tables, viewName, entry, child, name, displayName, description, tableNamePrefix);
			if (columns.SourceIndex == 1)
			{
				this.containsNameColumnMap.TrackDisplayColumn(columns.SourceName);
			}
			else if (columns.SourceIndex == 16 && StringUtil.i(columns.SourceName, "_name", true))
			{
				this.containsNameColumnMap.TrackNameColumn(columns.SourceName);
			}

			if (child.dxj.ContainsKey("other:supportsfilter"))
					columns.IsVisible = StringUtil.My(child.dxj.K("other:supportsfilter"), true);

			return columns;
		}

		// The logical name member of a managed boolean property cannot be used in a filter.
		public override void ProcessManagedProperties(ColumnSet<ColumnDescriptor> table, ColumnSchema tables, string viewName, ColumnType entry, ManagedPropertyInfo child, string name, string displayName, bool shouldAddColumn, string description, ColumnMap<string, bool> parentAttributeMap, string tableNamePrefix)
		{
			// Lookup attributes are excluded. disableService switches this branch off after the
			// first BooleanManagedProperty, whether or not a member was marked.
			if (child.J != null && !child.D && !(child.J is LookupAttribute) && !disableService)
			{
				if (StringUtil.Mh(child.J.I, "BooleanManagedProperty"))
				{
					foreach (ManagedPropertyInfo enumMember in child.J.a)
					{
						if (StringUtil.Mh(enumMember.M, "ManagedPropertyLogicalName"))
							enumMember.dxj.E("other:supportsfilter", "false");
					}
					disableService = true;
				}
			}

			base.ProcessManagedProperties(table, tables, viewName, entry, child, name, displayName, shouldAddColumn, description, parentAttributeMap, tableNamePrefix);
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// The text pseudo columns take DisplayValue from dqq.fj().N(16), and DeltaIsDeleted takes
		/// it from N(3). Only DeltaToken passes readWrite true, which makes it hidden and a pseudo
		/// column.
		/// </summary>
		private void AddPseudoColumns(ColumnDescriptor columns)
		{
			string maxLengthStr = StringUtil.XX(dqq.fj().N(16));

			AddPseudoColumn(columns, "DeltaToken", 16, maxLengthStr,
			                "$deltaToken", true, "This column should be used as a filter to specify the deltaToken, " +
			                                     "which will be used to fetch the delta of changes that occurred " +
			                                     "since the generation of the specified delta token.");
			AddPseudoColumn(columns, "NextDeltaToken", 16, maxLengthStr,
			                "@odata.deltaLink", false, "DeltaToken that is generated by querying a resource. " +
			                                           "This value can later be used as an input to the DeltaToken " +
			                                           "pseudo-column to fetch the delta of changes that occurred since " +
			                                           "querying the resource.");
			AddPseudoColumn(columns, "DeltaIsDeleted", 3,
			                StringUtil.XX(dqq.fj().N(3)), "", false, "Indicates what change has " +
			                                                    "occurred to the record when fetching the resource changes " +
			                                                    "for a specified delta token.");
		}

		/// <summary>
		/// Copies the schema, prefix, container, entity type and navigation fields from the
		/// triggering descriptor so the pseudo column joins the same table. It then runs it through
		/// ApplyEntityRules, so the display and lookup rules apply to it as well.
		/// </summary>
		private void AddPseudoColumn(ColumnDescriptor columns, string name, int dataType,
		                             string maxLength, string odataName, bool readWrite, string description)
		{
			ColumnDescriptor newPseudoColumn = new ColumnDescriptor();
			newPseudoColumn.SourceName = name;
			newPseudoColumn.SourceIndex = dataType;
			newPseudoColumn.DisplayValue = maxLength;
			newPseudoColumn.PathExpression = description;
			newPseudoColumn.InternalColumnName = odataName;
			newPseudoColumn.IsAbstract = false;
			newPseudoColumn.IsRequired = false;
			newPseudoColumn.IsFixedWidth = true;
			newPseudoColumn.IsInternalKey = false;
			newPseudoColumn.IsEnabled = false;
			newPseudoColumn.IsSelectable = false;
			newPseudoColumn.IsReserved = false;
			newPseudoColumn.IsHidden = readWrite;
			newPseudoColumn.IsPseudoColumn = readWrite;
			newPseudoColumn.SchemaKind = columns.SchemaKind;
			newPseudoColumn.Prefix = columns.Prefix;
			newPseudoColumn.ContainerName = columns.ContainerName;
			newPseudoColumn.EntityTypeName = columns.EntityTypeName;
			newPseudoColumn.SchemaNamespace = columns.SchemaNamespace;
			newPseudoColumn.NavigationIsCollection = columns.NavigationIsCollection;
			newPseudoColumn.ParentEntitySet = columns.ParentEntitySet;
			newPseudoColumn.NavigationReferenceTable = columns.NavigationReferenceTable;
			newPseudoColumn.NavigationEntitySet = columns.NavigationEntitySet;

			ApplyEntityRules(newPseudoColumn);
		}
		#endregion

		/// <summary>
		/// Pairs a column with its _name companion in either arrival order. A name column seen
		/// first waits in nameColumns, and a display column seen later checks for it. All keys are
		/// lower-cased, so matching ignores case.
		/// </summary>
		internal sealed class DisplayColumnTracker
		{
			private ColumnMap<string, bool> displayColumns;
			private ColumnMap<string, object> nameColumns;

			public DisplayColumnTracker()
			{
				displayColumns = new ColumnMap<string, bool>();
				nameColumns = new ColumnMap<string, object>();
			}

			/// <summary>
			/// Stores false unless the companion column_name was already parked.
			/// </summary>
			public void TrackDisplayColumn(string columnName)
			{
				columnName = columnName.ToLower();
				displayColumns.E(columnName, nameColumns.ContainsKey(columnName + "_name"));
			}

			/// <summary>
			/// baseColumnName comes from StringUtil2.V with 0 and Length - 5. If a display entry
			/// exists under that key it is set true; otherwise the full name is parked.
			/// </summary>
			public void TrackNameColumn(string columnName)
			{
				columnName = columnName.ToLower();
				string baseColumnName = StringUtil2.V(columnName, 0, columnName.Length - 5);

				if (displayColumns.ContainsKey(baseColumnName))
					displayColumns.E(baseColumnName, true);
				else
					nameColumns.E(columnName, null);
			}

			/// <summary>
			/// Gives false for unknown columns and for display columns that have no companion.
			/// </summary>
			public bool IsDisplayColumn(string columnName)
			{
				columnName = columnName.ToLower();

				if (!displayColumns.ContainsKey(columnName))
					return false;

				return displayColumns.K(columnName);
			}
		}
	}
}
