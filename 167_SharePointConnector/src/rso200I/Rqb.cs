using System;
using System.ComponentModel;
using System.Globalization;
using rso200I;
namespace rso200I {
	/// <summary>
	///Represents a SharePoint View.
	///</summary>
	internal sealed class Rqb : RUI {
		
		/// <summary>
		///Whether the view is default view.
		///</summary>
		private bool isDefaultView;
		
		/// <summary>
		///The current action with the Web service.
		///</summary>
		private int action;
		
		/// <summary>
		///The maximum number of rows to return in the response, used for paging
		///</summary>
		private int rowLimit;
		
		/// <summary>
		///Whether to store views info.
		///</summary>
		private bool storeViews;
		
		/// <summary>
		///Name or GUID of the list.
		///</summary>
		private Rco listName = new Rco();
		
		/// <summary>
		///Identifies the view, e.g. name.
		///</summary>
		private Rco viewName = new Rco();
		
		/// <summary>
		///Identifies the view, e.g. id.
		///</summary>
		private Rco viewId = new Rco();
		
		/// <summary>
		///New url for the view.
		///</summary>
		private Rco viewUrl = new Rco();
		
		/// <summary>
		///New type of the view.
		///</summary>
		private Rco viewType = new Rco();
		
		/// <summary>
		///CSV list of view fields.
		///</summary>
		private Rco viewFields = new Rco();
		
		/// <summary>
		///CAML query.
		///</summary>
		private Rco query = new Rco();
		
		/// <summary>
		///XPath prefix of the response document.
		///</summary>
		private Rco responsePath = new Rco();
		
		/// <summary>
		///Calendar view data string
		///</summary>
		private Rco calendarViewData = new Rco();
		
		/// <summary>
		///Calendar view styles string
		///</summary>
		private Rco calendarViewStyles = new Rco();
		
		/// <summary>
		///Raw XML response entry.
		///</summary>
		private Rco rawEntry = new Rco();
		
		/// <summary>
		///Collection of view IDs.
		///</summary>
		private RcE viewIds = new RcE();
		
		/// <summary>
		///Collection of view names.
		///</summary>
		private RcE viewNames = new RcE();
		
		/// <summary>
		///Collection of view types.
		///</summary>
		private RcE viewTypes = new RcE();
		
		/// <summary>
		///Collection of view urls.
		///</summary>
		private RcE viewUrls = new RcE();
		
		/// <summary>
		///Collection of view isdefault.
		///</summary>
		private RcE viewDefaults = new RcE();
		private Rqk container = null;
		
		/// <param name="parent">Parent DataContainer.</param>
		/// <param name="adapter">Parent DataAdapter.</param>
		public Rqb(object parent, object adapter) : 
				base(parent, adapter) {
			// container stays null for any other parent, and then g and km do nothing.
			if ((parent is Rqk)) {
				container = ((Rqk)(parent));
			}
			// An RlY thrown during the reset is ignored, so construction never fails on it.
			try {
				ar();
			}
			catch (RlY er) {
			}
		}
		
		public string M() {
			string ret = listName.R();
			return ret;
		}
		
		public string v() {
			string ret = query.R();
			return ret;
		}
		
		public string O() {
			string ret = viewName.R();
			return ret;
		}
		
		public string X() {
			string ret = viewId.R();
			return ret;
		}
		
		public string A() {
			string ret = viewType.R();
			return ret;
		}
		
		public string C() {
			string ret = viewFields.R();
			return ret;
		}
		
		public void M(string value) {
			listName.Y(value);
		}
		
		public void g(string value) {
			query.Y(value);
		}
		
		public void e(string value) {
			viewName.Y(value);
		}
		
		public void R(string value) {
			viewId.Y(value);
		}
		
		public void O(string value) {
			viewType.Y(value);
		}
		
		public void w(string value) {
			viewFields.Y(value);
		}
		
		public void f(string value) {
			viewUrl.Y(value);
		}
		
		public bool i() {
			bool ret = isDefaultView;
			return ret;
		}
		
		public void j(bool value) {
			isDefaultView = value;
		}
		
		/// <summary>
		///Verifies that a list Name has been specified for a View query.
		///</summary>
		private void VerifyList() {
			if ((listName.H() == 0)) {
				throw new RlY(903, "List not specified.");
			}
		}
		
		/// <summary>
		///Verifies that a view name has been specified for a View query.
		///</summary>
		private void VerifyViewName() {
			if ((viewName.H() == 0)) {
				throw new RlY(901, "ViewName not specified.");
			}
		}
		
		/// <summary>
		///Verifies that a view GUID has been specified for a View query.
		///</summary>
		private void VerifyViewId() {
			if ((viewId.H() == 0)) {
				throw new RlY(902, "ViewId not specified.");
			}
		}
		
		/// <summary>
		///Verifies that view fields have been specified for a View query.
		///</summary>
		private void VerifyViewFields() {
			if ((viewFields.H() == 0)) {
				throw new RlY(904, "ViewFields not specified.");
			}
		}
		
		/// <summary>
		///Verifies that a view type has been specified for a View query.
		///</summary>
		private void VerifyViewType() {
			// Matching is done by bL against the three names; any other value, including an empty
			// type, is rejected with error 906.
			if ((((viewType.bL("Calendar") 
						|| viewType.bL("Grid")) 
						|| viewType.bL("Html")) 
						== false)) {
				throw new RlY(906, "Invalid ViewType. ViewType must be one of the values \"Calendar\", \"Grid\" or \"Html\".");
			}
		}
		
		/// <summary>
		///Returns the number of views the response data currently has.
		///</summary>
		/// <param name="path">XPath qualifier for the parent node of views.</param>
		private int GetNodeCount(string path) {
			Rco s = new Rco();
			int ret = 0;
			try {
				s.Y(responsePath.R());
				s.L(path);
				L(s.R());
				// Any exception leaves the count at 0, so callers treat a missing node as having
				// no entries.
				ret = ((RUo)this).f();
			}
			catch (System.Exception ext) {
			}
			return ret;
		}
		
		/// <summary>
		///Retrieves result attributes (Meta data) from a view document.
		///</summary>
		/// <param name="path">XPath qualifier of a view document.</param>
		private void ReadViewAttributes(string path) {
			Rco s = new Rco();
			s.Y(responsePath.R());
			s.L(path);
			L(s.R());
			R(this.j("Name"));
			e(this.j("DisplayName"));
			O(this.j("Type"));
			f(this.j("Url"));
			j(db("DefaultView"));
		}
		
		/// <summary>
		///Retrieves text or XML object from a view document given the object name
		///and an xPath qualifier to an instance of the object in the document.
		///This returns the first occurrence of the named object in the data.
		///</summary>
		/// <param name="path">XPath qualifier for an instance of the object to be retrieved.</param>
		/// <param name="kind">Type of the object to be retrieved: 0 - string, 1 - XML document, 2 - view style collection.</param>
		/// <param name="target">Buffer to store the retrieved data.</param>
		private void ReadEntry(string path, int kind, Rco target) {
			Rco xpq = new Rco();
			Rco st = new Rco();
			try {
				// target is cleared before the lookup, so any failure leaves it empty instead of
				// keeping a stale value.
				target.Q();
				xpq.Y(responsePath.R());
				xpq.L(path);
				L(xpq.R());
				if ((kind == 1)) {
					// Get the XML entry
					target.Y(this.Q());
				}
				else {
					if ((kind == 0)) {
						// Get value string
						target.Y(this.pN());
					}
					else {
						if ((kind == 2)) {
							// Get calendar view styles
							st.Y(this.pN());
							// The wrapper is added only when styles exist; otherwise target stays
							// empty after the Q at the start.
							if ((st.H() > 0)) {
								target.Y("<CalendarViewStyles>");
								target.bF(st.R());
								target.L("</CalendarViewStyles>");
							}
						}
					}
				}
			}
			catch (System.Exception ext) {
			}
		}
		
		/// <summary>
		///Returns a numeric value for the specificated field attribute or default value if that value does not exists.
		///</summary>
		/// <param name="path">XPath qualifier for field with the attribute.</param>
		/// <param name="defaultValue">Default value.</param>
		private int ReadInt(string path, int defaultValue) {
			Rco st = new Rco();
			this.ReadEntry(path, 0, st);
			int val;
			// An empty entry, which is also what a failed lookup leaves, gives the default value.
			if ((st.H() == 0)) {
				val = defaultValue;
			}
			else {
				val = st.t();
			}
			return val;
		}
		
		/// <summary>
		///Compiles a list of field names corresponding to the viewFields contained in a View query response.
		///</summary>
		private void ReadViewFields() {
			Rco xpq = new Rco();
			// Get the viewfield count for the temp viewfields response to loop through.
			int cnt = this.GetNodeCount("/View/ViewFields");
			// The existing CSV is cleared first, so with no fields in the response viewFields ends
			// up empty.
			viewFields.Q();
			for (int i = 0; (i < cnt); i = (i + 1)) {
				xpq.Y(responsePath.R());
				// Positions are 1-based: for cnt = 3 the paths end in [1], [2] and [3].
				xpq.L("/View/ViewFields/[");
				xpq.t((i + 1));
				xpq.L("]");
				L(xpq.R());
				// Get the attributes of the data to retrieve		
				string fldnm = this.j("Name");
				// A comma goes before every name except the first, e.g. "Title,Created".
				if ((viewFields.H() > 0)) {
					viewFields.L(",");
				}
				viewFields.L(fldnm);
			}
		}
		
		/// <summary>
		///Compiles the query response fields enclosed in {ViewFields} [@{Name}] wrapped in a
		///&lt;ViewFields&gt; &lt;/ViewFields&gt; section out of the field name(s) used as criteria for the query.
		///</summary>
		private void AppendViewFields(Rco target) {
			Rch rg = new Rch();
			target.Y("<ViewFields>");
			rg.X(viewFields.R(), ",");
			// Each item between commas becomes one FieldRef in order, e.g. "Title,Created" gives
			// two FieldRef elements.
			while (rg.Q()) {
				target.L("<FieldRef Name=\"");
				target.L(rg.Y());
				target.L("\" />");
			}
			target.L("</ViewFields>");
		}
		
		/// <summary>
		///Compiles the supplied string command into a &lt;RowLimit&gt; &lt;/RowLimit&gt; section.
		///The presence of a maximum row limit is required. If not supplied, a default amount is used.
		///</summary>
		private void AppendRowLimit(Rco target) {
			// Paged is always TRUE; rowLimit is written as a plain number, 100 unless the RowLimit
			// property or a GetView or UpdateView response changed it.
			target.Y("<RowLimit Paged=\'TRUE\'>");
			target.t(this.rowLimit);
			target.L("</RowLimit>");
		}

		/// <summary>
		///Appends an attribute to the supplied buffer when its value is not empty.
		///</summary>
		private void AppendAttribute(string name, string value, Rco csq) {
			// Empty values are left out entirely instead of being written as empty attributes, so
			// UpdateView only sends the attributes that were set.
			if ((this.s(value) > 0)) {
				csq.L(" ");
				csq.L(name);
				csq.L("=\'");
				csq.L(value);
				csq.L("\'");
			}
		}
		
		/// <summary>
		///Constructs the supplied view attributes into an XML document for use in the UpdateView Web
		///method.
		///</summary>
		private void BuildViewAttributes() {
			Rco att = new Rco();
			AppendAttribute("Name", viewId.R(), att);
			// DefaultView always has a value, so it is always sent.
			AppendAttribute("DefaultView", (isDefaultView ? "TRUE" : "FALSE"), att);
			AppendAttribute("Type", viewType.R(), att);
			AppendAttribute("DisplayName", viewName.R(), att);
			AppendAttribute("Url", viewUrl.R(), att);
			((RUo)this).L("View", att.R(), "");
		}
		
		/// <summary>
		///Assembles the supplied request document for View Web methods.
		///</summary>
		private void ExecuteViewRequest() {
			Rco xmldoc = new Rco();
			int cnt = 0;
			// base.A runs before validation, so its effect happens even when VerifyList throws.
			base.A();
			this.VerifyList();
			switch (action) {
				case 1:
					// Add View web method
					N("AddView", responsePath);
					d("listName", listName.R());
					d("viewName", viewName.R());
					// xmldoc is reused: AppendViewFields and AppendRowLimit both start with Y,
					// which replaces the buffer, so each z call must take its value before the
					// buffer is rebuilt.
					AppendViewFields(xmldoc);
					z("viewFields", xmldoc.R());
					z("query", query.R());
					AppendRowLimit(xmldoc);
					z("rowLimit", xmldoc.R());
					d("type", viewType.R());
					d("makeViewDefault", (isDefaultView ? "true" : "false"));
					// Every case sends the request first and only then reads from the response,
					// because each read moves the cursor inside the response the request just
					// filled in.
					base.R(ens.R());
					// Only the view attributes, query and field names are read back here; calendar
					// data, styles, raw entry and row limit keep whatever they held before.
					ReadViewAttributes("/View");
					ReadEntry("/View/Query", 1, query);
					ReadViewFields();
					break;
				case 2:
					// Delete View web method
					N("DeleteView", responsePath);
					d("listName", listName.R());
					// DeleteView and GetView send the view id under the parameter named viewName;
					// the display name is not used.
					d("viewName", viewId.R());
					base.R(ens.R());
					break;
				case 3:
					// Get View web method
					N("GetView", responsePath);
					d("listName", listName.R());
					d("viewName", viewId.R());
					base.R(ens.R());
					ReadViewAttributes("/View");
					rawEntry.Y(this.Q());
					ReadEntry("/View/Query", 1, query);
					ReadEntry("/View/ViewData", 1, calendarViewData);
					ReadEntry("/View/CalendarViewStyles", 2, calendarViewStyles);
					ReadViewFields();
					// A missing or empty RowLimit element gives 100, the same value ar sets.
					rowLimit = ReadInt("/View/RowLimit", 100);
					break;
				case 4:
					// Get ViewCollection web method
					if (storeViews) {
						viewIds.P();
						viewNames.P();
						viewTypes.P();
						viewUrls.P();
						viewDefaults.P();
					}
					N("GetViewCollection", responsePath);
					d("listName", listName.R());
					base.R(ens.R());
					// A count of zero, including when the path lookup fails, skips the loop, so
					// the stored lists end up empty.
					cnt = GetNodeCount("/Views");
					for (int i = 0; (i < cnt); i = (i + 1)) {
						xmldoc.Y(responsePath.R());
						xmldoc.L("/Views/[");
						xmldoc.t((i + 1));
						xmldoc.L("]");
						L(xmldoc.R());
						// rawEntry is overwritten on every pass, so after the loop it holds only
						// the last view in the collection, or its earlier value when there are
						// none.
						rawEntry.Y(this.Q());
						// Get the attributes of the data to retrieve.		
						string nm = this.j("Name");
						string dnm = this.j("DisplayName");
						string vtp = this.j("Type");
						string url = this.j("Url");
						bool def = db("DefaultView");
						if (storeViews) {
							viewIds.d(nm);
							viewNames.d(dnm);
							viewTypes.d(vtp);
							viewUrls.d(url);
							viewDefaults.d((def ? "True" : "False"));
						}
						// The container is notified for every view on each call, whether or not
						// StoreViews is set, and the attributes are read a second time for it.
						g(this.j("Name"), this.j("DisplayName"), this.j("Type"), this.j("Url"), db("DefaultView"));
					}
					break;
				case 5:
					// Update View web method
					N("UpdateView", responsePath);
					d("listName", listName.R());
					d("viewName", viewId.R());
					// The View element with its attributes must be added before the query, field
					// and row-limit parameters so it comes first in the request.
					BuildViewAttributes();
					z("query", query.R());
					AppendViewFields(xmldoc);
					z("viewFields", xmldoc.R());
					AppendRowLimit(xmldoc);
					z("rowLimit", xmldoc.R());
					base.R(ens.R());
					ReadViewAttributes("/View");
					ReadEntry("/View/Query", 1, query);
					ReadViewFields();
					rowLimit = ReadInt("/View/RowLimit", 100);
					break;
			}
		}
		
		/// <summary>
		/// Missing buffers are created before base.ar and everything is cleared afterwards; the
		/// view lists and storeViews are not reset here.
		/// </summary>
		public override void ar() {
			if ((listName == null)) {
				listName = new Rco();
			}
			if ((viewName == null)) {
				viewName = new Rco();
			}
			if ((viewId == null)) {
				viewId = new Rco();
			}
			if ((viewUrl == null)) {
				viewUrl = new Rco();
			}
			if ((viewType == null)) {
				viewType = new Rco();
			}
			if ((rawEntry == null)) {
				rawEntry = new Rco();
			}
			if ((viewFields == null)) {
				viewFields = new Rco();
			}
			if ((query == null)) {
				query = new Rco();
			}
			if ((responsePath == null)) {
				responsePath = new Rco();
			}
			if ((calendarViewData == null)) {
				calendarViewData = new Rco();
			}
			if ((calendarViewStyles == null)) {
				calendarViewStyles = new Rco();
			}
			base.ar();
			listName.Q();
			viewName.Q();
			viewId.Q();
			viewUrl.Q();
			viewType.Q();
			viewFields.Q();
			query.Q();
			rawEntry.Q();
			responsePath.Q();
			calendarViewData.Q();
			calendarViewStyles.Q();
			isDefaultView = false;
			action = 0;
			rowLimit = 100;
		}
		
		/// <summary>
		///Executes the web service AddView to execute the query.
		///The method that adds a new view to a specified list.
		///</summary>
		public void MF() {
			// action must be set before ExecuteViewRequest, which chooses the web method from it;
			// the checks below throw before anything is sent.
			action = 1;
			this.VerifyViewName();
			this.VerifyViewFields();
			this.VerifyViewType();
			this.ExecuteViewRequest();
		}
		
		/// <summary>
		///Executes the web service DeleteView to execute the query.
		///The method that deletes a specified view from a list.
		///</summary>
		public void MW() {
			action = 2;
			this.VerifyViewId();
			this.ExecuteViewRequest();
		}
		
		/// <summary>
		///Executes the web service GetView to execute the query.
		///The method that returns the schema of the list view for a specified list.
		///</summary>
		public void Mv() {
			action = 3;
			this.VerifyViewId();
			this.ExecuteViewRequest();
		}
		
		/// <summary>
		///Executes the web service GetViewCollection to execute the query.
		///The method that returns a list of all the views for a specified list.
		///</summary>
		public void Mk() {
			// GetViewCollection needs only the list, which ExecuteViewRequest checks.
			action = 4;
			this.ExecuteViewRequest();
		}
		
		/// <summary>
		///Executes the web service UpdateView to execute the query.
		///The method that updates a specified view of a specified list.
		///</summary>
		public void MG() {
			action = 5;
			this.VerifyViewId();
			// UpdateView, like AddView, requires one of the three view types even when only other
			// attributes change.
			this.VerifyViewType();
			this.ExecuteViewRequest();
		}
		
		/// <param name="name">Name (id) of the view.</param>
		/// <param name="displayName">Display name of the view.</param>
		/// <param name="type">Type of the view.</param>
		/// <param name="url">Url of the view.</param>
		/// <param name="isDefault">True if the result is the default view.</param>
		public void g(string name, string displayName, string type, string url, bool isDefault) {
			if ((container != null)) {
				container.GZ(name, displayName, type, url, isDefault);
			}
		}
		
		/// <param name="ordinal">Ordinal of the parameter.</param>
		/// <param name="value">New value of the parameter.</param>
		public override void km(int ordinal, string value) {
			if ((container != null)) {
				container.kD(ordinal, value);
			}
		}
		
		/// <summary>
		///Gets or sets the value of a specific property of this instance, given the
		///property name.
		///</summary>
		protected internal override string VT(Rlq property) {
			int ix;
			string ret;
			// RowLimit and StoreViews can be read and written; the other names here are read-only
			// and fall through to the base on a write.
			if (property.j("RowLimit")) {
				if (property.N()) {
					ret = string.Concat(rowLimit);
				}
				else {
					rowLimit = property.u();
					ret = string.Empty;
				}
			}
			else {
				if ((property.j("CalendarViewData") 
							&& property.N())) {
					ret = calendarViewData.R();
				}
				else {
					if ((property.j("CalendarViewStyles") 
								&& property.N())) {
						ret = calendarViewStyles.R();
					}
					else {
						if (property.j("StoreViews")) {
							if (property.N()) {
								ret = string.Concat(storeViews);
							}
							else {
								storeViews = property.Q();
								ret = string.Empty;
							}
						}
						else {
							if ((property.j("ViewCount") 
										&& property.N())) {
								// ViewCount reports the number of stored ids, so it is only
								// meaningful when StoreViews was set during GetViewCollection.
								ret = string.Concat(viewIds.Y());
							}
							else {
								if ((property.j("ViewId") 
											&& property.N())) {
									ix = property.i();
									// The index is only checked against the upper end; an index
									// equal to the count is still passed to N.
									if ((ix > viewIds.Y())) {
										ret = string.Empty;
									}
									else {
										ret = viewIds.N(ix);
									}
								}
								else {
									if ((property.j("ViewName") 
												&& property.N())) {
										ix = property.i();
										if ((ix > viewNames.Y())) {
											ret = string.Empty;
										}
										else {
											ret = viewNames.N(ix);
										}
									}
									else {
										if ((property.j("ViewType") 
													&& property.N())) {
											ix = property.i();
											if ((ix > viewTypes.Y())) {
												ret = string.Empty;
											}
											else {
												ret = viewTypes.N(ix);
											}
										}
										else {
											if ((property.j("ViewURL") 
														&& property.N())) {
												ix = property.i();
												if ((ix > viewUrls.Y())) {
													ret = string.Empty;
												}
												else {
													ret = viewUrls.N(ix);
												}
											}
											else {
												if ((property.j("ViewIsDefault") 
															&& property.N())) {
													ix = property.i();
													if ((ix > viewDefaults.Y())) {
														ret = string.Empty;
													}
													else {
														ret = viewDefaults.N(ix);
													}
												}
												else {
													if ((property.j("RawEntry") 
																&& property.N())) {
														ret = rawEntry.R();
													}
													else {
														ret = base.VT(property);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return ret;
		}
	}
}
