/*
 * Maps a database type code plus optional column size, precision and scale to a JXO descriptor.
 * Gaps are filled from per-type defaults and from limits read out of a tB property set. A shared
 * defaultDescriptor, built with null properties, holds one template per type, and a request that
 * leaves everything unspecified (-1) gets that template back. Other instances cache the first
 * descriptor they build for each type and return it again when a later request matches it.
 * CreateTypeDescriptor throws when a required value is missing, while
 * GetTypeDescriptorWithDefaults fills it in; subclasses supply the default precision, scale and
 * display size.
 */
using System;

namespace rxo220u
{
    /// <summary>
    /// Subclasses supply the per-type defaults through the three abstract members.
    /// defaultDescriptor has to be assigned before either resolver reaches a branch that reads a
    /// template from it, because those branches dereference it without a null check.
    /// </summary>
    internal abstract class BaseDataTypeDescriptor
    {
        /// <summary>
        /// Holds the per-type templates that every instance returns for bare requests. It is
        /// assigned by the MysqlDataTypeDescriptor static constructor. Only its JXO slots are read
        /// by other instances, never its limits.
        /// </summary>
        protected internal static BaseDataTypeDescriptor defaultDescriptor;
        /// <summary>
        /// Per-type descriptor slots. On the default instance the constructor fills them as
        /// templates. On instances built from properties they start null, and each one is set by
        /// the first request for its type that reaches the caching step. After that it is never
        /// replaced, so it keeps the shape of that first request.
        /// </summary>
        private JXO byteType;
        private JXO int16Type;
        private JXO int32Type;
        private JXO int64Type;
        private JXO singleType;
        private JXO doubleType;
        private JXO decimalType;
        private JXO booleanType;
        private JXO timeType;
        private JXO dateType;
        private JXO dateTimeType;
        private JXO stringType;
        private JXO keyStringType;
        private JXO binaryType;
        /// <summary>
        /// Limits and defaults read from properties. -1 marks a setting as unset, and every use
        /// below tests for it before applying the value. On the default instance none of these are
        /// assigned, so they stay 0.
        /// </summary>
        protected internal int defaultColumnSize;
        protected internal int booleanColumnSize;
        protected internal int dateTimeColumnSize;
        protected internal int dateColumnSize;
        protected internal int timeColumnSize;
        protected internal int defaultDecimalPrecision;
        protected internal int defaultDecimalScale;
        protected internal int defaultTimestampScale;
        protected internal int maxKeyColumnSize;
        /// <summary>
        /// Upper bound applied to type 16 sizes; -1 means no bound. A configured 0 is converted to
        /// -1 in the constructor.
        /// </summary>
        protected internal int maximumColumnSize;
        protected internal int maxPrecision;
        protected internal int defaultDecimalDisplaySize;
        /// <summary>
        /// Set when the ignoretypes list names UUID or uniqueidentifier. Type 9 requests then
        /// return a type 16 descriptor of size 32 in place of a type 9 one.
        /// </summary>
        private bool ignoreUuid;
        public abstract int GetDisplaySize(int dbType, int columnSize, bool isKey);
        /// <summary>
        /// These two are called from the base constructor as well as from the resolvers. They
        /// therefore run before any subclass constructor body and see subclass fields at their
        /// default values.
        /// </summary>
        protected internal abstract int GetDefaultPrecision(int dbType);
        protected internal abstract int GetDefaultScale(int dbType);
        /// <summary>
        /// Works in two exclusive modes. With properties, only the limits and ignoreUuid are read
        /// and the descriptor slots stay null. With null, only the templates are built and the
        /// limits stay 0.
        /// </summary>
        protected internal BaseDataTypeDescriptor(tB properties)
        {
            string ignoreTypes;
            string[] types;
            int i;
            if (properties != null)
            {
                // GetIntProperty yields -1 both when pO.Qw returns its -1 fallback and when it
                // throws.
                this.maximumColumnSize = this.GetIntProperty(properties, "MaximumColumnSize");
                // A configured 0 is treated the same as unset, so it imposes no upper bound on
                // type 16 sizes.
                if (this.maximumColumnSize == 0)
                {
                    this.maximumColumnSize = -1;
                }
                this.defaultColumnSize = this.GetIntProperty(properties, "defaultcolumnsize");
                // Keeps the default string size within the maximum. For example, defaultcolumnsize
                // 4000 with MaximumColumnSize 1000 stores 1000. An unset maximum (-1) leaves the
                // default untouched.
                if (this.maximumColumnSize != -1 && this.maximumColumnSize < this.defaultColumnSize)
                {
                    this.defaultColumnSize = this.maximumColumnSize;
                }
                this.defaultDecimalPrecision = this.GetIntProperty(properties, "defaultdecimalprecision");
                this.defaultDecimalScale = this.GetIntProperty(properties, "defaultdecimalscale");
                this.defaultTimestampScale = this.GetIntProperty(properties, "defaulttimestampscale");
                this.booleanColumnSize = this.GetIntProperty(properties, "booleancolumnsize");
                this.dateTimeColumnSize = this.GetIntProperty(properties, "datetimecolumnsize");
                this.dateColumnSize = this.GetIntProperty(properties, "datecolumnsize");
                this.timeColumnSize = this.GetIntProperty(properties, "timecolumnsize");
                // The fallback handed to pO.Qw is 28, which equals the Mysql default precision for
                // type 7. If the call throws, GetIntPropertyOrDefault gives -1 instead, and -1
                // switches off every maxPrecision cap below.
                this.maxPrecision = this.GetIntPropertyOrDefault(properties, "maxprecision", 28);
                // The assignment inside the condition stores the setting first. Only when that
                // setting comes back -1 is it replaced by the result of properties.Wy, called with
                // key 67 and 255.
                if ((this.maxKeyColumnSize = this.GetIntProperty(properties, "MaxKeyColumnSize")) == -1)
                {
                    this.maxKeyColumnSize = properties.Wy((JOt)67, 255);
                }
                this.defaultDecimalDisplaySize = this.GetIntProperty(properties, "defaultdecimaldisplaysize");
                // The list is handed to pO.bH with ',' as the separator, and each returned entry
                // is compared with pO.QN. The loop looks only for the two UUID spellings and stops
                // at the first match, so other entries have no effect here.
                ignoreTypes = properties.DJ("ignoretypes");
                if (!pO.YF(ignoreTypes))
                {
                    types = pO.bH(ignoreTypes, ',');
                    for (i = 0; i < types.Length; ++i)
                    {
                        if (pO.QN(types[i], "UUID") || pO.QN(types[i], "uniqueidentifier"))
                        {
                            this.ignoreUuid = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Builds the template set. Each size equals GetDefaultColumnSize for the same
                // type, except the key-string template, which uses 255 against the plain string's
                // 2000. Precision and scale come from the subclass, so under Mysql the type 7
                // template is (7, 17, 28, 6).
                this.byteType = new JXO(2, 1, this.GetDefaultPrecision(2), 0);
                this.int16Type = new JXO(10, 2, this.GetDefaultPrecision(10), 0);
                this.int32Type = new JXO(11, 4, this.GetDefaultPrecision(11), 0);
                this.int64Type = new JXO(12, 8, this.GetDefaultPrecision(12), 0);
                this.singleType = new JXO(15, 4, this.GetDefaultPrecision(15), 0);
                this.doubleType = new JXO(8, 8, this.GetDefaultPrecision(8), 0);
                this.decimalType = new JXO(7, 17, this.GetDefaultPrecision(7), this.GetDefaultScale(7));
                this.booleanType = new JXO(3, 1, this.GetDefaultPrecision(3), 0);
                // The templates for types 17, 5 and 6 carry precision 0 and only a scale; the
                // resolvers key these types on size and scale alone.
                this.timeType = new JXO(17, 5, 0, this.GetDefaultScale(17));
                this.dateType = new JXO(5, 3, 0, 0);
                this.dateTimeType = new JXO(6, 8, 0, this.GetDefaultScale(6));
                this.stringType = new JXO(16, 2000, 0, 0);
                this.keyStringType = new JXO(16, 255, 0, 0);
                this.binaryType = new JXO(1, 2000, 0, 0);
            }
        }
        /// <summary>
        /// Accepts the boxed values a provider reports. ToInt turns null into -1, so an absent
        /// value counts as unspecified, and the strict CreateTypeDescriptor then does all the work.
        /// </summary>
        public JXO GetTypeDescriptor(int dbType, object columnSize, object precision, object scale, bool isKey)
        {
            int size = BaseDataTypeDescriptor.ToInt(columnSize);
            int prec = BaseDataTypeDescriptor.ToInt(precision);
            int scl = BaseDataTypeDescriptor.ToInt(scale);
            JXO result = this.CreateTypeDescriptor(dbType, size, prec, scl, isKey);
            return result;
        }
        /// <summary>
        /// Strict resolver in which -1 means unspecified. Each cached branch runs in the same
        /// order. A bare request returns the shared template. Otherwise the values the type depends
        /// on are required, and Check* throws when one is absent. Remaining values are filled, the
        /// first result goes into this instance's slot, and the slot is returned when it matches
        /// the request; a mismatch gets a new uncached descriptor.
        /// </summary>
        public JXO CreateTypeDescriptor(int dbType, int columnSize, int precision, int scale, bool isKey)
        {
            JXO descriptor = null;
            switch (dbType)
            {
                case 2:
                    // Example with size -1 and precision 3. CheckPrecision passes and the size
                    // becomes GetDefaultColumnSize(2) = 1. If byteType is still null it is created
                    // as (2, 1, 3, 0) and returned. A later call with precision 4 gets a fresh (2,
                    // 1, 4, 0) and leaves the slot as it was.
                    if (columnSize == -1 && precision == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.byteType;
                    }
                    else
                    {
                        // Once anything is given, precision is mandatory: size 1 with precision -1
                        // throws instead of taking a default.
                        BaseDataTypeDescriptor.CheckPrecision(precision, dbType);
                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(dbType);
                        }
                        if (this.byteType == null)
                        {
                            this.byteType = new JXO(dbType, columnSize, precision, 0);
                        }
                        // Only the slot's p and w are compared with the requested size and
                        // precision; scale is always passed as 0 for this type.
                        if (this.byteType.p != columnSize || this.byteType.w != precision)
                        {
                            descriptor = new JXO(dbType, columnSize, precision, 0);
                        }
                        else
                        {
                            descriptor = this.byteType;
                        }
                    }
                    break;
                // Same pattern as type 2; a missing size defaults to 2.
                case 10:
                    if (columnSize == -1 && precision == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.int16Type;
                    }
                    else
                    {
                        BaseDataTypeDescriptor.CheckPrecision(precision, dbType);
                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(dbType);
                        }
                        if (this.int16Type == null)
                        {
                            this.int16Type = new JXO(dbType, columnSize, precision, 0);
                        }
                        if (this.int16Type.p != columnSize || this.int16Type.w != precision)
                        {
                            descriptor = new JXO(dbType, columnSize, precision, 0);
                        }
                        else
                        {
                            descriptor = this.int16Type;
                        }
                    }
                    break;
                // Same pattern as type 2; a missing size defaults to 4.
                case 11:
                    if (columnSize == -1 && precision == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.int32Type;
                    }
                    else
                    {
                        BaseDataTypeDescriptor.CheckPrecision(precision, dbType);
                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(dbType);
                        }
                        if (this.int32Type == null)
                        {
                            this.int32Type = new JXO(dbType, columnSize, precision, 0);
                        }
                        if (this.int32Type.p != columnSize || this.int32Type.w != precision)
                        {
                            descriptor = new JXO(dbType, columnSize, precision, 0);
                        }
                        else
                        {
                            descriptor = this.int32Type;
                        }
                    }
                    break;
                // Same pattern as type 2; a missing size defaults to 8.
                case 12:
                    if (columnSize == -1 && precision == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.int64Type;
                    }
                    else
                    {
                        BaseDataTypeDescriptor.CheckPrecision(precision, dbType);
                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(dbType);
                        }
                        if (this.int64Type == null)
                        {
                            this.int64Type = new JXO(dbType, columnSize, precision, 0);
                        }
                        if (this.int64Type.p != columnSize || this.int64Type.w != precision)
                        {
                            descriptor = new JXO(dbType, columnSize, precision, 0);
                        }
                        else
                        {
                            descriptor = this.int64Type;
                        }
                    }
                    break;
                case 15:
                    // A bare request returns the template unless the template's precision exceeds
                    // maxPrecision. In that case the template's size and maxPrecision are carried
                    // into the path below, which builds or reuses a capped descriptor. The Mysql
                    // template precision is 7, so this happens only when maxprecision is set below
                    // 7; for example, 5 gives (15, 4, 5, 0).
                    if (columnSize == -1 && precision == -1)
                    {
                        JXO template = BaseDataTypeDescriptor.defaultDescriptor.singleType;
                        if (this.maxPrecision != -1 && template.w > this.maxPrecision)
                        {
                            columnSize = template.p;
                            precision = this.maxPrecision;
                        }
                        else
                        {
                            descriptor = template;
                            break;
                        }
                    }
                    // Reached both by explicit requests and by the capped-template case. In the
                    // capped case precision is already set, so CheckPrecision cannot throw there.
                    BaseDataTypeDescriptor.CheckPrecision(precision, dbType);
                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(dbType);
                    }
                    // Explicit precision is clamped too before the cache comparison. For example,
                    // precision 53 with maxPrecision 28 is stored as 28.
                    if (this.maxPrecision != -1 && precision > this.maxPrecision)
                    {
                        precision = this.maxPrecision;
                    }
                    if (this.singleType == null)
                    {
                        this.singleType = new JXO(dbType, columnSize, precision, 0);
                    }
                    if (this.singleType.p != columnSize || this.singleType.w != precision)
                    {
                        descriptor = new JXO(dbType, columnSize, precision, 0);
                    }
                    else
                    {
                        descriptor = this.singleType;
                    }
                    break;
                // Mirrors type 15. The Mysql template precision is 15, so maxprecision 10 turns a
                // bare request into (8, 8, 10, 0), built through the cached path.
                case 8:
                    if (columnSize == -1 && precision == -1)
                    {
                        JXO template = BaseDataTypeDescriptor.defaultDescriptor.doubleType;
                        if (this.maxPrecision != -1 && template.w > this.maxPrecision)
                        {
                            columnSize = template.p;
                            precision = this.maxPrecision;
                        }
                        else
                        {
                            descriptor = template;
                            break;
                        }
                    }
                    BaseDataTypeDescriptor.CheckPrecision(precision, dbType);
                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(dbType);
                    }
                    if (this.maxPrecision != -1 && precision > this.maxPrecision)
                    {
                        precision = this.maxPrecision;
                    }
                    if (this.doubleType == null)
                    {
                        this.doubleType = new JXO(dbType, columnSize, precision, 0);
                    }
                    if (this.doubleType.p != columnSize || this.doubleType.w != precision)
                    {
                        descriptor = new JXO(dbType, columnSize, precision, 0);
                    }
                    else
                    {
                        descriptor = this.doubleType;
                    }
                    break;
                // A bare request starts from the template and may be altered by
                // defaultdecimalprecision, defaultdecimalscale and the maxPrecision cap, applied
                // in that order. Only when none of them changes anything is the template itself
                // returned.
                case 7:
                    if (columnSize == -1 && precision == -1 && scale == -1)
                    {
                        JXO template = BaseDataTypeDescriptor.defaultDescriptor.decimalType;
                        // The setting is compared with the template rather than with the requested
                        // -1. A configured value equal to the template's therefore leaves
                        // precision at -1, and the template can still be returned unchanged.
                        if (this.defaultDecimalPrecision > -1 && template.w != this.defaultDecimalPrecision)
                        {
                            precision = this.defaultDecimalPrecision;
                        }
                        if (this.defaultDecimalScale > -1 && template.T != this.defaultDecimalScale)
                        {
                            scale = this.defaultDecimalScale;
                        }
                        // This tests the template's precision, not the value chosen just above.
                        // With Mysql's template at 28 and maxprecision 20, precision ends as 20
                        // even when defaultdecimalprecision was 10.
                        if (this.maxPrecision != -1 && template.w > this.maxPrecision)
                        {
                            precision = this.maxPrecision;
                        }
                        if (columnSize == -1 && precision == -1 && scale == -1)
                        {
                            descriptor = template;
                            break;
                        }
                        // Worked case under Mysql with only defaultdecimalscale 2 configured. Size
                        // and precision stay -1 and scale is 2, so this fills size 17 and
                        // precision 28. The result after the checks below is (7, 17, 28, 2).
                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(7);
                        }
                        if (precision == -1)
                        {
                            precision = this.GetDefaultPrecision(7);
                        }
                        if (scale == -1)
                        {
                            scale = this.GetDefaultScale(7);
                        }
                    }
                    // Explicit requests must give both precision and scale, with precision checked
                    // first; only the size may be defaulted.
                    BaseDataTypeDescriptor.CheckPrecisionAndScale(precision, scale, dbType);
                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(dbType);
                    }
                    if (this.maxPrecision != -1 && precision > this.maxPrecision)
                    {
                        precision = this.maxPrecision;
                    }
                    // Scale is capped at maxPrecision for type 7 (see GetMaxScale). With
                    // maxPrecision at -1, the scale is left uncapped.
                    if (this.maxPrecision != -1 && scale > this.GetMaxScale(dbType))
                    {
                        scale = this.GetMaxScale(dbType);
                    }
                    // The cache key includes scale here, unlike the other numeric types, so two
                    // requests differing only in scale do not share the slot.
                    if (this.decimalType == null)
                    {
                        this.decimalType = new JXO(dbType, columnSize, precision, scale);
                    }
                    if (this.decimalType.p != columnSize || this.decimalType.w != precision || this.decimalType.T != scale)
                    {
                        descriptor = new JXO(dbType, columnSize, precision, scale);
                    }
                    else
                    {
                        descriptor = this.decimalType;
                    }
                    break;
                // Here the size is mandatory and the precision optional, the reverse of the
                // numeric types. A request with both -1 still gets the template.
                case 3:
                    if (columnSize == -1 && precision == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.booleanType;
                    }
                    else
                    {
                        BaseDataTypeDescriptor.CheckColumnSize(columnSize, dbType);
                        if (precision == -1)
                        {
                            precision = this.GetDefaultPrecision(dbType);
                        }
                        if (this.booleanType == null)
                        {
                            this.booleanType = new JXO(dbType, columnSize, precision, 0);
                        }
                        if (this.booleanType.p != columnSize || this.booleanType.w != precision)
                        {
                            descriptor = new JXO(dbType, columnSize, precision, 0);
                        }
                        else
                        {
                            descriptor = this.booleanType;
                        }
                    }
                    break;
                // Keyed on size and scale, with precision fixed at 0. A size without a scale
                // throws. A scale without a size gets size 5.
                case 17:
                    if (columnSize == -1 && scale == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.timeType;
                    }
                    else
                    {
                        BaseDataTypeDescriptor.CheckScale(scale, dbType);
                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(dbType);
                        }
                        if (this.timeType == null)
                        {
                            this.timeType = new JXO(dbType, columnSize, 0, scale);
                        }
                        if (this.timeType.p != columnSize || this.timeType.T != scale)
                        {
                            descriptor = new JXO(dbType, columnSize, 0, scale);
                        }
                        else
                        {
                            descriptor = this.timeType;
                        }
                    }
                    break;
                // Unlike type 17, the size is required here. A missing scale is filled from
                // GetDefaultScale, which is 0 under Mysql.
                case 5:
                    if (columnSize == -1 && scale == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.dateType;
                    }
                    else
                    {
                        BaseDataTypeDescriptor.CheckColumnSize(columnSize, dbType);
                        if (scale == -1)
                        {
                            scale = this.GetDefaultScale(dbType);
                        }
                        if (this.dateType == null)
                        {
                            this.dateType = new JXO(dbType, columnSize, 0, scale);
                        }
                        if (this.dateType.p != columnSize || this.dateType.T != scale)
                        {
                            descriptor = new JXO(dbType, columnSize, 0, scale);
                        }
                        else
                        {
                            descriptor = this.dateType;
                        }
                    }
                    break;
                // A configured defaulttimestampscale turns a bare request into the template size
                // with that scale, built through the cached path. For example, 3 gives (6, 8, 0,
                // 3). Without that setting, the template is returned directly.
                case 6:
                    if (columnSize == -1 && scale == -1)
                    {
                        JXO template = BaseDataTypeDescriptor.defaultDescriptor.dateTimeType;
                        if (this.defaultTimestampScale > -1)
                        {
                            columnSize = template.p;
                            scale = this.defaultTimestampScale;
                        }
                        else
                        {
                            descriptor = BaseDataTypeDescriptor.defaultDescriptor.dateTimeType;
                            break;
                        }
                    }
                    BaseDataTypeDescriptor.CheckScale(scale, dbType);
                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(dbType);
                    }
                    if (this.dateTimeType == null)
                    {
                        this.dateTimeType = new JXO(dbType, columnSize, 0, scale);
                    }
                    if (this.dateTimeType.p != columnSize || this.dateTimeType.T != scale)
                    {
                        descriptor = new JXO(dbType, columnSize, 0, scale);
                    }
                    else
                    {
                        descriptor = this.dateTimeType;
                    }
                    break;
                // Strings take the widest branch. With no size given, a configured
                // defaultColumnSize wins, clamped to maximumColumnSize and, for keys, to
                // maxKeyColumnSize. Otherwise keys start from the 255 template and other columns
                // from the 2000 template, each clamped the same way. Nothing built in the no-size
                // branch is cached.
                case 16:
                    if (columnSize == -1)
                    {
                        if (this.defaultColumnSize != -1)
                        {
                            columnSize = this.defaultColumnSize;
                            if (this.maximumColumnSize != -1 && columnSize > this.maximumColumnSize)
                            {
                                columnSize = this.maximumColumnSize;
                            }
                            if (isKey)
                            {
                                // Example: defaultcolumnsize 500, maxKeyColumnSize 100, key
                                // column. Since 500 > 100 and the template's size is 255 rather
                                // than 100, a new (16, 100, 0, 0) is returned.
                                if (columnSize > this.maxKeyColumnSize)
                                {
                                    if (BaseDataTypeDescriptor.defaultDescriptor.keyStringType.p == this.maxKeyColumnSize)
                                    {
                                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.keyStringType;
                                    }
                                    else
                                    {
                                        descriptor = new JXO(dbType, this.maxKeyColumnSize, 0, 0);
                                    }
                                }
                                else
                                {
                                    descriptor = new JXO(dbType, columnSize, 0, 0);
                                }
                            }
                            else
                            {
                                descriptor = new JXO(dbType, columnSize, 0, 0);
                            }
                        }
                        else if (isKey)
                        {
                            // Without a default size, keys start at the template's 255.
                            // MaxKeyColumnSize 191 therefore gives a new (16, 191, 0, 0), while
                            // 255 or more returns the template itself.
                            columnSize = BaseDataTypeDescriptor.defaultDescriptor.keyStringType.p;
                            if (columnSize > this.maxKeyColumnSize)
                            {
                                columnSize = this.maxKeyColumnSize;
                            }
                            if (this.maximumColumnSize != -1 && columnSize > this.maximumColumnSize)
                            {
                                columnSize = this.maximumColumnSize;
                            }
                            if (columnSize == BaseDataTypeDescriptor.defaultDescriptor.keyStringType.p)
                            {
                                descriptor = BaseDataTypeDescriptor.defaultDescriptor.keyStringType;
                            }
                            else
                            {
                                descriptor = new JXO(dbType, columnSize, 0, 0);
                            }
                        }
                        else if (this.maximumColumnSize != -1 && BaseDataTypeDescriptor.defaultDescriptor.stringType.p > this.maximumColumnSize)
                        {
                            descriptor = new JXO(dbType, this.maximumColumnSize, 0, 0);
                        }
                        else
                        {
                            descriptor = BaseDataTypeDescriptor.defaultDescriptor.stringType;
                        }
                    }
                    else
                    {
                        // An explicit size is clamped to maximumColumnSize and, for keys, to
                        // maxKeyColumnSize. It is then matched against separate key and non-key
                        // slots, so the same size can be cached in both.
                        BaseDataTypeDescriptor.CheckColumnSize(columnSize, dbType);
                        if (this.maximumColumnSize != -1 && this.maximumColumnSize < columnSize)
                        {
                            columnSize = this.maximumColumnSize;
                        }
                        if (isKey)
                        {
                            if (columnSize > this.maxKeyColumnSize)
                            {
                                columnSize = this.maxKeyColumnSize;
                            }
                            if (this.keyStringType == null)
                            {
                                this.keyStringType = new JXO(dbType, columnSize, 0, 0);
                            }
                            if (this.keyStringType.p == columnSize)
                            {
                                descriptor = this.keyStringType;
                            }
                            else
                            {
                                descriptor = new JXO(dbType, columnSize, 0, 0);
                            }
                        }
                        else
                        {
                            if (this.stringType == null)
                            {
                                this.stringType = new JXO(dbType, columnSize, 0, 0);
                            }
                            if (this.stringType.p == columnSize)
                            {
                                descriptor = this.stringType;
                            }
                            else
                            {
                                descriptor = new JXO(dbType, columnSize, 0, 0);
                            }
                        }
                    }
                    break;
                // Binary sizes are not clamped by maximumColumnSize. A missing size returns the
                // 2000 template.
                case 1:
                    if (columnSize == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.binaryType;
                    }
                    else
                    {
                        BaseDataTypeDescriptor.CheckColumnSize(columnSize, dbType);
                        if (this.binaryType == null)
                        {
                            this.binaryType = new JXO(dbType, columnSize, 0, 0);
                        }
                        if (this.binaryType.p == columnSize)
                        {
                            descriptor = this.binaryType;
                        }
                        else
                        {
                            descriptor = new JXO(dbType, columnSize, 0, 0);
                        }
                    }
                    break;
                // With ignoreUuid, the requested size, precision and scale are discarded, and a
                // fresh descriptor with type code 16 (the code the stringType slot uses) and size
                // 32 is returned. Otherwise type 9 is never cached. Each call fills any missing
                // value and builds a new descriptor, for example (9, 2000, 255, 0) under Mysql.
                case 9:
                    if (this.ignoreUuid)
                    {
                        descriptor = new JXO(16, 32, 0, 0);
                    }
                    else
                    {
                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(dbType);
                        }
                        if (precision == -1)
                        {
                            precision = this.GetDefaultPrecision(dbType);
                        }
                        if (scale == -1)
                        {
                            scale = this.GetDefaultScale(dbType);
                        }
                        descriptor = new JXO(dbType, columnSize, precision, scale);
                    }
                    break;
                // Any other type code gets a new descriptor on every call. Each missing value is
                // filled separately from the defaults, so no value is ever required here.
                default:
                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(dbType);
                    }
                    if (precision == -1)
                    {
                        precision = this.GetDefaultPrecision(dbType);
                    }
                    if (scale == -1)
                    {
                        scale = this.GetDefaultScale(dbType);
                    }
                    descriptor = new JXO(dbType, columnSize, precision, scale);
                    break;
            }
            return descriptor;
        }
        /// <summary>
        /// Lenient counterpart of CreateTypeDescriptor: a missing size, precision or scale is
        /// filled from the type defaults instead of throwing. String and binary sizes are not
        /// validated.
        /// </summary>
        public JXO GetTypeDescriptorWithDefaults(int dbType, object columnSize, object precision, object scale, bool isKey)
        {
            // Converts the same way as GetTypeDescriptor, so null counts as unspecified.
            int size = BaseDataTypeDescriptor.ToInt(columnSize);
            int prec = BaseDataTypeDescriptor.ToInt(precision);
            int scl = BaseDataTypeDescriptor.ToInt(scale);
            JXO descriptor = null;
            switch (dbType)
            {
                case 2:
                    if (size == -1 && prec == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.byteType;
                    }
                    else
                    {
                        // Precision is filled here where CreateTypeDescriptor would throw. Size 1
                        // with precision -1 gives (2, 1, 3, 0) under Mysql.
                        if (prec == -1)
                        {
                            prec = this.GetDefaultPrecision(dbType);
                        }
                        if (size == -1)
                        {
                            size = this.GetDefaultColumnSize(dbType);
                        }
                        if (this.byteType == null)
                        {
                            this.byteType = new JXO(dbType, size, prec, 0);
                        }
                        if (this.byteType.p != size || this.byteType.w != prec)
                        {
                            descriptor = new JXO(dbType, size, prec, 0);
                        }
                        else
                        {
                            descriptor = this.byteType;
                        }
                    }
                    break;
                // Same lenient pattern as type 2; defaults under Mysql are size 2 and precision 5.
                case 10:
                    if (size == -1 && prec == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.int16Type;
                    }
                    else
                    {
                        if (prec == -1)
                        {
                            prec = this.GetDefaultPrecision(dbType);
                        }
                        if (size == -1)
                        {
                            size = this.GetDefaultColumnSize(dbType);
                        }
                        if (this.int16Type == null)
                        {
                            this.int16Type = new JXO(dbType, size, prec, 0);
                        }
                        if (this.int16Type.p != size || this.int16Type.w != prec)
                        {
                            descriptor = new JXO(dbType, size, prec, 0);
                        }
                        else
                        {
                            descriptor = this.int16Type;
                        }
                    }
                    break;
                // Same lenient pattern; defaults under Mysql are size 4 and precision 10.
                case 11:
                    if (size == -1 && prec == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.int32Type;
                    }
                    else
                    {
                        if (prec == -1)
                        {
                            prec = this.GetDefaultPrecision(dbType);
                        }
                        if (size == -1)
                        {
                            size = this.GetDefaultColumnSize(dbType);
                        }
                        if (this.int32Type == null)
                        {
                            this.int32Type = new JXO(dbType, size, prec, 0);
                        }
                        if (this.int32Type.p != size || this.int32Type.w != prec)
                        {
                            descriptor = new JXO(dbType, size, prec, 0);
                        }
                        else
                        {
                            descriptor = this.int32Type;
                        }
                    }
                    break;
                // Same lenient pattern; defaults under Mysql are size 8 and precision 19.
                case 12:
                    if (size == -1 && prec == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.int64Type;
                    }
                    else
                    {
                        if (prec == -1)
                        {
                            prec = this.GetDefaultPrecision(dbType);
                        }
                        if (size == -1)
                        {
                            size = this.GetDefaultColumnSize(dbType);
                        }
                        if (this.int64Type == null)
                        {
                            this.int64Type = new JXO(dbType, size, prec, 0);
                        }
                        if (this.int64Type.p != size || this.int64Type.w != prec)
                        {
                            descriptor = new JXO(dbType, size, prec, 0);
                        }
                        else
                        {
                            descriptor = this.int64Type;
                        }
                    }
                    break;
                case 15:
                    if (size == -1 && prec == -1)
                    {
                        JXO template = BaseDataTypeDescriptor.defaultDescriptor.singleType;
                        if (this.maxPrecision != -1 && template.w > this.maxPrecision)
                        {
                            size = template.p;
                            prec = this.maxPrecision;
                        }
                        else
                        {
                            descriptor = template;
                            break;
                        }
                    }
                    // The default precision is filled before the maxPrecision clamp, so a default
                    // above the cap is clamped as well.
                    if (prec == -1)
                    {
                        prec = this.GetDefaultPrecision(dbType);
                    }
                    if (size == -1)
                    {
                        size = this.GetDefaultColumnSize(dbType);
                    }
                    if (this.maxPrecision != -1 && prec > this.maxPrecision)
                    {
                        prec = this.maxPrecision;
                    }
                    if (this.singleType == null)
                    {
                        this.singleType = new JXO(dbType, size, prec, 0);
                    }
                    if (this.singleType.p != size || this.singleType.w != prec)
                    {
                        descriptor = new JXO(dbType, size, prec, 0);
                    }
                    else
                    {
                        descriptor = this.singleType;
                    }
                    break;
                // Mirrors type 15 with template precision 15 under Mysql.
                case 8:
                    if (size == -1 && prec == -1)
                    {
                        JXO template = BaseDataTypeDescriptor.defaultDescriptor.doubleType;
                        if (this.maxPrecision != -1 && template.w > this.maxPrecision)
                        {
                            size = template.p;
                            prec = this.maxPrecision;
                        }
                        else
                        {
                            descriptor = template;
                            break;
                        }
                    }
                    if (prec == -1)
                    {
                        prec = this.GetDefaultPrecision(dbType);
                    }
                    if (size == -1)
                    {
                        size = this.GetDefaultColumnSize(dbType);
                    }
                    if (this.maxPrecision != -1 && prec > this.maxPrecision)
                    {
                        prec = this.maxPrecision;
                    }
                    if (this.doubleType == null)
                    {
                        this.doubleType = new JXO(dbType, size, prec, 0);
                    }
                    if (this.doubleType.p != size || this.doubleType.w != prec)
                    {
                        descriptor = new JXO(dbType, size, prec, 0);
                    }
                    else
                    {
                        descriptor = this.doubleType;
                    }
                    break;
                case 7:
                    if (size == -1 && prec == -1 && scl == -1)
                    {
                        JXO template = BaseDataTypeDescriptor.defaultDescriptor.decimalType;
                        if (this.defaultDecimalPrecision > -1 && template.w != this.defaultDecimalPrecision)
                        {
                            prec = this.defaultDecimalPrecision;
                        }
                        if (this.defaultDecimalScale > -1 && template.T != this.defaultDecimalScale)
                        {
                            scl = this.defaultDecimalScale;
                        }
                        if (this.maxPrecision != -1 && template.w > this.maxPrecision)
                        {
                            prec = this.maxPrecision;
                        }
                        if (size == -1 && prec == -1 && scl == -1)
                        {
                            descriptor = template;
                            break;
                        }
                    }
                    // Missing precision and scale are defaulted independently of each other. For
                    // example, precision 10 with scale -1 gets scale 6 under Mysql, where the
                    // strict path would throw.
                    if (prec == -1)
                    {
                        prec = this.GetDefaultPrecision(dbType);
                    }
                    if (scl == -1)
                    {
                        scl = this.GetDefaultScale(dbType);
                    }
                    if (size == -1)
                    {
                        size = this.GetDefaultColumnSize(dbType);
                    }
                    // Precision and scale are both capped against maxPrecision. For example,
                    // maxprecision 10 with precision 18, scale 12 and no size yields (7, 17, 10,
                    // 10).
                    if (this.maxPrecision != -1 && prec > this.maxPrecision)
                    {
                        prec = this.maxPrecision;
                    }
                    if (this.maxPrecision != -1 && scl > this.GetMaxScale(dbType))
                    {
                        scl = this.GetMaxScale(dbType);
                    }
                    if (this.decimalType == null)
                    {
                        this.decimalType = new JXO(dbType, size, prec, scl);
                    }
                    if (this.decimalType.p != size || this.decimalType.w != prec || this.decimalType.T != scl)
                    {
                        descriptor = new JXO(dbType, size, prec, scl);
                    }
                    else
                    {
                        descriptor = this.decimalType;
                    }
                    break;
                case 3:
                    if (size == -1 && prec == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.booleanType;
                    }
                    else
                    {
                        // A missing size defaults to 1 instead of throwing.
                        if (size == -1)
                        {
                            size = this.GetDefaultColumnSize(dbType);
                        }
                        if (prec == -1)
                        {
                            prec = this.GetDefaultPrecision(dbType);
                        }
                        if (this.booleanType == null)
                        {
                            this.booleanType = new JXO(dbType, size, prec, 0);
                        }
                        if (this.booleanType.p != size || this.booleanType.w != prec)
                        {
                            descriptor = new JXO(dbType, size, prec, 0);
                        }
                        else
                        {
                            descriptor = this.booleanType;
                        }
                    }
                    break;
                case 17:
                    if (size == -1 && scl == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.timeType;
                    }
                    else
                    {
                        // A size without a scale gets the default scale, which is 7 under Mysql.
                        if (scl == -1)
                        {
                            scl = this.GetDefaultScale(dbType);
                        }
                        if (size == -1)
                        {
                            size = this.GetDefaultColumnSize(dbType);
                        }
                        if (this.timeType == null)
                        {
                            this.timeType = new JXO(dbType, size, 0, scl);
                        }
                        if (this.timeType.p != size || this.timeType.T != scl)
                        {
                            descriptor = new JXO(dbType, size, 0, scl);
                        }
                        else
                        {
                            descriptor = this.timeType;
                        }
                    }
                    break;
                case 5:
                    if (size == -1 && scl == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.dateType;
                    }
                    else
                    {
                        // A scale without a size gets size 3; a size without a scale gets the
                        // default scale.
                        if (size == -1)
                        {
                            size = this.GetDefaultColumnSize(dbType);
                        }
                        if (scl == -1)
                        {
                            scl = this.GetDefaultScale(dbType);
                        }
                        if (this.dateType == null)
                        {
                            this.dateType = new JXO(dbType, size, 0, scl);
                        }
                        if (this.dateType.p != size || this.dateType.T != scl)
                        {
                            descriptor = new JXO(dbType, size, 0, scl);
                        }
                        else
                        {
                            descriptor = this.dateType;
                        }
                    }
                    break;
                case 6:
                    if (size == -1 && scl == -1)
                    {
                        JXO template = BaseDataTypeDescriptor.defaultDescriptor.dateTimeType;
                        if (this.defaultTimestampScale > -1)
                        {
                            size = template.p;
                            scl = this.defaultTimestampScale;
                        }
                        else
                        {
                            descriptor = BaseDataTypeDescriptor.defaultDescriptor.dateTimeType;
                            break;
                        }
                    }
                    // Only reached with one of size or scale missing, or after the
                    // defaulttimestampscale substitution above.
                    if (scl == -1)
                    {
                        scl = this.GetDefaultScale(dbType);
                    }
                    if (size == -1)
                    {
                        size = this.GetDefaultColumnSize(dbType);
                    }
                    if (this.dateTimeType == null)
                    {
                        this.dateTimeType = new JXO(dbType, size, 0, scl);
                    }
                    if (this.dateTimeType.p != size || this.dateTimeType.T != scl)
                    {
                        descriptor = new JXO(dbType, size, 0, scl);
                    }
                    else
                    {
                        descriptor = this.dateTimeType;
                    }
                    break;
                case 16:
                    if (size == -1)
                    {
                        if (this.defaultColumnSize != -1)
                        {
                            size = this.defaultColumnSize;
                            if (this.maximumColumnSize != -1 && size > this.maximumColumnSize)
                            {
                                size = this.maximumColumnSize;
                            }
                            if (isKey)
                            {
                                if (size > this.maxKeyColumnSize)
                                {
                                    if (BaseDataTypeDescriptor.defaultDescriptor.keyStringType.p == this.maxKeyColumnSize)
                                    {
                                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.keyStringType;
                                    }
                                    else
                                    {
                                        descriptor = new JXO(dbType, this.maxKeyColumnSize, 0, 0);
                                    }
                                }
                                else
                                {
                                    descriptor = new JXO(dbType, size, 0, 0);
                                }
                            }
                            else
                            {
                                descriptor = new JXO(dbType, size, 0, 0);
                            }
                        }
                        else if (isKey)
                        {
                            size = BaseDataTypeDescriptor.defaultDescriptor.keyStringType.p;
                            if (size > this.maxKeyColumnSize)
                            {
                                size = this.maxKeyColumnSize;
                            }
                            if (this.maximumColumnSize != -1 && size > this.maximumColumnSize)
                            {
                                size = this.maximumColumnSize;
                            }
                            if (size == BaseDataTypeDescriptor.defaultDescriptor.keyStringType.p)
                            {
                                descriptor = BaseDataTypeDescriptor.defaultDescriptor.keyStringType;
                            }
                            else
                            {
                                descriptor = new JXO(dbType, size, 0, 0);
                            }
                        }
                        else if (this.maximumColumnSize != -1 && BaseDataTypeDescriptor.defaultDescriptor.stringType.p > this.maximumColumnSize)
                        {
                            descriptor = new JXO(dbType, this.maximumColumnSize, 0, 0);
                        }
                        else
                        {
                            descriptor = BaseDataTypeDescriptor.defaultDescriptor.stringType;
                        }
                    }
                    else
                    {
                        if (this.maximumColumnSize != -1 && this.maximumColumnSize < size)
                        {
                            size = this.maximumColumnSize;
                        }
                        if (isKey)
                        {
                            if (size > this.maxKeyColumnSize)
                            {
                                size = this.maxKeyColumnSize;
                            }
                            if (this.keyStringType == null)
                            {
                                this.keyStringType = new JXO(dbType, size, 0, 0);
                            }
                            if (this.keyStringType.p == size)
                            {
                                descriptor = this.keyStringType;
                            }
                            else
                            {
                                descriptor = new JXO(dbType, size, 0, 0);
                            }
                        }
                        else
                        {
                            if (this.stringType == null)
                            {
                                this.stringType = new JXO(dbType, size, 0, 0);
                            }
                            if (this.stringType.p == size)
                            {
                                descriptor = this.stringType;
                            }
                            else
                            {
                                descriptor = new JXO(dbType, size, 0, 0);
                            }
                        }
                    }
                    break;
                case 1:
                    if (size == -1)
                    {
                        descriptor = BaseDataTypeDescriptor.defaultDescriptor.binaryType;
                    }
                    else
                    {
                        if (this.binaryType == null)
                        {
                            this.binaryType = new JXO(dbType, size, 0, 0);
                        }
                        if (this.binaryType.p == size)
                        {
                            descriptor = this.binaryType;
                        }
                        else
                        {
                            descriptor = new JXO(dbType, size, 0, 0);
                        }
                    }
                    break;
                // The goto sends a type 9 request without ignoreUuid into the default branch,
                // which fills values exactly as the strict path's separate type 9 code does.
                case 9:
                    if (this.ignoreUuid)
                    {
                        descriptor = new JXO(16, 32, 0, 0);
                        break;
                    }
                    goto default;
                default:
                    if (size == -1)
                    {
                        size = this.GetDefaultColumnSize(dbType);
                    }
                    if (prec == -1)
                    {
                        prec = this.GetDefaultPrecision(dbType);
                    }
                    if (scl == -1)
                    {
                        scl = this.GetDefaultScale(dbType);
                    }
                    descriptor = new JXO(dbType, size, prec, scl);
                    break;
            }
            return descriptor;
        }
        /// <summary>
        /// Only type 7 uses maxPrecision as its scale limit. Any other type gets the subclass
        /// default precision, so under Mysql type 15 would get 7. Both shown callers pass type 7
        /// and guard with maxPrecision != -1, so the -1 case never reaches a comparison.
        /// </summary>
        public int GetMaxScale(int dbType)
        {
            int result;
            if (dbType != 7)
            {
                result = this.GetDefaultPrecision(dbType);
            }
            else
            {
                result = this.maxPrecision;
            }
            return result;
        }
        /// <summary>
        /// Fixed sizes per type, matching the sizes of the default templates, so a filled-in size
        /// can match a template or cached slot. Type 21 shares 17 with type 7. Type 16, type 1 and
        /// any unlisted code get 2000.
        /// </summary>
        protected internal int GetDefaultColumnSize(int dbType)
        {
            int result;
            switch (dbType)
            {
                case 2:
                    result = 1;
                    break;
                case 10:
                    result = 2;
                    break;
                case 11:
                    result = 4;
                    break;
                case 12:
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
                    result = 2000;
                    break;
                default:
                    result = 2000;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Returns -1 for null. Only int, string, short and byte are accepted; a long or decimal,
        /// for instance, throws even when its value is small. A string goes to pO.Qw with -1 as the
        /// fallback. Any exception from that call is rethrown through GJ.f with the original
        /// exception passed along.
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
                int number = -1;
                try
                {
                    number = pO.Qw((string)value, -1);
                }
                catch (System.Exception ex)
                {
                    throw GJ.f("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", ex, new object[0]);
                }
                result = number;
            }
            else if (value is short)
            {
                result = (int)((short)value);
            }
            else
            {
                if (!(value is byte))
                {
                    throw GJ.b("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", new object[0]);
                }
                result = (int)((byte)value);
            }
            return result;
        }
        /// <summary>
        /// Each guard throws when its value is still the -1 marker, naming the type through JWO.d
        /// in the message. They are called only from CreateTypeDescriptor.
        /// </summary>
        private static void CheckColumnSize(int columnSize, int dbType)
        {
            if (columnSize == -1)
            {
                throw GJ.b("", "The provider doesn't specify the columnsize value for type '{0}'", new object[]
                {
                    JWO.d(dbType)
                });
            }
        }
        private static void CheckPrecision(int precision, int dbType)
        {
            if (precision == -1)
            {
                throw GJ.b("", "The provider doesn't specify the precision value for type '{0}'", new object[]
                {
                    JWO.d(dbType)
                });
            }
        }
        private static void CheckScale(int scale, int dbType)
        {
            if (scale == -1)
            {
                throw GJ.b("", "The provider doesn't specify the scale value for type '{0}'", new object[]
                {
                    JWO.d(dbType)
                });
            }
        }
        /// <summary>
        /// Precision is checked first, so when both values are missing the message names precision.
        /// </summary>
        private static void CheckPrecisionAndScale(int precision, int scale, int dbType)
        {
            if (precision == -1)
            {
                throw GJ.b("", "The provider doesn't specify the precision value for type '{0}'", new object[]
                {
                    JWO.d(dbType)
                });
            }
            if (scale == -1)
            {
                throw GJ.b("", "The provider doesn't specify the scale value for type '{0}'", new object[]
                {
                    JWO.d(dbType)
                });
            }
        }
        /// <summary>
        /// Passes the DJ result to pO.Qw with -1 as the fallback. If that call throws, -1 is
        /// returned as well, so such a setting counts as unset.
        /// </summary>
        private int GetIntProperty(tB properties, string name)
        {
            string str = properties.DJ(name);
            int result;
            try
            {
                result = pO.Qw(str, -1);
            }
            catch (System.Exception)
            {
                result = -1;
            }
            return result;
        }
        /// <summary>
        /// Works like GetIntProperty but with a caller-chosen fallback. An exception still yields
        /// -1 rather than defaultValue, so a maxprecision setting that makes pO.Qw throw switches
        /// off the precision cap instead of restoring 28.
        /// </summary>
        private int GetIntPropertyOrDefault(tB properties, string name, int defaultValue)
        {
            string str = properties.DJ(name);
            int result;
            try
            {
                result = pO.Qw(str, defaultValue);
            }
            catch (System.Exception)
            {
                result = -1;
            }
            return result;
        }
    }
}
