/*
 * Each sealed class below carries out one remote list, site, view or document operation from the
 * parameters in a cef context. HQ is the entry point and follows one pattern in most classes. It
 * creates a request object and passes it to SuB.G. When pO.S() holds, it calls pO.rA and sets
 * UsePlatformHTTPClient=true. It checks required parameters with SuB.n, runs the operation,
 * reports SGu through SuB.m and SuB.p, and sends Af through SuB.m and rethrows it. Classes that
 * hand themselves to mx or to a request constructor get rows back in sL or other callbacks, which
 * set output fields with aa and end with FL. ListColumn holds column metadata that sorts by Name.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;

namespace rxo220u {
	sealed class Sft : fV, St {
		private Sul list;
		/// <summary>
		/// A new Sul is created on every call, and it goes through SuB.G before any option is added
		/// to it.
		/// </summary>
		public void HQ(cef context) {
			list = new Sul();
			SuB.G(context, (SuA)list);

			// The same pairing appears in most classes here: pO.rA runs on the context first, and
			// then the request gets the UsePlatformHTTPClient=true option.
			if (pO.S()) {
				pO.rA(context, null);
				list.mQ( "UsePlatformHTTPClient=true");
			}
			// SuB.n sits outside the try block, so anything it throws bypasses the SGu and Af
			// handlers below.
			SuB.n( "name", context);

			try {
				// This instance goes to mx before JS is called, and sL here writes the output. The
				// other St classes here also pass themselves to mx ahead of their main call.
				list.mx(this);
				list.JS(context.kc("name"));
			} catch(SGu e) {
				SuB.m(context, list, e);
				SuB.p(context, e);
			} catch(Af e) {
				SuB.m(context, list, e);
				throw;
			}
			SuB.q(context, list);
		}

		public string yg() {
			string result = "";
			return result;
		}

		public void sL(cef context) {
			context.aa("name", context.kc("name"));
			context.aa("@affectedrows", "1");
			context.FL();
		}
	}

	sealed class SfI : fV, St {//UpdateListItems
		/// <summary>
		/// -1 means no itemcount parameter was given. HQ replaces it only in batch mode. sL tests
		/// it to choose between per-item Success/ErrorMessage output and the single-item path,
		/// which throws on error.
		/// </summary>
		private int itemcount = -1;
		private cef output;

		public void HQ(cef context) {
			output = context;			
			SuM msrr_info = new SuM(this);
			SuB.G(context, (SuA)msrr_info);

			if (pO.S()) {
				pO.rA(context, null);
				msrr_info.d("UsePlatformHTTPClient=true");
			}

			// Both list and itemid are checked unconditionally, so itemid is required even when
			// itemcount drives a batch.
			SuB.n( "list", context);
			SuB.n( "itemid", context);

			try {
				msrr_info.i(context.kc("list"));
				
				// ContinueOnError=<raw text> is added only when pO.YF returns false for the
				// continueonerror parameter.
				if(!pO.YF(context.kc("continueonerror"))) {
					msrr_info.d("ContinueOnError=" + context.kc("continueonerror"));
				}
				int rowIndex;
				if(!pO.YF(context.kc("itemcount"))) {
					int item_index;
					string field;
					// An itemcount of 0 runs no loop iterations. It still puts sL into batch mode,
					// because 0 > -1.
					itemcount = pO.WN(context.kc("itemcount"));

					for( item_index = 0 ; item_index < itemcount ; item_index++ ) {
						msrr_info.d();
						// Every item is given the same field list, taken from the fieldname
						// parameter. The field names are then read one by one by field_index.
						msrr_info.S(item_index, context.kF("fieldname"));

						for(int field_index = 0 ; field_index < msrr_info.V(item_index) ; field_index++) {
							msrr_info.O(item_index, field_index);

							field = context.ay( "fieldname", field_index);

							msrr_info.i(item_index, field);

							// When the request has a non-empty attr_<field> parameter, the value
							// is read under that name instead. For example, with attr_Title
							// present, item 2 reads attr_Title at index 2. The plain name is still
							// what was passed to msrr_info.i.
							if(context.JQ().Ma("attr_" + field).Length > 0) {
								field = "attr_" + field;
							}

							// The value is indexed by item_index, while the field name was indexed
							// by field_index. Names are shared across items; values belong to each
							// item.
							string value = context.ay( field, item_index);

							msrr_info.q(item_index, value);
						}
					}
				} else {
					msrr_info.d();
					// The row index is taken from h() after d(). If h() returns 1, row 0 is
					// filled.
					rowIndex = msrr_info.h()-1;
					// The single-item row starts with one field, ID, set from itemid. When fileref
					// is present, S is called again with 2, and FileRef goes at field index 1.
					msrr_info.S(rowIndex,1);
					msrr_info.O(rowIndex, 0);
					msrr_info.i(rowIndex, "ID");
					msrr_info.q(rowIndex, context.kc("itemid"));

					if(!pO.YF(context.kc("fileref"))) {
						msrr_info.S(rowIndex, 2);
						msrr_info.O(rowIndex, 1);
						msrr_info.i(rowIndex, "FileRef");
						msrr_info.q(rowIndex, context.kc("fileref"));
					}
				}

				msrr_info.mx(this);
				// The XPath passed to mt targets the Result elements inside the UpdateListItems
				// SOAP response. sL reads errortext from the rows.
				msrr_info.mt( "/soap:Envelope/soap:Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result");
				msrr_info.l();

			} catch(SGu e) {
				SuB.m(context, msrr_info, e);
				// In batch mode, an SGu whose q() is 909 gets only SuB.m. Every other SGu also
				// goes to SuB.p.
				if(!pO.YF(context.kc("itemcount")) && e.q() == 909) {
				} else {
					SuB.p(context, e);
				}
			} catch(Af e) {
				SuB.m(context, msrr_info, e);
				throw;
			}

			SuB.q(context, msrr_info);
		}
	
		public string yg() {
			string result = "";
			return result;
		}

		/// <summary>
		/// In batch mode, each row gives Success=true when pO.YF accepts errortext as empty;
		/// otherwise it gives Success=false plus ErrorMessage. In single-item mode, a non-empty
		/// errortext becomes Af with code 400, thrown before FL.
		/// </summary>
		public void sL(cef context) {
			cOA row = context.Jg();

			if(itemcount > -1) {
				if(pO.YF(row.MH("errortext"))) {
					context.aa("Success", "true");
				} else {
					context.aa("Success", "false");
					context.aa("ErrorMessage", row.MH("errortext"));
				}
			} else {
				if(!pO.YF(row.MH("errortext"))) {
					throw new Af("400", row.MH("errortext"));
				}
				context.aa("@affectedrows", "1");
			}

			// id always repeats the itemid parameter, so in batch mode every row carries the same
			// id.
			context.aa("id", context.kc( "itemid"));
			context.FL();
		}
	}

	sealed class Sfe : fV {//DeleteList
		/// <summary>
		/// This class does not implement St. HQ writes the output itself after SuB.q.
		/// </summary>
		public void HQ(cef context) {
			Sue msrr_info = new Sue(this);
			SuB.G(context, (SuA)msrr_info);

			if (pO.S()) {
				pO.rA(context, null);
				msrr_info.mQ( "UsePlatformHTTPClient=true");
			}

			SuB.n( "list", context);

			try {
				msrr_info.Y(context.kc("list"));
			} catch(SGu e) {
				SuB.m(context, msrr_info, e);
				SuB.p(context, e);
			} catch(Af e) {
				SuB.m(context, msrr_info, e);
				throw;
			}

			SuB.q(context, msrr_info);
			// These lines also run after an SGu has been handled, if SuB.p returns. Result=Success
			// is written in that case too.
			context.aa("result", "Success");
			context.FL();
		}

		public string yg() {
			string result = "";
			return result;
		}
	}

	sealed class SfR : fV, St {//DeleteListColumn
		/// <summary>
		/// deleted records that a row's title matched listName. deleteColumn first records that the
		/// column was found; in the last phase it is reassigned to whether the update reported
		/// failure.
		/// </summary>
		private bool deleted = false;
		private bool deleteColumn = false;
		/// <summary>
		/// These two flags tell sL which stage it is in: list lookup, column lookup, or update
		/// result. HQ switches them between calls.
		/// </summary>
		private bool deletePhase = true;
		private bool deleteColumnPhase = false;
		private string columnName = "";
		private string listName = "";
		internal Sue listInfo = null;
		private cef output;

		public void HQ(cef context) {
			output = context;
			listInfo = new Sue(this);
			SuB.G(context, (SuA)listInfo);

			listName = context.kc( "list");
			columnName = context.kc( "ColumnName");

			listInfo.mx(this);

			// Only sL can set deleted, so G must deliver its rows to sL while deletePhase is true.
			// Otherwise the not-found error below is thrown.
			listInfo.G();

			if(!deleted) {
				// SGd.R is given code 500 and a message in which {0} is replaced by listName.
				throw SGd.R( "500" , "The list {0} was not found." , listName);
			}

			// Switching the phase before O makes sL compare column names instead of list titles.
			deletePhase = false;
			deleteColumnPhase = true;

			listInfo.O(listName);

			if(!deleteColumn) {
				throw SGd.R( "500" , "The {0} column is not found." , columnName);
			}

			// With both flags false, any row that reaches sL from here on is treated as the update
			// result.
			deleteColumnPhase = false;

			listInfo.d();
			// The update carries a single entry at index 0 naming columnName. The XPath given to
			// mt targets the DeleteFields result.
			listInfo.j(0, columnName);
			listInfo.G(0, columnName);
			listInfo.vj(0, 1);
			listInfo.mt("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/DeleteFields");

			// Only listInfo.C is inside the try. Errors from the earlier lookups and both
			// not-found errors propagate without SuB.m.
			try {
				listInfo.C(listName);
			} catch(SGu e) {
				SuB.m(context, listInfo, e);
				SuB.p(context, e);
			} catch (Af e) {
				SuB.m(context, listInfo, e);
				throw;
			}
		}

		/// <summary>
		/// Returns null, where the other classes return an empty string.
		/// </summary>
		public string yg() {
			string result = null;
			return result;
		}

		public void sL(cef context) {
			cOA row = context.Jg();

			if(deletePhase) {
				// The !deleted test short-circuits, so rows after the first match are not
				// compared.
				if(!deleted && pO.QN(listName, row.MH("title"))) {
					deleted = true;
				}
			} else if(deleteColumnPhase) {
				// The value compared with columnName is pO.Qf(colname, displayname), using pO.fY
				// with true. As with the list, only the first match counts.
				if(!deleteColumn && pO.fY(pO.Qf(row.MH("colname"), row.MH("displayname")), columnName, true)) {
					deleteColumn = true;
				}
			} else {
				// When method.errortext matches "failed" under pO.fY, Result=Failed is written;
				// otherwise Result=Success.
				deleteColumn = pO.fY(row.MH("method.errortext"), "failed", true);
				row.MN("*");
				row.Mr(new cut());

				if(deleteColumn) {
					context.aa("Result", "Failed");
				} else {
					context.aa("Result", "Success");
				}

				context.FL();
			}
		}
	}

	sealed class Sff : fV {//DeleteApp
		private Sul deleteAppInfo;
		public void HQ(cef context) {
			deleteAppInfo = new Sul();
			SuB.G(context,(SuA)deleteAppInfo);

			if (pO.S()) {
				pO.rA(context, null);
				deleteAppInfo.mQ( "UsePlatformHTTPClient=true");
			}

			SuB.n( "name", context);

			try {
				deleteAppInfo.JA(context.kc( "name"));
			} catch(SGu e) {
				SuB.m(context, deleteAppInfo, e);
				SuB.p(context, e);
			} catch(Af e) {
				SuB.m(context, deleteAppInfo, e);
				throw;
			}
			// Unlike Sft, the output row is finished here before SuB.q runs.
			context.aa("@affectedrows", "1");
			context.aa("name", context.kc( "name"));
			context.FL();

			SuB.q(context, deleteAppInfo);
		}

		public string yg() {
			string result = "";
			return result;
		}
	}

	sealed class SfO : fV, SfW {//DeleteGroup
		private Sul deletegroup;
		private cef output;

		public void HQ(cef context) {
			output = context;
			deletegroup = new Sul(this);
			SuB.G(context,(SuA)deletegroup);

			if (pO.S()) {
				pO.rA(context, null);
				deletegroup.mQ( "UsePlatformHTTPClient=true");
			}

			SuB.n( "loginname", context);

			try {
				deletegroup.Jp(context.kc( "loginname"));
			} catch(SGu e) {
				SuB.m(context, deletegroup, e);
				SuB.p(context, e);
			} catch (Af e) {
				SuB.m(context, deletegroup, e);
				throw;
			}
			context.aa("@affectedrows", "1");
			context.aa("loginname", context.kc("loginname"));
			context.FL();

			SuB.q(context, deletegroup);
		}

		public string yg() {
			string result = "";
			return result;
		}

		/// <summary>
		/// Every SfW member in this class ignores its arguments. The output is built entirely in
		/// HQ.
		/// </summary>
		public void er(int percent, string message) {
			return;
		}
		
		public void ss(string name, string loginName, string email, string notes, string id) {
			return;
		}
		
		
		public void J(string name, bool flag, string loginName, string email, long id, string description)
		{
			return;
		}
		
		public void D(string name, string loginName, bool isSiteAdmin, bool isDomainGroup, string email, string notes, 	 string id, string sid)
		{
			return;
		}
	}

	sealed class SfG : fV, SfW {//DeleteGroupMember
		private Sul deleteUserFromGroup;
		private cef output;

		public void HQ(cef context) {
			output = context;
			deleteUserFromGroup = new Sul(this);
			SuB.G(context,(SuA)deleteUserFromGroup);

			if (pO.S()) {
				pO.rA(context, null);
				deleteUserFromGroup.mQ( "UsePlatformHTTPClient=true");
			}

			SuB.n( "loginname", context);
			SuB.n( "group", context);
			try {
				// Lv is given the group first and the login name second, the reverse of the order
				// the checks ran in.
				deleteUserFromGroup.Lv(context.kc( "group"), context.kc( "loginname"));
			} catch(SGu e) {
				SuB.m(context, deleteUserFromGroup, e);
				SuB.p(context, e);
			} catch(Af e) {
				SuB.m(context, deleteUserFromGroup, e);
				throw;
			}
			context.aa("loginname", context.kc( "loginname"));
			context.aa("Result", "True");
			context.FL();

			SuB.q(context, deleteUserFromGroup);
		}

		public string yg() {
			string result = "";
			return result;
		}
	
		public void er(int percent, string message) {
			return;
		}
		
		public void ss(string name, string loginName, string email, string notes, string id) {
			return;
		}
		
		
		public void J(string name, bool flag, string loginName, string email, long id, string description)
		{
			return;
		}
		
		public void D(string name, string loginName, bool isSiteAdmin, bool isDomainGroup, string email, string notes, 	 string id, string sid)
		{
			return;
		}
	}

	sealed class Sfu : fV, SfW {//DeleteRoleMember
		private Sul deleteUserFromRole;
		private cef output;

		public void HQ(cef context) {
			output = context;
			deleteUserFromRole = new Sul(this);
			SuB.G(context,(SuA)deleteUserFromRole);

			if (pO.S()) {
				pO.rA(context, null);
				deleteUserFromRole.mQ( "UsePlatformHTTPClient=true");
			}

			SuB.n( "role", context);
			SuB.n( "loginname", context);
			try {
				// LG is given the role first and the login name second.
				deleteUserFromRole.LG(context.kc( "role"), context.kc( "loginname"));
			} catch(SGu e) {
				SuB.m(context, deleteUserFromRole, e);
				SuB.p(context, e);
			} catch (Af e) {
				SuB.m(context, deleteUserFromRole, e);
				throw;
			}
			context.aa("loginname", context.kc( "loginname"));
			context.aa("Result", "True");
			context.FL();

			SuB.q(context, deleteUserFromRole);
		}

		public string yg() {
			string result = "";
			return result;
		}
	
		public void er(int percent, string message) {
			return;
		}
		
		public void ss(string name, string loginName, string email, string notes, string id) {
			return;
		}
		
		
		public void J(string name, bool flag, string loginName, string email, long id, string description)
		{
			return;
		}
		
		public void D(string name, string loginName, bool isSiteAdmin, bool isDomainGroup, string email, string notes, 	 string id, string sid)
		{
			return;
		}
	}

	sealed class Sfk : fV, Sfp {//DeleteView
		private cef output;

		public void HQ(cef context) {
			output = context;
			SuG views = new SuG(this);
			SuB.G(context, (SuA)views);

			if (pO.S()) {
				pO.rA(context, null);
				views.mQ("UsePlatformHTTPClient=true");
			}

			SuB.n( "viewid", context);

			views.G(context.kc( "list"));
			views.O( context.kc( "viewid"));
			// A single catch of System.Exception sends every failure to SuB.m and SuB.p, and
			// nothing is rethrown. SuB.q and the result output run only if p() returns normally.
			try {
				views.p();
				SuB.q(context, views);
				context.aa("result", "true");
				context.aN( "Successfully deleted the view." , null);
			} catch(System.Exception e) {
				SuB.m(context, views, e);
				SuB.p(context, e);
			}
		}

		public string yg() {
			string result = "";
			return result;
		}

		public void ev(int percent, string message) {
			return;
		}
		
		public void sW(string viewXmlText, string viewName, string viewUrl, string viewType, bool isDefault) {
			return;
		}
	}

	sealed class SfZ : fV, Sfp {//DescribeDefaultView
		private cef output;
		/// <summary>
		/// Stays null until sW receives a view with isDefault true.
		/// </summary>
		private string viewXml = null;
		private string viewColumns = null;
		private SuG describeViews;

		public void HQ(cef context) {
			output = context;
			describeViews = new SuG(this);
			SuB.G(context, (SuA)describeViews);

			SuB.n( "list", context);

			try {
				describeViews.G(context.kc("list"));
				// Only sW sets viewXml. If no default view arrives during i(), O, x and C are
				// skipped and viewColumns stays null.
				describeViews.i();
				if(viewXml != null) {
					describeViews.O(viewXml);
					describeViews.x();
					viewColumns = describeViews.C();
				}
			}catch(SGu e) {
				SuB.m(context, describeViews, e);
				SuB.p(context, e);
			}catch(Af e) {
				SuB.m(context, describeViews, e);
				throw;
			}

			// This check runs even after an SGu was handled by SuB.p, so a failed call that SuB.p
			// did not throw from still ends with this Af naming the list.
			if (viewColumns == null) {
				throw new Af( "SPDescriveDefaultView" , "Could not get the default view of the list " + context.kc("list"));
			}

			context.aa("ViewColumns", viewColumns);
			context.FL();
		}

		public string yg() {
			string result = "";
			return result;
		}
	
		public void ev(int percent, string message) {
			return;
		}
		
		
		public void sW(string viewXmlText, string viewName, string viewUrl, string viewType, bool isDefault) {
			// If several views are flagged as default, the last one received wins.
			if(isDefault) {
				viewXml = viewXmlText;
			}
		}
	}

	sealed class SOY : fV, St {//GetListColumns
	
		/// <summary>
		/// Gets one ListColumn per sL call. SortFields reorders it before output.
		/// </summary>
		private JQl<ListColumn> fields = new JQl<ListColumn>();
		/// <summary>
		/// Becomes true on the first row, so only that row's language, locale, calendertype,
		/// timezone and sortorder are copied onto listInfo.
		/// </summary>
		private bool outputByODKEP;
		private cef output;
		private Sue listInfo;
		
		public void HQ(cef context) {
			output = context;
			listInfo = new Sue(this);
			SuB.G(context, (SuA)listInfo);

			if (pO.S()) {
				pO.rA(context, null);
				listInfo.mQ( "UsePlatformHTTPClient=true");
			}

			SuB.n( "list", context);

			try {
				listInfo.mx(this);
				listInfo.O(context.kc("list"));
			} catch(SGu e) {
				SuB.m(context, listInfo, e);
				SuB.p(context, e);
			} catch(Af e) {
				SuB.m(context, listInfo, e);
				throw;
			}

			fields = SortFields(fields);

			int i;

			// Each column becomes one output row: its attributes are set with aa, and then aN is
			// called with the column name.
			for(i = 0 ; i < fields.oc() ; i++) {
				ListColumn field = fields.Nu(i);
				
				output.aa("name", field.Name);

				// A calculated column with a result type is shown as, for example,
				// Calculated(Number). Without one, only the Type is shown.
				if(field.Type.Equals("Calculated") && !field.CalculatedType.Equals("")) {
					output.aa("type", field.Type + "(" + field.CalculatedType + ")");
				} else {
					output.aa("type", field.Type);
				}

				if(field.Type.Equals("TaxonomyFieldType")) {
					output.aa("termstoreid", field.TermStoreId);
					output.aa("termsetid", field.TermSetId);
					output.aa("anchorid", field.AnchorId);
				}

				// Concatenating with "" turns ints into decimal text and bools into True or False.
				output.aa("columnsize", "" + field.ColumnSize);
				output.aa("displayname", field.DisplayName);
				output.aa("isrequired", "" + field.IsRequired);
				output.aa("hidden", "" + field.Hidden);
				output.aa("iskey", "" + field.IsKey);
				output.aa( "readonly" , "" + field.ReadOnly);
				output.aa( "frombasetype" , "" + field.FromBaseType);
				output.aa( "filterable" , "" + field.Filterable);
				output.aN(field.Name, "");
			}

			SuB.q(context, listInfo);
		}

		public string yg() {
			string result = "";
			return result;
		}

		/// <summary>
		/// Key columns come first and the rest follow in Name order. Columns kept as keys get IsKey
		/// set to true, so their iskey output reads True even when only the name matched.
		/// </summary>
		private JQl<ListColumn> SortFields(JQl<ListColumn> columns) {
			JQl<ListColumn> primaryKey = new JQl<ListColumn>();
			JQl<ListColumn> sortFields = new JQl<ListColumn>();

			cue<ListColumn> items = columns.U();
			try {
				while(items.MoveNext()) {
					ListColumn field = items.Current;
					if(field.IsKey || pO.QN(field.Name, "id")) {//only consider columns named ID or marked as primary key
						field.IsKey = true;
						primaryKey.Add(field);
					} else {
						sortFields.Add(field);
					}
				}
			} finally {
				// Each enumerator is disposed in a finally block, the same way a foreach loop
				// would dispose it.
				if(items != null) {
					((IDisposable)items).Dispose();
				}
			}

			// The list from V() is sorted with List.Sort, which uses ListColumn.CompareTo and
			// therefore Name. It is then handed back through q.
			List<ListColumn> sorted = sortFields.V();
			sorted.Sort();
			sortFields.q(sorted);

			items = primaryKey.U();
			try {
				while(items.MoveNext()) {//place primary key fields at the beginning of the result field list
					ListColumn key = items.Current;
					// Each key is inserted at position 0, so keys end up in reverse input order.
					// Keys A then B give B, A, followed by the sorted columns.
					sortFields.Insert(0, key);
				}
			} finally {
				if(items != null) {
					((IDisposable)items).Dispose();
				}
			}

			JQl<ListColumn> result = sortFields;
			return result;
		}

		public void sL(cef context) {
			cOA row = context.Jg();

			if(!outputByODKEP) {
				outputByODKEP = true;
				listInfo.dnt = pO.Qw(row.MH("language"), 0);
				listInfo.dnu = pO.Qw(row.MH("locale"), 0);
				listInfo.s = pO.Qw(row.MH("calendertype"), 0);
				listInfo.e = pO.Qw(row.MH("timezone"), 0);
				listInfo.dnv = pO.Qw(row.MH("sortorder"), 0);
			}

			String resultType = SuB.G(row.MH("ResultType"));

			ListColumn field = new ListColumn();
			field.Type = row.MH("Type");

			// CalculatedType is set only for a calculated type with a non-empty ResultType after
			// SuB.G. In every other case, a TaxonomyFieldType column takes its three ids from
			// ListFields.0.
			if(pO.QN("calculated", row.MH("type")) && !pO.YF(resultType)) {
				field.CalculatedType = resultType;
			} else {
				if(pO.QN("TaxonomyFieldType", row.MH("type"))) {
					field.TermStoreId = row.MH("ListFields.0.SspId");
					field.TermSetId = row.MH("ListFields.0.TermSetId");
					field.AnchorId = row.MH("ListFields.0.AnchorId");
				}
			}

			field.Name = row.MH("name");
			field.DisplayName = row.MH("displayname");
			field.ColumnName = row.MH("colname");
			field.IsRequired = pO.QH(row.MH("required"), false);
			field.Hidden = pO.QH(row.MH("hidden"), false);
			field.IsKey = pO.QH(row.MH("primarykey"), false);
			field.ReadOnly = pO.QH(row.MH("readonly"), false);
			field.FromBaseType = pO.QH( row.MH( "frombasetype") , false);
			field.ColumnSize = pO.Qw(row.MH("maxlength"), 0);

			field.Filterable = pO.QH(row.MH("frombasetype"), true);

			fields.Add(field);
		}
	}

	/// <summary>
	/// Filterable defaults to true, while ColumnSize and Precision default to -1 until they are
	/// set.
	/// </summary>
	sealed class ListColumn : System.IComparable {
		public string DisplayName = "";
		public string Name = "";
		public string ColumnName = "";
		public string Type = "";
		public string CalculatedType = "";
		public string TermStoreId = "";
		public string TermSetId = "";
		public string AnchorId = "";
		public bool FromBaseType = false;
		public bool IsRequired = false;
		public bool Hidden = false;
		public bool IsKey = false;
		public bool ReadOnly = false;
		public bool Filterable = true;
		public int ColumnSize = -1;
		public int Precision = -1;

		public int CompareTo(object other) {
			// string.Compare is culture-sensitive and sorts a null Name before any other. An
			// argument that is not a ListColumn throws InvalidCastException, and a null argument
			// throws NullReferenceException.
			int result = string.Compare(Name , ((ListColumn)other).Name);
			
			return result;
		}
	}

	sealed class SOc : fV, SRG {//DiscardCheckOut
		private cef output;
		public void HQ(cef context) {
			output = context;
			SuX cdresult = new SuX(this);
			SuB.G(context, (SuA)cdresult);

			if (pO.S()) {
				pO.rA(context, null);
				cdresult.mQ( "UsePlatformHTTPClient=true");
			}

			SuB.n( "library", context);

			// SuB.l combines siteURL, library and remotefile into a SuJ. Its o, S and q members
			// then feed E, QO and Qr in that order.
			SuJ info = SuB.l(context.kc(  "siteURL" ), context.kc( "library" ), context.kc( "remotefile" ));

			try {
				cdresult.E(info.o);
				cdresult.QO(info.S);
				cdresult.Qr(info.q);
				context.aa("result", "true");
				context.aN( "Successfully discard check out the document in document library " + context.kc( "library" ), null);
			} catch(System.Exception e) {
				SuB.p(context, e);
			}
		}

		public string yg() {
			string result = "";
			return result;
		}
		
		
		public void W(string name, string url, string title, string author, string modified, string checkedOutBy, 	 string version, bool isFolder)
		{
			return;
		}
		
		public void M(string name, string url, string title, long size, string author, string modified)
		{
			return;
		}
	}

	sealed class SOS : fV, Sfl {//DownloadDocument_ver1
		private cef output;
		public void HQ(cef context) {
			output = context;
			SuM ml = new SuM(this);
			SuB.G(context, (SuA)ml);

			// When pO.S() holds, this operation is refused outright instead of switching on the
			// platform option.
			if (pO.S()) {
				throw SGd.R( "SharePoint Exception" , "This operation is not supported in the GAE platform.");
			}

			SuB.n( "localfile", context);
			SuB.n( "remotefile", context);

			string localFile = context.kc("localfile");
			string remoteFile = context.kc("remotefile");
			
			try {
				// The local path is given to ml.U before the remote path is given to ml.E.
				ml.U(localFile);
				ml.E(remoteFile);
				SuB.q(context, ml);
				context.aa("result", "true");
				context.aN( "Successfully download the document" , null);
			} catch(System.Exception e) {
				SuB.m(context, ml, e);
				SuB.p(context, e);
			}
		}

		public string yg() {
			string result = "";
			return result;
		}

		public void Bs(string message) {
			return;
		}

		public void eu(int percent, string message) {
			return;
		}

		public void Wu(int percent, string message, string fileName, string url) {
			return;
		}
	}

	sealed class SOW : fV, SRG {//DownloadDocument

		private cef output;

		public void HQ(cef context) {
			output = context;
			SuX cd = new SuX(this);
			SuB.G(context, (SuA)cd);

			if (pO.S()) {
				throw SGd.R( "SharePoint Exception" , "This operation is not supported in the GAE platform.");
			}

			SuB.n( "library", context);

			string localFile = context.kc("localfile");

			// When FileDownloadStream is a cIZ, it is handed to mS. Any other value, including
			// null, falls back to the localfile path.
			object downloadStream = context.kX( "FileDownloadStream");

			SuJ info = SuB.l(context.kc(  "siteurl" ), context.kc( "library" ), context.kc(  "remotefile" ));

			// The remote file checked here is info.q, derived by SuB.l, not the raw remotefile
			// parameter.
			if(pO.YF(info.q)) {
				throw SGd.R( "SharePoint Exception" , "The remote file must be specified.");
			}
			
			try {
				cd.E(info.o);
				cd.QO(info.S);

				cd.T(localFile);

				if(downloadStream is cIZ) {
					cd.mS((cIZ)downloadStream);
				} else {
					cd.T(localFile);
				}

				cd.QL(info.q);
				SuB.q(context, cd);
				context.aa("result", "true");
				context.aN( "Successfully download the document from document library " + context.kc( "library" ), null);
			} catch(System.Exception e) {
				SuB.m(context, cd, e);
				SuB.p(context, e);
			}
		}

		public string yg() {
			string result = "";
			return result;
		}

		public void W(string name, string url, string title, string author, string modified, string checkedOutBy, 	 string version, bool isFolder)
		{
			return;
		}
		
		public void M(string name, string url, string title, long size, string author, string modified)
		{
			return;
		}
	}

	sealed class SOA : fV, Sfl {//IniSharePointAPI

		private cef output;
		

		public string yg() {
			string result = "";
			return result;
		}

		public void HQ(cef context) {
			output = context;

			string user = context.kc( "user");
			string password = context.kc( "password");
			string siteurl = context.kc( "siteurl");
			string edition = pO.fM(context.kc("edition"), " ", "");
			bool usesso = pO.QH(context.kc("usesso"), false);

			// Without usesso, user, password and siteurl are all required. With usesso, only
			// siteurl is.
			if(!usesso && (pO.YF(user) || pO.YF(password) || pO.YF(siteurl))) {
				throw SGd.R( "SharePoint Exception" , "The user, password, or site URL cannot be empty.");
			}
			if(usesso && pO.YF(siteurl)) {
				throw SGd.R( "SharePoint Exception" , "The site URL cannot be empty.");
			}

			string[] cookieAndExpires = null;

			try {
				// The edition text, after pO.fM with " " and "", selects the on-premise login when
				// it matches the on-premise edition name. Everything else, including an empty
				// edition, uses LoginOnline.
				if(pO.QN("SharePointOnPremise", edition)) {
					cookieAndExpires = LoginOnPremise(context, user, password, siteurl);
				} else {
					cookieAndExpires = LoginOnline(context, user, password, siteurl, usesso);
				}
			} catch (Af e) {
				// An Af whose T() text contains SslHandshakeError is wrapped in pp. Any other Af
				// is rethrown with throw e, which resets its stack trace.
				if (e.T().Contains(SslHandshakeError)) {
					throw new pp(e);
				} else {
					throw e;
				}
			}

			// Index 0 is used as the cookie and index 1 as the expiry, so both login paths must
			// return at least two elements.
			WriteCookie(context, cookieAndExpires[0], cookieAndExpires[1]);
		}

		
		private string[] LoginOnline(cef context, string user, string password, string siteurl, bool usesso) {
			SuM cd = new SuM(this);
			SuB.G(context, cd);

			cd.m(user);
			cd.E(siteurl);
			cd.d("SPOnlineAuth=true");
			cd.w(password);

			String stsURL = context.kc("stsURL");
			if(!pO.YF(stsURL)) {
				cd.d("SPOnlineSTS=" + stsURL);
			}

			// SSO adds SPOnlineSSO=true and FollowRedirects=1. The lowercased scheme text
			// negotiate or kerberos selects ADFS scheme 5; anything else, including the fallback
			// none, selects 4.
			if(usesso) {
				cd.d("SPOnlineSSO=true");
				cd.d("FollowRedirects=1");
				String authScheme = (!pO.YF(context.kc(""))) ? context.kc("").ToLower() : "none";
				if (authScheme.Equals("negotiate") || authScheme.Equals("kerberos")) {
					cd.d("SPOnlineADFSAuthScheme=5");
				} else {
					cd.d("SPOnlineADFSAuthScheme=4");
				}
			}

			bool useSystemSspi = pO.QH(  context.kc(  "usesystemsspi" ), false );

			if(useSystemSspi) {
				cd.d("UseSystemSSPI=True");
			}

			// Any exception while writing the log is swallowed, so a logging failure never stops
			// the login.
			try {
				String logFile = context.kc( "logfile");
				if(!pO.YF(logFile)) {
					String record = cd.d("RecordToString");
					if(!pO.YF(record)) {
						String connectionId = context.kc("ConnectionId");
						// The log entry is written as [Connection: <id>], a tab, the pO.FD result
						// of the record, and CRLF.
						An.f(logFile).G(2, "[Connection: {0}]\t{1}", connectionId, pO.FD(record)  + "\r\n");
					}
				}
			} catch(System.Exception) {}

			String cookie = cd.d("SPOnlineSecurityCookies");
			String expires = cd.d("SPOnlineSecurityExpires");

			string[] result = {cookie, expires};
			return result;
		}

		private string[] LoginOnPremise(cef context, string user, string password, string siteurl) {
			String ssoProperties = context.kc( "SSOProperties");
			String relyingParty = null;

			try {
				OV properties = new OV(ssoProperties);
				OA  property;
				
				// Properties are scanned in order, and the first one named URNAddress or
				// RelyingParty supplies relyingParty. If parsing fails, the error is wrapped in Af
				// with the pO.Fh text and the original exception as inner exception.
				while ((property = properties.l()) != null) {
					if (
						pO.QN("URNAddress" , property.b) ||
						pO.QN("RelyingParty" , property.b)
						) {
						relyingParty = property.A;
						break;
					}
				}
			} catch (System.Exception e) {
				throw new Af( "SharePoint Exception" , pO.Fh(e) , e );
			}
			
			cOA settings = context.JZ();
			settings.Me(context.JQ());
			// authscheme is forced to NONE on the settings built from the context, overriding
			// whatever JQ() carried.
			settings.NI("authscheme" , "NONE");
			String SSOLoginUrl = context.kc( "SSOLoginUrl");

			// Both checks run only after the properties have been parsed.
			if(pO.YF(SSOLoginUrl)) {
				throw new Af( "SharePoint Exception" , "The SSOLoginUrl must be specified to use SharePoint premise ADFS Authentication.");
			}
			if(pO.YF(relyingParty)) {
				throw new Af( "SharePoint Exception" , "The RelyingParty must be specified to use SharePoint premise ADFS Authentication.");
			}

			String[] result = Suu.g(user, password, siteurl, settings, SSOLoginUrl, relyingParty);

			return result;
		}

		private void WriteCookie(cef context, string cookie, string expires) {
			context.aa("cookie", cookie);
			
			// An empty expiry is written as an empty string. Otherwise nf() is divided by 60 with
			// integer division, so 3599 becomes 59.
			if(pO.YF(expires)) {
				context.aa("expires", "");
			} else {
				AG expiry = AG.w( expires);
				long remaining = expiry.nf();
				
				context.aa("expires", "" + (remaining / 60));
			}

			context.FL();
		}

		/// <summary>
		/// HQ searches for this text in an Af's T() result to decide whether to wrap the Af in pp.
		/// </summary>
		private static readonly string SslHandshakeError="Cannot conclude ssl handshake.";

		public void Bs(string message) {
			return;
		}

		public void eu(int percent, string message) {
			return;
		}

		public void Wu(int percent, string message, string fileName, string url) {
			return;
		}
	}

	sealed class SOB : fV, Sfl {//GetListItem

		private string resultMessage = "";
		private cef output;
		private SuM displayListItems;

		public void HQ(cef context) {
			output = context;
			displayListItems = new SuM(this);
			SuB.G(context, (SuA)displayListItems);

			if (pO.S()) {
				pO.rA(context, null);
				displayListItems.d("UsePlatformHTTPClient=true");
			}

			SuB.n( "list", context);
			SuB.n( "itemid", context);

			try {
				displayListItems.i(context.kc("list"));
			} catch(SGu e) {
				SuB.m(context, displayListItems, e);
				SuB.p(context, e);
			} catch(Af e) {
				SuB.m(context, displayListItems, e);
				throw;
			}

			String includeFields = pO.Qf(context.kc("fields"), "");

			// With fields set to *, IncludedFields is sent empty. Otherwise the caller's fields
			// come before a fixed set of columns, so an empty fields value yields
			// IncludedFields=,Author,....
			if(includeFields.Equals("*")) {
				displayListItems.d("IncludedFields=");
			} else {
				displayListItems.d("IncludedFields=" + includeFields + ",Author,Modified,EncodedAbsUrl,FileSizeDisplay,_CheckinComment,CheckedOutTitle,CheckoutUser,ContentType,_CheckinComment,_ModerationComments,_ModerationStatus,_SourceUrl,Author,BaseName,CheckedOutTitle,CheckedOutUserId,CheckoutUser,ContentType,ContentTypeId,Created,Created_x0020_By,Created_x0020_Date,DocIcon,Edit,Editor,EncodedAbsUrl,File_x0020_Size,File_x0020_Type,FileDirRef,FileLeafRef,FileRef,FileSizeDisplay,FSObjType,GUID,HTML_x0020_File_x0020_Type,ID,IsCheckedoutToLocal,Last_x0020_Modified,LinkCheckedOutTitle,LinkFilename,Modified,Modified_x0020_By,ServerUrl,TemplateUrl,Title,UniqueId,VirusStatus,xd_ProgID,xd_Signature");
			}

			// SecurityElement.Escape replaces <, >, &, quote and apostrophe in itemid, so the
			// value stays text inside the Value element of the query XML.
			displayListItems.A("<Query><Where><Eq><FieldRef Name=\"ID\" /><Value Type=\"Counter\">" + System.Security.SecurityElement.Escape(context.kc("itemid")) + "</Value></Eq></Where></Query>");

			if(!pO.YF(context.kc("subfolder"))) {
				displayListItems.d( "Subfolder=" + SuB.w("subfolder", context, "*"));
			}
			
			try {
				displayListItems.G();
				SuB.q(context, displayListItems);

				// When h() is 0, no fields are written and aN is never called.
				if(displayListItems.h() > 0) {
					int row_index;
					int field_index;

					for(row_index = 0 ; row_index < displayListItems.h() ; row_index++) {

						for(field_index = 0 ; field_index < displayListItems.V(row_index) ; field_index++) {
							displayListItems.O(row_index, field_index);

							String strColumnName = displayListItems.O(row_index);

							// cuZ.l is given 4, the length of the ows_ prefix.
							if(strColumnName.StartsWith("ows_")) {
								strColumnName = cuZ.l(strColumnName, 4);
							}

							// All fields of all rows are set on the same context before the single
							// aN call below.
							context.aa(strColumnName, displayListItems.p(row_index));

							// The column name is matched case-insensitively. isfolder is written
							// as True or False depending on whether the lowercased content type
							// equals folder.
							if(strColumnName.ToLower().Equals("contenttype")) {
								context.aa("isfolder", ""+displayListItems.p(row_index).ToLower().Equals("folder"));
							}
						}
					}
					
					// resultMessage is never reassigned in this class, so aN always receives an
					// empty string.
					output.aN( resultMessage , null);
				}
			} catch(SGu e) {
				SuB.m(context, displayListItems, e);
				SuB.p(context, e);
			} catch(Af e) {
				SuB.m(context, displayListItems, e);
				throw;
			}
		}

		public string yg() {
			string result = "";
			return result;
		}

		public void Bs(string message) {
			return;
		}

		public void eu(int percent, string message) {
			return;
		}

		public void Wu(int percent, string message, string fileName, string url) {
			return;
		}
	}
}
