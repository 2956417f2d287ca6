/*
 * Presents a sequence of result sets from the statement owner as one Bs: calls go to the current
 * set, and OD() moves on to the next one. OD() calls Vh() on the current set and ML() on the
 * owner's statement. It then asks that statement for the next set only while owner.R() is false
 * and owner.n() is true. Failures are rethrown as RSBException with the MultipleResultSet key.
 */
using System;
namespace dwo240f
{
    internal class gWh : Bs, kC
    {
        private gfM owner;
        private Bs current;
        /// <summary>
        /// current may be null; the count, column and navigation methods then return defaults
        /// instead of failing.
        /// </summary>
        public gWh(gfM statementOwner, Bs resultSet)
        {
            owner = statementOwner;
            current = resultSet;
        }

        public bool OD()
        {
            gCI statement;
            Bs next;
            try
            {
                bool skip = current == null;
                if (!skip)
                {
                    // Vh() runs before any check, so even when OD() returns false, current still
                    // points to the set it was called on.
                    current.Vh();
                }
                skip = owner.w() == null;
                if (!skip)
                {
                    owner.w().ML();
                }
                // The method continues only when R() is false and n() is true. Otherwise the
                // sequence has ended and it returns false before the statement is even checked.
                skip = !owner.R() && owner.n();
                if (!skip)
                {
                    return false;
                }
                statement = owner.w();
                skip = statement == null;
                if (skip)
                {
                    // This exception is caught below and rewrapped, so callers see
                    // MultipleResultSet rather than EvdeFenStatement.
                    throw new MelmeTro.RSBException("EvdeFenStatement", hN.j("No statement to execute."));
                }
                // A null result from LN ends the sequence and keeps the old current set.
                next = statement.LN(owner.o());
                skip = next == null;
                if (skip)
                {
                    return false;
                }
                current = next;
                return true;
            } catch (System.Exception ex)
            {
                // Unlike the other members, OD() passes only the message from JED.d and not the
                // inner exception.
                throw new MelmeTro.RSBException("MultipleResultSet", JED.d(ex));
            }
        }

        public bool OJ()
        {
            bool result;
            // True only when a current set exists and is a kf.
            bool notCursor = current == null || !(current is kf);
            if (!notCursor)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        public bool VY()
        {
            try
            {
                // With no current set, VY, VX and Wq return false.
                bool empty = current == null;
                if (!empty)
                {
                    return current.VY();
                }
            } catch (System.Exception ex)
            {
                throw new MelmeTro.RSBException("MultipleResultSet", JED.d(ex), ex);
            }

            return false;
        }

        public bool VX()
        {
            try
            {
                bool empty = current == null;
                if (!empty)
                {
                    return current.VX();
                }
            } catch (System.Exception ex)
            {
                throw new MelmeTro.RSBException("MultipleResultSet", JED.d(ex), ex);
            }

            return false;
        }

        public bool Wq(int index)
        {
            try
            {
                bool empty = current == null;
                if (!empty)
                {
                    return current.Wq(index);
                }
            } catch (System.Exception ex)
            {
                throw new MelmeTro.RSBException("MultipleResultSet", JED.d(ex), ex);
            }

            return false;
        }

        public void Vh()
        {
            try
            {
                bool empty = current == null;
                if (!empty)
                {
                    current.Vh();
                }
                empty = owner == null;
                if (!empty)
                {
                    // Vh() calls ML() on the owner itself, not on its statement as OD() does.
                    owner.ML();
                }
            } catch (System.Exception ex)
            {
                throw new MelmeTro.RSBException("MultipleResultSet", JED.d(ex), ex);
            }
        }

        public DDW[] VZ()
        {
            try
            {
                bool empty = current == null;
                if (!empty)
                {
                    return current.VZ();
                }
            } catch (System.Exception ex)
            {
                throw new MelmeTro.RSBException("MultipleResultSet", JED.d(ex), ex);
            }

            // VZ returns null when there is no current set.
            return null;
        }

        public object WE(int index)
        {
            try
            {
                // WE and DY have no null check; with no current set, the failure is rethrown as a
                // MultipleResultSet RSBException.
                return current.WE(index);
            } catch (System.Exception ex)
            {
                throw new MelmeTro.RSBException("MultipleResultSet", JED.d(ex), ex);
            }
        }

        public object DY(int index, int type)
        {
            try
            {
                return current.DY(index, type);
            } catch (System.Exception ex)
            {
                throw new MelmeTro.RSBException("MultipleResultSet", JED.d(ex), ex);
            }
        }

        public int Ws()
        {
            int count;
            bool empty = current == null;
            if (!empty)
            {
                count = current.Ws();
            }
            else
            {
                // With no current set, Ws reports 0 and Wg reports -1.
                count = 0;
            }

            return count;
        }

        public int Wg()
        {
            int count;
            bool empty = current == null;
            if (!empty)
            {
                count = current.Wg();
            }
            else
            {
                count = -1;
            }

            return count;
        }

        public void WL(hT value)
        {
            // WL has neither a null check nor the exception wrapping used elsewhere.
            current.WL(value);
        }

        public Bs Q()
        {
            // Changes after each OD() call that returns true.
            Bs result = current;
            return result;
        }
    }
}
