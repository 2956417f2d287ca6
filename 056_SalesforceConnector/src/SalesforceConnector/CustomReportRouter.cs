namespace SalesforceConnector
{
	internal class CustomReportRouter : IOperation
	{
		public string GetRequestName() {
			string rv = null;

			return rv;
		}

		/// <summary>
		/// Invoke the GetCustomReport operation of the Salesforce API for Reports and Dashboards. Retrieves the contents of a custom report using its ID.
		/// </summary>
		///
		/// <param name="wd">Information regarding the operation or procedure to
		/// execute along with access to input and output values.</param>
		public void uN(IExecutionContext wd)
		{
			string strReportID = wd.AX("ReportId");
			if (SafeStringUtil.Pd(strReportID)) {
				throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new object[] { "ReportId", "GetCustomReport" });
			}

			if (SafeStringUtil.yH(wd.AX(""), false)) {
				wd.sC(new ReportMetadataReader(), wd.IY());
			} else if (!SafeStringUtil.Pd(wd.AX("reportFilter"))) {
				wd.sC(new CustomReportPostReader(), wd.IY());
			} else {
				wd.sC(new CustomReportDetailReader(), wd.IY());
			}
		}
	}
}
