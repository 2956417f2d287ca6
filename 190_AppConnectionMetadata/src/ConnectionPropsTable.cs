/*
 * Exposes the connection properties of a driver, looked up by platform name, as rows of a virtual
 * system table. DefineColumns sets up the 19-column layout, and the static ordinal fields tie each
 * column to its slot in every row. BuildRowSet reads the "platform" and "IsSessionProperty"
 * criteria from the query, walks the driver's property records, fills each property's live value
 * from the session's metadata provider, and wraps each row for the query engine. Values of
 * password, secret and external-token properties are replaced by masks, so those values are never
 * put into a row.
 */
using System;

namespace App.ConnectionMetadata
{
	internal sealed class ConnectionPropsTable : SchemaTableBase
	{
		
		public ConnectionPropsTable() : base("sys_connection_props")
		{
		}
		/// <summary>
		/// Each slot in Columns is indexed by the matching ordinal field, so the array size of 19
		/// must equal the number of ordinals (0 to 18); the base call runs only after every slot is
		/// filled.
		/// </summary>
		public override void DefineColumns()
		{
			this.Columns = new ColumnInfo[19];
			this.Columns[ConnectionPropsTable.NameOrdinal] = this.StringColumn(ConnectionPropsTable.NameOrdinal, "Name", 255);
			this.Columns[ConnectionPropsTable.ShortDescriptionOrdinal] = this.StringColumn(ConnectionPropsTable.ShortDescriptionOrdinal, "ShortDescription", 2000);
			this.Columns[ConnectionPropsTable.TypeOrdinal] = this.StringColumn(ConnectionPropsTable.TypeOrdinal, "Type", 255);
			this.Columns[ConnectionPropsTable.ValuesOrdinal] = this.StringColumn(ConnectionPropsTable.ValuesOrdinal, "Values", 2000);
			this.Columns[ConnectionPropsTable.DefaultOrdinal] = this.StringColumn(ConnectionPropsTable.DefaultOrdinal, "Default", 2000);
			this.Columns[ConnectionPropsTable.CategoryOrdinal] = this.StringColumn(ConnectionPropsTable.CategoryOrdinal, "Category", 255);
			this.Columns[ConnectionPropsTable.RequiredOrdinal] = this.BoolColumn(ConnectionPropsTable.RequiredOrdinal, "Required");
			this.Columns[ConnectionPropsTable.ValueOrdinal] = this.StringColumn(ConnectionPropsTable.ValueOrdinal, "Value", 2000);
			this.Columns[ConnectionPropsTable.IsSessionPropertyOrdinal] = this.StringColumn(ConnectionPropsTable.IsSessionPropertyOrdinal, "IsSessionProperty", 255);
			this.Columns[ConnectionPropsTable.SensitivityOrdinal] = this.StringColumn(ConnectionPropsTable.SensitivityOrdinal, "Sensitivity", 255);
			this.Columns[ConnectionPropsTable.PropertyNameOrdinal] = this.StringColumn(ConnectionPropsTable.PropertyNameOrdinal, "PropertyName", 255);
			this.Columns[ConnectionPropsTable.OrdinalPositionOrdinal] = this.IntColumn(ConnectionPropsTable.OrdinalPositionOrdinal, "Ordinal");
			this.Columns[ConnectionPropsTable.CatalogOrdinalPosition] = this.IntColumn(ConnectionPropsTable.CatalogOrdinalPosition, "CatOrdinal");
			this.Columns[ConnectionPropsTable.HierarchyOrdinal] = this.StringColumn(ConnectionPropsTable.HierarchyOrdinal, "Hierarchy", 255);
			this.Columns[ConnectionPropsTable.VisibleOrdinal] = this.BoolColumn(ConnectionPropsTable.VisibleOrdinal, "Visible");
			this.Columns[ConnectionPropsTable.EtcOrdinal] = this.StringColumn(ConnectionPropsTable.EtcOrdinal, "ETC", 2000);
			// The platform column is a pseudo column: BuildRowSet reads it only as a query
			// criterion and never writes it into a row.
			this.Columns[ConnectionPropsTable.PlatformOrdinal] = PseudoStringColumn(ConnectionPropsTable.PlatformOrdinal, "platform", 20);
			this.Columns[ConnectionPropsTable.AliasOrdinal] = this.StringColumn(ConnectionPropsTable.AliasOrdinal, "alias", 2000);
			this.Columns[ConnectionPropsTable.UserCredentialOrdinal] = this.BoolColumn(ConnectionPropsTable.UserCredentialOrdinal, "usercredential");
			base.DefineColumns();
		}
		/// <summary>
		/// Runs in one of two modes. If session-only is requested, it emits just the driver's
		/// session properties with fixed placeholder metadata. Otherwise it emits every property
		/// that passes the hidden and visibility filters.
		/// </summary>
		public override ExpressionList<IRow> BuildRowSet(DbSession session, QueryResult query, IValueSource values)
		{
			// The session must be a ProviderContext whose metadata provider is a
			// CatalogMetadataProvider, or these casts throw.
			CatalogMetadataProvider provider = (CatalogMetadataProvider) ((ProviderContext) session).GetMetadataProvider();
			ExpressionList<IRow> rows = new ExpressionList<IRow>();
			ColumnInfo[] columns = this.MergeColumns(base.Columns, null);
			NameValueStore nameStore = SchemaTableBase.CreateNameStore(columns);
			// With no platform criterion the lookup uses "ado", so a plain query still returns one
			// driver's properties.
			string platform = TextUtil.Coalesce(this.GetCriteriaValue(query, "platform", values), "ado");
			// A missing or unparsable IsSessionProperty criterion counts as false, which selects
			// the full listing below.
			bool sessionOnly = TextUtil.ToBoolean(this.GetCriteriaValue(query, "IsSessionProperty", values), false);
			if (sessionOnly)
			{
				ProviderRecord record = ProviderMetadata.FindDriverByName(platform);
				// An unknown platform gives an empty result, not an error.
				if (record == null)
				{
					return new ExpressionList<IRow>();
				}
				while (record.MoveNext())
				{
					// Field 13 of a record is its session flag; only records whose flag parses as
					// true become rows in this mode.
					if (TextUtil.ToBoolean(record.GetValue(13), false))
					{
						string propertyName = record.GetValue(0);
						string value = provider.GetPropertyValue(propertyName);
						RowCollection row = new RowCollection(columns.Length);
						row.EnsureSize(columns.Length);
						row.SetValue(ConnectionPropsTable.NameOrdinal, propertyName);
						// Session properties get fixed text for description, type and flags,
						// because only the name and the live value come from the record and the
						// provider.
						row.SetValue(ConnectionPropsTable.ShortDescriptionOrdinal, "This is a session property, used to save information about this connection.");
						row.SetValue(ConnectionPropsTable.TypeOrdinal, "String");
						row.SetValue(ConnectionPropsTable.ValuesOrdinal, "");
						row.SetValue(ConnectionPropsTable.DefaultOrdinal, "");
						row.SetValue(ConnectionPropsTable.CategoryOrdinal, "");
						row.SetValue(ConnectionPropsTable.RequiredOrdinal, "false");
						row.SetValue(ConnectionPropsTable.ValueOrdinal, value);
						row.SetValue(ConnectionPropsTable.IsSessionPropertyOrdinal, "true");
						row.SetValue(ConnectionPropsTable.SensitivityOrdinal, null);
						row.SetValue(ConnectionPropsTable.PropertyNameOrdinal, propertyName);
						row.SetValue(ConnectionPropsTable.OrdinalPositionOrdinal, null);
						row.SetValue(ConnectionPropsTable.CatalogOrdinalPosition, null);
						row.SetValue(ConnectionPropsTable.HierarchyOrdinal, null);
						row.SetValue(ConnectionPropsTable.VisibleOrdinal, "false");
						row.SetValue(ConnectionPropsTable.EtcOrdinal, null);
						row.SetValue(ConnectionPropsTable.AliasOrdinal, "");
						row.SetValue(ConnectionPropsTable.UserCredentialOrdinal, "false");
						IRow result = new RowSource(new RowContext("", new RowData(false, nameStore, row, null)), true);
						rows.Add(result);
					}
				}
			}
			else
			{
				// May be null when the query has no Visible criterion, in which case the
				// visibility check below is skipped.
				string[] visibleFilter = this.GetCriteriaValues(query, "Visible", values);
				ProviderRecord record = ProviderMetadata.FindDriverByName(platform);
				if (record == null)
				{
					return new ExpressionList<IRow>();
				}
				// On the "apiserver" platform the single name in this list passes both the
				// hidden-property check and the Visible filter. On any other platform the list
				// stays null and no name is exempt.
				string[] allowedHidden = null;
				if (TextUtil.EqualsIgnoreCase("apiserver", platform))
				{
					allowedHidden = new string[]
					{
						"RTK"
					};
				}
				while (record.MoveNext())
				{
					string propertyName = record.GetValue(0);
					bool isSession = TextUtil.ToBoolean(record.GetValue(13), false);
					string value;
					// Hidden properties are dropped before any row is built, unless their name is
					// in the exemption list.
					if (provider.IsHiddenProperty(propertyName) && (allowedHidden == null || TextUtil.IndexOf(allowedHidden, propertyName) == -1))
					{
						continue;
					}
					// Session properties always show their live value. Password and secret
					// properties show a fixed mask. All others show their live value unless the
					// provider reports it as an external token, in which case only the mask with
					// the token prefix is shown.
					if (isSession)
					{
						value = provider.GetPropertyValue(propertyName);
					}
					else if (provider.IsPasswordProperty(propertyName) || provider.IsSecretProperty(propertyName))
					{
						value = "*****";
					}
					else
					{
						value = provider.GetPropertyValue(propertyName);
						if (provider.IsExternalToken(propertyName, value))
						{
							value = "externalToken://*****";
						}
					}
					// The Visible criterion is compared as text with the record's own visibility.
					// For example, with a filter of {"true"} a record whose IsVisible() is false
					// is skipped, unless the platform is "apiserver" and the name is in the
					// exemption list.
					if (visibleFilter != null && TextUtil.IndexOf(visibleFilter, record.IsVisible() ? "true" : "false") == -1 && (allowedHidden == null || TextUtil.IndexOf(allowedHidden, propertyName) == -1))
					{
						continue;
					}
					RowCollection row = new RowCollection(columns.Length);
					row.EnsureSize(columns.Length);
					// Name takes field 1 of the record, while PropertyName below takes field 0,
					// the same key that is used for provider lookups.
					row.SetValue(ConnectionPropsTable.NameOrdinal, record.GetValue(1));
					row.SetValue(ConnectionPropsTable.ShortDescriptionOrdinal, record.GetValue(5));
					row.SetValue(ConnectionPropsTable.TypeOrdinal, record.GetValue(2));
					row.SetValue(ConnectionPropsTable.ValuesOrdinal, record.GetValue(4));
					row.SetValue(ConnectionPropsTable.DefaultOrdinal, record.GetValue(3));
					row.SetValue(ConnectionPropsTable.CategoryOrdinal, record.GetValue(7));
					row.SetValue(ConnectionPropsTable.RequiredOrdinal, record.GetValue(6));
					row.SetValue(ConnectionPropsTable.ValueOrdinal, value);
					row.SetValue(ConnectionPropsTable.IsSessionPropertyOrdinal, record.GetValue(13));
					row.SetValue(ConnectionPropsTable.SensitivityOrdinal, record.GetValue(9));
					row.SetValue(ConnectionPropsTable.PropertyNameOrdinal, propertyName);
					string ordinal = record.GetValue(10);
					// Empty ordinal text becomes null so the integer column receives no value
					// rather than an empty string; the catalog ordinal below is handled the same
					// way.
					row.SetValue(ConnectionPropsTable.OrdinalPositionOrdinal, TextUtil.IsNullOrEmpty(ordinal) ? null : ordinal);
					string catalogOrdinal = record.GetValue(11);
					row.SetValue(ConnectionPropsTable.CatalogOrdinalPosition, TextUtil.IsNullOrEmpty(catalogOrdinal) ? null : catalogOrdinal);
					row.SetValue(ConnectionPropsTable.HierarchyOrdinal, record.GetValue(12));
					row.SetValue(ConnectionPropsTable.VisibleOrdinal, record.GetValue(8));
					row.SetValue(ConnectionPropsTable.EtcOrdinal, record.GetValue(14));
					row.SetValue(ConnectionPropsTable.AliasOrdinal, record.GetValue(15));
					row.SetValue(ConnectionPropsTable.UserCredentialOrdinal, record.GetValue(18));
					IRow result = new RowSource(new RowContext("", new RowData(false, nameStore, row, null)), true);
					rows.Add(result);
				}
			}
			return rows;
		}
		
		/// <summary>
		/// Column positions shared by DefineColumns and BuildRowSet. Each value must match both the
		/// slot filled in Columns and the position given to row.SetValue.
		/// </summary>
		public static readonly int NameOrdinal = 0;

		public static readonly int ShortDescriptionOrdinal = 1;

		public static readonly int TypeOrdinal = 2;

		public static readonly int ValuesOrdinal = 3;

		public static readonly int DefaultOrdinal = 4;

		public static readonly int CategoryOrdinal = 5;

		public static readonly int RequiredOrdinal = 6;

		public static readonly int ValueOrdinal = 7;

		public static readonly int IsSessionPropertyOrdinal = 8;

		public static readonly int SensitivityOrdinal = 9;

		public static readonly int PropertyNameOrdinal = 10;

		public static readonly int OrdinalPositionOrdinal = 11;

		public static readonly int CatalogOrdinalPosition = 12;

		public static readonly int HierarchyOrdinal = 13;

		public static readonly int VisibleOrdinal = 14;

		public static readonly int EtcOrdinal = 15;

		public static readonly int PlatformOrdinal = 16;

		public static readonly int AliasOrdinal = 17;

		public static readonly int UserCredentialOrdinal = 18;
	}
}
