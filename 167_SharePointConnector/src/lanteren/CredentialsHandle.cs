/*
 * Wraps a native security credentials handle and frees it through
 * SecurityBase.FreeCredentialsHandle at most once, on Dispose or from the finalizer. SetParameters
 * records the settings the handle was acquired with, and HasParameters checks a candidate set
 * against them. Equality depends on the handle's two words, not on object identity.
 */
namespace lanteren {
using System;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using nsoftware.SharePoint;



internal sealed class CredentialsHandle : IDisposable {
	public CredentialsHandle(nsoftware.Sys.Internal.Public.SecHandle handle) {
		H = handle;
	}
	~CredentialsHandle() {
		dispose(false);
	}
	public nsoftware.Sys.Internal.Public.SecHandle GetHandle() {
		return H;
	}
	public void Dispose() {
		dispose(true);
		// After the handle is freed here, the finalizer has nothing left to release, so it is
		// skipped.
		GC.SuppressFinalize(this);
	}
	private int protocols;
	private bool firstFlag;
	private bool secondFlag;
	private bool thirdFlag;
	private int cipherStrength;
	private string certificateStore;
	private string certificateSubject;
	private IntPtr certificateContext;
	private nsoftware.Sys.Internal.Public.SecHandle H = null;
	private void dispose(bool disposing) {
		if (!this.disposed && H != null) {
			// Exceptions from freeing are swallowed. The finally clears H, so a later call sees
			// null and does not free again.
			try {
				nsoftware.Sys.Internal.Public.SecurityBase.FreeCredentialsHandle(H);
			} catch (Exception) {
			} finally {
				H = null;
			}
		}
		this.disposed = true;
	}
	private bool disposed = false;
	public override bool Equals(object obj) {
		bool result;
		if ((obj != null) && (obj is CredentialsHandle)) {
			CredentialsHandle other = obj as CredentialsHandle;
			// After disposal H is null, so this instance equals nothing. Two live wrappers match
			// when both dwLower and dwUpper agree.
			if ((H != null) && (other.GetHandle() != null)) {
				result = ((H.dwLower == other.GetHandle().dwLower) && (H.dwUpper == other.GetHandle().dwUpper));
			} else {
				result = false;
			}
		} else {
			result = false;
		}
		return result;
	}
	public override int GetHashCode() {
		int hashCode = base.GetHashCode();
		return hashCode;
	}
	public void SetParameters(int protocolsValue, bool firstValue, bool secondValue, bool thirdValue, int strengthValue, string storeValue, string subjectValue, IntPtr contextValue) {
		protocols = protocolsValue;
		firstFlag = firstValue;
		secondFlag = secondValue;
		thirdFlag = thirdValue;
		cipherStrength = strengthValue;
		certificateStore = storeValue;
		certificateSubject = subjectValue;
		certificateContext = contextValue;
	}
	public bool HasParameters(int protocolsValue, bool firstValue, bool secondValue, bool thirdValue, int strengthValue, string storeValue, string subjectValue, IntPtr contextValue) {
		bool result;
		// Strings match when both are null or when string.Equals is true, which is case-sensitive.
		// The context pointer must be the same address.
		if ((((((((protocols == protocolsValue) && (firstFlag == firstValue)) && (secondFlag == secondValue)) && (thirdFlag == thirdValue)) && (cipherStrength == strengthValue)) && (((certificateStore == null) && (storeValue == null)) || ((certificateStore != null) && certificateStore.Equals(storeValue)))) && (((certificateSubject == null) && (subjectValue == null)) || ((certificateSubject != null) && certificateSubject.Equals(subjectValue)))) && (certificateContext == contextValue)) {
			result = true;
		} else {
			result = false;
		}
		return result;
	}
}

}
