/*
 * Produces the table list for a Gmail connection: explicit names from the request attributes when
 * present, otherwise the mailboxes returned by a GmailMailboxesConnector call. FillSchema keeps
 * the request context in the public Context field and builds an attribute row from it. For each
 * table it passes a TableName to Context.ps, followed by one Context.tf call.
 */
using System;
using System.Data.Common;
using GmailConnector;

namespace GmailConnector {
	internal class MailboxesSchema : IOperation {
		public string GetDescription() {
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.Dt("<rsb:info                     desc='Gets available mailboxes for the current connection to Gmail.'>");
			sb.Dt("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Dt("<output name='id'             desc='Id of the returned entity.' />");
			sb.Dt("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.Dt("</rsb:info>");
			return sb.ToString();
		}
		
		public void FillSchema(IRequestContext c) {
			Context = c;
			
			AttributeRow i = Context.tR();
			i.CopyFrom(Context.lA());
			ConnectionSetup.m(Context, i);
			
			// return everything in schema
			if (i.GetAttrCount("TableName") > 0) {
				Context.ps("TableName", i.GetAttr("TableName"));
				Context.tf();
			}
			else if (i.GetAttrCount("Tables") > 0) {
				for (int j = 0; j < i.GetAttrCount("Tables"); j++) {
					Context.ps("TableName", i.GetAttr("Tables", j));
					Context.tf();
				}
			}
			else {
				// return mailboxes from Gmail
				i.SetAttr("Action", "Get");
				// The row passed to Context.pn carries Action=Get together with every attribute
				// copied from the context.
				AttributeRow[] pi = Context.pn(new GmailMailboxesConnector(), i);
				foreach (AttributeRow n in pi) {
					string name = n.GetAttr("ggl:Mailbox");
					if (StringHelper.V(name, "[Gmail]")) continue;
					string tableName = OperationHelper.P(name, "[", "");
					tableName = OperationHelper.P(tableName, "]", "");
					// TableName gets the name after both P calls, while other:FullTableName keeps
					// the name exactly as returned.
					Context.ps("TableName", tableName);
					Context.ps("other:FullTableName", name);
					Context.tf();
				}
			}
		}
		
		public MailboxesSchema()
		{
		}
		
		public IRequestContext Context;
	}
}
