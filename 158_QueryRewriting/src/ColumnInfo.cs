/*
 * Holds a column's name, description, alias and numeric type code and turns them into a
 * ColumnDescriptor for metadata results. CreateDescriptor reads the options passed to SetOptions,
 * so that method has to be called first or options is null when it is dereferenced.
 */
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class ColumnInfo
    {
        protected internal string name;
        protected internal string description;
        protected internal MetadataOptions options;
        private string alias;
        private int dataType = 16;
        private string remarks = null;
        /// <summary>
        /// One helper is shared by every instance for size, precision and scale lookups.
        /// </summary>
        private static DataTypeHelper typeHelper = new DataTypeHelper(null);
        public ColumnInfo()
        {
        }
        public ColumnInfo(string a, string b)
        {
            name = a;
            description = b;
        }

        public ColumnInfo(string a, string b, string d, int h)
        {
            name = a;
            description = b;
            alias = d;
            dataType = h;
        }
        public void SetOptions(MetadataOptions a)
        {
            options = a;
        }
        /// <summary>
        /// Size is fixed at 255 while the type code is still its default 16; otherwise it comes
        /// from the helper. When UpperCaseNames is set, both fixed names, b and name are
        /// upper-cased, and b and name each fill two slots. For example, b "users" and name "cn"
        /// become "USERS" and "CN".
        /// </summary>
        public virtual ColumnDescriptor CreateDescriptor(int a, string b)
        {
            int size;
            if (dataType == 16)
            {
                size = 255;
            }
            else
            {
                size = typeHelper.GetColumnSize(dataType);
            }

            ColumnDescriptor column = new ErrorInfo(a, options.UpperCaseNames ? StringUtil.ToUpper("EvdeFen") : "EvdeFen", options.UpperCaseNames ? StringUtil.ToUpper("ActiveDirectory") : "ActiveDirectory", options.UpperCaseNames ? StringUtil.ToUpper(b) : b, options.UpperCaseNames ? StringUtil.ToUpper(b) : b, options.UpperCaseNames ? StringUtil.ToUpper(name) : name, options.UpperCaseNames ? StringUtil.ToUpper(name) : name, dataType, 0, size, typeHelper.GetPrecision(dataType), typeHelper.GetScale(dataType), false, false, false, true, false, false, false, remarks, null, null);
            return column;
        }

        public virtual string GetDescription()
        {
            string result = description;
            return result;
        }
        
        public string GetAlias()
        {
            string result = alias;
            return result;
        }
    }
}
