using System;
using System.Runtime.InteropServices;

namespace QueryEngine
{
    /// <summary>
    /// The base for one system table. Slots below ColumnOffset hold the fixed columns built by the
    /// subclass, and the configurable ColumnSpecs fill the slots from ColumnOffset upward.
    /// </summary>
    internal abstract class SystemTableBase
    {
        internal sealed class LikeClause
        {
            public string Pattern;

            public string Escape;
        }

        //===============================================================================
        //*	Public Methods
        //===============================================================================

        public abstract TypedList<ColumnSpec2> BuildRows(BaseProvider p0, ColumnSource p1, DataValueCollection p2);

        //===============================================================================
        //*	Protected Internal Methods
        //===============================================================================

        protected internal SystemTableBase(string b)
        {
            this.TableName = b;
            // A subclass starts with default options until SetOptions replaces them.
            this.Options = new MetadataOptions();
        }

        public virtual ColumnMetadata[] GetColumns()
        {
            ColumnMetadata[] b = this.Columns;
            return b;
        }

        public void SetOptions(MetadataOptions b)
        {
            this.Options = b;
        }

        /// <summary>
        /// Subclasses must first size Columns as ColumnOffset plus ColumnSpecs.Length and fill the
        /// fixed slots. Example: with offset 6 and 2 specs, specs go into slots 6 and 7.
        /// </summary>
        public virtual void InitializeColumns()
        {
            int b = this.ColumnOffset;
            for (int i = 0; i < this.ColumnSpecs.Length; i++)
            {
                this.Columns[b + i] = this.ColumnSpecs[i].CreateColumn(b + i, this.TableName);
            }
            // The lookup is built last so it covers both the fixed and the configured columns.
            this.Lookup = BuildLookup(this.Columns);
        }

        /// <summary>
        /// Each configured entry must have the form "name=value", split at the first '='. An entry
        /// without '=' throws. A null setting gives an empty array.
        /// </summary>
        protected internal ColumnDefinition[] ParseColumnSpecs(SettingKey b)
        {
            string[] c = FeatureSwitches.Current2.X(b);
            if (c is null is false)
            {
                ColumnDefinition[] h = new ColumnDefinition[c.Length];
                for (int i = 0; i < c.Length; i++)
                {
                    string j = c[i];
                    int i2 = j.IndexOf('=');
                    if (i2 > -1)
                    {
                        string k = StringUtil2.C(j, 0, i2).Trim();
                        string l = StringUtil2.S(j, i2 + 1).Trim();
                        (h[i] = new ColumnDefinition(k, l)).AttachContext(this.Options);
                    }
                    else
                    {
                        throw new SinkException("ParseReference", ErrorFactory.R("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
                    }
                }
                return h;
            }
            ColumnDefinition[] m = new ColumnDefinition[0];
            return m;
        }

        /// <summary>
        /// Without a row source, each configured column holds its literal label. With a source, it
        /// holds the value found under that label.
        /// </summary>
        protected internal void FillValues(CellBatch b, global::IValueSource c)
        {
            if ((this.ColumnSpecs is null is false))
            {
                int i = this.ColumnOffset;
                for (int j = 0; j < this.ColumnSpecs.Length; j++)
                {
                    ColumnDefinition k = this.ColumnSpecs[j];
                    if ((c is null is false))
                    {
                        b.p(i + j, c.xc(k.Label));
                    }
                    else
                    {
                        b.p(i + j, k.Label);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a column of type code 16 with the given size, tagged with the IsPseudoColumn=true
        /// property pair.
        /// </summary>
        protected internal ColumnMetadata CreatePseudoColumn(int b, string c, int d)
        {
            TypedList<string> e = new TypedList<string>(2);
            e.Add("IsPseudoColumn");
            e.Add("true");
            // Every factory below upper-cases the catalog, schema, table and column names the same
            // way when UpperCaseIdentifiers is set.
            ColumnMetadata i = new ExtendedDescriptor(b, this.Options.UpperCaseIdentifiers ? StringUtil.cI("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.cI("Gmail") : "Gmail", this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, 16, 0, d, d, 0, false, false, false, true, true, false, false, null, null, e);
            return i;
        }

        protected internal ColumnMetadata CreateSizedColumn(int b, string c, int d)
        {
            ColumnMetadata e = new ExtendedDescriptor(b, this.Options.UpperCaseIdentifiers ? StringUtil.cI("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.cI("Gmail") : "Gmail", this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, 16, 0, d, d, 0, false, false, false, true, true, false, false, null, null, null);
            return e;
        }

        /// <summary>
        /// Type code 11: length 4 and precision 10.
        /// </summary>
        protected internal ColumnMetadata CreateIntegerColumn(int b, string c)
        {
            ColumnMetadata d = new ExtendedDescriptor(b, this.Options.UpperCaseIdentifiers ? StringUtil.cI("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.cI("Gmail") : "Gmail", this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, 11, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
            return d;
        }

        /// <summary>
        /// Type code 10: length 2 and precision 5.
        /// </summary>
        protected internal ColumnMetadata CreateSmallIntColumn(int b, string c)
        {
            ColumnMetadata d = new ExtendedDescriptor(b, this.Options.UpperCaseIdentifiers ? StringUtil.cI("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.cI("Gmail") : "Gmail", this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, 10, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
            return d;
        }

        /// <summary>
        /// Type code 12: length 8 and precision 19.
        /// </summary>
        protected internal ColumnMetadata CreateBigIntColumn(int b, string c)
        {
            ColumnMetadata d = new ExtendedDescriptor(b, this.Options.UpperCaseIdentifiers ? StringUtil.cI("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.cI("Gmail") : "Gmail", this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, 12, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);
            return d;
        }

        protected internal ColumnMetadata CreateDefaultColumn(int b, string c)
        {
            ColumnMetadata d = CreateColumn(b, c, false);
            return d;
        }

        /// <summary>
        /// Type code 3 with length 1. Passing true adds the pseudo-column property pair.
        /// </summary>
        protected internal ColumnMetadata CreateColumn(int b, string c, bool d)
        {
            TypedList<string> e = null;
            if ((d is true))
            {
                e = new TypedList<string>();
                e.Add("IsPseudoColumn");
                e.Add("true");
            }
            ColumnMetadata h = new ExtendedDescriptor(b, this.Options.UpperCaseIdentifiers ? StringUtil.cI("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.cI("Gmail") : "Gmail", this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, 3, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, e);
            return h;
        }

        /// <summary>
        /// Type code 6: length 8, precision 0 and scale 7.
        /// </summary>
        protected internal ColumnMetadata CreateFloatColumn(int b, string c)
        {
            ColumnMetadata d = new ExtendedDescriptor(b, this.Options.UpperCaseIdentifiers ? StringUtil.cI("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.cI("Gmail") : "Gmail", this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, this.Options.UpperCaseIdentifiers ? StringUtil.cI(c) : c, 6, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
            return d;
        }

        protected internal HeaderCollection BuildLookup(ColumnMetadata[] b)
        {
            HeaderCollection c = new HeaderCollection();
            for (int i = 0; i < b.Length; i++)
            {
                // Keys are lower-cased display names mapped to their ordinal. If two columns share
                // a name, the one added last decides.
                c.C(b[i].GetDisplayName().ToLower(), (object)i);
            }
            HeaderCollection d;
            return d = c;
        }

        /// <summary>
        /// Resolves a LIKE filter first. If there is none, it falls back to an exact-value filter
        /// stored in Escape. Escape stays null when the pattern contains no special characters.
        /// </summary>
        protected internal SystemTableBase.LikeClause ResolveLikeClause(ColumnSource b, string c, DataValueCollection d)
        {
            SystemTableBase.LikeClause e = new SystemTableBase.LikeClause();
            e.Pattern = ResolveLikeName(b, c, d, true);
            if ((e.Pattern is null is true))
            {
                e.Escape = ResolveName(b, c, d);
            }
            else
            {
                TextBuilder i = new TextBuilder();
                e.Escape = StringUtil.HA(StringUtil.Fg(e.Pattern, SystemTableBase.likeSpecialChars, '\\'), i) ? null : i.ToString();
            }
            return e;
        }

        protected internal string ResolveName(ColumnSource b, string c, DataValueCollection d)
        {
            string e = ResolveLikeName(b, c, d, false);
            return e;
        }

        /// <summary>
        /// The name may match either a column's name or its alias. Both forms are then tried as
        /// filter targets, the first match first.
        /// </summary>
        protected internal string ResolveLikeName(ColumnSource b, string c, DataValueCollection d, bool e)
        {
            string i = c;
            string j = c;
            using (ItemSequence<ColumnBase> l = b.bF().n())
            {
                ColumnBase k;
                while (l.MoveNext())
                {
                    k = l.Current;
                    if ((StringUtil2.k(c, k.n()) || StringUtil2.k(c, k.h())) is true)
                    {
                        i = k.h();
                        j = k.n();
                        break;
                    }
                }
            }
            string n = ResolveParameter(b, i, d, e);
            string p;
            // The second form is tried only when the first gave nothing and the two spellings
            // differ.
            if ((n is null is true) && (StringUtil2.k(i, j) is false))
            {
                p = ResolveParameter(b, j, d, e);
            }
            else
            {
                p = n;
            }
            return p;
        }

        /// <summary>
        /// Returns one string per matching filter expression, or null when there are none. A
        /// parameter missing from the collection throws a 400 error.
        /// </summary>
        protected internal string[] ResolveParameterValues(ColumnSource b, string c, DataValueCollection d)
        {
            ExpressionBase[] e = ColumnBinder.E(b.bx(), c);
            if ((e is null is false && e.Length > 0) is true)
            {
                string[] i = new string[e.Length];
                for (int j = 0; j < e.Length; j++)
                {
                    if (ColumnRefHelper.J(e[j]) is true)
                    {
                        DataValue k = ColumnBinder.i(d, ((ColumnRef)e[j]).X());
                        if (k is null is true)
                        {
                            var mess = ErrorFactory.R("Parameter {0} was not found in the parameter collection.", new object[] { ((ColumnRef)e[j]).X() });
                            ErrorFactory3 ex = ErrorFactory3.g(400, mess);
                            throw ex;
                        }
                        i[j] = k.ToText();
                    }
                    else
                    {
                        ColumnMeta l = e[j].be();
                        // The null assigned here is overwritten by the next line in every case.
                        if ((l.n() == ValueKind.Null) is true)
                        {
                            i[j] = null;
                        }
                        i[j] = l.i(null);
                    }
                }
                return i;
            }
            return null;
        }

        /// <summary>
        /// Returns true when the caller should rethrow. SchemaLoadException is always rethrown,
        /// other errors only when ReportMetadataExceptions is set, and everything else is logged
        /// and swallowed.
        /// </summary>
        protected internal bool ShouldSwallow(BaseProvider b, System.Exception c)
        {
            bool e;
            if (c is SchemaLoadException is true)
            {
                e = true;
            }
            else
            {
                DataConnection d = (DataConnection)((MetadataQueryProvider)b).GetContext();
                if ((d.Vz("ReportMetadataExceptions", false)) is true)
                {
                    e = true;
                }
                else
                {
                    d.Tl(ExceptionFormatter.R(c), 1, "SQL ", "Transc");
                    e = false;
                }
            }
            return e;
        }

        /// <summary>
        /// Maps the internal type codes to the SQL type codes reported in metadata. Any code not
        /// listed maps to 12.
        /// </summary>
        protected internal int MapSqlType(int b)
        {
            int c;
            switch (b)
            {
                case -99:
                    c = 12;
                    break;
                case 1:
                    c = -3;
                    break;
                case 2:
                    c = -6;
                    break;
                case 3:
                    c = -7;
                    break;
                case 5:
                    c = 91;
                    break;
                case 6:
                    c = 93;
                    break;
                case 7:
                    c = 3;
                    break;
                case 8:
                    c = 8;
                    break;
                case 9:
                    c = -11;
                    break;
                case 10:
                    c = 5;
                    break;
                case 11:
                    c = 4;
                    break;
                case 12:
                    c = -5;
                    break;
                case 13:
                    c = 12;
                    break;
                case 15:
                    c = 7;
                    break;
                case 16:
                    c = 12;
                    break;
                case 17:
                    c = 92;
                    break;
                case 21:
                    c = 2;
                    break;
                default:
                    c = 12;
                    break;
            }
            return c;
        }

        //===============================================================================
        //*	Public Fields
        //===============================================================================

        public readonly string TableName;

        //===============================================================================
        //*	Protected Internal Fields
        //===============================================================================

        protected internal ColumnMetadata[] Columns;

        protected internal int ColumnOffset;

        protected internal ColumnDefinition[] ColumnSpecs;

        protected internal HeaderCollection Lookup;

        protected internal MetadataOptions Options;

        //===============================================================================
        //*	Private Fields
        //===============================================================================

        private static char[] likeSpecialChars = new char[6] { '%', '_', '^', '[', ']', '\\' };

        /// <summary>
        /// Returns the filter's literal text, or the bound parameter's text. It gives null when
        /// there is no filter or the literal is NULL.
        /// </summary>
        private string ResolveParameter(ColumnSource b, string c, DataValueCollection d, bool e)
        {
            ExpressionBase i = ColumnBinder.R(b.bx(), c, e);
            string l;
            if ((i is null is true))
            {
                l = null;
            }
            else
            {
                if (ColumnRefHelper.J(i) is true)
                {
                    DataValue j = ColumnBinder.i(d, ((ColumnRef)i).X());
                    if ((j is null is true))
                    {
                        var mess = ErrorFactory.R("Parameter {0} was not found in the parameter collection.", new object[] { ((ColumnRef)i).X() });
                        ErrorFactory3 ex = ErrorFactory3.g(400, mess);
                        throw ex;
                    }
                    l = j.ToText();
                }
                else
                {
                    ColumnMeta k = i.be();
                    if ((k.n() == ValueKind.Null) is true)
                    {
                        l = null;
                    }
                    else
                    {
                        l = k.i(null);
                    }
                }
            }
            return l;
        }
    }
}
