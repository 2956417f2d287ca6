/*
 * Turns OData entity properties into Atom XML entries or JSON objects, and builds or strips typed
 * OData URI literals. Atom output flows from BuildAtomEntry through BuildAtomEntryCore and
 * BuildAtomPropertyXml, which recurses into child properties, down to WriteAtomProperty. JSON
 * output follows the same shape through BuildJsonEntryCore, BuildJsonProperty and WriteJsonValue.
 * The checker carries per-call state: callers set the indentation with SetTypeName right before
 * each leaf write, and WriteJsonValue reads the IsKey flag to decide whether to write the property
 * name. The literal helpers lower-case the type through NormalizeEdmPrefix and branch on whether
 * the version is 4 and above or lower.
 */
using System;
using System.Globalization;

namespace Compression {
  ///<exclude/>
  internal class ODataFormatter {

    /// <summary>
    /// Each case returns its own label and the default returns the input, so the result always
    /// equals edmType. A null input reaches the default, because a switch on a null string matches
    /// no case label.
    /// </summary>
    public static string NormalizeEdmType(string edmType) {
      switch (edmType) {
        case "Edm.Binary":
          return "Edm.Binary";
        case "Edm.Boolean":
          return "Edm.Boolean";
        case "Edm.Byte":
          return "Edm.Byte";
        case "Edm.Date":
          return "Edm.Date";
        case "Edm.DateTime":
          return "Edm.DateTime";
        case "Edm.DateTimeOffset":
          return "Edm.DateTimeOffset";
        case "Edm.Decimal":
          return "Edm.Decimal";
        case "Edm.Double":
          return "Edm.Double";
        case "Edm.Int16":
          return "Edm.Int16";
        case "Edm.Int32":
          return "Edm.Int32";
        case "Edm.Int64":
          return "Edm.Int64";
        case "Edm.SByte":
          return "Edm.SByte";
        case "Edm.Single":
          return "Edm.Single";
        case "Edm.String":
          return "Edm.String";
        case "Edm.Time":
          return "Edm.Time";
        case "Edm.TimeOfDay":
          return "Edm.TimeOfDay";
        default:
          return edmType;
      }
    }

    /// <summary>
    /// Picks a format pattern from different checker accessors depending on the type. Edm.DateTime
    /// uses GetKind, converting to universal time unless GetRefValue names a zone, in which case it
    /// formats in that zone with the invariant culture. Edm.DateTimeOffset checks GetKind for the
    /// JSON date form but formats with GetParentSet. Edm.Date uses GetBaseType for both steps.
    /// Every other type formats with GetEntityType. The type comparisons are ordinal and
    /// case-sensitive.
    /// </summary>
    public static string FormatTemporalValue(string value, string edmType, EdmTypeCheckerBase checker) {
      DateTimeValue parsed;
      if (edmType.Equals("Edm.DateTime")) {
        if (StringUtil.IsNullOrEmpty(checker.GetRefValue())) {
          parsed = DateTimeValue.Parse(value);
          // A kind of "ODATA", in any letter case, selects the "/Date(ms)/" form instead of a
          // pattern.
          if (StringUtil.EqualsIgnoreCase("ODATA", checker.GetKind())) {
            return FormatJsonDate(parsed);
          }

          return parsed.ToUniversal().Format(checker.GetKind());
        }

        return DateTimeValue.Parse(value).FormatInZone(checker.GetKind(), false, CultureInfo.InvariantCulture,
            checker.GetRefValue());
      }

      if (edmType.Equals("Edm.DateTimeOffset")) {
        parsed = DateTimeValue.Parse(value);
        if (StringUtil.EqualsIgnoreCase("ODATA", checker.GetKind())) {
          return FormatJsonDate(parsed);
        }

        return parsed.Format(checker.GetParentSet());
      }

      if (edmType.Equals("Edm.Date")) {
        parsed = DateTimeValue.Parse(value);
        if (StringUtil.EqualsIgnoreCase("ODATA", checker.GetBaseType())) {
          return FormatJsonDate(parsed);
        }

        return parsed.Format(checker.GetBaseType());
      }

      return DateTimeValue.Parse(value).Format(checker.GetEntityType());
    }

    /// <summary>
    /// Writes the instant as Unix milliseconds inside the JSON date wrapper, so a value of 1000 ms
    /// becomes "/Date(1000)/".
    /// </summary>
    public static string FormatJsonDate(DateTimeValue date) {
      DecimalBuilder builder = new DecimalBuilder(30);
      builder.Append("/Date(").Append((object) date.ToUnixMilliseconds()).Append(")/");
      return builder.ToString();
    }

    /// <summary>
    /// Passes sorted=false, so properties are written in the table's own enumeration order.
    /// </summary>
    public static string BuildAtomEntry(string id, string extraXml, string indent, string schemaNamespace,
        string typeName, LookupTable<string, EdmPropertyInfo> properties, double version, EdmTypeCheckerBase checker,
        string operation) {
      return BuildAtomEntryCore(id, extraXml, indent, schemaNamespace, typeName, properties, version, checker,
          operation, false);
    }

    /// <summary>
    /// Writes each property at a fixed six-space indent, whatever the indent argument is. A
    /// property is left out only when operation is exactly "update", compared case-sensitively, and
    /// the property has sub-items. Any other operation, including null or empty, keeps it. With
    /// sorted=true the keys go through GetSortedKeys first. The two loops differ only in the order
    /// in which they visit the keys.
    /// </summary>
    public static string BuildAtomEntryCore(string id, string extraXml, string indent, string schemaNamespace,
        string typeName, LookupTable<string, EdmPropertyInfo> properties, double version, EdmTypeCheckerBase checker,
        string operation, bool sorted) {
      DecimalBuilder body = new DecimalBuilder();
      if (sorted) {
        string[] keys = StringUtil.GetSortedKeys<EdmPropertyInfo>(properties);
        foreach (string key in keys) {
          EdmPropertyInfo property = properties.Get(key);
          if (StringUtil.IsNullOrEmpty(operation) || !operation.Equals("update") || !property.hasSubItems) {
            body.Append(BuildAtomPropertyXml(property, "      ", checker, version));
          }
        }
      } else {
        KeyEnumerator keys = properties.GetKeyEnumerator();
        while (keys.MoveNext()) {
          EdmPropertyInfo property = properties.Get((string) keys.GetCurrent());
          if (StringUtil.IsNullOrEmpty(operation) || !operation.Equals("update") || !property.hasSubItems) {
            body.Append(BuildAtomPropertyXml(property, "      ", checker, version));
          }
        }
      }

      // Picks the base namespace URI from the version. Anything below 4 switches to the older
      // data-services base, which is then reused for the d, m and category scheme URIs.
      string ns = "http://docs.oasis-open.org/odata/ns";
      if (version < 4d) {
        ns = "http://schemas.microsoft.com/ado/2007/08/dataservices";
      }

      // The category element is written only when typeName is non-empty. Its term is
      // schemaNamespace and typeName joined with a dot and XML-escaped, so "NS" and "Order" give
      // term "NS.Order".
      string category = StringUtil.IsNullOrEmpty(typeName)
          ? ""
          : indent
            + "  <category scheme=\""
            + ns
            + "/scheme\" term=\""
            + StringUtil.XmlEscape(schemaNamespace + "." + typeName)
            + "\" />\r\n";

      // The d prefix gets "/data" appended to the namespace only for version 4 and above. Both id
      // and extraXml are inserted as given, so callers must pass them already valid as XML.
      // extraXml gets a line break after it but no indent before it.
      string[] parts = new string[] {
          indent,
          "<entry xmlns:d=\"",
          ns,
          version >= 4d
              ? "/data"
              : "",
          "\" xmlns:m=\"",
          ns,
          "/metadata\"  xmlns=\"http://www.w3.org/2005/Atom\">\r\n",
          !StringUtil.IsNullOrEmpty(id)
              ? indent + "  <id>" + id + "</id>\r\n"
              : "",
          category,
          !StringUtil.IsNullOrEmpty(extraXml)
              ? extraXml + "\r\n"
              : "",
          indent,
          "  <content type=\"application/xml\">\r\n",
          indent,
          "    <m:properties>\r\n",
          body.ToString(),
          indent,
          "    </m:properties>\r\n",
          indent,
          "  </content>\r\n",
          indent,
          "</entry>"
      };
      return string.Concat(parts);
    }

    /// <summary>
    /// Has three shapes. A property with child properties, or a collection whose type contains
    /// "Edm.", becomes a wrapper element typed by GetCollectionTypeName. A collection of non-Edm
    /// type, flagged or prefixed "#Collection(", has its outputText inserted verbatim as ready-made
    /// markup. Anything else is written as a single leaf element.
    /// </summary>
    private static string BuildAtomPropertyXml(EdmPropertyInfo property, string indent, EdmTypeCheckerBase checker,
        double version) {
      DecimalBuilder builder = new DecimalBuilder();
      // Treats a null child table and an empty one alike as having no children.
      bool hasChildren = property.childProperties != null && property.childProperties.Count() > 0;
      if (hasChildren || (property.isCollection && property.internalDataType.IndexOf("Edm.") != -1)) {
        builder.Append(indent
            + "<d:"
            + property.internalColumnName
            + " m:type=\""
            + GetCollectionTypeName(property, version)
            + "\">\r\n");
        // Children are rendered recursively, two spaces deeper, and any child that produces an
        // empty string is skipped.
        if (hasChildren) {
          KeyEnumerator keys = property.childProperties.GetKeyEnumerator();
          while (keys.MoveNext()) {
            string child = BuildAtomPropertyXml(property.childProperties.Get((string) keys.GetCurrent()),
                indent + "  ", checker, version);
            if (!StringUtil.IsNullOrEmpty(child)) {
              builder.Append(child);
            }
          }
        } else {
          // WriteAtomProperty takes its indent from checker.GetTypeName, so this call must come
          // before it. asElements=true makes each collection item a separate element line.
          checker.SetTypeName(indent + "  ");
          builder.Append(WriteAtomProperty(property, checker, true));
        }

        builder.Append(indent + "</d:" + property.internalColumnName + ">\r\n");
      } else if ((property.isCollection || property.internalDataType.StartsWith("#Collection("))
                 && property.internalDataType.IndexOf("Edm.") == -1) {
        // outputText is trusted here to be ready-made XML for the whole collection, so it is
        // written verbatim.
        builder.Append(indent + property.outputText + "\r\n");
      } else {
        // Sets the indent for the leaf element written next, as in the collection branch.
        checker.SetTypeName(indent);
        builder.Append(WriteAtomProperty(property, checker, false));
      }

      return builder.ToString();
    }

    /// <summary>
    /// Wraps the type only for flagged collections. For "Edm.String", version 4 gives
    /// "#Collection(Edm.String)" and version 3 gives "Collection(Edm.String)". A complex property
    /// that is not a collection keeps internalDataType unchanged.
    /// </summary>
    private static string GetCollectionTypeName(EdmPropertyInfo property, double version) {
      if (property.isCollection) {
        return (version >= 4d
                    ? "#"
                    : "")
               + "Collection("
               + property.internalDataType
               + ")";
      }

      return property.internalDataType;
    }

    /// <summary>
    /// Passes sorted=false, so properties are written in the table's own enumeration order.
    /// </summary>
    public static string BuildJsonEntry(string id, string extraJson, string indent, string schemaNamespace,
        string typeName, LookupTable<string, EdmPropertyInfo> properties, double version, EdmTypeCheckerBase checker,
        bool suppressType, string operation) {
      return BuildJsonEntryCore(id, extraJson, indent, schemaNamespace, typeName, properties, version, checker,
          suppressType, operation, false);
    }

    public static string BuildJsonEntryCore(string id, string extraJson, string indent, string schemaNamespace,
        string typeName, LookupTable<string, EdmPropertyInfo> properties, double version, EdmTypeCheckerBase checker,
        bool suppressType, string operation, bool sorted) {
      DecimalBuilder body = new DecimalBuilder();
      string typeAnnotation = "";
      // Version 4 and above writes "@odata.type" with a leading '#', so "NS" and "Order" give
      // "#NS.Order". Versions from 3 up to below 4 write "odata.type" without the '#'. Below 3, or
      // with an empty typeName, nothing is written.
      if (!suppressType) {
        if (version >= 4d && !StringUtil.IsNullOrEmpty(typeName)) {
          typeAnnotation = indent + "  \"@odata.type\": " + StringUtil.JsonQuote("#" + schemaNamespace + "." + typeName);
        } else if (version >= 3d && !StringUtil.IsNullOrEmpty(typeName)) {
          typeAnnotation = indent + "  \"odata.type\": " + StringUtil.JsonQuote(schemaNamespace + "." + typeName);
        }
      }

      body.Append(typeAnnotation);
      // The id member uses the "@odata.id" key for every version.
      if (!StringUtil.IsNullOrEmpty(id)) {
        body.Append((body.Length() > 0
                        ? ","
                        : "")
                    + "\r\n"
                    + indent
                    + "  \"@odata.id\": "
                    + StringUtil.JsonQuote(id));
      }

      KeyEnumerator keys = properties.GetKeyEnumerator();
      if (sorted) {
        // Collects the keys into an array sized by Count, then sorts them with SortStrings before
        // looking the properties up.
        string[] names = new string[properties.Count()];
        int index = 0;
        while (keys.MoveNext()) {
          names[index++] = (string) keys.GetCurrent();
        }

        names = StringUtil.SortStrings(names);
        foreach (string name in names) {
          EdmPropertyInfo property = properties.Get(name);
          if (StringUtil.IsNullOrEmpty(operation) || !operation.Equals("update") || !property.hasSubItems) {
            body.Append((body.Length() > 0
                            ? ","
                            : "")
                        + "\r\n");
            body.Append(BuildJsonProperty(property, indent + "  ", checker, version));
          }
        }
      } else {
        while (keys.MoveNext()) {
          EdmPropertyInfo property = properties.Get((string) keys.GetCurrent());
          if (StringUtil.IsNullOrEmpty(operation) || !operation.Equals("update") || !property.hasSubItems) {
            body.Append((body.Length() > 0
                            ? ","
                            : "")
                        + "\r\n");
            body.Append(BuildJsonProperty(property, indent + "  ", checker, version));
          }
        }
      }

      // extraJson is appended verbatim, with no indent added. A separating ",\r\n" is added only
      // when the body already has members. The opening brace carries no indent, while the closing
      // brace is preceded by the indent argument.
      return "{\r\n"
             + body.ToString()
             + (!StringUtil.IsNullOrEmpty(extraJson) && body.Length() > 0
                 ? ",\r\n"
                 : "")
             + (StringUtil.IsNullOrEmpty(extraJson)
                 ? ""
                 : extraJson)
             + "\r\n"
             + indent
             + "}";
    }

    /// <summary>
    /// Mirrors BuildAtomPropertyXml for JSON. Child properties become a nested object, with each
    /// child indented two more spaces. A non-Edm collection writes its name followed by outputText
    /// verbatim as ready-made JSON. Anything else goes to WriteJsonValue.
    /// </summary>
    private static string BuildJsonProperty(EdmPropertyInfo property, string indent, EdmTypeCheckerBase checker,
        double version) {
      DecimalBuilder builder = new DecimalBuilder();
      if (property.childProperties != null && property.childProperties.Count() > 0) {
        builder.Append(indent + StringUtil.JsonQuote(property.internalColumnName) + ": {\r\n");
        KeyEnumerator keys = property.childProperties.GetKeyEnumerator();
        int index = 0;
        while (keys.MoveNext()) {
          string child = BuildJsonProperty(property.childProperties.Get((string) keys.GetCurrent()), indent + "  ",
              checker, version);
          if (!StringUtil.IsNullOrEmpty(child)) {
            builder.Append((index > 0
                               ? ",\r\n"
                               : "")
                           + child);
          }

          index++;
        }

        builder.Append("\r\n" + indent + "}");
      } else if ((property.isCollection || property.internalDataType.StartsWith("#Collection("))
                 && property.internalDataType.IndexOf("Edm.") == -1) {
        builder.Append(indent + StringUtil.JsonQuote(property.internalColumnName) + ": ");
        builder.Append(property.outputText);
      } else {
        // WriteJsonValue reads this indent through checker.GetTypeName when it writes the name.
        checker.SetTypeName(indent);
        builder.Append(WriteJsonValue(property, checker, version));
      }

      return builder.ToString();
    }

    /// <summary>
    /// Chooses the checker by version: 3 or below, including exactly 3, gets IntegerEdmChecker, and
    /// anything above gets NumericEdmChecker. SetInfo receives fixed date, date-time, time and
    /// offset patterns, with null as the last argument. SetIsKey(true) makes WriteJsonValue write
    /// the property name before the value.
    /// </summary>
    public static string ToJsonPayload(EdmPropertyInfo property, string indent, double version) {
      EdmTypeCheckerBase checker;
      if (version <= 3d) {
        checker = new IntegerEdmChecker();
      } else {
        checker = new NumericEdmChecker();
      }

      checker.SetInfo("yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm:ss", "HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", null);
      checker.SetIsKey(true);
      checker.SetTypeName(indent);
      return WriteJsonValue(property, checker, version);
    }

    /// <summary>
    /// The first branch handles a null outputText, written as null, and an empty one, written as
    /// "". These always carry a name, using navigationProperty when it is set and
    /// internalColumnName otherwise, whatever the IsKey flag says. Collections are split on commas
    /// and each item is written bare into a JSON array. Scalars are written either by IsValidValue
    /// and JsonValue, or as a boolean, or as a temporal value.
    /// </summary>
    public static string WriteJsonValue(EdmPropertyInfo property, EdmTypeCheckerBase checker, double version) {
      DecimalBuilder builder = new DecimalBuilder();
      if (property.outputText == null || property.outputText.Equals("")) {
        string emptyValue = property.outputText == null
            ? "null"
            : "\"\"";
        if (!StringUtil.IsNullOrEmpty(property.navigationProperty)) {
          builder.Append(checker.GetTypeName() + StringUtil.JsonQuote(property.navigationProperty) + ": " + emptyValue);
        } else {
          builder.Append(checker.GetTypeName() + StringUtil.JsonQuote(property.internalColumnName) + ": " + emptyValue);
        }
      } else if (property.isCollection
                 || property.internalDataType.StartsWith("Collection(")
                 || property.internalDataType.StartsWith("#Collection(")) {
        // Slices from just after the first '(' to the first ')', so "Collection(Edm.Int32)" yields
        // "Edm.Int32". A type without parentheses is used as it stands.
        string elementType = property.internalDataType;
        if (elementType.IndexOf('(') != -1) {
          elementType = StringHelper2.Slice(elementType, elementType.IndexOf('(') + 1, elementType.IndexOf(')'));
        }

        // A single element object is reused for every item, and only its outputText changes
        // between calls.
        EdmPropertyInfo element = new EdmPropertyInfo();
        element.internalDataType = elementType;
        string[] values = StringUtil.SplitList(property.outputText, true, ',');
        DecimalBuilder items = new DecimalBuilder();
        // Saves IsKey, clears it so each recursive call writes only the bare value, then restores
        // it. A call that ends by throwing returns without the restore.
        bool writeName = checker.GetIsKey();
        checker.SetIsKey(false);
        foreach (string value in values) {
          element.outputText = value;
          items.Append((items.Length() > 0
                           ? ","
                           : "")
                       + WriteJsonValue(element, checker, version));
        }

        checker.SetIsKey(writeName);
        builder.Append(checker.GetIsKey()
            ? checker.GetTypeName() + StringUtil.JsonQuote(property.internalColumnName) + ": "
            : "");
        // A collection with no written items becomes null rather than an empty array. Otherwise
        // the items appear comma-joined without spaces, as in [1,2].
        builder.Append(items.Length() == 0
            ? "null"
            : "[" + items.ToString() + "]");
      } else {
        string namePrefix;
        // At this point outputText is non-empty, so the flag is true only for types starting with
        // "Edm." that are not in the list below. Edm.Boolean, Edm.Date and Edm.DateTimeOffset pass
        // that test. Non-Edm types such as "NS.Color" and the listed string and numeric types take
        // the IsValidValue path instead.
        bool isSpecialEdmType = (StringUtil.IsNullOrEmpty(property.outputText)
                                 || property.internalDataType.StartsWith("Edm."))
                                && !property.internalDataType.Equals("Edm.String")
                                && !property.internalDataType.Equals("Edm.Binary")
                                && !property.internalDataType.Equals("Edm.Duration")
                                && !property.internalDataType.Equals("")
                                && !property.internalDataType.Equals("Edm.Decimal")
                                && !property.internalDataType.Equals("Edm.Double")
                                && !property.internalDataType.Equals("Edm.Single")
                                && !property.internalDataType.Equals("Edm.Guid")
                                && !property.internalDataType.Equals("Edm.Int16")
                                && !property.internalDataType.Equals("Edm.Int32")
                                && !property.internalDataType.Equals("Edm.Int64")
                                && !property.internalDataType.Equals("Edm.SByte")
                                && !property.internalDataType.Equals("Edm.Byte");
        if (!isSpecialEdmType) {
          // The validity result is passed to JsonValue, which uses it to decide how to render
          // outputText.
          bool isValid = checker.IsValidValue(property.internalDataType, property.outputText);
          if (!isValid && StringUtil.IsNullOrEmpty(property.outputText)) {
            property.outputText = "null";
          }

          namePrefix = checker.GetIsKey()
              ? checker.GetTypeName() + StringUtil.JsonQuote(property.internalColumnName) + ": "
              : "";
          builder.Append(namePrefix + StringUtil.JsonValue(property.outputText, isValid));
        } else if (checker.IsBooleanType(property.internalDataType)) {
          namePrefix = checker.GetIsKey()
              ? checker.GetTypeName() + StringUtil.JsonQuote(property.internalColumnName) + ": "
              : "";
          // ParseBool defaults to false, and bool.ToString gives "True" or "False", which is
          // lowered to the JSON literals true and false.
          builder.Append(namePrefix
                         + StringUtil.JsonValue(StringUtil.ParseBool(property.outputText, false).ToString().ToLower(),
                             false));
        } else if (checker.IsDateType(property.internalDataType)) {
          namePrefix = checker.GetIsKey()
              ? checker.GetTypeName() + StringUtil.JsonQuote(property.internalColumnName) + ": "
              : "";
          builder.Append(namePrefix
                         + StringUtil.JsonQuote(FormatTemporalValue(property.outputText, property.internalDataType,
                             checker)));
        } else {
          // Reached by an Edm type that passes the special test above but that the checker reports
          // as neither boolean nor date. The type name fills the {0} placeholder of the message.
          throw LocalizedMessages.CreateException("ADO Core",
              "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943",
              new object[] { property.internalDataType });
        }
      }

      return builder.ToString();
    }

    /// <summary>
    /// Uses the same version-based checker choice and patterns as ToJsonPayload, but does not set
    /// IsKey, and writes with asElements=false.
    /// </summary>
    public static string ToAtomProperty(EdmPropertyInfo property, string indent, double version) {
      EdmTypeCheckerBase checker;
      if (version <= 3d) {
        checker = new IntegerEdmChecker();
      } else {
        checker = new NumericEdmChecker();
      }

      checker.SetInfo("yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm:ss", "HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", null);
      checker.SetTypeName(indent);
      return WriteAtomProperty(property, checker, false);
    }

    /// <summary>
    /// A null outputText gives a self-closing element marked m:null="true". Collections are split
    /// on commas and each item is written through a recursive call. With asElements every item is
    /// an &lt;d:element&gt; line with no separator. Without it, the items are joined by commas and
    /// each keeps the property's own element name.
    /// </summary>
    public static string WriteAtomProperty(EdmPropertyInfo property, EdmTypeCheckerBase checker, bool asElements) {
      if (property.outputText == null) {
        return checker.GetTypeName() + "<d:" + property.internalColumnName + " m:null=\"true\"/>\r\n";
      }

      if (property.isCollection
          || property.internalDataType.StartsWith("Collection(")
          || property.internalDataType.StartsWith("#Collection(")) {
        string elementType = property.internalDataType;
        if (elementType.IndexOf('(') != -1) {
          elementType = StringHelper2.Slice(elementType, elementType.IndexOf('(') + 1, elementType.IndexOf(')'));
        }

        EdmPropertyInfo element = new EdmPropertyInfo();
        element.internalDataType = elementType;
        element.internalColumnName = property.internalColumnName;
        string[] values = StringUtil.SplitList(property.outputText, true, ',');
        DecimalBuilder items = new DecimalBuilder();
        foreach (string value in values) {
          element.outputText = value;
          if (asElements) {
            // Renames the shared element object before the recursive call, so every item's tag
            // reads "element".
            element.internalColumnName = "element";
          } else {
            items.Append(items.Length() > 0
                ? ","
                : "");
          }

          items.Append(WriteAtomProperty(element, checker, asElements));
        }

        return items.ToString();
      }

      // Uses the same classification as WriteJsonValue, and outputText is non-null by this point.
      bool isSpecialEdmType = (StringUtil.IsNullOrEmpty(property.outputText)
                               || property.internalDataType.StartsWith("Edm."))
                              && !property.internalDataType.Equals("Edm.String")
                              && !property.internalDataType.Equals("Edm.Binary")
                              && !property.internalDataType.Equals("Edm.Duration")
                              && !property.internalDataType.Equals("")
                              && !property.internalDataType.Equals("Edm.Decimal")
                              && !property.internalDataType.Equals("Edm.Double")
                              && !property.internalDataType.Equals("Edm.Single")
                              && !property.internalDataType.Equals("Edm.Guid")
                              && !property.internalDataType.Equals("Edm.Int16")
                              && !property.internalDataType.Equals("Edm.Int32")
                              && !property.internalDataType.Equals("Edm.Int64")
                              && !property.internalDataType.Equals("Edm.SByte")
                              && !property.internalDataType.Equals("Edm.Byte");
      string typeAttribute;
      string content;
      if (!isSpecialEdmType) {
        // The m:type attribute is written only when checker.Negate(asElements) returns true. A '#'
        // is added when the type does not start with "Edm", so "NS.Color" gives m:type="#NS.Color"
        // while "Edm.String" stays as it is.
        typeAttribute = checker.Negate(asElements)
            ? " m:type=\""
              + (property.internalDataType.StartsWith("Edm")
                  ? ""
                  : "#")
              + property.internalDataType
              + "\""
            : "";
        // The raw outputText is XML-escaped so that it can sit as element content.
        content = StringUtil.XmlEscape(property.outputText);
      } else if (checker.IsBooleanType(property.internalDataType)) {
        typeAttribute = checker.Negate(asElements)
            ? " m:type=\"Edm.Boolean\""
            : "";
        content = StringUtil.XmlEscape(StringUtil.ParseBool(property.outputText, false).ToString().ToLower());
      } else if (checker.IsDateType(property.internalDataType)) {
        typeAttribute = checker.Negate(asElements)
            ? " m:type=\"" + property.internalDataType + "\""
            : "";
        content = StringUtil.XmlEscape(FormatTemporalValue(property.outputText, property.internalDataType, checker));
      } else {
        // Raised for Edm types that the checker reports as neither boolean nor date, with the type
        // name as the message argument.
        throw LocalizedMessages.CreateException("ADO Core",
            "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943",
            new object[] { property.internalDataType });
      }

      // The indent comes from checker.GetTypeName, which the caller must have set first.
      return checker.GetTypeName()
             + "<d:"
             + property.internalColumnName
             + typeAttribute
             + ">"
             + content
             + "</d:"
             + property.internalColumnName
             + ">\r\n";
    }

    /// <summary>
    /// Fills in fixed date, date-time and offset patterns, no time zone and URI encoding turned on.
    /// The call then goes through FormatLiteralWithOptions, which adds dateOnly=false, and
    /// FormatLiteralWithCulture, which adds the "HH:mm:ss" time pattern.
    /// </summary>
    public static string FormatLiteral(string edmType, string value, double version, string prefix, bool useUtc) {
      return FormatLiteralWithOptions(edmType, value, version, prefix, useUtc, "yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm:ss",
          "yyyy-MM-dd'T'HH:mm:ss.fffzzz", null, true);
    }

    public static string FormatLiteralWithOptions(string edmType, string value, double version, string prefix,
        bool useUtc, string dateFormat, string dateTimeFormat, string dateTimeOffsetFormat, string timeZone,
        bool encode) {
      return FormatLiteralWithCulture(edmType, value, version, prefix, useUtc, dateFormat, dateTimeFormat,
          dateTimeOffsetFormat, timeZone, encode, false);
    }

    public static string FormatLiteralWithCulture(string edmType, string value, double version, string prefix,
        bool useUtc, string dateFormat, string dateTimeFormat, string dateTimeOffsetFormat, string timeZone,
        bool encode, bool dateOnly) {
      return FormatLiteralValue(edmType, value, version, prefix, useUtc, dateFormat, dateTimeFormat,
          dateTimeOffsetFormat, timeZone, "HH:mm:ss", encode, dateOnly);
    }

    /// <summary>
    /// Produces an OData URI literal, with the type compared in lower case after
    /// NormalizeEdmPrefix. A null value becomes the bare text null. A non-empty prefix wraps any
    /// value as prefix'value', so "NS.Color" and "Red" give NS.Color'Red', whatever the type is.
    /// Otherwise version 4 and above and lower versions use different rules. Types not matched by
    /// either branch, such as Int32 in version 4, pass through unchanged.
    /// </summary>
    public static string FormatLiteralValue(string edmType, string value, double version, string prefix, bool useUtc,
        string dateFormat, string dateTimeFormat, string dateTimeOffsetFormat, string timeZone, string timeFormat,
        bool encode, bool dateOnly) {
      edmType = NormalizeEdmPrefix(edmType);
      // Short date-like values switch to date-only parsing, even when the caller passed
      // dateOnly=false.
      if (IsDateOnlyValue(edmType, value)) {
        dateOnly = true;
      }

      if (value == null) {
        value = "null";
      } else if (!StringUtil.IsNullOrEmpty(prefix)) {
        value = prefix + "'" + value + "'";
      } else if (version >= 4d) {
        if (edmType.Equals("edm.date")) {
          if (!StringUtil.IsNullOrEmpty(value)) {
            // Edm.Date always parses with dateOnly=false, while the offset branch below honours
            // the computed flag.
            value = DateTimeValue.ParseDate(value, false).Format(dateFormat, false);
          }
        } else if (edmType.Equals("edm.datetimeoffset")) {
          if (!StringUtil.IsNullOrEmpty(value)) {
            value = DateTimeValue.ParseDate(value, dateOnly).Format(dateTimeOffsetFormat, useUtc);
          }
        } else if (edmType.Equals("edm.timeofday")) {
          if (!StringUtil.IsNullOrEmpty(value)) {
            value = DateTimeValue.Parse(value).Format(timeFormat);
          }
        } else if (edmType.Equals("edm.binary")) {
          value = "binary'" + value + "'";
        } else if (edmType.Equals("edm.duration")) {
          value = "duration'" + value + "'";
        } else if (edmType.EndsWith("edm.boolean")) {
          if (StringUtil.ParseBool(value, false)) {
            value = "true";
          } else {
            value = "false";
          }
        } else if (edmType.Equals("edm.string")) {
          // Single quotes are doubled before any encoding, so "O'Neil" becomes 'O''Neil'. When
          // encode is true, the doubled quotes are URI-encoded along with the rest.
          value = value.Replace("'", "''");
          value = "'" + (encode
                      ? StringUtil.EncodeUriComponent(value)
                      : value) + "'";
        }
      } else {
        if (edmType.Equals("edm.datetime")) {
          if (!StringUtil.IsNullOrEmpty(value)) {
            // Without a zone the value is converted to universal time before formatting. With a
            // zone it is formatted in that zone using the invariant culture.
            if (StringUtil.IsNullOrEmpty(timeZone)) {
              value = "datetime'" + DateTimeValue.ParseDate(value, dateOnly).ToUniversal().Format(dateTimeFormat, useUtc)
                      + "'";
            } else {
              value = "datetime'"
                      + DateTimeValue.ParseDate(value, dateOnly).FormatInZone(dateTimeFormat, useUtc,
                          CultureInfo.InvariantCulture, timeZone)
                      + "'";
            }
          }
        } else if (edmType.Equals("edm.datetimeoffset")) {
          if (!StringUtil.IsNullOrEmpty(value)) {
            value = "datetimeoffset'" + DateTimeValue.ParseDate(value, dateOnly).Format(dateTimeOffsetFormat, useUtc)
                    + "'";
          }
        } else if (edmType.Equals("edm.time")) {
          if (!StringUtil.IsNullOrEmpty(value)) {
            value = "time'" + DateTimeValue.Parse(value).Format(timeFormat) + "'";
          }
        } else if (edmType.Equals("edm.guid")) {
          value = "guid'" + value + "'";
        } else if (edmType.Equals("edm.int64")) {
          // Lower versions mark numeric types with a suffix, so an Int64 "5" becomes "5L" and a
          // Double "5" becomes "5d".
          value += "L";
        } else if (edmType.Equals("edm.decimal")) {
          value += "m";
        } else if (edmType.Equals("edm.double")) {
          value += "d";
        } else if (edmType.Equals("edm.single") || edmType.Equals("edm.float")) {
          value += "f";
        } else if (edmType.Equals("edm.binary")) {
          value = "binary'" + (encode
                      ? StringUtil.EncodeUriComponent(value)
                      : value) + "'";
        } else if (edmType.EndsWith("edm.boolean")) {
          if (StringUtil.ParseBool(value, false)) {
            value = "true";
          } else {
            value = "false";
          }
        } else if (edmType.StartsWith("edm.geography")) {
          value = "geography'" + (encode
                      ? StringUtil.EncodeUriComponent(value)
                      : value) + "'";
        } else if (edmType.Equals("edm.string")) {
          value = value.Replace("'", "''");
          value = "'" + (encode
                      ? StringUtil.EncodeUriComponent(value)
                      : value) + "'";
        }
      }

      return value;
    }

    /// <summary>
    /// Lower-cases the type, then drops anything before an "edm." found after position 0.
    /// "#Edm.String" becomes "edm.string", and a type that already starts with "edm." keeps its
    /// full text.
    /// </summary>
    public static string NormalizeEdmPrefix(string edmType) {
      edmType = edmType.ToLower();
      if (edmType.IndexOf("edm.") > 0) {
        edmType = StringHelper2.SliceFrom(edmType, edmType.IndexOf("edm."));
      }

      return edmType;
    }

    /// <summary>
    /// True for the date, datetime and datetimeoffset types when the value has at most ten
    /// characters and no ':', meaning it carries no time part. The type must already be
    /// lower-cased.
    /// </summary>
    public static bool IsDateOnlyValue(string edmType, string value) {
      return (edmType.Equals("edm.datetime")
              || edmType.Equals("edm.date")
              || edmType.Equals("edm.datetimeoffset"))
             && !StringUtil.IsNullOrEmpty(value)
             && value.Length <= 10
             && value.IndexOf(':') == -1;
    }

    /// <summary>
    /// Reverses FormatLiteralValue. A matching prefix is removed together with its opening quote
    /// and the final character, so NS.Color'Red' gives Red. The quoted forms recognised depend on
    /// the version. A null value first becomes the text null. Every path ends in Unescape.
    /// </summary>
    public static string StripLiteralPrefix(string edmType, string value, double version, string prefix) {
      edmType = NormalizeEdmPrefix(edmType);
      if (value == null) {
        value = "null";
      }

      if (!StringUtil.IsNullOrEmpty(prefix) && value.StartsWith(prefix + "'")) {
        value = StringHelper2.Slice(value, value.IndexOf(prefix) + prefix.Length + 1, value.Length - 1);
      } else if (version >= 4d) {
        bool isQuoted = (edmType.Equals("edm.binary") && value.IndexOf("binary'") == 0)
                        || (edmType.Equals("edm.duration") && value.IndexOf("duration'") == 0)
                        || (edmType.Equals("edm.string") && value.IndexOf("'") == 0);
        if (isQuoted) {
          // Keeps the text after the first quote and drops the final character, which is taken to
          // be the closing quote.
          value = StringHelper2.Slice(value, value.IndexOf("'") + 1, value.Length - 1);
        }
      } else {
        bool isQuoted = (edmType.Equals("edm.datetime") && value.IndexOf("datetime'") == 0)
                        || (edmType.Equals("edm.datetimeoffset") && value.IndexOf("datetimeoffset'") == 0)
                        || (edmType.Equals("edm.time") && value.IndexOf("time'") == 0)
                        || (edmType.Equals("edm.guid") && value.IndexOf("guid'") == 0)
                        || (edmType.Equals("edm.binary") && value.IndexOf("binary'") == 0)
                        || (edmType.Equals("edm.geography") && value.IndexOf("geography'") == 0)
                        || (edmType.Equals("edm.string") && value.IndexOf("'") == 0);
        if (isQuoted) {
          value = StringHelper2.Slice(value, value.IndexOf("'") + 1, value.Length - 1);
        } else {
          // Suffixes are matched in lower case, except that Int64 also accepts the upper-case "L"
          // that FormatLiteralValue writes. So both "5L" and "5l" become "5".
          bool hasSuffix = (edmType.Equals("edm.int64") && (value.EndsWith("l") || value.EndsWith("L")))
                           || (edmType.Equals("edm.decimal") && value.EndsWith("m"))
                           || (edmType.Equals("edm.double") && value.EndsWith("d"))
                           || (edmType.Equals("edm.single") && value.EndsWith("f"))
                           || (edmType.Equals("edm.float") && value.EndsWith("f"));
          if (hasSuffix) {
            // Removes the one-character type suffix.
            value = StringHelper2.Slice(value, 0, value.Length - 1);
          }
        }
      }

      return StringUtil.Unescape(value);
    }

    /// <summary>
    /// Keeps the text after the first '(' minus the final character, taken to be ')', then splits
    /// it on commas. Without any '(' the slice starts at index 0, so the whole text except its last
    /// character is split.
    /// </summary>
    public static string[] ParseCollectionArguments(string text) {
      string arguments = StringHelper2.Slice(text, text.IndexOf('(') + 1, text.Length - 1);
      return StringUtil.SplitList(arguments, true, ',');
    }

    /// <summary>
    /// Uses the table and columns that were passed in, loading them through UriFormatter when they
    /// are null. Returns true as soon as the table or any column has "other:opentype" parsed as
    /// true. Any exception, including one from loading, makes the answer false.
    /// </summary>
    public static bool HasOpenTypeProperties(ServiceContext context, ODataRequest table, UriResolver resolver,
        ColumnFilter columns) {
      try {
        if (table == null) {
          table = UriFormatter.GetTableInfo(context, resolver.GetCatalog(), resolver.GetSchema(),
              resolver.GetTableName(), true, false);
        }

        if (StringUtil.ParseBool(table.GetAttribute("other:opentype"), false)) {
          return true;
        }

        if (columns == null) {
          columns = UriFormatter.GetColumnBatch(context, resolver.GetCatalog(), resolver.GetSchema(),
              resolver.GetTableName());
        }

        foreach (ColumnInfo column in columns.GetColumns()) {
          if (StringUtil.ParseBool(column.GetAttribute("other:opentype"), false)) {
            return true;
          }
        }
      } catch (Exception) {
        return false;
      }

      return false;
    }

    /// <summary>
    /// Reads the DefaultFlag connection property, falling back to false when it is not set.
    /// </summary>
    public static bool HasDefaultFlag(DriverConnection connection) {
      return connection.GetBooleanProperty(ColumnKind.DefaultFlag, false);
    }

    /// <summary>
    /// Drops the query string and a single trailing slash, then keeps the text after the last '/'.
    /// So "svc/Orders/?$top=1" gives "Orders", and a string with no slash is returned whole.
    /// </summary>
    public static string GetLastUriSegment(string uri) {
      if (uri.Contains("?")) {
        uri = StringHelper2.Slice(uri, 0, uri.IndexOf('?'));
      }

      if (uri.EndsWith("/")) {
        uri = StringHelper2.Slice(uri, 0, uri.Length - 1);
      }

      return StringHelper2.SliceFrom(uri, uri.LastIndexOf('/') + 1);
    }

  }
}
