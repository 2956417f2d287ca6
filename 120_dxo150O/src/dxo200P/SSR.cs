/*
 * Allocates an existing accounting document to an invoice for a given amount. It PUTs a
 * one-allocation XML body to "/{Type}/{DocumentId}/Allocations". Type, DocumentId, InvoiceId and
 * AppliedAmount are all required, and only the Accounting schema is accepted. Any failure, a 404
 * included, becomes an exception; otherwise the response is parsed into the connection's output.
 */
using System;
namespace dxo200P
{
	internal class SSR : SSO, DD
	{
		public string vH()
		{
			string result = "";
			return result;
		}

		public void vM(RGR connection)
		{
			this.DN(connection);
			string documentType = "";
			string documentId = "";
			string invoiceId = "";
			string appliedAmount = "";
			// Checked before any input is read, so every non-Accounting schema is rejected here,
			// not only Payroll.
			if (this.j != SSO.Rw.PSAccounting)
			{
				throw new vx("XeroOpsAllocate", "Allocations are not supported with the Payroll API.");
			}
			documentType = Fe.hD(connection.wU("Type"), "");
			documentId = Fe.hD(connection.wU("DocumentId"), "");
			invoiceId = Fe.hD(connection.wU("InvoiceId"), "");
			appliedAmount = Fe.hD(connection.wU("AppliedAmount"), "");
			if (Fe.Dq(documentType))
			{
				throw new vx("XeroOpsAllocate", "Type must be set.");
			}
			if (Fe.Dq(documentId))
			{
				throw new vx("XeroOpsAllocate", "DocumentId must be set.");
			}
			if (Fe.Dq(invoiceId))
			{
				throw new vx("XeroOpsAllocate", "InvoiceId must be set.");
			}
			if (Fe.Dq(appliedAmount))
			{
				throw new vx("XeroOpsAllocate", "AppliedAmount must be set.");
			}
			// Both IDs go through DH, so a value containing '|' after its first character is cut
			// down before use.
			invoiceId = this.DH(invoiceId);
			documentId = this.DH(documentId);
			MF builder = new MF();
			builder.h(false);
			builder.h("Allocations/Allocation/AppliedAmount", appliedAmount);
			builder.h("Allocations/Allocation/Invoice/InvoiceID", invoiceId);
			string body = builder.ToString();
			// For example, Type "CreditNotes" with DocumentId "abc" gives
			// ".../api.xro/2.0/CreditNotes/abc/Allocations".
			string url = string.Concat(new string[]
			{
				"https://api.xero.com/api.xro/2.0/",
				documentType,
				"/",
				documentId,
				"/Allocations"
			});
			Rcx settings = connection.DF();
			settings.lx(connection.DS());
			this.De(settings);
			RT request = new RT(settings);
			request.wo(url);
			request.eu("application/xml");
			request.L("UTF-8");
			request.g(this.h(url, "PUT"));
			request.m("application/xml");
			this.p(request, "AllocateInvoice", true);
			RG client = new RG(request);
			client.f(Fe.Dk(body.Trim()));
			RN receiver = new RN();
			client.X(receiver);
			try
			{
				client.P();
			}
			catch (vx ex)
			{
				// With b true, even a 404 throws, so a missing document or invoice is reported
				// rather than passed off as success.
				this.b = true;
				this.Y(connection, ex, receiver.h(), client.b());
			}
			finally
			{
				client.e();
			}
			connection.Fb("Success", "true");
			MM parser = new MM(connection);
			parser.g(client.H());
			parser.T(receiver.h(), null, "/Response/Attachments/Attachment", true);
			Rcx output = connection.DM();
			// These removals run after parsing, so the listed entries are taken out of the output
			// that was just built.
			output.lF("");
			output.lF("_*");
			output.lF("operation");
			connection.Dx();
		}
	}
}
