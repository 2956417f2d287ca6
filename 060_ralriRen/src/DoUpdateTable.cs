/*
 * Sends an Update request for one entity record to an MSCRM endpoint and reports the outcome on
 * the caller's message. DoOperation keeps the input message, applies the common attributes and
 * calls PreformUpdate. PreformUpdate fills the SOAP body template with the entity name, the
 * attribute XML and the escaped id. It posts the result either as a SOAP 1.2 operation or as a
 * plain HTTP post with an envelope header in front. While the response is parsed, Update passes
 * each element path to XMLEvent, which sets success and sends the message on the UpdateResponse
 * element, or sets failure on a fault seen before that.
 */
using System;
using System.Data;
using System.Security;
using System.Threading;
using rsseldenu.utilities;
using rsseldenu;
using rsbin;

namespace ralriRen
{
	/// <summary>
	/// The input message and the result flag live in fields, so an instance carries one operation's
	/// state from DoOperation through the response callbacks.
	/// </summary>
	internal class DoUpdateTable : HttpCore, IOperation
	{
		/// <summary>
		/// Set when UpdateResponse is seen, so a later fault element cannot turn the reported
		/// success into failure.
		/// </summary>
		private bool doneResult = false;
		/// <summary>
		/// Kept by DoOperation because XMLEvent writes the result values onto this message and
		/// sends it.
		/// </summary>
		private BInputUMessage user;

		/// <summary>
		/// SOAP body and closing envelope tag: {0} is the entity logical name, {1} the attribute
		/// elements and {2} the escaped record id; on the non-SOAP 1.2 path the envelope header is
		/// prepended to this text.
		/// </summary>
		private static string template = @"
  <soap:Body>
      <Update xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"">
         <entity xmlns:b=""http://schemas.microsoft.com/xrm/2011/Contracts"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
            <b:Attributes xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
{1}
            </b:Attributes>
            <b:EntityState i:nil=""true""/>
            <b:FormattedValues xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic""/>
            <b:Id>{2}</b:Id>
            <b:LogicalName>{0}</b:LogicalName>
            <b:RelatedEntities xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic""/>
         </entity>
      </Update>
   </soap:Body>
</soap:Envelope>";
	
		/// <summary>
		/// Returns the operation's self-description as XML: its inputs, with required flags and
		/// defaults, and its single id output.
		/// </summary>
		public string StatusInformation()
		{
			UTL.UTLString ret = new UTL.UTLString();
			ret.Append("<rsb:info                    desc='Updates a given entity in MSCRM.'>");
			ret.Append(StatusShared.CommonOps);
			ret.Append("<input name='entityset'      desc='The entity set to add to.' required='true' />");
			ret.Append("<input name='id'             desc='Id or guid of the item that is being updated.' required='true' />");
			ret.Append("<input name='primarykey'     desc='The primary key name for MSCRM V4.0' />");
			ret.Append("<input name='propertyname#'  desc='The name of a property to insert.' />");
			ret.Append("<input name='propertyvalue#' desc='The value of the property to insert. Use the index# to match the name and data.' />");
			ret.Append("<input name='propertytype#'  desc='The type of property you are inserting. For example, Edm.String.' />");
			ret.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			ret.Append("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + 
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + 
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + 
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + 
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + 
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + 
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + 
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			ret.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + 
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + 
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + 
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + 
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			ret.Append("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			ret.Append("");
			ret.Append("<output name='id'            desc='Id of the entity.' />");
			ret.Append("</rsb:info>");
			string ad = ret.ToString();
			
			return ad;
		}

		/// <summary>
		/// The message is stored before anything else because response parsing reports through it,
		/// and the common attributes are applied before the update is built.
		/// </summary>
		public void DoOperation(BInputUMessage dinput)
		{
			user = dinput;
			DoCommonAttributes(dinput);
			PreformUpdate(dinput);
		}

		protected internal void PreformUpdate(BInputUMessage dinput)
		{
			// A missing or empty id aborts with a CoreException before any request is formed.
			string id = dinput.GetValue(SBA.Id);
			if (id.IsNullOrEmpty())
				throw util.BuildException("CoreException", "The Id attribute is null or empty");

			string executeOp = HttpCore.GetOperationNode(_operationExpr);

			// The entity set is mapped to an entity name for the LogicalName element, and the
			// attribute XML comes from the input's property fields.
			string credXmlNode = GetAttributesForUpdate(dinput, StatusShared.GetEntityName(dinput.GetValue(SBA.EntitySet)), HttpCore.GetUpdateAttributes(dinput), id);
			
			// SOAP 1.2 passes an Update SOAP action together with the body alone; otherwise the
			// envelope header built from the header input is concatenated in front of the body.
			if (_useSoap12)
				DoHttpOperation(HttpCore.ConstructSoapOperation(_url, executeOp, HttpCore.GetSoapAction("Update", false), credXmlNode));
			else
				DoHttpOperation(StatusShared.ConstructHttpOperation(_url, null, executeOp, GetEnvelopeHeader(dinput.GetValue(SBA.Header), "Update", executeOp, false) + credXmlNode));
		}
		
		private string GetAttributesForUpdate(BInputUMessage dinput, string objectType, string entityType, string id)
		{
			// The attribute XML arrives in the parameter named entityType and fills {1}. The id is
			// escaped, so an id such as a&b is sent as a&amp;b.
			string str = string.Format(template, objectType, entityType, SecurityElement.Escape(id));
			return str;
		}
		
		public override void Update(string resource, string resp, string last, bool eos)
		{
			// XMLEvent sees the current element path before the base class continues; if XMLEvent
			// throws, base.Update is skipped for that call.
			try
			{
				// currentElement accumulates xml elements as we descend down through them. When it equals
				// one of the values we are looking for, we will parse certain elements. We can parse
				// other elements such as just the soap element in the Update() method.
				XMLEvent(currentElement.ToString(), RequestResponse, RequestResponseNs.ToString());

				// Keep calling
				base.Update(resource, resp, last, eos);
			}
			catch (Exception xmle)
			{
				// Something went wrong with the parsing.
				if (parseException.IsNullOrEmpty())
				{
					// Only the first parse failure is recorded. Later exceptions leave the stored
					// message unchanged, and none is rethrown.
					parseException = UTL.UTLString.Format("The XML could not be parsed: {0}", util.ExceptionsMessages(xmle));
				}
			}
		}

		protected internal void XMLEvent(string resource, string arg, string ns)
		{
			// Paths are compared in lower case, so /Envelope/Body/UpdateResponse matches in any
			// casing.
			if (resource.ToLower().Equals("/envelope/body/updateresponse"))
			{
				doneResult = true;

				// Get the id and update it in the user object.
				user.SetValue(SBA.Id, user.GetValue(SBA.Id));
				user.SetValue("success", "true");
				// The result is sent from inside the parse callback, and the id output is the same
				// id that was sent.
				user.Send();
			}
			else if (resource.ToLower().Equals(SBA.FaultElement) && !doneResult)
			{
				// A fault only records failure; nothing is sent on this branch.
				user.SetValue("success", "false");
			}
		}
	}
}
