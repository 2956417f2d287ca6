/*
 * Tests the connection. It requires an OAuth access token, then runs a fixed one-column
 * CAMPAIGN_PERFORMANCE_REPORT request for Clicks through Gqy with rsf.pT. If that returns, one row
 * with success set to true is emitted. Any exception is rethrown as a GpX named "Connection
 * failed" that carries the original message.
 */
using System;
using System.Text; //StringBuilder
using MelmeTro;

namespace dzo150j
{
	//Controls the testing of the connection to Google AdWords.
	class Gqm : GqV, BW
	{
		internal static byte[] ag;

		public void ii(Gpa rsf)
		{
			n = rsf.KH();
			GqK.E(rsf, n);

			if (GXS.ue(n.Ov("oauthaccesstoken")))
			{
				throw Gqt.B("Test Connection", "An OAuth Access Token must be set to retrieve data from Google AdWords.");
			}

			try
			{
				n.qO("reportType", "CAMPAIGN_PERFORMANCE_REPORT");
				n.qO("selectColumns", "Clicks");
				// The filter asks for Clicks below zero, so the report should carry no data rows.
				// An empty dateRange is passed.
				n.qO("filter", "<predicates><field>Clicks</field><operator>LESS_THAN</operator><values>0</values></predicates>");
				n.qO("dateRange", "");

				rsf.pT(new Gqy(), n);

				// If no error occurred, the connection was successful
				rsf.pH("success", "true");
				rsf.KM();
			}
			catch (Exception err)
			{
				throw new GpX("Connection failed", err.Message);
			}
		}

		public string qq()
		{
			GjX info = new GjX();
			info.dH("<rsb:info                     desc='Test the connection to Azure.'>");
			info.dH("<output name='success'        desc='Whether the test was successful or not.' />");
			info.dH("</rsb:info>");

			return info.ToString();
		}
	}
}
