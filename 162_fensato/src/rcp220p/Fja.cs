/*
 * Rewrites a parsed query before it is sent, visiting criteria, columns and tables through the Ry
 * base. Comparison values and assigned column values are turned into the literal form that the
 * target column needs. Each check looks up column metadata through connection.lj, using the schema
 * and table of auu.qF(). Columns lose their table qualifier and are renamed through columnAliases,
 * constant columns become a uuid function, and OR criteria return null instead of being rewritten.
 * Table references lose their first name part and two fixed catalog names. Two connection
 * settings, read once in the constructor, decide how collection values and constant columns are
 * handled.
 */
using rcp220p;

namespace rcp220p {
    internal sealed class Fja : Ry {
        private readonly gO connection;
        private readonly FNN columnAliases;
        private bool useFromJson;
        private bool allowConstantColumns;
        public Fja(gO connection, FNN aliases) {
            this.connection = connection;
            columnAliases = aliases;
            try {
                // FhQ.f defaults to true and also stays true if reading it throws; it selects
                // fromJson wrapping for collection values.
                useFromJson = Pg.OY(this.connection.MS(FhQ.f), true);
            } catch (System.Exception) {
                useFromJson = true;
            }
            try {
                // Constant columns are refused only when enhanced SQL is off and passthrough is
                // on; for example, FhQ.q false with FhQ.I true gives false. Any read error allows
                // them.
                bool supportEnhancedSql = Pg.OY(this.connection.MS(FhQ.q), true);
                bool queryPassthrough = Pg.OY(this.connection.MS(FhQ.I), false);
                this.allowConstantColumns = supportEnhancedSql || !queryPassthrough;
            } catch (System.Exception) {
                this.allowConstantColumns = true;
            }
        }
        /// <summary>
        /// Only comparisons with a column on the left are changed. The first matching column kind
        /// wins, checked in order text, timestamp, derived. A single literal, or each literal in a
        /// Wed list, is converted in place, so the same node is returned. Non-literal values and
        /// any other kind fall through to base.Ml.
        /// </summary>
        protected override Wmc Ml(Wmc a) {
            if (a is WmL) {
                WmL comparison = (WmL)a;
                if (comparison.IS() is WmN) {
                    // IsTextColumn and IsDerivedColumn let metadata errors from lj propagate,
                    // while the timestamp check treats them as no match.
                    if (this.IsTextColumn(auu.qF().c(), auu.qF().W(), (WmN)comparison.IS())) {
                        Wmj value = comparison.IV();
                        if (value is WcN) {
                            ToStringLiteral((WcN)comparison.IV());
                            return a;
                        }
                        if (value is Wed) {
                            foreach (Wmj item in ((Wed)value).s()) {
                                if (item is WcN) {
                                    ToStringLiteral((WcN)item);
                                }
                            }
                            return a;
                        }
                    } else if (IsTimestampColumn(auu.qF().c(), auu.qF().W(), (WmN)comparison.IS())) {
                        if (comparison.IV() is WcN) {
                            ToDateTimeLiteral((WcN)comparison.IV());
                            return a;
                        }
                        if (comparison.IV() is Wed) {
                            foreach (Wmj item in ((Wed)comparison.IV()).s()) {
                                if (item is WcN) {
                                    ToDateTimeLiteral((WcN)item);
                                }
                            }
                            return a;
                        }
                    } else if (IsDerivedColumn(auu.qF().c(), auu.qF().W(), (WmN)comparison.IS())) {
                        if (comparison.IV() is WcN) {
                            ToDerivedLiteral((WcN)comparison.IV());
                            return a;
                        }
                        if (comparison.IV() is Wed) {
                            foreach (Wmj item in ((Wed)comparison.IV()).s()) {
                                if (item is WcN) {
                                    ToDerivedLiteral((WcN)item);
                                }
                            }
                            return a;
                        }
                    }
                }
            } else if (a is WmS) {
                WmS logical = (WmS)a;
                // OR criteria yield null here rather than a rewritten node; AND and every other
                // node go to base.Ml.
                if (logical.m() == WeL.Or) {
                    return null;
                }
            }
            return base.Ml(a);
        }
        /// <summary>
        /// Applies to a WeP with an assigned value (IE). The first matching kind decides the
        /// rewrite, checked in order text, collection, expression, string-requiring, derived, date,
        /// time. This order matters, because a column that passes an earlier check is never tested
        /// by a later one.
        /// </summary>
        protected override WmN Ml(WmN a) {
            if (a is WeP) {
                if (a.IE() != null) {
                    if (this.IsTextColumn(auu.qF().c(), auu.qF().W(), a)) {
                        if (a.IE() is WcN) {
                            WcN literal = (WcN)a.IE();
                            ToStringLiteral(literal);
                        }
                    } else if (IsCollectionColumn(auu.qF().c(), auu.qF().W(), a)) {
                        if (a.IE() is WcN) {
                            // With FhQ.f on, the collection literal is wrapped as
                            // fromJson(literal) in a new column node; otherwise it is sent as a
                            // plain string.
                            if (useFromJson) {
                                a = WrapInFromJson(a);
                            } else {
                                ToStringLiteral((WcN)a.IE());
                            }
                        }
                    } else if (this.IsExpressionColumn(auu.qF().c(), auu.qF().W(), a)) {
                        if (a.IE() is WcN) {
                            // The literal's text is parsed by WiS.XB into an expression that
                            // becomes the new value. Returning at once skips the qualifier and
                            // alias handling below.
                            string text = a.u().e("");
                            WcW reader = new WcW(text);
                            Wmj expression = WiS.XB(reader, new WKi((mO)null));
                            a = new WeP(a.v(), expression);
                            return a;
                        }
                    } else if (RequiresStringLiteral(auu.qF().c(), auu.qF().W(), a)) {
                        if (a.IE() is WcN) {
                            WcN literal = (WcN)a.IE();
                            // Literals that are already of String kind are left as they are.
                            if (literal.IM().G() != Wcg.String) {
                                ToStringLiteral(literal);
                            }
                        }
                    } else if (IsDerivedColumn(auu.qF().c(), auu.qF().W(), a)) {
                        if (a.IE() is WcN) {
                            WcN literal = (WcN)a.IE();
                            if (literal.IM().G() != Wcg.String) {
                                ToDerivedLiteral(literal);
                            }
                        }
                    } else if (IsDateColumn(auu.qF().c(), auu.qF().W(), a)) {
                        if (a.IE() is WcN) {
                            WcN literal = (WcN)a.IE();
                            Wcj value = literal.IM();
                            // Only values whose N() is a ym are reformatted; any other value
                            // passes through unchanged.
                            if (value.N() is ym) {
                                ToDateLiteral(literal);
                            }
                        }
                    } else if (IsTimeColumn(auu.qF().c(), auu.qF().W(), a)) {
                        if (a.IE() is WcN) {
                            WcN literal = (WcN)a.IE();
                            Wcj value = literal.IM();
                            if (value.N() is ym) {
                                ToTimeLiteral(literal);
                            }
                        }
                    }
                }
                // Drops the table qualifier by rebuilding the column from its name, plus k() when
                // Ip() is set.
                if (a.IX() != null) {
                    WeP column = (WeP)a;
                    a = column.Ip() ? new WeP(column.v(), column.k()) : new WeP(column.v());
                }
                // Renames the column through columnAliases, and the first alias wins. For example,
                // name a with aliases b and c becomes b. An empty alias list keeps the original
                // name, and k() is carried over when Ip() is set.
                if (columnAliases != null && columnAliases.N().o(a.v())) {
                    string name = a.v();
                    object[] aliases = columnAliases.J(name);
                    string mappedName = name;
                    if (aliases.Length > 0) {
                        mappedName = aliases[0].ToString();
                    }
                    a = a.Ip() ? new WeP(mappedName, a.k()) : new WeP(mappedName);
                }
            } else if (!(a is WKd)) {
                // A constant column becomes a zero-argument uuid function that keeps k(). When
                // constant columns are not allowed, the whole rewrite fails with an exception.
                if (a is Wmb) {
                    if (this.allowConstantColumns) {
                        a = new Wey("uuid", a.k(), new WmV<Wmj>());
                    } else {
                        throw new System.Exception("Constant columns are only supported when SupportEnahncedSql=true or QueryPassthrough=false");
                    }
                } else if (a is Wey) {
                    return base.Ml(a);
                }
            }
            return a;
        }
        /// <summary>
        /// Clears the first name part and drops the catalog when it is "Cassandra" or "EvdeFen",
        /// matched through Pg.Om. Other catalogs are kept.
        /// </summary>
        protected override WKX Ml(WKX a) {
            if (a != null) {
                string catalog = a.c();
                if (Pg.Om("Cassandra", catalog) || Pg.Om("EvdeFen", catalog)) {
                    catalog = null;
                }
                a = new WKX((string)null, catalog, a.W());
            }
            return a;
        }
        /// <summary>
        /// Each of these checks reloads metadata through lj and lets the first column whose x()
        /// matches through Pg.Om decide; when no column matches, the result is false. This check is
        /// true when the type name sn() equals Fjy.y(12) or Fjy.y(15).
        /// </summary>
        private bool IsTextColumn(string schema, string table, WmN column) {
            WaS[] columns = this.connection.lj(null, schema, table);
            string firstType = Fjy.y(12);
            string secondType = Fjy.y(15);
            foreach (WaS info in columns) {
                if (Pg.Om(info.x(), column.v())) {
                    return Pg.Om(firstType, info.sn()) || Pg.Om(secondType, info.sn());
                }
            }
            return false;
        }
        private bool IsTimestampColumn(string schema, string table, WmN column) {
            WaS[] columns = new WaS[0];
            try {
                // If loading the metadata throws, the column list stays empty and the result is
                // false.
                columns = this.connection.lj(null, schema, table);
            } catch (System.Exception) {
            }
            foreach (WaS info in columns) {
                if (Pg.Om(info.x(), column.v())) {
                    // A match counts as a timestamp only when its type code u() is 6.
                    return info.u() == 6;
                }
            }
            return false;
        }
        private bool RequiresStringLiteral(string schema, string table, WmN column) {
            string typeName = Fjy.y(14);
            WaS[] columns = this.connection.lj(null, schema, table);
            foreach (WaS info in columns) {
                if (Pg.Om(info.x(), column.v())) {
                    // Type codes 12, 11, 7, 8, 15, 2 and 10 always need a string literal. Any
                    // other code falls back to comparing the type name sn() with Fjy.y(14).
                    if (info.u() == 12 || info.u() == 11 || info.u() == 7 || info.u() == 8 || info.u() == 15 || info.u() == 2 || info.u() == 10) {
                        return true;
                    }
                    return Pg.Om(typeName, info.sn());
                }
            }
            return false;
        }
        private bool IsDateColumn(string schema, string table, WmN column) {
            WaS[] columns = new WaS[0];
            try {
                columns = this.connection.lj(null, schema, table);
            } catch (System.Exception) {
            }
            foreach (WaS info in columns) {
                if (Pg.Om(info.x(), column.v())) {
                    // A match counts as a date only when u() is 5; the time check below uses code
                    // 17 in the same way.
                    return info.u() == 5;
                }
            }
            return false;
        }
        private bool IsTimeColumn(string schema, string table, WmN column) {
            WaS[] columns = new WaS[0];
            try {
                columns = this.connection.lj(null, schema, table);
            } catch (System.Exception) {
            }
            foreach (WaS info in columns) {
                if (Pg.Om(info.x(), column.v())) {
                    return info.u() == 17;
                }
            }
            return false;
        }
        private bool IsExpressionColumn(string schema, string table, WmN column) {
            WaS[] columns = this.connection.lj(null, schema, table);
            string typeName = Fjy.y(5);
            foreach (WaS info in columns) {
                if (Pg.Om(info.x(), column.v())) {
                    // A column counts as an expression column when its type name sn() equals
                    // Fjy.y(5); such literals are parsed as expressions.
                    return Pg.Om(typeName, info.sn());
                }
            }
            return false;
        }
        private bool IsCollectionColumn(string schema, string table, WmN column) {
            WaS[] columns = this.connection.lj(null, schema, table);
            string firstType = Fjy.y(32);
            string secondType = Fjy.y(34);
            string thirdType = Fjy.y(33);
            string fourthType = Fjy.y(49);
            string fifthType = Fjy.y(48);
            foreach (WaS info in columns) {
                if (Pg.Om(info.x(), column.v())) {
                    // True when the type name sn() equals any of the five names from Fjy.y(32),
                    // Fjy.y(34), Fjy.y(33), Fjy.y(49) and Fjy.y(48).
                    return Pg.Om(firstType, info.sn()) || Pg.Om(fourthType, info.sn()) || Pg.Om(thirdType, info.sn()) || Pg.Om(secondType, info.sn()) || Pg.Om(fifthType, info.sn());
                }
            }
            return false;
        }
        private bool IsDerivedColumn(string schema, string table, WmN column) {
            WaS[] columns = this.connection.lj(null, schema, table);
            foreach (WaS info in columns) {
                if (Pg.Om(info.x(), column.v())) {
                    // A column counts as derived when it carries the FRe.W property; FNW uses the
                    // same marker to list columns for client filtering.
                    return info.pO(FRe.W) != null;
                }
            }
            return false;
        }
        private static void ToDateTimeLiteral(WcN a) {
            Wcj value = a.IM();
            // Retypes the literal in place as DateTime from its e(null) text; values already of
            // DateTime kind are left alone.
            if (value.G() != Wcg.DateTime) {
                Wcj converted = new Wcj(Wcg.DateTime, value.e(null));
                a.G(converted);
            }
        }
        private static void ToStringLiteral(WcN a) {
            Wcj value = a.IM();
            // Null literals stay null; any other value is replaced in place by a String holding
            // its e("") text. ToDerivedLiteral below does the same.
            if (value.G() != Wcg.Null) {
                Wcj converted = new Wcj(Wcg.String, value.e(""));
                a.G(converted);
            }
        }
        /// <summary>
        /// Returns a new WeP whose value is fromJson(literal), reusing the same literal node. A
        /// null literal returns the original column unchanged.
        /// </summary>
        private static WmN WrapInFromJson(WmN a) {
            WcN literal = (WcN)a.IE();
            Wcj value = literal.IM();
            WmN result = a;
            if (value.G() != Wcg.Null) {
                WmV<Wmj> arguments = new WmV<Wmj>();
                arguments.Add(literal);
                Wmj function = new Wey("fromJson", arguments);
                result = new WeP(a.v(), function);
            }
            return result;
        }
        private static void ToDerivedLiteral(WcN a) {
            Wcj value = a.IM();
            if (value.G() != Wcg.Null) {
                Wcj converted = new Wcj(Wcg.String, value.e(""));
                a.G(converted);
            }
        }
        private static void ToDateLiteral(WcN a) {
            Wcj value = a.IM();
            ym date = (ym)value.N();
            // Joins Q(), EG() and EE() with '-' and stores the text as a DateTime-kind literal,
            // not a Date kind.
            a.G(new Wcj(Wcg.DateTime, string.Concat(date.Q(), "-", date.EG(), "-", date.EE())));
        }
        private static void ToTimeLiteral(WcN a) {
            Wcj value = a.IM();
            ym time = (ym)value.N();
            // Joins ES(), ET() and ED() with ':' and stores the text as a DateTime-kind literal as
            // well.
            a.G(new Wcj(Wcg.DateTime, string.Concat(time.ES(), ":", time.ET(), ":", time.ED())));
        }
    }
}
