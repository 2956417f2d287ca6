using System;

namespace Codec {
    internal sealed class JavaFileConverter : ConverterBase, IRemoteFileService {
        protected internal JavaFileConverter() {
        }
        public override void WriteBlock(int mode, byte[] data, string alias) {
            // In mode 11, data holds a file path rather than store content. The file is read whole
            // and replaces data before any further parsing.
            if (mode == 11) {
                MelmeTro.core.j2cs.JavaFile file = new MelmeTro.core.j2cs.JavaFile(DataConverter.BytesToString(data));
                if (!file.Exists()) {
                    throw new DecodeException(303, CodecProcessor.ConcatText<string, string, string>(ConstantLookup.DecodeString(7, 824803703, 12), file.GetPath(), NodeWriter.DecryptString(typeof(Block296), 0, 2032564983, 'ã'), 235, 213));
                }
                ByteAccumulator accumulator = new ByteAccumulator();
                byte[] buffer = new byte[65536];
                int count = 0;
                try {
                    FileReaderStream stream = new FileReaderStream(file);
                    // The first pass pushes zero bytes because count starts at 0; each later pass
                    // appends the chunk read by the previous pass, so the final chunk is pushed
                    // before the loop breaks on a read of zero or less.
                    while (true) {
                        accumulator.PushRange(buffer, 0, count);
                        if ((count = stream.Read(buffer)) <= 0) {
                            break;
                        }
                    }
                    stream.Close();
                }
                catch (Exception) {
                    // Any failure while reading, including one thrown after the stream was opened,
                    // is reported as a single decode error. The stream is not closed on that path.
                    throw new DecodeException(305, CodecProcessor.ConcatText<string, string, string>(ConstantLookup.DecodeString(0, 824803577, 16), file.GetPath(), NodeWriter.DecryptString(typeof(DecodeException), 4, 2032564979, 'c'), 643, 701));
                }
                data = accumulator.ToArray();
            }
            byte[] header = DataConverter.StringToBytes(AssemblyLoader.DecodeString(127049989, 4, null));
            byte[] footer = DataConverter.StringToBytes(BlockTransformer.DecodeString(208581283, null, 18, 5));
            // Armour is stripped only when the data begins with the header; otherwise the bytes
            // are parsed as they are.
            if (ByteAccumulator.RegionMatches(header, 0, data, 0, header.Length)) {
                int start = header.Length;
                // Skips any run of CR (13) and LF (10) bytes after the header so the body starts
                // at its first content byte.
                while (start < data.Length && (data[start] == 13 || data[start] == 10)) {
                    start++;
                }
                int end = ByteAccumulator.FindLast(data, footer);
                if (end < 0) {
                    throw new DecodeException(0, MelmeTro.core.ConfigSetting.DecodeString(3, 233226316, typeof(FrameWriter)));
                }
                // FindLast returns where the footer starts, so stepping back one puts end on the
                // last byte before the footer. Trailing CR and LF bytes are then trimmed so that
                // only the armoured body is decoded.
                end--;
                while (end >= 0 && (data[end] == 13 || data[end] == 10)) {
                    end--;
                }
                // Worked example: with start at 30 and end at 129, the range is 129 - 30 + 1 = 100
                // bytes.
                data = DataConverter.DecodeBytes(DataConverter.ReadRange(data, start, end - start + 1));
            }
            LoadItems(data);
        }
        private void LoadItems(byte[] data) {
            BlockDecoder decoder = new BlockDecoder();
            decoder.DecodeBlock(data);
            // The decoded root must be a PrimaryCodec; any other root is rejected before entries
            // are read.
            if (!(decoder.Window.Value is PrimaryCodec)) {
                throw new DecodeException(271, AssemblyLoader.DecodeSecondary('K', 695926241, 4, 7));
            }
            PrimaryCodec codec = (PrimaryCodec)decoder.Window.Value;
            // One ConvertedItem is added to Items for each chunk, keeping the chunks' order, which
            // the last-match rule in Store relies on.
            for (int index = 0; index < codec.PaddingWriter.Count(); index++) {
                ConvertedItem item = new ConvertedItem();
                item.Content = (FallbackWriter)(object)codec.PaddingWriter.ChunkAt(index);
                item.Name = ConverterBase.GetName(item.Content);
                SignatureRequest.AddItem<System.Collections.ArrayList, object>(Items, item, 970, 'Β');
            }
        }
        public override ConfigWrapper Store(string name, byte[] encoded) {
            ConvertedItem selected = null;
            for (int index = 0; index < Items.Size(); index++) {
                ConvertedItem item = (ConvertedItem)Items.Get(index);
                string itemName = ConverterBase.GetName(item.Content);
                bool matched;
                if (EqualityChecker.AreEqual<string, string>(name, NumberHelper.DecodeString(2, 7, 1108394527), 863, 807)) {
                    matched = true;
                }
                else if (DataConverter.EqualsIgnoreCase(itemName, name)
                    || DataConverter.EqualsIgnoreCase(AlgorithmFactory.SplitCsvLine(itemName), AlgorithmFactory.SplitCsvLine(name))) {
                    matched = true;
                }
                else if (selected == null
                    && (StringEquality.IndexOf<string, string>(ServiceStatusMonitor.TransformString<string>(itemName, 226, 'Ø'), ServiceStatusMonitor.TransformString<string>(name, 393, 'Ƴ'), 110, 91) > -1
                        || StringEquality.IndexOf<string, string>(ServiceStatusMonitor.TransformString<string>(AlgorithmFactory.SplitCsvLine(itemName), 321, 'Ż'), AlgorithmFactory.SplitCsvLine(ServiceStatusMonitor.TransformString<string>(name, 114, 'H')), 857, 876) > -1)) {
                    matched = true;
                }
                else {
                    matched = false;
                }
                if (!matched) {
                    continue;
                }
                // A later match always replaces an earlier one, so among several matches the last
                // one in Items wins, whether or not its encoding equals the given bytes.
                selected = item;
                if (DataConverter.BytesEqual(encoded, GetEncoded(item.Content))) {
                    selected = item;
                }
            }
            ConfigWrapper config = new ConfigWrapper();
            // Throws when no entry matched, so the returned config always describes a selected
            // entry.
            if (selected == null) {
                throw new DecodeException(272, AssemblyLoader.DecodeSecondary('¡', 695926203, 7, 5));
            }
            SelectedName = ConverterBase.GetName(selected.Content);
            byte[] encodedBytes = GetEncoded(selected.Content);
            config.SetPayload(encodedBytes);
            config.SetNotes(GetNotes(selected.Content));
            config.SetHostName(GetHostName(selected.Content));
            config.SetItems(GetItems(selected.Content));
            config.SetTitle(GetTitle(selected.Content));
            config.SetDescription(selected.Name);
            config.SetDisplayName(base.GetDisplayName(selected.Content));
            config.SetServiceType(GetServiceType(selected.Content));
            config.SetProviderName(this.GetProviderName(selected.Content));
            config.SetAlias(this.GetAlias(selected.Content));
            config.SetServiceKey(SelectedName);
            // The three hash strings below are all computed over the same encoded bytes of the
            // selected entry.
            config.SetHostLabel(AlgorithmFactory.ComputeHashString(NumberHelper.DecodeString(6, 2, 1108396499), encodedBytes));
            config.SetVersion(AlgorithmFactory.ComputeHashString(MelmeTro.core.ConfigSetting.DecodeString(5, 233231659, typeof(ConfigSettings)), encodedBytes));
            config.SetPath(AlgorithmFactory.ComputeHashString(CollectionVisitor.DecodeString(1539190852, 6, 7, 'ü'), encodedBytes));
            config.SetMode(this.GetMode(selected.Content));
            config.SetUrl(selected.Label);
            SelectedPayload = config.GetPayload();
            return config;
        }
        static JavaFileConverter() {
            PacketCodec.Initialize();
        }
    }
    internal sealed class ConvertedItem {
        internal string Name = StringResolver.Decode(4, typeof(CbcCipherAlgorithm), 2007796684, null);
        internal string Label = StringResolver.Decode(2, typeof(StreamCodec), 2007796682, null);
        internal FallbackWriter Content = null;
        internal bool IsReady = false;
        public ConvertedItem() {
        }
        static ConvertedItem() {
            PacketCodec.Initialize();
        }
        internal sealed class Header {
            internal byte[] Data;
            internal ushort Length;
            internal Header() {
            }
        }
    }
}
