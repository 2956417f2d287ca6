/*
 * Adjusts solutions and items as they pass through the FXP base's Rf overrides. When ead is
 * Imd.Executor, a solution's database and owner are kept, filled from the assumed values given to
 * C and g, or dropped, according to the flag bits set by S. A new IRe is built only if something
 * actually differs. An IRk whose nested query passes Rs is rebuilt around that query directly. The
 * setters must run before Rf for their values to take effect.
 */
namespace rvp220Y
{
    internal sealed class SPd : FXP
    {
        /// <summary>
        /// Defaults: flags 7 includes both the 4 and 2 bits read by Rf, so database and owner are
        /// kept; the assumed database and owner start null, so nothing is filled in until C and g
        /// are called.
        /// </summary>
        public SPd() {
            maxNameLength = -1;
            this.flags = 7;
            database = null;
            owner = null;
        }
        /**
         * @param value is the new compactness flags
         */
        public void S(int value)
        {
            this.flags = value;
        }
        /**
         * @param value is the assumed database
         */
        public void C(string value)
        {
            database = value;
        }
        
        /**
         * @param value is the assumed owner
         */
        public void g(string value)
        {
            owner = value;
        }

        /// <summary>
        /// make adjustments to solution, as applicable
        /// </summary>
        protected override IRe Rf(IRe solution)
        {
            if (ead == Imd.Executor)
            {
                string newDatabase = null;
                string oldDatabase = solution.q();
                
                // Bit 4 keeps the database, falling back to the assumed one when q() gives null;
                // with the bit clear newDatabase stays null and the database is dropped. Example:
                // flags 3 gives null whatever q() returns.
                if ((this.flags & 4) > 0)
                {
                    newDatabase = oldDatabase;
                    if (newDatabase == null)
                    {
                        newDatabase = database;
                    }
                }
                
                string newOwner = null;
                string oldOwner = solution.u();
                
                // Bit 2 applies the same rule to the owner, using u() and the value given to g.
                if ((this.flags & 2) > 0)
                {
                    newOwner = oldOwner;
                    if (newOwner == null)
                    {
                        newOwner = owner;
                    }
                }
                
                string oldName = solution.C();
                string newName = oldName;
                
                if (maxNameLength > 0)
                {
                    // The double negation means truncation happens only for a non-null name longer
                    // than maxNameLength, passing 0 and maxNameLength to VSG.m; it runs only when
                    // maxNameLength is positive.
                    if (!(newName == null || !(newName.Length > maxNameLength)))
                    {
                        newName = VSG.m(newName, 0, maxNameLength);
                    }
                }
                
                // changed is true when any of the three FtU.Pg checks fails; otherwise the
                // original solution object is kept.
                bool changed = !(
                    FtU.Pg(oldDatabase, newDatabase)
                    && FtU.Pg(oldOwner, newOwner)
                    && FtU.Pg(oldName, newName)
                    );
                
                if (changed)
                {
                    // The fourth argument keeps solution.E() when MA() holds and otherwise passes
                    // the old name; the remaining fields are copied from the old solution.
                    solution = new IRe(newDatabase, newOwner, newName, solution.MA() ? solution.E() : oldName, solution.n(), solution.t(), solution.F(), solution.I(), solution.Mq(), solution.Mu());
                }
            }
            
            // Base processing runs in every case, whether or not a new solution was built or the
            // executor check passed.
            IRe result = base.Rf(solution);
            return result;
        }

        /// <summary>
        /// short-cut QUERYTABLE SELECT * if the two are compatible
        /// </summary>
        protected override Idj Rf(Idj item)
        {
            // For an IRk, the query under sB().W().sh() is cast to IRw and wrapped in an IRL for
            // Rs; if accepted, the item becomes a new IRk keeping E() and holding that query in a
            // new IRm.
            if (item is IRk)
            {
                IRw query = (IRw)((IRm)item.sB()).W().sh();
                if (Rs(new IRL((Iee)query)))
                {
                    item = new IRk(item.E(), new IRm(query));
                }
            }
            
            Idj result = base.Rf(item);
            return result;
        }
        
        /// <summary>
        /// compactness flags
        /// </summary>
        private int flags;
        private int maxNameLength;
        private string database;
        private string owner;
    }
}
