/*
 * Base for row providers that run a meta query and turn its raw rows into the rows and schema a
 * caller reads. Subclasses supply GetRawRows. ResolveRows calls it, splits off leading schema rows
 * or builds a default schema from procedure parameter specs and row field names, trims rows by the
 * behavior flags, and caches the outcome in ResolvedRows. The static helpers run commands through
 * RetryingExecutor and throw its first recorded error, and CopyMetadata duplicates a column
 * converter.
 */
namespace DataProvider
{
    using System.Collections;

    internal abstract class MetaQueryStatementBase : IRowProvider
    {
        protected internal ProviderBase2 Session;
        protected internal StatementBase Statement;
        protected internal MongoConnection Connection;
        protected internal CommandRequest Command;
        protected internal QueryParameters Arguments;
        protected internal int Behavior;

        protected internal object State;

        protected internal int Ordinal;
        protected internal ExecutionMode Options;
        protected internal ColumnConverter Metadata;
        protected internal int ParameterCount;
        protected internal int ResultIndex;

        protected internal long Limit;

        /// <summary>
        /// Set once ResolveRows has finished. If it is already true on entry, ResolveRows stores
        /// the raw rows unchanged.
        /// </summary>
        protected internal bool HasResolved;

        /// <summary>
        /// Cache returned by ResolveRows; while it is null, each call reads the raw rows again.
        /// </summary>
        protected internal ItemList<IPropertyBag> ResolvedRows;
        protected internal ItemList<IPropertyBag> SchemaRows;
        protected internal ScriptText ResultSchema;

        public abstract bool HasRows();
        protected internal abstract ItemList<IPropertyBag> GetRawRows();
        protected internal MetaQueryStatementBase(ProviderBase2 b, MongoConnection d, StatementBase e, CommandRequest f, QueryParameters g, int h, object i, int m, ExecutionMode o, ColumnConverter p)
        {
            this.Session = b;
            this.Connection = d;
            this.Statement = e;
            this.Command = f;
            this.Arguments = g;
            this.Behavior = h;
            this.State = i;
            this.Ordinal = m;
            this.Options = o;
            this.Metadata = p;
            this.HasResolved = false;
            // ParameterCount is read from the request here and later compared with 1 in
            // ResolveRows.
            this.ParameterCount = f.f();
        }

        public ItemList<IPropertyBag> GetSchemaRows()
        {
            return this.SchemaRows;
        }
        public ScriptText GetResultSchema()
        {
            return this.ResultSchema;
        }
        public ItemList<IPropertyBag> ResolveRows()
        {
            // A cached list is returned without reading rows again, even after ClearRows has
            // emptied it.
            if (this.ResolvedRows != null)
            {
                return this.ResolvedRows;
            }
            ItemList<IPropertyBag> bag = this.GetRawRows();
            // This path is taken on a second call when the first left ResolvedRows null, for
            // example single-row mode over an empty result. The raw rows are then cached
            // untrimmed.
            if (this.HasResolved)
            {
                this.ResolvedRows = bag;
                return this.ResolvedRows;
            }
            // gct needs exactly one parameter and the connection setting PropertyNames.L, read
            // through NameUtil.TT with false as its second argument. When gct holds, no default
            // schema is built.
            bool gct = this.ParameterCount == 1 && NameUtil.TT(
                this.Connection.GetSetting(PropertyNames.L),
                false
                );
            // A default schema is built only when gct is false and at least one of the three
            // checks on Command.j() passes.
            bool rUIT = !gct
                && (
                this.Command.j().bE() != null
                || this.Command.j().by() != null
                || this.Command.j().K() == null
                );

            if (this.IsSchemaRowSet(bag))
            {
                // is schema

                bool xrf = true;
                // Moves the leading run of rows that carry @isschema into SchemaRows. Once a row
                // without the flag follows, every later row, flagged or not, is data. For example,
                // schema, schema, data, schema, data gives two schema rows and three data rows.
                this.SchemaRows = new ItemList<IPropertyBag>();
                ItemList<IPropertyBag> bag2 = new ItemList<IPropertyBag>();
                for (int i = 0; i < bag.G(); i++)
                {
                    // was schema?
                    IPropertyBag urMeta = bag.iJ(i);
                    if (xrf && urMeta.cg("@isschema") != null)
                    {
                        this.SchemaRows.Add(urMeta);
                    }
                    else
                    {
                        if (this.SchemaRows.G() > 0)
                        { // that is not schema rowset

                            xrf = false;
                        }
                        bag2.Add(urMeta);
                    }
                }


                // Behavior flags pick the result. HandleFactory.K gives an empty list.
                // HandleFactory.H keeps only the first data row and leaves ResolvedRows null when
                // there is none. Otherwise all data rows are kept. The two branches below repeat
                // this rule on the unsplit rows.
                if (HandleFactory.K(this.Behavior))
                {
                    this.ResolvedRows = new ItemList<IPropertyBag>();
                }
                else if (HandleFactory.H(this.Behavior))
                {
                    if (bag2 != null && bag2.G() > 0)
                    {
                        ItemList<IPropertyBag> dstb = new ItemList<IPropertyBag>();
                        dstb.Add(bag2.iJ(0));
                        this.ResolvedRows = dstb;
                    }
                }
                else
                {
                    this.ResolvedRows = bag2;
                }
            }
            else if (rUIT)
            {
                // Takes the table from the request's reference when present. Otherwise it uses the
                // third part of the parsed identifier text when there are at least three parts,
                // and falls back to the name DUMMY.
                TableRef tn = null;
                if (this.Command.j().K() == null)
                {
                    IdentifierInput msq1 = new IdentifierInput(Command.j().q());
                    string[] str1 = IdentifierParser.I(msq1);
                    if (str1.Length >= 3)
                    {
                        tn = new TableRef(str1[2]);
                    }
                }
                else
                {
                    tn = this.Command.j().K().ic();
                }
                if (tn == null)
                {
                    tn = new TableRef("DUMMY");
                }
                // The schema is built from the whole unsplit row list before the behavior flags
                // trim it.
                this.ResultSchema = this.BuildDefaultSchema(
                    tn.D(),
                    tn.q(),
                    tn.A(),
                    bag
                    );

                if (HandleFactory.K(this.Behavior))
                {
                    this.ResolvedRows = new ItemList<IPropertyBag>();
                }
                else if (HandleFactory.H(this.Behavior))
                {
                    if (bag != null && bag.G() > 0)
                    {
                        ItemList<IPropertyBag> dstb = new ItemList<IPropertyBag>();
                        dstb.Add(bag.iJ(0));
                        this.ResolvedRows = dstb;
                    }
                }
                else
                {
                    this.ResolvedRows = bag;
                }
            }
            else if (HandleFactory.K(this.Behavior))
            {
                this.ResolvedRows = new ItemList<IPropertyBag>();
            }
            else if (HandleFactory.H(this.Behavior))
            {
                if (bag != null && bag.G() > 0)
                {
                    ItemList<IPropertyBag> dstb = new ItemList<IPropertyBag>();
                    dstb.Add(bag.iJ(0));

                    this.ResolvedRows = dstb;
                }
            }
            else
            {
                this.ResolvedRows = bag;
            }
            this.HasResolved = true;
            return this.ResolvedRows;
        }


        protected internal static void ThrowOnErrors(CommandBase2 b)
        {
            // Runs the command through the retrying executor and throws only the first recorded
            // error; any later errors are discarded.
            RetryingExecutor lqutil = new RetryingExecutor(
                    b.GetContext(),
                    b
                    );
            lqutil.ExecuteWithRetry();
            ItemList<ErrorItem> bys = lqutil.GetErrors();
            if (bys.G() > 0)
            {
                throw bys.iJ(0);
            }
        }

        protected internal ItemList<IPropertyBag> ExecuteAndCollect(RetryingExecutor b)
        {
            // Returns the rows only when the executor recorded no errors. Otherwise the first
            // error is thrown and the rows are lost.
            ItemList<IPropertyBag> bag = b.ExecuteReader();
            // check overview
            ItemList<ErrorItem> bys = b.GetErrors();
            if (bys.G() > 0)
            {
                throw bys.iJ(0);
            }
            return bag;
        }

        protected internal static ColumnConverter CopyMetadata(ColumnConverter b)
        {
            // A null source yields an empty converter. Otherwise a new converter receives each
            // source key together with the value the source returns for it.
            if (b == null)
            {
                return new ColumnConverter();
            }
            else
            {
                ColumnConverter dst = new ColumnConverter();
                ItemEnumerator enm = b.l();
                while (enm.PR())
                {
                    object objKey = enm.Pa();
                    dst.f(objKey, b.C(objKey));
                }
                return dst;
            }
        }

        // Releases the resources.
        public virtual void ClearRows() 
		{
			// Empties the list in place rather than nulling it, so ResolveRows keeps returning
			// this now-empty list.
			if (ResolvedRows != null) 
			{
				ResolvedRows.Clear();
			}
		}

		// Is a schema table?
		protected internal bool IsSchemaRowSet(ItemList<IPropertyBag> rowset) 
		{
			// Only the first row is inspected. A DataAccessException raised while reading its flag
			// counts as not a schema rowset.
			if (rowset != null && rowset.G() > 0) 
			{
				IPropertyBag meta = rowset.iJ(0);
				try 
				{
					if (meta.cg("@isschema") != null) 
					{
						return true;
					}
				}
				catch (DataAccessException) 
				{
				}
			}
			return false;
		}

        // Creates and returns a default meta data(expect system table).
        private ScriptText BuildDefaultSchema(string qN, string sN, string tN,
                ItemList<IPropertyBag> args)
        {
            // Return columns come first: each parameter spec with code 4 becomes a column using
            // the spec's own names, length and ordinal, with its type converted by
            // ResultMapper2.X.
            Vd sp = this.Connection.GetProcedureParameterSpecs(qN, sN, tN);
            ItemList<ColumnInfo> names = new ItemList<ColumnInfo>();
            ItemList<string> columnNames = new ItemList<string>();
            for (int i = 0; i < sp.s(); i++)
            {
                if (sp.C(i) == 4)
                { // Return
                    string catalog = sp.X(i);
                    string schema = sp.K(i);
                    string table = sp.v(i);
                    string column = sp.Y(i);
                    int len = sp.G(i);
                    int ordinal = sp.N(i);
                    string datatype =
                            ResultMapper2.X(sp.q(i));
                    names.Add(ResultMapper2.C(
                            catalog,
                            schema,
                            table,
                            column,
                            "" + len,
                            ordinal,
                            datatype,
                            false,
                            true,
                            null,
                            "",
                            "",
                            "",
                            false,
                            null,
                            false
                    ));
                    columnNames.Add(column);
                }
            }

           // Columns derived from row data use these names. A null qN falls back to the
           // connection's data source name, and a null sN falls back to its database name.
           string cn = qN;
            if (cn == null)
            {
                cn = this.Connection.GetDataSourceName();
            }
           string sn = sN;
            if (sn == null)
            {
                sn = this.Connection.GetDatabaseName();
            }

            // Derived columns are numbered from 0 by their own counter, independent of the
            // return-column ordinals, and all are string columns of length 2000.
            int ordinal1 = 0;
            Hashtable fldNmHt = null;
            // When the first row is a CacheRowWriter whose tn is true, its field-name table
            // supplies the names and the per-row scan below is skipped.
            if (args != null
                    && args.G() > 0
                    && ((CacheRowWriter)args.iJ(0)).tn())
            {
                fldNmHt = ((CacheRowWriter)args.iJ(0)).tb();
            }

            if (fldNmHt != null)
            {
                // Each name from the comparer that is not already a column is added once.
                HashtableValueComparer szr = new HashtableValueComparer(fldNmHt);
                szr.u();
                for (int i = 0; i < szr.s(); i++)
                {
                    string fieldNm = szr.v(i);
                    if (!ContainsName(columnNames, fieldNm))
                    {
                        names.Add(ResultMapper2.C(
                                cn,
                                sn,
                                tN,
                                szr.v(i),
                                "2000",
                                ordinal1++,
                                "string",
                                false,
                                true,
                                null,
                                "",
                                "",
                                "",
                                false,
                                null,
                                false
                        ));
                        columnNames.Add(fieldNm);
                    }
                }
            }
            else if (args != null)
            {

                using (Cursor<IPropertyBag> enm = args.u())
                {
                    while (enm.MoveNext())
                    {
                        IPropertyBag arg;
                        arg = enm.Current;
                        string[] argNames = arg.tJ();

                        for (int j = 0; j < argNames.Length; j++)
                        {
                            string argNm = argNames[j];
                            // len2 starts as the count that arg.ck reports for this name. On a
                            // connection in ready state it is cut to 1 or 0, and 0 adds no column.
                            int len2 = fldNmHt == null ? arg.ck(argNm) : 1;

                            if (this.Connection.IsReadyState())
                            {
                                len2 = len2 > 0 ? 1 : 0;
                            }


                            // A name with len2 above 1 adds a base column argNm# and then one
                            // column per occurrence, suffixed with NameUtil.qX of 1 to len2. For
                            // example, tags with len2 of 3 yields tags# plus three suffixed
                            // columns.
                            if (len2 > 1)
                            {

                                string newNm = argNm + "#";
                                if (!ContainsName(columnNames, newNm))
                                {
                                    names.Add(ResultMapper2.C(
                                            cn,
                                            sn,
                                            tN,
                                            newNm,
                                            "2000",
                                            ordinal1++,
                                            "string",
                                            false,
                                            true,
                                            null,
                                            "",
                                            "",
                                            "",
                                            false,
                                            null,
                                            false
                                    ));
                                    columnNames.Add(newNm);
                                }
                            }
                            for (int k = 0; k < len2; k++)
                            {
                                string fieldNm;
                                if (len2 > 1)
                                {
                                    fieldNm = argNm + "#" + NameUtil.qX(k + 1);
                                }
                                else
                                {
                                    fieldNm = argNm;
                                }
                                // The name rows@next is never turned into a column.
                                if (NameUtil.TF(fieldNm, "rows@next"))
                                {
                                    continue;
                                }
                                // Names already present, compared by NameUtil.TF, are skipped, so
                                // a field seen in many rows gives one column.
                                if (!ContainsName(columnNames, fieldNm))
                                {
                                    names.Add(ResultMapper2.C(
                                            cn,
                                            sn,
                                            tN,
                                            fieldNm,
                                            "2000",
                                            ordinal1++,
                                            "string",
                                            false,
                                            true,
                                            null,
                                            "",
                                            "",
                                            "",
                                            false,
                                            null,
                                            false
                                    ));
                                    columnNames.Add(fieldNm);
                                }
                            }
                        }
                    }
                }
            }

            ScriptText meta = new ScriptText(
                    names.M(typeof(ColumnInfo))
            );

            return meta;
        }

        private bool ContainsName(ItemList<string> ary, string val)
        {
            // Linear scan comparing each entry with NameUtil.TF; its cost grows with the number of
            // columns collected.
            using (Cursor<string> enm = ary.u())
            {
                while (enm.MoveNext())
                {
                    string strObj = enm.Current;
                    if (NameUtil.TF(strObj, val))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
