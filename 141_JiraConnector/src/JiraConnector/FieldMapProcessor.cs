using JiraConnector;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Schema;

namespace JiraConnector
{
    /// <summary>
    /// Copies custom field values of a row into entries named after the field labels.
    /// </summary>
    internal class FieldMapProcessor
    {
        /// <summary>
        /// The custom fields keyed by their column name.
        /// </summary>
        private UserInputStore fieldMap;

        /// <summary>
        /// Keys of the fields whose value was taken from a child path.
        /// </summary>
        private BatchList<string> resolvedKeys = new BatchList<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldMapProcessor"/> class.
        /// </summary>
        /// <param name="fields">The custom fields keyed by their column name.</param>
        public FieldMapProcessor(UserInputStore fields)
        {
            // The map is cloned so that removing consumed keys in ApplyChanges never alters the
            // caller's collection.
            fieldMap = ((UserInputStore)fields.Clone());
        }

        /// <summary>
        /// Writes the resolved field values into the row and drops the fields that were consumed.
        /// </summary>
        /// <param name="row">The data row.</param>
        public void ApplyChanges(ResultRow row)
        {
            CookieEnumerator enumerator = fieldMap.G();
            while (enumerator.AO())
            {
                string key = (string)enumerator.Au();
                // The label is the entry name the value is written under; the key stays the column
                // name used to resolve the value.
                string label = ((JiraTableBase.CustomFieldInfo)fieldMap.G(key)).Label;
                JiraTableBase.CustomFieldInfo field = (JiraTableBase.CustomFieldInfo)fieldMap.G(key);
                string value = ResolveValue(field, row, key);
                // Empty or missing values are skipped, so an existing entry under the label is
                // left unchanged.
                if (!ConnectionStringParser.Kp(value))
                {
                    row.Iz(label, value);
                }
            }
            // Consumed keys are removed only after the loop, because removing them while
            // enumerating fieldMap would alter the collection being walked.
            SequenceEnumerator<string> consumed = resolvedKeys.S();
            try
            {
                while (consumed.MoveNext())
                {
                    string current = consumed.Current;
                    fieldMap.Remove(current);
                }
            }
            finally
            {
                if (consumed != null)
                {
                    ((IDisposable)consumed).Dispose();
                }
            }
            // Cleared so the next row starts with no consumed keys.
            resolvedKeys.Clear();
        }

        /// <summary>
        /// Reads the value of a custom field from the data row.
        /// </summary>
        /// <param name="field">The custom field.</param>
        /// <param name="row">The data row.</param>
        /// <param name="key">The key of the field.</param>
        /// <returns>The value, or null if the row holds none.</returns>
        private string ResolveValue(JiraTableBase.CustomFieldInfo field, ResultRow row, string key)
        {
            // A cascading select keeps its parent at the first value path and its child at the
            // second; both are joined, e.g. "Europe" and "France" give "Europe->France".
            if (field.FieldType == JiraTableBase.FieldType.CascadingSelect)
            {
                string parentValue = row.gk(field.GetValuePaths()[0]);
                if (!ConnectionStringParser.Kp(parentValue))
                {
                    string childValue = row.gk(field.GetValuePaths()[1]);
                    if (!ConnectionStringParser.Kp(childValue))
                    {
                        parentValue = parentValue + "->" + childValue;
                    }
                    // A parent without a child is returned alone; with no parent the method falls
                    // through and returns null.
                    return parentValue;
                }
            }
            else
            {
                // The first child path that holds a value wins, and its entry in the row is
                // renamed to the lowercased field label.
                foreach (string childPath in field.GetChildPaths())
                {
                    string value = row.gk(childPath);
                    if (value != null)
                    {
                        UserInputStore values = (UserInputStore)row.Tv();
                        values.t(field.Label.ToLower(), values.G(childPath.ToLower()));
                        values.Remove(childPath.ToLower());
                        // The key is recorded so ApplyChanges drops this field after the row is
                        // processed.
                        resolvedKeys.Add(key);
                        return value;
                    }
                }

                TextBuffer buffer = new TextBuffer();
                foreach (string namePath in field.GetNamePaths())
                {
                    // Indexed paths are read from 0 upward until the first empty value, so a gap
                    // ends the list.
                    int index = 0;
                    while (true)
                    {
                        string path = ConnectionStringParser.Wc(namePath, index.ToString());
                        string value = row.gk(path);
                        if (ConnectionStringParser.Kp(value))
                        {
                            break;
                        }
                        // Values are joined with commas, e.g. "a", "b" and "c" give "a,b,c".
                        buffer.gh(index == 0 ? "" : ",").gh(value);
                        index++;
                    }
                    // The first name path that yields any value is returned; later name paths are
                    // not read.
                    if (buffer.W() > 0)
                    {
                        return buffer.ToString();
                    }
                }
            }
            return null;
        }
    }
}
