/*
 * Reads a code-list markup file through MarkupParser callbacks and stores, for each Field element,
 * the Code attributes of its Value children in the shared SchemaRegistry under that Field's Name
 * attribute.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;

namespace DataProvider
{
    internal sealed class FieldValueHandler : MarkupParser
    {

        private SchemaRegistry registry;
        private ItemList values = null;
        private String fieldName = null;
        public FieldValueHandler(SchemaRegistry schemaRegistry)
            : base(null, new Object())
        {
            registry = schemaRegistry;
        }
        /// <summary>
        /// Clears state left by an earlier file and calls CloseDocument before parsing, so one
        /// handler can load several code lists in turn.
        /// </summary>
        public void Load(String path)
        {
            fieldName = null;
            values = null;

            CloseDocument();
            SetBuildDom(false);
            ParseFile(path);
        }
        public override void OnStartElement(string prefix, string name, string namespaceUri, bool empty)
        {
            if (StringHelper.sj(name, "Field"))
            {
                values = new ItemList();
                fieldName = GetAttributeValue("Name");
            }
            else if (StringHelper.sj(name, "Value"))
            {
                values.Add(GetAttributeValue("Code"));
            }
        }
        /// <summary>
        /// The list is registered only when Field closes, so it holds every Value seen since the
        /// Field start; both fields are then cleared for the next Field.
        /// </summary>
        public override void OnEndElementTag(String prefix, String namespaceUri, String name, bool empty)
        {
            if (StringHelper.sj(name, "Field"))
            {
                registry.AddFieldList(fieldName, values);
                fieldName = null; values = null;
            }
        }
    }
}
