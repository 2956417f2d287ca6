using System;
namespace dds240O
{
    /// <summary>
    /// Base for one normalization step: jr decides whether the step applies and jK performs it.
    /// </summary>
    internal abstract class LRy
    {
        /// <summary>
        /// The step is skipped entirely when jr returns false, so jK can assume the checks jr made.
        /// </summary>
        public void x(LAn statement) {
            bool supported = this.jr(statement);
            if (supported) {
                this.jK(statement);
            }
        }

        /// <summary>
        /// True only for an LzU that has a non-empty Sj list and a non-null Sr. Most steps use this
        /// as their precondition before casting to LzU.
        /// </summary>
        protected internal static bool i(LAn statement) {
            bool valid, result;
            bool check = (object)statement is LzU;
            if (check) {
                valid = true;
                check = !(statement.Sj().a() == 0);
                if (check) {
                }
                else {
                    valid = false;
                }

                check = !(statement.Sr() == null);
                if (check) {
                }
                else {
                    valid = false;
                }

                result = valid;
            }
            else {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Like i but for LPj, gtW and LPg statements. LPg is accepted even with an empty Sj list,
        /// but Sr must still be non-null.
        /// </summary>
        protected internal static bool C(LAn statement) {
            bool result;
            bool check = !((object)statement is LPj) && !((object)statement is gtW) && !((object)statement is LPg);
            if (check) {
                result = false;
            }
            else {
                result = ((statement.Sj().a() != 0 || (object)statement is LPg) && statement.Sr() != null);
            }

            return result;
        }

        internal protected readonly LAC b;
        internal protected readonly yX bxl;
        internal protected readonly LCd<System.Exception> O;

        /// <summary>
        /// Normalizes a command.
        /// </summary>
        /// <param name="statement">The command to be normalized</param>
        protected internal abstract void jK(LAn statement);

        /// <summary>
        /// Indicates whether or not a command should be normalized or not.
        /// </summary>
        /// <param name="statement">The command for which to determine whether or not normalization is appropriate.</param>
        /// <returns><b>true</b> if the command should be normalized, otherwise <b>false</b>.</returns>
        protected internal abstract bool jr(LAn statement);

        protected internal LRy(LAC kind, yX context, LCd<System.Exception> errors) {
            this.b = kind;
            this.bxl = context;
            this.O = errors;
        }

        public LAC g() {
            LAC kind = this.b;
            return kind;
        }
    }
}
