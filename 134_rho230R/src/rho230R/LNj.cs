namespace rho230R {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Normalization step that clears a list holding a single empty <see cref="T:LBE">LBE</see> item.
    /// </summary>
    /// <seealso cref="rho230R.LUU" />
    internal sealed class LNj : LUU {
        /// <summary>
        /// Initializes a new instance of the <see cref="LNj">LNj</see> class.
        /// </summary>
        /// <param name="previous">The previous step.</param>
        /// <param name="errors">The collected errors.</param>
        public LNj(LUU previous, System.Collections.Generic.IList<System.Exception> errors)
            : base(previous, errors) { }

        /// <summary>
        /// Applies the step to the specified statement.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <param name="context">The context.</param>
        public override void GE(LOA statement, EA context) {
            if (!(statement is LGK)) {
                return;
            }

            if (statement is LGM) {
                this.GE(((LGM)(statement)).c(), context);
                this.GE(((LGM)(statement)).V(), context);
                return;
            }

            LGy query = (LGy)statement;

            LQL visitor = new LQL(this, this.x, context);
            query.Uq(visitor);
            // The list is cleared only when it holds exactly one LBE item whose I() is empty. A
            // null list, any other count, or a non-empty item leaves it unchanged.
            if ((object.ReferenceEquals(null, query.aW()))
                || query.aW().x() != 1
                || !(query.aW().L(0) is LBE)
                || ((LBE)(query.aW().L(0))).I().Length != 0) {
                return;
            }

            LOj<LBL> items = query.aW();
            // The list is cleared in place, not replaced, so the query keeps the same list object.
            items.Clear();
        }
    }
}
