using System;

namespace QuickBooksAdapter {

	/// <summary>
	/// Processes the event to perform an add request.
	/// </summary>
	internal class QbAddRequestHandler : QbRequestProcessor, IRequestHandler {

		/// <summary>
		/// Processes the event to perform an add request.
		/// </summary>
		/// <param name="a">The Event parameters that contains information on how to construct the request</param>
		public void Handle(RequestContext a) {
			// Parameters must be set first, because the shared builder methods read them.
			SetParameters(a);
			AddressRecord req = new AddressRecord();
			try {
				Ef(Parameters, req);
				// A raw or file query, when present, replaces the property-built add request.
				bool isSent = TryExecuteQuery(req);
				if(!isSent) {
					this.SendAddRequest(Parameters, req);
				}
			} catch(Exception e) {
				throw new ProcessingException(e);
			}
		}

		/// <summary>
		/// Returns the input attributes and sub-tags.
		/// </summary>
		public string GetName() {
			string sb = "";
			return sb;
		}

		private void SendAddRequest(RequestContext a, AddressRecord adapter) {
			//Stuff user defined properties
			BuildPropertyTree(adapter);
			
			v(a, adapter.q() + "Add", null);
			// When writetofile is set, the full request is written out and nothing is sent.
			if (StringHelper2.No(a.DZ("writetofile"))) {
				try {
					adapter.Y();
					VV(adapter, null);
				} catch(Exception e) {
					throw new ProcessingException(e);
				} finally {
					// The response is logged in the finally block, so it is recorded even when the
					// send fails.
					v(a, null, adapter.E());
				}
                this.SendResponse(a, adapter, false, "Add");
			} else {
				adapter.f("FullRequest=True");
				fd(a, adapter.E());
			}
		}

		/// <summary>
		/// Returns if its an add (zero) or a mod (one)
		/// </summary>
		protected internal override int OperationMode() {
			return 0;
		}
	}
}
