/*
 * Fetches one Dynamics GP record by key and turns the reply into a single row of columns. Run
 * checks the request properties. Initialize and GetByKey from the base class then send the body
 * that PrepareRequest builds from one of three templates, and ResponseXml is handed to a
 * ResponseBuilder. The parser callbacks build a ResultNode tree, using RootNode as the current
 * parent. ProcessResponse flattens that tree into underscore-joined column names and adds raw XML
 * blocks for lines, distributions or quantities.
 */
using System;

namespace Aggregates
{
	class GetByKeyOperation : GpOperationBase, IRequestHandler
	{
		private string keyId;
		private string subKey;
		private string subId;
		private string context;
		private bool isItemKey;

		public String GetResultXml()
		{
			return null;
		}

		public void Run(RequestContext2 request)
		{
			this.keyId = request.GetProperty("id");
			this.subKey = request.GetProperty("subkey");
			this.subId = request.GetProperty("subid");
			this.ResponseOnly = StringUtil.ToBool(request.GetProperty("ResponseOnly"), false);
			this.isItemKey = StringUtil.ToBool(request.GetProperty("isItemkey"), false);
			this.context = request.GetProperty("context");
			// A missing context or id fails with RequestException before Initialize or any service
			// call.
			if (StringUtil.IsNullOrEmpty(this.context))
			{
				throw new RequestException("Context is null or empty.");
			}
			if (StringUtil.IsNullOrEmpty(keyId))
			{
				throw new RequestException("Id is null or empty");
			}
			Initialize(request);
			GetByKey();
			ResponseBuilder builder = new ResponseBuilder(request);
			builder.SetIncludeAll(true);
			if (!StringUtil.IsNullOrEmpty(request.GetProperty("subrepeatpath")))
			{
				builder.SetSubRepeatPath(request.GetProperty("subrepeatpath"));
			}
			builder.Build(ResponseXml, request.GetProperty("repeatpath"));
		}

		protected internal override void PrepareRequest()
		{
			// Stays empty unless both subkey and subid are set; subkey VendorKey with subid V100
			// gives <a:VendorKey><a:Id>V100</a:Id></a:VendorKey>.
			String subKeyXml = "";
			if (!StringUtil.IsNullOrEmpty(this.subKey) && !StringUtil.IsNullOrEmpty(this.subId))
			{
				subKeyXml = String.Format(GpOperationBase.OrganizationKeyTemplate, this.subKey, this.subId);
			}
			// isItemkey wins over a VendorKey subkey; the plain template ignores subKeyXml and
			// inserts the id verbatim with no key element around it.
			if (this.isItemKey)
			{
				this.RequestBody = StringUtil.FormatTemplate(ItemKeyRequestTemplate, base.GpObject, this.keyId, this.context, subKeyXml);
			}
			else
			{
				if (subKey != null && StringSlicer.Contains(subKey, "VendorKey"))
				{
					this.RequestBody = String.Format(VendorKeyRequestTemplate, base.GpObject, keyId, this.context, subKeyXml);
				}
				else
				{
					this.RequestBody = string.Format(KeyRequestTemplate, base.GpObject, keyId, this.context);
				}
			}
		}

		protected internal override void ProcessResponse()
		{
			// After parsing, RootNode is the outermost element, so its first child holds the
			// record's fields.
			ResultNode first = RootNode.GetChild(0);
			int count = first.GetChildren().Size();
			for (int index = 0; index < count; index++ )
			{
				FlattenNode("", first.GetChild(index), first.GetChildCount(index));
			}
			if (this.HasLineAggregate)
			{
				// 9, 17 and 14 are the lengths of the opening tags, so each column holds the raw
				// inner XML of its block, not flattened fields.
				int start = this.ResponseXml.IndexOf("<a:Lines>") + 9;
				int end = this.ResponseXml.IndexOf("</a:Lines>");
				if (start != -1 && end != -1 && end > start)
				{
					base.Request.AddColumn(base.GpObject + "LineAggregate", StringSlicer.Substring(this.ResponseXml, start, end));
				}
			}
			if (this.HasDistributions)
			{
				int start = this.ResponseXml.IndexOf("<a:Distributions>") + 17;
				int end = this.ResponseXml.IndexOf("</a:Distributions>");
				if (start != -1 && end != -1 && end > start)
				{
					base.Request.AddColumn(base.GpObject + "Distributions", StringSlicer.Substring(this.ResponseXml, start, end));
				}

			}
			if (this.HasQuantities)
			{
				int start = this.ResponseXml.IndexOf("<a:Quantities>") + 14;
				int end = this.ResponseXml.IndexOf("</a:Quantities>");
				if (start != -1 && end != -1 && end > start)
				{
					base.Request.AddColumn(base.GpObject + "Quantities", StringSlicer.Substring(this.ResponseXml, start, end));
				}
			}
			// One row is emitted for the whole record, after every column has been added.
			base.Request.EmitRow();
		}

		/// <summary>
		/// Ancestor names are joined with underscores and a repeated sibling gets its occurrence
		/// number: the second Line under Lines with an Amount child gives column
		/// Lines_Line1_Amount, and its Type attribute gives Lines_Line1_Type.
		/// </summary>
		private void FlattenNode(String prefix, ResultNode node, int
			occurrence)
		{
			String
				name = node.Name + (occurrence == 0 ? "" : occurrence.ToString());
			DigestCollection
				names = node.GetFieldNames();
			DigestCollection
				values = node.GetFieldValues();
			for (int
				index = 0; index < names.Size(); index++)
			{
				String
					fieldName = (String)names.Get(index);
				String
					fieldValue = (string)values.Get(index);
				// Only the text after the first colon is kept, so a:CompanyKey becomes CompanyKey.
				int
					colon = fieldValue.IndexOf(":");
				if (colon != -1)
				{
					fieldValue = StringSlicer.Substring(fieldValue, colon + 1);
				}
				base.Request.AddColumn(prefix + name + "_" + fieldName, fieldValue);
			}
			int
				childCount = node.GetChildren().Size();
			// Only leaf elements add their text as a column.
			if (childCount == 0)
			{
				base.Request.AddColumn(prefix + name, node.Value);
			}
			for (int
				index = 0; index < childCount; index++)
			{
				FlattenNode(prefix + name + "_", node.GetChild(index), node.GetChildCount(index));
			}
		}

		protected internal override void OnText(String text)
		{
			this.currentNode.SetValue(text);
		}

		protected internal override void OnElementStart(String name, bool skip)
		{
			if (skip)
			{
				return;
			}
			// The new node takes its attributes from Results, hangs under RootNode as the current
			// parent, then becomes the current parent itself.
			currentNode = new ResultNode(name);
			int
				count = this.Results.GetAttributeCount();
			for (int
				index = 0; index < count; index++)
			{
				String
					attributeName = this.Results.GetAttributeName(index);
				String
					attributeValue = this.Results.GetAttributeValue(index);
				currentNode.AddField(attributeName, attributeValue);
			}
			if (RootNode != null)
			{
				RootNode.AddChild(currentNode);
				currentNode.SetParent(RootNode);
			}
			RootNode = currentNode;
		}

		protected internal override void OnElementEnd(String name, bool skip)
		{
			if (skip)
			{
				return;
			}
			// The outermost node has no parent, so RootNode stays on it after its end tag.
			if (this.currentNode.GetParent() != null)
			{
				this.RootNode = this.currentNode.GetParent();
				this.currentNode = this.RootNode;
			}
		}

		protected internal ResultNode
			RootNode = null;
		private ResultNode
			currentNode = null;
		/// <summary>
		/// {0} is the GP object name, {1} the id and {2} the context.
		/// </summary>
		private static string
			KeyRequestTemplate = "<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n" +
						"{1}" +
						"{2}" +
						"</Get{0}ByKey>";
		private static string
			VendorKeyRequestTemplate = "<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n" +
						"  <key xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" +
						"    <a:Id>{1}</a:Id>\r\n" +
						"{3}" +
						"  </key>\r\n" +
						"{2}" +
						"</Get{0}ByKey>";
		private static string
			ItemKeyRequestTemplate = "<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n" +
						"  <key xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" +
						"    <a:ItemKey>\r\n" +
						"      <a:Id>{1}</a:Id>\r\n" +
						"    </a:ItemKey>\r\n" +
						"    {3}" +
						"  </key>\r\n" +
						"  {2}\r\n" +
						"</Get{0}ByKey>";
	}
}
