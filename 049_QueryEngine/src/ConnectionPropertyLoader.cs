/*
 * Turns a JSON description of connection settings into two lists of ConfigProperty objects and
 * shows them in a WinForms PropertyGrid. LoadFromJson empties both lists, walks the "basic" and
 * "advanced" sections through a JsonPathReader, and fills one PropertyDraft per property object.
 * CreateProperty turns each draft into a ConfigProperty with component-model attributes such as
 * Browsable, DefaultValue, sort order, editors and converters, then adds it to the basic list if
 * it is hierarchical and to the advanced list otherwise. After parsing, the loader checks that
 * advanced names are unique and that every basic name also appears in the advanced list. When the
 * grid asks for properties, ConfigPropertyCollection builds a cached visible list and dependency
 * rules keyed by property id, and hides any hierarchical child whose parent lacks the expected
 * value. ConfigPropertyConverter orders the properties by sort index and then by name.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace QueryEngine {
internal sealed class ConnectionPropertyLoader
{
  /// <summary>
  /// Holds the hierarchical properties, those parsed with isHierarchy true. It is null until
  /// LoadFromJson runs, and each load replaces it.
  /// </summary>
  private ConnectionPropertyLoader.ConfigPropertyCollection basicProperties = null;
  /// <summary>
  /// Holds the non-hierarchical properties from the "advanced" groups. LoadFromJson also checks
  /// basic names against this list.
  /// </summary>
  private ConnectionPropertyLoader.ConfigPropertyCollection advancedProperties = null;

  /// <summary>
  /// Splits the list on commas, trims each entry and compares it ordinally, ignoring case. For
  /// example, "b" in "a, B ,c" gives true. If either argument is null or empty, the result is
  /// false.
  /// </summary>
  public static bool ListContainsValue(string value, string list)
  {
    bool returnValue = false;
    if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(list)) {
      string[] strValues = list.Split(',');
      foreach (string strValue in strValues) {
        if (string.Equals(strValue.Trim(), value, System.StringComparison.OrdinalIgnoreCase)) {
          return true;
        }
      }
    }
    return returnValue;
  }
  /// <summary>
  /// Works like ListContainsValue but splits on single spaces; CreateProperty uses it to find
  /// editor keywords in the "etc" text. For example, "MULTILINE" in "x multiline" gives true. Runs
  /// of spaces yield empty entries, which cannot match the non-empty value.
  /// </summary>
  public static bool SpaceListContainsValue(string value, string list)
  {
    bool returnValue = false;
    if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(list)) {
      string[] strValues = list.Split(' ');
      foreach (string strValue in strValues) {
        if (string.Equals(strValue.Trim(), value, System.StringComparison.OrdinalIgnoreCase)) {
          return true;
        }
      }
    }
    return returnValue;
  }

  /// <summary>
  /// A null input stays null whatever the type. Numbers and booleans are parsed with the invariant
  /// culture, so malformed text throws from Convert. For example, "3000000000" overflows Int32 but
  /// parses as Int64, and "" throws for any non-string type. Any type code other than the four
  /// listed returns the string unchanged.
  /// </summary>
  public static object ConvertStringToType(string value, System.Type type)
  {
    object returnValue = null;
    if (value == null) {
      return returnValue;
    }
		switch (System.Type.GetTypeCode(type)) {
		case System.TypeCode.String:
      returnValue = value;
      break;
    case System.TypeCode.Int32:
      returnValue = System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
      break;
    case System.TypeCode.Int64:
      returnValue = System.Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
      break;
    case System.TypeCode.Boolean:
      returnValue = System.Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
      break;
    default:
      returnValue = value;
      break;
    }

    return returnValue;

  }

  /// <summary>
  /// Both lists are replaced before anything else, so null or empty JSON leaves two empty, non-null
  /// lists rather than the lists from an earlier load.
  /// </summary>
  public void LoadFromJson(string json)
  {
    this.basicProperties = new ConnectionPropertyLoader.ConfigPropertyCollection();
    this.advancedProperties = new ConnectionPropertyLoader.ConfigPropertyCollection();

    if (string.IsNullOrEmpty(json)) {
      return;
    }

    this.ParseJson(json);
    // CountProperties compares names without regard to case, so "Host" and "host" in the advanced
    // list count as duplicates. Both lists are emptied before the throw, so a caught failure does
    // not leave this check's results behind.
    for (int i = 0; i < this.advancedProperties.Count; i++)
    {
      ConnectionPropertyLoader.ConfigProperty property = this.advancedProperties.GetPropertyAt(i);
      int count = this.advancedProperties.CountProperties(property.GetPropertyName());
      if (count > 1) {
        this.basicProperties = new ConnectionPropertyLoader.ConfigPropertyCollection();
        this.advancedProperties = new ConnectionPropertyLoader.ConfigPropertyCollection();
        throw new System.Exception("Property name '" + property.GetPropertyName() + "' exists more than once in the advanced properties list.");
      }
    }
    // Every hierarchical name must also exist, ignoring case, as an advanced property; otherwise
    // both lists are emptied and loading fails.
    for (int i = 0; i < this.basicProperties.Count; i++)
    {
      ConnectionPropertyLoader.ConfigProperty property = this.basicProperties.GetPropertyAt(i);
      bool boolExists = this.advancedProperties.ContainsProperty(property.GetPropertyName());
      if (!boolExists) {
        this.basicProperties = new ConnectionPropertyLoader.ConfigPropertyCollection();
        this.advancedProperties = new ConnectionPropertyLoader.ConfigPropertyCollection();
        throw new System.Exception("Basic property name '" + property.GetPropertyName() + "' does not exist in the advanced properties list.");
      }
    }
  }

  /// <summary>
  /// Configures the reader with the JSON text, then parses the basic section and then the advanced
  /// section. Each section is parsed only when reader.M accepts its path, and reader.f is called
  /// with that path first.
  /// </summary>
  private void ParseJson(string json)
  {
    JsonPathReader reader = new JsonPathReader();
    reader.i(true);
    reader.q(json);
    reader.p();

    string basicPath = "/json/basic/";
    if (reader.M(basicPath))
    {
      reader.f(basicPath);
      this.ParseBasic(reader);
    }

    string advancedPath = "/json/advanced/";
    if (reader.M(advancedPath))
    {
      reader.f(advancedPath);
      this.ParseAdvanced(reader);
    }
  }

  /// <summary>
  /// One sortIndex is passed by ref to every top-level item and, through recursion, to their nested
  /// children, so numbering runs on across the whole basic section. Item paths use 1-based indices,
  /// for example basePath + "/[1]", then "/[2]". Basic items always get the category "Hierarchy"
  /// and depth 0.
  /// </summary>
  private void ParseBasic(JsonPathReader reader)
  {
    int sortIndex = 0;
    string basePath = reader.t();
    int count = reader.R();
    for (int index = 0; index < count; ++index)
    {
      string itemPath = basePath + "/[" + (index + 1) + "]";
      if (reader.M(itemPath))
      {
        reader.f(itemPath);
        this.ParseProperty(reader, "Hierarchy", 0, true, ref sortIndex, null, null);
      }
    }
  }

  /// <summary>
  /// Each group object gives a category through "name" and a list of properties through
  /// "properties". Keys are handled in the order the reader returns them, so properties read before
  /// "name" keep the empty category. Each property gets the sort index propertyIndex + 1, so
  /// numbering restarts at 1 in every group.
  /// </summary>
  private void ParseAdvanced(JsonPathReader reader)
  {
    string basePath = reader.t();
    int groupCount = reader.R();
    for (int groupIndex = 0; groupIndex < groupCount; ++groupIndex)
    {
      string groupPath = basePath + "/[" + (groupIndex + 1) + "]";
      if (reader.M(groupPath))
      {
        reader.f(groupPath);
        string category = "";
        // The member count is read once, and the group node is restored after "properties", so
        // keys after that one are read from the group.
        int memberCount = reader.R();
        for (int index = 0; index < memberCount; ++index)
        {
          // Group keys are matched without regard to case here, while ParseProperty's switch
          // matches property keys exactly.
          string key = this.Unquote(reader.n(index));
          if (string.Equals("name", key, System.StringComparison.OrdinalIgnoreCase))
          {
            category = this.Unquote(reader.v(index));
          }
          else if ("properties".Equals(key, System.StringComparison.OrdinalIgnoreCase))
          {
            // The reader moves into the properties array to get its length, and each element is
            // then reached by a 1-based index path.
            reader.f(groupPath + "/properties/");
            int propertyCount = reader.R();
            for (int propertyIndex = 0; propertyIndex < propertyCount; ++propertyIndex)
            {
              string propertyPath = groupPath + "/properties/[" + (propertyIndex + 1) + "]";
              if (reader.M(propertyPath))
              {
                reader.f(propertyPath);
                int sortIndex = propertyIndex + 1;
                this.ParseProperty(reader, category, 0, false, ref sortIndex, null, null);
              }
            }
            reader.f(groupPath);
          }
        }
      }
    }
  }

  /// <summary>
  /// Builds one draft from the current reader node, recurses into children defined under
  /// "hierarchyRules", and then creates the property. A node for which reader.R() is 0 produces
  /// nothing.
  /// </summary>
  private void ParseProperty(JsonPathReader reader, string category, int depth, bool isHierarchy, ref int sortIndex, string parentId, object parentValue)
  {
    if (reader.R() == 0) {
      return;
    }


    ConnectionPropertyLoader.PropertyDraft item = new ConnectionPropertyLoader.PropertyDraft();
    item.Category2 = category;
    item.Depth = depth;
    item.IsHierarchy = isHierarchy;
    // Hierarchical items take the next value of the shared counter before their children are
    // parsed. A parent therefore gets, for example, 1 and its first child 2. Non-hierarchical
    // items and their children all reuse the caller's value without changing it.
    if (item.IsHierarchy) {
      ConnectionPropertyLoader.PropertyDraft target = item;
      int next = sortIndex + 1;
      sortIndex = next;
      target.SortIndex = next;
    }
    else
      item.SortIndex = sortIndex;
    item.ParentId = parentId;
    item.ParentValue = parentValue;
    // Only the exact, case-sensitive keys below are used, and unknown keys are ignored. Each value
    // is passed through Unquote and StringUtil.Tv before use. For the three boolean keys,
    // Convert.ToBoolean throws on text that does not parse as a Boolean, which stops the whole
    // load.
    for (int index = 0; index < reader.R(); ++index)
    {
      string key = this.Unquote(reader.n(index));
      string value = StringUtil.Tv(this.Unquote(reader.v(index)));
      switch (key)
      {
      case "name":
        item.Name = value;
        break;
      case "propertyName":
        item.PropertyName = value;
        break;
      case "type":
        item.TypeName = value.Trim();
        break;
      case "alias":
        item.Alias = value;
        break;
      case "description":
        item.Description2 = value;
        break;
      case "placeholder":
        item.Placeholder = value;
        break;
      case "default":
        item.DefaultValue = value;
        break;
      // "enum" holds an array, so its items are read through the reader rather than from the
      // scalar value.
      case "enum":
        item.EnumValues = this.ReadEnumValues(reader);
        break;
      case "sensitivity":
        item.Sensitivity = value.Trim();
        break;
      case "sessionProperty":
        item.SessionProperty = System.Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
        break;
      // A property without a "visible" key keeps the draft's default of false, which later becomes
      // Browsable(false) and keeps it out of the grid.
      case "visible":
        item.Visible = System.Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
        break;
      case "evdefenUserCredential":
        item.EvdefenUserCredential = System.Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
        break;
      case "etc":
        item.ExtraText = value;
        break;
      case "display":
        item.DisplayName2 = value.Trim();
        break;
      }
    }
    // "hierarchyRules" is an object whose keys are rule names. All rule paths are collected first
    // because the second loop moves the reader.
    string currentPath = reader.t();
    if (reader.M(currentPath + "/hierarchyRules/"))
    {
      reader.f(currentPath + "/hierarchyRules/");
      string rulesPath = reader.t();
      List<string> rulePaths = new List<string>();
      for (int index = 0; index < reader.R(); ++index)
      {
        string ruleKey = this.Unquote(reader.n(index));
        rulePaths.Add(rulesPath + "/" + ruleKey + "/");
      }
      foreach (string rulePath in rulePaths)
      {
        if (reader.M(rulePath))
        {
          reader.f(rulePath);
          // The parent's Id is captured before recursion, so each child records this draft as its
          // parent through ParentId.
          string itemId = item.Id;
          string ruleValue = reader.E();
          // Every rule value except "<other>" (matched ignoring case) is appended to
          // AllowedValues, which DependencyRule later uses to decide what "<other>" matches. For
          // example, rules "A", "B" and "<other>" give AllowedValues "A,B".
          if (!"<other>".Equals(ruleValue, System.StringComparison.OrdinalIgnoreCase)) {
            if (string.IsNullOrEmpty(item.AllowedValues))
              item.AllowedValues = ruleValue;
            else
              item.AllowedValues = item.AllowedValues + "," + ruleValue;
          }
          // Child paths are collected before any recursion, because each recursive call
          // repositions the reader.
          string childrenPath = reader.t();
          List<string> childPaths = new List<string>();
          for (int index = 0; index < reader.R(); ++index)
            childPaths.Add(childrenPath + "/[" + (index + 1) + "]/");
          foreach (string childPath in childPaths)
          {
            if (reader.M(childPath))
            {
              reader.f(childPath);
              reader.t();
              // Children go one level deeper and carry this rule's value as ParentValue. They
              // become visible only when the parent's current value satisfies that rule.
              this.ParseProperty(reader, category, depth + 1, isHierarchy, ref sortIndex, itemId, ruleValue);
            }
          }
        }
      }
    }
    // This runs after all children are created, so each child is added to its list before its
    // parent, even though the parent has the lower sort index.
    this.CreateProperty(item);
  }

  /// <summary>
  /// Converts a draft into a ConfigProperty, attaches the attributes the PropertyGrid reads, and
  /// routes it to the basic or advanced list.
  /// </summary>
  private void CreateProperty(ConnectionPropertyLoader.PropertyDraft item)
  {
    System.Type type = this.ResolveType(item.TypeName);
    // The default text is parsed into the resolved type. For example, type "Integer" with default
    // "5" stores the boxed int 5. Unparseable text throws here.
    object defaultValue = ConnectionPropertyLoader.ConvertStringToType(item.DefaultValue, type);
    ConnectionPropertyLoader.ConfigProperty property = new ConnectionPropertyLoader.ConfigProperty(item.PropertyName, item.Name, defaultValue, type, item.Id);
    property.SetAlias(item.Alias);
    property.SetDescription(item.Description2);
    property.SetPlaceholder(item.Placeholder);
    property.SetEnumValues(item.EnumValues);
    property.SetSensitivity(item.Sensitivity);
    property.SetSessionProperty(item.SessionProperty);
    property.SetVisible(item.Visible);
    property.SetEvdefenUserCredential(item.EvdefenUserCredential);
    property.SetExtraText(item.ExtraText);
    property.SetRequirement(item.DisplayName2);
    property.SetCategory(item.Category2);
    property.SetDepth(item.Depth);
    property.SetIsHierarchy(item.IsHierarchy);
    property.SetSortIndex(item.SortIndex);
    property.SetParentId(item.ParentId);
    property.SetParentValue(item.ParentValue);
    property.SetAllowedValues(item.AllowedValues);
    // A string choice list with no default and no current value shows "<Please Select>" instead of
    // a blank. GetCurrentValue falls back to the default, so the two emptiness checks agree in the
    // normal case.
    if (property.GetPropertyType() == typeof (string) && !string.IsNullOrEmpty(property.GetEnumValues()) && (string.IsNullOrEmpty(property.GetDefaultValue() as string) && string.IsNullOrEmpty(property.GetCurrentValue() as string)))
      property.SetCurrentValue((object) "<Please Select>");
    // Browsable follows the "visible" flag. BuildVisibleList drops properties marked
    // Browsable(false).
    property.GetAttributeList().Add((System.Attribute) new System.ComponentModel.BrowsableAttribute(property.GetVisible()));
    property.GetAttributeList().Add((System.Attribute) new ConnectionPropertyLoader.SortOrderAttribute(property.GetSortIndex()));
    // DefaultValueAttribute is added only for a non-null default, which is what lets the grid
    // distinguish changed values from defaults.
    if (property.GetDefaultValue() != null)
      property.GetAttributeList().Add((System.Attribute) new System.ComponentModel.DefaultValueAttribute(property.GetDefaultValue()));
    // Both branches attach the comma-joined choices. Non-boolean properties also get
    // StringListConverter, which reads those choices back from StandardValuesAttribute.
    if (!string.IsNullOrEmpty(property.GetEnumValues()))
    {
      if (property.GetPropertyType() == typeof (bool))
        property.GetAttributeList().Add((System.Attribute) new ConnectionPropertyLoader.StandardValuesAttribute(property.GetEnumValues()));
      else
      {
        property.GetAttributeList().Add((System.Attribute) new ConnectionPropertyLoader.StandardValuesAttribute(property.GetEnumValues()));
        property.GetAttributeList().Add((System.Attribute) new TypeConverterAttribute(typeof (ConnectionPropertyLoader.StringListConverter)));
      }
    }
    // A dependency attribute is attached only to children created under a hierarchy rule, which
    // have both a parent id and a rule value.
    if (!string.IsNullOrEmpty(property.GetParentId()) && property.GetParentValue() != null)
      property.GetAttributeList().Add((System.Attribute) new ConnectionPropertyLoader.DependentValueAttribute(property.GetParentId(), property.GetParentValue()));
    // The "etc" keywords are checked in order: FILESELECTOR, then FOLDERSELECTOR, then MULTILINE.
    // Only the first keyword found sets an editor.
    if (ConnectionPropertyLoader.SpaceListContainsValue("FILESELECTOR", property.GetExtraText()))
      property.GetAttributeList().Add((System.Attribute) new System.ComponentModel.EditorAttribute(typeof (ConnectionPropertyLoader.FileSelectorEditor), typeof (System.Drawing.Design.UITypeEditor)));
    else if (ConnectionPropertyLoader.SpaceListContainsValue("FOLDERSELECTOR", property.GetExtraText()))
      property.GetAttributeList().Add((System.Attribute) new System.ComponentModel.EditorAttribute(typeof (ConnectionPropertyLoader.FolderSelectorEditor), typeof (System.Drawing.Design.UITypeEditor)));
    else if (ConnectionPropertyLoader.SpaceListContainsValue("MULTILINE", property.GetExtraText()))
      property.GetAttributeList().Add((System.Attribute) new System.ComponentModel.EditorAttribute(typeof (System.ComponentModel.Design.MultilineStringEditor), typeof (System.Drawing.Design.UITypeEditor)));
    // Values are masked only when sensitivity equals "PASSWORD", ignoring case.
    if (!string.IsNullOrEmpty(property.GetSensitivity()) && string.Equals(property.GetSensitivity(), "PASSWORD", System.StringComparison.OrdinalIgnoreCase))
      property.GetAttributeList().Add((System.Attribute) new PasswordPropertyTextAttribute(true));
    // RefreshProperties.All makes the grid re-query all properties after an edit, which lets
    // dependent children appear or disappear at once.
    property.GetAttributeList().Add((System.Attribute) new System.ComponentModel.RefreshPropertiesAttribute(RefreshProperties.All));
    if (property.GetIsHierarchy())
      this.basicProperties.AddProperty(property);
    else
      this.advancedProperties.AddProperty(property);
  }

  /// <summary>
  /// A value beginning with a double quote loses its first and last character, so "\"abc\"" becomes
  /// "abc". Any other value is returned as it is.
  /// </summary>
  private string Unquote(string value)
  {
    if (value.StartsWith("\"") && value.StartsWith("\""))
      value = value.Substring(1, value.Length - 2);
    return value;
  }

  /// <summary>
  /// Reads the current node's "enum" array through 1-based element paths, unquotes each item and
  /// joins them with commas; for example, ["a","b"] gives "a,b". The reader is returned to the
  /// saved path so that ParseProperty's key loop can go on from where it was.
  /// </summary>
  private string ReadEnumValues(JsonPathReader reader)
  {
    string originalPath = reader.t();
    string currentPath = reader.t();
    reader.f(currentPath + "/enum/");
    string enumPath = reader.t();
    List<string> values = new List<string>();
    int count = reader.R();
    for (int index = 0; index < count; ++index)
    {
      string valuePath = enumPath + "/[" + (index + 1) + "]/";
      if (reader.M(valuePath))
      {
        reader.f(valuePath);
        values.Add(this.Unquote(reader.J()));
      }
    }
    reader.f(originalPath);
    string result = string.Join(",", values.ToArray());
    return result;
  }

  /// <summary>
  /// Names are matched exactly and are case-sensitive. Null, unknown names and wrong casing such as
  /// "integer" all give string.
  /// </summary>
  private System.Type ResolveType(string typeName)
  {
    System.Type type = typeof (string);
    if (typeName == null)
      return type;
    switch (typeName)
    {
    case "String":
      type = typeof (string);
      break;
    case "Integer":
      type = typeof (int);
      break;
    case "Long":
      type = typeof (long);
      break;
    case "Boolean":
      type = typeof (bool);
      break;
    default:
      type = typeof (string);
      break;
    }
    return type;
  }

  /// <summary>
  /// Returns null before the first LoadFromJson and an empty list after a failed validation.
  /// </summary>
  public ConnectionPropertyLoader.ConfigPropertyCollection GetBasicProperties()
  {
    return this.basicProperties;
  }

  public ConnectionPropertyLoader.ConfigPropertyCollection GetAdvancedProperties()
  {
    return this.advancedProperties;
  }

  /// <summary>
  /// A mutable holder filled key by key while parsing. Its Id is an upper-case GUID created at
  /// construction. Children keep that Id as ParentId, and DependencyRule later looks the parent up
  /// by it.
  /// </summary>
  private sealed class PropertyDraft
  {
    public string Name;
    public string PropertyName;
    public string TypeName;
    public string Alias;
    public string Description2;
    public string Placeholder;
    public string DefaultValue;
    public string EnumValues;
    public string Sensitivity;
    public bool SessionProperty;
    public bool Visible;
    public bool EvdefenUserCredential;
    public string ExtraText;
    public string DisplayName2;
    public string Category2;
    public int Depth;
    public bool IsHierarchy;
    public int SortIndex;
    public string ParentId;
    public object ParentValue;
    public readonly string Id;
    public string AllowedValues;

    public PropertyDraft()
    {
      this.Id = System.Guid.NewGuid().ToString().ToUpper();
    }
  }

  /// <summary>
  /// The runtime model of one connection setting: definition values, a lazily defaulted current
  /// value, and the attribute list that the descriptor passes to the grid.
  /// </summary>
  public sealed class ConfigProperty : System.Collections.CollectionBase
  {
    private string name;
    private string propertyName;
    private string alias;
    private string description;
    private string placeholder;
    private string enumValues;
    private string sensitivity;
    private bool sessionProperty;
    private bool evdefenUserCredential;
    private string extraText;
    private string requirement;
    private string category;
    private int depth;
    private bool isHierarchy;
    private int sortIndex;
    private string allowedValues;
    private string id;
    /// <summary>
    /// Non-hierarchical properties show their plain name. Hierarchical ones are indented six spaces
    /// per depth level and get " *" when the requirement, taken from the JSON "display" key, is
    /// "RequiredBasic". For example, depth 2 and name "Port" give twelve spaces plus "Port *".
    /// </summary>
    public string GetDisplayLabel()
    {
      if (!this.isHierarchy)
        return this.name;
      string indentUnit = "      ";
      string indent = "";
      for (int index = 0; index < this.depth; ++index)
        indent += indentUnit;
      if (!string.IsNullOrEmpty(this.requirement) && string.Equals(this.requirement, "RequiredBasic", System.StringComparison.OrdinalIgnoreCase))
        return indent + this.name + " *";
      return indent + this.name;
    }
    public string GetPropertyName()
    {
      return this.propertyName;
    }
    public System.Type GetPropertyType()
    {
      return this.propertyType;
    }
    public void SetAlias(string value)
    {
      this.alias = value;
    }
    public string GetDescription()
    {
      return this.description;
    }
    public void SetDescription(string value)
    {
      this.description = value;
    }
    public void SetPlaceholder(string value)
    {
      this.placeholder = value;
    }
    public object GetDefaultValue()
    {
      return this.defaultValue;
    }
    public string GetEnumValues()
    {
      return this.enumValues;
    }
    public void SetEnumValues(string value)
    {
      this.enumValues = value;
    }
    public string GetSensitivity()
    {
      return this.sensitivity;
    }
    public void SetSensitivity(string value)
    {
      this.sensitivity = value;
    }
    public void SetSessionProperty(bool value)
    {
      this.sessionProperty = value;
    }
    public bool GetVisible()
    {
      return this.visible;
    }
    public void SetVisible(bool value)
    {
      this.visible = value;
    }
    public void SetEvdefenUserCredential(bool value)
    {
      this.evdefenUserCredential = value;
    }
    public string GetExtraText()
    {
      return this.extraText;
    }
    public void SetExtraText(string value)
    {
      this.extraText = value;
    }
    public void SetRequirement(string value)
    {
      this.requirement = value;
    }
    /// <summary>
    /// The first read with no current value copies the default into the current value, so later
    /// reads return that copy. Setting null and reading again restores the default.
    /// </summary>
    public object GetCurrentValue()
    {
      if (this.currentValue == null && this.defaultValue != null)
        this.currentValue = this.defaultValue;
      return this.currentValue;
    }
    public void SetCurrentValue(object value)
    {
      this.currentValue = value;
    }
    public bool GetReadOnly()
    {
      return this.readOnly;
    }
    public void SetReadOnly(bool value)
    {
      this.readOnly = value;
    }
    public string GetCategory()
    {
      return this.category;
    }
    public void SetCategory(string value)
    {
      this.category = value;
    }
    public void SetDepth(int value)
    {
      this.depth = value;
    }
    public bool GetIsHierarchy()
    {
      return this.isHierarchy;
    }
    public void SetIsHierarchy(bool value)
    {
      this.isHierarchy = value;
    }
    public int GetSortIndex()
    {
      return this.sortIndex;
    }
    public void SetSortIndex(int value)
    {
      this.sortIndex = value;
    }
    public string GetParentId()
    {
      return this.parentId;
    }
    public void SetParentId(string value)
    {
      this.parentId = value;
    }
    public object GetParentValue()
    {
      return this.parentValue;
    }
    public void SetParentValue(object value)
    {
      this.parentValue = value;
    }
    /// <summary>
    /// Returns the live list itself, so CreateProperty can add attributes to it directly.
    /// </summary>
    public List<System.Attribute> GetAttributeList()
    {
      return this.attributes;
    }
    public string GetAllowedValues()
    {
      return this.allowedValues;
    }
    public void SetAllowedValues(string value)
    {
      this.allowedValues = value;
    }
    public string GetId()
    {
      return this.id;
    }

    /// <summary>
    /// The property type is object only until the constructor stores the resolved type.
    /// </summary>
    private System.Type propertyType = typeof (object);
    private object defaultValue = null;
    /// <summary>
    /// Visibility is off unless SetVisible turns it on.
    /// </summary>
    private bool visible = false;
    private object currentValue = null;
    private bool readOnly = false;
    private string parentId = null;
    private object parentValue = null;
    private List<System.Attribute> attributes = new List<System.Attribute>();

    /// <summary>
    /// Stores the identifying values. Every other setting comes from CreateProperty's setter calls
    /// after construction.
    /// </summary>
    public ConfigProperty(string propertyName, string name, object defaultValue, System.Type propertyType, string id)
    {
      this.propertyName = propertyName;
      this.name = name;
      this.defaultValue = defaultValue;
      this.propertyType = propertyType;
      this.id = id;
    }
  }

  /// <summary>
  /// Presents one ConfigProperty to the PropertyGrid. The descriptor's name is the property name,
  /// and values are read and written on the ConfigProperty, not on the component argument.
  /// </summary>
  public sealed class ConfigPropertyDescriptor : System.ComponentModel.PropertyDescriptor
  {
    private ConnectionPropertyLoader.ConfigProperty property = null;

    public ConnectionPropertyLoader.ConfigProperty GetConfigProperty()
    {
      return this.property;
    }

    public ConfigPropertyDescriptor(ConnectionPropertyLoader.ConfigProperty property, System.Attribute[] attributes)
      : base(property.GetPropertyName(), attributes)
    {
      this.property = property;
    }

    public override string Category
    {
      get
      {
        if (string.IsNullOrEmpty(this.property.GetCategory()))
          return base.Category;
        return this.property.GetCategory();
      }
    }

    /// <summary>
    /// Uses the indented, possibly starred label from GetDisplayLabel, so the grid shows the
    /// hierarchy by indentation.
    /// </summary>
    public override string DisplayName
    {
      get
      {
        if (string.IsNullOrEmpty(this.property.GetDisplayLabel()))
          return base.DisplayName;
        return this.property.GetDisplayLabel();
      }
    }

    public override string Description
    {
      get
      {
        if (string.IsNullOrEmpty(this.property.GetDescription()))
          return base.Description;
        return this.property.GetDescription();
      }
    }

    public override System.Type ComponentType
    {
      get
      {
        return this.property.GetType();
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return this.property.GetReadOnly();
      }
    }

    public override System.Type PropertyType
    {
      get
      {
        return this.property.GetPropertyType();
      }
    }

    /// <summary>
    /// Reset is offered only when the current value is non-null and differs from the default. A
    /// null default with a non-null value counts as different.
    /// </summary>
    public override bool CanResetValue(object component)
    {
      object obj = this.GetValue(component);
      if (obj == null)
        return false;
      return !obj.Equals(this.property.GetDefaultValue());
    }

    public override object GetValue(object component)
    {
      return this.property.GetCurrentValue();
    }

    public override void ResetValue(object component)
    {
      this.property.SetCurrentValue(this.property.GetDefaultValue());
    }

    public override void SetValue(object component, object value)
    {
      this.property.SetCurrentValue(value);
    }

    /// <summary>
    /// Returns false whenever either the default or the current value is null. Otherwise it returns
    /// true only when the value differs from the default.
    /// </summary>
    public override bool ShouldSerializeValue(object component)
    {
      object obj = this.GetValue(component);
      if (this.property.GetDefaultValue() != null && obj != null)
        return !obj.Equals(this.property.GetDefaultValue());
      return false;
    }
  }

  /// <summary>
  /// A property bag whose entries appear to the grid as its own properties through
  /// ICustomTypeDescriptor. ConfigPropertyConverter supplies their order.
  /// </summary>
  [TypeConverter(typeof (ConnectionPropertyLoader.ConfigPropertyConverter))]
  [DefaultProperty("")]
  [System.Reflection.DefaultMember("Item")]
  public sealed class ConfigPropertyCollection : System.Collections.CollectionBase, System.ComponentModel.ICustomTypeDescriptor
  {
    /// <summary>
    /// Built once on the first GetProperties call. Properties added after that do not appear.
    /// </summary>
    private System.Collections.Generic.List<ConnectionPropertyLoader.ConfigProperty> visibleProperties = null;
    /// <summary>
    /// Set through SetProvider. ConfigPropertyConverter reads its PropertySort to choose between
    /// its own order and the base converter's.
    /// </summary>
    private global::TypeDescriptionProvider provider;

    public global::TypeDescriptionProvider GetProvider()
    {
      return this.provider;
    }
    public void SetProvider(global::TypeDescriptionProvider value)
    {
      this.provider = value;
    }

    /// <summary>
    /// Keeps browsable properties. For each dependent one, it finds the controlling parent by id in
    /// this same list and registers a rule keyed by the dependent's id. A dependent whose parent is
    /// missing from this list is left out of the visible list entirely.
    /// </summary>
    private void BuildVisibleList()
    {
      if (this.visibleProperties != null)
        return;
      this.visibleProperties = new List<ConnectionPropertyLoader.ConfigProperty>();
      for (int index = 0; index < this.List.Count; ++index)
      {
        ConnectionPropertyLoader.ConfigProperty property = (ConnectionPropertyLoader.ConfigProperty) this.List[index];
        System.ComponentModel.BrowsableAttribute browsableAttribute = this.FindAttribute<System.ComponentModel.BrowsableAttribute>(property);
        if (browsableAttribute == null || browsableAttribute.Browsable)
        {
          ConnectionPropertyLoader.DependentValueAttribute dependentAttribute = this.FindAttribute<ConnectionPropertyLoader.DependentValueAttribute>(property);
          if (dependentAttribute != null)
          {
            ConnectionPropertyLoader.ConfigProperty controller = this.FindById(dependentAttribute.ControllerName);
            if (controller == null)
              continue;
            this.dependencyRules.Add((object) property.GetId(), (object) new ConnectionPropertyLoader.ConfigPropertyCollection.DependencyRule(property, controller, dependentAttribute.ControllerValue));
          }
          this.visibleProperties.Add(property);
        }
      }
    }

    /// <summary>
    /// Visibility is checked up the chain of controllers. If C depends on B and B on A, C shows
    /// only when C's rule holds, B's rule holds and A has no rule or its rule holds.
    /// </summary>
    public bool IsPropertyVisible(ConnectionPropertyLoader.ConfigProperty property)
    {
      if (this.dependencyRules.ContainsKey((object) property.GetId()))
      {
        ConnectionPropertyLoader.ConfigPropertyCollection.DependencyRule rule = (ConnectionPropertyLoader.ConfigPropertyCollection.DependencyRule) this.dependencyRules[(object) property.GetId()];
        if (rule.IsSatisfied())
          return this.IsPropertyVisible(rule.Controller);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns the first attribute of type T in the property's list, or null if there is none.
    /// </summary>
    private T FindAttribute<T>(ConnectionPropertyLoader.ConfigProperty property) where T : System.Attribute
    {
      foreach (System.Attribute attribute in property.GetAttributeList())
      {
        if (attribute is T)
          return attribute as T;
      }
      return default (T);
    }

    public void AddProperty(ConnectionPropertyLoader.ConfigProperty property)
    {
      this.List.Add((object) property);
    }

    public ConnectionPropertyLoader.ConfigProperty GetPropertyAt(int index)
    {
      return (ConnectionPropertyLoader.ConfigProperty) this.List[index];
    }

    /// <summary>
    /// Names are compared without regard to case. A null name throws, because Equals is called on
    /// it.
    /// </summary>
    public bool ContainsProperty(string name)
    {
      for (int index = 0; index < this.List.Count; ++index)
      {
        ConnectionPropertyLoader.ConfigProperty property = (ConnectionPropertyLoader.ConfigProperty) this.List[index];
        if (name.Equals(property.GetPropertyName(), System.StringComparison.OrdinalIgnoreCase))
          return true;
      }
      return false;
    }

    public int CountProperties(string name)
    {
      int num = 0;
      for (int index = 0; index < this.List.Count; ++index)
      {
        ConnectionPropertyLoader.ConfigProperty property = (ConnectionPropertyLoader.ConfigProperty) this.List[index];
        if (name.Equals(property.GetPropertyName(), System.StringComparison.OrdinalIgnoreCase))
          ++num;
      }
      return num;
    }

    /// <summary>
    /// Ids are GUID strings compared ignoring case. Null or empty input gives null.
    /// </summary>
    public ConnectionPropertyLoader.ConfigProperty FindById(string id)
    {
      if (string.IsNullOrEmpty(id))
        return null;
      for (int index = 0; index < this.List.Count; ++index)
      {
        ConnectionPropertyLoader.ConfigProperty property = (ConnectionPropertyLoader.ConfigProperty) this.List[index];
        if (id.Equals(property.GetId(), System.StringComparison.OrdinalIgnoreCase))
          return property;
      }
      return null;
    }

    public ConnectionPropertyLoader.ConfigProperty FindByName(string name)
    {
      if (string.IsNullOrEmpty(name))
        return null;
      for (int index = 0; index < this.List.Count; ++index)
      {
        ConnectionPropertyLoader.ConfigProperty property = (ConnectionPropertyLoader.ConfigProperty) this.List[index];
        if (name.Equals(property.GetPropertyName(), System.StringComparison.OrdinalIgnoreCase))
          return property;
      }
      return null;
    }

    /// <summary>
    /// Returns every property with the name, ignoring case. Null or empty input gives an empty
    /// list, not null.
    /// </summary>
    public System.Collections.Generic.List<ConnectionPropertyLoader.ConfigProperty> FindAllByName(string name)
    {
      System.Collections.Generic.List<ConnectionPropertyLoader.ConfigProperty> objList = new System.Collections.Generic.List<ConnectionPropertyLoader.ConfigProperty>();
      if (string.IsNullOrEmpty(name))
        return objList;
      for (int index = 0; index < this.List.Count; ++index)
      {
        ConnectionPropertyLoader.ConfigProperty property = (ConnectionPropertyLoader.ConfigProperty) this.List[index];
        if (name.Equals(property.GetPropertyName(), System.StringComparison.OrdinalIgnoreCase))
          objList.Add(property);
      }
      return objList;
    }

    /// <summary>
    /// These passthroughs give true as the last argument so that TypeDescriptor uses default
    /// reflection rather than calling back into this ICustomTypeDescriptor.
    /// </summary>
    public System.ComponentModel.AttributeCollection GetAttributes()
    {
      return TypeDescriptor.GetAttributes((object) this, true);
    }

    public string GetClassName()
    {
      return TypeDescriptor.GetClassName((object) this, true);
    }

    public string GetComponentName()
    {
      return TypeDescriptor.GetComponentName((object) this, true);
    }

    public System.ComponentModel.TypeConverter GetConverter()
    {
      return TypeDescriptor.GetConverter((object) this, true);
    }

    public System.ComponentModel.EventDescriptor GetDefaultEvent()
    {
      return TypeDescriptor.GetDefaultEvent((object) this, true);
    }

    public System.ComponentModel.PropertyDescriptor GetDefaultProperty()
    {
      return TypeDescriptor.GetDefaultProperty((object) this, true);
    }

    public object GetEditor(System.Type editorBaseType)
    {
      return TypeDescriptor.GetEditor((object) this, editorBaseType, true);
    }

    public System.ComponentModel.EventDescriptorCollection GetEvents()
    {
      return TypeDescriptor.GetEvents((object) this, true);
    }

    public System.ComponentModel.EventDescriptorCollection GetEvents(System.Attribute[] attributes)
    {
      return TypeDescriptor.GetEvents((object) this, attributes, true);
    }

    /// <summary>
    /// The collection owns every descriptor, and the descriptors ignore the component argument
    /// anyway.
    /// </summary>
    public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor descriptor)
    {
      return (object) this;
    }

    public System.ComponentModel.PropertyDescriptorCollection GetProperties()
    {
      return this.GetProperties(new System.Attribute[0]);
    }

    /// <summary>
    /// The attribute filter is not applied. Descriptors are rebuilt on every call, so hierarchical
    /// visibility reflects current values after each refresh, while advanced properties are always
    /// included.
    /// </summary>
    public System.ComponentModel.PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
    {
      this.BuildVisibleList();
      System.ComponentModel.PropertyDescriptorCollection descriptorCollection = new System.ComponentModel.PropertyDescriptorCollection((System.ComponentModel.PropertyDescriptor[]) null);
      foreach (ConnectionPropertyLoader.ConfigProperty property in this.visibleProperties)
      {
        ConnectionPropertyLoader.ConfigPropertyDescriptor descriptor = new ConnectionPropertyLoader.ConfigPropertyDescriptor(property, property.GetAttributeList().ToArray());
        if (property.GetIsHierarchy())
        {
          bool boolValid = this.IsPropertyVisible(property);
          if (boolValid) {
            descriptorCollection.Add((System.ComponentModel.PropertyDescriptor) descriptor);
          }
        }
        else
          descriptorCollection.Add((System.ComponentModel.PropertyDescriptor) descriptor);
      }
      return descriptorCollection;
    }

    /// <summary>
    /// Maps a dependent property's id to its DependencyRule. BuildVisibleList fills it.
    /// </summary>
    private System.Collections.Hashtable dependencyRules = new System.Collections.Hashtable();

	  /// <summary>
	  /// Links a dependent property to its controlling parent and the parent value that makes the
	  /// dependent visible.
	  /// </summary>
	  private sealed class DependencyRule
	  {
	    public readonly ConnectionPropertyLoader.ConfigProperty Dependent;
	    public readonly ConnectionPropertyLoader.ConfigProperty Controller;
	    public readonly object ExpectedValue;

	    public DependencyRule(ConnectionPropertyLoader.ConfigProperty dependent, ConnectionPropertyLoader.ConfigProperty controller, object expectedValue)
	    {
	      this.Dependent = dependent;
	      this.Controller = controller;
	      this.ExpectedValue = expectedValue;
	    }

	    /// <summary>
	    /// Shapes the expected value to match the controller's type. For a bool controller, the
	    /// text is converted to bool. For a string controller, text containing a comma becomes an
	    /// array. Trim applies to the whole string before the split, so "a, b" yields "a" and " b".
	    /// </summary>
	    private object ConvertExpectedValue(object value, System.Type type)
	    {
			if (type == typeof (bool))
			  return (object) System.Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
			if (type == typeof (string))
			{
			  string str = System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			  if (str.IndexOf(',') >= 0)
				return (object) str.Trim().Split(',');
			  return (object) str;
			}
			return value;
	    }

	    /// <summary>
	    /// Compares the controller's current value with the expected one. Bool values must be
	    /// equal. Strings match ignoring case. An array matches if any element equals the value.
	    /// Any other shape gives false.
	    /// </summary>
	    public bool IsSatisfied()
	    {
	      object currentValue = this.Controller.GetCurrentValue();
	      object expected = this.ConvertExpectedValue(this.ExpectedValue, this.Controller.GetPropertyType());
	      switch (expected)
	      {
	        case bool flag1:
	          return object.Equals((object) flag1, currentValue);
	        case string _:
	          if (string.Equals(expected as string, currentValue as string, System.StringComparison.OrdinalIgnoreCase))
	            return true;
	          // "<other>" matches any current value not listed in the controller's AllowedValues.
	          // With "A,B", a current value of "C" matches and "a" does not, because the listed
	          // entries are compared ignoring case.
	          if ("<other>".Equals(expected) && !string.IsNullOrEmpty(this.Controller.GetAllowedValues()))
	          {
	            bool flag2 = false;
	            foreach (string str in this.Controller.GetAllowedValues().Split(','))
	            {
	              if (str.Trim().Equals(currentValue as string, System.StringComparison.OrdinalIgnoreCase))
	              {
	                flag2 = true;
	                break;
	              }
	            }
	            return !flag2;
	          }
	          break;
	        case string[] _:
	          foreach (string str in (string[]) expected)
	          {
	            if (string.Equals(str, currentValue as string, System.StringComparison.OrdinalIgnoreCase))
	              return true;
	          }
	          break;
	      }
	      return false;
	    }
	  }
  }

  /// <summary>
  /// Orders the collection's properties by SortOrderAttribute and then by name. When the provider's
  /// PropertySort is Alphabetical, it is none of the three values listed, so the base converter's
  /// properties are returned.
  /// </summary>
  private sealed class ConfigPropertyConverter : System.ComponentModel.ExpandableObjectConverter
  {
    public override bool GetPropertiesSupported(System.ComponentModel.ITypeDescriptorContext context)
    {
      return true;
    }

    public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, System.Attribute[] attributes)
    {
      if (value != null && value.GetType() == typeof (ConnectionPropertyLoader.ConfigPropertyCollection))
      {
        ConnectionPropertyLoader.ConfigPropertyCollection collection = (ConnectionPropertyLoader.ConfigPropertyCollection) value;
        if (collection.GetProvider() != null && !(collection.GetProvider().PropertySort == System.Windows.Forms.PropertySort.NoSort || collection.GetProvider().PropertySort == System.Windows.Forms.PropertySort.Categorized || collection.GetProvider().PropertySort == System.Windows.Forms.PropertySort.CategorizedAlphabetical))
          return base.GetProperties(context, value, attributes);
      }
      System.ComponentModel.PropertyDescriptorCollection properties = System.ComponentModel.TypeDescriptor.GetProperties(value, attributes);
      System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
      foreach (System.ComponentModel.PropertyDescriptor propertyDescriptor in properties)
      {
        // Properties without a sort order get 0 and therefore come before every parsed property,
        // whose indices start at 1.
        System.Attribute attribute = propertyDescriptor.Attributes[typeof (ConnectionPropertyLoader.SortOrderAttribute)];
        if (attribute != null)
        {
          ConnectionPropertyLoader.SortOrderAttribute sortOrder = (ConnectionPropertyLoader.SortOrderAttribute) attribute;
          arrayList.Add((object) new ConnectionPropertyLoader.SortKey(propertyDescriptor.Name, sortOrder.GetOrder()));
        }
        else
          arrayList.Add((object) new ConnectionPropertyLoader.SortKey(propertyDescriptor.Name, 0));
      }
      arrayList.Sort();
      System.Collections.ArrayList arrayList2 = new System.Collections.ArrayList();
      foreach (ConnectionPropertyLoader.SortKey sortKey in arrayList)
        arrayList2.Add((object) sortKey.GetName());
      // Sort with a name array puts the named descriptors in that order.
      return properties.Sort((string[]) arrayList2.ToArray(typeof (string)));
    }
  }

  [System.AttributeUsage(System.AttributeTargets.Property)]
  private sealed class SortOrderAttribute : System.Attribute
  {
    private int order;

    public int GetOrder()
    {
      return this.order;
    }

    public SortOrderAttribute(int order)
    {
      this.order = order;
    }
  }

  /// <summary>
  /// Orders keys by ascending sort index and breaks ties with string.Compare on the names. For
  /// example, (1,"b") comes before (2,"a"), and (1,"a") before (1,"b").
  /// </summary>
  private sealed class SortKey : System.IComparable
  {
    private string name = null;
    private int order;

    public string GetName()
    {
      return this.name;
    }

    public SortKey(string name, int order)
    {
      this.name = name;
      this.order = order;
    }

    public int CompareTo(object other)
    {
      int num = ((ConnectionPropertyLoader.SortKey) other).order;
      if (num == this.order)
      {
        string strName = ((ConnectionPropertyLoader.SortKey) other).name;
        return string.Compare(this.name, strName);
      }
      if (num > this.order)
        return -1;
      return 1;
    }
  }

  /// <summary>
  /// Holds the comma-joined choice list that StringListConverter splits for the drop-down.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  private sealed class StandardValuesAttribute : System.Attribute
  {
    private string values;

    public string GetValues()
    {
      return this.values;
    }

    public StandardValuesAttribute(string values)
    {
      this.values = values;
    }
  }

  /// <summary>
  /// ControllerName holds the parent draft's Id, not a property name. BuildVisibleList resolves it
  /// through FindById.
  /// </summary>
  private sealed class DependentValueAttribute : System.Attribute
  {
    public readonly string ControllerName;
    public readonly object ControllerValue;

    public DependentValueAttribute(string controllerName, object controllerValue)
    {
      this.ControllerName = controllerName;
      this.ControllerValue = controllerValue;
    }
  }

  /// <summary>
  /// Passes strings through unchanged in both directions; a value that is not a string becomes
  /// null. The choices come from the property's StandardValuesAttribute, split on commas without
  /// trimming. The base class does not mark them exclusive, so free text is allowed.
  /// </summary>
  private sealed class StringListConverter : System.ComponentModel.TypeConverter
  {
    public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
    {
      return true;
    }

    public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
    {
      return true;
    }

    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
    {
      return (object) (value as string);
    }

    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
      return (object) (value as string);
    }

    public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
    {
      return true;
    }

    public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
    {
      ConnectionPropertyLoader.StandardValuesAttribute standardValues = (ConnectionPropertyLoader.StandardValuesAttribute) context.PropertyDescriptor.Attributes[typeof (ConnectionPropertyLoader.StandardValuesAttribute)];
      if (standardValues != null)
      {
        string values = standardValues.GetValues();
        char[] chArray = new char[1] { ',' };
        return new System.ComponentModel.TypeConverter.StandardValuesCollection((System.Collections.ICollection) values.Split(chArray));
      }
      return base.GetStandardValues(context);
    }
  }

  /// <summary>
  /// Opens a file dialog from the grid. A cancelled dialog returns the old value. CheckFileExists
  /// is false, so a file name that does not exist yet is accepted.
  /// </summary>
  private sealed class FileSelectorEditor : System.Drawing.Design.UITypeEditor
  {
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
    {
      return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
      System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
      openFileDialog.CheckFileExists = false;
      openFileDialog.AutoUpgradeEnabled = false;
      if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        return value;
      return (object) openFileDialog.FileName;
    }
  }

  /// <summary>
  /// Opens ZenraRa.MelmeTroFolderBrowserDialog and returns SelectedPath on OK. Otherwise the old
  /// value is kept.
  /// </summary>
  private sealed class FolderSelectorEditor : System.Drawing.Design.UITypeEditor
  {
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
    {
      return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
      ZenraRa.MelmeTroFolderBrowserDialog folderBrowserDialog = new ZenraRa.MelmeTroFolderBrowserDialog();
      if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        return value;
      return (object) folderBrowserDialog.SelectedPath;
    }
  }
}
}
