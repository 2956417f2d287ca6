/*
 * Wraps one column's AttributeBag and reads its name, identity flag, type, size, precision and
 * scale from it. Each getter catches MarketoException2 from the lookup and falls back to a fixed
 * default, so callers get a value rather than an exception. TableSchema creates these wrappers,
 * clones them for select-list entries and attaches the matching SelectColumn through definition.
 */
using System;

namespace CertificateHelpers
{
    internal class ColumnInfo
    {
        private AttributeBag attributes;

        /// <summary>
        /// The select-list entry this column came from. TableSchema sets it on a clone, and it
        /// stays null for columns taken straight from a table.
        /// </summary>
        internal SelectColumn definition;

        public ColumnInfo(AttributeBag attributes)
        {
            this.attributes = attributes;
        }

        /// <summary>
        /// Returns an empty string when Gl.c throws MarketoException2.
        /// </summary>
        public string GetName()
        {
            string text = "";
            try
            {
                text = Gl.c(this.attributes);
            }
            catch (MarketoException2)
            {
            }
            string result = text;
            return result;
        }

        /// <summary>
        /// Prefers the select entry's T when definition is set and ValueHelper.xD(T) is false.
        /// Otherwise it falls back to GetName.
        /// </summary>
        public string GetDisplayName()
        {
            string result;
            bool flag = this.definition != null && !ValueHelper.xD(this.definition.T);
            if (flag)
            {
                result = this.definition.T;
            }
            else
            {
                result = this.GetName();
            }
            return result;
        }

        public bool IsIdentity()
        {
            bool flag = false;
            try
            {
                flag = Gl.IM(this.attributes);
            }
            catch (MarketoException2)
            {
            }
            bool result = flag;
            return result;
        }

        /// <summary>
        /// "string" survives only when the first lookup throws. When SystemDataType fails the xD
        /// test, TYPE_NAME is read instead, and if that second read throws, the SystemDataType
        /// value is kept.
        /// </summary>
        public string GetDataType()
        {
            string text = "string";
            try
            {
                text = this.attributes.GetAttr("SystemDataType");
                bool flag = ValueHelper.xD(text);
                if (flag)
                {
                    text = this.attributes.GetAttr("TYPE_NAME");
                }
            }
            catch (MarketoException2)
            {
            }
            string result = text;
            return result;
        }

        /// <summary>
        /// "2000" is used only when GetAttr throws. A null or empty result from GetAttr is returned
        /// unchanged.
        /// </summary>
        public string GetColumnSize()
        {
            string text = "2000";
            try
            {
                text = this.attributes.GetAttr("ColumnSize");
            }
            catch (MarketoException2)
            {
            }
            string result = text;
            return result;
        }

        /// <summary>
        /// Unlike the other getters, this one catches any Exception. A null or empty result becomes
        /// "38", since string.Concat(38) yields that text.
        /// </summary>
        public string GetNumericPrecision()
        {
            string text = null;
            try
            {
                text = this.attributes.GetAttr("NumericPrecision");
            }
            catch (Exception)
            {
            }
            bool flag = text == null || text.Length <= 0;
            if (flag)
            {
                text = string.Concat(38);
            }
            string result = text;
            return result;
        }

        /// <summary>
        /// Only MarketoException2 is caught here. A null or empty result becomes "6".
        /// </summary>
        public string GetNumericScale()
        {
            string text = null;
            try
            {
                text = this.attributes.GetAttr("NumericScale");
            }
            catch (MarketoException2)
            {
            }
            bool flag = text == null || text.Length <= 0;
            if (flag)
            {
                text = string.Concat(6);
            }
            string result = text;
            return result;
        }

        /// <summary>
        /// The copy shares the same AttributeBag and SelectColumn references. Assigning definition
        /// on the copy therefore leaves the original, which TableSchema keeps cached per table,
        /// untouched.
        /// </summary>
        public ColumnInfo Clone()
        {
            ColumnInfo column = new ColumnInfo(this.attributes);
            column.definition = this.definition;
            ColumnInfo result = column;
            return result;
        }
    }
}
