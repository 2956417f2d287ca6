/*
 * Retrieves the items of one SharePoint list or library in a single request and emits them as rows
 * through a response parser. Execute turns the activity inputs into client settings: the list
 * name, included fields, view, folder scope, paging marker and row limit. It sends the request
 * with response parsing switched off, then reads the raw SOAP text back from the client. A
 * ColumnMap built from the internalname inputs tells the ResponseParser which row attributes
 * become which outputs, and the parser writes the rows. Describe returns BuildDescription, which
 * derived classes override along with ExtraFields and MapField.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;

namespace SharePointProvider
{
	internal class ListItemsOperation : ActivityBase, IAttachmentCallbacks 
	{
		
		
		/// <summary>
		/// Execute sets this so that OnData can reach the current activity context.
		/// </summary>
		private ActivityContext context;
		
		public void Execute(ActivityContext ctx) 
		{
			context = ctx;
			AttachmentClient client = new AttachmentClient(this);
			ResponseParser parser = new ResponseParser(ctx);
			ResultAccumulator accumulator = new ResultAccumulator();
			string response = "";
			SharePointConnector.ApplyRestConnectionSettings(ctx, client);
			if (PlatformHelper.UsePlatformHttpClient()) 
			{
				PlatformHelper.ConfigurePlatformClient(ctx, null);
				client.Config("UsePlatformHTTPClient=true");
			}
			// The list input wins; when it is empty, the library input names the target instead.
			if (PlatformHelper.IsNullOrEmpty(ctx.GetInput("list"))) 
			{
				client.SetListName(ctx.GetInput("library"));
			}
			else 
			{
				client.SetListName(ctx.GetInput("list"));
			}
			string fields;
			// "*" becomes an empty IncludedFields setting; otherwise spaces become underscores, so
			// "Due Date,Title" is sent as "Due_Date,Title".
			if (ctx.GetInput("fields").Equals("*")) 
			{
				fields = "";
			}
			else 
			{
				fields = ctx.GetInput("fields").Replace(" ", "_");
			}
			if (!PlatformHelper.IsNullOrEmpty(ctx.GetInput("viewid"))) 
			{
				client.Config("ViewId=" + ctx.GetInput("viewid"));
			}
			if (!PlatformHelper.IsNullOrEmpty(ctx.GetInput("queryoptions"))) 
			{
				client.Config("QueryOptions=" + ctx.GetInput("queryoptions"));
			}
			if (!PlatformHelper.IsNullOrEmpty(ctx.GetInput("subfolder"))) 
			{
				client.Config("Subfolder=" + ctx.GetInput("subfolder"));
			}
			if (!PlatformHelper.IsNullOrEmpty(ctx.GetInput("expandrecurrence"))) 
			{
				client.Config("ExpandRecurrence=" + ctx.GetInput("expandrecurrence"));
			}
			// nextpage takes precedence over itemmarker; whichever one is used is decoded before
			// it is set as the paging position.
			string nextPage = PlatformHelper.IsNullOrEmpty(ctx.GetInput("nextpage")) ? ctx.GetInput("itemmarker") : ctx.GetInput("nextpage");
			if (!PlatformHelper.IsNullOrEmpty(nextPage)) 
			{
				client.SetPositionNext(PlatformHelper.Decode(nextPage));
			}
			if (!PlatformHelper.IsNullOrEmpty(ctx.GetInput("filter"))) 
			{
				client.SetQuery(ctx.GetInput("filter"));
			}
			// Reset on every call so that a limit from an earlier Execute on the same instance
			// does not carry over.
			maxResults = -1;
			// The row limit is applied only when no view id is given; if viewid is set, maxresults
			// is ignored. For example, maxresults "50" with no viewid sends RowLimit=50, while
			// "-1" sends no RowLimit at all.
			if ((!PlatformHelper.IsNullOrEmpty(ctx.GetInput("maxresults"))) && (PlatformHelper.IsNullOrEmpty(ctx.GetInput("viewid")))) 
			{
				maxResults = PlatformHelper.ParseInt(ctx.GetInput("maxresults"));
			}
			if (maxResults != -1) 
			{
				client.Config("RowLimit=" + maxResults);
			}
			// The current cookie setting is read here, before the other settings are applied, and
			// is written back just before the request below if it is non-empty.
			string cookies = client.Config("HttpCookies");
			client.Config("IncludedFields=" + fields);
			if (!PlatformHelper.IsNullOrEmpty(ctx.GetInput("folderoption"))) 
			{
				// Matching is case-insensitive; FilesAndFolders, and any value not recognised,
				// sets no Scope.
				string folderOption = ctx.GetInput("folderoption").ToLower();
				if (folderOption.Equals("filesonly")) 
				{
					client.Config("Scope=FilesOnly");
				}
				else 
				{
					if (folderOption.Equals("filesandfolders")) 
					{} 
					else if (folderOption.Equals("recursive")) 
					{
						client.Config("Scope=Recursive");
					}
					else 
					{
						if (folderOption.Equals("recursiveall")) 
						{
							client.Config("Scope=RecursiveAll");
						}
					}
				}
			}
			try 
			{
				// With parsing off, the raw SOAP response is read back from the SOAPResponse
				// setting and parsed by ResponseParser instead.
				client.Config("ParseResponse=false");
				if (!PlatformHelper.IsNullOrEmpty(cookies)) 
				{
					client.Config("HttpCookies=" + cookies);
				}
                client.GetListItems();
				// The exchange is logged here only on success; the catch below logs the exchange
				// together with the error and rethrows it as AddressException.
				SharePointConnector.LogRestExchange(ctx, client);
				response = client.Config("SOAPResponse");
			}
			catch (ClientException ex) 
			{
				SharePointConnector.LogRestExchangeAndError(ctx, client, ex);
				throw new AddressException(ex);
			}
			ColumnMap map = new ColumnMap();
			int count = context.GetInputCount("internalname");
			for (int index = 0; index < count; index++) 
			{
				// Each internal name becomes a row attribute path mapped to an sps column; for
				// example, "Title" maps ".../row@ows_Title" to "sps:Title".
				string name = "ows_" + context.GetInputAt("internalname", index);
				map.Add("/Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/data/row@" + name, name.Replace("ows_", "sps:"));
			}
			
			// The next-page marker is mapped to an itemmarker output only when no view id is
			// given, the same condition that enables the row limit.
			if (PlatformHelper.IsNullOrEmpty(ctx.GetInput("viewid"))) 
			{
				map.Add("/Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/data@ListItemCollectionPositionNext", "itemmarker");
			}
			// The parser is configured with the row element path and then given the whole response
			// at once; Finish is called after Parse.
			parser.Configure(map, "/Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/data/row", false);
			parser.Parse(response);
			parser.Finish();
		}
		
		public string Describe() 
		{
			string result = BuildDescription();
			return result;
		}
		
		/// <summary>
		/// Returns the activity's inputs and outputs as an rsb:info string; subclasses replace it
		/// to describe their own inputs and outputs.
		/// </summary>
		protected internal virtual string BuildDescription() 
		{
			string result;
			result = "<rsb:info desc='Lists all the items in a list on a SharePoint site.'>" + TextHelper.FormatPrefix(SharePointConnector.ProviderPrefix) + SharePointConnector.AllInputDefinitions + SharePointConnector.ListInputDefinition + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=fields    \t\tdesc='Comma separated list of item fields that should be included in the results. Use \"*\" to list all available fields.'/><input name=filter        desc='The filter used to search the items. Use CAML query string.'/><input name=queryoptions  desc='The full QueryOptions element to submit to SharePoint.'/><input name=subfolder     desc='The subfolder url of the specified list. This must contain the path to the folder which will include the List value. For instance \"List1/SubFolder1\". Set to \"*\" to get all.'/><input name=maxresults    desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' /><input name=expandrecurrence    desc='Wheter or not to expand recurrence on calendar events. Enter either true or false.' default='False' /><input name=nextpage      desc='The next page token of this page.' /><input name=folderoption  desc='How to handle folders. Use either FilesOnly, FilesAndFolders, Recursive, or RecursiveAll.' default='RecursiveAll' /><input name=viewid        desc='An optional view id to specify when retrieving data.' /><input name=internalname# desc='The internal names of the attributes for the item.' /><output name=title        desc='The title of the item.'/><output name=id           desc='The ID of the item.' /><output name=modifiedby   desc='The person who modified the item.'/><output name=createdby    desc='The person who created the item.'/><output name=created      desc='The date when the item was created.'/><output name=modified     desc='The date when the item was modified.'/><output name=version      desc='The version of the item.'/><output name=contenttype  desc='The content type of the item.'/><output name=moderationstatus  desc='The moderation status of the item.'/><output name=nextpage      desc='The next page token of current result page.' /></rsb:info>";
			return result;
		}
		
		/// <summary>
		/// Returns no extra fields here; subclasses return their additional internal column names.
		/// </summary>
		protected internal virtual string ExtraFields() 
		{
			string result = "";
			return result;
		}
		
		/// <summary>
		/// Maps one internal field to an output. The name is lowercased first, so "ID", "Id" and
		/// "id" all write id, and a field that matches no case writes nothing. The person fields go
		/// through NormalizeValue.
		/// </summary>
		protected internal virtual void MapField(ActivityContext ctx, string field, string value) 
		{
			field = field.ToLower();
			if (field.Equals("id")) 
			{
				ctx.SetOutput("id", value);
			}
			else 
			{
				if (field.Equals("title")) 
				{
					ctx.SetOutput("title", value);
				}
				else 
				{
					if (field.Equals("editor")) 
					{
						ctx.SetOutput("modifiedby", ListItemsOperation.NormalizeValue(value));
					}
					else 
					{
						if (field.Equals("author")) 
						{
							ctx.SetOutput("createdby", ListItemsOperation.NormalizeValue(value));
						}
						else 
						{
							if (field.Equals("created")) 
							{
								ctx.SetOutput("created", value);
							}
							else 
							{
								if (field.Equals("modified")) 
								{
									ctx.SetOutput("modified", value);
								}
								else 
								{
									if (field.Equals("_uiversionstring")) 
									{
										ctx.SetOutput("version", value);
									}
									else 
									{
										if (field.Equals("contenttype")) 
										{
											ctx.SetOutput("contenttype", value);
										}
										else 
										{
											if (field.Equals("encodedabsurl")) 
											{
												ctx.SetOutput("absurl", value);
											}
											else 
											{
												// Only "0", "1" and "2" map to Approved, Rejected
												// and Pending; any other value leaves
												// moderationstatus unset.
												if (field.Equals("_moderationstatus")) 
												{
													if (value.Equals("0"))
													{
														ctx.SetOutput("moderationstatus", "Approved");
													}
													else 
													{
														if (value.Equals("1"))
														{
															ctx.SetOutput("moderationstatus", "Rejected");
														}
														else 
														{
															if (value.Equals("2"))
															{
																ctx.SetOutput("moderationstatus", "Pending");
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
				}
			}
		}
		public void OnStatus(string message) 
		{
		}
		public void OnProgress(int percent, string message) 
		{
		}
		public void OnRow(int index, string first, string second, string third) 
		{
		}
		public void OnData(byte[] data, string first, string second, string third, bool[] flags) 
		{
			try 
			{
				// The value returned for this chunk is stored back in flags[0], so the next chunk
				// is processed with it.
				flags[0] = ChunkHandler.Process(context, data, flags[0]);
			}
			catch (Exception) {}
		}
		public void OnWarning(string message) 
		{
		}
		
		/// <summary>
		/// Removes the text up to and including the first ";#": "3;#Report" becomes "Report",
		/// "1;#a;#b" becomes "a;#b", and text without ";#" is returned unchanged. Null or empty
		/// input is returned as it is.
		/// </summary>
		internal static string NormalizeValue(string value) 
		{
			string result;
			if (PlatformHelper.IsNullOrEmpty(value)) 
			{
				result = value;
			}
			else 
			{
				int index = value.IndexOf(";#");
				if (index >= 0) 
				{
					value = StringHelper.Substring(value, index + 2);
				}
				result = value;
			}
			return result;
		}
		/// <summary>
		/// -1 means no row limit; Execute sets this again on every call.
		/// </summary>
		private int maxResults = -1;
	}
}
