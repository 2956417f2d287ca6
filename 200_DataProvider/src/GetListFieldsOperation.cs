/*
 * Describes the fields of a SharePoint list, one output row per field. Accept has a ListManager
 * fetch the list with this object as its parent, and the manager calls ReadField for each field.
 * ReadField takes regional settings from the first record and builds a ListField. After the
 * request, SortFields reorders the collected fields and each one is written with its type,
 * taxonomy ids, size and flags. The request is completed at the end.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;
using System.Security.Policy;

namespace DataProvider 
{
		internal class GetListFieldsOperation : global::DataProvider.IIdentified, global::DataProvider.IOutputSink
		{
			private global::DataProvider.RequestContext context;
			/// <summary>
			/// Filled by ReadField during GetList and replaced by the reordered list afterwards.
			/// </summary>
			private global::DataProvider.RecordList2<global::DataProvider.ListField> fields = new global::DataProvider.RecordList2<global::DataProvider.ListField>();
			/// <summary>
			/// Makes sure regional settings are taken only from the first record ReadField sees.
			/// </summary>
			private bool regionalSettingsRead = false;

			private global::DataProvider.ListManager listManager;

	        public void Accept(global::DataProvider.RequestContext context)
	        {
			    this.context = context;
	
				this.listManager = new global::DataProvider.ListManager((global::System.Object) this);
	            global::DataProvider.RequestDispatcher.Initialize(context, this.listManager);
	            
	            if (global::DataProvider.StringUtil.IsGaePlatform())
	            {
	            	global::DataProvider.StringUtil.ConfigurePlatform(context, null);
	            	this.listManager.HandleRequest("UsePlatformHTTPClient=true");
	            }
	            
				global::DataProvider.RequestDispatcher.RequireInput("list", context);
	            
		        try
		        {
		            this.listManager.SetParentClient(this);
		            this.listManager.GetList(context.GetInput("list"));
		        }

		        catch (global::DataProvider.CodedException error)
		        {
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::DataProvider.SharePointClient) this.listManager, (global::System.Exception) error);
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::System.Exception) error);
		            
		            // A coded error is reported, and Success is set to false only when the parsed
		            // query is fatal. The fields gathered so far are still written below.
		            if (((global::DataProvider.ParsedStatement)context.GetObject("query")).IsFatal())
		                context.SetOutputValue("Success", "false");
		            
		        }

		        catch (global::DataProvider.DetailedException error)
		        {
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::DataProvider.SharePointClient) this.listManager, (global::System.Exception) error);
		            throw;
		        }
	
	            // Reordering runs after the request, including after a handled CodedException.
	            this.fields = this.SortFields(this.fields);

		        for (global::System.Int32 x = 0; x < this.fields.Length(); x++)
		        {
	                global::DataProvider.ListField field = this.fields.GetAt(x);
		
	                context.SetOutputValue("name", field.Name);
	
		            // A calculated field with a result type is shown as, for example,
		            // "Calculated(Number)"; every other type is written as it is.
		            if (!field.Type.Equals("Calculated") || field.TypeDetail.Equals(""))
	                {
		                context.SetOutputValue("type", field.Type);
	                }
		            else
	                {
		                context.SetOutputValue("type", field.Type + "(" + field.TypeDetail + ")");
		            }

		            // Taxonomy ids are set only for rows of TaxonomyFieldType.
		            if (field.Type.Equals("TaxonomyFieldType"))
	                {
		                context.SetOutputValue("termstoreid", field.TermStoreId);
		                context.SetOutputValue("termsetid", field.TermSetId);
		                context.SetOutputValue("anchorid", field.AnchorId);
	                }

		            // Numbers and booleans are written in their string forms, so flags appear as
		            // "True" or "False".
		            context.SetOutputValue("columnsize", "" + field.MaxLength);
		            context.SetOutputValue("displayname", field.DisplayName);
		            context.SetOutputValue("isrequired", "" + field.IsRequired);
		            context.SetOutputValue("hidden", "" + field.Hidden);
		            context.SetOutputValue("iskey", "" + field.IsPrimaryKey);
		            context.SetOutputValue("readonly", "" + field.IsReadOnly);
		            context.SetOutputValue("frombasetype", "" + field.FromBaseType);
		            context.SetOutputValue("filterable", "" + field.IsFilterable);
		            // Each row is keyed by the field name.
		            context.PushNamedRow(field.Name, "");
				}

	            // Completion runs after the rows are written, and only when no DetailedException
	            // escaped.
	            global::DataProvider.RequestDispatcher.Complete(context, this.listManager);
			}

	        public string GetIdentifier()
	        {
	            global::System.String identifier = "";
	            return identifier;
	        }

	        /// <summary>
	        /// Builds a new list from two groups. Entries that fail the test below are sorted with
	        /// ListField.CompareTo. The others get IsPrimaryKey set to true and are each inserted
	        /// at index 0, so they end up in front of the sorted part in reverse order: a front
	        /// group A, B gives B, A, then the sorted fields.
	        /// </summary>
	        private global::DataProvider.RecordList2<global::DataProvider.ListField> SortFields(global::DataProvider.RecordList2<global::DataProvider.ListField> source)
	        {
	            global::DataProvider.RecordList2<global::DataProvider.ListField> keys = new global::DataProvider.RecordList2<global::DataProvider.ListField>();
	            global::DataProvider.RecordList2<global::DataProvider.ListField> sorted = new global::DataProvider.RecordList2<global::DataProvider.ListField>();

	            using (global::DataProvider.ItemEnumerator<global::DataProvider.ListField> items = source.CreateEnumerator())
	            {
	                while (items.MoveNext())
	                {
	                    global::DataProvider.ListField field = items.Current;
	                    if (!field.IsPrimaryKey && !global::DataProvider.StringUtil.EqualsIgnoreCase(field.Name, "id"))
	                    {
	                        field.IsPrimaryKey = true;
	                        keys.Add(field);
	                    }
		                else
	                    {
	                        sorted.Add(field);
	                    }
	                }
	            }

		        // Sorting uses ListField.CompareTo, which compares Name with String.Compare.
		        var items2 = sorted.GetItems();
		        items2.Sort();
		        sorted.SetItems(items2);
	
	            using (global::DataProvider.ItemEnumerator<global::DataProvider.ListField> items = keys.CreateEnumerator())
	            {
	                while (items.MoveNext())
	                    sorted.Insert(0, items.Current);
	            }

	            return sorted;
	        }
			
	        /// <summary>
	        /// Called for each field record during GetList. It reads the current output record and
	        /// appends a new ListField to fields.
	        /// </summary>
	        public void ReadField(global::DataProvider.RequestContext context)
	        {
	            global::DataProvider.AttributeCollection2 record = context.GetOutputRecord();

		        if (!this.regionalSettingsRead)
	            {
	                this.regionalSettingsRead = true;
	                // Missing or non-numeric regional settings become 0 through the ToInt default.
	                this.listManager.RegionalLanguage = global::DataProvider.StringUtil.ToInt(record.Get("language"), 0);
	                this.listManager.RegionalLocale = global::DataProvider.StringUtil.ToInt(record.Get("locale"), 0);
	                this.listManager.RegionalCalendarType = global::DataProvider.StringUtil.ToInt(record.Get("calendertype"), 0);
	                this.listManager.RegionalTimeZone = global::DataProvider.StringUtil.ToInt(record.Get("timezone"), 0);
	                this.listManager.RegionalSortOrder = global::DataProvider.StringUtil.ToInt(record.Get("sortorder"), 0);
	            }

		        // The mapped result type is used only for calculated fields.
		        global::System.String resultType = global::DataProvider.RequestDispatcher.MapResultType(record.Get("ResultType"));

	            global::DataProvider.ListField field = new global::DataProvider.ListField();

	            field.Type = record.Get("Type");
	            if (global::DataProvider.StringUtil.EqualsIgnoreCase("calculated", record.Get("type")) && !global::DataProvider.StringUtil.IsNullOrEmpty(resultType))
	            	field.TypeDetail = resultType;
		        else if (global::DataProvider.StringUtil.EqualsIgnoreCase("TaxonomyFieldType", record.Get("type")))
		        {
		            // Taxonomy ids come from a property array. For each property whose name is
		            // SSpId, TermSetId or AnchorId, the matching ".value" key is read, so
		            // "...property1.name" equal to TermSetId takes TermSetId from
		            // "...property1.value".
		            global::System.String[] names = record.FindNames("customization.arrayofproperty.property*.name");
		            foreach (global::System.String name in names)
		            {
		                // Each assignment keeps the previous value when the name does not match,
		                // so the last matching property wins.
		                field.TermStoreId = global::DataProvider.StringUtil.EqualsIgnoreCase(record.Get(name), "SSpId") ? record.Get(global::DataProvider.StringUtil.Replace(name, ".name", ".value")) : field.TermStoreId;
		                field.TermSetId = global::DataProvider.StringUtil.EqualsIgnoreCase(record.Get(name), "TermSetId") ? record.Get(global::DataProvider.StringUtil.Replace(name, ".name", ".value")) : field.TermSetId;
		                field.AnchorId = global::DataProvider.StringUtil.EqualsIgnoreCase(record.Get(name), "AnchorId") ? record.Get(global::DataProvider.StringUtil.Replace(name, ".name", ".value")) : field.AnchorId;
		            }
		        }

				field.Name = record.Get("name");
	            field.DisplayName = record.Get("displayname");
	            field.ColumnName = record.Get("colname");
	            field.IsRequired = global::DataProvider.StringUtil.ToBool(record.Get("required"), false);
	            field.Hidden = global::DataProvider.StringUtil.ToBool(record.Get("hidden"), false);
	            field.IsPrimaryKey = global::DataProvider.StringUtil.ToBool(record.Get("primarykey"), false);
	            field.IsReadOnly = global::DataProvider.StringUtil.ToBool(record.Get("readonly"), false);
	            field.FromBaseType = global::DataProvider.StringUtil.ToBool(record.Get("frombasetype"), false);
	            // A missing maxlength becomes 0, not the ListField default of -1.
	            field.MaxLength = global::DataProvider.StringUtil.ToInt(record.Get("maxlength"), 0);
				field.IsFilterable = global::DataProvider.StringUtil.ToBool(record.Get("frombasetype"), true);
	
	            this.fields.Add(field);
	        }
	    }
}
