/*
 * Creates a MongoDB data adapter from the toolbox together with select, insert, update and delete
 * commands, then runs the Visual Studio adapter wizard on it. Each command comes from the provider
 * factory, is marked as not visible at design time and is added to the designer container under a
 * unique name. Only after that is the adapter itself added. When the wizard closes, the adapter
 * and whichever commands are still set are returned as the new components. On a runtime whose
 * major version is not 2, it only shows the version message and falls back to the base creation.
 */
namespace System.Data.CData.MongoDB {
    using System.ComponentModel.Design;
    using System.Data.Common;
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Windows.Forms;
    using System.Runtime.Serialization;
    using System.Reflection.Emit;
    using System.Data;
    using System.Reflection;
    using System.Drawing.Design;


    [Serializable]
    [ToolboxItemFilter("System.Data.CData.MongoDB.MongoDBDataAdapter", ToolboxItemFilterType.Allow)]
    [ToolboxItem(typeof(MongoDBDataAdapterToolboxItem))]
    internal class MongoDBDataAdapterToolboxItem : ToolboxItem {
        public MongoDBDataAdapterToolboxItem()
            : base(typeof(MongoDBDataAdapter)) { }
        public MongoDBDataAdapterToolboxItem(System.Drawing.Bitmap icon)
            : this() {
            Bitmap = icon;
        }

        private MongoDBDataAdapterToolboxItem(SerializationInfo info, StreamingContext context)
            : base(typeof(MongoDBDataAdapter)) {
            Deserialize(info, context);
        }

        protected override IComponent[] CreateComponentsCore(IDesignerHost host) {
            IWin32Window windowHandle = DesignUtil.GetParentWindowHandle(host);

            // This path skips command creation and the wizard and returns whatever the base
            // creation produces.
            if(Environment.Version.Major != 2) {
                DesignUtil.ShowIncorrectVersionMessage(windowHandle);
                return base.CreateComponentsCore(host);
            }

            Type hostType = DesignUtil.GetVSType("Microsoft.VSDesigner.VSDesignerPackage.VSDesignerBootStrap");

            // The service returned for the bootstrap type is not used; only the request is made.
            host.GetService(hostType);

            IContainer container = host.Container;
            IDbDataAdapter dataAdapter = new MongoDBDataAdapter();

            if (dataAdapter == null) {
                return null;
            }

            if (!(dataAdapter is IComponent)) {
                return null;
            }

            ArrayList newItems = new ArrayList();
            MongoDBProviderFactory factory = new MongoDBProviderFactory();
        
            // Command names are built from this prefix, for example mongodbSelectCommand1, and
            // numbered past any names already taken.
            string prefix = "mongodb";

            // Create SelectCommand
            dataAdapter.SelectCommand = (IDbCommand)factory.CreateCommand();
            // Hiding the command makes its designer give it a DesignTimeVisible(No) attribute, so
            // it stays out of the tray and RemoveObj can delete it later.
            if (dataAdapter.SelectCommand is DbCommand) {
                ((DbCommand)dataAdapter.SelectCommand).DesignTimeVisible = false;
            }
            container.Add((IComponent)dataAdapter.SelectCommand,
                DesignUtil.UniqueCommandName(container, prefix + "SelectCommand"));
            
            // Create InsertCommand
            dataAdapter.InsertCommand = (IDbCommand)factory.CreateCommand();
            if (dataAdapter.InsertCommand is DbCommand) {
                ((DbCommand)dataAdapter.InsertCommand).DesignTimeVisible = false;
            }
            container.Add((IComponent)dataAdapter.InsertCommand,
                DesignUtil.UniqueCommandName(container, prefix + "InsertCommand"));
            
            // Create UpdateCommand
            dataAdapter.UpdateCommand = (IDbCommand)factory.CreateCommand();
            if (dataAdapter.UpdateCommand is DbCommand) {
                ((DbCommand)dataAdapter.UpdateCommand).DesignTimeVisible = false;
            }
            container.Add((IComponent)dataAdapter.UpdateCommand,
                DesignUtil.UniqueCommandName(container, prefix + "UpdateCommand"));
            
            // Create DeleteCommand
            dataAdapter.DeleteCommand = (IDbCommand)factory.CreateCommand();
            if (dataAdapter.DeleteCommand is DbCommand) {
                ((DbCommand)dataAdapter.DeleteCommand).DesignTimeVisible = false;
            }
            container.Add((IComponent)dataAdapter.DeleteCommand,
                DesignUtil.UniqueCommandName(container, prefix + "DeleteCommand"));
                        
            // The adapter's assembly is referenced in the project when the host offers type
            // resolution; without that service the step is skipped.
            ITypeResolutionService typeRes = (ITypeResolutionService)host.GetService(typeof(ITypeResolutionService));
            Assembly asm = dataAdapter.GetType().Module.Assembly;
            if (typeRes != null) {
                typeRes.ReferenceAssembly(asm.GetName());
            }

            // Add the adapter itself
            container.Add((IComponent)dataAdapter);
            // The adapter leads the returned array, ahead of any commands.
            newItems.Add(dataAdapter);

            // The wizard runs modally on the adapter that is already in the container, owned by
            // the IDE window when one was found.
            using (Form wizardForm = DesignUtil.GetDataAdapterWizard(host, dataAdapter)) {
                if (windowHandle != null) {
                    wizardForm.ShowDialog(windowHandle);
                } else {
                    wizardForm.ShowDialog();
                }
            }

            IComponent[] cmds = new IComponent[] { (IComponent) dataAdapter.SelectCommand,
                (IComponent) dataAdapter.InsertCommand, (IComponent) dataAdapter.UpdateCommand,
                (IComponent) dataAdapter.DeleteCommand };

            // The commands are read again after the wizard closes, so the array holds their
            // current values. Null ones are left out, and the rest keep the order select, insert,
            // update, delete.
            foreach (IComponent cmd in cmds)
              if (cmd != null)
                newItems.Add(cmd);

            return (IComponent[])newItems.ToArray(typeof(IComponent));
        }

    }
}
