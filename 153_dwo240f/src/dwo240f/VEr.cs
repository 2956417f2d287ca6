/*
 * Maps a statement's filter criteria onto parts of an HTTP request. The constructor walks the
 * criteria in ApplyCriteria and sends each column-to-value comparison through AddFilter. AddFilter
 * uses the column's VEN rules to turn it into query parameters, URI placeholder values or headers.
 * The constructor then adds default-value filters, writes reflected pseudocolumn values to the
 * item and hands selectedcolumns to VEB.w. Callers then write results with m and Q, fill URI
 * placeholders with l or WP, and call IT, which empties all collected state.
 */
using MelmeTro;
using System;
using System.Text.RegularExpressions;

namespace dwo240f {
    internal sealed class VEr {
        private XM table;
        private Dsf queryType;
        private gYX statement;
        private RSBItem request;
        /// <summary>
        /// Keys keep their braces, for example {id}, matching the placeholders l and WP find in
        /// URIs; created on first use.
        /// </summary>
        private DPL<string, string> uriParams;
        /// <summary>
        /// Keys are filter names with the header- prefix removed.
        /// </summary>
        private DPL<string, string> headers;
        /// <summary>
        /// Pseudocolumn values keyed by LA.jB of the column name; created on first use.
        /// </summary>
        private DPL<string, string> reflected;
        /// <summary>
        /// Created by the first AddFilter call and reused for every later column.
        /// </summary>
        private VEN filterMap;
        private gEA<LV> queryParams = new gEA<LV>();

        public VEr(gYX source, XM schema, Dsf type, RSBItem item) {
            statement = source;
            queryType = type;
            table = schema;
            request = item;
            
            // When the criteria cannot all be mapped, only the query parameters are dropped; URI
            // values and headers already collected are kept. That happens with a binary operator
            // other than And or a comparison on a type IsFilterable rejects.
            if (!ApplyCriteria((gXs) source.uB())) {
                queryParams.Clear();
            }

            // Defaults run after the criteria, so a pseudocolumn value reflected from an '='
            // comparison is not replaced by its default.
            ApplyDefaults(item, schema);
            SetReflectedElements(item);
            VEB.w(item, schema, source);
        }

        public void IT() {
            queryParams.Clear();
            
            if (filterMap != null) {
                filterMap.U();
            }
            
            if (uriParams != null) {
                uriParams.Clear();
            }
            
            if (headers != null) {
                headers.Clear();
            }
            
            if (reflected != null) {
                reflected.Clear();
            }
        }

        /// <summary>
        /// Returns the value collected for a placeholder written with braces, or null when no
        /// filter produced one, including when no URI filter was ever added.
        /// </summary>
        public string y(string placeholder) {
            if (uriParams != null && uriParams.ContainsKey(placeholder)) {
                return uriParams.S(placeholder);
            }
            
            return null;
        }

        /// <summary>
        /// Adds "=" filters from "info:default" for filtered columns the item does not set or sets
        /// to exactly its default; either way a column is only added when no filter exists for it
        /// yet.
        /// </summary>
        private void ApplyDefaults(RSBItem item, XM schema) {
            DDW[] columns = schema.x();
            
            for (int index = 0; index < columns.Length; index++) {
                DDW column = columns[index];
                
                if (column != null) {
                    string defaultValue = column.ML("info:default");
                    
                    if (!LA.Gh(defaultValue)) {
                        if (!LA.Gh(column.ML("other:filter"))) {
                            string name = column.U();
                            string value = item.GetAttr(name);

                            if (value == null) {
                                AddFilter(column, "=", defaultValue, true);
                            } else {
                                if (value.Equals(defaultValue)) {
                                    this.AddFilter(column, "=", value, true);
                                }
                            }
                        }

                        // A pseudocolumn with a default is reflected even without a filter, unless
                        // a value for it was already reflected.
                        if (LA.LS(column.ML("other:pseudocolumn"), false)) {
                            string elementName = LA.jB(column.U());

                            if (reflected == null) {
                                reflected = new DPL<string, string>();
                            }

                            if (!reflected.ContainsKey(elementName)) {
                                reflected.e(elementName, defaultValue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each pair goes out as reflectedelementname# then reflectedelementvalue#, in the order
        /// reflected.b() yields names.
        /// </summary>
        private void SetReflectedElements(RSBItem item) {
            if (reflected != null) {
                foreach (string name in reflected.b()) {
                    item.SetAttr("reflectedelementname#", name);
                    item.SetAttr("reflectedelementvalue#", reflected.S(name));
                }
            }
        }

        /// <summary>
        /// The delimiter is handed to builder.Pu only between values, never before the first, so a
        /// one-value list produces no delimiter.
        /// </summary>
        private string Join(gEA<string> values, string delimiter) {
            int count = 0;
            JqO builder = new JqO();
            JAf<string> enumerator = values.H();

            try {
                while (enumerator.MoveNext()) {
                    string value = enumerator.Current;

                    if (count == 0) {
                        builder.Pu(value);
                    } else {
                        builder.Pu(delimiter);
                        builder.Pu(value);
                    }

                    count++;
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable) enumerator).Dispose();
                }
            }

            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Only pseudocolumns compared with '=' are recorded, with operand.AI() as the value. Any
        /// exception while reading the column, operator or operand is swallowed.
        /// </summary>
        private void Reflect(DDW column, hX operand, gXY comparison) {
            if (column != null) {
                try {
                    if (LA.LS(column.ML("other:pseudocolumn"), false)) {
                        string op = comparison.G();

                        if (op.Equals("=")) {
                            string elementName = LA.jB(column.U());

                            if (reflected == null) {
                                reflected = new DPL<string, string>();
                            }

                            reflected.e(elementName, operand.AI());
                        }
                    }
                }
                catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Names the column behind a URI placeholder for the error messages of l and WP. The first
        /// column wins whose trimmed other:filter contains {name} at its very end, or with a JqD.H
        /// remainder after it that starts with ':=' once spaces are removed. Failing that, name is
        /// returned as is if LA.NL matches it to any column name; otherwise an exception reports
        /// that no mapping exists.
        /// </summary>
        private string FindColumn(XM schema, string name) {
            bool isColumn = false;
            string placeholder = "{" + name + "}";
            int length = placeholder.Length;
            
            foreach (DDW column in schema.x()) {
                string filter = LA.LU(column.ML("other:filter"), "");

                if (!LA.Gh(filter)) {
                    filter = filter.Trim();
                    
                    if (filter.Contains(placeholder)) {
                        int position = filter.IndexOf(placeholder);
                        
                        if (filter.Length == position + length || JqD.H(filter, position + length).Replace(" ", "").StartsWith(":=")) {
                            string columnName = column.U();
                            return columnName;
                        }
                    }
                }

                if (LA.NL(name, column.U())) {
                    isColumn = true;
                }
            }

            if (isColumn) {
                return name;
            }

            throw new MelmeTro.RSBException("Httpadoutils", "No column mapping found for " + placeholder);
        }

        /// <summary>
        /// Returns false when the criteria cannot all be expressed as filters. An And node needs
        /// both sides and stops at the first false side; any other binary operator fails. A gXh
        /// node's inner criteria are applied but their result is ignored. Comparisons fail only for
        /// unfilterable types. Those IO.n cannot split, or that compare two columns or functions,
        /// are skipped and still count as mapped.
        /// </summary>
        private bool ApplyCriteria(gXs criteria) {
            bool single = true;
            gXf binary;
            gXY comparison;
            gYs dataType;
            string op, columnName, value;
            hX left, right;
            DDW column;
            string delimiter, element;
            JAf<string> enumerator;

            if (criteria is gXf) {
                binary = (gXf) criteria;
                
                if (binary.K().Equals(ghX.And)) {
                    return ApplyCriteria(binary.a()) && ApplyCriteria(binary.l());
                } else {
                    return false;
                }
            } else if (criteria is gXh) {
                ApplyCriteria(((gXh) criteria).U());
            } else if (criteria is gXY) {
                comparison = (gXY) criteria;
                dataType = comparison.i();
                
                if (!IsFilterable(dataType)) {
                    return false;
                }

                columnName = null;
                value = null;
                left = new hX();
                right = new hX();
                string alias = "";
                
                if (!(IO.n(comparison, left, right, table, dataType, alias))) {
                    return true;
                }

                // When left is a column or function, left.y names the column and right supplies
                // the value; otherwise the roles are swapped.
                if (left.s == IO.AS.Column || left.s == IO.AS.Func) {
                    if (right.s == IO.AS.Column || right.s == IO.AS.Func) {
                        return true;
                    }

                    columnName = left.y;
                    column = IO.t(columnName, table);
                    this.Reflect(column, right, comparison);

                    // A multi-valued operand becomes one filter per element when the column's
                    // inDelimiter is multi. Otherwise its elements are joined into one value with
                    // the delimiter from LA.LU(inDelimiter, ","), so 1, 2 and 3 become 1,2,3 with
                    // a comma delimiter.
                    if (right.s == IO.AS.Multi) {
                        delimiter = LA.LU(column.ML("inDelimiter"), ",");

                        if (delimiter.Equals("multi")) {
                            op = comparison.G();
                            enumerator = right.Ah().H();

                            try {
                                while (enumerator.MoveNext()) {
                                    element = enumerator.Current;
                                    AddFilter(column, op, element);
                                }
                            } finally {
                                if (enumerator != null) {
                                    ((IDisposable) enumerator).Dispose();
                                }
                            }

                            single = false;
                        } else {
                            value = Join(right.Ah(), delimiter);
                        }
                    } else {
                        value = right.y;
                    }
                } else {
                    if (right.s == IO.AS.Column || right.s == IO.AS.Func) {
                        return true;
                    }

                    columnName = right.y;
                    column = IO.t(columnName, table);
                    this.Reflect(column, left, comparison);

                    // Mirror of the left-hand case with the operands swapped.
                    if (left.s == IO.AS.Multi) {
                        delimiter = LA.LU(column.ML("inDelimiter"), ",");

                        if (delimiter.Equals("multi")) {
                            op = comparison.G();
                            enumerator = left.Ah().H();

                            try {
                                while (enumerator.MoveNext()) {
                                    element = enumerator.Current;
                                    AddFilter(column, op, element);
                                }
                            } finally {
                                if (enumerator != null) {
                                    ((IDisposable) enumerator).Dispose();
                                }
                            }

                            single = false;
                        } else {
                            value = Join(left.Ah(), delimiter);
                        }
                    } else {
                        value = left.y;
                    }
                }

                // single is false only after the per-element filters were added, so the comparison
                // is not added again as one value.
                if (single) {
                    op = comparison.G();
                    AddFilter(column, op, value);
                }
            }

            return true;
        }

        private void AddFilter(DDW column, string op, string value) {
            this.AddFilter(column, op, value, false);
        }

        /// <summary>
        /// A filter maps to nothing unless the column's other:filter lists a name for the operator.
        /// With skipIfKnown, a column already registered with a filter rule is left alone, which
        /// keeps defaults from duplicating criteria filters.
        /// </summary>
        private void AddFilter(DDW column, string op, string value, bool skipIfKnown) {
            JAM<string> names;
            string name;
            
            if (filterMap == null) {
                filterMap = new VEN(column);
            } else {
                if (skipIfKnown && filterMap.w(column)) {
                    return;
                }

                filterMap.y(column);
            }

            // '!=' is looked up as '<>', so other:filter specifications must list <> for not-equal
            // comparisons.
            if (op.Equals("!=")) {
                op = "<>";
            }

            names = filterMap.S(column.U(), op);
            // The value is formatted once, before it is stored under every target name.
            value = filterMap.n(column.U(), value);

            if (names != null && names.TA() > 0)
            {
                foreach (string item in names)
                {
                    name = item;

                    // Names in braces become URI placeholder values, and names starting with
                    // header- become headers keyed by JqD.H(name, 7), 7 being the length of
                    // header-. Every other name becomes a query parameter, kept in order and with
                    // duplicates.
                    if (name.StartsWith("{") && name.EndsWith("}")) {
                        if (uriParams == null) {
                            uriParams = new DPL<string, string>();
                        }

                        uriParams.e(name, value);
                    } else if (name.StartsWith("header-")) {
                        if (headers == null) {
                            headers = new DPL<string, string>();
                        }

                        headers.e(JqD.H(name, 7), value);
                    } else {
                        queryParams.Add(new LV(name, value));
                    }
                }
            }
        }

        /// <summary>
        /// Only character, date and time, decimal, numeric and Guid types qualify. A comparison on
        /// any other type makes ApplyCriteria return false, which drops all query parameters in the
        /// constructor.
        /// </summary>
        private static bool IsFilterable(gYs type) {
            bool result = type == gYs.Char || type == gYs.WChar || type == gYs.WLongVarChar || type == gYs.WVarChar || type == gYs.DateTime || type == gYs.Decimal || type == gYs.Numeric || type == gYs.Guid || type == gYs.LongVarChar || type == gYs.VarChar || type == gYs.Date;
            return result;
        }

        /// <summary>
        /// Writes query parameters in the order they were added, as paramname#/paramvalue# pairs.
        /// </summary>
        public void m(RSBItem item) {
            JAf<LV> enumerator = queryParams.H();

            try {
                while (enumerator.MoveNext()) {
                    LV param = enumerator.Current;
                    item.SetAttr("paramname#", param.k);
                    item.SetAttr("paramvalue#", param.v);
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable) enumerator).Dispose();
                }
            }
        }

        public void Q(RSBItem item) {
            if (headers != null) {
                foreach (string name in headers.b()) {
                    item.SetAttr("header:name#", name);
                    item.SetAttr("header:value#", headers.S(name));
                }
            }
        }
        
        /// <summary>
        /// Fills each {name} placeholder in the item's uri attributes. A value collected from
        /// filters wins, then an item attribute named by the text inside the braces, either passed
        /// through LA.Gx. With neither, the error names the column found by FindColumn. For
        /// /users/{id} and a filter value 42, the uri becomes /users/ followed by LA.Gx("42").
        /// </summary>
        public void l(RSBItem item, XM schema) {
            for (int index = 0; index < item.GetAttrCount("uri"); index++) {
                string uri = item.GetAttr("uri", index);
                // The lazy .*? keeps /a/{x}/{y} as two matches instead of one spanning both.
                Regex pattern = new Regex("(\\{.*?\\})");
                
                foreach (var match in pattern.Matches(uri)) {
                    string placeholder = match.ToString();
                    string name = JqD.Q(placeholder, 1, placeholder.Length - 1);

                    // Empty braces are checked outside the try, so this exception is not wrapped
                    // again.
                    if (placeholder.Length == 2) {
                        throw new MelmeTro.RSBException("HttpAdoUtils", "Invalid URI: cannot contain empty braces {}");
                    }

                    try {
                        string value = this.y(placeholder);

                        if (value != null) {
                            // Replace changes every occurrence, so a placeholder used twice is
                            // filled at its first match.
                            uri = uri.Replace(placeholder, LA.Gx(value));
                        } else {
                            if (!LA.Gh(item.GetAttr(name))) {
                                uri = uri.Replace(placeholder, LA.Gx(item.GetAttr(name)));
                            }
                            else {
                                throw new MelmeTro.RSBException("HttpAdoUtils", "The parameter " + FindColumn(schema, name) + " is required to be set for this operation.");
                            }
                        }
                    } catch (Exception ex) {
                        throw new MelmeTro.RSBException("HttpAdoUtils", ex.Message, (Exception) ex);
                    }
                }

                item.SetAttr("uri", uri, index);
            }
        }

        /// <summary>
        /// Same substitution as l, applied to the given list and written back with uris.a(index,
        /// uri) instead of the item's uri attributes.
        /// </summary>
        public void WP(gEA<string> uris, RSBItem item, XM schema) {
            for (int index = 0; index < uris.Lq(); index++) {
                string uri = uris.EN(index);
                Regex pattern = new Regex("(\\{.*?\\})");
                
                foreach (var match in pattern.Matches(uri)) {
                    string placeholder = match.ToString();
                    string name = JqD.Q(placeholder, 1, placeholder.Length - 1);

                    if (placeholder.Length == 2) {
                        throw new MelmeTro.RSBException("HttpAdoUtils", "Invalid URI: cannot contain empty braces {}");
                    }

                    try {
                        string value = this.y(placeholder);

                        if (value != null) {
                            uri = uri.Replace(placeholder, LA.Gx(value));
                        } else {
                            if (!LA.Gh(item.GetAttr(name))) {
                                uri = uri.Replace(placeholder, LA.Gx(item.GetAttr(name)));
                            }
                            else {
                                throw new MelmeTro.RSBException("HttpAdoUtils", "The parameter " + FindColumn(schema, name) + " is required to be set for this operation.");
                            }
                        }
                    } catch (Exception ex) {
                        throw new MelmeTro.RSBException("HttpAdoUtils", ex.Message, (Exception) ex);
                    }
                }

                uris.a(index, uri);
            }
        }
    }
}
