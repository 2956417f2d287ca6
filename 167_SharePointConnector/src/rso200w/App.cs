using System;
using Web;

namespace rso200w
{
    /// <summary>
    ///  Реализует класс запроса UPDATE.Задает способ представления данных и их структуру,
    ///  алгоритмы обработки
    /// </summary>
    public class App : ABM
    {
        /// <summary>
        /// Set only in the parenthesised column-list form, and only when a SELECT follows.
        /// </summary>
        private ArF selectQuery;
        private ABy<ABj> columns;
        private AMd whereCondition;
        private Ary assignments;
        /// <summary>
        /// Starts as an empty list, so X() and Vy see a list even when there is no FROM clause.
        /// </summary>
        private ABy<Apq> sourceTables = new ABy<Apq>();

        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="node">Узел дерева запроса</param>
        public App(UB node)
            : base(node)
        {
        }

        /// <summary>
        ///  Chank with assignments.
        /// </summary>
        /// <returns> chank с выражениями присваивания. </returns>
        public Ary v()
        {
            Ary result = this.assignments;
            return result;
        }

        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="parser">Синтаксический анализатор</param>
        /// <param name="node">Узел дерева запроса </param>
        public App(ApM parser, UB node)
            : base(node)
        {
            // The table name is parsed right after the first J() call; SET is then optional.
            parser.J(); this.ParseTable(parser);
            ApB token = parser.X();
            // When the next token is SET it is passed over, and the token after it decides which
            // form is parsed.
            if (token.O("SET"))
            {
                parser.J();
                token = parser.X();
            }

            // Parenthesised form: a column list, an optional "=", then optionally a SELECT. No
            // WHERE is parsed on this path, and assignments stays null.
            if (token.O("("))
            {
                parser.J(); this.columns = AeM.m(parser, (ABM)this);
                parser.r(ApB.A.g);
                if (parser.X().O("="))
                {
                    parser.J();
                }

                if (AeM.J(parser))
                {
                    this.selectQuery = AeM.w(parser, node);
                    // Counts must match pairwise. For example, (a, b) against SELECT x, y passes,
                    // but three columns against two selected ones fail.
                    if (this.selectQuery.cu().w() != this.columns.w())
                    {
                        throw parser.O(ANL.G("SQL column count does not match.", new object[0]));
                    }

                    // A '*' on either side is rejected, because a star cannot be paired with one
                    // target column.
                    for (int index = 0; index < this.columns.w(); index++)
                    {
                        if (this.columns.Y(index).e().Equals("*") || this.selectQuery.cu().Y(index).e().Equals("*"))
                        {
                            throw ANL.J("QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
                        }
                    }
                }
            }
            else
            {
                // Plain form: an assignment list, an optional FROM, then WHERE.
                this.ParseColumns(parser); this.assignments = AeM.X(parser, (ABM)this); token = parser.X();
                if (token.O("FROM"))
                {
                    // FROM is parsed into a throwaway Arz, and only its table list is kept.
                    parser.J(); Arz fromQuery = new Arz((UB)null); AeM.AU(node, fromQuery, parser); this.sourceTables = fromQuery.e();
                }

                this.whereCondition = AeM.a(parser, (ABM)this); AeM.r((ABM)this, parser);
            }
        }

        /// <summary>
        ///  Method that accepts a visitor.
        /// </summary>
        /// <param name="visitor">Visitor object.</param>
        public override void Vc(AGL visitor)
        {
            visitor.Vl((ABM)this);
            // Visit order is the query, its target table, each column, then the WHERE condition.
            // ApF collects the target table only because it is passed here.
            visitor.Vl(this.bpl);
            ABO<ABj> enumerator = this.columns.O();
            try
            {
                while (enumerator.MoveNext())
                {
                    visitor.Vl(enumerator.Current);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }

            visitor.Vl(this.whereCondition);
        }

        /// <summary>
        ///  Used to obtain the list of columns used in the query.
        /// </summary>
        /// <returns>A list of columns, or &lt;tt&gt;null&lt;/tt&gt; if the parkind of
        ///  the query is not the part of the SELECT query (columns are unknown).</returns>
        public override ABy<ABj> cu()
        {
            ABy<ABj> result;
            // columns is null only when no parsing path assigned it, for example in a copy of a
            // node-less instance.
            if (this.columns != null)
            {
                result = this.columns;
            }
            else
            {
                result = base.cu();
            }

            return result;
        }

        /// <summary>
        /// Replaces the column list outright; the old list is not merged.
        /// </summary>
        public override void Vo(ABy<ABj> columns)
        {
            this.columns = columns;
        }

        /// <summary>
        ///  Returns the whole WHERE CHUNK of the query.
        /// </summary>
        public override AMd ch()
        {
            AMd result = this.whereCondition;
            return result;
        }

        /// <summary>
        ///  Used by the implementation of the SQLEngine for optimization
        ///  purposes. The condition provided as a parameter will be &lt;i&gt;replaced&lt;/i&gt;
        ///  (not appended) with the old one. The old condition is lost.
        /// </summary>
        /// <param name="condition">The resulting condition.</param>
        public override void Vu(AMd condition)
        {
            this.whereCondition = condition;
        }

        /// <summary>
        ///  Overrides the WHERE CHUNK of the query to add the specified condition.
        ///  The old condition is merged with the new one using the operator AND.
        /// </summary>
        /// <param name="condition">Condition to add.</param>
        public override void Vh(AMd condition)
        {
            if (this.whereCondition == null)
            {
                this.whereCondition = condition;
            }
            else
            {
                this.whereCondition = new AMA(this.whereCondition, (ArA)1, condition);
            }
        }

        /// <summary>
        ///  If this query is an UPDATE-SELECT query, returns its select part.
        /// </summary>
        /// <returns>ArF or null.</returns>
        public ArF d()
        {
            ArF result = this.selectQuery;
            return result;
        }

        /// <summary>
        ///  Returns the list of tables taken from the FROM chank.
        /// </summary>
        public ABy<Apq> X()
        {
            ABy<Apq> result = this.sourceTables;
            return result;
        }

        /// <summary>
        ///  Makes a copy of this object.
        /// </summary>
        /// <returns>A copy of this object.</returns>
        public override object cl()
        {
            // Built without a tree node; all state comes from Vy.
            App copy = new App((UB)null);
            copy.Vy(this);
            object result = copy;
            return result;
        }

        /// <summary>
        ///  Copies the state of the given query into this object.
        /// </summary>
        /// <param name="source">The query to copy from.</param>
        protected override void Vy(ABM source)
        {
            base.Vy(source);
            App other = (App)source;
            // Each part is cloned, so changes to the copy do not reach this query.
            this.selectQuery = other.selectQuery == null ? null : (ArF)other.selectQuery.cl();
            this.columns = other.columns == null ? null : (ABy<ABj>)other.columns.cl();
            this.whereCondition = other.whereCondition == null ? null : (AMd)other.whereCondition.cl();
            // No null check is done here because sourceTables starts as an empty list.
            this.sourceTables = (ABy<Apq>)other.sourceTables.cl();
            this.assignments = other.assignments == null ? null : (Ary)other.assignments.cl();
        }

        /// <summary>
        ///  Вспомогательная функция синтаксического анализа, которая парсит чанк с таблицей.
        /// </summary>
        /// <param name="parser">Объект синтаксического анализатора.</param>
        private void ParseTable(ApM parser)
        {
            string[] nameParts = AeM.N(parser, this.bpi);
            // nameParts[2] holds the table name; [0] and [1] are passed on as the leading name
            // parts.
            if (BW.wy(nameParts[2]))
            {
                throw parser.O(ANL.G("Expected table name but statement ended prematurely.", new object[0]));
            }

            this.bpk = nameParts[2];
            // The table name is also used as the alias.
            this.bpl = new Apq(nameParts[0], nameParts[1], this.bpk, this.bpk);
        }

        /// <summary>
        ///  Вспомогательная функция синтаксического анализа, которая парсит чанк с столбцами таблиц.
        /// </summary>
        /// <param name="parser">Объект синтаксического анализатора.</param>
        private void ParseColumns(ApM parser)
        {
            this.columns = new ABy<ABj>();
            while (true)
            {
                AMt assignment = (AMt)AeM.S(parser, (ABM)this);
                AMy target = (AMy)assignment.C();
                // Each target column is rebuilt with assignment.e() attached, so the list pairs
                // every column with its assignment.
                AMy column = new AMy(target.cE(), target.e(), assignment.e()); this.columns.Add(column);
                ApB token = parser.X();
                // The loop continues only while a comma follows, and the comma is consumed before
                // the next assignment.
                if (!token.O(","))
                {
                    break;
                }

                parser.J();
            }
        }
    }
}
