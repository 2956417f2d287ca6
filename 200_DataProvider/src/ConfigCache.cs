/*
 * Keeps one TypeDetector per name, all built with the same Options, and records each name in names
 * on the call that first resolves it. Resolve is the only method that creates detectors. GetText
 * and GetLength only read existing ones, so for a name Resolve has not yet seen they return
 * "unknown" and -1.
 */
namespace DataProvider {
    internal class ConfigCache {
        /// <summary>
        /// The parameterless form builds a fresh Options, so every option takes its declared
        /// default.
        /// </summary>
        public ConfigCache() : this(new Options()) { }
        public ConfigCache(Options options) {
            entries = new ConnectionProperties<string, TypeDetector>();
            names = new RecordList2<string>();
            this.options = options;
        }
        public ConnectionProperties<string, TypeDetector> GetEntries() {
            ConnectionProperties<string, TypeDetector> result = entries;
            return result;
        }
        public RecordList2<string> GetNames() {
            RecordList2<string> result = names;
            return result;
        }
        /// <summary>
        /// For a name ContainsKey reports, the answer comes from the detector j returns for it; no
        /// detector is created here.
        /// </summary>
        public string GetText(string name) {
            string result;
            if (entries.ContainsKey((object)name)) {
                result = entries.j(name).GetTypeName();
            } else {
                result = "unknown";
            }
            return result;
        }
        public int GetLength(string name) {
            int result;
            if (entries.ContainsKey((object)name)) {
                result = entries.j(name).GetMaxLength();
            } else {
                result = -1;
            }
            return result;
        }
        public string Resolve(string name, string value) {
            TypeDetector detector;
            string detected, result;
            if (entries.ContainsKey((object)name)) {
                result = entries.j(name).Detect(value);
            } else {
                detector = new TypeDetector(name, this.options);
                detected = detector.Detect(value);
                entries.I(name, detector);
                names.Add(name);
                result = detected;
            }
            return result;
        }
        private ConnectionProperties<string, TypeDetector> entries;
        private RecordList2<string> names;
        private Options options;
    }
}
