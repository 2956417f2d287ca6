/*
 * Builds the key set used to encrypt protected files. When protection is off, both keys stay null.
 * Otherwise UserKey is 32 fresh random bytes, and MachineKey comes from the decoded key text or,
 * with no text, is derived separately.
 */
using System;

using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider {
	internal class FileProtectionSettings: IResettable {
		public readonly bool IsProtected;
		public readonly byte[] UserKey;
		public readonly byte[] MachineKey;
		public static FileProtectionSettings Default = new FileProtectionSettings(null, false);
		public FileProtectionSettings(String keyText, bool isProtected) {
			IsProtected = isProtected;
			if (!IsProtected) {
				UserKey = null;
				MachineKey = null;
				return;
			}
			UserKey = ConnectionHelper.GenerateRandomBytes(32);
			byte[] keyBytes = null;
			if (StringUtil.vO(keyText) == false) {
				try { keyBytes = StringUtil.Iq(keyText); }
				catch (Exception e) { throw new ArgumentException("The encryption key could not be decoded.", nameof(keyText), e); }
			}
			if (keyBytes == null) {
				byte[] keyMaterial = new byte[] {0, 0, 0, 0, 0, 0, 0};
				byte[] machineKey = null;
				try { machineKey = Cipher.l(StringUtil.xk(keyMaterial), "MACHINE_KEY_PLACEHOLDER"); }
				catch (Exception) {}
				MachineKey = machineKey;
			} else if (keyBytes.Length == 32) {
				MachineKey = keyBytes;
			} else {
				// A key of another length is zero-padded or cut to 32 bytes; for example, 20
				// decoded bytes leave the last 12 as zero.
				MachineKey = new byte[32];
				Clock.U(keyBytes, 0, MachineKey, 0, Math.Min(keyBytes.Length, 32));
			}
		}
		public void ClearValue() {
		}
	}
}
