/*
 * Uploads a file to an issue. The issue is chosen by IssueId, or by IssueKey when no IssueId is
 * given. The content comes from FileLocation or from a "stream:content" object. The upload request
 * is a copy of the input item with URL, request type, the no-check token header and the file path
 * added, and it runs through JIRAHttpClient. The first returned item's id becomes AttachmentId; an
 * empty result gives Success false.
 */
using System;

using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class UploadAttachment : IProcedure
	{
		public string GetDescription()
		{
			return null;
		}

		public void Execute(ProcedureContext context)
		{
			string issueIdOrKey;
			if (!Utils.IsNullOrEmpty(context.GetInput("IssueId")))
			{
				issueIdOrKey = context.GetInput("IssueId");
			}
			else if (!Utils.IsNullOrEmpty(context.GetInput("IssueKey")))
			{
				issueIdOrKey = context.GetInput("IssueKey");
			}
			else
			{
				throw new ProviderException("500", "IssueId/IssueKey is required in order to perform this operation.");
			}

			string fileLocation = context.GetInput("FileLocation");
			ProviderConnection connection = (ProviderConnection)context.GetObject("connection");
			// The file-system permission is demanded only when a local path is given; stream
			// uploads skip it.
			if (!Utils.IsNullOrEmpty(fileLocation))
			{
				connection.DemandPermission(AccessType.FileSystem, "UploadAttachment");
			}
			if (Utils.IsNullOrEmpty(fileLocation) && context.GetObject("stream:content") == null)
			{
				throw new ProviderException("500", "FileLocation or Content must be specified to upload an attachment.");
			}

			string baseApiUrl = context.GetInput("BaseApiUrl");
			string url = Utils.Format("{0}issue/{1}/attachments", baseApiUrl, issueIdOrKey);
			JIRAHttpClient client = new JIRAHttpClient(context);

			DataItem request = context.CreateItem();
			Utils.CopyAttributes(context.GetInputItem(), request, false);
			request.SetAttribute("url", url);
			request.SetAttribute("requesttype", "upload");
			request.SetAttribute("repeatelementxpath", "/json");
			request.SetAttribute("header:name", "X-Atlassian-Token");
			request.SetAttribute("header:value", "nocheck");
			request.SetAttribute("filepath", fileLocation);

			// An explicit FileName wins; otherwise the name is taken from FileLocation, and any
			// error while doing so leaves it unset.
			string fileName = context.GetInput("FileName");
			try
			{
				if (Utils.IsNullOrEmpty(fileName) && !Utils.IsNullOrEmpty(fileLocation))
				{
					fileName = Utils.GetFileName(fileLocation);
				}
			}
			catch (Exception)
			{
			}
			// When no name is found the "filename" attribute is left out, and the client then
			// sends an empty file name.
			if (!Utils.IsNullOrEmpty(fileName))
			{
				request.SetAttribute("filename", fileName);
			}

			DataItem[] results = context.CallProcedure(client, request);
			context.GetOutputItem().RemoveAttribute("*");
			if (results.Length > 0)
			{
				context.SetOutput("Success", "true");
				context.SetOutput("AttachmentId", results[0].GetAttribute("id"));
			}
			else
			{
				context.SetOutput("Success", "false");
			}
			context.Push();
		}
	}
}
