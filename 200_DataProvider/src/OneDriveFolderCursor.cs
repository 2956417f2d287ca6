/*
 * Adds path-based operations on top of the DriveItemRequest base. Most public methods pass the
 * path aa to SetEncryptionKey and then run one base operation, such as Download, ListItems,
 * UpdateItem, UploadFile or base.RenameOrMove. Several methods first resolve a path to a DriveItem
 * and make it the only entry in GetResourceItems. The resource list, local file, remote id and
 * resume flag stay on this object between calls.
 */
using System.Data.Common;
using System.Data.SqlTypes;

namespace DataProvider {
    internal sealed class OneDriveFolderCursor : DriveItemRequest {
        private TransferClient client;
        /// <summary>
        /// -1 means no item is chosen; LoadItem uses it only when it falls within
        /// 0..GetResourceCount()-1.
        /// </summary>
        private int resourceIndex;

        public OneDriveFolderCursor(object aa, object ab, TransferClient ac) : base(aa, ab) {
            this.client = ac;
            this.resourceIndex = -1;
        }

        /// <summary>
        /// A bare OneDriveResourceIndex key returns the index as text. A key with a value sets the
        /// index and returns an empty string. Any other key goes to the base.
        /// </summary>
        protected internal override string ProcessOption(ConfigEntry aa) {
            string ab;

            if (aa.KeyIs("OneDriveResourceIndex")) {
                if (aa.IsBareKey()) {
                    ab = resourceIndex.ToString();
                } else {
                    resourceIndex = aa.GetInt();
                    ab = "";
                }
            } else {
                ab = base.ProcessOption(aa);
            }

            return ab;
        }

        public void ReloadPath(string aa) {
            this.SetEncryptionKey(aa);
            this.Delete();
        }

        public void LoadItem(string aa) {
            try {
                DriveItem ab = new DriveItem(), ac;

                // The indexed shared item is used only when shared resources are listed and the
                // index is in range. Otherwise the path is looked up and becomes the single
                // resource item.
                if (this.GetListSharedResources() && resourceIndex >= 0 && resourceIndex < this.GetResourceCount()) {
                    ac = this.GetResourceItem(resourceIndex);
                    this.SetLocalFile(ac.GetPath());
                    this.SetRemoteId(ac.GetId());
                } else {
                    this.LoadItem("", aa, "", ab);
                    this.GetResourceItems().Clear();
                    this.GetResourceItems().Add(ab);
                }
            } finally {
            }

            try {
                this.SetEncryptionKey(aa);
                this.Download();
            } finally {
                // These are cleared even if Download throws, so neither value carries over to the
                // next call.
                this.SetLocalFile("");
                this.SetRemoteId("");
            }
        }

        public bool SetSearchLink(string aa) {
            DriveItem ab = new DriveItem();

            try {
                this.LoadItem("", aa, "", ab);
                return true;
            } catch (ArchiveException) {
            }

            return false;
        }

        public void CreateFolder(string aa) {
            this.SetEncryptionKey(aa);

            // ListItems runs at least once.
            do {
                this.ListItems();
            } while (this.SetMaxResults(this.GetFolderLink()) > 0);
        }

        public void WriteAttribute(string aa, string ab) {
            this.SetEncryptionKey(aa);
            base.CreateFolder(ab);
        }

        public void SetCreateLinkScope(string aa) {
            this.ReloadPath(aa);
        }

        public void RenameOrMove(string aa, string ab) {
            DriveItem ac = new DriveItem();

            this.LoadItem("", aa, "", ac);
            ac.SetName(ab);

            this.GetResourceItems().Clear();
            this.GetResourceItems().Add(ac);

            this.SetEncryptionKey(aa);
            this.UpdateItem();
        }

        public void ExecuteWithMode(string aa, string ab) {
            this.SetEncryptionKey(aa);
            this.SetResumeEnabled(true);
            this.UploadFile(ab);
        }

        public void ApplyParsedPair(string aa, string ab) {
            DriveItem ac = new DriveItem(), ae = new DriveItem();
            TextBuilder ag = new TextBuilder(), ah = new TextBuilder();

            // ag receives the part before the last segment, which is looked up below for its id;
            // ah receives the new name.
            TransferBase.SplitLastSegment(ab, ag, ah, true);

            this.LoadItem("", aa, "", ac);
            this.LoadItem("", ag.GetText(), "", ae);

            this.SetEncryptionKey(aa);
            this.SetRemoteId(ac.GetId());
            base.RenameOrMove(ae.GetId(), ah.GetText());
        }
    }
}
