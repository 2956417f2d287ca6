/*
 * Converts between several textual and binary forms of tagged records and key data. ParseRecord
 * turns a separated list of "label:payload" entries into a PatternFilter of RecordFrame items,
 * each tagged with a numeric kind. ToText reads such a list back out of bytes and joins the
 * entries into a string. The remaining helpers act on a ChunkEncoder3: they branch on the runtime
 * type of its Current element or on an object identifier in its Header. From that they report a
 * byte-aligned bit length, pick a description, build an IDecoder, or render the extracted value as
 * text.
 */
using System;

namespace Codec
{
    internal sealed partial class AlgorithmFactory
    {
        /// <summary>
        /// Splits b on a separator, checks each entry, and maps its label to a kind code (1, 6, 2,
        /// 8 or 7), then appends a RecordFrame holding the payload. A single bad entry throws
        /// DecodeException, so nothing is returned for partly valid input.
        /// </summary>
        public static PatternFilter ParseRecord(string b)
        {
            PatternFilter c = new PatternFilter();

            string[] e = DataConverter.SplitText(b, ConstantLookup.Decode(5, 824807625, 30));

            for (int h = 0; h < e.Length; h++)
            {
                string i = e[h];
                // The colon position p divides each entry into a label before it and a payload
                // after it.
                int p = ExtendedMainForm.IndexOfChar<string>(i, ':', 569, 538);

                // A colon at index 0 leaves an empty label and fails here, as does any entry with
                // no position above zero.
                bool valid = p > 0 && p < Block120.GetLength<string>(i, 151, 132);

                if (!valid)
                {
                    throw new DecodeException(NodeWriter.DecryptString(typeof(StringResolver.ServiceKey), 7, 2032566248, 'r'));
                }
                // Only the label is passed through TransformString before matching; the payload is
                // kept as written, so it may contain further colons.
                string s = ServiceStatusMonitor.TransformString<string>(MelmeTro.core.j2cs.Converter.GetSubstring(i, 0, p), 769, '̻');
                // The payload is everything after position p and is stored unchanged.
                string x = MelmeTro.core.j2cs.Converter.GetSubstring(i, p + 1);
                int @as = 0;
                RecordFrame by = new RecordFrame();
                by.PayloadText = x;

                // The labels are tested in order and the first match decides the kind, so each
                // branch needs a distinct label.
                if (StringEquality.AreEqual<string, string>(s, ConstantLookup.Decode(6, 824804371, 19), 500, 496))
                {
                    @as = 1;
                }
                else if (StringEquality.AreEqual<string, string>(s, AssemblyLoader.DecodeSecondary('5', 695918753, 6, 10), 811, 815))
                {
                    @as = 6;
                }
                else if (StringEquality.AreEqual<string, string>(s, MelmeTro.core.ConfigSetting.Ⴅ(3, 233226953, typeof(EntryFactory)), 909, 905))
                {
                    @as = 2;
                }
                else if (StringEquality.AreEqual<string, string>(s, StringResolver.Decode(2, typeof(PathHelper.ProviderKind), 2007800018, b), 630, 626))
                {
                    @as = 8;
                }
                else if (StringEquality.AreEqual<string, string>(s, NumberHelper.Decode(7, 1, 1108398693), 372, 368))
                {
                    @as = 7;
                }
                else if (StringEquality.AreEqual<string, string>(s, MelmeTro.core.ConfigSetting.Ⴅ(8, 233226948, typeof(ILineWriter)), 179, 183))
                {
                    // This label is recognised but refused; the message joins the label text with
                    // a fixed suffix.
                    throw new DecodeException(StreamWriter.JoinStrings<string, string>(s, BlockTransformer.DecodeString(208581898, null, 26, 6), 140, 238));
                }
                else if (StringEquality.AreEqual<string, string>(s, ErrorFormatter.Decode(8, 1143079181, b, 6), 883, 887))
                {
                    // A second recognised label is also refused, with its own suffix.
                    throw new DecodeException(StreamWriter.JoinStrings<string, string>(s, BlockTransformer.DecodeString(208581902, null, 16, 2), 649, 747));
                }
                else
                {
                    // Any label not matched above ends the whole parse.
                    throw new DecodeException(string.Concat(s, BlockTransformer.DecodeString(208581898, null, 30, 6)));
                }
                by.SetOutputOffset(@as | 128);
                // Before appending, the kind is combined with 128 through SetOutputOffset; for
                // example kind 6 gives 6 | 128 = 134, and kind 8 gives 136.
                c.Append2(by);
            }
            return c;
        }

        /// <summary>
        /// Rebuilds text from an encoded record list. A first byte of 4 means the list is wrapped
        /// and must be unwrapped by RawBytesValue first. An empty array throws at b[0] before any
        /// decoding.
        /// </summary>
        public static string ToText(byte[] b)
        {
            RawBytesValue c = null;

            bool e = (b[0] == 004);

            if (e)
            {
                c = new RawBytesValue();
                c.DecodeBlock(b);
                // From here on the unwrapped output buffer replaces the input, so the
                // PatternFilter below parses only the inner bytes.
                b = c.outputBuffer;
            }

            PatternFilter i = new PatternFilter();
            i.DecodeBlock(b);
            // The result starts from a fixed decoded string rather than empty, which affects
            // whether the first entry gets a separator.
            string h = StringResolver.Decode(4, typeof(SessionCodec), 2007796684, null);

            for (int p = 0; p < i.Count(); p++)
            {
                RecordFrame s = (RecordFrame)i.ChunkAt(p);
                // Entries whose payload is null are skipped completely and add neither a separator
                // nor a label.
                e = s.PayloadText == null;

                if (e)
                {
                    continue;
                }

                // A separator is added only once h already holds text.
                if (Block120.GetLength<string>(h, 466, 449) > 0)
                {
                    h = StreamWriter.JoinStrings<string, string>(h, ConstantLookup.Decode(8, 824807620, 3), 675, 705);
                }

                // LastNibble selects the label written before the payload. Codes 0 and 2 share a
                // label, and 3 and 5 are rejected. Any code outside 0–8 adds no label, but its
                // payload is still appended.
                int @as = s.LastNibble;

                switch (@as)
                {
                    case 0:
                    case 2:
                        h = StreamWriter.JoinStrings<string, string>(h, NodeWriter.DecryptString(typeof(ByteFormatter), 2, 2032566029, '¿'), 702, 732);
                        break;
                    case 1:
                        h = StreamWriter.JoinStrings<string, string>(h, MelmeTro.core.ConfigSetting.Ⴅ(1, 233226971, typeof(PatternFilter)), 155, 249);
                        break;
                    case 3:
                    case 5:
                        throw new DecodeException(ErrorFormatter.Decode(4, 1143079422, null, 1));
                    case 4:
                        h = StreamWriter.JoinStrings<string, string>(h, ConstantLookup.Decode(5, 824804376, 20), 16, 114);
                        break;
                    case 6:
                        h = StreamWriter.JoinStrings<string, string>(h, NumberHelper.Decode(5, 7, 1108398702), 686, 716);
                        break;
                    case 7:
                        h = StreamWriter.JoinStrings<string, string>(h, CollectionVisitor.DecodeString(1539186887, 13, 1, '"'), 180, 214);
                        break;
                    case 8:
                        h = StreamWriter.JoinStrings<string, string>(h, MelmeTro.core.ConfigSetting.Ⴅ(4, 233226917, typeof(SegmentEncoder)), 36, 70);
                        break;
                }

                h = h + s.PayloadText;
            }
            return h;
        }

        /// <summary>
        /// Rounds the bit length of b up to a whole number of bytes and still returns bits; for
        /// example 1023 gives (1030 / 8) * 8 = 1024, and 1024 stays 1024.
        /// </summary>
        public static int ComputeLength(byte[] b)
        {
            int c = new BitReader(b).GetBitLength();

            int e = (((c + 7) / 8)) * 8;

            return e;
        }

        /// <summary>
        /// Returns the rounded bit length of the key buffer held by the current element. For
        /// ChunkDecoder2 that is the Primary buffer and for FlagParser its own output buffer; any
        /// other type gives 0.
        /// </summary>
        public static int CountElements(ChunkEncoder3 b)
        {
            int e = default;
            Base64Decoder c = b.Current;

            bool h = (c as ChunkDecoder2) != null;

            if (h)
            {
                e = ComputeLength((c as ChunkDecoder2).Primary.outputBuffer);
            }
            else
            {
                h = (c as FlagParser) != null;

                if (h)
                {
                    e = ComputeLength((c as FlagParser).outputBuffer);
                }
                else
                {
                    e = 0;
                }
            }

            return e;
        }

        /// <summary>
        /// Chooses one of three descriptions from the object identifier in the header buffer; any
        /// other identifier gets a fallback string.
        /// </summary>
        public static string DescribeType(ChunkEncoder3 b)
        {
            string e;

            string c = b.Header.Buffer.Oid;
            bool h = EqualityChecker.AreEqual<string, string>(c, ErrorFormatter.Decode(9, 1143080711, null, 8), 367, 279);

            if (h)
            {
                e = StringResolver.Decode(6, typeof(ChunkEncoder), 2007794761, null);
            }
            else if (EqualityChecker.AreEqual<string, string>(c, AssemblyLoader.DecodeSecondary('\u0092', 695925990, 8, 1), 811, 851))
            {
                e = CollectionVisitor.DecodeString(1539193883, 6, 7, '¼');
            }
            else if (EqualityChecker.AreEqual<string, string>(c, NumberHelper.Decode(15, 3, 1108397637), 832, 824))
            {
                e = NumberHelper.Decode(10, 8, 1108398852);
            }
            else
            {
                e = StringResolver.Decode(2, typeof(PatternFilter), 2007796682, null);
            }

            return e;
        }

        /// <summary>
        /// Builds a decoder from the concrete type of Current, testing ChunkDecoder2, then
        /// FlagParser, then StreamBuffer. Each branch turns its buffers into readers, opens a
        /// ClientBase by name and calls CreateReader. Any exception inside a branch is replaced by
        /// DecodeException code 280 and the original is dropped; an unsupported type also gives
        /// code 280.
        /// </summary>
        public static IDecoder BuildNode(ChunkEncoder3 b)
        {
            object c = null;
            Base64Decoder e = b.Current;

            bool by = (e as ChunkDecoder2) != null;

            if (by)
            {
                try
                {
                    ClientBase h = ClientBase.Open(AssemblyLoader.DecodeString(127051342, 6, null)) as ClientBase;
                    BitReader i = new BitReader(1, (e as ChunkDecoder2).Primary.outputBuffer);
                    BitReader p = new BitReader(1, (e as ChunkDecoder2).Secondary.outputBuffer);
                    // The Primary and Secondary buffers become a pair of readers passed together
                    // as one EndpointPair.
                    c = h.CreateReader(new EndpointPair(i, p));
                }
                catch (Exception)
                {
                    string obj = NumberHelper.Decode(8, 2, 1108398706);
                    throw new DecodeException(280, obj);
                }
                // The cast sits outside the try, so a result that is not an IDecoder raises
                // InvalidCastException instead of DecodeException.
                return (IDecoder)c;
            }

            by = (e as FlagParser) != null;

            if (by)
            {
                try
                {
                    StageChain @as = new StageChain();
                    // The three stage buffers come from the header codec's own result, not from
                    // Current, so the header must already hold that data.
                    @as.DecodeBlock(b.Header.Codec.ExtractResult());
                    BitReader do_ = new BitReader(1, (e as FlagParser).outputBuffer);
                    BitReader if_ = new BitReader(1, @as.FirstStage.outputBuffer);
                    BitReader in_ = new BitReader(1, @as.SecondStage.outputBuffer);
                    BitReader is_ = new BitReader(1, @as.ThirdStage.outputBuffer);
                    // The order of the four readers matters: the FlagParser output comes first,
                    // followed by the first, second and third stages.
                    NumericEditor q = new NumericEditor(do_, if_, in_, is_);
                    ClientBase h = ClientBase.Open(StringResolver.Decode(5, typeof(IEntrySelector), 2007794780, null)) as ClientBase;
                    c = h.CreateReader((ActionBase)(object)q);
                }
                catch (Exception)
                {
                    string obj = NumberHelper.Decode(6, 8, 1108398712);
                    throw new DecodeException(280, obj);
                }
                return (IDecoder)c;
            }

            by = (e as StreamBuffer) != null;

            if (by)
            {
                try
                {
                    ClientBase h = ClientBase.Open(CollectionVisitor.DecodeString(1539191162, 5, 7, '\u008A')) as ClientBase;
                    // The header codec must be an ObjectIdentifierValue; its identifier drives
                    // both the descriptor and the segment parsing below.
                    string on = ((ObjectIdentifierValue)(object)b.Header.Codec).Oid;
                    object or = SettingsLoaderBase.ParseDescriptor(on);
                    object zi = SettingsLoaderBase.ParseSegments(e.outputBuffer, on);
                    object zj = new SessionWrapper((Bounds)zi, (SessionContext)or);
                    c = h.CreateReader(zj as ActionBase);
                }
                catch (Exception)
                {
                    string obj = NumberHelper.Decode(10, 3, 1108398707);
                    throw new DecodeException(280, obj);
                }
                return (IDecoder)c;
            }

            throw new DecodeException(280, ConstantLookup.Decode(7, 824804042, 13));
        }

        /// <summary>
        /// Takes the extracted bytes and applies a named transform when the header identifier
        /// matches one of two values, then converts the bytes to an encoded string. For any other
        /// identifier the raw result is converted directly.
        /// </summary>
        public static string DecodeValue(ChunkEncoder3 b)
        {
            object c = b.ExtractResult();
            string e = b.Header.Buffer.Oid;
            bool h = EqualityChecker.AreEqual<string, string>(e, ErrorFormatter.Decode(10, 1143080714, null, 5), 406, 494);

            if (h)
            {
                c = DataConverter.ApplyTransform((c as byte[]), AssemblyLoader.DecodeString(127049810, 2, null));
            }
            else
            {
                h = EqualityChecker.AreEqual<string, string>(e, AssemblyLoader.DecodeSecondary('÷', 695925994, 4, 14), 797, 869);

                if (h)
                {
                    c = DataConverter.ApplyTransform((c as byte[]), NumberHelper.Decode(4, 7, 1108398875));
                }
            }
            // This cast needs c to be a byte array; when no transform ran, ExtractResult must
            // already have returned one.
            object i = DataConverter.ToEncodedString((byte[])c);
            return (i as string);
        }
    }
}
