/*
 * Finds the id of the first item in the MailChimp collection named by an input that has no value,
 * by sending a one-item GET through the same QHF handler the query operation uses. m maps the
 * input name to a collection and resource path. emailid needs a workflowid, and categoryid and
 * memberid need a listid; when absent, a fresh resolver fetches the value and stores it on the
 * input. m then overwrites request attributes on the shared input row, sends the request with
 * itself as the row receiver, restores some attributes, and returns the id of the first collected
 * row.
 */
namespace cmo160K {
	internal class ResourceIdResolver : Oa {
		/// <summary>
		/// Rows received through QP during one request; cleared when m returns an id.
		/// </summary>
		private Qas results = new Qas();

		public ResourceIdResolver() {
			}
		public string m(QkD context, Qtt input, string inputName, string jsonPath, string table) {
			string id = "";
			// Input names are matched in lowercase.
			inputName = inputName.ToLower();
			string resource = "";
			string collection = "";
			string xpath = input.GetAttr("xpath");
			bool condition = !inputName.Equals("listid");
			if (!condition)
			{
				resource = "lists";
				collection = "lists";
			}
			else
			{
				condition = !inputName.Equals("emailid");
				if (!condition)
				{
					string workflowId = "";
					// A missing workflowid is resolved first, so emailid ends up as the first
					// email of the first workflow returned.
					condition = !(input.GetAttr("workflowid") == null);
					if (!condition)
					{
						ResourceIdResolver resolver = new ResourceIdResolver();
						workflowId = resolver.m(context, input, "workflowid", "workflow_id", table);
						input.SetAttr("workflowid", workflowId);
					}
					else
					{
						workflowId = input.GetAttr("workflowid");
					}
					collection = "emails";
					resource = "automations/{workflow_id}/emails".Replace("{workflow_id}", workflowId);
				}
				else
				{
					condition = !inputName.Equals("campaignid");
					if (!condition)
					{
						collection = "campaigns";
						resource = "campaigns";
					}
					else
					{
						condition = !inputName.Equals("workflowid");
						if (!condition)
						{
							collection = "automations";
							resource = "automations";
						}
						else
						{
							condition = !inputName.Equals("conversationid");
							if (!condition)
							{
								collection = "conversations";
								resource = "conversations";
							}
							else
							{
								condition = !inputName.Equals("folderid");
								if (!condition)
								{
									collection = "folders";
									resource = "file-manager/folders";
								}
								else
								{
									condition = !inputName.Equals("categoryid");
									if (!condition)
									{
										string listId = "";
										condition = !(input.GetAttr("listid") == null);
										if (!condition)
										{
											ResourceIdResolver resolver = new ResourceIdResolver();
											listId = resolver.m(context, input, "listid", "list_id", table);
											input.SetAttr("listid", listId);
										}
										else
										{
											listId = input.GetAttr("listid");
										}
										collection = "categories";
										resource = "/lists/{list_id}/interest-categories".Replace("{list_id}", listId);
									}
									else
									{
										condition = !inputName.Equals("urlid");
										if (!condition)
										{
											collection = "folders";
											resource = "file-manager/folders";
										}
										else
										{
											condition = !inputName.Equals("memberid");
											if (!condition)
											{
												string listId = "";
												condition = !(input.GetAttr("listid") == null);
												if (!condition)
												{
													ResourceIdResolver resolver = new ResourceIdResolver();
													listId = resolver.m(context, input, "listid", "list_id", table);
													input.SetAttr("listid", listId);
												}
												else
												{
													listId = input.GetAttr("listid");
												}
												collection = "members";
												resource = "lists/{list_id}/members".Replace("{list_id}", listId);
											}
											else
											{
												throw new Qkt("MailChimp Error", "The " + inputName + " input must be set to retrieve data from [" + table + "].");
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Only xpath, resource and method get their previous values back; columns and
			// columnxpaths are cleared, and fields, count, aggregates and multiitemresponse keep
			// the values set here. ExecuteOperation.Qs resolves the resource before it writes its
			// own fields, columns and aggregates.
			string oldResource = input.GetAttr("resource");
			string oldMethod = input.GetAttr("method");
			input.SetAttr("resource", resource);
			input.SetAttr("method", "GET");
			input.SetAttr("fields", collection + ".id");
			input.SetAttr("count", "1");
			input.SetAttr("columns", "id");
			input.SetAttr("columnxpaths", "id");
			input.SetAttr("aggregates", "");
			input.SetAttr("aggregatexpaths", "");
			input.SetAttr("xpath", collection);
			input.SetAttr("multiitemresponse", "true");
			// This instance receives the returned rows through QP.
			context.DG(new QHF(), input, this);
			input.SetAttr("xpath", xpath);
			input.SetAttr("resource", oldResource);
			input.SetAttr("method", oldMethod);
			input.SetAttr("columns", "");
			input.SetAttr("columnxpaths", "");
			// An empty result throws instead of returning an empty id.
			condition = this.results.r() <= 0;
			if (!condition)
			{
				id = ((Qtt)this.results.I(0)).GetAttr("id");
			}
			else
			{
				throw new Qkt("MailChimp Error", "No records found for path: [" + resource + " ].  The " + inputName + " input must be set to retrieve data from [" + table + "].");
			}
			this.results.Clear();
			string result = id;
			return result;
		}
		public void QP(Qtt row) {
			this.results.Add(row);
		}
	}
}
