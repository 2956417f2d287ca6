namespace SqlCommandTranslation
{
  using System;
  using System.Collections.ObjectModel;
  using System.Data.Entity.Core;
  using System.Data.Entity.Core.Common;
  using System.Data.Entity.Core.Metadata.Edm;
  using System.IO;
  using System.Reflection;
  using System.Xml;

  /// <summary>
  /// Store type metadata for the provider, read from XML resources embedded in this assembly.
  /// </summary>
  sealed class MongoDBProviderManifest : DbXmlEnabledProviderManifest
  {
    private ReadOnlyCollection<PrimitiveType> storeTypes = null;

    /// <summary>
    /// The token is ignored; every instance loads the same embedded manifest.
    /// </summary>
    internal MongoDBProviderManifest(string manifestToken)
      : base(LoadProviderManifest())
    {
    }

    internal static XmlReader LoadProviderManifest()
    {
      return OpenManifestResource("ProviderManifest.xml");
    }

    // <summary>
    // Returns schema information requested.
    // </summary>
    // <param name="informationType">The type of information being requested; either StoreSchemaDefinition, StoreSchemaMapping, or Namespaces.</param>
    // <returns>An XmlReader that represents information of the type being requested.</returns>
    protected override XmlReader GetDbInformation(string informationType)
    {
      XmlReader resultReader;
      // Only the two standard schema kinds are answered; anything else, including the namespaces
      // request, throws.
      if (informationType == DbProviderManifest.StoreSchemaDefinition)
      {
        resultReader = GetSsdl();
      }
      else if (informationType == DbProviderManifest.StoreSchemaMapping)
      {
        resultReader = GetMsl();
      }
      else
      {
        // Other non-standard return types can be added as else-if blocks.
        throw new ProviderIncompatibleException(MessageFormatter.Format("The provider does not support the information type {0}.", new object[] { informationType }));
      }

      return resultReader;
    }

    // <summary>
    // Returns a collection of PrimitiveTypes supported in the data store.
    // </summary>
    // <returns>A collection of PrimitiveTypes supported in the data store.</returns>
    public override ReadOnlyCollection<PrimitiveType> GetStoreTypes()
    {
      // Cached after the first call so the base collection is built once per manifest.
      if (this.storeTypes == null)
      {
        this.storeTypes = base.GetStoreTypes();
      }
      return this.storeTypes;
    }

    // <summary>
    // Maps a store type to an Edm type, using IN type parameters to help
    // determine the appropriate Edm type mapping.
    // </summary>
    // <param name="storeType">The type to be mapped from the data store.</param>
    // <returns>The mapped EDM type.</returns>
    public override TypeUsage GetEdmType(TypeUsage storeType)
    {
      // Lowercased so lookups and the switch below match regardless of the casing used in the
      // store schema.
      string fixedInput = storeType.EdmType.Name.ToLowerInvariant();
      PrimitiveType primitiveType;

      // Checked first so an unknown name gets a clear provider message instead of a key lookup
      // failure.
      if (!base.StoreTypeNameToEdmPrimitiveType.ContainsKey(fixedInput))
      {
        throw new ArgumentException(MessageFormatter.Format("The underlying provider does not support the type {0}.", new object[] { fixedInput }));
      }
      primitiveType = base.StoreTypeNameToEdmPrimitiveType[fixedInput];
      // Every listed name maps to the primitive type found above; only decimal and the date and
      // time kinds need their own factories, for precision and scale or precision facets.
      switch (fixedInput)
      {
        case "binary":
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);
        case "tinyint":
        case "byte":
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);
        case "bool":
        case "boolean":
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);
        case "decimal":
          return TypeUsage.CreateDecimalTypeUsage(primitiveType);
        case "real":
        case "double":
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);
        case "smallint":
        case "int16":
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);
        case "int":
        case "int32":
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);
        case "bigint":
        case "int64":
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);
        case "single":
        case "float":
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);
        case "varchar":
        case "string":
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);
        case "date":
        case "datetime":
          // A null precision leaves the facet unset.
          return TypeUsage.CreateDateTimeTypeUsage(primitiveType, null);
        case "time":
          return TypeUsage.CreateTimeTypeUsage(primitiveType, null);
      }
      // Reached when a name exists in the manifest but has no case here.
      throw new NotSupportedException(MessageFormatter.Format("The underlying provider does not support the type {0}.", new object[] { fixedInput }));
    }

    // <summary>
    // Returns the 'best' mapping of the EDM type to a store type, where "best"
    // is defined as the store type that matches the name of the EDM type. If
    // there is no store type with a matching name, we just go with the first
    // available mapping.
    // </summary>
    // <param name="edmType">The type to be mapped from EDM.</param>
    // <returns>The 'best' store mapping for the given edmType.</returns>
    public override TypeUsage GetStoreType(TypeUsage edmType)
    {
      // Non-primitive EDM types such as entity or complex types cannot be mapped and are rejected
      // below.
      PrimitiveType type = edmType.EdmType as PrimitiveType;
      // The incoming facets are not carried over; each store type is created with fixed facets.
      ReadOnlyMetadataCollection<Facet> facets = edmType.Facets;

      if (type == null)
      {
        throw new ArgumentException(MessageFormatter.Format("The underlying provider does not support the type {0}.", new object[] { edmType }));
      }

      switch (type.PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.Boolean:
          return TypeUsage.CreateDefaultTypeUsage(base.StoreTypeNameToStorePrimitiveType["boolean"]);
        case PrimitiveTypeKind.Byte:
          return TypeUsage.CreateDefaultTypeUsage(base.StoreTypeNameToStorePrimitiveType["byte"]);
        case PrimitiveTypeKind.Int16:
          return TypeUsage.CreateDefaultTypeUsage(base.StoreTypeNameToStorePrimitiveType["int16"]);
        case PrimitiveTypeKind.Int32:
          return TypeUsage.CreateDefaultTypeUsage(base.StoreTypeNameToStorePrimitiveType["int32"]);
        case PrimitiveTypeKind.Int64:
          return TypeUsage.CreateDefaultTypeUsage(base.StoreTypeNameToStorePrimitiveType["int64"]);
        case PrimitiveTypeKind.Double:
          return TypeUsage.CreateDefaultTypeUsage(base.StoreTypeNameToStorePrimitiveType["double"]);
        case PrimitiveTypeKind.Single:
          return TypeUsage.CreateDefaultTypeUsage(base.StoreTypeNameToStorePrimitiveType["single"]);
        case PrimitiveTypeKind.Decimal:
          // A store type named "extDecimal" is preferred when the manifest defines one; both
          // branches use precision 18 and scale 0.
          if (base.StoreTypeNameToStorePrimitiveType.ContainsKey("extDecimal"))
          {
            return TypeUsage.CreateDecimalTypeUsage(base.StoreTypeNameToStorePrimitiveType["extDecimal"], 18, 0);
          }
          return TypeUsage.CreateDecimalTypeUsage(base.StoreTypeNameToStorePrimitiveType["decimal"], 18, 0);
        case PrimitiveTypeKind.String:
          // Strings map to a Unicode, variable-length store type with no maximum length.
          return TypeUsage.CreateStringTypeUsage(base.StoreTypeNameToStorePrimitiveType["string"], true, false);
        case PrimitiveTypeKind.DateTime:
          return TypeUsage.CreateDefaultTypeUsage(base.StoreTypeNameToStorePrimitiveType["datetime"]);
        case PrimitiveTypeKind.Binary:
          return TypeUsage.CreateDefaultTypeUsage(base.StoreTypeNameToStorePrimitiveType["binary"]);
        case PrimitiveTypeKind.Time:
          return TypeUsage.CreateDefaultTypeUsage(base.StoreTypeNameToStorePrimitiveType["time"]);
      }
      // Primitive kinds without a case, such as Guid or DateTimeOffset, end here.
      throw new NotSupportedException(MessageFormatter.Format("There is no store type corresponding to the EDM type '{0}' of the primitive type '{1}'.", new object[] { edmType, type.PrimitiveTypeKind }));
    }

    // <summary>
    // Get the MSL as an XmlReader
    // </summary>
    // <returns>An XmlReader with the MSL of default table structure.</returns>
    private XmlReader GetMsl()
    {
      return OpenManifestResource("StoreSchemaMapping.msl");
    }

    // <summary>
    // Get the SSDL as an XmlReader
    // </summary>
    // <returns>An XmlReader with the SSDL of default table structure.</returns>
    private XmlReader GetSsdl()
    {
      return OpenManifestResource("StoreSchemaDefinition.ssdl");
    }

    internal static XmlReader OpenManifestResource(string resourceName)
    {
      Assembly procAssembly = Assembly.GetExecutingAssembly();
      // Resource names must match the embedded names exactly; a missing resource returns null,
      // which XmlReader.Create rejects.
      Stream stream = procAssembly.GetManifestResourceStream(resourceName);
      XmlReader reader = XmlReader.Create(stream);

      return reader;
    }

    public override string NamespaceName
    {
      get
      {
        return "MongoDB";
      }
    }

    /// <summary>
    /// Shared single manifest; the token passed here is not used by the constructor.
    /// </summary>
    internal static readonly MongoDBProviderManifest Instance = new MongoDBProviderManifest("MongoDB");
  }
}
