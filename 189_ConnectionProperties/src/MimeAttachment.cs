/*
 * One MIME attachment part. The body, file name and display name go to the MimeEntity base, while
 * content id, disposition and an optional folder are kept as fields here. The folder is used only
 * by the GetFullPath override.
 */
namespace ConnectionProperties
{
    internal sealed class MimeAttachment : MimeEntity
    {
        private string contentId = "";
        private string disposition = "";
        private string folder = "";
        public MimeAttachment(bool flag, MessageHeaderSet owner) : base(flag, owner)
        {
        }
        public MimeAttachment() : this(BinaryDefaults.Y, "", "", "", "")
        {
        }
        public MimeAttachment(byte[] body, string fileName, string dispositionValue, string id, string displayName)
        {
            this.SetBody(body);
            this.SetFileName(fileName);
            this.SetDisplayName(displayName);
            this.SetContentId(id);
            this.SetDisposition(dispositionValue);
            base.H(2);
            a("attachment");
            // The name is applied a second time after the base.H(2) and a("attachment") calls that
            // come between the two SetFileName calls.
            this.SetFileName(fileName);
        }
        public void SetBody(byte[] body)
        {
            base.z(body);
        }
        public void SetContentId(string id)
        {
            this.contentId = id;
        }
        public string GetContentId()
        {
            string result = this.contentId;
            return result;
        }
        public override void SetFileName(string fileName)
        {
            // Every file-name change, including both calls in the constructor, goes to both
            // base.SetFileName and base.hK.
            base.SetFileName(fileName);
            base.hK(fileName);
        }
        public string GetPath()
        {
            // Calls base.GetFullPath directly, so it skips the folder step in the override below.
            string result = base.GetFullPath();
            return result;
        }
        public override string GetFullPath()
        {
            // The folder step runs only while base.fml is false. An empty base.g is first set from
            // z(). If a folder is set, CollectionUtil.X is called with the two locators, and
            // base.g becomes the target built by Path.Combine of the folder and
            // FileLocator(base.g).a().
            if (!base.fml)
            {
                string text = this.z();
                if (base.g.Length == 0)
                {
                    base.g = text;
                }
                if (this.folder.Length > 0)
                {
                    FileLocator source = new FileLocator(text);
                    FileLocator target = new FileLocator(System.IO.Path.Combine(this.folder, new FileLocator(base.g).a()));
                    CollectionUtil.X(source, target);
                    base.g = target.y();
                }
            }
            string result = base.GetFullPath();
            return result;
        }
        public void SetDisposition(string value)
        {
            this.disposition = value;
        }
        public string GetDisposition()
        {
            string result = this.disposition;
            return result;
        }
        public void SetDisplayName(string name)
        {
            base.e(name);
        }
        public string GetMimeType()
        {
            string result = this.C();
            return result;
        }
        public void SetFolder(string path)
        {
            this.folder = path;
        }
    }
}
