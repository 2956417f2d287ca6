/*
 * Writes the same results as OData JSON, reusing AtomFeedWriter's initialization, key predicates
 * and column mapping. The envelope depends on ProtocolVersion: V1 wraps rows in a d array, V2 in
 * d.results with __next and __count, and V3 and later in a value array with context, count and
 * next-link properties. An optional JSONP callback wraps the whole output. After HandleError,
 * ErrorOccurred stops WriteFooter from writing or flushing anything.
 */
using App.Records;
using System;

namespace App.Records
{
	internal class JsonFeedWriter: AtomFeedWriter
	{
		public override void Initialize(IRequestSettings a)
		{
		    base.Initialize(a);
		    // TypeName and EntityUri feed the __metadata block written for each entry below V3.
		    TypeName = SchemaNamespace + "." + EntityName;
		    EntityUri = BaseUri + this.ResourceName;
		}

		protected internal override bool IsJsonFormat()
		{
			bool x =  true;
			return x;
		}

		public static string MetadataPropertyName = "__metadata";
		public static string UriPropertyName = "uri";
		public static string TypePropertyName = "type";

		protected internal override void HandleError(IRequestSettings a, DataAccessException i)
		{
			base.HandleError(a, i);
			ErrorOccurred = true;
		}
		
		protected internal override void WriteFeedHeader(IRequestSettings a, DataItem i)
		{
			string j = CallbackName();
			bool bIII = TextUtil.IsEmpty(j);
			if(!bIII)
			{
				this.Output.Append(j).Append("(");
			}
			
			// From V3 a context URL opens the object and a count property may follow: below V4
			// when odata:inlinecount is allpages, and from V4 when odata:count is true. The count
			// value is odata:return_count, or 0 when that is absent.
			bIII = !(ProtocolVersion >= ResultWriter.VersionV3);
			if(!bIII)
			{
				bIII = !(ProtocolVersion >= ResultWriter.VersionV4);
				if(!bIII)
				{
					this.Output.Append("{\"@odata.context\":\"");
				}
				else
				{
					this.Output.Append("{\"odata.metadata\":\"");
				}
				this.Output.Append(BaseUri).Append("$metadata#").Append(this.ResourceName).Append("\",");
				string v = "";
				string z = QueryOptions.GetValue("odata:return_count", true);
				bIII = !(ProtocolVersion < ResultWriter.VersionV4);
				if(!bIII)
				{
					string aa = QueryOptions.GetValue("odata:inlinecount", true);
					bIII = !DataHelper.EqualsIgnoreCase(aa, "allpages");
					if(!bIII)
					{
						v = "\"odata.count\":" + (z == null ? "0" : z) + ",";
					}
				}
				else
				if(DataHelper.ToBool(QueryOptions.GetValue("odata:count", true), false))
				{
					v = "\"@odata.count\":" + (z == null ? "0" : z) + ",";
				}

				bIII = DataHelper.IsNullOrEmpty(v);
				if(!bIII)
				{
					this.Output.Append(v);
				}
				this.Output.Append("\"value\":[");
			}
			else
			{
				// V1 output opens {"d" : [, and V2 also opens a results property inside d.
				bIII = ProtocolVersion != ResultWriter.VersionV1;
				if(!bIII)
				{
					this.Output.Append("{\r\n");
					this.Output.Append("\"d\" : ");
				}
				else
				{
					this.Output.Append("{\r\n");
					this.Output.Append("\"d\" : {\r\n");
					this.Output.Append("\"results\": ");
				}
				this.Output.Append("[");
			}
		}
	
		protected internal override void WriteEntry(IRequestSettings a, DataItem i)
		{
			EntryOrdinal++;
			
			BuildKeyPredicate(i);
			bool bIII;
			bIII = !IsStreaming;
			if(!bIII)
			{
				string j = CallbackName();
				bool v = TextUtil.IsEmpty(j);
				if(!v)
				{
					this.Output.Append(j).Append("(");
				}
			}
            
			// EntryIndex puts a comma separator before every entry after the first.
			bIII = EntryIndex <= 0;
			if(!bIII)
			{
				this.Output.Append(", ");
			}
			this.Output.Append("{");
			
			// A single entry sits outside any array, so it carries its own context URL from V3 on,
			// or a d wrapper below V3.
			bIII = !IsStreaming;
			if(!bIII)
			{
				bIII = !(ProtocolVersion >= ResultWriter.VersionV3);
				if(!bIII)
				{
					bIII = !(ProtocolVersion >= ResultWriter.VersionV4);
					if(!bIII)
					{
						this.Output.Append("\"@odata.context\":\"").Append(BaseUri).Append("$metadata#").Append(this.ResourceName).Append("/$entity\"");
					}
					else
					{
						this.Output.Append("\"odata.metadata\":\"").Append(BaseUri).Append("$metadata#").Append(this.ResourceName).Append("/@Element\"");
					}
					WriteComma();
				}
				else
				{
					this.Output.Append("\"d\" : {\r\n");
				}
			}
			
			bIII = !(ProtocolVersion < ResultWriter.VersionV3);
			if(!bIII)
			{
				WriteMetadata(EntityUri, TypeName);
			}
			
			// loop through the columns in the output table
			bool bI = false;
			
			bool x = !UseSchemaOrder;
			ObjectEnumerator cl;
			if(!x)
			{
				cl = i.Keys(null, false).Cursor();
			}
			else
			{
				cl = ColumnMap.KeyCursor();
			}
			while(cl.HasNext())
			{
				string aa = (string) cl.Next();
                
				string z = MapColumnName(aa).ToLower();
				bIII = SelectedFields.Count() <= 0 || SelectedFields.ContainsKey("*") || SelectedFields.ContainsKey(z);
				if(!bIII)
				{
					continue;
				}
				
				string ab = i.Get(aa);
				bIII = ab != null;
				if(!bIII)
				{
					ab = i.Get(z);
				}
				
				// Below V3 every property needs a leading comma, because the __metadata block
				// comes first; from V3 only properties after the first get one.
				bIII = !(ProtocolVersion < ResultWriter.VersionV3) && !bI;
				if(!bIII)
				{
					WriteComma();
				}
				
				string ac = GetColumnType(aa);
				bIII = UseSchemaOrder;
				if(!bIII)
				{
					aa = MapColumnName(aa);
				}
				
				this.WriteJsonProperty(aa, ac, ab);
				bI = true;
			}
			// Closes the d wrapper opened for a single entry below V3.
			bIII = !IsStreaming || !(ProtocolVersion <= ResultWriter.VersionV2);
			if(!bIII)
			{
				this.Output.Append("}");
			}
			
			this.Output.Append("}");
			EntryCount++;
			bIII = EntryCount <= 150;
			if(!bIII)
			{
				FlushBuffer(a);
				EntryCount = 0;
			}
			EntryIndex++;
		}

		protected internal override void WriteFooter(IRequestSettings a)
		{
			bool bIII = ErrorOccurred;
			if(!bIII)
			{
				bool i = IsStreaming;
				if(!i)
				{
					bool xi = !(ProtocolVersion >= ResultWriter.VersionV3);
					if(!xi)
					{
						string j = this.BuildNextPageLink(a);
						bool v = !TextUtil.IsEmpty(j);
						if(!v)
						{
							this.Output.Append("]}");
						}
						else
						{
							this.Output.Append("],\r\n");
							bool z = !(ProtocolVersion >= ResultWriter.VersionV4);
							if(!z)
							{
								this.Output.Append("\"@odata.nextLink\":\"");
							}
							else
							{
								this.Output.Append("\"odata.nextLink\":\"");
							}
							this.Output.Append(j).Append("\"\r\n}");
						}
					}
					else
					{
						this.Output.Append("\r\n]");
						xi = ProtocolVersion != ResultWriter.VersionV1;
						if(!xi)
						{
							this.Output.Append("}");
						}
						else
						{
							string j = a.GetInput().Get("odata:nexturl");
							bool v = !TextUtil.IsEmpty(j);
							if(!v)
							{
								j = this.BuildNextPageLink(a);
							}
							v = TextUtil.IsEmpty(j);
							if(!v)
							{
								this.Output.Append(",\r\n\"__next\": \"").Append(j).Append("\"");
							}
							string z = QueryOptions.GetValue("odata:count", true);
							v = !TextUtil.IsEmpty(z);
							if(!v)
							{
								z = QueryOptions.GetValue("odata:return_count", true);
							}
							v = TextUtil.IsEmpty(z);
							if(!v)
							{
								this.Output.Append(",\r\n\"__count\": \"").Append(z).Append("\"");
							}
							this.Output.Append("\r\n}\r\n");
							this.Output.Append("}");
						}
					}
				}
				string k = CallbackName();
				bool w = TextUtil.IsEmpty(k);
				if(!w)
				{
					this.Output.Append(");");
				}
				FlushBuffer(a);
			}
		}

		/// <summary>
		/// Accepts the callback only as dot-separated identifiers: each part must be non-empty,
		/// must not start with a digit, and may hold only letters, digits, _ or $. For example,
		/// app.cb1 passes, while 1cb, a..b and a-b give null. An empty value is returned as is.
		/// </summary>
		private string CallbackName()
		{
			string j = QueryOptions.GetValue("odata:callback", true);
			if(TextUtil.IsEmpty(j))
			{
				return j;
			}
			foreach(string s in j.Split('.'))
			{
				if(s.Length == 0 || char.IsDigit(s[0]))
				{
					return null;
				}
				foreach(char c in s)
				{
					if(!char.IsLetterOrDigit(c) && c != '_' && c != '$')
					{
						return null;
					}
				}
			}
			return j;
		}

		/// <summary>
		/// Writes the __metadata object, with uri set to EntityUri plus the current key predicate
		/// and with the type, separated by a comma when both are present.
		/// </summary>
		private void WriteMetadata(string a, string i)
		{
			this.Output.Append("\r\n\"")
				.Append(MetadataPropertyName)
				.Append("\": {\r\n");

			bool j = a == null;
			if(!j)
			{
				this.Output.Append("\"")
					.Append(UriPropertyName)
					.Append("\": \"")
					.Append(a)
					.Append(this.KeyText.ToString())
					.Append("\"");
			}

			bool v = i == null;
			if(!v)
			{
				bool z = a == null;
				if(!z)
				{
					WriteComma();
				}
				this.Output.Append("\"")
					.Append(TypePropertyName)
					.Append("\": \"")
					.Append(i)
					.Append("\"\r\n");
			}
			this.Output.Append("}");
		}

		private int EntryIndex = 0;
		private string TypeName = null;
		private string EntityUri = null;
		private bool ErrorOccurred = false;
	}
}
