using System;
using System.Text.RegularExpressions;

namespace dlo150p 
{
    /// <summary>
    /// Emits the items of an operation as a JSONP datatable document.
    /// </summary>
    /// <remarks>
    /// <p>Each item is written as an array of values, followed by the column names and column types.
    /// The result is suitable for display in a jquery datatable component.
    /// </remarks>
    internal sealed class Emit_jsdatatable : Emit, rsbXformEmitter, rsbXformOutput
    {
        /// <summary>The input item of the operation being emitted.</summary>
        public rsbXformItem inputItem = null;
        private rsbXformOperationInfo operationInfo = null;
        private bool allColumns = false;
        private rsbXformList nameset = new rsbXformList();
        private rsbXformDictionary columnTypes = new rsbXformDictionary();
        private bool firstItem = true;
        private static readonly Regex callbackPattern = new Regex(@"^[A-Za-z_$][A-Za-z0-9_$]*(\[[0-9]+\])*(\.[A-Za-z_$][A-Za-z0-9_$]*(\[[0-9]+\])*)*$");

        /// <summary> Constructor 
        /// </summary>
        public Emit_jsdatatable()
        {
        }
        
       /// <summary>
        /// Function to emit an item as a JSON array of its values: ["value",...]
        /// </summary>
        /// <param name="sx">service context under which running</param>
        /// <param name="dataelem">the item to convert to JSON</param>
        /// <returns>void</returns>
        public override void emit_item(rsbXform sx, rsbXformItem dataelem)
        {
            // Items after the first are preceded by a comma, so the data array stays valid JSON
            // however many items are written.
            if (!firstItem)
                writer.write(",");
            writer.write("[");

            // With "*" in the column list, every attribute name first seen on this item is
            // appended to the column set, so later items can add columns that earlier rows lack.
            if (allColumns == true)  //did "*" appear in column list
            {
                rsbXformList names = dataelem.attributeNames(null, false);
                for (int i = 0; i < names.count(); i++)
                {
                    if (!nameset.Contains(names.elementAt(i)))
                        nameset.Add(names.elementAt(i));
                }
            }

            // Values are written in column-set order, so every row lines up with the column names
            // written at close; an attribute missing from an item still takes its position in the
            // row.
            for (int k = 0; k < nameset.count(); k++)
            {
                if (k > 0)
                    writer.write(",");
                writer.write("\"");
                // Every value is written as a quoted string whatever its declared type;
                // emitprocess is applied to each value before it is placed inside the quotes.
                writer.write(emitprocess(dataelem.getValue((string)nameset.elementAt(k))));
                writer.write("\"");
            }
            writer.write("]");

            firstItem = false;  //don't do these header opens twice.          
            flush(sx);
        }

        /// <summary>
        /// Function to open the datatable document: callback({"data":[
        /// </summary>
        /// <param name="sx">service context under which running</param>
        /// <returns>void</returns>
        public override void emit_outeropen(rsbXform sx)
        {
            if (inputItem == null)
                inputItem = sx.sxCurrentItem();

            // Inside a running script the operation info comes from the innermost script on the
            // stack; otherwise it is looked up through the "_opname" attribute of the input item.
            if (sx.state.scripts.count() > 0)
            {
                rsbXformScript script = (rsbXformScript)sx.state.scripts.peek();
                if (script != null)
                    operationInfo = script.info();
            }
            else
            {
                string opname = inputItem.getAttr("_opname", false);
                if (opname != null)
                    operationInfo = (rsbXformOperationInfo)sx.state.operations.get(opname);
            }

            // Columns must be loaded before any item is emitted, because emit_item relies on the
            // column set filled here.
            loadColumns();
            // The callback name is filtered first, so only an identifier path such as "a.b[0]" can
            // start the output.
            writer.write(callbackName(sx.state.callback));
            writer.write("({\"data\":[");
        }

        /// <summary>
        /// Function to close the datatable document with the column names and types.
        /// </summary>
        /// <param name="sx">service context under which running</param>
        /// <returns>void</returns>
        public override void emit_outerclose(rsbXform sx)
        {
            writer.write("],");
            writer.write("\"columnnames\":[");
            for (int c = 0; c < nameset.count(); c++)
            {
                if (c > 0)
                    writer.write(",");
                writer.write("\"");
                // Column names are written in the same order as the values in each row.
                writer.write(emitprocess(nameset.elementAt(c).ToString()));
                writer.write("\"");
            }

            writer.write("],\"columntypes\":[");
            for (int c = 0; c < nameset.count(); c++)
            {
                if (c > 0)
                    writer.write(",");
                // A column with no known type is reported as "string".
                string type = "string";
                string name = (string)nameset.elementAt(c);
                if (columnTypes.ContainsKey(name))
                    type = (string)columnTypes.get(name);
                writer.write("\"");
                writer.write(emitprocess(type));
                writer.write("\"");
            }

            //end of data marker, close up the datatable doc
            writer.write("]})");
            // Writing "]})" closes the data array, the object and the callback call opened in
            // emit_outeropen.
            flush(sx); 
        }

        /// <summary>
        /// Function to emit an error wrapped in the callback.
        /// </summary>
        /// <param name="sx">service context under which running</param>
        /// <param name="ex">the error to emit</param>
        /// <returns>void</returns>
        public override void emit_error(rsbXform sx, rsbXformDInputException ex)
        {
            writer.write(callbackName(sx.state.callback));
            writer.write("(");
            // The base error body is wrapped in the same callback as a normal result.
            base.emit_error(sx, ex);
            writer.write(")");
            flush(sx);
        }

        /// <summary>
        /// Returns the callback name when it is a JavaScript identifier path, otherwise an empty name.
        /// </summary>
        private static string callbackName(string callback)
        {
            // A null callback is passed through unchanged; any name that is not an identifier path
            // becomes empty, which leaves a bare parenthesised value.
            if (callback == null || callbackPattern.IsMatch(callback))
                return callback;
            return "";
        }

        /// <summary>
        /// Loads the column names and types from the operation info and the first input item.
        /// </summary>
        private void loadColumns()
        {
            if (operationInfo == null)
                return;

            rsbXformList columns = new rsbXformList();
            // Declared columns take precedence; the operation's attributes are used only when no
            // columns are declared.
            if (operationInfo.columns != null && operationInfo.columns.count() > 0)
                columns = operationInfo.columns;
            else if (operationInfo.attributes != null)
                columns = operationInfo.attributes;

            for (int c = 0; c < columns.count(); c++)
            {
                rsbXformColumn column = (rsbXformColumn)columns.elementAt(c);
                // Names are lower-cased, so columns that differ only in case share one name and
                // one type.
                string name = column.name.ToLower();
                if (name.Equals("*"))
                {
                    allColumns = true;
                }
                else
                {
                    nameset.Add(name);
                    if (column.dataType != null && column.dataType.Length > 0)
                        columnTypes.put(name, column.dataType);
                }
            }

            // When the first child item carries "prov:*@type" attributes, those attributes replace
            // the declared column set. Types declared earlier are kept, and the attribute values
            // only fill the gaps.
            if (inputItem.children().count() > 0)
            {
                rsbXformItem first = (rsbXformItem)inputItem.children().get(0);
                rsbXformList typeAttrs = first.matchNames("prov:*@type");
                if (typeAttrs.count() > 0)
                {
                    nameset.Clear();
                    for (int c = 0; c < typeAttrs.count(); c++)
                    {
                        string attr = (string)typeAttrs.get(c);
                        // Five characters are removed from the front, so "prov:subject@type"
                        // becomes "subject@type".
                        string colname = rsbXformUtils.substring(attr, 5, attr.Length - 5);
                        nameset.Add(colname);
                        if (!columnTypes.ContainsKey(colname))
                            columnTypes.put(colname, first.getValue(attr));
                    }
                }
            }
        }
    }   
}
