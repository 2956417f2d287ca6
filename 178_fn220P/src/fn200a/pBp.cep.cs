/*
 * Sends an XML TripApprovalRQ to tws/v1.0/TripApproval/DoApproval after ua sets up XML mode. The
 * body is assembled line by line from the inputs, with each value passed through FO.uu. After
 * D.O() and h() the reply in ctc is handed to reader with the path /TripApprovalRS, and this
 * object is registered through reader.f. da throws a 500 error carrying an item's error text when
 * FO.mj matches its status against failure.
 */
using System;
using evdefen.util;
using evdefen.core.io;
using evdefen.core.meta.jqj;
using evdefen.core.data.streams;
using evdefen.core.meta.json;
using evdefen.core.host;
using evdefen.core.host.security;
using evdefen.core.host.util;
using evdefen.core.meta;
using evdefen.core.meta.data;
using evdefen.core.jdbc.common;
using evdefen.core.servlet;
using evdefen.core.sdf.co;
using evdefen.core.servlet.serveroperations;
using evdefen.core.servlet.serveroperations.util;
using evdefen.core.meta.soap;
namespace fn200a
{
	internal class pBp : ppQ, QC, pS
	{
		public void HW(WhO input)
		{
			ua(input, true);
			string action = (string) input.sO("Action");
			string version = (string) input.sO("Version");
			string transactionId = (string) input.sO("TransactionId");
			string itinLocator = (string) input.sO("ItinLocator");
			string recordLocator = (string) input.sO("RecordLocator");
			string approverLogin = (string) input.sO("ApproverLogin");
			string url = Y + "tws/v1.0/TripApproval/DoApproval";
			WXt body = new WXt();
			// The elements always appear in this order: Version, then one locator, then
			// ApproverLogin and Action, all inside TripApprovalRQ.
			body.Pk("<TripApprovalRQ TransactionId=\"" + FO.uu(transactionId) + "\">\n");
			body.Pk("   <Version>" + FO.uu(version) + "</Version>\n");
			// ItinLocator takes precedence, and RecordLocator is used only when FO.Se(itinLocator)
			// is true. If FO.Se holds for both, the 500 error is thrown before any request is
			// built or sent.
			if (!FO.Se(itinLocator))
			{
					body.Pk("   <ItinLocator>" + FO.uu(itinLocator) + "</ItinLocator>\n");
			}
			else
			{
					if (FO.Se(recordLocator))
					{
							throw ppE.T("500", "ItinLocator or RecordLocator must be set.");
					}
					body.Pk("   <RecordLocator>" + FO.uu(recordLocator) + "</RecordLocator>\n");
			}
			body.Pk("   <ApproverLogin>" + FO.uu(approverLogin) + "</ApproverLogin>\n");
			body.Pk("   <Action>" + FO.uu(action) + "</Action>\n");
			body.Pk("</TripApprovalRQ>\n");
			u.Wd(url);
			D.J(body.ToString());
			try
			{
					D. O();
					h();
			}
			catch (Exception ex)
			{
					throw new kv("", FO.gM(ex));
			}
			finally
			{
					D.K();
			}
			// reader is created for each call, after the request has finished. Any exception
			// raised while parsing, including one from da, leaves the Success pair below unset.
			reader = new Bk(input);
			reader.f(this);
			reader.Q(ctc.G(), "/TripApprovalRS");
			n.nk("Success", "true");
			n.rg();
		}
		public string Hq()
		{
			string result = null;
			return result;
		}
		public void da(WhO item)
		{
			string status = item.rW().Pm("status");
			string message = item.rW().Pm("error");
			if (FO.mj(status, "failure"))
			{
					throw ppE.T("500", "{0}", message);
			}
		}
		public void dm(jBS<WLn> items)
		{
		}
		private Bk reader;
	}

}
