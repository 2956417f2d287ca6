/*
 * Holds per-request settings gathered from an input item: request type, post data, URLs, the
 * transform-sink flag, and the path lists and maps that record writers use to find rows and
 * columns. LoadFrom fills each setting only while it is still empty, so values set earlier, by
 * setters or an earlier LoadFrom, win over later input. The getters hand out the live collections,
 * so callers that change them change the settings.
 */
namespace ConnectionProperties {
    internal class OperationSettings : ClientSettings {
        private string requestType = "";
        public string GetRequestType() {
            var ret = requestType;
            return ret;
        }

        public void SetRequestType(string a) {
            requestType = a;
        }

        private string baseUrl = "";
        private string postData = "";
        private bool useTransformSink = false;
        private ContextVariables<string, string> elementPaths = new ContextVariables<string, string>();
        private ContextVariables<string, string> aggregatePaths = new ContextVariables<string, string>();
        private ContextVariables<string, string> delimitedPaths = new ContextVariables<string, string>();
        private ItemList2<string> subRepeatElements = new ItemList2<string>();
        private ItemList2<string> repeatElements = new ItemList2<string>();
        /// <summary>
        /// Starts as UnSupported until a writer's kind is stored through SetDataFormat.
        /// </summary>
        protected internal ParserKind DataFormat = ParserKind.UnSupported;
        private string reserved = "";
        private ContextVariables<string, string> reservedMap = new ContextVariables<string, string>();
        public ContextVariables<string, string> GetElementPaths() {
            var ret = elementPaths;
            return ret;
        }

        public ContextVariables<string, string> GetAggregatePaths() {
            var ret = aggregatePaths;
            return ret;
        }

        /// <summary>
        /// The second argument becomes the key and the first the value: AddAggregatePath("x", "y")
        /// maps "y" to "x".
        /// </summary>
        public void AddAggregatePath(string a, string b) {
            aggregatePaths.Put(b, a);
        }

        public ContextVariables<string, string> GetDelimitedPaths() {
            var ret = delimitedPaths;
            return ret;
        }

        /// <summary>
        /// Same argument order as AddAggregatePath: the second argument is the key.
        /// </summary>
        public void AddDelimitedPath(string a, string b) {
            delimitedPaths.Put(b, a);
        }

        public ItemList2<string> GetSubRepeatElements() {
            var ret = subRepeatElements;
            return ret;
        }

        public ItemList2<string> GetRepeatElementPaths() {
            var ret = repeatElements;
            return ret;
        }

        /// <summary>
        /// Appends without checking for duplicates; once the list is non-empty LoadFrom no longer
        /// reads repeatelementxpath.
        /// </summary>
        public void AddRepeatElement(string a) {
            repeatElements.Add(a);
        }

        public string GetPostData() {
            var ret = postData;
            return ret;
        }

        public bool UsesTransformSink() {
            var ret = useTransformSink;
            return ret;
        }

        public ParserKind GetDataFormat() {
            var ret = DataFormat;
            return ret;
        }

        public void SetDataFormat(ParserKind a) {
            DataFormat = a;
        }

        public void LoadFrom(IItem a) {
            // Example: if requestType is already "GET", an input requesttype of "POST" is ignored;
            // if it is empty, "POST" is taken.
            if (PropertyNameValidator.IsNullOrEmpty(requestType) && !PropertyNameValidator.IsNullOrEmpty(a.GetAttr("requesttype"))) {
                requestType = a.GetAttr("requesttype");
            }

            if (PropertyNameValidator.IsNullOrEmpty(postData) && !PropertyNameValidator.IsNullOrEmpty(a.GetAttr("postdata"))) {
                postData = a.GetAttr("postdata");
            }

            if (PropertyNameValidator.IsNullOrEmpty(baseUrl) && !PropertyNameValidator.IsNullOrEmpty(a.GetAttr("baseurl"))) {
                baseUrl = a.GetAttr("baseurl");
            }

            if (PropertyNameValidator.IsNullOrEmpty(Url) && !PropertyNameValidator.IsNullOrEmpty(a.GetAttr("url"))) {
                Url = a.GetAttr("url");
            }

            // Only read while the flag is false, so once true later input cannot reset it to
            // false.
            if (!useTransformSink && !PropertyNameValidator.IsNullOrEmpty(a.GetAttr("usetransformsink"))) {
                useTransformSink = PropertyNameValidator.ParseBoolean(a.GetAttr("usetransformsink"), false);
            }

            // Multi-valued attributes are copied in index order, and only while the list is still
            // empty, so lists never merge across calls.
            if (repeatElements.Size() == 0) {
                int i;
                for (i = 0; i < a.GetAttrCount("repeatelementxpath"); i++) {
                    this.repeatElements.Add(a.GetAttrAt("repeatelementxpath", i));
                }
            }

            if (subRepeatElements.Size() == 0) {
                int i;
                for (i = 0; i < a.GetAttrCount("subrepeatelement"); i++) {
                    this.subRepeatElements.Add(a.GetAttrAt("subrepeatelement", i));
                }
            }

            if (elementPaths.Count() == 0) {
                int i;
                // The count comes from elementname while keys are read from elementpath at the
                // same index, so the two attributes must line up: elementpath[i] becomes the key
                // and elementname[i] its value.
                for (i = 0; i < a.GetAttrCount("elementname"); i++) {
                    this.elementPaths.Put(a.GetAttrAt("elementpath", i), a.GetAttrAt("elementname", i));
                }
            }

            if (aggregatePaths.Count() == 0) {
                int i;
                // Counted by aggregatepath; aggregatepath[i] is the key and aggregatename[i] the
                // value.
                for (i = 0; i < a.GetAttrCount("aggregatepath"); i++) {
                    this.aggregatePaths.Put(a.GetAttrAt("aggregatepath", i), a.GetAttrAt("aggregatename", i));
                }
            }

            if (delimitedPaths.Count() == 0) {
                int i;
                // Counted by delimitedpath; delimitedname at the same index supplies each value.
                for (i = 0; i < a.GetAttrCount("delimitedpath"); i++) {
                    // Like the element and aggregate maps, this one is keyed by path, with the
                    // name as value.
                    this.delimitedPaths.Put(a.GetAttrAt("delimitedpath", i), a.GetAttrAt("delimitedname", i));
                }
            }
        }
    }
}
