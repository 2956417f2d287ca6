/*
 * Maps a numeric data type code plus optional column size, precision and scale to a
 * ColumnDescriptor, using -1 throughout to mean "not given". A subclass supplies the per-type
 * defaults through GetDefaultSize and GetDefaultScale, and the constructor reads the size and
 * precision limits from connection options. ResolveDescriptor is the strict path: it throws when a
 * type needs a value the caller left at -1. ResolveDescriptorFromObjects is the lenient path and
 * fills those gaps from the defaults instead. Both return the shared descriptors of
 * DefaultInstance when nothing is specified, and reuse a per-instance cached descriptor when the
 * requested shape matches it, so equal shapes often share one object.
 */
namespace QueryEngine {
    /// <summary>
    /// Holds two kinds of state: option limits read once in the constructor, and one cached
    /// descriptor per common type that the resolve methods fill lazily. Subclasses supply the
    /// type-specific default size and scale.
    /// </summary>
    internal abstract class TypeDescriptorBase {
    /// <summary>
    /// Shared instance whose descriptor fields are returned whenever a request leaves every value
    /// unspecified. It must be assigned before either resolve method reaches such a path, or those
    /// returns dereference null. Its descriptor fields are filled only when it is built with a null
    /// connection.
    /// </summary>
    protected internal static TypeDescriptorBase DefaultInstance = null;
      /// <summary>
      /// Per-type descriptor cache. Each field is either set up front by the null-connection
      /// constructor branch or by the first explicit request for that type. After that, a request
      /// whose values match it gets this same object back.
      /// </summary>
      private ColumnDescriptor tinyIntDescriptor = null;
      private ColumnDescriptor smallIntDescriptor = null;
      private ColumnDescriptor intDescriptor = null;
      private ColumnDescriptor bigIntDescriptor = null;
      private ColumnDescriptor floatDescriptor = null;
      private ColumnDescriptor doubleDescriptor = null;
      private ColumnDescriptor decimalDescriptor = null;
      private ColumnDescriptor booleanDescriptor = null;
      private ColumnDescriptor timeDescriptor = null;
      private ColumnDescriptor dateDescriptor = null;
      private ColumnDescriptor timestampDescriptor = null;
      private ColumnDescriptor stringDescriptor = null;
      private ColumnDescriptor textDescriptor = null;
      private ColumnDescriptor keyStringDescriptor = null;
      private ColumnDescriptor keyTextDescriptor = null;
      private ColumnDescriptor binaryDescriptor = null;
      /// <summary>
      /// Option-derived limits, where -1 means "no value / no limit" in every check below. Only the
      /// connection branch of the constructor assigns them, so with a null connection they keep the
      /// int default of 0 rather than -1.
      /// </summary>
      protected internal int DefaultColumnSize;
      protected internal int BooleanColumnSize;
      protected internal int DateTimeColumnSize;
      protected internal int DateColumnSize;
      protected internal int TimeColumnSize;
      protected internal int DefaultDecimalPrecision;
      protected internal int DefaultDecimalScale;
      protected internal int DefaultTimestampScale;
      protected internal int MaxKeyColumnSize;
      protected internal int MaximumColumnSize;
      protected internal int MaxPrecision;
      protected internal int MinimumDecimalScale;
      protected internal int DefaultDecimalDisplaySize;
      /// <summary>
      /// Set only when the ignoretypes option names a UUID type. It makes type code 9 resolve to a
      /// type-16 descriptor instead of a type-9 one.
      /// </summary>
      private bool ignoreUuidType = false;
      public abstract int ComputeColumnSize(int dataType, int columnSize, bool isKey);
      /// <summary>
      /// Subclass hook for a type's default precision or size. It fills precision gaps, and
      /// GetMaximumSize uses it as the scale cap for every type except 7.
      /// </summary>
      protected internal abstract int GetDefaultSize(int dataType);
      /// <summary>
      /// Subclass hook for a type's default scale, used wherever a scale of -1 must be replaced.
      /// </summary>
      protected internal abstract int GetDefaultScale(int dataType);
      /// <summary>
      /// Two exclusive modes: with a connection it only reads option limits and leaves every
      /// descriptor cache null. Without one it only builds the default descriptors and leaves the
      /// limits at 0. An instance meant for DefaultInstance therefore comes from the null branch.
      /// </summary>
      protected internal TypeDescriptorBase(DataConnection connection) {
        
        if (!(connection == null)) {
          // Option names are passed as shown, with mixed casing; whatever the connection does with
          // case is outside this method. A failed read yields -1.
          this.MaximumColumnSize = this.ReadIntOption(connection, "MaximumColumnSize");
          // A configured maximum of 0 is turned into -1, so zero means "no maximum" rather than
          // "every column has size 0".
          if (this.MaximumColumnSize == 0) {
            this.MaximumColumnSize = -1;
          }
          this.DefaultColumnSize = this.ReadIntOption(connection, "defaultcolumnsize");
          // Keeps the default size within the maximum. For example, maximum 1000 and default 4000
          // gives a default of 1000. With no maximum (-1) the default is left as read.
          if ((this.MaximumColumnSize != -1) && (this.MaximumColumnSize < this.DefaultColumnSize)) {
            this.DefaultColumnSize = this.MaximumColumnSize;
          }
          this.DefaultDecimalPrecision = this.ReadIntOption(connection, "defaultdecimalprecision");
          this.DefaultDecimalScale = this.ReadIntOption(connection, "defaultdecimalscale");
          this.DefaultTimestampScale = this.ReadIntOption(connection, "defaulttimestampscale");
          this.BooleanColumnSize = this.ReadIntOption(connection, "booleancolumnsize");
          this.DateTimeColumnSize = this.ReadIntOption(connection, "datetimecolumnsize");
          this.DateColumnSize = this.ReadIntOption(connection, "datecolumnsize");
          this.TimeColumnSize = this.ReadIntOption(connection, "timecolumnsize");
          // The three-argument overload hands 28 and 6 to Aq as the fallback value for these two
          // options. Its catch path still returns -1.
          this.MaxPrecision = this.ReadIntOption(connection, "maxprecision", 28);
          this.MinimumDecimalScale = this.ReadIntOption(connection, "minimumdecimalscale", 6);
          // A MaxKeyColumnSize string option takes priority. Only when that read gives -1 does the
          // typed connection option supply the value, again with -1 as its fallback.
          if ((this.MaxKeyColumnSize = this.ReadIntOption(connection, "MaxKeyColumnSize")) == -1) {
            this.MaxKeyColumnSize = connection.GetOptionInt(ConnectionOption.MaxKeyColumnSize, -1);
          }
          this.DefaultDecimalDisplaySize = this.ReadIntOption(connection, "defaultdecimaldisplaysize");
          // The ignoretypes option is only parsed when wF does not return true for the raw string.
          string ignoreTypes = connection.GetOptionString("ignoretypes");
          if (!StringUtil.wF(ignoreTypes)) {
            
            // The list is split on commas, and each entry is compared against two UUID spellings
            // with Ay.
            string[] typeNames = StringUtil.wx(ignoreTypes, ',');
            for (int index = 0; index < typeNames.Length; ++index) {
              // Either spelling is enough to switch on the UUID substitution for the whole
              // instance.
              if (

            StringUtil.Ay(typeNames[index], "UUID") || StringUtil.Ay(typeNames[index], "uniqueidentifier") ) {
                  this.ignoreUuidType = true;
                  // One match is enough, so the loop stops at the first hit.
                  break;
              }
            }
          }
        }
        else {
          // Builds the shared default shapes. GetDefaultSize and GetDefaultScale are virtual calls
          // made from the base constructor, so the subclass override runs before the subclass
          // constructor body. Those overrides must not depend on fields that body sets.
          this.tinyIntDescriptor = new ColumnDescriptor(2, 1, this.GetDefaultSize(2), 0);
          this.smallIntDescriptor = new ColumnDescriptor(10, 2, this.GetDefaultSize(10), 0);
          this.intDescriptor = new ColumnDescriptor(11, 4, this.GetDefaultSize(11), 0);
          this.bigIntDescriptor = new ColumnDescriptor(12, 8, this.GetDefaultSize(12), 0);
          this.floatDescriptor = new ColumnDescriptor(15, 4, this.GetDefaultSize(15), 0);
          this.doubleDescriptor = new ColumnDescriptor(8, 8, this.GetDefaultSize(8), 0);
          this.decimalDescriptor = new ColumnDescriptor(7, 17, this.GetDefaultSize(7), this.GetDefaultScale(7));
          this.booleanDescriptor = new ColumnDescriptor(3, 1, this.GetDefaultSize(3), 0);
          // The three date and time descriptors pass 0 as the third argument. Time and timestamp
          // take their last argument from GetDefaultScale, while date uses 0.
          this.timeDescriptor = new ColumnDescriptor(17, 5, 0, this.GetDefaultScale(17));
          this.dateDescriptor = new ColumnDescriptor(5, 3, 0, 0);
          this.timestampDescriptor = new ColumnDescriptor(6, 8, 0, this.GetDefaultScale(6));
          // The non-key string and text defaults use 2000, and their key variants use 255. The
          // resolve methods compare against these through DefaultInstance when a caller gives no
          // size.
          this.stringDescriptor = new ColumnDescriptor(16, 2000, 0, 0);
          this.textDescriptor = new ColumnDescriptor(23, 2000, 0, 0);
          this.keyStringDescriptor = new ColumnDescriptor(16, 255, 0, 0);
          this.keyTextDescriptor = new ColumnDescriptor(23, 255, 0, 0);
          this.binaryDescriptor = new ColumnDescriptor(1, 2000, 0, 0);
        }
      }
      /// <summary>
      /// Entry point for raw values from a provider. Each of the three objects becomes an int
      /// through ToInt, so null becomes -1. Unconvertible values throw before any resolving
      /// happens.
      /// </summary>
      public ColumnDescriptor CreateDescriptor(int dataType, object columnSizeValue, object precisionValue, object scaleValue, bool isKey) {
        
        int columnSize = ToInt(columnSizeValue);
        int precision = ToInt(precisionValue);
        int scale = ToInt(scaleValue);
        // Uses the strict resolver, so a type that needs a precision or scale the provider left
        // out makes this call throw.
        ColumnDescriptor descriptor = this.ResolveDescriptor(dataType, columnSize, precision, scale, isKey);
        return descriptor;
      }
      /// <summary>
      /// Strict resolution. It reads its limits from this instance's options but returns
      /// DefaultInstance's descriptors for fully unspecified requests. Explicit requests are
      /// checked with the Check methods, filled from GetFixedSize where only the size is missing,
      /// clamped to the limits, and then matched against the per-instance cache.
      /// </summary>
      public ColumnDescriptor ResolveDescriptor(int dataType, int columnSize, int precision, int scale, bool isKey) {
        // Cases follow one pattern: use the shared default when nothing is given, check what is
        // required, fill the size, then compare with the cache. The comparison lets later
        // identical requests share the same object instead of allocating a new one.
        switch (dataType) {
          case 2:
            // Both unspecified means the caller wants the stock descriptor, so the shared instance
            // is returned without checks or caching.
            if ((columnSize == -1) && (precision == -1)) {
              return TypeDescriptorBase.DefaultInstance.tinyIntDescriptor;
            }
            // Reached when at least one of the two was given. A size with no precision, for
            // example columnSize 1 and precision -1, throws here.
            CheckPrecision(precision, dataType);
            if (columnSize == -1) {
              
              // Only the size may be missing at this point. For example, precision 3 with
              // columnSize -1 gets size GetFixedSize(2), which is 1.
              columnSize = this.GetFixedSize(dataType);
            }
            // The first explicit request decides the cached shape for this instance. Later
            // requests compare against it rather than replacing it.
            if (this.tinyIntDescriptor == null) {
              
              this.tinyIntDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            // A match on both x and r returns the cached object; any other shape gets a fresh,
            // uncached descriptor.
            if ((this.tinyIntDescriptor.x == columnSize) && (this.tinyIntDescriptor.r == precision)) {
              return this.tinyIntDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          // Same flow as the case above, with smallIntDescriptor as the cache and
          // GetFixedSize(10), which is 2, as the fill-in size.
          case 10:
            if ((columnSize == -1) && (precision == -1)) {
              return TypeDescriptorBase.DefaultInstance.smallIntDescriptor;
            }
            CheckPrecision(precision, dataType);
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.smallIntDescriptor == null) {
              
              this.smallIntDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.smallIntDescriptor.x == columnSize) && (this.smallIntDescriptor.r == precision)) {
              return this.smallIntDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          // Same flow, cached in intDescriptor, with 4 as the fill-in size.
          case 11:
            if ((columnSize == -1) && (precision == -1)) {
              return TypeDescriptorBase.DefaultInstance.intDescriptor;
            }
            CheckPrecision(precision, dataType);
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.intDescriptor == null) {
              
              this.intDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.intDescriptor.x == columnSize) && (this.intDescriptor.r == precision)) {
              return this.intDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          // Same flow, cached in bigIntDescriptor, with 8 as the fill-in size.
          case 12:
            if ((columnSize == -1) && (precision == -1)) {
              return TypeDescriptorBase.DefaultInstance.bigIntDescriptor;
            }
            CheckPrecision(precision, dataType);
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.bigIntDescriptor == null) {
              
              this.bigIntDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.bigIntDescriptor.x == columnSize) && (this.bigIntDescriptor.r == precision)) {
              return this.bigIntDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          case 15:
            // Unlike the integer cases, the shared default is only returned when its r is within
            // MaxPrecision. Otherwise the request continues with the default's x and the capped
            // precision.
            if ((columnSize == -1) && (precision == -1)) {
              
              ColumnDescriptor descriptor = TypeDescriptorBase.DefaultInstance.floatDescriptor;
              // For example, with MaxPrecision 10 and a default r of 15, the request goes on with
              // precision 10. A MaxPrecision of -1 disables the cap.
              if ((this.MaxPrecision != -1) && (descriptor.r > this.MaxPrecision)) {
                
                columnSize = descriptor.x;
                precision = this.MaxPrecision;
              } else {
                return descriptor;
              }
            }
            // Reached with precision already set when the default was capped above, so the check
            // can only fail for caller input that gave a size without a precision.
            CheckPrecision(precision, dataType);
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            // Explicit precisions are capped the same way. For example, 53 with MaxPrecision 28
            // becomes 28 before the cache comparison.
            if ((this.MaxPrecision != -1) && (precision > this.MaxPrecision)) {
              
              precision = this.MaxPrecision;
            }
            if (this.floatDescriptor == null) {
              
              this.floatDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.floatDescriptor.x == columnSize) && (this.floatDescriptor.r == precision)) {
              return this.floatDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          // Same capping flow as the case above, with doubleDescriptor and fill-in size 8.
          case 8:
            if ((columnSize == -1) && (precision == -1)) {
              
              ColumnDescriptor descriptor = TypeDescriptorBase.DefaultInstance.doubleDescriptor;
              if ((this.MaxPrecision != -1) && (descriptor.r > this.MaxPrecision)) {
                
                columnSize = descriptor.x;
                precision = this.MaxPrecision;
              } else {
                return descriptor;
              }
            }
            CheckPrecision(precision, dataType);
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            if ((this.MaxPrecision != -1) && (precision > this.MaxPrecision)) {
              
              precision = this.MaxPrecision;
            }
            if (this.doubleDescriptor == null) {
              
              this.doubleDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.doubleDescriptor.x == columnSize) && (this.doubleDescriptor.r == precision)) {
              return this.doubleDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          // This type needs precision and scale together. The nested block only runs when all
          // three values are -1: it applies the configured defaults, and if none applied it
          // returns the shared descriptor.
          case 7:
            if ((columnSize == -1) && ((precision == -1) && (scale == -1))) {
              {
              ColumnDescriptor descriptor = TypeDescriptorBase.DefaultInstance.decimalDescriptor;
              // A configured default precision replaces -1 only when it differs from the shared
              // descriptor's r. The same rule applies to the scale below.
              if ((this.DefaultDecimalPrecision > -1) && (descriptor.r != this.DefaultDecimalPrecision)) {
                
                precision = this.DefaultDecimalPrecision;
              }
              if ((this.DefaultDecimalScale > -1) && (descriptor.m != this.DefaultDecimalScale)) {
                
                scale = this.DefaultDecimalScale;
              }
              // This comes after the default-precision step, so when the shared r exceeds
              // MaxPrecision the cap wins over DefaultDecimalPrecision.
              if ((this.MaxPrecision != -1) && (descriptor.r > this.MaxPrecision)) {
                
                precision = this.MaxPrecision;
              }
              // Still all -1 means no option changed anything, so the stock descriptor is used as
              // is.
              if ((columnSize == -1) && ((precision == -1) && (scale == -1))) {
                
                return descriptor;
              }} if (columnSize == -1) {
                
                // columnSize is always -1 inside this block, so it becomes GetFixedSize(7), which
                // is 17. Any precision or scale no option supplied falls back to the subclass
                // defaults.
                columnSize = this.GetFixedSize(7);
              }
              if (precision == -1) {
                
                precision = this.GetDefaultSize(7);
              }
              if (scale == -1) {
                
                scale = this.GetDefaultScale(7);
              }}
            // Partial input such as precision 10 with scale -1 never enters the block above, so it
            // throws here. The precision is checked first.
            CheckPrecisionAndScale(precision, scale, dataType);
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            // Precision above the cap is trimmed and the scale shrinks by the same excess, but
            // never below MinimumDecimalScale. For example, MaxPrecision 28, minimum 6, and input
            // 38,10 give excess 10 and scale 0, which is raised to 6. Input 30,4 keeps scale 4
            // because 4 is not above 6.
            if ((this.MaxPrecision != -1) && (precision > this.MaxPrecision)) {
              
              int excess = (precision - this.MaxPrecision);
              precision = this.MaxPrecision;
              if (scale > this.MinimumDecimalScale) {
                  
                  scale = (scale - excess);
                  scale = (scale < this.MinimumDecimalScale ? this.MinimumDecimalScale : scale);
              }
            }
            // For type 7 GetMaximumSize returns MaxPrecision, so the scale can never exceed the
            // cap. For example, scale 30 with a cap of 28 becomes 28.
            if ((this.GetMaximumSize(dataType) != -1) && (scale > this.GetMaximumSize(dataType))) {
              scale = this.GetMaximumSize(dataType);
            }
            if (this.decimalDescriptor == null) {
              this.decimalDescriptor = new ColumnDescriptor(dataType, columnSize, precision, scale);
            }
            // All three values must match for the cached object to be reused.
            if ((this.decimalDescriptor.x == columnSize) && ((this.decimalDescriptor.r == precision) && (this.decimalDescriptor.m == scale))) {
              return this.decimalDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, scale);
          // Here the size is the required value: a precision without a size throws, while a size
          // without a precision takes GetDefaultSize(3).
          case 3:
            if ((columnSize == -1) && (precision == -1)) {
              return TypeDescriptorBase.DefaultInstance.booleanDescriptor;
            }
            CheckColumnSize(columnSize, dataType);
            if (precision == -1) {
              precision = this.GetDefaultSize(dataType);
            }
            if (this.booleanDescriptor == null) {
              this.booleanDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.booleanDescriptor.x == columnSize) && (this.booleanDescriptor.r == precision)) {
              return this.booleanDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          // Only the scale is required. A missing size becomes GetFixedSize(17), which is 5, and
          // the third descriptor argument is always 0.
          case 17:
            if ((columnSize == -1) && (scale == -1)) {
              return TypeDescriptorBase.DefaultInstance.timeDescriptor;
            }
            CheckScale(scale, dataType);
            if (columnSize == -1) {
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.timeDescriptor == null) {
              this.timeDescriptor = new ColumnDescriptor(dataType, columnSize, 0, scale);
            }
            if ((this.timeDescriptor.x == columnSize) && (this.timeDescriptor.m == scale)) {
              return this.timeDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, scale);
          // The size is required and the scale is optional, the reverse of the time case above.
          case 5:
            if ((columnSize == -1) && (scale == -1)) {
              return TypeDescriptorBase.DefaultInstance.dateDescriptor;
            }
            CheckColumnSize(columnSize, dataType);
            if (scale == -1) {
              scale = this.GetDefaultScale(dataType);
            }
            if (this.dateDescriptor == null) {
              this.dateDescriptor = new ColumnDescriptor(dataType, columnSize, 0, scale);
            }
            if ((this.dateDescriptor.x == columnSize) && (this.dateDescriptor.m == scale)) {
              return this.dateDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, scale);
          // When nothing is given and DefaultTimestampScale is configured, the request continues
          // with the shared descriptor's x and that scale. It then goes through the cache like an
          // explicit request.
          case 6:
            if ((columnSize == -1) && (scale == -1)) {
              
              ColumnDescriptor descriptor = TypeDescriptorBase.DefaultInstance.timestampDescriptor;
              // A value of 0 counts as configured here because the test is > -1. Only -1 falls
              // back to returning the shared descriptor.
              if (this.DefaultTimestampScale > -1) {
                  
                  columnSize = descriptor.x;
                  scale = this.DefaultTimestampScale;
              } else {
                return TypeDescriptorBase.DefaultInstance.timestampDescriptor;
              }
            }
            CheckScale(scale, dataType);
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.timestampDescriptor == null) {
              
              this.timestampDescriptor = new ColumnDescriptor(dataType, columnSize, 0, scale);
            }
            if ((this.timestampDescriptor.x == columnSize) && (this.timestampDescriptor.m == scale)) {
              return this.timestampDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, scale);
          // The string sizing rules are, in order: with no size, use DefaultColumnSize if
          // configured, otherwise the key or non-key default. With a size, clamp it to
          // MaximumColumnSize and, for keys, to the key size limit.
          case 16:
            // The key size limit is MaxKeyColumnSize when set, otherwise 255.
            int stringKeySize = this.GetStringDefaultSize();
            if (columnSize == -1) {
              // With a configured default size, each result here is either a new descriptor or the
              // shared key descriptor; this branch never stores anything in the cache.
              if (this.DefaultColumnSize != -1) {
                
                columnSize = this.DefaultColumnSize;
                if ((this.MaximumColumnSize != -1) && (columnSize > this.MaximumColumnSize)) {
                  
                  columnSize = this.MaximumColumnSize;
                }
                // For example, default 4000, no maximum, isKey and no key limit: 4000 exceeds 255,
                // so the shared key descriptor is returned if its x is 255, else a new 255
                // descriptor. A default of 100 stays 100.
                if (isKey) {
                  
                  if (columnSize > stringKeySize) {
                    if (TypeDescriptorBase.DefaultInstance.keyStringDescriptor.x == stringKeySize) {
                      return TypeDescriptorBase.DefaultInstance.keyStringDescriptor;
                    }return new ColumnDescriptor(dataType, stringKeySize, 0, 0);
                  }return new ColumnDescriptor(dataType, columnSize, 0, 0);
                }return new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              // With no default size, a key uses MaxKeyColumnSize, or the shared key descriptor's
              // x when that is -1, still clamped by MaximumColumnSize.
              if (isKey) {
                
                columnSize = ((this.MaxKeyColumnSize == -1) ? TypeDescriptorBase.DefaultInstance.keyStringDescriptor.x : this.MaxKeyColumnSize);
                if ((this.MaximumColumnSize != -1) && (columnSize > this.MaximumColumnSize)) {
                  
                  columnSize = this.MaximumColumnSize;
                }
                if (columnSize == TypeDescriptorBase.DefaultInstance.keyStringDescriptor.x) {
                  {
                    return TypeDescriptorBase.DefaultInstance.keyStringDescriptor;
                  }
                }
                return new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              // The shared non-key string descriptor is returned unless its x exceeds the
              // configured maximum. In that case a descriptor at the maximum is built.
              if ((this.MaximumColumnSize != -1) && (TypeDescriptorBase.DefaultInstance.stringDescriptor.x > this.MaximumColumnSize)) {
                return new ColumnDescriptor(dataType, this.MaximumColumnSize, 0, 0);
              }
              return TypeDescriptorBase.DefaultInstance.stringDescriptor;
            }
            CheckColumnSize(columnSize, dataType);
            // Explicit sizes are clamped to the maximum first and then, for keys, to the key
            // limit. For example, 1000 with a maximum of 800 and key limit 255 ends at 255.
            if ((this.MaximumColumnSize != -1) && (this.MaximumColumnSize < columnSize)) {
              
              columnSize = this.MaximumColumnSize;
            }
            // Key and non-key strings keep separate caches, so the same size can resolve to
            // different objects depending on isKey.
            if (isKey) {
              
              if (columnSize > stringKeySize) {
                
                columnSize = stringKeySize;
              }
              if (this.keyStringDescriptor == null) {
                
                this.keyStringDescriptor = new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              if (this.keyStringDescriptor.x == columnSize) {
                return this.keyStringDescriptor;
              }return new ColumnDescriptor(dataType, columnSize, 0, 0);
            }
            // Non-key explicit sizes are only clamped by MaximumColumnSize. For example, 3000 with
            // no maximum stays 3000.
            if (this.stringDescriptor == null) {
              
              this.stringDescriptor = new ColumnDescriptor(dataType, columnSize, 0, 0);
            }
            if (this.stringDescriptor.x == columnSize) {
              return this.stringDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, 0);
          // Mirrors the string case with the text descriptors and caches. In the key path with no
          // default size, the size still starts from keyStringDescriptor's x when MaxKeyColumnSize
          // is -1.
          case 23:
            int textKeySize = this.GetStringDefaultSize();
            if (columnSize == -1) {
              if (this.DefaultColumnSize != -1) {
                
                columnSize = this.DefaultColumnSize;
                if ((this.MaximumColumnSize != -1) && (columnSize > this.MaximumColumnSize)) {
                  
                  columnSize = this.MaximumColumnSize;
                }
                if (isKey) {
                  
                  if (columnSize > textKeySize) {
                    if (TypeDescriptorBase.DefaultInstance.keyTextDescriptor.x == textKeySize) {
                      return TypeDescriptorBase.DefaultInstance.keyTextDescriptor;
                    }return new ColumnDescriptor(dataType, textKeySize, 0, 0);
                  }return new ColumnDescriptor(dataType, columnSize, 0, 0);
                }return new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              if (isKey) {
                
                columnSize = ((this.MaxKeyColumnSize == -1) ? TypeDescriptorBase.DefaultInstance.keyStringDescriptor.x : this.MaxKeyColumnSize);
                if ((this.MaximumColumnSize != -1) && (columnSize > this.MaximumColumnSize)) {
                  
                  columnSize = this.MaximumColumnSize;
                }
                if (columnSize == TypeDescriptorBase.DefaultInstance.keyTextDescriptor.x) {
                  {
                    return TypeDescriptorBase.DefaultInstance.keyTextDescriptor;
                  }
                }
                return new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              if ((this.MaximumColumnSize != -1) && (TypeDescriptorBase.DefaultInstance.textDescriptor.x > this.MaximumColumnSize)) {
                return new ColumnDescriptor(dataType, this.MaximumColumnSize, 0, 0);
              }
              return TypeDescriptorBase.DefaultInstance.textDescriptor;
            }
            CheckColumnSize(columnSize, dataType);
            if ((this.MaximumColumnSize != -1) && (this.MaximumColumnSize < columnSize)) {
              
              columnSize = this.MaximumColumnSize;
            }
            if (isKey) {
              
              if (columnSize > textKeySize) {
                
                columnSize = textKeySize;
              }
              if (this.keyTextDescriptor == null) {
                
                this.keyTextDescriptor = new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              if (this.keyTextDescriptor.x == columnSize) {
                return this.keyTextDescriptor;
              }return new ColumnDescriptor(dataType, columnSize, 0, 0);
            }
            if (this.textDescriptor == null) {
              this.textDescriptor = new ColumnDescriptor(dataType, columnSize, 0, 0);
            }
            if (this.textDescriptor.x == columnSize) {
                return this.textDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, 0);
          // Binary has no precision or scale. Only the size is required, and with no size the
          // shared descriptor is returned.
          case 1:
            if (columnSize == -1) {
                return TypeDescriptorBase.DefaultInstance.binaryDescriptor;
            }
            CheckColumnSize(columnSize, dataType);
            if (this.binaryDescriptor == null) {
              this.binaryDescriptor = new ColumnDescriptor(dataType, columnSize, 0, 0);
            }
            if (this.binaryDescriptor.x == columnSize) { 
                return this.binaryDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, 0);
          // With the UUID substitution enabled, every type-9 request becomes a new type-16
          // descriptor of size 32, whatever values were passed.
          case 9:
            if (this.ignoreUuidType) {
              return new ColumnDescriptor(16, 32, 0, 0);
            }
            // Otherwise each missing value is filled from the defaults, and a new descriptor is
            // built every time without caching.
            if (columnSize == -1) {
              columnSize = this.GetFixedSize(dataType);
            }
            if (precision == -1) {
              precision = this.GetDefaultSize(dataType);
            }
            if (scale == -1) {
              scale = this.GetDefaultScale(dataType);
            }
            return new ColumnDescriptor(dataType, columnSize, precision, scale);
          // Unlisted type codes are never rejected. Missing values get GetFixedSize's fallback of
          // 2000 and the subclass defaults, and nothing is cached.
          default:
            if (columnSize == -1) {
              columnSize = this.GetFixedSize(dataType);
            }
            if (precision == -1) {
              precision = this.GetDefaultSize(dataType);
            }
            if (scale == -1) {
              scale = this.GetDefaultScale(dataType);
            }
            return new ColumnDescriptor(dataType, columnSize, precision, scale);
        }
      }
      /// <summary>
      /// Lenient twin of CreateDescriptor followed by ResolveDescriptor. It converts with ToInt
      /// itself and calls none of the Check methods, so any missing precision, scale or size is
      /// filled from the defaults instead of throwing. Caching and clamping follow the same rules
      /// as the strict path.
      /// </summary>
      public ColumnDescriptor ResolveDescriptorFromObjects(int dataType, object columnSizeValue, object precisionValue, object scaleValue, bool isKey) {
        int columnSize = ToInt(columnSizeValue);
        int precision = ToInt(precisionValue);
        int scale = ToInt(scaleValue);
        switch (dataType) {
          case 2:
            if ((columnSize == -1) && (precision == -1)) {
              return TypeDescriptorBase.DefaultInstance.tinyIntDescriptor;
            }
            // Where the strict path would throw, for example size 1 with precision -1, this fills
            // in GetDefaultSize(2) instead.
            if (precision == -1) {
              precision = this.GetDefaultSize(dataType);
            }
            if (columnSize == -1) {
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.tinyIntDescriptor == null) {
              this.tinyIntDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.tinyIntDescriptor.x == columnSize) && (this.tinyIntDescriptor.r == precision)) {
              return this.tinyIntDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          case 10:
            if ((columnSize == -1) && (precision == -1)) {
              return TypeDescriptorBase.DefaultInstance.smallIntDescriptor;
            }
            if (precision == -1) {
              precision = this.GetDefaultSize(dataType);
            }
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.smallIntDescriptor == null) {
              
              this.smallIntDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.smallIntDescriptor.x == columnSize) && (this.smallIntDescriptor.r == precision)) {
              return this.smallIntDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          case 11:
            if ((columnSize == -1) && (precision == -1)) {
              return TypeDescriptorBase.DefaultInstance.intDescriptor;
            }
            if (precision == -1) {
              precision = this.GetDefaultSize(dataType);
            }
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.intDescriptor == null) {
              
              this.intDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.intDescriptor.x == columnSize) && (this.intDescriptor.r == precision)) {
              return this.intDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          case 12:
            if ((columnSize == -1) && (precision == -1)) {
              return TypeDescriptorBase.DefaultInstance.bigIntDescriptor;
            }
            if (precision == -1) {
              precision = this.GetDefaultSize(dataType);
            }
            if (columnSize == -1) {
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.bigIntDescriptor == null) {
              this.bigIntDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.bigIntDescriptor.x == columnSize) && (this.bigIntDescriptor.r == precision)) {
              return this.bigIntDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          // Same capping as the strict float case. An explicit size with no precision takes
          // GetDefaultSize(15) before the MaxPrecision cap is applied.
          case 15:
            if ((columnSize == -1) && (precision == -1)) {
              
              ColumnDescriptor descriptor = TypeDescriptorBase.DefaultInstance.floatDescriptor;
              if ((this.MaxPrecision != -1) && (descriptor.r > this.MaxPrecision)) {
                
                columnSize = descriptor.x;
                precision = this.MaxPrecision;
              } else {
                return descriptor;
              }
            }
            if (precision == -1) {
              precision = this.GetDefaultSize(dataType);
            }
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            if ((this.MaxPrecision != -1) && (precision > this.MaxPrecision)) {
              
              precision = this.MaxPrecision;
            }
            if (this.floatDescriptor == null) {
              
              this.floatDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.floatDescriptor.x == columnSize) && (this.floatDescriptor.r == precision)) {
              return this.floatDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          case 8:
            if ((columnSize == -1) && (precision == -1)) {
              
              ColumnDescriptor descriptor = TypeDescriptorBase.DefaultInstance.doubleDescriptor;
              if ((this.MaxPrecision != -1) && (descriptor.r > this.MaxPrecision)) {
                
                columnSize = descriptor.x;
                precision = this.MaxPrecision;
              } else {
                return descriptor;
              }
            }
            if (precision == -1) {
              
              precision = this.GetDefaultSize(dataType);
            }
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            if ((this.MaxPrecision != -1) && (precision > this.MaxPrecision)) {
              
              precision = this.MaxPrecision;
            }
            if (this.doubleDescriptor == null) {
              {
              this.doubleDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);}
            }
            if ((this.doubleDescriptor.x == columnSize) && (this.doubleDescriptor.r == precision)) {
              return this.doubleDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          // The all-unspecified handling matches the strict path, but partial input is completed
          // field by field here. For example, precision 10 with scale -1 gets GetDefaultScale(7)
          // rather than an exception.
          case 7:
            if ((columnSize == -1) && ((precision == -1) && (scale == -1))) {
              {
              ColumnDescriptor descriptor = TypeDescriptorBase.DefaultInstance.decimalDescriptor;
              if ((this.DefaultDecimalPrecision > -1) && (descriptor.r != this.DefaultDecimalPrecision)) {
                
                precision = this.DefaultDecimalPrecision;
              }
              if ((this.DefaultDecimalScale > -1) && (descriptor.m != this.DefaultDecimalScale)) {
                
                scale = this.DefaultDecimalScale;
              }
              if ((this.MaxPrecision != -1) && (descriptor.r > this.MaxPrecision)) {
                
                precision = this.MaxPrecision;
              }
              if ((columnSize == -1) && ((precision == -1) && (scale == -1))) {
                
                return descriptor;
              }}
            }
            // Filling happens before trimming, so a default precision above MaxPrecision is also
            // trimmed and shifts the scale by the same excess.
            if (precision == -1) {
              
              precision = this.GetDefaultSize(dataType);
            }
            if (scale == -1) {
              
              scale = this.GetDefaultScale(dataType);
            }
            if (columnSize == -1) {
              
              columnSize = this.GetFixedSize(dataType);
            }
            // Same trim rule as the strict path: precision 38 and scale 10 with cap 28 and minimum
            // 6 become 28 and 6.
            if ((this.MaxPrecision != -1) && (precision > this.MaxPrecision)) {
              
              int excess = precision - this.MaxPrecision;
              precision = this.MaxPrecision;
              if (scale > this.MinimumDecimalScale) {
                  
                  scale = (scale - excess);
                  scale = (scale < this.MinimumDecimalScale ? this.MinimumDecimalScale : scale);
              }
            }
            if ((this.GetMaximumSize(7) != -1) && (scale > this.GetMaximumSize(7))) {
                {
                scale = this.GetMaximumSize(7);}
            }
            if (this.decimalDescriptor == null) {
               this.decimalDescriptor = new ColumnDescriptor(dataType, columnSize, precision, scale);
            }
            if ((this.decimalDescriptor.x == columnSize) && ((this.decimalDescriptor.r == precision) && (this.decimalDescriptor.m == scale))) {
              return this.decimalDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, scale);
          // A precision without a size gets GetFixedSize(3), which is 1, where the strict path
          // throws.
          case 3:
            if ((columnSize == -1) && (precision == -1)) {
              return TypeDescriptorBase.DefaultInstance.booleanDescriptor;
            }
            if (columnSize == -1) {
              columnSize = this.GetFixedSize(dataType);
            }
            if (precision == -1) {
              precision = this.GetDefaultSize(dataType);
            }
            if (this.booleanDescriptor == null) {
              this.booleanDescriptor = new ColumnDescriptor(dataType, columnSize, precision, 0);
            }
            if ((this.booleanDescriptor.x == columnSize) && (this.booleanDescriptor.r == precision)) {
              return this.booleanDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, precision, 0);
          // A size without a scale takes GetDefaultScale(17) instead of failing.
          case 17:
            if ((columnSize == -1) && (scale == -1)) {
              return TypeDescriptorBase.DefaultInstance.timeDescriptor;
            }
            if (scale == -1) {
              scale = this.GetDefaultScale(dataType);
            }
            if (columnSize == -1) {
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.timeDescriptor == null) {
              this.timeDescriptor = new ColumnDescriptor(dataType, columnSize, 0, scale);
            }
            if ((this.timeDescriptor.x == columnSize) && (this.timeDescriptor.m == scale)) {
              return this.timeDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, scale);
          // A scale without a size takes GetFixedSize(5), which is 3.
          case 5:
            if ((columnSize == -1) && (scale == -1)) {
              return TypeDescriptorBase.DefaultInstance.dateDescriptor;
            }
            if (columnSize == -1) {
              columnSize = this.GetFixedSize(dataType);
            }
            if (scale == -1) {
              scale = this.GetDefaultScale(dataType);
            }
            if (this.dateDescriptor == null) {
              this.dateDescriptor = new ColumnDescriptor(dataType, columnSize, 0, scale);
            }
            if ((this.dateDescriptor.x == columnSize) && (this.dateDescriptor.m == scale)) {
              return this.dateDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, scale);
          // Same configured-scale behaviour as the strict timestamp case, with missing values
          // filled instead of checked.
          case 6:
            if ((columnSize == -1) && (scale == -1)) {
              
              ColumnDescriptor descriptor = TypeDescriptorBase.DefaultInstance.timestampDescriptor;
              if (this.DefaultTimestampScale > -1) {
                  
                  columnSize = descriptor.x;
                  scale = this.DefaultTimestampScale;
              } else {
                return TypeDescriptorBase.DefaultInstance.timestampDescriptor;
              }
            }
            if (scale == -1) {
              scale = this.GetDefaultScale(dataType);
            }
            if (columnSize == -1) {
              columnSize = this.GetFixedSize(dataType);
            }
            if (this.timestampDescriptor == null) {
              
              this.timestampDescriptor = new ColumnDescriptor(dataType, columnSize, 0, scale);
            }
            if ((this.timestampDescriptor.x == columnSize) && (this.timestampDescriptor.m == scale)) {
              return this.timestampDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, scale);
          // Identical to the strict string case except that no size check is made. The explicit
          // branch is only reached with a size other than -1.
          case 16:
            int stringKeySize = this.GetStringDefaultSize();
            if (columnSize == -1) {
              if (this.DefaultColumnSize != -1) {
                
                columnSize = this.DefaultColumnSize;
                if ((this.MaximumColumnSize != -1) && (columnSize > this.MaximumColumnSize)) {
                  
                  columnSize = this.MaximumColumnSize;
                }
                if (isKey) {
                  
                  if (columnSize > stringKeySize) {
                    if (TypeDescriptorBase.DefaultInstance.keyStringDescriptor.x == stringKeySize)  {
                      return TypeDescriptorBase.DefaultInstance.keyStringDescriptor;
                    }return new ColumnDescriptor(dataType, stringKeySize, 0, 0);
                  }return new ColumnDescriptor(dataType, columnSize, 0, 0);
                }return new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              if (isKey) {
                
                columnSize = ((this.MaxKeyColumnSize == -1) ? TypeDescriptorBase.DefaultInstance.keyStringDescriptor.x : this.MaxKeyColumnSize);
                if ((this.MaximumColumnSize != -1) && (columnSize > this.MaximumColumnSize)) {
                  
                  columnSize = this.MaximumColumnSize;
                }
                if (columnSize == TypeDescriptorBase.DefaultInstance.keyStringDescriptor.x) {
                  return TypeDescriptorBase.DefaultInstance.keyStringDescriptor;
                }return new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              if ((this.MaximumColumnSize != -1) && (TypeDescriptorBase.DefaultInstance.stringDescriptor.x > this.MaximumColumnSize)) {
                return new ColumnDescriptor(dataType, this.MaximumColumnSize, 0, 0);
              }return TypeDescriptorBase.DefaultInstance.stringDescriptor;
            }
            if ((this.MaximumColumnSize != -1) && (this.MaximumColumnSize < columnSize)) {
              columnSize = this.MaximumColumnSize;
            }
            if (isKey) {
              
              if (columnSize > stringKeySize) {
                
                columnSize = stringKeySize;
              }
              if (this.keyStringDescriptor == null) {
                
                this.keyStringDescriptor = new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              if (this.keyStringDescriptor.x == columnSize) {
                return this.keyStringDescriptor;
              }return new ColumnDescriptor(dataType, columnSize, 0, 0);
            }
            if (this.stringDescriptor == null) {
              
              this.stringDescriptor = new ColumnDescriptor(dataType, columnSize, 0, 0);
            }
            if (this.stringDescriptor.x == columnSize) {
              return this.stringDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, 0);
          // Identical to the strict text case without the size check.
          case 23:
            int textKeySize = this.GetStringDefaultSize();
            if (columnSize == -1) {
              if (this.DefaultColumnSize != -1) {
                
                columnSize = this.DefaultColumnSize;
                if ((this.MaximumColumnSize != -1) && (columnSize > this.MaximumColumnSize)) {
                  
                  columnSize = this.MaximumColumnSize;
                }
                if (isKey) {
                  
                  if (columnSize > textKeySize) {
                    if (TypeDescriptorBase.DefaultInstance.keyTextDescriptor.x == textKeySize) {
                      return TypeDescriptorBase.DefaultInstance.keyTextDescriptor;
                    }return new ColumnDescriptor(dataType, textKeySize, 0, 0);
                  }return new ColumnDescriptor(dataType, columnSize, 0, 0);
                }return new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              if (isKey) {
                
                columnSize = ((this.MaxKeyColumnSize == -1) ? TypeDescriptorBase.DefaultInstance.keyStringDescriptor.x : this.MaxKeyColumnSize);
                if ((this.MaximumColumnSize != -1) && (columnSize > this.MaximumColumnSize)) {
                  
                  columnSize = this.MaximumColumnSize;
                }
                if (columnSize == TypeDescriptorBase.DefaultInstance.keyTextDescriptor.x) {
                  return TypeDescriptorBase.DefaultInstance.keyTextDescriptor;
                }return new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              if ((this.MaximumColumnSize != -1) && (TypeDescriptorBase.DefaultInstance.textDescriptor.x > this.MaximumColumnSize)) {
                return new ColumnDescriptor(dataType, this.MaximumColumnSize, 0, 0);
              }return TypeDescriptorBase.DefaultInstance.textDescriptor;
            }
            if ((this.MaximumColumnSize != -1) && (this.MaximumColumnSize < columnSize)) {
              columnSize = this.MaximumColumnSize;
            }
            if (isKey) {
              
              if (columnSize > textKeySize) {
                
                columnSize = textKeySize;
              }
              if (this.keyTextDescriptor == null) {
                
                this.keyTextDescriptor = new ColumnDescriptor(dataType, columnSize, 0, 0);
              }
              if (this.keyTextDescriptor.x == columnSize) {
                return this.keyTextDescriptor;
              }return new ColumnDescriptor(dataType, columnSize, 0, 0);
            }
            if (this.textDescriptor == null) {
              
              this.textDescriptor = new ColumnDescriptor(dataType, columnSize, 0, 0);
            }
            if (this.textDescriptor.x == columnSize) {
              return this.textDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, 0);
          // Same as the strict binary case. The size check is left out, since the -1 case has
          // already returned.
          case 1:
            if (columnSize == -1) {
              return TypeDescriptorBase.DefaultInstance.binaryDescriptor;
            }
            if (this.binaryDescriptor == null) {
              
              this.binaryDescriptor = new ColumnDescriptor(dataType, columnSize, 0, 0);
            }
            if (this.binaryDescriptor.x == columnSize) {
              return this.binaryDescriptor;
            }return new ColumnDescriptor(dataType, columnSize, 0, 0);
          // With the substitution off, UUID types take the general default handling below.
          case 9:
            if (this.ignoreUuidType) {
              return new ColumnDescriptor(16, 32, 0, 0);
            }
            goto default;
          // Fills missing values from the defaults and always returns a new, uncached descriptor.
          default:
            if (columnSize == -1) {
              columnSize = this.GetFixedSize(dataType);
            }
            if (precision == -1) {
              precision = this.GetDefaultSize(dataType);
            }
            if (scale == -1) {
              scale = this.GetDefaultScale(dataType);
            }
            return new ColumnDescriptor(dataType, columnSize, precision, scale);
        }
      }
      /// <summary>
      /// The scale ceiling used by the decimal cases: MaxPrecision for type 7 (where -1 means no
      /// ceiling), the subclass default size for every other type.
      /// </summary>
      public int GetMaximumSize(int dataType) {
        if (dataType == 7) {
            return this.MaxPrecision;
        }
        return this.GetDefaultSize(dataType);
      }
      /// <summary>
      /// Fallback storage size for a type when the caller gave none. The resolve methods call it
      /// only after the all-unspecified case has been handled.
      /// </summary>
      protected internal int GetFixedSize(int dataType) {
        switch (dataType) {
          case 2:
              return 1;
          case 10:
              return 2;
          case 11:
              return 4;
          case 12:
              return 8;
          case 15:
              return 4;
          case 8:
              return 8;
          // Types 7 and 21 share a size of 17.
          case 7:
          case 21:
              return 17;
          case 3:
              return 1;
          case 5:
              return 3;
          case 17:
              return 5;
          case 6:
              return 8;
          // String and text types get 2000, and so does every unlisted type through the default
          // branch.
          case 16:
          case 23:
              return 2000;
          default:
              return 2000;
        }
      }
      /// <summary>
      /// Size limit for key strings: MaxKeyColumnSize when configured, 255 otherwise. An instance
      /// with a null connection keeps MaxKeyColumnSize at 0, so it gets 0 here.
      /// </summary>
      protected internal int GetStringDefaultSize() {
        if (this.MaxKeyColumnSize != -1) {
            return this.MaxKeyColumnSize;
        }return 255;
      }
      /// <summary>
      /// Normalises a provider value to int, with null meaning -1 (unspecified). Boxed int, short
      /// and byte are accepted directly and strings go through Aq. Any other boxed type, such as
      /// long or decimal, throws.
      /// </summary>
      private static int ToInt(object value) {
        if (value == null) {
            return -1;
        }
        if (value is int) {
            return (int) value;
        }
        // A string is converted by Aq with -1 as the fallback, and any exception it raises is
        // wrapped with the conversion message and rethrown as the inner exception.
        if (value is string) {
            
            try {
              
              return  StringUtil.Aq(((string) value), -1);} catch (System.Exception ex) {
                throw  ErrorFactory2.g("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", ex);}
        }
        // Boxed short and byte are unboxed to their own type and widened to int, so they never
        // overflow.
        if (value is short) {
          return (short) value;
        } else if (value is byte) {
          return (byte) value;
        }
        // Reached for every other non-null type; the same message is thrown without an inner
        // exception.
        throw  ErrorFactory2.g("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.");
      }
      /// <summary>
      /// Throws when the size is -1, putting MetaHelper.T's result for the type code into the
      /// message. Any other value, including 0 or negatives, passes.
      /// </summary>
      private static void CheckColumnSize(int columnSize, int dataType) {
        if (columnSize == -1) {
          string source = "";
          string message = "The provider doesn't specify the columnsize value for type '{0}'";
          
          object[] args = new object[1];
          args[0] = MetaHelper.T(dataType);
          
          throw  ErrorFactory2.g(source, message, args);
        }
      }
      /// <summary>
      /// Same pattern as CheckColumnSize, applied to precision.
      /// </summary>
      private static void CheckPrecision(int precision, int dataType)
      {
        if (precision == -1)
        {
          string source = "";
          string message = "The provider doesn't specify the precision value for type '{0}'";
          
          object[] args = new object[1];
          args[0] = MetaHelper.T(dataType);
          
          throw  ErrorFactory2.g(source, message, args);
        }
      }
      /// <summary>
      /// Same pattern, applied to scale.
      /// </summary>
      private static void CheckScale(int scale, int dataType)
      {
        if (scale == -1)
        {
          string source = "";
          string message = "The provider doesn't specify the scale value for type '{0}'";
          
          object[] args = new object[1];
          args[0] = MetaHelper.T(dataType);
          
          throw  ErrorFactory2.g(source, message, args);
        }
      }
      /// <summary>
      /// Checks precision before scale, so when both are -1 only the precision message is raised.
      /// </summary>
      private static void CheckPrecisionAndScale(int precision, int scale, int dataType) {
        object[] args;
        if (precision == -1) {
          string source = "";
          string message = "The provider doesn't specify the precision value for type '{0}'";
          args = new object[1];
          args[0] = MetaHelper.T(dataType);
          throw  ErrorFactory2.g(source, message, args);
        }
        if (scale == -1) {
          string scaleSource = "";
          string scaleMessage = "The provider doesn't specify the scale value for type '{0}'";
          
          args = new object[1];
          args[0] = MetaHelper.T(dataType);
          throw  ErrorFactory2.g(scaleSource, scaleMessage, args);
        }
      }
      /// <summary>
      /// Reads an option as a string and converts it with Aq, using -1 as the fallback. Any
      /// exception from the read or the conversion also yields -1, so a bad option value never
      /// stops construction.
      /// </summary>
      private int ReadIntOption(DataConnection connection, string name) {
        
        string text = connection.GetOptionString(name);
        try {
          return StringUtil.Aq(text, -1);} catch (System.Exception) {
            return -1;}
      }
      /// <summary>
      /// Same as the two-argument form but passes defaultValue to Aq; an exception still yields -1,
      /// not defaultValue.
      /// </summary>
      private int ReadIntOption(DataConnection connection, string name, int defaultValue) {
        
        string text = connection.GetOptionString(name);
        try {
          return StringUtil.Aq(text, defaultValue);} catch (System.Exception) {
            return -1;}
      }
    }
}
