/*
 * Adds a private string array field to the sealed partial class ConnectionStringEditor.
 */
namespace EvdeFen.ODBCm.REST {
	internal sealed partial class ConnectionStringEditor:EditorFormBase {
		private string[] entries;
	}
}
