/*
 * Adds a worksheet to a workbook: wn requires workbookid and title, puts the title at /json/name
 * of the body, and POSTs it to items/{workbookId}/workbook/worksheets/add under the base from
 * VfU.O. Gn writes one result row per response row, with Success "true" when dN.mo does not hold
 * for its id.
 */
namespace lordaro
{
	using MelmeTroClr;
	
	internal class VpV : mH, zJ
	{
		private VAz context;

		public void wn(VAz operationContext)
		{
			context = operationContext;
			VId request = operationContext.VX();
			request.om(operationContext.VR());
			VfN.I(operationContext, request);
			string workbookId = operationContext.cE("workbookid");
			// Both checks run before any request, so a missing input fails without a call.
			if (dN.mo(workbookId))
			{
				throw new gO("500", "[{0}] parameter is required to perform this operation.", "WorkbookId");
			}
			string title = operationContext.cE("title");
			if (dN.mo(title))
			{
				throw new gO("500", "[{0}] parameter is required to perform this operation.", "title");
			}
			IJ body = new IJ();
			body.a("/json/name", title, Ig<IY>.i);
			Vpe provider = new Vpe();
			JS connection = (JS)operationContext.cV("connection");
			string urlFormat = VfU.O(null, connection, null) + "/items/{0}/workbook/worksheets/add";
			string[] args = new string[1]
			{
				workbookId
			};
			string url = dN.TJ(urlFormat, args);
			request.JT("url", url);
			request.JT("usevectoritem", "true");
			request.JT("requesttype", "POST");
			request.JT("postdata", body.ToString());
			operationContext.mD(provider, request, this);
		}

		public string wm()
		{
			return null;
		}

		public void Gn(VId row)
		{
			VId result = context.Vm();
			result.JT("Success", (!dN.mo(row.of("id"))) ? "true" : "false");
			context.Vw();
		}
	}
}
