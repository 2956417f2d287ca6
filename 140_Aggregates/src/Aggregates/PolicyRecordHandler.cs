/*
 * Handles a write request for one record. HandleRequest reads the record and method names,
 * initializes, reads the query operator and resolves roleKey for policy objects. It then runs the
 * matching operation and sets the response values. PrepareRequest builds the XML body from
 * methodName, recordName, roleKey and the context.
 */
using System;

namespace Aggregates
{internal class PolicyRecordHandler :GpOperationBase,IRequestHandler{
		private string recordName;
		private string methodName;
		private string roleKey;

		public string GetDefaultKey	(){
string key =null;
		return key;
			}
		/// <summary>
		/// An empty record name throws before initialization. Operators other than the four checked
		/// run no operation but still reach ProcessResponse.
		/// </summary>
		public void HandleRequest(RequestContext2 request){
			recordName=request.sq("record");
			methodName=request.sq("method");
			if(StringUtil.xD(recordName)){throw new RequestException("Record is null or empty.");}

			Initialize(request);
			ServiceQuery query = (ServiceQuery)request.sE("QUERY");
			QueryOperatorType method=query.H();
			ResolveRoleKey(query);
			if(method==QueryOperatorType.Insert){	Create();}
			else if(method==QueryOperatorType.Delete){	Delete();}
			else if(method==QueryOperatorType.Update){	Update();}
			else if(method==QueryOperatorType.ExecuteProcedure||method==QueryOperatorType.Execute){	Void();}
			
			ProcessResponse();	
}
		/// <summary>
		/// Applies only when GpObject matches "policy". An insert takes the first criteria item
		/// named RoleKey; other operators read RoleKey from the where source. Either falls back to
		/// the connection's RoleKey property, and an empty result throws ServiceException "500".
		/// </summary>
		private void ResolveRoleKey(ServiceQuery query){
			if(StringUtil.CD(GpObject, "policy")){
				if(query.H()==QueryOperatorType.Insert){
					CriteriaCollection<CriteriaItem> items =query.P().nf();
					CriteriaEnumerator<CriteriaItem> enumerator =items.Q();
					// The finally disposes the enumerator even after the early break.
					try{while(enumerator.MoveNext()){CriteriaItem item=enumerator.Current;if(StringUtil.CD(item.F(), "RoleKey")){
					roleKey=item.nE().nt().j("");
					break; 	}}}finally{if(enumerator!=null){((IDisposable)enumerator).Dispose();}}}else{roleKey=ServiceUtil.a((CriteriaSource)query.P().nq(), "RoleKey");}
				if(StringUtil.xD(roleKey)){
				roleKey=((ConnectionContext)Request.sE("connection")).Am("RoleKey");
					}if(StringUtil.xD(roleKey)){throw new ServiceException("500", "The connection property RoleKey needs to be set or the column RoleKey should have a value when trying to update/delete or create a Policy");}
			}
			}
		/// <summary>
		/// The body has the opening root, recordName, the escaped roleKey block for policies, the
		/// context, any PolicyXml, then the closing root. Both roots are named by methodName.
		/// </summary>
		protected internal override void PrepareRequest(){
			XmlStringBuilder sb=new XmlStringBuilder();
			sb.dv(StringUtil.As(RootOpenTemplate, new string[]{methodName}));
			sb.dv((recordName)).dv("\n");
			if(StringUtil.CD(GpObject, "policy")){
				sb.dv(string.Format(RoleKeyTemplate, System.Security.SecurityElement.Escape(roleKey))).dv("\n");	
			}
			sb.dv(BuildContextXml()).dv("\n");
			if(StringUtil.xD(PolicyXml)==false){
				sb.dv(PolicyXml).dv("\n");			
			}
			sb.dv(StringUtil.As(RootCloseTemplate, new string[]{methodName}));
			RequestBody=sb.ToString();		
			}
		/// <summary>
		/// Writes one affected row and success without reading any response.
		/// </summary>
		protected internal override void ProcessResponse(){
			Request.fg("@affectedrows", "1");
			Request.fg("success", "true");
			Request.Cp();
					}
		/// <summary>
		/// The {0} placeholder receives methodName in PrepareRequest.
		/// </summary>
		private static string RootOpenTemplate="<{0} xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\" xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:c=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" >\n";
		public static string RoleKeyTemplate = "<roleKey xmlns:s=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Security\">\r\n  <s:Id>{0}</s:Id>\r\n</roleKey>";
		public static string RootCloseTemplate = "</{0}>";
		
		
	}}
