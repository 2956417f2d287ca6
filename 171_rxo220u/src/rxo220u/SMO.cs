/*
 * Serves Azure Blob storage entries through one shared blob client. Each entry path is split at
 * its first "/" into a container and a blob path or prefix, and these are set on the client before
 * a download, listing, delete or copy. Downloads go to the output sink given at construction.
 * Listings page through results until the client's continuation value is empty. Uploads go either
 * through a separate client in one request or through SMI in chunks, chosen by the ChunkSize
 * setting.
 */
using System;
using System.IO;

namespace rxo220u
{
	internal class SMO : SMQ, IX
	{
		private readonly SMt client;
		private readonly Seh connection;
		private readonly SeV output;

		public SMO(Seh settings, SeV outputSink)
		{
			this.connection = settings;
			this.output = outputSink;
			this.client = new SMt(settings);
		}

		public void Fr(SeS entry)
		{
			// Both parts come from the same split. A path with no "/" gives null for both, so the
			// checks below throw before the client is touched.
			string container = SMO.SplitPath(entry.S(), true);
			string blobPath = SMO.SplitPath(entry.S(), false);
			if (pO.YF(container))
			{
				throw new pS("Could not find Blob container!");
			}
			if (pO.YF(blobPath))
			{
				throw new pS("Could not find Blob path!");
			}
			this.client.cv(container);
			this.client.q(this.output);
			this.client.cF(blobPath);
		}

		public SIl Fv(SeS entry)
		{
			string path = entry.S();
			// The trailing "/" makes "cont/dir" list the children of dir: the container becomes
			// "cont" and the prefix "dir/". An empty path stays empty, which gives a null
			// container and throws.
			if (path.Length > 0 && !path.EndsWith("/"))
			{
				path += "/";
			}
			string container = SMO.SplitPath(path, true);
			string prefix = SMO.SplitPath(path, false);
			if (pO.YF(container))
			{
				throw new pS("Could not find Blob container!");
			}
			this.client.cv(container);
			this.client.ck(prefix);
			this.client.cN("/");
			// Turns on prefix storage so that PrefixCount and Prefix[i] can be read. The finally
			// block turns it off again on the shared client, even if the listing throws.
			this.client.cW("StorePrefixList=true");
			SIl results = Sen.K(this.connection);
			try
			{
				do
				{
					this.client.j();
					int blobCount = this.client.x();
					int prefixCount = pO.Qw(this.client.cW("PrefixCount"), 0);
					// One blob whose name equals the prefix, with or without its trailing "/", and
					// no sub-prefixes means the path named a blob rather than a folder. Listing
					// stops here, so a first-page hit returns an empty list.
					if (blobCount == 1 && prefixCount == 0 && prefix != null && (this.client.cr(0).Equals(prefix) || (this.client.cr(0) + "/").Equals(prefix)))
					{
						break;
					}
					for (int index = 0; index < blobCount; index++)
					{
						// Names are made relative by cutting the prefix off. For example, prefix
						// "dir/" and blob "dir/a.txt" give "a.txt". An empty result, meaning the
						// prefix entry itself, is skipped.
						string name = (prefix == null) ? this.client.cr(index) : this.client.cr(index).Substring(prefix.Length);
						if (!pO.YF(name))
						{
							// Either timestamp is -1 when the client gives no value for it.
							long firstTime = (!pO.YF(this.client.co(index))) ? AG.w(this.client.co(index)).nb() : -1L;
							long secondTime = (!pO.YF(this.client.ce(index))) ? AG.w(this.client.ce(index)).nb() : -1L;
							// The entry's path is the container plus the full blob name, and true
							// marks it as a blob. Prefixes are added below with false.
							results.Add(new SeS(this.connection.Y(), container + "/" + this.client.cr(index), name, true, firstTime, secondTime));
						}
					}
					for (int index = 0; index < prefixCount; index++)
					{
						string prefixName = this.client.cW("Prefix[" + index + "]");
						string name = (prefix == null) ? prefixName : cuZ.l(prefixName, prefix.Length);
						if (!pO.YF(name))
						{
							results.Add(new SeS(this.connection.Y(), container + "/" + prefixName, name, false));
						}
					}
				}
				while (!pO.YF(this.client.R()));
			}
			finally
			{
				this.client.cW("StorePrefixList=false");
			}
			return results;
		}

		public void Bk()
		{
			if (this.output != null)
			{
				this.output.w();
			}
			this.client.G();
		}

		public bool Fu(SeS entry)
		{
			string container = SMO.SplitPath(entry.S(), true);
			string blobPath = SMO.SplitPath(entry.S(), false);
			// Dropping the trailing "/" makes a folder-style path name the blob itself.
			if (blobPath.EndsWith("/"))
			{
				blobPath = cuZ.m(blobPath, 0, blobPath.Length - 1);
			}
			try
			{
				this.client.cv(container);
				this.client.R(blobPath, 0, "", 15);
				this.client.A(blobPath, 0);
			}
			catch (System.Exception ex)
			{
				Sen.E(this.connection.R(), ex);
				return false;
			}
			return true;
		}

		public void NP(SeS source, SeS target)
		{
			string sourceContainer = SMO.SplitPath(source.S(), true);
			string sourcePath = SMO.SplitPath(source.S(), false);
			string targetContainer = SMO.SplitPath(target.S(), true);
			string targetPath = SMO.SplitPath(target.S(), false);
			this.client.cv(sourceContainer);
			// The copy runs inside the source container, and the target container is passed
			// separately.
			this.client.cN("/");
			this.client.i(sourcePath, targetPath, targetContainer);
		}

		public void NQ(SeS source, SeS target)
		{
			throw new pS("The 'MOVE' operation is not supported for this storage.");
		}

		public void Ng(SeS target, cIZ input)
		{
			string container = SMO.SplitPath(target.S(), true);
			string blobPath = SMO.SplitPath(target.S(), false);
			// ChunkSize is read from K, then from U, then defaults to 64. A value of -1 selects a
			// single-request upload through its own SMt, so the shared client's container and
			// settings stay as they are.
			int chunkSize = pO.Qw(this.connection.K("ChunkSize"), pO.Qw(this.connection.U("ChunkSize"), 64));
			if (chunkSize == -1)
			{
				SMt uploader = new SMt(this.connection);
				uploader.cv(container);
				uploader.cu(true);
				uploader.cc(new BufferedStream(input));
				uploader.b(blobPath, 0, 0L);
				return;
			}
			new SMI(this.connection).IB(container, blobPath, input);
		}

		public void yI()
		{
			if (this.output != null)
			{
				this.output.O();
			}
			this.client.Dispose();
		}

		public static Sec[] l()
		{
			return new Sec[]
			{
				Sec.AzureBlob
			};
		}

		/// <summary>
		/// Returns the text before the first "/" for a container, or the text after it otherwise.
		/// For example, "c/a/b" gives "c" or "a/b". With no "/" the result is null.
		/// </summary>
		private static string SplitPath(string path, bool container)
		{
			string result = null;
			int separator = path.IndexOf("/");
			if (separator != -1)
			{
				if (container)
				{
					result = cuZ.m(path, 0, separator);
				}
				else
				{
					result = cuZ.l(path, separator + 1);
				}
			}
			return result;
		}
	}
}
