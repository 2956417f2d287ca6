using System;

namespace Codec {
    #region Class: ConfigSettingReader
        internal sealed partial class ConfigSettingReader :
        SettingHandler {
            #region Private Static Fields

            private static bool initialized;

            private static bool disabled = false;
            private static RegexPattern connection = null;

            #endregion
            #region Private Fields

            private NameValuePair pairTemplate;
            private MelmeTro.core.j2cs.ByteBuffer entityBuffer;
            private MelmeTro.core.j2cs.ByteBuffer buffer;
            private MelmeTro.core.j2cs.ByteBuffer textBuffer;
            protected internal MelmeTro.core.j2cs.ByteBuffer LineBuffer;
            private string currentKey;
            private string currentValue;
            private bool boolValue;
            #endregion

            #region Protected Fields

            protected internal MelmeTro.core.j2cs.JavaVector collectedNames;
            protected internal MelmeTro.core.j2cs.JavaVector Frames;
            protected internal MelmeTro.core.j2cs.JavaVector Tokens;
            protected internal MelmeTro.core.j2cs.JavaHashtable Entries;

            protected internal MelmeTro.core.j2cs.JavaVector Entries2;

            protected internal ParseNode PendingNode;

            protected internal ParseNode CurrentNode;

            #endregion

            #region Other Fields

            private NameValuePair lastEntry;
            private string NameChars;
            private bool allowEmpty;
            private bool inQuotes;
            private bool escapeNext;
            internal int LineCount;
            private int columnNumber;
            internal int ColumnCount;
            internal int depthLevel;
            internal int itemCount;
            internal string errorText;
            internal string sourceName;
            private string expectedName;
            private ParserState.ReaderState state;

            #endregion

            #region Constructors

            public ConfigSettingReader(object fileOperations, object owner)  : base(owner) {
                this.state = new ParserState.ReaderState();
                pairTemplate = new NameValuePair(StringResolver.Decode(3, typeof(Block296), 2007796683, null), StringResolver.Decode(6, typeof(GraphicsPainter), 2007796686, null));
                this.state.Position = 0;
                Delimiter = '\0';
                this.state.QuoteChar = '\0';
                this.state.NameBuffer = null;
                entityBuffer = null;
                this.state.ValueBuffer = null;
                this.buffer = null;
                textBuffer = null;
                LineBuffer = null;
                currentKey = null;
                currentValue = null;
                this.state.IsOpen = false;
                this.state.IsPending = false;
                boolValue = false;
                collectedNames = null;
                Frames = null;
                Tokens = null;
                // Entries is the only collection created here. The other vectors stay null until
                // something else fills them.
                Entries = new MelmeTro.core.j2cs.JavaHashtable();
                this.state.UseEntries = true;
                this.state.Prefix = StringResolver.Decode(0, typeof(IBlockWriter), 2007796680, null);
                this.state.TrimValues = true;
                Entries2 = null;
                PendingNode = null;
                CurrentNode = null;
                lastEntry = null;
                NameChars = StringResolver.Decode(8, typeof(PathHelper.DirectoryKind), 2007796672, null);
                this.state.Suffix = StringResolver.Decode(7, typeof(PathHelper.FileKind), 2007796687, null);
                // Flags packs the two public options as bits: 1 is the first option and 2 is the
                // second. The value 3 turns both on by default.
                this.state.Flags = 3;
                allowEmpty = true;
                HasChanged = false;
                inQuotes = false;
                escapeNext = false;
                LineCount = 0;
                columnNumber = 0;
                this.state.FileOperations = null;
                this.state.Validate = true;
                // Columns count from 1 while LineCount starts at 0, so the two counters are not
                // both zero-based.
                ColumnCount = 1;
                depthLevel = 0;
                itemCount = 0;
                errorText = ErrorFormatter.GetText(7, 1143085540, null, 8);
                sourceName = StringResolver.Decode(5, typeof(DecodeException), 2007796685, null);
                expectedName = null;
                // The file-operations service is optional. Any argument that does not implement
                // IFileOperations, including null, leaves FileOperations null.
                if (fileOperations is IFileOperations) {
                    this.state.FileOperations = (IFileOperations) fileOperations;
                }
                // Runs last, so it sees the defaults assigned above and any file-operations
                // service already stored.
                InitializeBuffers();
            }
            #endregion

        #region Public Instance Methods

        public void SetFirstOption(bool b) {
            ChunkWriter.CharTable[76] = (char) ((uint)ChunkWriter.CharTable[76] & (uint)ChunkWriter.CharTable[238] & 189u);
            // Sets or clears only bit 0 of the flags, leaving bit 1 untouched. -2 is ~1 in two's
            // complement, so with Flags = 3, false gives 3 & -2 = 2.
            int c = b ? this.state.Flags | 1 : this.state.Flags & -2;
            this.state.Flags = c;
        }
        public bool GetFirstOption() {
            // True when bit 0 is set, whatever bit 1 holds.
            bool e = !((this.state.Flags & 1) == 0);
            ResourceTable.CharTable[4] = (char) (((uint)ResourceTable.CharTable[4] ^ (uint)ResourceTable.CharTable[323]) & 129u );
            return e;
        }
        public void SetSecondOption(bool b) {
            // Sets or clears only bit 1. -3 is ~2, so with Flags = 3, false gives 3 & -3 = 1 and
            // the first option stays on.
            int c = b ? this.state.Flags | 2 : this.state.Flags & -3;
            this.state.Flags = c;
        }
        public bool GetSecondOption() {
            // True when bit 1 is set, whatever bit 0 holds.
            return !((this.state.Flags & 2) == 0);
        }
        /// <summary>
        /// Reports whether the text buffer exists. The constructor leaves it null, so this is false
        /// until something allocates it.
        /// </summary>
        public bool IsBufferAllocated() {
            bool b;
            b = !(textBuffer == null);
            return b;
        }
        /// <summary>
        /// Passes the string straight to WriteString without parsing or trimming it here.
        /// </summary>
        public void ForwardValue(string b) {
            WriteString(b);
        }
        #endregion
    }
    #endregion Class: ConfigSettingReader
}
