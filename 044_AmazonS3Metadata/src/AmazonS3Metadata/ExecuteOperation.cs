/*
 * Maps the operationName value to a command and runs it through info.wt with hjo. DownloadObjects,
 * UploadObject, CopyObject, DeleteObject and MoveObject each map to one command class, and other
 * names give null. Upload and copy commands are refused with a LicenseExceptions error unless
 * h.Se(ReportLevel.X) returns true.
 */
namespace AmazonS3Metadata
{
	internal class ExecuteOperation : gHZ, ActionBase
	{
		public void Execute(IActionContext info)
		{
			zJ(info);

			bool action = h.Se(ReportLevel.X);

			string text = "";

			string operationName = info.pk("operationName");

			ActionBase command = CreateCommand(operationName);

			// text stays "" when the gate passes. For example, when action is false and the
			// command is an UploadObjectCommand, text becomes "UploadObject" and appears in the
			// thrown message.
			bool test1 = !(command is UploadObjectCommand) || action;

			if (!test1)
			{
				text = "UploadObject";
			}
			else
			{
				test1 = !(command is CopyObjectCommand) || action;

				if (!test1)
				{
					text = "CopyObject";
				}
			}

			test1 = ResponseDecoder.JJ(text);

			if (!test1)
			{
				throw LicenseExceptions.K(text,
					"The provider does not allow the \"{0}\" operation.", new object[] { text });
			}

			info.wt(command, hjo);
		}

		private ActionBase CreateCommand(string url)
		{
			ActionBase result = null;

			bool test1 = !url.Equals("DownloadObjects");

			if (!test1)
			{
				result = new DownloadObjectCommand();
			}
			else
			{
				test1 = !url.Equals("UploadObject");

				if (!test1)
				{
					result = new UploadObjectCommand();
				}
				else
				{
					test1 = !url.Equals("CopyObject");

					if (!test1)
					{
						result = new CopyObjectCommand();
					}
					else
					{
						test1 = !url.Equals("DeleteObject");

						if (!test1)
						{
							result = new DeleteSourceObjectCommand();
						}
						else
						{
							test1 = !url.Equals("MoveObject");

							if (!test1)
							{
								result = new MoveObjectCommand();
							}
						}
					}
				}
			}

			return result;
		}

		public string GetOperationName()
		{
			string result = "";
			return result;
		}
	}
}
