/*
 * Turns one table query into a SOAP request, posts it over HTTP and feeds the reply to an XML row
 * parser. Ux checks the schema, loads table and column metadata, and finds the request operation
 * and response element from the schema's message definitions. It then builds an optional paging
 * block and a response-group block of Include/Exclude flags, from the static requestGroups table
 * or from processElements and AppendQWithFlags, which rely on names gathered by GetOutputElements.
 * It wraps both in an envelope, tells xparser which xpaths mark rows and columns, and posts.
 * During the POST, the callbacks q and x pass response bytes into buffer and characters into
 * xparser; exceptions from buffer are kept in httpException and rethrown by Ux once the POST
 * returns.
 */
using System;

namespace jwo220B {
internal class XSOAPClient : MrN, Vf, JC, JS, Df {
    /// <summary>
    /// Returns an empty string, since pluginName is never given another value.
    /// </summary>
    public String Dh() {
        String pluginName = "";
        return pluginName;
    }

	/// <summary>
	/// Built anew by Ux for each query before the POST, so x, which forwards characters to it,
	/// depends on Ux having run first.
	/// </summary>
	private MoM xparser = null;
	/// <summary>
	/// Created in Ux just before the POST; q writes response bytes into it for alias 1 only.
	/// </summary>
	private tG buffer = null;
	/// <summary>
	/// Holds the first exception thrown while q writes to buffer. Later writes are skipped once it
	/// is set, and Ux rethrows it as a TransferData error after the POST.
	/// </summary>
	private Exception httpException = null;
	/// <summary>
	/// Maps a table name to a comma-separated list of flag elements that AddBooleanElements writes
	/// into the response group. Tables not listed get no fixed flags.
	/// </summary>
	private static JSY<String, String> requestGroups = new JSY<String, String>();
	/// <summary>
	/// Fills requestGroups once per process, before any query can reach AddBooleanElements. Any
	/// table named in the IgnoreHardcodedIncludes setting skips its entry here.
	/// </summary>
	static XSOAPClient() {
		requestGroups.A("JobProfiles_Certification_Qualification_Replacement_Data", "Include_Reference,Include_Certification_Qualifications");
		requestGroups.A("JobProfiles_Competency_Qualification_Replacement_Data", "Include_Reference,Include_Competency_Qualifications");
		requestGroups.A("JobProfiles_Education_Qualification_Replacement_Data", "Include_Reference,Include_Education_Qualifications");
		requestGroups.A("JobProfiles_Language_Qualification_Replacement_Data", "Include_Reference,Include_Language_Qualifications");
		requestGroups.A("JobProfiles_Responsibility_Qualification_Replacement_Data", "Include_Reference,Include_Responsibility_Qualifications");
		requestGroups.A("JobProfiles_Skill_Qualification_Replacement_Data", "Include_Reference,Include_Skill_Qualifications");
		requestGroups.A("JobProfiles_Training_Qualification_Replacement_Data", "Include_Reference,Include_Training_Qualifications");
		requestGroups.A("JobProfiles_Work_Experience_Qualification_Replacement_Data", "Include_Reference,Include_Work_Experience_Qualifications");
		requestGroups.A("JobProfiles_Workers_Compensation_Code_Replacement_Data", "Include_Reference,Include_Workers_Compensation_Data");
		requestGroups.A("Payees", "Include_Reference,Include_Payee_Personal_Information");
		requestGroups.A("Payees_Additional_Name_Data", "Include_Reference,Include_Payee_Personal_Information");
		requestGroups.A("Payees_Address_Data", "Include_Reference,Include_Payee_Personal_Information");
		requestGroups.A("Payees_Disability_Status_Data", "Include_Reference,Include_Payee_Personal_Information");
		requestGroups.A("Payees_Email_Address_Data", "Include_Reference,Include_Payee_Personal_Information");
		requestGroups.A("Payees_Employee_Contract_Data", "Include_Reference,Include_Payee_Contract_Data");
		requestGroups.A("Payees_Extended_Employee_Contract_Data", "Include_Reference,Include_Extended_Employee_Contract_Details");
		requestGroups.A("Payees_Instant_Messenger_Data", "Include_Reference,Include_Payee_Personal_Information");
		requestGroups.A("Payees_Leave_Requests_Corrected_Data", "Include_Reference,Include_Payee_Status_Data");
		requestGroups.A("Payees_Leave_Status_Data", "Include_Reference,Include_Payee_Status_Data");
		requestGroups.A("Payees_Education", "Include_Reference,Include_Payee_Qualfication_Information");
		requestGroups.A("Payees_Job_History", "Include_Reference,Include_Payee_Qualfication_Information");
		requestGroups.A("Payees_Military_Service_Data", "Include_Reference,Include_Payee_Personal_Information");
		requestGroups.A("Payees_Payee_Costing_Allocation_Data", "Include_Reference,Include_Costing_Allocation_Data");
		requestGroups.A("Payees_Payee_Earnings_and_Deductions_Summary_Data", "Include_Reference,Include_Payee_Earnings_and_Deductions_Summary_Data");
		// Names beginning with Exclude get false from AddBooleanElements and all other names get
		// true, so this table asks for eight groups and turns the detailed-compensation one off.
		requestGroups.A("Payees_Payee_Job_Data", "Include_Reference,Include_Payee_Employment_Information,Include_Payee_Compensation_Information,Exclude_Payee_Detailed_Compensation_Information,Include_Payee_Compensation_Prorated_Amount,Include_Payee_Compensation_One_Time_Payment_Rescind_and_Corrects,Include_Payee_Organizations_Information,Include_Management_Chain_Data,Include_Multiple_Managers_in_Management_Chain_Data");
		requestGroups.A("Payees_Payee_Pay_Group_Earnings_and_Deductions_Data", "Include_Reference,Include_Pay_Component_Compensation_Data,Include_Pay_Component_Benefit_Plan_Data,Include_Pay_Component_Benefit_Group_Coverage_Data,Include_Pay_Component_Time_Off_Data,Include_Pay_Component_Time_Off_Adjustment_Data,Include_Pay_Component_Payroll_Input_Data");
		requestGroups.A("Payees_Payee_Payment_Election_Data", "Include_Reference,Include_Payment_Election_Data");
		requestGroups.A("Payees_Payee_Tax_Withholding_Data", "Include_Reference,Include_Payee_Tax_Withholding_Data");
		requestGroups.A("Payees_Payee_Transaction_Log_Corrected_And_Rescinded_Data", "Include_Reference,Include_Transaction_Log_Data");
		requestGroups.A("Payees_Payee_Transaction_Log_Entry_Data", "Include_Reference,Include_Transaction_Log_Data");
		requestGroups.A("Payees_Phone_Data", "Include_Reference,Include_Payee_Personal_Information");
		requestGroups.A("Payees_Related_Person", "Include_Reference,Include_Payee_Related_Persons");
		requestGroups.A("Payees_Relative_Name_Data", "Include_Reference,Include_Payee_Personal_Information");
		requestGroups.A("Payees_Secondary_Termination_Reasons_Data", "Include_Reference,Include_Payee_Status_Data");
		requestGroups.A("Payees_Web_Address_Data", "Include_Reference,Include_Payee_Personal_Information");
		requestGroups.A("Payees_Work_Experience", "Include_Reference,Include_Payee_Qualfication_Information");
		requestGroups.A("Positions_Certification_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
		requestGroups.A("Positions_Competency_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
		requestGroups.A("Positions_Education_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
		requestGroups.A("Positions_Language_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
		requestGroups.A("Positions_Skill_Data", "Include_Reference,Include_Qualifications");
		requestGroups.A("Positions_Training_Data", "Include_Reference,Include_Qualifications");
		requestGroups.A("Positions_Work_Experience_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
		requestGroups.A("ProspectiveStudents", "Include_Reference,Include_Person_Data,Include_Personal_Portfolio_Data,Include_Personal_Information_Data,Include_School_Data,Include_Recruitment_Data,Include_Application_Data,Include_Education_Test_Data,Include_Transcript_Data,Include_Proxy_Data");
		requestGroups.A("Workers", "Include_Reference,Include_Personal_Information");
		requestGroups.A("Workers_Employee_Contracts_Data", "Include_Reference,Include_Employee_Contract_Data");
		requestGroups.A("Workers_Extended_Employee_Contracts_Data", "Include_Reference,Include_Extended_Employee_Contract_Details");
		requestGroups.A("Workers_Contingent_Worker_Tax_Authority_Form_Type_Data", "Include_Reference,Include_Contingent_Worker_Tax_Authority_Form_Information");
		requestGroups.A("Workers_Goal", "Include_Reference,Include_Goals");
		requestGroups.A("Workers_Transaction_Log_Corrected_And_Rescinded_Data", "Include_Reference,Include_Subevents_for_Corrected_Transaction,Include_Subevents_for_Rescinded_Transaction");
		requestGroups.A("Workers_Transaction_Log_Entry", "Include_Reference,Include_Transaction_Log_Data");
		requestGroups.A("Workers_Transaction_Log_Entry_Data", "Include_Reference,Include_Transaction_Log_Data");
		requestGroups.A("Workers_Worker_Goal_Data", "Include_Reference,Include_Goals");
	}
	/// <summary>
	/// Runs one query from start to finish: checks, metadata, request assembly, parser setup and
	/// the POST. It returns early, without posting, on the count branch when a next page is already
	/// known.
	/// </summary>
	public void Ux(JGI nativeQuery) {
		// When Mra.k accepts the query, Ux only passes a new MfU to aD and builds no request.
		if (Mra.k(nativeQuery)) {
			nativeQuery.aD(new MfU());
		} else {
			this.u(nativeQuery);
			qao query = (qao)nativeQuery.aS("query");
			// The schema taken from the query must appear in the list from Mrb.k, or the query
			// fails before any metadata is loaded.
			String schema = MrN.e(query.w().Cx().F(), y);
			String[] SCHEMAS = Mrb.k(y);
			if (!tx.ww(SCHEMAS, schema, true)) {
				throw new UV("ListViews", "Invalid schema specified.");
			}
			qxN[] opsTableInfo = null;
			try {
				// Failures from the metadata calls are wrapped in UV with the stage name
				// (GetTables, Columns), so callers see which lookup failed.
				opsTableInfo = y.qE(y.Kq(), schema, query.w().rD());
			} catch (Exception e){
				throw new UV("GetTables", tx.LY(e), e);
			}


			MrN.j(nativeQuery, y, base.o, schema);
			qIC[] opsViewInfo = null;
			try {
				opsViewInfo = y.qZ(y.Kq(), schema, query.w().rD());
			} catch (Exception e) {
				throw new UV("Columns", tx.LY(e), e);
			}
			IJ columns = new IJ(opsViewInfo);
			String version = MrN.X(y);
			JSY<String, MfC> elements_outputs = Mrx.k(MrN.m(y, schema));
			String operation_action = null;
			Mfr operation_output = null;
			JhS<Mff> operation_inputs = null;

			// A request is resolved only when exactly one table matches. With zero or several,
			// operation_action stays null and the check below throws.
			if (opsTableInfo.Length == 1) {
				schema = opsTableInfo[0].u();
				String request_msg = opsTableInfo[0].SE("other:tableinputmsg");
				String response_msg = opsTableInfo[0].SE("other:tableoutputmsg");
				operation_inputs = Mrx.B(MrN.m(y, schema));

				foreach (Mff msg in operation_inputs) {
					// The input message gives the operation name with its prefix removed, for
					// example "wd:Get_Rows" becomes "Get_Rows". This name becomes the request
					// element and the key of op_input_wrapper.
					if (msg.q.Equals(request_msg) && msg.S.c() == 1) {
						operation_action = msg.S.v(0).a.e("element");
						if (operation_action.StartsWith("wd:")) {
							operation_action = operation_action.Substring(3);
						}
					} else if (msg.q.Equals(response_msg) && msg.S.c() == 1) {
						String element = msg.S.v(0).a.e("element");
						// A response message part with no element attribute ends the whole scan,
						// not just this message.
						if (element == null) {
							break;
						}
						// The element is first found by its full namespaced name. The lookup is
						// then repeated with that entry's cxi, and the result goes to MrN.s to get
						// operation_output.
						element = element.Replace("wd:", "urn:com.workday/bsvc:");
						MfC el_tmp = elements_outputs.e(element);
						if (el_tmp == null) {
							continue;
						}
						el_tmp = elements_outputs.e("urn:com.workday/bsvc:" + el_tmp.cxi);
						operation_output = (Mfr)MrN.s(elements_outputs, el_tmp);
					}
				}
			}

			// Both the operation name and the response type must be found, or no request can be
			// built.
			if (operation_action == null || operation_output == null) {
				throw new UV("Tables", "Unable to find appropriate request for table that matches [" + query.w().rD() + "].");
			}

			// The page marker kept on the query from an earlier call, used for the Page element
			// and the early return below.
			String next_page = nativeQuery.aM("rows@next");

			String output_xpath = "/Envelope/Body/";
			String output_xpath2 = null;
			String child_xpath = opsTableInfo[0].SE("other:childxpath");
			String resource_xpath = null;
			// Without a child path, the row path is the column xpath cut just after the first
			// segment past Response_Data. For example,
			// "A_Response/Response_Data/Row/Row_Data/Name" gives
			// "/Envelope/Body/A_Response/Response_Data/Row".
			if (child_xpath == null) {
				String op_output_xpath = opsViewInfo[0].SE("other:xpath");
				if (op_output_xpath.IndexOf("/Response_Data/") > 0) {
					String top = op_output_xpath.Substring(0, op_output_xpath.IndexOf("/Response_Data/") + 15);
					String mid = op_output_xpath.Substring(op_output_xpath.IndexOf("/Response_Data/") + 15);
					top += mid.Substring(0, mid.IndexOf("/"));
					output_xpath += top;
				}
			} else {
				// With a child path, that path becomes the row xpath, resource_xpath keeps the
				// full column path, and the top-level row path moves to output_xpath2.
				resource_xpath = output_xpath + opsViewInfo[0].SE("other:xpath");
				output_xpath += child_xpath;
				String op_output_xpath = opsViewInfo[0].SE("other:xpath");
				if (op_output_xpath.IndexOf("/Response_Data/") > 0) {
					String top = op_output_xpath.Substring(0, op_output_xpath.IndexOf("/Response_Data/") + 15);
					String mid = op_output_xpath.Substring(op_output_xpath.IndexOf("/Response_Data/") + 15);
					top += mid.Substring(0, mid.IndexOf("/"));
					output_xpath2 = "/Envelope/Body/" + top;
				}
			}

			MfC op_filtertype_wrapper = null;
			MfC op_filtertype = null;
			MfC op_response_group_element = null;
			MfC op_input_wrapper = elements_outputs.e("urn:com.workday/bsvc:" + operation_action);
			// The request wrapper's children are scanned only when its type is Mfr. Otherwise all
			// three markers stay null, and the request gets neither a paging block nor a response
			// filter.
			if (op_input_wrapper.g is Mfr) {
				foreach (MfC el in ((Mfr)op_input_wrapper.g).d) {
					if (el.q.Equals("Response_FilterType")) {
						op_filtertype = el;
					} else if (el.R.Equals("Response_Group")) {
						op_response_group_element = el;
					} else if (el.R.StartsWith("Request_Criteria")) {
						op_filtertype_wrapper = el;
					}
				}
			}

			JSY<String, String> elements = MrN.d(opsTableInfo[0], opsViewInfo);
			qCC<String> reference_elements = Mol.T(query.w(), opsTableInfo[0], elements);
			String request_input = Mol.p(opsTableInfo[0], elements_outputs, operation_inputs, reference_elements, elements);

			String page_size = GetCountValue(query.w().Ch());

			JEM paginated_request = new JEM();
			if (op_filtertype != null) {
				paginated_request.NY("").NY(op_filtertype.R).NY(">\r\n");
				jwo220B.Ux f = jwo220B.Ux.O();
				// The date object's source depends on the HTTPTestFile and GenerateHTTPTestFile
				// settings, so both settings change the as-of dates written below.
				if (!tx.hB(y.MN("HTTPTestFile")) || !tx.hB(y.MN("GenerateHTTPTestFile"))) {
					f = jwo220B.Ux.X("");
				}
				f.DX(2);
				f.c(1 - f.z());
				f.u(1 - f.SI());
				f.w(-f.SE());
				f.s(-f.SA());
				f.DE(-f.SX());
				f.L(-f.Sq());
				// The effective date uses the yyyy-MM-dd pattern; the entry date-time uses the
				// pattern given by the empty string.
				paginated_request.NY("        <bsvc:As_Of_Effective_Date>").NY(f.qG("yyyy-MM-dd")).NY("</bsvc:As_Of_Effective_Date>\r\n");
				paginated_request.NY("        <bsvc:As_Of_Entry_DateTime>").NY(f.qG("")).NY("</bsvc:As_Of_Entry_DateTime>\r\n");
				if (!tx.hB(next_page)) {
					paginated_request.NY("        <bsvc:Page>").NY(next_page).NY("</bsvc:Page>\r\n");
				}
				if (!tx.hB(page_size)) {
					paginated_request.NY("        <bsvc:Count>1</bsvc:Count>\r\n");
				}
				paginated_request.NY("<").NY(op_filtertype.R).NY(">\r\n");
			}
			JSY<String, String> elementsOutput = new JSY<String, String>();
			GetOutputElements(opsViewInfo, new IJ(opsViewInfo), elementsOutput, query.w().Ch());
			JEM responseFilter = new JEM();
			// A ResponseGroup value on the query replaces every computed flag.
			// IgnoreHardcodedIncludes lists tables whose fixed requestGroups entry must be
			// dropped.
			String responseGroup = WP.pL(query.w().CE(), "ResponseGroup");
			String requestGroup = y.MN("IgnoreHardcodedIncludes");
			String requestGroupKey = AddBooleanElements(opsTableInfo[0].j(), "      ");
			if (requestGroup != null) {
				String[] RGKEYS = tx.qv(requestGroup, true);
				foreach (String RGKEY in RGKEYS) {
					if (tx.YN(RGKEY, opsTableInfo[0].j())) {
						requestGroupKey = "";
						break;
					}
				}			
			}

			// Order of choice: the explicit ResponseGroup text first, then either flags computed
			// by processElements or the fixed requestGroups text, depending on requestGroupKey.
			if (op_response_group_element != null) {
				responseFilter.NY("").NY(op_response_group_element.R).NY(">\r\n");
				if (!tx.hB(responseGroup)) {
					responseFilter.NY(responseGroup);
				} else if (tx.hB(requestGroupKey)) {
					responseFilter.NY(processElements("      ", op_response_group_element, child_xpath, output_xpath, operation_output, elementsOutput, columns, (tx.hB(child_xpath) || query.w().rD().IndexOf('_') > -1)));
				} else {
					responseFilter.NY(requestGroupKey);
				}
				responseFilter.NY("").NY(op_response_group_element.R).NY(">\r\n");
			} else if (op_filtertype_wrapper != null) {
				responseFilter.NY("").NY(op_filtertype_wrapper.R).NY(">\r\n");
				bool foundItem = false;
				if (tx.hB(requestGroupKey)) {
					bool foundGroup = false;
					for (int x = 0; x < ((Mfr)op_filtertype_wrapper.g).d.c(); x++) {
						MfC group = ((Mfr)op_filtertype_wrapper.g).d.v(x);
						if (group.g is Mfr) {
							for (int y = 0; y < ((Mfr)group.g).d.c(); y++) {
								if (((Mfr)group.g).d.v(y).R.StartsWith("Include") || ((Mfr)group.g).d.v(y).R.StartsWith("Exclude")) {
									foundGroup = true;
									foundItem = true;
									break;
								}
							}
							if (foundGroup) {
								responseFilter.NY("").NY(group.R).NY(">\r\n");
								responseFilter.NY(processElements("        ", group, child_xpath, output_xpath, operation_output, elementsOutput, columns, (tx.hB(child_xpath) || query.w().rD().IndexOf('_') == -1)));
								responseFilter.NY("").NY(group.R).NY(">\r\n");
								break;
							}
						}
					}
				} else {
					responseFilter.NY(requestGroupKey);
					foundItem = true;
				}
				// The wrapper is closed when a flag group was written or when its O value differs
				// from "0". Otherwise s(0) is called on responseFilter and no filter is sent.
				if (foundItem || !tx.YC(op_filtertype_wrapper.O, "0")) {
					responseFilter.NY("").NY(op_filtertype_wrapper.R).NY(">\r\n");
				} else {
					responseFilter.s(0);
				}
			}

			JEM request = new JEM();
			// The envelope is put together in a fixed order: header text from the user, password
			// and Tenant settings, then the operation element with its version, request input,
			// paging block, response filter, and the closing tags.
			request.NY("<soapenv:Envelope xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:bsvc=\"urn:com.workday/bsvc\">\r\n");
			request.NY(Moq.j(y.MN("user"), y.MN("password"), y.MN("Tenant")));
			request.NY("  <soapenv:Body>\r\n");
			request.NY("").NY(operation_action).NY(" bsvc:version=\"").NY(version).NY("\">\r\n");
			if (!tx.hB(request_input)) {
				request.NY(request_input);
			}
			request.NY(paginated_request);
			request.NY(responseFilter);
			request.NY("").NY(operation_action).NY(">\r\n");
			request.NY("  </soapenv:Body>\r\n");
			request.NY("</soapenv:Envelope>\r\n");
			buffer = new tG(4096, "utf-8", (String)null, this);
			// The flag passed to MoM follows the same page_size test as the count branch below.
			if (!tx.hB(page_size)) {
				xparser = new MoM(nativeQuery, true);
			} else {
				xparser = new MoM(nativeQuery, false);
			}
			qCC<String> xpaths = new qCC<String>();
			JhN elementTable = new JhN();
			JhN aggregateTable = new JhN();
			// On the count branch, a known next page means there is nothing to fetch, so Ux
			// returns without posting.
			if (!tx.hB(page_size)) {
				if (!tx.hB(next_page)) {
					return;
				}
				String row_xpath = opsViewInfo[0].SE("other:xpath");
				// Only the total is parsed. For the row xpath "A_Response/Response_Data/Row", the
				// path becomes "/Envelope/Body/A_Response/Response_Results/Total_Results", paired
				// with page_size.
				elementTable.F("/Envelope/Body/" + row_xpath.Substring(0, row_xpath.IndexOf('/') + 1) + "Response_Results/Total_Results", page_size);
				xpaths.Add("/Envelope/Body/" + row_xpath.Substring(0, row_xpath.IndexOf('/') + 1) + "Response_Results");
				xparser.qf(xpaths);
			} else {
				// Otherwise each row starts at output_xpath, plus output_xpath2 when a child path
				// is used, and every column xpath is paired with its lower-cased column name.
				xpaths.Add(output_xpath);
				if (output_xpath2 != null) {
					xpaths.Add(output_xpath2);
					xparser.B(output_xpath2);
				}
				xparser.qf(xpaths);
				foreach (qIC element in opsViewInfo) {
					String xpath = element.SE("other:xpath");
					String aggregateType = element.SE("other:aggregatetype");
					elementTable.F("/Envelope/Body/" + xpath, element.y().ToLower());
					if (!tx.hB(aggregateType)) {
						aggregateTable.F("/Envelope/Body/" + xpath, element.y().ToLower());
						// Columns marked as aggregates go into aggregateTable too;
						// primitiveaggregate ones are also passed to xparser.m.
						if (aggregateType.Equals("primitiveaggregate")) {
							xparser.m("/Envelope/Body/" + xpath);
						}
					}
				}
				xparser.p(resource_xpath);
			}
			((KE)xparser).B(false);
			xparser.qP(elementTable);
			xparser.qN(aggregateTable);
			// Added to base.o before MD is built from it, so the password element name is recorded
			// under sensitiveurlparams for this request.
			base.o.YD("sensitiveurlparams", "wsse:Password");
			MD httpSettings = new MD(base.o);
			httpSettings.St("text/xml");
			httpSettings.Sf(true);
			String url = MrN.O(y, schema);
			httpSettings.BR(url);
			JW w = new JW(httpSettings);
			w.O(request.ToString());
			w.B(this);
			w.A("POST");
			// Exceptions caught in q during the POST surface here, wrapped as a TransferData
			// error.
			if (httpException != null) {
				throw new UV("TransferData", tx.LY(httpException), httpException);
			}
		}
	}

	/// <summary>
	/// Returns the value of the first qPt token whose d() matches "count" under tx.YN, or null when
	/// there is none. The iterator is disposed in finally even if a token throws.
	/// </summary>
	private static String GetCountValue(qfY<qff> tokens) {
		String count = null;
		qfC<qff> iterator = tokens.v();
		try {
			while (iterator.MoveNext()) {
				qff token = iterator.get_Current();
				if (token is qPt && tx.YN(token.d(), "count")) {
					count = token.v();
					break;
				}
			}
		} finally {
			if (iterator != null) {
				((IDisposable)iterator).Dispose();
			}
		}
		return count;
	}

	/// <summary>
	/// Writes one flag element per name in the table's requestGroups entry, each indented by tabs.
	/// For "Workers", both Include_Reference and Include_Personal_Information get true; a table not
	/// in the map yields an empty string.
	/// </summary>
	private static String AddBooleanElements(String table, String tabs) {
		JEM xml = new JEM();
		if (requestGroups.ContainsKey(table)) {
			String[] includes = tx.qv(requestGroups.e(table), true);
			foreach (String include in includes) {
				xml.NY(tabs).NY("").NY(include).NY(">");
				if (include.StartsWith("Include")) {
					xml.NY("true");
				} else {
					xml.NY("false");
				}
				xml.NY("").NY(include).NY(">\r\n");
			}
		}
		return xml.ToString();
	}

	/// <summary>
	/// Adds to xpaths one path per unbounded child (prefix + "/" + name), with xmlLength passed
	/// back to xml.s after each append. With no unbounded child, it recurses into complex children
	/// named "*_Data". Otherwise it hands the bounded "*_Data" children to GetSubGroup.
	/// </summary>
	private void GetElements(Mfr group, JEM xml, qCC<String> xpaths) {
		int xmlLength = xml.j();
		bool duplicates = false;
		foreach (MfC element in group.d) {
			if (element.a.Equals("unbounded")) {
				xml.NY("/").NY(element.R);
				xpaths.Add(xml.ToString());
				xml.s(xmlLength);
				duplicates = true;
			}
		}

		// For example, for children Y (unbounded) and X_Data (complex, bounded), Y's path is added
		// and X_Data is searched with GetSubGroup.
		if (!duplicates) {
			foreach (MfC element in group.d) {
				if (element.R.EndsWith("_Data") && element.g is Mfr) {
					xml.NY("/").NY(element.R);
					GetElements((Mfr)element.g, xml, xpaths);
					xml.s(xmlLength);
				}
			}
		} else {
			foreach (MfC element in group.d) {
				if (element.R.EndsWith("_Data") && element.g is Mfr && !element.a.Equals("unbounded")) {
					xml.NY("/").NY(element.R);
					GetSubGroup((Mfr)element.g, xml, xpaths);
					xml.s(xmlLength);
				}
			}
		}
	}

	/// <summary>
	/// Follows a chain of single-child groups down to an unbounded element and adds its path. A
	/// group with zero or several children adds nothing.
	/// </summary>
	private void GetSubGroup(Mfr group, JEM xml, qCC<String> xpaths) {
		int xmlLength = xml.j();
		if (group.d.c() == 1) {
			MfC x = group.d.v(0);
			if (x.a.Equals("unbounded")) {
				xml.NY("/").NY(x.R);
				xpaths.Add(xml.ToString());
				xml.s(xmlLength);
			} else if (x.g is Mfr) {
				xml.NY("/").NY(x.R);
				GetSubGroup((Mfr)x.g, xml, xpaths);
				xml.s(xmlLength);
			}
		}
	}

	/// <summary>
	/// Collects the "_Data" names in row paths after Response_Data, then writes Include/Exclude
	/// flags for them via AppendQWithFlags. It returns the flag text, which callers place inside
	/// the response group.
	/// </summary>
	private String processElements(String spaces, MfC op_response_group_element, String child_xpath, String output_xpath, Mfr operation_output, JSY<String, String> elementsOutput, IJ columns, bool addFlags) {
		qCC<String> xpaths = new qCC<String>();
		JEM xml = new JEM();
		bool included = false;
		qCC<String> matches = new qCC<String>();
		// Example: "/Envelope/Body/A/Response_Data/Row/Row_Data/Sub_Data" gives ["Row_Data",
		// "Sub"]. The first match is kept whole, and later ones lose "_Data".
		if (!tx.hB(child_xpath)) {
			String[] xpathparts = tx.wj(output_xpath, true, "/");
			bool shouldLog = false;
			foreach (String xpathpart in xpathparts) {
				if (shouldLog && xpathpart.EndsWith("_Data")) {
					if (matches.CW() == 0) {
						matches.Add(xpathpart);
					} else {
						matches.Add(xpathpart.Substring(0, xpathpart.IndexOf("_Data")));
					}
				}
				if (xpathpart.Equals("Response_Data")) {
					shouldLog = true;
				}
			}
			included = AppendQWithFlags(op_response_group_element, xml, matches, spaces, true, elementsOutput, columns, addFlags);
			if (!included && addFlags) {
				xml.s(0);
			}
		} else {
			// The other branch gets the paths from the first unbounded complex child of
			// operation_output. It applies the same naming rule per path and skips names already
			// collected.
			JEM tmpxml = new JEM();
			tmpxml.NY(output_xpath);
			foreach (MfC el in operation_output.d) {
				if (el.g is Mfr && el.a.Equals("unbounded")) {
					GetElements((Mfr)el.g, tmpxml, xpaths);
					break;
				}
			}
			JhG<String> iterator = xpaths.p();
			try {
				while (iterator.MoveNext()) {
					String xpath = iterator.get_Current();
					String[] xpathparts = tx.wj(xpath, true, "/");
					bool shouldLog = false;
					int count = 0;
					foreach (String xpathpart in xpathparts) {
						if (shouldLog && xpathpart.EndsWith("_Data")) {
							if (count == 0) {
								if (!matches.Contains(xpathpart)) {
									matches.Add(xpathpart);
								}
							} else {
								String match = xpathpart.Substring(0, xpathpart.IndexOf("_Data"));
								if (!matches.Contains(match)) {
									matches.Add(match);
								}
							}
							count++;
						}
						if (xpathpart.Equals("Response_Data")) {
							shouldLog = true;
						}
					}
				}
			} finally {
				if (iterator != null) {
					((IDisposable)iterator).Dispose();
				}
			}
		}

		// The second pass (include = false) runs when the first pass turned nothing on, or when
		// the first pass never ran.
		if (!included && addFlags) {
			AppendQWithFlags(op_response_group_element, xml, matches, spaces, false, elementsOutput, columns, addFlags);
		}

		return xml.ToString();
	}

	/// <summary>
	/// Writes one flag per child of root and returns whether any child requests data. If none does
	/// and addFlags is set, xml.s(0) is called before returning false.
	/// </summary>
	private bool AppendQWithFlags(MfC root, JEM xml, qCC<String> xpaths, String tabs, bool include, JSY<String, String> elementsOutput, IJ columns, bool addFlags) {
		bool included = false;
		foreach (MfC el in ((Mfr) root.g).d) {
			xml.NY(tabs).NY("").NY(el.R).NY(">");
			String element_name = el.R;
			// The part after the first underscore names the column: "Include_Personal_Information"
			// becomes "Personal_Information" and is checked in lower case against elementsOutput.
			element_name = element_name.Substring(element_name.IndexOf('_') + 1);
			// Include_Reference is always true whatever the mode.
			if (el.R.Equals("Include_Reference")) {
				xml.NY("true");
			} else {
				bool complexItem = false;
				bool containsColumn = elementsOutput.ContainsKey(element_name.ToLower());
				bool hasItem = ((bG<qIC>)columns).L(element_name);
				JhG<String> iterator = xpaths.p();
				try {
					while (iterator.MoveNext()) {
						String element = iterator.get_Current();
						// A flag whose name starts with Include_ or Exclude_ followed by a
						// collected name follows the mode. In include mode, or when the column was
						// requested, Include gets true and Exclude gets false; otherwise the
						// reverse.
						if (el.R.StartsWith("Include_" + element)) {
							if (include || containsColumn) {
								xml.NY("true");
								included = true;
							} else {
								xml.NY("false");
							}
							complexItem = true;
							break;
						} else if (el.R.StartsWith("Exclude_" + element)) {
							if (include || containsColumn) {
								xml.NY("false");
								included = true;
							} else {
								xml.NY("true");
							}
							complexItem = true;
							break;
						}
					}
				} finally {
					if (iterator != null) {
						((IDisposable)iterator).Dispose();
					}
				}
				// An unmatched Include_ flag is true when the column is both requested and known,
				// false in include mode, and true otherwise.
				if (!complexItem && el.R.StartsWith("Include_")) {
					if (containsColumn && hasItem) {
						xml.NY("true");
						included = true;
					} else if (include) {
						xml.NY("false");
					} else {
						xml.NY("true");
						included = true;
					}
				} else if (!complexItem) {
					if (!containsColumn && hasItem) {
						xml.NY("false");
						included = true;
					} else if (include) {
						xml.NY("true");
					} else {
						xml.NY("false");
						included = true;
					}
				}
			}
			xml.NY("").NY(el.R).NY(">\r\n");
		}
		if (!included && addFlags) {
			xml.s(0);
		}
		return included;
	}

	/// <summary>
	/// Fills outputElements with lower-cased names of requested columns and of the first two path
	/// segments after Response_Data. GetOutputElements and AddOutputElement recurse through grouped
	/// tokens.
	/// </summary>
	private void GetOutputElements(qIC[] metadata, IJ ocolumns, JSY<String, String> outputElements, qfY<qff> query) {
		qfC<qff> iterator = query.v();
		try {
			while (iterator.MoveNext()) {
				qff token = iterator.get_Current();
				// A qNa token adds every column in metadata and stops the scan.
				if (token is qNa) {
					foreach (qIC element in metadata) {
						outputElements.A(element.y().ToLower(), "");
						String xpath = element.SE("other:xpath");
						// "A_Response/Response_Data/Row/Row_Data/Name" leaves "Row/Row_Data/Name",
						// so "row" and "row_data" are added.
						xpath = xpath.Substring(xpath.IndexOf("/Response_Data/") + 15);
						String[] xpathparts = tx.qu(xpath, '/');
						if (!(xpathparts.Length <= 0 || outputElements.ContainsKey(xpathparts[0]))) {
							outputElements.A(xpathparts[0].ToLower(), "");
						}
						if (!(xpathparts.Length <= 1 || outputElements.ContainsKey(xpathparts[1]))) {
							outputElements.A(xpathparts[1].ToLower(), "");
						}
					}
					break;
				} else if (token is qPt) {
					GetOutputElements((qPt)token, outputElements, ocolumns);
				} else if (token is qPS && !(token is qNa)) {
					AddOutputElement((qPS)token, outputElements, ocolumns);
				}
			}
		} finally {
			if (iterator != null) {
				((IDisposable)iterator).Dispose();
			}
		}
	}

	/// <summary>
	/// Walks a token group recursively, handling nested groups and single tokens the same way as
	/// the top-level scan.
	/// </summary>
	private void GetOutputElements(qPt group, JSY<String, String> outputElements, IJ ocolumns) {
		qfC<qfo> iterator = group.F().v();
		try {
			while (iterator.MoveNext()) {
				qfo token = iterator.get_Current();
				if (token is qPt) {
					GetOutputElements((qPt)token, outputElements, ocolumns);
				} else if (token is qPS && !(token is qNa)) {
					AddOutputElement((qPS)token, outputElements, ocolumns);
				}
			}
		} finally {
			if (iterator != null) {
				((IDisposable)iterator).Dispose();
			}
		}
	}

	/// <summary>
	/// Each name is added once, keyed in lower case. When a column is found for it, the first two
	/// segments of its path after Response_Data are added too.
	/// </summary>
	private void AddOutputElement(qPS g, JSY<String, String> outputElements, IJ ocolumns) {
		if (!outputElements.ContainsKey(g.d().ToLower())) {
			outputElements.A(g.d().ToLower(), "");
			qIC element = ocolumns.L(g.d());
			if (element != null) {
				String xpath = element.SE("other:xpath");
				xpath = xpath.Substring(xpath.IndexOf("/Response_Data/") + 15);
				String[] xpathparts = tx.qu(xpath, '/');
				if (xpathparts.Length > 0 && !outputElements.ContainsKey(xpathparts[0])) {
					outputElements.A(xpathparts[0].ToLower(), "");
				}
				if (xpathparts.Length > 1 && !outputElements.ContainsKey(xpathparts[1])) {
					outputElements.A(xpathparts[1].ToLower(), "");
				}
			}
		}
	}

	/// <summary>
	/// This callback and those through r have empty bodies, so their notifications have no effect;
	/// only q with byte data and x do work.
	/// </summary>
	public void f(int aliasID, String localName) {
	}

	public void S(String dataType, int rows, String xpath) {
	}

	public void P(int aliasID, String localName) {
	}

	public void o(int aliasID) {
	}

	public void a(int aliasID, String attrName) {
	}

	public void N(String name, String value) {
	}

	public void C(int aliasID, String value, String dataType) {
	}

	public void W(String localName, bool[] terminate) {
	}

	public void q(byte[] data, String localName, String dataType, String xpath, bool[] terminate) {
	}

	public void f(String localName) {
	}

	public void J(String dataType, String localName, String xpath, String stmt_tbl, String col1, bool errorEnd) {		
	}

	public void P(int aliasID) {
	}

	public void r(String dataType, int rows, String xpath) {
	}

	/// <summary>
	/// Only data for alias 1 reaches buffer, and only until the first failure is stored in
	/// httpException.
	/// </summary>
	public void q(int aliasID, long rows, int dtLen, byte[] data) {
		if (httpException == null && aliasID == 1) {
			try {
				buffer.F(data, 0, data.Length);
			} catch (Exception ex) {
				httpException = ex;
			}
		}
	}

	/// <summary>
	/// Passes response characters straight to the parser Ux set up.
	/// </summary>
	public void x(char[] value, int offset, int length) {
		xparser.b(value, offset, length);
	}
}
}
