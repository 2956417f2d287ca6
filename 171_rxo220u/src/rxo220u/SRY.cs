/*
 * Resolves a target that sits inside one or more nested containers and hands the extracted copy to
 * a newly built SIB. k calls GetFullPath, which opens each level with m and walks its entries to
 * match the next path segments. It extracts the match into a working directory and recurses into
 * it using the type Set.h reports. The final local path goes to the private CreateTargetData, and
 * RemoveFile runs in k's finally. cP skips all of this and passes the target straight to the
 * inherited E with parameters Y.
 */
using System;
using System.IO;

namespace rxo220u
{
	internal sealed class SRY : Set
	{
		public SRY(SMQ objectDataManager, Seh connectionProperties, SeV parameters) : base(objectDataManager, connectionProperties, parameters)
		{
		}

		protected internal override void cP(SeS target)
		{
			CreateTargetData(E, this.Y, target);
		}

		protected internal override void k(SeS target, Set.eR archiveType, string archivePath, string[] paths, int pathIndex, string parentName)
		{
			// text stays null if GetFullPath throws before returning; the finally still checks it
			// with pO.YF, and RemoveFile runs only when that gives false.
			string text = null;
			try
			{
				text = GetFullPath(archiveType, archivePath, paths, pathIndex);
				CreateTargetData(text, target.S());
			}
			catch (Exception e)
			{
				throw new pS(e);
			}
			finally
			{
				bool flag = pO.YF(text);
				if (!flag)
				{
					RemoveFile(text);
				}
			}
		}

		private static void CreateTargetData(SMQ objectDataManager, SeV parameters, SeS srcTarget)
		{
			try
			{
				// The SeV flag is true only while Fr runs and only for a GZIP source; the finally
				// resets it, so the shared parameters never keep it after a failure.
				parameters.h(Set.h(srcTarget.S()) == Set.eR.GZIP);
				objectDataManager.Fr(srcTarget);
			}
			finally
			{
				parameters.h(false);
			}
		}

		private void CreateTargetData(string sourcePath, string targetPath)
		{
			bool flag = pO.YF(sourcePath);
			if (flag)
			{
				// The message names the caller's targetPath, not the extracted sourcePath.
				throw new pS("Unable to find the file located in '" + targetPath + "'");
			}
			SMQ objectDataManager = null;
			try
			{
				// Each call builds its own SeS, SeV and SIB on L; the SIB gets yI in the finally
				// whenever it was created, even if Fr throws.
				SeS target = new SeS(Sec.FILE, sourcePath, pO.Y(sourcePath), true);
				SeV parameters = new SeV(L);
				objectDataManager = new SIB(L, parameters);
				CreateTargetData(objectDataManager, parameters, target);
			}
			finally
			{
				flag = objectDataManager == null;
				if (!flag)
				{
					objectDataManager.yI();
				}
			}
		}

		private string GetFullPath(Set.eR archiveType, string currentDirectoryPath, string[] paths, int pathIndex)
		{
			string result = "";
			Set.eF targetManager = m(currentDirectoryPath, archiveType);
			string text = pO.T(pO.T(), pO.w());
			// text2 is the name prefix being matched at this level; it is empty when pathIndex is
			// already past the end of paths.
			string text2 = ((pathIndex < paths.Length) ? paths[pathIndex] : "");
			try
			{
				targetManager.BP();
				for (int i = 0; i < targetManager.BQ(); i++)
				{
					string fileName = targetManager.cg(i);
					// An entry equal to the prefix plus cuB.Y() is a directory step: the next
					// segment is appended and scanning goes on. For example, prefix "dir" becomes
					// "dir", separator, "f.txt", with pathIndex one higher.
					bool isDirectory = (text2 + cuB.Y()).Equals(fileName);
					if (isDirectory)
					{
						pathIndex++;
						text2 = text2 + cuB.Y() + paths[pathIndex];
						continue;
					}
					// At a GZIP level the first entry that is not a directory step is taken,
					// whatever its name.
					bool isFile = fileName.Equals(text2) || archiveType == Set.eR.GZIP;
					if (isFile)
					{
						if (!IsInsideDirectory(text, pO.T(text, fileName)))
						{
							throw new pS("Unable to extract the file '" + fileName + "'");
						}
						targetManager.cZ(text);
						targetManager.cX(fileName);
						currentDirectoryPath = pO.T(text, fileName);
						// At the last segment the extracted path is the result; otherwise recurse
						// one level down, keeping pathIndex for GZIP because that level matched no
						// name. If no entry matches, result stays "".
						bool flag = pathIndex >= paths.Length - 1;
						if (flag)
						{
							result = currentDirectoryPath;
						}
						else
						{
							result += GetFullPath(Set.h(fileName), currentDirectoryPath, paths, (archiveType == Set.eR.GZIP) ? pathIndex : (pathIndex + 1));
						}
						break;
					}
				}
			}
			catch (Exception e)
			{
				throw new pS(e);
			}
			finally
			{
				// The working directory is kept when the last segment was reached, because result
				// points into it; RemoveFile handles it after CreateTargetData.
				bool flag = pathIndex >= paths.Length - 1;
				if (!flag)
				{
					pO.WC(text);
				}
				targetManager.Dispose();
			}
			return result;
		}

		private static bool IsInsideDirectory(string directory, string path)
		{
			// The appended separator keeps a sibling such as "out2" from passing as inside "out";
			// case is ignored in the comparison.
			string baseDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase);
		}

		private void RemoveFile(string filePath)
		{
			pO.WO(filePath);
			// The part of filePath after the first pO.T().Length characters is cut at the first
			// cuB.Y(), giving the top-level name that pO.WC receives under pO.T().
			string relativePath = cuZ.l(filePath, pO.T().Length);
			string firstDirectory = cuZ.m(relativePath, 0, relativePath.IndexOf(cuB.Y()));
			bool flag = pO.YF(firstDirectory);
			if (!flag)
			{
				pO.WC(pO.T(pO.T(), firstDirectory));
			}
		}
	}
}
