/*
 * Forwards schema notifications to a shared list of ISchemaListener instances. Each of the two
 * callbacks walks the list in order and passes its arguments unchanged to every entry. When the
 * list is null, nothing happens.
 */
namespace App.ConnectionMetadata {
	internal partial class CatalogMetadataProvider {
		internal sealed partial class ListenerNotifier : ISchemaListener {
			private readonly ExpressionList<ISchemaListener> listeners;
			public ListenerNotifier(ExpressionList<ISchemaListener> listeners) {
				this.listeners = listeners;
			}
			public void Gl(ProcedureResult table) {
				if (this.listeners != null) {
					// If a listener throws, the loop stops and later listeners miss that
					// notification, but the using block still disposes the enumerator.
					using (Enumerator<ISchemaListener> entries = this.listeners.J()) {
						while (entries.MoveNext()) {
							ISchemaListener listener = entries.Current;
							listener.Gl(table);
						}
					}
				}
			}
			public void ps(MetadataContext context, ColumnInfo[] columns) {
				if (this.listeners != null) {
					using (Enumerator<ISchemaListener> entries = this.listeners.J()) {
						while (entries.MoveNext()) {
							ISchemaListener listener = entries.Current;
							listener.ps(context, columns);
						}
					}
				}
			}
		}
	}
}
