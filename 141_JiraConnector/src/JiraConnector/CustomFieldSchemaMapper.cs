/*
 * Turns field-definition rows into column descriptions (nyT) that are appended to a
 * caller-supplied column list. LoadConfig must run first: it registers the existing column names,
 * reads the naming, cloud and native-type options, and fills the lookup tables of field types that
 * have their own tables. Each row is then handled in two steps. ReadFieldSchema decides whether to
 * skip a non-custom field that has its own table or collides with an existing column, and
 * IsIncluded reports that decision. BuildFieldDefinitions creates either several type-specific
 * columns for a "customfield_" id or one default column with paths, operators and JQL clause
 * attributes.
 */
using JiraConnector;
using System;
using System.Collections.Generic;


namespace JiraConnector
{
    /// <summary>
    /// Processes the custom field definition schemas and generates the columns in the customizable tables.
    /// </summary>
    internal class CustomFieldSchemaMapper : nrZ
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomFieldSchemaMapper"/> class.
        /// </summary>
        /// <param name="tableColumns">The columns.</param>
        /// <param name="displayNames">The mapping between column IDs and display names.</param>
        public CustomFieldSchemaMapper(BatchList<nyT> tableColumns, RouteMap<string, string> displayNames) : base(true, true)
        {
            // Columns already in the list are renamed by NormalizeExistingNames and searched by
            // IsDuplicate; every column built later is appended to this same list.
            this.columns = tableColumns;
            this.columnDisplayNames = displayNames;
        }
        public override void LoadConfig(OperationRequest context)
        {
            // This runs before UseSimpleNames is read, so on a first call useSimpleNames still
            // holds its default false and existing names go only through the usedNames step.
            this.NormalizeExistingNames();
            this.useSimpleNames = ConnectionStringParser.tn(context.NT("UseSimpleNames"), false);
            this.useDisplayNames = ConnectionStringParser.tn(context.NT("UseDisplayNames"), true);
            this.isCloudInstance = ConnectionStringParser.tn(context.NT("IsCloudInstance"), false);
            this.supportNativeDataType = ConnectionStringParser.tn(context.NT("SupportNativeDataType"), false);
            // Both lookup tables must be filled before the first ReadFieldSchema call, which
            // depends on them.
            this.RegisterIssueFieldTables();
            this.RegisterSystemFieldTables();
        }

        /// <summary>
        /// Method is called for each data row in the IT table.
        /// </summary>
        /// <param name="row">The data row.</param>
        public override void ReadFieldSchema(ResultRow row)
        {
            string id = row.gk("id");
            string name = row.gk("name");
            string schemaType = ConnectionStringParser.tE(row.gk("schema_type"), "string");
            string schemaSystem = row.gk("schema_system");
            bool isCustom = ConnectionStringParser.tn(row.gk("custom"), false);
            // isSystemTable needs both Kp checks to fail: one on schema_system itself and one on
            // the lookup of its lowercase form, and "worklog" is the only key registered there.
            bool isSystemTable = !ConnectionStringParser.Kp(schemaSystem) && !ConnectionStringParser.Kp(this.systemFieldTables.R(schemaSystem.ToLower()));
            // Issue-field types are looked up in lowercase, so a schema type of "Status" or "user"
            // finds its registered entry.
            bool isIssueTable = !ConnectionStringParser.Kp(this.issueFieldTables.R(schemaType.ToLower()));
            // Both the id and the display name are checked, because an existing column may match
            // either its urlname or its jiracolumnid.
            bool isDuplicate = IsDuplicate(id) || IsDuplicate(name);
            // Custom fields are never excluded here. For example, a non-custom field with schema
            // type "status" is skipped, while a custom field of the same type is kept.
            this.isExcluded = (!isCustom && (isSystemTable || isIssueTable || isDuplicate));
        }
        public override bool IsIncluded()
        {
            return !this.isExcluded;
        }
        public override void BuildFieldDefinitions(ResultRow row)
        {
            // The separator starts as "/" and becomes "_" for option-like types, which changes
            // every later path built from it.
            string separator = "/";
            string id = row.gk("id");
            string name = row.gk("name");
            string schemaType = ConnectionStringParser.tE(row.gk("schema_type"), "string");
            string itemsType = row.gk("schema_items");
            string customId = row.gk("schema_customId");
            // For an array that has an items type, schemaType becomes the items type, so the data
            // type describes the elements; isArray keeps the array fact for the IsArray attribute.
            bool isArray = ConnectionStringParser.tQ(schemaType, "array") && !ConnectionStringParser.Kp(itemsType);
            if (isArray)
            {
                schemaType = itemsType;
            }
            // These stay empty for ids without the "customfield_" prefix, so the default column
            // then gets empty insert, attribute and aggregate paths and no operators.
            string aggregatePath = "";
            string customType = "";
            string insertPath = "";
            string attributePath = "";
            string operators = "";
            string originalName = name;
            // Without display names the id becomes the base column name, for example
            // "customfield_10010". originalName keeps the label for the Tempo and Epic name
            // checks.
            if (!this.useDisplayNames)
            {
                name = id;
            }
            // Only "customfield_" ids get type-specific handling; every other field goes straight
            // to the single default column.
            if (id.StartsWith("customfield_"))
            {
                string schemaCustom = row.gk("schema_custom");
                // customType is the last part of schema_custom around ':' (see GetTypeSuffix). It
                // drives the field type, the Tempo and Epic detection and the operator set.
                customType = this.GetTypeSuffix(schemaCustom);
                JiraTableBase.FieldType fieldType = JiraTableBase.ParseFieldType(customType);
                bool isTempoField = schemaCustom.Contains("tempo");
                bool isEpicField = customType.Contains("epic");
                // These overrides feed IsSimpleType and MapDataType, so a datepicker field becomes
                // a "date" column whatever its schema type said.
                if (ConnectionStringParser.tQ(customType, "datetime"))
                {
                    schemaType = "datetime";
                }
                else
                {
                    if (ConnectionStringParser.tQ(customType, "datepicker"))
                    {
                        schemaType = "date";
                    }
                }
                bool isSimpleType = this.IsSimpleType(schemaType);
                // For option-like types, id "customfield_10020" gives insertPath
                // "fields/customfield_10020", and with separator "_" fieldPath becomes
                // "fields_customfield_10020".
                if (fieldType == JiraTableBase.FieldType.CascadingSelect ||
                    fieldType == JiraTableBase.FieldType.MultiCheckboxes ||
                    fieldType == JiraTableBase.FieldType.RadioButtons ||
                    fieldType == JiraTableBase.FieldType.Select ||
                    fieldType == JiraTableBase.FieldType.MultiSelect ||
                    fieldType == JiraTableBase.FieldType.MultiUser ||
                    fieldType == JiraTableBase.FieldType.MultiVersion ||
                    fieldType == JiraTableBase.FieldType.Option)
                {
                    insertPath = "fields" + separator + id;
                    separator = "_";
                }
                BatchList<nyT> fieldColumns = new BatchList<nyT>();
                string fieldPath = "fields" + separator + id;
                // A project field yields two columns, "<name>Key" and "<name>Name", and only the
                // Name column has u set.
                if (fieldType == JiraTableBase.FieldType.Project)
                {
                    nyT keyColumn = new nyT(name + "Key");
                    keyColumn.G("other:relativexpath", fieldPath + "/key");
                    keyColumn.G("AttributeXPath", fieldPath + "/key");
                    fieldColumns.Add(keyColumn);
                    nyT nameColumn = new nyT(name + "Name");
                    nameColumn.u = true;
                    nameColumn.G("other:relativexpath", fieldPath + "/name");
                    nameColumn.G("AttributeXPath", fieldPath + "/name");
                    fieldColumns.Add(nameColumn);
                }
                else
                {
                    // A user field yields "<name>_Name" and "<name>_DisplayName" columns, both
                    // reading child paths of the field.
                    if (fieldType == JiraTableBase.FieldType.User)
                    {
                        nyT userNameColumn = new nyT(name + "_Name");
                        userNameColumn.G("other:relativexpath", fieldPath + "/name");
                        userNameColumn.G("AttributeXPath", fieldPath + "/name");
                        fieldColumns.Add(userNameColumn);
                        nyT displayNameColumn = new nyT(name + "_DisplayName");
                        displayNameColumn.u = true;
                        displayNameColumn.G("other:relativexpath", fieldPath + "/displayName");
                        displayNameColumn.G("AttributeXPath", fieldPath + "/displayName");
                        fieldColumns.Add(displayNameColumn);
                    }
                    else
                    {
                        // MultiUser is in the option-like list, so the separator is already "_"
                        // and the paths become "fields_<id>_name" and "fields_<id>_displayname";
                        // no AttributeXPath is set.
                        if (fieldType == JiraTableBase.FieldType.MultiUser)
                        {
                            nyT namesColumn = new nyT(name + "_Names");
                            namesColumn.G("other:relativexpath", fieldPath + "_name");
                            fieldColumns.Add(namesColumn);
                            nyT displayNamesColumn = new nyT(name + "_DisplayNames");
                            displayNamesColumn.u = true;
                            displayNamesColumn.G("other:relativexpath", fieldPath + "_displayname");
                            fieldColumns.Add(displayNamesColumn);
                        }
                        else
                        {
                            // Version and Group fields map to one column named after the field,
                            // reading its "/name" child.
                            if (fieldType == JiraTableBase.FieldType.Version || fieldType == JiraTableBase.FieldType.Group)
                            {
                                nyT valueColumn = new nyT(name);
                                valueColumn.G("other:relativexpath", fieldPath + "/name");
                                valueColumn.G("AttributeXPath", fieldPath + "/name");
                                fieldColumns.Add(valueColumn);
                            }
                            else
                            {
                                // Tempo handling depends on isCloudInstance. A cloud iteration
                                // type, or a server field that is neither an account nor "Team",
                                // adds no column, so the field falls through to the default
                                // column.
                                if (isTempoField)
                                {
                                    nyT tempoColumn = new nyT(name);
                                    // Renaming to "Iteration" also changes the later Id column,
                                    // for example to "IterationId".
                                    if (ConnectionStringParser.tQ(originalName, "Iteration Field"))
                                    {
                                        name = "Iteration";
                                        tempoColumn.X = "Iteration";
                                    }
                                    // On cloud, non-iteration types get a value column with "Name"
                                    // appended to X and an "<name>Id" column; only the Id column
                                    // gets the insert XPath "fields/<id>".
                                    if (this.isCloudInstance)
                                    {
                                        if (!customType.Contains("iteration"))
                                        {
                                            tempoColumn.X += "Name";
                                            tempoColumn.u = true;
                                            tempoColumn.G("other:relativexpath", fieldPath + "/value");
                                            tempoColumn.G("AttributeXPath", fieldPath + "/value");
                                            fieldColumns.Add(tempoColumn);
                                            nyT idColumn = new nyT(name + "Id");
                                            idColumn.G("other:relativexpath", fieldPath + "/id");
                                            idColumn.G("AttributeXPath", fieldPath + "/id");
                                            idColumn.G("other:insertXPath", "fields/" + id);
                                            fieldColumns.Add(idColumn);
                                        }
                                    }
                                    else
                                    {
                                        // On a server instance, account fields always get the
                                        // fixed names AccountName and AccountId. The name path
                                        // reads "/value" for schema type "option2" and "/name"
                                        // otherwise.
                                        if (customType.Contains("account"))
                                        {
                                            tempoColumn.X = "AccountName";
                                            tempoColumn.u = true;
                                            tempoColumn.G("other:relativexpath", fieldPath + (ConnectionStringParser.tQ(schemaType, "option2") ? "/value" : "/name"));
                                            tempoColumn.G("AttributeXPath", fieldPath + (ConnectionStringParser.tQ(schemaType, "option2") ? "/value" : "/name"));
                                            fieldColumns.Add(tempoColumn);
                                            nyT accountIdColumn = new nyT("AccountId");
                                            accountIdColumn.G("other:relativexpath", fieldPath + "/id");
                                            accountIdColumn.G("AttributeXPath", fieldPath + "/id");
                                            accountIdColumn.G("other:insertXPath", "fields/" + id);
                                            fieldColumns.Add(accountIdColumn);
                                        }
                                        else
                                        {
                                            // The "Team" field maps to a single TeamId column that
                                            // reads the field path itself.
                                            if (ConnectionStringParser.tQ(originalName, "Team"))
                                            {
                                                tempoColumn.X = "TeamId";
                                                tempoColumn.G("other:relativexpath", fieldPath);
                                                fieldColumns.Add(tempoColumn);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (isEpicField)
                                    {
                                        nyT epicColumn = new nyT(name);
                                        // "Epic Status" reads the "/value" child; every other epic
                                        // field reads the field node directly.
                                        if (ConnectionStringParser.tQ(originalName, "Epic Status"))
                                        {
                                            epicColumn.G("other:relativexpath", fieldPath + "/value");
                                            epicColumn.G("AttributeXPath", fieldPath + "/value");
                                        }
                                        else
                                        {
                                            epicColumn.G("other:relativexpath", "fields" + separator + id);
                                            epicColumn.G("AttributeXPath", "fields" + separator + id);
                                        }
                                        fieldColumns.Add(epicColumn);
                                    }
                                    else
                                    {
                                        // This branch and the else branch below only set
                                        // attributePath or aggregatePath. fieldColumns stays
                                        // empty, so these fields also end in the default column,
                                        // which carries the paths.
                                        if (ConnectionStringParser.UU(row.gk("schema_custom"), "com.atlassian.jira.plugin.system.customfieldtypes", false))
                                        {
                                            if (fieldType == JiraTableBase.FieldType.MultiSelect ||
                                                fieldType == JiraTableBase.FieldType.Select ||
                                                fieldType == JiraTableBase.FieldType.RadioButtons ||
                                                fieldType == JiraTableBase.FieldType.MultiCheckboxes ||
                                                fieldType == JiraTableBase.FieldType.Option)
                                            {
                                                attributePath = "fields/" + id + "/value";
                                            }
                                            else
                                            {
                                                if (fieldType == JiraTableBase.FieldType.MultiGroup || fieldType == JiraTableBase.FieldType.MultiVersion)
                                                {
                                                    attributePath = "fields/" + id + "/name";
                                                }
                                                else
                                                {
                                                    // Unsupported and CascadingSelect types get no
                                                    // AttributeXPath.
                                                    if (fieldType != JiraTableBase.FieldType.Unsupported && fieldType != JiraTableBase.FieldType.CascadingSelect)
                                                    {
                                                        attributePath = "fields/" + id;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // None and Calculated fields of a non-simple type get
                                            // an aggregate path, for example
                                            // "/fields/customfield_10030".
                                            if ((fieldType == JiraTableBase.FieldType.None || fieldType == JiraTableBase.FieldType.Calculated) && !isSimpleType)
                                            {
                                                aggregatePath = "/" + fieldPath;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Operators are derived for every "customfield_" id; for all other ids the default
                // column keeps "" and does not get M set.
                operators = this.GetSupportedOperators(customType);
                // When type-specific columns exist, they are finished here and the method returns
                // before the default column is built.
                if (fieldColumns.IN() > 0)
                {
                    string dataType = this.MapDataType(schemaType);
                    // The JQL clause uses schema_customId, for example "cf[10010]", and every
                    // column of the field shares it.
                    string cfClause = "cf[" + customId + "]";
                    SequenceEnumerator<nyT> enumerator = fieldColumns.S();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            nyT column = enumerator.Current;
                            column.dhz = dataType;
                            // Names are made unique only here, after the type-specific suffixes,
                            // so "<name>Key" and "<name>Name" are each checked against usedNames.
                            column.X = this.NormalizeName(column.X);
                            // Display names are looked up by field id, so all columns of one field
                            // get the same one.
                            if (this.columnDisplayNames.ContainsKey(id))
                            {
                                column.s = this.columnDisplayNames.R(id);
                            }
                            if (!ConnectionStringParser.Kp(operators))
                            {
                                // Only columns with operators are marked M, and datetime ones
                                // among them also get forceExecModel.
                                column.M = true;
                                if (ConnectionStringParser.tQ(column.dhz, "datetime"))
                                {
                                    column.G("other:forceExecModel", "true");
                                }
                            }
                            column.G("other:customFieldType", customType);
                            column.G("other:cfclause", cfClause);
                            column.G("other:urlname", id);
                            if (this.supportNativeDataType)
                            {
                                // Here the native type is stored lowercased; the default column
                                // below stores schemaType unchanged.
                                column.G("SystemDataType", schemaType.ToLower());
                                if (isArray)
                                {
                                    column.G("IsArray", "true");
                                }
                            }
                            if (!ConnectionStringParser.Kp(insertPath))
                            {
                                column.G("other:insertXPath", insertPath);
                            }
                            column.G("other:supportedoperators", operators);
                            this.columns.Add(column);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }
                    return;
                }
            }
            // The default column uses the possibly id-based name and reads
            // "fields<separator><id>", for example "fields/customfield_10010".
            nyT defaultColumn = new nyT(this.NormalizeName(name));
            defaultColumn.dhz = this.MapDataType(schemaType);
            if (this.columnDisplayNames.ContainsKey(id))
            {
                defaultColumn.s = this.columnDisplayNames.R(id);
            }
            if (!ConnectionStringParser.Kp(operators))
            {
                defaultColumn.M = true;
                if (ConnectionStringParser.tQ(defaultColumn.dhz, "datetime"))
                {
                    defaultColumn.G("other:forceExecModel", "true");
                }
            }
            defaultColumn.G("other:supportedoperators", operators);
            defaultColumn.G("other:urlname", id);
            defaultColumn.G("other:relativexpath", "fields" + separator + id);
            defaultColumn.G("other:insertXPath", insertPath);
            defaultColumn.G("AttributeXPath", attributePath);
            defaultColumn.G("other:aggregate", aggregatePath);
            defaultColumn.G("other:customFieldType", customType);
            if (this.supportNativeDataType)
            {
                defaultColumn.G("SystemDataType", schemaType);
                if (isArray)
                {
                    defaultColumn.G("IsArray", "true");
                }
            }
            // The default column gets cfclause only when customId passes this check, while the
            // multi-column path always writes it.
            if (!ConnectionStringParser.Kp(customId))
            {
                defaultColumn.G("other:cfclause", "cf[" + customId + "]");
            }
            this.columns.Add(defaultColumn);
        }

        private string GetTypeSuffix(string schemaCustom)
        {
            // Returns the last part that UP yields for ':'. With no ':' this is assumed to be the
            // whole value, which is not guaranteed by anything shown here.
            string[] parts = ConnectionStringParser.UP(schemaCustom, true, ':');
            string result = parts[parts.Length - 1];
            return result;
        }
        /// <summary>
        /// Types outside this list, such as "option" or "user", count as non-simple and can receive
        /// an aggregate path.
        /// </summary>
        private bool IsSimpleType(string schemaType)
        {
            string[] array = new string[] {
            "integer",
            "int",
            "decimal",
            "double",
            "float",
            "number",
            "date",
            "datetime",
            "string"
        };
            string[] simpleTypes = array;
            for (int i = 0; i < simpleTypes.Length; i++)
            {
                string simpleType = simpleTypes[i];
                if (ConnectionStringParser.tQ(schemaType, simpleType))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Type names not listed here fall back to "string". For example, "number" becomes
        /// "decimal" and "option" becomes "string".
        /// </summary>
        private string MapDataType(string schemaType)
        {
            string result;
            if (ConnectionStringParser.tQ(schemaType, "integer") || ConnectionStringParser.tQ(schemaType, "int"))
            {
                result = "integer";
            }
            else
            {
                if (ConnectionStringParser.tQ(schemaType, "decimal") || ConnectionStringParser.tQ(schemaType, "double") || ConnectionStringParser.tQ(schemaType, "float") || ConnectionStringParser.tQ(schemaType, "number"))
                {
                    result = "decimal";
                }
                else
                {
                    if (ConnectionStringParser.tQ(schemaType, "date"))
                    {
                        result = "date";
                    }
                    else
                    {
                        if (ConnectionStringParser.tQ(schemaType, "datetime"))
                        {
                            result = "datetime";
                        }
                        else
                        {
                            result = "string";
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// The first match wins. "datepicker" is caught by the first branch before the
        /// Contains("picker") test, so date pickers get comparison operators. "float" gets only
        /// equality and IN operators, and any unknown type returns "".
        /// </summary>
        private string GetSupportedOperators(string customType)
        {
            string result;
            if (ConnectionStringParser.tQ(customType, "datetime") || ConnectionStringParser.tQ(customType, "datepicker") || ConnectionStringParser.tQ(customType, "number"))
            {
                result = "=,!=,>,>=,<,<=,IS,IS NOT,IN,NOT IN";
            }
            else
            {
                if (customType.Contains("picker") ||
                    customType.Contains("select") ||
                    ConnectionStringParser.tQ(customType, "radiobuttons") ||
                    ConnectionStringParser.tQ(customType, "multicheckboxes") ||
                    ConnectionStringParser.tQ(customType, "labels") ||
                    ConnectionStringParser.tQ(customType, "float"))
                {
                    result = "=,!=,IS,IS NOT,IN,NOT IN";
                }
                else
                {
                    if (ConnectionStringParser.tQ(customType, "textfield") || ConnectionStringParser.tQ(customType, "textarea"))
                    {
                        result = "LIKE,NOT LIKE,IS,IS NOT";
                    }
                    else
                    {
                        if (ConnectionStringParser.tQ(customType, "project"))
                        {
                            result = "=,!=,IS,IS NOT,IN,NOT IN";
                        }
                        else
                        {
                            if (ConnectionStringParser.tQ(customType, "gh-sprint"))
                            {
                                result = "IS,IS NOT";
                            }
                            else
                            {
                                if (customType.Contains("epic"))
                                {
                                    result = "=,!=,IS,IS NOT,IN,NOT IN";
                                }
                                else
                                {
                                    result = "";
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only whether a key is present matters; the stored "1" is read only by the Kp check in
        /// ReadFieldSchema.
        /// </summary>
        private void RegisterIssueFieldTables()
        {
            this.issueFieldTables.R("issuetype", "1");
            this.issueFieldTables.R("project", "1");
            this.issueFieldTables.R("resolution", "1");
            this.issueFieldTables.R("watches", "1");
            this.issueFieldTables.R("priority", "1");
            this.issueFieldTables.R("assignee", "1");
            this.issueFieldTables.R("status", "1");
            this.issueFieldTables.R("timetracking", "1");
            this.issueFieldTables.R("attachment", "1");
            this.issueFieldTables.R("progress", "1");
            this.issueFieldTables.R("votes", "1");
            this.issueFieldTables.R("comments-page", "1");
            this.issueFieldTables.R("user", "1");
            this.issueFieldTables.R("securitylevel", "1");
        }
        private void RegisterSystemFieldTables()
        {
            // "worklog" is the only system type registered, so the system-table check in
            // ReadFieldSchema can match only that value.
            this.systemFieldTables.R("worklog", "1");
        }
        /// <summary>
        /// Indicates if the specified field is one of the fields that are already defined (fix columns).
        /// This is done by comparing the field with the URL name and the column ID of the existing columns.
        /// If a custom field definition is in collision with the fix columns, the custom field column is duplicated.
        /// </summary>
        /// <param name="fieldName">The field ID or name.</param>
        /// <returns>True if the column is duplicated.</returns>
        private bool IsDuplicate(string fieldName)
        {
            // Columns appended earlier in the same run are searched too, so a later field can
            // collide with one built before it. Columns with E set never count as duplicates.
            SequenceEnumerator<nyT> enumerator = this.columns.S();
            try
            {
                while (enumerator.MoveNext())
                {
                    nyT column = enumerator.Current;
                    UserInputStore attributes = column.WF();
                    string urlName = (string)attributes.G("other:urlname");
                    string columnId = (string)attributes.G("jiracolumnid");

                    if ((ConnectionStringParser.tQ(fieldName, urlName) || ConnectionStringParser.tQ(fieldName, columnId)) && !column.E)
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return false;
        }
        /// <summary>
        /// With simple names the name first goes through CC, then through ConnectionStringParser.n
        /// together with usedNames, the set of names already produced.
        /// </summary>
        private string NormalizeName(string name)
        {
            if (this.useSimpleNames)
            {
                name = ConnectionStringParser.CC(name);
            }
            name = ConnectionStringParser.n(this.usedNames, name, true);
            return name;
        }
        private void NormalizeExistingNames()
        {
            // Each existing column's name is passed through NormalizeName so that usedNames holds
            // it before any new column is named.
            SequenceEnumerator<nyT> enumerator = this.columns.S();
            try
            {
                while (enumerator.MoveNext())
                {
                    nyT column = enumerator.Current;
                    string columnName = column.S();
                    column.G(this.NormalizeName(columnName));
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Generated table columns.
        /// </summary>
        private readonly BatchList<nyT> columns;

        /// <summary>
        /// Indicates if to use simple column names.
        /// </summary>
        private bool useSimpleNames;

        /// <summary>
        /// Indicates if to use custom field names.
        /// </summary>
        private bool useDisplayNames;

        /// <summary>
        /// Indicates that the current field definition is skipped.
        /// </summary>
        private bool isExcluded;

        /// <summary>
        /// Indicated if the instance is a cloud instance.
        /// </summary>
        private bool isCloudInstance;

        /// <summary>
        /// Indicates if native data types are supported.
        /// </summary>
        private bool supportNativeDataType;

        /// <summary>
        /// Standard use tables generated from issue fields.
        /// </summary>
        private readonly RouteMap<string, string> issueFieldTables = new RouteMap<string, string>();

        /// <summary>
        /// Standard use tables generated from system fields.
        /// </summary>
        private readonly RouteMap<string, string> systemFieldTables = new RouteMap<string, string>();

        /// <summary>
        /// Already generated field names.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<string> usedNames = new System.Collections.Generic.HashSet<string>();

        /// <summary>
        /// Contains a mapping between the jira column ID and the column display name.
        /// </summary>
        private RouteMap<string, string> columnDisplayNames = new RouteMap<string, string>();
    }
}
