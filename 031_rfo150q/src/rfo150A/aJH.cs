/*
 * Downloads the attachments of one parent object into a local folder, one page per pass. hF picks
 * a query, runs it through tW with this as the callback, and kS buffers each returned row in
 * records. hF then writes each row's body to folder\name and emits filename and fullpath for every
 * file. The loop repeats while the last written row left a non-empty querylocator.
 */
using System;
using System.IO;
using rfo150A;

namespace rfo150A
{
	class aJH : va, cU
	{
		/// <summary>
		/// Holds only the current page's rows. hF clears it after writing them so the next pass
		/// starts empty.
		/// </summary>
		private aIk records = new aIk();

		public aJH()
		{
		}

		public void hF(aRy request)
		{
			string queryLocator = "";
			aso input = request.ug();
			aBo.lf(request.uS(), input, false);
			aJa.d(request, input);
			if (!aBo.iU(request.uN("ObjectId")))
			{
				string folder;
				if (aBo.iU(request.uN("localpath")))
				{
					folder = (new aIx(".")).x();
				}
				else
				{
					folder = request.uN("localpath");
				}
				// The branches are checked in this order on every pass, so the querylocator branch
				// runs only when neither Id nor Name is set.
				do
				{
					if (!aBo.iU(request.uN("Id")))
					{
						input.iC("query", string.Concat("SELECT Name,Body FROM Attachment WHERE Id = '", aBo.iO(request.uN("Id")), "'"));
						((aRI)request).tW(new aZl(), input, this);
					}
					else if (!aBo.iU(request.uN("Name")))
					{
						string[] queryParts = new string[] { "SELECT Name,Body FROM Attachment WHERE Name = '", aBo.iO(request.uN("Name")), "' And ParentId='", aBo.iO(request.uN("ObjectId")), "'" };
						input.iC("query", string.Concat(queryParts));
						((aRI)request).tW(new aZl(), input, this);
					}
					else if (!aBo.iU(queryLocator))
					{
						input.iC("querylocator", queryLocator);
						((aRI)request).tW(new aZG(), input, this);
					}
					else
					{
						input.iC("query", string.Concat("SELECT Name,Body FROM Attachment WHERE ParentId = '", aBo.iO(request.uN("ObjectId")), "'"));
						((aRI)request).tW(new aZl(), input, this);
					}
					for (int i = 0; i < this.records.l(); i++)
					{
						aRv record = (aRv)this.records.K(i);
						if (!aBo.iU(record.G("body")) && !aBo.iU(record.G("name")))
						{
							string fullPath = string.Concat(folder, "\\", record.G("name"));
							// Rejects a name whose resolved path falls outside folder, such as one
							// containing ..\ segments. The exception stops the whole download.
							if (!IsInsideFolder(folder, fullPath))
							{
								throw new aBy(string.Concat("The attachment name '", record.G("name"), "' does not refer to a file in the folder '", folder, "'."));
							}
							string body = record.G("body");
							aBo.l(request, aBo.LX(body), fullPath);
							request.gN("filename", record.G("name"));
							request.gN("fullpath", fullPath);
							// Only rows that have both a body and a name update queryLocator, so
							// the last such row on a page decides whether another pass runs.
							queryLocator = record.G("querylocator");
							request.ui();
						}
					}
					this.records.Clear();
				}
				while (!aBo.iU(queryLocator));
				return;
			}
			else
			{
				throw new aBy("The ObjectId field must be specified to retrieve attachments.");
			}
		}

		public void kS(aso row)
		{
			aRv record = ((asB)row).R();
			this.records.Add(record);
		}

		/// <summary>
		/// Both paths are made absolute and folder gets exactly one trailing separator, so C:\out
		/// does not accept C:\out2\a.txt. The prefix test ignores case.
		/// </summary>
		private static bool IsInsideFolder(string folder, string path)
		{
			string basePath = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		public string iF()
		{
			axx info = new axx();
			info.vo("<rsb:info                     desc='Perform a SalesforceOps operation.'>");
			info.vo("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.vo("<output name='id'             desc='Id of the returned entity.' />");
			info.vo("<output name='*'              desc='Entities may be returned with many values.' />");
			info.vo("</rsb:info>");
			string res = info.ToString();
			return res;
		}
	}
}
