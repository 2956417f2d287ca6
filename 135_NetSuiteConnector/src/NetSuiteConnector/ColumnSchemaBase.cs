/*
 * Builds column metadata rows. Execute runs Initialize, which sets path "/" and verb "get", and
 * then RunQuery. RunQuery lets the subclass prepare, loads columns from a URL found in the request
 * parameters, and makes a second request, passing this object along, when IncludeCustomFields
 * holds. It ends with WriteColumns. All columns gather in the shared columns list, which
 * WriteColumns reads to produce output through C.
 */
using System;

namespace NetSuiteConnector
{
	internal abstract class ColumnSchemaBase : ConnectorCommand, IRecordHandler, IResultSink, IDescribable
	{
		/// <summary>
		/// Set in Initialize from the IncludeCustomFields setting; RunQuery makes its second
		/// request only while this holds.
		/// </summary>
		protected internal bool includeCustomFields = false;

		public abstract void PrepareRequest();

		public abstract void ReadRow(SearchRow row);

		public string GetSchemaName()
		{
			string schemaName = null;
			return schemaName;
		}

		public virtual void Execute(ConfigSource config)
		{
			// Initialize must come first, because it sets a and v, which RunQuery passes to Y.
			this.Initialize(config);
			this.RunQuery();
		}

		public virtual void Initialize(ConfigSource config)
		{
			base.PF(config);

			includeCustomFields = StringUtil.yV(I.DD("IncludeCustomFields"), true);

			this.v = "get";
			a = "/";
		}

		public virtual void RunQuery()
		{
			// The order is fixed: subclass preparation, then LoadColumns, then the optional second
			// request, then WriteColumns over everything collected.
			PrepareRequest();
			LoadColumns();

			if (includeCustomFields) {
				this.Y.mF(this.i);
				this.Y.O(this.a);
				this.Y.M(this.v);

				this.p(f, dnc, this, this.Y);
			}

			WriteColumns();
		}

		public virtual void LoadColumns()
		{
			ConnectionStringDictionary parameters = CreateRequestParams();
			// The URL is the entry under u in lower case, in the dictionary from
			// CreateRequestParams; that dictionary is new and empty unless a subclass overrides
			// the method.
			string url = (string)parameters.C(u.ToLower());

			if (!StringUtil.Ot(url)) {
				// Any exception from the request or the loop is caught and dropped, so columns
				// added before it stay in the list.
				try {
					AuthRequestHandler handler = new AuthRequestHandler(I, null);
					ItemList<SearchRow> rows = handler.b(handler.M(url));

					ItemEnumerator<SearchRow> enumerator = rows.C();
					try {
						while (enumerator.MoveNext()) {
							SearchRow row = enumerator.Current;

							string type = row.Fa("info:type");

							// A row becomes a column only when info:type is present and
							// TextSlicer.cm accepts it for "data" or "input"; rows with no type
							// are skipped.
							if (!(type == null || (!TextSlicer.cm(type, "data") && !TextSlicer.cm(type, "input")))) {
								ColumnMetadata column = new ColumnMetadata(row.Fa("info:name"), u, I.DY(), I.az());
								this.ReadColumnInfo(row, column);
								this.columns.Add(column);
							}
						}
					}
					finally {
						if (enumerator != null) {
							((IDisposable)enumerator).Dispose();
						}
					}
				} catch (Exception) {
				}
			}
		}

		public virtual ColumnMetadata ReadColumnInfo(SearchRow row, ColumnMetadata column)
		{
			column.dnp = StringUtil.yV(row.Fa("info:iskey"), false);
			column.dnv = StringUtil.yh(row.Fa("info:datatype"), "string");
			column.dnz = StringUtil.yh(row.Fa("info:description"), "");
			column.dnw = StringUtil.yV(row.Fa("info:filterable"), false);
			column.U = StringUtil.yh(row.Fa("other:internalname"), "");
			column.dnx = StringUtil.yh(row.Fa("other:filtername"), "");
			column.dny = StringUtil.yh(row.Fa("other:aggregate"), "");
			column.doa = StringUtil.yU(row.Fa("info:columnsize"), -1);
			column.K = StringUtil.yV(row.Fa("info:isreadonly"), false);
			column.o = StringUtil.yV(row.Fa("info:required"), false);
			column.E = StringUtil.yh(row.Fa("info:references"), "");

			PathTracker values = new PathTracker();

			// The info:value entries are joined with commas; for example, entries A, B and C give
			// "A,B,C".
			for (int index = 0; index < row.FD("info:value"); ++index) {
				if (index > 0) {
					values.FX(",");
				}

				values.FX(row.qX("info:value", index));
			}

			if (values.f() > 0) {
				column.Q(values.ToString());
			}

			column.J = StringUtil.yW(row.Fa("info:type"), "input");
			column.n = StringUtil.yh(row.Fa("info:precision"), "");
			column.S = StringUtil.yh(row.Fa("info:scale"), "");

			// Each name that row.Fm returns for "other:*" is copied to the column with its row
			// value through column.T, after the three other: fields read above.
			string[] otherNames = row.Fm("other:*");

			for (int index = 0; index < otherNames.Length; ++index) {
				string name = otherNames[index];
				column.T(name, row.Fa(name));
			}

			return column;
		}

		public virtual ConnectionStringDictionary CreateRequestParams()
		{
			ConnectionStringDictionary parameters = new ConnectionStringDictionary();
			return parameters;
		}

		public virtual void WriteColumns()
		{
			SearchRow row = C.Pj();

			// A new empty dictionary is set on the row only when there is at least one column and
			// row.PS() holds.
			if (this.columns.cc() > 0 && row.PS()) {
				row.Fc(new ConnectionStringDictionary());
			}

			ItemEnumerator<ColumnMetadata> enumerator = this.columns.C();
			try {
				while (enumerator.MoveNext()) {
					ColumnMetadata column = enumerator.Current;
					this.WriteColumnMetadata(column);
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		public virtual void WriteColumnMetadata(ColumnMetadata column)
		{
			// Table, schema and catalog names that fail the Ot check are filled from u, I.DY() and
			// I.az(), the same values LoadColumns gives new columns.
			if (StringUtil.Ot(column.s())) {
				column.d(u);
			}

			if (StringUtil.Ot(column.N())) {
				column.H(I.DY());
			}

			if (StringUtil.Ot(column.Q())) {
				column.y(I.az());
			}

			C.qY("TableName", column.s());
			C.qY("BaseSchemaName", column.N());
			C.qY("BaseCatalogName", column.Q());
			// Booleans go through string concatenation, so they appear as "True" or "False".
			C.qY("IsKey", "" + column.x());
			C.qY("IsReadOnly", "" + column.C());
			C.qY("IsRequired", "" + column.p());
			C.qY("IsHidden", "" + column.GY());
			C.qY("ColumnName", column.T());
			C.qY("DataTypeName", column.Z());
			C.qY("IsPseudoColumn", "" + column.d());
			C.qY("other:internalname", column.Gk());
			C.qY("other:filterable", "" + column.GG());
			C.qY("other:filtername", column.Gx());
			C.qY("other:aggregate", column.GC());
			C.qY("Description", column.Gm());
			C.qY("Values", column.G());
			C.qY("References", column.b());
			C.qY("NumericPrecision", column.GW());
			C.qY("NumericScale", column.Gb());

			// ColumnSize is written only when above -1, the value ReadColumnInfo passes with
			// info:columnsize.
			if (column.Gp() > -1) {
				C.qY("ColumnSize", "" + column.Gp());
			}

			// Extra properties from column.GF() are written after the fixed keys, and C.Pc()
			// follows once per column.
			ConnectionStringCursor cursor = column.GF().e();

			while (cursor.Ea()) {
				string key = (string)cursor.EL();
				C.qY(key, (string)column.GF().C(key));
			}

			C.Pc();
		}

		protected internal ItemList<ColumnMetadata> columns = new ItemList<ColumnMetadata>();
	}
}
