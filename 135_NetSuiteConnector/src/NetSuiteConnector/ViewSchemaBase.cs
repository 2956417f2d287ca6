/*
 * Writes metadata for each collected view. Execute returns at once unless TypeMapper.um accepts
 * the config; otherwise it runs Initialize, RunQuery and WriteViews in that order. RunQuery lets
 * the subclass prepare, then passes the path and verb set in Initialize to Y and calls p with this
 * object. WriteViews writes each entry of views with TableType "VIEW".
 */
using System;

namespace NetSuiteConnector
{
	internal abstract class ViewSchemaBase : ConnectorCommand, IRecordHandler, IResultSink, IDescribable
	{
		public abstract void PrepareRequest();

		public abstract void ReadView(SearchRow row);

		public string GetSchemaName()
		{
			string schemaName = null;
			return schemaName;
		}

		public virtual void Execute(ConfigSource config)
		{
			if (!TypeMapper.um(config)) {
				return;
			}

			this.Initialize(config);
			this.RunQuery();
			this.WriteViews();
		}

		public virtual void Initialize(ConfigSource config)
		{
			base.PF(config);
			v = "get";
			a = "/";
		}

		public virtual void RunQuery()
		{
			PrepareRequest();
			this.Y.mF(this.i);
			this.Y.O(this.a);
			this.Y.M(this.v);
			this.p(f, dnc, this, this.Y);
		}

		public virtual void WriteViews()
		{
			SearchRow row = C.Pj();

			if (this.views.cc() > 0 && row.PS()) {
				row.Fc(new ConnectionStringDictionary());
			}

			ItemEnumerator<TableMetadata2> enumerator = this.views.C();
			try {
				while (enumerator.MoveNext()) {
					TableMetadata2 view = enumerator.Current;

					// Schema and catalog values that fail the Ot check are filled from I.DY() and
					// I.az() before they are written.
					if (StringUtil.Ot(view.O())) {
						view.J(I.DY());
					}

					if (StringUtil.Ot(view.b())) {
						view.V(I.az());
					}

					this.C.qY("BaseCatalogName", view.b());
					this.C.qY("BaseSchemaName", view.O());
					this.C.qY("TableName", view.d());
					this.C.qY("Description", view.s());
					this.C.qY("TableType", "VIEW");

					// Extra properties from view.V() are written after the fixed keys, before
					// C.Pc().
					ConnectionStringCursor cursor = view.V().e();

					while (cursor.Ea()) {
						string key = (string)cursor.EL();
						this.C.qY(key, (string)view.V().C(key));
					}

					this.C.Pc();
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		protected internal ItemList<TableMetadata2> views = new ItemList<TableMetadata2>();
	}
}
