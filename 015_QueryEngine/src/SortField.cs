/*
 * Describes one output field for display: its name, caption, title, format, data type, width and
 * several flags, plus a bag of extra attributes. Most members are public fields read back by
 * getters that return the same value, where IsLast returns TotalFlag and IsDescending returns
 * SortFlag. As a comparer, it puts fields with the header flag first and orders the rest by
 * lower-cased field name.
 */
using System;
using System.Collections;
using System.Windows.Forms;


namespace QueryEngine
{
    internal class SortField : IComparer
    {
        public bool HeaderFlag = false;
        public bool TotalFlag = false;
        public bool SortFlag = false;
        public bool NullableFlag = false;
        public bool HiddenFlag = false;

        public string Title = "";
        public string Format = "";
        public string Caption = "";
        public string FieldName = "";
        /// <summary>
        /// Fields are typed string until DataType is assigned.
        /// </summary>
        public string DataType = "string";
        public string Label = "";
        public bool GroupedFlag = false;
        public string Template = "";
        public string Summary = "";
        public string Tooltip = "";
        public string Value = "";
        public string Expression = "";
        /// <summary>
        /// Stays -1 when no width was set.
        /// </summary>
        public int Width = -1;

        private ConnectionParams attributes = new ConnectionParams();

        /// <summary>
        /// Only the name, caption, title and format are set here; all flags start false, and the
        /// other strings are empty except DataType.
        /// </summary>
        public SortField(string fieldName, string caption, string title, string format)
        {
            FieldName = fieldName;
            Format = format;
            Title = title;
            Caption = caption;
        }
     
        public string GetValue()
        {
            string functionReturnValue = Value;

            return functionReturnValue;
        }

        public bool IsHeader()
        {
            bool functionReturnValue = HeaderFlag;

            return functionReturnValue;
        }

        public bool IsLast()
        {
            bool functionReturnValue = TotalFlag;

            return functionReturnValue;
        }

        public bool IsDescending()
        {
            bool functionReturnValue = SortFlag;

            return functionReturnValue;
        }

        public string GetExpression()
        {
            string functionReturnValue = Expression;

            return functionReturnValue;
        }

        public bool IsNullable()
        {
            bool functionReturnValue = NullableFlag;

            return functionReturnValue;
        }

        public string GetFieldName()
        {
            string functionReturnValue = FieldName;

            return functionReturnValue;
        }

        public string GetTitle()
        {
            string functionReturnValue = Title;

            return functionReturnValue;
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public string GetFormat()
        {
            string functionReturnValue = Format;

            return functionReturnValue;
        }

        public void SetFormat(string format)
        {
            Format = format;
        }

        public string GetCaption()
        {
            string functionReturnValue = Caption;

            return functionReturnValue;
        }

        public void SetCaption(string caption)
        {
            Caption = caption;
        }

        public string GetDataType()
        {
            string functionReturnValue = DataType;

            return functionReturnValue;
        }

        public string GetLabel()
        {
            string functionReturnValue = Label;

            return functionReturnValue;
        }

        public bool IsGrouped()
        {
            bool functionReturnValue = GroupedFlag;

            return functionReturnValue;
        }

        public string GetTemplate()
        {
            string functionReturnValue = Template;

            return functionReturnValue;
        }

        public string GetSummary()
        {
            string functionReturnValue = Summary;

            return functionReturnValue;
        }

        public string GetTooltip()
        {
            string functionReturnValue = Tooltip;

            return functionReturnValue;
        }

        public int GetWidth()
        {
            int functionReturnValue = Width;

            return functionReturnValue;
        }

        public bool IsHidden()
        {
            bool functionReturnValue = HiddenFlag;

            return functionReturnValue;
        }

        public ConnectionParams GetAttributes()
        {
            // Returns the bag itself, so changes made through it affect this field.
            ConnectionParams functionReturnValue = attributes;

            return functionReturnValue;
        }

        public void SetAttribute(string name, string value)
        {
            // A null attribute bag is created before the value is stored.
            if (attributes == null)
            {
                attributes = new ConnectionParams();
            }

            attributes.Set(name, value);
        }

        #region IComparer Members

        /// <summary>
        /// Two SortField objects are compared by header flag and then by name. A header named zeta
        /// sorts before a plain alpha, and Alpha and alpha compare as equal. Nulls and other types
        /// compare as 0.
        /// </summary>
        public int Compare(object x, object y)
        {
            int compare = 0;

            if (x != null && y != null && x is SortField && y is SortField)
            {
                SortField left = (SortField)x;
                SortField right = (SortField)y;

                // The header flag is checked before the names, so names decide only between fields
                // with the same header flag.
                if (left.HeaderFlag && (!right.HeaderFlag))
                {
                    compare = -1;
                }
                else if ((!left.HeaderFlag) && right.HeaderFlag)
                {
                    compare = 1;
                }
                else
                {
                    string leftName = left.GetFieldName().ToLower();
                    string rightName = right.GetFieldName().ToLower();

                    compare = StringHelper.Compare(leftName, rightName);
                }
            }
            else
            {
                compare = 0;
            }

            return compare;
        }

        #endregion
    }
}
