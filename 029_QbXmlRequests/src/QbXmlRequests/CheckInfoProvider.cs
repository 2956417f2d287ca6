/*
 * Builds a QuickBooks check-add request from the context's inputs by appending header fields, line
 * items and expense items to one ResponseWriter, then either sends it and writes the response or
 * saves its text to a file. BuildInfoXml separately assembles the rsb:info description of the
 * inputs and outputs.
 */
namespace QbXmlRequests
{
	internal class CheckInfoProvider : CheckProviderBase, IRequestProcessor
	{
		public void Process(RequestContext context)
		{
			ResponseWriter writer = new ResponseWriter();
			// The header, line items and expense items go into the same writer in this order, so
			// the request text follows that sequence.
			this.AppendHeaderFields(context, writer);
			this.AppendLineItems(context, writer);
			this.AppendExpenseItems(context, writer);
			bool notToFile = !FlagHelper.IsTrue(context.GetInput("writetofile"));
			// Only this branch calls Finish before sending. The other branch instead adds
			// FullRequest=True and writes the text without calling Finish.
			if (!notToFile)
			{
				writer.Finish();
				this.SendRequest(context, writer);
				this.WriteResponse(context, writer);
			}
			else
			{
				writer.AddLine("FullRequest=True");
				this.WriteRequestToFile(context, writer.GetText());
			}
		}

		public string BuildInfoXml()
		{
			InfoBuilder builder = new InfoBuilder();
			builder.Append("<rsb:info                   desc='Adds a Check in QuickBooks.'>");
			// Sections are joined in a fixed order: shared connection and transaction inputs,
			// outputitem, header and detail inputs, line and expense item inputs, then the three
			// output sets.
			builder.Append(InfoSections.ConnectionInputs);
			builder.Append(InfoSections.TransactionInputs);
			builder.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			builder.Append(GetHeaderInputs());
			builder.Append(InfoSections.DetailInputs);
			builder.Append(GetLineItemInputs());
			builder.Append(GetExpenseItemInputs());
			builder.Append(CheckProviderBase.CommonOutputs);
			builder.Append(CheckProviderBase.LineItemOutputs);
			builder.Append(CheckProviderBase.ExpenseItemOutputs);
			builder.Append("</rsb:info>");
			string result = builder.ToString();
			return result;
		}

		protected internal override int GetDefaultCount()
		{
			int count = 0;
			return count;
		}
	}
}
