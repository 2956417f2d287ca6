/*
 * Feeds response text into an XmlAggregator that groups elements into records. Configure sets up
 * the aggregator with parent paths, aggregates and delimited columns, Start registers the element
 * paths under the repeat elements, WriteChars streams text, and Finish closes the aggregator and
 * stores the resulting row count.
 */
namespace ConnectionProperties {
    internal class XmlRecordWriter : RowParserBase {
        public XmlAggregator XmlWriter;
        public XmlRecordWriter() {
        }

        public XmlRecordWriter(ContextHandle b) : base(b) {
        }

        public override void CreateReader() {
            base.CreateReader();
            XmlWriter.SetReader(this.Reader);
        }

        public override void AppendText(string b) {
            XmlWriter.SetContentType(b);
        }

        public override void Configure(ContextHandle b) {
            if (XmlWriter == null) {
                XmlWriter = new XmlAggregator(b);
            }

            XmlWriter.SetIgnoreEmpty(true);
            XmlWriter.SetUniqueOnly(false);
            LoadOpSettings(b);
            // Exactly one sub-repeat path uses SetParentPath; zero or several go through
            // SetParentPaths.
            if (SubRepeatElements.Size() == 1) {
                // Optimize the frequent path of a single parent
                XmlWriter.SetParentPath(SubRepeatElements.ItemAt(0));
            }
            else {
                XmlWriter.SetParentPaths(SubRepeatElements);
            }

            XmlWriter.SetAggregates(Aggregates);
            XmlWriter.SetDelimited(DelimitedColumns);
        }

        public override void WriteObject(object b) {
            if (b == null || !(b is IRecordHandler)) {
                return;
            }
            // Only IRecordHandler objects are attached; anything else is ignored.
            XmlWriter.Attach((IRecordHandler)b);
        }

        public override void Start() {
            // Same split for repeat elements: exactly one uses AddChildPath, otherwise
            // AddChildPaths.
            if (RepeatElements.Size() == 1) {
                // Optimize the frequent path of a single child
                XmlWriter.AddChildPath(this.Elements, RepeatElements.ItemAt(0), true);
            }
            else {
                XmlWriter.AddChildPaths(this.Elements, RepeatElements, true);
            }
        }

        public override void WriteChars(char[] b, int c, int e) {
            XmlWriter.Write(b, c, e);
        }

        public override void Finish() {
            // Close returns the row count; when the writer has no reader, zero or one rows make
            // RequestOperation.HandleError check the raw response.
            RowCount = XmlWriter.Close();
            if (XmlWriter != null) {
                XmlWriter.Validate();
            }
        }
    }
}
