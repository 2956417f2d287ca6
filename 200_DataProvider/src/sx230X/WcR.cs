using System;
using sz282X;

namespace sx230X
{
	internal class WcR : Top, sp {
		/// <summary>
		/// Runs the requested operation unless the provider does not allow it.
		/// </summary>
		public void yK(dKl command) {
			FR(command);
			bool writesAllowed = k.MO(ZE.J);
			string blockedOperation = "";
			string operationName = command.UI("operationName");
			sp handler = CreateHandler(operationName);
			bool allowed = !(handler is WYU) || writesAllowed;
			if (!allowed) {
				blockedOperation = "UploadObject";
			} else {
				allowed = !(handler is WYd) || writesAllowed;
				if (!allowed) {
					blockedOperation = "CopyObject";
				}
			}
			bool none = Ba.ik(blockedOperation);
			if (!none) {
				string code = blockedOperation;
				string message = "The provider does not allow the \"{0}\" operation.";
				object[] args = new object[1];
				args[0] = blockedOperation;
				throw Zo.Y(code, message, args);
			}
			command.OI(handler, N);
		}
		
		/// <summary>
		/// Returns the handler instance based on the name.
		/// </summary>
		/// <param name="operationName">The custom method name.</param>
		/// <returns>The handler, or null if the name is not known.</returns>
		private sp CreateHandler(string operationName) {
			sp handler = null;
			if (operationName.Equals("DownloadObjects")) {
				handler = new WYW();
			} else if (operationName.Equals("UploadObject")) {
				handler = new WYU();
			} else if (operationName.Equals("CopyObject")) {
				handler = new WYd();
			} else if (operationName.Equals("DeleteObject")) {
				handler = new WYT();
			} else if (operationName.Equals("MoveObject")) {
				handler = new WYY();
			} else if (Ba.Cr(new string[] { "PutObjectAcl", "PutBucketAcl" }, operationName, true)) {
				handler = new WYl();
			}
			return handler;
		}

        public string xJ() {
			string result = "";
			return result;
		}
	}
}
