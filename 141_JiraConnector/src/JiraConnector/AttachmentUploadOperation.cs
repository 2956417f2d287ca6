/*
 * Uploads a file to an issue's attachments endpoint as a multipart POST and reports the outcome as
 * output fields. UploadAttachment picks the issue, checks that a file path or a content stream is
 * present, and copies the request settings into a new row. It then adds the URL, method, header
 * and file values to that row and passes it to a.Ik with a JiraRestRequest.
 */
namespace JiraConnector
{
	internal class AttachmentUploadOperation : ExecutableOperation
	{
		public string NullLabel()
		{
			return null;
		}
		public void UploadAttachment(OperationRequest a)
		{
			string issueIdOrKey;
			// IssueId wins when given, IssueKey is read only as the fallback, and the call fails
			// when neither is supplied.
			if (!ConnectionStringParser.Kp(a.NT("IssueId")))
			{
				issueIdOrKey = a.NT("IssueId");
			}
			else
			{
				if (ConnectionStringParser.Kp(a.NT("IssueKey")))
				{
					throw JiraErrors.CreateError(393219, "IssueId/IssueKey is required in order to perform this operation.", new object[0]);
				}
				issueIdOrKey = a.NT("IssueKey");
			}
			string text = a.NT("FileLocation");
			ConnectionHandle connection = (ConnectionHandle)a.Nz("connection");
			if (!ConnectionStringParser.Kp(text))
			{
				connection.p(OperationKind.V, "UploadAttachment");
			}
			if (ConnectionStringParser.Kp(text) && a.Nz("stream:content") == null)
			{
				throw JiraErrors.CreateError(393219, "FileLocation or Content must be specified to upload an attachment.", new object[0]);
			}

			string baseApiUrl = a.NT("BaseApiUrl");
			string path = "{0}issue/{1}/attachments";
			string[] args = new string[]
			{
				baseApiUrl,
				issueIdOrKey
			};

			// With BaseApiUrl B and key ABC-1 the template gives B + "issue/ABC-1/attachments", so
			// B needs its own trailing separator.
			string url = ConnectionStringParser.VZ(path, args);
			JiraRestRequest restRequest = new JiraRestRequest(a);
			ResultRow settings = a.TP();
			ConnectionStringParser.mt(a.Tj(), settings, false);
			settings.Iz("url", url);
			settings.Iz("usemultipart", "true");
			settings.Iz("requesttype", "post");
			settings.Iz("repeatelementxpath", "/json");
			settings.Iz("header:name", "X-Atlassian-Token");
			settings.Iz("header:value", "nocheck");
			settings.Iz("filepath", text);

			string fileName = a.NT("FileName");
			try
			{
				// An explicit FileName is kept; otherwise a name derived from FileLocation is
				// used, and a failure there leaves the name unset.
				if (ConnectionStringParser.Kp(fileName) && !ConnectionStringParser.Kp(text))
				{
					fileName = ConnectionStringParser.m(text);
				}
			}
			catch (System.Exception) { }

			if (!ConnectionStringParser.Kp(fileName))
			{
				settings.Iz("filename", fileName);
			}

			ResultRow[] array = a.Ik(restRequest, settings);
			a.TM().gI("*");

			// Only the first returned row supplies AttachmentId; an empty result reports Success
			// false without throwing.
			if (array.Length > 0)
			{
				a.IO("Success", "true");
				a.IO("AttachmentId", array[0].gk("id"));
			}
			else
			{
				a.IO("Success", "false");
			}

			a.Tb();
		}
	}
}
