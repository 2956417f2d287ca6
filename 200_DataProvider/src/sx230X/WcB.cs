/*
 * Builds and sends list-view requests. Callers set the list, view name or id, type, fields, query
 * and default flag through the short setters, then call one of five operation methods: h to add,
 * oF to delete, oo to get, oS to get the collection and oQ to update. Each of these sets
 * operation, runs its own checks and calls SendRequest, which checks the list name and passes
 * named parameters and XML fragments to base methods before sending. Kc exposes RowLimit,
 * StoreViews, the stored view lists and other values by property name. cc resets per-request state
 * and also runs from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using sz282X;

namespace sx230X {
internal class WcB : WxU {
	/// <summary>
	///  Constructors
	/// </summary>
	public WcB() : this(null, null) { }
	public WcB(object source) : this(source, null) { }

	/// <summary>
	///  Private Variables
	/// </summary>
	private bool makeViewDefault;
	private WWI listName = new WWI();
	private WWI viewName = new WWI();
	private WWI viewId = new WWI();
	private WWI viewUrl = new WWI();
	private WWI viewType = new WWI();
	private WWI viewFields = new WWI();
	private WWI query = new WWI();
	private WWI responsePath = new WWI();
	private WWI calendarViewData = new WWI();
	private WWI calendarViewStyles = new WWI();
	private WWI rawEntry = new WWI();
	/// <summary>
	/// Selects the SendRequest case: 1 add, 2 delete, 3 get, 4 collection, 5 update. cc sets it
	/// back to 0, which matches no case.
	/// </summary>
	private int operation;
	/// <summary>
	/// Per-view lists that Kc reads by index; ViewCount reports the count of viewIds. When
	/// storeViews is set, the GetViewCollection case resets all five lists before sending.
	/// </summary>
	private WWg viewIds = new WWg();
	private WWg viewNames = new WWg();
	private WWg viewTypes = new WWg();
	private WWg viewUrls = new WWg();
	private WWg viewDefaults = new WWg();
	private WEs control = null;
	private int rowLimit;
	private bool storeViews;

	/// <summary>
	/// Only a WEs source is kept in control; any other source, including null, leaves control null.
	/// cc runs last, so every default is in place once construction ends.
	/// </summary>
	public WcB(object source, object parent) : base(parent) {
		bool notControl = !(source is WEs);
		if (!notControl) {
			control = (WEs)source;
		}
		this.cc();
	}

	/// <summary>
	///  Methods
	/// </summary>
	public string o() {
		string result = listName.d();
		return result;
	}

	public string Q() {
		string result = query.d();
		return result;
	}

	public string X() {
		string result = viewName.d();
		return result;
	}

	public string C() {
		string result = this.viewId.d();
		return result;
	}

	public string j() {
		string result = this.viewType.d();
		return result;
	}

	public string a() {
		string result = viewFields.d();
		return result;
	}

	/// <param name="listName"> list to create the instance of a view for </param>		
	public void m(string listName) {
		this.listName.C(listName);
	}

	/// <param name="query"> <b>QUERY</b> element as a json formatted string </param>		
	public void Y(string query) {
		this.query.C(query);
	}

	/// <param name="viewName"> user friendly name of the view </param>		
	public void n(string viewName) {
		this.viewName.C(viewName);
	}

	/// <param name="viewId"> id of a specific view </param>		
	public void r(string viewId) {
		this.viewId.C(viewId);
	}

	/// <param name="viewType"> type of view to create </param>		
	public void W(string viewType) {
		this.viewType.C(viewType);
	}

	/// <param name="viewFields"> comma delimited json formatted string of field names </param>		
	public void L(string viewFields) {
		this.viewFields.C(viewFields);
	}

	/// <returns> true if view is set to default </returns>		
	public bool P() {
		bool result = makeViewDefault;
		return result;
	}

	/// <param name="makeViewDefault"> true if view is setDefault </param>		
	public void o(bool makeViewDefault) {
		this.makeViewDefault = makeViewDefault;
	}

	/// <summary>
	/// Validation routines
	/// </summary>
	private void ValidateListName() {
		// X() returning 0 counts as not specified. Because SendRequest calls this check, every
		// operation needs a list name (error 903).
		bool specified = !(listName.X() == 0);
		if (!specified) {
			throw new WWo(903, "List not specified.");
		}
	}

	private void ValidateViewName() {
		bool specified = !(viewName.X() == 0);
		if (!specified) {
			throw new WWo(901, "ViewName not specified.");
		}
	}

	private void ValidateViewId() {
		bool specified = !(this.viewId.X() == 0);
		if (!specified) {
			throw new WWo(902, "ViewId not specified.");
		}
	}

	private void ValidateViewFields() {
		bool specified = !(viewFields.X() == 0);
		if (!specified) {
			throw new WWo(904, "ViewFields not specified.");
		}
	}

	private void ValidateViewType() {
		// Only these three values pass. An empty viewType fails with 906, so both AddView and
		// UpdateView need one.
		bool valid = this.viewType.j("Calendar") || this.viewType.j("Grid") || this.viewType.j("Html");
		if (!valid) {
			throw new WWo(906, "Invalid ViewType. ViewType must be one of the values \"Calendar\", \"Grid\" or \"Html\".");
		}
	}

	/// <summary>
	/// Build Xml routines
	/// </summary>
	private void BuildViewFieldsXml(WWI xml) {
		// Example: viewFields "Title,Created" gives <ViewFields><FieldRef Name="Title" /><FieldRef
		// Name="Created" /></ViewFields>. C opens the buffer with the tag, as the setters use C to
		// store a value, so one buffer can be reused for each fragment.
		TTE fields = new TTE(viewFields.d(), ",");
		xml.C("<ViewFields>");
		while (fields.b()) {
			xml.s("<FieldRef Name=\"");
			xml.s(fields.s());
			xml.s("\" />");
		}
		xml.s("</ViewFields>");
	}

	private void BuildRowLimitXml(WWI xml) {
		// With the default rowLimit of 100 this yields <RowLimit Paged='TRUE'>100</RowLimit>.
		xml.C("<RowLimit Paged='TRUE'>");
		xml.f(rowLimit);
		xml.s("</RowLimit>");
	}

	/// <summary>
	/// Build Xml Helper routines
	/// </summary>
	private void AddAttribute(string name, string value, WWI xml) {
		// A value for which base.m gives zero or less adds no attribute at all. DefaultView always
		// carries 'TRUE' or 'FALSE', so it is always written.
		bool empty = base.m(value) <= 0;
		if (!empty) {
			xml.s(" ");
			xml.s(name);
			xml.s("='");
			xml.s(value);
			xml.s("'");
		}
	}

	private void BuildViewXml() {
		WWI attributes = new WWI();
		// Name carries the view id; the display name goes into DisplayName. Example: id "{1}",
		// default off, type "Grid" and name "All" give  Name='{1}' DefaultView='FALSE' Type='Grid'
		// DisplayName='All'.
		AddAttribute("Name", this.viewId.d(), attributes);
		AddAttribute("DefaultView", makeViewDefault ? "TRUE" : "FALSE", attributes);
		AddAttribute("Type", this.viewType.d(), attributes);
		AddAttribute("DisplayName", viewName.d(), attributes);
		AddAttribute("Url", viewUrl.d(), attributes);
		X("View", attributes.d(), ""); 
	}

	/// <summary>
	/// Build request routines
	/// </summary>
	private void SendRequest() {
		WWI xml = new WWI();
		
		base.o();

		ValidateListName();  // validate method specific props

		// Each case calls d with the operation name and responsePath, then adds parameters by
		// name: i takes plain values, m takes the query and the XML fragments built here. The call
		// is then sent with v, or with a for the two read operations.
		switch (operation) {
		 case 1:
			// AddView
			this.d("AddView", this.responsePath);
			// required
			i("listName", listName.d());
			i("viewName", viewName.d());
		
			// optional
			BuildViewFieldsXml(xml);
			// xml is read with d() right after each builder and before the next builder rewrites
			// it. If these steps were reordered, the wrong fragment would be sent.
			this.m("viewFields", xml.d());
			this.m("query", query.d());
			BuildRowLimitXml(xml);
			this.m("rowLimit", xml.d());
			i("type", this.viewType.d());
			i("makeViewDefault", makeViewDefault ? "true" : "false");
			v(duk.d());
			break;
		
		 case 2:
			// DeleteView
			this.d("DeleteView", this.responsePath);
			// required
			i("listName", listName.d());
			// The parameter is named viewName, but it receives the view id that ValidateViewId
			// required.
			i("viewName", this.viewId.d());
			v(duk.d());
			break;
		
		 case 3:
			// GetView
			this.d("GetView", this.responsePath);
			// required
			i("listName", listName.d());
			i("viewName", this.viewId.d());
		
			// optional
			this.d(this.responsePath.d() + "/View/Query/", "query");
			this.d(this.responsePath.d() + "/View/ViewFields/", "viewfields");
			this.a(duk.d(), this.responsePath.d() + "/View/");
			break;
		
		 case 4:
			// GetViewCollection
		
			if (storeViews) {
				// With storeViews on, the five view lists are reset with o() before the call, so
				// lists from an earlier call are not kept.
				viewIds.o();
				viewNames.o();
				viewTypes.o();
				viewUrls.o();
				viewDefaults.o();
			}
		
			this.d("GetViewCollection", this.responsePath);
			// required
			i("listName", listName.d());
		
			// optional
			this.a(duk.d(), this.responsePath.d() + "/Views/*/");
			break;
		
		 case 5:
			// UpdateView
			this.d("UpdateView", this.responsePath);
			// required
			i("listName", listName.d());
			i("viewName", this.viewId.d());
		
			// optional
			BuildViewXml();
			this.m("query", query.d());
			BuildViewFieldsXml(xml);
			this.m("viewFields", xml.d());
			BuildRowLimitXml(xml);
			this.m("rowLimit", xml.d());
			v(duk.d());
			break;
		}
	}

	/// <summary>
	/// Init - setupBunch for prepares
	/// </summary>
	public override void cc() {
		// Null buffers are recreated and every buffer is cleared. makeViewDefault, operation and
		// rowLimit go back to false, 0 and 100. The five view lists, storeViews and control are
		// left as they are.
		base.cc();

		bool exists = !(listName == null);
		if (!exists) {
			listName = new WWI();
		}

		exists = !(viewName == null);
		if (!exists) {
			viewName = new WWI();
		}

		exists = !(viewId == null);
		if (!exists) {
			viewId = new WWI();
		}

		exists = !(viewUrl == null);
		if (!exists) {
			viewUrl = new WWI();
		}

		exists = !(viewType == null);
		if (!exists) {
			viewType = new WWI();
		}

		exists = !(rawEntry == null);
		if (!exists) {
			rawEntry = new WWI();
		}

		exists = !(viewFields == null);
		if (!exists) {
			viewFields = new WWI();
		}

		exists = !(query == null);
		if (!exists) {
			query = new WWI();
		}

		exists = !(responsePath == null);
		if (!exists) {
			responsePath = new WWI();
		}

		exists = !(calendarViewData == null);
		if (!exists) {
			calendarViewData = new WWI();
		}

		exists = !(calendarViewStyles == null);
		if (!exists) {
			calendarViewStyles = new WWI();
		}

		listName.L();
		viewName.L();
		viewId.L();
		viewUrl.L();
		viewType.L();
		viewFields.L();
		query.L();
		rawEntry.L();
		responsePath.L();
		calendarViewData.L();
		calendarViewStyles.L();
		makeViewDefault = false;
		operation = 0;
		rowLimit = 100;
	}

	/// <summary>
	/// View methods
	/// </summary>
	public void h() {
		// operation must be set before SendRequest, which switches on it. AddView needs a name,
		// fields and a valid type (901, 904, 906); the list name is checked later.
		operation = 1;
		ValidateViewName();
		ValidateViewFields();
		ValidateViewType();
		SendRequest();
	}

	public void oF() {
		operation = 2;
		ValidateViewId();
		SendRequest();
	}

	public void oo() {
		operation = 3;
		ValidateViewId();
		SendRequest();
	}

	public void oS() {
		operation = 4;
		SendRequest();
	}

	public void oQ() {
		operation = 5;
		// The type is checked here because BuildViewXml sends it as the Type attribute of the View
		// element.
		ValidateViewId();
		ValidateViewType();
		SendRequest();
	}

	/// <summary>
	/// When property.g() is true, RowLimit and StoreViews are read. Otherwise they are set from
	/// property.X() or property.d(), and the set returns "". CalendarViewData, CalendarViewStyles,
	/// ViewCount, the indexed view properties and RawEntry answer reads only. Any other name, or a
	/// write to one of those read-only names, falls through to base.Kc.
	/// </summary>
	protected internal override string Kc(WWh property) {
		int index;

		string value;

        bool notMatched = !property.m("RowLimit");
        if (!notMatched) {
            notMatched = !property.g();
            if (!notMatched) {
                value = "" + rowLimit;
            } else {
                rowLimit = property.X();
                value = "";
            }
		} else {
			notMatched = !property.m("CalendarViewData") || !property.g();
			if (!notMatched) {
				value = calendarViewData.d();
			} else {
				notMatched = !property.m("CalendarViewStyles") || !property.g();
				if (!notMatched) {
					value = calendarViewStyles.d();
				} else {
                    notMatched = !property.m("StoreViews");
                    if (!notMatched) {
                        notMatched = !property.g();
                        if (!notMatched) {
                            value = "" + storeViews;
                        } else {
                            storeViews = property.d();
                            value = "";
                        }
					} else {
						notMatched = !property.m("ViewCount") || !property.g();
						if (!notMatched) {
							value = "" + viewIds.E();
						} else {
							notMatched = !property.m("ViewId") || !property.g();
							if (!notMatched) {
								index = property.m();
								// An index above viewIds.E() yields ""; every other index goes to
								// X. Example: with 3 stored ids, index 3 reads X(3) and index 4
								// returns "". The lists below follow the same rule.
								notMatched = index <= viewIds.E();
								if (!notMatched) {
									value = "";
								} else {
									value = viewIds.X(index);
								}
							} else {
								notMatched = !property.m("ViewName") || !property.g();
								if (!notMatched) {
									index = property.m();
									notMatched = index <= viewNames.E();
									if (!notMatched) {
										value = "";
									} else {
										value = viewNames.X(index);
									}
								} else {
									notMatched = !property.m("ViewType") || !property.g();
									if (!notMatched) {
										index = property.m();
										notMatched = index <= viewTypes.E();
										if (!notMatched) {
											value = "";
										} else {
											value = viewTypes.X(index);
										}
									} else {
										notMatched = !property.m("ViewURL") || !property.g();
										if (!notMatched) {
											index = property.m();
											notMatched = index <= viewUrls.E();
											if (!notMatched) {
												value = "";
											} else {
												value = viewUrls.X(index);
											}
										} else {
											notMatched = !property.m("ViewIsDefault") || !property.g();
											if (!notMatched) {
												index = property.m();
												notMatched = index <= viewDefaults.E();
												if (!notMatched) {
													value = "";
												} else {
													value = viewDefaults.X(index);
												}
											} else {
												notMatched = !property.m("RawEntry") || !property.g();
												if (!notMatched) {
													value = rawEntry.d();
												} else {
													value = base.Kc(property);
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
		return value;
	}
}
}
