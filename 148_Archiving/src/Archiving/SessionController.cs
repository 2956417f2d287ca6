/*
 * Coordinates one SSH session that can carry an interactive shell, an exec command, an SCP
 * transfer or an SFTP channel, with the integer channelType choosing which one the public
 * operations use (0 shell, 1 exec, 2 SCP, 3 SFTP, as GetChannelTypeName shows). Named settings
 * arrive through ApplyConfigurationValue, which reads a value back or writes it into the matching
 * channel object; some names start actions instead. Each action checks the channel type with
 * RequireChannelType and then calls RunOperation, which, under the syncRoot lock, connects on
 * demand, opens the SFTP channel when needed and dispatches on a numeric operation code.
 * Operations that return a request id are kept in pendingCommands until a Notify method removes
 * the id, and every result, listing or progress report goes to eventSink only when one is
 * attached.
 */
using System;
using System.Collections;

namespace Archiving
{
   internal sealed partial class SessionController:SessionBase,ISessionControl
   {
   /// <summary>
   /// Reads the closing flag, which CloseSession sets once, under syncRoot, for SCP sessions.
   /// </summary>
   public bool IsClosing()
   {
       bool isClosing = closing;
       return isClosing;
   }
   /// <summary>
   /// Ids are this instance's hash code, a dot and the counter, which is raised first. With a hash
   /// code of 4711 the first two calls give "4711.1" and "4711.2".
   /// </summary>
   public string NextRequestId()
   {
       requestCounter++;
       string requestId=GetHashCode()+"."+requestCounter;
       return  requestId;
   }
   /// <summary>
   /// Resets the SSH connection and all channels to a state where it can be reused to open a new connection.
   /// </summary>
   public override void ResetAll()
   {
       // The base session is reset before the four channel objects. Those objects stay the same
       // instances and are reset in place, not replaced.
       base.ResetAll();
       shellChannel.ResetChannel();
       execChannel.ResetChannel();
       scpCommand.ResetState();
       sftpChannel.ResetChannel();
   }
   /// <summary>
   /// Access SFTP connection properties.
   /// </summary>
   protected internal override string ApplyConfigurationValue(ConfigItem item)
   {
       // Settings are matched by name in one long else-if chain. A query returns the current value
       // as text, and a set stores it and reaches the final empty-string return. A name not
       // matched here goes on down the chain to the base class, and so does a query-only name used
       // as a set, or the reverse.
       if(item.Is("ShellPrompt"))
       {
          if(item.IsQuery())
          {
             // The prompt is held as bytes, so ByteConverter converts it to and from a string on
             // each read and write.
             return ByteConverter.BytesToString(shellChannel.GetShellPrompt());
          }
          shellChannel.SetShellPrompt(ByteConverter.StringToBytes(item.GetValue()));
       } else if(item.Is("ShellPromptExpression"))
       {
          if(item.IsQuery())
          {
             return shellChannel.GetShellPromptPattern();
          }
          shellChannel.SetShellPromptPattern(item.GetValue());
       } else if(item.Is("UseTerminal"))
       {
          if(item.IsQuery())
          {
             // Terminal settings apply only to shell (0) and exec (1). With SCP or SFTP selected,
             // a query matches neither return and the set branches skip too, so the call returns
             // an empty string and changes nothing.
             if(channelType==0)
                return string.Empty+(shellChannel.IsPtyEnabled());
             if(channelType==1)
                return string.Empty+(execChannel.IsPtyEnabled());
          }
          if(channelType==0)
             shellChannel.SetPtyEnabled(item.GetBool());
          if(channelType==1)
             execChannel.SetPtyEnabled(item.GetBool());
       } else if(item.Is("TerminalType"))
       {
          if(item.IsQuery())
          {
             if(channelType==0)
                return shellChannel.GetTerminalType();
             if(channelType==1)
                return execChannel.GetTerminalType();
          }
          if(channelType==0)
             shellChannel.SetTerminalType(item.GetString());
          if(channelType==1)
             execChannel.SetTerminalType(item.GetString());
       } else if(item.Is("ExtraUserPrompt"))
       {
          if(item.IsQuery())
          {
             return ByteConverter.BytesToString(shellChannel.GetExitCode());
          }
          shellChannel.SetUserPrompt(ByteConverter.StringToBytes(item.GetValue()));
       } else if(item.Is("ExtraUser"))
       {
          if(item.IsQuery())
          {
             return ByteConverter.BytesToString(shellChannel.GetUserResponse());
          }
          shellChannel.SetUserResponse(ByteConverter.StringToBytes(item.GetValue()));
       } else if(item.Is("ExtraPasswordPrompt"))
       {
          if(item.IsQuery())
          {
             return ByteConverter.BytesToString(shellChannel.IsRequestReply());
          }
          shellChannel.SetPasswordPrompt(ByteConverter.StringToBytes(item.GetValue()));
       } else if(item.Is("ExtraPassword"))
       {
          if(item.IsQuery())
          {
             return ByteConverter.BytesToString(shellChannel.GetTerminalHeight());
          }
          shellChannel.SetPasswordResponse(ByteConverter.StringToBytes(item.GetValue()));
       } else if(item.Is("UpdateTerminalSize") && item.IsQuery())
       {
          // Acts only as a query, and only when the shell has a pseudo-terminal enabled. The shell
          // channel is opened first if needed, then its current width, height and TerminalUsePixel
          // flag are sent as a window change.
          if(shellChannel.IsPtyEnabled())
          {
             if(!shellChannel.IsOpen())
                shellChannel.OpenChannel(this);
             SendWindowChange(shellChannel, shellChannel.GetTerminalWidth(), ((SessionChannel)shellChannel).GetTerminalHeight(), ((SessionChannel)shellChannel).IsRequestReply());
          }
       } else if(item.Is("StripANSI"))
       {
          if(item.IsQuery())
          {
             // Reports True whenever any response filter is set. Enabling installs a new
             // DefaultTerminal filter each time, and disabling removes the filter.
             return (shellChannel.GetResponseFilter()!=null?"True":"False");
          }
          if(item.GetBool())
          {
             shellChannel.SetResponseFilter(new DefaultTerminal());
          } else
          {
             shellChannel.SetResponseFilter(null);
          }
       } else if(item.Is("CommandEOL"))
       {
          SessionChannel selected;
          // Any channel type other than 0 selects the exec channel here, including SCP and SFTP.
          if(channelType!=0)
          {
             selected=execChannel;
          } else
          {
             selected=shellChannel;
          }
          SessionChannel channel = selected;
          if(item.IsQuery())
          {
             return channel.GetLineTerminator();
          }
          channel.SetLineTerminator(item.GetValue());
       } else if(item.Is("TerminalModes"))
       {
          if(item.IsQuery())
          {
             // Stored modes are read as one opcode byte followed by an int value, repeated until
             // an opcode of 0. For example, opcode 53 with value 1, then opcode 0, becomes the
             // text "53=1".
             TerminalModeSet modes=new TerminalModeSet(shellChannel.GetModes());
             byte opcode;
             EscapingBuilder text=new EscapingBuilder();

             while ((opcode=modes.ReadByte())!=0)
             {
                // The comma goes only between pairs, so one pair gives no leading or trailing
                // comma.
                if(text.Length()>0)
                   text.Append(",");
                text.Append(string.Empty+opcode+"="+modes.ReadInt());
             }

             return text.GetText();
          }
          // Parsing mirrors the query format: "53=1,128=9600" writes opcode 53, int 1, opcode 128,
          // int 9600 and then a terminating 0. A pair whose code is 0 ends the list early.
          // byte.Parse throws for a code that is not a number from 0 to 255, and int.Parse throws
          // for a value that is not an integer.
          string[] pairs=ByteConverter.Split(item.GetValue(),",",true);
          TerminalModeSet encoded=new TerminalModeSet();

          for(int i1=0; i1<pairs.Length; i1++)
          {
             string[] parts=ByteConverter.Split(pairs[i1],"=",true);
             byte modeCode=byte.Parse(parts[0]);

             if(modeCode==0)
             {
                break;
             }
             encoded.WriteByte(modeCode);
             encoded.WriteInt(int.Parse(parts[1]));
          }
          // The 0 terminator is written after an early break as well, so the stored modes end the
          // way the query loop expects.
          encoded.WriteByteValue(0);
          shellChannel.SetModes(encoded.ToArray());
       } else if(item.Is("EncodedTerminalModes"))
       {
          if(item.IsQuery())
          {
             // Unlike TerminalModes, these are the raw encoded mode bytes of the selected shell or
             // exec channel, converted directly to and from a string.
             if(channelType==0)
                return ByteConverter.BytesToString(shellChannel.GetModes());
             if(channelType==1)
                return ByteConverter.BytesToString(execChannel.GetModes());
          }
          if(channelType==0)
             shellChannel.SetModes(ByteConverter.StringToBytes(item.GetValue()));
          if(channelType==1)
             execChannel.SetModes(ByteConverter.StringToBytes(item.GetValue()));
       } else if(item.Is("TerminalWidth"))
       {
          if(item.IsQuery())
          {
             if(channelType==0)
                return string.Empty+(shellChannel.GetTerminalWidth());
             if(channelType==1)
                return string.Empty+(execChannel.GetTerminalWidth());
          }
          if(channelType==0)
             shellChannel.SetTerminalWidth(item.GetInt());
          if(channelType==1)
             execChannel.SetTerminalWidth(item.GetInt());
       } else if(item.Is("TerminalHeight"))
       {
          if(item.IsQuery())
          {
             if(channelType==0)
                return string.Empty+(((SessionChannel)shellChannel).GetTerminalHeight());
             if(channelType==1)
                return string.Empty+(execChannel.GetTerminalHeight());
          }
          if(channelType==0)
             shellChannel.SetTerminalHeight(item.GetInt());
          if(channelType==1)
             execChannel.SetTerminalHeight(item.GetInt());
       } else if(item.Is("TerminalUsePixel"))
       {
          if(item.IsQuery())
          {
             // TerminalUsePixel lives in the channel's request-reply flag, the same flag
             // UpdateTerminalSize sends along with width and height.
             if(channelType==0)
                return string.Empty+(((SessionChannel)shellChannel).IsRequestReply());
             if(channelType==1)
                return string.Empty+(execChannel.IsRequestReply());
          }
          if(channelType==0)
             shellChannel.SetRequestReply(item.GetBool());
          if(channelType==1)
             execChannel.SetRequestReply(item.GetBool());
       } else if(item.Is("StdInFile") && !item.IsQuery())
       {
          SessionChannel selected;
          // Set only. Like CommandEOL, any type other than 0 routes the standard-input path to the
          // exec channel.
          if(channelType!=0)
          {
             selected=execChannel;
          } else
          {
             selected=shellChannel;
          }
          SessionChannel channel=selected;
          channel.SetStdInPath(item.GetValue());
       } else if(item.Is("CommandHasExited") && item.IsQuery())
       {
          // Query only. Reports the exec channel's closed state as True or False.
          return string.Empty+(execChannel.IsClosed());
       } else if(item.Is("CloseStdIn"))
       {
          try
          {
             // Blocks until the exec command exits. FlushEvents is in finally, so queued events
             // are still delivered when the wait throws.
             execChannel.WaitForExit();
          }
          finally
          {
             FlushEvents();
          }
       } else if(item.Is("RecursiveMode"))
       {
          if(item.IsQuery())
          {
             // SCP settings are stored on scpCommand whatever channelType is selected, and take
             // effect once SCP is used.
             return string.Empty+(scpCommand.IsRecursive());
          }
          scpCommand.SetRecursive(item.GetBool());
       } else if(item.Is("DirectoryPermissions"))
       {
          if(item.IsQuery())
          {
             return scpCommand.GetDirectoryMode();
          }
          scpCommand.SetDirectoryMode(item.GetValue());
       } else if(item.Is("IgnoreWarning"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(scpCommand.IsContinueOnError());
          }
          scpCommand.SetContinueOnError(item.GetBool());
       } else if(item.Is("ServerResponseWindow"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(scpCommand.GetTimeout());
          }
          scpCommand.SetTimeout(item.GetInt());
       } else if(item.Is("LastModifiedTime") && item.IsQuery())
       {
          // These two values are read-only. A set of either name falls through to the base class.
          return scpCommand.GetModifiedTime();
       } else if(item.Is("LastAccessedTime") && item.IsQuery())
       {
          return scpCommand.GetAccessTime();
       } else if(item.Is("PreserveFileTime"))
       {
          if(item.IsQuery())
          {
             // SCP and SFTP keep separate preserve-time flags. With shell or exec selected,
             // nothing is read or written and the result is an empty string.
             if(channelType==2)
                return string.Empty+(scpCommand.IsPreserveTimes());
             if(channelType==3)
                return string.Empty+(sftpChannel.IsPreserveFileTime());
          }
          if(channelType==2)
            scpCommand.SetPreserveTimes(item.GetBool());
          if(channelType==3)
            sftpChannel.SetPreserveFileTime(item.GetBool());
       } else if(item.Is("FileTimeFormat"))
       {
          if(item.IsQuery())
          {
             return sftpChannel.GetFileTimeFormat();
          }
          sftpChannel.SetFileTimeFormat(item.GetString());
       } else if(item.Is("TransferMode"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.GetTransferMode());
          }
          sftpChannel.SetTransferMode(item.GetInt());
       } else if(item.Is("DisableRealPath"))
       {
          if(item.IsQuery())
          {
             // The setting is the inverse of the channel's real-path flag. Setting True turns
             // real-path off, and the query negates the flag back.
             return string.Empty+(!sftpChannel.IsRealPathEnabled());
          }
          sftpChannel.SetRealPathEnabled(!item.GetBool());
       } else if(item.Is("MaxFileData"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.GetMaxFileData());
          }
          sftpChannel.SetMaxFileData(item.GetInt());
       } else if(item.Is("ProtocolVersion"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.GetProtocolVersion());
          }
          sftpChannel.SetProtocolVersion(item.GetInt());
       } else if(item.Is("IgnoreFileMaskCasing"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.IsIgnoreFileMaskCasing());
          }
          sftpChannel.SetIgnoreFileMaskCasing(item.GetBool());
       } else if(item.Is("TransferredDataLimit"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.GetTransferredDataLimit());
          }
          sftpChannel.SetTransferredDataLimit(item.GetLong());
       }else if(item.Is("ResetRemotePath"))
       {
          if(item.IsQuery())
          {
             return sftpChannel.GetRemotePath();
          }
          sftpChannel.SetRemotePath(item.GetValue());
       } else if(item.Is("LocalEOL"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.GetLocalEol());
          }
          sftpChannel.SetLocalEol(item.GetString());
       } else if(item.Is("ServerEOL"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.GetServerEol());
          }
          sftpChannel.SetServerEol(item.GetString());
       } else if(item.Is("RealTimeUpload"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.IsRealTimeUpload());
          }
          sftpChannel.SetRealTimeUpload(item.GetBool());
       } else if(item.Is("RealTimeUploadAgeLimit"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.GetRealTimeUploadAgeLimit());
          }
          sftpChannel.SetRealTimeUploadAgeLimit(item.GetInt());
       } else if(item.Is("IgnoreEntries"))
       {
          if(item.IsQuery())
          {
             // The ignore list is replaced as a whole on each set. HandleListEntry compares each
             // listed name against it.
             return ByteConverter.Join(ignoredEntries,",");
          }
          ignoredEntries=ByteConverter.SplitList(item.GetValue(),",",true,false);
       } else if(item.Is("NegotiatedProtocolVersion") && item.IsQuery())
       {
          return string.Empty+(sftpChannel.GetNegotiatedProtocolVersion());
       } else if(item.Is("AllowBackslashInName"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.IsBackslashAllowed());
          }
          sftpChannel.SetBackslashAllowed(item.GetBool());
       } else if(item.Is("ReadLink") && !item.IsQuery())
       {
          // Set only. The value is the path, and the channel's ReadLink result is returned in
          // place of the usual empty string.
          return sftpChannel.ReadLink(item.GetValue(),false);
       } else if(item.Is("MaxOutstandingPackets"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.GetMaxOutstandingPackets());
          }
          sftpChannel.SetMaxOutstandingPackets(item.GetInt());
       } else if(item.Is("FileMaskDelimiter"))
       {
          if(item.IsQuery())
          {
             return sftpChannel.GetFileMaskDelimiter();
          }
          sftpChannel.SetFileMaskDelimiter(item.GetString());
       } else if(item.Is("GetSymLinkAttrs"))
       {
          if(item.IsQuery())
          {
             return string.Empty+(sftpChannel.IsGetSymLinkAttrs());
          }
          // Attributes are refreshed only when the flag actually changes, so setting the same
          // value again sends nothing.
          if(sftpChannel.IsGetSymLinkAttrs()!=item.GetBool())
          {
             sftpChannel.SetGetSymLinkAttrs(item.GetBool());
             sftpChannel.RefreshAttributes();
          }
       } else if(item.Is("AttrAccessTime") && item.IsQuery())
       {
          // Without cached attributes, text fields return an empty string and numeric ones return
          // -1. Dates are formatted with the FileTimeFormat setting and a fixed default pattern.
          return sftpChannel.GetAttributes()==null?"":DateFormatter2.Format(sftpChannel.GetAttributes().AccessTime,sftpChannel.GetFileTimeFormat(),"MM/dd/yyyy HH:mm:ss");
       } else if(item.Is("AttrCreationTime") && item.IsQuery())
       {
          return sftpChannel.GetAttributes()==null?"":DateFormatter2.Format(sftpChannel.GetAttributes().CreationTime,sftpChannel.GetFileTimeFormat(),"MM/dd/yyyy HH:mm:ss");
       } else if(item.Is("AttrFileType") && item.IsQuery())
       {
          return sftpChannel.GetAttributes()==null?"-1":string.Empty+(sftpChannel.GetAttributes().FileType);
       } else if(item.Is("AttrGroupId") && item.IsQuery())
       {
          return sftpChannel.GetAttributes()==null?"":sftpChannel.GetAttributes().GroupId;
       } else if(item.Is("AttrLinkCount") && item.IsQuery())
       {
          return sftpChannel.GetAttributes()==null?"-1":string.Empty+(sftpChannel.GetAttributes().LinkCount);
       } else if(item.Is("AttrOwnerId") && item.IsQuery())
       {
          return sftpChannel.GetAttributes()==null?"":sftpChannel.GetAttributes().OwnerId;
       } else if(item.Is("AttrPermission") && item.IsQuery())
       {
          return sftpChannel.GetAttributes()==null?"-1":string.Empty+(sftpChannel.GetAttributes().Permissions);
       } else if(item.Is("SftpServerExec"))
       {
          if(item.IsQuery())
          {
             return sftpChannel.GetServerExec();
          }
          sftpChannel.SetServerExec(item.GetString());
       } else if(item.Is("Append") && item.IsQuery())
       {
          // Actions with no argument (Append, Download, ListDirectory, UpdateFileAttributes,
          // Upload) run on a query. Actions that need a path or command run on a set carrying that
          // value. All of them still return an empty string.
          ClearRemoteState();
       } else if(item.Is("CreateFile") && !item.IsQuery())
       {
          CreateRemoteFile(item.GetValue());
       } else if(item.Is("DeleteFile") && !item.IsQuery())
       {
          DeleteRemoteFile(item.GetValue());
       } else if(item.Is("Download") && item.IsQuery())
       {
          DownloadFile();
       } else if(item.Is("Execute") && !item.IsQuery())
       {
          ExecuteCommand(item.GetValue());
       } else if(item.Is("ListDirectory") && item.IsQuery())
       {
          ListRemoteDirectory();
       } else if(item.Is("MakeDirectory") && !item.IsQuery())
       {
          CreateDirectory(item.GetValue());
       } else if(item.Is("RemoveDirectory") && !item.IsQuery())
       {
          RemoveRemoteDirectory(item.GetValue());
       } else if(item.Is("RenameFile") && !item.IsQuery())
       {
          RenameRemoteFile(item.GetValue());
       } else if(item.Is("UpdateFileAttributes") && item.IsQuery())
       {
          UpdateRemoteAttributes();
       } else if(item.Is("Upload") && item.IsQuery())
       {
          UploadFile();
       } else
          return base.ApplyConfigurationValue(item);
       // Every set and every action handled above ends here.
       return "";
   }
   /// <summary>
   /// Requests that a remote file be appended.
   /// </summary>
   public void ClearRemoteState()
   {
       // SFTP only. Runs operation 30, which RunOperation turns into Upload with both flags false.
       RequireChannelType(3);
       RunOperation(30,null);
   }
   /// <summary>
   /// Creates a file on the remote server with the specified name.
   /// </summary>
   /// <param name="remoteFile">The full or relative path name of the remote file to be
   ///  created.</param>
   public void CreateRemoteFile(string remoteFile)
   {
       RequireChannelType(3);
       string message;
       // Only the empty string is rejected here, with code 1107. A null path throws
       // NullReferenceException at Length instead.
       if(remoteFile.Length==0)
       {
          message="You must set RemoteFile before attempting a download or upload.";
          throw new EdiException(1107,message);
       }
       // Operation 10 asks the SFTP channel to create the file with its flag false; code 11 would
       // pass true.
       RunOperation(10,remoteFile);
   }
   /// <summary>
   /// Deletes a file on the remote server with the specified name.
   /// </summary>
   /// <param name="remoteFile">The full or relative path name of the remote file to be
   ///             removed.</param>
   public void DeleteRemoteFile(string remoteFile)
   {
       RequireChannelType(3);
       // No path check is made here. Operation 12 sets the channel's remote file and deletes it
       // with the flag false.
       RunOperation(12,remoteFile);
   }
   /// <summary>
   /// Requests that a remote file be downloaded from the server.
   /// This function starts a download of a file.
   /// </summary>
   public void DownloadFile()
   {
       // SCP problems are reported through ReportError and return without running anything, while
       // the SFTP branch throws. The SCP branch returns after operation 5, so only one transfer
       // starts.
       RequireChannelType(2,3);
       string message;
       if(channelType==2)
       {
          // A download needs a destination (a stream or a local path) and a source (a file name or
          // a base directory). Both are checked before operation 5 runs.
          if(scpCommand.GetDownloadStream()==null && !ByteConverter.HasValue(scpCommand.GetLocalPath()))
          {
             ReportError(1101,"You must set LocalFile or DownloadStream before attempting to download.");
             return;
          }
          if(!ByteConverter.HasValue(scpCommand.GetFileName()) && !ByteConverter.HasValue(scpCommand.GetBaseDirectory()))
          {
             ReportError(1101,"You must set RemoteFile or RemotePath before attempting a download or upload.");
             return;
          }
          RunOperation(5,null);
          return;
       }
       if(channelType==3)
       {
          // SFTP downloads the remote file already set on the channel, through operation 26.
          if(!ByteConverter.HasValue(sftpChannel.GetRemoteFile()))
          {
             message="You must set RemoteFile before attempting a download or upload.";
             throw new EdiException(1107,message);
          }
          RunOperation(26,null);
       }
   }
   /// <summary>
   /// Lists the contents of a remote directory.
   /// </summary>
   public void ListRemoteDirectory()
   {
       RequireChannelType(3);
       // A remote path is required only while the SFTP channel is open. With the channel closed
       // the check passes, and RunOperation opens the channel once connected.
       bool hasRemotePath=!sftpChannel.IsOpen() || sftpChannel.GetRemotePath().Length!=0;
       if(!hasRemotePath)
       {
          throw new EdiException(1106,"You must set RemotePath before attempting to list the directory.");
       }
       RunOperation(24,null);
   }
   /// <summary>
   /// Creates a directory on the remote server with the specified name.
   /// </summary>
   /// <param name="remoteDirectory">The full or relative path name of the remote directory to be
   ///             created.</param>
   public void CreateDirectory(string remoteDirectory)
   {
       RequireChannelType(3);
       // Operation 20 passes the directory name straight to the SFTP MakeDirectory call with the
       // flag false.
       RunOperation(20,remoteDirectory);
   }
   /// <summary>
   /// Deletes a directory on the remote server with the specified name.
   /// </summary>
   /// <param name="remoteDirectory">The full or relative path name of the remote directory to be
   ///             removed.</param>
   public void RemoveRemoteDirectory(string remoteDirectory)
   {
       RequireChannelType(3);
       // Operation 22 passes the name to the SFTP RemoveDirectory call with the flag false.
       RunOperation(22,remoteDirectory);
   }
   /// <summary>
   /// Changes the name of a file on the remote server with the specified name.
   /// </summary>
   /// <param name="remoteFile">The full or relative path name of the remote file to be
   ///             renamed.</param>
   public void RenameRemoteFile(string remoteFile)
   {
       RequireChannelType(3);
       // Operation 14 hands the value to the SFTP RenameFile call as is, with the flag false.
       RunOperation(14,remoteFile);
   }
   /// <summary>
   /// Updates the properties of a remote file.
   /// </summary>
   public void UpdateRemoteAttributes()
   {
       RequireChannelType(3);
       string message;
       // Attributes must already be present, for example from operation 17 in RunOperation, which
       // fills fileAttributes from the server.
       if(fileAttributes==null)
       {
          message="FileAttributes must be set to a valid value before attempting to update remote file properties.";
          throw new EdiException(1100,message);
       }
       // Operation 18 sends the cached fileAttributes through the SFTP channel with the flag
       // false.
       RunOperation(18,null);
   }
   /// <summary>
   /// Requests that a local file be uploaded to the remote server.
   /// This function starts an upload of a local file.
   /// </summary>
   public void UploadFile()
   {
       // Same split as DownloadFile: SCP problems go to ReportError and then operation 7 runs,
       // while SFTP problems throw 1107 and then operation 28 runs.
       RequireChannelType(2,3);
       string message;
       if(channelType==2)
       {
          if(!ByteConverter.HasValue(scpCommand.GetFileName()) && !ByteConverter.HasValue(scpCommand.GetBaseDirectory()))
          {
             ReportError(1101,"You must set RemoteFile or RemotePath before attempting a download or upload.");
             return;
          }
          if(scpCommand.GetUploadSource()==null && !ByteConverter.HasValue(scpCommand.GetLocalPath()))
          {
             ReportError(1101,"You must set LocalFile or DownloadStream before attempting to download.");
             return;
          }
          RunOperation(7,null);
       }
       if(channelType==3)
       {
          if(!ByteConverter.HasValue(sftpChannel.GetRemoteFile()))
          {
             message="You must set RemoteFile before attempting a download or upload.";
             throw new EdiException(1107,message);
          }
          RunOperation(28,null);
       }
   }
   /// <summary>
   /// Runs a command on the shell or exec channel.
   /// </summary>
   public void ExecuteCommand(string command)
   {
       RequireChannelType(0,1);
       // A command with no value is ignored, with no error and no event.
       if(!ByteConverter.HasValue(command))
       {
          return;
       }
       // Shell uses operation 1 and exec uses operation 3, both on the persistent channels.
       if(channelType==0)
       {
          RunOperation(1,command);
       }
       if(channelType==1)
       {
          RunOperation(3,command);
       }
   }
   /// <summary>
   /// Low codes come in pairs. 1, 3, 5 and 7 reuse the persistent shell, exec and SCP channels. 2,
   /// 4, 6 and 8 create a fresh auto-closing channel copied from the persistent one and return its
   /// request id. From 10 up, the second code of each pair passes true to the same SFTP call. The
   /// whole dispatch runs under syncRoot, so concurrent calls are serialised.
   /// </summary>
   private string RunOperation(int operation, object argument)
   {
       InteractiveShellChannel shell=null;
       ExecChannel exec=null;
       ScpCommand scp=null;
       SftpChannel sftp=null;
       string requestId=string.Empty;
       ClientChannel owner=null;

       lock(syncRoot)
       {
          // Every operation except 9 connects first if needed. Code 9 only changes the SFTP
          // working directory and clears the cached listing.
          if(operation!=9 && !IsConnected())
             Connect(true);
          // The SFTP channel is opened lazily for codes 9 to 31, but only once a connection
          // exists, so code 9 on a disconnected session leaves it closed.
          if(operation>=9 && operation<=31 && !sftpChannel.IsOpen() && IsConnected())
             sftpChannel.OpenChannel(this);
          switch(operation)
          {
             // Codes 1, 3, 5 and 7 discard the id their run call returns, so nothing is registered
             // for them and the method returns an empty string.
             case 1:
                shell=shellChannel;
                shell.SetCommandLine(argument as string);
                if(!shell.IsOpen())
                   shell.OpenChannel(this);
                shell.RunShell();
                break;
             case 2:
                // CreateChannel takes a free id and the persistent shell's settings are copied.
                // The new channel then runs the command on its own and becomes the owner tracked
                // in pendingCommands.
                shell=(InteractiveShellChannel)CreateChannel(0);
                shell.CopyFrom(shellChannel);
                shell.SetCommandLine(argument as string);
                shell.SetAutoClose(true);
                if(!shell.IsOpen())
                   shell.OpenChannel(this);
                requestId=shell.RunShell();
                owner=shell;
                break;
             case 3:
                exec=execChannel;
                exec.SetCommandLine(argument as string);
                if(!exec.IsOpen())
                   exec.OpenExec(this);
                exec.RunCommand();
                break;
             case 4:
                exec=(ExecChannel)CreateChannel(1);
                exec.CopyFrom(execChannel);
                exec.SetCommandLine(argument as string);
                exec.SetAutoClose(true);
                if(!exec.IsOpen())
                   exec.OpenExec(this);
                requestId=exec.RunCommand();
                owner=exec;
                break;
             case 5:
                scp=scpCommand;
                // true builds the SCP command line for a download. Codes 7 and 8 pass false for an
                // upload.
                scp.BuildCommandLine(true);
                if(!scp.IsOpen())
                   scp.ExecuteCommand(this);
                scp.RunDownload();
                break;
             case 6:
                scp=(ScpCommand)CreateChannel(2);
                scp.CopyStateFrom(scpCommand);
                scp.BuildCommandLine(true);
                scp.SetAutoClose(true);
                if(!scp.IsOpen())
                   scp.ExecuteCommand(this);
                requestId=scp.RunDownload();
                owner=scp;
                break;
             case 7:
                scp=scpCommand;
                scp.BuildCommandLine(false);
                if(!scp.IsOpen())
                   scp.ExecuteCommand(this);
                scp.RunUpload();
                break;
             case 8:
                scp=(ScpCommand)CreateChannel(2);
                scp.CopyStateFrom(scpCommand);
                scp.BuildCommandLine(false);
                scp.SetAutoClose(true);
                if(!scp.IsOpen())
                   scp.ExecuteCommand(this);
                requestId=scp.RunUpload();
                owner=scp;
                break;
             case 9:
                sftp=sftpChannel;
                sftp.SetWorkingDirectory(argument as string);
                // Changing the working directory drops the cached listing, since it belonged to
                // the old directory.
                listedEntries.Clear();
                break;
             case 10:
             case 11:
                sftp=sftpChannel;
                sftp.SetRemoteFile(argument as string);
                requestId=sftp.CreateFile(operation==11);
                owner=sftp;
                break;
             case 12:
             case 13:
                sftp=sftpChannel;
                sftp.SetRemoteFile(argument as string);
                requestId=sftp.DeleteFile(operation==13);
                owner=sftp;
                break;
             case 14:
             case 15:
                sftp=sftpChannel;
                requestId=sftp.RenameFile(argument as string,operation==15);
                owner=sftp;
                break;
             case 16:
                sftp=sftpChannel;
                // Codes 16 and 17 store their answer in remoteInfo or fileAttributes and leave no
                // owner, so nothing is registered.
                remoteInfo=sftp.QueryState(false);
                break;
             case 17:
                sftp=sftpChannel;
                fileAttributes=sftp.QueryFileAttributes(false);
                break;
             case 18:
             case 19:
                sftp=sftpChannel;
                requestId=sftp.SetFileAttributes(fileAttributes,operation==19);
                owner=sftp;
                break;
             case 20:
             case 21:
                sftp=sftpChannel;
                requestId=sftp.MakeDirectory(argument as string,operation==21);
                owner=sftp;
                break;
             case 22:
             case 23:
                sftp=sftpChannel;
                requestId=sftp.RemoveDirectory(argument as string,operation==23);
                owner=sftp;
                break;
             case 24:
             case 25:
                sftp=sftpChannel;
                // The previous listing is dropped so HandleListEntry fills listedEntries from
                // empty.
                listedEntries.Clear();
                requestId=sftp.ListDirectory(operation==25);
                owner=sftp;
                break;
             case 26:
             case 27:
                sftp=sftpChannel;
                requestId=sftp.Download(operation==27);
                owner=sftp;
                break;
             case 28:
             case 29:
             case 30:
             case 31:
                sftp=sftpChannel;
                // The flags decode the code. The first is true for 28 and 29, the second for 29
                // and 31, so 28 gives (true,false), 29 (true,true), 30 (false,false) and 31
                // (false,true).
                requestId=sftp.Upload((operation==28) || (operation==29),(operation==31) || (operation==29));
                owner=sftp;
                break;
          }
          // Only an operation that set an owner and got a non-empty id is tracked. The Notify
          // methods remove the entry again.
          if((owner!=null) && ByteConverter.HasValue(requestId))
          {
             PendingCommand pending=new PendingCommand(requestId,owner);

             CollectionUtil.SetValue(pendingCommands,requestId,pending);
          }
       }
       return requestId;
   }
   /// <summary>
   /// Cancels an active command or asynchronous operation.
   /// </summary>
   public void CancelOperation(string requestId)
   {
       // Unknown or already removed ids are ignored. SFTP requests are cancelled by id inside the
       // SFTP channel; shell, exec and SCP owners instead get error 1040 set on their channel.
       PendingCommand pending=(PendingCommand)CollectionUtil.GetValue(pendingCommands,requestId);
       if(pending!=null)
       {
          if(pending.Session is SftpChannel)
          {
             sftpChannel.CancelRequest(requestId);
          }
          else
          {
             pending.Session.SetError(1040,"Operation has been canceled.");
          }
       }
   }
   /// <summary>
   /// Gets the name of a channel type.
   /// </summary>
   private string GetChannelTypeName(int type)
   {
       // These names appear only in the RequireChannelType error message.
       switch(type)
       {
          case 1:
             return "SExec";

          case 0:
             return "SShell";

          case 2:
             return "SCP";

          case 3:
             return "Sftp";

          default:
             return "Unknown";
       }
   }
   private void RequireChannelType(int type)
   {
       // -1 stands for no alternative type.
       RequireChannelType(type,-1);
   }
   private void RequireChannelType(int type, int alternativeType)
   {
       // Passes when the current type matches either argument. For example,
       // RequireChannelType(2,3) while channelType is 0 throws code 1039 naming 'SCP' or 'Sftp'.
       if(type!=channelType && alternativeType!=channelType)
       {
          string message="This operation cannot be completed with the selected ChannelType. A channel of type '";

          message+=GetChannelTypeName(type);
          if(alternativeType!=-1)
          {
             message+="' or '";
             message+=GetChannelTypeName(alternativeType);
          }
          message+="' is required but does not exist. Set ChannelType and try again.";
          throw new EdiException(1039,message);
       }
   }
   public void WriteInfoMessage(TerminalModeSet packet,bool outgoing)
   {
       // Packets are logged only above level 1, and the formatter gets a detail flag only above
       // level 2.
       if(GetLogLevel()>1)
          Log(GetLogLevel(),MessageFormatter.Format(packet,outgoing,GetLogLevel()>2,GetCharset()),"Info");
   }
   protected internal override void RegisterChannels()
   {
       // The four persistent channels are added under their own ids after the base registrations,
       // so RemoveClosedChannels also visits them.
       base.RegisterChannels();
       CollectionUtil.SetValue(channels,shellChannel.GetId(),shellChannel);
       CollectionUtil.SetValue(channels,execChannel.GetId(),execChannel);
       CollectionUtil.SetValue(channels,scpCommand.GetId(),scpCommand);
       CollectionUtil.SetValue(channels,sftpChannel.GetId(),sftpChannel);
   }
   public override void CloseSession()
   {
       // SCP sessions set closing once under the lock and wake any waiters on syncRoot before
       // disconnecting. A second call returns at once.
       if(channelType==2)
       {
          lock(syncRoot)
          {
             if(closing==true)
                return;
             closing=true;
             CollectionUtil.PulseAll(syncRoot);
          }
          Disconnect();
       } else if(channelType==3)
       {
          // SFTP close does nothing when not connected. Otherwise it uses its own sftpClosing flag
          // so the close runs only once.
          if(!IsConnected())
          {
             return;
          }
          lock(syncRoot)
          {
             if(sftpClosing==true)
             {
                return;
             }
             sftpClosing=true;
             CollectionUtil.PulseAll(syncRoot);
          }
          // Calls the base-class CloseConnection directly, not this class's dispatch.
          base.CloseConnection();
       } else
       {
          // Shell and exec sessions simply close the connection.
          CloseConnection();
       }
   }
   public override void RemoveClosedChannels()
   {
       EdiException error=null;

       // An error from event processing is caught, not thrown, and is then set on every registered
       // channel so each one sees the failure.
       try
       {
          ProcessEvents(0);
       }
       catch(EdiException ex)
       {
          error=ex;
       }
       Hashtable channelMap=GetChannelMap();
       ObjectList removed=new ObjectList();
       // Channels to drop are collected first and removed after the loop, so the key enumeration
       // is not disturbed by removal.
       IEnumerator en=CollectionUtil.GetKeys(channels);

       while(en.MoveNext())
       {
          string channelId=(string)en.Current;
          ClientChannel channel=(ClientChannel)CollectionUtil.GetValue(channelMap,channelId);

          if(error!=null)
          {
             channel.SetError(error.GetCode(),error.GetDescription());
          }
          // Exec channels run only when active and in a non-zero state, and shell channels
          // whenever active. SCP channels run when active and are dropped once they are auto-close
          // and no longer open. SFTP channels run only when not auto-close.
          if(channel is ExecChannel)
          {
             if(channel!=null && channel.IsActive() && channel.GetState()!=0)
                channel.RunIfNeeded();
          } else if(channel is InteractiveShellChannel)
          {
             if(channel!=null && channel.IsActive())
                channel.RunIfNeeded();
          } else if(channel is ScpCommand)
          {
             if(channel!=null && channel.IsActive())
             {
                channel.RunIfNeeded();
                if(channel.IsAutoClose() && !channel.IsOpen())
                {
                   removed.Add(channel.GetId());
                }
             }
          } else if(channel is SftpChannel)
          {
             if(channel!=null && !channel.IsAutoClose())
                channel.RunIfNeeded();
          }
       }
       for(int i1=removed.Count-1; i1>=0; i1--)
       {
          channels.Remove(removed[i1]);
       }
   }
   public override void CancelAllOperations(bool cancel)
   {
       // Each pending id is cancelled first. The later loop then processes events until the Notify
       // methods have emptied pendingCommands, before the base cancel runs.
       if(CollectionUtil.Count(pendingCommands)>0)
       {
          IEnumerator en=CollectionUtil.GetKeys(pendingCommands);

          while(en.MoveNext())
          {
             string requestId=(string)en.Current;

             CancelOperation(requestId);
          }
          while(CollectionUtil.Count(pendingCommands)>0)
          {
             RemoveClosedChannels();
          }
       }
       base.CancelAllOperations(cancel);
   }
   protected internal override void OnChannelRemoved(BaseChannel channel)
   {
       // SCP channels are put back into the channel map under their id before Finish runs; other
       // channels are only finished.
       if(channel is ScpCommand)
          CollectionUtil.SetValue(GetChannelMap(),channel.GetId(),channel);
       ((ClientChannel)channel).Finish();
   }
   /// <summary>
   /// Plain data, extended data and channel requests are each handed to the matching handler on the
   /// ClientChannel.
   /// </summary>
   protected internal override void OnChannelEvent(BaseChannel channel, TerminalModeSet packet)
   {
       ((ClientChannel)channel).HandleData(packet);
   }
   protected internal override void OnChannelMessage(BaseChannel channel, TerminalModeSet packet)
   {
       ((ClientChannel)channel).HandleExtendedData(packet);
   }
   /// <summary>
   /// wantReply is passed on as the same array, so any change the handler makes is visible to the
   /// caller.
   /// </summary>
   protected internal override void OnChannelOpenRequest(BaseChannel channel, string requestType, TerminalModeSet packet,
    bool[] wantReply)
   {
       ((ClientChannel)channel).HandleChannelRequest(requestType,packet,wantReply);
   }
   private ClientChannel CreateChannel(int kind)
   {
       // The search starts at the last used id and moves up, wrapping at GetMaxChannels. With
       // lastChannelId 5, ids 5 and 6 taken and a maximum of 8, it tries 6, finds 7 free and
       // returns 7. A full cycle back to the start throws 1020.
       int channelId=lastChannelId;

       while(CollectionUtil.GetValue(channels,channelId+string.Empty)!=null)
       {
          channelId=(channelId+1)%GetMaxChannels();
          if(channelId==lastChannelId)
          {
             throw new EdiException(1020,"No channels available.");
          }
       }
       lastChannelId=channelId;
       LogDebug("Attempting to open \"session\" channel ["+channelId+"].");
       ClientChannel chan=null;

       // Kinds follow the channelType numbering: 0 shell, 1 exec, 2 SCP, 3 SFTP.
       switch(kind)
       {
          case 0:
             chan=new InteractiveShellChannel(channelId+string.Empty);
             break;

          case 1:
             chan=new ExecChannel(channelId+string.Empty);
             break;

          case 2:
             chan=new ScpCommand(channelId+string.Empty);
             break;

          case 3:
             chan=new SftpChannel(channelId+string.Empty);
             break;

       }
       // The new channel is initialised with the session's window and packet sizes and registered
       // under its id string before it is returned.
       chan.Initialize(channelId,GetWindowSize(),GetMaxPacketSize());
       CollectionUtil.SetValue(channels,channelId+string.Empty,chan);
       return chan;
   }
   public override void ForwardStatus(int code, string text)
   {
       // Status, progress and diagnostics are dropped when no eventSink is attached.
       if(eventSink!=null)
          eventSink.OnStatus(code,text);
   }
   public override void ForwardProgress(string requestId, int code, string text, string detail)
   {
       // The detail argument is not passed on to the sink.
       if(eventSink!=null)
          eventSink.OnProgress(requestId,code,text);
   }
   public override void ForwardDiagnostic(int code, string text)
   {
       // With SFTP selected, a diagnostic first stops any transfer and clears the channel's
       // buffers, then the sink is told.
       if(channelType==3)
       {
          sftpChannel.StopTransfer();
          sftpChannel.ClearBuffers();
       }
       if(eventSink!=null)
          eventSink.OnDiagnostic(code,text);
   }
   public override void ReportError(int code, string text)
   {
       // General errors carry an empty request id and no file names.
       if(eventSink!=null)
          eventSink.OnMessage(string.Empty,code,text,string.Empty,string.Empty);
   }
   public void ReportStatus(string requestId, int code, string text)
   {
       if(eventSink!=null)
          eventSink.OnMessage(requestId,code,text,string.Empty,string.Empty);
   }
   public void ReportMessage(string requestId, int code, string text, string remoteFile, string localFile)
   {
       if(eventSink!=null)
          eventSink.OnMessage(requestId,code,text,remoteFile,localFile);
   }
   /// <summary>
   /// Ordinary channel output goes to OnData; ForwardDataChunk below sends the extended stream to
   /// OnExtendedData instead.
   /// </summary>
   public void ForwardData(string requestId, BaseChannel channel, byte[] data)
   {
       if(eventSink!=null)
       {
          eventSink.OnData(requestId,data);
       }
   }
   public void ForwardDataChunk(string requestId, BaseChannel channel, byte[] data)
   {
       if(eventSink!=null)
          eventSink.OnExtendedData(requestId,data);
   }
   public void HandleListEntry(string requestId, FileEntry entry)
   {
       // Each ignored name is lower-cased before an exact comparison. With "Temp" in the list, an
       // entry named "temp" is skipped but "Temp" is kept.
       for(int i1=0; i1<ignoredEntries.Length; i1++)
       {
          if(entry.GetName().Equals(ignoredEntries[i1].ToLower(System.Globalization.CultureInfo.InvariantCulture)))
          {
             return;
          }
       }
       // Kept entries are stored in listedEntries even when no eventSink is attached.
       listedEntries.Add(entry);
       if(eventSink!=null)
          eventSink.OnListEntry(requestId,entry.GetKind(),entry.GetName(),entry.GetLongName(),entry.GetSize(),
             entry.GetModifiedTime(),entry.IsDirectory());
   }
   public void ReportTransferProgress(string requestId, int code, string text, string remoteFile, string
    localFile)
   {
       if(eventSink!=null)
          eventSink.OnTransferProgress(requestId,code,text,remoteFile,localFile);
   }
   public void ReportFileList(string requestId, int code, string text, string remoteFile, string
    localFile, string[] files)
   {
       if(eventSink!=null)
          eventSink.OnFileList(requestId,code,text,remoteFile,localFile,files);
   }
   public void ForwardChannelData(string requestId, int code, string text, string remoteFile, string localFile,
    long position, int length, byte[] data)
   {
       if(eventSink!=null)
       {
          // A fresh cancel array is made for each call, so a cancel the handler sets is not read
          // back. ForwardChannelDataWithFlags passes the caller's array instead.
          bool[] cancel={
             false};

          eventSink.OnChannelData(requestId,code,text,remoteFile,localFile,position,length,data,cancel);
       }
   }
   public void ForwardChannelDataWithFlags(string requestId, int code, string text, string remoteFile, string localFile,
    long position, int length, byte[] data, bool[] cancel)
   {
       if(eventSink!=null)
          eventSink.OnChannelData(requestId,code,text,remoteFile,localFile,position,length,data,cancel);
   }
   public void NotifyRemoved(string requestId, int code, string text, int status)
   {
       // Every Notify method removes the id from pendingCommands before raising its event,
       // including Started, Paused, Resumed and Progress. After any of them, CancelOperation no
       // longer finds the id.
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnRemoved(requestId,code,text,status);
   }
   public void NotifyCompleted(string requestId, int code, string text, string remoteFile, string
    localFile, string result)
   {
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnCompleted(requestId,code,text,remoteFile,localFile,result);
   }
   public void NotifyFailed(string requestId, int code, string text, string remoteFile, string
    localFile, string result)
   {
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnFailed(requestId,code,text,remoteFile,localFile,result);
   }
   public void NotifyCancelled(string requestId, int code, string text, string remoteFile, string
    localFile, string result)
   {
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnCancelled(requestId,code,text,remoteFile,localFile,result);
   }
   public void NotifyStarted(string requestId, int code, string text, string remoteFile, string
    localFile)
   {
       // Removal happens here too, so an operation reported as started is no longer counted by
       // CancelAllOperations.
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnStarted(requestId,code,text,remoteFile,localFile);
   }
   public void NotifyPaused(string requestId, int code, string text, string remoteFile, string localFile)
   {
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnPaused(requestId,code,text,remoteFile,localFile);
   }
   public void NotifyResumed(string requestId, int code, string text, string localFile)
   {
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnResumed(requestId,code,text,localFile);
   }
   public void NotifyAborted(string requestId, int code, string text, string localFile)
   {
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnAborted(requestId,code,text,localFile);
   }
   public void NotifyProgress(string requestId, int code, string text, string remoteFile, string
    localFile)
   {
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnProgressUpdate(requestId,code,text,remoteFile,localFile);
   }
   public void NotifyFinished(string requestId, int code, string text, string remoteFile, string
    localFile, string result)
   {
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnFinished(requestId,code,text,remoteFile,localFile,result);
   }
   public void NotifyStopped(string requestId, int code, string text, string remoteFile, string
    localFile)
   {
       pendingCommands.Remove(requestId);
       if(eventSink!=null)
          eventSink.OnStopped(requestId,code,text,remoteFile,localFile);
   }
   }
}
