using System;

namespace QuickBooksAdapter {
	/// <summary>
	/// Processes the event to perform a "AccountAdd" request.
	/// </summary>
	internal class AccountAddHandler : AccountRequestBuilder, IRequestHandler {

		/// <summary>
		/// Processes the event to perform a "AccountAdd" request.
		/// </summary>
		/// <param name="a">The Event parameters that contains information on how to construct the account request</param>
		public void Handle(RequestContext a) {
			AccountRecord adapter = new AccountRecord();
			try {
				this.EH(a, adapter);
				SendAccountAdd(a, adapter);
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

        private void SendAccountAdd(RequestContext a, AccountRecord adapter)
        {
            // Name is the only input required before anything is sent.
            if (StringHelper2.No(a.DZ("name"))) {
				throw QueryErrorFactory.CreateBadRequest("500", "Account name is missing.");
			}

            this.FillAccount(a, adapter);
            v(a, "AccountAdd", null);
            if (StringHelper2.No(a.DZ("writetofile"))) {
				try {
					adapter.W();
					this.q(adapter);
				} catch(Exception e) {
					throw new ProcessingException(e);
				} finally {
					// The response is logged in the finally block, so it is recorded even when the
					// add fails.
					v(a, null, adapter.q());
				}

                Y(a, "AccountAdd", null);
                WriteAllAccountFields(a, adapter);
			} else {
				// When writetofile is set, the full request is written out instead of being sent,
				// and no account fields are returned.
				adapter.wj("FullRequest=True");
				fd(a, adapter.q());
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
