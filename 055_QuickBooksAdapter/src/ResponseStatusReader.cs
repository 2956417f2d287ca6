/*
 * Receives parse callbacks for a response and keeps the current element path as a slash-joined
 * string. It writes one status row, with severity, request id, message and code, to the context
 * for each element opened directly under /QBXML/QBXMLMsgsRs. ReportStatus adds one path segment
 * per call and PopPath removes one, so their calls must pair up like element starts and ends for
 * the path check to stay correct. Every other callback is empty.
 */
using System;
namespace QuickBooksAdapter {
	internal class ResponseStatusReader : KyE {
		private RequestContext context = null;
		
		/// <summary>
		/// This is the reader whose indexed values ReportStatus scans for the four status names.
		/// </summary>
		private ResponseReader reader = null;
		
		/// <summary>
		/// Starts empty. After QBXML and then QBXMLMsgsRs are entered, it reads
		/// "/QBXML/QBXMLMsgsRs".
		/// </summary>
		private string currentPath = "";
		
		/// <summary>
		/// Set in the constructor from StringHelper2.sT, which is given the includeinfomessages
		/// value and false. While this is false, statuses whose severity is "Info" are not written.
		/// </summary>
		private bool includeInfoMessages = false;
		
		public ResponseStatusReader(RequestContext context, ResponseReader reader) {
			this.context = context;
			this.reader = reader;
			includeInfoMessages = StringHelper2.sT(context.DZ("includeinfomessages"), includeInfoMessages);
		}
		
		/// <summary>
		/// Any exception while writing is caught and discarded, so a failed row does not interrupt
		/// the remaining callbacks.
		/// </summary>
		private void WriteStatus(string severity, string requestId, string statusMessage, string statusCode) {
			try {
				context.yw("severity", severity);
				context.yw("requestid", requestId);
				context.yw("statusmessage", statusMessage);
				context.yw("statuscode", statusCode);
				context.FI();
			}
			catch (Exception) {
			}
		}
		
		public void OnStartDocument(string text) {
		}
		
		public void OnEndDocument(string text) {
		}
		
		/// <summary>
		/// Passes the current path, 0 and the index of the last '/' to StringHelper.g, and keeps
		/// the result as the new path. This must run once for each ReportStatus call.
		/// </summary>
		public void PopPath(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			currentPath = StringHelper.g(currentPath, 0, currentPath.LastIndexOf('/'));
		}
		
		public void OnText(string text) {
		}
		
		public void OnError(int code, string description) {
		}
		
		public void OnAttributes(string name, string[] values) {
		}
		
		public void OnComment(string text) {
		}
		
		public void OnProcessingInstruction(string text) {
		}
		
		public void OnEvdefen(string text) {
		}
		
		public void OnEntityReference(string name, string value) {
		}
		
		public void ReportStatus(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			// The path is checked before localName is appended, so a match means the element being
			// opened is a child of QBXMLMsgsRs, not QBXMLMsgsRs itself.
			bool notStatusNode = !currentPath.Equals("/QBXML/QBXMLMsgsRs");
			if (!notStatusNode) {
				string severity = null;
				string requestId = null;
				string statusMessage = null;
				string statusCode = null;
				// Every index up to reader.v() is checked against the four names. A repeated name
				// keeps its later value, names that don't match are ignored, and any value not
				// found stays null.
				for (int index = 0; index < reader.v(); index++) {
					bool isSeverity = reader.yN(index).Equals("statusSeverity");
					if (isSeverity) {
						severity = reader.yC(index);
					}
					else {
						bool isRequestId = reader.yN(index).Equals("requestID");
						if (isRequestId) {
							requestId = reader.yC(index);
						}
						else {
							bool isStatusMessage = reader.yN(index).Equals("statusMessage");
							if (isStatusMessage) {
								statusMessage = reader.yC(index);
							}
							else {
								bool isStatusCode = reader.yN(index).Equals("statusCode");
								if (isStatusCode) {
									statusCode = reader.yC(index);
								}
							}
						}
					}
				}
				// && binds tighter than ||, so the row is skipped when StringHelper2.No returns
				// true for severity, or when severity is "Info" and includeInfoMessages is false.
				// Any other severity is written.
				bool skip = (
				  StringHelper2.No(severity) || 
				  severity.Equals("Info") && 
				  !includeInfoMessages
				);
				if (!skip) {
					WriteStatus(severity, requestId, statusMessage, statusCode);
				}
			}
			// This is appended whether or not a status was written, so the matching PopPath can
			// remove it.
			currentPath = currentPath + "/" + localName;
		}
		
		public void OnDocumentType(string name, string value) {
		}
	}
}
