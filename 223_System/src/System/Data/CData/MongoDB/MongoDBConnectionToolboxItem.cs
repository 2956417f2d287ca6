/*
 * Creates a MongoDB connection from the toolbox and asks for its connection string at once.
 * CreateComponentsCore lets the base class create the component, then shows the connection string
 * editor over an empty builder. The builder's string is stored only on OK, and the component is
 * returned either way.
 */
namespace System.Data.CData.MongoDB {
    using System.ComponentModel.Design;
    using System.Data.Common;
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Windows.Forms;
    using System.Runtime.Serialization;
    using System.Drawing.Design;

    [Serializable]
    [ToolboxItemFilter("System.Data.CData.MongoDB.MongoDBConnection", ToolboxItemFilterType.Allow)]
    [ToolboxItem(typeof(MongoDBConnectionToolboxItem))]
    internal class MongoDBConnectionToolboxItem : ToolboxItem {
        public MongoDBConnectionToolboxItem()
            : base(typeof(MongoDBConnection)) { }
        public MongoDBConnectionToolboxItem(System.Drawing.Bitmap icon)
            : this() {
            Bitmap = icon;
        }

        /// <summary>
        /// Rebuilds the toolbox item from serialized state, restoring its stored properties through
        /// Deserialize.
        /// </summary>
        private MongoDBConnectionToolboxItem(SerializationInfo info, StreamingContext context)
            : base(typeof(MongoDBConnection)) {
            Deserialize(info, context);
        }

        protected override IComponent[] CreateComponentsCore(IDesignerHost host,
          IDictionary defaultValues) {

            MongoDBConnectionStringEditor editor = new MongoDBConnectionStringEditor(host);
            editor.ConnectionStringBuilder = new MongoDBConnectionStringBuilder();

            // Create the component
            IComponent[] conns = base.CreateComponentsCore(host, defaultValues);

            if (editor.ShowDialog() == DialogResult.OK) {
                // Set the developer's connection string into the
                // new component and we're done
                ((MongoDBConnection)conns[0]).ConnectionString = 
                  editor.ConnectionStringBuilder.ToString();
            }
            // On cancel the connection is still returned, keeping its default connection string.
            return conns;
        }
    }
}
