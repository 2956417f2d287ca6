using System;
namespace dwo230R
{
	/// <summary>
	/// Runs a JSON get for the statement held in l and acts as both the operation (Exec) and the
	/// callback (FireItem) that it passes to the calls it makes.
	/// </summary>
	class QGj : QQZ, MelmeTro.RSBOperation, MelmeTro.RSBCallback
	{
		public string Info()
		{
			string info;
			info="";
			return info;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			// W runs before either path. KK.Rk on the BackwardsCompatibilityMode attribute, with
			// false as its second argument, selects b when true and E otherwise.
			W(context);

			// Backwards compatibility mode
			if (KK.Rk(dsp.GetAttr("BackwardsCompatibilityMode"),false))
			{
				b(context);
			}
			else
			{
				E(context);
			}
		}
		private bool affectedRowsReported = true;
		public void b(MelmeTro.RSBContext context)
		{
			int index;
			string iteratorId;
			Bme stateStore;
			BIO state;
			QyG tablesOperation;
			BFG query;
			Bsy table;
			string tableName;
			string uri;
			bool isModification;
			BZN[] columns;

			// The id is stored in the iteratorid attribute and is also the key into the state
			// store. Calls that produce the same Wa.Ol value therefore share saved state.
			iteratorId="JSON-"+Wa.Ol(context,dsp);
			dsp.SetAttr("iteratorid",iteratorId);
			// r starts true only when l exists, the statement is neither SELECT nor INSERT, and
			// l.o() is false. The result of KK.Rk over the enablepaging attribute, with that value
			// as its second argument, then replaces it.
			r = (l!=null && l.M()!=BWl.SELECT && l.M()!=BWl.INSERT && !l.o());
			r = KK.Rk(dsp.GetAttr("enablepaging"),r);

            stateStore = (Bme)context.GetObject("statestore");
			state = (BIO)stateStore.Vs(iteratorId);

			// A fresh run happens when there is no saved state, when the state has no J, or when r
			// is true. Otherwise the saved J is resumed in the else branch, so paging statements
			// never resume.
			if (state==null || state.J==null || r==true)
			{
					dsp.SetAttr("usevectoritems","TRUE");
					dsp.SetAttr("getallrepeatelementtags", KK.Rx(dsp.GetAttr("getallrepeatelementtags"),"FALSE"));
					if (r)
					   dsp.SetAttr("pushrowsnext","FALSE");
					else
					   dsp.SetAttr("pushrowsnext","TRUE");

					// indexparentnodes mirrors KK.Rk over indexxpathnodes, with true passed as the
					// second argument.
					if (KK.Rk(dsp.GetAttr("indexxpathnodes"),true))
					   dsp.SetAttr("indexparentnodes","TRUE");
					else
					   dsp.SetAttr("indexparentnodes","FALSE");
					if (dsp.GetAttrCount("repeatelement")>0)
					{
							// Split any repeat element that holds several paths
							BmU<string> paths;
							int count;
							bool split;
							paths = new BmU<string>();
							count = dsp.GetAttrCount("repeatelement");
							split = false;
							// Each repeatelement value containing ';' after its first character is
							// expanded into the entries of the array KK.mV returns. A value whose
							// only ';' is at position 0 gives IndexOf 0 and is kept whole. Order
							// is preserved, so "a;b" followed by "c" becomes a, b, c.
							for (index = 0; index <= count-1; index++)
							{
							   if (KK.Rx(dsp.GetAttr("repeatelement",index),"").IndexOf(';') > 0)
							   {
							      string[] parts;
							      string part;
							      int partIndex;

							      // This splits the repeatelement entry at index into its parts.
							      parts = KK.mV(dsp.GetAttr("repeatelement",index),true,";");
							      part = null;
							      int partsEnd = parts.Length-1;
							      for (partIndex=0; partIndex <= partsEnd; partIndex++)
							      {
							         part = parts[partIndex];
							         paths.Add(part);
							      }
							      split = true;
							   }
							   else
							   {
							      paths.Add(dsp.GetAttr("repeatelement",index));
							   }
							}

							// Rebuild the repeatelement attribute if any paths were split
							if (split)
							{
							   // The attribute is cleared and rewritten only when something was
							   // split. The collected list then goes back in at indexes 0, 1, 2
							   // and so on.
							   dsp.ClearAttrs("repeatelement");

							   for (index = 0; index <= paths.hK()-1; index++)
							   {
							      dsp.SetAttr("repeatelement", paths.iu(index), index);
							   }
							}

							paths.Clear();
					}
					else if (KK.aG(dsp.GetAttr("jsonpath"))==false)
					{
							// Use the JSONPath as the "repeatelement" column for the annotations
							int position;
							string[] parts;
							string part;
							int partIndex;

							position = 0;
							parts = KK.mV(dsp.GetAttr("jsonpath"),true,";");
							part = null;
							int partsEnd = parts.Length-1;
							for (partIndex=0; partIndex <= partsEnd; partIndex++)
							{
							   part = parts[partIndex];
							   dsp.SetAttr("repeatelement", part, position);
							   position = (position + 1);
							}
					}


					// With no statement, a QyG operation answers the call. With l.o() true, the
					// procedure's result columns are used instead of a table. Both paths return
					// before the table handling below.
					if (l==null)
					{
						tablesOperation = new QyG();
				        dso.Call(tablesOperation,dsp,this);
				        return;
					}
					if (l.o())
					{
						this.X(dso,GetProcedureColumns(),dsp,this);
				        return;
					}


					query = l.v();
					table = query.hf();
					tableName = table.D();

			    	// Do custom URI transformations if enabled
					if (jZa.Q(dsp.GetAttr("uri")))
			    	{
			    	   // The uri attribute is replaced only when KK.aG reports false for the value
			    	   // jZa.W produced.
			    	   uri = jZa.W(dso,tableName);
			    	   if (KK.aG(uri)==false)
			    	   {
			    	       dsp.SetAttr("uri",uri);
			    	   }
			    	}

					dsp.SetAttr("query:table",table.D());

					isModification = (l.M()==BWl.DELETE || l.M()==BWl.UPDATE || l.M()==BWl.UPSERT || l.M()==BWl.APPEND);
					affectedRowsReported = !isModification;

					// Column metadata comes from Wa.g using the table's R, E and D values, and is
					// wrapped in a mode-0 QGG.
					columns = Wa.g(N,table.R(),table.E(),table.D());
					this.X(dso,new QGG(columns),dsp,this);

					if (!affectedRowsReported)
					{
					   dso.SetOutput("@affectedrows","1");
					   dso.PushItem();
					}
			}
			else
			{
					// Resumes the saved J. L is called only when more items remain, with the
					// pagesize attribute passed through KK.Rs with 1000.
					this.R = state.J;
					if (this.R.HasNext())
					{
						L(dsp,KK.Rs(dsp.GetAttr("pagesize"),1000));
					}
			}
		}

		/// <summary>
		/// Newer path. It resumes saved state before any setup, then resolves metadata to set
		/// attributes for the JSONROWS, relational or document model. It also collects dotted
		/// SELECT columns for J.
		/// </summary>
		public void E(MelmeTro.RSBContext context)
		{
			string iteratorId;
			Bme stateStore;
			BIO state;
			QGQ getOperation;
			QyU tablesOperation;
			BFG query;
			Bsy table;
			Nly metadata;
			string dataModel;
			bool relational;
			bool jsonRows;
			string baseUri;
			bool isModification;
			BZN[] columns;
			jNB<string> nestedColumns;

			iteratorId="JSON-"+Wa.Ol(context,dsp);
			dsp.SetAttr("iteratorid",iteratorId);
			r = (l!=null && l.M()!=BWl.SELECT && l.M()!=BWl.INSERT && !l.o());
			r = KK.Rk(dsp.GetAttr("enablepaging"),r);

			stateStore = (Bme)context.GetObject("statestore");
			state = (BIO)stateStore.Vs(iteratorId);

			// Resume branch. When the saved iterator has no more items, the QGQ saved under
			// "getop" supplies W to M, if both exist. The method returns either way.
			if (state != null && state.J != null && r == false)
			{
					this.R = state.J;
					if (this.R.HasNext())
					{
						L(dsp,KK.Rs(dsp.GetAttr("pagesize"),1000));
					}
					else
					{
						getOperation = (QGQ)stateStore.Vs("getop");

						if (getOperation != null && getOperation.W != null)
						{
							M(getOperation.W);
						}
					}
					return;
			}

			if (r)
				dsp.SetAttr("pushrowsnext","FALSE");
			else
			{
				dsp.SetAttr("pushrowsnext","TRUE");
				// pusherrorsinresultset is set only in the non-paging case, and only when
				// M(dso,dsp) returns true.
				if (M(dso,dsp)==true)
				{
					dsp.SetAttr("pusherrorsinresultset", "TRUE");
				}
			}

			if (l==null)
			{
				tablesOperation = new QyU();
				tablesOperation.g(dsq);
				dso.Call(tablesOperation,dsp,this);
				return;
			}
			if (l.o())
			{
				// For procedures, jsonpath parts become repeatelement entries only when none are
				// set already. Results then go through S rather than J.
				if (dsp.GetAttrCount("repeatelement") == 0 && KK.aG(dsp.GetAttr("jsonpath"))==false)
				{
						// Use the JSONPath as the "repeatelement" column for the annotations
						int position;
						string[] parts;
						string part;
						int partIndex;

						position = 0;
						parts = KK.mV(dsp.GetAttr("jsonpath"),true,";");
						part = null;
						int partsEnd = parts.Length-1;
						for (partIndex=0; partIndex <= partsEnd; partIndex++)
						{
						   part = parts[partIndex];
						   dsp.SetAttr("repeatelement", part, position);
						   position = (position + 1);
						}
				}

				this.S(dso,GetProcedureColumns(),dsp,this);
				return;
			}

			query = l.v();
			table = query.hf();
			dsp.SetAttr("query:table",table.D());

			metadata = null;
			try
			{
				// A metadata failure is rethrown as ye only for the JSONROWS format, because that
				// branch reads metadata.qu directly below. Other formats continue with metadata
				// null.
				metadata = Wa.b(context,table.D(),true);
			}
			catch (System.Exception ex)
			{
			   if (KK.Rx(dsp.GetAttr("jsonformat"),"JSON").ToUpper().Equals("JSONROWS"))
			   {
			      throw new ye(ex);
			   }
			   metadata = null;
			}
			// The datamodel attribute wins over N.OP("DataModel"), and "DOCUMENT" is the fallback.
			// The comparison is case-insensitive through ToUpper, so "relational" also selects the
			// relational branch.
			if (KK.aG(dsp.GetAttr("datamodel")))
			{
				dataModel = KK.Rx(N.OP("DataModel"),"DOCUMENT");
				relational = dataModel.ToUpper().Equals("RELATIONAL");
			}
			else
			{
				dataModel = KK.Rx(dsp.GetAttr("datamodel"),"DOCUMENT");
				relational = dataModel.ToUpper().Equals("RELATIONAL");
			}

			baseUri = QQZ.Y(dsp, null);
			jsonRows = KK.Rx(dsp.GetAttr("jsonformat"),"JSON").ToUpper().Equals("JSONROWS");

			if (jsonRows)
			{
					// The four row/column paths come first from the table's metadata. They are
					// derived from jsonpath only when columnspath is still unset afterwards.
					dsp.SetAttr("columnspath", metadata.qu("columnspath"));
					dsp.SetAttr("columnnamepath", metadata.qu("columnnamepath"));
					dsp.SetAttr("rowspath", metadata.qu("rowspath"));
					dsp.SetAttr("rowvaluepath", metadata.qu("rowvaluepath"));

					if (KK.aG(dsp.GetAttr("columnspath")))
					{
							string[] paths;

							paths = KK.mV(dsp.GetAttr("jsonpath"),true,";");
							if (paths != null)
							{
							   string path;
							   int pathIndex;
							   int pathsEnd;

					           pathsEnd = paths.Length - 1;
							   // Each jsonpath part is routed by its prefix. The numbers passed to
							   // jNR.C equal the prefix lengths: 7 for "column:", 11 for
							   // "columnname:", 4 for "row:" and 9 for "rowvalue:". A part with no
							   // prefix goes to rowspath, and a later part overwrites an earlier
							   // one aimed at the same attribute.
							   for (pathIndex = 0; pathIndex <= pathsEnd; pathIndex += 1)
							   {
							      path = paths[pathIndex];
							      if (path.StartsWith("column:"))
					    	      {
					    	          dsp.SetAttr("columnspath",jNR.C(path,7));
					    	      }
								  else if (path.StartsWith("columnname:"))
					    	      {
					    	          dsp.SetAttr("columnnamepath",jNR.C(path,11));
					    	      }
								  else if (path.StartsWith("row:"))
					    	      {
					    	          dsp.SetAttr("rowspath",jNR.C(path,4));
					    	      }
								  else if (path.StartsWith("rowvalue:"))
					    	      {
					    	          dsp.SetAttr("rowvaluepath",jNR.C(path,9));
					    	      }
								  else
								  {
					    	          dsp.SetAttr("rowspath",path);
								  }
							   }
							}
					}
			}
			else if (relational)
			{
				// Relational data model: resolve the parent and child tables
				string parentName;
				string childName;
				string childPath;
				string middleName;
				int lastDot;
				int firstDot;
				string jsonPath;
				string parentTableName;
				string parentTablePath;
				string tablePath;

				parentName = "";
				childName = "";
				childPath = "";
				middleName = "";
				// Splits the table name at its first and last dot. "Parent.Mid.Child" gives
				// childName "Child", parentName "Parent", childPath "Mid.Child" and middleName
				// "Mid". "A.B" leaves middleName at "", because firstDot equals lastDot.
				lastDot = table.D().LastIndexOf('.');
				if (lastDot > 0)
				{
				   childName = table.D().Substring(lastDot+1);
				   firstDot = table.D().IndexOf('.');
				   parentName = table.D().Substring(0,firstDot);
				   childPath = table.D().Substring(firstDot+1);
				   if (firstDot < lastDot)
				   {
					  middleName = table.D().Substring(firstDot+1,lastDot-firstDot-1);
				   }
				}

				jsonPath = null;
				parentTableName = null;
				parentTablePath = null;
				try
				{
					// Any exception in these lookups is swallowed, and whatever was assigned
					// before it stands. If childName is unset and metadata is null, the qu call
					// throws here, and jsonPath stays null.
					if (KK.aG(childName)==false)
					   metadata = Wa.b(context,childName,false);
					jsonPath = metadata.qu("jsonpath");
					parentTableName = metadata.qu("parenttablename");
					parentTablePath = metadata.qu("parenttablepath");

					// A child whose own jsonpath ends with its name is not treated as vertically
					// flattened. Clearing parentName and childPath sends it to the else branch
					// below.
					if (jsonPath != null && KK.aG(childName)==false && jsonPath.EndsWith(childName))
					{
					    parentName = "";
					    childPath = "";
					}
				}
				catch (System.Exception)
				{
				}

				// Vertical flattening: the child has a parent name but no jsonpath of its own. The
				// parent's metadata is tried first, then the jsonpath attribute, and the run fails
				// if neither yields one.
				if (KK.aG(parentName)==false && KK.aG(jsonPath))
				{
					try
					{
						metadata = Wa.b(context,parentName,false);
						jsonPath = metadata.qu("jsonpath");
					}
					catch (System.Exception)
					{
					}
					if (KK.aG(jsonPath))
					{
						 jsonPath = dsp.GetAttr("jsonpath");
					}
					if (KK.aG(jsonPath))
					{
						 throw new MelmeTro.RSBException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
					}

					tablePath = QQZ.x(dsp,jsonPath,baseUri,parentName,childPath,dataModel);
					// parenttablepath is tablePath alone when there is no middle segment;
					// otherwise ".Mid" is appended, as in the example above.
					dsp.SetAttr("parenttablepath",KK.aG(middleName) ? tablePath : tablePath+"."+middleName);
				}
				else
				{
					if (KK.aG(jsonPath))
					{
					    jsonPath = dsp.GetAttr("jsonpath");
					}
					// Parent name and path from the child's metadata are copied only when present.
					// The path QQZ.x returns is not used in this branch.
					if (KK.aG(parentTableName)==false)
					{
					    dsp.SetAttr("parenttablename",parentTableName);
					}
					if (KK.aG(parentTablePath)==false)
					{
					    dsp.SetAttr("parenttablepath",parentTablePath);
					}
					QQZ.x(dsp,jsonPath,baseUri,parentName,childPath,dataModel);
				}
			}
			else
			{
				// Document data model
				string baseName;
				string subName;
				int dot;
				bool found;
				string jsonPath;

				baseName = "";
				subName = "";

				// The document model splits only at the first dot: "Doc.Sub.Leaf" gives baseName
				// "Doc" and subName "Sub.Leaf".
				dot = table.D().IndexOf('.');

				if (dot > 0)
				{
				   baseName = table.D().Substring(0,dot);
				   subName = table.D().Substring(dot+1);
				}

				found = false;
				jsonPath = null;
				try
				{
					if (KK.aG(baseName)==false)
					   metadata = Wa.b(context,baseName,false);
					jsonPath = metadata.qu("jsonpath");
					// found becomes true only when the lookup and the qu call both complete
					// without throwing.
					found = true;
				}
				catch (System.Exception)
				{
				}

				if (KK.aG(jsonPath))
				{
				    jsonPath = dsp.GetAttr("jsonpath");
				}

				if (KK.aG(baseName)==false)
				{
				    // With a base name but no jsonpath, a failed lookup reports an invalid
				    // vertical table. A successful lookup that still has no path reports that RSD
				    // tables can't be flattened. Without a base name, neither check applies.
				    if (found==false && KK.aG(jsonPath))
				    {
				        throw new MelmeTro.RSBException("JSONGet", "Invalid vertical table specified for the provided JSONPaths.  The vertical table must start with the last element in the JSONPath.");
				    }
				    if (KK.aG(jsonPath))
				    {
				        throw new MelmeTro.RSBException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
				    }
				}

				QQZ.x(dsp,jsonPath,baseUri,baseName,subName,dataModel);
			}

			// Collect the selected columns that name nested paths
			nestedColumns = new jNB<string>();
			// Only SELECT statements contribute. Each selected column whose name has a '.' after
			// its first character is passed to J as a nested column.
			if (l.M() == BWl.SELECT)
			{
				Bsj selectQuery;
				BFU<BFs> selectColumns;
				BFF<BFs> enumerator;
				BFs column;

				selectQuery = (Bsj)l.A();
				selectColumns = selectQuery.ht();
				enumerator = selectColumns.R();
				try
				{
					while (enumerator.MoveNext())
					{
						column = enumerator.Current;
						if (column.X().IndexOf('.') > 0)
						{
							nestedColumns.Add(column.X());
						}
					}
				}
				finally
				{
					// The enumerator is disposed in finally, so it is released even if reading a
					// column throws.
					if (enumerator != null)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}

			isModification = (l.M()==BWl.DELETE || l.M()==BWl.UPDATE || l.M()==BWl.UPSERT || l.M()==BWl.APPEND);
			affectedRowsReported = !isModification;

			columns = Wa.g(N,table.R(),table.E(),table.D());
			J(dso,nestedColumns,new QGG(columns),dsp,this);

			if (!affectedRowsReported)
			{
			   dso.SetOutput("@affectedrows","1");
			   dso.PushItem();
			}
		}

		/// <summary>
		/// Builds a mode-1 QGG from the procedure returned by l.b(). RSBExceptions pass through
		/// unchanged, and any other exception is wrapped with the message from KK.BG.
		/// </summary>
		private QGG GetProcedureColumns()
		{
			Bsy procedure;
			BmT procedureColumns;
			int index;

			try
			{
				procedure = l.b();
			}
			catch (MelmeTro.RSBException)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new MelmeTro.RSBException("JSON", KK.BG(ex), ex);
			}
			if (procedure == null)
			{
				throw new MelmeTro.RSBException("JSON", "Could not determine result columns for stored procedure");
			}

			procedureColumns = N.X(procedure.R(), procedure.E(), procedure.D());
			index = 0;
			// index advances only past entries whose H value is 6. For any other entry, the loop
			// stays on the same index after procedureColumns.v(procedureColumns.g(index)), so it
			// ends only when that call lowers o().
			while (index < procedureColumns.o())
			{
				// Keep only the result columns
				if (procedureColumns.H(index) == 6)
				{
					index++;
				}
				else
				{
					procedureColumns.v(procedureColumns.g(index));
				}
			}
			return new QGG(procedureColumns);
		}

		public void FireItem(MelmeTro.RSBItem item)
		{
		    string affectedRows;
		    MelmeTro.RSBItem copy;

		    // In paging mode, B.g runs for each item that B.L accepts. The item itself is still
		    // pushed at the end either way.
		    if ((r==true) && (this.B != null))
		    {
		        if (this.B.L(item) == true)
		        {
		            this.B.g(item);
		        }
		    }
			// Runs only on the first item of a modification. If KK.aG reports true for the item's
			// @affectedrows, an extra row with @affectedrows set to 1 is pushed before the item's
			// own push. KK.BU is applied to copy around that extra push, in both directions.
			if (affectedRowsReported==false)
			{
	   			affectedRows = item.GetAttr("@affectedrows");
				if (KK.aG(affectedRows))
				{
					   copy = dso.CreateItem();
					   if (item.IsVectorItem())
					   {
					       copy.UseVectorItem(true);
					   }
					   KK.BU(item,copy,false);
					   dso.SetOutput("@affectedrows","1");
					   dso.PushItem();
					   KK.BU(copy,dso.GetOutputItem(),false);
				}
				affectedRowsReported = true;
			}
			dso.PushItem();
		}

	}

	/// <summary>
	/// Holds the QyU that E fetches from the state store under "getop" and hands to M once the
	/// saved iterator runs out. After rx sets W to null, E skips that call.
	/// </summary>
	sealed class QGQ : WI
	{
		internal QyU W = null;

		public QGQ(QyU getOperation)
		{
			W = getOperation;
		}

		public void rx()
		{
		   W = null;
		}
	}

	/// <summary>
	/// Gives one column interface over two sources. Mode 0 wraps a BZN array in a vl, and mode 1
	/// wraps a procedure's BmT. Each accessor dispatches on mode. The fallback returns (0, null,
	/// 16) are not reached through these two constructors, which set only 0 or 1.
	/// </summary>
	class QGG
	{
		int mode;
		vl rowSet;
		BmT procedureColumns;

		public QGG(BZN[] columns)
		{
			mode = 0;
			rowSet = new vl(columns);
		}
		public QGG(BmT columns)
		{
			mode = 1;
			procedureColumns = columns;
		}
		/// <summary>
		/// Returns null for a QGG built from procedure columns, since only the mode-0 constructor
		/// sets rowSet.
		/// </summary>
		public vl v()
		{
			return rowSet;
		}
		public int A()
		{
			switch (mode)
			{
				case 0:
					return rowSet.o();
				case 1:
					return procedureColumns.o();
			}
			return 0;
		}
		public string E(int index, string value)
		{
			switch (mode)
			{
				case 0:
					return rowSet.ef(index,value);
				case 1:
					return procedureColumns.ef(index,value);
			}
			return null;
		}
		public string g(int index)
		{
			switch (mode)
			{
				case 0:
					return rowSet.R(index);
				case 1:
					return procedureColumns.b(index);
			}
			return null;
		}
		public int S(int index)
		{
			switch (mode)
			{
				case 0:
					return rowSet.N(index);
				case 1:
					return procedureColumns.p(index);
			}
			return 16;
		}
	}


	/// <summary>
	/// Column discovery for a JSON table. Exec captures catalog and schema names once, and FireItem
	/// adds them to every item that the Qyh or Qys call produces.
	/// </summary>
	class QGT : QQZ, MelmeTro.RSBOperation, MelmeTro.RSBCallback
	{
		internal string catalogName;
		internal string schemaName;

		public string Info()
		{
			string info;
			info="";
			return info;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			W(context);
			// These are read once per Exec and reused by FireItem for every item.
			this.catalogName=N.Ou();
			this.schemaName=N.Os();
		    // Backwards compatibility mode
			if (KK.Rk(dsp.GetAttr("BackwardsCompatibilityMode"),false))
			{
				D(context);
			}
			else
			{
				A(context);
			}
		}

		public void D(MelmeTro.RSBContext context)
		{
		    // Set this so that we retrieve all repeat element rows and not just the first one
		    dsp.SetAttr("getallrepeatelementtags","TRUE");

			// Set the paths as the RepeatElement attributes
			if (KK.aG(dsp.GetAttr("jsonpath"))==false)
			{
					int position;

					position = 0;
					string[] paths = KK.mV(dsp.GetAttr("jsonpath"),true,";");

		         	string path = null;
			        int pathsEnd = paths.Length-1;
			        for (int pathIndex = 0; pathIndex <= pathsEnd; pathIndex++)
			        {
			            path = paths[pathIndex];
			            dsp.SetAttr("repeatelement", path, position);
			            position = (position + 1);
			        }
			}

			if (jZa.Q(dsp.GetAttr("URI"))==true)
			{
			      string resolvedUri;

				  // The URI is replaced only when jZa.R, given "JSON,TXT" and the tablename input,
				  // returns something KK.aG reports false for.
				  resolvedUri = jZa.R(dso,dsp,"JSON,TXT",dso.GetInput("tablename"));
			      if (KK.aG(resolvedUri)==false)
			      {
			          dsp.SetAttr("URI",resolvedUri);
			      }
			}

		    dso.Call(new Qyh(),dsp,this);
		}

		public void A(MelmeTro.RSBContext context)
		{
			string tableName;
			Nly metadata;
			string uri;
			string jsonPath;
			string baseUri;

			tableName = KK.Rx(dsp.GetAttr("tablename"),"");
			// The JSONROWS format requires JSONPath and fails before any lookup when it is
			// missing. Metadata failures are then ignored, and the jsonpath prefixes act as the
			// fallback for columnspath.
			if (KK.Rx(dsp.GetAttr("JSONFormat"),"JSON").ToUpper().Equals("JSONROWS"))
			{
					if (KK.aG(dsp.GetAttr("JSONPath")))
					{
						throw new MelmeTro.RSBException("JSONSysTableColumns", "A JSONPath value must be specified when using the " + dsp.GetAttr("JSONFormat").ToUpper() + " JSONFormat.");
					}
					try
					{
						metadata = Wa.b(context,tableName,false);

						dsp.SetAttr("jsonformat", metadata.qu("jsonformat"));

						dsp.SetAttr("columnspath", metadata.qu("columnspath"));
						dsp.SetAttr("columnnamepath", metadata.qu("columnnamepath"));
						dsp.SetAttr("rowspath", metadata.qu("rowspath"));
						dsp.SetAttr("rowvaluepath", metadata.qu("rowvaluepath"));
					}
					catch (System.Exception)
					{
					}
					if (KK.aG(dsp.GetAttr("columnspath")))
					{
					        string[] paths;

							// This path splits with KK.ak, whereas the JSONGet code uses KK.mV.
							// The prefix routing, however, is identical: 7, 11, 4 and 9 are the
							// lengths of the four prefixes.
							paths = KK.ak(dsp.GetAttr("jsonpath"),";");

			               string path;
			               int pathIndex;
			               int pathsEnd;

			               path = null;
			               pathsEnd = paths.Length - 1;
			               for (pathIndex = 0; pathIndex <= pathsEnd; pathIndex++)
			               {
			                  path = paths[pathIndex];
			                  if (path.StartsWith("column:"))
				    	      {
				    	          dsp.SetAttr("columnspath",jNR.C(path,7));
				    	      }
			                  else if (path.StartsWith("columnname:"))
				    	      {
				    	          dsp.SetAttr("columnnamepath",jNR.C(path,11));
				    	      }
			                  else if (path.StartsWith("row:"))
				    	      {
				    	          dsp.SetAttr("rowspath",jNR.C(path,4));
				    	      }
			                  else if (path.StartsWith("rowvalue:"))
				    	      {
				    	          dsp.SetAttr("rowvaluepath",jNR.C(path,9));
				    	      }
			                  else
			                  {
				    	          dsp.SetAttr("rowspath",path);
			                  }
			               }
					}
					// Forces JSONROWS back on, since the metadata copy above may have overwritten
					// jsonformat.
					dsp.SetAttr("jsonformat", "JSONROWS");
					dso.Call(new Qys(),dsp,this);
					return;
			}

			uri = dsp.GetAttr("metadatadiscoveryuri");
			jsonPath = null;
			// N.OP("DataModel") alone decides the model here; no datamodel attribute is consulted.
			if (KK.Rx(N.OP("DataModel"),"DOCUMENT").ToUpper().Equals("RELATIONAL"))
			{
				string excludePaths;
				string parentTableName;
				string parentTablePath;
				string parentName;
				string childName;
				string childPath;
				string middleName;
				string tablePath;
				int lastDot;
				int firstDot;
				bool found;

				excludePaths = null;
				parentTableName = null;
				parentTablePath = null;
				parentName = "";
				childName = "";
				childPath = "";
				middleName = "";
				lastDot = tableName.LastIndexOf('.');
				if (lastDot > 0)
				{
				   // Same dot split as in JSONGet, through jNR: "Parent.Mid.Child" gives childName
				   // "Child", parentName "Parent", childPath "Mid.Child" and middleName "Mid".
				   childName = jNR.C(tableName,lastDot+1);
				   firstDot = tableName.IndexOf('.');
				   parentName = jNR.L(tableName,0,firstDot);
				   childPath = jNR.C(tableName,firstDot+1);
				   if (firstDot < lastDot)
				   {
				      middleName = jNR.L(tableName,firstDot+1,lastDot);
				   }
				}

				found = false;
				try
				{
						// Looks up the child name when there is one, otherwise the whole table
						// name. The table's jsonpath becomes repeatelement directly.
						metadata = Wa.b(context,KK.aG(childName)==false ? childName : tableName,false);
						uri = metadata.qu("metadatadiscoveryuri");

						jsonPath = metadata.qu("jsonpath");
						excludePaths = metadata.qu("excludepaths");
						parentTableName = metadata.qu("parenttablename");
						parentTablePath = metadata.qu("parenttablepath");

						dsp.SetAttr("repeatelement",jsonPath);

						if (KK.aG(excludePaths)==false)
						{
							string[] excluded;

							excluded = KK.ak(excludePaths,";");

			               int excludedEnd;

			               excludedEnd = excluded.Length - 1;
			               // Each excluded path is written as excludecolumnpaths at index 0, 1, 2
			               // and so on.
			               for (int excludedIndex = 0; excludedIndex <= excludedEnd; excludedIndex++)
			               {
			                  dsp.SetAttr("excludecolumnpaths", excluded[excludedIndex], excludedIndex);
			               }
						}

						dsp.SetAttr("parenttablename", parentTableName);
						dsp.SetAttr("parenttablepath", parentTablePath);

						found = true;
				}
				catch (System.Exception)
				{
				}
				// The vertical case needs a jsonpath from the parent's metadata or from the
				// attribute. A missing URI falls back to M(dso,dsp) and the first uri attribute
				// value before the table path is built.
				if (KK.aG(jsonPath) && KK.aG(parentName)==false)
				{
					try
					{
							metadata = Wa.b(context,parentName,false);
							uri = metadata.qu("metadatadiscoveryuri");
							jsonPath = metadata.qu("jsonpath");
					}
					catch (System.Exception)
					{
					}
					if (KK.aG(jsonPath))
					{
					    jsonPath = dsp.GetAttr("jsonpath");
					}
					if (KK.aG(jsonPath))
					{
					    throw new MelmeTro.RSBException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
					}
					if (KK.aG(uri))
					{
						M(dso,dsp);
						uri = dsp.GetAttr("uri",0);
					}
					baseUri = QQZ.Y(dsp,uri);

					tablePath = QQZ.x(dsp,jsonPath,baseUri,parentName,childPath,KK.Rx(N.OP("DataModel"),"DOCUMENT"));

					dsp.SetAttr("parenttablepath",(KK.aG(middleName)?tablePath:tablePath+"."+middleName));
				}
				else if (found==false)
				{
					return;
				}
			}
			else
			{
				string baseName;
				string subName;
				int dot;

				baseName = "";
				subName = "";
				dot = tableName.IndexOf('.');
				if (dot > 0)
				{
				   baseName = jNR.L(tableName,0,dot);
				   subName = jNR.C(tableName,dot+1);
				}
				try
				{
						// Document model: looks up the part before the first dot, or the whole
						// name when it has no dot.
						metadata = Wa.b(context,KK.aG(baseName)==false ? baseName : tableName,false);
						uri = metadata.qu("metadatadiscoveryuri");
						jsonPath = metadata.qu("jsonpath");
				}
				catch (System.Exception)
				{
				}

				if (KK.aG(jsonPath))
				{
				    jsonPath = dsp.GetAttr("jsonpath");
				}

				if (KK.aG(uri))
				{
					M(dso,dsp);
					uri = dsp.GetAttr("uri",0);
				}

				baseUri = QQZ.Y(dsp,uri);

				QQZ.x(dsp,jsonPath,baseUri,baseName,subName,KK.Rx(N.OP("DataModel"),"DOCUMENT"));
			}

			// After every branch, at least one repeatelement must exist, or the table can't be
			// resolved.
			if (dsp.GetAttrCount("repeatelement")==0)
			{
				   throw new MelmeTro.RSBException("JSON", "Unable to identify table.  Ensure that the table name and JSONPath are set correctly.");
			}

			// A URI still unset after the metadata lookups comes from M(dso,dsp) and the first uri
			// attribute value.
			if (KK.aG(uri))
			{
				M(dso,dsp);
				uri = dsp.GetAttr("uri",0);
			}


			dsp.SetAttr("uri",uri);
			dsp.SetAttr("getallrepeatelementtags","TRUE");
		    dso.Call(new Qys(),dsp,this);
		}

		/// <summary>
		/// Stamps the catalog and schema captured in Exec onto each discovered column before
		/// pushing it.
		/// </summary>
		public void FireItem(MelmeTro.RSBItem item)
		{
			dso.SetOutput("BaseCatalogName",this.catalogName);
			dso.SetOutput("BaseSchemaName",this.schemaName);
			dso.PushItem();
		}
	}
}
