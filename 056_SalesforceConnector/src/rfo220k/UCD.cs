/*
 * Requests the describe endpoint of one report and writes one output row per detail column, giving
 * its name, mapped data type and internal name. qr builds the URL from reportUrl or the trimmed
 * server root, sends flx as a Bearer token, and hands itself to an HXC parser through g before
 * calling J. While J runs, oL fills columns, and qr reads columns only after J returns.
 */
namespace rfo220k
{
	internal class UCD:UCH,Him,HXf
	{
		private readonly Sge<UCD.ColumnInfo> columns=new Sge<UCD.ColumnInfo>();
		/// <summary>
		/// labelIndex and dataTypeIndex start at -1 and are resolved from the first parsed row.
		/// </summary>
		private int labelIndex=-1;
		private int dataTypeIndex=-1;
		public void qr(RvR context)
		{
			if(Htv.gj(context.XW("sessionid"))||Htv.gj(context.XW("serverurl"))){this.S(context);}else{fly=context.XW("serverurl");flx=context.XW("sessionid");}
			string reportUrl=context.XW("reportUrl"),reportId=context.XW("reportId"),serverUrl=fly;
			int index=serverUrl.IndexOf("salesforce.com/");
			serverUrl=UOQ.h(serverUrl,0,index+"salesforce.com/".Length);
			if(Htv.gj(reportId)){throw new HtR("Unable to get customer report, please fill the report ID.");}
			// When reportUrl is empty the server root is used. A trailing slash is added so the
			// path joins cleanly, giving root +
			// "services/data/v29.0/analytics/reports/<id>/describe".
			if(Htv.gj(reportUrl)){reportUrl=serverUrl;}
			if(!reportUrl.EndsWith("/")){reportUrl+="/";}
			reportUrl+="services/data/v29.0/analytics/reports/";
			reportUrl+=reportId+"/describe";
			HXU request=new HXU(context.pF());
			request.Eg(reportUrl);
			request.SE("Bearer "+flx);
			request.Sq("UsePlatformHTTPClient=false");
			request.SJ("json");
			HUN connection=new HUN(request);
			try
			{
				string response=new HXS().P(connection);
				HXC parser=new HXC(context);
				parser.S(true);
				parser.l(false);
				parser.PP(false);
				parser.PB(true);
				parser.g(this);
				parser.J(response,"/json/reportExtendedMetadata/detailColumnInfo/*");
				RWB output=context.pr();
				output.Ir(true);
				RzD outputColumns=new RzD();
				// The output columns are fixed at columnname 0, datatype 1 and internalname 2, and
				// the dE calls below write to these positions.
				outputColumns.T("columnname",(object)0);outputColumns.T("datatype",(object)1);outputColumns.T("internalname",(object)2);output.IV(outputColumns);output.Io(new Rzm());
				UOO<UCD.ColumnInfo> enumerator=columns.g();
				try
				{
					for(;enumerator.MoveNext();)
					{UCD.ColumnInfo column=enumerator.Current;output.dE(0,column.Name);output.dE(1,column.DataType);output.dE(2,column.InternalName);context.pM();}
				}
				finally{if(enumerator!=null){((System.IDisposable)enumerator).Dispose();}}
			}
			finally{connection.U();}
		}
		public void oL(RvR context)
		{
			RWB row=context.pr();
			// The lookup repeats only while either index is still -1.
			if(labelIndex==-1||dataTypeIndex==-1){labelIndex=row.IM("label");dataTypeIndex=row.IM("datatype");}
			string label=row.Iy(labelIndex);
			// A row whose label is null adds no column. When dataTypeIndex is -1, the type falls
			// back to "string" before mapping.
			if(label!=null){string dataType=dataTypeIndex!=-1?row.Iy(dataTypeIndex):"string";columns.Add(new UCD.ColumnInfo(HQX.f(label),MapDataType(dataType),row.Iy("json:repeatelementname")));}
		}
		/// <summary>
		/// currency maps to double and date and datetime stay as they are; anything else becomes
		/// string, so "percent" gives "string". A null reportType throws on Equals.
		/// </summary>
		private string MapDataType(string reportType)
		{
			string type="string";
			if(reportType.Equals("currency")){type="double";}else if(reportType.Equals("date"))
			{type="date";}else if(reportType.Equals("datetime")){type="datetime";}
			string result=type;
			return result;
		}
		public string WC()
		{
			string result=null;
			return result;
		}
		public sealed class ColumnInfo
		{
			public string Name;
			public string DataType;
			public string InternalName;
			public ColumnInfo(string name,string dataType,string internalName)
			{
				Name=name;DataType=dataType;this.InternalName=internalName;
			}
		}
	}
}
