/*
 * Shared steps for an executor that reads rows through a context object. Prepare stores the
 * context, takes the "_connection" and "_query" attribute sets from the "language.service" object,
 * builds the parameter set and derives the search terms and target. LoadColumns fills the column
 * list that SetFieldValues and ProcessRows walk. Fetch resets the results and passes the request
 * to the context. ProcessRows then filters results by a date window, rewrites column values, emits
 * each row and records a "rows@next" paging marker. Prepare has to run first, because the other
 * instance methods read connection, query and parameters without checking them for null.
 */
using System;
namespace obrelio
{
	using obrelio;
	using rs150;
	
	internal abstract class QueryExecutorBase
	{
		/*
		' Prepares the code by setting up context and params.
	*/
		protected internal void Prepare(qWW context)
		{
			// Passes applyParameters as true.
			this.Prepare(context, true);
		}
		
		protected internal void Prepare(qWW context, bool applyParameters)
		{
			this.context = context;
			qFY service = ((qFY)(this.context.jm("language.service")));
			this.connection = service.jj("_connection");
			this.query = service.jj("_query");
			// The parameter set is created only once, so a later Prepare reuses it and values from
			// an earlier call remain.
			if (((this.parameters) == null))
			{
				this.parameters = context.jj();
			}
			
			qrM.a(context.jH(), this.parameters, false);
			qHH.Q(context, this.connection, this.parameters, applyParameters);
			this.searchTerms = qHH.Q(this.context, this.connection);
			this.target = qHH.D(this.context, this.connection);
		}
		
		/*
		' Sets the Next Record for the fetches call.
	*/
		protected internal void SetNextRecord(qAM request)
		{
			// ProcessRows writes "rows@next" as the next-page value and the running row count
			// joined by "|". Element 0 of qrM.hB on "|" becomes the request URL.
			if ((!qrM.lx(this.context.jg("rows@next"))))
			{
				request.SetAttr("URL", qrM.hB(this.context.jg("rows@next"), "|")[0]);
			}
			
		}
		
		protected internal void Fetch(oH operation, qAM request, HL handler)
		{
			// The existing qMu is cleared rather than replaced, so anything still holding the old
			// results sees it emptied.
			if (((this.results) == null))
			{
				this.results = new qMu();
			}
			else
			{
				this.results.Clear();
			}
			
			// Without a context the results are still cleared, but nothing is sent.
			if ((!((this.context) == null)))
			{
				((qWB)(this.context)).Ve(operation, request, handler);
			}
			
		}
		
		protected internal void InitializeLimit()
		{
			// Starts from the connection's value and takes the query's "Limit" attribute instead
			// when qrM.lx reports false for it.
			this.limit = qHH.YH(this.connection);
			if ((!qrM.lx(this.query.GetAttr("Limit"))))
			{
				this.limit = qrM.lP(this.query.GetAttr("Limit"));
			}
			
		}
		
		public void LoadColumns()
		{
			// These two entries stay in parameters after the column request.
			this.parameters.SetAttr(Ht.avy, this.connection.GetAttr(Ht.avy));
			this.parameters.SetAttr("query:table", this.query.GetAttr("Table"));
			qAM[] loaded = ((qWB)(this.context)).HY(new od(), this.parameters);
			// Copies into a new array so that columns does not share the array returned by HY.
			this.columns = new qAM[loaded.Length];
			for (int i = 0; (i < loaded.Length); i = (i + 1))
			{
				this.columns[i] = loaded[i];
			}
			
		}
		
		protected internal void SetFieldValues()
		{
			for (int i = 0; (i < this.columns.Length); i = (i + 1))
			{
				qAM column = this.columns[i];
				bool readOnly = qrM.J(column.GetAttr("IsReadOnly"), false);
				// Skips read-only columns and columns named target, accountid or id, compared in
				// lower case.
				if (((((readOnly || column.GetAttr("ColumnName").ToLower().Equals("target")) 
							|| column.GetAttr("ColumnName").ToLower().Equals("accountid")) 
							|| column.GetAttr("ColumnName").ToLower().Equals("id")) 
							== false))
				{
					// Only columns whose ColumnName is a key in parameters contribute field
					// entries.
					if ((!((this.parameters.GetAttr(column.GetAttr("ColumnName"))) == null)))
					{
						this.parameters.SetAttr("FieldName#", column.GetAttr("other:internalcolumnname"));
						this.parameters.SetAttr("FieldType#", column.GetAttr("DataType"));
						this.parameters.SetAttr("Fieldvalue#", this.parameters.GetAttr(column.GetAttr("ColumnName")));
					}
					
				}
				
			}
			
		}
		
		public void ProcessRows()
		{
			int rowCount = 0;
			if ((!qrM.lx(this.context.jg("rows@next"))))
			{
				// Resumes the count from the marker's second part. int.Parse throws if that part
				// is not an integer.
				rowCount = int.Parse(qrM.hB(this.context.jg("rows@next"), "|")[1]);
			}
			
			qrF dateParser = new qrF();
			// A value in the context takes precedence over the one in parameters, and the same
			// holds for todatetime.
			string fromValue = ((this.context.jg("fromdatetime") == null) 
						? this.parameters.GetAttr("fromdatetime") 
						: this.context.jg("fromdatetime"));
			string toValue = ((this.context.jg("todatetime") == null) 
						? this.parameters.GetAttr("todatetime") 
						: this.context.jg("todatetime"));
			qrF fromDate = null;
			qrF toDate = null;
			if ((!qrM.lx(fromValue)))
			{
				fromDate = dateParser.W(fromValue);
			}
			
			if ((!qrM.lx(toValue)))
			{
				toDate = dateParser.W(toValue);
			}
			
			// This placeholder is read only when extraValues exists, and in that case it has
			// already been replaced.
			string[] extraNames = new string[] {
					""};
			if ((!((this.extraValues) == null)))
			{
				extraNames = this.extraValues.ListAttrs();
			}
			
			for (int i = 0; (i < this.results.k()); i = (i + 1))
			{
				qWj row = ((qWj)(this.results.D(i)));
				string timestamp = row.L("created_time");
				// Falls back to updated_time. A row with neither timestamp is never dropped by the
				// date checks.
				if (qrM.lx(timestamp))
				{
					timestamp = row.L("updated_time");
				}
				
				if ((!qrM.lx(timestamp)))
				{
					// Skips the row when fromDate.B of the parsed timestamp is above 0, or when
					// toDate.B of it is 0 or less.
					if ((((!((fromDate == null) 
								|| (timestamp == null))) 
								&& (fromDate.B(dateParser.W(timestamp)) > 0)) 
								|| ((!((toDate == null) 
								|| (timestamp == null))) 
								&& (toDate.B(dateParser.W(timestamp)) <= 0))))
					{
						continue;
					}
					
				}
				
				for (int j = 0; (j < this.columns.Length); j = (j + 1))
				{
					qAM column = this.columns[j];
					string internalName = column.GetAttr("other:internalcolumnname");
					if ((!qrM.lx(internalName)))
					{
						string value = row.L(internalName);
						string dataType = column.GetAttr("DataType").ToLower();
						// A date value that passes qrM.lT goes through qrF.OH of its long form,
						// with 0 as the default, and becomes k and M joined by a space. A time
						// column is converted even when its value is empty.
						if ((((dataType.Equals("datetime") 
									|| dataType.Equals("date")) 
									&& (!qrM.lx(value))) 
									&& qrM.lT(value)))
						{
							qrF parsed = qrF.OH(qrM.v(value, 0L));
							value = (parsed.k() + (" " + parsed.M()));
						}
						else
						{
							if (dataType.Equals("time"))
							{
								qrF parsed = qrF.OH(qrM.v(value, 0L));
								value = parsed.a("");
							}
							
						}
						
						// Stores the value under ColumnName, so the internal column's value
						// appears under the display name.
						row.HS(column.GetAttr("ColumnName"), value);
					}
					
				}
				
				if ((!((this.extraValues) == null)))
				{
					for (int j = 0; (j < extraNames.Length); j = (j + 1))
					{
						// Extra values go into the context once for every row; they are not added
						// to the row.
						this.context.Hd(extraNames[j], this.extraValues.GetAttr(extraNames[j]));
					}
					
				}
				
				if ((!qrM.lx(this.target)))
				{
					row.HS("target", this.target);
				}
				
				if ((!qrM.lx(this.searchTerms)))
				{
					row.HS("searchterms", this.searchTerms);
				}
				
				qWj output = ((qAc)(this.context.jR())).k();
				output.Yc(row.p());
				rowCount = (rowCount + 1);
				// The marker is refreshed only while the limit allows more rows. With limit 10 and
				// rowCount 10, 10 − 10 is not above 0, so no marker is written. A limit of 0
				// always writes it.
				if ((!qrM.lx(output.s("Nextpage", 1))))
				{
					bool hasMore = true;
					if ((((this.limit <= 0) 
								|| ((this.limit - rowCount) > 0)) 
								== false))
					{
						hasMore = false;
					}
					
					if (hasMore)
					{
						this.context.Hd("rows@next", (output.s("Nextpage", 1) + ("|" + rowCount)));
					}
					
				}
				
				this.context.jf();
				// rowCount includes rows from earlier pages. With the marker "x|8" and limit 10,
				// two more rows are emitted before the loop stops.
				if (((rowCount >= this.limit) 
							&& (this.limit > 0)))
				{
					break;
				}
				
			}
			
		}
		
		public static void CopyParameters(qAM target, qWW context)
		{
			// Only names in ParameterNames are copied, with the spelling used in that list.
			for (int i = 0; (i < QueryExecutorBase.ParameterNames.Length); i = (i + 1))
			{
				string name = QueryExecutorBase.ParameterNames[i];
				if ((!qrM.lx(context.jg(name))))
				{
					target.SetAttr(name, context.jg(name));
				}
				
			}
			
		}
		
		protected internal qMu results = new qMu();
		protected internal qAM[] columns = new qAM[0];
		protected internal qWW context = null;
		protected internal qAM parameters = null;
		protected internal qAM connection = null;
		protected internal qAM query = null;
		protected internal qAM extraValues = null;
		protected internal oH operation = null;
		protected internal string target = "";
		protected internal string searchTerms = "";
		protected internal int limit = 0;
		protected internal static string[] ParameterNames = new string[] {
				"Target",
				"Period",
				"FromDateTime",
				"ToDateTime",
				"offset",
				"Mailbox",
				"Distance",
				"TaggedUser",
				"LocationUser"};
	}
}
