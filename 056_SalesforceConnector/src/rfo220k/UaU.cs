/*
 * Downloads the successful, failed or unprocessed records of a bulk ingest job as delimited text
 * and writes one output row per record. qr reads JobId, columnDelimiter and recordState from the
 * query, maps the state to a path segment and sets one flag, then requests the v43.0 jobs/ingest
 * URL. ParseResults splits the reply and WriteRecord writes fields chosen by that flag. An HQa
 * failure where connection.D() is 404 is rethrown as SUN.
 */
namespace rfo220k
{
	internal class UaU:UCH,Him
	{
		private string jobId;
		private string columnDelimiter;
		private bool isSuccessful=false;
		private bool isFailed=false;
		private bool isUnprocessed=false;
		public void qr(RvR context)
		{
			((HXQ)this).J=context;
			SND query=((SeC)((HXQ)this).J.XN("query")).e().Bo();
			jobId=Hae.Wv(query,"JobId");
			columnDelimiter=Hae.Wv(query,"columnDelimiter");
			string recordState=Hae.Wv(query,"recordState");
			if(Htv.gj(jobId)){throw new RtL("500",new string[1]{"JobId"});}
			if(Htv.gj(columnDelimiter)){throw new RtL("500",new string[1]{"ColumnDelimiter"});}
			if(Htv.gj(recordState)){throw new RtL("500",new string[1]{"RecordState"});}
			// For example, "failed" sets the segment failedResults and isFailed. Any value other
			// than the three named states throws.
			if(Htv.MD(recordState,"successful"))
			{
				recordState="successfulResults";isSuccessful=true;
			}else if(Htv.MD(recordState,"failed"))
			{
				recordState="failedResults";isFailed=true;
			}
			else if(Htv.MD(recordState,"unprocessed"))
			{
				recordState="unprocessedRecords";isUnprocessed=true;
			}
			else
			{throw UKR.v("","The record type {0} is invalid. Set RecordState value to one of SUCCESSFUL, FAILED or UNPROCESSED.",new object[1]{recordState});}
			D(context);
			string url=UOQ.h(fly,0,fly.IndexOf("/Soap/"))+"/data/v43.0/jobs/ingest/"+jobId+"/"+recordState;
			HXU request=new HXU(context.pF());
			request.Eg(url);request.SI("application/json; charset=UTF-8");request.Y("text/csv");request.SE("Bearer "+flx);
			HUN connection=new HUN(request);
			try{string response=new HXS().P(connection);ParseResults(response);}
			catch(HQa ex){HandleError(connection,ex);}
			finally{connection.U();}
		}
		private void HandleError(HUN connection,HQa error)
		{
			if(connection.D()==404)
			{
				throw new SUN(error.O());
			}
			throw error;
		}
		private void ParseResults(string response)
		{
			string delimiter=",";
			// Named delimiters map to single characters, and any other value falls back to a
			// comma.
			if(Htv.MD(columnDelimiter,"BACKQUOTE")){delimiter="`";}else if(Htv.MD(columnDelimiter,"CARET"))
			{delimiter="^";}else if(Htv.MD(columnDelimiter,"PIPE")){delimiter="|";}
			else if(Htv.MD(columnDelimiter,"SEMICOLON")){delimiter=";";}else if(Htv.MD(columnDelimiter,"TAB"))
			{delimiter="\t";}
			HQU csv=new HQU(response,delimiter,"\n",true);
			Rzm rows=csv.S(0,-1);
			Rzm headers=csv.A();
			if(rows!=null&&rows.A()>=csv.m())
			{
				// Starting at 1 skips row 0.
				int rowIndex=1;
				for(;rowIndex<rows.A();rowIndex++)
				{
					((HXQ)this).J.pr().Is("*");
					UOf originalRow=new UOf();
					// Successful and failed results lead with two fields, Id and Created or Error
					// and Id, so the original row starts at column 2. Unprocessed rows have no
					// leading fields and start at 0.
					int firstColumn=isUnprocessed?0:2,columnIndex=firstColumn;
					for(;columnIndex<headers.A();columnIndex++)
					{
						Rzm row=(Rzm)rows.g(rowIndex);
						originalRow.IG(row.g(columnIndex));
						// Fields are rejoined with commas whatever delimiter was read, and no
						// comma follows the last header column.
						if(columnIndex<headers.A()-1)
						{
							originalRow.IG(",");
						}
					}
					WriteRecord(rows,rowIndex,originalRow);
				}
			}
		}
		private void WriteRecord(Rzm rows,int rowIndex,UOf originalRow)
		{
			// The fields depend on the flag: successful writes Id and Created, failed writes
			// Error, Id and Created "false", and unprocessed writes only Created "false". JobId,
			// RecordState and ColumnDelimiter are written on every row.
			if(isSuccessful)
			{
				((HXQ)this).J.Eq("Id",(string)((Rzm)rows.g(rowIndex)).g(0));
				((HXQ)this).J.Eq("Created",(string)((Rzm)rows.g(rowIndex)).g(1));
				((HXQ)this).J.Eq("RowFromOriginalCSV",originalRow.ToString());
			}
			else if(isFailed)
			{
				((HXQ)this).J.Eq("Error",(string)((Rzm)rows.g(rowIndex)).g(0));
				((HXQ)this).J.Eq("Id",(string)((Rzm)rows.g(rowIndex)).g(1));
				((HXQ)this).J.Eq("Created","false");
				((HXQ)this).J.Eq("RowFromOriginalCSV",originalRow.ToString());
			}
			else if(isUnprocessed){((HXQ)this).J.Eq("Created","false");((HXQ)this).J.Eq("RowFromOriginalCSV",originalRow.ToString());}
			((HXQ)this).J.Eq("JobId",jobId);
			((HXQ)this).J.Eq("RecordState",isSuccessful?"Successful":isFailed?"Failed":isUnprocessed?"Unprocessed":"");
			((HXQ)this).J.Eq("ColumnDelimiter",columnDelimiter);
			((HXQ)this).J.pM();
		}
		public string WC()
		{
			string result=null;
			return result;
		}
	}
}
