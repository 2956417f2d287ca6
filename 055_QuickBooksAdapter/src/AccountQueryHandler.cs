/*
 * Looks up one account by id or by name. Execute builds a fresh AccountRecord with
 * WarningCodes=500 and runs the EH setup. GetAccount then checks its input and runs the call
 * between two v markers. It writes all account fields to the context.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class AccountQueryHandler: AccountRequestBuilder, IRequestHandler
	{
		public void Execute(RequestContext context) {
			AccountRecord request = new AccountRecord();
			request.wj("WarningCodes=500");
			this.EH(context, request);
			this.GetAccount(context, request);
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void GetAccount(RequestContext context, AccountRecord request) {
			string id = context.DZ("id");
			string name = context.DZ("name");
			bool flag = !StringHelper2.No(id) || !StringHelper2.No(name);
			if (!flag) {
				throw QueryErrorFactory.CreateBadRequest("500", "Either id or name must be provided.", new object[] { });
			}
			v(context, "AccountQuery",null);
			try {
				try {
					// The id wins over the name. With id "7" and name "Cash", only we("7") runs
					// and the name is ignored. With id empty and name "Cash", wA("Cash") runs
					// instead.
					flag = StringHelper2.No(id);
					if (!flag) {
						request.we(context.DZ("id"));
					} else {
						request.wA(context.DZ("name"));
					}
					this.q(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.q());
			}
			Y(context, "AccountQuery", null);
			WriteAllAccountFields(context, request);
		}
	}
}
