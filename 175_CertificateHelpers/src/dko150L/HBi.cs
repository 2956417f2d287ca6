/*
 * Builds and sends requests for one entity and action taken from the input item: Get, Post, Merge
 * or Delete. Cv copies the input and unpacks a saved "rows@next" paging value. When no token is
 * given it fetches one, then loads column metadata into A and indexes it. It then adds query
 * parameters or JSON request paths for the action. The field y records which call is running, and
 * Cr handles each row by it: 1 keeps the access token, 2 buffers batch results in cch, 3 collects
 * lead ids, and 0 counts output rows and writes the next-page value. Batch actions read rows from
 * a temporary select table and record each row's outcome in a LastResultInfo table.
 */
using System;


using dko150L;

namespace dko150L {
  internal class HBi : lz, Sl {

	/// <summary>
	/// Context given to Cv and used by every later call; Cv must run first, since the other methods
	/// also rely on A, g and P being set there.
	/// </summary>
	protected internal HFA s;

	/// <summary>
	/// Entity and action names read from the "Entity" and "Action" attributes, defaulting to an
	/// empty string.
	/// </summary>
	protected internal string g;
	protected internal string P;

	/// <summary>
	/// Column metadata returned by the column query; positions here are the values stored in v.
	/// </summary>
	protected internal Hcz[] A;

	/// <summary>
	/// Maximum output rows, where -1 means no limit; V counts rows emitted so far, seeded from the
	/// first part of "rows@next".
	/// </summary>
	protected internal int L = -1;
	protected internal int V = 0;
	/// <summary>
	/// Mode checked by Cr: 0 output rows, 1 token call, 2 batch results, 3 lead id lookup.
	/// </summary>
	protected internal int y = 0;

	/// <summary>
	/// Copies of result rows gathered in batch mode; cleared just before the batch call so it holds
	/// only that batch.
	/// </summary>
	protected internal HPz<Hcz> cch = new HPz<Hcz>();
	/// <summary>
	/// Comma-separated lead ids not yet sent, carried between pages as the fourth part of
	/// "rows@next".
	/// </summary>
	private HKG pendingLeadIds = new HKG();

	/// <summary>
	/// v maps a lower-cased column name to its index in A; i maps the same key to the name with its
	/// first letter lowered.
	/// </summary>
	internal HKc<string, int> v = new HKc<string, int>();
	internal HKc<string, string> i = new HKc<string, string>();

	private string accessToken;
	private string soapNextPage;

	public string rJ() {
	  HKG hKG = new HKG();
	  hKG.AX("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
	  hKG.AX("<input name='*'              desc='Inputs may vary for various operations.' />");
	  hKG.AX("<output name='id'            desc='Id of the returned entity.' />");
	  hKG.AX("<output name='*'             desc='Entities may be returned with many values.' />");
	  hKG.AX("</rsb:info>");
	  string s = hKG.ToString();
	  return s;
	}

	public void Cv(HFA hFA) {
	  s = hFA;

	  Hcz item = s.oo();
	  item.CopyFrom(s.oT());

      // Manage the Next Page Token prior to the framework executing a 'paged query'...
	  if (!(HVz.bz(item.GetAttr("rows@next")))) {
        // The paging value is "count|token" or "count|token|soapPage|leadIds"; for "50|abc", V
        // becomes 50 and nextPageToken=abc is added. At least two parts are expected here.
        string[] split = HVz.Hw(item.GetAttr("rows@next"), "|");
      
        V = HVz.t(split[0], 0);

        if (split[1].Length > 0) {
          item.AppendAttr("QueryParamName", "nextPageToken");
          item.AppendAttr("QueryParamValue", split[1]);
        }

        if (split.Length == 4) {
          soapNextPage = split[2];

          pendingLeadIds.O(0);
          pendingLeadIds.AX(split[3]);
        }
      }

      HBR.t(s, item);

      HOQ hOQ = (HOQ)s.oe("language.service");

	  // With no token supplied, y is 1 during the token call so Cr stores oauthaccesstoken in
	  // accessToken. That value is then put on the item and on the connection's _oauthaccesstoken
	  // attribute.
	  if (HVz.bz(item.GetAttr("token"))) {
		y = 1;
		s.Jq(new HBt(), item, this);

		item.AppendAttr("token", accessToken);

		hOQ.oo("_connection").SetAttr("_oauthaccesstoken", accessToken);
	  }

	  g = HVz.Q(item.GetAttr("Entity"), "");
	  P = HVz.Q(item.GetAttr("Action"), "");
	  // Back to mode 0, so rows from the main call are counted as output rows.
	  y = 0;

	  Hcz columnQuery = s.oo();
	  Hcz queryInfo = hOQ.oo("_query");
	  Hcz updateInfo = hOQ.oo("_update");
	  Hcz whereInfo = hOQ.oo("_where");

	  // The column query names the _query table and reuses the item's connection object.
	  columnQuery.SetAttr("query:table", HVz.Q(queryInfo.GetAttr("Table"), ""));
	  columnQuery.SetAttr("connectionobject", HVz.Q(item.GetAttr("connectionobject"), ""));

	  A = s.TW(new iH(), columnQuery);

	  // Must follow the assignment of A, since both maps are built from it.
	  MapColumns();

      jO table = new jO(s);
      if (HKS.E(P, "Get")) {
        HBA.w(queryInfo, item, "Where", "IncludeAttributes", "Limit");
        
        if (!(HVz.bz(item.GetAttr("MaxOutputItems")))) {
          // The batch size is capped by the rows still allowed. With L=100, V=60 and BatchSize=50,
          // the remaining count is 40, so batchSize=40 is sent; if V has reached L, none is sent.
          L = HVz.t(item.GetAttr("MaxOutputItems"), -1);

          if ((L - V) > 0) {
            int batch = HVz.t(item.GetAttr("BatchSize"), -1);

            item.AppendAttr("QueryParamName", "batchSize");
            item.AppendAttr("QueryParamValue", ((batch) < (L - V)) ? HVz.bN(batch) : HVz.bN(L - V));
          }
        }
        else {
          if (!(HVz.bz(item.GetAttr("BatchSize")))) {
            item.AppendAttr("QueryParamName", "batchSize");
            item.AppendAttr("QueryParamValue", item.GetAttr("BatchSize"));
          }
        }

        if (HKS.E(g, "Leads")) {
          // For "*", the fields list takes every column that is not filter-only. A column uses its
          // xpath when that has no '/', or its columnName when it has no xpath; columns with a
          // nested xpath are left out.
          if(item.GetAttr("IncludeAttributes").Equals("*")) {
            HKG sb = new HKG();
        
            foreach(Hcz column in A) {
              if(!(HVz.n(column.GetAttr("other:filterOnly"), false))) {
                if(!(HVz.bz(column.GetAttr("other:xpath")))) {
                  if(column.GetAttr("other:xpath").IndexOf('/') < 0) {
                    if(sb.Q() > 0) {
                      sb.AX(",");
                    }
                    sb.AX(column.GetAttr("other:xpath"));
                  }
                }
                else {
                  if(sb.Q() > 0) {
                    sb.AX(",");
                  }
                  sb.AX(column.GetAttr("columnName"));
                }
              }
            }

            item.AppendAttr("QueryParamName", "fields");
            item.AppendAttr("QueryParamValue", sb.ToString());
          }
          else {
            item.AppendAttr("QueryParamName", "fields");
            item.AppendAttr("QueryParamValue", item.GetAttr("IncludeAttributes"));
          }
        }
        else if (HKS.E(g, "Activities") || HKS.E(g, "LeadChanges")) {
          // Fallback start time, used when no ActivityDate condition exists in Where.
          String sinceDatetime = "1000-01-01T00:00:00-00:00";

          foreach (String filter in HVz.Hw(HVz.Q(item.GetAttr("Where"), ""), ";")) {
            // Conditions look like name[op]value; the text after ']' up to any '|' becomes the
            // start time, and a later match replaces an earlier one.
            if (filter.ToLower().StartsWith("activitydate")) {
              sinceDatetime = HKS.Q(filter, filter.IndexOf(']') + 1);

              if(sinceDatetime.IndexOf('|') > 0) {
                  sinceDatetime = HKS.H(sinceDatetime, 0, sinceDatetime.IndexOf('|'));
              }
            }
          }

          AddPagingToken(item, sinceDatetime);

          if (!(HVz.bz(item.GetAttr("ActivityTypeId")))) {
            item.AppendAttr("QueryParamName", "activityTypeIds");
            item.AppendAttr("QueryParamValue", item.GetAttr("ActivityTypeId"));
          }
        }
        
        // Filters and response mappings are added after the paging and field parameters; then the
        // request is dispatched with HAy.
        AddFilters(item);
        AddResponseColumns(item);

        s.Jq(new HAy(), item, this);
      }
      else if(HKS.E(P, "Post")) {
        // When jO.V reports Ul.Value, every row of the temporary select table is added under its
        // own row index. ErrorOnReason is set to FALSE, and results are buffered in mode 2.
        if(jO.V(queryInfo) == jO.Ul.Value) {
          y = 2;
          Hcz[] rows = table.p(queryInfo.GetAttr("TempSelectTable"), "", true);
          for (int index = 0; index < rows.Length; index++) {
            AddRequestValues(item, rows[index], index);
          }

          item.SetAttr("ErrorOnReason", "FALSE");
          cch.Clear();
        }
        else {
          AddRequestValues(item, updateInfo);
        }

        item.SetAttr("Operation", "INSERT");

        s.Jq(new HAc(), item, this);

        // A batch that buffered no result rows is an error; otherwise the temp table is passed to
        // table.p again and each result is written to LastResultInfo.
        if(y == 2) {
          if(cch.U() == 0) {
            throw new HVA("Unable to process the batch operation!");
          }
        
          table.p(queryInfo.GetAttr("TempSelectTable"));

          StoreResultInfo(cch);

          y = 0;
        }
      }
      else if(HKS.E(P, "Merge")) {
        // Merge batches need Ul.Both; a single merge sends both the update values and the where
        // values.
        if(jO.V(queryInfo) == jO.Ul.Both) {
          y = 2;
          Hcz[] rows = table.p(queryInfo.GetAttr("TempSelectTable"), "", true);
          for (int index = 0; index < rows.Length; index++) {
            AddRequestValues(item, rows[index], index);
          }

          item.SetAttr("ErrorOnReason", "FALSE");
          cch.Clear();
        }
        else {
          AddRequestValues(item, updateInfo);
          AddRequestValues(item, whereInfo);
        }

        item.SetAttr("Operation", "UPDATE");

        s.Jq(new HAc(), item, this);

        if(y == 2) {
          if(cch.U() == 0) {
            throw new HVA("Unable to process the batch operation!");
          }
        
          table.p(queryInfo.GetAttr("TempSelectTable"));

          StoreResultInfo(cch);

          y = 0;
        }
      }
      else if(HKS.E(P, "Delete")) {
        // Delete batches need Ul.Ids; otherwise each Where condition becomes a key, so "Id[=]5"
        // gives key "id" with value "5".
        if(jO.V(queryInfo) == jO.Ul.Ids) {
          y = 2;
          Hcz[] rows = table.p(queryInfo.GetAttr("TempSelectTable"), "", true);
          for (int index = 0; index < rows.Length; index++) {
            AddRequestValues(item, rows[index], index);
          }

          item.SetAttr("ErrorOnReason", "FALSE");
          cch.Clear();
        }
        else {
          HBA.w(queryInfo, item, "Where");

          Hcz deleteKeys = s.oo();
          deleteKeys.UseVectorItem(true);

          String[] conditions = HVz.Hw(item.GetAttr("Where"), ";");
          if (conditions != null) {
            foreach (String condition in conditions) {
              String key = HKS.H(condition, 0, condition.IndexOf('[')).ToLower();
              deleteKeys.AppendAttr(key, HKS.Q(condition, condition.IndexOf(']') + 1));
            }
          }

          AddRequestValues(item, deleteKeys);
        }

        item.SetAttr("Operation", "DELETE");

        s.Jq(new HAc(), item, this);

        if(y == 2) {
          if(cch.U() == 0) {
            throw new HVA("Unable to process the batch operation!");
          }
        
          table.p(queryInfo.GetAttr("TempSelectTable"));

          StoreResultInfo(cch);

          y = 0;
        }
      }
      else {
        // Any other action, including an empty one, is rejected.
        throw new HVA("Only Get, Post, Merge, and Delete are valid actions.");
      }
	}

	/// <summary>
	/// For a column "FirstName", v gets "firstname" mapped to its index and i gets "firstname"
	/// mapped to "firstName".
	/// </summary>
	private void MapColumns() {
	  for (int i = 0; i < A.Length; i++) {
		v.U(A[i].GetAttr("columnName").ToLower(), i);
		this.i.U((A[i].GetAttr("columnName").ToLower()), LowerFirst(A[i].GetAttr("columnName")));
	  }
	}

	private void AddFilters(Hcz request) {
	  if (!(HVz.bz(request.GetAttr("Where")))) {
		String[] array = HVz.Hw(request.GetAttr("Where"), ";");

	    // The check is a plain substring test on the lower-cased Where text.
	    if(HKS.E(g, "LeadChanges") && !(request.GetAttr("Where").ToLower().Contains("fields"))) {
	      throw new HFz("MarketoADO", "The Fields filter must be specified for the Activities_LeadChanges table.");
		}
	
		// Leads allows only one condition. A listid or programid condition changes the Resource
		// path, and other keys become filterType/filterValues.
		if(g.Equals("Leads")) {
		  if (array.Length > 1) {
			throw new HFz("MarketoADO", "Only one filter can be used at a time for the Leads table.");
		  }

		  String key = array[0].Substring(0, array[0].IndexOf('['));
		  String value = array[0].Substring(array[0].IndexOf(']') + 1);

		  if(HKS.E(key, "listid")) {
			// A comma after the first character means several ids, which these paths cannot
			// express.
			if(value.IndexOf(',') > 0) {
			  throw new HFz("MarketoADO", "Only one ListId value can be specified as a filter.");
			}
			else {
			  request.SetAttr("Resource", "/list/" + value + "/leads.json");
			}
		  }
		  else if(HKS.E(key, "programid")) {
			if(value.IndexOf(',') > 0) {
			  throw new HFz("MarketoADO", "Only one ProgramId value can be specified as a filter.");
			}
			else {
			  request.SetAttr("Resource", "/leads/programs/" + value + ".json");
			}
		  }
		  else {
		    request.AppendAttr("QueryParamName", "filterType");
		    request.AppendAttr("QueryParamValue", key);

		    request.AppendAttr("QueryParamName", "filterValues");
		    request.AppendAttr("QueryParamValue", value);
		  }
		}
		else {
		  // Each comma-separated value becomes its own parameter named through i, so
		  // "leadId[=]1,2" adds leadId=1 and leadId=2.
		  foreach (String condition in array) {
		    String key = HKS.H(condition, 0, condition.IndexOf('[')).ToLower();
			String[] split = HVz.Hw(HKS.Q(condition, condition.IndexOf(']') + 1), ",");

			foreach (String value in split) {
			  request.AppendAttr("QueryParamName", this.i.s(key));
			  request.AppendAttr("QueryParamValue", value);
			}
		  }
		}
	  }
	  else {
	    if(g.Equals("Leads")) {
	      // Without a Where filter, Leads needs a SOAP endpoint so lead ids can be looked up and
	      // sent in groups of 300.
	      if(!(HVz.bz(s.oP("SOAPEndpoint")))) {
	        String[] array = HVz.Hw(pendingLeadIds.ToString(), ",");

	        // A lookup runs only when fewer than 300 ids are pending and either a SOAP page
	        // remains or nothing is pending.
	        if((array.Length < 300) && (!HVz.bz(soapNextPage) || pendingLeadIds.Q() == 0)) {
	          LoadLeadIds();
	        
	          array = HVz.Hw(pendingLeadIds.ToString(), ",");
	        }

            HKG sb = new HKG();

            pendingLeadIds.O(0);

	        // The first 300 ids go into this request and the rest stay pending; with 450 ids, 300
	        // are sent and 150 kept.
	        for (int i = 0; i < array.Length; i++) {
	          if(i < 300) {
	            if(sb.Q() > 0) {
	              sb.AX(",");
	            }

	            sb.AX(array[i]);
	          }
	          else {
	            if(pendingLeadIds.Q() > 0) {
	              pendingLeadIds.AX(",");
	            }

	            pendingLeadIds.AX(array[i]);
	          }
	        }

	        request.AppendAttr("QueryParamName", "filterType");
	        request.AppendAttr("QueryParamValue", "id");
		    request.AppendAttr("QueryParamName", "filterValues");
		    request.AppendAttr("QueryParamValue", sb.ToString());
	      }
	      else {
	        throw new HFz("MarketoADO", "A filter or the SOAP connection properties must be specified when querying the " + g + " table.");
	      }
	    }
	  }
	}

	/// <summary>
	/// Columns with an xpath map a JSON response path to the column name; columns with only an
	/// attribName set the colAttributeName#/colName# pair instead.
	/// </summary>
	private void AddResponseColumns(Hcz request) {
	  foreach (Hcz item in this.A) {
		if (!(HVz.bz(item.GetAttr("other:xpath")))) {
		  request.AppendAttr("JSONResponsePath", item.GetAttr("other:xpath"));
		  request.AppendAttr("JSONResponseAttrName", item.GetAttr("columnName"));
		}
		else if (!(HVz.bz(item.GetAttr("other:attribName")))) {
		  request.SetAttr("colAttributeName#", item.GetAttr("other:attribName"));
		  request.SetAttr("colName#", item.GetAttr("columnName"));
		}
	  }
	}

    private void AddRequestValues(Hcz request, Hcz values) {
      AddRequestValues(request, values, 0);
    }

    /// <summary>
    /// Leads writes (not deletes) add the action, which defaults to createOrUpdate, and Merge adds
    /// id as the lookup field. In batch mode this happens once per row.
    /// </summary>
    private void AddRequestValues(Hcz request, Hcz values, int index) {
	  if (HKS.E(g, "Leads") && !(HKS.E(P, "Delete"))) {
		request.AppendAttr("JSONRequestPath", "/json/action");
		request.AppendAttr("JSONRequestValue", HVz.Q(request.GetAttr("InsertAction"), "createOrUpdate"));

		if(HKS.E(P, "Merge")) {
		  request.AppendAttr("JSONRequestPath", "/json/lookupField");
		  request.AppendAttr("JSONRequestValue", "id");
		}
	  }

      foreach (String item in values.ListAttrs()) {
        // A repeated attribute is rejected; each row must carry its own "#n" suffix.
        if(values.GetAttrCount(item) > 1) {
	      throw new HFz("MarketoADO", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
	    }

	    String key = item;
	    int rowIndex = index;

	    int hashPos = key.IndexOf("#");

	    // A "#n" suffix picks the row, so "Email#2" writes to Row[2] under key "email".
	    if(hashPos >= 0) {
	      rowIndex = HVz.t(HKS.Q(key, hashPos + 1), 0);
	      key = HKS.H(key, 0, hashPos);
	    }

        key = key.ToLower();

	    String fieldName = LowerFirst((this.i.s(key)));

	    // Attributes that match no known column are ignored.
	    if(this.v.ContainsKey(key)) {
	      int columnIndex = this.v.s(key);
	    
	      String datatype = A[columnIndex].GetAttr("datatype");
	      Boolean readOnly = HVz.n(A[columnIndex].GetAttr("isreadonly"), false);
	      Boolean filterable = HVz.n(A[columnIndex].GetAttr("other:filterable"), false);
	      Boolean filterOnly = HVz.n(A[columnIndex].GetAttr("other:filterOnly"), false);
      
	      if(filterOnly) {
	        request.AppendAttr("JSONRequestPath", "/json/" + fieldName);
		    request.AppendAttr("JSONRequestValue", values.GetAttr(fieldName));
          }
	      else {
	        // Read-only columns are sent only when they are also filterable.
	        if((readOnly) && !filterable) {
		      continue;
		    }      

	        String[] valArray = HVz.Hw(values.GetAttr(fieldName), ",");

		    // Each comma-separated value takes the next row, so "a,b" starting at row 0 fills
		    // Row[0] and Row[1].
		    foreach(String val in valArray) {
		      request.AppendAttr("JSONRequestPath", "/json/input/Row[" + rowIndex + "]/" + fieldName);

		      if(HKS.E(datatype, "date")) {
		        request.AppendAttr("JSONRequestValue", FormatDate(val, true));
		      }
		      else if(HKS.E(datatype, "datetime")) {
		        request.AppendAttr("JSONRequestValue", FormatDate(val, false));
		      }
		      else {
		        request.AppendAttr("JSONRequestValue", val);
		      }

		      rowIndex++;
		    }
	      }
	    }
	  }
	}

	/// <summary>
	/// Column positions are found by name in the columns that table.D returns, so values land in
	/// the right columns whatever their order.
	/// </summary>
	private void StoreResultInfo(HPz<Hcz> results) {
	  jO table = new jO(s);

	  table.p("LastResultInfo");

	  By[] columns = table.D(new By[] { new By("Id", "VARCHAR", 30) });

	  int indexId = -1;
	  int indexResult = -1;
	  int indexStatus = -1;
	  int indexMessage = -1;
	  int indexDesc = -1;

	  for (int im = 0; im < columns.Length; im++) {
	    if (columns[im].V().Equals("Id")) {
		  indexId = im;
		}
		else if (columns[im].V().Equals("Success")) {
		  indexResult = im;
		}
		else if (columns[im].V().Equals("ErrorStatusCode")) {
		  indexStatus = im;
		}
		else if (columns[im].V().Equals("ErrorMessage")) {
		  indexMessage = im;
		}
		else if (columns[im].V().Equals("ErrorDescription")) {
		  indexDesc = im;
		}
	  }

	  foreach (Hcz result in results) {
		string[] values = new string[columns.Length];

		String id = result.GetAttr("id");
		String status = result.GetAttr("status");
		// A missing reason code counts as "0", which means success; a successful row with no
		// message gets "Success!".
		String reasonCode = HVz.Q(result.GetAttr("reasoncode"), "0");
		String strResult = ((reasonCode.Equals("0")) ? "True" : "False");
		String reasonMessage = HVz.Q(result.GetAttr("reasonmessage"), ((HVz.n(strResult, false)) ? "Success!" : ""));

		values[indexId] = id;
		values[indexResult] = strResult;
		values[indexStatus] = reasonCode;
		// The row's status goes in the ErrorMessage column and the reason message in
		// ErrorDescription.
		values[indexMessage] = status;
		values[indexDesc] = reasonMessage;

		table.R("LastResultInfo", columns, values);
	  }
	}

	private void AddPagingToken(Hcz request, String _sinceDateTime) {
	  // A continued page already got its token from "rows@next" in Cv, so no new token is
	  // requested.
	  if (!HVz.bz(request.GetAttr("rows@next"))) {
	    return;
	  }

	  Hcz tokenRequest = s.oo();
	  HBR.t(s, tokenRequest);
	  
	  tokenRequest.AppendAttr("Resource", "/activities/pagingtoken.json");
      tokenRequest.AppendAttr("RepeatElement", "/json");
      tokenRequest.AppendAttr("JSONResponsePath", "/json/nextPageToken");
      tokenRequest.AppendAttr("JSONResponseAttrName", "nextPageToken");
      tokenRequest.AppendAttr("QueryParamName", "sinceDatetime");
      // An empty start time falls back to the same value Cv uses.
      tokenRequest.AppendAttr("QueryParamValue", (_sinceDateTime.Length > 0) ? _sinceDateTime : "1000-01-01T00:00:00-00:00");

      Hcz[] tokens = s.TW(new HAy(), tokenRequest);

	  // The first returned row must carry nextpagetoken, or the query stops here.
	  if (tokens.Length == 0 || HVz.bz(tokens[0].GetAttr("nextpagetoken"))) {
		throw new HFz("MarketoADO", "Failed to retrieve the paging token for activities.");
	  }

	  request.AppendAttr("QueryParamName", "nextPageToken");
	  request.AppendAttr("QueryParamValue", tokens[0].GetAttr("nextpagetoken"));
	}

	private static String LowerFirst(String val) {
	  // Needs a non-empty string; "FirstName" becomes "firstName".
	  return char.ToLower(val[0]) + HKS.Q(val, 1);
	}

    private static String FormatDate(String val, Boolean _dateOnly) {
      HVS hVS = null;
      try {
        // A parse failure is rethrown with the rejected value in the message.
        hVS = HVS.O(val);
      }
      catch (HFz) {
        throw new HFz("MarketoQueryItemImpl", "Invalid Datetime format specified (" + val + ")");
      }

      // Date columns are formatted as yyyy-MM-dd; datetime columns use HVS.L with an empty
      // pattern.
      if(_dateOnly) {
        return hVS.L("yyyy-MM-dd");
      }
      return hVS.L("");
    }
    
	private void LoadLeadIds() {
	  Hcz request = s.oo();
	  request.CopyFrom(s.oT());
	  
	  request.AppendAttr("GetLeadIdsForRest", "true");
	  request.AppendAttr("SOAPOperation", "GetMultipleLeads");
      // A saved SOAP page resumes with "V|soapPage" as the paging value.
      if(!(HVz.bz(soapNextPage))) {
        request.SetAttr("rows@next", V + "|" + soapNextPage);
      }
	
	  // Mode 3 makes Cr append each returned id to pendingLeadIds and update soapNextPage.
	  y = 3;
	  s.Jq(new HBS(), request, this);
	  y = 0;
	}
	
	public void Cr(Hcz row) {
	  if (y == 1) {
	    accessToken = row.GetAttr("oauthaccesstoken");
	  }
	  else if (y == 2) {
        // Batch rows are copied, keeping the vector-item setting, before being buffered.
        Hcz copy = s.oo();
        copy.UseVectorItem(row.IsVectorItem());
        HVz.L(row, copy, true);
		cch.Add(copy);
	  }
	  else if (y == 3) {
	    if(pendingLeadIds.Q() > 0) {
	      pendingLeadIds.AX(",");
	    }
	    pendingLeadIds.AX(row.GetAttr("id"));

        if(!(HVz.bz(row.GetAttr("rows@next")))) {
		  String[] split = HVz.Hw(row.GetAttr("rows@next"), "|");
		  // The second part of the row's paging value is kept as the next SOAP page.
		  soapNextPage = split[1];
		}
	  }
	  else {
        // Rows past the limit are not counted and do not reach s.oA.
        if (L < 0 || V < L) {
          V = V + 1;

          // The row that reaches the limit carries the resume point. With L=100, the 100th row
          // gets "100|token", or a four-part value if SOAP state or pending ids remain.
          if(V >= L && L >= 0) {
            if(!HVz.bz(soapNextPage) || (pendingLeadIds.Q() > 0)) {
              row.SetAttr("rows@next", V + "|" + HVz.Q(row.GetAttr("nextpagetoken"), "") + "|" + soapNextPage + "|" + pendingLeadIds.ToString());
            }
            else if (HVz.n(row.GetAttr("moreresults"), true) && !(HVz.bz(row.GetAttr("nextpagetoken")))) {
              row.SetAttr("rows@next", V + "|" + row.GetAttr("nextpagetoken"));
            }
          }
		  
		  s.oA();
        }
      }
	}
  }
}
