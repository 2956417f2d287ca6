/*
 * Implements the storage operations over FTP through an StG client built from the connection.
 * Listing and download go through SMM helpers. An upload first creates any missing parent
 * directories: it probes upward for the deepest existing one, then creates each level below it.
 * Each probe changes the client's remote file and restores it and the remote directory in a
 * finally block.
 */
using System;

namespace rxo220u
{
	internal sealed class Stu : SMQ, IX
	{
		private readonly StG ftp;
		private readonly Seh connection;
		private readonly SeV tracker;

		internal Stu(Seh conn, SeV cancelTracker)
		{
			connection = conn;
			tracker = cancelTracker;
			ftp = new StG(conn);
		}

		public void Fr(SeS file)
		{
			SMM.i((SMM.Pz)ftp, tracker, file);
		}

		public SIl Fv(SeS pFile)
		{
			SIl files = ListFiles(pFile, false);
			return files;
		}

		private SIl ListFiles(SeS pFile, bool bExceptionOnError)
		{
			SIl files = Sen.K(connection);
			try
			{
				files = SMM.i((SMM.Pz)ftp, connection, tracker, pFile.S());
			}
			catch (Exception th)
			{
				string msg = pO.Fh(th);
				// Only a "directory not found" message with bExceptionOnError false is swallowed,
				// which leaves the Sen.K default; everything else becomes pS.
				if (!(msg.Contains("directory not found") && !bExceptionOnError))
					throw new pS(th);
			}

			return files;
		}

		public void Bk()
		{
			if (tracker != null)
				tracker.w();

			ftp.Bt();
		}

		public bool Fu(SeS pFile)
		{
			// Both removal calls run even if the first succeeds. Deletion is reported if either
			// call returns without throwing, and each failure is only logged.
			string path = GetPath(pFile);

			bool deleted = false;
			try
			{
				ftp.i(path);
				deleted = true;
			}
			catch (Exception th)
			{
				Sen.E(connection.R(), th);
			}

			try
			{
				ftp.R(path);
				deleted = true;
			}
			catch (Exception th)
			{
				Sen.E(connection.R(), th);
			}

			return deleted;
		}

		public void NP(SeS fromFile, SeS toFile)
		{
			throw new pS("The 'COPY' operation is not supported for this storage.");
		}

		public void NQ(SeS fromFile, SeS toFile)
		{
			throw new pS("The 'MOVE' operation is not supported for this storage.");
		}

		public void Ng(SeS file, cIZ reader)
		{
			try
			{
				string path = file.S();
				// Parent directories are created from the text before the last "/" before the
				// remote file is set and the stream is sent.
				CreateDirectories(cuZ.m(path, 0, path.LastIndexOf("/")));

				ftp.cr(GetPath(file));
				ftp.cI(reader);
				ftp.BF();
			}
			catch (Exception th)
			{
				Sen.E(connection.R(), th);
				throw new pS(pO.Fh(th));
			}
		}
		
		public void yI()
		{
			if (tracker != null)
				tracker.O();

			ftp.Dispose();
		}

		public static UA.Sec[] V()
		{
			UA.Sec[] types = new UA.Sec[2];
			types[0] = UA.Sec.FTP;
			types[1] = UA.Sec.FTPS;
			return types;
		}

		private string GetPath(SeS file)
		{
			string path = file.S();
			string local;

			if (!pO.YF(path) && !path.StartsWith("/"))
				path = "/" + path;

			return (local = path);
		}

		private string ResolvePath(string path)
		{
			string local = null;

			// A relative path is joined to the client's current directory with slashes on both
			// sides: directory "home" and path "x" give "/home/x". An empty directory counts as
			// "/".
			if (!path.StartsWith("/"))
			{
				string remoteDir = ftp.Y();
				if (pO.YF(remoteDir))
					remoteDir = "/";
				remoteDir = (remoteDir.StartsWith("/") ? "" : "/") + remoteDir + (remoteDir.EndsWith("/") ? "" : "/");

				local = remoteDir + path;
			}
			else
			{
				local = path;
			}

			return local;
		}

		private bool PathExists(string pi_path)
		{
			string remoteDir = ftp.Y();
			string remoteFile = ftp.h();
			bool local = false;

			try
			{
				pi_path = ResolvePath(pi_path);

				int index = pi_path.LastIndexOf("/");
				SeS parent = new SeS(UA.Sec.FTP, pi_path.Substring(0, index));

				// Always list the absolute directory path.
				ftp.cr("");

				SIl contents = this.ListFiles(parent, true);
				string name = pi_path.Substring(index + 1);
				// An empty name means pi_path ended in "/", so the path counts as existing once
				// listing its parent has not thrown.
				if (pO.YF(name))
				{
					local = true;
				}
				else
				{
					foreach (SeS entry in contents)
					{
						string entryName = entry.G();
						if (pO.QN(entryName, name))
						{
							local = true;
							break;
						}
					}
				}
			}
			catch (Af)
			{
			}
			finally
			{
				ftp.co(!pO.YF(remoteDir) ? remoteDir : "/");
				ftp.cr(!pO.YF(remoteFile) ? remoteFile : "");
			}

			return local;
		}

		private void CreateDirectories(string pi_path)
		{
			pi_path = ResolvePath(pi_path);

			// Ensure the pi_path is an absolute directory.
			string dir = (pi_path.StartsWith("/") ? "" : "/") + pi_path + (pi_path.EndsWith("/") ? "" : "/");
			string existing = FindExistingParent(dir);

			if (!pO.YF(existing))
			{
				// Only the part below the existing prefix is created; if the whole directory
				// already exists, nothing is done.
				dir = dir.Substring(existing.Length);
				if (pO.YF(dir))
					return;
			}

			ckS builder = new ckS(existing);
			foreach (string part in pO.fg(dir, true, "/"))
			{
				// The builder keeps every piece appended to it, so each ftp.x call gets the path
				// down to the current level.
				string newDir = builder.Mg("/").Mg(part).ToString();
				ftp.x(newDir);
			}
		}

		private string FindExistingParent(string pi_path)
		{
			int length = pi_path.Length;
			string local;

			while (true)
			{
				// Each pass cuts the path at its last "/". For "/a/b/" it tests "/a/b/", "/a/b"
				// and "/a", then probes the empty remainder as "/". Either outcome of that last
				// probe returns "".
				pi_path = cuZ.m(pi_path, 0, length);
				if (PathExists(pO.YF(pi_path) ? "/" : pi_path))
				{
					local = pi_path;
					break;
				}

				if ((length = pi_path.LastIndexOf("/")) == -1)
				{
					local = "";
					break;
				}
			}

			return local;
		}
	}
}
