/*
 * Adapts the row parser callbacks to a JsonStream that turns JSON text into records. Configure
 * picks the stream, Start primes it with repeat keys and element paths, WriteChars feeds it text,
 * and Finish closes it. Subclasses may assign RecordWriter before calling base Configure to choose
 * another stream type.
 */
namespace ConnectionProperties {
    internal class GenericRecordWriter : RowParserBase {
        public JsonStream RecordWriter;
        public GenericRecordWriter() {
        }

        public GenericRecordWriter(ContextHandle a) : base(a) {
        }

        public override void CreateReader() {
            base.CreateReader();
            // The stream is handed the reader the base just created, so both work from the same
            // reader.
            this.RecordWriter.SetReader(this.Reader);
        }

        public override void AppendText(string a) {
            this.RecordWriter.SetContentType(a);
        }

        public override void Configure(ContextHandle a) {
            LoadOpSettings(a);
            if (this.RecordWriter == null) {
                // Only built when a subclass has not set one; any aggregate path switches to the
                // indexed stream.
                this.RecordWriter = Aggregates.Count() == 0 ? new JsonStream(a) : new JsonStreamIndexed(a);
            }

            // Sub-repeat paths are merged into the repeat list before Start passes it to
            // ResetKeys.
            RepeatElements.AddAll(SubRepeatElements);
            if (Aggregates.Count() > 0) {
                this.RecordWriter.ScanInput(Aggregates);
            }

            // PushRepeatPath is read through ToBoolean with false as the default.
            this.RecordWriter.SetPushRepeatPath(PropertyNameValidator.ToBoolean(a.GetProperty("PushRepeatPath"), false));
        }

        public override void WriteObject(object a) {
            // Objects that are not IRowSource are ignored silently.
            if (a == null || !(a is IRowSource)) {
                return;
            }
            this.RecordWriter.Attach((IRowSource)a);
        }

        public override void Start() {
            this.RecordWriter.ResetKeys(RepeatElements);
            this.RecordWriter.ScanInput(this.Elements);
        }

        public override void WriteChars(char[] a, int b, int c) {
            this.RecordWriter.Write(a, b, c);
        }

        public override void Finish() {
            // Finish tolerates a writer that was never configured.
            if (this.RecordWriter != null) {
                this.RecordWriter.Close();
            }
        }

        public override string GetFilePath() {
            var ret = this.RecordWriter.GetPath();
            return ret;
        }
    }
}
