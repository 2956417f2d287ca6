/*
 * Carries a planning outcome: a status plus the value list, column values and properties that a
 * planner copies in. SetStatus only moves the status forward, while AddValue appends a value and
 * sets NeedsFiltering directly.
 */
using System;


namespace rho230R
{
    internal class HBaseFilterResult : LDW
    {
        /// <summary>
        /// Public, so code that assigns it directly skips the ordering rules in SetStatus.
        /// </summary>
        public tCF Status;

        private LAQ<object> values;
        private tAG<tCD, LAQ<object>> columnValues;
        private tAG<object, object> properties;

        /// <summary>
        /// Refuses to move backward: NeedsFiltering is ignored once the status is
        /// CompleteServerSide, and NeedsCoreProcessing is ignored once it is NeedsFiltering or
        /// CompleteServerSide. For example, with CompleteServerSide set, a call with
        /// NeedsCoreProcessing leaves it unchanged. Any other value is stored.
        /// </summary>
        public void SetStatus(tCF status)
        {
            if (status == tCF.NeedsFiltering && Status == tCF.CompleteServerSide)
            {
                return;
            }
            if (status == tCF.NeedsCoreProcessing && (Status == tCF.NeedsFiltering || Status == tCF.CompleteServerSide))
            {
                return;
            }
            Status = status;
        }

        public void SetValues(LAQ<object> values)
        {
            this.values = values;
        }

        public void SetColumnValues(tAG<tCD, LAQ<object>> columnValues)
        {
            this.columnValues = columnValues;
        }

        public void SetProperties(tAG<object, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public tCO UU()
        {
            tCO result = null;
            return result;
        }

        public tCF UY()
        {
            tCF result = Status;
            return result;
        }

        /// <summary>
        /// Creates the list on first use. It then assigns NeedsFiltering directly rather than
        /// through SetStatus, so even a CompleteServerSide status is replaced.
        /// </summary>
        protected internal void AddValue(Object value)
        {
            if (values == null)
                values = new LAQ<object>();

            values.Add(value);
            Status = tCF.NeedsFiltering;
        }

        public LAQ<object> UX()
        {
            LAQ<object> result = values;
            return result;
        }

        public tAG<tCD, LAQ<object>> UW()
        {
            tAG<tCD, LAQ<object>> result = columnValues;
            return result;
        }

        public tAG<object, object> Ua()
        {
            tAG<object, object> result = properties;
            return result;
        }
    }
}
