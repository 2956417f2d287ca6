/*
 * Sends an update for one record and keeps the rows the service returns. ht requires a company ID
 * in the connection and an object type of IPPTransaction, IPPEntity or IPPLineItem. It then fills
 * ccb with id and includecolumns and runs the qbippUpdateObject operation through rsbHost.aF,
 * passing itself as the row receiver. he adds each delivered row to cca, which ht clears just
 * before the call and afterwards prunes using the line key field held in V.
 */
using System;

using System.Security;
using System.Security.Cryptography;
using System.Web;

using evdefen.util;
using evdefen.util.data;
using evdefen.util.json;
using evdefen.util.remote;
using evdefen.util.xml;


using evdefen.core;

using evdefen.provider.ipp;
using evdefen.provider.extensions;

namespace rno150J
{
	/// <summary>
	///  The RSB class for Update
	/// </summary>
	internal class XRJ : XDD, vb, Dp
	{

		/// <summary>DESC: Searches for an entity in QuickBooks given an object type and entity name.</summary>
		public void ht(XqY rsbHost)
		{
			this.o(rsbHost);

			XGK localContext = (XGK)rsbHost.Bd("language.service");
			XCW handlerConfig = localContext.BB("_query");
			XCW connectionProps = localContext.BB("_connection");

			if (XUG.DB(connectionProps.LP("companyid"))) {
				throw new XUW("The CompanyID must be specified in order to communicate with QuickBooks Online.");
			}
			
			string strEntityName = handlerConfig.LP("Table");
			string strOperation = "";
			if (this.E.Equals("IPPTransaction") || this.E.Equals("IPPEntity") || this.E.Equals("IPPLineItem")) {
			
				strOperation = "qbippUpdateObject";

				string strId = this.P.Bg("id");
				// For a line item where both the S+"id" input and the ccc line key input are
				// present, the id sent is parentid|linekey, for example 42|3. Every other case
				// sends the plain id input.
				if (XUG.DB(this.P.Bg(this.ccc)) || XUG.DB(this.P.Bg(this.S + "id")) || !this.E.Equals("IPPLineItem")) {
				} else {
					strId = this.P.Bg(this.S + "id") + "|" + this.P.Bg(this.ccc);
				}
				this.ccb.en("id", strId);

				this.v(rsbHost, this, strEntityName);

				// includecolumns gets whatever this.u returns for the * pattern and the table
				// name.
				string strAvailableColumns = this.u(rsbHost, this, "*", handlerConfig.LP("Table"));
				this.ccb.en("includecolumns", strAvailableColumns);

			}
			
			// strOperation is still empty here only when the object type was not one of the three
			// accepted types.
			if (XUG.DB(strOperation)) {
				throw new XUW("The object type must be IPPTransaction, IPPEntity, or IPPLineItem.");
			}
			
			// Cleared right before the call so that cca holds only rows from this update.
			this.cca.Clear();
			rsbHost.aF(XDD.w.r(strOperation), this.ccb, (vl)this);

			if (!XUG.DB(this.V)) {
				string strKeyName = rsbHost.Bg(this.ccc);
				// Result rows are read under a qb:-prefixed, lowercased form of V and compared
				// with the caller's line key input read just above.
				this.V = "qb:" + this.V.ToLower();
				int lngResults = 0;
				for (int i = 0; i < this.cca.c(); i++) {
					XeC tmpRow = (XeC)this.cca.D(i);
					if (!XUG.DB(tmpRow.y(this.V))) {
						if (strKeyName.Equals(tmpRow.y(this.V))) {
							// It's the line item that was updated.
							if (i > 0) {
								this.cca.Q(0);
								i--;
							}
						} else {
							if (i > 0) {
								this.cca.Q(i);
								i--;
							}
						}
					} else {
						// It isn't a line item at all.
						if (i > 0) {
							this.cca.Q(i);
							i--;
						}
					}
				}
			}

			this.K(false);
		}

		public string ea()
		{
			XOW tmpSB  = new XOW();

			//+ Logic
			tmpSB.CB("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			tmpSB.CB("<input name='entityname'      desc='The name of the entity being updated.' />");
			tmpSB.CB("<input name='id'              desc='The Id of the object if performing an update on a base object.' />");
			tmpSB.CB("<input name='lineid'          desc='The line Id of a line item object.' />");
			tmpSB.CB("<input name='objecttype'      desc='The type of object. For instance, IPPTransaction, IPPEntity.' value='IPPTransaction, IPPEntity, IPPLineItem' required='true' />");
			tmpSB.CB("<input name='linekey'         desc='The line item key if the object type requires it.' />");
			tmpSB.CB("<input name='conn'            desc='The connection property.' />");
			tmpSB.CB("<input name='*'               desc='Inputs may vary for various operations.' />");
			tmpSB.CB("<output name='id'             desc='Id of the returned entity.' />");
			tmpSB.CB("<output name='*'              desc='Entities may be returned with many values.' />");
			tmpSB.CB("</rsb:info>");
			string ccd  = tmpSB.ToString();
			return ccd;
		}

		/// <summary>
		/// Row receiver: each delivered row is unwrapped to an XeC and added to cca, where ht
		/// examines it after the call.
		/// </summary>
		public void he(XCW tmpData)
		{
			XeC tmpRow = (XeC)((XCX)tmpData).K();
			cca.Add(tmpRow);
		}
	}
}
