/*
 * Builds an MSCRM 4.0 style Update for one record, in which the entity type is given through
 * xsi:type and the record id sits inside an element named after the table's primary key.
 * DoOperation keeps the message, applies the common attributes and calls PreformUpdate.
 * PreformUpdate checks the id, validates the primary key, fills the template and posts it after
 * the envelope header. During response parsing, Update forwards each element path to XMLEvent,
 * which sets success and sends on UpdateResponse, or sets failure on a fault seen before success.
 */
using System;
using System.Security;
using System.Xml;
using rsseldenu.utilities;
using rsseldenu;
using rsbin;

namespace ralriRen
{
	/// <summary>
	/// The message and doneResult fields carry state from DoOperation to the response callbacks
	/// that OperationHandler drives.
	/// </summary>
	internal class DoUpdateTable2007 : OperationHandler, IOperation
	{
		/// <summary>
		/// Kept so XMLEvent can write the result onto this message and send it.
		/// </summary>
		private BInputUMessage user;

		/// <summary>
		/// Returns the self-description, whose inputs include the primarykey value that this class
		/// requires.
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
		/// The message is stored first because the response callbacks depend on it.
		/// </summary>
		public void DoOperation(BInputUMessage dinput)
		{
			user = dinput;
			DoCommonAttributes(dinput);
			PreformUpdate(dinput);
		}

		protected internal void PreformUpdate(BInputUMessage dinput)
		{
			// The id is checked before the primary key, so a request lacking both reports the id.
			string id = dinput.GetValue(SBA.Id);
			if (id.IsNullOrEmpty())
				throw util.BuildException("CoreException", "The Id attribute is null or empty");

			// Update is given as the operation name together with the configured expression.
			string executeOp = GetNodeName(_operationExpr, "Update");

			string credXmlNode = GetAttributesForUpdate(dinput, StatusShared.GetEntityName(dinput.GetValue(SBA.EntitySet)), OperationHandler.GetUpdateAttributes(dinput), id);

			// The envelope header from the header input is prepended because the template starts
			// at soap:Body.
			DoHttpOperation(StatusShared.ConstructHttpOperation(_url, null, executeOp, GetEnvelopeHeader(dinput.GetValue(SBA.Header)) + credXmlNode));
		}

		private string GetAttributesForUpdate(BInputUMessage dinput, string objectType, string attributes, string id)
		{
			// A missing primary key is an error on this path and stops the request with a
			// CoreException.
			string primaryKey = dinput.GetValue(SBA.PrimaryKey);
			if (primaryKey.IsNullOrEmpty())
				throw util.BuildException("CoreException", "The primary key of the table should be set in MSCRM 4.0.");

			// Lowercasing turns AccountId into accountid, which then becomes the element name
			// web:accountid.
			string keyName = primaryKey.ToLower();
			try
			{
				// The key is spliced into tag names unescaped, so it must be a valid XML NCName. A
				// value such as "account id", with a space, fails and is rethrown as a
				// CoreException that names the original value.
				XmlConvert.VerifyNCName(keyName);
			}
			catch (XmlException)
			{
				throw util.BuildException("CoreException", "The primary key '{0}' is not a valid element name.", primaryKey);
			}

			// {0} fills xsi:type, {3} puts the escaped id inside the key element and {1} places
			// the attribute XML right after it; for example, key accountid with id 42 gives
			// <web:accountid>42</web:accountid> followed by the attributes.
			string str = string.Format(template, objectType, attributes, keyName, SecurityElement.Escape(id));
			return str;
		}

		public override void Update(string resource, string resp, string last, bool eos)
		{
			// XMLEvent runs before base.Update, and an exception from it skips base.Update for
			// that call.
			try
			{
				// currentElement accumulates xml elements as we descend down through them. When it equals
				// one of the values we are looking for, we will parse certain elements.
				XMLEvent(currentElement.ToString(), RequestResponse, RequestResponseNs.ToString());

				// Keep calling
				base.Update(resource, resp, last, eos);
			}
			catch (Exception xmle)
			{
				// Something went wrong with the parsing.
				if (parseException.IsNullOrEmpty())
				{
					// Only the first parse error message is kept, and the exception is not
					// rethrown.
					parseException = UTL.UTLString.Format("The XML could not be parsed: {0}", util.ExceptionsMessages(xmle));
				}
			}
		}

		protected internal void XMLEvent(string resource, string arg, string ns)
		{
			// The UpdateResponse path is matched in lower case, and the id output is the id that
			// was sent.
			if (resource.ToLower().Equals("/envelope/body/updateresponse"))
			{
				doneResult = true;

				user.SetValue(SBA.Id, user.GetValue(SBA.Id));
				user.SetValue("success", "true");
				user.Send();
			}
			else if (resource.ToLower().Equals(SBA.FaultElement) && !doneResult)
			{
				// Failure is recorded only when no success came first; nothing is sent here.
				user.SetValue("success", "false");
			}
		}

		/// <summary>
		/// Guards the fault branch so that success already reported is not turned into failure.
		/// </summary>
		private bool doneResult = false;

		/// <summary>
		/// {0} is the entity type, {1} the attribute XML, {2} the primary key element name and {3}
		/// the escaped id; the header and opening envelope come before this text.
		/// </summary>
		private static string template = @"
   <soap:Body>
      <web:Update>
         <web:entity xsi:type=""web:{0}"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
            <web:{2}>{3}</web:{2}>{1}
         </web:entity>
      </web:Update>
   </soap:Body>
</soap:Envelope>";
	}
}
