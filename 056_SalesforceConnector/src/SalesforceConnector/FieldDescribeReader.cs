/*
 * Turns a remote object's JSON describe response into column metadata for the OrderItemsRest
 * table. Run sends a GET to the DescribeUrl option, with the SessionId sent as a bearer token and
 * JSON for both content headers. It gives the JsonReader the paths /json and /json/fields and
 * passes this object to it as the IResponseHandler. MapRow takes one field's attributes from the
 * bag that context.IN() returns and derives the column name, key flags, data type, size and
 * read-only state. The same uniquenames list goes to MakeUniqueName for every field of the
 * instance.
 */
using System;
using System.Data.Common;


using System.Web;


namespace  SalesforceConnector {
/* * Service to back exposed columns of predefined table OrderItemsRest.
 */
internal class FieldDescribeReader : SalesforceCommand, IOperation, IResponseHandler  {
    /* * Track unique column names for this table.
     */
    private readonly ItemList<string>  uniquenames= new ItemList<string>();

    /* * Retrieve metadata about the table specified in the batch.
     */
public    void Run( IExecutionContext  batch) {
		
		Initialize (batch);

		HttpRequest r= new HttpRequest(  requestOptions);
		r.XN(   requestOptions.Gk( "DescribeUrl"));
		r.II(   "Bearer "+   requestOptions.Gk( "SessionId"));
		r.Ib(   "application/json");
		r.m(   "application/json");
	
	    JsonReader  handler =  new JsonReader(  batch);

		// Both the document root and its fields array are listed, so the reader walks the describe
		// body down to each field entry.
		ItemList<string> paths = new ItemList<string>();
    	paths.Add( "/json");
    	paths.Add( "/json/fields");

	    handler.hl( paths);

	    handler.n(  (IResponseHandler) this);

	    
		    BulkHttpRequest w= new BulkHttpRequest( r, handler, GetDecoderReplacement(batch));
		    
		    w.Get();
	}

public void MapRow( IExecutionContext context) {

		IOptionBag  tableRow= context.IN();
		
		bool  logged= false;
		
		
		// Every attribute is copied into a local before tableRow.Ge(null) below, which is why all
		// the reads come first.
		string name =  tableRow.Gk( "name");
		string soaptype =  tableRow.Gk( "soaptype");
		string  type=  tableRow.Gk( "type");
		
		string  precision=  tableRow.Gk( "precision");
		string  scale=  tableRow.Gk( "scale");
		string digits=  tableRow.Gk( "digits");
		string updateable=  tableRow.Gk( "updateable");
		string createable=  tableRow.Gk( "createable");
		string maskType=  tableRow.Gk( "maskType");
		
		string  length=  tableRow.Gk( "length");
		
		/* * We are done reusing the row
		 */
		tableRow.Ge( null);

		
		context.su( "ColumnName",  MakeUniqueName( uniquenames,  name));
		
		// Only a field whose name passes ColumnPathHelper.TD against ID is given IsKey, isindexed
		// and IsUnique as true; every other field gets just IsKey false.
		if ( ColumnPathHelper.TD( name, "ID")) {
			context.su( "IsKey", "true");
			context.su( "isindexed", "true");
			context.su( "IsUnique", "true");
		} else {
			context.su( "IsKey", "false");
		}
		

		// The data type follows soaptype. Doubles carry precision and scale, and are then given
		// decimal with iscurrency when type is currency. Ints use digits as their precision. Any
		// unknown soap type falls to string and sets logged, which the size branch uses.
		if ( ColumnPathHelper.TD( soaptype, "xsd:double")) {
			context.su( "DataTypeName", "double");
			context.su( "NumericPrecision",  precision);
			context.su( "NumericScale",  scale);
			
			
			if (  "currency".Equals( type)) {
				context.su( "iscurrency", "true");
				context.su( "DataTypeName", "decimal");
			}
			
		} else if ( ColumnPathHelper.TD( soaptype, "xsd:boolean")) {
			context.su( "DataTypeName", "boolean");
		} else if ( ColumnPathHelper.TD( soaptype, "xsd:int")) {

			context.su( "DataTypeName", "int");
			context.su( "NumericPrecision",  digits);
			context.su( "NumericScale",  scale);
		
		} else if ( ColumnPathHelper.TD( soaptype, "xsd:date")) {
			context.su( "DataTypeName", "date");
		} else if ( ColumnPathHelper.TD( soaptype, "xsd:datetime")) {
			context.su( "DataTypeName", "datetime");
		} else if ( ColumnPathHelper.TD( soaptype, "xsd:time")) {
			context.su( "DataTypeName", "time");
			context.su( "DataTypeName", "time");
		} else {
			context.su( "DataTypeName", "string");
			logged = true;
		}
		
		
		// When Pd holds for neither length nor maskType, the length is raised to the minimum for
		// its mask: 11 for ssn or sin, 19 for creditCard, 13 for nino. For example, length 9 with
		// mask ssn gives ColumnSize 11, and length 20 stays 20.
		if ( !( SafeStringUtil.Pd( length) || SafeStringUtil.Pd( maskType))) {

			int lengthNumber = SafeStringUtil.yk( length, 2000);
			
			if ( (  "ssn".Equals( maskType) ||  "sin".Equals( maskType)) && lengthNumber < 11) {
				lengthNumber = 11;
			} else if ( "creditCard".Equals( maskType) && lengthNumber < 19) {
				lengthNumber = 19;
			} else if ( "nino".Equals( maskType) && lengthNumber < 13) {
				lengthNumber = 13;
			}
			
			context.su( "ColumnSize",  lengthNumber +  "");
		} else {
			/* * A handful of columns return 0 for length service, whereas no property value can be 0.
			 */
			if (  "0".Equals( length)) {
				// For a zero length, base64Binary fields get 7000000 and fields that fell back to
				// string get 2000. Any other zero-length field is given no ColumnSize here.
				if (  "xsd:base64Binary".Equals( soaptype)) {
					context.su( "ColumnSize", "7000000");
				} else if ( logged) {
					context.su( "ColumnSize", "2000");
				}
			} else if (  ColumnPathHelper.TD( type, "picklist")) {
				context.su( "ColumnSize", "255"+ "");
			} else {
				context.su( "ColumnSize",  length);
			}
		}

		// An updateable field is never read-only. Otherwise IsReadOnly is the negated createable
		// flag, so a field that can be created but not updated is still not marked read-only.
		if ( SafeStringUtil.yH( updateable, false)) {
			context.su( "IsReadOnly", "false");
		} else {
			context.su( "IsReadOnly",  SafeStringUtil.PY( !  SafeStringUtil.yH( createable, false)));
		}
		
		context.su( "IsCreateable",  createable);

		context.IM();
	}
	
public    string  GetName() {
		return null;
	}
}
}
