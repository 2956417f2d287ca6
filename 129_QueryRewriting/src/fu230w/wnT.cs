using System;
namespace fu230w{
/// <summary>
/// Represents the message provider for the driver's error messages.
/// </summary>
internal class wnT:R{private RKZ<string,string> messages=null;
protected internal wnT(){this.messages=new RKZ<string,string>();messages.fn("{0} column is required in INSERT statement.","{0} column is required in INSERT statement.");messages.fn("{0} operator is not supported.","{0} operator is not supported.");messages.fn("{0} is required in WHERE clause.","{0} is required in WHERE clause.");messages.fn("{0} connection parameter is required.","{0} connection parameter is required.");messages.fn("Invalid Datetime format specified (\" + {0} + \")","Invalid Datetime format specified (\" + {0} + \")");}
public string j(string locale,string message){string result=message;if(locale.Equals(qn.c)){string translated=this.messages.P(message);if(!DK.cr(translated)){result=translated;}}
return result;}
/// <summary>
/// Builds an error object from the message dictionary.
/// </summary>
/// <param name="code">Error code.</param>
/// <param name="message">Message text.</param>
/// <param name="args">Arguments to message.</param>
/// <returns>An error object</returns>
public static cG N(string code,string message,params object[] args){cG error=qn.e(k,code,message,args);return error;}
public static wnT k=new wnT();}}
