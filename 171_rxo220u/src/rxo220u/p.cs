/*
 * License-status helpers that hand the real checks to h, V and pO and turn their result codes into
 * caller-facing strings. Q calls h.H, and a nonzero result code, together with any exception
 * message, becomes a failure text in sKey. f and H are shorter forms of Q that supply a default
 * flag or discard the status output. The four-argument J calls h.G and, on success, turns a
 * five-character product code cut from the returned license text into a readable description
 * through DescribeLicense. G, P, v and the one-argument J only forward their argument.
 */
namespace rxo220u {
	using System;

	internal sealed class p {
		/// <summary>
		/// Returns h.u's answer for the value unchanged; no local checks are made.
		/// </summary>
		public static bool G(string sValue) {
			return h.u(sValue);
		}

		/// <summary>
		/// Forwards to h.p with a fixed first argument of 0xe (14) ahead of the value.
		/// </summary>
		public static bool P(string sValue) {
			return h.p(0xe, sValue);
		}

		/// <summary>
		/// The local false flag exists only to fill H's ref parameter; whatever H writes to it is
		/// dropped here.
		/// </summary>
		public static bool f(out string sKey, out int nTrial, ref int nError) {
			var val = false;
			return H(out sKey, out nTrial, ref nError, ref val);
		}

		/// <summary>
		/// Discards Q's bStatus output, so callers of H see only the key, trial count, error and
		/// flag.
		/// </summary>
		public static bool H(out string sKey, out int nTrial, ref int nError, ref bool bFlag) {
			return Q(out sKey, out nTrial, ref nError, ref bFlag, out _);
		}

		/// <summary>
		/// All outputs are reset first so every return path leaves them assigned; nTrial stays 0 in
		/// this method and bFlag is passed through untouched.
		/// </summary>
		public static bool Q(out string sKey, out int nTrial, ref int nError, ref bool bFlag, out bool bStatus) {
			nTrial = 0;
			sKey = "";
			bStatus = false;
			// num receives h.H's result code through its ref parameter; the test below treats 0 as
			// licensed and anything else as failure.
			int num = 0;
			string text = null;
			string text2 = null;
			try {
				// text goes in by ref and also takes the return value; if h.H throws, the
				// assignment is skipped and text keeps whatever h.H wrote through the ref
				// parameter.
				text = h.H(0, null, ref num, ref text, false, false, ref nError, out bStatus);
			} catch (Exception ex) {
				// Only the message is kept; whether the call counts as failed is decided by num
				// alone, not by the exception.
				text2 = ex.Message;
			}

			// Failure path: the exception message, if any, replaces the "[NOT LICENSED]" fallback
			// as the reason, and the reason and the numeric code fill the two placeholders of the
			// format passed to GJ.i.
			if (num != 0) {
				string text3 = "[NOT LICENSED]";
				if (text2 != null) {
					text3 = text2;
				}

				sKey = GJ.i("The license check failed for the following reason: {0}, code: {1}", text3, num.ToString());
				return false;
			}

			// On success the caller gets the raw license text from h.H as sKey, not a description
			// of it.
			sKey = text;
			return true;
		}

		/// <summary>
		/// Outputs get defaults first; nTrial is then handed to h.G by ref, so on return it holds
		/// whatever h.G wrote there.
		/// </summary>
		public static bool J(out string sKey, out bool bDemo, out bool bExtended, out int nTrial) {
			sKey = "";
			nTrial = 0;
			bDemo = false;
			bExtended = false;
			int num = 0;
			string text = null;
			try {
				// Any exception from h.G is ignored, so the branch below depends only on the value
				// num held when the call ended; text may then be null, which DescribeLicense
				// answers with "Unknown license".
				text = h.G(0, null, ref num, ref text, false, false, ref nTrial);
			} catch (Exception) {
			}

			if (num == 0) {
				// The pO.YF check runs first and short-circuits, so pO.WD is only applied to text
				// that passed it; a result starting with "EXPIRING TRIAL" marks the license as
				// extended.
				if (!pO.YF(text) && pO.WD(text).StartsWith("EXPIRING TRIAL")) {
					bExtended = true;
				}

				// sKey gets the readable product description, not the license text itself.
				sKey = DescribeLicense(text);
			} else {
				// On failure bExtended signals only result code 9; any other nonzero code leaves
				// it false.
				bExtended = (num == 9);
				sKey = "NOT LICENSED";
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns V.f's result for the value unchanged.
		/// </summary>
		public static bool v(string sValue) {
			return V.f(sValue);
		}

		/// <summary>
		/// Returns V.T's string for the value unchanged.
		/// </summary>
		public static string J(string sValue) {
			return V.T(sValue);
		}

		/// <summary>
		/// Finds the product code inside the license text: five characters read from offset 5, or
		/// from offset 11 when the text has 'S' or 'Z' at index 6 followed by 'U' at index 7. The
		/// code is then looked up in a table of code and description pairs.
		/// </summary>
		private static string DescribeLicense(string sLicense) {
			int num = 5;
			int num2 = 5;
			// The length guard (more than offset plus length, i.e. at least 11 characters) makes
			// the default read at offset 5 fit; null and empty text skip straight to "Unknown
			// license".
			if (!string.IsNullOrEmpty(sLicense) && sLicense.Length > num + num2) {
				// Entries alternate code then description, so even indexes hold codes and odd
				// indexes their text; 448 entries make 224 pairs, and a code listed twice resolves
				// to its first entry.
				var array = new string[448]
				{
					"ANXRF", "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
					"FNXRF", "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
					"CNXRF", "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
					"AYSTD", "SINGLE DEVELOPER SUBSCRIPTION - INTERNAL DISTRIBUTION",
					"APSTD", "SINGLE DEVELOPER - INTERNAL DISTRIBUTION",
					"AYPRO", "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY FREE",
					"AYENT", "CLOUD SUBSCRIPTION - ENTERPRISE EDITION",
					"SPENT", "SINGLE MACHINE - ENTERPRISE EDITION",
					"SPPRO", "SINGLE MACHINE - PROFESSIONAL EDITION",
					"SPSTD", "SINGLE MACHINE - STANDARD EDITION",
					"SU001", "1 USER LICENSE",
					"SU005", "5 USER LICENSE",
					"SU010", "10 USER LICENSE",
					"SU025", "25 USER LICENSE",
					"SU050", "50 USER LICENSE",
					"SU100", "100 USER LICENSE",
					"SU999", "UNLIMITED USER LICENSE",
					"SPSTR", "SINGLE MACHINE - STARTER EDITION",
					"SYSTR", "SINGLE MACHINE SUBSCRIPTION - STARTER EDITION",
					"AYSTR", "CLOUD SUBSCRIPTION - STARTER EDITION",
					"SYBAS", "SINGLE MACHINE SUBSCRIPTION - BASIC EDITION",
					"SYENT", "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION",
					"SYFRE", "FREE SINGLE MACHINE LICENSE",
					"SYPRO", "SINGLE MACHINE SUBSCRIPTION - PROFESSIONAL EDITION",
					"SYSRV", "SINGLE SERVER SUBSCRIPTION",
					"AYSRV", "SINGLE SERVER CLOUD SUBSCRIPTION",
					"S1SRV", "SINGLE SERVER LICENSE",
					"SYSTD", "SINGLE MACHINE SUBSCRIPTION - STANDARD EDITION",
					"UESUB", "ENTERPRISE SUBSCRIPTION - SINGLE USER",
					"UPSUB", "PROFESSIONAL SUBSCRIPTION - SINGLE USER",
					"VNXRF", "ROYALTY-FREE LICENSE - PERPETUAL RUNTIME",
					"DNXRF", "SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
					"ARF4D", "FOUR DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
					"DRF4D", "FOUR DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
					"SYE01", "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (10 CONNECTIONS)",
					"SYE02", "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (20 CONNECTIONS)",
					"SYE05", "SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (50 CONNECTIONS)",
					"AYE01", "CLOUD SUBSCRIPTION - ENTERPRISE EDITION (10 CONNECTIONS)",
					"AYE02", "CLOUD SUBSCRIPTION - ENTERPRISE EDITION (20 CONNECTIONS)",
					"AYE05", "CLOUD SUBSCRIPTION - ENTERPRISE EDITION (50 CONNECTIONS)",
					"AYPRF", "CLOUD SUBSCRIPTION - PROFESSIONAL EDITION",
					"AYSTA", "CLOUD SUBSCRIPTION - STANDARD EDITION",
					"M1SRV", "CLOUD LICENSE",
					"MYAPT", "FREE 1 PORT SUBSCRIPTION",
					"MYENT", "CLOUD SUBSCRIPTION - ENTERPRISE EDITION",
					"MYPRO", "CLOUD SUBSCRIPTION - PROFESSIONAL EDITION",
					"MYPRT", "FREE 1 AS2 PORT SUBSCRIPTION",
					"SC001", "1 CONNECTION LICENSE",
					"SC002", "2 CONNECTION LICENSE",
					"SC005", "5 CONNECTION LICENSE",
					"SC010", "10 CONNECTION LICENSE",
					"SC025", "25 CONNECTION LICENSE",
					"SC050", "50 CONNECTION LICENSE",
					"SC100", "100 CONNECTION LICENSE",
					"SC999", "UNLIMITED CONNECTION LICENSE",
					"SFREE", "FREE SINGLE MACHINE LICENSE",
					"SH001", "1 HOST LICENSE",
					"SH002", "2 HOST LICENSE",
					"SH005", "5 HOST LICENSE",
					"SH010", "10 HOST LICENSE",
					"SH025", "25 HOST LICENSE",
					"SH050", "50 HOST LICENSE",
					"SH100", "100 HOST LICENSE",
					"SH999", "UNLIMITED HOST LICENSE",
					"SM002", "2 MACHINE LICENSE",
					"SM005", "5 MACHINE LICENSE",
					"SM010", "10 MACHINE LICENSE",
					"SM025", "25 MACHINE LICENSE",
					"SM050", "50 MACHINE LICENSE",
					"SM100", "100 MACHINE LICENSE",
					"SM250", "250 MACHINE LICENSE",
					"SM500", "500 MACHINE LICENSE",
					"SM999", "1000 MACHINE LICENSE",
					"EM002", "2 MACHINE LICENSE",
					"EM005", "5 MACHINE LICENSE",
					"EM010", "10 MACHINE LICENSE",
					"EM025", "25 MACHINE LICENSE",
					"EM050", "50 MACHINE LICENSE",
					"EM100", "100 MACHINE LICENSE",
					"EM250", "250 MACHINE LICENSE",
					"EM500", "500 MACHINE LICENSE",
					"EM999", "1000 MACHINE LICENSE",
					"SN001", "SINGLE SERVER LICENSE - 1 CONNECTION",
					"SN005", "SINGLE SERVER LICENSE - 5 CONNECTIONS",
					"SN010", "SINGLE SERVER LICENSE - 10 CONNECTIONS",
					"SN025", "SINGLE SERVER LICENSE - 25 CONNECTIONS",
					"SN050", "SINGLE SERVER LICENSE - 50 CONNECTIONS",
					"SN100", "SINGLE SERVER LICENSE - 100 CONNECTIONS",
					"SN999", "SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
					"EN001", "SINGLE SERVER LICENSE - 1 CONNECTION",
					"EN005", "SINGLE SERVER LICENSE - 5 CONNECTIONS",
					"EN010", "SINGLE SERVER LICENSE - 10 CONNECTIONS",
					"EN025", "SINGLE SERVER LICENSE - 25 CONNECTIONS",
					"EN050", "SINGLE SERVER LICENSE - 50 CONNECTIONS",
					"EN100", "SINGLE SERVER LICENSE - 100 CONNECTIONS",
					"EN999", "SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
					"SP001", "1 PORT LICENSE",
					"SP002", "2 PORT LICENSE",
					"SP005", "5 PORT LICENSE",
					"SP010", "10 PORT LICENSE",
					"SP025", "25 PORT LICENSE",
					"SP050", "50 PORT LICENSE",
					"SP100", "100 PORT LICENSE",
					"SP999", "UNLIMITED PORT LICENSE",
					"SY001", "1 CONNECTION SUBSCRIPTION",
					"SY002", "2 CONNECTION SUBSCRIPTION",
					"SY005", "5 CONNECTION SUBSCRIPTION",
					"SY010", "10 CONNECTION SUBSCRIPTION",
					"SY025", "25 CONNECTION SUBSCRIPTION",
					"SY050", "50 CONNECTION SUBSCRIPTION",
					"SY100", "100 CONNECTION SUBSCRIPTION",
					"SY999", "UNLIMITED CONNECTION SUBSCRIPTION",
					"SYLSR", "SINGLE MACHINE SUBSCRIPTION - LEGACY STARTER EDITION",
					"SYLSD", "SINGLE MACHINE SUBSCRIPTION - LEGACY STANDARD EDITION",
					"AYLSR", "CLOUD SUBSCRIPTION - LEGACY STARTER EDITION",
					"AYLSD", "CLOUD SUBSCRIPTION - LEGACY STANDARD EDITION",
					"SPLSR", "SINGLE MACHINE - LEGACY STARTER EDITION",
					"SPLSD", "SINGLE MACHINE - LEGACY STANDARD EDITION",
					"MYFRE", "FREE SINGLE SERVER SUBSCRIPTION (CORE EDITION)",
					"MCFRE", "FREE SINGLE SERVER LICENSE (CORE EDITION)",
					"MTAPT", "FREE 1 PORT LICENSE (MFT EDITION)",
					"SY1SV", "SINGLE SERVER SUBSCRIPTION (CORE ENTERPRISE EDITION)",
					"AY1SV", "SINGLE SERVER CLOUD SUBSCRIPTION (CORE ENTERPRISE EDITION)",
					"PY4CP", "4 CPU SUBSCRIPTION (CORE ENTERPRISE EDITION)",
					"SC1SV", "SINGLE SERVER LICENSE (CORE ENTERPRISE EDITION)",
					"AC1SV", "SINGLE SERVER CLOUD LICENSE (CORE ENTERPRISE EDITION)",
					"ST001", "1 CONNECTION LICENSE (MFT EDITION)",
					"ST010", "10 CONNECTION LICENSE (MFT EDITION)",
					"ST999", "UNLIMITED CONNECTION LICENSE (MFT EDITION)",
					"AT001", "1 CONNECTION CLOUD LICENSE (MFT EDITION)",
					"AT010", "10 CONNECTION CLOUD LICENSE (MFT EDITION)",
					"AT999", "UNLIMITED CONNECTION CLOUD LICENSE (MFT EDITION)",
					"SE001", "1 CONNECTION LICENSE (EDI EDITION)",
					"SE010", "10 CONNECTION LICENSE (EDI EDITION)",
					"SE999", "UNLIMITED CONNECTION LICENSE (EDI EDITION)",
					"AE001", "1 CONNECTION CLOUD LICENSE (EDI EDITION)",
					"AE010", "10 CONNECTION CLOUD LICENSE (EDI EDITION)",
					"AE999", "UNLIMITED CONNECTION CLOUD LICENSE (EDI EDITION)",
					"SA001", "1 CONNECTION LICENSE (ENTERPRISE EDITION)",
					"SA010", "10 CONNECTION LICENSE (ENTERPRISE EDITION)",
					"SA025", "25 CONNECTION LICENSE (ENTERPRISE EDITION)",
					"SA100", "100 CONNECTION LICENSE (ENTERPRISE EDITION)",
					"SA999", "UNLIMITED CONNECTION LICENSE (ENTERPRISE EDITION)",
					"AA001", "1 CONNECTION CLOUD LICENSE (ENTERPRISE EDITION)",
					"AA010", "10 CONNECTION CLOUD LICENSE (ENTERPRISE EDITION)",
					"AA999", "UNLIMITED CONNECTION CLOUD LICENSE (ENTERPRISE EDITION)",
					"A1110", "PREMIUM SUPPORT - SINGLE DEVELOPER",
					"A1SUB", "SUBSCRIPTION LICENSE - SINGLE DEVELOPER",
					"A1TPR", "SINGLE TRADING PARTNER ROYALTY-FREE LICENSE",
					"AENTP", "ENTERPRISE LICENSE",
					"AINDI", "INDIE LICENSE",
					"ARFSG", "SINGLE GATEWAY - ROYALTY-FREE",
					"ASITE", "SITE LICENSE",
					"ATEAM", "TEAM LICENSE",
					"ASRRF", "ROYALTY-FREE LICENSE - SERVER DEPLOYMENT",
					"AY001", "1 CONNECTION CLOUD SUBSCRIPTION",
					"AY002", "2 CONNECTION CLOUD SUBSCRIPTION",
					"AY005", "5 CONNECTION CLOUD SUBSCRIPTION",
					"AY010", "10 CONNECTION CLOUD SUBSCRIPTION",
					"AY025", "25 CONNECTION CLOUD SUBSCRIPTION",
					"AY050", "50 CONNECTION CLOUD SUBSCRIPTION",
					"AY100", "100 CONNECTION CLOUD SUBSCRIPTION",
					"AY999", "UNLIMITED CONNECTION CLOUD SUBSCRIPTION",
					"B1CPU", "SINGLE CPU SERVER LICENSE (*)",
					"B2CPU", "TWO CPU SERVER LICENSE (*)",
					"B4CPU", "FOUR CPU SERVER LICENSE (*)",
					"B8CPU", "EIGHT CPU SERVER LICENSE (*)",
					"BXCPU", "SINGLE SERVER LICENSE (UNLIMITED CPUs) (*)",
					"C0000", "SINGLE COMPONENT LICENSE",
					"F0000", "SINGLE COMPONENT LICENSE",
					"P1CPU", "SINGLE CPU SERVER LICENSE",
					"P1DEV", "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
					"P1MAC", "SINGLE WORKSTATION LICENSE",
					"P1TPR", "SINGLE TRADING PARTNER LICENSE",
					"P2CPU", "TWO CPU SERVER LICENSE",
					"P2STD", "BIZTALK STANDARD LICENSE",
					"P4CPU", "FOUR CPU SERVER LICENSE",
					"P8CPU", "EIGHT CPU SERVER LICENSE",
					"PSTRT", "STARTER PACK LICENSE",
					"S1CPU", "SINGLE CPU LICENSE",
					"S1DEV", "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
					"S1DSK", "SINGLE DEVELOPER NO DEPLOYMENT - DESKTOP LICENSE",
					"S1NTR", "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
					"S1MAC", "SINGLE MACHINE LICENSE",
					"S1MER", "SINGLE MERCHANT LICENSE",
					"S1PER", "PERSONAL LICENSE",
					"S1SRG", "SINGLE GATEWAY - SINGLE SERVER",
					"S1SUB", "SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
					"E1SUB", "SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
					"S2SRV", "2 SERVER LICENSE",
					"SR001", "1 USER LICENSE WITH REMOTE ACCESS",
					"SR005", "5 USER LICENSE WITH REMOTE ACCESS",
					"SR010", "10 USER LICENSE WITH REMOTE ACCESS",
					"SR025", "25 USER LICENSE WITH REMOTE ACCESS",
					"SR050", "50 USER LICENSE WITH REMOTE ACCESS",
					"SR100", "100 USER LICENSE WITH REMOTE ACCESS",
					"SR999", "UNLIMITED USER LICENSE WITH REMOTE ACCESS",
					"E1DEV", "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
					"E1NTR", "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
					"E1SRV", "SINGLE SERVER LICENSE",
					"E1DSK", "SINGLE DEVELOPER NO DEPLOYMENT - DESKTOP LICENSE;",
					"E1MAC", "SINGLE MACHINE LICENSE",
					"EM010", "10 MACHINE LICENSE",
					"T1DEV", "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
					"T1NTR", "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
					"T1SRV", "SINGLE SERVER LICENSE",
					"T1DSK", "SINGLE DEVELOPER NO DEPLOYMENT - DESKTOP LICENSE;",
					"T1MAC", "SINGLE MACHINE LICENSE",
					"G1DEV", "SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
					"G1NTR", "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
					"G1SRV", "SINGLE SERVER LICENSE",
					"G1DSK", "SINGLE DEVELOPER NO DEPLOYMENT - DESKTOP LICENSE;",
					"G1MAC", "SINGLE MACHINE LICENSE",
					"S1DWK", "SINGLE DEVELOPMENT WORKSTATION",
					"E1DWK", "SINGLE DEVELOPMENT WORKSTATION",
					"T0000", "SINGLE PROTOCOL LICENSE",
					"G0000", "SINGLE PROTOCOL LICENSE",
					"Y0000", "ONE YEAR SUBSCRIPTION",
					"A1NTR", "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
					"F1NTR", "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
					"C1NTR", "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
					"D1NTR", "SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
					"SSDEV", "SSIS DEVELOPMENT LICENSE",
					"DYSTD", "SINGLE SERVER SUBSCRIPTION"
				};
				int num3 = sLicense.Length;
				// Example: in a text whose characters 6 and 7 are "ZU", the code starts at index
				// 11 instead of 5, so that text needs at least 16 characters for the Substring
				// below.
				if (num3 > 6 && (sLicense[6] == 'S' || sLicense[6] == 'Z') && sLicense[7] == 'U') {
					num = 11;
				}

				// Example: for the 11-character text "0123456789X" with the default offset, text
				// becomes "56789".
				string text = sLicense.Substring(num, num2);
				int num4 = 0;
				// Stepping by 2 compares only the code slots; each code is passed through h.v
				// before a culture-invariant, case-insensitive comparison, and the first match
				// returns the description in the following slot.
				while (num4 < array.Length) {
					if (text.Equals(h.v(array[num4]), StringComparison.InvariantCultureIgnoreCase)) {
						return array[num4 + 1];
					}

					num4 += 2;
				}
			}

			// Reached for null, empty or text of 10 characters or fewer, and for any code that
			// matches no table entry.
			return "Unknown license";
		}
	}
}
