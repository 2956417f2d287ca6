/*
 * Gives the designers and toolbox items shared helpers for the Visual Studio data designer. Types
 * in the Microsoft.VSDesigner assembly are looked up by name, choosing its 9.0 or 10.0 identity
 * from the running CLR major version. They are then created or called through reflection, so
 * nothing here binds to that assembly at compile time. The same pattern opens the adapter wizard,
 * the schema generator and the preview dialogs, and reads the IDE's saved data connections. Other
 * helpers find a dialog owner window, show the version message and make component names unique
 * within a container.
 */
namespace System.Data.CData.MongoDB {
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Data;
    using System.Reflection.Emit;
    using System.Windows.Forms.Design;

    internal static class DesignUtil {
        public const string VS_DESIGNER_2008_ASSEMBLY = "Microsoft.VSDesigner, Version=9.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
        public const string VS_DESIGNER_2010_ASSEMBLY = "Microsoft.VSDesigner, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";

        /// <summary>
        /// Returns the IDE's dialog owner window, or null when there is no provider or it offers no
        /// IUIService; callers then fall back to an ownerless ShowDialog or MessageBox.
        /// </summary>
        public static IWin32Window GetParentWindowHandle(IServiceProvider provider) {
            if (provider != null) {               
                IUIService uis = (IUIService)provider.GetService(typeof(IUIService));
                if (uis != null) {
                    return uis.GetDialogOwnerWindow();
                }
            }
            return null;
        }

        // Creates an instance of the DataAdapterWizard form by using reflection.
        public static Form GetDataAdapterWizard(IServiceProvider serviceProvider, IDbDataAdapter adapter) {
            Type type = GetVSType("Microsoft.VSDesigner.Data.VS.DataAdapterWizard");
            return (Form) Activator.CreateInstance(type, new object[] { serviceProvider, adapter });
        }

        // Creates an instance of the SchemaGeneratorDialog form by using reflection.
        public static Form GetSchemaGenDialog(IServiceProvider serviceProvider) {
            Type type = GetVSType("Microsoft.VSDesigner.Data.VS.SchemaGeneratorDialog");
            return (Form) Activator.CreateInstance(type, new object[] { serviceProvider });
        }

        // Creates an instance of the DataPreviewDialog form by using reflection.
        public static Form GetPreviewDialog(IServiceProvider serviceProvider, object obj) {
            Type type = GetVSType("Microsoft.VSDesigner.Data.VS.DataPreviewDialog");
            return (Form) Activator.CreateInstance(type, new object[] { serviceProvider, obj });
        }
        
        /// <summary>
        /// The message box is parented to the given window when one is known, and is shown without
        /// an owner otherwise.
        /// </summary>
        public static void ShowIncorrectVersionMessage(IWin32Window parentWindowHandle) {
            if (parentWindowHandle != null) {
                MessageBox.Show(parentWindowHandle, DesignerMessages.V4_NEEDED,"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            } else {
                MessageBox.Show(DesignerMessages.V4_NEEDED, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds a VsConnectionManager through its first public constructor, then reads each saved
        /// connection by index into a new list. Any exception while reading or comparing one entry
        /// is swallowed and that entry is skipped, so the loop always finishes; a null providerName
        /// therefore yields an empty list rather than an exception.
        /// </summary>
        public static List<ConnectionInfo> GetConnections(IServiceProvider serviceProvider, string providerName) {

            Type vsType = GetVSType("Microsoft.VSDesigner.Data.VS.VsConnectionManager");
            ConstructorInfo ConnMgrctor = vsType.GetConstructors()[0];
            object connMgr = ConnMgrctor.Invoke(new object[] { serviceProvider });
            int connCount = (int) vsType.GetMethod("GetConnectionCount").Invoke(connMgr, null);
            MethodInfo getConnName = vsType.GetMethod("GetConnectionName");
            MethodInfo getProvider = vsType.GetMethod("GetProvider");
            MethodInfo getConnStr = vsType.GetMethod("GetConnectionString");

            List<ConnectionInfo> CDataConns = new List<ConnectionInfo>();

            if (connCount > 0) {
              for (int i = 0; i < connCount; i++) {
                try {
                  string connStr = (string) getConnStr.Invoke(connMgr, new object[] { i });
                  string prov = (string) getProvider.Invoke(connMgr, new object[] { i });
                  string name = (string) getConnName.Invoke(connMgr, new object[] { i });

                  // string.Equals is an ordinal, case-sensitive match, so a provider name
                  // differing only in case is left out.
                  if (providerName.Equals(prov)) {
                    CDataConns.Add(new ConnectionInfo(name, connStr));
                  }

                }
                catch(Exception) {
                }
              }
            }

            return CDataConns;
        }

        /// <summary>
        /// Picks the 9.0 designer assembly when Environment.Version.Major is 2 and the 10.0
        /// assembly otherwise, for example when it is 4. Type.GetType returns null rather than
        /// throwing when the type can't be found.
        /// </summary>
        public static Type GetVSType(string name) {
            if (Environment.Version.Major == 2)
              return Type.GetType(String.Format("{0}, {1}", name, VS_DESIGNER_2008_ASSEMBLY));
            else
              return Type.GetType(String.Format("{0}, {1}", name, VS_DESIGNER_2010_ASSEMBLY));
        }

        /// <summary>
        /// Generates a unique command name based on the provided base name and makes
        /// sure that there is no other component with that name in the specified container.
        /// </summary>
        /// <param name="container">The container to verify the name against.</param>
        /// <param name="baseName">The base name to generate the unique name from.</param>
        /// <returns>The new unique name.</returns>
        public static string UniqueCommandName(IContainer container, string baseName) {
            // Null is returned when container is null. Numbering starts at 1 and climbs until no
            // component has that name; for example, with mongodbSelectCommand1 present, base
            // mongodbSelectCommand gives mongodbSelectCommand2.
            string newName = null;

            if (container != null) {
                ComponentCollection list = container.Components;

                int append = 1;
                newName = baseName + append.ToString();
                while (list[newName] != null)
                {
                    append++;
                    newName = baseName + append.ToString();
                }
            }

            return newName;
        }
    }

}
