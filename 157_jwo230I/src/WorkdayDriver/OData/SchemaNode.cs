namespace WorkdayDriver.OData {
    internal class SchemaNode : SchemaElement {
        /// <summary>
        /// Depth handed to SchemaWriter on each ToString call; defaults to 1.
        /// </summary>
        internal int level = 1;

        internal SchemaNode() {

        }
        
        public override string ToString() {
            // A new writer per call, so any change to level takes effect.
            SchemaWriter writer = new SchemaWriter(this, level);
            string text = writer.ToString();
            return text;
        }
    }
}
