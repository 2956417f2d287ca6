/*
 * Designs a MongoDB data adapter and keeps its four commands in step with the designer container.
 * The verbs open the Visual Studio adapter wizard, the DataSet generator and the data preview
 * dialog. Change and removal events are linked both ways: replacing a command property drops the
 * old hidden command, and removing a command component clears every adapter property that pointed
 * to it. Disposing the designer detaches all four commands and removes the hidden ones.
 */
namespace System.Data.CData.MongoDB {
    using System;
    using System.Data;
    using System.ComponentModel.Design;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class MongoDBDataAdapterDesigner : MongoDBBaseDesigner {
        protected override DesignerVerbCollection GetVerbs() {
                        DesignerVerbCollection Designervcs = new DesignerVerbCollection();
            Designervcs.Add(new DesignerVerb(DesignerMessages.VERB_CONF_ADAPTER,
                new EventHandler(OnConfigureDataAdapter)));
            Designervcs.Add(new DesignerVerb(DesignerMessages.VERB_GENERATE,
                new EventHandler(OnGenerateDataSet)));
            Designervcs.Add(new DesignerVerb(DesignerMessages.VERB_PREVIEW,
                new EventHandler(OnPreviewData)));
            return Designervcs;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Remove the adapter's commands from the component tray
                IDbDataAdapter adapter = (IDbDataAdapter)Component;
                IComponent cmd;
                // Each property is cleared before its command is removed, so the ComponentRemoved
                // handler, still attached until base.Dispose runs, finds no slot that points at
                // the command.
                if ((cmd = (IComponent)adapter.SelectCommand) != null) {
                    adapter.SelectCommand = null;
                    RemoveObj(cmd);
                }
                if ((cmd = (IComponent)adapter.UpdateCommand) != null) {
                    adapter.UpdateCommand = null;
                    RemoveObj(cmd);
                }
                if ((cmd = (IComponent)adapter.InsertCommand) != null) {
                    adapter.InsertCommand = null;
                    RemoveObj(cmd);
                }
                if ((cmd = (IComponent)adapter.DeleteCommand) != null) {
                    adapter.DeleteCommand = null;
                    RemoveObj(cmd);
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnComponentChanged(object source,
            ComponentChangedEventArgs e) {
            if (e.Member == null) {
                return;
            }

            if (e.Component == null) {
                return;
            }

            if (e.Component != Component) {
                return;
            }

            switch (e.Member.Name) {
                case "SelectCommand" :
                case "UpdateCommand" :
                case "InsertCommand" :
                case "DeleteCommand" :
                    // A command replaced by a different object is removed if hidden. For example,
                    // changing SelectCommand from A to B removes A, while a change from null or to
                    // the same object does nothing.
                    if (e.OldValue != null && e.OldValue != e.NewValue) {
                        RemoveObj((IComponent)e.OldValue);
                    }
                    break;
                default :
                    break;
            }
        }

        protected override void OnComponentRemoved(object source, 
            ComponentEventArgs e) {
            // Only removed commands matter. The four slots are checked separately, so a command
            // held in two slots is cleared from both.
            if ((Component == null) || (e.Component == null)) {
                return;
            }

            // Is this even a command?
            if (!(e.Component is IDbCommand)) {
                return;
            }

            IDbDataAdapter adapter = (IDbDataAdapter)Component;
            // Clearing through these descriptors rather than the adapter's setters sends each
            // change through the designer's property system.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(adapter);

            if (adapter.SelectCommand == e.Component) {
                // yup, it is
                props["SelectCommand"].SetValue(adapter, null);
            }
            if (adapter.UpdateCommand == e.Component) {
                // yup, it is
                props["UpdateCommand"].SetValue(adapter, null);
            }
            if (adapter.InsertCommand == e.Component) {
                // yup, it is
                props["InsertCommand"].SetValue(adapter, null);
            }
            if (adapter.DeleteCommand == e.Component) {
                // yup, it is
                props["DeleteCommand"].SetValue(adapter, null);
            }
        }

        public void OnConfigureDataAdapter(object sender, EventArgs e) {
            IDbDataAdapter adapter = (IDbDataAdapter)Component;

            if (adapter != null) {
                // Show the DataAdapter Configuration Wizard
                IDesignerHost host = (IDesignerHost) GetService(typeof(IDesignerHost));
                IWin32Window windowHandle = DesignUtil.GetParentWindowHandle(host);

                // Any runtime whose major version is not 2 gets the version message and no wizard.
                if (Environment.Version.Major != 2) {
                    DesignUtil.ShowIncorrectVersionMessage(windowHandle);
                    return;
                }

                // The wizard runs modally, owned by the IDE window when one was found, and the
                // form is disposed afterwards.
                using (Form dialog = DesignUtil.GetDataAdapterWizard(host, adapter)) {
                    if (windowHandle != null) {
                        dialog.ShowDialog(windowHandle);
                    } else {
                        dialog.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// The schema generator dialog gets the component's site as its service provider and is
        /// shown modally; its result is not read.
        /// </summary>
        public void OnGenerateDataSet(object sender, EventArgs e) {
            // Ask the user for the name of the data set we're going to generate
            using (Form dialog = DesignUtil.GetSchemaGenDialog(Component.Site)) {
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// This is the same preview dialog as the command designer's, but it is given the adapter.
        /// </summary>
        public void OnPreviewData(object sender, EventArgs e) {
            using (Form dialog = DesignUtil.GetPreviewDialog(Component.Site, Component)) {
                dialog.ShowDialog();
            }
        }

    }
}
