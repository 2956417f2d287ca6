/*
 * Closes the handle named by the context's handle input through XmlHandleRegistry, first throwing
 * ProviderException when StringHelper.LJ holds for that value.
 */
namespace XmlDataProvider {
	internal class CloseOperation : ICommand {
		public string GetBody() {
			return "";
		}
		public void Execute(IExecutionContext context) {
			string handle = context.Ys("handle");
			if (StringHelper.LJ(handle)) {
				throw new ProviderException("Close", "Handle required by Close operation");
			}
			XmlHandleRegistry.CloseHandle(handle);
		}
	}
}
