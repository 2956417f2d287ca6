/*
 * Turns a stream of JSON Schema parse events, delivered through HandleKey, HandleScalar and
 * HandleEnd, into VG schema objects. Until the tracked path reaches rootPath, keys are only
 * watched; from there a root VG is started and inSchema is set. Container keys such as properties,
 * $defs, items or allOf wrap the pending schema in a SchemaStackEntry handed to schemaStack, while
 * child keys start a fresh currentSchema. End events attach finished children to a stack entry or
 * write scalar and array attributes. Initialize must run first, and depth and recursion
 * bookkeeping let nested properties or dependentSchemas blocks be kept whole.
 */
using System;
using System.Data.SqlTypes;
namespace Archiving
{
  internal class SchemaDocumentBuilder : Vb
  {
    public SchemaDocumentBuilder()
    : base(new WPy().D()) {
    }

    /// <summary>
    /// Picks the single path whose match starts a schema. With no paths the default root is used,
    /// and with two or more an error is thrown. InitializeKeys only runs after rootPath is settled.
    /// </summary>
    public override void Initialize(ItemList2<string> paths)
    {
      // The base type is initialised before rootPath and the key lists are set up here.
      base.Initialize(paths);

      if (paths.GetLength() == 0)
        rootPath = "/json/$jsonSchema";
      else if (paths.GetLength() > 1)
        throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.JsonExtended, "Only 1 repeat xPath supported!"));
      else
        rootPath = paths.GetItem(0);

      InitializeKeys();
    }

    /// <summary>
    /// The order matters: currentPath and tokenType are refreshed and depth adjusted before
    /// dispatch, so handlers see the state that includes this key, and previousToken is only
    /// replaced afterwards so handlers can still read the token before it.
    /// </summary>
    public override void HandleKey(string key)
    {
      base.HandleKey(key);
      // currentPath is rebuilt from anf after base.HandleKey, so it already ends with this key.
      this.currentPath = anf.ToString();
      tokenType = GetTokenType(key);
      // A "{" or "}" key moves depth before the key is processed.
      UpdateDepth(tokenType);
      if (!inSchema)
        ProcessKeyOutsideSchema(key);
      else
        ProcessKeyInSchema(key);
      previousToken = key;
    }

    /// <summary>
    /// Scalars only matter inside a schema. Each scalar whose preceding entry in anm is "[" is
    /// collected into arrayValues, which later consumers take and reset to null.
    /// </summary>
    public override void HandleScalar(string value)
    {
      base.HandleScalar(value);
      if (!inSchema)
        return;
      if (anm.Jv(anm.e() - 1).Equals("[")) {
        // The list is created on the first collected scalar, so consumers treat a null list as "no
        // array seen".
        if (arrayValues == null)
          arrayValues = new ValueList<string>();
        arrayValues.Add(anb);
      }
    }

    /// <summary>
    /// Outside a schema only the base handler runs. Inside, ProcessEnd sees the schema state before
    /// base.HandleEnd, and lastValueType is derived from the token before this end, then
    /// previousToken moves on.
    /// </summary>
    public override void HandleEnd(string key)
    {
      this.currentPath = anf.ToString();
      tokenType = GetTokenType(key);
      UpdateDepth(tokenType);
      if (!inSchema) {
        base.HandleEnd(key);
        return;
      }
      ProcessEnd(key);
      base.HandleEnd(key);
      lastValueType = GetValueType();
      previousToken = key;
    }

    /// <summary>
    /// Classifies what the last value was from the token before it: a "}" gives Y, a token matched
    /// by StringUtil.Nu against "]" gives o, and anything else gives n. ProcessKeyInSchema uses Y
    /// to let a new combinator branch start after a closed object.
    /// </summary>
    private int GetValueType()
    {
      int valueType;
      if (IsCloseBrace(previousToken))
        valueType = JsonValueTypes<JsonValueType>.Y;
      else if (StringUtil.Nu(previousToken, "]"))
        valueType = JsonValueTypes<JsonValueType>.o;
      else
        valueType = JsonValueTypes<JsonValueType>.n;
      return valueType;
    }

    protected internal override void Finish()
    {

    }

    /// <summary>
    /// Handles a key inside a schema: container keys open a new nesting level, direct child keys of
    /// the current container start a new pending schema, and dependentRequired switches the
    /// container without nesting.
    /// </summary>
    private void ProcessKeyInSchema(string key)
    {
      // inRecursion is recomputed on every key, so it only stays set while depth and the container
      // still match a recorded recursion root.
      UpdateRecursionState();
      if ((tokenType == PropertiesToken || IsNestedSchemaContext(tokenType)) && !inRecursion)
      {
        // The first properties or dependentSchemas key seen at an unrecorded depth marks the level
        // below it as a recursion level and remembers the path where it started.
        if (IsRecursiveContainer() && !recursionDepths.Contains(depth))
        {
          inRecursion = true;
          recursionDepths.Add(depth + 1);
          RememberRecursionPath(depth + 1);
        }
        // A new entry is added when schemaStack.b() is 0 or the entry from U() belongs to another
        // container. The pending schema becomes that entry's node, or a fresh VG when none is
        // pending.
        if (this.schemaStack.b() == 0 || !this.schemaStack.U().GetName().Equals(currentContainer))
        {
          this.schemaStack.V(new SchemaStackEntry(currentContainer, this.currentSchema != null ? this.currentSchema : new VG()));
          // Clearing here makes the next child key build its own schema instead of writing into
          // the parent.
          this.currentSchema = null;
        }
        else if (this.schemaStack.U().GetName().Equals(currentContainer) && (tokenType == PropertiesToken || IsNestedSchemaContext(tokenType)) && this.currentSchema != null)
        {
          // Same container again, for example an items block inside a property, so the pending
          // child schema gets its own entry.
          this.schemaStack.V(new SchemaStackEntry(currentContainer, this.currentSchema));
          this.currentSchema = null;
        }
        // The key itself becomes the container that later child keys and ends are matched against.
        currentContainer = key;
        containerType = GetTokenType(currentContainer);
        return;
      }
      // Matches keys that are direct children of the container, with "~empty~" standing in when
      // StringUtil.lS(key) holds. Keys right below a recursion root are skipped.
      if (this.currentPath.EndsWith(currentContainer + "/" + (StringUtil.lS(key) ? "~empty~" : key)) && !IsRecursionRoot(depth - 1))
      {
        // Inside allOf, anyOf or oneOf a new schema only starts right after "{" or after a closed
        // object, so keys of an open branch don't each create a schema.
        if (this.currentSchema == null && (!IsCombinator(containerType) || IsOpenBrace(previousToken) || lastValueType == JsonValueTypes<JsonValueType>.Y))
        {
          this.currentSchema = new VG();
          // For an attribute key outside recursion, X is the path before the first "/key". For
          // example, "/json/$jsonSchema/properties/age/minimum" becomes
          // "/json/$jsonSchema/properties/age". Other keys use the full path.
          this.currentSchema.X = this.attributeKeys.Contains(key) && !inRecursion ? StringHelper.b(this.currentPath, 0, this.currentPath.IndexOf("/" + key)) : this.currentPath;
          // Keys in unnamedKeys leave n unset unless recursing, where every key names its schema.
          if (!unnamedKeys.Contains(key) || inRecursion)
            this.currentSchema.n = key;
        }
      }
      else if (tokenType == DependentRequiredToken)
      {
        currentContainer = key;
        containerType = GetTokenType(currentContainer);
      }
    }

    /// <summary>
    /// Handles an end event inside a schema. Depending on containerType and tokenType it attaches a
    /// finished child, closes a container, stores dependentRequired lists, closes the root, or
    /// writes an attribute.
    /// </summary>
    private void ProcessEnd(string key)
    {
      UpdateRecursionState();
      if (containerType == PropertiesToken || IsNestedSchemaContext(containerType))
      {
        // The end of the container key itself attaches the last child, then restores the enclosing
        // container's name from the entry U() returns.
        if (tokenType == containerType && !inRecursion)
        {
          AttachSchema(key);
          if (containerType == tokenType)
          {
            currentContainer = this.schemaStack.U().GetName();
            containerType = GetTokenType(currentContainer);
          }
        }
        else if ((this.currentPath.EndsWith(currentContainer + "/" + (StringUtil.lS(key) ? "~empty~" : key)) && !IsNestedSchemaContext(tokenType) && (!IsKnownKey(key) || IsCloseBrace(previousToken))) || inRecursion)
        {
          // Reached when the end closes a direct child of the container that is not itself a
          // nested context and is unknown or follows "}", and also whenever recursing. A $ref
          // value is resolved first, then the child is attached and cleared.
          if (tokenType == RefToken)
            this.currentSchema.H = ResolveRef();
          AttachSchema(key);
          this.currentSchema = null;
        }
        else if (IsCombinator(containerType))
        {
          // In a combinator the child is attached either when the pending schema's X equals this
          // path or when the stack entry is itself a combinator branch at this path. Otherwise the
          // end is an attribute.
          if (this.currentSchema != null && this.currentSchema.X.Equals(this.currentPath))
            AttachSchema(key);
          else if (this.schemaStack.b() != 0 && IsCombinator(GetTokenType(this.schemaStack.U().Key)) && this.schemaStack.U().Node.X.Equals(this.currentPath))
            AttachSchema(currentContainer);
          else
            SetAttribute(key);
        }
        else
          SetAttribute(key);
      }
      else if (containerType == DependentRequiredToken)
      {
        if (tokenType == containerType)
        {
          // The collected map goes to the entry from U(), and a new store replaces it so the next
          // dependentRequired block doesn't add to the same map.
          this.schemaStack.U().SetSchemaMap(dependentRequired);
          dependentRequired = new KeyedStore<string, ValueList<string>>();
          currentContainer = this.schemaStack.U().GetName();
          containerType = GetTokenType(currentContainer);
        }
        else if (this.currentPath.EndsWith(currentContainer + "/" + key))
        {
          // Each listed key stores the scalars gathered since its array began, and arrayValues is
          // nulled so the next key starts a new list.
          dependentRequired.e(key, arrayValues);
          arrayValues = null;
        }
      }
      else if (tokenType == RootToken)
      {
        // At the root's end, the node of the entry from U() goes to schemas and inSchema is
        // cleared so ProcessKeyOutsideSchema can find the next root. If reading schemaStack
        // throws, the pending currentSchema is stored instead.
        try
        {
          this.schemas.Add(this.schemaStack.U().GetNode());
          this.schemaStack.A();
          this.inSchema = false;
        }
        catch (System.Exception)
        {
          this.schemas.Add(this.currentSchema);
          this.inSchema = false;
        }
      }
      else if (tokenType == RefToken)
        SetAttribute(key);
      else
        SetAttribute(key);
    }

    /// <summary>
    /// Adds a finished child to the entry that schemaStack.U() returns, using the adder chosen by
    /// containerType. It does nothing when no stack entry matches and no schema is pending.
    /// </summary>
    private void AttachSchema(string key)
    {
      // Taken when nothing is pending and the entry from U() matches this container and key, or
      // the "~empty~" case, and was opened at this path. That entry's own node is then the
      // finished child.
      if ((this.schemaStack.U().GetName().Equals(currentContainer) && this.schemaStack.U().Key.Equals(key) || this.schemaStack.U().Key.Equals(this.schemaStack.U().Name) && this.currentPath.EndsWith("~empty~")) && this.schemaStack.U().Node.X.Equals(this.currentPath) && this.currentSchema == null)
      {
        VG node = this.schemaStack.U().GetNode();
        // After schemaStack.A() the node is passed to the entry U() then returns, not to the one
        // it came from.
        this.schemaStack.A();
        if (containerType == PropertiesToken)
          this.schemaStack.U().AddPrefixItem(node);
        else if (containerType == ItemsToken)
          this.schemaStack.U().AddNotSchema(node);
        else if (containerType == DefinitionsToken)
          this.schemaStack.U().AddNamedSchema(this.currentPath, node);
        else if (containerType == DependentSchemasToken)
          this.schemaStack.U().AddDefinition(node);
        else if (containerType == AllOfToken)
          this.schemaStack.U().AddAllOfSchema(node);
        else if (containerType == AnyOfToken)
          this.schemaStack.U().AddAnyOfSchema(node);
        else if (containerType == OneOfToken)
          this.schemaStack.U().AddPatternSchema(node);
        else if (containerType == ChildrenToken)
          this.schemaStack.U().AddOneOfSchema(node);
        else if (containerType == ContainsToken)
          this.schemaStack.U().AddDependentSchema(node);
      }
      else if (this.currentSchema != null)
      {
        // Otherwise the pending leaf schema is attached to the entry from U(), using the same
        // adder for each containerType.
        if (containerType == PropertiesToken)
          this.schemaStack.U().AddPrefixItem(this.currentSchema);
        else if (containerType == ItemsToken)
          this.schemaStack.U().AddNotSchema(this.currentSchema);
        else if (containerType == DefinitionsToken)
          this.schemaStack.U().AddNamedSchema(this.currentPath, this.currentSchema);
        else if (containerType == DependentSchemasToken)
          this.schemaStack.U().AddDefinition(this.currentSchema);
        else if (containerType == AllOfToken)
          this.schemaStack.U().AddAllOfSchema(this.currentSchema);
        else if (containerType == AnyOfToken)
          this.schemaStack.U().AddAnyOfSchema(this.currentSchema);
        else if (containerType == OneOfToken)
          this.schemaStack.U().AddPatternSchema(this.currentSchema);
        else if (containerType == ChildrenToken)
          this.schemaStack.U().AddOneOfSchema(this.currentSchema);
        else if (containerType == ContainsToken)
          this.schemaStack.U().AddDependentSchema(this.currentSchema);
        // Cleared so the next child key starts its own schema.
        this.currentSchema = null;
      }
    }

    /// <summary>
    /// Writes the value of this end into the pending schema if there is one, otherwise into the
    /// node of the entry from U(). With neither, the value is dropped. Array-valued keywords take
    /// arrayValues and reset it.
    /// </summary>
    private void SetAttribute(string key)
    {
      if (this.currentSchema != null)
      {
        if (tokenType == TypeToken)
        {
          // When StringUtil.lS(anb) holds the type came as an array, and an empty or missing list
          // leaves D null. A scalar type is appended to the existing D.
          if (StringUtil.lS(anb))
          {
            this.currentSchema.D = arrayValues != null && arrayValues.n() > 0 ? arrayValues : null;
            arrayValues = null;
          }
          else
            this.currentSchema.D.Add(anb);
        }
        else if (tokenType == TitleToken)
          this.currentSchema.d = anb;
        else if (tokenType == DescriptionToken)
          this.currentSchema.i = anb;
        else if (tokenType == IdToken)
          this.currentSchema.V = anb;
        else if (tokenType == SchemaToken)
          this.currentSchema.l = anb;
        else if (tokenType == RequiredToken)
        {
          this.currentSchema.p = arrayValues != null && arrayValues.n() > 0 ? arrayValues : null;
          arrayValues = null;
        }
        else if (tokenType == RefToken)
          this.currentSchema.H = ResolveRef();
        else if (IsAttributeKey(key))
          this.currentSchema.amn.e(key, anb);
        else if (IsExtraKey(key))
        {
          this.currentSchema.amq.e(key, GetArrayOrScalarValue());
          arrayValues = null;
        }
      }
      else if (this.schemaStack.b() != 0)
      {
        // Same keyword handling as above, but applied to the stack entry's node, used when the
        // child schema has already been attached or none was started.
        if (tokenType == TypeToken)
        {
          if (StringUtil.lS(anb))
          {
            this.schemaStack.U().Node.D = arrayValues != null && arrayValues.n() > 0 ? arrayValues : null;
            arrayValues = null;
          }
          else
            this.schemaStack.U().Node.D.Add(anb);
        }
        else if (tokenType == TitleToken)
          this.schemaStack.U().Node.d = anb;
        else if (tokenType == DescriptionToken)
          this.schemaStack.U().Node.i = anb;
        else if (tokenType == IdToken)
          this.schemaStack.U().Node.V = anb;
        else if (tokenType == SchemaToken)
          this.schemaStack.U().Node.l = anb;
        else if (tokenType == RequiredToken)
        {
          this.schemaStack.U().Node.p = arrayValues != null && arrayValues.n() > 0 ? arrayValues : null;
          arrayValues = null;
        }
        else if (tokenType == RefToken)
          this.schemaStack.U().Node.H = ResolveRef();
        else if (IsAttributeKey(key))
          this.schemaStack.U().AddStringProperty(key, anb);
        else if (IsExtraKey(key))
        {
          this.schemaStack.U().AddStringItem(key, GetArrayOrScalarValue());
          arrayValues = null;
        }
      }
    }

    /// <summary>
    /// Watches for the schema start: a root-type key or a path equal to rootPath starts an unnamed
    /// root, and a direct non-$ref child of rootPath starts a named one. Either way, any earlier
    /// pending schema is kept in schemas first, and recursion tracking restarts from empty.
    /// </summary>
    private void ProcessKeyOutsideSchema(string key)
    {
      if (tokenType == RootToken || rootPath.Equals(this.currentPath))
      {
        if (this.currentSchema != null)
          this.schemas.Add(this.currentSchema);
        this.currentSchema = new VG();
        this.currentSchema.X = this.currentPath;
        this.inSchema = true;
        currentContainer = "root";
        // containerType 0 equals RootToken, so the matching end closes this schema.
        containerType = 0;
        recursionDepths = new ValueList<int>();
        recursionPaths = new KeyedStore<string, int>();
      }
      else if ((rootPath + "/" + key).Equals(this.currentPath) && tokenType != RefToken)
      {
        if (this.currentSchema != null)
          this.schemas.Add(this.currentSchema);
        this.currentSchema = new VG();
        this.currentSchema.X = this.currentPath;
        this.inSchema = true;
        if (!unnamedKeys.Contains(key))
          this.currentSchema.n = key;
        currentContainer = "root";
        containerType = 0;
        recursionDepths = new ValueList<int>();
        recursionPaths = new KeyedStore<string, int>();
      }
    }

    /// <summary>
    /// Replaces each "#" in anb with the X of the pending schema when schemaStack.b() is 0,
    /// otherwise with the X of the node from U(0). For example, "#/$defs/a" with X
    /// "/json/$jsonSchema" gives "/json/$jsonSchema/$defs/a".
    /// </summary>
    private string ResolveRef()
    {
      string reference = anb.Replace("#", this.schemaStack.b() == 0 ? this.currentSchema.X : this.schemaStack.U(0).Node.X);
      return reference;
    }

    /// <summary>
    /// Only the first level recorded for a path is kept, so revisiting the path can't change it.
    /// </summary>
    private void RememberRecursionPath(int level)
    {
      if (recursionPaths.ContainsKey(this.currentPath))
        return;
      recursionPaths.e(this.currentPath, level);
    }

    /// <summary>
    /// True only when level is recorded and the longest remembered path that StringUtil.da matches
    /// against currentPath was stored with that same level.
    /// </summary>
    private bool IsRecursionRoot(int level)
    {
      if (!recursionDepths.Contains(level))
        return false;
      ParamEnumerator enumerator = recursionPaths.G();
      string bestPath = null;
      while (enumerator.aT())
      {
        string path = (string)enumerator.aR();
        if (StringUtil.da(this.currentPath, path, true))
        {
          if (bestPath == null || bestPath.Length < path.Length)
            bestPath = path;
        }
      }
      if (bestPath != null)
        return level == recursionPaths.e(bestPath);
      return false;
    }

    /// <summary>
    /// Only "{" and "}" keys change depth. It starts at -1, so the first "{" gives 0. Closing also
    /// drops recursion levels deeper than the new depth.
    /// </summary>
    private void UpdateDepth(int type)
    {
      if (type == OpenBraceToken)
        depth++;
      else if (type == CloseBraceToken)
      {
        depth--;
        TrimRecursionDepths();
      }
    }

    /// <summary>
    /// Scans recursionDepths from the end for the last entry not above depth and passes H the index
    /// after it. For example, [2,4,5] at depth 3 stops at index 0, so H gets 1. If nothing exceeds
    /// depth, H isn't called.
    /// </summary>
    private void TrimRecursionDepths()
    {
      int count = recursionDepths.n();
      int index = count - 1;
      while (index >= 0)
      {
        int recordedDepth = recursionDepths.w(index);
        if (recordedDepth <= depth)
          break;
        index--;
      }
      int next = index + 1;
      if (next != count)
      {
        recursionDepths.H(index + 1);
      }
    }

    /// <summary>
    /// Recursion is only active inside a properties container whose depth is a recorded recursion
    /// root.
    /// </summary>
    private void UpdateRecursionState()
    {
      if (recursionDepths.Contains(depth) && containerType == PropertiesToken && IsRecursionRoot(depth))
        inRecursion = true;
      else
        inRecursion = false;
    }

    /// <summary>
    /// Returns anb, or the collected array's text when StringUtil.lS(anb) holds. With no array, an
    /// empty string is returned.
    /// </summary>
    private string GetArrayOrScalarValue()
    {
      string value = StringUtil.lS(anb) ? (arrayValues != null && arrayValues.n() > 0 ? arrayValues.ToString() : "") : anb;
      return value;
    }

    private bool IsRecursiveContainer()
    {
      bool result = (tokenType == PropertiesToken || tokenType == DependentSchemasToken);
      return result;
    }

    /// <summary>
    /// The numbers returned must equal the static token fields below. "json" counts as a root only
    /// when rootPath is "/json", and unknown keys give -1.
    /// </summary>
    private int GetTokenType(string key)
    {
      if (key.Equals("$jsonSchema") || key.Equals("schema") || key.Equals("jsonSchema") || key.Equals("root"))
        return 0;
      else if (key.Equals("properties"))
        return 1;
      else if (key.Equals("id") || key.Equals("$id"))
        return 2;
      else if (key.Equals("type") || key.Equals("bsonType"))
        return 3;
      else if (key.Equals("children"))
        return 4;
      else if (key.Equals("$defs") || key.Equals("definitions"))
        return 5;
      else if (key.Equals("contains"))
        return 6;
      else if (key.Equals("items") || key.Equals("prefixItems"))
        return 7;
      else if (key.Equals("dependentSchemas"))
        return 8;
      else if (key.Equals("dependentRequired"))
        return 9;
      else if (key.Equals("$ref") || key.Equals("$recursiveRef"))
        return 10;
      else if (key.Equals("allOf"))
        return 11;
      else if (key.Equals("anyOf"))
        return 12;
      else if (key.Equals("oneOf"))
        return 13;
      else if (key.Equals("title"))
        return 14;
      else if (key.Equals("description"))
        return 15;
      else if (key.Equals("required"))
        return 16;
      else if (key.Equals("$schema"))
        return 17;
      else if (key.Equals("json") && rootPath.Equals("/json"))
        return 0;
      else if (key.Equals("{"))
        return 18;
      else if (key.Equals("}"))
        return 19;
      else
        return -1;
    }

    /// <summary>
    /// Containers other than properties whose children are whole schemas that get their own stack
    /// entries.
    /// </summary>
    private bool IsNestedSchemaContext(int type)
    {
      bool result = (type == DependentSchemasToken || type == DefinitionsToken || type == ItemsToken || type == AllOfToken || type == AnyOfToken || type == OneOfToken || type == ChildrenToken || type == ContainsToken);
      return result;
    }

    private bool IsCombinator(int type)
    {
      bool result = (type == AllOfToken || type == AnyOfToken || type == OneOfToken);
      return result;
    }

    private bool IsCloseBrace(string token)
    {
      bool result = token.Equals("}");
      return result;
    }

    private bool IsOpenBrace(string token)
    {
      bool result = token.Equals("{");
      return result;
    }

    private bool IsAttributeKey(string key)
    {
      bool result = this.attributeKeys.Contains(key);
      return result;
    }

    /// <summary>
    /// Extra keys exclude "}" and anything StringUtil.dp matches in the three-entry array, and a
    /// key right after a closed object is never extra.
    /// </summary>
    private bool IsExtraKey(string key)
    {
      bool result;
      if (!IsCloseBrace(key) && !StringUtil.dp(new string[]{"]", "", "$ref" }, key, true))
        result = !IsCloseBrace(previousToken);
      else
        result = false;
      return result;
    }

    private bool IsKnownKey(string key)
    {
      bool result = (IsAttributeKey(key)) || (IsExtraKey(key));
      return result;
    }
    /// <summary>
    /// unnamedKeys lists keys that never name a new schema outside recursion. attributeKeys lists
    /// keys written to amn, whose schema X is cut back to the parent path. Some keys appear in
    /// both.
    /// </summary>
    private void InitializeKeys()
    {
      unnamedKeys.Add("unevaluatedItems");
      unnamedKeys.Add("$schema");
      unnamedKeys.Add("$id");
      unnamedKeys.Add("id");
      unnamedKeys.Add("$recursiveAnchor");
      unnamedKeys.Add("$jsonSchema");
      unnamedKeys.Add("title");
      unnamedKeys.Add("required");
      unnamedKeys.Add("description");
      unnamedKeys.Add("properties");
      unnamedKeys.Add("dependentRequired");
      unnamedKeys.Add("type");
      unnamedKeys.Add("bsonType");
      unnamedKeys.Add("unevaluatedProperties");
      unnamedKeys.Add("exclusiveMinimum");
      unnamedKeys.Add("exclusiveMaximum");
      unnamedKeys.Add("minimum");
      unnamedKeys.Add("maximum");
      unnamedKeys.Add("minLength");
      unnamedKeys.Add("maxLength");
      unnamedKeys.Add("$defs");
      unnamedKeys.Add("definitions");
      unnamedKeys.Add("additionalProperties");
      unnamedKeys.Add("$comment");
      unnamedKeys.Add("readOnly");
      unnamedKeys.Add("writeOnly");
      unnamedKeys.Add("$anchor");
      unnamedKeys.Add("maxContains");
      unnamedKeys.Add("minContains");
      unnamedKeys.Add("maxProperties");
      unnamedKeys.Add("minProperties");
      unnamedKeys.Add("contentEncoding");
      unnamedKeys.Add("contentMediaType");
      unnamedKeys.Add("deprecated");
      unnamedKeys.Add("items");

      attributeKeys.Add("maximum");
      attributeKeys.Add("minimum");
      attributeKeys.Add("exclusiveMaximum");
      attributeKeys.Add("exclusiveMinimum");
      attributeKeys.Add("multipleOf");
      attributeKeys.Add("maxLength");
      attributeKeys.Add("minLength");
      attributeKeys.Add("pattern");
      attributeKeys.Add("format");
      attributeKeys.Add("maxItems");
      attributeKeys.Add("minItems");
      attributeKeys.Add("uniqueItems");
      attributeKeys.Add("maxProperties");
      attributeKeys.Add("minProperties");
      attributeKeys.Add("title");
      attributeKeys.Add("description");
      attributeKeys.Add("$comment");
      attributeKeys.Add("readOnly");
      attributeKeys.Add("writeOnly");
      attributeKeys.Add("type");
      attributeKeys.Add("bsonType");
      attributeKeys.Add("id");
      attributeKeys.Add("$id");
      attributeKeys.Add("required");
      attributeKeys.Add("unevaluatedItems");
      attributeKeys.Add("additionalProperties");
    }

    /// <summary>
    /// Finished schemas, one per root, added when a root closes or a new root starts.
    /// </summary>
    private ValueList<VG> schemas = new ValueList<VG>();
    /// <summary>
    /// Schema being filled but not yet attached. Null when the stack entry's node is the target.
    /// </summary>
    private VG currentSchema;
    private ValueList<string> unnamedKeys = new ValueList<string>();
    private ValueList<string> attributeKeys = new ValueList<string>();
    private string rootPath = "";
    /// <summary>
    /// Scalars of the array currently being read, or null. The keyword that uses them resets it.
    /// </summary>
    private ValueList<string> arrayValues;
    private Wrd<SchemaStackEntry> schemaStack = new Wrd<SchemaStackEntry>();
    private KeyedStore<string, ValueList<string>> dependentRequired = new KeyedStore<string, ValueList<string>>();
    /// <summary>
    /// These values must stay in step with the numbers GetTokenType returns.
    /// </summary>
    private static int RootToken = 0;
    private static int PropertiesToken = 1;
    private static int IdToken = 2;
    private static int TypeToken = 3;
    private static int ChildrenToken = 4;
    private static int DefinitionsToken = 5;
    private static int ContainsToken = 6;
    private static int ItemsToken = 7;
    private static int DependentSchemasToken = 8;
    private static int DependentRequiredToken = 9;
    private static int RefToken = 10;
    private static int AllOfToken = 11;
    private static int AnyOfToken = 12;
    private static int OneOfToken = 13;
    private static int TitleToken = 14;
    private static int DescriptionToken = 15;
    private static int RequiredToken = 16;
    private static int SchemaToken = 17;
    private static int OpenBraceToken = 18;
    private static int CloseBraceToken = 19;
    /// <summary>
    /// One of the JsonValueTypes values that GetValueType picked at the last end.
    /// </summary>
    private int lastValueType;
    private string currentContainer = "";
    private string previousToken = "";
    private string currentPath;
    private bool inSchema = false;
    private int tokenType = -1;
    private int containerType = -1;
    private bool inRecursion = false;
    /// <summary>
    /// Brace depth, -1 before the first "{".
    /// </summary>
    private int depth = -1;
    /// <summary>
    /// Depths marked as recursion levels, trimmed as braces close and reset for each root.
    /// </summary>
    private ValueList<int> recursionDepths = new ValueList<int>();
    /// <summary>
    /// Path where each recursion started, mapped to its level.
    /// </summary>
    private KeyedStore<string, int> recursionPaths = new KeyedStore<string, int>();
  }

  /// <summary>
  /// Pairs a stack node with the container name under which it was opened. Adder methods put child
  /// schemas and attributes into that node.
  /// </summary>
  internal sealed class SchemaStackEntry
  {
    internal string Name;
    internal string Key;
    internal VG Node;

    internal SchemaStackEntry(string name, VG node)
    {
      Name = name;
      this.Node = node;
      // Key falls back to the container name when node.n equals the empty string. AttachSchema
      // compares it with end keys.
      this.Key = node.n.Equals("") ? name : node.n;
    }

    public void AddPrefixItem(VG schema)
    {
      this.Node.amo.Add(schema);
    }

    public void AddNotSchema(VG schema)
    {
      this.Node.j.Add(schema);
    }

    public void AddNamedSchema(string path, VG schema)
    {
      this.Node.amp.e(path, schema);
    }

    public void AddDefinition(VG schema)
    {
      this.Node.O.Add(schema);
    }

    public void AddAllOfSchema(VG schema)
    {
      this.Node.a.Add(schema);
    }

    public void AddAnyOfSchema(VG schema)
    {
      this.Node.c.Add(schema);
    }

    public void AddOneOfSchema(VG schema)
    {
      this.Node.x.Add(schema);
    }

    public void AddPatternSchema(VG schema)
    {
      this.Node.r.Add(schema);
    }

    public void AddDependentSchema(VG schema)
    {
      this.Node.I.Add(schema);
    }

    public void SetSchemaMap(KeyedStore<string, ValueList<string>> map)
    {
      this.Node.e = map;
    }
    public void AddStringProperty(string key, string value)
    {
      this.Node.amn.e(key, value);
    }

    public void AddStringItem(string key, string value)
    {
      this.Node.amq.e(key, value);
    }

    public string GetName()
    {
      string name = Name;
      return name;
    }

    public VG GetNode()
    {
      VG node = this.Node;
      return node;
    }
  }
}
