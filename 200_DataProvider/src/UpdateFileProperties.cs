/*
 * UpdateFileProperties changes custom property fields on a Dropbox file through
 * file_properties/properties/update. Accept requires AddorUpdateFields and template_id, then
 * builds one property group. Its add_or_update_fields come from a #TEMP session table with name
 * and value columns or from the input text as is, plus an optional single remove_fields entry.
 * BuildRequest posts the body and reports success on status 200.
 */
using System;
using System.Linq;
using System.Text;

namespace DataProvider
{
    class UpdateFileProperties : IIdentified, IPageLoader
    {       
		private ConnectionContext _connection;

        private JsonBody json;

        string addOrUpdateFields;
		string path;
		string removeFields;
		string templateId;

        public void Accept(RequestContext ctx)
        {
            addOrUpdateFields = ctx.La("AddorUpdateFields");
            path = ctx.La("path");
            removeFields = ctx.La("remove_fields");
            templateId = ctx.La("template_id");

            _connection = (ConnectionContext)ctx.Lk("connection");
            json = new JsonBody();
            json.U("/json/path", "\"" + this.path + "\"");

            // Each missing input throws an ErrorFactory4 error with code UpdateResource and names
            // the input in the message.
            if (StringUtil.vO(this.addOrUpdateFields))
            {
                throw ErrorFactory4.CreateError("UpdateResource", "The input {0} is required for the {1}", "AddorUpdateFields", "UpdateResource stored procedure");
            }

            if (StringUtil.vO(templateId))
            {
                throw ErrorFactory4.CreateError("UpdateResource", "The input {0} is required for the {1}", "template_id", "UpdateResource stored procedure");
            }

            // A name ending in #TEMP is read as a session temp table, and a failed lookup becomes
            // a ParseException.
            if (addOrUpdateFields.EndsWith("#TEMP"))
            {
                DataReaderBase temp;
                try
                {
                    temp = _connection.GetSessionInfo().F(QualifiedName.Begin(addOrUpdateFields).GetAlias());
                }
                catch (Exception exc)
                {
                    throw new ParseException(exc);
                }

                if (temp.GetFieldCount() > 0)
                {
                    int nameIndex = temp.GetOrdinal("name");
                    int valueIndex = temp.GetOrdinal("value");

                    // Each row j adds add_or_update_fields[j]. Rows (color, red) and (size, L)
                    // give name color with value red at index 0 and name size with value L at
                    // index 1, all escaped and quoted.
                    for (int j = 0; temp.Read(); ++j)
                    {
                        string propval = temp.GetString(nameIndex);
                        string valueval = temp.GetString(valueIndex);
                        json.U("/json/update_property_groups[0]/add_or_update_fields[" + j + "]/name", "\"" + EscapeJsonString(propval) + "\"");
                        json.U("/json/update_property_groups[0]/add_or_update_fields[" + j + "]/value", "\"" + EscapeJsonString(valueval) + "\"");
                    }
                }
            }
            else
            {
                // Any other value is inserted as is, so it must already be a JSON array of name
                // and value objects.
                json.U("/json/update_property_groups[0]/add_or_update_fields", addOrUpdateFields);
            }

            if (!StringUtil.vO(removeFields))
            {
                // Only one remove field is sent, since the whole remove_fields input becomes entry
                // 0.
                json.U("/json/update_property_groups[0]/remove_fields[0]", "\"" + removeFields + "\"");
            }

            // All fields go under update_property_groups[0], so each call updates a single
            // template.
            json.U("/json/update_property_groups[0]/template_id", "\"" + templateId + "\"");
            BuildRequest(json.ToString(), ctx);
        }

        private void BuildRequest(string jsEx, RequestContext ctx)
        {
            DropboxRequest restEx = new DropboxRequest(ctx);
            restEx.InitializeRequest(jsEx, "https://api.dropboxapi.com/2/file_properties/properties/update");
            restEx.Writer.AttachTarget(this);
            try 
            {
                restEx.ExecuteRequest("post");
            }
            catch (DetailedException exData) 
            {
                // A DetailedException is swallowed only when the status is 200 and its text
                // contains (Unknown Source) or the null reference message; every other case is
                // rethrown.
                if (!(StringUtil.xB(exData).Contains("(Unknown Source)") 
                    || StringUtil.xB(exData).Contains("Object reference not set to an instance of an object.")) 
                    || restEx.Sender.GetStatusCode() != 200) 
                {
                    throw;
                }
            }
            // success is written on status 200, including the swallowed case above.
            if (restEx.Sender.GetStatusCode() == 200)
            {
                ctx.hS("success", "true");
                ctx.Oh();
            }
        }

        public void Initialize(RequestContext ctx)
        {}

        public void ConfigureSink(RecordList2<AttributeCollection2> ctx)
        {}

        public string GetIdentifier()
        {
           string target = null;
           return target;
        }

        /// <summary>
        /// Backslashes are escaped before quotes, so the added backslashes are not doubled. Null
        /// returns null.
        /// </summary>
        private static string EscapeJsonString(string s)
        {
            if (s == null) return s;
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
