/*
 * Parses text against a static list of exact formats under one fixed culture, and can shift the
 * result by an hour when daylight-saving status differs; it also formats DateTime values back to
 * text. Parse and ParseWithFormats both end in ParseExact, while ToString and ToFormattedString
 * both end in Format, so both directions use formatInfo and report any failure as DecodeException
 * 202. DateValue instances only wrap a single DateTime. The static constructor fills Formats and
 * formatInfo on first use of the class, before any of this runs.
 */
namespace Codec {
    using kwo170F;
    using Microsoft.Win32;
    using MelmeTro.core;
    using MelmeTro.core.j2cs;
    using System;
    using System.Globalization;

    internal sealed class DateValue {
        /// <summary>
        /// Public and mutable, so replacing or editing this array changes what Parse accepts for
        /// every caller.
        /// </summary>
        public static string[] Formats;
        private static DateTimeFormatInfo formatInfo;
        private static DateTime zeroDate;
        private DateTime value;

        /// <summary>
        /// Always asks for the daylight-saving adjustment.
        /// </summary>
        internal static DateTime Parse(string b) => 
            ParseWithFormats(b, true);

        internal static DateTime ParseWithFormats(string b, bool c) => 
            ParseExact(b, Formats, c);

        /// <summary>
        /// The input must match one of the formats in c exactly, read through formatInfo. When e is
        /// true, the parsed time may also be moved by one hour.
        /// </summary>
        internal static DateTime ParseExact(string b, string[] c, bool e) {
            try {
                // AllowWhiteSpaces lets leading, trailing and inner extra spaces pass, and
                // DateTime.ParseExact returns on the first format in the array that matches.
                DateTime time = DateTime.ParseExact(b, c, formatInfo, DateTimeStyles.AllowWhiteSpaces);
                if (e) {
                    try {
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(AssemblyLoader.DecodeSecondary('Â', 695925721, 4, 15), false)) {
                            // A missing value reads as the default 0, so the adjustment still
                            // runs; only a stored 1 turns it off.
                            if (key != null && (int) key.GetValue(AssemblyLoader.DecodeString(127051090, 6, null), 0) != 1) {
                                TimeZone zone = WordConverter.GetCurrentTimeZone(50, 'r');
                                // Compares the parsed time's daylight status with that of the
                                // timestamp from GetTimestamp. For example, a parsed 14:00 inside
                                // daylight time against a timestamp outside it becomes 13:00.
                                if (zone.InDaylightTime(time) && !zone.InDaylightTime(TimestampWriter.GetTimestamp(664, 655))) {
                                    time = time.AddHours(-1.0);
                                } else if (!zone.InDaylightTime(time) && zone.InDaylightTime(TimestampWriter.GetTimestamp(685, 698))) {
                                    time = time.AddHours(1.0);
                                }
                            }
                        }
                    } catch {
                    }
                }
                return time;
            } catch (Exception) {
                // A null input or text matching none of the formats ends up here, and the message
                // is built from the input b.
                throw new DecodeException(202, StringResolver.Decode(6, typeof(PrimaryKeyBlock), 2007795106, b));
            }
        }

        /// <summary>
        /// Renders b with format c under formatInfo, then passes the result through
        /// RegexPattern.FindGroupValue with two fixed strings.
        /// </summary>
        internal static string Format(DateTime b, string c) {
            try {
                return RegexPattern.FindGroupValue(b.ToString(c, formatInfo), StringResolver.Decode(3, typeof(PathHelper.Entry), 2007795032, null), CollectionVisitor.DecodeString(1539194755, 14, 4, '\f'));
            } catch (Exception) {
                // An invalid format string or a failed regex step is reported with the same code
                // 202 that parsing uses.
                throw new DecodeException(202, ConfigSetting.Ⴅ(8, 233234203, typeof(ResourceKey)));
            }
        }

        /// <summary>
        /// With no argument, the value comes from TimestampWriter.GetTimestamp.
        /// </summary>
        public DateValue() : this(TimestampWriter.GetTimestamp(910, 921)) {
        }

        public DateValue(DateTime b) {
            value = b;
        }

        /// <summary>
        /// Uses one fixed format string, so the result depends on that format and on formatInfo.
        /// </summary>
        public override string ToString() => 
            this.ToFormattedString(AssemblyLoader.DecodeSecondary('e', 695925743, 5, 5));

        public string ToFormattedString(string b) => 
            Format(this.GetValue(), b);

        public DateTime GetValue() => 
            value;

        static DateValue() {
            // Registration runs first, before any of the strings that follow are produced.
            PacketCodec.RegisterResourceResolver();
            // Holds 28 format strings; their order matters only when more than one of them could
            // match the same text.
            Formats = new string[] {
                ConfigSetting.Ⴅ(1, 233234425, typeof(ControlBinding)),
                ConstantLookup.DecodeString(4, 824811040, 21),
                CollectionVisitor.DecodeString(1539194766, 15, 6, '%'),
                NodeWriter.DecryptString(typeof(Block16), 4, 2032559483, '×'),
                AssemblyLoader.DecodeSecondary(';', 695925740, 6, 4),
                ConfigSetting.Ⴅ(3, 233234392, typeof(CollectionVisitor)),
                ConstantLookup.DecodeString(4, 824811201, 14),
                ConfigSetting.Ⴅ(7, 233234431, typeof(Md5Hasher)),
                ConstantLookup.DecodeString(2, 824811046, 17),
                ErrorFormatter.DecodeString(6, 1143080474, null, 8),
                NumberHelper.DecodeString(5, 2, 1108397607),
                StringResolver.Decode(4, typeof(ByteTransformerBase), 2007795051, null),
                ConfigSetting.Ⴅ(6, 233234353, typeof(PrimaryKeyBlock)),
                AssemblyLoader.DecodeSecondary('ª', 695925655, 7, 15),
                ConstantLookup.DecodeString(5, 824811234, 6),
                BlockTransformer.DecodeString(208580665, null, 0, 1),
                CollectionVisitor.DecodeString(1539194852, 13, 4, '\n'),
                AssemblyLoader.DecodeString(127051057, 0, null),
                NodeWriter.DecryptString(typeof(BigNumber), 4, 2032564869, 'W'),
                ErrorFormatter.DecodeString(11, 1143080693, null, 2),
                NumberHelper.DecodeString(7, 6, 1108397660),
                StringResolver.Decode(1, typeof(CertificateReader), 2007794944, null),
                ConfigSetting.Ⴅ(5, 233234323, typeof(GraphicsPainter)),
                AssemblyLoader.DecodeSecondary('~', 695925685, 2, 1),
                ConstantLookup.DecodeString(7, 824811236, 6),
                BlockTransformer.DecodeString(208580646, null, 6, 2),
                CollectionVisitor.DecodeString(1539194854, 3, 2, 'Î'),
                CollectionVisitor.DecodeString(1539191540, 2, 3, '5')
            };
            // Every parse and format call uses this culture's format info, so results do not
            // follow the machine's culture.
            formatInfo = ChunkDecoder.GetDateTimeFormat<CultureInfo>(new CultureInfo(BlockTransformer.DecodeString(208580626, null, 23, 1)), 'ź', 327);
            // Zero ticks, which is the same value as DateTime.MinValue.
            zeroDate = new DateTime(0L);
        }
    }
}
