/*
 * Deletes one QuickBooks Online object. ht runs o(request) first, checks that the connection has a
 * CompanyID, and then picks the operation from E. IPPTransaction and IPPEntity map to
 * qbippDeleteObject and require an id, IPPLineItem is refused, and any other value fails the
 * empty-operation check. cca is then emptied and aF runs with this object as the callback, so he
 * collects the returned rows before the id is echoed back.
 */
using EvdeFen.ODBC.QuickBooksOnline;
using System;
using System.Linq;

namespace rno150J {
	class XDS : XDD, vb, Dp {
		public void ht(XqY request) {
			o(request);
			XGK service = (XGK)request.Bd("language.service");
			XCW query = service.BB("_query");
			XCW connection = service.BB("_connection");
			if (XUG.DB(connection.LP("companyid"))) {
				throw new XUW("The CompanyID must be specified in order to communicate with QuickBooks Online.");
			}
			string table = query.LP("Table");
			string operation = "";
			// E is read only after o(request) has run. Only these two object types set an
			// operation, and they also require a non-blank id.
			if (E.Equals("IPPTransaction") || E.Equals("IPPEntity")) {
				operation = "qbippDeleteObject";
				if (XUG.DB(request.Bg("id"))) {
					throw new XUW("Id must be specified to execute a delete.");
				}
			} else if (E.Equals("IPPLineItem")) {
				throw new XUW("Line items may not be deleted from the line-item table at this time.");
			}
			// An operation still blank here means E matched none of the three known types.
			if (XUG.DB(operation)) {
				throw new XUW("The ObjectType must be IPPTransaction, IPPEntity, or IPPLineItem.");
			}
			cca.Clear();
			((XqM)request).aF(XDD.w.r(operation), ccb, this);
			request.nh("id", request.Bg("id"));
			request.BL();
		}
		public string ea() {
			XOW info = new XOW();
			info.CB("<rsb:info                     desc='Deletes a single entity, transaction, or line item from QuickBooks.'>");
			info.CB("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
			info.CB("<input name='id'              desc='The Id of the object if performing a delete on a base object.' />");
			info.CB("<input name='lineid'          desc='The line Id of the object if deleting a line item object.' />");
			info.CB("<input name='objecttype'      desc='The type of object. For instance, IPPTransaction, IPPEntity.' value='IPPTransaction, IPPEntity, IPPLineItem' required='true' />");
			info.CB("<input name='conn'            desc='The connection property.' />");
			info.CB("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.CB("<output name='id'             desc='Id of the returned entity.' />");
			info.CB("<output name='*'              desc='Entities may be returned with many values.' />");
			info.CB("</rsb:info>");
			return info.ToString();
		}
		public void he(XCW item) {
			XeC row = ((XCX)item).K();
			cca.Add(row);
		}
	}
}
