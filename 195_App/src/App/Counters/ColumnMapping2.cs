/*
 * Holds one column's declared name, default type code, size and precision, and works out a type
 * code per row from the value at Position. MarkKey and WithPosition change and return the same
 * instance for chaining.
 */
namespace App.Counters {
    internal class ColumnMapping2 {
        public readonly string DeclaredName;
        public readonly int DefaultCode;
        public readonly int Size;
        public readonly int Precision;
        public bool IsKey;
        public int Position;

        public ColumnMapping2(string declaredName, int defaultCode, int size, int precision) {
            this.DeclaredName = declaredName;
            this.DefaultCode = defaultCode;
            this.Size = size;
            this.Precision = precision;
            this.IsKey = false;
            // Position -1 means no bound value, so GetTypeCode returns DefaultCode.
            this.Position = -1;
        }

        public ColumnMapping2 MarkKey() {
            this.IsKey = true;
            return this;
        }

        public ColumnMapping2 WithPosition(int position) {
            this.Position = position;
            return this;
        }

        public int GetTypeCode(ColumnCollection<ColumnValue> values) {
            if (this.Position == -1) {
                return this.DefaultCode;
            }
            // A Position at or past m() yields 6. So does a value whose cY() is null, whose cK()
            // is false, or whose kind is not ValueKind.String.
            if (this.Position >= values.m()) {
                return 6;
            }
            var expression = values.I(this.Position).cY();
            if (!(values.I(this.Position).cK() && expression != null && expression.F() == ValueKind.String)) {
                return 6;
            }
            var text = expression.L((""));
            // The text is scanned once, counting '-' and ':'. 'abc' has no colon and gives 5.
            // '12:30' has a colon and no dash, giving 17. 'a-b-c:d' has a colon and two dashes,
            // giving 6.
            var hasColon = false;
            var dashes = 0;
            var index = 0;
            while (index < text.Length) {
                var ch = text[index];
                if (ch == '-') {
                    dashes++;
                }
                else if (ch == ':') {
                    hasColon = true;
                }
                index++;
            }
            if (!hasColon) {
                return 5;
            }
            if (dashes < 2) {
                return 17;
            }
            return 6;
        }
    }
}
