/*
 * Carries one document's bytes and its MIME metadata: content type, title, file name, subject and
 * charset. Setting the content type also picks the charset out of its parameters, and setting the
 * document title also derives the file name from it. The two-argument constructor applies both of
 * these setters, and the three-argument one then overrides the derived file name. Null content
 * falls back to ByteDefaults.F.
 */
namespace BigQueryConnector {
    using System;
    using System.Data.Common;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Windows.Forms;
    
    
    internal class MimeContent : SchemaItemBase {
        
        private byte[] content;
        
        private string contentType;
        
        private string title;
        
        private string fileName;
        
        private string subject;
        
        private string charset;
        
        /// <summary>
        /// These two streams start null and are only read through their getters here.
        /// </summary>
        private IArchiveStream inputStream;
        
        private IArchiveStream outputStream;
        
        public MimeContent() {
            this.content = ByteDefaults.F;
            this.contentType = "application/edi-x12";
            this.title = "";
            this.fileName = "rfc1767.edi";
            this.subject = "";
            this.charset = null;
            this.inputStream = null;
            this.outputStream = null;
        }
        
        /// <summary>
        /// The defaults are set first so that the title and content-type setters can overwrite
        /// them; the title setter also replaces fileName when it derives a non-empty name.
        /// </summary>
        public MimeContent(string documentTitle, string documentContentType) {
            this.content = ByteDefaults.F;
            this.contentType = "application/edi-x12";
            this.title = "";
            this.fileName = "rfc1767.edi";
            this.subject = "";
            this.charset = null;
            this.inputStream = null;
            this.outputStream = null;
            this.SetDocumentTitle(documentTitle);
            this.SetContentType(documentContentType);
        }
        
        /// <summary>
        /// The explicit file name is applied after the chained constructor, so it overrides the
        /// name derived from the title.
        /// </summary>
        public MimeContent(string documentTitle, string documentContentType, string documentFileName) : 
                this(documentTitle, documentContentType) {
            this.SetFileName(documentFileName);
        }
        
        public byte[] GetContent() {
            byte[] value;
            value = this.content;
            return value;
        }
        
        public void SetContent(byte[] value) {
            this.content = ((value == null) 
                        ? ByteDefaults.F : value);
        }
        
        public string GetContentType() {
            string value;
            value = this.contentType;
            return value;
        }
        
        /// <summary>
        /// The value is passed to ContentTypeParameter.E, and each returned parameter whose
        /// t("charset") is true overwrites charset with its W(). The last match wins, and with no
        /// match the earlier charset stays.
        /// </summary>
        public void SetContentType(string value) {
            this.contentType = value;
            EntryList parameters;
            parameters = ContentTypeParameter.E(value);
            for (int position = 0; (position < parameters.Count); position = (position + 1)) {
                ContentTypeParameter parameter;
                parameter = ((ContentTypeParameter)(parameters[position]));
                if ((parameter.t("charset") == true)) {
                    this.charset = parameter.W();
                }
            }
        }
        
        public string GetDocumentTitle() {
            string value;
            value = this.title;
            return value;
        }
        
        public void SetDocumentTitle(string value) {
            this.title = value;
            // SetFileName ignores a null or empty result, so the previous file name is kept in
            // that case.
            this.SetFileName(new ArchivePath(value).h());
        }
        
        /// <summary>
        /// Unlike SetDocumentTitle, this leaves the file name alone.
        /// </summary>
        public void SetTitle(string value) {
            this.title = value;
        }
        
        public void SetDocumentSubject(string value) {
            this.subject = value;
        }
        
        public IArchiveStream GetInputStream() {
            IArchiveStream stream;
            stream = this.inputStream;
            return stream;
        }
        
        public IArchiveStream GetOutputStream() {
            IArchiveStream stream;
            stream = this.outputStream;
            return stream;
        }
        
        public string GetFileName() {
            string value;
            value = this.fileName;
            return value;
        }
        
        /// <summary>
        /// Null or empty input keeps the current file name. Otherwise leading and trailing double
        /// quotes are skipped, and the range between start and end goes to TextUtil.CC.
        /// </summary>
        public void SetFileName(string value) {
            if (((value != null) 
                        && value.Equals("") == false)) {
                int start;
                start = 0;
                int end;
                end = value.Length;
                // For a seven-character value made of a.edi wrapped in quotes, start becomes 1 and
                // end becomes 6; for a value of two quotes, start is 2 and end stays 2.
                while (((start < value.Length) 
                            && value[start] == '"')) {
                    start = (start + 1);
                }
                while (((end > start) 
                            && value[(end - 1)] == '"')) {
                    end = (end - 1);
                }
                this.fileName = TextUtil.CC(value, start, end);
            }
        }
        
        /// <summary>
        /// The display-name pair reads and writes the charset field, the same field SetContentType
        /// fills from a charset parameter.
        /// </summary>
        public void SetDisplayName(string value) {
            this.charset = value;
        }
        
        public override string GetDisplayName() {
            string value;
            value = this.charset;
            return value;
        }
    }
}
