/*
 * Exposes a connector's properties as rows of the sys_connection_props metadata table. Configure
 * fills the 19-column layout whose positions are the static index fields. GetRows reads the
 * platform and IsSessionProperty restrictions, walks the connector's property records from
 * DriverSettings, and builds one row per kept record against the schema made from those columns.
 * In session mode only records whose field 13 is true are listed, with fixed descriptive values
 * and the current session value. Otherwise records are filtered by hidden status and an optional
 * Visible restriction, and secret-looking values are masked.
 */
using System;


namespace QueryRewriting {
	sealed class ConnectionPropsTable : MetadataTableBase {

		/// <summary>
		/// Positions of each column in Columns and in every row. They must match the slots filled
		/// in Configure and stay below the array size of 19.
		/// </summary>
		public static readonly int NameIndex = 0;
		public static readonly int ShortDescriptionIndex = 1;
		public static readonly int TypeIndex = 2;
		public static readonly int ValuesIndex = 3;
		public static readonly int DefaultIndex = 4;
		public static readonly int CategoryIndex = 5;
		public static readonly int RequiredIndex = 6;
		public static readonly int ValueIndex = 7;
		public static readonly int IsSessionPropertyIndex = 8;
		public static readonly int SensitivityIndex = 9;
		public static readonly int PropertyNameIndex = 10;
		public static readonly int OrdinalIndex = 11;
		public static readonly int CatOrdinalIndex = 12;
		public static readonly int HierarchyIndex = 13;
		public static readonly int VisibleIndex = 14;
		public static readonly int EtcIndex = 15;
		public static readonly int PlatformIndex = 16;
		public static readonly int AliasIndex = 17;
		public static readonly int UserCredentialIndex = 18;


		public ConnectionPropsTable()
			: base("sys_connection_props") {
		}

		public override void Configure() {
			// One slot for each index field 0 through 18, so adding a column means adding an index
			// field and growing this size.
			base.Columns = new ProcedureInfo[19];
			base.Columns[NameIndex] = StringColumn(NameIndex, "Name", 255);
			base.Columns[ShortDescriptionIndex] = StringColumn(ShortDescriptionIndex, "ShortDescription", 2000);
			base.Columns[TypeIndex] = StringColumn(TypeIndex, "Type", 255);
			base.Columns[ValuesIndex] = StringColumn(ValuesIndex, "Values", 2000);
			base.Columns[DefaultIndex] = StringColumn(DefaultIndex, "Default", 2000);
			base.Columns[CategoryIndex] = StringColumn(CategoryIndex, "Category", 255);
			base.Columns[RequiredIndex] = StringColumn(RequiredIndex, "Required");
			base.Columns[ValueIndex] = StringColumn(ValueIndex, "Value", 2000);
			base.Columns[IsSessionPropertyIndex] = StringColumn(IsSessionPropertyIndex, "IsSessionProperty", 255);
			base.Columns[SensitivityIndex] = StringColumn(SensitivityIndex, "Sensitivity", 255);
			base.Columns[PropertyNameIndex] = StringColumn(PropertyNameIndex, "PropertyName", 255);
			base.Columns[OrdinalIndex] = IntColumn(OrdinalIndex, "Ordinal");
			base.Columns[CatOrdinalIndex] = IntColumn(CatOrdinalIndex, "CatOrdinal");
			base.Columns[HierarchyIndex] = StringColumn(HierarchyIndex, "Hierarchy", 255);
			base.Columns[VisibleIndex] = StringColumn(VisibleIndex, "Visible");
			base.Columns[EtcIndex] = StringColumn(EtcIndex, "ETC", 2000);
			base.Columns[PlatformIndex] = VarCharColumn(PlatformIndex, "platform", 20);
			base.Columns[AliasIndex] = StringColumn(AliasIndex, "alias", 2000);
			base.Columns[UserCredentialIndex] = StringColumn(UserCredentialIndex, "usercredential");
			// base.Configure runs only after every slot is filled, so the base sees the complete
			// column array.
			base.Configure();
		}

		public override ItemList<ImportRecord> GetRows(IBaseConnection connection, LiveTableTarget restrictions, BatchOptions batchOptions) {
			// The casts require a MetadataConnection whose core is a ConnectionCore; any other
			// type throws InvalidCastException.
			ConnectionCore dp = (ConnectionCore)((MetadataConnection)connection).GetCore();
			ItemList<ImportRecord> resultrows = new ItemList<ImportRecord>();
			// No source columns are merged, so the schema holds only the 19 fixed columns.
			ProcedureInfo[] columns = MergeColumns(base.Columns, null);
			ProviderEventArgs schema = GetSchema(columns);

			// Without a platform restriction the lookup uses "ado". The same platform value
			// selects the connector in both branches below.
			var platform = ImportHelpers.ValueOrDefault(GetRestrictValue(restrictions, "platform", batchOptions), "ado");
			// When the restriction yields no value, false applies and the full property listing in
			// the else branch is produced.
			bool isSessionProperty = ImportHelpers.ToBoolean(GetRestrictValue(restrictions, "IsSessionProperty", batchOptions), false);
			

			if (isSessionProperty) {
				ConnectorInfo sessionSettings = DriverSettings.GetConnector(platform);

				// An unknown platform yields an empty table rather than an error.
				if (sessionSettings == null) {
					return new ItemList<ImportRecord>();
				}

				// MoveNext advances a cursor over the connector's property records, and GetField
				// reads numbered fields of the current record.
				while (sessionSettings.MoveNext()) {
					// Field 13 is the same field the other branch copies into the
					// IsSessionProperty column, so only records flagged that way appear here.
					if (!ImportHelpers.ToBoolean(sessionSettings.GetField(13), false)) {
						continue;
					}

					var key = sessionSettings.GetField(0);
					var val = dp.GetSessionValue(key);

					RowData row = new RowData(columns.Length);
					// EnsureSize makes every slot addressable so Set can write by index, including
					// slots this code never sets.
					row.EnsureSize(columns.Length);

					// Session rows use the key for both Name and PropertyName and fixed literals
					// for the descriptive columns, so every one reports Visible as false and
					// Required as false.
					row.Set(NameIndex, key); //Name
					row.Set(ShortDescriptionIndex, "This is a session property, used to save information about this connection."); //"ShortDescription";
					row.Set(TypeIndex, "String"); //Type
					row.Set(ValuesIndex, ""); //Values
					row.Set(DefaultIndex, ""); //Default
					row.Set(CategoryIndex, ""); //Category
					row.Set(RequiredIndex, "false"); //Required
					row.Set(ValueIndex, val); //value
					row.Set(IsSessionPropertyIndex, "true"); //"IsSessionProperty"
					row.Set(SensitivityIndex, null); //"sensitivity"
					row.Set(PropertyNameIndex, key); //"PropertyName")
					row.Set(OrdinalIndex, null); //"Ordinal"
					row.Set(CatOrdinalIndex, null); //"CatOrdinal"
					row.Set(HierarchyIndex, null); //"Hierarchy"
					row.Set(VisibleIndex, "false"); //"Visible"
					row.Set(EtcIndex, null); //"ETC"
					row.Set(AliasIndex, ""); //"alias"
					row.Set(UserCredentialIndex, "false"); //"userCredential"

					ImportRecord odbcRow = new OdbcRow(new OdbcRowIdentity("", new OdbcRowSet(false, schema, row, null)), true);
					resultrows.Add(odbcRow);
				}
			}
			else {
				// The Visible restriction may carry several values. Null means no visibility
				// filter is applied.
				String[] propVisArr = GetRestrictValues(restrictions, "Visible", batchOptions);

				ConnectorInfo settings = DriverSettings.GetConnector(platform);
				if (settings == null) {
					return new ItemList<ImportRecord>();
				}

				// Keys in hiddenProps are exempt from both the hidden-property check and the
				// Visible filter. The list is set only when the platform equals the literal below,
				// ignoring case.
				String[] hiddenProps = null;
				if (ImportHelpers.EqualsIgnoreCase("apiserver", platform)) {
					hiddenProps = new String[]{
						"RTK"
					};
				}

				while (settings.MoveNext()) {
					var dataKey = settings.GetField(0);

					var isSession = ImportHelpers.ToBoolean(settings.GetField(13), false);
					string dataValue;

					// A property the core reports as hidden is skipped unless its key is in
					// hiddenProps. When hiddenProps is null, every hidden property is skipped.
					if (dp.IsHiddenConnProp(dataKey)) {
						if (hiddenProps == null || ImportHelpers.IndexOf(hiddenProps, dataKey) == -1) {
							continue;
						}
					}

					// Session properties show their session value. Token or consumer-key
					// properties are masked as five asterisks without being read. All others show
					// their session value, replaced by a masked external-token reference when the
					// core finds an external token in it.
					if (isSession) {
						dataValue = dp.GetSessionValue(dataKey);
					}
					else if (dp.IsTokenProp(dataKey) || dp.IsConsumerKeyProp(dataKey)) {
						dataValue = "*****";
					}
					else {
						dataValue = dp.GetSessionValue(dataKey);
						if (dp.ContainsExternalToken(dataKey, dataValue)) {
							dataValue = "externalToken://*****";
						}
					}

					// A record passes only if its visibility, rendered as "true" or "false", is
					// among the requested values; exempt keys pass regardless. For example,
					// Visible = 'true' drops every record whose IsVisible is false.
					if (propVisArr != null) {
						if (ImportHelpers.IndexOf(propVisArr, settings.IsVisible() ? "true" : "false") == -1) {
							if (hiddenProps == null || ImportHelpers.IndexOf(hiddenProps, dataKey) == -1) {
								continue;
							}
						}
					}

					RowData row = new RowData(columns.Length);
					row.EnsureSize(columns.Length);

					// Columns come from numbered connector fields in an order that differs from
					// the column order: Values takes field 4 and Default takes field 3. Name gets
					// field 1, while PropertyName gets the field 0 key used for every lookup
					// above.
					row.Set(NameIndex, settings.GetField(1));
					row.Set(ShortDescriptionIndex, settings.GetField(5));
					row.Set(TypeIndex, settings.GetField(2));
					row.Set(ValuesIndex, settings.GetField(4));
					row.Set(DefaultIndex, settings.GetField(3));
					row.Set(CategoryIndex, settings.GetField(7));
					row.Set(RequiredIndex, settings.GetField(6));
					row.Set(ValueIndex, dataValue);
					row.Set(IsSessionPropertyIndex, settings.GetField(13));
					row.Set(SensitivityIndex, settings.GetField(9));
					row.Set(PropertyNameIndex, dataKey);
					string Ordinal_string = settings.GetField(10);
					// An empty ordinal string becomes null, so the integer column holds no value
					// instead of empty text. The same applies to CatOrdinal.
					row.Set(OrdinalIndex, ImportHelpers.IsNullOrEmpty(Ordinal_string) ? null : Ordinal_string);
					string CatOrdinal_string = settings.GetField(11);
					row.Set(CatOrdinalIndex, ImportHelpers.IsNullOrEmpty(CatOrdinal_string) ? null : CatOrdinal_string);
					row.Set(HierarchyIndex, settings.GetField(12));
					row.Set(VisibleIndex, settings.GetField(8));
					row.Set(EtcIndex, settings.GetField(14));
					row.Set(AliasIndex, settings.GetField(15));
					// UserCredential reads field 18. Fields 16 and 17 are not read by this loop.
					row.Set(UserCredentialIndex, settings.GetField(18));

					ImportRecord odbcRow = new OdbcRow(new OdbcRowIdentity("", new OdbcRowSet(false, schema, row, null)), true);
					resultrows.Add(odbcRow);
				}
			}

			return resultrows;
		}
	}
}
