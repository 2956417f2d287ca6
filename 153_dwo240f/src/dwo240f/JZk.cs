/*
 * Updates property fields on a Dropbox file by posting a body through JZO. The body holds the
 * path, one property group's add_or_update_fields, an optional remove field and template_id.
 * Fields come either from a #TEMP table, one name/value pair per row, or from the
 * AddorUpdateFields text inserted as it is. Success is output only when req.K.BB() is 200.
 */
using System;
using MelmeTro;
using MelmeTro.StoredProcedures;
using MelmeTro.DataProvider;

namespace dwo240f
{
    internal class JZk : RSBOperation, WW
{
		public System.String Info()
		{
			System.String info = null;

			return info;
		}
		
		private string addOrUpdateFields;
		private string path;
		private string removeFields;
		private string templateId;
		private fk connection;
		
		private OD requestJson;
		
		public void Exec(RSBContext context) {
			this.addOrUpdateFields = context.GetInput("AddorUpdateFields");
			this.path = context.GetInput("path");
			this.removeFields = context.GetInput("remove_fields");
			this.templateId = context.GetInput("template_id");
			this.connection = (fk)context.GetObject ("connection");
			this.requestJson = new OD();
			
			this.requestJson.c("/json/path", "\"" + this.path + "\"");
			
			// Both AddorUpdateFields and template_id are checked before any request is sent.
			if(LA.Gh(this.addOrUpdateFields)) throw JZV.U("UpdateResource", "The input {0} is required for the {1}", "AddorUpdateFields", "UpdateResource stored procedure");
			if(LA.Gh(this.templateId)) throw JZV.U("UpdateResource", "The input {0} is required for the {1}", "template_id", "UpdateResource stored procedure");
			
			If fieldsTable;
			int nameColumn;
			int valueColumn;
			int i;
			System.String fieldName;
			System.String fieldValue;
			
			if(this.addOrUpdateFields.EndsWith("#TEMP")) {
				try
				{
					fieldsTable = connection.Og().R(DsJ.i(this.addOrUpdateFields).v());
				} catch (System.Exception e)
				{						
						throw new EM(e);
				}

				if (fieldsTable.AW() > 0)
				{
					nameColumn = fieldsTable.OZ("name");
					valueColumn = fieldsTable.OZ("value");
					i = 0; 
					// i starts at 0 and rises per row, so the second row fills
					// add_or_update_fields[1]. Each name and value is escaped and wrapped in
					// quotes.
					while (fieldsTable.AD())
					{                            
						fieldName = fieldsTable.Ag(nameColumn);
						fieldValue = fieldsTable.Ag(valueColumn);
						System.String labelPrefix = "/json/update_property_groups[0]/add_or_update_fields["+i+"]";
						this.requestJson.c(labelPrefix + "/name",  "\"" + EscapeJsonString(fieldName) + "\"");
						this.requestJson.c(labelPrefix + "/value", "\"" + EscapeJsonString(fieldValue) + "\"");
                        i++;
					}
				}
			} else {
				this.requestJson.c("/json/update_property_groups[0]/add_or_update_fields", this.addOrUpdateFields);
			}
			
			if (!LA.Gh(this.removeFields))
			{
				// The remove_fields input becomes the single element remove_fields[0], wrapped in
				// quotes.
				this.requestJson.c("/json/update_property_groups[0]/remove_fields[0]", "\""+removeFields+"\"");
			}
			
			this.requestJson.c("/json/update_property_groups[0]/template_id", "\""+templateId+"\"");
			
			SendUpdateRequest(requestJson.ToString(), context);
		}
		
		/// <summary>
		/// Backslashes are doubled before quotes are escaped, so a"b\c becomes a\"b\\c. A null
		/// input stays null.
		/// </summary>
		private static System.String EscapeJsonString(System.String s) {
			if (s == null) return s;
			return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}
		
		private void SendUpdateRequest(System.String json, RSBContext context) {
			JZO req = new JZO(context);
			
			req.d(json, "https://api.dropboxapi.com/2/file_properties/properties/update");
			req.I.TD(this);
			
			try
			{
				req.y("post");
			} catch (RSBException e)
			{
				// An RSBException whose LA.hx text contains "(Unknown Source)" or the
				// null-reference message is ignored when req.K.BB() is 200, so success is still
				// output. Any other exception is rethrown unchanged.
				if ((LA.hx(e).Contains("(Unknown Source)") || LA.hx(e).Contains("Object reference not set to an instance of an object.")) && req.K.BB() == 200) {
					
				} else
				{
					throw;
				}
			}
			
			// Nothing is pushed when K.BB() is not 200.
			if(req.K.BB() == 200) {
				context.SetOutput("success", "true");
				context.PushItem();
			}
		}

        public void gY(RSBContext context)
		{
		}

        public void gX(gEA<RSBItem> outputTable)
        {
        }
}

}
