/*
 * Static helpers for the Odette layer. They turn numeric abort, file-error, notification and
 * command codes into readable text, and format two-digit fields with "99" as the fallback. They
 * also map certificate request names to numbers, reserve temporary file paths under a
 * caller-supplied lock, pick a buffer size from a mode, and delete files quietly. No state is
 * shared between the methods.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider
{
	internal sealed class OdetteTextFormatter
	{
		/// <summary>
		/// Example: 7 gives "07", 11 gives "11", and 0 or 13 gives "99".
		/// </summary>
		public static string FormatMonth(int value)
		{
			if (value >= 1 && value <= 9)
			{
				return "0" + value;
			}
			if (value >= 10 && value <= 12)
			{
				return "" + value;
			}
			return "99";
		}

		/// <summary>
		/// A non-empty message always wins over the code. Codes outside the listed set get the same
		/// text as 99.
		/// </summary>
		public static string GetAbortMessage(int code, string message)
		{
			if (message != null && message.Length > 0)
			{
				return message;
			}
			switch (code)
			{
			case 1:
				return "Command not recognised.";
			case 2:
				return "Protocol violation.";
			case 3:
				return "User code not known.";
			case 4:
				return "Invalid password.";
			case 5:
				return "Local site emergency close down.";
			case 6:
				return "Command contained invalid data.";
			case 7:
				return "Exchange Buffer size error.";
			case 8:
				return "Resources not available.";
			case 9:
				return "Time out.";
			case 10:
				return "Mode or capabilities incompatible.";
			case 11:
				return "Invalid challenge response.";
			case 12:
				return "Secure authentication requirements incompatible.";
			case 99:
				return "Unspecified Abort code.";
			}
			return "Unspecified Abort code.";
		}

		/// <summary>
		/// The ranges 1 to 6 and 10 to 20 are accepted. For example, 5 gives "05", 15 gives "15",
		/// and 8 gives "99".
		/// </summary>
		public static string FormatSequence(int value)
		{
			string result;
			try
			{
				if (value >= 1 && value <= 6)
				{
					result = "0" + value;
				}
				else if (value >= 10 && value <= 20)
				{
					result = "" + value;
				}
				else
				{
					result = "99";
				}
			}
			catch (Exception)
			{
				result = "99";
			}
			return result;
		}

		/// <summary>
		/// Null or empty input becomes "99", which yields "Unspecified reason.". Text that is not a
		/// number is returned unchanged, so "abc" gives "abc". A number with no entry gives an
		/// empty string, so "7" gives "".
		/// </summary>
		public static string ParseFileErrorCode(string code)
		{
			if (code == null || code.Length == 0)
			{
				code = "99";
			}
			string result;
			try
			{
				result = OdetteTextFormatter.GetFileErrorText(int.Parse(code));
			}
			catch (Exception)
			{
				result = code;
			}
			return result;
		}

		public static string GetFileErrorText(int code)
		{
			switch (code)
			{
			case 1:
				return "Invalid filename.";
			case 2:
				return "Invalid destination.";
			case 3:
				return "Invalid origin.";
			case 4:
				return "Storage record format not supported.";
			case 5:
				return "Maximum record length not supported.";
			case 6:
				return "File size is too big.";
			case 10:
				return "Invalid record count.";
			case 11:
				return "Invalid byte count.";
			case 12:
				return "Access method failure.";
			case 13:
				return "Duplicate file.";
			case 14:
				return "File direction refused.";
			case 15:
				return "Cipher suite not supported.";
			case 16:
				return "Encrypted file not allowed.";
			case 17:
				return "Unencrypted file not allowed.";
			case 18:
				return "Compression not allowed.";
			case 19:
				return "Signed file not allowed.";
			case 20:
				return "Unsigned file not allowed.";
			case 99:
				return "Unspecified reason.";
			default:
				return "";
			}
		}

		/// <summary>
		/// This table matches GetFileErrorText and adds codes 21 to 23.
		/// </summary>
		public static string GetExtendedFileErrorText(int code)
		{
			switch (code)
			{
			case 1:
				return "Invalid filename.";
			case 2:
				return "Invalid destination.";
			case 3:
				return "Invalid origin.";
			case 4:
				return "Storage record format not supported.";
			case 5:
				return "Maximum record length not supported.";
			case 6:
				return "File size is too big.";
			case 10:
				return "Invalid record count.";
			case 11:
				return "Invalid byte count.";
			case 12:
				return "Access method failure.";
			case 13:
				return "Duplicate file.";
			case 14:
				return "File direction refused.";
			case 15:
				return "Cipher suite not supported.";
			case 16:
				return "Encrypted file not allowed.";
			case 17:
				return "Unencrypted file not allowed.";
			case 18:
				return "Compression not allowed.";
			case 19:
				return "Signed file not allowed.";
			case 20:
				return "Unsigned file not allowed.";
			case 21:
				return "Invalid file signature.";
			case 22:
				return "File decryption failure.";
			case 23:
				return "File decompression failure.";
			case 99:
				return "Unspecified reason.";
			default:
				return "";
			}
		}

		/// <summary>
		/// Unlike the file-error tables, an unknown code is echoed in the text. For example, 40
		/// gives "Unknown reason(40)".
		/// </summary>
		public static string GetNotificationText(int code)
		{
			switch (code)
			{
			case 3:
				return "User code not known";
			case 4:
				return "Invalid password";
			case 9:
				return "Unspecified reason";
			case 11:
				return "Invalid file name";
			case 12:
				return "Invalid destination";
			case 13:
				return "Invalid origin";
			case 14:
				return "Invalid storage record format.";
			case 15:
				return "Maximum record length not supported.";
			case 16:
				return "File size too big.";
			case 20:
				return "Invalid record count.";
			case 21:
				return "Invalid byte count.";
			case 22:
				return "Access method failure.";
			case 23:
				return "Duplicate file.";
			case 24:
				return "File direction refused.";
			case 25:
				return "Cipher suite not supported.";
			case 26:
				return "Encrypted file not allowed.";
			case 27:
				return "Unencrypted file not allowed.";
			case 28:
				return "Compression not allowed.";
			case 29:
				return "Signed file not allowed.";
			case 30:
				return "Unsigned file not allowed";
			case 31:
				return "File signature not valid.";
			case 32:
				return "File decompression failed.";
			case 33:
				return "File decryption failed.";
			case 34:
				return "File processing failed.";
			case 35:
				return "Not delivered to recipient.";
			case 36:
				return "Not acknowledged by recipient.";
			case 50:
				return "Transmission stopped by the operator.";
			case 90:
				return "File size incompatible with recipient's protocol version.";
			case 99:
				return "Unspecified reason.";
			default:
				return "Unknown reason(" + code + ")";
			}
		}

		/// <summary>
		/// The comparison is exact and case-sensitive. Any other name gives -1, and a null value
		/// throws NullReferenceException.
		/// </summary>
		public static int ParseCertificateRequestType(string value)
		{
			if (value.Equals("ODETTE_CERTIFICATE_REQUEST"))
			{
				return 0;
			}
			if (value.Equals("ODETTE_CERTIFICATE_REPLACE"))
			{
				return 1;
			}
			if (value.Equals("ODETTE_CERTIFICATE_DELIVER"))
			{
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Codes without an entry fall back to their decimal text, so 99 gives "99".
		/// </summary>
		public static string GetCommandName(int command)
		{
			string result = "" + command;
			switch (command)
			{
			case 50:
				result = "SFPA (" + "Start File Positive Answer" + ")";
				break;
			case 51:
				result = "SFNA (" + "Start File Negative Answer" + ")";
				break;
			case 52:
				result = "EFPA (" + "End File Positive Answer" + ")";
				break;
			case 53:
				result = "EFNA (" + "End File Negative Answer" + ")";
				break;
			case 65:
				result = "AUCH (" + "Authentication Challenge" + ")";
				break;
			case 67:
				result = "CDT (" + "Set Credit" + ")";
				break;
			case 68:
				result = "DATA (" + "Data Exchange Buffer" + ")";
				break;
			case 69:
				result = "EERP (" + "End to End Response" + ")";
				break;
			case 70:
				result = "ESID (" + "End Session" + ")";
				break;
			case 72:
				result = "SFID (" + "Start File" + ")";
				break;
			case 73:
				result = "SSRM (" + "Start Session Ready Message" + ")";
				break;
			case 74:
				result = "SECD (" + "Security Change Direction" + ")";
				break;
			case 78:
				result = "NERP (" + "Negative End Response" + ")";
				break;
			case 80:
				result = "RTR (" + "Ready To Receive" + ")";
				break;
			case 82:
				result = "CD (" + "Change Direction" + ")";
				break;
			case 83:
				result = "AURP (" + "Authentication Response" + ")";
				break;
			case 84:
				result = "EFID (" + "End File" + ")";
				break;
			case 88:
				result = "SSID (" + "Start Session" + ")";
				break;
			}
			return result;
		}

		/// <summary>
		/// The lock serializes callers that share syncRoot, so two callers cannot reserve the same
		/// path at once. A placeholder file is created, moved into the directory or renamed to
		/// fileName when those are given, and then deleted. Only the path is returned.
		/// </summary>
		public static string CreateTempFilePath(string directory, string fileName, object syncRoot)
		{
			string result;
			lock (syncRoot)
			{
				FileHandle tempFile = FileHandle.CreateTempFile("ipw", "tmp");
				if (directory.Length > 0)
				{
					// The target keeps the generated name but sits in the requested directory.
					// When SamePath fails, the placeholder is removed before the exception is
					// thrown.
					FileHandle target = new FileHandle(Path.Combine(directory, tempFile.GetName()));
					if (!SystemUtils.SamePath(tempFile, target))
					{
						tempFile.Delete();
						throw new ArchiveException(304, "Failed to create the temporary file \"" + target.GetName() + "\" in the directory \"" + directory + "\".");
					}
					tempFile = target;
				}
				if (fileName.Length > 0)
				{
					// Only the name part of fileName is used, so any directory it contains is
					// dropped.
					fileName = new FileHandle(fileName).GetName();
					FileHandle target = new FileHandle(Path.Combine(tempFile.GetParent(), fileName));
					// Without an explicit directory, a leftover file with that name is removed
					// first, and failures to remove it are ignored.
					if (directory.Length == 0 && target.Exists())
					{
						try
						{
							target.Delete();
						}
						catch (Exception)
						{
						}
					}
					if (!SystemUtils.SamePath(tempFile, target))
					{
						tempFile.Delete();
						throw new ArchiveException(304, "Failed to create the temporary file \"" + target.GetName() + "\" in the directory \"" + directory + "\".");
					}
					tempFile = target;
				}
				string path = tempFile.GetAbsolutePath();
				tempFile.Delete();
				// Without a fileName, the current UTC milliseconds are appended with no separator.
				// This makes the deleted placeholder's path distinct for each call.
				result = ((fileName.Length > 0) ? path : (path + IoUtil.UtcNowMillis()));
			}
			return result;
		}

		/// <summary>
		/// Modes 0 and 1, or the disabled flag, always give 0. Modes 2 and 3 turn a zero size into
		/// 4096. For example, mode 2 with size 0 gives 4096, mode 5 with size 0 gives 0, and mode 3
		/// with size 800 gives 800.
		/// </summary>
		public static int ResolveBufferSize(int mode, bool disabled, int size)
		{
			if (mode == 0 || mode == 1)
			{
				return 0;
			}
			if (disabled)
			{
				return 0;
			}
			if ((mode == 2 || mode == 3) && size == 0)
			{
				return 4096;
			}
			return size;
		}

		/// <summary>
		/// Any error from the delete is swallowed, so a missing or locked file does not stop the
		/// caller.
		/// </summary>
		public static void DeleteFile(string path)
		{
			try
			{
				new FileHandle(path).Delete();
			}
			catch (Exception)
			{
			}
		}
	}
}
