/*
 * Designs a MongoDB command by offering a data preview verb, by turning the command's
 * DesignTimeVisible setting into its designer attribute, and by reacting to host change events.
 * When the command's text is emptied while a connection string is set, its parameters are cleared.
 * When the connection it uses is removed from the designer, its Connection property is reset to
 * null. The toolbox item creates adapter commands with DesignTimeVisible false, and this designer
 * turns that into a hidden attribute.
 */
namespace System.Data.CData.MongoDB {
    using System.Collections;
    using System;
    using System.Data;
    using System.ComponentModel.Design;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Data.Common;

    public class MongoDBCommandDesigner : MongoDBBaseDesigner {
        private bool visible = true;

        public override void Initialize(IComponent component) {
            // Save the DesignTimeVisible value set on the command (if available)
            if (component != null) {
                // The flag is read before base setup so that PreFilterAttributes has the command's
                // own value; the cast requires a DbCommand.
                visible = ((DbCommand)component).DesignTimeVisible;
            }

            // Now, let the designer set up itself
            base.Initialize(component);
        }
        
        protected override DesignerVerbCollection GetVerbs() {
            DesignerVerbCollection Designervcs = new DesignerVerbCollection();
            Designervcs.Add(new DesignerVerb(DesignerMessages.VERB_PREVIEW,
                new EventHandler(OnPreviewData)));
            return Designervcs;
        }

        public void OnPreviewData(object sender, EventArgs e) {
            using (Form dialog = DesignUtil.GetPreviewDialog(Component.Site, Component)) {
                dialog.ShowDialog();
            }
        }

        protected override void OnComponentChanged(object source,
            ComponentChangedEventArgs e) {
            // Only a CommandText change on this very command gets past these guards; changes to
            // other components or to unnamed members are ignored.
            if (e.Member == null) {
                return;
            }

            if (e.Component == null) {
                return;
            }

            if (e.Component != Component) {
                return;
            }

            if (e.Member.Name != "CommandText") {
                return;
            }

            string oldText = (string)e.OldValue;
            string newText = (string)e.NewValue;

            if (oldText != newText) {
                IDbCommand cmd = (IDbCommand)Component;
                if (cmd.Connection != null && !String.IsNullOrEmpty(cmd.Connection.ConnectionString)) {
                    // Parameters are cleared only when the text really changed, the connection has
                    // a non-empty string and the command text is now empty.
                    if (String.IsNullOrEmpty(cmd.CommandText)) {
                        // Just remove all the parameters in this case
                        cmd.Parameters.Clear();
                    }
                }
            }
        }

        protected override void OnComponentRemoved(object source,
            ComponentEventArgs e) {
            if (e.Component == null) {
                return;
            }

            // The command's own removal is ignored; only another component that is an
            // IDbConnection and is this command's Connection leads to a change.
            if (e.Component == Component) {
                return;
            }

            IDbConnection conn = e.Component as IDbConnection;
            if (conn == null) {
                return;
            }

            IDbCommand cmd = (IDbCommand)Component;
            if (conn == cmd.Connection) {
                // Setting the value through the property descriptor, not by direct assignment,
                // sends the change through the designer's property system.
                TypeDescriptor.GetProperties(cmd)["Connection"].SetValue(cmd, null);
            }
        }

        protected override void PreFilterAttributes(IDictionary attributes) {
            base.PreFilterAttributes(attributes);

            // Over ride the DesignTimeVisibile attribute
            DesignTimeVisibleAttribute designTimeVisAttr =
                new DesignTimeVisibleAttribute(visible);
            // Because the entry is keyed by TypeId, this replaces any existing DesignTimeVisible
            // attribute, so a command created with DesignTimeVisible false stays out of the
            // component tray.
            attributes[designTimeVisAttr.TypeId] = designTimeVisAttr;
        }

    }
}
