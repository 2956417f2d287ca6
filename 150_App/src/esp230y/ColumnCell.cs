/*
 * Stores a column's name and type as strings and keeps its value in a YcT object, which the
 * getters read the value text, length and byte ranges back from.
 */
namespace esp230y
{
    internal sealed class ColumnCell : sYf
    { 
        private string columnName;
        private string columnType;
        public ColumnCell() : this("", "", "")
        {
        }
        /// <summary>
        /// The initializer runs before either constructor body, so data already exists when the
        /// constructor calls B and F on it.
        /// </summary>
        private YcT data = new YcT();

        public ColumnCell(string name, string value, string type)
        {
            columnName = name;
            data.B("UTF-8");
            data.F(value);
            this.columnType = type;
        }
        
        public string GetColumnName()
        {
            string result = columnName;
            return result;
        }
        
        public string GetValue()
        {
            string result = data.Sfx();
            return result;
        }
        
        public byte[] GetBytes(int offset, int count)
        {
            // P receives an end position rather than a count, so offset 2 with count 3 passes 2
            // and 5.
            byte[] bytes = data.P(offset, offset + count);
            return bytes;
        }
        
        public int GetLength()
        {
            int result = data.Sfv();
            return result;
        }
        
        public string GetColumnType()
        {
            string result = columnType;
            return result;
        }

        public override object Clone()
        {
            // MemberwiseClone is shallow, so the clone and the original share one YcT instance.
            object result = base.MemberwiseClone();
            return result;
        }
    }
}
