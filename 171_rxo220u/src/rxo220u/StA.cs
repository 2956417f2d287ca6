/*
 * Serves Azure File shares through an Std client that is configured once in the constructor. The
 * setup covers account, credentials (access key, otherwise shared access signature), timeout,
 * keep-alive, and an endpoint chosen by cloud environment. Entry paths are split at their first
 * "/" into a share and a resource path. Downloads stream to the output sink and listing pages
 * through a directory. Copy, move and upload throw, and Fu returns false.
 */
using System;

namespace rxo220u
{
	internal class StA : SMQ, IX
	{
		private Std client;
		private readonly Seh connection;
		private readonly SeV output;

		public StA(Seh settings, SeV outputSink)
		{
			this.connection = settings;
			this.output = outputSink;
			this.InitClient(settings);
		}

		public void Fr(SeS entry)
		{
			// A path such as "/x", with an empty share before the "/", throws inside the split.
			string share = StA.SplitSharePath(entry.S(), true);
			string resourcePath = StA.SplitSharePath(entry.S(), false);
			if (pO.YF(resourcePath))
			{
				throw new pS("Could not find resource path!");
			}
			this.client.S(share);
			this.client.i(this.output);
			this.client.q(resourcePath);
		}

		public SIl Fv(SeS entry)
		{
			string share = StA.SplitSharePath(entry.S(), true);
			// The directory is null when the path has no "/", and it is an empty string for
			// "share/".
			string directory = StA.SplitSharePath(entry.S(), false);
			this.client.S(share);
			string basePath = entry.S();
			// The trailing "/" lets each child's path be formed as basePath plus name. For
			// example, "share/docs" and "a.txt" give "share/docs/a.txt".
			if (!basePath.EndsWith("/"))
			{
				basePath += "/";
			}
			SIl results = Sen.K(this.connection);
			try
			{
				do
				{
					// Lists one page of the directory. The loop repeats while the client's
					// continuation value is non-empty.
					this.client.T(directory);
					for (int index = 0; index < this.client.n(); index++)
					{
						string name = this.client.m(index);
						if (!pO.YF(name))
						{
							long lastModified = (!pO.YF(this.client.K(index))) ? AG.w(this.client.K(index)).nb() : -1L;
							// A(index) equal to 0 marks the entry as a file.
							results.Add(new SeS(this.connection.Y(), basePath + name, name, this.client.A(index) == 0, lastModified));
						}
					}
				}
				while (!pO.YF(this.client.i()));
			}
			catch (System.Exception ex)
			{
				Sen.E(this.connection.R(), ex);
				if (!pO.Fh(ex).Contains("ResourceNotFound"))
				{
					throw new pS(ex);
				}
			}
			return results;
		}

		public void Bk()
		{
			if (this.output != null)
			{
				this.output.w();
			}
			this.client.R();
		}

		public bool Fu(SeS entry)
		{
			bool result = false;
			return result;
		}

		public void NP(SeS source, SeS target)
		{
			throw new pS("The 'COPY' operation is not supported for this storage.");
		}

		public void NQ(SeS source, SeS target)
		{
			throw new pS("The 'MOVE' operation is not supported for this storage.");
		}

		public void Ng(SeS target, cIZ input)
		{
			throw new pS("The 'UPLOAD' operation is not supported for this storage.");
		}

		public void yI()
		{
			if (this.output != null)
			{
				this.output.O();
			}
			this.client.Dispose();
		}

		public static Sec[] Y()
		{
			return new Sec[]
			{
				Sec.AzureFile
			};
		}

		private void InitClient(Seh settings)
		{
			this.client = new Std(settings);
			this.client.cW("FollowRedirects=1");
			// The timeout comes from U("Timeout") and defaults to 60. Keep-alive defaults to true.
			this.client.E(pO.Qw(this.connection.U("Timeout"), 60));
			this.client.cW("KeepAlive=" + pO.Wk(pO.QH(settings.U("UseHTTPKeepAlive"), true)));
			this.client.cW("TransferredDataLimit=10000000");
			string account = this.connection.U("AzureStorageAccount");
			string accessKey = this.connection.U("AzureAccessKey");
			string sharedAccessSignature = this.connection.U("AzureSharedAccessSignature");
			if (pO.YF(account))
			{
				throw new pS("AzureStorageAccount is required to connect to Azure File Storage.");
			}
			this.client.G(account);
			// An access key takes precedence over a shared access signature. The key must pass
			// pO.FI, and any exception from that check is reported as an invalid Base-64 key.
			if (!pO.YF(accessKey))
			{
				try
				{
					pO.FI(accessKey);
				}
				catch (System.Exception)
				{
					throw new pS("The provided AzureAccessKey is not a valid Base-64 string.");
				}
				this.client.U(accessKey);
			}
			else if (!pO.YF(sharedAccessSignature))
			{
				this.client.cW("SharedAccessSignature=" + sharedAccessSignature);
			}
			else
			{
				throw new pS("One of the following properties is required to authenticate with Azure Blob Storage: \r\nAzureAccessKey\r\nAzureSharedAccessSignature");
			}
			// The endpoint is set after the account and credentials, before the SMM steps.
			StA.SetEndpoint(this.client, settings);
			SMM.i(this.client, settings);
			SMM.m(this.client, settings);
			SMM.A(this.client, settings);
			SMM.h(this.client, settings);
		}

		/// <summary>
		/// Works like a plain split at the first "/", except that an empty share name throws. With
		/// no "/" the result is null.
		/// </summary>
		private static string SplitSharePath(string path, bool share)
		{
			string result = null;
			int separator = path.IndexOf("/");
			if (separator != -1)
			{
				if (share)
				{
					result = cuZ.m(path, 0, separator);
					if (pO.YF(result))
					{
						throw new pS("Could not find Azure file share!");
					}
				}
				else
				{
					result = cuZ.l(path, separator + 1);
				}
			}
			return result;
		}

		private static void SetEndpoint(Std fileClient, Seh settings)
		{
			// The environment defaults to GLOBAL, and any unmatched value keeps
			// ".core.windows.net". USGOVT and USGOVTDOD share one endpoint.
			string environment = pO.Qf(settings.K("AzureEnvironment"), "GLOBAL");
			string endpoint = ".core.windows.net";
			if (pO.QN(environment, "USGOVT") || pO.QN(environment, "USGOVTDOD"))
			{
				endpoint = ".core.usgovcloudapi.net";
			}
			else if (pO.QN(environment, "GERMANY"))
			{
				endpoint = ".core.cloudapi.de";
			}
			else if (pO.QN(environment, "CHINA"))
			{
				endpoint = ".core.chinacloudapi.cn";
			}
			fileClient.cW("Endpoint=" + endpoint);
		}
	}
}
