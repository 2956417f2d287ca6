/*
 * Static lookups and small utilities for an ODETTE-FTP session. They format months and sequence
 * numbers as two digits and turn abort, file-error and reason codes into English text. They also
 * map certificate request names to codes and back, name command bytes, build temporary file paths,
 * pick a buffer size and delete files quietly. The methods share no state. The text lookups fall
 * back to a fixed string, an empty string or the code itself rather than throwing, and
 * CreateTempFilePath serializes its work on a lock object that the caller supplies.
 */
using System;
using System.IO;

namespace Archiving {
internal sealed class OdetteHelpers {
/// <summary>
/// Values 1 to 9 get a leading zero (5 becomes "05") and 10 to 12 are written as is; any other
/// value, including 0 and negatives, becomes "99".
/// </summary>
public static String FormatMonth (int value)
{
 String t;
 if (value >= 1 && value <= 9) {
  t = "0" + value;
 } else if (value >= 10 && value <= 12) {
  t = value+"";
 } else {
  t = "99";
 }
 return t;
}

/// <summary>
/// A non-empty text argument always wins over the code. Only a null or empty text falls through to
/// the table, where 99 and every unlisted code give the same unspecified message.
/// </summary>
public static String AbortCodeText (int code, String text)
{
 String t;
 if (text != null && text.Length > 0) {
  t = text;
 } else {
  switch (code) {
   case 1 :
    t = "Command not recognised.";
    break;
   case 2 :
    t = "Protocol violation.";
    break;
   case 3 :
    t = "User code not known.";
    break;
   case 4 :
    t = "Invalid password.";
    break;
   case 5 :
    t = "Local site emergency close down.";
    break;
   case 6 :
    t = "Command contained invalid data.";
    break;
   case 7 :
    t = "Exchange Buffer size error.";
    break;
   case 8 :
    t = "Resources not available.";
    break;
   case 9 :
    t = "Time out.";
    break;
   case 10 :
    t = "Mode or capabilities incompatible.";
    break;
   case 11 :
    t = "Invalid challenge response.";
    break;
   case 12 :
    t = "Secure authentication requirements incompatible.";
    break;
   case 99 :
    t = "Unspecified Abort code.";
    break;
   default :
    t = "Unspecified Abort code.";
    break;
  }
 }
 return t;
}

/// <summary>
/// Values 1 to 6 get a leading zero (4 becomes "04") and 10 to 20 are written as is (15 stays
/// "15"); every other value becomes "99".
/// </summary>
public static String FormatSequenceNumber (int value)
{
 String t;
 try {
  if (value >= 1 && value <= 6) {
   t = "0" + value;
  } else if (value >= 10 && value <= 20) {
   t = value+"";
  } else {
   t = "99";
  }
 } catch (Exception) {
  t = "99";
 }
 return t;
}

/// <summary>
/// Null or empty input is treated as "99", which gives "Unspecified reason.". Text that is not an
/// integer, such as "AB", makes Int32.Parse throw and is returned unchanged. A number missing from
/// FileErrorText, such as "7", yields an empty string.
/// </summary>
public static String ParseErrorText (String code)
{
 String t;
 if (code == null || code.Length == 0) {
  code = "99";
 }
 try {
  Int32 value = Int32.Parse(code);
  t = FileErrorText(value);
 } catch (Exception) {
  t = code;
 }
 return t;
}

/// <summary>
/// Unlisted codes such as 7, 8 or 9 return an empty string rather than the text for 99.
/// </summary>
public static String FileErrorText (int code)
{
 String t;
 switch (code) {
  case 1 :
   t = "Invalid filename.";
   break;
  case 2 :
   t = "Invalid destination.";
   break;
  case 3 :
   t = "Invalid origin.";
   break;
  case 4 :
   t = "Storage record format not supported.";
   break;
  case 5 :
   t = "Maximum record length not supported.";
   break;
  case 6 :
   t = "File size is too big.";
   break;
  case 10 :
   t = "Invalid record count.";
   break;
  case 11 :
   t = "Invalid byte count.";
   break;
  case 12 :
   t = "Access method failure.";
   break;
  case 13 :
   t = "Duplicate file.";
   break;
  case 14 :
   t = "File direction refused.";
   break;
  case 15 :
   t = "Cipher suite not supported.";
   break;
  case 16 :
   t = "Encrypted file not allowed.";
   break;
  case 17 :
   t = "Unencrypted file not allowed.";
   break;
  case 18 :
   t = "Compression not allowed.";
   break;
  case 19 :
   t = "Signed file not allowed.";
   break;
  case 20 :
   t = "Unsigned file not allowed.";
   break;
  case 99 :
   t = "Unspecified reason.";
   break;
  default :
   t = "";
   break;
 }
 return t;
}

/// <summary>
/// Same table as FileErrorText plus entries 21 to 23; unlisted codes also return an empty string.
/// </summary>
public static String FileErrorTextExtended (int code)
{
 String t;
 switch (code) {
  case 1 :
   t = "Invalid filename.";
   break;
  case 2 :
   t = "Invalid destination.";
   break;
  case 3 :
   t = "Invalid origin.";
   break;
  case 4 :
   t = "Storage record format not supported.";
   break;
  case 5 :
   t = "Maximum record length not supported.";
   break;
  case 6 :
   t = "File size is too big.";
   break;
  case 10 :
   t = "Invalid record count.";
   break;
  case 11 :
   t = "Invalid byte count.";
   break;
  case 12 :
   t = "Access method failure.";
   break;
  case 13 :
   t = "Duplicate file.";
   break;
  case 14 :
   t = "File direction refused.";
   break;
  case 15 :
   t = "Cipher suite not supported.";
   break;
  case 16 :
   t = "Encrypted file not allowed.";
   break;
  case 17 :
   t = "Unencrypted file not allowed.";
   break;
  case 18 :
   t = "Compression not allowed.";
   break;
  case 19 :
   t = "Signed file not allowed.";
   break;
  case 20 :
   t = "Unsigned file not allowed.";
   break;
  case 21 :
   t = "Invalid file signature.";
   break;
  case 22 :
   t = "File decryption failure.";
   break;
  case 23 :
   t = "File decompression failure.";
   break;
  case 99 :
   t = "Unspecified reason.";
   break;
  default :
   t = "";
   break;
 }
 return t;
}

/// <summary>
/// Unlike the file error tables, an unlisted code is echoed into the text, so 42 gives "Unknown
/// reason(42)".
/// </summary>
public static String ReasonText (int code)
{
 String t;
 switch (code) {
  case 3 :
   t = "User code not known";
   break;
  case 4 :
   t = "Invalid password";
   break;
  case 9 :
   t = "Unspecified reason";
   break;
  case 11 :
   t = "Invalid file name";
   break;
  case 12 :
   t = "Invalid destination";
   break;
  case 13 :
   t = "Invalid origin";
   break;
  case 14 :
   t = "Invalid storage record format.";
   break;
  case 15 :
   t = "Maximum record length not supported.";
   break;
  case 16 :
   t = "File size too big.";
   break;
  case 20 :
   t = "Invalid record count.";
   break;
  case 21 :
   t = "Invalid byte count.";
   break;
  case 22 :
   t = "Access method failure.";
   break;
  case 23 :
   t = "Duplicate file.";
   break;
  case 24 :
   t = "File direction refused.";
   break;
  case 25 :
   t = "Cipher suite not supported.";
   break;
  case 26 :
   t = "Encrypted file not allowed.";
   break;
  case 27 :
   t = "Unencrypted file not allowed.";
   break;
  case 28 :
   t = "Compression not allowed.";
   break;
  case 29 :
   t = "Signed file not allowed.";
   break;
  case 30 :
   t = "Unsigned file not allowed";
   break;
  case 31 :
   t = "File signature not valid.";
   break;
  case 32 :
   t = "File decompression failed.";
   break;
  case 33 :
   t = "File decryption failed.";
   break;
  case 34 :
   t = "File processing failed.";
   break;
  case 35 :
   t = "Not delivered to recipient.";
   break;
  case 36 :
   t = "Not acknowledged by recipient.";
   break;
  case 50 :
   t = "Transmission stopped by the operator.";
   break;
  case 90 :
   t = "File size incompatible with recipient's protocol version.";
   break;
  case 99 :
   t = "Unspecified reason.";
   break;
  default :
   t = "Unknown reason(" + code + ")";
   break;
 }
 return t;
}

/// <summary>
/// Inverse of CertificateRequestName. The three names map to 0, 1 and 2 by exact, case-sensitive
/// comparison and anything else maps to -1; a null name throws NullReferenceException from the
/// Equals call.
/// </summary>
public static int CertificateRequestCode (String name)
{
 int t;
 if (name.Equals("ODETTE_CERTIFICATE_REQUEST")) {
  t = 0;
 } else if (name.Equals("ODETTE_CERTIFICATE_REPLACE")) {
  t = 1;
 } else if (name.Equals("ODETTE_CERTIFICATE_DELIVER")) {
  t = 2;
 } else {
  t = -1;
 }
 return t;
}

/// <summary>
/// Codes outside 0 to 2, including the -1 that CertificateRequestCode returns for an unknown name,
/// give an empty string.
/// </summary>
public static String CertificateRequestName (int code)
{
 String t;
 switch (code) {
  case 0 :
   t = "ODETTE_CERTIFICATE_REQUEST";
   break;
  case 1 :
   t = "ODETTE_CERTIFICATE_REPLACE";
   break;
  case 2 :
   t = "ODETTE_CERTIFICATE_DELIVER";
   break;
  default :
   t = "";
   break;
 }
 return t;
}

/// <summary>
/// The int is compared with character literals, so 73 ('I') selects the SSRM text. t starts as the
/// decimal text of the value, so an unlisted value such as 90 returns "90".
/// </summary>
public static String CommandName (int command)
{
 String t = "" + command;
 switch (command) {
  case 'I' :
   t = "SSRM (Start Session Ready Message)";
   break;
  case 'X' :
   t = "SSID (Start Session)";
   break;
  case 'H' :
   t = "SFID (Start File)";
   break;
  case '2' :
   t = "SFPA (Start File Positive Answer)";
   break;
  case '3' :
   t = "SFNA (Start File Negative Answer)";
   break;
  case 'D' :
   t = "DATA (Data Exchange Buffer)";
   break;
  case 'C' :
   t = "CDT (Set Credit)";
   break;
  case 'T' :
   t = "EFID (End File)";
   break;
  case '4' :
   t = "EFPA (End File Positive Answer)";
   break;
  case '5' :
   t = "EFNA (End File Negative Answer)";
   break;
  case 'F' :
   t = "ESID (End Session)";
   break;
  case 'R' :
   t = "CD (Change Direction)";
   break;
  case 'E' :
   t = "EERP (End to End Response)";
   break;
  case 'N' :
   t = "NERP (Negative End Response)";
   break;
  case 'P' :
   t = "RTR (Ready To Receive)";
   break;
  case 'J' :
   t = "SECD (Security Change Direction)";
   break;
  case 'A' :
   t = "AUCH (Authentication Challenge)";
   break;
  case 'S' :
   t = "AURP (Authentication Response)";
   break;
  default :
   break;
 }
 return t;
}

/// <summary>
/// Holds lockObject for the whole sequence, so callers sharing one lock object never run these
/// steps at the same time. If CollectionUtil.w fails in either step, e() is called on the current
/// helper and EdiException 304 is thrown.
/// </summary>
public static String CreateTempFilePath (String directory, String fileName, Object lockObject)
{
 lock (lockObject) {
  FileHelper current = FileHelper.H("ipw", "tmp");

  // With a non-empty directory, the name from current.D() is combined with that directory and the
  // result becomes the current helper.
  if (directory.Length > 0) {
   FileHelper target = new FileHelper(Path.Combine(directory, current.D()));
   if (!CollectionUtil.w(current, target)) {
    current.e();
    throw new EdiException(304, "Failed to create the temporary file \"" + target.D() + "\" in the directory \"" + directory + "\".");
   }
   current = target;
  }

  // A non-empty fileName is first reduced to new FileHelper(fileName).D() and then combined with
  // current.H(). With no directory, a target for which G() is true gets e() first, and any
  // exception from that is ignored.
  if (fileName.Length > 0) {
   fileName = new FileHelper(fileName).D();
   FileHelper target = new FileHelper(Path.Combine(current.H(), fileName));
   if (directory.Length == 0 && target.G()) {
    try {
     target.e();
    } catch (Exception) {
    }
   }
   if (!CollectionUtil.w(current, target)) {
    current.e();
    throw new EdiException(304, "Failed to create the temporary file \"" + target.D() + "\" in the directory \"" + directory + "\".");
   }
   current = target;
  }

  // The path is read from NM() before e() is called on the helper.
  String path = current.NM();
  current.e();

  // Tab.H() is appended only when no file name was given; with a file name the combined path is
  // returned as is.
  String t = fileName.Length > 0 ? path : path + Tab.H();
  return t;
 }
}

/// <summary>
/// Modes 0 and 1, or disabled set to true, always give 0. Modes 2 and 3 with size 0 default to
/// 4096; every other case returns size unchanged, so mode 4 with size 0 gives 0.
/// </summary>
public static int ResolveBufferSize (int mode, Boolean disabled, int size)
{
 int t;
 if (mode == 0 || mode == 1) {
  t = 0;
 } else if (disabled) {
  t = 0;
 } else if ((mode == 2 || mode == 3) && size == 0) {
  t = 1024 * 4;
 } else {
  t = size;
 }
 return t;
}

/// <summary>
/// Any exception from e() is swallowed, so a failed delete never reaches the caller.
/// </summary>
public static void DeleteFileQuietly (String path)
{
 try {
  new FileHelper(path).e();
 } catch (Exception) {
 }
}
}
} // namespace Archiving
