/*
 * Asks the SOAP getDeleted call for records of one object type deleted between two dates, then
 * writes one row per record with Id and DeletedDate. qr checks the three inputs, sets up the UKX
 * caller I, sends the sObjectType, startDate and endDate body, and passes the reply to an HPL
 * parser given this object. oL collects each matched record into deletedRecords, which qr writes
 * only after O returns.
 */
namespace rfo220k
{
	internal class UCz:UCH,Him,HXg
	{
		private Rze<UCz.DeletedRecord> deletedRecords=new Rze<UCz.DeletedRecord>();
		public string WC()
		{
			string result=null;
			return result;
		}
		public void qr(RvR context)
		{
			// Each missing input throws a QueryException error before any request is built.
			if(Htv.gj(context.XW("objecttype"))){throw UKR.v("QueryException","The 'objecttype' input attribute must be specified.",new object[0]);}
			if(Htv.gj(context.XW("startdate"))){throw UKR.v("QueryException","The 'startdate' input attribute must be specified.",new object[0]);}
			if(Htv.gj(context.XW("enddate"))){throw UKR.v("QueryException","The 'enddate' input attribute must be specified.",new object[0]);}
			((HXQ)this).J=context;
			I=new UKX(context);
			if(Htv.gj(context.XW("sessionid"))||Htv.gj(context.XW("serverurl"))){this.S(context);}else{fly=context.XW("serverurl");flx=context.XW("sessionid");}
			I.Q(true);
			I.c(b(context));
			I.x(fly);
			I.D("getDeleted");
			I.e(this.k(context,flx));
			f(context,I,context.XW("calloptionsclient"));
			UOf body=new UOf();
			body.IG("<sObjectType>");body.IG(context.XW("objecttype"));body.IG("</sObjectType>");
			body.IG("<startDate>");body.IG(HQv.S(context.XW("startDate")).oV().oa("yyyy-MM-dd'T'HH:mm:ssZ"));body.IG("</startDate>");
			body.IG("<endDate>");body.IG(HQv.S(context.XW("endDate")).oV().oa("yyyy-MM-dd'T'HH:mm:ssZ"));body.IG("</endDate>");
			I.g(body.ToString());
			I.Y();
			HPL parser=new HPL(context);
			parser.Q("text/xml; charset=utf-8");
			parser.T(this);
			string response=I.R();
			// The path selects the deletedRecords elements inside getDeletedResponse/result.
			parser.O(response,"/soapenv:Envelope/soapenv:Body/getDeletedResponse/result/deletedRecords");
			context.pr().Is("*");
			foreach(UCz.DeletedRecord record in deletedRecords)
			{context.Eq("Id",record.GetId());context.Eq("DeletedDate",record.GetDeletedDate());context.pM();}
		}
		public void oL(RvR context)
		{
			// The Id and DeletedDate of each parsed row are kept in arrival order for qr to write.
			string id=context.pr().Iy("Id"),deletedDate=context.pr().Iy("DeletedDate");
			deletedRecords.Add(new UCz.DeletedRecord(id,deletedDate));
		}
		/// <summary>
		/// Pairs a record id with its deletion date, with no setters.
		/// </summary>
		public sealed class DeletedRecord
		{
			private string id;
			private string deletedDate;
			public DeletedRecord(string id,string deletedDate)
			{
				this.id=id;this.deletedDate=deletedDate;
			}
			public string GetId()
			{
				string result=id;
				return result;
			}
			public string GetDeletedDate()
			{
				string result=deletedDate;
				return result;
			}
		}
	}
}
