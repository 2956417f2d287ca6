/*
 * Logs on as another Windows user with a password and impersonates that account on the current
 * thread until Revert is called. Impersonate calls Revert first, so only one token and one
 * impersonation context are held at a time.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Codec
{
	internal sealed class UserImpersonator
	{
		/// <summary>
		/// IntPtr.Zero whenever no logon token is held; Revert restores this.
		/// </summary>
		private IntPtr tokenHandle;

		private ChunkReader.ImpersonationHolder holder;

		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Auto)]
		internal static extern bool CloseHandle(IntPtr handle);

		[DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true)]
		public extern static bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

		internal void Impersonate(string userName, string password)
		{
			object domain;
			// Index of the separator in userName, or -1 when the name has no domain part.
			int separatorIndex;
			Revert();
			domain = StringResolver.Decode(6, typeof(PathHelper.LocalizedText), 2007796686, password);
			separatorIndex = StringEquality.IndexOf<string, string>(userName, ConstantLookup.GetString(5, 824807707, 31), 1021, 968);
			// Text before the separator becomes the domain and text after it the user name, so the
			// default domain is replaced only when a separator is present.
			if (separatorIndex > -1)
			{
				domain = Block40.Substring<string>(userName, 0, separatorIndex, 849, 850);
				userName = AbstractRecord.SubstringFrom<string>(userName, separatorIndex + 1, 489, 412);
			}
			LogonUser(userName, (string)domain, password, 3, 0, out this.tokenHandle);
			// A zero token means LogonUser failed, and an exception is thrown before any
			// impersonation starts.
			if (Base64Helpers.AreEqual(this.tokenHandle, IntPtr.Zero, 'ϗ', 'ϼ'))
			{
				throw new nsoftware.Sys.Internal.Public.CSystemException();
			}
			holder.ImpersonationContext = WindowsIdentity.Impersonate(this.tokenHandle);
		}

		/// <summary>
		/// Undoes the impersonation and then releases the token, in that order. Because both fields
		/// are cleared afterwards, a second call does no further work.
		/// </summary>
		internal void Revert()
		{
			if (holder.ImpersonationContext != null)
			{
				NativeCryptoProvider.UndoImpersonation<WindowsImpersonationContext>(holder.ImpersonationContext, 569, 'ɿ');
			}
			holder.ImpersonationContext = null;
			if (CollectionVisitor.CompareHandles(this.tokenHandle, IntPtr.Zero, 530, 'ȉ'))
			{
				CloseHandle(this.tokenHandle);
			}
			this.tokenHandle = IntPtr.Zero;
		}

		public UserImpersonator()
		{
			holder = new ChunkReader.ImpersonationHolder();
			tokenHandle = IntPtr.Zero;
		}

		static UserImpersonator()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static int CompareStrings<T0, T1>(T0 first, T1 second, StringComparison comparison, char key1, short key2)
			where T0: class
			where T1: class
		{
			// Casts both arguments to string and returns string.Compare's sign; the key arguments
			// are unused.
			return string.Compare((string)(object)first, (string)(object)second, comparison);
		}

		internal static bool IsDaylightSavingAt<T0>(T0 zone, DateTime time, int key1, short key2) where T0: TimeZone
		{
			return zone.IsDaylightSavingTime(time);
		}
	}
}
