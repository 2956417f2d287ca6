/*
 * Adds a connection string verb to the MongoDB connection designer. The verb opens the connection
 * string editor, filled with the component's current string, and writes the edited string back
 * through the ConnectionString property descriptor only when the dialog returns OK.
 */
namespace System.Data.CData.MongoDB {
    using System.Data.Common;
    using System;
    using System.ComponentModel.Design;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class MongoDBConnectionDesigner : MongoDBBaseDesigner {
        protected override DesignerVerbCollection GetVerbs() {
            DesignerVerbCollection Designervcs = new DesignerVerbCollection();
            Designervcs.Add(new DesignerVerb(DesignerMessages.VERB_CONNSTRING,
                new EventHandler(OnConnectionString)));
            return Designervcs;
        }

        public void OnConnectionString(object sender, EventArgs e) {
            MongoDBConnectionStringEditor editor = new MongoDBConnectionStringEditor(Component.Site);

            editor.Site = Component.Site;
            MongoDBConnectionStringBuilder builder = new MongoDBConnectionStringBuilder();
            // The cast assumes the designed component is a DbConnection.
            builder.ConnectionString = (Component as DbConnection).ConnectionString;
            editor.ConnectionStringBuilder = builder;

            // A cancelled dialog leaves the component's connection string unchanged.
            if (editor.ShowDialog() == DialogResult.OK) {

                TypeDescriptor.GetProperties(Component)["ConnectionString"].SetValue(
                    Component, editor.ConnectionStringBuilder.ConnectionString);
            }
        }
    }
}
