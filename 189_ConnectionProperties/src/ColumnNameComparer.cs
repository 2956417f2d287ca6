/*
 * Orders rows by their ColumnName value and supplies that value as a row's key, treating
 * unreadable rows as equal or as an empty key.
 */
namespace ConnectionProperties {

    internal class ColumnNameComparer : ComparerBase<IStringList> {

        public override int Compare(IStringList left, IStringList right) {
            
            // A null on either side makes the pair compare equal, and no values are read.
            var me = left == null || right == null;
            if (!me) {
                string[] array = new string[] { "ColumnName" };
                var num = 0;
                
                // A ProviderException from GetValue leaves num as it was (0 if the first read
                // failed), so such rows sort as equal; string.CompareTo is culture-sensitive.
                try {
                    for (var i = 0; i < array.Length; i++) {
                        var value = left.GetValue(array[i]);
                        var value2 = right.GetValue(array[i]);
                        num = value.CompareTo(value2);
                        var me2 = num != 0;
                        if (me2) {
                            break;
                        }
                    }
                } catch (ProviderException) {
                }
                return num;
            }
            return 0;
        }

        protected internal override string GetKey(IStringList row) {
            string text;
            
            try {
                text = row.GetValue("ColumnName");
            } catch (ProviderException) {
                // A row whose ColumnName can't be read gets the empty key.
                text = "";
            }
            return text;
        }
    }
}
