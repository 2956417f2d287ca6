/*
 * An exception type that keeps a list of message lines and renders either the last line or all
 * lines, from the last back to the first.
 */
namespace ConnectionProperties {

    internal partial class LineListFormatter : ProviderException {


        public MessageLine GetLast() {
            var result = this.lines.GetAt(this.lines.GetCount() - 1);
            return result;
        }

        public void Report(ILogSink2 sink, LogEntry entry) {
            var flag = sink == null || !sink.IsEnabled(1, entry);
            if (flag) {
                return;
            }
            // Logs the full rendering at level 1, and only when a sink exists and is enabled for
            // that level and entry.
            sink.WriteLog(1, entry, Render(false), new object[0]);
        }

        public string Render(bool lastOnly) {
            var array = new SqlBuilder();
            string result;
            
            var flag = !lastOnly;
            // When lastOnly is true, only the last line is rendered. Otherwise lines A, B, C
            // render as C, CRLF, B, CRLF, A.
            if (!flag) {
                this.GetLast().AppendTo(array, false);
            } else {
                for (var i = this.lines.GetCount() - 1; i >= 0; i--) {
                    var flag2 = i < this.lines.GetCount() - 1;
                    if (flag2) {
                        array.Append("\r\n");
                    }
                    this.lines.GetAt(i).AppendTo(array, true);
                }
            }
            result = array.ToString();
            return result;
        }

        public override string ToString() {
            // ToString shows only the last line, while Report logs all of them.
            var result = Render(true);
            return result;
        }
    }
}
