/*
 * Updates a file's name, description, parent, download permission or tags with one PUT through
 * BoxApiRequest. Accept validates the inputs, and BuildBody writes only the ones supplied.
 * Initialize acts on the parsed row only when the stored status code is 200.
 */
namespace DataProvider
{
	internal class UpdateFileOperation : IIdentified, IPageLoader
	{
		/// <summary>
		/// Assigned before handler.q runs, and read by Initialize.
		/// </summary>
		private int statusCode;

		private string newName;

		private string description;

		private string parentId;

		private string canDownload;

		private string tags;

		private string[] tagList;

		public void Accept(RequestContext context)
		{
			string text = context.La("FileID");
			newName = context.La("NewName");
			parentId = context.La("Parent");
			description = context.La("description");
			canDownload = context.La("CanDownload");
			tags = context.La("tags");
			if (StringUtil.vO(text))
			{
				throw QueryErrorBuilder.CreateException("Box | UpdateResource", "Column {0} is required", "FileID");
			}
			// Any one of the five optional inputs is enough; with none, the call throws before
			// anything is sent.
			if (StringUtil.vO(newName) && StringUtil.vO(parentId) && StringUtil.vO(description) && StringUtil.vO(canDownload) && StringUtil.vO(tags))
			{
				throw new DetailedException("UpdateFile", "At least 1 parameter needs to be specified to execute this operation!");
			}
			if (!StringUtil.vO(tags))
			{
				tagList = StringUtil.UX(tags, ",");
			}
			BoxApiRequest request = new BoxApiRequest(context);
			request.SetMethod("PUT");
			request.SetPath("files/" + text);
			request.SetBody(BuildBody());
			request.Send();
			statusCode = request.GetStatusCode();
			PagedJsonHandler handler = new PagedJsonHandler(context);
			handler.qP(this);
			handler.q(request.GetResponseBody());
		}

		private string BuildBody()
		{
			JsonBody body = new JsonBody();
			int num;
			if (!StringUtil.vO(newName))
			{
				// Values are wrapped in double quotes here before they are passed with
				// JsonContentKind.u.
				body.U("/json/name", "\"" + newName + "\"", JsonContentKind.u);
			}
			if (!StringUtil.vO(description))
			{
				body.U("/json/description", "\"" + description + "\"", JsonContentKind.u);
			}
			if (!StringUtil.vO(parentId))
			{
				body.U("/json/parent/id", "\"" + parentId + "\"", JsonContentKind.u);
			}
			if (!StringUtil.vO(canDownload))
			{
				body.U("/json/permissions/can_download", "\"" + canDownload + "\"", JsonContentKind.u);
			}
			// Each element of tagList gets its own index, so two tags go to /json/tags[0] and
			// /json/tags[1].
			if (tagList != null && tagList.Length > 0)
			{
				num = 0;
				string[] array = tagList;
				foreach (string text in array)
				{
					body.U("/json/tags[" + num + "]", "\"" + text + "\"", JsonContentKind.u);
					num++;
				}
			}
			return body.ToString();
		}

		public string GetIdentifier()
		{
			string result = null;
			return result;
		}

		public void Initialize(RequestContext context)
		{
			if (statusCode == 200)
			{
				// Every column except id is passed to Nu, and then Success true is added to the
				// output.
				string[] array = context.OV().Ot();
				for (int i = 0; i < array.Length; i++)
				{
					if (!StringUtil.tA(array[i], "id"))
					{
						context.OV().Nu(array[i]);
					}
				}
				context.hS("Success", "true");
				context.Oh();
			}
		}

		public void ConfigureSink(RecordList2<AttributeCollection2> rows)
		{
		}
	}
}
