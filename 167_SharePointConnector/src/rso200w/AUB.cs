/*
 * Gives generated aliases to derived tables in a select query, as one node in the AUG chain. Rn
 * leaves queries that are not ArF alone. For an ApA it runs itself on both T() and L(). For any
 * other query it first visits with Aet, then walks the FROM table co() and its join chain. Any
 * table that AddAnonymousAlias replaces gets its join rebuilt through AUW.G, and the resulting
 * head table is written back with VM.
 */
using System;
using ClientData;
using rso200w;
using System.Collections.Generic;

namespace rso200w
{
    /// <summary>
    ///  Реализует узел обработки выборки данных - определяет синонимы запроса. Подзапросам без синонима назначаются автоматически созданные синонимы
    /// </summary>
    internal sealed class AUB : AUG
    {
        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="next">Следующий узел в цепочке</param>
        /// <param name="exceptions">Коллекция исключений, полученных при работе</param>
        public AUB(AUG next, System.Collections.Generic.IList<System.Exception> exceptions)
            : base(next, exceptions)
        {
        }

        /// <summary>
        ///  Функция обработки выборки данных - определение и установка синонимов запроса
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="data">Данные запроса</param>
        public override void Rn(ABM query, AUe data)
        {
            // Queries that are not ArF are skipped, but AUG.O still hands them to the next node.
            if (!(query is ArF))
            {
                return;
            }

            if (query is ApA)
            {
                // Both sides go through Rn directly, not O, so an exception from T() stops L() and
                // is recorded once by the outer O.
                this.Rn(((ApA)query).T(), data); this.Rn(((ApA)query).L(), data);
                return;
            }

            // The Aet visit runs before the cast; if the query is not an Arz the cast throws and
            // AUG.O records the exception.
            Aet visitor = new Aet(this, this.y, data); query.Vc(visitor); Arz select = (Arz)query;
            // With no FROM table there is nothing to alias.
            if (select.co() == null)
            {
                return;
            }

            Apq table = this.AddAnonymousAlias(select.co());
            BRARETEC join = table.k();
            while (join != null)
            {
                Apq joinedTable = join.S(); Apq aliasedTable = this.AddAnonymousAlias(joinedTable);
                // AddAnonymousAlias returns the same instance when nothing applies, so a new
                // BRARETEC is built only for a table that was replaced.
                if ((object)joinedTable != (object)aliasedTable)
                {
                    BRARETEC replacement = new BRARETEC(join.e(), aliasedTable, join.w(), join.H(), join.B()); table = AUW.G(table, join, replacement);
                }

                // The next join is read from the aliased copy, which was built with table.k(), so
                // the rest of the chain is kept.
                join = aliasedTable.k();
            }

            select.VM(table);
        }

        private Apq AddAnonymousAlias(Apq table)
        {
            if (table.p() && !AeM.O(table.B()))
            {
                // A p() table keeps its Q() query and gets B() with the prefix as its alias; for
                // example "T1" becomes "ANONYMOUSALIAS__T1".
                table = new Apq((string)null, (string)null, table.m(), AnonymousAliasPrefix + table.B(), table.k(), (Apq)null, table.Q(), (AMX)null, (AMp)null);
            }

            if (table.J() && !AeM.O(table.B()))
            {
                // A J() table is rebuilt the same way but keeps L() instead of Q().
                table = new Apq((string)null, (string)null, table.m(), AnonymousAliasPrefix + table.B(), table.k(), table.L(), (ArF)null, (AMX)null, (AMp)null);
            }

            return table;
        }

        private static readonly string AnonymousAliasPrefix = "ANONYMOUSALIAS__";
    }
}
