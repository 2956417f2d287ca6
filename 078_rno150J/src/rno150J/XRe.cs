/*
 * Tests connectivity by running one fixed read. ccb is replaced with a fresh input set from
 * rsbHost and the XDY calls run first; a company ID is then required in the connection. Finally
 * CompanyInfo is requested with SELECT * FROM CompanyInfo through the qbippGetObject operation,
 * with empty callbackurl and authmode.
 */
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
	///  The RSB class for TestConnection
	/// </summary>
	internal class XRe : XDD, vb
	{

		/// <summary>DESC: Test the connection to see if we can communicate with QuickBooks IPP.</summary>
		public void ht(XqY rsbHost)
		{
			ccb = rsbHost.BB();

			XGK localContext = (XGK)rsbHost.Bd("language.service");
			XCW connectionProps = localContext.BB("_connection");

			//+ Logic
			XDY.l(rsbHost, ccb);
			string strConsumerKey = XDY.H(rsbHost);
			string strConsumerSecret = XDY.u(rsbHost);

			if (XUG.DB(connectionProps.LP("companyid"))) {
				throw new XUW("The company Id must be specified in the connection.");
			}

			//+ Set initial values
			this.ccb.en("callbackurl", "");
			this.ccb.en("authmode", "");
			this.ccb.en("entityname", "CompanyInfo");
			this.ccb.en("query", "SELECT * FROM CompanyInfo");
			
			string strOperation = "qbippGetObject";
			
			// Unlike the search and update handlers, this call passes no row receiver, so no
			// result rows are collected here.
			rsbHost.nL(XDD.w.r(strOperation), this.ccb);

		}

		public string ea()
		{
			XOW tmpSB  = new XOW();

			//+ Logic
			tmpSB.CB("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks IPP.'>");
			tmpSB.CB("<output name='success'        desc='Whether the test was successful or not.' />");
			tmpSB.CB("</rsb:info>");
			string ccd  = tmpSB.ToString();
			return ccd;
		}
	}
}
