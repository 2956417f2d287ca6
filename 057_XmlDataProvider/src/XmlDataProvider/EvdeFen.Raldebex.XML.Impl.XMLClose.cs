namespace XmlDataProvider {
	internal class CloseOperation : ICommand {
		public string GetBody() {
			string body = "";
			return body;
		}
		public void Run(IExecutionContext context) {
			// The handle input is required; an empty or missing value throws before any close is
			// attempted.
			string handle = context.GetInput("handle");
			if (StringHelper.IsEmpty(handle)) {
				throw new ProviderException("Close", "Handle required by Close operation");
			}
			HandleRegistry.Close(handle);
		}
	}
}
