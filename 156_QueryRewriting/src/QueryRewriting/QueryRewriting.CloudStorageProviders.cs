/*
 * Gives several cloud storage providers a common set of path-based file operations and passes
 * their callbacks on to an optional listener. Each public operation first calls
 * TransferCore.SplitPath to split the caller's path into two TextBuilder2 parts. The first part
 * goes to R, through RequireRemotePath wherever an empty value must be refused. The second part
 * then goes to a base call such as qc, qh, ql, qa or D. The provider bases create three
 * ObjectList2 instances in their constructors and return them through the Get* overrides; paged
 * loops read GetChildEntries again after each ck call. GetConfigValue overrides refuse some
 * property names with error 202 and pass the rest to the base, and the last class routes TLS
 * client events to stunClient.
 */
namespace QueryRewriting
{
    internal sealed partial class GoogleStorage : GoogleCloudStorageClient
    {
        /// <summary>
        /// The third argument is stored in owner; the first two go to the base constructor
        /// unchanged.
        /// </summary>
        public GoogleStorage(object ap, object aq, CloudFileClient be) : base(ap, aq)
        {
            owner = be;
        }

        /// <summary>
        /// Returns true when the calls below finish without a PgpException and false when one is
        /// thrown; any other exception type reaches the caller. An empty second part calls SG, and
        /// a non-empty one is passed to qc. SplitPath and R run before the try in this class, so a
        /// PgpException from them reaches the caller instead of becoming false.
        /// </summary>
        public bool TryDownload(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            R(aq.b());

            bool bg;

            try
            {
                bool bh = !(be.S() == 0);

                if (!bh)
                {
                    SG();
                }
                else
                {
                    qc(be.b());
                }

                bg = true;
            }
            catch (PgpException)
            {
                bg = false;
            }

            return bg;
        }
        /// <summary>
        /// Yields true only when qc returns for the given value without a PgpException. Any
        /// PgpException gives false, whatever its code, so a failure for another reason looks the
        /// same as a missing item.
        /// </summary>
        private bool ObjectExists(string ap)
        {
            bool be;

            try
            {
                qc(ap);

                be = true;
            }
            catch (PgpException)
            {
                be = false;
            }

            return be;
        }
        /// <summary>
        /// Throws error 604 for an empty first part before anything reaches R. Every caller in this
        /// class therefore stops before its own base call when the caller's path has no first part.
        /// </summary>
        private void RequireRemotePath(TextBuilder2 ap)
        {
            bool aq = !(ap.S() == 0);

            if (!aq)
            {
                throw new PgpException(604, "RemotePath must be specified.");
            }

            R(ap.b());
        }

        /// <summary>
        /// The first part is checked and passed to R before qh gets the second part. An empty first
        /// part throws 604 and qh is never called; an empty second part is not checked and reaches
        /// qh as split.
        /// </summary>
        public void DeleteFile(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            qh(be.b());
        }

        /// <summary>
        /// Unlike CreateFolder and ClearFolder, no "/" is added here, so ql receives the second
        /// part exactly as SplitPath produced it.
        /// </summary>
        public void DeleteFolder(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            ql(be.b());
        }

        /// <summary>
        /// An empty first part calls cS and returns without the paged loop or the cleanup.
        /// Otherwise R gets the first part, and l("/") is set only when aq is false. For a
        /// non-empty second part, bf.R("/") runs unless bf.yc("/") is already true; the result goes
        /// to b and qg(true) is set. ck then runs at least once and repeats while W(Si()) is above
        /// zero.
        /// </summary>
        public void EnumerateFolder(string ap, bool aq)
        {
            TextBuilder2 be = new TextBuilder2();

            TextBuilder2 bf = new TextBuilder2();

            TransferCore.SplitPath(ap, be, bf, true);

            bool bg = !(be.S() == 0);

            if (!bg)
            {
                cS();
            }
            else
            {
                R(be.b());

                bg = aq;

                if (!bg)
                {
                    l("/");
                }

                // bg is reused here, and true now means the second part is empty, so the block
                // below runs only for a non-empty part.
                bg = bf.S() <= 0;

                if (!bg)
                {
                    bg = bf.yc("/");

                    if (!bg)
                    {
                        bf.R("/");
                    }

                    b(bf.b());

                    qg(true);
                }

                // The finally sets l, b and c back to "" and calls qg(false) even when ck or W
                // throws, so none of the settings made above carry over to later calls. The
                // finally also runs when l or b was never set in this call.
                try
                {
                    do
                    {
                        ck();

                        bg = W(Si()) > 0;
                    }
                    while (bg);
                }
                finally
                {
                    l("");

                    b("");

                    base.c("");

                    qg(false);
                }
            }
        }

        /// <summary>
        /// After the first part passes RequireRemotePath, an empty second part calls SO. Otherwise
        /// be.R("/") runs unless be.yc("/") is true, and qa gets the result.
        /// </summary>
        public void CreateFolder(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            bool bf = !(be.S() == 0);

            if (!bf)
            {
                SO();
            }
            else
            {
                bf = be.yc("/");

                if (!bf)
                {
                    be.R("/");
                }

                qa(be.b());
            }
        }

        /// <summary>
        /// An empty first part throws 604 before anything is deleted. With a non-empty second part,
        /// only one qh call is made, on that part after be.R("/") unless yc("/") holds. The paged
        /// deletion runs only when the second part is empty.
        /// </summary>
        public void ClearFolder(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            int bf;

            // When clearing the top level, every child entry of every ck page is deleted by its
            // GetRegion value, then SZ runs.
            bool bg = !(be.S() == 0);

            if (!bg)
            {
                do
                {
                    ck();

                    // GetChildEntries is read again on every test, so the bound follows the list
                    // as it stands after each qh call. Each entry must be a RequestSettings2, or
                    // the cast throws InvalidCastException and stops the clear partway.
                    for (bf = 0; bf < GetChildEntries().Count; bf++)
                    {
                        qh(((RequestSettings2)GetChildEntries()[bf]).GetRegion());
                    }
                }
                while (W(Si()) > 0);

                // SZ runs once, after the last page, and is skipped when ck, qh or W throws inside
                // the loop.
                SZ();
            }
            else
            {
                bg = be.yc("/");

                if (!bg)
                {
                    be.R("/");
                }

                qh(be.b());
            }
        }

        /// <summary>
        /// Throws 601 for any arguments; no split or check runs first.
        /// </summary>
        public void RenameFile(string ap, string aq)
        {
            throw new PgpException(601, "RenameFile is not supported for GoogleStorage.");
        }

        /// <summary>
        /// aq allows replacing an existing item. When aq is false, ObjectExists is asked about the
        /// second part, and a true answer stops the call with 608. With aq true, || stops at the
        /// first operand, so qc is not called at all. Because ObjectExists turns any PgpException
        /// into false, a failing qc lets the copy go ahead.
        /// </summary>
        public void CopyFile(string ap, bool aq)
        {
            TextBuilder2 be = new TextBuilder2();

            TextBuilder2 bf = new TextBuilder2();

            TransferCore.SplitPath(ap, be, bf, true);

            RequireRemotePath(be);

            bool bg = aq || !ObjectExists(bf.b());

            if (!bg)
            {
                throw new PgpException(608, "Item with the same name already exists.");
            }

            qa(bf.b());
        }

        /// <summary>
        /// The destination's first part is checked before the source's, so when both are empty the
        /// 604 is raised for aq. R is called last with the source's first part. D then receives the
        /// source's second part followed by both parts of the destination. Empty second parts are
        /// not checked here.
        /// </summary>
        public void MoveFile(string ap, string aq)
        {
            TextBuilder2 be = new TextBuilder2();

            TextBuilder2 bf = new TextBuilder2();

            TextBuilder2 bg = new TextBuilder2();

            TextBuilder2 bh = new TextBuilder2();

            TransferCore.SplitPath(ap, be, bf, true);

            TransferCore.SplitPath(aq, bg, bh, true);

            RequireRemotePath(bg);

            RequireRemotePath(be);

            D(bf.b(), bg.b(), bh.b());
        }
    }
    internal partial class ConfigurableProviderBase : GenericStorageBase<SignatureFields, RequestSettings2, ObjectInfo2>
    {
        /// <summary>
        /// Creates three separate ObjectList2 instances for the Get* overrides. ap is kept as
        /// eventTarget only when it is a KKK. For any other ap, including null, eventTarget stays
        /// null and the Forward* methods do nothing.
        /// </summary>
        public ConfigurableProviderBase(object ap, object aq) : base(ap, aq, 7)
        {
            folderCache = new ObjectList2();
            childEntries = new ObjectList2();
            pendingEntries = new ObjectList2();
            eventTarget = null;

            bool be = !(ap is KKK);

            if (!be)
            {
                eventTarget = (KKK)ap;
            }
        }

        /// <summary>
        /// Each call returns a new SignatureFields; the three factory overrides keep no state of
        /// their own.
        /// </summary>
        protected internal override SignatureFields CreateFileEntry()
        {
            SignatureFields ap = new SignatureFields();

            return ap;
        }
        protected internal override RequestSettings2 CreateFolderEntry()
        {
            RequestSettings2 ap = new RequestSettings2();

            return ap;
        }
        protected internal override ObjectInfo2 CreateEntryInfo()
        {
            ObjectInfo2 ap = new ObjectInfo2();

            return ap;
        }

        /// <summary>
        /// The three getters return the lists stored in the fields set by the constructor, so paged
        /// code such as ClearFolder works on those stored lists.
        /// </summary>
        protected internal override ObjectList2 GetFolderCache()
        {
            ObjectList2 ap = folderCache;

            return ap;
        }
        protected internal override ObjectList2 GetChildEntries()
        {
            ObjectList2 ap = childEntries;

            return ap;
        }
        protected internal override ObjectList2 GetPendingEntries()
        {
            ObjectList2 ap = pendingEntries;

            return ap;
        }

        /// <summary>
        /// When ap.U is true for any of the five names, error 202 is thrown with ap.Y() inside the
        /// quotes of the message. Any other name is answered by base.GetConfigValue. StorageClass
        /// is not among the five here, so it reaches the base, unlike in S3Storage and
        /// WasabiStorage.
        /// </summary>
        protected internal override string GetConfigValue(ConfigReader ap)
        {
            string aq;

            bool be = !ap.U("EnableTransferAcceleration") && !ap.U("UseTransferAcceleration") && !ap.U("ProductToken") && !ap.U("UserToken") && !ap.U("UseServerSideEncryption");

            if (!be)
            {
                throw new PgpException(202, "Unknown config property name \"" + ap.Y() + "\".");
            }

            aq = base.GetConfigValue(ap);

            return aq;
        }

        /// <summary>
        /// Passes all three arguments to eventTarget.yr unchanged. With no listener the status is
        /// dropped without error.
        /// </summary>
        public override void ForwardStatus(int ap, int aq, bool[] be)
        {
            bool bf = eventTarget == null;

            if (!bf)
            {
                eventTarget.yr(ap, aq, be);
            }
        }

        /// <summary>
        /// Passes all seven arguments to eventTarget.P in the same order, and does nothing when
        /// eventTarget is null.
        /// </summary>
        public override void ForwardTransfer(int ap, string aq, string be, long bf, string bg, string bh, string bk)
        {
            bool bl = eventTarget == null;

            if (!bl)
            {
                eventTarget.P(ap, aq, be, bf, bg, bh, bk);
            }
        }
    }
    internal sealed partial class IbmStorage : ConfigurableProviderBase
    {
        /// <summary>
        /// The third argument is stored in owner; the rest go to ConfigurableProviderBase.
        /// </summary>
        public IbmStorage(object ap, object aq, CloudFileClient be) : base(ap, aq)
        {
            owner = be;
        }

        /// <summary>
        /// Follows the same steps as in GoogleStorage, but SplitPath and R run inside the try. A
        /// PgpException from them therefore also yields false here instead of reaching the caller.
        /// </summary>
        public bool TryDownload(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            bool bg;

            try
            {
                TransferCore.SplitPath(ap, aq, be, true);

                R(aq.b());

                bool bh = !(be.S() == 0);

                if (!bh)
                {
                    SG();
                }
                else
                {
                    qc(be.b());
                }

                bg = true;
            }
            catch (PgpException)
            {
                bg = false;
            }

            return bg;
        }
        /// <summary>
        /// Any PgpException from qc gives false, whatever its code.
        /// </summary>
        private bool ObjectExists(string ap)
        {
            bool be;

            try
            {
                qc(ap);

                be = true;
            }
            catch (PgpException)
            {
                be = false;
            }

            return be;
        }
        /// <summary>
        /// Throws 604 for an empty first part before R is called, so no base call follows in the
        /// caller.
        /// </summary>
        private void RequireRemotePath(TextBuilder2 ap)
        {
            bool aq = !(ap.S() == 0);

            if (!aq)
            {
                throw new PgpException(604, "RemotePath must be specified.");
            }

            R(ap.b());
        }

        /// <summary>
        /// qh gets the second part only after the first part passes RequireRemotePath.
        /// </summary>
        public void DeleteFile(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            qh(be.b());
        }

        /// <summary>
        /// The second part reaches ql as split, with no "/" added.
        /// </summary>
        public void DeleteFolder(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            ql(be.b());
        }

        /// <summary>
        /// Follows the same sequence as in GoogleStorage, with base.b named explicitly both in the
        /// setup and in the finally. An empty first part calls cS and skips the cleanup.
        /// </summary>
        public void EnumerateFolder(string ap, bool aq)
        {
            TextBuilder2 be = new TextBuilder2();

            TextBuilder2 bf = new TextBuilder2();

            TransferCore.SplitPath(ap, be, bf, true);

            bool bg = !(be.S() == 0);

            if (!bg)
            {
                cS();
            }
            else
            {
                R(be.b());

                bg = aq;

                if (!bg)
                {
                    l("/");
                }

                bg = bf.S() <= 0;

                if (!bg)
                {
                    bg = bf.yc("/");

                    if (!bg)
                    {
                        bf.R("/");
                    }

                    base.b(bf.b());

                    qg(true);
                }

                try
                {
                    do
                    {
                        ck();

                        bg = W(Si()) > 0;
                    }
                    while (bg);
                }
                finally
                {
                    l("");

                    base.b("");

                    base.c("");

                    qg(false);
                }
            }
        }

        /// <summary>
        /// An empty second part calls SO; otherwise "/" is given to be.R unless be.yc("/") is true,
        /// and then qa runs.
        /// </summary>
        public void CreateFolder(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            bool bf = !(be.S() == 0);

            if (!bf)
            {
                SO();
            }
            else
            {
                bf = be.yc("/");

                if (!bf)
                {
                    be.R("/");
                }

                qa(be.b());
            }
        }

        /// <summary>
        /// The paged deletion with SZ runs only for an empty second part; a non-empty one gets a
        /// single qh call.
        /// </summary>
        public void ClearFolder(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            int bf;

            bool bg = !(be.S() == 0);

            if (!bg)
            {
                do
                {
                    ck();

                    // The count is read again on each test, and a non-RequestSettings2 entry makes
                    // the cast throw.
                    for (bf = 0; bf < GetChildEntries().Count; bf++)
                    {
                        qh(((RequestSettings2)GetChildEntries()[bf]).GetRegion());
                    }
                }
                while (W(Si()) > 0);

                SZ();
            }
            else
            {
                bg = be.yc("/");

                if (!bg)
                {
                    be.R("/");
                }

                qh(be.b());
            }
        }

        /// <summary>
        /// Throws 601 for any arguments, before any split.
        /// </summary>
        public void RenameFile(string ap, string aq)
        {
            throw new PgpException(601, "RenameFile is not supported for IBMStorage.");
        }

        /// <summary>
        /// With aq false, an existing item stops the call with 608; with aq true, ObjectExists is
        /// never called.
        /// </summary>
        public void CopyFile(string ap, bool aq)
        {
            TextBuilder2 be = new TextBuilder2();

            TextBuilder2 bf = new TextBuilder2();

            TransferCore.SplitPath(ap, be, bf, true);

            RequireRemotePath(be);

            bool bg = aq || !ObjectExists(bf.b());

            if (!bg)
            {
                throw new PgpException(608, "Item with the same name already exists.");
            }

            qa(bf.b());
        }

        /// <summary>
        /// The destination is checked before the source, and R is called last with the source's
        /// first part before D runs.
        /// </summary>
        public void MoveFile(string ap, string aq)
        {
            TextBuilder2 be = new TextBuilder2();

            TextBuilder2 bf = new TextBuilder2();

            TextBuilder2 bg = new TextBuilder2();

            TextBuilder2 bh = new TextBuilder2();

            TransferCore.SplitPath(ap, be, bf, true);

            TransferCore.SplitPath(aq, bg, bh, true);

            RequireRemotePath(bg);

            RequireRemotePath(be);

            D(bf.b(), bg.b(), bh.b());
        }
    }
    internal partial class ExtendedProviderBase : GenericStorageBase<SignatureFields, RequestSettings2, ObjectInfo2>
    {
        /// <summary>
        /// Works like the ConfigurableProviderBase constructor, but passes 9 to the base and keeps
        /// ap as eventTarget only when it is a KKG. Otherwise eventTarget stays null.
        /// </summary>
        public ExtendedProviderBase(object ap, object aq) : base(ap, aq, 9)
        {
            folderCache = new ObjectList2();

            childEntries = new ObjectList2();

            pendingEntries = new ObjectList2();

            eventTarget = null;

            bool be = !(ap is KKG);

            if (!be)
            {
                eventTarget = (KKG)ap;
            }
        }

        /// <summary>
        /// Each factory call returns a fresh instance.
        /// </summary>
        protected internal override SignatureFields CreateFileEntry()
        {
            SignatureFields ap = new SignatureFields();

            return ap;
        }
        protected internal override RequestSettings2 CreateFolderEntry()
        {
            RequestSettings2 ap = new RequestSettings2();

            return ap;
        }
        protected internal override ObjectInfo2 CreateEntryInfo()
        {
            ObjectInfo2 ap = new ObjectInfo2();

            return ap;
        }

        /// <summary>
        /// Returns the list created in the constructor.
        /// </summary>
        protected internal override ObjectList2 GetFolderCache()
        {
            ObjectList2 ap = folderCache;

            return ap;
        }
        protected internal override ObjectList2 GetChildEntries()
        {
            ObjectList2 ap = childEntries;

            return ap;
        }
        protected internal override ObjectList2 GetPendingEntries()
        {
            ObjectList2 ap = pendingEntries;

            return ap;
        }

        /// <summary>
        /// Refuses the same five names with error 202 and sends every other name to the base.
        /// </summary>
        protected internal override string GetConfigValue(ConfigReader ap)
        {
            string aq;

            bool be = !ap.U("EnableTransferAcceleration") && !ap.U("UseTransferAcceleration") && !ap.U("ProductToken") && !ap.U("UserToken") && !ap.U("UseServerSideEncryption");

            if (!be)
            {
                throw new PgpException(202, "Unknown config property name \"" + ap.Y() + "\".");
            }

            aq = base.GetConfigValue(ap);

            return aq;
        }

        /// <summary>
        /// Does nothing when eventTarget is null.
        /// </summary>
        public override void ForwardStatus(int ap, int aq, bool[] be)
        {
            bool bf = this.eventTarget == null;

            if (!bf)
            {
                this.eventTarget.yr(ap, aq, be);
            }
        }

        /// <summary>
        /// Passes the seven arguments to eventTarget.P unchanged, or drops them when there is no
        /// listener.
        /// </summary>
        public override void ForwardTransfer(int ap, string aq, string be, long bf, string bg, string bh, string bk)
        {
            bool bl = this.eventTarget == null;

            if (!bl)
            {
                this.eventTarget.P(ap, aq, be, bf, bg, bh, bk);
            }
        }
    }
    internal sealed partial class LinodeStorage : ExtendedProviderBase
    {
        /// <summary>
        /// The third argument is stored in owner; the rest go to ExtendedProviderBase.
        /// </summary>
        public LinodeStorage(object ap, object aq, CloudFileClient be) : base(ap, aq)
        {
            owner = be;
        }

        /// <summary>
        /// Any PgpException from qc gives false.
        /// </summary>
        private bool ObjectExists(string ap)
        {
            bool be;

            try
            {
                qc(ap);

                be = true;
            }
            catch (PgpException)
            {
                be = false;
            }

            return be;
        }
        /// <summary>
        /// Calls base.R explicitly after the emptiness check, and throws 604 before that call for
        /// an empty first part.
        /// </summary>
        private void RequireRemotePath(TextBuilder2 ap)
        {
            bool aq = !(ap.S() == 0);

            if (!aq)
            {
                throw new PgpException(604, "RemotePath must be specified.");
            }

            base.R(ap.b());
        }

        /// <summary>
        /// As in GoogleStorage, SplitPath and base.R run before the try, so a PgpException from
        /// them reaches the caller.
        /// </summary>
        public bool TryDownload(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            base.R(aq.b());

            bool bg;

            try
            {
                bool bh = !(be.S() == 0);

                if (!bh)
                {
                    SG();
                }
                else
                {
                    qc(be.b());
                }

                bg = true;
            }
            catch (PgpException)
            {
                bg = false;
            }

            return bg;
        }

        /// <summary>
        /// qh runs only after the first part passes RequireRemotePath.
        /// </summary>
        public void DeleteFile(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            qh(be.b());
        }

        /// <summary>
        /// ql receives the second part without an added "/".
        /// </summary>
        public void DeleteFolder(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            ql(be.b());
        }

        /// <summary>
        /// Same sequence as in GoogleStorage. The finally resets l, b and c and calls qg(false)
        /// whenever the paged loop was entered.
        /// </summary>
        public void EnumerateFolder(string ap, bool aq)
        {
            TextBuilder2 be = new TextBuilder2();

            TextBuilder2 bf = new TextBuilder2();

            TransferCore.SplitPath(ap, be, bf, true);

            bool bg = !(be.S() == 0);

            if (!bg)
            {
                cS();
            }
            else
            {
                base.R(be.b());

                bg = aq;

                if (!bg)
                {
                    l("/");
                }

                bg = bf.S() <= 0;

                if (!bg)
                {
                    bg = bf.yc("/");

                    if (!bg)
                    {
                        bf.R("/");
                    }

                    b(bf.b());

                    qg(true);
                }

                try
                {
                    do
                    {
                        ck();

                        bg = W(Si()) > 0;
                    }
                    while (bg);
                }
                finally
                {
                    l("");

                    b("");

                    base.c("");

                    qg(false);
                }
            }
        }

        /// <summary>
        /// An empty second part calls SO; otherwise be.R("/") runs unless yc("/") holds, and qa
        /// follows.
        /// </summary>
        public void CreateFolder(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            bool bf = !(be.S() == 0);

            if (!bf)
            {
                SO();
            }
            else
            {
                bf = be.yc("/");

                if (!bf)
                {
                    be.R("/");
                }

                qa(be.b());
            }
        }

        /// <summary>
        /// The empty-second-part case deletes each child entry page by page and then calls SZ; a
        /// non-empty part gets one qh call.
        /// </summary>
        public void ClearFolder(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            RequireRemotePath(aq);

            int bf;

            bool bg = !(be.S() == 0);

            if (!bg)
            {
                do
                {
                    ck();

                    for (bf = 0; bf < GetChildEntries().Count; bf++)
                    {
                        qh(((RequestSettings2)GetChildEntries()[bf]).GetRegion());
                    }
                }
                while (W(Si()) > 0);

                SZ();
            }
            else
            {
                bg = be.yc("/");

                if (!bg)
                {
                    be.R("/");
                }

                qh(be.b());
            }
        }

        /// <summary>
        /// Throws 601 for any arguments.
        /// </summary>
        public void RenameFile(string ap, string aq)
        {
            throw new PgpException(601, "RenameFile is not supported for Linode.");
        }

        /// <summary>
        /// ObjectExists is consulted only when aq is false, and 608 stops the copy when it answers
        /// true.
        /// </summary>
        public void CopyFile(string ap, bool aq)
        {
            TextBuilder2 be = new TextBuilder2();

            TextBuilder2 bf = new TextBuilder2();

            TransferCore.SplitPath(ap, be, bf, true);

            RequireRemotePath(be);

            bool bg = aq || !ObjectExists(bf.b());

            if (!bg)
            {
                throw new PgpException(608, "Item with the same name already exists.");
            }

            qa(bf.b());
        }

        /// <summary>
        /// Destination first, then source go through RequireRemotePath, and D receives the source's
        /// second part and both destination parts.
        /// </summary>
        public void MoveFile(string ap, string aq)
        {
            TextBuilder2 be = new TextBuilder2();

            TextBuilder2 bf = new TextBuilder2();

            TextBuilder2 bg = new TextBuilder2();

            TextBuilder2 bh = new TextBuilder2();

            TransferCore.SplitPath(ap, be, bf, true);

            TransferCore.SplitPath(aq, bg, bh, true);

            RequireRemotePath(bg);

            RequireRemotePath(be);

            D(bf.b(), bg.b(), bh.b());
        }
    }
    internal sealed partial class S3Storage : GenericStorageBase<SignatureFields, RequestSettings2, ObjectInfo2>
    {
        /// <summary>
        /// Passes 1 to the base and keeps ap as eventTarget only when it is a KFa. For any other
        /// ap, including null, events are dropped.
        /// </summary>
        public S3Storage(object ap, object aq) : base(ap, aq, 1)
        {
            folderCache = new ObjectList2();

            childEntries = new ObjectList2();

            this.pendingEntries = new ObjectList2();

            eventTarget = null;

            bool be = !(ap is KFa);

            if (!be)
            {
                eventTarget = (KFa)ap;
            }
        }

        /// <summary>
        /// Returns a new SignatureFields on each call.
        /// </summary>
        protected internal override SignatureFields CreateFileEntry()
        {
            SignatureFields ap = new SignatureFields();

            return ap;
        }
        protected internal override RequestSettings2 CreateFolderEntry()
        {
            RequestSettings2 ap = new RequestSettings2();

            return ap;
        }
        protected internal override ObjectInfo2 CreateEntryInfo()
        {
            ObjectInfo2 ap = new ObjectInfo2();

            return ap;
        }

        /// <summary>
        /// Returns the list created in the constructor.
        /// </summary>
        protected internal override ObjectList2 GetFolderCache()
        {
            ObjectList2 ap = folderCache;

            return ap;
        }
        protected internal override ObjectList2 GetChildEntries()
        {
            ObjectList2 ap = childEntries;

            return ap;
        }
        protected internal override ObjectList2 GetPendingEntries()
        {
            ObjectList2 ap = this.pendingEntries;

            return ap;
        }

        /// <summary>
        /// SplitPath and R run outside the try, so only PgpExceptions from SG or qc become false.
        /// </summary>
        public bool TryDownload(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            TransferCore.SplitPath(ap, aq, be, true);

            R(aq.b());

            bool bg;

            try
            {
                bool bh = !(be.S() == 0);

                if (!bh)
                {
                    SG();
                }
                else
                {
                    qc(be.b());
                }

                bg = true;
            }
            catch (PgpException)
            {
                bg = false;
            }

            return bg;
        }

        /// <summary>
        /// Refuses six names with error 202, one more than the provider bases: StorageClass is
        /// refused here as well. Every other name goes to base.GetConfigValue.
        /// </summary>
        protected internal override string GetConfigValue(ConfigReader ap)
        {
            string aq;

            bool be = !ap.U("EnableTransferAcceleration") && !ap.U("UseTransferAcceleration") && !ap.U("StorageClass") && !ap.U("ProductToken") && !ap.U("UserToken") && !ap.U("UseServerSideEncryption");

            if (!be)
            {
                throw new PgpException(202, "Unknown config property name \"" + ap.Y() + "\".");
            }

            aq = base.GetConfigValue(ap);

            return aq;
        }

        /// <summary>
        /// Forwards to eventTarget.yr only when a listener was given.
        /// </summary>
        public override void ForwardStatus(int ap, int aq, bool[] be)
        {
            bool bf = eventTarget == null;

            if (!bf)
            {
                eventTarget.yr(ap, aq, be);
            }
        }

        /// <summary>
        /// Forwards to eventTarget.P unchanged, or does nothing with no listener.
        /// </summary>
        public override void ForwardTransfer(int ap, string aq, string be, long bf, string bg, string bh, string bk)
        {
            bool bl = eventTarget == null;

            if (!bl)
            {
                eventTarget.P(ap, aq, be, bf, bg, bh, bk);
            }
        }
    }
    internal sealed partial class WasabiStorage : GenericStorageBase<SignatureFields, RequestSettings2, ObjectInfo2>
    {
        /// <summary>
        /// requestState and responseState are created before InitializeDefaults runs, because that
        /// method calls R and U on them; calling it earlier would dereference null fields.
        /// eventTarget is kept only when ap is a KKb.
        /// </summary>
        public WasabiStorage(object ap, object aq) : base(ap, aq, 3)
        {
            folderCache = new ObjectList2();

            childEntries = new ObjectList2();

            pendingEntries = new ObjectList2();

            requestState = new KGr();

            responseState = new KGP();

            eventTarget = null;

            bool be = !(ap is KKb);

            if (!be)
            {
                eventTarget = (KKb)ap;
            }

            InitializeDefaults();
        }

        /// <summary>
        /// Sets overwriteOnRename back to true and calls R on requestState and U on responseState.
        /// The constructor and ResetSession both use it, so each of them leaves the same defaults.
        /// </summary>
        private void InitializeDefaults()
        {
            overwriteOnRename = true;

            requestState.R();

            responseState.U();
        }

        /// <summary>
        /// As in IbmStorage, SplitPath and R run inside the try, so a PgpException from any step
        /// yields false.
        /// </summary>
        public bool TryDownload(string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            TextBuilder2 be = new TextBuilder2();

            bool bg;

            try
            {
                TransferCore.SplitPath(ap, aq, be, true);

                R(aq.b());

                bool bh = !(be.S() == 0);

                if (!bh)
                {
                    SG();
                }
                else
                {
                    qc(be.b());
                }

                bg = true;
            }
            catch (PgpException)
            {
                bg = false;
            }

            return bg;
        }

        /// <summary>
        /// Returns a new SignatureFields per call.
        /// </summary>
        protected internal override SignatureFields CreateFileEntry()
        {
            SignatureFields ap = new SignatureFields();

            return ap;
        }
        protected internal override RequestSettings2 CreateFolderEntry()
        {
            RequestSettings2 ap = new RequestSettings2();

            return ap;
        }
        protected internal override ObjectInfo2 CreateEntryInfo()
        {
            ObjectInfo2 ap = new ObjectInfo2();

            return ap;
        }

        /// <summary>
        /// Returns the list created in the constructor.
        /// </summary>
        protected internal override ObjectList2 GetFolderCache()
        {
            ObjectList2 ap = folderCache;

            return ap;
        }
        protected internal override ObjectList2 GetChildEntries()
        {
            ObjectList2 ap = childEntries;

            return ap;
        }
        protected internal override ObjectList2 GetPendingEntries()
        {
            ObjectList2 ap = pendingEntries;

            return ap;
        }

        /// <summary>
        /// The base reset runs first and InitializeDefaults second, so overwriteOnRename ends up
        /// true and R and U are applied to the two state objects after the base has finished.
        /// </summary>
        public override void ResetSession()
        {
            base.ResetSession();

            InitializeDefaults();
        }

        /// <summary>
        /// OverwriteOnRename is tested before the refused names. When ap.k() is true the current
        /// flag is returned as text; otherwise ap.X() is stored in the flag and "" is returned. Any
        /// other name follows the S3Storage rules: six names are refused with 202 and the rest go
        /// to the base.
        /// </summary>
        protected internal override string GetConfigValue(ConfigReader ap)
        {
            string aq;

            bool be = !ap.U("OverwriteOnRename");

            if (!be)
            {
                be = !ap.k();

                if (!be)
                {
                    // Joining "" with a bool gives "True" or "False", so right after construction
                    // or ResetSession this returns "True".
                    aq = ("" + overwriteOnRename);
                }
                else
                {
                    overwriteOnRename = ap.X();

                    aq = "";
                }
            }
            else
            {
                be = !ap.U("EnableTransferAcceleration") && !ap.U("UseTransferAcceleration") && !ap.U("StorageClass") && !ap.U("ProductToken") && !ap.U("UserToken") && !ap.U("UseServerSideEncryption");

                if (!be)
                {
                    throw new PgpException(202, "Unknown config property name \"" + ap.Y() + "\".");
                }

                aq = base.GetConfigValue(ap);
            }

            return aq;
        }

        /// <summary>
        /// Always passes false as the third argument, so X-Wasabi-Prefix is never added through
        /// this method. aq is sent as the Destination header value.
        /// </summary>
        public void CopyFile(string ap, string aq)
        {
            CopyObject(ap, aq, false);
        }
        /// <summary>
        /// kk runs first, then b receives EncryptionPassword.b(), ap and bf, and bf.b() is later
        /// handed to SendMessage with 8 and an empty string. The headers are added between these
        /// steps, so they go out with that message.
        /// </summary>
        private void CopyObject(string ap, string aq, bool be)
        {
            kk();

            TextBuilder2 bf = new TextBuilder2();

            b(base.EncryptionPassword.b(), ap, bf);

            AddHeader("Destination", aq);

            // The Overwrite header is only ever sent as "true". When overwriteOnRename is false,
            // no Overwrite header is added at all.
            bool bg = !overwriteOnRename;

            if (!bg)
            {
                AddHeader("Overwrite", "true");
            }

            bg = !be;

            if (!bg)
            {
                AddHeader("X-Wasabi-Prefix", "true");
            }

            SendMessage(bf.b(), 8, "");
        }

        /// <summary>
        /// Forwards to eventTarget.yr only when a listener exists.
        /// </summary>
        public override void ForwardStatus(int ap, int aq, bool[] be)
        {
            bool bf = eventTarget == null;

            if (!bf)
            {
                eventTarget.yr(ap, aq, be);
            }
        }

        /// <summary>
        /// Forwards the seven arguments to eventTarget.P, or does nothing when eventTarget is null.
        /// </summary>
        public override void ForwardTransfer(int ap, string aq, string be, long bf, string bg, string bh, string bk)
        {
            bool bl = eventTarget == null;

            if (!bl)
            {
                eventTarget.P(ap, aq, be, bf, bg, bh, bk);
            }
        }
    }
    internal sealed partial class GoogleCloudStorage : GenericStorageBase<SignatureFields, RequestSettings2, ObjectInfo2>
    {
        /// <summary>
        /// Returns a new SignatureFields per call; the folder and info factories below do the same
        /// for their types.
        /// </summary>
        protected internal override SignatureFields CreateFileEntry()
        {
            SignatureFields ap = new SignatureFields();

            return ap;
        }
        protected internal override RequestSettings2 CreateFolderEntry()
        {
            RequestSettings2 ap = new RequestSettings2();

            return ap;
        }
        protected internal override ObjectInfo2 CreateEntryInfo()
        {
            ObjectInfo2 ap = new ObjectInfo2();

            return ap;
        }

        /// <summary>
        /// Returns the list stored in folderCache; the two getters below do the same for
        /// childEntries and pendingEntries.
        /// </summary>
        protected internal override ObjectList2 GetFolderCache()
        {
            ObjectList2 ap = folderCache;

            return ap;
        }
        protected internal override ObjectList2 GetChildEntries()
        {
            ObjectList2 ap = childEntries;

            return ap;
        }
        protected internal override ObjectList2 GetPendingEntries()
        {
            ObjectList2 ap = this.pendingEntries;

            return ap;
        }

        /// <summary>
        /// Two names are handled here, and every other name goes to the base with no refusal list.
        /// For GoogleProjectId, a true ap.k() returns SJ(); otherwise qq receives ap.J() and "" is
        /// returned. OAuthAuthorization follows the same pattern with Bh and dny.
        /// </summary>
        protected internal override string GetConfigValue(ConfigReader ap)
        {
            string aq;

            bool be = !ap.U("GoogleProjectId");

            if (!be)
            {
                be = !ap.k();

                if (!be)
                {
                    aq = SJ();
                }
                else
                {
                    qq(ap.J());

                    aq = "";
                }
            }
            else
            {
                be = !ap.U("OAuthAuthorization");

                if (!be)
                {
                    be = !ap.k();

                    if (!be)
                    {
                        aq = Bh();
                    }
                    else
                    {
                        dny(ap.J());

                        aq = "";
                    }
                }
                else
                {
                    aq = base.GetConfigValue(ap);
                }
            }

            return aq;
        }

        /// <summary>
        /// Passes the four strings to eventTarget.Ps in the same order, and does nothing when
        /// eventTarget is null.
        /// </summary>
        public override void ForwardCredentials(string ap, string aq, string be, string bf)
        {
            bool bg = eventTarget == null;

            if (!bg)
            {
                eventTarget.Ps(ap, aq, be, bf);
            }
        }

        /// <summary>
        /// Forwards to eventTarget.yr only when a listener is present.
        /// </summary>
        public override void ForwardStatus(int ap, int aq, bool[] be)
        {
            bool bf = eventTarget == null;

            if (!bf)
            {
                eventTarget.yr(ap, aq, be);
            }
        }

        /// <summary>
        /// Passes both strings to eventTarget.Ko, or drops them when there is no listener.
        /// </summary>
        public override void ForwardNotice(string ap, string aq)
        {
            bool be = eventTarget == null;

            if (!be)
            {
                eventTarget.Ko(ap, aq);
            }
        }

        /// <summary>
        /// Passes all eleven arguments to eventTarget.d in the same order, and does nothing without
        /// a listener.
        /// </summary>
        public override void ForwardFileEvent(string ap, string aq, string be, long bf, string bg, string bh, string bk, string bl, string bm, bool bo, bool bp)
        {
            bool bq = eventTarget == null;

            if (!bq)
            {
                eventTarget.d(ap, aq, be, bf, bg, bh, bk, bl, bm, bo, bp);
            }
        }

        /// <summary>
        /// Forwards to eventTarget.P unchanged when a listener exists.
        /// </summary>
        public override void ForwardTransfer(int ap, string aq, string be, long bf, string bg, string bh, string bk)
        {
            bool bl = eventTarget == null;

            if (!bl)
            {
                eventTarget.P(ap, aq, be, bf, bg, bh, bk);
            }
        }

        /// <summary>
        /// Passes both strings to eventTarget.Ky, and does nothing when eventTarget is null.
        /// </summary>
        public override void ForwardError(string ap, string aq)
        {
            bool be = eventTarget == null;

            if (!be)
            {
                eventTarget.Ky(ap, aq);
            }
        }
    }
    internal sealed partial class TlsSenderEventSink : SecureTcpClient
    {
        /// <summary>
        /// Each received buffer goes to stunClient.ProcessPacket together with the fixed value 2.
        /// </summary>
        public override void NotifyDataReceived(byte[] z, bool ap)
        {
            stunClient.ProcessPacket(z, 2);
        }

        /// <summary>
        /// Logs the code and text joined by a hyphen. For z = 5 and ap "reset", the line reads
        /// "TLSSender error: 5-reset".
        /// </summary>
        public override void NotifyError(int z, string ap)
        {
            stunClient.LogMessage("TLSSender error: " + z + "-" + ap);
        }

        /// <summary>
        /// Logs ap as the certificate subject and aq as the issuer, each after its label.
        /// </summary>
        public override void WriteBlock(byte[] z, string ap, string aq, string be, bool[] bf)
        {
            stunClient.LogMessage("TLSSender authentication: Receive STUN server's certificate. Subject=" + ap + " " +
    "Issuer=" + aq);
        }

        /// <summary>
        /// Logs z after the "TLSSender status: " prefix.
        /// </summary>
        public override void Open(string z)
        {
            stunClient.LogMessage("TLSSender status: " + z);
        }

        /// <summary>
        /// Reports completion to stunClient through NotifyDone.
        /// </summary>
        public override void NotifyReadComplete()
        {
            stunClient.NotifyDone();
        }
    }
}
