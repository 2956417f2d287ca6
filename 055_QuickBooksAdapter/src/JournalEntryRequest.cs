/*
 * Sends a journal entry add request built from the request context. Execute sets up the request,
 * and processRq uses the base class to map the header and the line items. It then either submits
 * the request and publishes the returned entry, its custom fields and its lines as output, or
 * writes the full request XML to a file when writetofile is set. GetRequestVersion returns 0,
 * which selects the insert path in the base class's line mapping.
 */
using System;
using System.Data.Odbc;
#region Namespaces

#endregion

namespace QuickBooksAdapter
{
	internal class JournalEntryRequest : JournalEntryRequestBase, IRequestHandler
	{
		#region Interface Method

		public void Execute(RequestContext ambleInput)
		{
			IRequestBuilder outWrapper = new IRequestBuilder();
			try {
				setXmlReq(ambleInput, outWrapper);
				processRq(ambleInput, outWrapper);
			} catch (System.Exception except) {
				throw new ProcessingException(except);
			}

		}

		public string GetRequestName()
		{
		   string strRet = "";
		   return strRet;

		}

		#endregion

		#region Method

		private void processRq( RequestContext ambleInput, IRequestBuilder outWrapper ) {
			this.MapHeaderFields( ambleInput, outWrapper );
			MapLineItems( ambleInput, outWrapper );
			setDebugOutput( ambleInput, "JournalEntryAdd", null );
			if (StringHelper2.IsEmpty(ambleInput.GetInput("writetofile"))) {
				try {
					outWrapper.Prepare();
					this.ProcessRq2( outWrapper );
				} catch (System.Exception except) {
					throw new ProcessingException(except);
				} finally {
					// This is in finally so the request XML is logged even when Prepare or
					// ProcessRq2 throws.
					this.setDebugOutput( ambleInput, null, outWrapper.GetXml() );
				}
				setDefaultValue( ambleInput, "JournalEntryAdd", null );
				this.AddCustomFields( ambleInput, outWrapper );
				this.QueryRecords( ambleInput, outWrapper );
			} else {
				outWrapper.Config("FullRequest=True");
				this.writeToFile( ambleInput, outWrapper.GetXml());
			}
		}

		#endregion
		protected internal override int GetRequestVersion() {
			int strRet = 0;
			return strRet;
		}

	}
}
