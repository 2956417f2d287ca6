/*
 * Presents a statement's sequence of result sets as one result set. The statement is held together
 * with whichever result set is current, and each call to pp drops the current one and executes the
 * statement's next step to get its successor. The reading members forward to the current result
 * set and return false, null, 0 or -1 when there is none. Exceptions raised underneath are
 * rethrown as HK with the code "MultipleResultSet". Callers move on with pp and then read through
 * the other members.
 */
namespace eo160m
{
    using ap;
    using System;

    internal class CEn : Fr, CEv
    {
        /// <summary>
        /// Source of further result sets; when its t() is false, pp reports that no more results
        /// exist.
        /// </summary>
        private CEG statement;
        /// <summary>
        /// Result set that reads are forwarded to; it is null after pp has been called and found
        /// nothing more.
        /// </summary>
        private Fr currentResultSet;

        public CEn(CEG statement, Fr curResultSet)
        {
            this.statement = statement;
            this.currentResultSet = curResultSet;
        }

        /// <summary>
        /// Clears the current result set first, so a false return leaves the wrapper empty and
        /// later reads yield their defaults. Returns false when the statement has no next step or
        /// executing that step yields null. A null executable step raises an error instead, and
        /// that error, like any other failure here, is rewrapped as HK "MultipleResultSet" by the
        /// catch below.
        /// </summary>
        public bool pp()
        {
            try
            {
                this.currentResultSet = null;
                if (!this.statement.t())
                {
                    return false;
                }
                Zy stmt = this.statement.Y();
                if (stmt == null)
                {
                    throw new HK("EvdeFenStatement", CyE.F("No statement to execute.", new object[0]));
                }
                // Executes the step with the statement's oL() value; the result becomes current
                // only when it is non-null.
                Fr resultSet = stmt.oQ(this.statement.oL());
                if (resultSet == null)
                {
                    return false;
                }
                this.currentResultSet = resultSet;
                return true;
            }
            catch (Exception exception)
            {
                throw new HK("MultipleResultSet", EUJ.c(exception));
            }
        }

        /// <summary>
        /// Reports false in every case, whatever the current result set holds.
        /// </summary>
        public bool pE()
        {
            return false;
        }

        public bool id()
        {
            try
            {
                // With no current result set this returns false instead of forwarding.
                if (this.currentResultSet != null)
                {
                    return this.currentResultSet.id();
                }
            }
            catch (Exception exception)
            {
                throw new HK("MultipleResultSet", EUJ.c(exception));
            }
            return false;
        }

        public bool iG()
        {
            try
            {
                if (this.currentResultSet != null)
                {
                    return this.currentResultSet.iG();
                }
            }
            catch (Exception exception)
            {
                throw new HK("MultipleResultSet", EUJ.c(exception));
            }
            return false;
        }

        public bool iV(int iiIndex)
        {
            try
            {
                if (this.currentResultSet != null)
                {
                    return this.currentResultSet.iV(iiIndex);
                }
            }
            catch (Exception exception)
            {
                throw new HK("MultipleResultSet", EUJ.c(exception));
            }
            return false;
        }

        public void @is()
        {
            try
            {
                if (this.currentResultSet != null)
                {
                    this.currentResultSet.@is();
                }
            }
            catch (Exception exception)
            {
                throw new HK("MultipleResultSet", EUJ.c(exception));
            }
        }

        public CAI[] @if()
        {
            try
            {
                if (this.currentResultSet != null)
                {
                    return this.currentResultSet.@if();
                }
            }
            catch (Exception exception)
            {
                throw new HK("MultipleResultSet", EUJ.c(exception));
            }
            return null;
        }

        /// <summary>
        /// Forwards without a null check, so a current result set must exist; when it is missing,
        /// the resulting exception surfaces as HK like any other failure.
        /// </summary>
        public object iJ(int cIndex)
        {
            try
            {
                return this.currentResultSet.iJ(cIndex);
            }
            catch (Exception exception)
            {
                throw new HK("MultipleResultSet", EUJ.c(exception));
            }
        }

        public object LV(int i1, int i2)
        {
            try
            {
                return this.currentResultSet.LV(i1, i2);
            }
            catch (Exception exception)
            {
                throw new HK("MultipleResultSet", EUJ.c(exception));
            }
        }

        /// <summary>
        /// Returns 0 when there is no current result set; there is no exception wrapping here, so
        /// errors from the underlying call propagate unchanged.
        /// </summary>
        public int iX()
        {
            if (this.currentResultSet != null)
            {
                return this.currentResultSet.iX();
            }
            return 0;
        }

        /// <summary>
        /// -1 signals that there is no current result set.
        /// </summary>
        public int iw()
        {
            if (this.currentResultSet != null)
            {
                return this.currentResultSet.iw();
            }
            return -1;
        }

        /// <summary>
        /// Forwards directly, with no null check and no exception wrapping.
        /// </summary>
        public void iz(CyG p)
        {
            this.currentResultSet.iz(p);
        }

        /// <summary>
        /// Exposes the current result set itself, or null when pp found none.
        /// </summary>
        public Fr m()
        {
            return this.currentResultSet;
        }
    }
}
