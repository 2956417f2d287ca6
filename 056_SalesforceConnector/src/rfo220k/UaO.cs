/*
 * Fetches a report from the v36.0 REST path and turns its JSON into output rows. When
 * customReportPostData is set it is sent as the body; otherwise a plain request is made. The
 * parser drives Vp, VN and Vj, which keep state in the in* flags and fill rows, columnLabels and
 * detailColumns. qr then builds a header from detailColumns and emits one row per collected row.
 */
namespace rfo220k
{
	internal class UaO:UCH,Him,HUL,HSi
	{
		internal string rowsElement="rows";
		/// <summary>
		/// The quoted dash, kept with its quotes, marks an empty cell.
		/// </summary>
		internal string emptyValue="\"-\"";
		internal bool inRows=false;
		internal bool inDataCells=false;
		internal bool inLabel=false;
		private bool inAmount=false;
		private bool allColumns=false;
		internal bool inColumnInfo=false;
		internal bool inColumnLabel=false;
		internal bool inDetailColumns=false;
		public static string ReportsPath="services/data/v36.0/analytics/reports/";
		internal Rzm rows=new Rzm();
		internal Rzm currentRow=null;
		internal Rfm<string,string> columnLabels=new Rfm<string,string>();
		internal string currentColumn=null;
		internal Rzm detailColumns=new Rzm();
		public string WC()
		{
			string result=null;
			return result;
		}
		public void qr(RvR context)
		{
			string reportId=context.XW("ReportId");
			if(Htv.gj(reportId)){throw UKR.v("300","The attribute {0} is required by {1}.",new object[2]{"ReportId","GetCustomReportRest"});}
			if(Htv.gj(context.XW("sessionid"))||Htv.gj(context.XW("serverurl"))){this.S(context);}else{fly=context.XW("serverurl");flx=context.XW("sessionid");}
			string reportUrl=context.XW("reportUrl"),serverUrl=fly;
			int index=serverUrl.IndexOf("salesforce.com/");
			serverUrl=UOQ.h(serverUrl,0,index+"salesforce.com/".Length);
			// Any non-empty allcolumns value enables capture of amount values.
			allColumns=!Htv.gj(context.XW("allcolumns"));
			if(Htv.gj(reportId)){throw new HtR("Unable to get customer report, please fill the report ID.");}
			if(Htv.gj(reportUrl)){reportUrl=serverUrl;}
			if(!reportUrl.EndsWith("/")){reportUrl+="/";}
			// No includeDetails query is added, e.g.
			// ".../services/data/v36.0/analytics/reports/00O1".
			reportUrl+=ReportsPath;reportUrl=reportUrl+reportId;
			HXU request=new HXU(context.pF());
			request.Eg(reportUrl);
			// JSON is declared for both sending and receiving, because post data may be sent.
			request.Y("application/json");request.SI("application/json");request.SE("Bearer "+flx);request.SJ("json");
			HUN connection=new HUN(request);
			string response=null;
			try
			{
				string postData=context.XW("customReportPostData");
				// Post data switches the call from P to h on HXS after passing the body to
				// connection.Y.
				if(!Htv.gj(postData))
				{
					connection.Y(postData);response=new HXS().h(connection);
				}
				else{response=new HXS().P(connection);}
				HUY parser=new HUY();
				parser.x(false);
				parser.A(this);
				parser.T(response);
				RzD columns=new RzD();
				int i=0;
				// Column i of the header is named by the label of detailColumns[i], looked up in
				// columnLabels and passed through HQX.f.
				for(;i<detailColumns.A();i++)
				{
					string column=detailColumns.g(i).ToString(),label=HQX.f(columnLabels.h(column));
					columns.T(label,(object)i);
				}
				RWB output=context.pr();
				output.Ir(true);
				for(i=0;i<rows.A();i++)
				{
					Rzm values=new Rzm(),row=(Rzm)rows.g(i);
					int j=0;
					// Only the first detailColumns.A() cells of each row are copied as strings.
					for(;j<detailColumns.A();j++)
					{
						string value=row.g(j).ToString();
						values.Add((object)value);
					}
					// The header is set again before every row is written.
					output.IV(columns);output.Io(values);context.pM();
				}
			}
			finally{connection.U();}
		}
		/// <summary>
		/// "\"-\"" becomes empty and one pair of outer quotes is stripped. A label value starts a
		/// new cell. An amount value overwrites the last cell, so with allcolumns set the amount
		/// replaces the preceding label.
		/// </summary>
		public void VN(string value)
		{
			if(UOQ.x(value,emptyValue))
			{
				value="";
			}
			else if(value.Length>=2&&value.StartsWith("\"")&&value.EndsWith("\"")){value=UOQ.h(value,1,value.Length-1);}
			if(inLabel)
			{this.currentRow.Add((object)value);}else if(inAmount){this.currentRow.R(this.currentRow.A()-1,(object)value);}
			if(inColumnLabel)
			{
				// Only the first label after a key is stored, because currentColumn is cleared
				// afterwards.
				if(currentColumn!=null){columnLabels.oX(currentColumn,value);}currentColumn=null;
			}
			if(inDetailColumns){detailColumns.Add((object)value);}
		}
		public void VH()
		{
		}
		public void Vp(string name)
		{
			if(UOQ.x(name,rowsElement)){inRows=true;}
			if(inRows)
			{
				if(UOQ.x(name,"dataCells")){inDataCells=true;this.currentRow=new Rzm();}
			}
			if(inDataCells)
			{
				if(UOQ.x(name,"label")){inLabel=true;}else if(allColumns&&UOQ.x(name,"amount")){inAmount=true;}
			}
			// Inside detailColumnInfo, elements other than dataType and label name a column key,
			// and label starts its label text.
			if(UOQ.x(name,"detailColumnInfo"))
			{
				inColumnInfo=true;
			}
			else if(inColumnInfo&&!UOQ.x(name,"dataType")&&!UOQ.x(name,"label"))
			{currentColumn=name;}else if(inColumnInfo&&UOQ.x(name,"label"))
			{
				inColumnLabel=true;
			}
			if(UOQ.x(name,"detailColumns")){inDetailColumns=true;}
		}
		public void Vj(string name)
		{
			if(UOQ.x(name,rowsElement)){inRows=false;}
			if(inRows)
			{if(UOQ.x(name,"dataCells")){inDataCells=false;rows.Add((object)this.currentRow);this.currentRow=null;}}
			if(inDataCells)
			{
				if(UOQ.x(name,"label")){inLabel=false;}else if(UOQ.x(name,"amount")){inAmount=false;}
			}
			if(UOQ.x(name,"detailColumnInfo"))
			{
				inColumnInfo=false;
			}
			if(inColumnInfo&&UOQ.x(name,"label")){inColumnLabel=false;}
			if(UOQ.x(name,"detailColumns")){inDetailColumns=false;}
		}
		public void VI(string name)
		{
		}
		public void VB()
		{
		}
		public void VX(string name)
		{
		}
	}
}
