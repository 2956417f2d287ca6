using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;

namespace App.Failures
{
	internal class ListsClient : SoapClientBase
	{
		#region Data

		#region other properties
		private bool returnItems;
		private bool moderate;
		private bool expandRecurrence;
		private bool includeUnspecifiedFields;
		private bool includeFieldsWithViewId;
		private bool continueOnError;
		private bool escapeXml;
		private bool useRawTagNames;
		private bool allowLocalFile;
		private bool dateInUtc;
		#endregion 
		#endregion

		#region Constructor

		public ListsClient(object oHost) : this(oHost, null) { }
		
		private ObjectList rows = new ObjectList();
		private HostObject host = null;
		private TextBuffer2 listName = new TextBuffer2();
		private TextBuffer2 query = new TextBuffer2();
		private TextBuffer2 nextPage = new TextBuffer2();
		private TextBuffer2 scope = new TextBuffer2();
		private TextBuffer2 rawEntry = new TextBuffer2();
		private TextBuffer2 rowLimit = new TextBuffer2();
		private TextBuffer2 subfolder = new TextBuffer2();
		private TextBuffer2 queryOptions = new TextBuffer2(); 
		private TextBuffer2 localFilePath = new TextBuffer2();
		private TextBuffer2 viewId = new TextBuffer2();	
		private ByteStream sourceStream = null;
		public ListsClient(object oHost, object oOwner) : base(oOwner)
		{
			//'Start off by checking to see what type of obect argument we have been provided with, this helps us to 
			//'squeeze more information out of the object. If this is an object we will attempt to cast it to the 
			//'required type
			if (oHost is HostObject)
			{
				host = (HostObject)oHost;
			}
			
			//'Reset 
			ResetState();
		}
		#endregion

		public string GetLocalFilePath()
		{
			string sReturn;
			sReturn = localFilePath.b();
			return (sReturn);
		}

		public void SetLocalFilePath(string sPath)
		{
			localFilePath.c(sPath);
		}

		public void SetProgressSink(ByteStream oStream)
		{
			sourceStream = oStream;
		}

		public override void ResetState()
		{
			base.ResetState();
			this.localFilePath.c("");
			listName.c("");
			query.c("");
			nextPage.c("");	
			scope.c("");
			this.rawEntry.c("");
			rowLimit.c("");
			subfolder.c("");
			queryOptions.c("");
			rows.Clear();
			viewId.c("");
			returnItems = true;
			moderate = false;
			expandRecurrence = false;
			includeUnspecifiedFields = true;
			includeFieldsWithViewId = false;
			continueOnError = true;
			escapeXml = false;
			useRawTagNames = true;
			allowLocalFile = false;
			dateInUtc = false;
			sourceStream = null;
		}

        #region Inherited Methods

		public void UploadAttachment(string sListItemID, string sFilename)
		{
			AddAttachment(sListItemID, sFilename);
		}
		
		public void AddAttachment(string sListItemID, string sFilename)
		{
			TextBuffer2 cComposition = new TextBuffer2();
			TextBuffer2 cTest = new TextBuffer2();
			PayloadBuilder cAttachment = new PayloadBuilder();
			
			base.j();
			
			//'check to see if the List is set
			EnsureListName();

			//'Determine the source of the attachment: the provided stream, the local file if that is allowed, 
			//'or else the filename that is passed to the function.
			if (sourceStream != null)
			{
				s(sourceStream, cAttachment);
			}
			else if (allowLocalFile && this.localFilePath.p() > 0)
			{
				V(this.localFilePath.b(), cAttachment);
			}
			else
			{
				V(sFilename, cAttachment);
			}
			cTest.c(sFilename);
			if (cTest.mj('/') >= 0)
			{
				cTest.L(cTest.mj('/') + 1);
			}
			L("AddAttachment", cComposition);
			base.e("listName", listName.b());
			base.e("listItemID", sListItemID);
			base.e("fileName", cTest.b());		// The filename of the List Item attachment
			s("attachment", cAttachment.d(), cAttachment.j());
			cAttachment = null;
			
			N(v.b(), true);
		}

		
		public void AddItemRow()
		{
			rows.Add(new ItemRow());
		}

		
		public void ResizeRow(int nNode, int nCount)
		{
			((ItemRow)(rows.c(nNode))).Resize(nCount);
		}


		public void SetRowIndex(int nNode, int nCount)
		{
			((ItemRow)(rows.c(nNode))).SetRowIndex(nCount);
		}


		public void SetPrimaryValue(int nNode, string sName)
		{
			((ItemRow)(rows.c(nNode))).SetPrimaryValue(sName);
		}


		public void SetSecondaryValue(int nNode, string sValue)
		{
			((ItemRow)(rows.c(nNode))).SetSecondaryValue(sValue);
		}
		

		public int GetValueCount(int nNode)
		{
			int nCount = Convert.ToInt32(((ItemRow)(rows.c(nNode))).GetValueCount(), CultureInfo.CurrentCulture);	
			return (nCount);
		}
		
		public string GetPrimaryValue(int nNode)
		{
			string sReturn = ((ItemRow)(rows.c(nNode))).GetPrimaryValue();	
			return(sReturn);
		}


		public string GetSecondaryValue(int nNode)
		{
			string sReturn = ((ItemRow)(rows.c(nNode))).GetSecondaryValue();	
			return (sReturn);
		}

		
		public int GetRowCount()
		{
			int nReturn = rows.O();
			return (nReturn);
		}
		
		
		public void CreateItem()
		{
			ExecuteNew();
		}
        
		public void ExecuteNew()
		{
			base.j();
			EnsureListName();
			ExecuteBatch("New");
		}
		#endregion

		#region Other Methods

		public void RemoveAttachment(string sListItemID, string sRemoteFile)
		{
			DeleteAttachment(sListItemID, sRemoteFile);
		}
		
		public void DeleteAttachment(string sListItemID, string sRemoteFile)
		{
			TextBuffer2 cComposition = new TextBuffer2();
			
			base.j();
			
			//'check to see if the List is set
			EnsureListName();

			L("DeleteAttachment", cComposition);
			base.e("listName", listName.b());
			base.e("listItemID", sListItemID);
			base.e("url", sRemoteFile);
			
			HR(v.b());
		}
		
		public void DeleteItem()
		{
			//'Initialize the Batch element to the Delete verb
			base.j();
			EnsureListName();
			ExecuteBatch("Delete");
		}
		
		public void GetAttachmentCollection(string sListItemID)
		{
			TextBuffer2 cComposition = new TextBuffer2();
			TextBuffer2 cTest = new TextBuffer2();
			
			base.j();
			
			//'check to see if the List is set
			EnsureListName();

			L("GetAttachmentCollection", cComposition);
			base.e("listName", listName.b());
			base.e("listItemID", sListItemID);

			cTest.c(cComposition.b());
			cTest.x("/Attachments");

			b(v.b(), cComposition.b() + "/Attachments/*/");
		}

		public void GetVersionCollection(string sID, string sItemID, string sFieldName)
		{
			TextBuffer2 cComposition = new TextBuffer2();
			TextBuffer2 cTest = new TextBuffer2();
			TextBuffer2 cColumn = new TextBuffer2();

			base.j();

			L("GetVersionCollection", cComposition);
			base.e("strlistID", sID);
			base.e("strlistItemID", sItemID);
			base.e("strFieldName", sFieldName);

			b(v.b(), cComposition.b() + "/Versions/Version/*/");
		}
		
		public void GetListItems()
		{
			TextBuffer2 cComposition = new TextBuffer2();
			TextBuffer2 cComposition2 = new TextBuffer2();
			TextBuffer2 cTest = new TextBuffer2();
			TextBuffer2 cPaging = new TextBuffer2();

			string sComposition = "";

			//'Reset the class if calling again
			base.j();
			
			//'check to see if the List is set
			EnsureListName();

			L("GetListItems", cComposition);
			
			base.e("listName", listName.b());
			base.e("viewName", viewId.b());
				

			Y("query", query.b());
				
			//'If there is no next page position we are doing a new GetListItems and
			//'reset the row collection. If we are looking for
			//'items that come after the items we already have then we will not clear
			//'the list.
			if (nextPage.p() == 0)
			{
				rows.Clear();
			}
				
			//'If we are insisting that we include the ViewFields then
			//'append the FieldRef's as a ViewFields before we send the Query
			F(cComposition2, useRawTagNames);
			Y("viewFields", (includeFieldsWithViewId == true? (cComposition2.b()): (viewId.p() > 0 ? "": cComposition2.b())));

			base.e("rowLimit", rowLimit.b());

			//'Build the QueryOptions collection, we must do this futher down otherwise it will be removed with the all subsequent verbs
			sComposition = "<QueryOptions>";
			if (queryOptions.p() > 0)
			{
				sComposition += queryOptions.b();
			}
			else
			{
				if (subfolder.p() > 0)
				{
					sComposition += "<Folder>";
					sComposition += subfolder.b();
					sComposition += "</Folder>";
				}
				

				if (expandRecurrence)
				{
					sComposition += "<ExpandRecurrence>TRUE</ExpandRecurrence>";
				}
				

				if (nextPage.p() > 0)
				{
					sComposition += "<Paging ListItemCollectionPositionNext=\"";
					cPaging.mO(nextPage.b());
					sComposition += cPaging.b();
					sComposition += "\" />";
					nextPage.I();
				}
				

				if (scope.p() > 0)
				{
					sComposition += "<ViewAttributes Scope=\"";
					sComposition += scope.b();
					sComposition += "\" />";
				}
				
				sComposition += "<DateInUtc>";
				sComposition += (dateInUtc == true? ("TRUE"): ("FALSE"));
				sComposition += "</DateInUtc>";
			}
			sComposition += "</QueryOptions>";
			Y("queryOptions", sComposition);
			base.e("webID", "");
			b(v.b(), cComposition.b() + "/listitems/rs:data/*/");
		}
		
		public void UpdateListItems()
		{
			//'Initialize the Batch element to the Update verb
			base.j();
			EnsureListName();
			ExecuteBatch("Update");
		}

		public void UploadFile(string sRemoteFile)
		{
			//'Validate the provided data
			if (sRemoteFile.Length == 0)
			{
				throw (new ServiceFaultException(908, "The remote filename you provided is invalid."));
			}

			//'Reset the class to the default condition
			base.j();
			
			//'Bind it to the structure
			//'BindSource
			this.xI(1);
			base.Y(c());
			base.c(a());

			z();
			Y();
			if (yh() != null)
			{
				xG(yh());
			}
			else
			{
				//'Check to see if we up/downloading a directory or a file
				this.xK(GetLocalFilePath());
			}

			//'BindDestination
			base.d(sRemoteFile);

			//'Process the request. We have to wait till after the destination is specified because
			//'we don't want to process anything that isn't specified in the url.
			this.xm(1);
		}
		
		private void EnsureListName()
		{
			//'if the list name has not been set then throw an error
			if (listName.p() == 0)
			{
				throw (new ServiceFaultException(903, "No ListName has been specified."));
			}
		}
		#endregion

		// -----------------------------------------------------------
		// *** PRIVATE FUNCTIONS ***

		private void ExecuteBatch(string sMethod)
		{
			TextBuffer2 cComposition = new TextBuffer2();
			TextBuffer2 cTemplate = new TextBuffer2();
			TextBuffer2 cTest = new TextBuffer2();
			TextBuffer2 cComposition2 = new TextBuffer2();
			
			//'Start the batch
			if (continueOnError)
			{
				cComposition.c("<Batch OnError=\"Continue\"");
			}
			else
			{
				cComposition.c("<Batch OnError=\"Return\"");
			}
			if (subfolder.p() > 0)
			{
				cComposition.x(" RootFolder=\"");
				cComposition.x(subfolder.b());
				cComposition.x("\"");
			}
			if (dateInUtc)
			{
				cComposition.x(" DateInUtc=\"True\"");
			}
			cComposition.x(">");
			
			for (int i = 0; i < (rows.O()); i++)
			{
				cComposition.x("<Method ID=\"");
				cComposition.h(i);
				cComposition.x("");
				if (moderate)
				{
					cComposition.x("Moderate");
				}
				else
				{
					cComposition.x(sMethod);
				}
				cComposition.x("\">");
				ItemRow testvalue = (ItemRow)rows.a(i);
				
				for (int j = 0; j < (testvalue.GetValueCount()); j++)
				{
					testvalue.SetRowIndex(j);
					//'Handle our preprocessing just before we insert
					//'the values into the dataset.
					if (I(testvalue.GetTertiaryValue()) == 0)
					{
						cTemplate.c(testvalue.GetPrimaryValue());
						w(cTemplate, cComposition2);
						
						cComposition.x("<Field Name=\"");
						cComposition.x(cComposition2.b());
						cComposition.x("\">");
						//'The EscapeXML option tells us whether or not to 
						//'correctly escape the XML strings
						if (escapeXml)
						{
							cComposition.mO(testvalue.GetSecondaryValue());
						}
						else
						{
							cComposition.x(testvalue.GetSecondaryValue());
						}
						cComposition.x("</Field>");
					}
					else	//'assume it's a raw stream, dump it 
					{
						cComposition.x(testvalue.GetTertiaryValue());
					}
				}
				cComposition.x("</Method>");
			}

			cComposition.x("</Batch>");
			L("UpdateListItems", cTest);
			base.e("listName", listName.b());
			Y("updates", cComposition.b());
			b(v.b(), cTest.b() + "/Results/*/z:row/;/soap:Envelope/soap:Body/UpdateListItems/Response/UpdateListItems/Result/Results/");
		}

		public void SetListName(string sName)
		{
			listName.c(sName);
		}
		

		public void SetNextPage(string sPosition)
		{
			nextPage.c(sPosition);
		}


		public void SetQuery(string sQuery)
		{
			query.c(sQuery);
		}

		#region Cast Inherited methods

		public string GetOptionValue(string sOption)
		{
			string sValue = this.ReadOption(new OptionReader(sOption));
			return (sValue);
		}

		protected internal override string ReadOption(OptionReader oOption)
		{
			string sReturn = "";
			if (oOption.T("RowLimit"))
			{
				if (oOption.j())
				{
					sReturn = rowLimit.b();
				}
				else
				{
					rowLimit.c(oOption.N());
				}
			}
			else if (oOption.T("RawEntry"))
			{
				if (oOption.j())
				{
					sReturn = rawEntry.b();
				}
				else
				{
					rawEntry.c(oOption.N());
				}
			}
			else if (oOption.T("Subfolder"))
			{
				if (oOption.j())
				{
					sReturn = subfolder.b();
				}
				else
				{
					subfolder.c(oOption.N());
				}
			}
			else if (oOption.T("ExpandRecurrence"))
			{
				if (oOption.j())
				{
					sReturn = Convert.ToString(expandRecurrence, CultureInfo.CurrentCulture);
				}
				else
				{
					expandRecurrence = oOption.I();
				}
			}
			else if (oOption.T("IncludeUnspecifiedFields"))
			{
				if (oOption.j())
				{
					sReturn = Convert.ToString(includeUnspecifiedFields, CultureInfo.CurrentCulture);
				}
				else
				{
					includeUnspecifiedFields = oOption.I();
				}
			}
			else if (oOption.T("Scope"))
			{
				if (oOption.j())
				{
					sReturn = scope.b();
				}
				else
				{
					scope.c(oOption.N());
				}
			}
			else if (oOption.T("QueryOptions"))
			{
				if (oOption.j())
				{
					sReturn = queryOptions.b();
				}
				else
				{
					queryOptions.c(oOption.N());
				}

			}
			else if (oOption.T("ViewId"))
			{
				if (oOption.j())
				{
					sReturn = viewId.b();
				}
				else
				{
					viewId.c(oOption.N());
				}
			}
			else if (oOption.T("ReturnItems"))
			{
				if (oOption.j())
				{
					sReturn = Convert.ToString(returnItems, CultureInfo.CurrentCulture);
				}
				else
				{
					returnItems = oOption.I();
				}

			}
			else if (oOption.T("Moderate"))
			{
				if (oOption.j())
				{
					sReturn = Convert.ToString(moderate, CultureInfo.CurrentCulture);
				}
				else
				{
					moderate = oOption.I();
				}
			}
			else if (oOption.T("IncludeFieldsWithViewId"))
			{
				if (oOption.j())
				{
					sReturn = Convert.ToString(includeFieldsWithViewId, CultureInfo.CurrentCulture);
				}
				else
				{
					includeFieldsWithViewId = oOption.I();
				}
			}
			else if (oOption.T("ContinueOnError"))
			{
				if (oOption.j())
				{
					sReturn = Convert.ToString(continueOnError, CultureInfo.CurrentCulture);
				}
				else
				{
					continueOnError = oOption.I();
				}
			}
			else if (oOption.T("EscapeXML"))
			{
				if (oOption.j())
				{
					sReturn = Convert.ToString(escapeXml, CultureInfo.CurrentCulture);
				}
				else
				{
					escapeXml = oOption.I();
				}
			}
			else if (oOption.T("UseRawTagNames"))
			{
				if (oOption.j())
				{
					sReturn = Convert.ToString(useRawTagNames, CultureInfo.CurrentCulture);
				}
				else
				{
					useRawTagNames = oOption.I();
				}
			}
			else if (oOption.T("AllowLocalFile"))
			{
				if (oOption.j())
				{
					sReturn = Convert.ToString(allowLocalFile, CultureInfo.CurrentCulture);
				}
				else
				{
					allowLocalFile = oOption.I();
				}
			}
			else if (oOption.T("DateInUtc"))
			{
				if (oOption.j())
				{
					sReturn = Convert.ToString(dateInUtc, CultureInfo.CurrentCulture);
				}
				else
				{
					dateInUtc = oOption.I();
				}

			}
			else 
			{
				sReturn = base.ReadOption(oOption);
			}
			return sReturn;
		}

		#endregion
	}
}
