/*
 * Immutable record of one join: a Pwj join type plus two Pwk tables, set once in the constructor
 * and read back through l(), X() and o().
 */
namespace ks230A {
using System.Data.Common;

    public sealed class PQe
    {
        /// <summary>
        /// Arguments are stored as given; nulls are not rejected.
        /// </summary>
        public PQe(Pwj pwJoinType, Pwk pwTable, Pwk joinedTable)
        {
            this.joinType = pwJoinType;
            this.table = pwTable;
            this.joinedTable = joinedTable;
        }

        public Pwk X()
        {
            Pwk a = this.table;
            return a;
        }

        public Pwk o()
        {
            Pwk a = this.joinedTable;
            return a;
        }

        public Pwj l()
        {
            Pwj a = this.joinType;
            return a;
        }

        private readonly Pwk table;

        private readonly Pwk joinedTable;

        private readonly Pwj joinType;
    }


}
