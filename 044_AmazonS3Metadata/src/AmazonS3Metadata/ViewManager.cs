/*
 * Holds the state of one list-view request and sends it through base-class calls. Setters fill
 * TextBuffer fields. AddView, DeleteView, GetView, GetViewCollection and UpdateView each store an
 * operation code from 1 to 5, run their own required-field checks, and call RunOperation.
 * RunOperation checks the list name and passes the operation name and parameters to the base
 * methods D, B, u, T, W and V. QQb restores the defaults, and QCp exposes the row limit,
 * storeViews flag and per-view values through ops.
 */
namespace AmazonS3Metadata
{
	internal class ViewManager : DirectoryServiceBase
	{
		private bool defaultView;
		/// <summary>
		/// Written by the public action methods and read by RunOperation's switch. The value 0, set
		/// by QQb, matches no case.
		/// </summary>
		private int operation;
		/// <summary>
		/// Reset to 100 by QQb and changed in this class only through the RowLimit property in QCp.
		/// </summary>
		private int rowLimit;
		/// <summary>
		/// Set through the StoreViews property. When true, GetViewCollection first calls G() on the
		/// five per-view lists.
		/// </summary>
		private bool storeViews;

		private TextBuffer listName = new TextBuffer();
		private TextBuffer viewName = new TextBuffer();
		private TextBuffer viewId = new TextBuffer();
		private TextBuffer viewUrl = new TextBuffer();
		private TextBuffer viewType = new TextBuffer();
		private TextBuffer viewFields = new TextBuffer();
		private TextBuffer queryText = new TextBuffer();
		private TextBuffer resultPath = new TextBuffer();
		private TextBuffer calendarViewData = new TextBuffer();
		private TextBuffer calendarViewStyles = new TextBuffer();
		private TextBuffer rawEntry = new TextBuffer();

		/// <summary>
		/// Read by index through QCp's ViewId, ViewName, ViewType, ViewURL and ViewIsDefault
		/// properties. ViewCount reports viewIds.q().
		/// </summary>
		private StringList viewIds = new StringList();
		private StringList viewNames = new StringList();
		private StringList viewTypes = new StringList();
		private StringList viewUrls = new StringList();
		private StringList viewDefaults = new StringList();

		/// <summary>
		/// Set only when the first constructor argument is an IViewSink; any other object leaves it
		/// null.
		/// </summary>
		private IViewSink viewSink = null;


		public ViewManager() : this(null, null)
		{
		}

		public ViewManager(object @object) : this(@object, null)
		{
		}

		/// <summary>
		/// The second argument goes to the base constructor. QQb runs last, so every buffer is
		/// recreated or reset and the defaults are in place once construction ends.
		/// </summary>
		public ViewManager(object @object, object object2) : base(object2)
		{

			if (@object is IViewSink)
				viewSink = (IViewSink)@object;

			QQb();
		}

		/// <summary>
		/// The list name.
		/// </summary>
		/// <returns>The returned name of the list.</returns>
		public string GetListName()
		{
			var value = listName.x();
			return value;
		}

		/// <summary>
		/// The view query.
		/// </summary>
		/// <returns>The view query.</returns>
		public string GetQueryText()
		{
			var value = queryText.x();
			return value;
		}

		/// <summary>
		/// The view name.
		/// </summary>
		/// <returns>The view name.</returns>
		public string GetViewName()
		{
			var value = viewName.x();
			return value;
		}

		/// <summary>
		/// The view identifier.
		/// </summary>
		/// <returns>The view id.</returns>
		public string GetViewId()
		{
			var value = viewId.x();
			return value;
		}

		/// <summary>
		/// The view type.
		/// </summary>
		/// <returns>The view type.</returns>
		public string GetViewType()
		{
			var value = viewType.x();
			return value;
		}

		/// <summary>
		/// The view fields.
		/// </summary>
		/// <returns>The view fields.</returns>
		public string GetViewFields()
		{
			var value = viewFields.x();
			return value;
		}

		/// <summary>
		/// The list name.
		/// </summary>
		/// <param name="value"> List name for the view.</param>
		public void SetListName(string value)
		{
			listName.f(value);
		}

		/// <summary>
		/// The view query.
		/// </summary>
		/// <param name="value"> The view query.</param>
		public void SetQueryText(string value)
		{
			queryText.f(value);
		}

		/// <summary>
		/// The view name.
		/// </summary>
		/// <param name="value"> The new view name.</param>
		public void SetViewName(string value)
		{
			viewName.f(value);
		}

		/// <summary>
		/// The view identifier.
		/// </summary>
		/// <param name="value"> The view identifier.</param>
		public void SetViewId(string value)
		{
			viewId.f(value);
		}

		/// <summary>
		/// The view type.
		/// </summary>
		/// <param name="value"> The view type.</param>
		public void SetViewType(string value)
		{
			viewType.f(value);
		}

		/// <summary>
		/// The view fields.
		/// </summary>
		/// <param name="value"> The view fields.</param>
		public void SetViewFields(string value)
		{
			viewFields.f(value);
		}

		/// <summary>
		/// If true, the view will be the default view for all users.
		/// </summary>
		public bool GetDefaultView()
		{
			var value = defaultView;
			return value;
		}

		/// <summary>
		/// If true, the view will be the default view for all users.
		/// </summary>
		public void SetDefaultView(bool value)
		{
			defaultView = value;
		}

		/// <summary>
		/// CheckListName, CheckViewName, CheckViewId and CheckViewFields share one rule:
		/// ClientException when the buffer's V() returns 0. AddView needs the name and fields,
		/// DeleteView, GetView and UpdateView need the id, and RunOperation requires the list name
		/// for every action.
		/// </summary>
		private void CheckListName()
		{
			var missing = listName.V() == 0;

			if (missing)
			{
				throw new ClientException(903, "List not specified.");
			}
		}

		private void CheckViewName()
		{
			var missing = viewName.V() == 0;

			if (missing)
			{
				throw new ClientException(901, "ViewName not specified.");
			}
		}

		private void CheckViewId()
		{
			var missing = viewId.V() == 0;

			if (missing)
			{
				throw new ClientException(902, "ViewId not specified.");
			}
		}

		private void CheckViewFields()
		{
			var missing = viewFields.V() == 0;

			if (missing)
			{
				throw new ClientException(904, "ViewFields not specified.");
			}
		}

		/// <summary>
		/// Only the three listed values are accepted through Z; anything else throws code 906.
		/// GetView, DeleteView and GetViewCollection never call this check, so for them the type is
		/// not validated.
		/// </summary>
		private void CheckViewType()
		{
			var valid = viewType.Z("Calendar") || viewType.Z("Grid") || viewType.Z("Html");

			if (!valid)
			{
				throw new ClientException(906,
					"Invalid ViewType. ViewType must be one of the values \"Calendar\", \"Grid\" or \"Html\".");
			}
		}

		/// <summary>
		/// Each token from the comma-delimited StringTokenizer is wrapped as &lt;FieldRef
		/// Name="token" /&gt; between &lt;ViewFields&gt; tags. For example, "Title,Modified" yields
		/// two FieldRef elements in that order. This method and BuildRowLimit both begin with
		/// buffer.f, and RunOperation reads buffer.x() between them, so one buffer serves both
		/// parameters in turn.
		/// </summary>
		private void BuildViewFields(TextBuffer buffer)
		{
			var tokenizer = new StringTokenizer(viewFields.x(), ",");
			buffer.f("<ViewFields>");

			while (tokenizer.M())
			{
				buffer.u("<FieldRef Name=\"");
				buffer.u(tokenizer.j());
				buffer.u("\" />");
			}

			buffer.u("</ViewFields>");
		}

		/// <summary>
		/// With the default rowLimit of 100, the number written between the tags is 100, and the
		/// element always carries Paged='TRUE'.
		/// </summary>
		private void BuildRowLimit(TextBuffer buffer)
		{
			buffer.f("<RowLimit Paged='TRUE'>");
			buffer.l(rowLimit);
			buffer.u("</RowLimit>");
		}

		/// <summary>
		/// Adds nothing unless H(value) is above 0. Otherwise it adds a space and name='value', so
		/// name Type with value Grid gives Type='Grid' after the space.
		/// </summary>
		private void AppendAttribute(string name, string value, TextBuffer buffer)
		{
			var present = ((ClientHelperBase)this).H(value) > 0;

			if (!present) return;
			buffer.u(" ");
			buffer.u(name);
			buffer.u("='");
			buffer.u(value);
			buffer.u("'");
		}

		/// <summary>
		/// Attributes follow in the order Name, DefaultView, Type, DisplayName and Url. Name
		/// carries the view id and DisplayName the view name. DefaultView is always TRUE or FALSE,
		/// so it passes the H check whenever a non-empty string does. Only UpdateView reaches this
		/// method.
		/// </summary>
		private void BuildViewElement()
		{
			var buffer = new TextBuffer();

			AppendAttribute("Name", viewId.x(), buffer);
			AppendAttribute("DefaultView", defaultView ? "TRUE" : "FALSE", buffer);
			AppendAttribute("Type", viewType.x(), buffer);
			AppendAttribute("DisplayName", viewName.x(), buffer);
			AppendAttribute("Url", viewUrl.x(), buffer);
			K("View", buffer.x(), "");
		}

		/// <summary>
		/// base.N() runs before the list-name check on every call. An operation code outside 1 to
		/// 5, such as the 0 left by QQb, passes the check but sends nothing.
		/// </summary>
		private void RunOperation()
		{
			var buffer = new TextBuffer();

			base.N();
			CheckListName();

			switch (operation)
			{
				case 1:
				{
					D("AddView", resultPath);
					B("listName", listName.x());
					B("viewName", viewName.x());
					// The fields text is read with buffer.x() before BuildRowLimit starts the same
					// buffer again with f.
					BuildViewFields(buffer);
					u("viewFields", buffer.x());
					u("query", queryText.x());
					BuildRowLimit(buffer);
					u("rowLimit", buffer.x());
					B("type", viewType.x());
					// makeViewDefault is written in lower case (true/false), unlike the upper-case
					// TRUE/FALSE used for the DefaultView attribute in BuildViewElement.
					B("makeViewDefault", defaultView ? "true" : "false");
					W(htu.x());

					break;
				}
				// Delete, get and update send viewId under the viewName parameter, while AddView
				// sends the display name there.
				case 2:
				{
					D("DeleteView", resultPath);
					B("listName", listName.x());
					B("viewName", viewId.x());
					W(htu.x());

					break;
				}
				case 3:
				{
					D("GetView", resultPath);
					B("listName", listName.x());
					B("viewName", viewId.x());
					// The Query and ViewFields paths under resultPath are passed to T with the
					// keys query and viewfields before V is called with the /View/ path.
					T(resultPath.x() + "/View/Query/", "query");
					T(resultPath.x() + "/View/ViewFields/", "viewfields");
					V(htu.x(), resultPath.x() + "/View/");

					break;
				}
				case 4:
				{
					// The G() calls on the per-view lists happen only when storeViews is true,
					// before the request whose entries QCp later reads by index.
					if (storeViews)
					{
						viewIds.G();
						viewNames.G();
						viewTypes.G();
						viewUrls.G();
						viewDefaults.G();
					}

					D("GetViewCollection", resultPath);
					B("listName", listName.x());
					V(htu.x(), resultPath.x() + "/Views/*/");
					break;
				}
				case 5:
				{
					D("UpdateView", resultPath);
					B("listName", listName.x());
					B("viewName", viewId.x());
					// UpdateView adds the View element before the query, fields and row-limit
					// parameters.
					BuildViewElement();
					u("query", queryText.x());
					BuildViewFields(buffer);
					u("viewFields", buffer.x());
					BuildRowLimit(buffer);
					u("rowLimit", buffer.x());
					W(htu.x());
					break;
				}
			}
		}

		/// <summary>
		/// Recreates any null buffer, then calls B() on each of the eleven buffers and resets
		/// defaultView to false, operation to 0 and rowLimit to 100. storeViews, viewSink and the
		/// five per-view lists are left untouched.
		/// </summary>
		public override void QQb()
		{
			base.QQb();

			bool flag = listName == null;

			if (flag)
			{
				listName = new TextBuffer();
			}

			flag = viewName == null;

			if (flag)
			{
				viewName = new TextBuffer();
			}

			flag = viewId == null;

			if (flag)
			{
				viewId = new TextBuffer();
			}

			flag = viewUrl == null;

			if (flag)
			{
				viewUrl = new TextBuffer();
			}

			flag = viewType == null;

			if (flag)
			{
				viewType = new TextBuffer();
			}

			flag = rawEntry == null;

			if (flag)
			{
				rawEntry = new TextBuffer();
			}

			flag = viewFields == null;

			if (flag)
			{
				viewFields = new TextBuffer();
			}

			flag = queryText == null;

			if (flag)
			{
				queryText = new TextBuffer();
			}

			flag = resultPath == null;

			if (flag)
			{
				resultPath = new TextBuffer();
			}

			flag = calendarViewData == null;

			if (flag)
			{
				calendarViewData = new TextBuffer();
			}

			flag = calendarViewStyles == null;

			if (flag)
			{
				calendarViewStyles = new TextBuffer();
			}

			listName.B();

			viewName.B();

			viewId.B();

			viewUrl.B();

			viewType.B();

			viewFields.B();

			queryText.B();

			rawEntry.B();

			resultPath.B();

			calendarViewData.B();

			calendarViewStyles.B();

			defaultView = false;
			operation = 0;
			rowLimit = 100;
		}

		/// <summary>
		/// Create a view for the specified list.
		/// </summary>
		public void AddView()
		{
			// operation is stored before the checks, so a failed check still leaves the new code
			// in place.
			operation = 1;
			CheckViewName();
			CheckViewFields();
			CheckViewType();
			RunOperation();
		}

		/// <summary>
		/// Delete a view from the specified list.
		/// </summary>
		public void DeleteView()
		{
			operation = 2;
			CheckViewId();
			RunOperation();
		}

		/// <summary>
		/// Get a particular view of the specified list.
		/// </summary>
		public void GetView()
		{
			operation = 3;
			CheckViewId();
			RunOperation();
		}

		/// <summary>
		/// Gets all views of the specified list.
		/// </summary>
		public void GetViewCollection()
		{
			operation = 4;
			RunOperation();
		}

		/// <summary>
		/// Update the view for a specified list.
		/// </summary>
		public void UpdateView()
		{
			operation = 5;
			CheckViewId();
			CheckViewType();
			RunOperation();
		}

		/// <summary>
		/// Names are tried in order with ops.j. For RowLimit and StoreViews, ops.y() chooses
		/// between returning the current value as text and storing a new one, from i() or R(), with
		/// an empty reply. The remaining names respond only when ops.y() is true; otherwise the
		/// chain falls through to later names and finally to base.QCp.
		/// </summary>
		protected internal override string QCp(ConfigSource ops)
		{
			string text;
			int index;

			bool matched = ops.j("RowLimit");

			if (matched)
			{
				matched = ops.y();

				if (matched)
				{
					// string.Concat turns the default limit into "100"; for StoreViews the same
					// call gives "True" or "False".
					text = string.Concat(rowLimit);
				}
				else
				{
					rowLimit = ops.i();
					text = "";
				}
			}
			else
			{
				matched = ops.j("CalendarViewData") && ops.y();

				if (matched)
				{
					text = calendarViewData.x();
				}
				else
				{
					matched = ops.j("CalendarViewStyles") && ops.y();

					if (matched)
					{
						text = calendarViewStyles.x();
					}
					else
					{
						matched = ops.j("StoreViews");

						if (matched)
						{
							matched = ops.y();

							if (matched)
							{
								text = string.Concat(storeViews);
							}
							else
							{
								storeViews = ops.R();
								text = "";
							}
						}
						else
						{
							matched = ops.j("ViewCount") && ops.y();

							if (matched)
							{
								// The count is taken from viewIds alone, so the other four lists
								// are assumed to be filled in step with it.
								text = string.Concat(viewIds.q());
							}
							else
							{
								matched = ops.j("ViewId") && ops.y();

								if (matched)
								{
									index = ops.u();

									// The index from ops.u() is compared to q() with <=; a larger
									// index returns "" instead of calling a(). The four per-view
									// properties below follow the same pattern.
									bool inRange = index <= viewIds.q();

									if (inRange)
									{
										text = viewIds.a(index);
									}
									else
									{
										text = "";
									}
								}
								else
								{
									matched = ops.j("ViewName") && ops.y();

									if (matched)
									{
										index = ops.u();

										bool inRange = index <= viewNames.q();

										if (inRange)
										{
											text = viewNames.a(index);
										}
										else
										{
											text = "";
										}
									}
									else
									{
										matched = ops.j("ViewType") && ops.y();

										if (matched)
										{
											index = ops.u();

											bool inRange = index <= viewTypes.q();

											if (inRange)
											{
												text = viewTypes.a(index);
											}
											else
											{
												text = "";
											}
										}
										else
										{
											matched = ops.j("ViewURL") && ops.y();

											if (matched)
											{
												index = ops.u();

												bool inRange = index <= viewUrls.q();

												if (inRange)
												{
													text = viewUrls.a(index);
												}
												else
												{
													text = "";
												}
											}
											else
											{
												matched = ops.j("ViewIsDefault") && ops.y();

												if (matched)
												{
													index = ops.u();

													bool inRange = index <= viewDefaults.q();

													if (inRange)
													{
														text = viewDefaults.a(index);
													}
													else
													{
														text = "";
													}
												}
												else
												{
													matched = ops.j("RawEntry") && ops.y();

													if (matched)
													{
														text = rawEntry.x();
													}
													else
													{
														// Any name not handled above, or a read-only name
														// for which ops.y() is false, is passed to base.QCp.
														text = base.QCp(ops);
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

			return text;
		}
	}
}
