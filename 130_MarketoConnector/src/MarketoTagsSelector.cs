/*
 * Lists Marketo tags through the SOAP API, returning each tag's Type and Value. Execute either
 * parses ResponseXML given as input or, when that is empty, sends a GetTags envelope whose filter
 * comes from BuildTagFilter and the SOAPWhere input. Rows are read at the tag element, with the
 * tag's value items as the value path. HandleResponse then copies the values_stringitem column
 * into a 'value' column for each row, or keeps the row as fault data after a reported SOAP fault.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security;

using System.Xml.XPath;

namespace MarketoConnector
{
	class MarketoTagsSelector: SoapRequestBuilder, ActionBase, ISoapHandler
	{

		/// <summary>
		/// Stays -1 until the first row is handled; the column index found then is reused for every
		/// later row.
		/// </summary>
		protected internal Int32 ValueColumnIndex = -1;
		
		//=============================
		public String Describe()
		{
		StringAccumulator _ = new StringAccumulator();

      _.fD("<rsb:info                                desc='Performs a SELECT on Marketo Tags.' >");
      _.fD(SoapRequestBuilder.NamespaceDeclaration);
      _.fD("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");																
      _.fD("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");																
      _.fD("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");																
      _.fD("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
      _.fD("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");      
      _.fD("<output name='Type'                      desc='The tag type.' />");
      _.fD("<output name='Value'                     desc='The tag value.' />");      						
      _.fD("</rsb:info>");
      
      String s = _.ToString();
      return s;
		}
	
	
		//=============================
		public void Execute(ExecutionContext context)
		{
		Context2 = context;

		// A non-empty ResponseXML skips authentication, envelope building and the request
		// entirely.
		String response = StringSplitter.Y(context.Dk("ResponseXML"),"");
		
		String rowPath = @"/Envelope/Body/successGetTags/result/tagList/tag";		
		String valuePath = @"/Envelope/Body/successGetTags/result/tagList/tag/values/stringItem";

		if( StringSplitter.uV(response) )
			{
			//-------
			UserId = StringSplitter.Y(context.Dk("UserID"),"");
			EncryptionKey = StringSplitter.Y(context.Dk("EncryptionKey"),"");

			String operation = context.Dk("SOAPOperation");
	
				
			//-------
			String endpoint = StringSplitter.Y(context.Dk("SOAPEndpoint"),"");						
			
			SoapClient = new HttpRequestClient(context.DB());
			SoapClient.u(endpoint);
			SoapClient.I("application/xml");
			SoapClient.K("UTF-8");
			
			StringAccumulator body = new StringAccumulator();

		// Only GetTags adds a params element; any other SOAPOperation value leaves the envelope
		// body empty.
		if( operation.Equals("GetTags") )
			{
			
			// The element name joins the params prefix with the operation name, giving for example
			// ns1:paramsGetTags.
			body.fD("<ns1:params").fD(operation).fD(">");

			body.fD(BuildTagFilter(StringSplitter.Y(context.Dk("SOAPWhere"),"")));

			body.fD("</ns1:params").fD(operation).fD(">"); 
	
			rowPath = @"/Envelope/Body/successGetTags/result/tagList/tag";		
			valuePath = @"/Envelope/Body/successGetTags/result/tagList/tag/values/stringItem";
			}
			
			String envelope = BuildEnvelope(body.ToString());
			this.SoapClient.R(envelope);
			
			try 
				{
				response = this.SoapClient.b();
				}
			catch(ConnectorException ex)
				{
				// Request failures are passed to ThrowFault together with the response text and
				// the 'MarketoTags' label.
				ThrowFault(this,ex, this.SoapClient.F(),"MarketoTags");
				}
				
			}
				
		ReportWriter writer = new ReportWriter(context);
		writer.n(this);
		writer.A(true);
		writer.b(false);
		writer.E(valuePath);
		
		writer.A(response, new JsonPathMap(),rowPath,true);
		
		HttpRequestClient.T();
		
		}
		
		
		//------------------------
		public String BuildTagFilter(String filter)
		{
		StringAccumulator xml = new StringAccumulator();
		
		// An empty filter yields an empty string, so the request carries no tagList.
		if( filter.Length > 0 )
			{
			ParameterMap<String,String> values = new ParameterMap<String,String>();
			ParameterMap<String,String> operators = new ParameterMap<String,String>();
	
			ParseColumnSpec(filter, values, operators);

			String tagType = StringSplitter.Y(values.A("Type"),"");
			values.b("Type");

			String[] tagValues = new String[0];
			if( values.ContainsKey("Value") )
				{
				// Value accepts only the EQ operator, and several values are separated by '|': a
				// filter value 'A|B' produces two stringItem elements.
				if( ! operators.A("Value").ToUpper().Equals("EQ") ) { throw new ConnectorException("MarketoOpsTags","Invalid operator. Value must be specified using the '=' operator."); }
				tagValues = StringSplitter.Ki(values.A("Value"),"|");
				values.b("Value");
				}
			
			//--------------
			if( ( tagType.Length > 0 ) || ( tagValues.Length > 0 ) )
				{

				xml.fD("<tagList>");

				xml.fD("<tag>");
				if( tagType.Length > 0 )
					{
					// Type is checked for the EQ operator only when it is non-empty, so an empty
					// Type never triggers this error.
					if( ! operators.A("Type").ToUpper().Equals("EQ") ) { throw new ConnectorException("MarketoOpsTags","Invalid operator. Type must be specified using the '=' operator."); }
					xml.fD("<type>").fD(SecurityElement.Escape(tagType)).fD("</type>");					
					}
					
				if( tagValues.Length > 0 )
					{
					xml.fD("<values>");
					for (Int32 index = 0; index < tagValues.Length; index++)							
						{
						xml.fD("<stringItem>").fD(SecurityElement.Escape(tagValues[index])).fD("</stringItem>");
						}					
					xml.fD("</values>");
					}
				xml.fD("</tag>");
				
				
				xml.fD("</tagList>");							
				}

			// Any entries still counted in values after Type and Value are handled are reported,
			// with their keys, as invalid filter columns.
			if( values.S() > 0 )
				{
				throw new ConnectorException("MarketoOpsTags","Invalid filter columns specified: " + JoinKeys(values));
				}

			}
		
		String result = xml.ToString();
		
		return result;
		}
		
		
		//------------------------		
		public void HandleResponse(ExecutionContext context)
		{
		if( this.FaultReported )
			{
			this.FaultData = context.DJ();
			}
		else		
			{
			JsonResponse row = context.DJ();

			// The lookup by name happens once; later rows reuse the cached index.
			if( ValueColumnIndex < 0 )
				{
				ValueColumnIndex = row.fr("values_stringitem");
				}
				
			row.Jv("value",row.CG(ValueColumnIndex));
			context.DC();
			}
		}
		
	}
}
