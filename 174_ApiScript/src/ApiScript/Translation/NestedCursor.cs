/*
 * Cursor variant that projects each batch document from its first child rather than from the
 * document itself.
 */
namespace ApiScript.Translation {
	internal sealed class NestedCursor : QueryCursor {

		public NestedCursor(ConnectionSettings settings) : base(settings) {
		}

		public override void ProjectRow(BsonNode document, int position, IMessageBuffer rows, FieldPathNode[] columns) {
			document = document.GetChildAt(0);
			base.ProjectRow(document, position, rows, columns);
		}
	}
}
