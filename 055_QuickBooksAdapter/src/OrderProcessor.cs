/*
 * Builds an invoice request from a request context. Submit runs a preliminary step, then invoice
 * runs a customer query keyed by name or id and fills the message with the customer's billing and
 * shipping data plus optional template, header and line-item fields. Depending on the writetofile
 * value, the message is then either executed and its response exported, or passed on as text with
 * a full-request marker. Failures surface as ProcessingException.
 */
using System;
using System.Globalization;
using System.Security.Principal;
using System.Windows.Forms;

namespace QuickBooksAdapter
{
    internal class OrderProcessor : InvoiceQbxmlMapper, IRequestHandler
    {
        public void Submit(RequestContext a)
        {
			QbxmlMessage query = new QbxmlMessage();
			try
			{
				this.EC(a, query);
				invoice(a, query);
			}
            catch (Exception ex)
            {
                // Every exception is wrapped here, including a ProcessingException already thrown
                // from invoice, which gets wrapped a second time.
                throw new ProcessingException(ex);
            }
        }

        public string GetEmptyText()
        {
            string str = "";
            return str;
        }

        private void invoice(RequestContext a, QbxmlMessage query)
        {
            CustomerQueryBuilder customer = new CustomerQueryBuilder();
            En(a, customer);

            String name = a.DZ("customername");
            String id = a.DZ("customerid");

            // Continues only when d accepts at least one of name or id; otherwise a bad-request
            // error is thrown.
            bool flag = d(name) || d(id);
            if (!flag)
            {
                throw QueryErrorFactory.CreateBadRequest("500", "Customer name or id is missing.", new object[0]);
            }

            this.v(a, "CustomerQuery", null);
            try
            {
                // When d accepts the name, the name is used and the id is ignored; the id is used
                // only when the name is rejected.
                flag = !d(name);
                if (!flag)
                {
                    customer.Ym(name);
                    query.A(name);
                }
                else
                {
                    customer.Yt(id);
                    query.E(id);
                }
                this.f(customer);
            }
            catch (Exception e)
            {
                throw new ProcessingException(e);
            }
            finally
            {
                // Runs in finally, so v receives customer.wt() even if the customer query throws.
                this.v(a, null, customer.wt());
            }

            Y(a, "CustomerQuery", customer.wp());

            query.f(s(a, "billing", customer.f()));
            query.fT(s(a, "shipping", customer.wd()));

            flag = StringHelper2.No(a.DZ("template"));
            if (!flag)
            {
                query.fq(a.DZ("template"));
            }

            this.MapHeaderFields(a, query);
            this.MapLineItems(a, query);

            // The current culture is the default; an rcculture value replaces it only when
            // StringHelper2.No returns false for it.
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            flag = StringHelper2.No(a.DZ("rcculture"));
            if (!flag)
            {
                currentCulture = BaseRequestBuilder.W(a.DZ("rcculture"));
            }
            this.v(a, "InvoiceAdd", null);
            // When StringHelper2.No returns true for writetofile, the message is executed and
            // exported; otherwise only its text, marked FullRequest=True, is handed to fd.
            flag = !StringHelper2.No(a.DZ("writetofile"));
            if (!flag)
            {
                try
                {
                    query.UU();
                    this.Hf(query);
                }
                catch (Exception ex2)
                {
                    throw new ProcessingException(ex2);
                }
                finally
                {
                    this.v(a, null, query.mc());
                }
                this.Y(a, "InvoiceAdd", null);
                this.MapCustomFields(a, query);
                this.ExportResponse(a, query, currentCulture);
            }
            else
            {
                query.fW("FullRequest=True");
                this.fd(a, query.mc());
            }
        }

        protected internal override int GetResultCode()
        {
	        // Always 0.
	        int num = 0;
	        return num;
        }
    }
}
