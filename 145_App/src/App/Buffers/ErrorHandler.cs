/*
 * Turns a request outcome into an exception or silence. A null error or a 200 response with
 * "Invalid JSON markup." returns quietly. Status 0 with UnknownHostException becomes a "500"
 * error. A 404 becomes YnG "Id not found.", and anything else is rethrown unchanged.
 */
namespace App.Buffers {
	internal class ErrorHandler : nCQ {
		public virtual void HandleError(int statusCode, byte[] body, ConfigurationException error) {
			if (error == null) {
				return;
			}
			// Status 0 stands for a call that got no HTTP response, so the host-lookup failure is
			// reported as a 500 carrying the same message.
			if (statusCode == 0 && StringHelper.bJ(StringHelper.As(error), "UnknownHostException", true)) {
				throw new ConfigurationException("500", StringHelper.As(error));
			}
			if (statusCode == 200 && StringHelper.bJ(StringHelper.As(error), "Invalid JSON markup.", true)) {
				return;
			}
			if (statusCode == 404) {
				throw new YnG("Id not found.");
			}
			throw error;
		}

		public void OnWarning(string message) {
		}
	}

	internal class DefaultErrorHandler : ErrorHandler {
		public override void HandleError(int statusCode, byte[] body, ConfigurationException error) {
			base.HandleError(statusCode, body, error);
		}
	}
}
