/*
 * Static helpers with no state of their own: resolving and normalizing paths, reading local file
 * metadata and hashes, formatting dates, mapping status codes to messages, replacing byte patterns
 * and building request packets. ResolvePath relies on NormalizePath, through IsUnderDirectory, to
 * keep results inside a root. CreateEntry, CreateFromBytes and CreateEncoded all begin with
 * CreateCommand's common prefix. CreateEncoded uses HasNonMatchingBytes and ReplaceAllBytes to
 * rewrite line endings in text mode. ParseMetadata and SerializeMetadata share one key-to-field
 * mapping.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Transactions;
using System.Threading;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Globalization;

namespace DataProvider
{
   internal sealed class FileOps
   {
      public static bool CheckAccess(FileHandle file)
      {
         return file.rH();
      }

      /// <summary>
      /// Returns path resolved beneath root, or throws ArchiveException 2001. A root ending in ":"
      /// gets "/" appended, so "C:" becomes "C:/". An IOException from FileHandle.rc is wrapped,
      /// with its cause in the message.
      /// </summary>
      public static string ResolvePath(string root, string path)
      {
         string resolved = path;
         if (IsRootedPath(resolved))
         {
            resolved = StringHelper.ss(resolved, 1);
         }
         if (root.EndsWith(":", StringComparison.Ordinal))
         {
            root += "/";
         }
         FileHandle file = new FileHandle(root, resolved);
         try
         {
            resolved = file.rc();
         }
         catch (System.IO.IOException ex)
         {
            string message = "Could not get canonical path for" + "\"" + path + "\": " + ArchiveException.A(ex);
            throw new ArchiveException(2001, message);
         }
         // IsUnderDirectory returns true for a path outside the directory, so results that left
         // root are rejected. For root "/data", "/data/x" passes while "/data2/x" and "/" throw.
         if (IsUnderDirectory(resolved, root))
         {
            string message = "Specified path is invalid" + " (" + "\"" + path + "\")";
            throw new ArchiveException(2001, message);
         }
         return resolved;
      }

      /// <summary>
      /// Returns true when path is not within directory and false when it is. Both sides are
      /// lowercased with the invariant culture and normalized, so case and "." or ".." segments do
      /// not change the answer.
      /// </summary>
      public static bool IsUnderDirectory(string path, string directory)
      {
         path = NormalizePath(path.ToLower(CultureInfo.InvariantCulture));
         directory = NormalizePath(directory.ToLower(CultureInfo.InvariantCulture));

         if (path.Length < directory.Length)
         {
            return true;
         }
         // Prefix test on whole segments: "/data2" does not count as inside "/data".
         return !(path.StartsWith(directory, StringComparison.Ordinal) && (path.Length == directory.Length
            || directory.EndsWith("/", StringComparison.Ordinal) || path[directory.Length] == '/'));
      }

      /// <summary>
      /// Either separator counts, so "/a" and "\a" are rooted while "C:/a" is not.
      /// </summary>
      public static bool IsRootedPath(string path)
      {
         return path.StartsWith("/", StringComparison.Ordinal) || path.StartsWith("\\", StringComparison.Ordinal);
      }

      public static bool IsExistingDirectory(string path)
      {
         FileHandle file = new FileHandle(path);
         return file.H() && file.rd();
      }

      internal static string CombinePath(string basePath, string path, bool stripRoot)
      {
         // A rooted path is returned as given only when stripRoot is false. Otherwise it is passed
         // through StringHelper.ss and then joined after basePath with a "/".
         if (IsRootedPath(path))
         {
            if (!stripRoot)
            {
               return path;
            }
            path = StringHelper.ss(path, 1);
         }
         if (basePath.EndsWith("/", StringComparison.Ordinal) || basePath.EndsWith("\\", StringComparison.Ordinal))
         {
            basePath = StringHelper.yN(basePath, 0, basePath.Length - 1);
         }
         return basePath + "/" + path;
      }

      /// <summary>
      /// Each path is joined in order with stripRoot set, so rooted entries land after what came
      /// before instead of replacing it; an empty array returns basePath.
      /// </summary>
      internal static string CombinePaths(string basePath, string[] paths)
      {
         for (int index = 0; index < paths.Length; index++)
         {
            basePath = CombinePath(basePath, paths[index], true);
         }
         return basePath;
      }

      /// <summary>
      /// Drops "." segments and resolves each ".." by also dropping the nearest earlier segment
      /// still present. A ".." with none left is just dropped, so the result never climbs above the
      /// root. Segments a, ., b, .., c give "/a/c".
      /// </summary>
      internal static string NormalizePath(string path)
      {
         string[] segments = StringHelper.U(path, "/\\", false, false);
         for (int index = 0; index < segments.Length; index++)
         {
            if (segments[index].Equals("."))
            {
               segments[index] = null;
            }
            else if (segments[index].Equals(".."))
            {
               segments[index] = null;
               for (int previous = index - 1; previous >= 0; previous--)
               {
                  if (segments[previous] != null)
                  {
                     segments[previous] = null;
                     break;
                  }
               }
            }
         }
         return JoinSegments(segments);
      }

      /// <summary>
      /// Each remaining segment gets a leading "/", so the result is rooted and uses forward
      /// slashes whatever separators the input had. "/" stands for the case where no segment
      /// remains.
      /// </summary>
      internal static string JoinSegments(string[] segments)
      {
         TextBuilder2 builder = new TextBuilder2();
         for (int index = 0; index < segments.Length; index++)
         {
            if (segments[index] != null)
            {
               builder.byu("/");
               builder.byu(segments[index]);
            }
         }
         if (builder.I() == 0)
         {
            return "/";
         }
         return builder.d();
      }

      internal static string FormatTimestamp(long milliseconds, string pattern, string fallbackPattern)
      {
         return FormatDate(milliseconds, pattern, fallbackPattern, false);
      }

      /// <summary>
      /// Format precedence is pattern if non-empty, then fallbackPattern if non-null and non-empty,
      /// then a default by year; pattern itself must not be null. Dates in the current year or
      /// later use "MMM dd HH:mm" and earlier ones "MMM dd  yyyy". Both are 12 characters wide, so
      /// columns line up.
      /// </summary>
      internal static string FormatDate(long milliseconds, string pattern, string fallbackPattern, bool utc)
      {
         FlexibleDate now = new FlexibleDate();
         FlexibleDate date = new FlexibleDate(milliseconds);
         string format;
         if (pattern.Length > 0)
         {
            format = pattern;
         }
         else if (fallbackPattern != null && fallbackPattern.Length > 0)
         {
            format = fallbackPattern;
         }
         else if (date.GetYear() >= now.GetYear())
         {
            format = "MMM dd HH:mm";
         }
         else
         {
            format = "MMM dd  yyyy";
         }
         return utc ? date.FormatUtc(format) : date.Format(format);
      }

      internal static bool ApplyFileAttributes(string path, EntryHeader header, int version, bool includeOwner)
      {
         return ApplyMetadata(new FileHandle(path), header, version, includeOwner);
      }

      /// <summary>
      /// Hashes length bytes from offset in reads of at most 4096, never asking for more than
      /// remains: for 10000 the requests are 4096, 4096 and 1808. If the file ends first, length
      /// stays positive and ArchiveException 305 is thrown after the stream is closed. The closing
      /// empty append with true completes the hash.
      /// </summary>
      internal static byte[] ComputeHash(string path, long offset, long length, string algorithm)
      {
         CryptoFacade hash = new CryptoFacade();
         hash.InitHash(algorithm);
         FileReadStream reader = new FileReadStream(path);
         byte[] buffer = new byte[4096];
         int read;
         reader.SeekRelative(offset);
         while ((read = reader.ReadInto(buffer, 0, (int)Math.Min(length, 4096L))) > 0)
         {
            hash.AppendHashDataRange(buffer, 0, read, false);
            length -= read;
         }
         reader.CloseStream();
         if (length > 0L)
         {
            throw new ArchiveException(305, "Failed to calculator hash.");
         }
         hash.AppendHashData(new byte[0], true);
         return hash.GetHashResult();
      }

      /// <summary>
      /// Returns false without touching header when file.H() is false. The rd() branch records
      /// version 2 and mode 493; the other records version 1, mode 420 and the size. For version 3
      /// or lower, 16384 in the first branch or 32768 in the second is also ORed in.
      /// </summary>
      internal static bool ApplyMetadata(FileHandle file, EntryHeader header, int version, bool includeOwner)
      {
         if (!file.H())
         {
            return false;
         }
         int mode;
         if (file.rd())
         {
            header.SetVersion(2);
            mode = 493;
            if (version <= 3)
            {
               mode |= 16384;
            }
         }
         else
         {
            header.SetVersion(1);
            mode = 420;
            if (!file.rN())
            {
               // Clears only the 128 bit: 420 becomes 292, and with version 3 the final mode is
               // 292 | 32768 = 33060.
               mode &= -129;
            }
            if (version <= 3)
            {
               mode |= 32768;
            }
            header.SetSize(file.s());
         }
         header.SetMode(mode);
         long modified = file.W();
         // The same value fills all three times, and its remainder modulo 1000 times 1000000 fills
         // all three extra fields: 1234567 gives 567000000.
         int nanoseconds = (int)((modified % 1000L) * 1000000L);
         header.SetWriteTime(modified);
         header.SetWriteTimeExtra(nanoseconds);
         header.SetChangeTime(modified);
         header.SetChangeTimeExtra(nanoseconds);
         header.SetAccessTime(modified);
         header.SetAccessTimeExtra(nanoseconds);
         if (includeOwner && !ByteConstants.d() && ByteConstants.W())
         {
            try
            {
               FileSecurity security = File.GetAccessControl(file.rP());
               SecurityIdentifier ownerSid = (SecurityIdentifier)security.GetOwner(typeof(SecurityIdentifier));
               string owner = ownerSid.Translate(typeof(NTAccount)).ToString();
               if (owner.Contains("\\"))
               {
                  owner = owner.Substring(owner.IndexOf("\\") + 1);
               }
               SecurityIdentifier groupSid = (SecurityIdentifier)security.GetGroup(typeof(SecurityIdentifier));
               string group = groupSid.Translate(typeof(NTAccount)).ToString();
               if (group.Contains("\\"))
               {
                  group = group.Substring(group.IndexOf("\\") + 1);
               }
               header.SetUserName(owner);
               header.SetGroupName(group);
            }
            catch (Exception)
            {
            }
         }
         return true;
      }

      public static void SetModifiedTime(string path, EntryHeader header)
      {
         FileHandle file = new FileHandle(path);
         long modified = header.GetWriteTime() + header.GetWriteTimeExtra() / 1000000;
         file.W(modified);
      }

      /// <summary>
      /// Entries are split on ";" and matched to header fields by key, mirroring SerializeMetadata.
      /// Unknown keys are ignored, and a repeated key overwrites the earlier value.
      /// </summary>
      public static void ParseMetadata(EntryHeader header, string text)
      {
         string[] entries = StringHelper.U(text, ";", true, false);
         for (int index = 0; index < entries.Length; index++)
         {
            ConfigEntry entry = new ConfigEntry(entries[index]);
            if (entry.KeyIs("MIMEType"))
            {
               header.SetLinkTarget(entry.GetRawValue());
            }
            else if (entry.KeyIs("AllocationSize"))
            {
               header.SetOffset(entry.GetLong());
            }
            else if (entry.KeyIs("ATimeNS"))
            {
               header.SetAccessTimeExtra(entry.GetInt());
            }
            else if (entry.KeyIs("MTimeNS"))
            {
               header.SetWriteTimeExtra(entry.GetInt());
            }
            else if (entry.KeyIs("CreateTimeNS"))
            {
               header.SetChangeTimeExtra(entry.GetInt());
            }
            else if (entry.KeyIs("TextHint"))
            {
               header.SetCompressionMethod(entry.GetInt());
            }
            else if (entry.KeyIs("LinkCount"))
            {
               header.SetAttributes(entry.GetInt());
            }
            else if (entry.KeyIs("UntranslatedName"))
            {
               header.SetHash(entry.GetRawValue());
            }
         }
      }

      /// <summary>
      /// All eight keys are written in a fixed order as key=value, separated by ";" with none after
      /// the last.
      /// </summary>
      public static string SerializeMetadata(EntryHeader header)
      {
         TextBuilder2 builder = new TextBuilder2();
         builder.byu("MIMEType").byu("=").byu(header.GetLinkTarget()).byu(";");
         builder.byu("AllocationSize").byu("=").byu(header.GetOffset()).byu(";");
         builder.byu("ATimeNS").byu("=").byu(header.GetAccessTimeExtra()).byu(";");
         builder.byu("MTimeNS").byu("=").byu(header.GetWriteTimeExtra()).byu(";");
         builder.byu("CreateTimeNS").byu("=").byu(header.GetChangeTimeExtra()).byu(";");
         builder.byu("TextHint").byu("=").byu(header.GetCompressionMethod()).byu(";");
         builder.byu("LinkCount").byu("=").byu(header.GetAttributes()).byu(";");
         builder.byu("UntranslatedName").byu("=").byu(header.GetHash());
         return builder.d();
      }

      /// <summary>
      /// 25 and 26 share a message, and any unlisted code, 4 included, falls to "Server error.".
      /// </summary>
      public static string GetErrorMessage(int status)
      {
         switch (status)
         {
            case 0:
               return "OK";
            case 1:
               return "End of file reached.";
            case 2:
               return "File does not exist.";
            case 3:
               return "Permission denied.";
            case 5:
               return "Bad message received.";
            case 6:
               return "No connection.";
            case 7:
               return "Connection lost";
            case 8:
               return "Operation not supported.";
            case 9:
               return "The handle value was invalid.";
            case 10:
               return "The file path does not exist or is invalid.";
            case 11:
               return "File already exists.";
            case 12:
               return "The file is on read-only media, or the media is write protected.";
            case 13:
               return "The requested operation cannot be completed because there is no" + "media available in the drive.";
            case 14:
               return "Out of space.";
            case 15:
               return "Quota exceeded.";
            case 16:
               return "The principal specified is unknown.";
            case 17:
               return "The file could not be opened because it is locked by another process.";
            case 18:
               return "The directory is not empty.";
            case 19:
               return "The specified file is not a directory.";
            case 20:
               return "The filename is not valid.";
            case 21:
               return "Too many symbolic links.";
            case 22:
               return "The file cannot be deleted.";
            case 23:
               return "One of the parameters was invalid.";
            case 24:
               return "The specified file is a directory.";
            case 25:
            case 26:
               return "The byte range could not be locked.";
            case 27:
               return "An operation was attempted on a file for which a delete operation is pending.";
            case 28:
               return "File is corrupt.";
            case 29:
               return "The specified owner is not valid.";
            case 30:
               return "The specified group is not valid.";
            case 31:
               return "The byte range lock could not be obtained.";
            default:
               return "Server error.";
         }
      }

      /// <summary>
      /// Only a remote root of exactly "\" changes. BuildEntry uses the result to decide whether a
      /// path already starts with the root.
      /// </summary>
      public static string NormalizeRootSeparator(bool isRemote, string rootPath)
      {
         if (isRemote && rootPath.Equals("\\"))
         {
            return "/";
         }
         return rootPath;
      }

      /// <summary>
      /// Local paths go through SystemUtils.CombinePath, then every backslash becomes
      /// AlgorithmRegistry.PathSeparatorText. Remote paths treat null as empty, keep a path
      /// starting with "/" as is, and otherwise join with one "/". For example, "/home" and "a.txt"
      /// give "/home/a.txt", and an empty base gives "a.txt".
      /// </summary>
      public static string ToVirtualPath(bool isRemote, string basePath, string path)
      {
         if (!isRemote)
         {
            string combined = SystemUtils.CombinePath(basePath, path);
            return combined.Replace("\\", AlgorithmRegistry.PathSeparatorText);
         }
         if (basePath == null)
         {
            basePath = "";
         }
         if (path == null)
         {
            path = "";
         }
         if (path.StartsWith("/", StringComparison.Ordinal))
         {
            return path;
         }
         if (basePath.Length > 0 && !basePath.EndsWith("/", StringComparison.Ordinal))
         {
            basePath += "/";
         }
         return basePath + path;
      }

      /// <summary>
      /// True only when both arrays are non-null and non-empty and StringHelper.Ox returns false
      /// for them, so a null or empty array on either side switches CreateEncoded's conversion off.
      /// </summary>
      public static bool HasNonMatchingBytes(byte[] first, byte[] second)
      {
         return first != null && first.Length > 0 && second != null && second.Length > 0 && !StringHelper.Ox(first, second);
      }

      /// <summary>
      /// Each match of pattern is written as replacement and skipped whole, so matches never
      /// overlap. A match must fit inside data, and other bytes are copied one by one.
      /// </summary>
      public static void ReplaceBytes(StreamWrapper output, byte[] data, byte[] pattern, byte[] replacement)
      {
         int index = 0;
         while (index < data.Length)
         {
            bool matches = index + pattern.Length <= data.Length;
            for (int offset = 0; matches && offset < pattern.Length; offset++)
            {
               matches = data[index + offset] == pattern[offset];
            }
            if (matches)
            {
               output.Write(replacement);
               index += pattern.Length;
            }
            else
            {
               output.WriteRange(data, index, 1);
               index++;
            }
         }
      }

      /// <summary>
      /// Only the first length bytes can start a match, though a match may read on to data.Length.
      /// growth tracks the net size change, so the result holds exactly the rewritten bytes: data
      /// 0,1,4 with pattern 1 and replacement 2,3 gives 0,2,3,4, growth 1, length 4.
      /// </summary>
      public static byte[] ReplaceAllBytes(byte[] data, byte[] pattern, byte[] replacement, int length)
      {
         ByteBuffer buffer = new ByteBuffer();
         int index = 0;
         int growth = 0;
         while (index < length)
         {
            bool matches = index + pattern.Length <= data.Length;
            for (int offset = 0; matches && offset < pattern.Length; offset++)
            {
               matches = data[index + offset] == pattern[offset];
            }
            if (matches)
            {
               for (int offset = 0; offset < replacement.Length; offset++)
               {
                  buffer.AppendByte(replacement[offset]);
               }
               growth += replacement.Length - pattern.Length;
               index += pattern.Length;
            }
            else
            {
               buffer.AppendByte(data[index]);
               index++;
            }
         }
         byte[] result = new byte[length + growth];
         IoUtil.CopyRange(buffer.ToArray(), 0, result, 0, result.Length);
         return result;
      }

      /// <summary>
      /// Keeps list ordered by the int at offset 1 of each packet. Priority 2 always goes to the
      /// end. Otherwise the packet is placed after the last item with a lower or equal value, so equal
      /// values keep arrival order.
      /// </summary>
      public static void InsertSorted(PacketBuffer packet, ItemList list)
      {
         if (list.Count == 0)
         {
            list.Add(packet);
            return;
         }
         // Priority 2 is appended with no comparison, like any packet added to an empty list.
         int priority = packet.GetInt32At(1);
         if (priority == 2)
         {
            list.Add(packet);
            return;
         }
         // When the item from StackUtil.q has a value not greater than priority, the packet is
         // appended without a scan.
         PacketBuffer last = (PacketBuffer)StackUtil.q(list);
         if (last.GetInt32At(1) <= priority)
         {
            list.Add(packet);
            return;
         }
         // Scanning back from the second-to-last item finds the rightmost value not greater than
         // priority, and the packet goes right after it. Values 1, 3, 5 with priority 3 put it at
         // index 2; if none qualifies, it goes first.
         for (int index = list.Count - 2; index >= 0; index--)
         {
            PacketBuffer item = (PacketBuffer)list[index];
            if (item.GetInt32At(1) <= priority)
            {
               list.InsertItem(packet, index + 1);
               return;
            }
         }
         list.InsertItem(packet, 0);
      }

      /// <summary>
      /// Each packet starts with an int32 0 and the type byte; every type except 1 gets a second
      /// int32 0.
      /// </summary>
      public static PacketBuffer CreateCommand(byte type)
      {
         PacketBuffer packet = new PacketBuffer();
         packet.WriteInt32(0);
         packet.WriteByte(type);
         if (type != 1)
         {
            packet.WriteInt32(0);
         }
         return packet;
      }

      /// <summary>
      /// overwrite maps to overwriteMode 1 or 0, so BuildEntry's branch for other modes is
      /// reachable only by calling it directly.
      /// </summary>
      public static PacketBuffer CreateEntry(string basePath, string path, int openMode, long resumeOffset, int version, int transferMode, bool overwrite,
         bool isRemote, string rootPath, string encoding)
      {
         return BuildEntry(basePath, path, openMode, resumeOffset, version, transferMode, overwrite ? 1 : 0, isRemote, rootPath, encoding);
      }

      /// <summary>
      /// Builds a type 3 packet: the path, an access int32 picked by openMode for version 5 or
      /// later, the flags int32, then an EntryHeader with version 1 and flags 0. Modes 13, 15, 16
      /// and unlisted ones write no access value. Of these, all but 15 leave flags 0 in the switch.
      /// </summary>
      public static PacketBuffer BuildEntry(string basePath, string path, int openMode, long resumeOffset, int version, int transferMode, int overwriteMode, bool isRemote,
         string rootPath, string encoding)
      {
         string fullPath = path;
         // A path already starting with the normalized root is used as given; anything else goes
         // through ToVirtualPath with basePath.
         if (!fullPath.StartsWith(NormalizeRootSeparator(isRemote, rootPath), StringComparison.Ordinal))
         {
            fullPath = ToVirtualPath(isRemote, basePath, path);
         }
         PacketBuffer packet = CreateCommand((byte)3);
         packet.WriteEncoded(fullPath, encoding);
         int flags = 0;
         switch (openMode)
         {
            case 3:
            case 17:
               if (version >= 5)
               {
                  packet.WriteInt32(129);
               }
               flags = version > 4 ? 2 : 1;
               break;
            case 12:
               if (version >= 5)
               {
                  packet.WriteInt32(258);
               }
               flags = 2;
               break;
            case 4:
            case 14:
            case 18:
               // A positive resumeOffset adds 4, giving 262 instead of 258.
               if (version >= 5)
               {
                  int access = 258;
                  if (resumeOffset > 0L)
                  {
                     access |= 4;
                  }
                  packet.WriteInt32(access);
               }
               // Up to version 4, flags are built from bits: 2, plus 8 when not resuming, plus 16
               // for overwriteMode 1 or 32 for 0. So a fresh overwrite gives 26 and a resume just
               // 2. Later versions use the plain values 1, 0 or 3.
               if (version <= 4)
               {
                  flags = 2;
                  if (resumeOffset == 0L)
                  {
                     flags |= 8;
                     if (overwriteMode == 1)
                     {
                        flags |= 16;
                     }
                     else if (overwriteMode == 0)
                     {
                        flags |= 32;
                     }
                  }
               }
               else
               {
                  if (overwriteMode == 1)
                  {
                     flags = 1;
                  }
                  else if (overwriteMode == 0)
                  {
                     flags = 0;
                  }
                  else
                  {
                     flags = 3;
                  }
               }
               break;
            case 5:
               if (version >= 5)
               {
                  packet.WriteInt32(262);
               }
               flags = version <= 4 ? 14 : 11;
               break;
            case 15:
               flags = 1;
               break;
            case 13:
               break;
            case 16:
               break;
         }
         // Transfer mode 1 adds a bit from version 4 on: 64 for version 4 and 32 for later
         // versions. For version 4 the fresh-overwrite 26 becomes 90.
         if (transferMode == 1 && version >= 4)
         {
            if (version == 4)
            {
               flags |= 64;
            }
            else
            {
               flags |= 32;
            }
         }
         packet.WriteInt32(flags);
         EntryHeader header = new EntryHeader();
         header.SetVersion(1);
         header.SetFlags(0);
         header.WriteTo(packet, version);
         return packet;
      }

      /// <summary>
      /// Fields follow the prefix in this order: length-prefixed handle, int64 offset, int32
      /// length.
      /// </summary>
      public static PacketBuffer CreateFromBytes(byte[] handle, long offset, int length)
      {
         PacketBuffer packet = CreateCommand((byte)5);
         packet.WriteBytesPrefixed(handle);
         packet.WriteInt64(offset);
         packet.WriteInt32(length);
         return packet;
      }

      /// <summary>
      /// In text mode with differing newlines the data is converted first, and the packet length is
      /// the converted length. Conversion reads count bytes from start, and the converted bytes are
      /// written whole.
      /// </summary>
      public static PacketBuffer CreateEncoded(byte[] handle, long offset, byte[] data, int start, int count, int transferMode, byte[] localNewline, byte[] remoteNewline)
      {
         PacketBuffer packet = CreateCommand((byte)6);
         packet.WriteBytesPrefixed(handle);
         packet.WriteInt64(offset);
         if (transferMode == 1 && HasNonMatchingBytes(localNewline, remoteNewline))
         {
            // The slice limits conversion to the count bytes. ReplaceAllBytes' match test reads to
            // the array's end and could otherwise match a pattern running past start + count.
            byte[] slice = new byte[count];
            Array.Copy(data, start, slice, 0, count);
            byte[] converted = ReplaceAllBytes(slice, localNewline, remoteNewline, count);
            // The converted length replaces count because replacement and pattern may differ in
            // size.
            count = converted.Length;
            packet.WriteLengthPrefixed(converted, 0, count);
         }
         else
         {
            packet.WriteLengthPrefixed(data, start, count);
         }
         return packet;
      }
   }

}
