/*
 * Keeps the settings and buffers of a codec object built on QueryConfigurator. Some scalar
 * settings sit in its own fields and the rest in a shared CodecOptions holder. GetSettingValue
 * maps setting names onto getter and setter pairs over that state. The constructor assigns
 * defaults, keeps the sink only if it implements IIndexedWriter, then calls Reset. Reset assigns
 * defaults again, allocates the line and input buffers, builds decode tables and loads initial
 * content. Restart is simply Reset, and ReadChunk needs those buffers plus an InputStream assigned
 * beforehand.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::MelmeTro.core;
using global::MelmeTro.core.j2cs;

namespace Ciphers
{
    internal sealed partial class Base64Encoder : QueryConfigurator
    {
        /// <summary>
        /// Holds the text setting as bytes; ParseNumber writes it and GetText decodes it back, and
        /// Reset empties it again.
        /// </summary>
        private byte[] sourceBytes;

        /// <summary>
        /// Source read by ReadChunk; it is null after construction and after every Reset, so it
        /// must be assigned before any chunk is read.
        /// </summary>
        internal CoreStream InputStream;

        internal CoreStream OutputStream;

        protected internal int Mode;

        private string HeaderValue;

        private string fileMode;

        private string Label;

        private CoreStream cachedStream;

        private bool isClosed;

        private bool isDirty;

        private bool isCached;

        private int blockSize;

        /// <summary>
        /// Selects which of the two LineBuffers is current; Reset sets it to 0, so OutputBuffer
        /// then points at LineBuffers[0].
        /// </summary>
        internal int ActiveLine;

        /// <summary>
        /// Starts at -1 after Reset, a value that cannot be a valid array position.
        /// </summary>
        internal int InputIndex;

        internal int OutputIndex;

        /// <summary>
        /// Two 100-byte arrays allocated by Reset; OutputBuffer refers to one of them rather than
        /// owning a separate array.
        /// </summary>
        internal byte[][] LineBuffers;

        /// <summary>
        /// Fixed 63-byte array after Reset; ReadChunk never reads past that size because it asks
        /// for at most 63 minus the bytes it keeps.
        /// </summary>
        internal byte[] InputBuffer;

        internal byte[] OutputBuffer;

        /// <summary>
        /// Set by the constructor and by its setting or SetEnabledState, but Reset leaves it as it
        /// is, so Restart keeps the caller's choice.
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// Stays null unless the sink passed to the constructor implements IIndexedWriter.
        /// </summary>
        private IIndexedWriter Sink;

        private static char[] Base64Alphabet;

        private static char[] Base64UrlAlphabet;

        private static sbyte[] AsciiDecodeTable;

        private static sbyte[] ByteDecodeTable;

        private static int AsciiTableLength;

        private static int ByteTableLength;

        internal bool[] flags;

        private bool ignoreCase;

        private static char[] HexDigitsLower;

        private static char[] HexDigitsUpper;

        /// <summary>
        /// Shared holder for most settings; the getters, setters and GetSettingValue all read and
        /// write through this one object.
        /// </summary>
        private BranchNode.CodecOptions contentHolder;

        /// <summary>
        /// Assigns a full set of defaults, then stores the sink and calls Reset, so any default
        /// written here that Reset also writes is replaced at once.
        /// </summary>
        public Base64Encoder(object sink, object context) : base(context)
        {
            contentHolder = new BranchNode.CodecOptions();

            sourceBytes = SettingNode.EmptyBuffer;
            contentHolder.Label2 = (string)StringTable2.DecodeString(1617502818, typeof(FeedParser), 8);
            contentHolder.Counter = 0;
            InputStream = null;
            OutputStream = null;
            contentHolder.Step = 1;
            contentHolder.Scale = 1;
            contentHolder.Offset = 0;
            contentHolder.FlagA = true;
            contentHolder.FlagE = false;
            Mode = 0;
            HeaderValue = StringTable.DecodeString(1115147799, 5, null);
            fileMode = SecureBlobLoader.DecodeString(6, 1889562254, '\u0098');
            contentHolder.SecondaryBuffer = SettingNode.EmptyBuffer as byte[];
            contentHolder.Buffer = SettingNode.EmptyBuffer as byte[];
            contentHolder.Text = StringTable.DecodeString(1115147796, 6, null) as string;
            Label = StringTable.DecodeString(1115147792, 2, null);
            cachedStream = null;
            contentHolder.Stream = null as CoreStream;
            isClosed = false;
            isDirty = false;
            isCached = false;
            blockSize = 76;
            contentHolder.Pending = false;
            contentHolder.Position = 0L;
            ActiveLine = 0;
            InputIndex = -1;
            OutputIndex = -1;
            LineBuffers = null;
            InputBuffer = null;
            OutputBuffer = null;
            contentHolder.Total = 0L;
            base.retryLimit = 128;
            base.readTimeout = 2;
            base.writeTimeout = 0;
            contentHolder.FlagB = false;
            contentHolder.FlagC = false;
            contentHolder.FlagD = true;
            isEnabled = true;
            contentHolder.Suffix = StringTable.DecodeString(1115147802, 8, null) as string;
            Sink = null;
            this.isDisposed = true;
            // Reset does not reassign this array, so it stays as built here for the life of the
            // object.
            flags = new bool[] { false, false, false, false, false, false, false, false, false, false, false, false, false, true, true, false, true, true, true, true, true, true, true, true, true, true, false, false, false, false, false, false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, true, false };
            ignoreCase = false;
            // Any other sink type is dropped without an error and Sink stays null.
            if (sink is IIndexedWriter) Sink = (IIndexedWriter)sink;
            // Must stay last: it allocates the buffers, builds the decode tables and loads
            // content, all of which the object needs before use.
            Reset();
        }

        /// <summary>
        /// Puts every reset field back to its default, then allocates fresh buffers. isEnabled,
        /// Sink, flags and ignoreCase are left untouched.
        /// </summary>
        public void Reset()
        {
            sourceBytes = SettingNode.EmptyBuffer;
            contentHolder.Label2 = StringTable2.DecodeString(1617502829, typeof(StreamProcessor), 7) as string;
            contentHolder.Counter = 0;
            InputStream = null;
            OutputStream = null;
            contentHolder.Step = 1;
            contentHolder.Scale = 1;
            contentHolder.Offset = 0;
            contentHolder.FlagA = true;
            contentHolder.FlagE = false;
            Mode = 0;
            HeaderValue = StringTable.DecodeString(1115147794, 0, null);
            fileMode = SecureBlobLoader.DecodeString(7, 1889562255, 'Ê');
            contentHolder.SecondaryBuffer = SettingNode.EmptyBuffer as byte[];
            contentHolder.Buffer = SettingNode.EmptyBuffer as byte[];
            contentHolder.Text = StringTable.DecodeString(1115147802, 8, null) as string;
            Label = StringTable.DecodeString(1115147798, 4, null);
            cachedStream = null;
            contentHolder.Stream = null as CoreStream;
            isClosed = false;
            isDirty = false;
            isCached = false;
            blockSize = 76;
            contentHolder.Pending = false;
            contentHolder.Position = 0L;
            ActiveLine = 0;
            InputIndex = -1;
            OutputIndex = -1;
            LineBuffers = null;
            InputBuffer = null;
            OutputBuffer = null;
            contentHolder.Total = 0L;
            base.retryLimit = 128;
            base.readTimeout = 2;
            base.writeTimeout = 0;
            contentHolder.FlagB = false;
            contentHolder.FlagC = false;
            contentHolder.FlagD = true;
            contentHolder.Suffix = StringTable.DecodeString(1115147797, 7, null) as string;
            // Allocated only here, after the fields above have been nulled, so any buffer held
            // before the call is replaced, not reused.
            LineBuffers = new byte[2][];
            LineBuffers[0] = new byte[100];
            LineBuffers[1] = new byte[100];
            InputBuffer = new byte[63];
            // Depends on ActiveLine being set to 0 above; with that order, OutputBuffer is
            // LineBuffers[0].
            OutputBuffer = LineBuffers[ActiveLine];
            // Runs after the buffers exist and before SetContent, which keeps the order that the
            // constructor relies on.
            BuildDecodeTables();
            SetContent(CertificateSlot.ResolveString(13L, 8, 417224034));
        }

        public void Restart()
        {
            Reset();
        }

        /// <summary>
        /// Tries each known setting name in turn. For a query it returns the current value
        /// converted through KeyStore.DecodeText. Otherwise it applies the value and returns the
        /// same fixed StringTable string in every branch. Unknown names go to the base class.
        /// </summary>
        protected internal override string GetSettingValue(ConfigSetting setting)
        {
            object result;
            if (setting.Matches(ConfigWriter.DecodeString(1221376781, 6L, 4)))
            {
                if (setting.IsQuery())
                {
                    result = KeyStore.DecodeText<object>(GetPosition(), 873, '̦');
                }
                else
                {
                    SetPosition(setting.GetValueAsLong());
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else if (setting.Matches(StringTable2.DecodeString(1617504502, typeof(ResourceLocator), 1)))
            {
                if (setting.IsQuery())
                {
                    result = GetText();
                }
                else
                {
                    // Goes through ParseNumber, not a plain assignment, so a value such as "0x1F"
                    // loses its prefix before it is stored.
                    ParseNumber(setting.GetValue());
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else if (setting.Matches(CertificateSlot.ResolveString(3L, 4, 417224050)))
            {
                if (setting.IsQuery())
                {
                    result = GetLabel2();
                }
                else
                {
                    SetLabel2(setting.GetValue());
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else if (setting.Matches(SecureBlobLoader.DecodeString(6, 1889562260, 'û')))
            {
                if (setting.IsQuery())
                {
                    result = KeyStore.DecodeText<object>(GetBlockSize(), 693, '˺');
                }
                else
                {
                    SetBlockSize(setting.GetValueAsInteger());
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else if (setting.Matches(StringResolver.DecodeString(null, 7, null, 985241112)))
            {
                if (setting.IsQuery())
                {
                    result = KeyStore.DecodeText<object>(this.GetPadding(), 165, 'ê');
                }
                else
                {
                    SetPadding(setting.GetValueAsBoolean());
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else if (setting.Matches(ConfigWriter.DecodeString(1221376830, 12L, 5)))
            {
                if (setting.IsQuery())
                {
                    // GetFlagA reads contentHolder.FlagB, the same field that SetFlagB writes in
                    // the other arm, so a query returns what the last assignment stored.
                    result = KeyStore.DecodeText<object>(this.GetFlagA(), 976, 'Ο');
                }
                else
                {
                    SetFlagB(setting.GetValueAsBoolean());
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else if (setting.Matches(StringTable2.DecodeString(1617504461, typeof(PathWriter), 0)))
            {
                if (setting.IsQuery())
                {
                    // GetFlagB reads contentHolder.FlagC, matching SetFlagC below.
                    result = KeyStore.DecodeText<object>(GetFlagB(), 903, 'ψ');
                }
                else
                {
                    this.SetFlagC(setting.GetValueAsBoolean());
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else if (setting.Matches(CertificateSlot.ResolveString(8L, 0, 417224006)))
            {
                if (setting.IsQuery())
                {
                    result = KeyStore.DecodeText<object>(GetFlagD(), 58, 'u');
                }
                else
                {
                    this.SetFlagD(setting.GetValueAsBoolean());
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else if (setting.Matches(SecureBlobLoader.DecodeString(6, 1889562281, 'T')))
            {
                if (setting.IsQuery())
                {
                    // This setting reads and writes contentHolder.FlagA directly, with no accessor
                    // in between.
                    result = KeyStore.DecodeText<object>(contentHolder.FlagA, 990, 'Α');
                }
                else
                {
                    contentHolder.FlagA = setting.GetValueAsBoolean();
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else if (setting.Matches(EncodedRecord.DecodeString(null, 2130589870, 7, 1)))
            {
                if (setting.IsQuery())
                {
                    result = this.GetContent();
                }
                else
                {
                    SetContent(setting.GetValue());
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else if (setting.Matches(StringDecoder.DecodeString(657493578, typeof(DsopFilter), 6)))
            {
                if (setting.IsQuery())
                {
                    result = KeyStore.DecodeText<object>(isEnabled, 40, 'g');
                }
                else
                {
                    isEnabled = setting.GetValueAsBoolean();
                    result = StringTable.DecodeString(1115147797, 7, null);
                }
            }
            else
            {
                result = base.GetSettingValue(setting);
            }
            // Every branch stores a string-producing result, and this cast relies on that,
            // including on what the base class returns.
            return (string)result;
        }

        /// <summary>
        /// Passes a fixed count of 1 to Skip; SelectPhaseTwo differs only by passing 2.
        /// </summary>
        public void SelectPhaseOne()
        {
            Skip(1);
        }

        public void SelectPhaseTwo()
        {
            Skip(2);
        }

        public void SetFlagA(bool value)
        {
            contentHolder.FlagA = value;
        }

        /// <summary>
        /// Stores ByteConverter.Slice(buffer, offset, length) rather than the whole array, so only
        /// that range counts as the buffer.
        /// </summary>
        public void SetBuffer(byte[] buffer, int offset, int length)
        {
            contentHolder.Buffer = ByteConverter.Slice(buffer, offset, length) as byte[];
        }

        public byte[] GetBuffer()
        {
            var buffer = contentHolder.Buffer;
            return (byte[]) buffer;
        }

        public void SetSecondaryBuffer(byte[] buffer, int offset, int length)
        {
            contentHolder.SecondaryBuffer = ByteConverter.Slice(buffer, offset, length) as byte[];
        }

        public byte[] GetSecondaryBuffer()
        {
            var buffer = contentHolder.SecondaryBuffer;
            return (byte[]) buffer;
        }

        public void SetMode(int value)
        {
            Mode = value;
        }

        public int GetBlockSize()
        {
            int size = blockSize;
            return size;
        }

        public void SetBlockSize(int value)
        {
            blockSize = value;
        }

        public long GetPosition()
        {
            var position = contentHolder.Position;
            return position;
        }

        public void SetPosition(long value)
        {
            contentHolder.Position = value;
        }

        public string GetText()
        {
            return ByteConverter.DecodeUtf8(sourceBytes) as string;
        }

        /// <summary>
        /// Null and empty input both give the shared EmptyBuffer. Other input is first encoded with
        /// ByteConverter.EncodeDefault and then checked for a hex prefix.
        /// </summary>
        public void ParseNumber(string value)
        {
            if (value == null || value.Length == 0)
            {
                sourceBytes = SettingNode.EmptyBuffer;
            }
            else
            {
                sourceBytes = ByteConverter.EncodeDefault(value);
            }
            // Requires more than two bytes, so "0x" alone is kept as is. For "0x1F" (4 bytes) the
            // prefix matches, and TransformBytes gets offset 2 and length 2.
            if (sourceBytes.Length > 2)
            {
                if (sourceBytes[0] == '0')
                {
                    if (sourceBytes[1] == 'x' || sourceBytes[1] == 'X')
                    {
                        sourceBytes = TransformBytes(sourceBytes, 2, sourceBytes.Length - 2);
                    }
                }
            }
        }

        public string GetLabel2()
        {
            var label = contentHolder.Label2;
            string text = (string) label;
            return text;
        }

        public void SetLabel2(string value)
        {
            contentHolder.Label2 = value as string;
        }

        /// <summary>
        /// Returns contentHolder.FlagB, the field written by SetFlagB.
        /// </summary>
        public bool GetFlagA()
        {
            var flag = contentHolder.FlagB;
            return flag;
        }

        public void SetFlagB(bool value)
        {
            contentHolder.FlagB = value;
        }

        /// <summary>
        /// Returns contentHolder.FlagC, the field written by SetFlagC.
        /// </summary>
        public bool GetFlagB()
        {
            var flag = contentHolder.FlagC;
            bool result = flag;
            return result;
        }

        public void SetFlagC(bool value)
        {
            contentHolder.FlagC = value;
        }

        public bool GetFlagD()
        {
            var flag = contentHolder.FlagD;
            bool result = flag;
            return result;
        }

        public void SetFlagD(bool value)
        {
            contentHolder.FlagD = value;
        }

        public void SetEnabledState(bool value)
        {
            isEnabled = value;
        }

        /// <summary>
        /// Keeps the unread tail of InputBuffer and fills the space after it from InputStream.
        /// Example: with offset 50 and remaining 13, bytes 50 to 62 move to 0 to 12. It then reads
        /// up to 50 bytes starting at index 13 and decodes 13 plus the count read.
        /// </summary>
        private string ReadChunk(int offset, int remaining)
        {
            // Done first so the kept bytes sit at the front before new data lands after them;
            // offset plus remaining must not go past 63.
            GeneralHelpers.CopyArray(InputBuffer, offset, InputBuffer, 0, remaining);
            int read = InputStream.Read(InputBuffer, remaining, 63 - remaining);
            // A result of -1 means nothing was read. Counting it as 0 keeps the decode length at
            // remaining instead of one less.
            if (read == -1)
            {
                read = 0;
            }
            return ByteConverter.DecodeBytes(InputBuffer, 0, read + remaining) as string;
        }
    }
}
