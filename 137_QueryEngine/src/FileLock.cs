/*
 * Keeps a token in one file, read by GetValue and written by SetValue, and uses a companion path
 * ending in ".lock" in SetNumber and Remove. The lockName arguments are ignored, and Exists always
 * reports true.
 */
using System;

namespace QueryEngine
{
	internal sealed class FileLock : IStringSettings
	{
		internal FileLock(string file)
		{
			this.filePath = file;
		}

		private string GetLockPath()
		{
			return this.filePath + ".lock";
		}

		private void EnsureDirectory()
		{
			string directory = new ConnectionStringBuilder(this.filePath).B();
			if (!StringUtil.wF(directory))
			{
				ConnectionStringBuilder builder = new ConnectionStringBuilder(directory);
				if (!builder.M())
				{
					builder.z();
				}
			}
		}

		public bool Exists(string name)
		{
			return true;
		}

		public string GetValue(string name)
		{
			string text;
			// Returns null unless StringUtil.Q accepts the path; otherwise the file is read at
			// level 2.
			if (!StringUtil.Q(this.filePath))
			{
				text = null;
			}
			else
			{
				text = ProtectedFile.ReadProtectedText(ProtectionSettings.Default, this.filePath, 2);
			}
			return text;
		}

		public void SetNumber(string lockName, int lockTimeout)
		{
			this.EnsureDirectory();
			string text = this.GetLockPath();
			string filter = StringUtil.S((string)null, this.filePath);
			long num = ByteCopy.R();
			long num2 = ByteCopy.R() + (long)lockTimeout;
			// If StringUtil.j for the lock path is below the start value minus lockTimeout, the
			// path is passed to StringUtil.n before the loop.
			if (StringUtil.j(text) < num - (long)lockTimeout)
			{
				StringUtil.n(text);
			}
			// Each pass calls StringUtil.W with LockObject and 50. Both reset branches move the
			// window to lockTimeout past the current ByteCopy.R() value; only the third branch
			// retries StringUtil.S.
			while (filter.Equals(""))
			{
				StringUtil.W(FileLock.LockObject, 50, true);
				long num3 = ByteCopy.R();
				if (StringUtil.j(text) > num)
				{
					num = num3;
					num2 = ByteCopy.R() + (long)lockTimeout;
				}
				else if (num3 > num2)
				{
					StringUtil.n(text);
					num = num3;
					num2 = ByteCopy.R() + (long)lockTimeout;
				}
				else
				{
					filter = StringUtil.S((string)null, this.filePath);
				}
			}
		}

		public void SetValue(string lockName, string token)
		{
			this.EnsureDirectory();
			// Writes at level 2 without append, so no newline is added after the token.
			ProtectedFile.WriteUtf8ProtectedText(ProtectionSettings.Default, token, this.filePath, 2, false);
		}

		public void Remove(string lockName)
		{
			string text = this.GetLockPath();
			StringUtil.n(text);
		}

		private string filePath;

		private static readonly object LockObject = new object();
	}
}
