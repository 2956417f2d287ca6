/*
 * Handles a delete request. After K runs, it reads the _query and _connection items from the
 * language service, requires a companyid on the connection, and maps the object type to an
 * operation. Only IPPTransaction and IPPEntity map to qbippDeleteObject, which is run through Gn
 * with this object as callback. dA keeps each item it receives in Q, and the id input is echoed
 * back as the id output.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Cryptography;
using rn2aw85u;
using t5l3541k;
using stx0;

namespace rno150y {
	/// <summary>
	/// quickbooksonlineadoOnlineDeleteEntities
	/// </summary>
  class pWZ : pWs, Rs, Wv {
		public void dw(pxk request) {
			K(request);
			pBi languageService = (pBi) request.Oj("language.service");
			pkn query = languageService.OO("_query");
			pkn connection = languageService.OO("_connection");
			// The companyid check runs before the object type is examined, so a connection that
			// fails it raises pok even when the type is valid.
			if (pon.Fh(connection.GetAttr("companyid"))) throw new pok("The CompanyID must be specified in order to communicate with QuickBooks Online.");
			string table = query.GetAttr("Table");
			string operation = "";
			if (r.Equals("IPPTransaction") || r.Equals("IPPEntity")) {
				operation = "qbippDeleteObject";
				if (pon.Fh("id")) throw new pok("Id must be specified to execute a delete.");
			} else if (r.Equals("IPPLineItem")) {
				throw new pok("Line items may not be deleted from the line-item table at this time.");
			}
			// Any type outside the branches above leaves operation at its starting value, and this
			// check then reports the allowed ObjectType values.
			if (pon.Fh(operation)) throw new pok("The ObjectType must be IPPTransaction, IPPEntity, or IPPLineItem.");
			// Q is cleared so items from an earlier call on this object do not mix with this
			// delete's results.
			Q.Clear();
			((pxj) request).Gn(E.f(operation), J, this);
			request.Xd("id", request.Om("id"));
			request.Oc();
		}

		public string AG() {
			pTQ info = new pTQ();
			info.cT("<rsb:info                     desc='Deletes a single entity, transaction, or line item from QuickBooks.'>");
			info.cT("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
			info.cT("<input name='id'              desc='The Id of the object if performing a delete on a base object.' />");
			info.cT("<input name='lineid'          desc='The line Id of the object if deleting a line item object.' />");
			info.cT("<input name='objecttype'      desc='The type of object. For instance, IPPTransaction, IPPEntity.' value='IPPTransaction, IPPEntity, IPPLineItem' required='true' />");
			info.cT("<input name='conn'            desc='The connection property.' />");
			info.cT("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.cT("<output name='id'             desc='Id of the returned entity.' />");
			info.cT("<output name='*'              desc='Entities may be returned with many values.' />");
			info.cT("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		public void dA(pkn item) {
			pxR row = ((pkA) item).f();
			Q.Add(row);
		}
	}
}
