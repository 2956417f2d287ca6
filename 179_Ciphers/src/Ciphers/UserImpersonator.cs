/*
 * Impersonates a Windows account. It logs the account on with LogonUser as a network logon and
 * impersonates the returned token. Revert undoes the impersonation and closes the token. Revert
 * runs before each new logon and from the finalizer, so an instance holds at most one token.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed class UserImpersonator
	{
		private const int LogonNetwork = 3;
		private const int DefaultProvider = 0;

		private DsopHandler.ImpersonationScope scope;

		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Auto)]
		internal static extern bool CloseHandle(IntPtr handle);

		[DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true)]
		public static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

		public UserImpersonator()
		{
			scope = new DsopHandler.ImpersonationScope();
			scope.Token = IntPtr.Zero;
		}

		~UserImpersonator()
		{
			Revert();
		}

		internal void Impersonate(string userName, string password)
		{
			Revert();
			string domain = StringTable.DecodeString(1115147796, 6, userName);
			// If a separator is found, the text before it becomes the domain and the text after it
			// the user name. For example, with the separator at index 4, characters 0–3 form the
			// domain and the user name starts at index 5.
			int separatorIndex = userName.IndexOf(Program.DecryptString(620696350, typeof(TextHelpers.LayoutBlock19), 2, password));
			if (separatorIndex > -1)
			{
				domain = userName.Substring(0, separatorIndex);
				userName = userName.Substring(separatorIndex + 1);
			}
			LogonUser(userName, domain, password, LogonNetwork, DefaultProvider, out scope.Token);
			// A failed logon is detected by a zero token, not by the return value of LogonUser.
			if (scope.Token == IntPtr.Zero)
			{
				throw new CSystemException();
			}
			scope.Impersonation = WindowsIdentity.Impersonate(scope.Token);
		}

		internal void Revert()
		{
			if (scope.Impersonation != null)
			{
				scope.Impersonation.Undo();
			}
			// Resetting both fields makes a repeated Revert do nothing, so the finalizer and
			// Impersonate can both call it.
			scope.Impersonation = null;
			if (scope.Token != IntPtr.Zero)
			{
				CloseHandle(scope.Token);
			}
			scope.Token = IntPtr.Zero;
		}
	}
}
