/*
 * Sends an item receipt add request built from the request context. Execute fills the request
 * header, then processInvoice maps the header fields and takes one of two paths: with no
 * writetofile input it prepares and submits the request, then writes defaults, custom fields and
 * the response back into the context; otherwise it writes the full request XML to a file. Any
 * exception is rethrown wrapped in ProcessingException.
 */
using System;
using System.Data.Odbc;
#region Namespaces

#endregion

namespace QuickBooksAdapter
{
	internal class ItemReceiptRequest : ItemReceiptXmlBuilder, IRequestHandler
	{
		#region Interface Method

		public void Execute(RequestContext ambleInput)
		{

			RequestMessage outWrapper = new RequestMessage();
			try {
				setXmlReqHead(ambleInput, outWrapper);
				processInvoice(ambleInput, outWrapper);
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

		private void processInvoice( RequestContext ambleInput, RequestMessage outWrapper ) {
			this.ApplyHeaderFields( ambleInput, outWrapper );
			setDebugOutput( ambleInput, "ItemReceiptAdd", null );
			if (StringHelper2.IsEmpty(ambleInput.GetInput("writetofile"))) {
				try {
					outWrapper.Prepare();
					processRq3( outWrapper );
				} catch (System.Exception except) {
					throw new ProcessingException(except);
				} finally {
					// This is in finally so the request XML is logged as debug output even when
					// Prepare or processRq3 throws.
					this.setDebugOutput( ambleInput, null, outWrapper.GetXml() );
				}
				setDefaultValue( ambleInput, "ItemReceiptAdd", null );
				ApplyCustomFields( ambleInput, outWrapper );
				ReadResponse( ambleInput, outWrapper );
			} else {
				outWrapper.Config("FullRequest=True");
				this.writeToFile( ambleInput, outWrapper.GetXml());
			}
		}

		protected internal override int GetRequestVersion() {
			int strRet = 0;
			return strRet;
		}

		#endregion
	}
}
