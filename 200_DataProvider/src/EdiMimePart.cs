/*
 * Holds one MIME body part for EDI data: its content bytes, content type, content and file names,
 * description and charset. Setting the content type also pulls any charset parameter out of it.
 * Setting the content name also derives the file name from it, so both setters overwrite values
 * set earlier. SetRawContentName changes only the name.
 */
using System;
namespace DataProvider {
    internal class EdiMimePart : BaseComponent {
        private byte[] content = EnvironmentInfo.EmptyBytes;
        private String contentType = "application/edi-x12";
        private String contentName = "";
        private String fileName = "rfc1767.edi";
        private String description = "";
        private String charset = null;
        private StreamWrapper header = null;
        private StreamWrapper trailer = null;
        public EdiMimePart() {
        }
        public EdiMimePart(String path, String format) {
            SetContentName(path);
            SetContentType(format);
        }
        public EdiMimePart(String path, String format, String name) : this(path, format) {
            SetFileName(name);
        }
        public byte[] IsEnabled() {
            byte[] result = content;
            return result;
        }
        public void SetContent(byte[] v) {
            // Null content is stored as the shared empty array instead.
            content = (v == null) ? EnvironmentInfo.EmptyBytes : v;
        }
        public String GetContentType() {
            String result = contentType;
            return result;
        }
        public void SetContentType(String value) {
            contentType = value;
            // When several charset parameters appear, the last one wins. With none, the earlier
            // charset is kept.
            ItemList al = MlstFact.ParseFacts(value);
            for (int lcv = 0; lcv < al.Count; lcv++) {
                MlstFact mime = (MlstFact)al[lcv];
                if (mime.KeyMatches("charset")) {
                    charset = mime.GetValue();
                }
            }
        }
        public String GetContentName() {
            String result = this.contentName;
            return result;
        }
        public void SetContentName(String value) {
            this.contentName = value;
            // The file name is taken from the path through FileHandle, then passed through
            // SetFileName's quote stripping.
            SetFileName(new FileHandle(value).GetFileName());
        }
        public void SetRawContentName(String value) {
            this.contentName = value;
        }
        public void SetDescription(String value) {
            description = value;
        }
        public StreamWrapper GetHeader() {
            StreamWrapper result = header;
            return result;
        }
        public StreamWrapper GetTrailer() {
            StreamWrapper result = trailer;
            return result;
        }
        public String GetFileName() {
            String result = this.fileName;
            return result;
        }
        public void SetFileName(String value) {
            // Null or empty input leaves the file name unchanged. Otherwise leading and trailing
            // double quotes are stripped, so a name wrapped in quotes is stored without them.
            if (value != null && !value.Equals("")) {
                int start = 0;
                int end = value.Length;
                while (start < value.Length && value[start] == '"') {
                    start++;
                }
                while (end > start && value[end - 1] == '"') {
                    end--;
                }
                this.fileName = StringHelper.Substring(value, start, end);
            }
        }
        public void SetCharset(String value) {
            charset = value;
        }
        public override String GetCharset() {
            String result = charset;
            return result;
        }
    }
}
