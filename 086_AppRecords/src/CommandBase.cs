/*
 * Holds a connection record taken from stmt.KQ() and filled by ConnectionMapper.MapSettings.
 */
namespace App.Records {
	internal class CommandBase {
		protected internal IRecord connection = null;
		protected internal void LoadConnection(ExecutionContext stmt) {
			this.connection = stmt.KQ( );
			ConnectionMapper.MapSettings(stmt,this.connection);
		}
	}
}
