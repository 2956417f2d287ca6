/*
 * Describes one field of a schema segment: name, description, data type and value as Segment
 * instances, next to an integer length and decimal places. SchemaSegment reads decimalPlaces as
 * the field's start offset when it lays out or cuts a record, and fieldLength as its width.
 */
namespace QueryRewriting
{
#region Using directives

    using System;
    using Object = System.Object;
    using Type   = System.Type;

#endregion

    internal class SchemaField
    {

        private int fieldLength;
        private int decimalPlaces;
        private Segment dataType = new Segment();
        private Segment description = new Segment();
        private Segment name = new Segment();
        private Segment value = new Segment();

        /// <summary>
        /// Calls W on each Segment and zeroes both numbers; SchemaSegment.AddField builds its
        /// fields through this constructor.
        /// </summary>
        public SchemaField()
        {
            dataType.W();
            description.W();
            this.fieldLength = 0;
            name.W();
            value.W();
            this.decimalPlaces = 0;
        }

        /// <summary>
        /// Sets the value through J directly, so unlike SetValue no length check is made;
        /// SchemaSegment.CopyTo copies fields through this constructor.
        /// </summary>
        public SchemaField
                (string fieldName, string fieldDescription, int length, int places, string type, string fieldValue)
        {
            dataType.J(type);
            name.J(fieldName);
            description.J(fieldDescription);
            this.fieldLength = length;
            this.decimalPlaces = places;
            value.J(fieldValue);
        }

        public string GetDataType()
        {
            return dataType.R();
        }

        public int SetDataType(string type)
        {
            return dataType.J(type);
        }

        public string GetDescription()
        {
            return description.R();
        }

        public int SetDescription(string fieldDescription)
        {
            return description.J(fieldDescription);
        }

        public int GetFieldLength()
        {
            return this.fieldLength;
        }

        public int SetFieldLength(int length)
        {
            this.fieldLength = length;
            return 0;
        }

        public string GetName()
        {
            return name.R();
        }

        public int SetName(string fieldName)
        {
            return name.J(fieldName);
        }

        public string GetValue()
        {
            return value.R();
        }

        /// <summary>
        /// The check applies only when fieldLength is non-zero. If a temporary Segment loaded with
        /// the new value reports F() above fieldLength, DataException 850 is thrown and the old
        /// value stays. With fieldLength 0 any value is accepted.
        /// </summary>
        public int SetValue(string fieldValue)
        {
            if(this.fieldLength != 0)
            {
                Segment check = new Segment();
                check.J(fieldValue);
                if(check.F() > this.fieldLength)
                {
                    int code = 850;
                    object[] parts = new object[5];
                    parts[0] = "Invalid value for segment field ";
                    parts[1] = name.R();
                    parts[2] = ", data length should be less than field length ";
                    parts[3] = this.fieldLength;
                    parts[4] = ".";
                    throw new DataException(code, string.Concat(parts));
                }
            }
            return value.J(fieldValue);
        }

        public int GetDecimalPlaces()
        {
            return this.decimalPlaces;
        }

        /// <summary>
        /// Returns 0 like the other integer setters; the number is stored without any range check.
        /// </summary>
        public int SetDecimalPlaces(int places)
        {
            this.decimalPlaces = places;
            return 0;
        }

    }
}
