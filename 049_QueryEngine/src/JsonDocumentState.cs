/*
 * A mutable record of public fields describing one document node and its links to other nodes of
 * the same type; it has no behaviour, so callers read and write the fields directly. Every list
 * and table field is created with the object, so none starts out null, and every string field
 * except Title starts as an empty string.
 */
namespace QueryEngine {
    using System;

    internal class JsonDocumentState {
        /// <summary>
        /// Title has no initializer, so it is null until a caller sets it.
        /// </summary>
        public string Title;
        public string Prefix = "";
        public string Suffix = "";
        public ValueList<string> Tags = new ValueList<string>();
        public string Separator = "";
        public string Format = "";
        public string Alias = "";
        public string Pattern = "";
        public SynchronizedTable<string, string> Attributes = new SynchronizedTable<string, string>();
        public ValueList<string> Notes = new ValueList<string>();
        public ValueList<JsonDocumentState> Children = new ValueList<JsonDocumentState>();
        public ValueList<JsonDocumentState> Siblings = new ValueList<JsonDocumentState>();
        public SynchronizedTable<string, JsonDocumentState> Lookup = new SynchronizedTable<string, JsonDocumentState>();
        public ValueList<JsonDocumentState> Items = new ValueList<JsonDocumentState>();
        public ValueList<JsonDocumentState> Groups = new ValueList<JsonDocumentState>();
        public ValueList<JsonDocumentState> Outputs = new ValueList<JsonDocumentState>();
        public ValueList<JsonDocumentState> Sources = new ValueList<JsonDocumentState>();
        public ValueList<JsonDocumentState> Targets = new ValueList<JsonDocumentState>();
        public ValueList<JsonDocumentState> Ranges = new ValueList<JsonDocumentState>();
        public SynchronizedTable<string, ValueList<string>> Index = new SynchronizedTable<string, ValueList<string>>();
        public SynchronizedTable<string, string> Mapping = new SynchronizedTable<string, string>();
    }
}
