/*
 * Opens a JSON reader from a 'uri' or an inline 'text' value, registers it in ReaderRegistry, and
 * returns the new handle as the single output row.
 */
namespace ProviderMetadata
{
	internal class OpenHandleOperation : ActionBase {

		public string GetOperationName() {
			string name = "";
			return name;
		}

		public void OpenSource(ActionContext getOp) {
			string uri = getOp.uO("uri");
			string text = getOp.uO("text");
			string handle = null;
			// When both values are present, the uri wins and the text is ignored.
			if (StringUtil.Jf(uri) && StringUtil.Jf(text)) {
				throw new ConnectorException("Open", "URI or Text must be supplied.");
			}
			if (!StringUtil.Jf(uri)) {
				handle = ReaderRegistry.RegisterReader(getOp, ReaderRegistry.XMODE_FILE_READ, uri);
			} else if (!StringUtil.Jf(text)) {
				handle = ReaderRegistry.RegisterReader(getOp, ReaderRegistry.XMODE_DATA_READ, text);
			}
			getOp.HF("handle", handle);
			getOp.gH();
		}
	}
}
