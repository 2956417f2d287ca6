/*
 * Translates a parsed query statement into the pieces of an OData request: a select list, a
 * filter, an order-by list, an expand list and an apply chain for aggregates, compute, group-by
 * and having. ProcessRequest drives the work, and order matters: building the select list
 * registers navigation properties in ExpansionState, filter translation writes per-navigation
 * filters into the same state, and BuildExpandClause runs last to read both. Each result is kept
 * in a field and read back through the getters, while the setters configure version, formats and
 * navigation behaviour beforehand. Filter translation marks unsupported parts as diagnostics and
 * clears queryValid. SelectBuilder collects key-equality constants so a key-addressed resource
 * path can be built. The typing helpers supply Edm types so literals and arithmetic are formatted
 * consistently.
 */
using System;

namespace Compression {
    internal partial class QueryTranslator {
        /// <summary>
        /// The select step runs first because it fills ExpansionState.Navigations and Selects. The
        /// filter step then appends per-navigation filters for version 4 and above, and
        /// BuildExpandClause reads all of that at the end. A select clause left non-empty by an
        /// earlier call is kept rather than rebuilt. When IncludeSelect is on and a select item is
        /// an aggregate listed in aggregationFormulas, only the aggregate and compute parts are
        /// built, and selectClause keeps its previous value.
        /// </summary>
        public virtual void ProcessRequest(ExpressionNode statement) {
            string select;
            // HasAggregate stops at the first item that IsCountDistinct accepts. Despite that
            // name, IsCountDistinct accepts any function whose aggregate method appears in
            // aggregationFormulas.
            if (this.IncludeSelect && this.HasAggregate(statement.GetSelectItems())) {
                this.BuildAggregateClause(statement.GetSelectItems());
            }
            else if (StringUtil.IsNullOrEmpty(this.selectClause)) {
                // The inline count mode is decided only on this branch, so the aggregate branch
                // leaves the mode from earlier calls or the default None.
                this.DetermineInlineCountMode(statement);
                select = this.CreateSelectClause(statement);
                this.selectClause = select;
            }
            // The filter is built before the having clause and before the order-by list. Both of
            // those also go through BuildFilterExpression, and any of them can clear queryValid.
            this.filterClause                = this.BuildFilterString(statement);
            // Having text goes into ExpandFilter, which BuildApplyClause emits as a trailing
            // filter(...) after groupby and aggregate, so it applies to the aggregated rows.
            this.applyClauses.ExpandFilter   = this.BuildHavingClause(statement);
            // BuildOrderByClause calls applyClauses.IsEmpty() at this point, before Filter and
            // GroupBy from this call are stored. Only the compute and having text from this call
            // can make the apply chain look non-empty here, along with Filter and GroupBy values
            // left by an earlier call.
            this.orderByClause               = this.BuildOrderByClause(statement);
            // Copying the filter into applyClauses lets BuildApplyClause emit filter(...) before
            // groupby. The filter only appears there when some other apply part is present.
            this.applyClauses.Filter         = this.filterClause;
            // The result is null when no group-by item names a model column, so BuildApplyClause
            // then leaves out the groupby step.
            this.applyClauses.GroupBy        = QueryTranslator.BuildGroupByList(statement.GetGroupBy(), this.EntityModel, false, this.RootPath);
            // This step must come after the select and filter steps, because it only reads the
            // navigations, selects, filters and flags that those steps left in ExpansionState.
            this.expandClause                = this.BuildExpandClause();
        }

        /// <summary>
        /// Returns the select list built by ProcessRequest, or an empty string before the first
        /// call.
        /// </summary>
        public string GetResourcePath() {
            string result = this.selectClause;
            return result;
        }

        public string GetOrderByClause() {
            string result = this.orderByClause;
            return result;
        }

        public string GetFilterClause() {
            string result = this.filterClause;
            return result;
        }

        public string GetExpandClause() {
            string result = this.expandClause;
            return result;
        }

        /// <summary>
        /// Delegates to SelectBuilder, which returns a key-addressed path such as Orders(5) only
        /// when key-equality comparisons pinned every key column; otherwise the result is an empty
        /// string. DisableIdColumn is passed as the sortKeys argument, which decides whether
        /// composite key pairs are sorted by name.
        /// </summary>
        public virtual string BuildNavigationExpansion(string serviceUrl, string tableName, string path) {
            string result;
            if (this.EmitExpansion) {
                result = this.selectBuilder.BuildSelectExpansion(serviceUrl, tableName, path, this.ResourceAlias, this.version, this.UseEncodedValues, QueryTranslator.DateFormat, this.dateTimeFormat, this.dateTimeOffsetFormat, this.DisableIdColumn);
            }
            else {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Maps the mode chosen by DetermineInlineCountMode to option text. None is returned both
        /// for the default and when TrackCountMode is off.
        /// </summary>
        public virtual string GetInlineCountOption() {
            string result;
            if (this.inlineCountMode == InlineCountMode.InlineCount) {
                result = "InlineCount";
            }
            else if (this.inlineCountMode == InlineCountMode.CountOnly) {
                result = "CountOnly";
            }
            else {
                result = "None";
            }
            return result;
        }

        /// <summary>
        /// A value of -1 is the default and means unlimited; BuildFilterExpression and
        /// BuildComparisonClause compare filter lengths against this field.
        /// </summary>
        public int GetMaxFilterLength() {
            int result = this.MaxFilterLength;
            return result;
        }

        public void SetMaxFilterLength(int value) {
            this.MaxFilterLength = value;
        }

        /// <summary>
        /// The current version is passed as the fallback, so text that cannot be parsed as a double
        /// leaves the version unchanged, 3 by default. Throughout the class, versions below 4 and
        /// versions of 4 and above choose different syntax.
        /// </summary>
        public void SetODataVersion(string value) {
            this.version = StringUtil.ParseDouble(value, this.version);
        }

        public void SetEntityModel(ColumnBatch value) {
            this.EntityModel = value;
        }

        public void SetIncludeSelect(bool value) {
            this.IncludeSelect = value;
        }

        public void SetEmitAliases(bool value) {
            this.EmitAliases = value;
        }

        public void SetDateTimeFormat(string value) {
            this.dateTimeFormat = value;
        }

        public void SetDateTimeOffsetFormat(string value) {
            this.dateTimeOffsetFormat = value;
        }

        /// <summary>
        /// DateFormat is static, so this changes date formatting for every QueryTranslator
        /// instance, including the key formatting in SelectBuilder.BuildSelectExpansion done
        /// through FormatDateValue.
        /// </summary>
        public void SetDateFormat(string value) {
            QueryTranslator.DateFormat = value;
        }

        /// <summary>
        /// A null or empty value is ignored, keeping the default "any". The quantifier is written
        /// into collection lambdas such as Tags/any(x: x eq 'a'), and the value "none" makes every
        /// collection comparison unsupported.
        /// </summary>
        public void SetCollectionQuantifier(string value) {
            if (!StringUtil.IsNullOrEmpty(value)) {
                this.collectionQuantifier = value;
            }
        }

        public void SetUseEncodedValues(bool value) {
            this.UseEncodedValues = value;
        }

        public void SetResourceAlias(string value) {
            this.ResourceAlias = value;
        }

        public void SetFlattenNavigation(bool value) {
            this.FlattenNavigation = value;
        }

        public void SetUseRawValues(bool value) {
            this.UseRawValues = value;
        }

        public void SetNavigationSetMode(string value) {
            this.NavigationSetMode = value;
        }

        public void SetRootPath(string value) {
            this.RootPath = value;
        }

        /// <summary>
        /// BuildSelectClause compares this against "ExpandAll" and "UseStar"; any other value,
        /// including the default empty string, takes neither of those paths.
        /// </summary>
        public void SetExpandOption(string value) {
            this.ExpandOption = value;
        }

        public void SetDisableIdColumn(bool value) {
            this.DisableIdColumn = value;
        }

        public void SetIgnoreCase(bool value) {
            this.IgnoreCase = value;
        }

        public void SetAllowFunctionOperands(bool value) {
            this.AllowFunctionOperands = value;
        }

        public void SetTrackCountMode(bool value) {
            this.TrackCountMode = value;
        }

        /// <summary>
        /// queryValid starts true and is only cleared during filter, having and function
        /// translation; nothing shown here sets it back to true.
        /// </summary>
        public bool IsQueryValid() {
            bool result = this.queryValid;
            return result;
        }

        public void SetNavigationOption(string value) {
            this.NavigationOption = value;
        }

        public void SetEmitExpansion(bool value) {
            this.EmitExpansion = value;
        }

        public string GetExpandOption() {
            string result = this.ExpandOption;
            return result;
        }

        public void SetExposeComplexProperties(bool value) {
            this.ExposeComplexProperties = value;
        }

        /// <summary>
        /// Returns null when compute, aggregate, group-by and having text are all empty; a plain
        /// filter alone never starts an apply chain. Otherwise the steps are joined with "/" in a
        /// fixed order: compute, filter, groupby (with aggregate nested inside when both exist),
        /// then the having filter. For example, a filter "a eq 1", group-by "(Name)" and aggregate
        /// "Amount with sum as Total" give filter(...)/groupby((Name),aggregate(...)), with the
        /// filter and aggregate text encoded.
        /// </summary>
        public string BuildApplyClause() {
            string result;
            if (StringUtil.IsNullOrEmpty(this.applyClauses.Compute) && StringUtil.IsNullOrEmpty(this.applyClauses.Aggregate) && StringUtil.IsNullOrEmpty(this.applyClauses.GroupBy) && StringUtil.IsNullOrEmpty(this.applyClauses.ExpandFilter)) {
                result = null;
            }
            else {
                TextBuilder3 apply = new TextBuilder3();
                QueryTranslator.AppendApplyTransformation(apply, "compute", this.applyClauses.Compute);
                if (!StringUtil.IsNullOrEmpty(this.applyClauses.Filter)) {
                    QueryTranslator.AppendApplyTransformation(apply, "filter", StringUtil.Encode(this.applyClauses.Filter));
                }

                // When both parts exist, the aggregate becomes the second argument of groupby.
                // Otherwise each part that is present is written as its own transformation.
                if (this.applyClauses.GroupBy != null && this.applyClauses.Aggregate != null) {
                    QueryTranslator.AppendApplyTransformation(apply, "groupby", this.applyClauses.GroupBy + ",aggregate(" + StringUtil.Encode(this.applyClauses.Aggregate) + ")");
                }
                else {
                    QueryTranslator.AppendApplyTransformation(apply, "groupby", this.applyClauses.GroupBy);
                    if (this.applyClauses.Aggregate != null) {
                        QueryTranslator.AppendApplyTransformation(apply, "aggregate", StringUtil.Encode(this.applyClauses.Aggregate));
                    }
                }

                if (!StringUtil.IsNullOrEmpty(this.applyClauses.ExpandFilter)) {
                    QueryTranslator.AppendApplyTransformation(apply, "filter", StringUtil.Encode(this.applyClauses.ExpandFilter));
                }

                result = apply.ToString();
            }
            return result;
        }

        /// <summary>
        /// Creates the list for a kind on first use. Items are added without checking for
        /// duplicates, so the same expression can be recorded more than once.
        /// </summary>
        protected internal void AddDiagnostic(DiagnosticKind kind, object item) {
            ItemList<object> items = this.Diagnostics.Get(kind);
            if (items == null) {
                items = new ItemList<object>();
                this.Diagnostics.Put(kind, items);
            }

            items.Add(item);
        }

        public KeyValueMap<DiagnosticKind, ItemList<object>> GetDiagnostics() {
            KeyValueMap<DiagnosticKind, ItemList<object>> result = this.Diagnostics;
            return result;
        }

        /// <summary>
        /// Any select item that is a function named count, in any case, sets hasCount; every other
        /// item sets hasOther. SELECT COUNT(*) alone gives CountOnly, SELECT Name, COUNT(*) gives
        /// InlineCount, and a select with no count leaves the mode as it was. When TrackCountMode
        /// is false the mode is always reset to None.
        /// </summary>
        private void DetermineInlineCountMode(ExpressionNode statement) {
            bool hasCount = false;
            bool hasOther = false;
            foreach (EntityProperty item in statement.GetSelectItems()) {
                if (item is DistinctSpec && StringUtil.EqualsIgnoreCase(item.GetName(), "count")) {
                    hasCount = true;
                }
                else {
                    hasOther = true;
                }
            }

            if (!this.TrackCountMode) {
                this.inlineCountMode = InlineCountMode.None;
            }
            else if (hasCount && !hasOther) {
                this.inlineCountMode = InlineCountMode.CountOnly;
            }
            else if (hasCount) {
                this.inlineCountMode = InlineCountMode.InlineCount;
            }
        }

        /// <summary>
        /// Returns true as soon as one select item is a function that IsCountDistinct accepts.
        /// </summary>
        private bool HasAggregate(IExpressionList<EntityProperty> items) {
            bool found = false;
            foreach (EntityProperty item in items) {
                if (item is DistinctSpec && QueryTranslator.IsCountDistinct((DistinctSpec)item, this.aggregationFormulas)) {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Starts a fresh list of selected names for each call, so the duplicate tracking done by
        /// AppendUniqueItem does not carry over between statements.
        /// </summary>
        protected internal virtual string CreateSelectClause(ExpressionNode statement) {
            ItemList<string> selected = new ItemList<string>();
            string select = this.BuildSelectClause(statement, selected);
            return select;
        }

        /// <summary>
        /// Works in three stages. First it collects every selectable model column into columns and
        /// registers navigation properties in ExpansionState. Next it walks the select items, and
        /// explicit references remove their names from columns. Last it chooses between the
        /// explicit list, "*", expand-all or a flattened navigation selection. An empty columns
        /// list at the end therefore means every model column was named explicitly.
        /// </summary>
        public virtual string BuildSelectClause(ExpressionNode statement, ItemList<string> selected) {
            ItemList<string> columns = new ItemList<string>();
            TextBuilder3 select = new TextBuilder3();
            TextBuilder3 compute = new TextBuilder3();
            bool hasNavigation = false;

            // With flattening, the root path becomes the first registered navigation and is
            // flagged true, so BuildExpandClause always emits it. The four ExpansionState lists
            // are appended together so that one index addresses the same navigation in each.
            if (this.FlattenNavigation) {
                this.ExpansionState.Navigations.Add(this.RootPath);
                this.ExpansionState.Selects.Add(new TextBuilder3());
                this.ExpansionState.Filters.Add(new TextBuilder3());
                this.ExpansionState.Flags.Add(true);
            }

            for (int index = 0; index < this.EntityModel.Count(); index++) {
                ColumnInfo2 column = this.EntityModel.GetColumn(index);
                // The name must match the one AppendPropertyReference computes for the same
                // column, or its Remove call would not find it and the column would still count as
                // unselected.
                string name = this.HasRootNavigation() ? column.GetName() : ODataRequestWriter.GetColumnName(column);
                if (!this.IsPseudoOrComputed(column.GetName()) && !columns.Contains(name)) {
                    columns.Add(name);
                }

                // An absent isnavigation attribute defaults to false and an absent supportsselect
                // attribute defaults to true; the same defaults are used throughout the file.
                bool isNavigation = StringUtil.ParseBool(column.GetAttribute("other:isnavigation"), false);
                bool supportsSelect = StringUtil.ParseBool(column.GetAttribute("other:supportsselect"), true);
                string navProperty = column.GetAttribute("other:navproperty");
                // Each navigation property is registered once, with flag false, so it is expanded
                // only if a later step sets its flag or gives it options. hasNavigation records
                // that this call registered at least one.
                if (!this.FlattenNavigation && isNavigation && supportsSelect && !this.ExpansionState.Navigations.Contains(navProperty)) {
                    hasNavigation = true;
                    this.ExpansionState.Navigations.Add(navProperty);
                    this.ExpansionState.Selects.Add(new TextBuilder3());
                    this.ExpansionState.Filters.Add(new TextBuilder3());
                    this.ExpansionState.Flags.Add(false);
                }
            }

            bool selectAll = false;
            foreach (EntityProperty item in statement.GetSelectItems()) {
                // A select-all item discards whatever has been appended so far and ends the walk,
                // so later select items are ignored.
                if (item is ComplexTypeMarker) {
                    select.SetLength(0);
                    selectAll = true;
                    break;
                }
                else if (item is EntityTypeMarker) {
                    this.AppendPropertyReference(statement, (EntityTypeMarker)item, selected, columns, select);
                }
                else if (item is DistinctSpec) {
                    // Columns referenced inside function arguments are also added to the select
                    // list, so their values are fetched. With EmitAliases on, a supported function
                    // is also added as a compute entry of the form "fn(args) as alias".
                    this.AppendNestedSelect(statement, (DistinctSpec)item, selected, columns, select);
                    if (this.EmitAliases && QueryTranslator.IsSupportedFunction((DistinctSpec)item, this.aggregationFormulas)) {
                        compute.Append(compute.Length() > 0 ? ", " : "").Append(this.FormatFunction((DistinctSpec)item)).Append(" as ").Append(item.GetAlias());
                    }
                }
            }

            // This overwrites any Compute value left by an earlier call; BuildAggregateClause
            // writes the same field on the aggregate path.
            if (compute.Length() > 0) {
                this.applyClauses.Compute = compute.ToString();
            }

            bool useNavigation = false;
            // Reached when every column was named explicitly and ExpandOption is not ExpandAll.
            // The explicit list is dropped: UseStar writes "*" and allows navigation expansion,
            // and any other option clears the per-navigation select builders instead.
            if (!this.ExpandOption.Equals("ExpandAll") && columns.Count() == 0) {
                select.SetLength(0);
                if (this.ExpandOption.Equals("UseStar")) {
                    select.Append("*");
                    useNavigation = true;
                }
                else {
                    this.ExpansionState.Selects.Clear();
                }
            }
            else if (selectAll && this.ExpandOption.Equals("ExpandAll")) {
                columns.Clear();
                this.ExpandAllColumns(columns, select, selected);
                useNavigation = true;
            }
            else if (!selectAll && this.FlattenNavigation && columns.Count() > 0 && (this.version < 4 && select.IndexOf("/") == -1 || this.version >= 4 && this.ExpansionState.Selects.Size() > 0)) {
                TextBuilder3 target = select;
                if (this.version >= 4 && this.ExpansionState.Selects.Get(0).Length() == 0) {
                    target = this.ExpansionState.Selects.Get(0);
                }

                for (int index = 0; index < this.EntityModel.Count(); index++) {
                    ColumnInfo2 column = this.EntityModel.GetColumn(index);
                    if (!ODataRequestWriter.IsTopLevelEntity(column) && !this.IsPseudoOrComputed(column.GetName()) && !this.HasRootNavigation() && StringUtil.ParseBool(column.GetAttribute("other:supportsselect"), true)) {
                        this.AppendColumnSelection(column, QueryTranslator.GetColumnName(column.GetName(), this.EntityModel), target, selected);
                        break;
                    }
                }
            }
            else if (selectAll || columns.Count() == 0) {
                useNavigation = true;
            }

            // Navigation expansions are added only when this call registered a navigation. With
            // ExpandAll, columns are listed first, and names already present in columns are
            // skipped by ExpandAllColumns.
            if (useNavigation && hasNavigation) {
                if (this.ExpandOption.Equals("ExpandAll")) {
                    this.ExpandAllColumns(columns, select, selected);
                }

                QueryTranslator.AppendNavigationExpansions(select, this.version, this.EntityModel, this.ExpansionState, selected);
            }

            // With a root navigation set, the select list is never left empty; "id" is used when
            // nothing else was appended.
            if (this.HasRootNavigation() && select.Length() == 0) {
                select.Append("id");
            }

            string result = select.ToString();
            return result;
        }

        /// <summary>
        /// Adds every model column whose mapped name is not already in columns. A selectable
        /// navigation column whose property is not yet registered goes through
        /// AppendNavigationColumn with flattening forced on. Every other selectable column goes
        /// through AppendColumnSelection. Non-selectable columns are recorded in columns but not
        /// appended.
        /// </summary>
        private void ExpandAllColumns(ItemList<string> columns, TextBuilder3 select, ItemList<string> selected) {
            for (int index = 0; index < this.EntityModel.Count(); index++) {
                ColumnInfo2 column = this.EntityModel.GetColumn(index);
                string name = QueryTranslator.GetColumnName(column.GetName(), this.EntityModel);
                if (!this.IsPseudoOrComputed(column.GetName()) && !columns.Contains(name)) {
                    columns.Add(name);
                    bool isNavigation = StringUtil.ParseBool(column.GetAttribute("other:isnavigation"), false);
                    bool supportsSelect = StringUtil.ParseBool(column.GetAttribute("other:supportsselect"), true);
                    if (!supportsSelect) {
                        continue;
                    }

                    string navProperty = column.GetAttribute("other:navproperty");
                    if (!this.FlattenNavigation && isNavigation && !this.ExpansionState.Navigations.Contains(navProperty)) {
                        QueryTranslator.AppendNavigationColumn(column, column.GetName(), select, selected, navProperty, true, this.version, this.ExpansionState);
                        for (int position = 0; position < this.ExpansionState.Navigations.Size(); position++) {
                            if (navProperty.Equals(this.ExpansionState.Navigations.Get(position))) {
                                this.ExpansionState.Flags.Set(true, position);
                                break;
                            }
                        }
                    }
                    else {
                        // A structured name is cut at its first dot, so Address.City selects
                        // Address, and a later Address.Zip adds nothing new because
                        // AppendUniqueItem skips duplicates.
                        name = name.IndexOf('.') > 0 ? StringHelper2.Substring(name, 0, name.IndexOf('.')) : name;
                        this.AppendColumnSelection(column, name, select, selected);
                    }
                }
            }
        }

        /// <summary>
        /// For each selectable navigation column in the model, the root select list is first set to
        /// "*" if it is still empty, so root properties are still returned alongside the expansion.
        /// The column is then appended with flattening forced on, and the matching navigation is
        /// flagged for expansion.
        /// </summary>
        private static void AppendNavigationExpansions(TextBuilder3 select, double version, ColumnBatch model, QueryTranslator.ExpansionState2 state, ItemList<string> selected) {
            for (int index = 0; index < model.Count(); index++) {
                ColumnInfo2 column = model.GetColumn(index);
                bool isNavigation = StringUtil.ParseBool(column.GetAttribute("other:isnavigation"), false);
                bool supportsSelect = StringUtil.ParseBool(column.GetAttribute("other:supportsselect"), true);
                string navProperty = column.GetAttribute("other:navproperty");
                if (!isNavigation || !supportsSelect) {
                    continue;
                }

                if (select.Length() == 0) {
                    select.Append("*");
                }

                // For version 4 and above a throwaway selected list is passed, so names already
                // chosen for the root select list do not block the same name inside a navigation's
                // own select builder.
                QueryTranslator.AppendNavigationColumn(column, QueryTranslator.GetColumnName(column.GetName(), model), select, version < 4 ? selected : new ItemList<string>(), navProperty, true, version, state);
                for (int position = 0; position < state.Navigations.Size(); position++) {
                    if (!StringUtil.IsNullOrEmpty(navProperty) && navProperty.Equals(state.Navigations.Get(position))) {
                        state.Flags.Set(true, position);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles three cases for a model column that belongs to the statement's table or is
        /// unqualified. A plain selectable column is appended and removed from columns. A
        /// navigation column is appended through its navigation property, and that navigation is
        /// flagged for expansion. A pseudo or non-selectable column is only removed from columns. A
        /// name that is not in the model is appended only when ExposeComplexProperties is on.
        /// </summary>
        protected internal virtual void AppendPropertyReference(ExpressionNode statement, EntityTypeMarker property, ItemList<string> selected, ItemList<string> columns, TextBuilder3 select) {
            ColumnRef table = statement.ResolveTable(property.GetTableName());
            if (this.EntityModel.Contains(property.GetName())) {
                ColumnInfo2 column = this.EntityModel.GetColumnByName(property.GetName());
                bool isPseudo = StringUtil.ParseBool(column.GetAttribute("IsPseudoColumn"), false);
                bool isNavigation = StringUtil.ParseBool(column.GetAttribute("other:isnavigation"), false);
                bool supportsSelect = StringUtil.ParseBool(column.GetAttribute("other:supportsselect"), true);
                if (!isPseudo && !isNavigation && supportsSelect && (table == null || table.GetTableName().Equals(((EntitySetExpression)statement).GetTableName()))) {
                    string name = this.HasRootNavigation() ? property.GetName() : QueryTranslator.GetColumnName(property.GetName(), this.EntityModel);
                    if (!this.IsPseudoOrComputed(property.GetName())) {
                        string internalType = column.GetAttribute("other:internaldatatype");
                        // Removing the name marks the column as explicitly requested.
                        // BuildSelectClause treats an empty columns list as "every column was
                        // asked for".
                        if (columns.Contains(name)) {
                            columns.Remove(name);
                        }

                        // When the internal data type contains "|", the name is cut at its first
                        // dot, so Address.City becomes Address. CreatePropertyOperand and
                        // GetPropertyPath react to the same "|" test by turning dots into slashes.
                        if (!StringUtil.IsNullOrEmpty(internalType) && internalType.Contains("|")) {
                            name = name.IndexOf('.') > 0 ? StringHelper2.Substring(name, 0, name.IndexOf('.')) : name;
                        }

                        this.AppendColumnSelection(column, name, select, selected);
                    }
                }
                else if (isNavigation && supportsSelect) {
                    string name = QueryTranslator.GetColumnName(property.GetName(), this.EntityModel);
                    string navProperty = column.GetAttribute("other:navproperty");
                    QueryTranslator.AppendNavigationColumn(column, name, select, selected, navProperty, true, this.version, this.ExpansionState);
                    for (int position = 0; position < this.ExpansionState.Navigations.Size(); position++) {
                        if (navProperty.Equals(this.ExpansionState.Navigations.Get(position))) {
                            this.ExpansionState.Flags.Set(true, position);
                            break;
                        }
                    }
                }
                else if (table == null || table.GetTableName().Equals(((EntitySetExpression)statement).GetTableName())) {
                    string name = QueryTranslator.GetColumnName(property.GetName(), this.EntityModel);
                    if (columns.Contains(name)) {
                        columns.Remove(name);
                    }
                }
            }
            else if (this.ExposeComplexProperties) {
                this.AppendComplexProperty(select, property, selected);
            }
        }

        /// <summary>
        /// Creates a ColumnInfo2 from the property's name and alias because the model has no column
        /// for it. With no navigation attribute on that column, it is appended like any other plain
        /// column.
        /// </summary>
        private void AppendComplexProperty(TextBuilder3 select, EntityTypeMarker property, ItemList<string> selected) {
            this.AppendColumnSelection(new ColumnInfo2(property.GetName(), property.GetAlias()), property.GetName(), select, selected);
        }

        /// <summary>
        /// Property references are skipped. Each function that IsCountDistinct accepts is built
        /// into its own temporary text and joined into the aggregate text with commas. Other
        /// supported functions become compute entries when EmitAliases is on. The temporary builder
        /// is reset on every item because AppendAggregate inserts argument text at its front.
        /// </summary>
        private void BuildAggregateClause(IExpressionList<EntityProperty> items) {
            TextBuilder3 item = new TextBuilder3();
            TextBuilder3 aggregate = new TextBuilder3();
            TextBuilder3 compute = new TextBuilder3();
            foreach (EntityProperty entry in items) {
                item.SetLength(0);
                if (!(entry is EntityTypeMarker)) {
                    if (entry is DistinctSpec && QueryTranslator.IsCountDistinct((DistinctSpec)entry, this.aggregationFormulas)) {
                        this.AppendAggregate((DistinctSpec)entry, (DistinctSpec)null, item);
                    }
                    else if (entry is DistinctSpec && this.EmitAliases && QueryTranslator.IsSupportedFunction((DistinctSpec)entry, this.aggregationFormulas)) {
                        compute.Append(compute.Length() > 0 ? ", " : "").Append(this.FormatFunction((DistinctSpec)entry)).Append(" as ").Append(entry.GetAlias());
                    }

                    if (item.Length() > 0) {
                        aggregate.Append(aggregate.Length() > 0 ? "," : "").Append(item);
                    }
                }
            }

            if (aggregate.Length() > 0) {
                this.applyClauses.Aggregate = aggregate.ToString();
            }

            if (compute.Length() > 0) {
                this.applyClauses.Compute = compute.ToString();
            }
        }

        /// <summary>
        /// Appends " with &lt;method&gt; as &lt;alias&gt;", and the argument handlers then insert
        /// the argument text at position 0. For example, sum(Amount) AS Total gives "Amount with
        /// sum as Total". avg becomes "average", and a plain count becomes "$count as
        /// &lt;alias&gt;". A function whose method is not in aggregationFormulas is formatted in
        /// full and inserted at the front, so avg(round(Price)) gives "round(Price) with average as
        /// &lt;alias&gt;" when average is listed.
        /// </summary>
        private void AppendAggregate(DistinctSpec function, DistinctSpec parent, TextBuilder3 aggregate) {
            string method = QueryTranslator.GetAggregateMethod(function, parent);
            if (QueryTranslator.ContainsIgnoreCase(method, this.aggregationFormulas)) {
                // For count(distinct(x)) the outer count writes nothing itself. The recursive call
                // passes count as the parent, so GetAggregateMethod yields countdistinct for the
                // inner function.
                if (method.Equals("countdistinct") && StringUtil.EqualsIgnoreCase(function.GetName(), "count") && function.GetArguments().Get(0) is DistinctSpec) {
                    this.AppendAggregate((DistinctSpec)function.GetArguments().Get(0), function, aggregate);
                }
                else if (!method.Equals("$count")) {
                    aggregate.Append(" with " + method + " as " + function.GetAlias());
                    if (!method.Equals("$count")) {
                        foreach (ExpressionNode2 argument in function.GetArguments()) {
                            if (argument is DistinctSpec) {
                                this.AppendAggregate((DistinctSpec)argument, function, aggregate);
                            }
                            else if (argument is ComplexTypeMarker) {
                                continue;
                            }
                            else if (argument is EntityTypeMarker) {
                                this.AppendAggregateColumn((EntityTypeMarker)argument, aggregate);
                            }
                            else if (argument is ConstantExpression) {
                                this.AppendAggregateConstant((ConstantExpression)argument, aggregate);
                            }
                        }
                    }
                }
                else {
                    aggregate.Append("$count as " + function.GetAlias());
                }
            }
            else {
                // FormatFunction raises the "SQL Exception" error for names missing from
                // ODataFunctionNames, which include sum, avg, min and max.
                aggregate.Insert(0, this.FormatFunction(function));
            }
        }

        /// <summary>
        /// The property path is placed at the front only when the builder already holds text, as it
        /// does after the " with ..." part has been appended.
        /// </summary>
        private void AppendAggregateColumn(EntityTypeMarker property, TextBuilder3 aggregate) {
            string path = QueryTranslator.GetPropertyPath(property, this.EntityModel, this.RootPath);
            if (aggregate.Length() > 0) {
                aggregate.Insert(0, path);
            }
        }

        /// <summary>
        /// Numeric constants are inserted bare and all others are wrapped in single quotes, so 5
        /// gives "5 with ..." and abc gives "'abc' with ...".
        /// </summary>
        private void AppendAggregateConstant(ConstantExpression constant, TextBuilder3 aggregate) {
            string value = constant.GetValue();
            if (StringUtil.IsNumeric(value)) {
                aggregate.Insert(0, value);
            }
            else {
                aggregate.Insert(0, "'" + value + "'");
            }
        }

        /// <summary>
        /// Recurses through nested functions and appends only property references. Constants and
        /// select-all markers inside the arguments add nothing to the select list.
        /// </summary>
        protected internal virtual void AppendNestedSelect(ExpressionNode statement, DistinctSpec function, ItemList<string> selected, ItemList<string> columns, TextBuilder3 select) {
            foreach (ExpressionNode2 argument in function.GetArguments()) {
                if (argument is DistinctSpec) {
                    this.AppendNestedSelect(statement, (DistinctSpec)argument, selected, columns, select);
                }
                else if (argument is ComplexTypeMarker) {
                    continue;
                }
                else if (argument is EntityTypeMarker) {
                    this.AppendPropertyReference(statement, (EntityTypeMarker)argument, selected, columns, select);
                }
            }
        }

        /// <summary>
        /// Returns true whenever the aggregate method of the function (average, $count,
        /// countdistinct or its lower-cased name) appears in formulas. This includes sum or max,
        /// not only distinct counts.
        /// </summary>
        public static bool IsCountDistinct(DistinctSpec function, string[] formulas) {
            bool result = QueryTranslator.ContainsIgnoreCase(QueryTranslator.GetAggregateMethod(function, null), formulas);
            // When the first check fails, this second check applies only to count with exactly one
            // argument that is a function named distinct. Such a function is accepted if
            // countdistinct appears among the formulas.
            if (!(result || !StringUtil.EqualsIgnoreCase("count", function.GetName()) || function.GetArguments().Count() != 1 || !(function.GetArguments().Get(0) is DistinctSpec) || !StringUtil.EqualsIgnoreCase("distinct", ((DistinctSpec)function.GetArguments().Get(0)).GetName()))) {
                foreach (string formula in formulas) {
                    if (StringUtil.EqualsIgnoreCase(formula, "countdistinct")) {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A linear, case-insensitive search that stops at the first match.
        /// </summary>
        private static bool ContainsIgnoreCase(string value, string[] values) {
            bool found = false;
            foreach (string candidate in values) {
                if (StringUtil.EqualsIgnoreCase(value, candidate)) {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// A function is supported when its name is a known OData function. An aggregate listed in
        /// formulas is supported only if its first argument is a function that is itself supported,
        /// checked recursively. For example, sum(round(x)) is supported when sum is listed, while
        /// sum(x) is not. Any exception during name validation is ignored and treated as an unknown
        /// name.
        /// </summary>
        public static bool IsSupportedFunction(DistinctSpec function, string[] formulas) {
            bool result = false;

            string name = null;
            try {
                name = QueryTranslator.ValidateFunctionName(function.GetName(), false);
            }
            catch (Exception) {
            }

            if (!StringUtil.IsNullOrEmpty(name)) {
                result = true;
            }
            else if (QueryTranslator.ContainsIgnoreCase(QueryTranslator.GetAggregateMethod(function, null), formulas)) {
                if (function.GetArguments().Count() > 0 && function.GetArguments().Get(0) is DistinctSpec) {
                    result = QueryTranslator.IsSupportedFunction((DistinctSpec)function.GetArguments().Get(0), formulas);
                }
                else {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Uses RootPath as the navigation property and FlattenNavigation as the flatten switch, so
        /// ordinary columns follow the instance's navigation settings.
        /// </summary>
        protected internal virtual void AppendColumnSelection(ColumnInfo2 column, string name, TextBuilder3 select, ItemList<string> selected) {
            QueryTranslator.AppendNavigationColumn(column, name, select, selected, this.RootPath, this.FlattenNavigation, this.version, this.ExpansionState);
        }

        /// <summary>
        /// When flattening with a navigation property, a top-level column goes into the root select
        /// list unqualified. A version-3 column goes in as "nav/name", for example Orders/Total.
        /// For version 4 and above the name goes into that navigation's own select builder, and
        /// nothing is written if the navigation is not registered. When flattening without a
        /// navigation, only non-top-level columns are appended. Without flattening, navigation
        /// columns are skipped and every other column is appended.
        /// </summary>
        protected internal static void AppendNavigationColumn(ColumnInfo2 column, string name, TextBuilder3 select, ItemList<string> selected, string navProperty, bool flatten, double version, QueryTranslator.ExpansionState2 state) {
            if (flatten) {
                if (!StringUtil.IsNullOrEmpty(navProperty)) {
                    if (ODataRequestWriter.IsTopLevelEntity(column)) {
                        ODataRequestWriter.AppendUniqueItem(name, select, selected);
                    }
                    else if (version < 4) {
                        ODataRequestWriter.AppendUniqueItem(navProperty + "/" + name, select, selected);
                    }
                    else {
                        for (int index = 0; index < state.Navigations.Size(); index++) {
                            if (navProperty.Equals(state.Navigations.Get(index))) {
                                ODataRequestWriter.AppendUniqueItem(name, state.Selects.Get(index), selected);
                                break;
                            }
                        }
                    }
                }
                else if (!ODataRequestWriter.IsTopLevelEntity(column)) {
                    ODataRequestWriter.AppendUniqueItem(name, select, selected);
                }
            }
            else if (!StringUtil.ParseBool(column.GetAttribute("other:isnavigation"), false)) {
                ODataRequestWriter.AppendUniqueItem(name, select, selected);
            }
        }

        /// <summary>
        /// The alias map is built only when IncludeSelect is on, so an aggregate in the order-by
        /// list can be written as its select alias. Items that cannot be resolved are dropped. A
        /// descending item gets " desc" and an ascending one gets no suffix.
        /// </summary>
        protected internal virtual string BuildOrderByClause(ExpressionNode statement) {
            TextBuilder3 order = new TextBuilder3();
            KeyValueMap<string, string> aliases = null;
            if (this.IncludeSelect) {
                aliases = QueryTranslator.BuildAliasMap(statement.GetSelectItems(), this.aggregationFormulas);
            }

            foreach (OrderByClause item in statement.GetOrderBy()) {
                // Each entry goes through AppendUniqueItem with no tracking list.
                string name = QueryTranslator.ResolveOrderByColumn(item, this.EntityModel, this.RootPath, this.NavigationSetMode, this.applyClauses.IsEmpty(), this.aggregationFormulas, aliases);
                if (!StringUtil.IsNullOrEmpty(name)) {
                    string entry = name + (item.GetDirection() == SortDirection.Descending ? " desc" : "");
                    ODataRequestWriter.AppendUniqueItem(entry, order, (ItemList<string>)null);
                }
            }

            string result = order.ToString();
            return result;
        }

        /// <summary>
        /// A property is usable only when it is not a collection, not a navigation and supports
        /// order-by (default true). It is dropped when noApply is true and the mode is
        /// navigation_set, and also when its path starts with "EvdeFen/". A function is usable only
        /// when IsCountDistinct accepts it and its path key, such as SUM_Amount, is in aliases; the
        /// alias is then returned.
        /// </summary>
        public static string ResolveOrderByColumn(OrderByClause item, ColumnBatch model, string rootPath, string navigationSetMode, bool noApply,
            string[] formulas, KeyValueMap<string, string> aliases) {
            string result = null;
            if (item.GetExpression() is EntityTypeMarker) {
                EntityTypeMarker property = (EntityTypeMarker)item.GetExpression();
                string name = property.GetName();
                ColumnInfo2 column = ConfigReader.FindColumn(name, model);
                if (!StringUtil.ParseBool(column.GetAttribute("other:iscollection"), false) && !StringUtil.ParseBool(column.GetAttribute("other:isnavigation"), false) && StringUtil.ParseBool(column.GetAttribute("other:supportsorderby"), true)) {
                    string path = QueryTranslator.GetPropertyPath(property, model, rootPath);
                    if (!noApply || !StringUtil.EqualsIgnoreCase("navigation_set", navigationSetMode)) {
                        if (!path.StartsWith("EvdeFen/")) {
                            result = path;
                        }
                    }
                }
            }
            else if (item.GetExpression() is DistinctSpec) {
                DistinctSpec function = (DistinctSpec)item.GetExpression();
                if (QueryTranslator.IsCountDistinct(function, formulas)) {
                    TextBuilder3 key = new TextBuilder3();
                    QueryTranslator.AppendPathSegments((DistinctSpec)item.GetExpression(), key);
                    if (aliases != null && aliases.ContainsKey(key.ToString())) {
                        result = aliases.Get(key.ToString());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// For each registered navigation, options are built from its select and filter builders
        /// and joined with ";". The navigation name is written when flattening, when it has
        /// options, or when its flag is set. For example, Navigations [Orders] with select "Total"
        /// and an empty filter gives Orders($select=Total). With a single navigation and a root
        /// navigation set, the options are nested as Nav($select=id;$expand=Root(options)).
        /// </summary>
        private string BuildExpandClause() {
            TextBuilder3 expand = new TextBuilder3();
            for (int index = 0; index < this.ExpansionState.Navigations.Size(); index++) {
                TextBuilder3 options = new TextBuilder3();
                // The Selects.Size() check guards the index, because BuildSelectClause can clear
                // Selects while Navigations keeps its entries.
                if (this.ExpansionState.Selects.Size() > index) {
                    TextBuilder3 select = this.ExpansionState.Selects.Get(index);
                    if (select.Length() > 0) {
                        options.Append("$select=" + select);
                    }
                }

                if (this.ExpansionState.Filters.Size() > 0) {
                    TextBuilder3 filter = this.ExpansionState.Filters.Get(index);
                    if (filter.Length() > 0) {
                        options.Append((options.Length() > 0 ? ";" : "") + "$filter=" + filter);
                    }
                }

                if (this.FlattenNavigation || options.Length() > 0 || this.ExpansionState.Flags.Get(index)) {
                    expand.Append(expand.Length() > 0 ? "," : "").Append(this.ExpansionState.Navigations.Get(index));
                }

                if (options.Length() > 0) {
                    expand.Append("(");
                    if (this.ExpansionState.Navigations.Size() == 1 && this.HasRootNavigation()) {
                        expand.Append("$select=id;$expand=").Append(this.RootNavigation).Append("(").Append(options.ToString()).Append("))");
                    }
                    else {
                        expand.Append(options.ToString()).Append(")");
                    }
                }
                else {
                    if (this.ExpansionState.Navigations.Size() == 1 && this.HasRootNavigation()) {
                        expand.Append("($select=id;$expand=").Append(this.RootNavigation).Append(")");
                    }
                }
            }

            string result = expand.ToString();
            return result;
        }

        /// <summary>
        /// With flattening, key tracking is turned off by nulling ColumnAliases; otherwise the key
        /// columns are counted once per instance. For version 4 and above, the WHERE is first
        /// translated once for each registered navigation into that navigation's filter builder,
        /// with navigationHandled true, so only comparisons on that navigation land there. The full
        /// filter is then translated for the root with navigationHandled false. These passes append
        /// to the navigation filter builders rather than replacing their text.
        /// </summary>
        public virtual string BuildFilterString(ExpressionNode statement) {
            TextBuilder3 filter = new TextBuilder3();
            TextBuilder3 rawFilter = new TextBuilder3();
            if (this.FlattenNavigation) {
                this.selectBuilder.ColumnAliases = null;
            }
            else {
                this.selectBuilder.CountPopulatedColumns(this.EntityModel.GetColumns());
            }

            if (statement.GetWhere() != null) {
                if (this.version >= 4) {
                    for (int index = 0; index < this.ExpansionState.Navigations.Size(); index++) {
                        this.BuildFilterExpression(this.ExpansionState.Filters.Get(index), (TextBuilder3)null, (ExpressionNode2)statement.GetWhere(), true, (KeyValueMap<string, string>)null, this.ExpansionState.Navigations.Get(index));
                    }
                }

                // rawFilter collects the value of an EvdeFen.Filter comparison; filter collects
                // the translated text.
                this.BuildFilter(filter, rawFilter, statement.GetWhere(), false, null);
            }

            string result;
            // A "EvdeFen.Filter" comparison supplies raw filter text. When present, it replaces
            // the translated filter completely.
            if (rawFilter.Length() > 0) {
                result = rawFilter.ToString();
            }
            else {
                result = filter.ToString();
            }

            return result;
        }

        /// <summary>
        /// Runs the same passes as BuildFilterString but keeps only the outcome. The result is
        /// false when the root translation is Unsupported or when anything on this instance,
        /// including the per-navigation passes and earlier calls, cleared queryValid. A Skipped
        /// result still counts as complete.
        /// </summary>
        public bool IsFilterComplete(ExpressionNode statement) {
            TextBuilder3 filter = new TextBuilder3();
            TextBuilder3 rawFilter = new TextBuilder3();
            if (this.FlattenNavigation) {
                this.selectBuilder.ColumnAliases = null;
            }
            else {
                this.selectBuilder.CountPopulatedColumns(this.EntityModel.GetColumns());
            }

            QueryTranslator.FilterResult filterResult = QueryTranslator.FilterResult.Translated;
            if (statement.GetWhere() != null) {
                if (this.version >= 4) {
                    for (int index = 0; index < this.ExpansionState.Navigations.Size(); index++) {
                        this.BuildFilterExpression(this.ExpansionState.Filters.Get(index), (TextBuilder3)null, (ExpressionNode2)statement.GetWhere(), true, (KeyValueMap<string, string>)null, this.ExpansionState.Navigations.Get(index));
                    }
                }

                filterResult = this.BuildFilter(filter, rawFilter, statement.GetWhere(), false, null);
            }

            bool result;
            if (filterResult == QueryTranslator.FilterResult.Unsupported || !this.queryValid) {
                result = false;
            }
            else {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Routes translation through RootPath, so root-level comparisons on navigation columns get
        /// the root path prefix.
        /// </summary>
        protected internal virtual QueryTranslator.FilterResult BuildFilter(TextBuilder3 filter, TextBuilder3 rawFilter, ExpressionNode2 expression, bool navigationHandled, KeyValueMap<string, string> aliases) {
            QueryTranslator.FilterResult result = this.BuildFilterExpression(filter, rawFilter, expression, navigationHandled, aliases, this.RootPath);
            return result;
        }

        /// <summary>
        /// Returns Translated when text was written, Skipped when the expression is deliberately
        /// left for the caller, or Unsupported when it cannot be expressed; an Unsupported result
        /// always clears queryValid and records a diagnostic. Logical nodes translate each side
        /// into its own builder and then combine them. Not, function and comparison nodes write
        /// into filter directly.
        /// </summary>
        protected internal virtual QueryTranslator.FilterResult BuildFilterExpression(TextBuilder3 filter, TextBuilder3 rawFilter, ExpressionNode2 expression, bool navigationHandled, KeyValueMap<string, string> aliases, string rootPath) {
            QueryTranslator.FilterResult result = QueryTranslator.FilterResult.Translated;
            if (expression is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)expression;
                // IsLogicalAllowed is virtual, and the base version allows every logical node.
                if (!this.IsLogicalAllowed(logical)) {
                    this.AddDiagnostic(DiagnosticKind.UnsupportedFilter, expression);
                    this.queryValid = false;
                    return QueryTranslator.FilterResult.Unsupported;
                }

                TextBuilder3 left = new TextBuilder3();
                QueryTranslator.FilterResult leftResult = this.BuildFilterExpression(left, rawFilter, logical.GetLeft(), navigationHandled, aliases, rootPath);
                LogicalOperator logicalOperator = logical.GetOperator();
                string separator = "";
                // The separator is chosen only when the left text is longer than one character.
                // When the left side is empty, the right side is written alone, so the separator
                // is never used.
                if (logicalOperator == LogicalOperator.And && left.Length() > 1) {
                    separator = " and ";
                }
                else if (logicalOperator == LogicalOperator.Or && left.Length() > 1) {
                    separator = " or ";
                    // An OR means no single key value can be pinned, so key tracking for a
                    // key-addressed path is turned off.
                    this.selectBuilder.ColumnAliases = null;
                }

                TextBuilder3 right = new TextBuilder3();
                QueryTranslator.FilterResult rightResult = this.BuildFilterExpression(right, rawFilter, logical.GetRight(), navigationHandled, aliases, rootPath);
                TextBuilder3 combined = new TextBuilder3();
                if (leftResult != QueryTranslator.FilterResult.Unsupported && left.Length() > 0) {
                    // With a limit of 20, a 12-character left side fits. A 10-character right side
                    // would then make 22, so it is dropped, queryValid is cleared, and under AND a
                    // diagnostic is recorded for that side. The separator is not counted in this
                    // check.
                    if (this.MaxFilterLength == -1 || combined.Length() + left.Length() <= this.MaxFilterLength) {
                        combined.Append(left);
                    }
                    else {
                        leftResult = QueryTranslator.FilterResult.Unsupported;
                        this.queryValid = false;
                    }
                }

                if (rightResult != QueryTranslator.FilterResult.Unsupported && right.Length() > 0) {
                    if (this.MaxFilterLength == -1 || combined.Length() + right.Length() <= this.MaxFilterLength) {
                        if (combined.Length() > 0) {
                            combined.Append(separator);
                        }

                        combined.Append(right);
                    }
                    else {
                        rightResult = QueryTranslator.FilterResult.Unsupported;
                        this.queryValid = false;
                        if (logicalOperator == LogicalOperator.And) {
                            this.AddDiagnostic(DiagnosticKind.UnsupportedFilter, logical.GetRight());
                        }
                    }
                }

                // An OR with an unsupported side is dropped entirely. Keeping only one side would
                // remove rows that match only the dropped side, while dropping the whole OR
                // returns a superset. Under AND, an unsupported side is simply left out, which
                // also gives a superset.
                if ((leftResult == QueryTranslator.FilterResult.Unsupported || rightResult == QueryTranslator.FilterResult.Unsupported) && logicalOperator == LogicalOperator.Or) {
                    combined.SetLength(0);
                }

                if ((leftResult == QueryTranslator.FilterResult.Unsupported || rightResult == QueryTranslator.FilterResult.Unsupported) && logicalOperator == LogicalOperator.And) {
                    if (filter.LastIndexOf("not ") == filter.Length() - 4) {
                        combined.SetLength(filter.Length() - 4);
                    }
                }

                // An empty combination, for example when both sides were skipped, also makes the
                // whole logical node Unsupported. OR text is wrapped in parentheses, as in (a eq 1
                // or b eq 2); AND text is not.
                if (combined.Length() > 0 && (combined.Length() + filter.Length() <= this.MaxFilterLength || this.MaxFilterLength == -1)) {
                    filter.Append((logicalOperator == LogicalOperator.Or ? "(" : "") + combined.ToString() + (logicalOperator == LogicalOperator.Or ? ")" : ""));
                }
                else {
                    result = QueryTranslator.FilterResult.Unsupported;
                    this.queryValid = false;
                }
            }
            else if (expression is NotExpression) {
                // A negated condition cannot pin a key value, so key tracking is turned off.
                this.selectBuilder.ColumnAliases = null;
                filter.Append("not ");
                result = this.BuildFilterExpression(filter, rawFilter, ((NotExpression)expression).GetOperand(), navigationHandled, aliases, rootPath);
                if (result == QueryTranslator.FilterResult.Unsupported) {
                    // Removes the four characters of "not " written above. Every branch that
                    // returns Unsupported writes no text of its own, so only the prefix is
                    // removed.
                    filter.Delete(filter.Length() - 4, filter.Length());
                }
            }
            else if (expression is DistinctSpec) {
                // A bare function used as a condition, such as startswith(Name, 'A'), is written
                // only when AllowFunctionOperands is on.
                if (this.AllowFunctionOperands) {
                    this.selectBuilder.ColumnAliases = null;
                    QueryTranslator.Operand operand = this.CreateFunctionOperand((DistinctSpec)expression, aliases);
                    if (!StringUtil.IsNullOrEmpty(operand.Value)) {
                        filter.Append(operand.Value);
                    }
                }
                else {
                    result = QueryTranslator.FilterResult.Unsupported;
                }
            }
            else if (expression is ComparisonExpression) {
                ComparisonExpression comparison = (ComparisonExpression)expression;
                QueryTranslator.Operand leftOperand = new QueryTranslator.Operand();
                QueryTranslator.Operand rightOperand = new QueryTranslator.Operand();
                string leftName = "";
                string rightName = "";
                try {
                    // A function is accepted on the left side when AllowFunctionOperands is on or
                    // a non-empty alias map is present, so HAVING comparisons can compare an
                    // aggregate against a constant. A function on the right side needs
                    // AllowFunctionOperands.
                    if (comparison.GetLeft() is EntityTypeMarker) {
                        leftOperand = this.CreatePropertyOperand((EntityTypeMarker)comparison.GetLeft());
                        leftName = ((EntityTypeMarker)comparison.GetLeft()).GetName();
                    }
                    else if (comparison.GetLeft() is ConstantExpression) {
                        leftOperand = (QueryTranslator.Operand)ConfigReader.ToOperand((ConstantExpression)comparison.GetLeft(), new QueryTranslator.Operand());
                    }
                    else if (comparison.GetLeft() is DistinctSpec) {
                        if (this.AllowFunctionOperands || aliases != null && aliases.Count() > 0) {
                            leftOperand = this.CreateFunctionOperand((DistinctSpec)comparison.GetLeft(), aliases);
                        }
                        else {
                            result = QueryTranslator.FilterResult.Unsupported;
                        }
                    }

                    if (comparison.GetRight() is EntityTypeMarker) {
                        rightOperand = this.CreatePropertyOperand((EntityTypeMarker)comparison.GetRight());
                        rightName = ((EntityTypeMarker)comparison.GetRight()).GetName();
                    }
                    else if (comparison.GetRight() is ConstantExpression) {
                        rightOperand = (QueryTranslator.Operand)ConfigReader.ToOperand((ConstantExpression)comparison.GetRight(), new QueryTranslator.Operand());
                    }
                    else if (comparison.GetRight() is DistinctSpec) {
                        if (this.AllowFunctionOperands) {
                            rightOperand = this.CreateFunctionOperand((DistinctSpec)comparison.GetRight(), aliases);
                        }
                        else {
                            result = QueryTranslator.FilterResult.Unsupported;
                        }
                    }
                    else if (comparison.GetRight() is TypedLiteral) {
                        rightOperand = (QueryTranslator.Operand)ConfigReader.ToTypedOperand((TypedLiteral)comparison.GetRight(), new QueryTranslator.Operand());
                    }
                    else if (comparison.GetRight() is ExpressionItem) {
                        result = QueryTranslator.FilterResult.Unsupported;
                    }
                }
                catch (CodedException ex) {
                    this.selectBuilder.ColumnAliases = null;
                    // Only the "SQL Exception" code, used by AppendFunction and
                    // ValidateFunctionName, turns into Unsupported. Other codes propagate,
                    // including the "500" error raised by CreateFunctionOperand for a HAVING
                    // function without a matching select alias.
                    if (ex.GetCode().Equals("SQL Exception")) {
                        result = QueryTranslator.FilterResult.Unsupported;
                    }
                    else {
                        throw;
                    }
                }

                // An equality between a key column, in either order, and a constant records that
                // constant once per column and counts it. For example, WHERE Id = 5 on an entity
                // with one key gives ColumnAliases {Id: 5} and ExpectedColumnCount 1. Any other
                // kind of comparison turns tracking off for the rest of the translation, so
                // BuildSelectExpansion then returns an empty string.
                if (this.selectBuilder.ColumnAliases != null && comparison.GetOperator() == BinaryOperator.Equal && comparison.GetLeft() is EntityTypeMarker && leftOperand.Column != null && leftOperand.Column.IsKey() && leftOperand.Kind != ConfigReader.OperandKind.Raw && comparison.GetRight() is ConstantExpression && !this.selectBuilder.ColumnAliases.ContainsKey(leftOperand.Column)) {
                    this.selectBuilder.ColumnAliases.Put(leftOperand.Column, rightOperand.Value);
                    this.selectBuilder.ExpectedColumnCount++;
                }
                else if (this.selectBuilder.ColumnAliases != null && comparison.GetOperator() == BinaryOperator.Equal && comparison.GetRight() is EntityTypeMarker && rightOperand.Column != null && rightOperand.Column.IsKey() && rightOperand.Kind != ConfigReader.OperandKind.Raw && comparison.GetLeft() is ConstantExpression && !this.selectBuilder.ColumnAliases.ContainsKey(rightOperand.Column)) {
                    this.selectBuilder.ColumnAliases.Put(rightOperand.Column, leftOperand.Value);
                    this.selectBuilder.ExpectedColumnCount++;
                }
                else {
                    this.selectBuilder.ColumnAliases = null;
                }

                bool supported;
                // supportsfilter defaults to true. Comparisons on collections are allowed unless
                // collectionQuantifier is "none".
                if ((leftOperand.Column == null || StringUtil.ParseBool(leftOperand.Column.GetAttribute("other:supportsfilter"), true))
                    && (rightOperand.Column == null || StringUtil.ParseBool(rightOperand.Column.GetAttribute("other:supportsfilter"), true))) {
                    supported = !rightOperand.IsCollection && !leftOperand.IsCollection || !this.collectionQuantifier.Equals("none");
                }
                else {
                    supported = false;
                }

                if (!supported) {
                    result = QueryTranslator.FilterResult.Unsupported;
                }
                else if (comparison.GetOperator() == BinaryOperator.In || comparison.GetOperator() == BinaryOperator.NotIn) {
                    if (rightOperand.Values == null || rightOperand.Values.Count() == 0) {
                        result = QueryTranslator.FilterResult.Unsupported;
                    }
                }
                else if (rightOperand.Values != null && rightOperand.Values.Count() > 0) {
                    result = QueryTranslator.FilterResult.Unsupported;
                }
                else if (!navigationHandled && comparison.GetOperator() == BinaryOperator.Equal
                         && (leftOperand.Kind == ConfigReader.OperandKind.Raw && StringUtil.EqualsIgnoreCase("EvdeFen.Filter", leftOperand.Value) && rightOperand.Kind == ConfigReader.OperandKind.String
                             || rightOperand.Kind == ConfigReader.OperandKind.Raw && StringUtil.EqualsIgnoreCase("EvdeFen.Filter", rightOperand.Value) && leftOperand.Kind == ConfigReader.OperandKind.String)) {
                    string rawName = "";
                    string rawValue = "";
                    if (leftOperand.Kind == ConfigReader.OperandKind.Raw) {
                        rawName = leftOperand.Value;
                        rawValue = rightOperand.Value;
                    }
                    else {
                        rawName = rightOperand.Value;
                        rawValue = leftOperand.Value;
                    }

                    // The raw name is checked again here because the branch above matched it
                    // case-insensitively; only a name that begins exactly with "EvdeFen.Filter"
                    // replaces the raw filter, and any earlier raw text is cleared so the last
                    // matching comparison wins.
                    if (StringHelper2.StartsWith(rawName, "EvdeFen.Filter")) {
                        rawFilter.SetLength(0);
                        rawFilter.Append(rawValue);
                    }
                }
                else if (leftOperand.Kind == ConfigReader.OperandKind.Raw || rightOperand.Kind == ConfigReader.OperandKind.Raw) {
                    result = QueryTranslator.FilterResult.Skipped;
                }

                string comparisonOperator = "eq";
                comparisonOperator = this.GetComparisonOperator(comparison, leftOperand, rightOperand);
                // skipcriteria comes from IS or IS NOT against a value other than NULL or TRUE,
                // and from operators that have no mapping.
                if (comparisonOperator.Equals("skipcriteria")) {
                    result = QueryTranslator.FilterResult.Unsupported;
                }
                else if (this.specialColumns != null && ((comparison.GetLeft() is EntityTypeMarker && this.specialColumns.Contains(((EntityTypeMarker)comparison.GetLeft()).GetName().ToLower()))
                                                         || (comparison.GetRight() is EntityTypeMarker && this.specialColumns.Contains(((EntityTypeMarker)comparison.GetRight()).GetName().ToLower())))) {
                    result = this.IsComparisonSupported(comparison.GetLeft(), comparison.GetOperator(), comparison.GetRight()) ? QueryTranslator.FilterResult.Skipped : QueryTranslator.FilterResult.Unsupported;
                }

                bool hasRootPath = !StringUtil.IsNullOrEmpty(rootPath);
                bool navigationFilter = false;
                bool isTopLevel = false;
                // A column operand is a navigation filter when, under flattening with a root path,
                // it is not a top-level column, or when it is a navigation column whose
                // navproperty equals rootPath. Such a filter is allowed only with
                // AllowNavigationFilter and either a version above 2 or the navigation_single
                // option. On the root pass its name is prefixed, so Total becomes Orders/Total.
                if (this.FlattenNavigation || hasRootPath) {
                    if (leftOperand.Kind == ConfigReader.OperandKind.Column) {
                        ColumnInfo2 column = this.EntityModel.GetColumnByName(leftName);
                        bool isNavigation = StringUtil.ParseBool(column.GetAttribute("other:isnavigation"), false);
                        bool supportsSelect = StringUtil.ParseBool(column.GetAttribute("other:supportsselect"), true);
                        string navProperty = column.GetAttribute("other:navproperty");
                        isTopLevel = ODataRequestWriter.IsTopLevelEntity(column);
                        if ((this.FlattenNavigation && !isTopLevel && hasRootPath) || (hasRootPath && isNavigation && supportsSelect && rootPath.Equals(navProperty))) {
                            if (this.AllowNavigationFilter && (this.version > 2 || this.NavigationOption.Equals("navigation_single"))) {
                                navigationFilter = true;
                                if (!navigationHandled) {
                                    leftOperand.Value = rootPath + "/" + leftOperand.Value;
                                }
                            }
                            else {
                                result = QueryTranslator.FilterResult.Unsupported;
                            }
                        }
                        else if (isTopLevel && !hasRootPath) {
                            result = QueryTranslator.FilterResult.Skipped;
                        }
                    }

                    if (rightOperand.Kind == ConfigReader.OperandKind.Column) {
                        ColumnInfo2 column = this.EntityModel.GetColumnByName(rightName);
                        bool isNavigation = StringUtil.ParseBool(column.GetAttribute("other:isnavigation"), false);
                        bool supportsSelect = StringUtil.ParseBool(column.GetAttribute("other:supportsselect"), true);
                        string navProperty = column.GetAttribute("other:navproperty");
                        isTopLevel = ODataRequestWriter.IsTopLevelEntity(column);
                        if ((this.FlattenNavigation && !isTopLevel && hasRootPath) || (hasRootPath && isNavigation && supportsSelect && rootPath.Equals(navProperty))) {
                            if (this.AllowNavigationFilter && (this.version > 2 || this.NavigationOption.Equals("navigation_single"))) {
                                navigationFilter = true;
                                if (!navigationHandled) {
                                    rightOperand.Value = rootPath + "/" + rightOperand.Value;
                                }
                            }
                            else {
                                result = QueryTranslator.FilterResult.Unsupported;
                            }
                        }
                        else if (isTopLevel && !hasRootPath) {
                            navigationHandled = true;
                        }
                    }
                }

                // In a per-navigation pass every comparison that is not on that navigation is
                // skipped, so each navigation's filter builder holds only its own conditions.
                // Names are left unprefixed there because they sit inside that navigation's
                // $filter.
                if (navigationHandled && !navigationFilter) {
                    result = QueryTranslator.FilterResult.Skipped;
                }

                if (result == QueryTranslator.FilterResult.Translated) {
                    // The data type comes from the left operand, then the right operand. When both
                    // are empty, it falls back to ODataRequestWriter.GetEdmTypeName(8) if either
                    // side is a number and to GetEdmTypeName(16) otherwise.
                    string dataType = this.ResolveMaxLength(leftOperand, rightOperand);
                    string enumNamespace = this.ResolveOperandType(leftOperand, rightOperand);
                    string clause = "";
                    // A column operand with an empty name produces no text while the result stays
                    // Translated, so a logical parent simply leaves it out.
                    if ((leftOperand.Kind == ConfigReader.OperandKind.Column && leftOperand.Value.Equals(""))
                        || (rightOperand.Kind == ConfigReader.OperandKind.Column && rightOperand.Value.Equals(""))) {
                    }
                    else if (rightOperand.Values != null && rightOperand.Values.Count() > 0) {
                        clause = this.BuildComparisonClause(leftOperand, rightOperand, dataType, enumNamespace, rightName, leftName, comparison);
                        if (StringUtil.IsNullOrEmpty(clause)) {
                            result = QueryTranslator.FilterResult.Unsupported;
                        }
                    }
                    else if (leftOperand.IsCollection || rightOperand.IsCollection) {
                        if (dataType.IndexOf("Edm.") == -1 && StringUtil.IsNullOrEmpty(enumNamespace)) {
                            result = QueryTranslator.FilterResult.Unsupported;
                            if (this.ThrowOnComplexCollection) {
                                throw new CodedException("500", "Unable to support filtering on collections of complex types.");
                            }
                        }
                        else {
                            if (leftOperand.Kind != ConfigReader.OperandKind.Column) {
                                QueryTranslator.Operand swapped = rightOperand;
                                rightOperand = leftOperand;
                                leftOperand = swapped;
                                if (comparisonOperator.Equals("gt")) {
                                    comparisonOperator = "lt";
                                }
                                else if (comparisonOperator.Equals("ge")) {
                                    comparisonOperator = "le";
                                }
                                else if (comparisonOperator.Equals("lt")) {
                                    comparisonOperator = "gt";
                                }
                                else if (comparisonOperator.Equals("le")) {
                                    comparisonOperator = "ge";
                                }
                            }

                            if (comparisonOperator.Equals("like")) {
                                result = QueryTranslator.FilterResult.Unsupported;
                            }

                            clause = leftOperand.Value + "/" + this.collectionQuantifier + "(x: x " + comparisonOperator + " " + this.FormatOperand(rightOperand, dataType, enumNamespace, leftName) + ")";
                        }
                    }
                    else if (comparisonOperator.Equals("like")) {
                        if (this.IgnoreCase &&
                            ODataFormatter.NormalizeEdmPrefix(dataType).Equals("edm.string")) {
                            if (leftOperand.Kind == ConfigReader.OperandKind.String || leftOperand.Kind == ConfigReader.OperandKind.Number || leftOperand.Kind == ConfigReader.OperandKind.Boolean || leftOperand.Kind == ConfigReader.OperandKind.DateTime || leftOperand.Kind == ConfigReader.OperandKind.Date) {
                                leftOperand.Value = this.FormatOperand(leftOperand, dataType, enumNamespace, rightName);
                            }

                            clause = this.BuildLikeFunction(leftOperand.Value, rightOperand.Value);
                            result = StringUtil.IsNullOrEmpty(clause) ? QueryTranslator.FilterResult.Unsupported : result;
                        }
                        else {
                            result = QueryTranslator.FilterResult.Unsupported;
                            this.queryValid = false;
                        }
                    }
                    else {
                        // booleanformula comes from IS TRUE or the Formula operator. With an empty
                        // right value, the left text stands alone, for example a boolean function.
                        // TRUE stands alone only when AllowBooleanFormula is on. Any other value
                        // becomes "left eq right".
                        if (comparisonOperator.Equals("booleanformula")) {
                            if (rightOperand.Value.Equals("")) {
                                clause = leftOperand.Value;
                            }
                            else if (rightOperand.Value.Equals("TRUE") && this.AllowBooleanFormula) {
                                clause = leftOperand.Value;
                            }
                            else {
                                if (rightOperand.Kind == ConfigReader.OperandKind.String || rightOperand.Kind == ConfigReader.OperandKind.Number || rightOperand.Kind == ConfigReader.OperandKind.Boolean || rightOperand.Kind == ConfigReader.OperandKind.DateTime || rightOperand.Kind == ConfigReader.OperandKind.Date) {
                                    rightOperand.Value = this.FormatOperand(rightOperand, dataType, enumNamespace, leftName);
                                }

                                clause = leftOperand.Value + " eq " + rightOperand.Value;
                            }
                        }
                        else {
                            // Literal kinds are formatted with the opposite side's column name, so
                            // per-column date handling applies. Column and function operands keep
                            // their text as it is.
                            if (leftOperand.Kind == ConfigReader.OperandKind.String || leftOperand.Kind == ConfigReader.OperandKind.Number || leftOperand.Kind == ConfigReader.OperandKind.Boolean || leftOperand.Kind == ConfigReader.OperandKind.DateTime || leftOperand.Kind == ConfigReader.OperandKind.Date) {
                                leftOperand.Value = this.FormatOperand(leftOperand, dataType, enumNamespace, rightName);
                            }

                            if (rightOperand.Kind == ConfigReader.OperandKind.String || rightOperand.Kind == ConfigReader.OperandKind.Number || rightOperand.Kind == ConfigReader.OperandKind.Boolean || rightOperand.Kind == ConfigReader.OperandKind.DateTime || rightOperand.Kind == ConfigReader.OperandKind.Date) {
                                rightOperand.Value = this.FormatOperand(rightOperand, dataType, enumNamespace, leftName);
                            }

                            clause = this.FormatComparison(leftOperand, comparisonOperator, rightOperand, leftOperand.DataType);
                        }
                    }

                    // In navigation_set mode a root-pass clause is wrapped in an any lambda, so
                    // rootPath Orders and clause Orders/Total gt 5 give Orders/any(Orders:
                    // Orders/Total gt 5).
                    if (hasRootPath && !navigationHandled && this.NavigationSetMode.Equals("navigation_set") && !isTopLevel) {
                        clause = rootPath + "/any(" + rootPath + ": " + clause + ")";
                    }

                    // IsFilterAllowed is virtual, and the base version accepts every clause.
                    if (result != QueryTranslator.FilterResult.Unsupported && this.IsFilterAllowed(clause, comparison)) {
                        filter.Append(clause);
                    }
                    else {
                        result = QueryTranslator.FilterResult.Unsupported;
                    }
                }
            }
            else {
                this.queryValid = false;
            }

            if (result == QueryTranslator.FilterResult.Unsupported) {
                this.queryValid = false;
                this.AddDiagnostic(DiagnosticKind.UnsupportedFilter, expression);
            }

            return result;
        }

        /// <summary>
        /// For an enumeration column whose data type contains ".Edm.", returns the text before
        /// ".Edm.", after dropping anything up to the last "|". For example, Sales.Status.Edm.Int32
        /// gives Sales.Status, and so does A|Sales.Status.Edm.Int32. The left operand is checked
        /// first, and the result is empty when neither side qualifies.
        /// </summary>
        protected internal string ResolveOperandType(QueryTranslator.Operand left, QueryTranslator.Operand right) {
            string result = "";
            if (left.Kind == ConfigReader.OperandKind.Column && left.Column != null && StringUtil.ParseBool(left.Column.GetAttribute("other:isenumeration"), false) && left.DataType.IndexOf(".Edm.") > -1) {
                result = left.DataType;
                if (result.IndexOf('|') > -1) {
                    result = StringHelper2.Substring(result, result.LastIndexOf('|') + 1);
                }

                result = StringHelper2.Substring(result, 0, result.IndexOf(".Edm."));
            }
            else if (right.Kind == ConfigReader.OperandKind.Column && right.Column != null && StringUtil.ParseBool(right.Column.GetAttribute("other:isenumeration"), false) && right.DataType.IndexOf(".Edm.") > -1) {
                result = right.DataType;
                if (result.IndexOf('|') > -1) {
                    result = StringHelper2.Substring(result, result.LastIndexOf('|') + 1);
                }

                result = StringHelper2.Substring(result, 0, result.IndexOf(".Edm."));
            }

            return result;
        }

        /// <summary>
        /// Joins the operands with spaces, as in Price gt 5. dataType is not used here, but a
        /// derived class can override the method.
        /// </summary>
        protected internal virtual string FormatComparison(QueryTranslator.Operand left, string comparisonOperator, QueryTranslator.Operand right, string dataType) {
            string clause = left.Value + " " + comparisonOperator + " " + right.Value;
            return clause;
        }

        /// <summary>
        /// Formats a literal on the left, then joins one equality per list value with " or ". IN
        /// gives (Status eq 1 or Status eq 2), and NOT IN gives not(Status eq 1 or Status eq 2).
        /// Text that is empty or longer than MaxFilterLength yields an empty string, which the
        /// caller treats as unsupported.
        /// </summary>
        protected internal virtual string BuildComparisonClause(QueryTranslator.Operand left, QueryTranslator.Operand right, string dataType, string enumNamespace, string rightName, string leftName, ComparisonExpression comparison) {
            TextBuilder3 clause = new TextBuilder3();
            if (left.Kind == ConfigReader.OperandKind.String || left.Kind == ConfigReader.OperandKind.Number || left.Kind == ConfigReader.OperandKind.Boolean || left.Kind == ConfigReader.OperandKind.DateTime || left.Kind == ConfigReader.OperandKind.Date) {
                left.Value = this.FormatOperand(left, dataType, enumNamespace, rightName);
            }

            this.AppendInOperands(clause, left, right, dataType, leftName, enumNamespace, comparison.GetOperator());
            string result;
            if (clause.Length() > 0 && (clause.Length() <= this.MaxFilterLength || this.MaxFilterLength == -1)) {
                if (comparison.GetOperator() == BinaryOperator.NotIn) {
                    result = "not(" + clause.ToString() + ")";
                }
                else {
                    result = "(" + clause.ToString() + ")";
                }
            }
            else {
                result = "";
            }

            return result;
        }

        protected internal virtual void AppendInOperands(TextBuilder3 clause, QueryTranslator.Operand left, QueryTranslator.Operand right, string dataType, string leftName, string enumNamespace, BinaryOperator comparisonOperator) {
            foreach (string value in right.Values) {
                // The enumeration prefix is applied only for string-kind lists, so numeric values
                // in a list are written without a namespace.
                string formatted = this.FormatLiteral(value, dataType, right.Kind == ConfigReader.OperandKind.String ? enumNamespace : "", leftName);
                clause.Append((clause.Length() > 0 ? " or " : "") + left.Value + " eq " + formatted);
            }
        }

        /// <summary>
        /// Looks up parameters of the first procedure returned for procedureName and keys them by
        /// lower-case name. The expression can be filtered only if every comparison names an input
        /// parameter.
        /// </summary>
        protected internal virtual bool CanFilterNavigation(ExpressionNode2 expression, DriverConnection connection, string procedureName) {
            ProcedureInfo[] procedures = connection.GetProcedures(connection.GetCatalog(), connection.GetSchema(), procedureName);
            ParameterInfo[] parameters = ConfigReader.GetProcedureParameters(connection, procedures[0].GetName());
            KeyValueMap<string, ParameterInfo> parameterMap = new KeyValueMap<string, ParameterInfo>();
            foreach (ParameterInfo parameter in parameters) {
                parameterMap.Put(parameter.GetName().ToLower(), parameter);
            }

            bool result = this.IsFilterableExpression(expression, parameterMap);
            return result;
        }

        /// <summary>
        /// AND and OR both need both sides to pass. Both sides are always evaluated, so every
        /// non-input comparison is recorded as a diagnostic, not only the first one. Other node
        /// types pass. The lookup is case-insensitive because names are lower-cased, and a
        /// parameter counts as input when its direction attribute is IN in any case.
        /// </summary>
        protected internal virtual bool IsFilterableExpression(ExpressionNode2 expression, KeyValueMap<string, ParameterInfo> parameters) {
            bool result;
            if (expression is LogicalExpression) {
                bool leftResult = this.IsFilterableExpression(((LogicalExpression)expression).GetLeft(), parameters);
                bool rightResult = this.IsFilterableExpression(((LogicalExpression)expression).GetRight(), parameters);
                result = leftResult && rightResult;
            }
            else if (expression is NotExpression) {
                result = this.IsFilterableExpression(((NotExpression)expression).GetOperand(), parameters);
            }
            else if (expression is ComparisonExpression) {
                bool isInput = false;
                ComparisonExpression comparison = (ComparisonExpression)expression;
                string name;
                if (comparison.GetLeft() is EntityTypeMarker) {
                    name = ((EntityTypeMarker)comparison.GetLeft()).GetName();
                }
                else {
                    name = ((EntityTypeMarker)comparison.GetRight()).GetName();
                }

                ParameterInfo parameter = parameters.Get(name.ToLower());
                if (parameter != null) {
                    if (StringUtil.EqualsIgnoreCase(parameter.GetAttribute("direction"), "IN")) {
                        isInput = true;
                    }
                }

                if (!isInput) {
                    this.AddDiagnostic(DiagnosticKind.UnsupportedFilter, expression);
                    result = false;
                }
                else {
                    result = true;
                }
            }
            else {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// The base version returns false, which makes comparisons on special columns unsupported;
        /// a derived class can override this.
        /// </summary>
        protected internal virtual bool IsComparisonSupported(ExpressionNode2 left, BinaryOperator comparisonOperator, ExpressionNode2 right) {
            bool result = false;
            return result;
        }

        protected internal virtual bool IsFilterAllowed(string clause, ComparisonExpression comparison) {
            bool result = true;
            return result;
        }

        protected internal virtual bool IsLogicalAllowed(LogicalExpression logical) {
            bool result = true;
            return result;
        }

        /// <summary>
        /// The pattern kind comes from LikePatternParser. Contains drops the first and last
        /// character, so a pattern such as %abc% becomes contains(Name,'abc') above version 3 and
        /// substringof('abc',Name) otherwise. StartsWith drops the last character and EndsWith
        /// drops the first. Exact gives Name eq 'abc'. Any other kind returns an empty string,
        /// which the caller treats as unsupported.
        /// </summary>
        protected internal virtual string BuildLikeFunction(string column, string pattern) {
            string result = "";
            string value = pattern;
            LikePatternKind kind = LikePatternParser.Parse(value);
            if (kind == LikePatternKind.Contains) {
                value = StringHelper2.Substring(value, 1, value.Length - 1);
                if (this.version > 3) {
                    result = "contains(" + column + ",'" + value + "')";
                }
                else {
                    result = "substringof('" + value + "'," + column + ")";
                }
            }
            else if (kind == LikePatternKind.StartsWith) {
                value = StringHelper2.Substring(value, 0, value.Length - 1);
                result = "startswith(" + column + ", '" + value + "')";
            }
            else if (kind == LikePatternKind.EndsWith) {
                value = StringHelper2.Substring(value, 1);
                result = "endswith(" + column + ", '" + value + "')";
            }
            else if (kind == LikePatternKind.Exact) {
                result = column + " eq '" + value + "'";
            }

            return result;
        }

        /// <summary>
        /// Despite the name, returns a data type: the left operand's, else the right operand's,
        /// else an Edm type chosen by whether either side is a number.
        /// </summary>
        protected internal string ResolveMaxLength(QueryTranslator.Operand left, QueryTranslator.Operand right) {
            string dataType = left.DataType;
            if (StringUtil.IsNullOrEmpty(dataType)) {
                dataType = right.DataType;
            }

            if (StringUtil.IsNullOrEmpty(dataType)) {
                if (right.Kind == ConfigReader.OperandKind.Number || left.Kind == ConfigReader.OperandKind.Number) {
                    dataType = ODataRequestWriter.GetEdmTypeName(8);
                }
                else {
                    dataType = ODataRequestWriter.GetEdmTypeName(16);
                }
            }

            return dataType;
        }

        /// <summary>
        /// Passes a null left operand, which is safe because GetComparisonOperator reads only the
        /// right operand's value.
        /// </summary>
        protected internal virtual string FormatOperator(ComparisonExpression comparison, string value) {
            QueryTranslator.Operand operand = new QueryTranslator.Operand();
            operand.Value = value;
            string result = this.GetComparisonOperator(comparison, (QueryTranslator.Operand)null, operand);
            return result;
        }

        /// <summary>
        /// IS NULL maps to eq and IS NOT NULL to ne, both with a null right value. IS TRUE, matched
        /// case-sensitively, maps to booleanformula. IS or IS NOT with any other value, and any
        /// unmapped operator, give skipcriteria. IN and NOT IN both map to in;
        /// BuildComparisonClause adds the not(...) wrapper for NOT IN.
        /// </summary>
        protected internal virtual string GetComparisonOperator(ComparisonExpression comparison, QueryTranslator.Operand left, QueryTranslator.Operand right) {
            string value = right.Value;
            string result = "";
            if (comparison.GetOperator() == BinaryOperator.Equal) {
                result = "eq";
            }
            else if (comparison.GetOperator() == BinaryOperator.NotEqual) {
                result = "ne";
            }
            else if (comparison.GetOperator() == BinaryOperator.GreaterThan) {
                result = "gt";
            }
            else if (comparison.GetOperator() == BinaryOperator.GreaterThanOrEqual) {
                result = "ge";
            }
            else if (comparison.GetOperator() == BinaryOperator.LessThan) {
                result = "lt";
            }
            else if (comparison.GetOperator() == BinaryOperator.LessThanOrEqual) {
                result = "le";
            }
            else if (comparison.GetOperator() == BinaryOperator.Is) {
                if (value == null) {
                    result = "eq";
                }
                else if (value.Equals("TRUE")) {
                    result = "booleanformula";
                }
                else {
                    result = "skipcriteria";
                }
            }
            else if (comparison.GetOperator() == BinaryOperator.IsNot) {
                if (value != null) {
                    result = "skipcriteria";
                }
                else {
                    result = "ne";
                }
            }
            else if (comparison.GetOperator() == BinaryOperator.Like) {
                result = "like";
            }
            else if (comparison.GetOperator() == BinaryOperator.Formula) {
                result = "booleanformula";
            }
            else if (comparison.GetOperator() == BinaryOperator.In || comparison.GetOperator() == BinaryOperator.NotIn) {
                result = "in";
            }
            else {
                result = "skipcriteria";
            }

            return result;
        }

        /// <summary>
        /// Builds a column operand from the model column: its internal data type, whether it is a
        /// collection, and its internal name, falling back to the column name.
        /// </summary>
        protected internal QueryTranslator.Operand CreatePropertyOperand(EntityTypeMarker property) {
            QueryTranslator.Operand operand = new QueryTranslator.Operand();
            operand.Kind = ConfigReader.OperandKind.Column;
            ColumnInfo2 column = ConfigReader.FindColumn(property.GetName(), this.EntityModel);
            operand.Column = column;
            operand.IsCollection = StringUtil.ParseBool(column.GetAttribute("other:iscollection"), operand.IsCollection);
            operand.DataType = column.GetAttribute("other:internaldatatype");
            string name = column.GetAttribute("other:internalcolumnname");
            if (StringUtil.IsNullOrEmpty(name)) {
                name = column.GetName();
            }

            // Columns whose internal name starts with "EvdeFen." or that are pseudo columns are
            // raw values for the driver. Structured names get their dots turned into path slashes,
            // as in "Address.City" becoming "Address/City".
            if (name.StartsWith("EvdeFen.")) {
                operand.Kind = ConfigReader.OperandKind.Raw;
            }
            else if (name.IndexOf('.') > -1 && !StringUtil.IsNullOrEmpty(operand.DataType) && operand.DataType.Contains("|")) {
                name = name.Replace('.', '/');
            }

            operand.Value = name;
            // The pseudo check uses the name from the query, not the internal name, and turns the
            // operand raw so the filter skips it.
            if (this.IsPseudoColumnName(property.GetName())) {
                operand.Kind = ConfigReader.OperandKind.Raw;
            }

            return operand;
        }

        /// <summary>
        /// A function that IsCountDistinct accepts must match a select alias through its path key,
        /// as in HAVING SUM(Amount) &gt; 5 matching SUM_Amount. Without a match, a "500" error is
        /// thrown, which BuildFilterExpression does not catch. Any other function is formatted as
        /// OData function text. The operand's data type is the function's return type, used later
        /// to format the other side.
        /// </summary>
        private QueryTranslator.Operand CreateFunctionOperand(DistinctSpec function, KeyValueMap<string, string> aliases) {
            QueryTranslator.Operand operand = new QueryTranslator.Operand();
            operand.Kind = ConfigReader.OperandKind.Function;
            if (QueryTranslator.IsCountDistinct(function, this.aggregationFormulas)) {
                TextBuilder3 key = new TextBuilder3();
                QueryTranslator.AppendPathSegments(function, key);
                if (aliases.ContainsKey(key.ToString())) {
                    operand.Value = aliases.Get(key.ToString());
                }
                else {
                    throw new CodedException("500", "Unable to resolve a match for the Having element " + function.GetAlias() + ". Value must also be specified in SELECT.");
                }
            }
            else {
                operand.Value = this.FormatFunction(function);
            }

            operand.DataType = this.GetFunctionReturnType(function);
            return operand;
        }

        /// <summary>
        /// Encodes each name that resolves to a model property, joins them with commas and wraps
        /// the list in parentheses, as in (Country,City). When no name resolves, it returns null,
        /// so BuildApplyClause omits groupby.
        /// </summary>
        private static string BuildGroupByList(IExpressionList<ExpressionNode2> items, ColumnBatch model, bool useAlias, string rootPath) {
            TextBuilder3 groupBy = new TextBuilder3();
            foreach (ExpressionNode2 item in items) {
                string name = QueryTranslator.GetPropertyName(item, model, useAlias, rootPath);
                if (!StringUtil.IsNullOrEmpty(name)) {
                    groupBy.Append(groupBy.Length() > 0 ? "," : "").Append(StringUtil.Encode(name));
                }
            }

            string result;
            if (groupBy.Length() > 0) {
                result = "(" + groupBy.ToString() + ")";
            }
            else {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Returns null for anything that is not a property reference to a model column, so the
        /// group-by list skips it. useAlias is not read here.
        /// </summary>
        public static string GetPropertyName(ExpressionNode2 item, ColumnBatch model, bool useAlias, string rootPath) {
            string name = null;
            if (item is EntityTypeMarker && model.Contains(((EntityTypeMarker)item).GetName())) {
                name = QueryTranslator.GetPropertyPath((EntityTypeMarker)item, model, rootPath);
                if (name == null) {
                    name = ((EntityTypeMarker)item).GetName();
                }
            }

            return name;
        }

        /// <summary>
        /// Needs IncludeSelect and a HAVING clause. The having condition is translated like a
        /// filter, but with the alias map, so aggregate operands become their select aliases. Its
        /// raw filter builder is discarded. The text becomes the trailing filter step of the apply
        /// chain.
        /// </summary>
        private string BuildHavingClause(ExpressionNode statement) {
            string result;
            if (!this.IncludeSelect || ((ExpandExpression)statement).GetHaving() == null) {
                result = null;
            }
            else {
                KeyValueMap<string, string> aliases = QueryTranslator.BuildAliasMap(statement.GetSelectItems(), this.aggregationFormulas);
                TextBuilder3 key = new TextBuilder3();
                foreach (EntityProperty item in statement.GetSelectItems()) {
                    if (item is DistinctSpec && QueryTranslator.IsCountDistinct((DistinctSpec)item, this.aggregationFormulas)) {
                        QueryTranslator.AppendPathSegments(item, key);
                        aliases.Put(key.ToString(), item.GetAlias());
                        key.SetLength(0);
                    }
                }

                TextBuilder3 having = new TextBuilder3();
                this.BuildFilter(having, new TextBuilder3(), ((ExpandExpression)statement).GetHaving(), false, aliases);
                result = having.ToString();
            }

            return result;
        }

        /// <summary>
        /// Maps each aggregate select item's path key to its alias. For example, SUM(Amount) AS
        /// Total maps SUM_Amount to Total. If the same key appears twice, the later alias replaces
        /// the earlier one.
        /// </summary>
        public static KeyValueMap<string, string> BuildAliasMap(IExpressionList<EntityProperty> items, string[] formulas) {
            KeyValueMap<string, string> aliases = new KeyValueMap<string, string>();
            TextBuilder3 key = new TextBuilder3();
            foreach (EntityProperty item in items) {
                if (item is DistinctSpec && QueryTranslator.IsCountDistinct((DistinctSpec)item, formulas)) {
                    QueryTranslator.AppendPathSegments(item, key);
                    aliases.Put(key.ToString(), item.GetAlias());
                    key.SetLength(0);
                }
            }

            return aliases;
        }

        /// <summary>
        /// Writes the item's name, then an underscore before each argument, followed by that
        /// argument's nested key or constant value; any other argument adds only the underscore.
        /// For example, count(distinct(City)) gives count_distinct_City. Order-by, having and alias
        /// lookups all depend on this exact format.
        /// </summary>
        public static void AppendPathSegments(EntityProperty item, TextBuilder3 key) {
            key.Append(item.GetName());
            if (item is DistinctSpec) {
                foreach (ExpressionNode2 argument in ((DistinctSpec)item).GetArguments()) {
                    key.Append("_");
                    if (argument is EntityProperty) {
                        QueryTranslator.AppendPathSegments((EntityProperty)argument, key);
                    }
                    else if (argument is ConstantExpression) {
                        key.Append(((ConstantExpression)argument).GetValue());
                    }
                }
            }
        }

        private string FormatFunction(DistinctSpec function) {
            string result = this.AppendFunction(new TextBuilder3(), function);
            return result;
        }

        /// <summary>
        /// The number of declared argument types is the maximum number of arguments. An extra
        /// argument raises the "SQL Exception" error, except that count with a single argument,
        /// such as count(*), is written as count(). The name expr writes only the parentheses, so a
        /// three-argument expr gives an arithmetic expression such as (Price add 1).
        /// </summary>
        private string AppendFunction(TextBuilder3 builder, DistinctSpec function) {
            string name = this.MapFunctionName(function.GetName());
            string[] argumentTypes = this.GetArgumentTypes(name);
            string result;
            if (function.GetArguments().Count() > argumentTypes.Length) {
                if (StringUtil.EqualsIgnoreCase(name, "count") && function.GetArguments().Count() == 1) {
                    builder.Append(!name.Equals("expr") ? name : "").Append("(");
                    builder.Append(")");
                    result = builder.ToString();
                }
                else {
                    throw LocalizedMessages.CreateException("SQL Exception", "The function {0} has too many inputs. Input a maximum of {1} inputs.",
                        new object[] { function.GetName(), argumentTypes.Length });
                }
            }
            else {
                builder.Append(!name.Equals("expr") ? name : "").Append("(");
                // When the name was changed between contains and substringof for the target
                // version, the two arguments are swapped because the two functions take them in
                // opposite order. For example, substringof('abc', Name) becomes contains(Name,
                // 'abc') for version 4 and above.
                if (function.GetArguments().Count() == 2 && (name.Equals("contains") && StringUtil.EqualsIgnoreCase("substringof", function.GetName()) || name.Equals("substringof") && StringUtil.EqualsIgnoreCase("contains", function.GetName()))) {
                    this.AppendFunctionArgument(function.GetArguments().Get(1), argumentTypes[1], builder);
                    builder.Append(", ");
                    this.AppendFunctionArgument(function.GetArguments().Get(0), argumentTypes[0], builder);
                }
                else if (function.GetArguments().Count() == 3 && name.Equals("expr")) {
                    this.AppendArithmeticExpression(builder, function, function.GetArguments().Get(1), function.GetArguments().Get(0), function.GetArguments().Get(2));
                }
                else {
                    for (int index = 0; index < function.GetArguments().Count(); index++) {
                        if (index > 0) {
                            builder.Append(", ");
                        }

                        this.AppendFunctionArgument(function.GetArguments().Get(index), argumentTypes[index], builder);
                    }
                }

                builder.Append(")");
                result = builder.ToString();
            }

            return result;
        }

        /// <summary>
        /// Nested functions are formatted recursively, and properties become paths under the root.
        /// A constant in a datatype position, as used by cast and isof, is written as a normalized
        /// Edm type name without quotes; any other constant is formatted as a literal of the
        /// expected type. A comparison argument is translated as a filter.
        /// </summary>
        private void AppendFunctionArgument(ExpressionNode2 argument, string argumentType, TextBuilder3 builder) {
            if (argument is DistinctSpec) {
                builder.Append(this.FormatFunction((DistinctSpec)argument));
            }
            else if (argument is EntityTypeMarker) {
                builder.Append(QueryTranslator.GetPropertyPath((EntityTypeMarker)argument, this.EntityModel, this.RootPath));
            }
            else if (argument is ConstantExpression) {
                string value = ((ConstantExpression)argument).GetValue();
                if (argumentType.Equals("datatype")) {
                    value = EdmTypeMapper.NormalizeEdmType(value);
                    builder.Append(value);
                }
                else {
                    builder.Append(this.FormatOperandValue(value, argumentType, ""));
                }
            }
            else if (argument is ComparisonExpression) {
                this.BuildFilter(builder, null, argument, false, null);
            }
        }

        /// <summary>
        /// avg becomes average. A top-level count with no argument, one property or one constant
        /// becomes $count. A distinct whose parent is count, or a count wrapping distinct, becomes
        /// countdistinct. Any other function keeps its own name. The result is lower-cased, so SUM
        /// gives sum.
        /// </summary>
        private static string GetAggregateMethod(DistinctSpec function, DistinctSpec parent) {
            string method = function.GetName();
            if (StringUtil.EqualsIgnoreCase(function.GetName(), "avg")) {
                method = "average";
            }
            else if (parent == null && StringUtil.EqualsIgnoreCase(function.GetName(), "count") && (function.GetArguments().Count() == 0 || function.GetArguments().Count() == 1 && (function.GetArguments().Get(0) is EntityTypeMarker || function.GetArguments().Get(0) is ConstantExpression))) {
                method = "$count";
            }
            else if (StringUtil.EqualsIgnoreCase(function.GetName(), "distinct") && parent != null && StringUtil.EqualsIgnoreCase("count", parent.GetName())) {
                method = "countdistinct";
            }
            else if (StringUtil.EqualsIgnoreCase("count", function.GetName()) && function.GetArguments().Count() == 1 && function.GetArguments().Get(0) is DistinctSpec && StringUtil.EqualsIgnoreCase("distinct", ((DistinctSpec)function.GetArguments().Get(0)).GetName())) {
                method = "countdistinct";
            }

            string result = method.ToLower();
            return result;
        }

        /// <summary>
        /// ValidateFunctionName raises an error for unknown names. contains and substringof are
        /// then swapped to suit the version, and SQL-style names are mapped to OData names:
        /// charindex to indexof, len to length, lower to tolower and upper to toupper.
        /// </summary>
        private string MapFunctionName(string name) {
            name = QueryTranslator.ValidateFunctionName(name, true);
            if (this.version < 4) {
                if (name.Equals("contains")) {
                    name = "substringof";
                }
            }
            else {
                if (name.Equals("substringof")) {
                    name = "contains";
                }
            }

            if (name.Equals("charindex")) {
                name = "indexof";
            }
            else if (name.Equals("len")) {
                name = "length";
            }
            else if (name.Equals("lower")) {
                name = "tolower";
            }
            else if (name.Equals("upper")) {
                name = "toupper";
            }

            string result = name;
            return result;
        }

        /// <summary>
        /// The name is lower-cased first and matched case-insensitively against ODataFunctionNames.
        /// An unknown name either throws the "SQL Exception" error or returns an empty string,
        /// depending on throwIfUnknown.
        /// </summary>
        private static string ValidateFunctionName(string name, bool throwIfUnknown) {
            name = name.ToLower();
            bool found = false;
            foreach (string candidate in QueryTranslator.ODataFunctionNames) {
                if (StringUtil.EqualsIgnoreCase(candidate, name)) {
                    found = true;
                    break;
                }
            }

            if (!found && throwIfUnknown) {
                throw LocalizedMessages.CreateException("SQL Exception", "The function {0} is not a recognized OData function.",
                    new object[] { name });
            }

            string result;
            if (!found) {
                result = "";
            }
            else {
                result = name;
            }

            return result;
        }

        /// <summary>
        /// Returns one expected type per argument, and AppendFunction treats the array length as
        /// the argument limit. Unknown names, and now, maxdatetime and mindatetime, return an empty
        /// array, so they accept no arguments. Date-part functions expect edm.datetimeoffset from
        /// version 4 and edm.datetime below it.
        /// </summary>
        private string[] GetArgumentTypes(string name) {
            string[] types = new string[0];
            name = name.ToLower();
            if (name.Equals("now") || name.Equals("maxdatetime") || name.Equals("mindatetime")) {
            }
            else if (name.Equals("length") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim") || name.Equals("len")) {
                types = new string[] { "edm.string" };
            }
            else if (name.Equals("substringof") || name.Equals("startswith") || name.Equals("indexof") || name.Equals("endswith") || name.Equals("contains") || name.Equals("concat") || name.Equals("charindex")) {
                types = new string[] { "edm.string", "edm.string" };
            }
            else if (name.Equals("replace")) {
                types = new string[] { "edm.string", "edm.string", "edm.string" };
            }
            else if (name.Equals("substring")) {
                types = new string[] { "edm.string", "edm.int", "edm.int" };
            }
            else if (name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("fractionalseconds") || name.Equals("totaloffsetminutes") || name.Equals("date") || name.Equals("time")) {
                if (this.version >= 4) {
                    types = new string[] { "edm.datetimeoffset" };
                }
                else {
                    types = new string[] { "edm.datetime" };
                }
            }
            else if (name.Equals("round") || name.Equals("floor") || name.Equals("ceiling")) {
                types = new string[] { "edm.double" };
            }
            else if (name.Equals("isof") || name.Equals("cast")) {
                types = new string[] { "expression", "datatype" };
            }
            else if (name.Equals("totalseconds")) {
                types = new string[] { "edm.duration" };
            }
            else if (name.Equals("geo.distance") || name.Equals("geo.intersects")) {
                types = new string[] { "edm.geometrypoint", "edm.geometrypoint" };
            }
            else if (name.Equals("geo.length")) {
                types = new string[] { "edm.geometrylinestring" };
            }
            else if (name.Equals("expr")) {
                types = new string[] { "edm.double", "edm.string", "edm.double" };
            }

            return types;
        }

        /// <summary>
        /// The default return type is edm.string. round, floor and ceiling follow their first
        /// argument's type but fall back to edm.double unless that type is double or decimal. cast
        /// returns the normalized target type given as its second argument. Aggregates and expr are
        /// handled by their own helpers.
        /// </summary>
        private string GetFunctionReturnType(DistinctSpec function) {
            string name = function.GetName();
            name = name.ToLower();
            string result = "edm.string";
            if (name.Equals("substringof") || name.Equals("endswith") || name.Equals("startswith") || name.Equals("isof") || name.Equals("contains") || name.Equals("geo.intersects")) {
                result = "edm.boolean";
            }
            else if (name.Equals("length") || name.Equals("indexof") || name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("totaloffsetminutes") || name.Equals("charindex") || name.Equals("len")) {
                result = "edm.int";
            }
            else if (name.Equals("replace") || name.Equals("substring") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim") || name.Equals("concat")) {
                result = "edm.string";
            }
            else if (name.Equals("totalseconds") || name.Equals("fractionalseconds")) {
                result = "edm.decimal";
            }
            else if (name.Equals("geo.distance") || name.Equals("geo.length")) {
                result = "edm.double";
            }
            else if (name.Equals("date")) {
                result = "edm.date";
            }
            else if (name.Equals("now") || name.Equals("maxdatetime") || name.Equals("mindatetime")) {
                result = "edm.datetimeoffset";
            }
            else if (name.Equals("time")) {
                result = "edm.timeofday";
            }
            else if (name.Equals("round") || name.Equals("floor") || name.Equals("ceiling")) {
                if (function.GetArguments().Count() > 0 && function.GetArguments().Get(0) is EntityTypeMarker) {
                    result = this.GetColumnDataType(((EntityTypeMarker)function.GetArguments().Get(0)).GetName());
                }
                else if (function.GetArguments().Count() > 0 && function.GetArguments().Get(0) is DistinctSpec) {
                    result = this.GetFunctionReturnType((DistinctSpec)function.GetArguments().Get(0));
                }

                result = result.ToLower();
                if (!result.Equals("edm.double") && !result.Equals("edm.decimal")) {
                    result = "edm.double";
                }
            }
            else if (name.Equals("expr")) {
                result = this.GetArithmeticReturnType(function);
            }
            else if (name.Equals("avg") || name.Equals("min") || name.Equals("max") || name.Equals("sum") || name.Equals("count")) {
                result = this.GetAggregateReturnType(function);
            }
            else if (name.Equals("cast") && function.GetArguments().Count() == 2 && function.GetArguments().Get(1) is ConstantExpression) {
                result = EdmTypeMapper.NormalizeEdmType(((ConstantExpression)function.GetArguments().Get(1)).GetValue());
                result = result.ToLower();
            }

            return result;
        }

        /// <summary>
        /// count returns edm.int. min and max keep the type of their argument. sum becomes
        /// edm.int64 unless the argument type is double or decimal, so sum(Quantity) over Edm.Int32
        /// gives edm.int64. avg becomes edm.double unless the argument type is double or decimal.
        /// </summary>
        private string GetAggregateReturnType(DistinctSpec function) {
            string result = "edm.int";
            if (!StringUtil.EqualsIgnoreCase(function.GetName(), "count")) {
                if (StringUtil.EqualsIgnoreCase("min", function.GetName()) || StringUtil.EqualsIgnoreCase("max", function.GetName()) || StringUtil.EqualsIgnoreCase("sum", function.GetName()) || StringUtil.EqualsIgnoreCase("avg", function.GetName())) {
                    if (function.GetArguments().Count() > 0) {
                        ExpressionNode2 argument = function.GetArguments().Get(0);
                        if (argument is DistinctSpec) {
                            result = this.GetFunctionReturnType((DistinctSpec)argument);
                        }
                        else if (argument is EntityTypeMarker) {
                            result = this.GetColumnDataType(((EntityTypeMarker)argument).GetName());
                        }
                        else if (argument is ConstantExpression) {
                            result = EdmTypeMapper.GetEdmTypeName(((ConstantExpression)argument).GetDataType());
                        }
                    }

                    if (StringUtil.EqualsIgnoreCase("sum", function.GetName()) && (!StringUtil.EqualsIgnoreCase(result, "edm.double") && !StringUtil.EqualsIgnoreCase(result, "edm.decimal"))) {
                        result = "edm.int64";
                    }
                    else if (StringUtil.EqualsIgnoreCase("avg", function.GetName()) && (!StringUtil.EqualsIgnoreCase(result, "edm.double") && !StringUtil.EqualsIgnoreCase(result, "edm.decimal"))) {
                        result = "edm.double";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Passes no column name, so no per-column date adjustment applies.
        /// </summary>
        protected internal virtual string FormatOperandValue(string value, string dataType, string typePrefix) {
            string result = this.FormatLiteral(value, dataType, typePrefix, "");
            return result;
        }

        protected internal virtual string FormatOperand(QueryTranslator.Operand operand, string dataType, string typePrefix, string columnName) {
            // The type prefix, an enumeration namespace, is kept only for string operands, so a
            // string enumeration literal can be qualified while numbers stay bare.
            typePrefix = operand.Kind == ConfigReader.OperandKind.String ? typePrefix : "";
            string result = this.FormatLiteral(operand.Value, dataType, typePrefix, columnName);
            return result;
        }

        /// <summary>
        /// Applies a per-column date adjustment when a column name is given, then applies namespace
        /// mode to the prefix, and passes every configured format to ODataFormatter.
        /// </summary>
        protected internal virtual string FormatLiteral(string value, string dataType, string typePrefix, string columnName) {
            value = !StringUtil.IsNullOrEmpty(columnName) ? this.ResolvePropertyFormat(value, dataType, columnName) : value;
            typePrefix = this.ApplyNamespaceMode(typePrefix);
            string result = ODataFormatter.FormatLiteralValue(dataType, value, this.version, typePrefix, this.UseEncodedValues, QueryTranslator.DateFormat, this.dateTimeFormat, this.dateTimeOffsetFormat, this.ResourceAlias, this.timeFormat, false, this.UseRawValues);
            return result;
        }

        protected internal virtual string ResolvePropertyFormat(string value, string dataType, string columnName) {
            ColumnInfo2 column = !StringUtil.IsNullOrEmpty(columnName) ? this.EntityModel.GetColumnByName(columnName) : null;
            string result = QueryTranslator.FormatDateValue(value, dataType, (object)column);
            return result;
        }

        /// <summary>
        /// Changes the value only for edm.date columns marked UpdateDateTime: such a value is
        /// parsed and written again using the static DateFormat. Both model columns and
        /// EdmPropertyInfo objects are accepted.
        /// </summary>
        protected internal static string FormatDateValue(string value, string dataType, object column) {
            dataType = ODataFormatter.NormalizeEdmPrefix(dataType);
            if (dataType.Equals("edm.date") && column != null) {
                bool updateDateTime = false;
                if (column is EdmPropertyInfo) {
                    updateDateTime = StringUtil.ParseBool(((EdmPropertyInfo)column).extraAttributes.Get("UpdateDateTime"), false);
                }
                else if (column is ColumnInfo2) {
                    updateDateTime = StringUtil.ParseBool(((ColumnInfo2)column).GetAttribute("UpdateDateTime"), false);
                }

                if (updateDateTime) {
                    value = DateTimeValue.Parse(value, false).Format(QueryTranslator.DateFormat, false);
                }
            }

            string result = value;
            return result;
        }

        /// <summary>
        /// Unqualified keeps the text after the last dot, so Sales.Status becomes Status. Omitted
        /// returns an empty string, and Qualified, the default, returns the name unchanged.
        /// </summary>
        public virtual string ApplyNamespaceMode(string typeName) {
            string result;
            if (this.namespaceMode == QueryTranslator.NavigationMode.Unqualified) {
                if (typeName.LastIndexOf(".") != -1) {
                    result = StringHelper2.Substring(typeName, typeName.LastIndexOf(".") + 1);
                }
                else {
                    result = typeName;
                }
            }
            else if (this.namespaceMode == QueryTranslator.NavigationMode.Omitted) {
                result = "";
            }
            else {
                result = typeName;
            }

            return result;
        }

        /// <summary>
        /// Reads the IsPseudoColumn attribute only for names the model contains; any other name is
        /// not pseudo.
        /// </summary>
        protected internal virtual bool IsPseudoColumnName(string name) {
            bool isPseudo = false;
            if (this.EntityModel.Contains(name)) {
                isPseudo = StringUtil.ParseBool(this.EntityModel.GetColumnByName(name).GetAttribute("IsPseudoColumn"), isPseudo);
            }

            return isPseudo;
        }

        /// <summary>
        /// True for columns whose mapped name starts with "EvdeFen." or whose pseudo-column flag is
        /// set. Such columns are left out of select lists.
        /// </summary>
        protected internal virtual bool IsPseudoOrComputed(string name) {
            bool result = false;
            string columnName = QueryTranslator.GetColumnName(name, this.EntityModel);
            if (columnName.StartsWith("EvdeFen.")) {
                result = true;
            }
            else if (this.EntityModel.Contains(name) && StringUtil.ParseBool(this.EntityModel.GetColumnByName(name).GetAttribute("ispseudocolumn"), false)) {
                result = true;
            }

            return result;
        }

        public bool HasRootNavigation() {
            bool result = !StringUtil.IsNullOrEmpty(this.RootNavigation);
            return result;
        }

        private string GetColumnDataType(string name) {
            string dataType = "";
            ColumnInfo2 column = ConfigReader.FindColumn(name, this.EntityModel);
            if (column != null) {
                dataType = this.GetInternalDataType(column);
            }

            return dataType;
        }

        private string GetInternalDataType(ColumnInfo2 column) {
            string result = "";
            if (column != null) {
                result = column.GetAttribute("other:internaldatatype");
            }

            return result;
        }

        /// <summary>
        /// Maps a model column to the name that ODataRequestWriter gives it. A name not found in
        /// the model is returned unchanged.
        /// </summary>
        protected internal static string GetColumnName(string name, ColumnBatch model) {
            string columnName = name;
            ColumnInfo2 column = ConfigReader.FindColumn(name, model);
            if (column != null) {
                columnName = ODataRequestWriter.GetColumnName(column);
            }

            return columnName;
        }

        /// <summary>
        /// Prefixes the root path to columns that are not top level. When the internal type
        /// contains "|", dots become slashes, so rootPath Orders and mapped name Address.City give
        /// Orders/Address/City.
        /// </summary>
        private static string GetPropertyPath(EntityTypeMarker property, ColumnBatch model, string rootPath) {
            string path = null;
            ColumnInfo2 column = ConfigReader.FindColumn(property.GetName(), model);
            if (StringUtil.IsNullOrEmpty(rootPath)) {
                path = QueryTranslator.GetColumnName(property.GetName(), model);
            }
            else {
                if (ODataRequestWriter.IsTopLevelEntity(column)) {
                    path = QueryTranslator.GetColumnName(property.GetName(), model);
                }
                else {
                    path = rootPath + "/" + QueryTranslator.GetColumnName(property.GetName(), model);
                }
            }

            string result;
            if (column != null && !StringUtil.IsNullOrEmpty(column.GetAttribute("other:internaldatatype")) && column.GetAttribute("other:internaldatatype").Contains("|")) {
                result = path.Replace('.', '/');
            }
            else {
                result = path;
            }

            return result;
        }

        /// <summary>
        /// Skips empty values and separates transformations with "/", producing text such as
        /// compute(...)/groupby(...).
        /// </summary>
        private static void AppendApplyTransformation(TextBuilder3 apply, string name, string value) {
            if (!StringUtil.IsNullOrEmpty(value)) {
                apply.Append(apply.Length() > 0 ? "/" : "").Append(name).Append("(").Append(value).Append(")");
            }
        }

        /// <summary>
        /// The arguments of expr are ordered operator, left, right. The types of the two operands
        /// are reconciled before formatting, so a constant is written in the type of the column it
        /// is combined with.
        /// </summary>
        private void AppendArithmeticExpression(TextBuilder3 builder, DistinctSpec function, ExpressionNode2 left, ExpressionNode2 operatorNode, ExpressionNode2 right) {
            string arithmeticOperator = this.GetArithmeticOperator(operatorNode);
            QueryTranslator.NumericOperand leftOperand = this.CreateNumericOperand(left, "edm.double");
            QueryTranslator.NumericOperand rightOperand = this.CreateNumericOperand(right, "edm.double");
            this.ReconcileNumericTypes(leftOperand, rightOperand);
            this.AppendFunctionArgument(left, leftOperand.TypeName, builder);
            builder.Append(" ").Append(arithmeticOperator).Append(" ");
            this.AppendFunctionArgument(right, rightOperand.TypeName, builder);
        }

        /// <summary>
        /// Only a side that is not fixed is changed, to EdmTypeMapper.GetWiderNumericType of both
        /// types. When both sides are fixed or both are not, the types stay as they are.
        /// </summary>
        private void ReconcileNumericTypes(QueryTranslator.NumericOperand left, QueryTranslator.NumericOperand right) {
            if (!left.IsFixedType && right.IsFixedType) {
                left.TypeName = EdmTypeMapper.GetWiderNumericType(left.TypeName, right.TypeName);
            }
            else if (left.IsFixedType && !right.IsFixedType) {
                right.TypeName = EdmTypeMapper.GetWiderNumericType(left.TypeName, right.TypeName);
            }
        }

        /// <summary>
        /// Rounding functions and expr have flexible result types, so they are not fixed; every
        /// other function is treated as fixed.
        /// </summary>
        private static bool HasFixedType(DistinctSpec function) {
            bool result = true;
            if (StringUtil.EqualsIgnoreCase(function.GetName(), "round") || StringUtil.EqualsIgnoreCase(function.GetName(), "floor") || StringUtil.EqualsIgnoreCase(function.GetName(), "ceiling") || StringUtil.EqualsIgnoreCase(function.GetName(), "expr")) {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Missing arguments leave the operator or operands null, and ResolveArithmeticType then
        /// returns Edm.Double.
        /// </summary>
        private string GetArithmeticReturnType(DistinctSpec function) {
            QueryTranslator.NumericOperand left = null;
            string arithmeticOperator = null;
            QueryTranslator.NumericOperand right = null;
            if (function.GetArguments().Count() >= 1) {
                arithmeticOperator = this.GetArithmeticOperator(function.GetArguments().Get(0));
            }

            if (function.GetArguments().Count() >= 2) {
                left = this.CreateNumericOperand(function.GetArguments().Get(1), "edm.double");
            }

            if (function.GetArguments().Count() >= 3) {
                right = this.CreateNumericOperand(function.GetArguments().Get(2), "edm.double");
            }

            string result = this.ResolveArithmeticType(left, arithmeticOperator, right);
            return result;
        }

        /// <summary>
        /// add and sub use the shared type, or when the types differ, the fixed side's type (left
        /// first). mul and div keep a double or decimal type, preferring a fixed side. With integer
        /// sides, mul widens while div gives Edm.Double, so Quantity div 2 over Edm.Int32 gives
        /// Edm.Double. mod gives Edm.Int32 when the left side is double or decimal, and otherwise
        /// the left type.
        /// </summary>
        private string ResolveArithmeticType(QueryTranslator.NumericOperand left, string arithmeticOperator, QueryTranslator.NumericOperand right) {
            string dataType = "Edm.Double";
            if (left != null && right != null && arithmeticOperator != null) {
                if (arithmeticOperator.Equals("add") || arithmeticOperator.Equals("sub")) {
                    if (!StringUtil.EqualsIgnoreCase(left.TypeName, right.TypeName)) {
                        if (left.IsFixedType) {
                            dataType = left.TypeName;
                        }
                        else {
                            dataType = right.TypeName;
                        }
                    }
                    else {
                        dataType = left.TypeName;
                    }
                }
                else if (arithmeticOperator.Equals("mul")) {
                    if ((StringUtil.EqualsIgnoreCase(left.TypeName, "Edm.Double") || StringUtil.EqualsIgnoreCase(left.TypeName, "Edm.Decimal"))) {
                        if (StringUtil.EqualsIgnoreCase(left.TypeName, right.TypeName)) {
                            dataType = left.TypeName;
                        }
                        else if ((StringUtil.EqualsIgnoreCase(right.TypeName, "Edm.Double") || StringUtil.EqualsIgnoreCase(right.TypeName, "Edm.Decimal"))) {
                            if (left.IsFixedType) {
                                dataType = left.TypeName;
                            }
                            else if (right.IsFixedType) {
                                dataType = right.TypeName;
                            }
                            else {
                                dataType = "Edm.Double";
                            }
                        }
                    }
                    else {
                        if ((StringUtil.EqualsIgnoreCase(right.TypeName, "Edm.Double") || StringUtil.EqualsIgnoreCase(right.TypeName, "Edm.Decimal"))) {
                            dataType = right.TypeName;
                        }
                        else {
                            dataType = EdmTypeMapper.GetWiderNumericType(left.TypeName, right.TypeName);
                        }
                    }
                }
                else if (arithmeticOperator.Equals("div")) {
                    if (StringUtil.EqualsIgnoreCase(left.TypeName, "Edm.Double") || StringUtil.EqualsIgnoreCase(left.TypeName, "Edm.Decimal")) {
                        if (StringUtil.EqualsIgnoreCase(left.TypeName, right.TypeName)) {
                            dataType = left.TypeName;
                        }
                        else if ((StringUtil.EqualsIgnoreCase(right.TypeName, "Edm.Double") || StringUtil.EqualsIgnoreCase(right.TypeName, "Edm.Decimal"))) {
                            if (left.IsFixedType) {
                                dataType = left.TypeName;
                            }
                            else if (right.IsFixedType) {
                                dataType = right.TypeName;
                            }
                            else {
                                dataType = "Edm.Double";
                            }
                        }
                    }
                    else {
                        if ((StringUtil.EqualsIgnoreCase(right.TypeName, "Edm.Double") || StringUtil.EqualsIgnoreCase(right.TypeName, "Edm.Decimal"))) {
                            dataType = right.TypeName;
                        }
                        else {
                            dataType = "Edm.Double";
                        }
                    }
                }
                else if (arithmeticOperator.Equals("mod") && ((StringUtil.EqualsIgnoreCase(left.TypeName, "Edm.Double") || StringUtil.EqualsIgnoreCase(left.TypeName, "Edm.Decimal")))) {
                    dataType = "Edm.Int32";
                }
                else if (arithmeticOperator.Equals("mod")) {
                    dataType = left.TypeName;
                }
            }

            string result = dataType;
            return result;
        }

        /// <summary>
        /// Maps * / % + - to mul, div, mod, add and sub. Any other symbol, or a node that is not a
        /// constant, gives null.
        /// </summary>
        private string GetArithmeticOperator(ExpressionNode2 node) {
            string result = null;
            if (node is ConstantExpression) {
                string symbol = ((ConstantExpression)node).GetValue();
                if (symbol.Equals("*")) {
                    result = "mul";
                }
                else if (symbol.Equals("/")) {
                    result = "div";
                }
                else if (symbol.Equals("%")) {
                    result = "mod";
                }
                else if (symbol.Equals("+")) {
                    result = "add";
                }
                else if (symbol.Equals("-")) {
                    result = "sub";
                }
            }

            return result;
        }

        /// <summary>
        /// Function results use their return type and fixed flag. Columns use their internal data
        /// type and are fixed. Constants use the Edm type of their value and are not fixed, so they
        /// adapt to the other operand. Any other node gives null.
        /// </summary>
        private QueryTranslator.NumericOperand CreateNumericOperand(ExpressionNode2 node, string defaultType) {
            QueryTranslator.NumericOperand operand = null;
            if (node is DistinctSpec) {
                operand = new QueryTranslator.NumericOperand();
                operand.TypeName = this.GetFunctionReturnType((DistinctSpec)node);
                operand.IsFixedType = QueryTranslator.HasFixedType((DistinctSpec)node);
            }
            else if (node is EntityTypeMarker && !(node is ComplexTypeMarker)) {
                operand = new QueryTranslator.NumericOperand();
                operand.TypeName = this.GetColumnDataType(((EntityTypeMarker)node).GetName());
                operand.IsFixedType = true;
            }
            else if (node is ConstantExpression) {
                operand = new QueryTranslator.NumericOperand();
                operand.TypeName = EdmTypeMapper.GetEdmTypeName(((ConstantExpression)node).GetDataType());
                operand.IsFixedType = false;
            }

            return operand;
        }

        /// <summary>
        /// Defaults to 3. The code branches on version below 4, on 4 and above, and on greater than
        /// 2 or 3.
        /// </summary>
        private double version = 3d;
        private string collectionQuantifier = "any";
        private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
        private string dateTimeOffsetFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        private string timeFormat = "HH:mm:ss";
        protected internal string ExpandOption = "";
        /// <summary>
        /// A non-empty value keeps ProcessRequest from rebuilding the select list on later calls.
        /// </summary>
        private string selectClause = "";
        private string filterClause = "";
        private string orderByClause = "";
        private string expandClause = "";
        /// <summary>
        /// Holds parallel lists shared by select, filter and expand building, all indexed by
        /// navigation position.
        /// </summary>
        protected internal QueryTranslator.ExpansionState2 ExpansionState = new QueryTranslator.ExpansionState2();
        private string[] aggregationFormulas = ConnectionStringBuilder.DefaultAggregationFormulas;
        private QueryTranslator.InlineCountMode inlineCountMode = QueryTranslator.InlineCountMode.None;
        private QueryTranslator.NavigationMode namespaceMode = QueryTranslator.NavigationMode.Qualified;
        protected internal ColumnBatch EntityModel = null;
        /// <summary>
        /// Holds lower-case column names whose comparisons go through IsComparisonSupported.
        /// </summary>
        private ItemList<string> specialColumns = null;
        private QueryTranslator.ApplyClauses applyClauses = new QueryTranslator.ApplyClauses();
        private QueryTranslator.SelectBuilder selectBuilder = new QueryTranslator.SelectBuilder();
        /// <summary>
        /// Starts true and is cleared by any unsupported filter, having or LIKE translation;
        /// IsFilterComplete and IsQueryValid report it.
        /// </summary>
        private bool queryValid = true;
        /// <summary>
        /// -1 means no limit on the length of a combined filter or an IN clause.
        /// </summary>
        protected internal int MaxFilterLength = -1;
        protected internal string RootPath = "";
        protected internal string RootNavigation = "";
        protected internal string NavigationSetMode = "";
        protected internal string NavigationOption = "";
        protected internal string ResourceAlias = null;
        protected internal bool IncludeSelect = false;
        protected internal bool EmitAliases = false;
        protected internal bool UseEncodedValues = false;
        protected internal bool FlattenNavigation = false;
        protected internal bool UseRawValues = false;
        protected internal bool ThrowOnComplexCollection = false;
        /// <summary>
        /// Gates LIKE translation: when false, every LIKE comparison is unsupported.
        /// </summary>
        protected internal bool IgnoreCase = true;
        protected internal bool AllowFunctionOperands = false;
        protected internal bool TrackCountMode = true;
        protected internal bool AllowNavigationFilter = true;
        /// <summary>
        /// Passed as the sortKeys argument of BuildSelectExpansion, which sorts composite key pairs
        /// by name when it is true.
        /// </summary>
        protected internal bool DisableIdColumn = false;
        protected internal bool EmitExpansion = true;
        protected internal bool AllowBooleanFormula = false;
        /// <summary>
        /// Maps each diagnostic kind to the expressions recorded for it, filled through
        /// AddDiagnostic.
        /// </summary>
        protected internal KeyValueMap<DiagnosticKind, ItemList<object>> Diagnostics = new KeyValueMap<DiagnosticKind, ItemList<object>>();
        protected internal bool ExposeComplexProperties = false;

        public QueryTranslator() {
        }

        /// <summary>
        /// Names are stored in upper case and matched case-insensitively. The list includes
        /// SQL-style names such as LEN, LOWER, UPPER and CHARINDEX, which MapFunctionName renames.
        /// Aggregates other than COUNT are not listed.
        /// </summary>
        public static string[] ODataFunctionNames = new string[] {
            "CAST",
            "CEILING",
            "CHARINDEX",
            "CONCAT",
            "CONTAINS",
            "COUNT",
            "DATE",
            "DAY",
            "ENDSWITH",
            "EXPR",
            "FLOOR",
            "FRACTIONALSECONDS",
            "GEO.DISTANCE",
            "GEO.INTERSECTS",
            "GEO.LENGTH",
            "HOUR",
            "INDEXOF",
            "ISOF",
            "LEN",
            "LENGTH",
            "LOWER",
            "MAXDATETIME",
            "MINDATETIME",
            "MINUTE",
            "MONTH",
            "NOW",
            "REPLACE",
            "ROUND",
            "SECOND",
            "STARTSWITH",
            "SUBSTRING",
            "SUBSTRINGOF",
            "TIME",
            "TRIM",
            "TOLOWER",
            "TOTALOFFSETMINUTES",
            "TOTALSECONDS",
            "TOUPPER",
            "UPPER",
            "YEAR"};
        /// <summary>
        /// Static, so SetDateFormat on any instance changes the date format for all of them.
        /// </summary>
        private static string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// Adds the internal data type and a collection flag to the base operand, which carries the
        /// kind, value, column and list values used by filter translation.
        /// </summary>
        public sealed class Operand : OperandBase {

            public string DataType = "";
            public bool IsCollection = false;

            public Operand() {
            }
        }

        /// <summary>
        /// The four lists run in parallel by navigation index: whether to expand the navigation
        /// even without options, its name, its $select text and its $filter text. BuildSelectClause
        /// appends entries to all four together.
        /// </summary>
        protected internal sealed class ExpansionState2 {

            public ItemList2<bool> Flags = new ItemList2<bool>();
            public ItemList2<string> Navigations = new ItemList2<string>();
            public ItemList2<TextBuilder3> Selects = new ItemList2<TextBuilder3>();
            public ItemList2<TextBuilder3> Filters = new ItemList2<TextBuilder3>();

            public ExpansionState2() {
            }
        }

        /// <summary>
        /// Carries the Edm type of one arithmetic operand and whether that type is fixed;
        /// ReconcileNumericTypes changes only operands that are not fixed.
        /// </summary>
        internal sealed class NumericOperand {

            public string TypeName = null;
            public bool IsFixedType = false;

            public NumericOperand() {
            }
        }

        /// <summary>
        /// Collects the parts of the apply chain. Compute and Aggregate come from select or
        /// aggregate building, while Filter, GroupBy and ExpandFilter are set by ProcessRequest.
        /// </summary>
        protected internal sealed class ApplyClauses {

            public bool IsEmpty() {
                // Aggregate is not part of this check, so an aggregate-only state still counts as
                // empty.
                bool result = this.Compute == null && this.Filter == null && this.GroupBy == null && this.ExpandFilter == null;
                return result;
            }

            public string Aggregate = null;
            public string Compute = null;
            public string Filter = null;
            public string GroupBy = null;
            public string ExpandFilter = null;

            public ApplyClauses() {
            }
        }

        /// <summary>
        /// Tracks constants from key-equality comparisons so a request can address a single entity
        /// by key. ColumnCount is the number of key columns, ExpectedColumnCount counts recorded
        /// equalities, and ColumnAliases maps each key column to its constant, or is null once
        /// tracking is off.
        /// </summary>
        public sealed class SelectBuilder {

            /// <summary>
            /// Counts key columns whose internal name does not start with "EvdeFen.". The
            /// ColumnCount == 0 guard means the count runs only once per instance, while a model
            /// without keys is counted again on every call.
            /// </summary>
            public void CountPopulatedColumns(ColumnInfo2[] columns) {
                if (this.ColumnCount == 0) {
                    foreach (ColumnInfo2 column in columns) {
                        if (column.IsKey() && (StringUtil.IsNullOrEmpty(column.GetAttribute("other:internalcolumnname")) || !column.GetAttribute("other:internalcolumnname").StartsWith("EvdeFen."))) {
                            this.ColumnCount++;
                        }
                    }
                }
            }

            /// <summary>
            /// When no path is given, it is built from the service URL and table name with one
            /// slash between them, as in svc/Orders. One key gives Orders(5) with only the value,
            /// and several keys give name=value pairs separated by commas. With sortKeys, those
            /// pairs are encoded and sorted ordinally; otherwise they follow the map's enumeration
            /// order.
            /// </summary>
            public string BuildSelectExpansion(string serviceUrl, string tableName, string path, string resourceAlias, double version,
                bool useEncodedValues, string dateFormat, string dateTimeFormat, string dateTimeOffsetFormat, bool sortKeys) {
                if (StringUtil.IsNullOrEmpty(path)) {
                    path = serviceUrl + (serviceUrl.EndsWith("/") ? "" : "/") + tableName;
                }

                TextBuilder3 expansion = new TextBuilder3();
                // All three counts must agree. For example, with two key columns and only WHERE A
                // = 1, one alias against a ColumnCount of 2 produces an empty string.
                if (this.ColumnAliases != null && this.ColumnAliases.Count() > 0 && this.ColumnAliases.Count() == this.ColumnCount && this.ColumnCount == this.ExpectedColumnCount) {
                    string[] keys = null;
                    if (sortKeys) {
                        keys = new string[this.ColumnAliases.Count()];
                    }

                    int position = 0;
                    expansion.Append(path).Append("(");
                    KeyEnumerator enumerator = this.ColumnAliases.GetKeyEnumerator();
                    bool first = true;
                    while (enumerator.HasNext()) {
                        ColumnInfo2 column = (ColumnInfo2)enumerator.Next();
                        string dataType = column.GetAttribute("other:internaldatatype");
                        string name = column.GetAttribute("other:internalcolumnname");
                        if (StringUtil.IsNullOrEmpty(name)) {
                            name = column.GetName();
                        }

                        if (StringUtil.IsNullOrEmpty(dataType)) {
                            dataType = EdmTypeMapper.GetEdmTypeName(column.GetDataType());
                        }

                        if (this.ColumnAliases.Count() > 1) {
                            if (!sortKeys) {
                                expansion.Append(first ? "" : ",").Append(name).Append("=").
                                    Append(ODataFormatter.FormatLiteralWithOptions(dataType, QueryTranslator.FormatDateValue(this.ColumnAliases.Get(column), dataType, (object)column), version, "", useEncodedValues, dateFormat, dateTimeFormat, dateTimeOffsetFormat, resourceAlias, true));
                            }
                            else {
                                keys[position++] = StringUtil.Encode(name) + "=" +
                                           ODataFormatter.FormatLiteralWithOptions(dataType, QueryTranslator.FormatDateValue(this.ColumnAliases.Get(column), dataType, (object)column), version, "", useEncodedValues, dateFormat, dateTimeFormat, dateTimeOffsetFormat, resourceAlias, true);
                            }
                        }
                        else {
                            expansion.Append(ODataFormatter.FormatLiteralWithOptions(dataType, QueryTranslator.FormatDateValue(this.ColumnAliases.Get(column), dataType, (object)column), version, "", useEncodedValues, dateFormat, dateTimeFormat, dateTimeOffsetFormat, resourceAlias, true));
                        }

                        first = false;
                    }

                    // With a single key the array is never filled, so the null check skips its
                    // only slot and only the bare value remains.
                    if (sortKeys) {
                        Array.Sort(keys, StringComparer.Ordinal);
                        for (int index = 0; index < keys.Length; index++) {
                            if (keys[index] != null) {
                                expansion.Append(index > 0 ? "," : "").Append(keys[index]);
                            }
                        }
                    }

                    expansion.Append(")");
                }

                string result = expansion.ToString();
                return result;
            }

            /// <summary>
            /// Set once by CountPopulatedColumns and compared with the number of recorded key
            /// values.
            /// </summary>
            public int ColumnCount = 0;
            public int ExpectedColumnCount = 0;
            public KeyValueMap<ColumnInfo2, string> ColumnAliases = new KeyValueMap<ColumnInfo2, string>();

            public SelectBuilder() {
            }
        }
    }
}
