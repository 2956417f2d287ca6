using System;
using System.IO;
using System.Text;
namespace QueryRewriting
{
	/// <summary>
	/// Log sink that writes to one file and, once its size reaches the limit, rotates it and
	/// deletes the oldest copies beyond the keep count.
	/// </summary>
	internal sealed class RollingFileTarget : BatchingLogSink
	{
		private long m_Length;

		private int m_Keep;

		private long m_Size;

		private long m_CurSize;

		private string fileMask;

		private TextWriter m_Out = null;

		public RollingFileTarget(string fileName, string prefix, long length, int keep, RowValues providerFS) : base(fileName, prefix, providerFS)
		{
			// class constructor for custom file logger with rotation
			this.m_Length = length;
			// A keep count of 1 is raised to 2; zero or negative keeps every rotated file.
			this.m_Keep = ((keep != 1) ? keep : 2);
			this.m_Size = 0L;
			this.m_CurSize = 0L;
			this.fileMask = null;
		}

		protected internal override void OnStart()
		{
			// open file for logging
			lock (BatchingLogSink.SyncRoot)
			{
				if (this.m_Out == null)
				{
					// Opens in append mode, so a restart continues the existing file instead of
					// truncating it.
					this.m_Out = new StreamWriter(Destination, true, Encoding.UTF8);
					ConfigPath configPath = new ConfigPath(Destination);
					// read file content length

					this.m_Size = configPath.GetLength();
					// reset cur size
					this.m_CurSize = 0L;
				}
			}
		}

		protected internal override void WriteEntry(int type, string s, bool flush)
		{
			// output to file

			lock (BatchingLogSink.SyncRoot)
			{
				if (this.m_Out != null && s != null)
				{
					// Rolls before writing, so the line that crosses the limit lands in the new
					// file.
					this.RollIfNeeded();
					this.m_Out.WriteLine(s);
					// count string size

					this.m_CurSize += StringUtil2.GetUtf8Bytes(s).Length;
					// flush when requested or when the unflushed data is larger than the segment size
					if (flush || this.m_CurSize > 512000L)
					{
						this.m_Out.Flush();
						// reset cur size
						this.m_CurSize = 0L;
						// read file content length

						this.m_Size = new ConfigPath(Destination).GetLength();
					}
				}
			}
		}

		protected internal override void OnStop()
		{
			// close file

			lock (BatchingLogSink.SyncRoot)
			{
				if (this.m_Out != null)
				{
					// close file

					this.m_Out.Close();
				}
				// read file content length

				this.m_Size = new ConfigPath(Destination).GetLength();
				// reset cur size
				this.m_CurSize = 0L;
				this.m_Out = null;
			}
		}

		protected internal void RollIfNeeded()
		{
			// A length of zero or less turns rotation off.
			if (this.m_Length <= 0)
			{
				return;
			}
			// The size on disk plus unflushed bytes approximates the full file size.
			if (this.m_CurSize + this.m_Size >= this.m_Length)
			{
				if (this.m_Keep > 0)
				{
					// manage log files
					PurgeOldFiles();
				}
				// close file
				this.OnStop();

				StringUtil2.RotateFile(Destination);
				// prepare log file
				OnStart();
			}
		}

		private void PurgeOldFiles()
		{
			string path = StringUtil2.GetDirectoryName(Destination);
			// get file list

			string[] files = StringUtil2.GetFiles(path, GetPattern());
			DateTime[] times = null;
			int i;
			if (files != null)
			{
				i = files.Length;

				// With i matching files and keep k, deletes the i - k + 1 oldest, leaving k - 1,
				// e.g. 5 files and keep 3 deletes 3.
				if (i >= this.m_Keep)
				{
					times = new DateTime[i];
					// get last write times

					for (int j = 0; j < i; j++)
					{
						// Age is judged by last write time, not access time.
						times[j] = File.GetLastWriteTime(files[j]);
					}
					// compare and sort

					for (int j = 1; j < i; j++)
					{
						for (int k = j; k > 0; k--)
						{
							if (times[k].CompareTo(times[k - 1]) < 0)
							{
								DateTime time = times[k];
								times[k] = times[k - 1];
								times[k - 1] = time;
								string text = files[k];
								files[k] = files[k - 1];
								files[k - 1] = text;

							}
							else
							{
								break;
							}
						}
					}
					// delete files out of date

					for (int j = 0; j <= i - this.m_Keep; j++)
					{
						// delete old files
						StringUtil2.DeleteFile(files[j]);
					}
				}
			}
		}

		/// <summary>
		/// Builds a wildcard mask by turning each dot into "*.", so "app.log" becomes "app*.log"
		/// and matches rotated copies; the result is cached.
		/// </summary>
		private string GetPattern()
		{
			if (this.fileMask == null)
			{
				string value = StringUtil2.GetFileName(Destination);
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < value.Length; i++)
				{
					if ('.' == value[i])
					{
						stringBuilder.Append("*.");
					}
					else
					{
						stringBuilder.Append(value[i]);
					}
				}
				this.fileMask = stringBuilder.ToString();
			}
			return this.fileMask;
		}
	}
}
