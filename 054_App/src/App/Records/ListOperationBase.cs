/*
 * Shared setup for record operations. Initialize binds the request context, loads its parameters,
 * registers where error messages and statuses sit in JSON replies, and applies the connection
 * parameters.
 */
namespace App.Records {
internal class ListOperationBase {
protected internal RequestContext Context=null;
protected internal ParameterCollection Parameters=null;
protected internal ConnectionSettings Connection;
protected internal ParameterSetList<ParameterCollection> ParameterSetList=new ParameterSetList<ParameterCollection>();
public ListOperationBase(){
}
protected internal void Initialize(RequestContext context){
this.Context=context;
Parameters=context.wu();
PropertyChecker.IE(context.nw(),Parameters,false);
ParameterCollection parameters=Parameters;
string[] paths=new string[]{
"/json/detail"
,"/json/error_message/"
,"/json/errors/*/message"
}
;string[] messagePaths=paths;
paths=new string[]{
"/json/status"
,"/json/error/"
}
;
PropertyChecker.Ih(parameters,messagePaths,paths);
// Must run after Parameters is assigned, since ApplyConnectionParameters writes into it;
// Connection is then read from the same context entry that method used.
ConnectionParameters.ApplyConnectionParameters(context,Parameters);
Connection=(ConnectionSettings)context.dZ("connection");
}
protected internal static void SetDefaultListParameters(ParameterCollection parameters){
parameters.Eu("resource","lists");
parameters.Eu("method","GET");
parameters.Eu("fields","lists.id,lists.name");
parameters.Eu("columns","id,name");
parameters.Eu("columnxpaths","id,name");
parameters.Eu("aggregates","");
parameters.Eu("aggregatexpaths","");
parameters.Eu("xpath","lists");
parameters.Eu("multiitemresponse","true");
// The defaults page through lists from offset 0, 1000 at a time.
parameters.Eu("offset","0");
parameters.Eu("count","1000");
}
}
}
