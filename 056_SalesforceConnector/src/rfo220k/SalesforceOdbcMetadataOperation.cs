/*
 * Sets up the connector's shared configuration and its supporting types. UNO's static constructor
 * stores UNU in the shared settings D, applies the common option set from l, maps upper-case
 * operation names to handler types in fjd and registers query functions with SSe. k builds a chain
 * of HYj layers for each connection. UNH chooses result columns from the bulk option, UNS reads
 * bulk-API options before handing off to its base class, and UNR makes extra tables whose names
 * end in _queryall, or in _columnsubset plus a two-character range. UNU applies l again to a fresh
 * settings object that it registers as "soql", and picks that entry from a connection flag.
 */
namespace rfo220k {
	using System;
	using System.Data.Odbc;
	using System.Data.SqlTypes;
	using Microsoft.Win32;
	using System.Management;
	using System.Windows.Forms;
	
	using rfo220k;
	using sfm731k;
	using System.Web;
	
	internal class UNO {
		/// <summary>
		/// Maps upper-case operation names to the types that handle them. It is filled only by the
		/// static constructor, so lookups must use the exact upper-case keys.
		/// </summary>
		public static Rfm<string, Type> fjd = new Rfm<string, Type>();
		public static Rfm<string, Type> d = null;
		
		public static SWW	D=new SWW();
		
		/// <summary>
		/// Passed as a whole to SWD.q in l. It covers the date-part names, the aggregates and a few
		/// other functions.
		/// </summary>
		public static string[] fje		= new string[]{"CONVERTCURRENCY","CALENDAR_MONTH","CALENDAR_QUARTER","CALENDAR_YEAR","DAY_IN_MONTH","DAY_IN_WEEK","DAY_IN_YEAR","DAY_ONLY","FISCAL_MONTH","FISCAL_QUARTER","FISCAL_YEAR","HOUR_IN_DAY","WEEK_IN_MONTH","WEEK_IN_YEAR","SUM","AVG","MIN","MINDATE","MAX","COUNT","COUNT_DISTINCT","TOLABEL","DISTINCT"};
		
		public static string[] T		= new string[]{"CALENDAR_MONTH","CALENDAR_QUARTER","CALENDAR_YEAR","DAY_IN_MONTH","DAY_IN_WEEK","DAY_IN_YEAR","DAY_ONLY","FISCAL_MONTH","FISCAL_QUARTER","FISCAL_YEAR","HOUR_IN_DAY","WEEK_IN_MONTH","WEEK_IN_YEAR"};

		/// <summary>
		/// Each HYj wraps the one before it, starting from SgH over null. When kind is SWK.e an
		/// extra RLY layer sits between SfD and SSj. Both HzD and HDN are built over the same
		/// chain, and UCH.v(connection) picks which one is returned.
		/// </summary>
		public static HYj k(HBg connection,SWK kind){
			if(kind==SWK.e){
				HYj root = new SgH(connection,(HYj) null);
				HYj wrapped = new SfD(connection,root);
				HYj extended=new RLY(connection,wrapped);
				HYj chained=new SSj(connection,extended);
				HYj standard = new HzD(connection,chained);
				HYj alternate = new HDN(connection,chained,new UKS());
				HYj result=UCH.v(connection)?alternate:standard;
				return result;
			}
			else{
				HYj root = new SgH(connection,(HYj) null);
				HYj wrapped = new SfD(connection,root);
				HYj chained=new SSj(connection,wrapped);
				HYj standard = new HzD(connection,chained);
				HYj alternate = new HDN(connection,chained,new UKS());
				HYj result=UCH.v(connection)?alternate:standard;
				return result;
			}
		}
		
		/// <summary>
		/// Writes the option set shared by UNO.D and by UNU's "soql" settings. It takes any SWW, so
		/// callers can add more options after it, as UNU.HE does.
		/// </summary>
		public static void l(SWW settings){
			settings.n(SWD.Kc,true);
			settings.n(SWD.Ba,typeof(UNH));
			settings.n(SWD.bq,typeof(UNR));
			settings.n(SWD.bf,true);
			settings.n(SWD.W,"SOQL","ExternalIdColumn","SFRealtionshipType","JobId","RecordType","ColumnDelimiter","FilterScope");
			settings.n(SWD.Br,"*");
			settings.n(SWD.a,true);
			settings.n(SWD.gf,"User,Password");
			settings.n(SWD.el,"CreateReportSchema.RSB","CreateSchema.RSB");
			// Two timestamp patterns that differ only in the zone suffix: a literal Z or an
			// offset.
			settings.n(SWD.b,"yyyy-MM-dd'T'HH:mm:ss.fffZ","yyyy-MM-dd'T'HH:mm:ss.fffzzz");
			settings.n(SWD.I,true);
			settings.n(SWD.U,"DisplayName=label","InternalName=internal","SalesforceType=sf_type", "IsExternalId=externalId","IsPolymorphic=isPolymorphic","IsIdLookup=idLookup");
			settings.n(SWD.e,"DisplayName=label","DisplayNamePlural=labelPlural","InternalName=internal","SupportGetDeleted=SupportGetDeleted","IsQueryable=queryable");
			settings.n(SWD.f,"SystemModstamp", "LastModifiedDate", "CreatedDate", "LoginTime");
			settings.n(SWD.X,true);
			settings.n(SWD.T,true);
			settings.n(SWD.q,fje);
			settings.n(SWD.g,true);
			settings.n(SWD.r,SBC.h("RightJoin,RemoveDistinctIfColumnUnique,UniqueAlias"));
			settings.n(SWD.Hr,true);
			settings.n(SWD.u,new UNS());
			settings.n(SWD.Jr,SRO.N);
			settings.n(SWD.t,typeof(UmC));
			settings.n(SWD.B,new string[]{"User"});
			settings.n(SWD.gr,true);
			settings.n(SWD.Er,true);
			settings.n(SWD.Dq,false);
			settings.n(SWD.Cr,true);
		}
	
		/// <summary>
		/// D gets its SWD.h entry before l runs, so that entry is in place before the common
		/// options are applied.
		/// </summary>
		static UNO(){
			UNO.D.n(SWD.h,typeof(UNU));
					
			l(UNO.D);
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.CREATETABLE",typeof(UNN));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.ALTERTABLE",typeof(UNj));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.DROPTABLE",typeof(UNW));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.EXECUTEOPERATION",typeof(UNz));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.CREATESCHEMA",typeof(UNB));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.LISTCOLUMNS",typeof(UmX));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.TESTCONNECTION",typeof(Uev));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.SELECT",typeof(Uma));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.ADD",typeof(UNP));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.UPDATE",typeof(Uei));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.GETDELETED",typeof(UmO));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.DELETE",typeof(UNm));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.LISTTABLES",typeof(Umt));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.LISTVIEWS",typeof(UmY));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.UPLOADATTACHMENT",typeof(UeW));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.UPLOADDOCUMENT",typeof(Uez));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.UPLOADCONTENTDOCUMENT",typeof(UeD));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.DOWNLOADATTACHMENT",typeof(UNa));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.DOWNLOADDOCUMENT",typeof(UNv));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.DOWNLOADCONTENTDOCUMENT",typeof(UNK));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.GETFORMULAS",typeof(UmH));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.QUERYBATCH",typeof(UmB));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.RETRIEVE",typeof(UmN));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.DEPLOY",typeof(UNe));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.DEPLOYDETAILS",typeof(UNC));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.CREATEREPORTSCHEMA",typeof(UNL));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.LISTINDEXES",typeof(Umj));
			UNO.fjd.oX("MELMETRO.SALESFORCEADOOPS.PICKLISTVALUES",typeof(Umg));
			// The date-part functions all take the same arguments. CONVERTCURRENCY and TOLABEL
			// differ from them only in the second argument.
			SSe.A(new HCz("CONVERTCURRENCY",7,1,1,false));
			SSe.A(new HCz("TOLABEL",16,1,1,false));
			SSe.A(new HCz("CALENDAR_MONTH",11,1,1,false));
			SSe.A(new HCz("CALENDAR_QUARTER",11,1,1,false));
			SSe.A(new HCz("CALENDAR_YEAR",11,1,1,false));
			SSe.A(new HCz("DAY_IN_MONTH",11,1,1,false));
			SSe.A(new HCz("DAY_IN_WEEK",11,1,1,false));
			SSe.A(new HCz("DAY_IN_YEAR",11,1,1,false));
			SSe.A(new HCz("FISCAL_MONTH",11,1,1,false));
			SSe.A(new HCz("FISCAL_QUARTER",11,1,1,false));
			SSe.A(new HCz("FISCAL_YEAR",11,1,1,false));
			SSe.A(new HCz("HOUR_IN_DAY",11,1,1,false));
			SSe.A(new HCz("WEEK_IN_MONTH",11,1,1,false));
			SSe.A(new HCz("WEEK_IN_YEAR",11,1,1,false));
		}
	}

	internal sealed class UNH : SRY, SSv {
		private HBg connection;
		/// <summary>
		/// Two fixed column sets, picked per call by Ku. Ku returns these same static arrays to
		/// every caller.
		/// </summary>
		private static SWe[] bulkColumns = new SWe[] { new SWe("AffectedRows", 16, 255), new SWe("BatchId", 16, 30), new SWe("JobId", 16, 30), new SWe("TableName", 16, 255), new SWe("Id", 16, 255) };
		private static SWe[] defaultColumns = new SWe[] { new SWe("Status", 16, 30), new SWe("Id", 16, 30) };

		public SWe[]	Ku(){
			// The "usebulkapi" option defaults to false, so the two-column Status/Id layout is
			// used unless bulk mode is turned on.
			if(this.connection.Fo("usebulkapi",false))
				return bulkColumns;
			else
				return defaultColumns;	
		}
		
		public void Wq(HBg value){
			connection=value;
		}
		
		public HBg tB(){return connection;}
	}
	

	internal sealed class UNS: SjQ {
        private bool useBulkApiV1 = false;

		public UNS():base(SjQ.i){}
		
		/// <summary>
		/// Option reads that throw HQa are swallowed, so each local keeps its default. useBulkApiV1
		/// is a field, not a local, and it is only reassigned when its line runs.
		/// </summary>
		public override int Vr(HBg connection,SDv query){
			var directQuery=false;
			var useBulkApi=false;
			var bulkApiVersion="v1";
			try{
				
				directQuery=Htv.Mb(connection.EI(""),false);
				useBulkApi=Htv.Mb(connection.EI("usebulkapi"),useBulkApi);
				bulkApiVersion=Htv.Mv(connection.EI("BulkAPIVersion"),"v1");
				useBulkApiV1=useBulkApi && Htv.MD(bulkApiVersion,"V1");
			 } catch (HQa) {}
			// These checks run only in bulk mode without a direct query. A query whose J().h() is
			// null always calls P(). Otherwise e() is called only when the bulk version matches
			// "V1". In every case the base Vr gives the result.
			if(useBulkApi && !directQuery){
				var queryInfo=query.J();
				if(queryInfo.h()==null)
				  P();
				else if(useBulkApiV1)
				  e();
			}
			var result=base.Vr(connection,query);
			return result;
		}	
	}
	
	internal class UNR : SUO, SSv{
		private HBg connection;
		/// <summary>
		/// Columns with these names are always kept in a column-subset table, whatever their first
		/// letter.
		/// </summary>
		public static string[] W = new string[]{"ID","SystemModstamp","LastModifiedDate","CreatedDate","LoginTime","IsDeleted","SOQL","ExternalIdColumn"};
	    private bool phantomTables;

		/// <summary>
		/// Builds the table description for a synthetic table, or returns null when PhantomTables
		/// is off or the name has no valid suffix. A name ending in _queryall becomes a VIEW over
		/// its base table with other:usequeryall=true. A column-subset table keeps its base table's
		/// type.
		/// </summary>
		public SDW FV(string catalog,string schema,string table){
			if(!phantomTables)
				return null;
			var extraProperties=new Rfm<string,string>();
			String tableType=null;
			String baseTable;
			String description;
			if(IsQueryAllTable(table)){
				// The suffix is cut by length only. For example, "Lead_QueryAll" has 13
				// characters, so 9 are removed and the base table is "Lead".
				baseTable=UOQ.h(table,0,table.Length-"_queryall".Length);
				tableType="VIEW";
				description="Performs queries against "+baseTable+" that return deleted and archived records";
				extraProperties.oX("other:usequeryall","true");
			}
			else{
				var range=GetColumnRange(table);
				if(Htv.gj(range))
					return null;
				baseTable=UOQ.h(table,0,table.Length-("_columnsubset".Length+range.Length));
				description="Subset of columns available in "+baseTable;
			}
			var baseInfo=Hae.f(connection,catalog,schema,baseTable,true,true);
			if(tableType==null)
			  tableType=baseInfo.l();
			var properties=new Sge<string>();
			// Base properties are copied as a flat list of alternating name and value. An extra
			// property whose key matches the lower-cased name overrides the base value and is
			// removed, so the loop below appends only the extras not already used.
			foreach(var name in baseInfo.Gu()){
				var key=name.ToLower();
				String value;
				if(extraProperties.ContainsKey(key)){
					value=extraProperties.h(key);
					extraProperties.P(key);
				}
				else{
					value=baseInfo.HM(name);}
				properties.Add(name);
				properties.Add(value);
			}
			var remaining=Htv.dy(extraProperties);
			while(remaining.aC()){
				var key=(String)remaining.au();
				properties.Add(key);
				properties.Add(extraProperties.h(key));
			}
			return new SDW(catalog,schema,table,tableType,baseInfo.v(),description,false,properties);
		}
		
		/// <summary>
		/// The base table's columns are filtered by the range and renumbered from 1 with no gaps.
		/// They are then rebuilt under the synthetic table's catalog, schema and name. An empty or
		/// missing base column list gives null.
		/// </summary>
		public SWe[] Fo(string catalog,string schema,string table){
			if(!phantomTables)
				return null;
			String baseTable;
			 String range=null;
			if(IsQueryAllTable(table))
			  baseTable=UOQ.h(table,0,table.Length-"_queryall".Length);
			else{
				 range=GetColumnRange(table);
				if(Htv.gj(range))
				  return null;
				 baseTable=UOQ.h(table,0,table.Length-("_columnsubset".Length+range.Length));
			}
			 var columns=connection.sr(catalog,schema,baseTable);
			if(columns==null || columns.Length==0)
			  return null;
			 var result=new HWX();
			int ordinal=1;
			foreach(var column in columns){
				if(range!=null && !IsInColumnRange(column.n(),range))
				  continue;
				result.P(CreateColumn(column,ordinal,catalog,schema,table));
				++ordinal;
			}
			return result.e();
		}
		
		public void Wq(HBg value){
			connection=value;
			// PhantomTables is read here only, so it must be set before FV or Fo is called.
			phantomTables=Htv.MX(connection.EI("PhantomTables"),false);
		}
		
		public HBg tB(){return connection;}
		
		/// <summary>
		/// The column is copied field for field, but with the new ordinal and table identity.
		/// </summary>
		private SWe CreateColumn(SWe column,int ordinal,String catalog,String schema,String table){
			var result=SWe.r(column,ordinal,catalog,schema,table,null,column.n(),null,column.U(),column.m(),column.x(),column.l(),column.A(),
			column.b(),column.FJ(),column.Fg(),column.Fv(),column.Fe(),column.Fn(),column.FU(),column.Fm(),column.Fx());
			return result;
		}
	
		private static bool IsQueryAllTable(String table){
			return table.ToLower().EndsWith("_queryall");
		}
		
		/// <summary>
		/// For example, "Account_columnsubsetAM" passes the length check, since it needs at least
		/// 15 characters. It ends with "_columnsubset" plus "AM". If both characters pass Htv.nr,
		/// the result is "am" and the base table becomes "Account".
		/// </summary>
		private static String GetColumnRange(String table){
			if(table.Length<"_columnsubset".Length+2)
				return null;
			var range=UOQ.k(table,table.Length-2);
			var suffix="_columnsubset"+range;
			if(!table.ToLower().EndsWith(suffix.ToLower()))
				return null;
			if(!Htv.nr(range[0]) || !Htv.nr(range[1]))
				return null;
			// The order check runs on the characters before they are lower-cased.
			if(!(range[0]<=range[1]))
				return null;
			return range.ToLower();
		}
		
		/// <summary>
		/// The column name is lower-cased and compared with the lower-cased range bounds. With
		/// range "am", "Name" starts with 'n' and is dropped, while "Amount" is kept.
		/// </summary>
		private static bool IsInColumnRange(String columnName,String range){
			if(Htv.gj(range))
				return true;
			if(Htv.MF(W,columnName)!=-1)
				return true;
			var first=columnName.ToLower()[0];
			return first>=range[0] && first<=range[1];
		}
		
		/// <summary>
		/// Checks only the name pattern. It does not check the PhantomTables setting.
		/// </summary>
		public static bool n(String table){
			return IsQueryAllTable(table) || !Htv.gj(GetColumnRange(table));
		}
		
	}
	
	internal class UNU : Sta {
	
		/// <summary>
		/// Starts from a fresh SWW rather than UNO.D, so setting SWD.wr here leaves the shared
		/// settings unchanged.
		/// </summary>
		public override void HE(){
	  var settings= new SWW();
			UNO.l(settings);
			settings.n(SWD.wr,true);
			h("soql",settings);
		}
		
		/// <summary>
		/// Returns "soql", the entry registered in HE, when Htv.MX reads the connection value as
		/// true. Otherwise it returns "default".
		/// </summary>
		protected internal override String HL(){
			return Htv.MX(this.tB().EI(""),false)?"soql":"default";
		}
	}
}
