/*
 * Wraps one schema attribute item and reads column metadata from it, with each getter catching
 * ServiceException (GetPrecision catches any Exception) and falling back to a fixed value: an
 * empty name, false, "string", "2000", "38" or "6". Definition is an optional ColumnRef that the
 * caller attaches. GetDisplayName prefers it over the schema name. Clone copies both the item
 * reference and Definition into a new object, so a copy can be given its own Definition without
 * changing the original.
 */
using System;

namespace CalendarEvents
{
    class ColumnInfo
    {
        private AttributeItemBase item = null;
        /// <summary>
        /// Null until a caller assigns it; GetDisplayName and Clone both accept the null case.
        /// </summary>
        internal ColumnRef Definition;

        public ColumnInfo(AttributeItemBase item)
        {
            this.item = item;
            return;
        }

        public String GetName()
        {
            String name;
            name = "";
            try
            {
                // If the lookup throws ServiceException, name stays empty instead of the error
                // reaching the caller.
                name = SchemaRows.GetColumnName(item);
            }
            catch (ServiceException)
            {
            }
            String result;
            result = name;
            return result;
        }

        public String GetDisplayName()
        {
            String result;
            // Falls back to GetName when no Definition is set, or when StringUtil2.LC reports true
            // for Definition.o; otherwise Definition.o is returned as is.
            result = ((Object.ReferenceEquals(Definition, null)) || StringUtil2.LC(Definition.o)) ? this.GetName() : Definition.o;
            return result;
        }

        public Boolean IsNullable()
        {
            Boolean value;
            value = false;
            try
            {
                // Reports whatever SchemaRows.GetIsKey returns for the item; on ServiceException
                // the value stays false.
                value = SchemaRows.GetIsKey(item);
            }
            catch (ServiceException)
            {
            }
            Boolean result;
            result = value;
            return result;
        }

        public String GetDataType()
        {
            String type;
            type = "string";
            try
            {
                type = item.GetAttr("SystemDataType");
                // If StringUtil2.LC reports true for the SystemDataType value, TYPE_NAME is read
                // instead; a ServiceException from either read leaves the last assigned value,
                // starting from "string".
                if (StringUtil2.LC(type))
                {
                    type = item.GetAttr("TYPE_NAME");
                }
            }
            catch (ServiceException)
            {
            }
            String result;
            result = type;
            return result;
        }

        public String GetColumnSize()
        {
            String size;
            size = "2000";
            try
            {
                // A ServiceException keeps "2000", but a null or empty attribute value is returned
                // unchanged, unlike GetPrecision and GetScale.
                size = item.GetAttr("ColumnSize");
            }
            catch (ServiceException)
            {
            }
            String result;
            result = size;
            return result;
        }

        public String GetPrecision()
        {
            String precision;
            precision = null;
            try
            {
                precision = item.GetAttr("NumericPrecision");
            }
            catch (Exception)
            {
            }
            String result;
            // Null or empty falls back to "38", so a missing attribute and a failed read give the
            // same result.
            if (precision == null || precision.Length <= 0)
            {
                precision = 38.ToString();
            }
            result = precision;
            return result;
        }

        public String GetScale()
        {
            String scale;
            scale = null;
            try
            {
                scale = item.GetAttr("NumericScale");
            }
            catch (ServiceException)
            {
            }
            String result;
            // Same fallback pattern as precision, with "6" as the default scale.
            if (scale == null || scale.Length <= 0)
            {
                scale = 6.ToString();
            }
            result = scale;
            return result;
        }

        public ColumnInfo Clone()
        {
            ColumnInfo copy;
            copy = new ColumnInfo(this.item);
            copy.Definition = this.Definition;
            ColumnInfo result;
            result = copy;
            return result;
        }
    }
}
