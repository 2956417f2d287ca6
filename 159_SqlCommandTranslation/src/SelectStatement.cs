/*
 * Holds the parts of a SELECT statement and renders them as SQL text through WriteTo: the select
 * and from expressions, the WHERE, GROUP BY and ORDER BY expressions, a LIMIT clause and two
 * column lists. The accessors for WHERE, GROUP BY, ORDER BY, the fallback columns and the alias
 * counts create an empty object on first call, so WriteTo tests the fields directly. Before
 * writing, WriteTo renames any column whose E() value is already in use, keeping numeric counters
 * in the render context's M() map so that each generated alias is not already a key there.
 */
using System;
using System.Collections.Generic;
namespace SqlCommandTranslation {
    /// <summary>
    /// Select句を表すクラス。
    /// </summary>
    internal sealed class SelectStatement : SqlNode {
        /// <summary>
        /// 重複した行を１つに絞る場合はtrue、さもなければfalse。
        /// </summary>
        private bool isDistinct;
        /// <summary>
        /// 選択リスト。
        /// </summary>
        private List<Column> selectedColumns;
        /// <summary>
        /// 結合リスト。
        /// </summary>
        private List<Column> fallbackColumns;
        /// <summary>
        /// 結合リスト内のコレクションフィールドだったら、展開するかどうかのマップ。
        /// </summary>
        private Dictionary<Column, bool> aliasCounts;
        /// <summary>
        /// LIMIT句。
        /// </summary>
        private LimitClause limit;
        /// <summary>
        /// WHERE句。
        /// </summary>
        private Expression whereClause;
        /// <summary>
        /// GROUP BY句。
        /// </summary>
        private Expression groupByClause;
        /// <summary>
        /// ORDER BY句。
        /// </summary>
        private Expression orderByClause;

        /// <summary>
        /// Skip句。
        /// </summary>
        private bool descending;

        /// <summary>
        /// 重複した行を１つに絞る場合はtrue、さもなければfalse。
        /// </summary>
        /// <value>重複した行を１つに絞る場合はtrue、さもなければfalse。</value>
        internal bool IsDistinct() {
            bool result;
            result = this.isDistinct;
            return result;
        }

        /// <summary>
        /// 重複した行を１つに絞る場合はtrue、さもなければfalse。
        /// </summary>
        /// <value>重複した行を１つに絞る場合はtrue、さもなければfalse。</value>
        internal void IsDistinct(bool value) {
            isDistinct = value;
        }

        /// <summary>
        /// 選択リスト。
        /// </summary>
        /// <value>選択リスト。</value>
        internal List<Column> SelectedColumns() {
            List<Column> result;
            result = this.selectedColumns;
            return result;
        }

        /// <summary>
        /// 選択リスト。
        /// </summary>
        /// <value>選択リスト。</value>
        internal void SelectedColumns(List<Column> value) {
            // Stores a reference to the caller's list, so later changes to that list show up in
            // the next WriteTo.
            selectedColumns = value;
        }

        /// <summary>
        /// 結合リスト。
        /// </summary>
        /// <value>結合リスト。</value>
        internal List<Column> FallbackColumns() {
            List<Column> result;
            // Created on first call. WriteTo reads the field instead, so the fallback columns are
            // only considered after this getter has run.
            if (null == fallbackColumns) {
                fallbackColumns = new List<Column>();
            }
            result = fallbackColumns;
            return result;
        }

        /// <summary>
        /// 結合リスト内のコレクションフィールドだったら、展開するかどうかのマップ。
        /// </summary>
        /// <value>結合リスト内のコレクションフィールドだったら、展開するかどうかのマップ。</value>
        internal Dictionary<Column, bool> AliasCounts() {
            Dictionary<Column, bool> result;
            // Created on first call; WriteTo skips collecting names from this map while it is null
            // or empty.
            if (null == aliasCounts) {
                aliasCounts = new Dictionary<Column, bool>();
            }
            result = aliasCounts;
            return result;
        }

        /// <summary>
        /// LIMIT句。
        /// </summary>
        /// <value>LIMIT句。</value>
        internal LimitClause Limit() {
            LimitClause result;
            result = this.limit;
            return result;
        }

        /// <summary>
        /// LIMIT句。
        /// </summary>
        /// <value>LIMIT句。</value>
        internal void Limit(LimitClause value) {
            limit = value;
        }

        /// <summary>
        /// 単一テーブル
        /// </summary>
        internal Expression Select() {
            Expression result;
            // Returns the expression made at construction; no code in this class reassigns the
            // field.
            result = selectClause;
            return result;
        }

        /// <summary>
        /// 結合テーブル
        /// </summary>
        internal Expression From() {
            Expression result;
            result = this.fromClause;
            return result;
        }

        /// <summary>
        /// WHERE句。
        /// </summary>
        /// <value>WHERE句。</value>
        internal Expression Where() {
            Expression result;
            // Created on first call, so calling this only to test for emptiness leaves an empty
            // Expression behind; WriteTo avoids that by checking the field first.
            if (null == whereClause) {
                whereClause = new Expression();
            }
            result = whereClause;
            return result;
        }

        /// <summary>
        /// GROUP BY句。
        /// </summary>
        /// <value>GROUP BY句。</value>
        internal Expression GroupBy() {
            Expression result;
            if (null == groupByClause) {
                groupByClause = new Expression();
            }
            result = groupByClause;
            return result;
        }

        /// <summary>
        /// ORDER BY句。
        /// </summary>
        /// <value>ORDER BY句。</value>
        public Expression OrderBy() {
            Expression result;
            if (null == orderByClause) {
                orderByClause = new Expression();
            }
            result = orderByClause;
            return result;
        }

        /// <summary>
        /// Skip句。
        /// </summary>
        internal bool Descending() {
            // This value is only stored and returned here; WriteTo does not read it.
            bool result;
            result = descending;
            return result;
        }

        /// <summary>
        /// Skip句。
        /// </summary>
        internal void Descending(bool value) {
            descending = value;
        }

        /// <summary>
        /// SELECT文を書き込みます。
        /// </summary>
        public void WriteTo(IndentedWriter writer, RenderContext context) {
            bool c;
            // Collects names from the alias-count keys and from columns already processed; it
            // stays null until the first name is added, and the null checks below rely on that.
            HashSet<string> usedNames = null;
            

            if (null != aliasCounts && (0 < aliasCounts.Count)) {
                // LINQ化基底テーブルの判定処理
                foreach (Column column in aliasCounts.Keys) {
                    // A Table key contributes the s() of every column its l() returns; any other
                    // Column contributes its own s().
                    Table  cast = column as Table;
                    if (null != cast) {
                        // SELECT列にLINQ化基底テーブルの値が入っていたら記憶。
                        foreach (Column columnInner in cast.l()) {
                            if (null == usedNames) {
                                usedNames = new HashSet<string>();
                            }
                            usedNames.Add(columnInner.s());
                        }
                    }
                    else {
                        if (null == usedNames) {
                            usedNames = new HashSet<string>();
                        }
                        usedNames.Add(column.s());
                    }
                }
            }

            // FROM句で結合に用いるリストは、射影列があったらそちらを使う。
            List<Column> from = SelectedColumns() ?? fallbackColumns;
            // The fallback columns are read through the field, so an unset fallback list is
            // skipped rather than created.
            if (null != from) {
                foreach (Column column in from) {
                    // 展開した基底テーブルの列名がすでにSELECT列に使われてたら落とす必要があるので、判定してリネームする。

                    if ((null != usedNames) && usedNames.Contains(column.E())) {
                        // 重複している場合は、未使用の連番を付けた名前にリネームする。
                        int suffix = context.M()[column.E()];
                        // Counting starts from the suffix that M() stores for E(). With M()["Id"]
                        // = 0 and "Id1" already a key, the loop tries Id1, takes Id2, stores 2
                        // under "Id" and registers "Id2" with 0, so the next clash on "Id" starts
                        // at Id3.
                        string alias;
                        do {
                            suffix++;
                            alias = column.E() + suffix.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            c = context.M().ContainsKey(alias);
                        } while (c);
                        // Writing the last suffix back lets the next clash on the same name skip
                        // the numbers already tried.
                        context.M()[column.E()] = suffix;
                        column.O(alias);
                        context.M()[alias] = 0;
                    }

                    if (null == usedNames) {
                        usedNames = new HashSet<string>();
                    }
                    // Every column's s() is added, whether renamed or not, so later columns are
                    // checked against it too.
                    usedNames.Add(column.s());
                }
            }

            // On a new IndentedWriter the level moves from -1 to 0, so this SELECT's lines carry
            // no tabs; a SELECT written inside it raises the level to 1 and gets one tab per line.
            writer.IndentLevel(writer.IndentLevel() + 1);
            writer.Write("SELECT ");
            if (IsDistinct()) {
                writer.Write("DISTINCT ");
            }
            // A missing select expression, or one whose y() is true, renders as "*".
            if (((null == selectClause) || selectClause.y())) {
                writer.Write("*");
            } else {
                Select().WriteTo(writer, context);
            }

            // Ending the line here makes the writer indent the FROM line at the current level.
            writer.WriteLine();
            writer.Write("FROM ");

            #region FROM句

            From().WriteTo(writer, context);
            #endregion FROM句

            // The null test comes first so that Where() is not called, and no empty Expression is
            // created, when no WHERE was set.
            c = ((null == whereClause) || Where().y());
            if (!c) {
                writer.WriteLine();
                writer.Write("WHERE ");
                Where().WriteTo(writer, context);
            }

            // Uses the same check as WHERE: GROUP BY is emitted only for a set expression whose
            // y() is false.
            c = ((null == groupByClause) || GroupBy().y());
            if (!c) {
                writer.WriteLine();
                writer.Write("GROUP BY ");
                GroupBy().WriteTo(writer, context);
            }

            // ORDER BY is written whenever the ordering is not empty.
            c = ((null == orderByClause) || OrderBy().y());
            if (!c) {
                writer.WriteLine();
                writer.Write("ORDER BY ");
                OrderBy().WriteTo(writer, context);
            }

            // LIMIT句
            c = (null == Limit());
            // No WriteLine comes before LIMIT, because LimitClause writes its own leading space;
            // LIMIT therefore ends the previous line, as in "ORDER BY x LIMIT 10".
            if (!c) {
                Limit().WriteTo(writer, context);
            }

            // Restores the level raised before SELECT, so the output that follows returns to the
            // caller's indentation.
            writer.IndentLevel(writer.IndentLevel() - 1);
        }
        /// <summary>
        /// SELECT部を保持する式リスト。
        /// </summary>
        private Expression selectClause = new Expression();

        /// <summary>
        /// FROM部を保持する式リスト。
        /// </summary>
        private Expression fromClause = new Expression();

    }
}
