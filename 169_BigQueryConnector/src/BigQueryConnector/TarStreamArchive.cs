/*
 * A tar archive whose written blocks are also forwarded to an optional IDataHandler through c.
 * SetDataHandler tells r whether a handler is present, and ResetDataHandler calls jTg before
 * removing it.
 */
namespace BigQueryConnector {
	internal sealed class TarStreamArchive : TarArchive {
		internal IDataHandler dataHandler;
		public TarStreamArchive(object options, object owner) : base(options, owner) {
			dataHandler = null;
		}
		public void SetDataHandler(IDataHandler handler) {
			this.dataHandler = handler;
			((TarArchiveCore) this).r(this.dataHandler != null);
		}
		public void ResetDataHandler() {
			this.jTg();
			this.SetDataHandler(null);
		}
		protected internal override void OnBlockWritten(byte[] data, string name, long position, int percent) {
			if (dataHandler != null) {
				dataHandler.c(data);
			}
		}
	}
}
