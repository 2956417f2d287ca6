/*
 * SOQL text is parsed into a SoqlQuery tree, checked against object metadata from a
 * SchemaProvider, turned into a list of typed output columns, and rewritten with bound parameter
 * values. ParseQuery builds the tree by recursive descent over SoqlTokenizer tokens, recording
 * select items, FROM paths and the GROUP, ORDER and LIMIT flags. GetOutputColumns then resets
 * objectCache, resolves every FROM path and column through ResolveObjects, and walks the select
 * items in CollectOutputs to name and type each column. BuildParameterizedSoql reads the same
 * objectCache to expand a star, so GetOutputColumns must have run for that query first. Failures
 * at each stage are rethrown as SoapFaultException with a message naming the stage.
 */
using System;

namespace SalesforceConnector
{
  internal partial class SoqlAnalyzer
  {
    /// <summary>
    /// Numbers unnamed function outputs as expr0, expr1 and so on. GetOutputColumns resets it to
    /// zero, and the outer query and all its subqueries share it, so the names stay unique within
    /// one output list.
    /// </summary>
    private int expressionCounter;
    /// <summary>
    /// Object metadata keyed by lower-cased object name, so each object is loaded from the schema
    /// at most once per GetOutputColumns call. Every lookup lower-cases its key the same way.
    /// </summary>
    private LookupMap<string, ObjectDescriptor> objectCache;

    /// <summary>
    /// Parses the outer statement with isSubquery false, so a _QueryAll root is allowed. Any
    /// failure, including a SoapFaultException raised by the parser itself, is wrapped in one fault
    /// that keeps the inner exception.
    /// </summary>
    public SoqlQuery ParseQuery(string soql)
    {
      SoqlTokenizer tokenizer = new SoqlTokenizer(soql);
      try
      {
        return ParseSelect(tokenizer, false);
      }
      catch (Exception ex)
      {
        throw new SoapFaultException("Salesforce", "Unable to determine schema from input SOQL. " + DataUtils.vg(ex), ex);
      }
    }

    /// <summary>
    /// Copies the SOQL token by token, replacing each parameter marker with the literal value of
    /// its binding and a lone star with an explicit field list. Every other token's source text is
    /// copied unchanged.
    /// </summary>
    public string BuildParameterizedSoql(string soql, SoqlQuery query, QueryParameters parameters)
    {
      // Quick scan: when no '@', '?' or '*' appears and the root FROM item is not a _QueryAll
      // form, nothing can change, so the input is returned as it is without tokenizing.
      bool hasMarkers = false;
      for (int index = 0; index < soql.Length; index++)
      {
        char ch = soql[index];
        hasMarkers = (ch == '@' || ch == '?' || ch == '*');
        if (hasMarkers)
        {
          break;
        }
      }
      if (!hasMarkers && !this.NeedsParameterBinding(query))
      {
        return soql;
      }
      // Positional counter for '?' markers: the first marker becomes parameter "1", the second
      // "2", and so on.
      int position = 1;
      // Relies on objectCache having been filled by GetOutputColumns for this query; the root
      // object supplies the field list for star expansion.
      ObjectDescriptor rootObject = this.objectCache.t(query.BindingName().ToLower());
      LookupMap<string, BoundValue> bindings = new LookupMap<string, BoundValue>();
      // Binding names are stored lower-cased, and marker names are lower-cased before lookup, so
      // parameter matching ignores case.
      if (parameters != null)
      {
        for (int index = 0; index < parameters.L(); index++)
        {
          BoundValue parameter = parameters.O(index);
          bindings.aS(parameter.A().ToLower(), parameter);
        }
      }
      SqlBuilder builder = new SqlBuilder();
      try
      {
        SoqlTokenizer tokenizer = new SoqlTokenizer(soql);
        while (!tokenizer.O())
        {
          // The positions taken before and after the token delimit its source text, so tokens that
          // are not parameters are copied from the input rather than rebuilt.
          int start = tokenizer.t();
          SoqlToken token = tokenizer.p();
          int end = tokenizer.t();
          bool isStar = !token.cge && token.U("*");
          // A root object written as Name_QueryAll has the 9-character "_queryall" suffix cut from
          // the copied span; for example, Account_QueryAll is emitted as Account.
          if (token.F == TokenKind.Identifier && !DataUtils.sg(token.S) && token.S.ToLower().EndsWith("_queryall"))
          {
            end -= 9;
          }
          // Only parameter tokens and a lone star are rewritten.
          if (token.F != TokenKind.Parameter && !isStar)
          {
            builder.Rb(StringHelper.J(soql, start, end));
            continue;
          }
          if (isStar)
          {
            // The leading space keeps the first field apart from a preceding SELECT. Each field is
            // qualified with the object name; for example, fields Id and Name on object Account
            // give " Account.Id, Account.Name".
            builder.Rb(" ");
            var fieldNames = DataUtils.y<string, DescribedField>(rootObject.Relationships, true);
            bool first = true;
            foreach (var fieldName in fieldNames)
            {
              if (!first)
              {
                builder.Rb(", ");
              }
              first = false;
              builder.Rb(rootObject.ObjectName).Rb(".").Rb(rootObject.Relationships.t(fieldName).Name);
            }
            continue;
          }
          string parameterName;
          // There are three marker forms. '?' takes the next positional number, an '@' token takes
          // its name through StringHelper.H with offset 1, and any other parameter token uses its
          // own text as the name.
          if (token.U("?"))
          {
            parameterName = position.ToString();
            position++;
          }
          else if (token.S.StartsWith("@"))
          {
            string rawName = token.S;
            parameterName = StringHelper.H(rawName, 1);
          }
          else
          {
            parameterName = token.S;
          }
          parameterName = parameterName.ToLower();
          // An unknown name fails with a 1-based offset counted back from the token end; for
          // example, a 5-character token ending at position 30 reports offset 26.
          if (!bindings.ContainsKey(parameterName))
          {
            int offset = end - token.S.Length;
            throw new SoapFaultException("Salesforce", "Could not bind parameter " + parameterName + " at " + (offset + 1));
          }
          BoundValue binding = bindings.t(parameterName);
          // A binding with no value is emitted as the bare keyword null, without quotes.
          if (binding.y() == null)
          {
            builder.Rb("null");
            continue;
          }
          // Case 6 writes the DateFormatter value with a date-time pattern that includes the zone
          // offset, and case 5 with a date-only pattern. Case 16 writes a quoted, escaped string
          // literal; every other kind writes binding.k() unquoted.
          switch (binding.J())
          {
            case 6:
              var date = (DateFormatter) binding.y();
              string format = "yyyy-MM-dd'T'HH:mm:sszzz";
              builder.Rb(date.jc(format));
              continue;
            case 5:
              date = (DateFormatter) binding.y();
              builder.Rb(date.jc("yyyy-MM-dd"));
              continue;
            case 16:
              this.AppendQuotedString(binding.k(), builder);
              continue;
            default:
              builder.Rb(binding.k());
              continue;
          }
        }
        return builder.ToString();
      }
      catch (Exception ex) {
        throw new SoapFaultException("Salesforce", "Unable to build SOQL parameters. " + DataUtils.vg(ex), ex);
      }
    }

    /// <summary>
    /// Resets objectCache, then resolves objects before collecting outputs. The order matters
    /// because CollectOutputs and the column builders read the cache and the bindings that
    /// ResolveObjects leaves behind.
    /// </summary>
    public ObjectList<AggregateSpec> GetOutputColumns(SoqlQuery query, SchemaProvider schema)
    {
      this.objectCache = new LookupMap<string, ObjectDescriptor>();
      try
      {
        this.ResolveObjects(query, schema);
      }
      catch (Exception ex)
      {
        throw new SoapFaultException("Salesforce", "Unable to determine objects used by input SOQL. " + DataUtils.vg(ex), ex);
      }
      // expr numbering restarts for each output list.
      this.expressionCounter = 0;
      ObjectList<AggregateSpec> outputs = new ObjectList<AggregateSpec>();
      try
      {
        this.CollectOutputs(query, null, outputs);
      }
      catch (Exception ex)
      {
        throw new SoapFaultException("Salesforce", "Unable to determine outputs from input SOQL. " + DataUtils.vg(ex), ex);
      }
      return outputs;
    }

    /// <summary>
    /// True only when the first FROM item carries the _QueryAll marking; an empty FROM list gives
    /// false.
    /// </summary>
    public bool NeedsParameterBinding(SoqlQuery query)
    {
      return (query.FromItems.NF() > 0 && query.FromItems.FT(0).IsQueryAll);
    }

    /// <summary>
    /// Parses one SELECT by recursive descent. For a subquery the caller has already taken the
    /// opening parenthesis and parsing stops at the matching close; for the outer query it reads to
    /// the end of input.
    /// </summary>
    private SoqlQuery ParseSelect(SoqlTokenizer tokenizer, bool isSubquery)
    {
      bool foundFrom = false;
      SoqlQuery query = new SoqlQuery();
      tokenizer.y("SELECT");
      // The select list runs until FROM. Each kind of item goes to its own list as well as to
      // SelectItems, which keeps the source order that CollectOutputs follows.
      while (!tokenizer.O() && !foundFrom)
      {
        SoqlToken token = tokenizer.p();
        if (token.F == TokenKind.OpenParen)
        {
          // A parenthesis in the select list starts a nested SELECT. Parent is set so
          // ResolveObjects can resolve the child's FROM against this query's bindings.
          SoqlQuery subquery = ParseSelect(tokenizer, true);
          subquery.Parent = query;
          query.SubQueries.Add(subquery);
          query.SelectItems.Add(subquery);
        }
        else if (token.F == TokenKind.Keyword && token.U("FROM"))
        {
          foundFrom = true;
        }
        else if (token.F == TokenKind.Identifier || token.F == TokenKind.Keyword)
        {
          string name = token.S;
          // TYPEOF must be followed by a field name and WHEN; the expression is stored in
          // GroupItems as well as SelectItems.
          if (token.U("TYPEOF"))
          {
            SoqlToken fieldToken = tokenizer.p();
            if (!this.IsNameToken(fieldToken))
            {
              throw new SoapFaultException("Salesforce", "Expected identifier after TYPEOF");
            }
            TypeOfExpression expression = new TypeOfExpression(fieldToken.S);
            tokenizer.y("WHEN");
            this.ParseTypeOfWhen(tokenizer, expression);
            query.SelectItems.Add(expression);
            query.GroupItems.Add(expression);
          }
          else if (!name.Equals("*"))
          {
            // A name followed by an opening parenthesis is a function call. Functions are kept in
            // OrderItems and plain columns in Conditions.
            SoqlToken next = tokenizer.A();
            if (next.F == TokenKind.OpenParen)
            {
              tokenizer.p();
              AggregateFunction function = this.ParseFunction(tokenizer, name, true);
              query.OrderItems.Add(function);
              query.SelectItems.Add(function);
            }
            else
            {
              ColumnReference column = this.ParseColumn(tokenizer, name, true, false);
              query.Conditions.Add(column);
              query.SelectItems.Add(column);
            }
          }
          else
          {
            // A bare star becomes the one-segment path "*", which ValidateColumn skips and
            // CollectOutputs expands from the root object's fields.
            ObjectList<string> path = new ObjectList<string>();
            path.Add("*");
            ColumnReference column = new ColumnReference(path, null);
            query.Conditions.Add(column);
            query.SelectItems.Add(column);
          }
        }
        else
        {
          throw new SoapFaultException("Salesforce", "Unexpected in SELECT list: " + token.S);
        }
        // Commas between select items are skipped here, so repeated commas are tolerated as well.
        while (!tokenizer.O() && tokenizer.A().U(","))
        {
          tokenizer.p();
        }
      }
      if (!foundFrom)
      {
        throw new SoapFaultException("Salesforce", "Could not find a FROM clause");
      }
      // Only the first FROM item may carry _QueryAll, and only in the outer query; later
      // comma-separated items are parsed with isRoot false.
      string objectName = this.ReadName(tokenizer, "after FROM");
      ColumnReference fromItem = this.ParseColumn(tokenizer, objectName, true, !isSubquery);
      query.FromItems.Add(fromItem);
      while (!tokenizer.O())
      {
        SoqlToken next = tokenizer.A();
        if (!next.U(","))
        {
          break;
        }
        tokenizer.p();
        objectName = this.ReadName(tokenizer, "after FROM comma");
        fromItem = this.ParseColumn(tokenizer, objectName, true, false);
        query.FromItems.Add(fromItem);
      }
      if (isSubquery)
      {
        // Depth starts at 1 for the subquery's own parenthesis, and parentheses inside WHERE are
        // counted. For example, "WHERE A IN (B))" takes depth from 1 to 2, back to 1, then to 0,
        // ending the loop.
        int depth = 1;
        while (!tokenizer.O() && depth > 0)
        {
          SoqlToken token = tokenizer.p();
          if (token.F == TokenKind.CloseParen)
          {
            depth--;
          }
          else if (token.F == TokenKind.OpenParen)
          {
            depth++;
          }
          else if (this.IsNameToken(token) && token.U("GROUP"))
          {
            query.IsGrouped = true;
          }
          else if (this.IsNameToken(token) && token.U("ORDER"))
          {
            query.IsOrdered = true;
          }
          else if (this.IsNameToken(token) && token.U("LIMIT"))
          {
            query.IsScoped = true;
          }
        }
        // Reaching the end of input before depth returns to zero means the subquery was never
        // closed.
        if (depth != 0)
        {
          throw new SoapFaultException("Salesforce", "Could not find end of subquery, unbalanced parentheses");
        }
      }
      else
      {
        // The outer query's remaining tokens are scanned only for the same three flags.
        while (!tokenizer.O())
        {
          SoqlToken token = tokenizer.p();
          if (this.IsNameToken(token) && token.U("GROUP"))
          {
            query.IsGrouped = true;
          }
          else if (this.IsNameToken(token) && token.U("ORDER"))
          {
            query.IsOrdered = true;
          }
          else if (this.IsNameToken(token) && token.U("LIMIT"))
          {
            query.IsScoped = true;
          }
        }
      }
      return query;
    }

    /// <summary>
    /// Binds each FROM item of this query to an object name and a key list, then resolves the
    /// subqueries and checks every column, function argument and TYPEOF field. Bindings are
    /// registered before the recursion because subqueries read them through Parent.
    /// </summary>
    private void ResolveObjects(SoqlQuery query, SchemaProvider schema)
    {
      using (IFieldEnumerator<ColumnReference> fromItems = query.FromItems.A())
      {
        while (fromItems.MoveNext())
        {
          ColumnReference fromItem = fromItems.Current;
          // bindingName defaults to the last path segment; for a child relationship it becomes the
          // target object name instead.
          string bindingName = fromItem.GetLastSegment();
          bool isChildRelationship = false;
          int segmentIndex = 0;
          GroupingKey binding = null;
          // A dotted FROM item may start with a binding already known in this query, such as the
          // alias of an earlier FROM item.
          if (fromItem.Path.Length > 1)
          {
            binding = query.FindBinding(fromItem.Path[0]);
          }
          // Without a local binding, a subquery first tries the parent's bindings and then skips
          // the first segment. Otherwise it starts from the parent's root binding and reads the
          // whole path as relationships, the first of which must be a child relationship; for
          // example, FROM Contacts under a query on Account starts at Account with Contacts. An
          // outer query treats the first segment as the object name.
          if (binding == null)
          {
            if (query.Parent != null)
            {
              binding = query.Parent.FindBinding(fromItem.Path[0]);
              isChildRelationship = true;
              if (binding == null)
              {
                binding = query.Parent.Binding;
              }
              else
              {
                segmentIndex++;
              }
            }
            else
            {
              binding = new GroupingKey(fromItem.Path[0], null);
              segmentIndex++;
            }
          }
          else
          {
            segmentIndex++;
          }
          // keys collects the starting binding's key plus the ApiName of each lookup relationship
          // walked, forming the path that identifies this binding.
          ObjectList<string> keys = new ObjectList<string>();
          if (binding.Key != null)
          {
            keys.Add(binding.Key);
          }
          ObjectDescriptor current;
          // Load-once pattern used throughout: look up the lower-cased cache key and load from the
          // schema only on a miss.
          if (!this.objectCache.ContainsKey(binding.Prefix.ToLower()))
          {
            current = this.LoadObject(binding.Prefix, schema);
            this.objectCache.aS(binding.Prefix.ToLower(), current);
          }
          else
          {
            current = this.objectCache.t(binding.Prefix.ToLower());
          }
          // Walks the remaining segments as relationships from current. The first hop of a
          // child-relationship path must have IsSortable set and every later hop must not,
          // matching the "one-to-one" and "one-to-many" faults.
          while (segmentIndex < fromItem.Path.Length)
          {
            string relationshipName = fromItem.Path[segmentIndex].ToLower();
            if (!current.Fields.ContainsKey(relationshipName))
            {
              throw new SoapFaultException("Salesforce", "Could not find relationship named " + relationshipName + " in object " + current.ObjectName);
            }
            string targetName;
            if (isChildRelationship)
            {
              FieldDescriptor childRelationship = current.Fields.t(relationshipName);
              if (!childRelationship.IsSortable)
              {
                throw new SoapFaultException("Salesforce", "Cannot use relationship " + relationshipName + " for subquery, is one-to-one");
              }
              targetName = childRelationship.DisplayName;
              // When the child relationship is the last segment, the subquery's Label is set from
              // its ApiName, and CollectOutputs uses that label as the column prefix.
              if (segmentIndex == fromItem.Path.Length - 1)
              {
                bindingName = targetName;
                query.Label = childRelationship.ApiName;
              }
              isChildRelationship = false;
            }
            else
            {
              FieldDescriptor relationship = current.Fields.t(relationshipName);
              if (relationship.IsSortable)
              {
                throw new SoapFaultException("Salesforce", "Cannot use relationship " + relationshipName + " for nested field, is one-to-many");
              }
              targetName = relationship.DisplayName;
              keys.Add(relationship.ApiName);
            }
            // Each hop moves current to the target object, which is cached on first use.
            ObjectDescriptor target;
            if (!this.objectCache.ContainsKey(targetName.ToLower()))
            {
              target = this.LoadObject(targetName, schema);
              this.objectCache.aS(targetName.ToLower(), target);
              current = target;
            }
            else
            {
              current = this.objectCache.t(targetName.ToLower());
            }
            segmentIndex++;
          }
          // The alias and the binding name both map to the same object and key path, so columns
          // may qualify fields with either one.
          if (!DataUtils.sg(fromItem.Alias))
          {
            query.AddBinding(fromItem.Alias.ToLower(), new GroupingKey(current.ObjectName, keys));
          }
          query.AddBinding(bindingName.ToLower(), new GroupingKey(current.ObjectName, keys));
        }
      }
      // Subqueries are resolved only after this query's bindings exist, since their FROM items
      // look those bindings up through Parent.
      using (IFieldEnumerator<SoqlQuery> subqueries = query.SubQueries.A())
      {
        while (subqueries.MoveNext())
        {
          SoqlQuery subquery = subqueries.Current;
          this.ResolveObjects(subquery, schema);
        }
      }
      // Conditions holds the plain columns recorded by ParseSelect; each is checked against the
      // bound objects.
      using (IFieldEnumerator<ColumnReference> columns = query.Conditions.A())
      {
        while (columns.MoveNext())
        {
          ColumnReference column = columns.Current;
          this.ValidateColumn(query, column, schema);
        }
      }
      using (IFieldEnumerator<AggregateFunction> functions = query.OrderItems.A())
      {
        while (functions.MoveNext())
        {
          AggregateFunction function = functions.Current;
          // The arguments of FIELDS() are selectors, not columns, so they are not checked here.
          if (function.IsFieldsFunction())
          {
            continue;
          }
          foreach (ColumnReference argument in function.Arguments)
          {
            this.ValidateColumn(query, argument, schema);
          }
        }
      }
      // GroupItems holds the TYPEOF expressions; every WHEN branch and ELSE item is checked
      // against its own type.
      using (IFieldEnumerator<TypeOfExpression> typeOfItems = query.GroupItems.A())
      {
        while (typeOfItems.MoveNext())
        {
          TypeOfExpression expression = typeOfItems.Current;
          LookupMap<string, ObjectList<TypeOfWhen>> whenGroups = expression.GetWhenGroups();
          string[] typeNames = DataUtils.uo<ObjectList<TypeOfWhen>>(whenGroups);
          foreach (var typeName in typeNames)
          {
            using (IFieldEnumerator<TypeOfWhen> whens = whenGroups.t(typeName).A())
            {
              while (whens.MoveNext())
              {
                TypeOfWhen when = whens.Current;
                this.ValidateTypeOfField(when, schema);
              }
            }
          }
          using (IFieldEnumerator<TypeOfWhen> whens = expression.GetElseItems().A())
          {
            while (whens.MoveNext())
            {
              TypeOfWhen elseItem = whens.Current;
              this.ValidateTypeOfField(elseItem, schema);
            }
          }
        }
      }
    }

    /// <summary>
    /// Checks one TYPEOF field against the WHEN type object. A single segment must be a field of
    /// that type; a dotted path is walked from the type as relationships.
    /// </summary>
    private void ValidateTypeOfField(TypeOfWhen when, SchemaProvider schema)
    {
      ColumnReference field = when.GetField();
      string typeName = when.GetTypeName();
      if (field.Path.Length == 1)
      {
        ObjectDescriptor target;
        if (!this.objectCache.ContainsKey(typeName.ToLower()))
        {
          target = this.LoadObject(typeName, schema);
          this.objectCache.aS(typeName.ToLower(), target);
        }
        else
        {
          target = this.objectCache.t(typeName.ToLower());
        }
        if (!target.Relationships.ContainsKey(field.Path[0].ToLower()))
        {
          throw new SoapFaultException("Salesforce", "Could not find field named " + field.Path[0] + " in object " + target.ObjectName);
        }
      }
      else
      {
        string firstSegment = field.Path[0];
        // A path that starts with the type name or the alias is rejected, as the fault states.
        if (DataUtils.AM(firstSegment, typeName) || DataUtils.AM(firstSegment, when.GetAlias()))
        {
          throw new SoapFaultException("Salesforce", "Explicit object reference in TYPEOF field list is not allowed: " + field.ToString());
        }
        this.ValidateFieldPath(field, typeName, schema, false);
      }
    }

    /// <summary>
    /// A single-segment column is checked against the query's root object. A dotted column starts
    /// either from a binding named by its first segment, which is then skipped, or from the root
    /// binding.
    /// </summary>
    private void ValidateColumn(SoqlQuery query, ColumnReference column, SchemaProvider schema)
    {
      if (column.Path.Length == 1 && column.Path[0].Equals("*"))
      {
        return;
      }
      if (column.Path.Length > 1)
      {
        bool skipFirst = false;
        GroupingKey binding = query.FindBinding(column.Path[0]);
        if (binding == null)
        {
          binding = query.Binding;
        }
        else
        {
          skipFirst = true;
        }
        this.ValidateFieldPath(column, binding.Prefix, schema, skipFirst);
      }
      else
      {
        ObjectDescriptor root = this.objectCache.t(query.BindingName().ToLower());
        if (!root.Relationships.ContainsKey(column.GetLastSegment().ToLower()))
        {
          throw new SoapFaultException("Salesforce", "Could not find field named " + column.GetLastSegment() + " in object " + root.ObjectName);
        }
      }
    }

    /// <summary>
    /// Follows every segment except the last as a lookup relationship from objectName, loading
    /// objects on demand, then requires the last segment to be a field of the object reached. For
    /// example, path a.b.c from X follows a on X and b on a's target, then checks c there; with
    /// skipFirst the walk starts at b.
    /// </summary>
    public void ValidateFieldPath(ColumnReference column, string objectName, SchemaProvider schema, bool skipFirst)
    {
      ObjectDescriptor current;
      if (!this.objectCache.ContainsKey(objectName.ToLower()))
      {
        current = this.LoadObject(objectName, schema);
        this.objectCache.aS(objectName.ToLower(), current);
      }
      else
      {
        current = this.objectCache.t(objectName.ToLower());
      }
      for (int index = (skipFirst ? 1 : 0); index < column.Path.Length - 1; index++)
      {
        string relationshipName = column.Path[index].ToLower();
        if (!current.Fields.ContainsKey(relationshipName))
        {
          throw new SoapFaultException("Salesforce", "Could not find relationship named " + relationshipName + " in object " + objectName);
        }
        FieldDescriptor relationship = current.Fields.t(relationshipName);
        // A relationship with IsSortable set cannot be followed inside a field path.
        if (relationship.IsSortable)
        {
          throw new SoapFaultException("Salesforce", "Cannot use relationship " + relationshipName + " for nested field, is one-to-many");
        }
        string targetName = relationship.DisplayName.ToLower();
        ObjectDescriptor target;
        if (!this.objectCache.ContainsKey(targetName))
        {
          target = this.LoadObject(targetName, schema);
          this.objectCache.aS(targetName.ToLower(), target);
          current = target;
        }
        else
        {
          current = this.objectCache.t(targetName.ToLower());
        }
      }
      if (!current.Relationships.ContainsKey(column.GetLastSegment().ToLower()))
      {
        throw new SoapFaultException("Salesforce", "Could not find field named " + column.GetLastSegment() + " in object " + current.ObjectName);
      }
    }

    /// <summary>
    /// Appends one AggregateSpec per output column of query to outputs, recursing into subqueries
    /// with a longer prefix; prefix is null for the outer query.
    /// </summary>
    private void CollectOutputs(SoqlQuery query, string prefix, ObjectList<AggregateSpec> outputs)
    {
      bool isAggregated;
      // When the only select item is a single function that passes IsBareCount, the result is
      // exactly one int column named $count$, whatever the object.
      if (query.SelectItems.NF() == 1 && query.OrderItems.NF() == 1 && query.OrderItems.FT(0).IsBareCount())
      {
        outputs.Add(new AggregateSpec("$count$", "int", null));
        return;
      }
      // Output names depend on aggregation. The query counts as aggregated when it has GROUP, or
      // when every function in OrderItems passes IsAggregateFunction; with no functions and no
      // GROUP it is not aggregated.
      isAggregated = query.IsGrouped;
      if (!isAggregated)
      {
        using (IFieldEnumerator<AggregateFunction> functions = query.OrderItems.A())
        {
          while (functions.MoveNext())
          {
            AggregateFunction function = functions.Current;
            isAggregated = function.IsAggregateFunction();
            if (!isAggregated)
            {
              break;
            }
          }
        }
      }
      // The root object of this query, used for star and FIELDS() expansion.
      ObjectDescriptor root = this.objectCache.t(query.BindingName().ToLower());
      prefix = DataUtils.AL(prefix, "");
      using (IFieldEnumerator<object> items = query.SelectItems.A())
      {
        while (items.MoveNext())
        {
          object item = items.Current;
          if (item is AggregateFunction)
          {
            AggregateFunction function = (AggregateFunction) item;
            if (function.IsFieldsFunction())
            {
              this.AddFieldsFunctionOutputs(function, root.ObjectName, prefix, outputs);
            }
            else
            {
              string columnName;
              // An unaliased non-aggregate function takes the name its first argument would get as
              // a column. An unaliased aggregate, or a function with no arguments, gets the next
              // exprN name.
              if (DataUtils.sg(function.Alias))
              {
                if (!function.IsAggregateFunction() && function.Arguments.Length > 0)
                {
                  columnName = this.CreateColumnOutput(query, function.Arguments[0], prefix, isAggregated).Name;
                }
                else
                {
                  columnName = prefix + "expr" + expressionCounter;
                  expressionCounter++;
                }
              }
              else
              {
                columnName = prefix + function.Alias;
              }
              // The type comes from the function itself, given the query and the cache.
              string resultType = function.GetResultType(query, objectCache);
              outputs.Add(new AggregateSpec(columnName, resultType, null));
            }
            continue;
          }
          if (item is ColumnReference)
          {
            ColumnReference column = (ColumnReference) item;
            if (column.Path.Length == 1 && column.Path[0].Equals("*"))
            {
              // Star expansion works only in the outer query.
              if (query.Parent != null)
              {
                throw new SoapFaultException("Salesforce", "Wildcard within subquery is not supported");
              }
              // Each field of the root object becomes a column named prefix plus field name, typed
              // through DataTypeNames.U from its description.
              string[] fieldNames = DataUtils.y<string, DescribedField>(root.Relationships, true);
              foreach (string fieldName in fieldNames)
              {
                DescribedField described = root.Relationships.t(fieldName);
                string dataType = DataTypeNames.U(described.Description.H());
                outputs.Add(new AggregateSpec(prefix + described.Name, dataType, described.Description));
              }
              continue;
            }
            else
            {
              outputs.Add(this.CreateColumnOutput(query, column, prefix, isAggregated));
            }
            continue;
          }
          if (item is SoqlQuery)
          {
            SoqlQuery subquery = (SoqlQuery) item;
            // Subquery columns take the accumulated prefix, the subquery Label and an underscore;
            // for example, Label Contacts under the outer query gives names starting with
            // Contacts_.
            this.CollectOutputs(subquery, prefix + subquery.Label + "_", outputs);
            continue;
          }
          if (item is TypeOfExpression)
          {
            TypeOfExpression expression = (TypeOfExpression) item;
            LookupMap<string, ObjectList<TypeOfWhen>> whenGroups = expression.GetWhenGroups();
            string[] typeNames = DataUtils.uo<ObjectList<TypeOfWhen>>(whenGroups);
            // The WHEN branches come first, type by type, followed by the ELSE items.
            foreach (var typeName in typeNames)
            {
              using (IFieldEnumerator<TypeOfWhen> whens = expression.GetWhenGroups().t(typeName).A())
              {
                while (whens.MoveNext())
                {
                  TypeOfWhen when = whens.Current;
                  outputs.Add(this.CreateTypeOfOutput(when, prefix));
                }
              }
            }
            using (IFieldEnumerator<TypeOfWhen> whens = expression.GetElseItems().A())
            {
              while (whens.MoveNext())
              {
                TypeOfWhen elseItem = whens.Current;
                outputs.Add(this.CreateTypeOfOutput(elseItem, prefix));
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Expands FIELDS(ALL), FIELDS(STANDARD) or FIELDS(CUSTOM) into one column per matching field
    /// of the object. SalesforceDataLoader.IsCustomField splits the CUSTOM and STANDARD sets, and
    /// ALL takes both.
    /// </summary>
    private void AddFieldsFunctionOutputs(AggregateFunction function, string objectName, string prefix, ObjectList<AggregateSpec> outputs)
    {
      SoqlAnalyzer.FieldsSelector selector = this.GetFieldsSelector(function.Arguments);
      ObjectDescriptor target = this.objectCache.t(objectName.ToLower());
      LookupMap<string, DescribedField> fields = target.Relationships;
      IKeyEnumerator keys = DataUtils.vN<string, DescribedField>(fields);
      switch (selector)
      {
        case SoqlAnalyzer.FieldsSelector.All:
          while (keys.Tw())
          {
            DescribedField described = fields.t((string) (keys.TK()));
            string dataType = DataTypeNames.U(described.Description.H());
            outputs.Add(new AggregateSpec(prefix + described.Name, dataType, described.Description));
          }
          break;
        case SoqlAnalyzer.FieldsSelector.Custom:
          while (keys.Tw())
          {
            DescribedField described = fields.t((string) (keys.TK()));
            if (SalesforceDataLoader.IsCustomField(described.Description))
            {
              string dataType = DataTypeNames.U(described.Description.H());
              outputs.Add(new AggregateSpec(prefix + described.Name, dataType, described.Description));
            }
          }
          break;
        case SoqlAnalyzer.FieldsSelector.Standard:
          while (keys.Tw())
          {
            DescribedField described = fields.t((string) (keys.TK()));
            if (!SalesforceDataLoader.IsCustomField(described.Description))
            {
              string dataType = DataTypeNames.U(described.Description.H());
              outputs.Add(new AggregateSpec(prefix + described.Name, dataType, described.Description));
            }
          }
          break;
      }
    }

    /// <summary>
    /// Accepts exactly one argument naming all, standard or custom; any other count or word fails.
    /// ParseFunction also calls this, so bad FIELDS() arguments fail during parsing.
    /// </summary>
    private SoqlAnalyzer.FieldsSelector GetFieldsSelector(ColumnReference[] arguments)
    {
      if (arguments.Length == 1)
      {
        string argument = arguments[0].Path[0];
        if (StringHelper.A(argument, "all"))
        {
          return SoqlAnalyzer.FieldsSelector.All;
        }
        if (StringHelper.A(argument, "standard"))
        {
          return SoqlAnalyzer.FieldsSelector.Standard;
        }
        if (StringHelper.A(argument, "custom"))
        {
          return SoqlAnalyzer.FieldsSelector.Custom;
        }
      }
      throw MessageResources.CreateException("Salesforce", "Could not understand FIELDS() function arguments. Allowed arguments: ALL,STANDARD,CUSTOM");
    }

    /// <summary>
    /// Builds a TYPEOF column whose name joins prefix, alias, type and field with underscores. For
    /// example, alias X, type T and field Name with no prefix give X_T_Name, and Expression holds
    /// X_T. For a dotted field, FollowRelationshipPath receives nameBuilder, and the field is
    /// looked up on the object it returns.
    /// </summary>
    private AggregateSpec CreateTypeOfOutput(TypeOfWhen when, string prefix)
    {
      ColumnReference field = when.GetField();
      string fieldName = field.GetLastSegment();
      string alias = when.GetAlias();
      string typeName = when.GetTypeName();
      SqlBuilder nameBuilder = new SqlBuilder();
      if (!DataUtils.sg(prefix))
      {
        nameBuilder.Rb(prefix);
      }
      nameBuilder.Rb(alias).Rb("_").Rb(typeName).Rb("_");
      // The type object was cached when ResolveObjects checked the TYPEOF fields.
      ObjectDescriptor target = this.objectCache.t(typeName.ToLower());
      if (field.Path.Length > 1)
      {
        string firstSegment = field.Path[0];
        if (DataUtils.AM(firstSegment, typeName))
        {
          throw new SoapFaultException("Salesforce", "Explicit table reference in TYPEOF fields is not allowed: " + field.ToString());
        }
        target = SoqlQuery.FollowRelationshipPath(target, field, this.objectCache, nameBuilder, false);
      }
      if (!target.Relationships.ContainsKey(field.GetLastSegment().ToLower()))
      {
        throw new SoapFaultException("Salesforce", "Could not find field " + field.GetLastSegment() + " in object " + target.ObjectName);
      }
      nameBuilder.Rb(target.Relationships.t(field.GetLastSegment().ToLower()).Name);
      DescribedField described = target.Relationships.t(fieldName.ToLower());
      string dataType = DataTypeNames.U(described.Description.H());
      AggregateSpec output = new AggregateSpec(nameBuilder.ToString(), dataType, described.Description);
      output.Expression = alias + "_" + typeName;
      return output;
    }

    /// <summary>
    /// The name is prefix plus the path written by ResolveFieldPath, and a query that is not
    /// aggregated ignores the alias. In an aggregated query an alias replaces the path; without an
    /// alias, Grouping is also set to prefix plus the last segment.
    /// </summary>
    private AggregateSpec CreateColumnOutput(SoqlQuery query, ColumnReference column, string prefix, bool isAggregated)
    {
      SqlBuilder path = new SqlBuilder();
      ObjectDescriptor target = query.ResolveFieldPath(column, this.objectCache, path);
      string fieldKey = column.GetLastSegment().ToLower();
      DescribedField described = target.Relationships.t(fieldKey);
      string dataType = DataTypeNames.U(described.Description.H());
      if (!isAggregated)
      {
        return new AggregateSpec(prefix + path.ToString(), dataType, described.Description);
      }
      if (!DataUtils.sg(column.Alias))
      {
        return new AggregateSpec(prefix + column.Alias, dataType, described.Description);
      }
      AggregateSpec output = new AggregateSpec(prefix + path, dataType, described.Description);
      output.Grouping = prefix + column.GetLastSegment();
      return output;
    }

    /// <summary>
    /// Reads a dotted path starting at firstName. A _QueryAll suffix on the first segment is
    /// allowed only when isRoot is set; with allowAlias, a following alias token is taken.
    /// </summary>
    private ColumnReference ParseColumn(SoqlTokenizer tokenizer, string firstName, bool allowAlias, bool isRoot)
    {
      ObjectList<string> path = new ObjectList<string>();
      path.Add(firstName);
      while (tokenizer.A().F == TokenKind.Dot)
      {
        tokenizer.p();
        string segment = this.ReadName(tokenizer, "after dot");
        path.Add(segment);
      }
      if (firstName.ToLower().EndsWith("_queryall") && !isRoot)
      {
        throw new SoapFaultException("Salesforce", "_QueryAll suffix in SOQL can only be used on the root object");
      }
      if (!allowAlias)
      {
        return new ColumnReference(path, null);
      }
      string alias = this.ReadAlias(tokenizer);
      return new ColumnReference(path, alias);
    }

    /// <summary>
    /// Parses arguments as columns up to the close parenthesis; zero arguments are allowed.
    /// </summary>
    private AggregateFunction ParseFunction(SoqlTokenizer tokenizer, string functionName, bool allowAlias)
    {
      ObjectList<ColumnReference> arguments = new ObjectList<ColumnReference>();
      bool closed = false;
      SoqlToken token = tokenizer.p();
      if (token.F == TokenKind.CloseParen)
      {
        closed = true;
      }
      else if (this.IsNameToken(token))
      {
        // convertTimezone and convertCurrency calls are flattened: their arguments are lifted into
        // the outer function and the inner name is dropped, so MAX(convertCurrency(Amount)) has
        // the single argument Amount.
        if (token.U("convertTimezone") || token.U("convertCurrency"))
        {
          SoqlToken open = tokenizer.p();
          if (open.F != TokenKind.OpenParen)
          {
            throw new SoapFaultException("Salesforce", "Expected open parenthesis after call to " + token.S);
          }
          AggregateFunction inner = this.ParseFunction(tokenizer, token.S, false);
          foreach (ColumnReference argument in inner.Arguments)
          {
            arguments.Add(argument);
          }
        }
        else
        {
          arguments.Add(this.ParseColumn(tokenizer, token.S, false, false));
        }
      }
      else
      {
        throw new SoapFaultException("Salesforce", "Unexpected in function arguments: " + token.S);
      }
      while (!tokenizer.O() && !closed)
      {
        token = tokenizer.p();
        if (token.F == TokenKind.CloseParen)
        {
          closed = true;
          break;
        }
        if (token.U(","))
        {
          string name = this.ReadName(tokenizer, "after function comma");
          arguments.Add(this.ParseColumn(tokenizer, name, false, false));
          continue;
        }
        throw new SoapFaultException("Salesforce", "Unexpected in function arguments: " + token.S);
      }
      if (!closed)
      {
        throw new SoapFaultException("Salesforce", "Could not find end of subquery, unbalanced parentheses");
      }
      string alias;
      // Only the outer call takes an alias; nested calls pass allowAlias false.
      if (allowAlias)
      {
        alias = this.ReadAlias(tokenizer);
      }
      else
      {
        alias = null;
      }
      // FIELDS() arguments are checked here, and an alias is refused.
      if (StringHelper.A(functionName, "fields"))
      {
        this.GetFieldsSelector(arguments.f());
        if (!DataUtils.sg(alias))
        {
          throw MessageResources.CreateException("Salesforce", "Alias is not allowed for the FIELDS() function");
        }
      }
      return new AggregateFunction(functionName, arguments, alias);
    }

    /// <summary>
    /// Parses one WHEN branch after the caller has taken its WHEN keyword: a type name, THEN, and
    /// field paths up to the next WHEN, ELSE or END. A following WHEN recurses; ELSE items are read
    /// up to END and get the type name "Name".
    /// </summary>
    private void ParseTypeOfWhen(SoqlTokenizer tokenizer, TypeOfExpression expression)
    {
      SoqlToken typeToken = tokenizer.p();
      if (!this.IsNameToken(typeToken))
      {
        throw new SoapFaultException("Salesforce", "Expected identifier after WHEN clause");
      }
      SoqlToken current = null;
      tokenizer.y("THEN");
      string fieldName = expression.GetFieldName();
      while (!tokenizer.O())
      {
        SoqlToken token = tokenizer.p();
        current = token;
        if (!current.U("WHEN") && !current.U("ELSE") && !current.U("END"))
        {
          // Function calls are refused in TYPEOF field lists.
          if (tokenizer.A().F == TokenKind.OpenParen)
          {
            throw new SoapFaultException("Salesforce", "Functions are not allowed in TYPE OF clause");
          }
          ColumnReference column = this.ParseColumn(tokenizer, current.S, false, false);
          TypeOfWhen when = new TypeOfWhen(column, fieldName, typeToken.S);
          expression.AddWhen(when);
          if (tokenizer.A().S.Equals(","))
          {
            tokenizer.p();
          }
        }
        else
        {
          break;
        }
      }
      if (current != null && current.U("WHEN"))
      {
        this.ParseTypeOfWhen(tokenizer, expression);
      }
      else if (current != null && current.U("ELSE"))
      {
        // Tokens that are not names are skipped in the ELSE list until END.
        while (!tokenizer.O() && !(current = tokenizer.p()).U("END"))
        {
          if (this.IsNameToken(current))
          {
            ColumnReference column = this.ParseColumn(tokenizer, current.S, false, false);
            TypeOfWhen elseItem = new TypeOfWhen(column, fieldName, "Name");
            expression.AddElse(elseItem);
            if (tokenizer.A().S.Equals(","))
            {
              tokenizer.p();
            }
          }
        }
      }
      else if (!(current != null && current.U("END")))
      {
        throw new SoapFaultException("Salesforce", "Expected END after TYPEOF clause");
      }
    }

    /// <summary>
    /// Fails at the end of input or on a token that is not a name; context goes into the message.
    /// </summary>
    private string ReadName(SoqlTokenizer tokenizer, string context)
    {
      if (tokenizer.O())
      {
        throw new SoapFaultException("Salesforce", "Expected name " + context);
      }
      SoqlToken token = tokenizer.p();
      if (!this.IsNameToken(token))
      {
        throw new SoapFaultException("Salesforce", "Expected name " + context);
      }
      return token.S;
    }

    /// <summary>
    /// An alias is taken only when IsAliasToken accepts the next token. Otherwise null is returned
    /// and a following keyword such as FROM is left for the caller.
    /// </summary>
    private string ReadAlias(SoqlTokenizer tokenizer)
    {
      SoqlToken token = tokenizer.A();
      if (this.IsAliasToken(token))
      {
        tokenizer.p();
        return token.S;
      }
      return null;
    }

    /// <summary>
    /// Only a plain identifier that is not a comma and not in ReservedWords can be an alias, so
    /// "Name FROM" is never read as Name aliased FROM.
    /// </summary>
    private bool IsAliasToken(SoqlToken token)
    {
      if (token.F != TokenKind.Identifier)
      {
        return false;
      }
      if (token.cge)
      {
        return false;
      }
      if (token.U(","))
      {
        return false;
      }
      return DataUtils.Ay(ReservedWords, token.S) == -1;
    }

    /// <summary>
    /// Keywords count as names too, so field or object names that tokenize as keywords still parse.
    /// </summary>
    private bool IsNameToken(SoqlToken token)
    {
      if (token.F != TokenKind.Identifier && token.F != TokenKind.Keyword)
      {
        return false;
      }
      return !token.U(",");
    }

    /// <summary>
    /// Writes value as a single-quoted literal. Newline, carriage return, tab, the \x0007
    /// character, form feed, both quote marks and backslash become two-character backslash escapes,
    /// and everything else is copied; for example, O'Brien becomes 'O\'Brien'.
    /// </summary>
    private void AppendQuotedString(string value, SqlBuilder builder)
    {
      builder.Rb("'");
      for (int index = 0; index < value.Length; index++)
      {
        char ch = value[index];
        if (ch == '\n')
        {
          builder.Rb("\\n");
        }
        else if (ch == '\r')
        {
          builder.Rb("\\r");
        }
        else if (ch == '\t')
        {
          builder.Rb("\\t");
        }
        else if (ch == '\x0007')
        {
          builder.Rb("\\b");
        }
        else if (ch == '\f')
        {
          builder.Rb("\\f");
        }
        else if (ch == '\'')
        {
          builder.Rb("\\'");
        }
        else if (ch == '"')
        {
          builder.Rb("\\\"");
        } else if (ch == '\\') {
          builder.Rb("\\\\");
        } else {
          builder.Rb(ch);
        }
      }
      builder.Rb("'");
    }

    /// <summary>
    /// Builds an ObjectDescriptor from one object's schema columns. Relationships holds the fields
    /// keyed by lower-cased internal name, and Fields holds the relationships keyed by lower-cased
    /// relationship name.
    /// </summary>
    private ObjectDescriptor LoadObject(string objectName, SchemaProvider schema)
    {
      FieldDescriptor2[] columns = schema.ju(null, null, objectName);
      string resolvedName = null;
      // The first column with a non-empty objectname value supplies the resolved object name.
      foreach (FieldDescriptor2 column in columns)
      {
        resolvedName = column.Il("objectname");
        if (!DataUtils.sg(resolvedName))
        {
          break;
        }
      }
      resolvedName = DataUtils.AL(resolvedName, objectName);
      ObjectDescriptor result = new ObjectDescriptor(resolvedName);
      // Child relationships come from two comma-separated lists on the first column, paired by
      // index; a pair with either side blank is skipped.
      string[] relationshipNames = DataUtils.Fg(columns[0].Il("relationshipnames"), false, ",");
      string[] childTables = DataUtils.Fg(columns[0].Il("childtables"), false, ",");
      if (relationshipNames != null && childTables != null)
      {
        for (int index = 0; index < relationshipNames.Length; index++)
        {
          string relationshipName = relationshipNames[index];
          string childTable = childTables[index];
          if (DataUtils.sg(relationshipName) || DataUtils.sg(childTable))
          {
            continue;
          }
          result.Fields.aS(relationshipName.ToLower(), new FieldDescriptor(relationshipName, childTable, false, true));
        }
      }
      foreach (FieldDescriptor2 field in columns)
      {
        // Pseudo columns are left out of the field map entirely.
        bool isPseudoColumn = DataUtils.Ar(field.Il("IsPseudoColumn"), false);
        if (isPseudoColumn)
        {
          continue;
        }
        string internalName = SalesforceDataLoader.GetInternalName(field);
        result.Relationships.aS(internalName.ToLower(), new DescribedField(internalName, field));
        string referenceTo = field.Il("referenceto");
        string relationshipName = field.Il("relationshipname");
        bool namePointing = DataUtils.Ar(field.Il("namepointing"), false);
        // A column with both referenceto and relationshipname also adds a lookup relationship to
        // that target, carrying its namepointing flag.
        if (!DataUtils.sg(referenceTo) && !DataUtils.sg(relationshipName))
        {
          result.Fields.aS(relationshipName.ToLower(), new FieldDescriptor(relationshipName, referenceTo, namePointing, false));
        }
      }
      return result;
    }

    /// <summary>
    /// Words that IsAliasToken never accepts as an alias.
    /// </summary>
    private static string[] ReservedWords = new string[] { "AND", "ASC", "DESC", "EXCLUDES", "FIRST", "FROM", "GROUP", "HAVING", "IN", "INCLUDES", "LAST", "LIKE", "LIMIT", "NOT", "NULL", "NULLS", "OR", "SELECT", "WHERE", "WITH", "TYPEOF" };
  }
}
