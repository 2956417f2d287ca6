/*
 * Holds public static long constants for sizes, offsets, flag values and open modes, and maps a
 * file-type code and version to a .DDF file name or to an integer. Both mappings accept codes 0
 * through 12 only and throw a catalog exception naming the code and version for any other. Version
 * 1 selects the plain names and any other version the PV-prefixed names. EscapeUrl percent-encodes
 * a fixed set of nine characters and copies every other character unchanged.
 */
namespace App.Networking
{
    using System;

    internal sealed class MetaDataHelper
    {
        /// <summary>
        /// These fields are static but not readonly, so any code can reassign them at run time.
        /// </summary>
        public static long DefaultPageSize = 57000L;

        public static long DefaultCacheSize = 57000L;

        public static long LengthFieldOffset = 4L;

        public static long TypeFieldOffset = 8L;

        public static long NameFieldOffset = 12L;

        public static long FlagsFieldOffset = 16L;

        public static long CountFieldOffset = 20L;

        public static long BaseOffset = 0L;

        public static long SecondaryLengthOffset = 4L;

        public static long SecondaryTypeOffset = 8L;

        public static long SecondaryNameOffset = 12L;

        public static long SecondaryFlagsOffset = 16L;

        public static long ReadOnlyFlag = 2147483648L;

        public static long HiddenFlag = 2147483649L;

        public static long ValidFlag = 2147483650L;

        public static long ArchiveFlag = 2147483651L;

        public static long CompressedFlag = 2147483652L;

        public static long VariableLengthFlag = 2147483656L;

        public static long DuplicateKeysFlag = 2147483657L;

        public static long NullableFlag = 2147483664L;

        public static long SegmentedFlag = 536870912L;

        public static long ExternalFlag = 1073741824L;

        public static long LockFlag = 1048576L;

        public static long ModifiedFlag = 4194304L;

        public static long DeletedFlag = 8388608L;

        public static long MaxByteValue = 254L;

        /// <summary>
        /// The complement of the four flags OR-ed together, so value &amp; ClearedFlagsMask clears
        /// exactly those bits and keeps the rest. It is computed once at type initialization, after
        /// the fields declared above it, so reassigning one of those four later doesn't change it.
        /// </summary>
        public static long ClearedFlagsMask = ~(ExternalFlag | SegmentedFlag | DeletedFlag | ModifiedFlag);

        public static long OpenModeNormal = 1L;

        public static long OpenModeReadOnly = 2L;

        public static long OpenModeNone = 0L;

        public static string GetFileName(int fileType, int version)
        {
            // Only version 1 counts as legacy; version 0, 2 or any other gets the PV-prefixed
            // name.
            bool legacy = version == 1;
            switch (fileType)
            {
                case 0:
                    return legacy ? "ATTRIB.DDF" : "PVATTRIB.DDF";
                case 1:
                    return legacy ? "DEPEND.DDF" : "PVDEPEND.DDF";
                case 2:
                    return legacy ? "FIELD.DDF" : "PVFIELD.DDF";
                case 3:
                    return legacy ? "FILE.DDF" : "PVFILE.DDF";
                case 4:
                    return legacy ? "INDEX.DDF" : "PVINDEX.DDF";
                case 5:
                    return legacy ? "PROC.DDF" : "PVPROC.DDF";
                case 6:
                    return legacy ? "RELATE.DDF" : "PVRELATE.DDF";
                case 7:
                    // This code breaks the PV-plus-legacy-name pattern: it returns PVRIG.DDF, not
                    // PVRIGHTS.DDF.
                    return legacy ? "RIGHTS.DDF" : "PVRIG.DDF";
                case 8:
                    return legacy ? "TRIGGER.DDF" : "PVTRIGGER.DDF";
                case 9:
                    return legacy ? "USER.DDF" : "PVUSER.DDF";
                case 10:
                    return legacy ? "VIEW.DDF" : "PVVIEW.DDF";
                case 11:
                    return legacy ? "OCCURS.DDF" : "PVOCCURS.DDF";
                case 12:
                    return legacy ? "VARIANT.DDF" : "PVVARIANT.DDF";
                default:
                    throw BtrieveErrorCatalog.CreateException("Exception", "Unknown file type '{0}' for MetaData version '{1}'.", new object[] { fileType, version });
            }
        }

        /// <summary>
        /// Returns a fixed integer per type code and version. The values aren't unique: for
        /// non-legacy versions, codes 4 and 7 both give 20, so the result can't be mapped back to a
        /// type code.
        /// </summary>
        public static int GetFileIndex(int fileType, int version)
        {
            bool legacy = version == 1;
            switch (fileType)
            {
                case 0:
                    return legacy ? 5 : 10;
                case 1:
                    return legacy ? 61 : 257;
                case 2:
                    return legacy ? 32 : 151;
                case 3:
                    return legacy ? 97 : 402;
                case 4:
                    return legacy ? 10 : 20;
                case 5:
                    return legacy ? 34 : 143;
                case 6:
                    return legacy ? 60 : 396;
                case 7:
                    return legacy ? 7 : 20;
                case 8:
                    return legacy ? 40 : 140;
                case 9:
                    return legacy ? 43 : 289;
                case 10:
                    return legacy ? 22 : 139;
                case 11:
                    return legacy ? 14 : 26;
                case 12:
                    return legacy ? 257 : 4;
                default:
                    throw BtrieveErrorCatalog.CreateException("Exception", "Unknown file type '{0}' for MetaData version '{1}'.", new object[] { fileType, version });
            }
        }

        public static string EscapeUrl(string value)
        {
            // A null input is returned as null rather than throwing.
            if (value == null)
            {
                return value;
            }

            EscapeBuilder builder = new EscapeBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char ch = value[i];
                // Because '%' itself is encoded, an already escaped string is escaped again, so
                // a%20b becomes a%2520b. Plain input such as a b/c becomes a%20b%2Fc.
                switch (ch)
                {
                    case '/':
                        builder.CV("%2F");
                        break;
                    case '?':
                        builder.CV("%3F");
                        break;
                    case '%':
                        builder.CV("%25");
                        break;
                    case '#':
                        builder.CV("%23");
                        break;
                    case '&':
                        builder.CV("%26");
                        break;
                    case '"':
                        builder.CV("%22");
                        break;
                    case '=':
                        builder.CV("%3D");
                        break;
                    case ' ':
                        builder.CV("%20");
                        break;
                    case ':':
                        builder.CV("%3A");
                        break;
                    default:
                        // Letters, digits, non-ASCII characters and any other character not listed
                        // above are appended unchanged.
                        builder.CV(ch);
                        break;
                }
            }
            return builder.ToString();
        }
    }
}
