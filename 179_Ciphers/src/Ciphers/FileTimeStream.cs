/*
 * Wraps an ItemWriter, passing serialization and frame reading through to it, and adds static
 * helpers that pick a file time or set a service installer's display name.
 */
using System;
using System.IO;
using System.Security;
using System.ServiceProcess;

using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class FileTimeStream : FrameReader
	{
		internal ItemWriter Writer = new ItemWriter();

		public FileTimeStream()
		{
		}

		[SecuritySafeCritical]
		static FileTimeStream()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public override void Serialize(BerStream output)
		{
			Writer.Serialize(output);
		}

		public override int ReadFrame(byte[] buffer, int offset)
		{
			if (!Completed)
			{
				offset = Writer.ReadFrame(buffer, offset);
				// Completed mirrors the writer's flag, so once the writer finishes, later calls
				// return offset unchanged without touching buffer.
				Completed = Writer.Completed;
			}

			return offset;
		}

		internal sealed class NameHolder
		{
			internal string Name;

			internal NameHolder()
			{
			}
		}

		[SecuritySafeCritical]
		internal static DateTime GetFileTime<T0>(T0 path, short keyA, char keyB) where T0 : class
		{
			DateTime result = new DateTime();
			// keyA XOR keyB picks the time: 50 ^ 5 = 55 gives selector 0, creation time; 50 ^ 10 =
			// 56 gives 1, last write time; any other value returns default(DateTime).
			int selector = (keyA ^ keyB) - 55;

			if (selector == 0)
			{
				result = File.GetCreationTime((string)(object)path);
			}
			else if (selector == 1)
			{
				result = File.GetLastWriteTime((string)(object)path);
			}
			return result;
		}

		[SecuritySafeCritical]
		internal static void SetDisplayName<T0, T1>(T1 installer, T0 displayName, int keyA, short keyB) where T0 : class where T1 : ServiceInstaller
		{
			installer.DisplayName = (string)(object)displayName;
		}
	}
}
