// ReSharper disable once CheckNamespace
namespace rxo220u {
	using System;

	/// <summary>
	/// Builds calls for list operations on top of SuA. Each operation method calls S, then K with
	/// the operation name and a fresh resultPath, adds parameters through l or m, and ends with mm
	/// or V. Field entries queued through d and the indexed setters become XML in BuildFields when
	/// C(string) sends UpdateList. BI answers named properties from this class's state before
	/// handing other names to the base class.
	/// </summary>
	internal class Sue : SuA
	{
		private bool includeHidden = false; 
		/// <summary>
		/// BZ clears these six counters, and O(string) clears them again at its start. BI reports
		/// them, in declaration order, as ListItemCount, ListRegionalLanguage, ListRegionalLocale,
		/// ListRegionalCalendarType, ListRegionalTimeZone and ListRegionalSortOrder.
		/// </summary>
		public int N = 0;
		public int dnt = 0;
		public int dnu = 0;
		public int s = 0; 
		public int e = 0;
		public int dnv = 0;

		/// <summary>
		/// Chains to the two-argument constructor with a null owner.
		/// </summary>
		public Sue(object client): this(client, null){}



		private SuY rawEntry = new SuY();
		private SuY libraryName = new SuY();
		/// <summary>
		/// Holds SuQ entries appended by d(). An entry's zero-based position is the index taken by
		/// the setters and by the ColumnHidden and ListFields.* properties.
		/// </summary>
		private cup listFields = new cup();

		/// <summary>
		/// Set and read through the StoreListsList property; BZ sets it back to false.
		/// </summary>
		private bool storeListsList = false;
		/// <summary>
		/// BI reads each lists* collection by index. ListsCount is taken from listsId alone, text
		/// columns come back through E, and numeric columns come back through j.
		/// </summary>
		private Suc listsId = new Suc();
		private Suc listsListType = new Suc();
		private Suc listsListBaseType = new Suc();
		private Suc listsTitle = new Suc();
		private Suc listsDescription = new Suc();
		private Suc listsCreated = new Suc();
		private Suc listsModified = new Suc();
		private Suc listsItemCount = new Suc();


		private Suc listsViewUrl = new Suc();
		private Suc libraryTitle = new Suc();
		private Suc libraryDescription = new Suc();


		/// <summary>
		/// Set and read through the StoreLibraryList property; LibraryCount is taken from
		/// libraryTitle alone.
		/// </summary>
		private bool storeLibraryList = false;

		private Suc libraryCreated = new Suc();
		private Suc libraryModified = new Suc();
		private Suc libraryItemCount = new Suc();
		private SGJ client = null;

		/// <summary>
		/// Keeps client only when the argument is an SGJ; otherwise it stays null. BZ runs after
		/// the base constructor has taken owner.
		/// </summary>
		public Sue(object client, object owner) : base(owner)
		{
			if(client is SGJ){
				this.client = (SGJ)client;
			}
			BZ();
		}

		/// <summary>
		/// Calls base.BZ first, then clears this class's counters, flags, queued fields, and lists
		/// and library collections. libraryName and client are left as they are.
		/// </summary>
		public override void BZ()
		{
			base.BZ();
			includeHidden = false; 
			N = 0; 
			dnt = 0; 
			dnu = 0; 
			s = 0; 
			e = 0; 
			dnv = 0; 
		
			rawEntry.h("");
			listFields.Clear();
			storeListsList = false;
			listsId.b();
			listsListType.b();
			listsListBaseType.b();
			listsTitle.b();
			listsDescription.b();
			listsCreated.b();
			listsModified.b();
			listsItemCount.b();
			listsViewUrl.b();
			storeLibraryList = false;
			libraryTitle.b();
			libraryDescription.b();
			libraryCreated.b();
			libraryModified.b();
			libraryItemCount.b();
		}

		/// <summary>
		/// Forwards to U with the same arguments.
		/// </summary>
		public void C(string listName, string description, int templateId){ U(listName, description, templateId); }
		/// <summary>
		/// Turns the integer templateId into text through templateText.w, so it can be passed as
		/// the templateID parameter after listName and description.
		/// </summary>
		public void U(string listName, string description, int templateId)
		{
			SuY resultPath = new SuY();
			SuY templateText = new SuY();

			S();
			templateText.w(templateId);
			K("AddList", resultPath);
			l("listName", listName);
			l("description", description);
			l("templateID", templateText.q());
			mm(dky.q());
		}

		/// <summary>
		/// Forwards to j.
		/// </summary>
		public void Y(string listName){j(listName);}
		public void j(string listName)
		{
			SuY resultPath = new SuY();
			S();
			K("DeleteList", resultPath);
			l("listName", listName);
			mm(dky.q());
		}

		/// <summary>
		/// Zeroes the six counters, as BZ does, before the GetList request is built.
		/// </summary>
		public void O(string listName)
		{
			SuY resultPath = new SuY();
			SuY scratch = new SuY();
			N = 0; 
			dnt = 0; 
			dnu = 0; 
			s = 0; 
			e = 0; 
			dnv = 0; 
			S();
			K("GetList", resultPath);
			l("listName", listName);
		
			// Pairs each of the five RegionalSettings paths under the result path with a name
			// through w.
			w(resultPath.q()+"/List/RegionalSettings/Language", "language");
			w(resultPath.q()+"/List/RegionalSettings/Locale", "locale");
			w(resultPath.q()+"/List/RegionalSettings/CalendarType", "calendertype");
			w(resultPath.q()+"/List/RegionalSettings/TimeZone", "timezone");
			w(resultPath.q()+"/List/RegionalSettings/SortOrder", "sortorder");
		

			// Passes V the path that matches every child of /List/Fields.
			V(dky.q(), resultPath.q()+"/List/Fields/*/");
		}

		/// <summary>
		/// Sends GetListCollection and passes V the path matching each child of /Lists.
		/// </summary>
		public void G()
		{
			SuY resultPath = new SuY();
			S();
			K("GetListCollection", resultPath);
			V(dky.q(), resultPath.q()+"/Lists/*/");
		}

		/// <summary>
		/// Passes V the value of H.q(), as GetListTemplates in w does, where the list calls pass
		/// dky.q().
		/// </summary>
		public void f()
		{
			SuY resultPath = new SuY();
			SuY scratch = new SuY();
			S();
			K("GetWebCollection", resultPath);		
			V(H.q(), resultPath.q()+"/webs/*/");
		}

		public void w()
		{
			SuY resultPath = new SuY();
			SuY scratch = new SuY();
			S();
			K("GetListTemplates", resultPath);
			V(H.q(), resultPath.q()+"/ListTemplates/*/");
		}


		/// <summary>
		/// Appends an empty SuQ, whose index is U() minus one; after three calls the newest entry
		/// is index 2.
		/// </summary>
		public void d()
		{
			listFields.Add(new SuQ());
		}				

		public int U()
		{
			int count = listFields.O();
			return count;
		}	


		/// <summary>
		/// Each indexed setter fetches the entry at that position with listFields.R, casts it to
		/// SuQ and forwards the value to one of its setters.
		/// </summary>
		public void j(int index, string value)
		{
			((SuQ)listFields.R(index)).n(value); 
		}

		public void G(int index, string value)
		{
			((SuQ)listFields.R(index)).S(value); 
		}

		public void m(int index, string value)
		{
			((SuQ)listFields.R(index)).C(value); 
		}

		public void d(int index, string value)
		{
			((SuQ)listFields.R(index)).G(value); 
		}

		public void O(int index, int value)
		{
			((SuQ)listFields.R(index)).m(value); 
		}

		public void A(int index, bool value)
		{
			((SuQ)listFields.R(index)).w(value);
		}

		public void p(int index, bool value)
		{
			((SuQ)listFields.R(index)).j(value);
		}

		public void R(int index, bool value)
		{
			((SuQ)listFields.R(index)).R(value);
		}

		public void vj(int index, int value)
		{
			((SuQ)listFields.R(index)).Y(value); 
		}

		
		/// <summary>
		/// Sends UpdateList with empty listProperties and listVersion. BuildFields fills the same
		/// fieldsXml buffer three times, for New, Update and Delete, with fieldsXml.l called
		/// between builds.
		/// </summary>
		public void C(string listName)
		{
			SuY resultPath = new SuY();
			SuY fieldsXml = new SuY();
			S();
			K("UpdateList", resultPath);
			l("listName", listName);
			l("listProperties", "");			
					
			BuildFields("New", fieldsXml);
			m("newFields", fieldsXml.q());
			fieldsXml.l();

			BuildFields("Update", fieldsXml);
			m("updateFields", fieldsXml.q());
			fieldsXml.l();

			BuildFields("Delete", fieldsXml);
			m("deleteFields", fieldsXml.q());

			l("listVersion", "");
			mm(dky.q());
		}

		/// <summary>
		/// Sends UpdateList for a single list property, leaving the field parameters empty. The
		/// name is appended through C and the value through qO; for propertyName "Title" and
		/// propertyValue "Tasks" the listProperties value is &lt;List Title="Tasks" /&gt;.
		/// </summary>
		public void G(string listName, string propertyName, string propertyValue)
		{
			SuY resultPath = new SuY();
			SuY listXml = new SuY();
			S();
			K("UpdateList", resultPath);
			l("listName", listName);
			listXml.C("<List ");
			listXml.C(propertyName);
			listXml.C("=\"");
			listXml.qO(propertyValue);
			listXml.C("\" />");
			m("listProperties", listXml.q());

			l("newFields", "");			
			l("updateFields", "");
			l("deleteFields", "");
			l("listVersion", "");
			mm(dky.q());
		}

		/// <summary>
		/// Writes one Method element for each listFields entry whose x() fits the command. When f
		/// returns 0 against "new" only x() 0 passes, against "update" only 2 passes, and against
		/// "delete" only 1 passes.
		/// </summary>
		private void BuildFields(string command, SuY xml)
		{ 
			xml.h("<Fields>");		
			for(int i = 0; i < listFields.O(); i++)
			{
				SuQ field = (SuQ)listFields.C(i);
				if(f(command, "new")==0 && field.x() != 0)	continue;
			
				if(f(command, "update")==0 && field.x() != 2) continue;

				if(f(command, "delete")==0 && field.x() != 1) continue;

				xml.C("<Method ID=\"");
				// The ID is the entry's position plus one, not a running count: if only entries 0
				// and 2 pass for New, the IDs are 1 and 3.
				xml.w(i + 1);
				xml.C("\" Cmd=\"" + command + "\">");

				// When K() is false, the text from E() is written as it is in place of a built
				// Field element.
				if(!field.K())
				{
					xml.C(field.E());
				}
				else
				{			
					xml.C("<Field ");	
					xml.C("Name=\"");
					xml.C(field.Y());
					xml.C("\" ");

					xml.C(field.f() ? "ReadOnly=\"TRUE\" " : "");

					// An empty type gives Type="Text". A type that f matches to "Lookup" throws
					// SGu 909 after Type has been written, so xml is left part-built.
					if(S(field.G()) > 0)
					{
						xml.C("Type=\"");
						xml.C(field.G());
						xml.C("\" ");

						if(f(field.G(), "Lookup") == 0){
							String msg = "Lookup types must contain \"List\" and \"ShowField\" params.  Please use the RawXML property to specify this type.";
							throw new SGu(909, msg);
						}					
					}
					else
					{
						xml.C("Type=\"Text\" ");
					}

					if(field.T())
					{
						xml.C("PrimaryKey=\"TRUE\" ");
					}
			
					if(S(field.i()) > 0)
					{
						xml.C("DisplayName=\"");
						xml.C(field.i());
						xml.C("\" ");
					}
			
					if(field.m())
					{
						xml.C("FromBaseType=\"TRUE\" ");
					}
			
					// V() true writes Hidden="TRUE"; otherwise S() true writes Hidden="FALSE";
					// with both false no Hidden attribute is written.
					if(field.V())
					{
						xml.C("Hidden=\"TRUE\" ");
					}
					else if(field.S())
					{
						xml.C("Hidden=\"FALSE\" ");
					}
					else
					{
						xml.C("");
					}
			
					// A field with Name "A" and nothing else set ends as <Field Name="A"
					// Type="Text" /> inside its Method.
					xml.C("/>");		
				}

				xml.C("</Method>");
			}
			xml.C("</Fields>");
		}

		/// <summary>
		/// Parses the field's E() text with an AIf reader and looks for a Property whose Name
		/// matches propertyName. When the ArrayOfProperty path is absent, result is cleared through
		/// l; when no Name matches, result is left untouched.
		/// </summary>
		private void FindCustomizationProperty(SuQ field, string propertyName, SuY result)
		{
			AIf reader = new AIf(null, this);
			SuY path = new SuY();
			path.h("/Field/Customization/ArrayOfProperty");
		
			reader.A(true);
			reader.Ax(field.E());
			if(!reader.AD(path.q()))
			{
				result.l();
				return;
			}

			reader.AL(path.q());
			// Takes count from reader.j() after AL on the ArrayOfProperty path; the loop tries
			// indexes 1 up to count minus 1.
			int count = reader.j();
		
			path.C("/Property");
			// basePathLength is the length of the path ending in /Property. Each pass hands it to
			// qh before appending [i] and /Name.
			int basePathLength = path.O();
			int i;
			for(i = 1; i < count; i++)
			{
				path.qh(basePathLength);
				path.C("[");
				path.w(i);
				path.C("]");
				path.C("/Name");

				reader.AL(path.q());

				// Stops the loop when q returns 0 for the XContents of that Name against
				// propertyName.
				if(q(reader.AV("XContents"), propertyName)==0)
				{		
					break;
				}
			}

			// i is below count only when the loop broke on a match; the Value beside that Name is
			// then read and stored in result.
			if(i<count)
			{
				path.qh(basePathLength);
				path.C("[");
				path.w(i);
				path.C("]");
				path.C("/Value");
				reader.AL(path.q());
				result.h(reader.AV("XContents"));
			}
		}

		/// <summary>
		/// Picks a branch by property name through property.n. When property.w() is true the branch
		/// reads and returns text; otherwise it stores the value from property. Read-only names
		/// return "" when written, and unlisted names go to base.BI.
		/// </summary>
		protected internal override string BI(SGO property)
		{
			if(property.n("LibraryName"))
			{
				if(property.w())
				{
					return libraryName.q();
				}
				else
				{
					libraryName.h(property.G());
				}
			}
			else if(property.n("RawEntry"))
			{
				if(property.w())
				{
					return rawEntry.q();
				}
				else
				{
					rawEntry.h(property.G());
				}
			}
			else if(property.n("IncludeHidden"))
			{
				if(property.w())
				{
					return includeHidden.ToString();
				}
				else
				{
					includeHidden = property.h();
				}
			}	
			else if(property.n("ColumnHidden"))
			{
				// An index outside listFields gives "" on read but throws SGu 912 on write.
				int index = property.b();
				if(index < 0 || index >= listFields.O())
				{
					if(property.w())
					{
						return "";
					}	
					throw new SGu(912, "Index out of bounds.");
				}
			
				SuQ field = (SuQ)listFields.C(index);
				if(property.w())
				{
					// Answers field.V() as "True" or "False"; a write stores property.h() through
					// field.O.
					return field.V().ToString();
				}
				else
				{
					field.O(property.h());
					return "";
				}
			}			
			else if(property.n("ListFields.SspId"))
			{
				// SspId and TermSetId answer only on read. They give "" for an index outside
				// listFields or when the field's XML has no such customization property.
				if(property.w())
				{
					int index = property.b();
					if(index < 0 || index >= listFields.O()){
						return "";
					}

					SuQ field = (SuQ)listFields.C(index);
					SuY value = new SuY();

					FindCustomizationProperty(field, "SspId", value);
					return value.q();
				}
			}
			else if(property.n("ListFields.TermSetId"))
			{
				if(property.w())
				{
					int index = property.b();
					if(index < 0 || index >= listFields.O()){
						return "";
					}

					SuQ field = (SuQ)listFields.C(index);
					SuY value = new SuY();

					FindCustomizationProperty(field, "TermSetId", value);
					return value.q();			
				}
			}
			else if(property.n("ListFields.AnchorId"))
			{
				// Looks up AnchorId without checking property.w(), so a write also returns the
				// found value.
				int index = property.b();
				if(index < 0 || index >= listFields.O()){
					return "";
				}

				SuQ field = (SuQ)listFields.C(index);
				SuY value = new SuY();

				FindCustomizationProperty(field, "AnchorId", value);
				return value.q();
			}		
			else if(property.n("ListItemCount"))
			{
				// The regional and count values are read-only; a write falls through to the final
				// return "".
				if(property.w())
				{
					return N.ToString();
				}
			}
			else if(property.n("ListRegionalLanguage"))
			{
				if(property.w())
				{
					return dnt.ToString();
				}
			}
			else if(property.n("ListRegionalLocale"))
			{
				if(property.w())
				{
					return dnu.ToString();
				}
			}
			else if(property.n("ListRegionalCalendarType"))
			{
				if(property.w())
				{
					return s.ToString();
				}
			}
			else if(property.n("ListRegionalTimeZone"))
			{
				if(property.w())
				{
					return e.ToString();
				}
			}
			else if(property.n("ListRegionalSortOrder"))
			{
				if(property.w())
				{
					return dnv.ToString();
				}
			}
			else if(property.n("StoreListsList"))
			{
				if(property.w())
				{
					return storeListsList.ToString();
				}
			
				// A write sets the flag from property.h(); a read has already returned.
				storeListsList = property.h();						
			}			
			else if(property.n("ListsCount"))
			{
				if(property.w())
				{
					// Takes the count from listsId only; every other lists* collection is
					// bounds-checked against its own length.
					return listsId.l().ToString();
				}
			}		
			else if(property.n("ListsId"))
			{
				if(property.w())
				{
					// Each Lists* and Library* entry returns "" for an index outside its own
					// collection. ListType, ListBaseType and ItemCount are numbers read through j
					// and turned into text.
					int index = property.b();			
					if(index < 0 || index >= listsId.l()){
						return "";
					}		
					return listsId.E(index);
				}
			}
			else if(property.n("ListsListType"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= listsListType.l()){
						return "";
					}		
					return listsListType.j(index).ToString();
				}
			}
			else if(property.n("ListsListBaseType"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= listsListBaseType.l()){
						return "";
					}		
					return listsListBaseType.j(index).ToString();
				}
			}
			else if(property.n("ListsTitle"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= listsTitle.l()){
						return "";
					}		
					return listsTitle.E(index);
				}
			}
			else if(property.n("ListsDescription"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= listsDescription.l()){
						return "";
					}		
					return listsDescription.E(index);
				}
			}
			else if(property.n("ListsCreated"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= listsCreated.l()){
						return "";
					}		
					return listsCreated.E(index);
				}
			}
			else if(property.n("ListsModified"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= listsModified.l()){
						return "";
					}		
					return listsModified.E(index);
				}
			}
			else if(property.n("ListsItemCount"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= listsItemCount.l()){
						return "";
					}		
					return listsItemCount.j(index).ToString();
				}
			}
			else if(property.n("ListsViewURL"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= listsViewUrl.l()){
						return "";
					}		
					return listsViewUrl.E(index);
				}
			}			
			else if(property.n("StoreLibraryList"))
			{
				if(property.w())
				{
					return storeLibraryList.ToString();
				}
			
				storeLibraryList = property.h();						
			}			
			else if(property.n("LibraryCount"))
			{
				if(property.w())
				{
					// Takes the count from libraryTitle only.
					return libraryTitle.l().ToString();
				}
			}	
			else if(property.n("LibraryTitle"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= libraryTitle.l()){
						return "";
					}		
					return libraryTitle.E(index);
				}
			}
			else if(property.n("LibraryDescription"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= libraryDescription.l()){
						return "";
					}		
					return libraryDescription.E(index);
				}
			}
			else if(property.n("LibraryCreated"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= libraryCreated.l()){
						return "";
					}		
					return libraryCreated.E(index);
				}
			}
			else if(property.n("LibraryModified"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= libraryModified.l()){
						return "";
					}		
					return libraryModified.E(index);
				}
			}
			else if(property.n("LibraryItemCount"))
			{
				if(property.w())
				{
					int index = property.b();			
					if(index < 0 || index >= libraryItemCount.l()){
						return "";
					}		
					return libraryItemCount.j(index).ToString();
				}
			}
		
			else
			{
				return base.BI(property);
			}

			// Reached after writes to names handled above, such as LibraryName or ListItemCount,
			// so they return "".
			return "";
		}
	}
}
