/*
 * Runs one of four OData operations, chosen by the exact, case-sensitive value of the
 * operationname input, and then emits the rows it produced. l maps the name to an operation
 * object, sets an id from S on cnn, clears cnl and passes the operation to request.co with this
 * instance; sp appends each item's w() result to cnl. ET returns the descriptor text for the
 * inputs and outputs.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace meltevik
{
	internal sealed class XcG 
	{ public XcG( )
	{
	}
		
		public string N = "";
		public string L = "";
	} 
	

	/// <summary>
	///  Odata: Any Operation
	/// </summary>
	internal class XcH : XBz , Qn , pL 
	{ public void sq( XHB request )
		{
			v( request );
			l( request );
		}
		
		
		public void l( XHB request )
		{
			Qn operation = null;
			
			 string operationName = this.Y.qL("operationname");
			
			if ( operationName.Equals("odataCreateAssociation") )
			{
				operation = new XpD();
			}
			else if ( operationName.Equals("odataListAssociations") )
			{
				operation = new Xpt();
			}
			else if ( operationName.Equals("odataRemoveAssociation") )
			{
				operation = new Xpp();
			}
			else if ( operationName.Equals("odataSearch") )
			{
				operation = new XpB();
			}
			
			// call the appropriate operation.
			cnn.SetAttr("id" , this.S( false , cnn ));
			
			// cnl is emptied before co runs, so the rows emitted afterwards are only the ones sp
			// collected for this operation.
			cnl.Clear();
			request.co( operation , cnn , this );
			
			// Three of the four names contain Association and use this class's w; only odataSearch
			// goes through the base w.
			if ( ! operationName.Contains("Association") )
			{
				base.w();
			}
			else {
				w();
			}
		}
		
		public new void w( )
		{
			 // acquire the connection settings.
			 XfS service = (XfS) this.Y.ac("language.service");
			 XUz connection = service.qJ("_connection");
			 


			for (int index = 0; index < cnl.w(); index++)
			{
				XjU result = (XjU) cnl.K(index);
				
				// Each collected result is copied into a fresh row from Y.qs() through C and g,
				// and Y.qp() then emits it, giving one output row per result in cnl order.
				XjU row = ((XkG) this.Y.qs()).w();
				
				row.C( result.K() );
				row.g( result.v() );
				
				this.Y.qp();
			}
		}
		
		public string ET()
		{
			XOa info = new XOa();
			info.ah("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>" );
			info.ah("<input name='operationname'   desc='The name of the operation being executed.' required='true' />" );
			info.ah("<input name='*'               desc='Inputs may vary for various operations.' />" );
			info.ah("<output name='id'             desc='Id of the returned entity.' />" );
			info.ah("<output name='*'              desc='Entities may be returned with many values.' />" );
			info.ah("</rsb:info>" );
			string result = info.ToString();
			return result;
		}
		
		
		public void sp( XUz item )
		{
			// capture metadata properties.
			 XjU result = ((XkG) item).w();
			cnl.Add(result);
		}
		
	} 
	

}
