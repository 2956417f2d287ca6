/*
 * Feeds response text to a JsonStreamIndexed that turns it into records. Configure loads operation
 * settings and builds the stream if none was assigned, Start hands it the repeat keys and the
 * element paths with aggregates merged in, WriteChars streams text, and Finish closes it.
 */
namespace ConnectionProperties {
    internal class JsonRecordWriter : RowParserBase {
        public JsonStreamIndexed JsonWriter;
        public JsonRecordWriter() {
        }

        public JsonRecordWriter(ContextHandle a) : base(a) {
        }

        public override void CreateReader() {
            base.CreateReader();
            JsonWriter.SetReader(this.Reader);
        }

        public override void AppendText(string a) {
            JsonWriter.SetContentType(a);
        }

        public override void Configure(ContextHandle a) {
            LoadOpSettings(a);
            if (JsonWriter == null) {
                JsonWriter = new JsonStreamIndexed(a);
            }

            // Sub-repeat paths join the repeat list that Start passes to ResetKeys.
            RepeatElements.AddAll(SubRepeatElements);
        }

        public override void WriteObject(object a) {
            if (a == null || !(a is IRecordHandler)) {
                return;
            }
            JsonWriter.Attach((IRowSource)a);
        }

        public override void Start() {
            JsonWriter.ResetKeys(RepeatElements);
            // Aggregates are copied into Elements key by key, so one ScanInput call covers element
            // and aggregate paths together.
            if (Aggregates.Count() > 0) {
                ChildIterator keys = Aggregates.Keys();
                while (keys.MoveNext()) {
                    string key = (string)keys.Current();
                    string value = (string)Aggregates.Get(key);
                    this.Elements.Put(key, value);
                }
            }

            JsonWriter.ScanInput(this.Elements);
        }

        public override void WriteChars(char[] a, int b, int c) {
            JsonWriter.Write(a, b, c);
        }

        public override void Finish() {
            // Finish tolerates a writer that was never configured.
            if (JsonWriter != null) {
                JsonWriter.Close();
            }
        }

        public override string GetFilePath() {
            var ret = JsonWriter.GetPath();
            return ret;
        }
    }
}
