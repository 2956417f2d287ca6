using System;
namespace rqo150A
{
	internal abstract class WQz: WRU
	{
		private WFR reportDateMacro=null;
		private WFc reportPeriod=null;
		private WFQ accountFilter=null;
		private WFA entityFilter=null;
		private WFk itemFilter=null;
		private WFb classFilter=null;
		private WFP transactionTypeFilter=null;
		private WFc modifiedDateRange=null;
		private WFR modifiedDateMacro=null;
		private WFU detailLevel=null;
		private WFe postingStatus=null;
		private WFG includeAccounts=null;
		private WFi reportBasis=null;
		/// <summary>
		/// Built in o from the response text; LoadColumnTitles, WriteDataRows and both lookup
		/// helpers read through it.
		/// </summary>
		private lhD reader=null;
		private bool includeSubcolumns=false;
		private WAl reportCalendar=null;
		private WAR returnColumns=null;
		private WAR returnRows=null;
		/// <summary>
		/// Filled by LoadColumnTitles with one WAt per ColDesc and one "TitleData" entry per
		/// column.
		/// </summary>
		private ljh reportColumns=null;
		private ljh rowTypes=null;
		internal WFy V=null;
		internal WFo q=null;
		internal WFN dds=null;
		internal ljh U=new ljh();
		private static string unknownCharMarker="\u00A1\u00A4 ";
		/// <summary>
		/// Writes the subclass's own elements right after the opening request tag.
		/// </summary>
		protected abstract void Sz(lNb sb);
		protected abstract string SS();protected virtual string I(string version)
		{
			lNb sb=new lNb();
			sb.SN("<?xml version=\"1.0\" ?>");
			sb.SN("<?qbxml version=\""+(lGD.BI(version)?"3.0":version)+"\" ?>");
			sb.SN("<QBXML>");
			sb.SN("<QBXMLMsgsRq onError=\"stopOnError\">");
			sb.SN("<"+SS()+"Rq>");
			Sz(sb);
			// The period is written only if it exists, its Su returns true, and there is either no
			// macro or a macro whose T() is still the WFW.D object it was built with. Otherwise
			// the macro, when present, is written instead, so the two never both appear.
			bool skip=reportPeriod==null||!reportPeriod.Su()||reportDateMacro!=null&&!((object)reportDateMacro.T()==(object)WFW.D);
			if (!skip)
			{
				reportPeriod.r(sb);
			}
			else
			{
				skip=reportDateMacro==null;
				if (!skip)
				{
					reportDateMacro.r(sb);
				}
			}
			// The block order below fixes the element order inside the request, so new filters
			// belong where the request format expects them.
			skip=accountFilter==null;
			if (!skip)
			{
				accountFilter.r(sb);
			}
			skip=entityFilter==null;
			if (!skip)
			{
				entityFilter.r(sb);
			}
			skip=itemFilter==null;
			if (!skip)
			{
				itemFilter.r(sb);
			}
			skip=classFilter==null;
			if (!skip)
			{
				classFilter.r(sb);
			}
			skip=transactionTypeFilter==null;
			if (!skip)
			{
				transactionTypeFilter.r(sb);
			}
			// Same period-versus-macro choice for the modified-date filter.
			skip=modifiedDateRange==null||!modifiedDateRange.Su()||modifiedDateMacro!=null&&!((object)modifiedDateMacro.T()==(object)WFW.D);
			if (!skip)
			{
				modifiedDateRange.r(sb);
			}
			else
			{
				skip=modifiedDateMacro==null;
				if (!skip)
				{
					modifiedDateMacro.r(sb);
				}
			}
			skip=detailLevel==null;
			if (!skip)
			{
				detailLevel.r(sb);
			}
			skip=postingStatus==null;
			if (!skip)
			{
				postingStatus.r(sb);
			}
			skip=q==null;
			if (!skip)
			{
				q.r(sb);
			}
			skip=dds==null;
			if (!skip)
			{
				dds.r(sb);
			}
			skip=!includeSubcolumns;
			if (!skip)
			{
				sb.SN("<IncludeSubcolumns>true</IncludeSubcolumns>");
			}
			skip=reportCalendar==null;
			if (!skip)
			{
				reportCalendar.r(sb);
			}
			skip=returnRows==null;
			if (!skip)
			{
				returnRows.r(sb);
			}
			skip=returnColumns==null;
			if (!skip)
			{
				returnColumns.r(sb);
			}
			for (int index=0; index<U.r(); index++)
			{
				((WFm)U.J(index)).r(sb);
			}
			skip=includeAccounts==null;
			if (!skip)
			{
				includeAccounts.r(sb);
			}
			skip=V==null||!V.o();
			if (!skip)
			{
				V.r(sb);
			}
			skip=reportBasis==null;
			if (!skip)
			{
				reportBasis.r(sb);
			}
			sb.SN("</"+SS()+"Rq>");
			sb.SN("");
			sb.SN("</QBXML>");
			string request=sb.ToString();
			return request;
		}
		protected internal void o(lty input)
		{
			r(input);
			Sj();
			zF connection=new zF();
			string conn=input.YC("conn");
			// conn and recordtofile apply only when lGD.BI returns false for them; recordtofile is
			// wrapped in double quotes inside the setting.
			bool isBlank=lGD.BI(conn);
			if (!isBlank)
			{
				connection.W(conn);
			}
			string recordToFile=input.YC("recordtofile");
			isBlank=lGD.BI(recordToFile);
			if (!isBlank)
			{
				connection.c("RecordToFile=\""+recordToFile+"\"");
			}
			string xml="";
			// Added on every run, as is AuthFlags=15 below.
			connection.c("IgnoreQBOEWarnings=True");
			string reqXml=input.YC("");
			connection.G(reqXml);
			connection.c("AuthFlags=15");
			dq(input, connection);
			// reqXml is also I's version argument, so when lGD.BI returns true for it the header
			// uses version 3.0.
			connection.T(I(reqXml));
			xml=connection.W();
			try
			{
				// Exceptions while creating or loading the reader are swallowed, and the three
				// writers below still run.
				reader=new lhD();
				reader.y(true);
				reader.E("CacheContent=true");
				reader.b(xml);
			}
			catch (Exception)
			{
			}
			LoadColumnTitles(input);
			WriteTitleRows(input);
			WriteDataRows(input);
		}
		/// <summary>
		/// Each setting is applied only when lGD.BI returns false for it. r never clears a field,
		/// so a second call keeps earlier values and may add to U.
		/// </summary>
		protected internal void r(lty input)
		{
			string reportPeriodValue=input.YC("reportperiod");
			string reportType=input.YC("reporttype");
			bool isBlank=lGD.BI(reportPeriodValue);
			if (!isBlank)
			{
				reportPeriod=new WFc("ReportPeriod", "FromReportDate", "ToReportDate");
				reportPeriod.D(reportPeriodValue);
			}
			string modifiedRange=input.YC("modifieddaterange");
			isBlank=lGD.BI(modifiedRange);
			if (!isBlank)
			{
				modifiedDateRange=new WFc("ReportModifiedDateRangeFilter", "FromReportModifiedDate", "ToReportModifiedDate");
				modifiedDateRange.D(modifiedRange);
			}
			string dateMacro=input.YC("reportdaterangemacro");
			// Date macros, detail level and posting status are skipped when reporttype is missing
			// or is PHYSICALINVENTORYWORKSHEET.
			isBlank=lGD.BI(dateMacro)||reportType==null||reportType.Equals("PHYSICALINVENTORYWORKSHEET");
			if (!isBlank)
			{
				reportDateMacro=new WFR(WFW.D, "ReportDateMacro");
				reportDateMacro.J(WFW.M(dateMacro));
			}
			string modifiedMacro=input.YC("modifieddaterangemacro");
			isBlank=lGD.BI(modifiedMacro)||reportType==null||reportType.Equals("PHYSICALINVENTORYWORKSHEET");
			if (!isBlank)
			{
				modifiedDateMacro=new WFR(WFW.D, "ReportModifiedDateRangeMacro");
				modifiedDateMacro.J(WFW.M(modifiedMacro));
			}
			string accountType=input.YC("accounttype");
			isBlank=lGD.BI(accountType);
			if (!isBlank)
			{
				accountFilter=new WFQ();
				accountFilter.h(WFF.jB(accountType));
			}
			// A list filter replaces any filter built from accounttype, because it assigns a new
			// WFQ; entitylists and itemlists do the same for their type filters.
			string accountLists=input.YC("accountlists");
			isBlank=lGD.BI(accountLists);
			if (!isBlank)
			{
				string type=input.YC("accountlisttype");
				accountFilter=new WFQ();
				accountFilter.F(WFD.E(type));
				accountFilter.o(accountLists);
			}
			string entityType=input.YC("entitytype");
			isBlank=lGD.BI(entityType);
			if (!isBlank)
			{
				entityFilter=new WFA();
				entityFilter.q(WFv.n(entityType));
			}
			string entityLists=input.YC("entitylists");
			isBlank=lGD.BI(entityLists);
			if (!isBlank)
			{
				string type=input.YC("entitylisttype");
				entityFilter=new WFA();
				entityFilter.F(WFD.E(type));
				entityFilter.o(entityLists);
			}
			string itemType=input.YC("itemtype");
			isBlank=lGD.BI(itemType);
			if (!isBlank)
			{
				itemFilter=new WFk();
				itemFilter.W(WFt.c(itemType));
			}
			string itemLists=input.YC("itemlists");
			isBlank=lGD.BI(itemLists);
			if (!isBlank)
			{
				string type=input.YC("itemlisttype");
				itemFilter=new WFk();
				itemFilter.F(WFD.E(type));
				itemFilter.o(itemLists);
			}
			string classLists=input.YC("classlists");
			isBlank=lGD.BI(classLists);
			if (!isBlank)
			{
				string type=input.YC("classlisttype");
				classFilter=new WFb("ReportClassFilter");
				classFilter.F(WFD.E(type));
				classFilter.o(classLists);
			}
			string transactionTypes=input.YC("transactiontypes");
			isBlank=lGD.BI(transactionTypes);
			if (!isBlank)
			{
				string[] types=lGD.SF(transactionTypes, ",");
				for (int index=0; index<types.Length; index++)
				{
					isBlank=lGD.BI(types[index].Trim());
					if (!isBlank)
					{
						transactionTypeFilter=new WFP();
						transactionTypeFilter.a(WFx.a(types[index].Trim()));
					}
				}
			}
			string includeColumns=input.YC("includecolumns");
			isBlank=lGD.BI(includeColumns);
			if (!isBlank)
			{
				// Each piece lGD.SF returns for "," is trimmed and blank pieces are skipped. A
				// column that U.Contains already reports is not added, so U keeps first-seen
				// order.
				string[] columnNames=lGD.SF(includeColumns, ",");
				for (int index=0; index<columnNames.Length; index++)
				{
					isBlank=lGD.BI(columnNames[index].Trim());
					if (!isBlank)
					{
						WFm column=WFm.G(columnNames[index].Trim());
						isBlank=U.Contains(column);
						if (!isBlank)
						{
							U.Add(column);
						}
					}
				}
			}
			string detaillevel=input.YC("detaillevel");
			isBlank=lGD.BI(detaillevel)||reportType==null||reportType.Equals("PHYSICALINVENTORYWORKSHEET");
			if (!isBlank)
			{
				detailLevel=WFU.o(detaillevel);
			}
			string postingstatus=input.YC("postingstatus");
			isBlank=lGD.BI(postingstatus)||reportType==null||reportType.Equals("PHYSICALINVENTORYWORKSHEET");
			if (!isBlank)
			{
				postingStatus=WFe.J(postingstatus);
			}
			string summarizeRowsBy=input.YC("summarizerowsby");
			isBlank=lGD.BI(summarizeRowsBy);
			if (!isBlank)
			{
				dds=WFN.I(summarizeRowsBy);
			}
			string summarizeColumnsBy=input.YC("summarizecolumnsby");
			isBlank=lGD.BI(summarizeColumnsBy);
			if (!isBlank)
			{
				q=WFo.x(summarizeColumnsBy);
			}
			string includeSubcolumnsValue=input.YC("includesubcolumns");
			isBlank=lGD.BI(includeSubcolumnsValue);
			if (!isBlank)
			{
				includeSubcolumns=WxQ.U(includeSubcolumnsValue);
			}
			string calendar=input.YC("reportcalendar");
			isBlank=lGD.BI(calendar);
			if (!isBlank)
			{
				reportCalendar=WAl.h(calendar);
			}
			string rows=input.YC("returnrows");
			isBlank=lGD.BI(rows);
			if (!isBlank)
			{
				returnRows=new WAR("ReturnRows");
				returnRows.x(WAW.n(rows));
			}
			string columns=input.YC("returncolumns");
			isBlank=lGD.BI(columns);
			if (!isBlank)
			{
				returnColumns=new WAR("ReturnColumns");
				returnColumns.x(WAW.n(columns));
			}
			string accounts=input.YC("includeaccounts");
			isBlank=lGD.BI(accounts);
			if (!isBlank)
			{
				includeAccounts=WFG.M(accounts);
			}
			string basis=input.YC("reportbasis");
			isBlank=lGD.BI(basis);
			if (!isBlank)
			{
				reportBasis=WFi.n(basis);
			}
			string asOf=input.YC("reportasof");
			isBlank=lGD.BI(asOf)||V==null;
			if (!isBlank)
			{
				V.J(WFs.T(asOf));
			}
		}
		/// <summary>
		/// Sj is an empty hook called by o right after r. LoadColumnTitles reads ColDesc[1],
		/// ColDesc[2] and so on until something in the outer try throws. That is its only exit, and
		/// it drops that index. Three ColDesc nodes give three columns.
		/// </summary>
		protected virtual void Sj()
		{}private void LoadColumnTitles(lty input)
		{
			reportColumns=new ljh();
			rowTypes=new ljh();
			bool flag=true;
			int columnSize=0;
			string path=ReportRetPath()+"/ColDesc";
			do
			{
				string xPath=path+"[" +(columnSize+1)+ "]";
				try
				{
					reader.r(xPath);
					WAt column=new WAt();
					column.f=reader.I("dataType");
					bool hasTitle=true;
					int titleRowSize=0;
					string titleRowPath=xPath+"/ColTitle";
					// Titles are collected from ColTitle[1] onward until reader.r throws; a title
					// with no value attribute is stored as "" so its position is kept.
					do
					{
						string titleXPath=titleRowPath+"[" +(titleRowSize+1)+ "]";
						try
						{
							reader.r(titleXPath);
							string[] value=new string[1];
							bool found=TryGetAttribute(titleXPath, "value", value);
							if (found)
							{
								column.b.Add(value[0]);
							}
							else
							{
								column.b.Add("");
							}
							titleRowSize++;
						}
						catch (Exception)
						{
							hasTitle=false;
						}
					} while (hasTitle);
					reportColumns.Add(column);
					rowTypes.Add("TitleData");
					columnSize++;
				}
				catch (Exception)
				{
					flag=false;
				}
			} while (flag);
		}
		/// <summary>
		/// The first column's title count sets how many title rows are emitted.
		/// </summary>
		private void WriteTitleRows(lty input)
		{
			string csvDelimiter=input.YC("delimiter");
			bool flag=reportColumns.r()>0;
			if (flag)
			{
				int rowsize=((WAt)reportColumns.J(0)).b.r();
				for (int i=0; i<rowsize; i++)
				{
					string csvRow=null;
					// For row i, each column k's i-th title and dataType go to input.BL at index
					// k, and the title plus delimiter is appended to csvRow, whose null start acts
					// as empty. Example: "Name" and "Amount" with "," give "Name,Amount,".
					for (int k=0; k<reportColumns.r(); k++)
					{
						string csvColumnValue=(string)((WAt)reportColumns.J(k)).b.J(i);
						input.BL("column_value", csvColumnValue, k);
						string dataType=((WAt)reportColumns.J(k)).f;
						input.BL("datatype", dataType, k);
						csvRow=csvRow+csvColumnValue+csvDelimiter;
					}
					// The joined string is passed as column_value only when lGD.BI returns false
					// for the delimiter.
					flag=lGD.BI(csvDelimiter);
					if (!flag)
					{
						input.OR("column_value", csvRow);
					}
					input.OR("rowtype", (string)rowTypes.J(i));
					input.Yp();
				}
			}
		}
		/// <summary>
		/// reader.b() at ReportData gives the row count. Each row is re-selected by an absolute
		/// 1-based path, so stepping into its children does not disturb the next row.
		/// </summary>
		private void WriteDataRows(lty input)
		{
			string csvDelimiter=input.YC("delimiter");
			string columnLoopPath=ReportRetPath()+"/ReportData/";
			reader.r(columnLoopPath);
			int rowsize=reader.b();
			for (int rowcnt=0; rowcnt<rowsize; rowcnt++)
			{
				string csvRow="";
				reader.r(columnLoopPath+"["+(rowcnt+1)+"]");
				string rowType=reader.J();
				// A TextRow passes only its value attribute, at index 0, and its row type.
				bool flag=!reader.J().Equals("TextRow");
				if (!flag)
				{
					input.BL("column_value", reader.I("value"), 0);
					input.OR("rowtype", rowType);
				}
				else
				{
					int childCount=reader.b();
					// continue here also skips input.Yp for this row.
					if (childCount==0)
					{
						continue;
					}
					string childColumnLoopPath=columnLoopPath+"["+(rowcnt+1)+"]";
					// numCol holds the last colID written, starting at 1, and each ColData first
					// adds colID-numCol delimiters so skipped columns stay empty. Example: colID 1
					// "A" then colID 3 "B" with "," gives "A,,B", passed as "A,,B,".
					int numCol=1;
					for (int childCnt=0; childCnt<childCount; childCnt++)
					{
						reader.r(childColumnLoopPath+"/["+(childCnt+1)+"]");
						flag=reader.J().Equals("ColData");
						if (flag)
						{
							int colId=WxQ.r(reader.I("colID"));
							int tempCnt=colId-numCol;
							string strValue=reader.I("value");
							for (int i=tempCnt; i>0; i--)
							{
								csvRow+=csvDelimiter;
							}
							csvRow+=strValue;
							numCol=colId;
						}
					}
					// Unlike title rows, this is passed whatever the delimiter.
					input.OR("column_value", csvRow+csvDelimiter);
					input.OR("rowtype", rowType);
				}
				input.Yp();
			}
		}
		private string GetNodeText(string xPath)
		{
			string value="";
			try
			{
				reader.r(xPath);
				value=Unescape(reader.r());
			}
			catch (Exception)
			{}string retstr=value;
			return retstr;
		}
		/// <summary>
		/// The value comes back in retsrt[0], reset to "" first. Every index below reader.s() is
		/// checked by exact, case-sensitive comparison of reader.s(i) with targetAttrName, taking
		/// reader.K(i) unescaped on a match, so a repeated name keeps the last value. Exceptions
		/// are swallowed, and a match found before one still counts.
		/// </summary>
		private bool TryGetAttribute(string xPath, string targetAttrName, string[] retsrt)
		{
			bool retb=false;
			retsrt[0]="";
			try
			{
				reader.r(xPath);
				for (int i=0; i<reader.s(); i++)
				{
					string attrValue=reader.K(i);
					string targetName=reader.s(i);
					bool flag2=targetName.Equals(targetAttrName);
					if (flag2)
					{
						retsrt[0]=Unescape(attrValue);
						retb=true;
					}
				}
			}
			catch (Exception)
			{}bool retswp=retb;
			return retswp;
		}
		/// <summary>
		/// Example: if SS() returns "Abc", the path is /QBXML/QBXMLMsgsRs/AbcRs/ReportRet.
		/// </summary>
		private string ReportRetPath()
		{
			string reportRetPath="/QBXML/QBXMLMsgsRs/"+SS()+"Rs/ReportRet";
			return reportRetPath;
		}
		/// <summary>
		/// The five predefined XML entities are replaced first, then unknownCharMarker becomes "?";
		/// a null s throws at the first Replace.
		/// </summary>
		private static string Unescape(string s)
		{
			string result=s;
			result=s.Replace("&amp;", "&").Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&lt;", "<").Replace("&gt;", ">");
			result=result.Replace(WQz.unknownCharMarker, "?");
			string ret=result;
			return ret;
		}
	}
}
