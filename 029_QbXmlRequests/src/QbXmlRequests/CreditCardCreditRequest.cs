/*
 * Builds a credit card credit request and describes the command's inputs. ProcessRequest creates
 * one writer and passes it, along with the context, through three calls in a fixed order, then
 * branches on the context's "writetofile" value. Describe joins fixed text fragments into one info
 * string, and GetSortOrder returns a constant.
 */
namespace QbXmlRequests
{
    class CreditCardCreditRequest : RequestCommandBase, IRequestProcessor
    {
        public void ProcessRequest(RequestContext context)
        {
            // This single writer carries its state through every later call, so the order of calls
            // matters.
            XmlRequestWriter writer = new XmlRequestWriter();

            aR(context, writer);
            S(context, writer);
            this.k(context, writer);

            // The "writetofile" value picks exactly one of the two branches.
            if (FlagHelper.rW(context.TF("writetofile")))
            {
                writer.SO("FullRequest=True");
                SQ(context, writer.U());
            }
            else
            {
                writer.we();
                this.b(context, writer);
                U(context, writer);
            }
        }

        public string Describe()
        {
            InfoBuilder builder = new InfoBuilder();

            builder.MP("<rsb:info             "
    + @"desc='Adds a Credit card credit in QuickBooks.'" + ">");
            builder.MP(InfoSections.I);

            // The output item accepts transaction, lineitem or expenseitem, and falls back to
            // transaction.
            builder.MP("<input name='outputitem'         "
                + "desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.'"
                + " default='transaction'"
                + " values='transaction,lineitem,expenseitem'"
                + "/>");

            builder.MP(InfoSections.O);
            builder.MP(w());
            builder.MP(RequestCommandBase.dmx);

            builder.MP("</rsb:info>");

            string result = builder.ToString();
            return result;
        }

        protected internal override int GetSortOrder()
        {
            // The result is always zero.
            int result = 0;

            return result;

        }

    }
}
