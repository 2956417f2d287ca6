/*
 * Orders result rows by their ColumnName value, using plain string CompareTo when natural is true
 * and DataUtils.Sr otherwise.
 */
using System;
using System.Collections.Generic;

namespace SalesforceConnector {
    internal sealed class ColumnNameComparer : IComparer<IResultRow> {
        public ColumnNameComparer(bool natural) {
            this.natural = natural;
        }

        public int Compare(IResultRow x, IResultRow y) {
            int result;
            try {
                string text = x.RP("ColumnName");
                string text2 = y.RP("ColumnName");
                if (natural) {
                    result = text.CompareTo(text2);
                } else {
                    result = DataUtils.Sr(text, text2);
                }
            } catch (Exception) {
                result = 0;
            }
            return result;
        }

        private bool natural;
    }
}
