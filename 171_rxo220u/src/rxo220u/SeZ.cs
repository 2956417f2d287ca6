/*
 * Builds the list of targets that a path resolves to, expanding container files into entries for
 * their contents. The constructor fixes a depth limit, where -1 means no limit. cP expands each
 * item from base E's Fv that Set.h marks as a container, and k either lists everything under an
 * opened container or follows the remaining path segments through nested ones. Nested containers
 * are extracted to a working directory, recursed into and cleaned up in finally blocks. R returns
 * the collected list.
 */
using System;
using System.IO;

namespace rxo220u
{
	internal sealed class SeZ : Set
	{
		private SIl m_targetList;
		private readonly int m_directoryRetrievalDepth;

		public SeZ(SMQ objectDataManager, Seh connectionProperties, SeV parameters) : base(objectDataManager, connectionProperties, parameters)
		{
			m_targetList = Sen.K(connectionProperties);
			// Without IncludeSubdirectories the depth is 0, which stops all expansion; with it,
			// DirectoryRetrievalDepth applies, defaulting to -1.
			bool flag = pO.QH(connectionProperties.K("IncludeSubdirectories"), false);
			if (flag)
			{
				m_directoryRetrievalDepth = pO.Qw(connectionProperties.K("DirectoryRetrievalDepth"), -1);
			}
			else
			{
				m_directoryRetrievalDepth = 0;
			}
		}

		protected internal override void cP(SeS target)
		{
			SIl list = base.E.Fv(target);
			// An empty result is kept as the list itself; otherwise a fresh list receives every
			// item plus any expanded children.
			if (list.oc() == 0)
			{
				m_targetList = list;
				return;
			}
			m_targetList = Sen.h();
			for (int i = 0; i < list.oc(); i++)
			{
				SeS item = list.Nu(i);
				m_targetList.Add(item);
				Set.eR archiveType = Set.h(item.G());
				// Only items whose j() is true, with a non-zero Set.h type, are expanded, and only
				// when the depth is positive or -1.
				if (item.j() && archiveType != 0 && (m_directoryRetrievalDepth > 0 || m_directoryRetrievalDepth == -1))
				{
					string archivePath = item.S();
					try
					{
						// When base.l is set, archivePath moves to a local name under pO.T(). An
						// SMA on it is passed to base.Y.Y, and base.E.Fr runs on a clone of the
						// item; pO.WO on that path runs in the outer finally.
						if (base.l)
						{
							archivePath = pO.T(pO.T(), item.G());
							SMS stream = null;
							try
							{
								stream = new SMA(archivePath, false);
								base.Y.Y(stream);
								base.E.Fr((SeS)item.Clone());
							}
							finally
							{
								if (stream != null)
								{
									stream.yI();
								}
							}
						}
						SIl childList = Sen.K(L);
						GetArchiveFiles(item.S(), archiveType, archivePath, childList, 1);
						m_targetList.T(childList);
					}
					catch (Exception e)
					{
						throw new pS(e);
					}
					finally
					{
						if (base.l)
						{
							pO.WO(archivePath);
						}
					}
				}
			}
		}

		protected internal override void k(SeS target, Set.eR archiveType, string archivePath, string[] paths, int pathIndex, string parentName)
		{
			// When every segment is consumed, all entries are listed from depth 0; otherwise the
			// remaining segments filter the entries.
			if (pathIndex == paths.Length)
			{
				GetArchiveFiles(target.S(), archiveType, archivePath, m_targetList, 0);
				return;
			}
			GetMatchingFiles(archiveType, archivePath, paths, pathIndex, m_targetList, parentName, 0);
		}

		public SIl R()
		{
			SIl result = m_targetList;
			return result;
		}

		private void GetArchiveFiles(string parentName, Set.eR archiveType, string archivePath, SIl targetList, int directoryDepth)
		{
			// Depth 1 from cP against a limit of 0 returns at once; -1 never returns here.
			if (m_directoryRetrievalDepth >= 0 && directoryDepth > m_directoryRetrievalDepth)
			{
				return;
			}
			Set.eF targetManager = m(archivePath, archiveType);
			string extractDirectory = pO.T(pO.T(), pO.w());
			try
			{
				targetManager.BP();
				for (int i = 0; i < targetManager.BQ(); i++)
				{
					string fileName = targetManager.cg(i);
					string targetName = n(parentName, fileName);
					// num is directoryDepth plus the element count of pO.fg minus one. For
					// example, at depth 1 with three elements, num is 3, and a limit of 2 skips
					// the entry.
					int num = directoryDepth + pO.fg(fileName, true, cuB.Y()).Length - 1;
					if (m_directoryRetrievalDepth >= 0 && num > m_directoryRetrievalDepth)
					{
						continue;
					}
					Set.eR archiveType2 = Set.h(fileName);
					if (archiveType2 != 0)
					{
						string entryPath = pO.T(extractDirectory, fileName);
						// Unlike in SRY, an entry resolving outside the working directory is
						// skipped silently rather than raising pS.
						if (!IsInsideDirectory(extractDirectory, entryPath))
						{
							continue;
						}
						targetManager.cZ(extractDirectory);
						targetManager.cX(fileName);
						archivePath = entryPath;
						string path = pO.Y(fileName);
						targetList.Add(new SeS(L.Y(), targetName, path, !fileName.EndsWith(cuB.Y())));
						GetArchiveFiles(targetName, archiveType2, archivePath, targetList, num + 1);
					}
					else if (archiveType != Set.eR.GZIP)
					{
						string path2 = pO.Y(fileName);
						targetList.Add(new SeS(L.Y(), targetName, path2, !fileName.EndsWith(cuB.Y())));
					}
				}
			}
			catch (Exception e)
			{
				throw new pS(e);
			}
			finally
			{
				targetManager.Dispose();
				pO.WC(extractDirectory);
			}
		}

		private void GetMatchingFiles(Set.eR archiveType, string archivePath, string[] paths, int pathIndex, SIl targetList, string parentName, int directoryDepth)
		{
			bool pastEnd = pathIndex > paths.Length;
			// The level is processed unless pathIndex is past the end and the depth exceeds a
			// non-negative limit.
			if (!pastEnd || m_directoryRetrievalDepth < 0 || !(directoryDepth > m_directoryRetrievalDepth))
			{
				Set.eF targetManager = m(archivePath, archiveType);
				string text = pO.T(pO.T(), pO.w());
				try
				{
					targetManager.BP();
					ckS ckS2 = new ckS();
					bool flag = false;
					// Collects the remaining segments into the prefix, stopping after the first
					// one that Set.h marks as a container. With paths {x.zip, d, y.tar, z} and
					// pathIndex 1, the prefix is d, separator, y.tar, flag is true, and pathIndex
					// becomes 3.
					for (; pathIndex < paths.Length; pathIndex++)
					{
						if (ckS2.Y() > 0)
						{
							ckS2.Mg(cuB.Y());
						}
						ckS2.Mg(paths[pathIndex]);
						if (Set.h(paths[pathIndex]) != 0)
						{
							flag = true;
							pathIndex++;
							break;
						}
					}
					// With no container in the segments, a trailing separator makes the prefix
					// match only names under that directory.
					if (!flag)
					{
						ckS2.Mg(cuB.Y());
					}
					for (int i = 0; i < targetManager.BQ(); i++)
					{
						string fileName = targetManager.cg(i);
						// Past the end, every entry matches; that happens when the parent recursed
						// with pathIndex + 1 after all segments were used.
						bool flag2 = pastEnd || fileName.StartsWith(ckS2.ToString());
						if (!flag2)
						{
							continue;
						}
						string targetName = n(parentName, fileName);
						// Depth counts only the elements after the prefix, and it is floored at 0.
						int num = Math.Max(0, directoryDepth + pO.fg(cuZ.l(fileName, ckS2.Y()), true, cuB.Y()).Length - 1);
						if (m_directoryRetrievalDepth >= 0 && num > m_directoryRetrievalDepth)
						{
							continue;
						}
						Set.eR archiveType2 = Set.h(fileName);
						if (archiveType2 != 0)
						{
							string entryPath = pO.T(text, fileName);
							if (!IsInsideDirectory(text, entryPath))
							{
								continue;
							}
							// A nested container is listed itself only when no segments remain and
							// none was a container; it is then searched one level deeper.
							if (!(pathIndex < paths.Length || flag))
							{
								targetList.Add(new SeS(L.Y(), targetName, pO.Y(fileName), !fileName.EndsWith(cuB.Y())));
								num++;
							}
							targetManager.cZ(text);
							targetManager.cX(fileName);
							archivePath = entryPath;
							GetMatchingFiles(archiveType2, archivePath, paths, pathIndex + 1, targetList, targetName, num);
						}
						else
						{
							// A plain entry is listed unless cuZ.U(fileName, prefix) is true.
							bool flag3 = cuZ.U(fileName, ckS2.ToString());
							if (!flag3)
							{
								string path = pO.Y(fileName);
								targetList.Add(new SeS(L.Y(), targetName, path, !fileName.EndsWith(cuB.Y())));
							}
						}
					}
				}
				catch (Exception e)
				{
					throw new pS(e);
				}
				finally
				{
					targetManager.Dispose();
					pO.WC(text);
				}
			}
		}

		private static bool IsInsideDirectory(string directory, string path)
		{
			string baseDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase);
		}
	}
}
