/*
 * A sealed, concrete RecordBase type that adds nothing of its own.
 */
namespace App.Errors {
    internal sealed class RecordEntry : RecordBase {
        /// <summary>
        /// Both arguments pass unchanged to the base constructor.
        /// </summary>
        public RecordEntry(int connectionId, string connectionUrl) : base(connectionId, connectionUrl) { }

    }
}
