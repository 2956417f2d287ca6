/*
 * Wraps an SSPI credentials handle, releasing it once through SecurityBase.FreeCredentialsHandle
 * on Dispose or finalization. It also stores the parameters a caller records with SetParameters,
 * so MatchesParameters can tell whether this handle fits a new request. Two wrappers are equal
 * when their handles share the same dwLower and dwUpper values.
 */
using System;
using System.Runtime.CompilerServices;
using nsoftware.Sys.Internal.Public;

namespace Sspi
{
	internal sealed class CredentialsHandle : IDisposable
	{
		public CredentialsHandle(SecHandle _secure)
		{
			this.handle = _secure;
		}

		~CredentialsHandle()
		{
			this.Release(false);
		}

		public SecHandle GetHandle()
		{
			SecHandle t = this.handle;
			return t;
		}

		public void Dispose()
		{
			this.Release(true);
			GC.SuppressFinalize(this);
		}

		private void Release(bool disposing)
		{
			// The body runs at most once: disposed is set on every call, and a null handle skips
			// the free. The disposing argument does not change what happens.
			bool flag = this.disposed || this.handle == null;
			if (!flag)
			{
				try
				{
					try
					{
						// Exceptions from freeing are swallowed so neither Dispose nor the
						// finalizer throws. The finally block still clears the handle.
						SecurityBase.FreeCredentialsHandle(this.handle);
					}
					catch
					{
					}
				}
				finally
				{
					this.handle = null;
				}
			}
			this.disposed = true;
		}

		public override bool Equals(object obj)
		{
			// A wrapper whose handle is null never compares equal to anything, not even to itself.
			bool flag = obj == null || !(obj is CredentialsHandle);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				CredentialsHandle completionCallback = obj as CredentialsHandle;
				bool flag2 = this.handle == null || completionCallback.GetHandle() == null;
				if (flag2)
				{
					result = false;
				}
				else
				{
					result = (this.handle.dwLower == completionCallback.GetHandle().dwLower && this.handle.dwUpper == completionCallback.GetHandle().dwUpper);
				}
			}
			return result;
		}

		public override int GetHashCode()
		{
			int hashCode = base.GetHashCode();
			return hashCode;
		}

		/// <summary>
		/// The values are only stored for later comparison and do not affect the handle.
		/// </summary>
		public void SetParameters(int requirements, bool maxMessageLength, bool endOfRecord, bool correlationId, int supportedCredentialFormats, string realm, string userName, IntPtr overlapped)
		{
			this.requirements = requirements;
			this.maxMessageLength = maxMessageLength;
			this.endOfRecord = endOfRecord;
			this.correlationId = correlationId;
			this.supportedCredentialFormats = supportedCredentialFormats;
			this.realm = realm;
			this.userName = userName;
			this.overlapped = overlapped;
		}

		public bool MatchesParameters(int requirements, bool maxMessageLength, bool endOfRecord, bool correlationId, int supportedCredentialFormats, string realm, string userName, IntPtr overlapped)
		{
			// Strings match when both are null or when string.Equals returns true, and overlapped
			// must be the same pointer value. Every stored field has to match.
			bool result = this.requirements == requirements && this.maxMessageLength == maxMessageLength && this.endOfRecord == endOfRecord && this.correlationId == correlationId && this.supportedCredentialFormats == supportedCredentialFormats && (((this.realm == null && realm == null) || (this.realm != null && this.realm.Equals(realm))) && ((this.userName == null && userName == null) || (this.userName != null && this.userName.Equals(userName)))) && this.overlapped == overlapped;
			return result;
		}

		private SecHandle handle = null;

		private bool disposed = false;

		private int requirements;

		private bool maxMessageLength;

		private bool endOfRecord;

		private bool correlationId;

		private int supportedCredentialFormats;

		private string realm;

		private string userName;

		private IntPtr overlapped;
	}
}
