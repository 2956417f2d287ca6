using System;
using System.Linq; 
using System.Runtime.InteropServices;
using rsbip150F;

namespace App.Items
{
	/// <summary>
	/// Convert a instance of our XmlOpsParser into something the service
	/// can understand.
	/// </summary>
	internal class EvdezaCrmQueryBuilder : sB
	{		
		/// <summary>
		/// Columns that cause all columns to be selected.
		/// </summary>
		private static string[] ReservedColumns = new string[] { 
			"RELATEDTOID", 
			"Related_To", 
			"CONTACTID", 
			"Contact_Name" 
		};
    
    public override fqY<string> GetKnownKeys()
    {
			fqY<string> al = base.GetKnownKeys();

			al.Add(CriteriaKey);
			al.Add(FilterKey);
			al.Add(OperationKey);
			al.Add(LastModifiedKey);
			al.Add(RequestXmlKey);

			return al;
    }

    public static string CriteriaKey = "Criteria";
    public static string FilterKey = "Filter";
    public static string OperationKey = "Operation";
    public static string LastModifiedKey = "LastModified";
		public static string RequestXmlKey = "RequestXML";

		private Yg line;
		
    public override string GetParameterValue(string key, Yg queryLine)
    {
			// Every key lookup for the same query line replaces the stored line. The cached flags
			// assume all lookups come from one query.
			line = queryLine;
			
		  string retval = "";

	  	if (fcf.C(key, CriteriaKey))
	  	{
	  		retval = BuildCriteria();
	  	}
	  	else if (fcf.C(key, FilterKey))
	  	{
	  		retval = BuildSelectColumns();
	  	}
	  	else if (fcf.C(key, OperationKey))
	  	{
	  		retval = GetOperation();
	  	}
	  	else if (fcf.C(key, LastModifiedKey))
	  	{
	  		retval = BuildLastModified();
	  	}
			else if (fcf.C(key, RequestXmlKey))
			{
				retval = BuildRequestXml();
			}
	  	else
	  	{
	  		retval = base.GetParameterValue(key, queryLine);
	  	}

	  	return retval;
    }

		private string BuildRequestXml()
		{
			fcW csv = new fcW();
			string rootElement = "";
			int columnCount = -1;

			bool isUpdate = line.K.D().StartsWith("UPDATE");
			fqY<YM> xList = line.axo;

			// The request body for an insert or update holds exactly one row:
			// &newFormat=1&xmlData=<Root><row no="1"><FL val="Name">value</FL>...</row></Root>.
			csv.Er("&newFormat=1");

			if (isUpdate) {
				rootElement = line.K.e().bdq;
				columnCount = line.K.e().S.l();
			} else {
				rootElement = line.K.q().bdq;
				columnCount = line.K.q().S.l();
			}
			csv.Er("&xmlData=");
			
			csv.Er("<");
			csv.Er(rootElement);
			csv.Er(">");

			// these values are going to be static
			csv.Er("<row no=\"1\">");

			string FLstring = "<FL val=\"{0}\">{1}</FL>";

			for(int c = 0; c < columnCount; c++) {
				gj column;
				if (isUpdate) {
					column = line.K.e().S.F(c);
				} else {
					column = line.K.q().S.F(c);
				}
				
				string columnName = column.f;
				string datatypeString = "string";

				// grab the web service's schema ....
				fqs<fjd> schema = line.axn.G();
				try
				{
					while (schema.MoveNext())
					{
						fjd schemaColumn = schema.Current;
						string destCol = schemaColumn.GetAttr("ColumnName");

						if (fcf.C(destCol, columnName))
						{
							datatypeString = schemaColumn.GetAttr("datatype");
							break;
						}
					}
				}
				finally
				{
					if (schema != null)
					{
						((IDisposable)schema).Dispose();
					}
				}
				// hack: this is only for required fields.  The spaces were removed in the
				// schema
				columnName = columnName.Replace("_", " ");

				//
				// grab the value from our .NET side and store it in "val"
				//
				string val = column.g.x() ? Yn.n(xList, column.g.b).F.ToString() : column.g.b;

				// format this date correctly..
				if (fcf.C(datatypeString, "datetime"))
				{
					// Datetime values are reformatted to the "yyyy-MM-dd HH:mm:ss" form.
					val = fHd.kr(fHd.kQ(val, fHd.a()), "yyyy-MM-dd HH:mm:ss");
				}

				// make our val safe for the XML and for transmission in "input"
				val = fHd.iV(System.Security.SecurityElement.Escape(val));


				//
				// add the select..
				csv.Er(fHd.kj(FLstring, columnName, val));
			}

			csv.Er("</row>");

			csv.Er("</" + rootElement + ">");

			// grab the resulting string and send it over
			string uZQuery = csv.ToString().Replace(" ", "%20");
			return uZQuery;
		}

		private string GetOperation()
		{
			string statement = line.K.D();

			string retval;

			if (statement.StartsWith("SELECT"))
			{
				// The SELECT operation name depends on flags that BuildCriteria sets. If criteria
				// have not been built yet, they are built here so the flags are valid.
				if (!criteriaBuilt)
					BuildCriteria();

				if (isRecordById)
				{
					retval = "getRecordById";
				}
				else if (hasCriteria)
				{
					retval = "searchRecords";
				}
				else
				{
					retval = "getRecords";
				}
			}
			else if (statement.StartsWith("INSERT"))
			{
				retval = "insertRecords";
			}
			else if (statement.StartsWith("UPDATE"))
			{
				retval = "updateRecords";
			}
			else if (statement.StartsWith("DELETE"))
			{
				retval = "deleteRecords";
			}
			else
			{
				throw new fvd("GetOperation", "The query was not understood.");
			}

	  	return retval;
		}

		private string BuildLastModified()
		{
			fcW lastModified = new fcW();
			string retval;

			// Only a comparison on Modified_Time using > or >= yields a value. When there is none,
			// the result is an empty string and no lastModifiedTime is sent.
			if (line.K != null &&
				  line.K.p() != null &&
				  line.K.p().v != null)
			{
				fqY<YM> parameters = line.axo;
				AppendLastModified(line.K.p().v, lastModified, parameters);
			}

			if (!fHd.@if(lastModified.ToString()))
			{
				retval = "&lastModifiedTime=" + fHd.iV(fHd.kr(fHd.kQ(lastModified.ToString(), fHd.a()), "yyyy-MM-dd HH:mm:ss"));
			}
			else
			{
				retval = "";
			}

			return retval;
		}

		private bool AppendLastModified(ge condition, fcW output, fqY<YM> parameters)
		{
			bool found = false;

			if (condition is gI)
			{
				fcW left = new fcW();
				bool leftFound = AppendLastModified(((gI)condition).g, left, parameters);

				fcW right = new fcW();
				bool rightFound = AppendLastModified(((gI)condition).W, right, parameters);

				// If both sides of a logical node match, the right side wins. The AND/OR operator
				// itself is ignored.
				fcW selected = null;

				if (leftFound)
				{
					selected = left;
				}
				if (rightFound)
				{
					selected = right;
				}

				if (selected != null)
				{
					output.Er(selected);
					found = true;
				}
			}
			else
			{
				gP comparison = (gP)condition;

				string columnName = comparison.U.b;
				string op = comparison.r;

				if (columnName.ToLower().Equals("modified_time") &&
					(op.ToUpper().Equals(">") || op.ToUpper().Equals(">=")))
				{
					string value = comparison.c.x() ? Yn.n(parameters, comparison.c.b).F.ToString() : comparison.c.b;
					output.Er(value);
					found = true;
				}
				else
				{
					found = false;
				}
			}

			return found;
		}
	  
    /// <summary>
    /// Set once the criteria have been built.
    /// </summary>
    private bool criteriaBuilt = false;

    /// <summary>
    /// Set to true if the query has search criteria.
    /// </summary>
    private bool hasCriteria = false;

		/// <summary>
		/// Set to true if the query filters on the key column.
		/// </summary>
		private bool isRecordById = false;

    private string BuildCriteria()
    {
      fcW csv = new fcW();

      //
      // scroll through all our conditions
      //
      if (line.K != null && 
				  line.K.p() != null && 
					line.K.p().v != null)
      {
				fqY<YM> parameters = line.axo;
				
        csv.Er("(");
        hasCriteria = AppendCriteria(line.K.p().v, csv, parameters);
        csv.Er(")");
      }

			criteriaBuilt = true;
			
      // Without a where clause this still returns "&criteria=" with an empty value. hasCriteria
      // stays false in that case, so getRecords is chosen.
      string criteria = "&criteria=" + csv.ToString();
      return criteria;
    }

	  private bool AppendCriteria(ge condition, fcW output, fqY<YM> parameters)
	  {
		  bool appended = false;

		  if (condition is gI)
		  {
			  fcW left = new fcW();
			  fcW right = new fcW();
			  bool leftAppended = AppendCriteria(((gI)condition).g, left, parameters);
			  bool rightAppended = AppendCriteria(((gI)condition).W, right, parameters);

			  // The operator is written only when both sides produced output. If one side produced
			  // nothing, for example a Modified_Time comparison, the other side is emitted alone.
			  if (leftAppended && rightAppended)
			  {
				  output.Er(left.ToString());
				  string logical = "";

				  // grab the logical operator as a string..
				  gn logicalOperator = 
					  ((gI)condition).K;

				  if (logicalOperator == gn.BC)
				  {
					  logical = "AND";
				  }
				  else if (logicalOperator == gn.BI)
				  {
					  logical = "OR";
				  }
				  else
				  {
					  // Only AND and OR are supported. Any other logical operator stops the query.
					  throw new fvd("EvdezaCRMError", "Operator [" + logicalOperator + "] not supported.");
				  }

				  output.Er(logical);
				  output.Er(right.ToString());

				  appended = true;
			  }
			  else
			  {
				  fcW selected = null;

				  if (leftAppended)
				  {
					  selected = left;
				  }
				  if (rightAppended)
				  {
					  selected = right;
				  }

				  if (selected != null)
				  {
					  output.Er(selected.ToString());
					  appended = true;
				  }
			  }
		  }
		  else
		  {
			  gP comparison = (gP)condition;

			  string columnName = 
				  comparison.U.b;

			  string op =
				  comparison.r;

			  // grab the value as a string
			  string value =
				  comparison.c.x() ? Yn.n(parameters, comparison.c.b).F.ToString() : comparison.c.b;

			  // the modified time is handled by the last modified parameter
				if (columnName.ToLower().Equals("modified_time"))
			  {
				  return false;
			  } 
		    
				// If a column ending in "id" is the schema's key column, the query switches to
				// getRecordById. The comparison is still written into the criteria.
				if (columnName.ToLower().EndsWith("id"))
			  {
				  fqs<fjd> schema = line.axn.G();
				  try
				  {
					  while (schema.MoveNext())
					  {
						  fjd schemaColumn = schema.Current;
						  if (schemaColumn.GetAttr("columnname").ToLower().Equals(columnName.ToLower()) && 
							  schemaColumn.GetAttr("iskey").ToLower().Equals("true"))
						  {
							  isRecordById = true;
						  }
					  }
				  }
				  finally
				  {
					  if (schema != null)
					  {
						  ((IDisposable)schema).Dispose();
					  }
				  }
			  }
		    
			  output.Er("(");

			  output.Er(fHd.iV(columnName.Replace('_', ' ')));

			  //
			  // grab the operator....
			  if (fcf.C(op, "=") || (fcf.C(op, "BeginsWith")))
			  {
				  // this is the operator for an exact match..
				  output.Er(":");
			  }
			  else
			  {
				  throw new fvd("EvdezaCRMQueryItemImplError", "Operator [" + op + "] is not supported within EvdezaCRM.");
			  }
		    
			  // add the search info...
			  output.Er(fHd.iV(value));

			  output.Er(")");

			  appended = true;
		  }

		  return appended;
	  }

    private bool ContainsReservedColumn(fqY<gj> columns)
    {
		  // A single reserved column anywhere in the select list makes the request ask for all
		  // columns.
		  foreach (string reserved in ReservedColumns)
		  {
			  if (fKK.T(columns, reserved) > -1)
			  {
				  return true;
			  }
		  }

		  return false;
    }
    
    /// <summary>
    /// When a cursor query is issued using the SELECT statement containing multiple
    /// column names, this property is used to hold the criterion string. Since
    /// LINQ Query Provider performs a select followed by a where operation, this statement
    /// is called twice and results in different criteria used.
    /// This prevents the issue.
    /// </summary>
    private string selectColumns = null;

    private string BuildSelectColumns()
    {
      // return early if we did this already....
      fcW sL;
      // The first non-empty result is cached and returned on later calls, so repeated lookups for
      // the same query produce the same string.
      if (!fHd.@if(selectColumns))
      {
        return selectColumns;
      }
      else
      {
        sL = new fcW();
      }
      sL.Er("&selectColumns=");

      string firstColumn = 
        line.K.p().S.F(0).f;
      if (firstColumn.Equals("*") || ContainsReservedColumn(line.K.p().S))
      {
        sL.Er("All");
      }
      else
      {
			  // The table name is taken from the first schema entry.
			  string tableName = line.axn.F(0).GetAttr("tableName");
        sL.Er(tableName + "(");
        int columnCount = line.K.p().S.l();

			  // The last column is written outside the loop so that no trailing comma is added.
			  // For the columns A_B and C the output is Table(A%20B,C), where %20 is the
			  // URL-encoded space.
			  for(int index = 0; index < columnCount - 1; index++) {
					gj column = line.K.p().S.F(index);
					string name = column.f.Replace("_", " ");
					sL.Er(fHd.iV(name));
					sL.Er(",");
			  }
				gj lastColumn = line.K.p().S.F(columnCount - 1);
				string lastName = lastColumn.f.Replace("_", " ");
					sL.Er(fHd.iV(lastName));

				sL.Er(")");
      }

      //
      // retrieve any order bys/sorting to evdeza crm
      //
      if (line.K.p().bdr.l() > 0)
      {
        string sortColumn = 
          line.K.p().bdr.F(0).N.Replace("_", "+");
        string sortOrder = line.K.p().bdr.F(0).u.ToString();

        // add the rest of the queries to the selectField
        if (!fHd.@if(sortColumn) && !fHd.@if(sortOrder))
        {
          sL.Er("&sortColumnString=");
          sL.Er(sortColumn);
          sL.Er("&sortOrderString=");
          sL.Er(sortOrder);
        }
      }

      // store it for later..
      selectColumns = sL.ToString();
      return selectColumns;
    }
  }
}
