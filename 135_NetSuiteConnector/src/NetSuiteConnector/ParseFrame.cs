/*
 * Wraps one schema node on the handler's frame stack, together with the section path that was
 * active when it was pushed and a label that closing tokens are matched against. Each Add or Set
 * method stores a finished child or a value in the matching collection of the wrapped node. This
 * lets the handler attach children through the frame without reaching into the node itself.
 */
namespace NetSuiteConnector
{
    using System;

    internal sealed class ParseFrame
    {
        /// <summary>
        /// Section name that was active when the frame was pushed. The handler restores it as the
        /// current section when that section closes.
        /// </summary>
        internal string Path;

        internal string Label;

        internal SchemaNode Node;

        internal ParseFrame(string path, SchemaNode node)
        {
            Path = path;
            Node = node;
            // Closing tokens are compared against Label. A node with an empty name is labelled by
            // its path instead. The node must not be null, because its Name is read here.
            this.Label = node.Name.Equals("") ? path : node.Name;
        }

        public void AddProperty(SchemaNode child)
        {
            Node.Properties.Add(child);
        }

        public void AddItem(SchemaNode child)
        {
            Node.Items.Add(child);
        }

        public void AddDefinition(string key, SchemaNode child)
        {
            Node.Definitions.Put(key, child);
        }

        public void AddDependentSchema(SchemaNode child)
        {
            Node.DependentSchemas.Add(child);
        }

        public void AddAllOf(SchemaNode child)
        {
            Node.AllOf.Add(child);
        }

        public void AddAnyOf(SchemaNode child)
        {
            Node.AnyOf.Add(child);
        }

        public void AddChild(SchemaNode child)
        {
            Node.Children.Add(child);
        }

        public void AddOneOf(SchemaNode child)
        {
            Node.OneOf.Add(child);
        }

        public void AddContains(SchemaNode child)
        {
            Node.Contains.Add(child);
        }

        public void SetCollectedItems(LookupTable<string, ItemList2<string>> items)
        {
            Node.CollectedItems = items;
        }

        public void AddConstraintValue(string key, string value)
        {
            Node.ConstraintValues.Put(key, value);
        }

        public void AddArrayValue(string key, string value)
        {
            Node.ArrayValues.Put(key, value);
        }

        public string GetPath()
        {
            string path = Path;
            return path;
        }

        public SchemaNode GetNode()
        {
            SchemaNode node = Node;
            return node;
        }
    }
}
