/*
 * Runs a named QuickBooks operation without collecting rows. Execute copies the caller's inputs
 * into a new Message and applies the connection and version settings. RunOperation then passes the
 * processor found in KeyCache under operationname, together with that message, to the context's EY
 * call. This class has no response sink, so it adds nothing to Records and pushes no output
 * itself.
 */
using rsb;

namespace QbXmlRequests {
    //The procedure class for procedureexecutenonquery.
	internal class StoredProcedureOperation : QbRequestBuilder, IRequestProcessor {
		public void Execute(RequestContext context) {
			Context = context;
			Message = context.MB();
			
			FlagHelper.Dg(context.MO(), Message, false);

            ConnectionSettingsBuilder.ApplyConnectionParameters(context, Message);
			ConnectionSettingsBuilder.ApplyQbxmlVersion(context, Message);

            RunOperation(context);
		}
		
        public void RunOperation(RequestContext context) {
			string operationName = context.TF("operationname");
			Records.Clear();
            ((RequestProcessor)(object) context).EY(QbRequestBuilder.KeyCache.G(operationName), Message);
		}

		public string BuildDescriptor() {
			InfoBuilder info = new InfoBuilder();
			info.MP("<rsb:info                     desc='Executes a stored procedure.'>");
			info.MP("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
			info.MP("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.MP("<output name='id'             desc='Id of the returned entity.' />");
			info.MP("<output name='*'              desc='Entities may be returned with many values.' />");
			info.MP("</rsb:info>");
			string result = info.ToString();
			return result;
		}

	}
}
