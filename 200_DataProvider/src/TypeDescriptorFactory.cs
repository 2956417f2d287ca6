/*
 * Turns a column's type code, plus an optional size, precision and scale, into a
 * ColumnDescriptor2, applying limits and defaults taken from connection options. The constructor
 * works in one of two modes: with a ConnectionContext it reads those options, and with a null
 * context it builds the built-in descriptor for each supported type. Two resolvers follow the same
 * shape. ResolveDescriptorCore, reached through the object and int overloads, throws when a field
 * the type needs is -1, while ResolveDescriptorByValues fills that field from defaults. A request
 * that gives nothing is answered from the static Default instance, and explicit values go through
 * a one-slot, per-type cache on the instance being called.
 */
using System;
using DataProvider;

namespace DataProvider
{
    /// <summary>
    /// Throughout the class, -1 means "not given" for a size, precision or scale, and "unset" or
    /// "no limit" for a setting, so every clamp is guarded by a != -1 test. Only the constructor
    /// maps a MaximumColumnSize of 0 to -1; elsewhere 0 is an ordinary value.
    /// </summary>
    abstract class TypeDescriptorFactory
    {
        /// <summary>
        /// Shared instance whose prebuilt descriptor fields answer every request that specifies
        /// nothing, and which GetSize and GetScale read. The descriptor fields are filled only when
        /// the constructor gets a null context, so these reads need Default to be an instance built
        /// that way.
        /// </summary>
        protected internal static TypeDescriptorFactory Default;
        /// <summary>
        /// Each per-type field has two roles. On a null-context instance it holds the built-in
        /// descriptor. On any instance, the first explicitly sized request for the type stores its
        /// descriptor here; a later request with the same values gets that same object back, while
        /// differing values get a new one. A stored descriptor is never replaced.
        /// </summary>
        private ColumnDescriptor2 int8Descriptor;
        private ColumnDescriptor2 uint8Descriptor;
        private ColumnDescriptor2 int16Descriptor;
        private ColumnDescriptor2 uint16Descriptor;
        private ColumnDescriptor2 int32Descriptor;
        private ColumnDescriptor2 uint32Descriptor;
        private ColumnDescriptor2 int64Descriptor;
        private ColumnDescriptor2 uint64Descriptor;
        private ColumnDescriptor2 floatDescriptor;
        private ColumnDescriptor2 doubleDescriptor;
        private ColumnDescriptor2 decimalDescriptor;
        private ColumnDescriptor2 numericDescriptor;
        private ColumnDescriptor2 booleanDescriptor;
        private ColumnDescriptor2 timeDescriptor;
        private ColumnDescriptor2 dateDescriptor;
        private ColumnDescriptor2 timestampDescriptor;
        private ColumnDescriptor2 varcharDescriptor;
        private ColumnDescriptor2 nvarcharDescriptor;
        /// <summary>
        /// Key variants of the two string types have their own slots, so a key column's smaller
        /// size (255 unless MaxKeyColumnSize is set) never competes with the non-key cache entry.
        /// </summary>
        private ColumnDescriptor2 keyVarcharDescriptor;
        private ColumnDescriptor2 keyNvarcharDescriptor;
        private ColumnDescriptor2 binaryDescriptor;
        /// <summary>
        /// Limits and defaults read in the constructor, where -1 means unset or unbounded.
        /// DefaultColumnSize and MaxColumnSize govern type codes 16 and 23, the binary pair governs
        /// type code 1, and the decimal settings govern type codes 7 and 21.
        /// </summary>
        protected internal int DefaultColumnSize;
        protected internal int MaxColumnSize;
        protected internal int DefaultBinarySize;
        protected internal int MaxBinarySize;
        protected internal int BooleanColumnSize;
        protected internal int DateTimeColumnSize;
        protected internal int DefaultTimestampScale;
        protected internal int DateColumnSize;
        protected internal int TimeColumnSize;
        protected internal int DefaultDecimalPrecision;
        protected internal int DefaultDecimalScale;
        protected internal int MinimumDecimalScale;
        protected internal int DefaultDecimalDisplaySize;
        /// <summary>
        /// Upper bound on precision for type codes 15, 8, 21 and 7. It is also the scale bound that
        /// GetMaxLength returns for type code 7. The constructor passes 28 as the parser fallback
        /// when reading it.
        /// </summary>
        protected internal int MaxPrecision;
        /// <summary>
        /// Size cap for key string columns; when it stays -1, GetKeyColumnSize uses 255 instead.
        /// </summary>
        protected internal int MaxKeyColumnSize;
        /// <summary>
        /// Set when the ignoretypes option lists UUID or uniqueidentifier. It makes type code 9
        /// resolve to a size-32 descriptor of type code 16 instead of its own type.
        /// </summary>
        private bool ignoreUniqueIdentifier = false;
        /// <summary>
        /// The two modes never mix. With a context, every setting is read and all descriptor fields
        /// stay null for lazy caching. With a null context, no setting is read, so every integer
        /// setting keeps 0, and the built-in descriptors are built with precision and scale from
        /// the subclass's GetDefaultPrecision and GetDefaultScale.
        /// </summary>
        protected internal TypeDescriptorFactory(ConnectionContext context)
        {
            if (context != null)
            {
                // Zero is folded into -1, so an option set to 0 means no limit rather than a
                // zero-length cap; a missing or unparsable option already reads as -1.
                MaxColumnSize = ReadIntOption(context, "MaximumColumnSize");
                if (MaxColumnSize == 0)
                {
                    MaxColumnSize = -1;
                }
                DefaultColumnSize = ReadIntOption(context, "defaultcolumnsize");
                // The default size may not exceed the cap. For example, MaximumColumnSize 500 with
                // defaultcolumnsize 4000 leaves DefaultColumnSize at 500. An unset default of -1
                // is below any positive cap and stays -1.
                if (MaxColumnSize != -1 && MaxColumnSize < DefaultColumnSize)
                {
                    DefaultColumnSize = MaxColumnSize;
                }
                MaxBinarySize = ReadIntOption(context, "maxbinarysize");
                DefaultBinarySize = ReadIntOption(context, "defaultbinarysize");
                // Same rule for binary: a configured default above the configured cap is lowered
                // to the cap, e.g. defaultbinarysize 8000 with maxbinarysize 4000 gives 4000.
                if (MaxBinarySize != -1 && MaxBinarySize < DefaultBinarySize)
                {
                    DefaultBinarySize = MaxBinarySize;
                }
                DefaultDecimalPrecision = ReadIntOption(context, "defaultdecimalprecision");
                DefaultDecimalScale = ReadIntOption(context, "defaultdecimalscale");
                // The three-argument ReadIntOption hands 6 here, and 28 for maxprecision below, to
                // the parser as fallbacks. A parse exception still yields -1, which for
                // maxprecision turns off every precision cap in the resolvers.
                MinimumDecimalScale = ReadIntOption(context, "minimumdecimalscale", 6);
                DefaultDecimalDisplaySize = ReadIntOption(context, "defaultdecimaldisplaysize");
                MaxPrecision = ReadIntOption(context, "maxprecision", 28);
                DefaultTimestampScale = ReadIntOption(context, "defaulttimestampscale");
                DateTimeColumnSize = ReadIntOption(context, "datetimecolumnsize");
                DateColumnSize = ReadIntOption(context, "datecolumnsize");
                TimeColumnSize = ReadIntOption(context, "timecolumnsize");
                BooleanColumnSize = ReadIntOption(context, "booleancolumnsize");
                // The option read by the name MaxKeyColumnSize takes priority. Only when it reads
                // as -1 is the typed ConnectionOption.MaxKeyColumnSize setting used, which itself
                // defaults to -1; GetKeyColumnSize then turns -1 into 255.
                if ((MaxKeyColumnSize = ReadIntOption(context, "MaxKeyColumnSize")) == -1)
                {
                    MaxKeyColumnSize = context.GetIntSetting(ConnectionOption.MaxKeyColumnSize, -1);
                }
                // ignoretypes is a comma-separated list compared case-insensitively. The loop
                // stops at the first UUID or uniqueidentifier entry, since one match is enough to
                // set the flag.
                string text = context.GetConnectionOption("ignoretypes");
                if (!StringUtil.IsNullOrEmpty(text))
                {
                    string[] array = StringUtil.Split(text, ',');
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (StringUtil.EqualsIgnoreCase(array[i], "UUID") || StringUtil.EqualsIgnoreCase(array[i], "uniqueidentifier"))
                        {
                            ignoreUniqueIdentifier = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Sizes here match GetDefaultSize for each type: 1, 2, 4 and 8 for the integer
                // pairs, 4 and 8 for float and double, 17 for decimal and numeric, and 2000 for
                // strings and binary. The key string descriptors are the exception at 255, the
                // same value GetKeyColumnSize falls back to.
                int8Descriptor = new ColumnDescriptor2(14, 1, GetDefaultPrecision(14), 0);
                int16Descriptor = new ColumnDescriptor2(10, 2, GetDefaultPrecision(10), 0);
                int32Descriptor = new ColumnDescriptor2(11, 4, GetDefaultPrecision(11), 0);
                int64Descriptor = new ColumnDescriptor2(12, 8, GetDefaultPrecision(12), 0);
                floatDescriptor = new ColumnDescriptor2(15, 4, GetDefaultPrecision(15), 0);
                doubleDescriptor = new ColumnDescriptor2(8, 8, GetDefaultPrecision(8), 0);
                decimalDescriptor = new ColumnDescriptor2(7, 17, GetDefaultPrecision(7), GetDefaultScale(7));
                numericDescriptor = new ColumnDescriptor2(21, 17, GetDefaultPrecision(21), GetDefaultScale(21));
                booleanDescriptor = new ColumnDescriptor2(3, 1, GetDefaultPrecision(3), 0);
                // Temporal descriptors carry precision 0 and keep their fractional digits in
                // scale; the date descriptor has scale 0 outright.
                timeDescriptor = new ColumnDescriptor2(17, 5, 0, GetDefaultScale(17));
                dateDescriptor = new ColumnDescriptor2(5, 3, 0, 0);
                timestampDescriptor = new ColumnDescriptor2(6, 8, 0, GetDefaultScale(6));
                varcharDescriptor = new ColumnDescriptor2(16, 2000, 0, 0);
                nvarcharDescriptor = new ColumnDescriptor2(23, 2000, 0, 0);
                keyVarcharDescriptor = new ColumnDescriptor2(16, 255, 0, 0);
                keyNvarcharDescriptor = new ColumnDescriptor2(23, 255, 0, 0);
                binaryDescriptor = new ColumnDescriptor2(1, 2000, 0, 0);
                uint8Descriptor = new ColumnDescriptor2(2, 1, GetDefaultPrecision(2), 0);
                uint16Descriptor = new ColumnDescriptor2(18, 2, GetDefaultPrecision(18), 0);
                uint32Descriptor = new ColumnDescriptor2(19, 4, GetDefaultPrecision(19), 0);
                uint64Descriptor = new ColumnDescriptor2(20, 8, GetDefaultPrecision(20), 0);
            }
        }
        /// <summary>
        /// Non-key entry point for loosely typed metadata. It behaves like
        /// ResolveDescriptorFromObjects with isKey false, so it raises the same errors.
        /// </summary>
        public ColumnDescriptor2 ResolveDescriptor(int typeCode, object columnSize, object precision, object scale)
        {
            ColumnDescriptor2 result = ResolveDescriptorFromObjects(typeCode, columnSize, precision, scale, false);
            return result;
        }
        /// <summary>
        /// Each of size, precision and scale may be null (read as -1), an int, a short, a byte or a
        /// numeric string; any other type throws in ToInt before resolution starts. The strict
        /// ResolveDescriptorCore then decides, so a field the type needs that is still missing
        /// throws there.
        /// </summary>
        public ColumnDescriptor2 ResolveDescriptorFromObjects(int typeCode, object columnSize, object precision, object scale, bool isKey)
        {
            int firstValue = ToInt(columnSize);
            int secondValue = ToInt(precision);
            int thirdValue = ToInt(scale);
            ColumnDescriptor2 result = ResolveDescriptorCore(typeCode, firstValue, secondValue, thirdValue, isKey);
            return result;
        }
        /// <summary>
        /// Int overload for callers that already hold numbers: -1 marks a field as not given, and
        /// the column is always treated as non-key.
        /// </summary>
        public ColumnDescriptor2 ResolveWithPrecision(int typeCode, int columnSize, int precision, int scale)
        {
            ColumnDescriptor2 result = ResolveDescriptorCore(typeCode, columnSize, precision, scale, false);
            return result;
        }
        /// <summary>
        /// Strict resolver. Each case first checks whether nothing relevant was given and, if so,
        /// returns the shared Default descriptor, possibly adjusted by configured limits. Otherwise
        /// it requires the fields the type needs, fills a missing size from GetDefaultSize, clamps
        /// to the configured limits, and returns the cached descriptor if it matches, or a new one.
        /// Relevant fields are size and precision for numbers, all three for decimals, size and
        /// scale for temporal types, and size alone for strings and binary.
        /// </summary>
        public ColumnDescriptor2 ResolveDescriptorCore(int typeCode, int columnSize, int precision, int scale, bool isKey)
        {
            ColumnDescriptor2 result;
            switch (typeCode)
            {
                // Integer codes 14, 2, 10, 18, 11, 19, 12 and 20 share one pattern. Precision is
                // required once anything is given, a missing size becomes the type's byte width,
                // and scale is fixed at 0. Example: type 11 with size -1 and precision 10 resolves
                // to size 4, precision 10.
                case 14:
                    if (columnSize == -1 && precision == -1)
                    {
                        // Both fields being -1 means the caller gave nothing, so the shared
                        // default is returned and this instance's cache slot is left untouched.
                        result = Default.int8Descriptor;
                    }
                    else
                    {
                        CheckPrecision(precision, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        // The first explicit request for this type fills the cache slot; the
                        // comparison below then hands back that same object, so identical later
                        // requests share one instance.
                        if (int8Descriptor == null)
                        {
                            int8Descriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                        }
                        // Scale is left out of the comparison because integer descriptors in these
                        // branches are always built with scale 0.
                        result = ((int8Descriptor.ColumnSize != columnSize || int8Descriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : int8Descriptor);
                    }
                    break;
                // Same pattern as type 14, with its own default and cache slot. In GetDefaultSize
                // the codes 2, 18, 19 and 20 share byte widths with 14, 10, 11 and 12.
                case 2:
                    if (columnSize == -1 && precision == -1)
                    {
                        result = Default.uint8Descriptor;
                    }
                    else
                    {
                        CheckPrecision(precision, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        if (uint8Descriptor == null)
                        {
                            uint8Descriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                        }
                        result = ((uint8Descriptor.ColumnSize != columnSize || uint8Descriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : uint8Descriptor);
                    }
                    break;
                case 10:
                    if (columnSize == -1 && precision == -1)
                    {
                        result = Default.int16Descriptor;
                    }
                    else
                    {
                        CheckPrecision(precision, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        if (int16Descriptor == null)
                        {
                            int16Descriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                        }
                        result = ((int16Descriptor.ColumnSize != columnSize || int16Descriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : int16Descriptor);
                    }
                    break;
                case 18:
                    if (columnSize == -1 && precision == -1)
                    {
                        result = Default.uint16Descriptor;
                    }
                    else
                    {
                        CheckPrecision(precision, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        if (uint16Descriptor == null)
                        {
                            uint16Descriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                        }
                        result = ((uint16Descriptor.ColumnSize != columnSize || uint16Descriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : uint16Descriptor);
                    }
                    break;
                case 11:
                    if (columnSize == -1 && precision == -1)
                    {
                        result = Default.int32Descriptor;
                    }
                    else
                    {
                        CheckPrecision(precision, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        if (int32Descriptor == null)
                        {
                            int32Descriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                        }
                        result = ((int32Descriptor.ColumnSize != columnSize || int32Descriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : int32Descriptor);
                    }
                    break;
                case 19:
                    if (columnSize == -1 && precision == -1)
                    {
                        result = Default.uint32Descriptor;
                    }
                    else
                    {
                        CheckPrecision(precision, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        if (uint32Descriptor == null)
                        {
                            uint32Descriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                        }
                        result = ((uint32Descriptor.ColumnSize != columnSize || uint32Descriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : uint32Descriptor);
                    }
                    break;
                case 12:
                    if (columnSize == -1 && precision == -1)
                    {
                        result = Default.int64Descriptor;
                    }
                    else
                    {
                        CheckPrecision(precision, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        if (int64Descriptor == null)
                        {
                            int64Descriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                        }
                        result = ((int64Descriptor.ColumnSize != columnSize || int64Descriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : int64Descriptor);
                    }
                    break;
                case 20:
                    if (columnSize == -1 && precision == -1)
                    {
                        result = Default.uint64Descriptor;
                    }
                    else
                    {
                        CheckPrecision(precision, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        if (uint64Descriptor == null)
                        {
                            uint64Descriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                        }
                        result = ((uint64Descriptor.ColumnSize != columnSize || uint64Descriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : uint64Descriptor);
                    }
                    break;
                // Floating types also honour MaxPrecision. With nothing given, the default is
                // returned as is unless its precision exceeds the cap. In that case the request is
                // rewritten to the default's size with precision MaxPrecision and falls through to
                // the explicit path, so the adjusted descriptor can be cached. For example, if the
                // default precision were 53 under MaxPrecision 28, the result would carry 28.
                case 15:
                    if (columnSize == -1 && precision == -1)
                    {
                        ColumnDescriptor2 defaultDescriptor = Default.floatDescriptor;
                        if (MaxPrecision != -1 && defaultDescriptor.Precision > MaxPrecision)
                        {
                            columnSize = defaultDescriptor.ColumnSize;
                            precision = MaxPrecision;
                        }
                        else
                        {
                            result = defaultDescriptor;
                            break;
                        }
                    }
                    CheckPrecision(precision, typeCode);
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(typeCode);
                    }
                    // An explicit precision is clamped after the required check, so a request for
                    // precision 40 under MaxPrecision 28 resolves with 28 and can match a cached
                    // descriptor of precision 28.
                    if (MaxPrecision != -1 && precision > MaxPrecision)
                    {
                        precision = MaxPrecision;
                    }
                    if (floatDescriptor == null)
                    {
                        floatDescriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                    }
                    result = ((floatDescriptor.ColumnSize != columnSize || floatDescriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : floatDescriptor);
                    break;
                // Same flow as type 15, using the double default and cache slot.
                case 8:
                    if (columnSize == -1 && precision == -1)
                    {
                        ColumnDescriptor2 defaultDescriptor = Default.doubleDescriptor;
                        if (MaxPrecision != -1 && defaultDescriptor.Precision > MaxPrecision)
                        {
                            columnSize = defaultDescriptor.ColumnSize;
                            precision = MaxPrecision;
                        }
                        else
                        {
                            result = defaultDescriptor;
                            break;
                        }
                    }
                    CheckPrecision(precision, typeCode);
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(typeCode);
                    }
                    if (MaxPrecision != -1 && precision > MaxPrecision)
                    {
                        precision = MaxPrecision;
                    }
                    if (doubleDescriptor == null)
                    {
                        doubleDescriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                    }
                    result = ((doubleDescriptor.ColumnSize != columnSize || doubleDescriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : doubleDescriptor);
                    break;
                case 21:
                    {
                        // Nothing given: start from the numeric default and overlay the configured
                        // defaults. Precision takes DefaultDecimalPrecision, and scale takes
                        // DefaultDecimalScale, only when set and different from the default's
                        // value. Then, if the default's own precision exceeds MaxPrecision,
                        // precision becomes MaxPrecision, even over a configured value. If nothing
                        // changed, the default is returned; otherwise the fields still at -1 are
                        // filled from the type defaults, so the check below passes.
                        if (columnSize == -1 && precision == -1 && scale == -1)
                        {
                            ColumnDescriptor2 defaultDescriptor = Default.numericDescriptor;
                            if (DefaultDecimalPrecision > -1 && defaultDescriptor.Precision != DefaultDecimalPrecision)
                            {
                                precision = DefaultDecimalPrecision;
                            }
                            if (DefaultDecimalScale > -1 && defaultDescriptor.Scale != DefaultDecimalScale)
                            {
                                scale = DefaultDecimalScale;
                            }
                            if (MaxPrecision != -1 && defaultDescriptor.Precision > MaxPrecision)
                            {
                                precision = MaxPrecision;
                            }
                            if (columnSize == -1 && precision == -1 && scale == -1)
                            {
                                result = defaultDescriptor;
                                break;
                            }
                            // Size always ends up as GetDefaultSize(21), which is 17, on this
                            // path, since no configured option supplies a decimal column size.
                            if (columnSize == -1)
                            {
                                columnSize = GetDefaultSize(21);
                            }
                            if (precision == -1)
                            {
                                precision = GetDefaultPrecision(21);
                            }
                            if (scale == -1)
                            {
                                scale = GetDefaultScale(21);
                            }
                        }

                        // From here on all three fields hold real values, or an exception is
                        // thrown. A caller that gave a size and precision but no scale, for
                        // instance, fails here.
                        CheckPrecisionAndScale(precision, scale, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        // Precision above the cap is cut to the cap, and the same number of digits
                        // is taken off scale. Scale never drops below MinimumDecimalScale, and a
                        // scale already at or below that floor is left alone. Example: precision
                        // 38, scale 10, MaxPrecision 28 and floor 6 give an excess of 10,
                        // precision 28, and scale 0 raised to 6. With scale 4 instead, scale stays
                        // 4.
                        if (MaxPrecision != -1 && precision > MaxPrecision)
                        {
                            int excess = precision - MaxPrecision;
                            precision = MaxPrecision;
                            if (scale > MinimumDecimalScale)
                            {
                                scale -= excess;
                                scale = ((scale < MinimumDecimalScale) ? MinimumDecimalScale : scale);
                            }
                        }
                        // Scale is then bounded by GetMaxLength, which for type 21 is the
                        // subclass's default precision rather than MaxPrecision.
                        if (scale > GetMaxLength(typeCode))
                        {
                            scale = GetMaxLength(typeCode);
                        }
                        if (numericDescriptor == null)
                        {
                            numericDescriptor = new ColumnDescriptor2(typeCode, columnSize, precision, scale);
                        }
                        // Decimal cache hits compare all three fields, because scale varies
                        // between requests here, unlike the integer types.
                        result = ((numericDescriptor.ColumnSize != columnSize || numericDescriptor.Precision != precision || numericDescriptor.Scale != scale) ? new ColumnDescriptor2(typeCode, columnSize, precision, scale) : numericDescriptor);
                        break;
                    }
                // Same flow as numeric, using the decimal default and cache slot; only the final
                // scale bound differs.
                case 7:
                    {
                        if (columnSize == -1 && precision == -1 && scale == -1)
                        {
                            ColumnDescriptor2 defaultDescriptor = Default.decimalDescriptor;
                            if (DefaultDecimalPrecision > -1 && defaultDescriptor.Precision != DefaultDecimalPrecision)
                            {
                                precision = DefaultDecimalPrecision;
                            }
                            if (DefaultDecimalScale > -1 && defaultDescriptor.Scale != DefaultDecimalScale)
                            {
                                scale = DefaultDecimalScale;
                            }
                            if (MaxPrecision != -1 && defaultDescriptor.Precision > MaxPrecision)
                            {
                                precision = MaxPrecision;
                            }
                            if (columnSize == -1 && precision == -1 && scale == -1)
                            {
                                result = defaultDescriptor;
                                break;
                            }
                            if (columnSize == -1)
                            {
                                columnSize = GetDefaultSize(7);
                            }
                            if (precision == -1)
                            {
                                precision = GetDefaultPrecision(7);
                            }
                            if (scale == -1)
                            {
                                scale = GetDefaultScale(7);
                            }
                        }

                        CheckPrecisionAndScale(precision, scale, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        if (MaxPrecision != -1 && precision > MaxPrecision)
                        {
                            int excess = precision - MaxPrecision;
                            precision = MaxPrecision;
                            if (scale > MinimumDecimalScale)
                            {
                                scale -= excess;
                                scale = ((scale < MinimumDecimalScale) ? MinimumDecimalScale : scale);
                            }
                        }
                        // For type 7, GetMaxLength returns MaxPrecision, so the bound is skipped
                        // when no cap is configured. Example: precision 20 and scale 30 under
                        // MaxPrecision 28 keep precision 20 and end with scale 28.
                        if (GetMaxLength(typeCode) != -1 && scale > GetMaxLength(typeCode))
                        {
                            scale = GetMaxLength(typeCode);
                        }
                        if (decimalDescriptor == null)
                        {
                            decimalDescriptor = new ColumnDescriptor2(typeCode, columnSize, precision, scale);
                        }
                        result = ((decimalDescriptor.ColumnSize != columnSize || decimalDescriptor.Precision != precision || decimalDescriptor.Scale != scale) ? new ColumnDescriptor2(typeCode, columnSize, precision, scale) : decimalDescriptor);
                        break;
                    }
                // Boolean requires a size once anything is given and fills a missing precision
                // from the subclass default. A request with a precision but no size therefore
                // throws from CheckColumnSize.
                case 3:
                    if (columnSize == -1 && precision == -1)
                    {
                        result = Default.booleanDescriptor;
                    }
                    else
                    {
                        CheckColumnSize(columnSize, typeCode);
                        if (precision == -1)
                        {
                            precision = GetDefaultPrecision(typeCode);
                        }
                        if (booleanDescriptor == null)
                        {
                            booleanDescriptor = new ColumnDescriptor2(typeCode, columnSize, precision, 0);
                        }
                        result = ((booleanDescriptor.ColumnSize != columnSize || booleanDescriptor.Precision != precision) ? new ColumnDescriptor2(typeCode, columnSize, precision, 0) : booleanDescriptor);
                    }
                    break;
                // Time keys on size and scale, ignores precision and stores 0 for it. Scale is
                // required, and a missing size becomes 5.
                case 17:
                    if (columnSize == -1 && scale == -1)
                    {
                        result = Default.timeDescriptor;
                    }
                    else
                    {
                        CheckScale(scale, typeCode);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(typeCode);
                        }
                        if (timeDescriptor == null)
                        {
                            timeDescriptor = new ColumnDescriptor2(typeCode, columnSize, 0, scale);
                        }
                        result = ((timeDescriptor.ColumnSize != columnSize || timeDescriptor.Scale != scale) ? new ColumnDescriptor2(typeCode, columnSize, 0, scale) : timeDescriptor);
                    }
                    break;
                // Date reverses the time rules: size is required, and a missing scale is filled
                // from GetDefaultScale.
                case 5:
                    if (columnSize == -1 && scale == -1)
                    {
                        result = Default.dateDescriptor;
                    }
                    else
                    {
                        CheckColumnSize(columnSize, typeCode);
                        if (scale == -1)
                        {
                            scale = GetDefaultScale(typeCode);
                        }
                        if (dateDescriptor == null)
                        {
                            dateDescriptor = new ColumnDescriptor2(typeCode, columnSize, 0, scale);
                        }
                        result = ((dateDescriptor.ColumnSize != columnSize || dateDescriptor.Scale != scale) ? new ColumnDescriptor2(typeCode, columnSize, 0, scale) : dateDescriptor);
                    }
                    break;
                case 6:
                    // With nothing given, a configured DefaultTimestampScale rewrites the request
                    // to the default's size with that scale and falls through, so the result may
                    // come from, or fill, this instance's cache. Without that setting, the shared
                    // default is returned as is.
                    if (columnSize == -1 && scale == -1)
                    {
                        ColumnDescriptor2 defaultDescriptor = Default.timestampDescriptor;
                        if (DefaultTimestampScale > -1)
                        {
                            columnSize = defaultDescriptor.ColumnSize;
                            scale = DefaultTimestampScale;
                        }
                        else
                        {
                            result = Default.timestampDescriptor;
                            break;
                        }
                    }
                    // The fall-through above always passes this check, since it only happens when
                    // DefaultTimestampScale is above -1; an explicit size without a scale throws
                    // here.
                    CheckScale(scale, typeCode);
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(typeCode);
                    }
                    if (timestampDescriptor == null)
                    {
                        timestampDescriptor = new ColumnDescriptor2(typeCode, columnSize, 0, scale);
                    }
                    result = ((timestampDescriptor.ColumnSize != columnSize || timestampDescriptor.Scale != scale) ? new ColumnDescriptor2(typeCode, columnSize, 0, scale) : timestampDescriptor);
                    break;
                case 16:
                    {
                        // Variable strings (16 here, 23 below) resolve only a column size; keySize
                        // is MaxKeyColumnSize or 255. When no size is given and DefaultColumnSize
                        // is set, that default is clamped to MaxColumnSize and returned as a new,
                        // uncached descriptor, capped at keySize for keys. Without a configured
                        // default, keys get MaxKeyColumnSize or the key default's size, and
                        // non-keys get the shared default unless MaxColumnSize is smaller.
                        int keySize = GetKeyColumnSize();
                        if (columnSize == -1)
                        {
                            if (DefaultColumnSize != -1)
                            {
                                columnSize = DefaultColumnSize;
                                if (MaxColumnSize != -1 && columnSize > MaxColumnSize)
                                {
                                    columnSize = MaxColumnSize;
                                }
                                if (isKey)
                                {
                                    // Example: DefaultColumnSize 4000, no MaxColumnSize, a key
                                    // column and keySize 255. Since 4000 exceeds 255, the shared
                                    // key default is returned when its size is 255; otherwise a
                                    // new size-255 descriptor is built.
                                    if (columnSize > keySize)
                                    {
                                        result = ((Default.keyVarcharDescriptor.ColumnSize != keySize) ? new ColumnDescriptor2(typeCode, keySize, 0, 0) : Default.keyVarcharDescriptor);
                                        break;
                                    }
                                    result = new ColumnDescriptor2(typeCode, columnSize, 0, 0);
                                }
                                else
                                {
                                    // Non-key requests with a configured default size always get a
                                    // fresh descriptor, bypassing both the shared default and the
                                    // cache slot.
                                    result = new ColumnDescriptor2(typeCode, columnSize, 0, 0);
                                }
                            }
                            else if (isKey)
                            {
                                // No default size is configured here, so a key's size comes from
                                // MaxKeyColumnSize or from the shared key default. MaxColumnSize
                                // still wins if it is smaller: e.g. MaxKeyColumnSize 900 with
                                // MaxColumnSize 500 gives 500.
                                columnSize = ((MaxKeyColumnSize == -1) ? Default.keyVarcharDescriptor.ColumnSize : MaxKeyColumnSize);
                                if (MaxColumnSize != -1 && columnSize > MaxColumnSize)
                                {
                                    columnSize = MaxColumnSize;
                                }
                                result = ((columnSize != Default.keyVarcharDescriptor.ColumnSize) ? new ColumnDescriptor2(typeCode, columnSize, 0, 0) : Default.keyVarcharDescriptor);
                            }
                            else if (MaxColumnSize != -1 && Default.varcharDescriptor.ColumnSize > MaxColumnSize)
                            {
                                // The shared default is longer than the configured cap, so a
                                // descriptor exactly at the cap is built: a default of 2000 under
                                // MaxColumnSize 1000 gives 1000.
                                result = new ColumnDescriptor2(typeCode, MaxColumnSize, 0, 0);
                            }
                            else
                            {
                                result = Default.varcharDescriptor;
                            }
                        }
                        else
                        {
                            CheckColumnSize(columnSize, typeCode);
                            // An explicit size is clamped first by MaxColumnSize and then, for
                            // keys, by keySize, so the smaller limit applies. For example, 4000
                            // with MaxColumnSize 1000 and keySize 255 resolves to 255 for a key
                            // and 1000 otherwise.
                            if (MaxColumnSize != -1 && MaxColumnSize < columnSize)
                            {
                                columnSize = MaxColumnSize;
                            }
                            // Keys and non-keys use separate cache slots, so a key request at 255
                            // and a non-key request at 2000 can each be reused without evicting
                            // the other.
                            if (isKey)
                            {
                                if (columnSize > keySize)
                                {
                                    columnSize = keySize;
                                }
                                if (keyVarcharDescriptor == null)
                                {
                                    keyVarcharDescriptor = new ColumnDescriptor2(typeCode, columnSize, 0, 0);
                                }
                                result = ((keyVarcharDescriptor.ColumnSize != columnSize) ? new ColumnDescriptor2(typeCode, columnSize, 0, 0) : keyVarcharDescriptor);
                            }
                            else
                            {
                                if (varcharDescriptor == null)
                                {
                                    varcharDescriptor = new ColumnDescriptor2(typeCode, columnSize, 0, 0);
                                }
                                result = ((varcharDescriptor.ColumnSize != columnSize) ? new ColumnDescriptor2(typeCode, columnSize, 0, 0) : varcharDescriptor);
                            }
                        }
                        break;
                    }
                case 23:
                    {
                        // Same rules as type 16, with the nvarchar defaults and slots. In the key
                        // path without a configured default size, the fallback size is read from
                        // the shared key varchar default and then compared with the shared key
                        // nvarchar default; the constructor gives both size 255.
                        int keySize = GetKeyColumnSize();
                        if (columnSize == -1)
                        {
                            if (DefaultColumnSize != -1)
                            {
                                columnSize = DefaultColumnSize;
                                if (MaxColumnSize != -1 && columnSize > MaxColumnSize)
                                {
                                    columnSize = MaxColumnSize;
                                }
                                if (isKey)
                                {
                                    if (columnSize > keySize)
                                    {
                                        result = ((Default.keyNvarcharDescriptor.ColumnSize != keySize) ? new ColumnDescriptor2(typeCode, keySize, 0, 0) : Default.keyNvarcharDescriptor);
                                        break;
                                    }
                                    result = new ColumnDescriptor2(typeCode, columnSize, 0, 0);
                                }
                                else
                                {
                                    result = new ColumnDescriptor2(typeCode, columnSize, 0, 0);
                                }
                            }
                            else if (isKey)
                            {
                                columnSize = ((MaxKeyColumnSize == -1) ? Default.keyVarcharDescriptor.ColumnSize : MaxKeyColumnSize);
                                if (MaxColumnSize != -1 && columnSize > MaxColumnSize)
                                {
                                    columnSize = MaxColumnSize;
                                }
                                result = ((columnSize != Default.keyNvarcharDescriptor.ColumnSize) ? new ColumnDescriptor2(typeCode, columnSize, 0, 0) : Default.keyNvarcharDescriptor);
                            }
                            else if (MaxColumnSize != -1 && Default.nvarcharDescriptor.ColumnSize > MaxColumnSize)
                            {
                                result = new ColumnDescriptor2(typeCode, MaxColumnSize, 0, 0);
                            }
                            else
                            {
                                result = Default.nvarcharDescriptor;
                            }
                        }
                        else
                        {
                            CheckColumnSize(columnSize, typeCode);
                            if (MaxColumnSize != -1 && MaxColumnSize < columnSize)
                            {
                                columnSize = MaxColumnSize;
                            }
                            if (isKey)
                            {
                                if (columnSize > keySize)
                                {
                                    columnSize = keySize;
                                }
                                if (keyNvarcharDescriptor == null)
                                {
                                    keyNvarcharDescriptor = new ColumnDescriptor2(typeCode, columnSize, 0, 0);
                                }
                                result = ((keyNvarcharDescriptor.ColumnSize != columnSize) ? new ColumnDescriptor2(typeCode, columnSize, 0, 0) : keyNvarcharDescriptor);
                            }
                            else
                            {
                                if (nvarcharDescriptor == null)
                                {
                                    nvarcharDescriptor = new ColumnDescriptor2(typeCode, columnSize, 0, 0);
                                }
                                result = ((nvarcharDescriptor.ColumnSize != columnSize) ? new ColumnDescriptor2(typeCode, columnSize, 0, 0) : nvarcharDescriptor);
                            }
                        }
                        break;
                    }
                case 1:
                    // Binary mirrors the non-key string path, using DefaultBinarySize and
                    // MaxBinarySize. A configured default size is clamped and returned as a new
                    // descriptor; a shared default longer than the cap becomes a descriptor at the
                    // cap; and an explicit size is clamped and then served through the cache slot.
                    if (columnSize == -1)
                    {
                        if (DefaultBinarySize != -1)
                        {
                            columnSize = DefaultBinarySize;
                            if (MaxBinarySize != -1 && columnSize > MaxBinarySize)
                            {
                                columnSize = MaxBinarySize;
                            }
                            result = new ColumnDescriptor2(typeCode, columnSize, 0, 0);
                        }
                        else if (MaxBinarySize != -1 && Default.binaryDescriptor.ColumnSize > MaxBinarySize)
                        {
                            result = new ColumnDescriptor2(typeCode, MaxBinarySize, 0, 0);
                        }
                        else
                        {
                            result = Default.binaryDescriptor;
                        }
                    }
                    else
                    {
                        CheckColumnSize(columnSize, typeCode);
                        if (MaxBinarySize != -1 && MaxBinarySize < columnSize)
                        {
                            columnSize = MaxBinarySize;
                        }
                        if (binaryDescriptor == null)
                        {
                            binaryDescriptor = new ColumnDescriptor2(typeCode, columnSize, 0, 0);
                        }
                        result = ((binaryDescriptor.ColumnSize != columnSize) ? new ColumnDescriptor2(typeCode, columnSize, 0, 0) : binaryDescriptor);
                    }
                    break;
                case 9:
                    // Type 9 normally gets a fresh descriptor on each call, with -1 fields filled
                    // from the type defaults. When ignoretypes named UUID or uniqueidentifier, it
                    // becomes a size-32 descriptor of type code 16 and the requested values are
                    // ignored.
                    result = ((!ignoreUniqueIdentifier) ? new ColumnDescriptor2(typeCode, (columnSize != -1) ? columnSize : GetDefaultSize(typeCode), (precision != -1) ? precision : GetDefaultPrecision(typeCode), (scale != -1) ? scale : GetDefaultScale(typeCode)) : new ColumnDescriptor2(16, 32, 0, 0));
                    break;
                default:
                    // Any other type code is neither validated nor cached: each call builds a new
                    // descriptor, with -1 fields replaced by GetDefaultSize (2000 for unlisted
                    // codes), GetDefaultPrecision and GetDefaultScale.
                    result = new ColumnDescriptor2(typeCode, (columnSize != -1) ? columnSize : GetDefaultSize(typeCode), (precision != -1) ? precision : GetDefaultPrecision(typeCode), (scale != -1) ? scale : GetDefaultScale(typeCode));
                    break;
            }
            return result;
        }
        /// <summary>
        /// Lenient resolver. It uses the same defaults and limits as ResolveDescriptorCore, but it
        /// fills missing fields instead of throwing. It does not apply MaxBinarySize.
        /// </summary>
        public ColumnDescriptor2 ResolveDescriptorByValues(int typeCode, object columnSize, object precision, object scale, bool isKey)
        {
            // Conversion is the same as in ResolveDescriptorFromObjects, so an unsupported object
            // type still throws. After that, no Check helper is called anywhere in this method.
            int firstValue = ToInt(columnSize);
            int secondValue = ToInt(precision);
            int thirdValue = ToInt(scale);
            ColumnDescriptor2 result;
            switch (typeCode)
            {
                case 14:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        result = Default.int8Descriptor;
                    }
                    else
                    {
                        // Unlike the strict path, a missing precision comes from
                        // GetDefaultPrecision instead of throwing. For example, type 11 with size
                        // 4 and no precision resolves to size 4 with the subclass's default
                        // precision, served through the same cache slot.
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (int8Descriptor == null)
                        {
                            int8Descriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                        }
                        result = ((int8Descriptor.ColumnSize != firstValue || int8Descriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : int8Descriptor);
                    }
                    break;
                case 2:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        result = Default.uint8Descriptor;
                    }
                    else
                    {
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (uint8Descriptor == null)
                        {
                            uint8Descriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                        }
                        result = ((uint8Descriptor.ColumnSize != firstValue || uint8Descriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : uint8Descriptor);
                    }
                    break;
                case 10:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        result = Default.int16Descriptor;
                    }
                    else
                    {
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (int16Descriptor == null)
                        {
                            int16Descriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                        }
                        result = ((int16Descriptor.ColumnSize != firstValue || int16Descriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : int16Descriptor);
                    }
                    break;
                case 18:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        result = Default.uint16Descriptor;
                    }
                    else
                    {
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (uint16Descriptor == null)
                        {
                            uint16Descriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                        }
                        result = ((uint16Descriptor.ColumnSize != firstValue || uint16Descriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : uint16Descriptor);
                    }
                    break;
                case 11:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        result = Default.int32Descriptor;
                    }
                    else
                    {
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (int32Descriptor == null)
                        {
                            int32Descriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                        }
                        result = ((int32Descriptor.ColumnSize != firstValue || int32Descriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : int32Descriptor);
                    }
                    break;
                case 19:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        result = Default.uint32Descriptor;
                    }
                    else
                    {
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (uint32Descriptor == null)
                        {
                            uint32Descriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                        }
                        result = ((uint32Descriptor.ColumnSize != firstValue || uint32Descriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : uint32Descriptor);
                    }
                    break;
                case 12:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        result = Default.int64Descriptor;
                    }
                    else
                    {
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (int64Descriptor == null)
                        {
                            int64Descriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                        }
                        result = ((int64Descriptor.ColumnSize != firstValue || int64Descriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : int64Descriptor);
                    }
                    break;
                case 20:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        result = Default.uint64Descriptor;
                    }
                    else
                    {
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (uint64Descriptor == null)
                        {
                            uint64Descriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                        }
                        result = ((uint64Descriptor.ColumnSize != firstValue || uint64Descriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : uint64Descriptor);
                    }
                    break;
                case 15:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        ColumnDescriptor2 defaultDescriptor = Default.floatDescriptor;
                        if (MaxPrecision != -1 && defaultDescriptor.Precision > MaxPrecision)
                        {
                            firstValue = defaultDescriptor.ColumnSize;
                            secondValue = MaxPrecision;
                        }
                        else
                        {
                            result = defaultDescriptor;
                            break;
                        }
                    }
                    // Precision is filled before the cap is applied, so a subclass default
                    // precision above MaxPrecision is cut to the cap as well.
                    if (secondValue == -1)
                    {
                        secondValue = GetDefaultPrecision(typeCode);
                    }
                    if (firstValue == -1)
                    {
                        firstValue = GetDefaultSize(typeCode);
                    }
                    if (MaxPrecision != -1 && secondValue > MaxPrecision)
                    {
                        secondValue = MaxPrecision;
                    }
                    if (floatDescriptor == null)
                    {
                        floatDescriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                    }
                    result = ((floatDescriptor.ColumnSize != firstValue || floatDescriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : floatDescriptor);
                    break;
                case 8:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        ColumnDescriptor2 defaultDescriptor = Default.doubleDescriptor;
                        if (MaxPrecision != -1 && defaultDescriptor.Precision > MaxPrecision)
                        {
                            firstValue = defaultDescriptor.ColumnSize;
                            secondValue = MaxPrecision;
                        }
                        else
                        {
                            result = defaultDescriptor;
                            break;
                        }
                    }
                    if (secondValue == -1)
                    {
                        secondValue = GetDefaultPrecision(typeCode);
                    }
                    if (firstValue == -1)
                    {
                        firstValue = GetDefaultSize(typeCode);
                    }
                    if (MaxPrecision != -1 && secondValue > MaxPrecision)
                    {
                        secondValue = MaxPrecision;
                    }
                    if (doubleDescriptor == null)
                    {
                        doubleDescriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                    }
                    result = ((doubleDescriptor.ColumnSize != firstValue || doubleDescriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : doubleDescriptor);
                    break;
                case 21:
                    {
                        // This nothing-given path differs from the strict one only in not filling
                        // the remaining -1 fields itself. The fill steps below, which run for
                        // every request, do that instead, with the same values.
                        if (firstValue == -1 && secondValue == -1 && thirdValue == -1)
                        {
                            ColumnDescriptor2 defaultDescriptor = Default.numericDescriptor;
                            if (DefaultDecimalPrecision > -1 && defaultDescriptor.Precision != DefaultDecimalPrecision)
                            {
                                secondValue = DefaultDecimalPrecision;
                            }
                            if (DefaultDecimalScale > -1 && defaultDescriptor.Scale != DefaultDecimalScale)
                            {
                                thirdValue = DefaultDecimalScale;
                            }
                            if (MaxPrecision != -1 && defaultDescriptor.Precision > MaxPrecision)
                            {
                                secondValue = MaxPrecision;
                            }
                            if (firstValue == -1 && secondValue == -1 && thirdValue == -1)
                            {
                                result = defaultDescriptor;
                                break;
                            }
                        }
                        // Missing precision and scale are filled rather than rejected, so a
                        // request giving only precision 10 gets scale GetDefaultScale(21) and size
                        // 17.
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (thirdValue == -1)
                        {
                            thirdValue = GetDefaultScale(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        // Same precision cap and scale trimming as the strict path. For example,
                        // precision 30, scale 8, MaxPrecision 28 and floor 6 give an excess of 2,
                        // precision 28 and scale 6.
                        if (MaxPrecision != -1 && secondValue > MaxPrecision)
                        {
                            int excess = secondValue - MaxPrecision;
                            secondValue = MaxPrecision;
                            if (thirdValue > MinimumDecimalScale)
                            {
                                thirdValue -= excess;
                                thirdValue = ((thirdValue < MinimumDecimalScale) ? MinimumDecimalScale : thirdValue);
                            }
                        }
                        if (thirdValue > GetMaxLength(typeCode))
                        {
                            thirdValue = GetMaxLength(typeCode);
                        }
                        if (numericDescriptor == null)
                        {
                            numericDescriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, thirdValue);
                        }
                        result = ((numericDescriptor.ColumnSize != firstValue || numericDescriptor.Precision != secondValue || numericDescriptor.Scale != thirdValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, thirdValue) : numericDescriptor);
                        break;
                    }
                case 7:
                    {
                        if (firstValue == -1 && secondValue == -1 && thirdValue == -1)
                        {
                            ColumnDescriptor2 defaultDescriptor = Default.decimalDescriptor;
                            if (DefaultDecimalPrecision > -1 && defaultDescriptor.Precision != DefaultDecimalPrecision)
                            {
                                secondValue = DefaultDecimalPrecision;
                            }
                            if (DefaultDecimalScale > -1 && defaultDescriptor.Scale != DefaultDecimalScale)
                            {
                                thirdValue = DefaultDecimalScale;
                            }
                            if (MaxPrecision != -1 && defaultDescriptor.Precision > MaxPrecision)
                            {
                                secondValue = MaxPrecision;
                            }
                            if (firstValue == -1 && secondValue == -1 && thirdValue == -1)
                            {
                                result = defaultDescriptor;
                                break;
                            }
                        }
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (thirdValue == -1)
                        {
                            thirdValue = GetDefaultScale(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (MaxPrecision != -1 && secondValue > MaxPrecision)
                        {
                            int excess = secondValue - MaxPrecision;
                            secondValue = MaxPrecision;
                            if (thirdValue > MinimumDecimalScale)
                            {
                                thirdValue -= excess;
                                thirdValue = ((thirdValue < MinimumDecimalScale) ? MinimumDecimalScale : thirdValue);
                            }
                        }
                        // As in the strict path, the type-7 scale bound applies only when
                        // MaxPrecision is configured.
                        if (GetMaxLength(typeCode) != -1 && thirdValue > GetMaxLength(typeCode))
                        {
                            thirdValue = GetMaxLength(typeCode);
                        }
                        if (decimalDescriptor == null)
                        {
                            decimalDescriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, thirdValue);
                        }
                        result = ((decimalDescriptor.ColumnSize != firstValue || decimalDescriptor.Precision != secondValue || decimalDescriptor.Scale != thirdValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, thirdValue) : decimalDescriptor);
                        break;
                    }
                // A missing size becomes 1 from GetDefaultSize here, where the strict path would
                // throw.
                case 3:
                    if (firstValue == -1 && secondValue == -1)
                    {
                        result = Default.booleanDescriptor;
                    }
                    else
                    {
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (secondValue == -1)
                        {
                            secondValue = GetDefaultPrecision(typeCode);
                        }
                        if (booleanDescriptor == null)
                        {
                            booleanDescriptor = new ColumnDescriptor2(typeCode, firstValue, secondValue, 0);
                        }
                        result = ((booleanDescriptor.ColumnSize != firstValue || booleanDescriptor.Precision != secondValue) ? new ColumnDescriptor2(typeCode, firstValue, secondValue, 0) : booleanDescriptor);
                    }
                    break;
                // A missing scale is filled from GetDefaultScale instead of throwing; a missing
                // size becomes 5.
                case 17:
                    if (firstValue == -1 && thirdValue == -1)
                    {
                        result = Default.timeDescriptor;
                    }
                    else
                    {
                        if (thirdValue == -1)
                        {
                            thirdValue = GetDefaultScale(typeCode);
                        }
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (timeDescriptor == null)
                        {
                            timeDescriptor = new ColumnDescriptor2(typeCode, firstValue, 0, thirdValue);
                        }
                        result = ((timeDescriptor.ColumnSize != firstValue || timeDescriptor.Scale != thirdValue) ? new ColumnDescriptor2(typeCode, firstValue, 0, thirdValue) : timeDescriptor);
                    }
                    break;
                case 5:
                    if (firstValue == -1 && thirdValue == -1)
                    {
                        result = Default.dateDescriptor;
                    }
                    else
                    {
                        if (firstValue == -1)
                        {
                            firstValue = GetDefaultSize(typeCode);
                        }
                        if (thirdValue == -1)
                        {
                            thirdValue = GetDefaultScale(typeCode);
                        }
                        if (dateDescriptor == null)
                        {
                            dateDescriptor = new ColumnDescriptor2(typeCode, firstValue, 0, thirdValue);
                        }
                        result = ((dateDescriptor.ColumnSize != firstValue || dateDescriptor.Scale != thirdValue) ? new ColumnDescriptor2(typeCode, firstValue, 0, thirdValue) : dateDescriptor);
                    }
                    break;
                // Same DefaultTimestampScale rewrite as the strict path; a lone missing scale or
                // size is then filled from the type defaults.
                case 6:
                    if (firstValue == -1 && thirdValue == -1)
                    {
                        ColumnDescriptor2 defaultDescriptor = Default.timestampDescriptor;
                        if (DefaultTimestampScale > -1)
                        {
                            firstValue = defaultDescriptor.ColumnSize;
                            thirdValue = DefaultTimestampScale;
                        }
                        else
                        {
                            result = Default.timestampDescriptor;
                            break;
                        }
                    }
                    if (thirdValue == -1)
                    {
                        thirdValue = GetDefaultScale(typeCode);
                    }
                    if (firstValue == -1)
                    {
                        firstValue = GetDefaultSize(typeCode);
                    }
                    if (timestampDescriptor == null)
                    {
                        timestampDescriptor = new ColumnDescriptor2(typeCode, firstValue, 0, thirdValue);
                    }
                    result = ((timestampDescriptor.ColumnSize != firstValue || timestampDescriptor.Scale != thirdValue) ? new ColumnDescriptor2(typeCode, firstValue, 0, thirdValue) : timestampDescriptor);
                    break;
                // Same as the strict varchar path, including the MaxColumnSize and key caps; the
                // explicit branch just skips CheckColumnSize.
                case 16:
                    {
                        int keySize = GetKeyColumnSize();
                        if (firstValue == -1)
                        {
                            if (DefaultColumnSize != -1)
                            {
                                firstValue = DefaultColumnSize;
                                if (MaxColumnSize != -1 && firstValue > MaxColumnSize)
                                {
                                    firstValue = MaxColumnSize;
                                }
                                if (isKey)
                                {
                                    if (firstValue > keySize)
                                    {
                                        result = ((Default.keyVarcharDescriptor.ColumnSize != keySize) ? new ColumnDescriptor2(typeCode, keySize, 0, 0) : Default.keyVarcharDescriptor);
                                        break;
                                    }
                                    result = new ColumnDescriptor2(typeCode, firstValue, 0, 0);
                                }
                                else
                                {
                                    result = new ColumnDescriptor2(typeCode, firstValue, 0, 0);
                                }
                            }
                            else if (isKey)
                            {
                                firstValue = ((MaxKeyColumnSize == -1) ? Default.keyVarcharDescriptor.ColumnSize : MaxKeyColumnSize);
                                if (MaxColumnSize != -1 && firstValue > MaxColumnSize)
                                {
                                    firstValue = MaxColumnSize;
                                }
                                result = ((firstValue != Default.keyVarcharDescriptor.ColumnSize) ? new ColumnDescriptor2(typeCode, firstValue, 0, 0) : Default.keyVarcharDescriptor);
                            }
                            else if (MaxColumnSize != -1 && Default.varcharDescriptor.ColumnSize > MaxColumnSize)
                            {
                                result = new ColumnDescriptor2(typeCode, MaxColumnSize, 0, 0);
                            }
                            else
                            {
                                result = Default.varcharDescriptor;
                            }
                        }
                        else
                        {
                            if (MaxColumnSize != -1 && MaxColumnSize < firstValue)
                            {
                                firstValue = MaxColumnSize;
                            }
                            if (isKey)
                            {
                                if (firstValue > keySize)
                                {
                                    firstValue = keySize;
                                }
                                if (keyVarcharDescriptor == null)
                                {
                                    keyVarcharDescriptor = new ColumnDescriptor2(typeCode, firstValue, 0, 0);
                                }
                                result = ((keyVarcharDescriptor.ColumnSize != firstValue) ? new ColumnDescriptor2(typeCode, firstValue, 0, 0) : keyVarcharDescriptor);
                            }
                            else
                            {
                                if (varcharDescriptor == null)
                                {
                                    varcharDescriptor = new ColumnDescriptor2(typeCode, firstValue, 0, 0);
                                }
                                result = ((varcharDescriptor.ColumnSize != firstValue) ? new ColumnDescriptor2(typeCode, firstValue, 0, 0) : varcharDescriptor);
                            }
                        }
                        break;
                    }
                case 23:
                    {
                        int keySize = GetKeyColumnSize();
                        if (firstValue == -1)
                        {
                            if (DefaultColumnSize != -1)
                            {
                                firstValue = DefaultColumnSize;
                                if (MaxColumnSize != -1 && firstValue > MaxColumnSize)
                                {
                                    firstValue = MaxColumnSize;
                                }
                                if (isKey)
                                {
                                    if (firstValue > keySize)
                                    {
                                        result = ((Default.keyNvarcharDescriptor.ColumnSize != keySize) ? new ColumnDescriptor2(typeCode, keySize, 0, 0) : Default.keyNvarcharDescriptor);
                                        break;
                                    }
                                    result = new ColumnDescriptor2(typeCode, firstValue, 0, 0);
                                }
                                else
                                {
                                    result = new ColumnDescriptor2(typeCode, firstValue, 0, 0);
                                }
                            }
                            else if (isKey)
                            {
                                firstValue = ((MaxKeyColumnSize == -1) ? Default.keyVarcharDescriptor.ColumnSize : MaxKeyColumnSize);
                                if (MaxColumnSize != -1 && firstValue > MaxColumnSize)
                                {
                                    firstValue = MaxColumnSize;
                                }
                                result = ((firstValue != Default.keyNvarcharDescriptor.ColumnSize) ? new ColumnDescriptor2(typeCode, firstValue, 0, 0) : Default.keyNvarcharDescriptor);
                            }
                            else if (MaxColumnSize != -1 && Default.nvarcharDescriptor.ColumnSize > MaxColumnSize)
                            {
                                result = new ColumnDescriptor2(typeCode, MaxColumnSize, 0, 0);
                            }
                            else
                            {
                                result = Default.nvarcharDescriptor;
                            }
                        }
                        else
                        {
                            if (MaxColumnSize != -1 && MaxColumnSize < firstValue)
                            {
                                firstValue = MaxColumnSize;
                            }
                            if (isKey)
                            {
                                if (firstValue > keySize)
                                {
                                    firstValue = keySize;
                                }
                                if (keyNvarcharDescriptor == null)
                                {
                                    keyNvarcharDescriptor = new ColumnDescriptor2(typeCode, firstValue, 0, 0);
                                }
                                result = ((keyNvarcharDescriptor.ColumnSize != firstValue) ? new ColumnDescriptor2(typeCode, firstValue, 0, 0) : keyNvarcharDescriptor);
                            }
                            else
                            {
                                if (nvarcharDescriptor == null)
                                {
                                    nvarcharDescriptor = new ColumnDescriptor2(typeCode, firstValue, 0, 0);
                                }
                                result = ((nvarcharDescriptor.ColumnSize != firstValue) ? new ColumnDescriptor2(typeCode, firstValue, 0, 0) : nvarcharDescriptor);
                            }
                        }
                        break;
                    }
                // DefaultBinarySize is not consulted either: with no size, the shared binary
                // default is always returned, and an explicit size is used as given and served
                // through the cache slot.
                case 1:
                    if (firstValue == -1)
                    {
                        result = Default.binaryDescriptor;
                    }
                    else
                    {
                        if (binaryDescriptor == null)
                        {
                            binaryDescriptor = new ColumnDescriptor2(typeCode, firstValue, 0, 0);
                        }
                        result = ((binaryDescriptor.ColumnSize != firstValue) ? new ColumnDescriptor2(typeCode, firstValue, 0, 0) : binaryDescriptor);
                    }
                    break;
                case 9:
                    result = ((!ignoreUniqueIdentifier) ? new ColumnDescriptor2(typeCode, (firstValue != -1) ? firstValue : GetDefaultSize(typeCode), (secondValue != -1) ? secondValue : GetDefaultPrecision(typeCode), (thirdValue != -1) ? thirdValue : GetDefaultScale(typeCode)) : new ColumnDescriptor2(16, 32, 0, 0));
                    break;
                default:
                    result = new ColumnDescriptor2(typeCode, (firstValue != -1) ? firstValue : GetDefaultSize(typeCode), (secondValue != -1) ? secondValue : GetDefaultPrecision(typeCode), (thirdValue != -1) ? thirdValue : GetDefaultScale(typeCode));
                    break;
            }
            return result;
        }
        /// <summary>
        /// Upper bound for a decimal scale. Type 7 uses MaxPrecision, which may be -1 when no cap
        /// is configured; the type-7 call sites guard against that. Every other code, type 21
        /// included, uses the subclass's default precision.
        /// </summary>
        public int GetMaxLength(int typeCode)
        {
            int result;
            switch (typeCode)
            {
                case 7:
                    result = MaxPrecision;
                    break;
                default:
                    result = GetDefaultPrecision(typeCode);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Returns the Precision, not the column size, of the shared Default descriptor for the
        /// type code. Codes it does not list, including 23 and 9, give 0. It reads the Default
        /// fields, so it relies on Default having been built with a null context.
        /// </summary>
        public int GetSize(int typeCode)
        {
            int result;
            switch (typeCode)
            {
                case 14:
                    result = Default.int8Descriptor.Precision;
                    break;
                case 10:
                    result = Default.int16Descriptor.Precision;
                    break;
                case 11:
                    result = Default.int32Descriptor.Precision;
                    break;
                case 12:
                    result = Default.int64Descriptor.Precision;
                    break;
                case 15:
                    result = Default.floatDescriptor.Precision;
                    break;
                case 8:
                    result = Default.doubleDescriptor.Precision;
                    break;
                case 21:
                    result = Default.numericDescriptor.Precision;
                    break;
                case 7:
                    result = Default.decimalDescriptor.Precision;
                    break;
                case 3:
                    result = Default.booleanDescriptor.Precision;
                    break;
                case 17:
                    result = Default.timeDescriptor.Precision;
                    break;
                case 5:
                    result = Default.dateDescriptor.Precision;
                    break;
                case 6:
                    result = Default.timestampDescriptor.Precision;
                    break;
                case 16:
                    result = Default.varcharDescriptor.Precision;
                    break;
                case 1:
                    result = Default.binaryDescriptor.Precision;
                    break;
                case 2:
                    result = Default.uint8Descriptor.Precision;
                    break;
                case 18:
                    result = Default.uint16Descriptor.Precision;
                    break;
                case 19:
                    result = Default.uint32Descriptor.Precision;
                    break;
                case 20:
                    result = Default.uint64Descriptor.Precision;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Scale counterpart of GetSize. Integer, floating, boolean, string, binary and date
        /// defaults were built with scale 0; decimal, numeric, time and timestamp took theirs from
        /// GetDefaultScale. Unlisted codes give 0.
        /// </summary>
        public int GetScale(int typeCode)
        {
            int result;
            switch (typeCode)
            {
                case 14:
                    result = Default.int8Descriptor.Scale;
                    break;
                case 10:
                    result = Default.int16Descriptor.Scale;
                    break;
                case 11:
                    result = Default.int32Descriptor.Scale;
                    break;
                case 12:
                    result = Default.int64Descriptor.Scale;
                    break;
                case 15:
                    result = Default.floatDescriptor.Scale;
                    break;
                case 8:
                    result = Default.doubleDescriptor.Scale;
                    break;
                case 21:
                    result = Default.numericDescriptor.Scale;
                    break;
                case 7:
                    result = Default.decimalDescriptor.Scale;
                    break;
                case 3:
                    result = Default.booleanDescriptor.Scale;
                    break;
                case 17:
                    result = Default.timeDescriptor.Scale;
                    break;
                case 5:
                    result = Default.dateDescriptor.Scale;
                    break;
                case 6:
                    result = Default.timestampDescriptor.Scale;
                    break;
                case 16:
                    result = Default.varcharDescriptor.Scale;
                    break;
                case 1:
                    result = Default.binaryDescriptor.Scale;
                    break;
                case 2:
                    result = Default.uint8Descriptor.Scale;
                    break;
                case 18:
                    result = Default.uint16Descriptor.Scale;
                    break;
                case 19:
                    result = Default.uint32Descriptor.Scale;
                    break;
                case 20:
                    result = Default.uint64Descriptor.Scale;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Byte width or character length used when a request omits the size. For example, type 11
        /// gives 4, types 7 and 21 give 17, type 5 gives 3 and type 17 gives 5. Types 16 and 23,
        /// and any unlisted code including binary type 1, give 2000.
        /// </summary>
        protected internal int GetDefaultSize(int typeCode)
        {
            int result;
            switch (typeCode)
            {
                case 2:
                case 14:
                    result = 1;
                    break;
                case 10:
                case 18:
                    result = 2;
                    break;
                case 11:
                case 19:
                    result = 4;
                    break;
                case 12:
                case 20:
                    result = 8;
                    break;
                case 15:
                    result = 4;
                    break;
                case 8:
                    result = 8;
                    break;
                case 7:
                case 21:
                    result = 17;
                    break;
                case 3:
                    result = 1;
                    break;
                case 5:
                    result = 3;
                    break;
                case 17:
                    result = 5;
                    break;
                case 6:
                    result = 8;
                    break;
                case 16:
                case 23:
                    result = 2000;
                    break;
                default:
                    result = 2000;
                    break;
            }
            return result;
        }
        protected internal int GetKeyColumnSize()
        {
            // Key column cap: MaxKeyColumnSize when configured, otherwise 255, the size of the key
            // descriptors built by the null-context constructor.
            int result = ((MaxKeyColumnSize == -1) ? 255 : MaxKeyColumnSize);
            return result;
        }
        /// <summary>
        /// Normalizes a metadata value to int, with null mapped to -1, the "not given" marker. A
        /// string is parsed by StringUtil.ParseInt with -1 as the fallback; an int, short or byte
        /// is widened; any other type, such as long or decimal, throws.
        /// </summary>
        private static int ToInt(object value)
        {
            int result;
            if (value == null)
            {
                result = -1;
            }
            else if (value is int)
            {
                result = (int)value;
            }
            else if (value is string)
            {
                int num = -1;
                try
                {
                    num = StringUtil.ParseInt((string)value, -1);
                }
                catch (Exception ex)
                {
                    // A parse failure is rethrown through ErrorFactory5 with the caught exception
                    // attached as its cause, so the underlying error stays available to the
                    // caller.
                    throw ErrorFactory5.CreateWithCause("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", ex, new object[0]);
                }
                result = num;
            }
            else if (value is short)
            {
                result = (short)value;
            }
            else if (value is byte)
            {
                result = (byte)value;
            }
            else
            {
                throw ErrorFactory5.Create("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", new object[0]);
            }
            return result;
        }
        /// <summary>
        /// The Check helpers raise an error naming the type via DataTypeNames.GetName when a
        /// required field is still -1; only ResolveDescriptorCore calls them.
        /// </summary>
        private static void CheckColumnSize(int columnSize, int typeCode)
        {
            if (columnSize == -1)
            {
                throw ErrorFactory5.Create("", "The provider doesn't specify the columnsize value for type '{0}'", new object[] { DataTypeNames.GetName(typeCode) });
            }
        }
        private static void CheckPrecision(int precision, int typeCode)
        {
            if (precision == -1)
            {
                throw ErrorFactory5.Create("", "The provider doesn't specify the precision value for type '{0}'", new object[] { DataTypeNames.GetName(typeCode) });
            }
        }
        private static void CheckScale(int scale, int typeCode)
        {
            if (scale == -1)
            {
                throw ErrorFactory5.Create("", "The provider doesn't specify the scale value for type '{0}'", new object[] { DataTypeNames.GetName(typeCode) });
            }
        }
        /// <summary>
        /// Precision is checked before scale, so when both are missing the error names precision.
        /// </summary>
        private static void CheckPrecisionAndScale(int precision, int scale, int typeCode)
        {
            if (precision == -1)
            {
                throw ErrorFactory5.Create("", "The provider doesn't specify the precision value for type '{0}'", new object[] { DataTypeNames.GetName(typeCode) });
            }
            if (scale == -1)
            {
                throw ErrorFactory5.Create("", "The provider doesn't specify the scale value for type '{0}'", new object[] { DataTypeNames.GetName(typeCode) });
            }
        }
        /// <summary>
        /// Reads a named connection option as an int, with -1 as the parser fallback. Any exception
        /// while parsing is swallowed and also gives -1, so a malformed option behaves as unset.
        /// </summary>
        private int ReadIntOption(ConnectionContext context, string name)
        {
            string text = context.GetConnectionOption(name);
            try
            {
                return StringUtil.ParseInt(text, -1);
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Variant with a caller-chosen fallback passed to ParseInt; a parse exception still yields
        /// -1 rather than defaultValue.
        /// </summary>
        private int ReadIntOption(ConnectionContext context, string name, int defaultValue)
        {
            string text = context.GetConnectionOption(name);
            try
            {
                return StringUtil.ParseInt(text, defaultValue);
            }
            catch (Exception)
            {
                return -1;
            }
        }
        public abstract int CreateDescriptor(int p0, int p1, bool p2);
        /// <summary>
        /// Subclass hooks giving each type code's default precision and scale. The constructor
        /// calls them while building the null-context defaults, and the resolvers call them to fill
        /// omitted fields and, through GetMaxLength, to bound a numeric scale.
        /// </summary>
        protected internal abstract int GetDefaultPrecision(int p0);
        protected internal abstract int GetDefaultScale(int p0);
    }
}
