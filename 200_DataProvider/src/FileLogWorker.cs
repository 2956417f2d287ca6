/*
 * Appends queued log lines to a UTF-8 file and rotates the file by size. The base worker's loop
 * calls OpenTarget, then WriteEntry for each message, then CloseTarget, and each of these takes
 * the lock shared by all workers. WriteEntry adds the bytes not yet flushed to the length on disk,
 * so rotation can start before a flush. On rotation, the oldest backups matching the file's name
 * pattern are deleted, the file is rolled over, and it is reopened.
 */
using System;
using System.IO;
using System.Text;

namespace DataProvider
{
	internal sealed class FileLogWorker : LogWorker
	{
		private long maxSize;
		private int maxFiles;
		private long fileLength;
		private long pendingBytes;
		private string backupPattern;
		private TextWriter writer = null;

		public FileLogWorker(string sourceName, string targetPath, long maxSize, int maxFiles, TypeMappingList queue) : base(sourceName, targetPath, queue)
		{
			this.maxSize = maxSize;
			// A limit of 1 becomes 2, and other values are kept; 0 or less means backups are never
			// pruned.
			this.maxFiles = maxFiles == 1 ? 2 : maxFiles;
			fileLength = 0L;
			pendingBytes = 0L;
		}

		protected internal override void OpenTarget()
		{
			lock (LogWorker.SyncRoot)
			{
				if (writer == null)
				{
					writer = new StreamWriter(TargetPath, true, Encoding.UTF8);
					// The file is opened for append, so it may already hold data, and the starting
					// length is read from disk.
					fileLength = new PathSeparators(TargetPath).Length();
					pendingBytes = 0L;
				}
			}
		}

		protected internal override void WriteEntry(int level, string message, bool isLast)
		{
			lock (LogWorker.SyncRoot)
			{
				if (writer != null && message != null)
				{
					// Rotation is checked before the line is written, so the line that crosses the
					// limit still lands in the old file and the next write rotates.
					RotateIfNeeded();
					writer.WriteLine(message);
					pendingBytes += StringUtil.GetBytes(message).Length;
					// Flushes at the end of each batch or once more than 512000 bytes are
					// buffered, then resyncs the length from disk.
					if (isLast || pendingBytes > 512000L)
					{
						writer.Flush();
						pendingBytes = 0L;
						fileLength = new PathSeparators(TargetPath).Length();
					}
				}
			}
		}

		protected internal override void CloseTarget()
		{
			lock (LogWorker.SyncRoot)
			{
				if (writer != null)
				{
					writer.Close();
				}
				fileLength = new PathSeparators(TargetPath).Length();
				pendingBytes = 0L;
				writer = null;
			}
		}

		protected internal void RotateIfNeeded()
		{
			// Example: maxSize 1000, a 900-byte file and 150 pending bytes give 1050 >= 1000, so
			// the file rotates. A maxSize of 0 or less turns rotation off.
			if (maxSize > 0L && pendingBytes + fileLength >= maxSize)
			{
				if (maxFiles > 0)
				{
					DeleteOldBackups();
				}
				// CloseTarget and OpenTarget take SyncRoot again, which Monitor allows because
				// WriteEntry already holds it.
				CloseTarget();
				StringUtil.RollOver(TargetPath);
				OpenTarget();
			}
		}

		private void DeleteOldBackups()
		{
			string directory = StringUtil.GetDirectory(TargetPath);
			string[] files = StringUtil.ListFiles(directory, GetBackupPattern());
			if (files == null)
			{
				return;
			}
			int count = files.Length;
			// Pruning starts only once at least maxFiles backups exist.
			if (count < maxFiles)
			{
				return;
			}
			DateTime[] accessTimes = new DateTime[count];
			for (int i = 0; i < count; i++)
			{
				accessTimes[i] = File.GetLastWriteTime(files[i]);
			}
			// Insertion sort by last write time, oldest first, with the file names kept in step.
			for (int i = 1; i < count; i++)
			{
				for (int j = i; j > 0 && accessTimes[j].CompareTo(accessTimes[j - 1]) < 0; j--)
				{
					DateTime time = accessTimes[j];
					accessTimes[j] = accessTimes[j - 1];
					accessTimes[j - 1] = time;
					string file = files[j];
					files[j] = files[j - 1];
					files[j - 1] = file;
				}
			}
			// After sorting, this deletes count - maxFiles + 1 of the oldest files and leaves
			// maxFiles - 1; for example, 5 backups with maxFiles 3 delete indices 0 to 2.
			for (int k = 0; k <= count - maxFiles; k++)
			{
				StringUtil.DeleteFile(files[k]);
			}
		}

		private string GetBackupPattern()
		{
			// Built once and cached. Each '.' becomes "*.", so "app.log" gives "app*.log", which
			// matches names with extra text before each dot.
			if (backupPattern == null)
			{
				string fileName = StringUtil.GetFileName(TargetPath);
				SqlBuilder pattern = new SqlBuilder();
				for (int i = 0; i < fileName.Length; i++)
				{
					if (fileName[i] == '.')
					{
						pattern.Append("*.");
					}
					else
					{
						pattern.Append(fileName[i]);
					}
				}
				backupPattern = pattern.ToString();
			}
			return backupPattern;
		}
	}
}
