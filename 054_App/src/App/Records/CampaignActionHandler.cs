/*
 * Builds a hand-written JSON body for campaign schedule and test actions, stores it as postdata,
 * and hands the parameters to a CampaignActionRequest. The body depends only on whether the
 * resource ends in /schedule or /test. Any other resource is sent with no postdata. EscapeJson
 * keeps test addresses and the send type from breaking the JSON strings.
 */
using System;

namespace App.Records {
internal class CampaignActionHandler:ListOperationBase,IOperation {
public void Execute(RequestContext context){
Initialize(context);
Connection.e(context.dc("constraintType"),context.dc("operationName"));
PropertyChecker.IE(context.nw(),Parameters,false);
string resource=Parameters.kR("resource");
bool notSchedule=resource==null||!resource.EndsWith("/schedule");
string[] parts;
if(!notSchedule){
DateValue scheduleTime=DateValue.A(Parameters.kR("ScheduleTime"),false,true);
string scheduleText=scheduleTime.b("",false);
string timewarp=Parameters.kR("Timewarp");
string batchCount=Parameters.kR("BatchCount");
string batchDelay=Parameters.kR("BatchDelay");
// && binds tighter than ||, so the request is rejected when Nv reads Timewarp as true and XE is
// false for BatchDelay or BatchCount.
notSchedule=!PropertyChecker.Nv(timewarp,false)||PropertyChecker.XE(batchDelay)&&PropertyChecker.XE(batchCount);
if(!notSchedule){
throw new MailChimpException("MailChimpError","Either Timewarp or BatchCount and BatchDelay can be specified, not both.");
}
// A batch_delivery object is written when XE is false for either batch value; otherwise the body
// ends with "batch_delay":"false".
parts=new string[]{
"{\"schedule_time\":\""
,scheduleText
,"\",\"timewarp\":\""
,PropertyChecker.Nv(timewarp,false)?"true":"false"
,"\","
,!PropertyChecker.XE(batchDelay)||!PropertyChecker.XE(batchCount)?"\"batch_delivery\": {\"batch_delay\":"+PropertyChecker.b(batchDelay,1)+",\"batch_count\":"+PropertyChecker.b(batchCount,1)+"}":"\"batch_delay\":\"false\""
,"}"
}
;
string postData=string.Concat(parts);
Parameters.Eu("postdata",postData);
}
else{
bool notTest=resource==null||!resource.EndsWith("/test");
if(!notTest){
string testEmails=Parameters.kR("TestEmails");
string sendType=Parameters.kR("SendType");
string[] emails=PropertyChecker.ID(testEmails,true,",");
TextAppender emailList=new TextAppender();
emailList.ka("[");
foreach(string email in emails){
if(emailList.P()>1){
emailList.ka(",");
}
emailList.ka("\""+EscapeJson(email)+"\"");
}
emailList.ka("]");
parts=new string[]{
"{\"test_emails\":"
,emailList.ToString()
,",\"send_type\":\""
,EscapeJson(sendType.ToLower())
,"\"}"
}
;
string postData=string.Concat(parts);
Parameters.Eu("postdata",postData);
}
}
context.Ot(new CampaignActionRequest(),Parameters);
}
public string Describe(){
string description="";
return description;
}
private static string EscapeJson(string value){
if(value==null){
return "";
}
System.Text.StringBuilder sb=new System.Text.StringBuilder(value.Length);
foreach(char c in value){
switch(c){
case '"':
sb.Append("\\\"");
break;
case '\\':
sb.Append("\\\\");
break;
default:
if(c<' '){
sb.Append("\\u").Append(((int)c).ToString("x4"));
}else{
sb.Append(c);
}
break;
}
}
return sb.ToString();
}
}
}
