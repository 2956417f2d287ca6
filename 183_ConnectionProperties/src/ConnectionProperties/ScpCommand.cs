/*
 * Runs one scp transfer over a channel, either receiving files (ReceiveFiles, base.c = 1) or
 * sending them (SendFiles, base.c = 2), after BuildCommandLine has set the "scp -f" or "scp -t"
 * command that Start passes to the session. Each direction is a state machine kept in base.G. When
 * base.n is true it advances one pass per call, with Step choosing the direction by base.c;
 * otherwise it loops until a break. ReceiveData writes file bodies to outputStream while
 * receivingData holds, and otherwise queues control bytes in inputBuffer for ReadResponse and
 * CheckResponse. Errors are kept in lch, and lock(lcg) surrounds use of the output stream and the
 * buffered reads.
 */
using System;
using System.IO;

namespace ConnectionProperties
{
		internal sealed class ScpCommand: ChannelBase2
		{
			/// <summary>
			/// When false, state 3 refuses a target for which FilePath.L() is true, and
			/// FileOutputSink is opened with !overwrite.
			/// </summary>
			private bool overwrite         =  false;
			private bool recursive         =  false;
			private bool failOnError         =  true;
			private bool preserveTimes         =  false;
			/// <summary>
			/// True only when state 3 opened the output file itself, so the close paths also call
			/// Yml on it; a presetStream only gets Ymp there.
			/// </summary>
			private bool ownsOutput         =  false;
			/// <summary>
			/// Switches ReceiveData between writing file bytes and buffering control bytes. It is
			/// set in state 3 and cleared once fileSize bytes have arrived, on a write error, on
			/// restart, or when the loop stops.
			/// </summary>
			private bool receivingData         =  false;
			/// <summary>
			/// Divided by 20 to count the M.Jh calls made after each C header is acknowledged: the
			/// default 20 gives one call, 45 gives two, and any value under 20 gives none.
			/// </summary>
			private int  keepAliveInterval         =  20;

			/// <summary>
			/// Hold the whole-second values carried in a T line; UpdateFileTimes fills them from
			/// local files when sending, and FormatTime turns them into text.
			/// </summary>
			private int modifiedTime      =  0;
			private int accessedTime      =  0;
			/// <summary>
			/// -1 means no file header yet. It is set from the C header size when receiving and
			/// from entry.offset when sending, and compared with bytesTransferred to end a body.
			/// </summary>
			private long fileSize         = -1;
			private long bytesTransferred         =  0;

			private string commandLine         =  "";
			private string remoteDirectory         =  "";
			private string remoteFileName         =  "";
			private string localPath         =  "";
			/// <summary>
			/// Sending puts fileMode into the C line and directoryMode into the D line; receiving
			/// overwrites them with the mode of the latest header.
			/// </summary>
			private string fileMode         =  "0600";
			private string directoryMode         =  "0700";
			private string currentLocalPath         =  "";
			private string currentFileName         =  "";
			private string currentRemotePath         =  "";
			/// <summary>
			/// Header line read in state 1 and parsed in state 2; an empty value means a bare zero
			/// byte was read.
			/// </summary>
			private string responseLine         =  "";

			/// <summary>
			/// A single zero byte shared by all instances, passed to P as the acknowledgement after
			/// each accepted header and body.
			/// </summary>
			private static byte[] ackByte = new byte[1];
			/// <summary>
			/// Separator for local paths, taken from FilePath.GH(); remote paths are joined with
			/// '/'.
			/// </summary>
			private static char   localSeparator = FilePath.GH();
			private             BodyStream      presetStream = null;
			private             BodyStream      uploadSource = null;
			private             BodyStream      outputStream = null;
			/// <summary>
			/// Control bytes appended by ReceiveData; ReadResponse and CheckResponse each consume
			/// one complete message from the front.
			/// </summary>
			private ByteBuffer      inputBuffer  = new ByteBuffer();
			/// <summary>
			/// Names from D headers not yet closed by an E header; BuildPath joins them under both
			/// the local and the remote root.
			/// </summary>
			private             ObjectList      directoryStack = new ObjectList();
			/// <summary>
			/// Null until SendFiles builds a queue, then the ordered file entries and directory
			/// markers still to send; set back to null when the channel finishes.
			/// </summary>
			private             ObjectList      sendQueue = null;
			public ScpCommand( string name )
				:base( name )
			{
			}
			public void SetRecursive( bool value )
				{
					recursive = value;
				}
			public void SetFailOnError( bool value )
				{
					failOnError = value;
				}
			public void SetPreserveTimes( bool value )
				{
					preserveTimes = value;
				}
			public void SetKeepAliveInterval( int value )
				{
					keepAliveInterval = value;
				}
			public void SetDirectoryMode( string value )
				{
					directoryMode = value;
				}
			public bool IsRecursive()
				{
					bool value = recursive;
					return value;
				}
			public bool IsFailOnError()
				{
					bool value = failOnError;
					return value;
				}
			public bool IsPreserveTimes()
				{
					bool value = preserveTimes;
					return value;
				}
			public int GetKeepAliveInterval()
				{
					int value = keepAliveInterval;
					return value;
				}
			public string CommandLine()
				{
					string value = commandLine;
					return value;
				}
			public string GetModifiedText()
				{
					string value = FormatTime( modifiedTime );
					return value;
				}
			public string GetAccessedText()
				{
					  string value;
					  value = FormatTime( this.accessedTime );
					return value;
				}
			public string LocalDirectory()
				{
					string value = remoteDirectory;
					return value;
				}
			public string LocalFileName()
				{
					string value = remoteFileName;
					return value;
				}
			public string RemoteTarget()
				{
					string value = localPath;
					return value;
				}
			public string DirectoryMode()
				{
					string value = directoryMode;
					return value;
				}
			public BodyStream PresetStream()
				{
					BodyStream value = presetStream;
					return value;
				}
			public BodyStream UploadSource()
				{
					BodyStream value = uploadSource;
					return value;
				}
			/// <summary>
			/// For example, remoteDirectory "/home/u", remoteFileName "a.txt" and a download with
			/// preserveTimes give "scp -fp /home/u/a.txt". Start sends whatever this last produced,
			/// so it must run first.
			/// </summary>
			public void BuildCommandLine( bool download )
				{
					string target = AppendSeparator( remoteDirectory, '/' ) + remoteFileName;
					string options = ( download ? "-f" : "-t" ) + ( preserveTimes ? "p" : "" ) + ( recursive ? "r " : " " );
					// An upload from a wildcard local path, or from a path for which FilePath.GN()
					// is true, names the remote folder instead of a file: "/home/u/a.txt" becomes
					// "/home/u/".
					bool singleTarget = download || uploadSource != null || !HasWildcard( localPath ) && !new FilePath( localPath ).GN();

					if ( !singleTarget )
					{
						target = AppendSeparator( GetDirectoryPart( target ), '/' );
					}

					// QuoteIfNeeded wraps the target in double quotes when it holds a space or a
					// backslash.
					commandLine = "scp " + options + QuoteIfNeeded( target );
				}

			/// <summary>
			/// Restores the options and per-transfer fields to their declared defaults, and gives
			/// the instance a fresh input buffer and directory stack.
			/// </summary>
			public override void Reset()
				{
					overwrite    = false;
					recursive    = false;
					failOnError    = true;
					preserveTimes    = false;
					this.ownsOutput    = false;
					receivingData    = false;
					keepAliveInterval    =  20;
					modifiedTime     =  0;
					this.accessedTime     =  0;
					fileSize    = -1;
					bytesTransferred    =  0;				
					commandLine    = "";
					remoteDirectory    = "";
					remoteFileName    = "";
					localPath    = "";
					currentLocalPath    = "";
					currentFileName    = "";
					currentRemotePath    = "";
					this.responseLine    = "";
					fileMode    = "0600";
					directoryMode    = "0700";
					presetStream    = null;
					uploadSource    = null;
					outputStream    = null;
					 this.inputBuffer     = new ByteBuffer();
					directoryStack    = new ObjectList();
				}
			/// <summary>
			/// Copies options, target paths, modes and stream references, so both objects then
			/// share the same stream instances; progress fields are left alone. The cast throws
			/// InvalidCastException for any other ChannelBase2.
			/// </summary>
			public override void CopyFrom( ChannelBase2 other)
				{
					overwrite    = ((ScpCommand)other).overwrite;
					recursive    = ((ScpCommand)other).recursive;
					failOnError    = ((ScpCommand)other).failOnError;
					preserveTimes    = ((ScpCommand)other).preserveTimes;
					keepAliveInterval    = ((ScpCommand)other).keepAliveInterval;
					commandLine    = ((ScpCommand)other).commandLine;
					remoteDirectory    = ((ScpCommand)other).remoteDirectory;
					remoteFileName    = ((ScpCommand)other).remoteFileName;
					localPath    = ((ScpCommand)other).localPath;
					directoryMode    = ((ScpCommand)other).directoryMode;
					fileMode    = ((ScpCommand)other).fileMode;
					presetStream    = ((ScpCommand)other).presetStream;
					uploadSource    = ((ScpCommand)other).uploadSource;
					outputStream    = ((ScpCommand)other).outputStream;
				}
			/// <summary>
			/// Makes one pass of the running transfer when base.n is true; with base.c at 0 nothing
			/// happens.
			/// </summary>
			public override void Step()
				{
					if ( base.n )
					{
						if ( base.c == 1 )
						{
							ReceiveFiles();
						}
						else if ( base.c == 2 )
						{
							SendFiles();
						}
					}
				}
			/// <summary>
			/// Logs the command through M.YGt, then passes "exec" and the command to session.w. The
			/// command is empty unless BuildCommandLine or CopyFrom set it.
			/// </summary>
			public override void Start( ChannelSession session )
				{
					base.Start( session );

					base.M.YGt( "SCP command: " + CommandLine() );
					session.w( this, "exec", CommandLine() );
				}
			/// <summary>
			/// State 0 resets per-file fields, 1 reads a header, 2 parses a T, E, D or C line, 3
			/// opens the output, 4 waits for ReceiveData to take the body, and 5 closes the output
			/// and applies the times. The method returns B.
			/// </summary>
			public string ReceiveFiles()
				{
					string source = AppendSeparator( remoteDirectory, '/' ) + remoteFileName;
					// A wildcard in the remote source counts like recursion: local paths come from
					// the directory stack, and some per-file errors are passed to M.g instead of
					// being thrown.
					bool recurse = recursive || HasWildcard( source );
					PgpException error;

					// First call only: base.c moves from 0 to 1, and the zero byte sent through P
					// asks the remote side to start sending headers.
					if ( base.c == 0 )
					{
						directoryStack.Clear();
						base.c = 1;
						lch = null;
						if ( base.n )
						{
							B = base.M.YGd();
						}
						P( ackByte );
					}
		
					do
					{
						// Leaves the loop when M.BY() is false, Ry() is true or M.a() is true.
						// This check runs before each pass, ahead of the stored-error handling
						// below.
						if ( ( base.M != null && !base.M.BY() ) || Ry() || base.M.a() )
						{
							// A body cut short by a lost connection is reported; the output file is closed.
							if ( receivingData && lch == null && !base.M.a() )
							{
								lch = new PgpException( 1001,
									"Encountered error while waiting for packet: server disconnected." );
								base.M.g( B, lch.w(), lch.N() );
							}
							lock (lcg)
							{
								if ( outputStream != null )
								{
									try { outputStream.Ymp(); } catch ( IOException ) { }
									if ( ownsOutput ) { try { outputStream.Yml(); } catch ( IOException ) { } }
									outputStream = null;
								}
							}
							receivingData = false;
							break;
						}

						// A stored error ends receiving: RE() is called, and M.Jh runs until Ry()
						// turns true.
						if ( lch != null )
						{
							RE();

							while ( !Ry() )
							{
								base.M.Jh();
							}

							break;
						}

						try
						{
							// restart starts true only in state 0, so a fresh pass falls straight
							// through to the reset block, which leaves base.G at 1.
							int state = base.G;
							bool restart = state == 0;

							if ( state == 1 )
							{
								try
								{
									this.responseLine    = ReadResponse( false );
								}
								catch ( PgpException ex )
								{
									error = ex;
										
									// When failOnError and recurse are both true, a 1104 message
									// (lead byte 1) goes to M.g and reading carries on. Any other
									// error is rethrown as a new PgpException with the same code
									// and message.
									if ( failOnError && recurse && ( error.w() == 1104 ) )
									{
										if ( base.M != null )
										{
											base.M.g( B, error.w(), error.N() );
										}
                                    }
                                    else
                                    {
										throw new PgpException( error.w(), error.N() );
									}
								}
							
								// An empty line stands for the zero-byte acknowledgement or for
								// nothing read yet. State -1 skips the later states, and base.G
								// stays 1 for the next pass.
								if ( StringUtil.qR( this.responseLine    ) )
								{
									// just received OK.

									state = -1;
								}
								else if ( Ry() )
								{
									// If Ry() turned true after a line was read, one more
									// single-pass read takes the next buffered message, and the
									// header is not parsed.
									try
									{
										ReadResponse( true );
									}
									catch ( PgpException ex )
									{
										error = ex;
											
										if ( failOnError && recurse && ( error.w() == 1104 ) )
										{
											base.M.g( B, error.w(), error.N() );
										}
										else
										{
											throw new PgpException( error.w(), error.N() );
										}
									}

									state = -1;
								}
								else
								{
									base.G = 2;
									state = 2;
								}
							}

							if ( state == 2 )
							{
								// "T100 0 200 0" sets modifiedTime to 100. The next token "0"
								// lands in accessedTime but leaves it 0, so 200 fills it and the
								// last "0" stops the loop. The times outlast restart and are
								// applied when the next file completes.
								if (this.responseLine.StartsWith("T", StringComparison.Ordinal) )
								{
									HeaderParser parser = new HeaderParser( StringUtil.DB( this.responseLine    , 1 ), " ", false );

									this.modifiedTime = 0;
									this.accessedTime = 0;

									while( parser.w() )
									{
										string token = parser.c();

										if ( token.Trim().Length == 0)
										{
											continue;
										}
				
										try
										{
											if ( modifiedTime == 0)
											{
												modifiedTime = int.Parse(token);
											}
											else if ( accessedTime == 0)
											{
												accessedTime = int.Parse(token);
											}
											else
											{
												break;
											}
										}
										catch ( Exception )
										{
										}
									}

									P( ScpCommand.ackByte );

									// received file time.

									restart = true;
								}
								else if (this.responseLine.StartsWith("E", StringComparison.Ordinal) )
								{
									// An E line closes the innermost directory. The paths are
									// built before the pop, so M.fr receives the directory being
									// left.
									currentRemotePath = BuildPath( GetDirectoryPart(source), directoryStack, '/' );
									currentLocalPath = BuildPath( localPath, directoryStack, ScpCommand.localSeparator );

									base.M.fr( B, 1, currentLocalPath, "", currentRemotePath );

									directoryStack.RemoveAt( directoryStack.Count - 1 );
									P( ScpCommand.ackByte );
									restart = true;
								}
								else
								{
									// Splits "C<mode> <size> <name>" or "D<mode> <size> <name>":
									// the mode lies between the type letter and the first space,
									// the size is read in base 10 from the next field, and the
									// name is the rest.
									string header = this.responseLine    .Trim();
									int space = header.IndexOf(' ');
									string mode = StringUtil.wt(header, 1, space);

									header = StringUtil.DB(header, space + 1);
									space = header.IndexOf(' ');
								
									long size = StringUtil.Ds( StringUtil.wt(header, 0, space), 10 );
									string name = StringUtil.DB(header, space + 1);

									// Names are checked by IsPlainName before they reach BuildPath
									// or a local FilePath. A refused name ends the transfer
									// through the catch with code 1103.
									if ( ( this.responseLine.StartsWith("D", StringComparison.Ordinal) || this.responseLine.StartsWith("C", StringComparison.Ordinal) ) && !IsPlainName( name ) )
									{
										throw new PgpException( 1103, "SCP protocol error. Invalid file name: " + name );
									}
								
									// The name is pushed before the paths are built, so both paths
									// end with it: localPath "C:\dl" and D header "sub" give
									// "C:\dl\sub\" with a '\\' separator.
									if (this.responseLine.StartsWith("D", StringComparison.Ordinal) )
									{
										// Received directory
										directoryStack.Add( name );

										currentRemotePath = BuildPath( GetDirectoryPart(source), directoryStack, '/' );

										currentLocalPath = BuildPath( localPath, directoryStack, ScpCommand.localSeparator );
										directoryMode    = mode;

										base.M.Yd( B, 1, currentLocalPath, "", currentRemotePath, new string[1] {mode} );

										FilePath folder = new FilePath( currentLocalPath ) ;
									
										folder.Gj();

										P( ScpCommand.ackByte );
										restart = true;
									}
									else if (this.responseLine.StartsWith("C", StringComparison.Ordinal) )
									{
										currentRemotePath = BuildPath( GetDirectoryPart(source), directoryStack, '/' );

										// received file size and name.

										currentFileName = name;
										bool   isDirectory     = false;
									
										// Without recursion, the target is localPath itself unless
										// FilePath.GN() is true for it. In that case, as with
										// recursion, the name goes under the stacked folders:
										// "C:\dl" with stack ["sub"] and name "a.txt" gives
										// "C:\dl\sub\a.txt".
										if ( !recurse)
										{
											currentLocalPath = localPath;
											isDirectory    = new FilePath( currentLocalPath).GN();
										}
								
										if ( recurse || isDirectory)
										{
											currentLocalPath    = BuildPath(localPath, directoryStack, ScpCommand.localSeparator) + currentFileName;
										}

										base.M.Yd( B, 1, currentLocalPath, currentFileName, currentRemotePath, new string[1] {mode} );
										fileSize    = size;
										fileMode    = mode;

										// When M.a() is true, state -1 opens no file and leaves
										// base.G at 2; the check at the top of the next pass then
										// ends the loop.
										if ( base.M.a() )
										{
											state = -1;
										}
										else
										{
											base.G = 3;
											state = 3;
										}
									}
									else
									{
										throw new PgpException( 1103, "SCP protocol error. " + StringUtil.DB(this.responseLine    , 1) );
									}
								}
							}

							if ( state == 3 )
							{
								// A presetStream takes every file body. A local file is opened
								// only when there is none, and ownsOutput then marks it for
								// closing.
								outputStream = presetStream;

								if ( outputStream == null )
								{
									FilePath localFile = new FilePath( currentLocalPath ) ;
																		
									// With recurse, the 1102 message goes to M.g, and an error
									// reply refuses this one file so the transfer continues.
									// Without recurse, the throw happens before any reply.
									if ( !overwrite && localFile.L() )
									{
										string message = "Cannot download file: LocalFile exists and Overwrite is set to false." ;
											
										if ( recurse )
										{
											base.M.g( B, 1102, message );
										}
										else
										{
											throw new PgpException( 1102, message );
										}

										SendError(message);
										restart = true;
										state = -1;
									}
									else
									{
										try
										{
											// An IOException here follows the same pattern with
											// code 306: with recurse it is reported and refused,
											// otherwise it is thrown.
											outputStream = new FileOutputSink( currentLocalPath,  !overwrite );
											ownsOutput = true;
										}
										catch ( IOException ex )
										{
											string message = "Cannot create file: " + PgpException.c(ex);

											if ( recurse )
											{
												base.M.g( B, 306, message );
											}
											else
											{
												throw new PgpException( 306, message );
											}

											SendError(message);
											restart = true;
											state = -1;
										}
									}
								}

								// Still in state 3 only when an output is ready: receivingData
								// switches ReceiveData to writing, and the zero byte tells the
								// remote side to send the body.
								if ( state == 3 )
								{
									receivingData = true;
								
									P( ScpCommand.ackByte );

									base.G = 4;
									state = 4;
								}
							}

							if ( state == 4 )
							{
								// Each pass calls M.Jh once and checks M.BY(). The file ends when
								// ReceiveData has cleared receivingData after fileSize bytes or
								// has stored a write error in lch; the zero byte then acknowledges
								// it.
								base.M.Jh();	

								if ( !base.M.BY() )
								{
									throw new PgpException( 1001, "Encountered error while waiting for packet: server disconnected." );
								}

								if ( !receivingData || lch != null )
								{
									P( ScpCommand.ackByte );

									base.M.fr( B, 1, currentLocalPath, currentFileName, currentRemotePath );

									base.G = 5;
								}
							}

							// Clears per-file progress and returns to reading headers;
							// modifiedTime and accessedTime are kept so that a T line applies to
							// the C file after it.
							if ( restart )
							{
								ownsOutput    = false;
								receivingData    = false;
								fileSize    = -1;
								bytesTransferred    = 0;								
								currentLocalPath    = "";
								currentFileName    = "";
								currentRemotePath    = "";
								this.responseLine    = "";
								base.G    = 1;
							}
						}
						catch( Exception ex )
						{
							// Any failure becomes lch, wrapped unless it is already a
							// PgpException, and goes to M.g. State 5 then closes the output, and
							// the next pass sees lch and winds the channel down.
							Exception failure = ex;
								
							if ( failure is PgpException )
							{
								lch = (PgpException)failure;
							}
							else
							{
								lch = new PgpException(failure);
							}

							base.M.g( B, lch.w(), lch.N() );
						
							base.G    = 5;
						}

						// Closes the output under lcg, so the close does not interleave with
						// ReceiveData's write under the same lock. It then applies modifiedTime
						// when preserveTimes is set; base.G 0 makes the next pass reset and read a
						// header.
						if ( base.G == 5 )
						{
							lock (lcg)
							{
								if ( outputStream != null )
								{
									try
									{
										outputStream.Ymp();
									}
									catch ( IOException )
									{
									}
									
									if ( ownsOutput )
									{
										try
										{
											outputStream.Yml();
										}
										catch ( IOException )
										{
										}
									}
									
									outputStream = null;
								}
							}

							UpdateFileTimes( currentLocalPath, false );

							base.G    = 0;
						}
					
					} while ( !base.n );		

					// The loop above runs once per call when base.n is true, and otherwise repeats
					// until one of its breaks.
					bool stepMode    =  base.n;
					PgpException lastError    = lch;

					// Once Ry() is true: a presetStream gets Yml only when M.JC() is true, base.c
					// returns to 0, the outcome goes to M.Yq in step mode, and s() is called.
					if ( Ry() )
					{
						if ( presetStream != null && base.M != null && base.M.JC() )
						{
							try
							{
								presetStream.Yml();
							}
							catch ( IOException )
							{
							}
						}

						base.c = 0;

						if ( stepMode )
						{
							int code    = lastError != null ? lastError.w() : 0;
							string description    = lastError != null ? lastError.N() : "";

							base.M.Yq( B, code, description, localPath,	remoteFileName,	remoteDirectory );
						}

						s();				
					}

					// Outside step mode a stored error is thrown to the caller; in step mode it
					// only goes to M.Yq.
					if ( !stepMode && lastError != null )
                    {
						throw lastError;
					}

					string result    = B;
					return result;
				}
			/// <summary>
			/// Sends queued entries one at a time through base.G: 0 loads the size, 1 sends a D or
			/// E marker or the T and C headers, 4 streams the body in reads of up to 1024 bytes,
			/// and 5 closes the source and drops the entry. The queue is built when sendQueue is
			/// null.
			/// </summary>
			public string SendFiles()
				{
					if ( sendQueue == null )
						{
							string target = AppendSeparator( remoteDirectory, '/' ) + remoteFileName;
							bool   isDirectory    =  false;

							base.c    = 2;
							lch    = null;
							
							if ( base.n )
							{
								B = base.M.YGd();
							}

							sendQueue    = new ObjectList();

							// An uploadSource becomes the only entry. Its size comes from Ymn(),
							// its times come from UpdateFileTimes with an empty path, and it is
							// closed afterwards only when M.JC() was true.
							if ( uploadSource != null )
							{
								ChannelOptions   entry   = new ChannelOptions();

								entry.window    = uploadSource;

								try
								{
									entry.offset    = uploadSource.Ymn();
								}
								catch ( IOException )
								{
								}
								
								UpdateFileTimes( "", true );

								entry.name    = "";
								entry.description    = GetFileNamePart(target);
								entry.h    = GetDirectoryPart(target);
								entry.verbose    = base.M.JC();
								sendQueue.Add(entry);
							}
							else
							{
								string directory    = "";
								string pattern    = "*";

								// "C:\data\*.txt" gives directory "C:\data" and pattern "*.txt"; a
								// path for which FilePath.GN() is true is sent whole with pattern
								// "*".
								if ( HasWildcard(localPath) )
								{
									isDirectory    = true;
									directory    = GetDirectoryPart(localPath);
									pattern    = GetFileNamePart(localPath);
								}
								else
								{
									FilePath local    = new FilePath( localPath ) ;
									
									if ( local.GN() )
									{
										isDirectory    = true;
										directory    = localPath;
									}
								}

								// Directory uploads go into the folder part of the remote target,
								// the same target BuildCommandLine chose for this case.
								if ( isDirectory )
								{
									target    = GetDirectoryPart(target);
									AddDirectory( pattern, directory, target );
								}
								else
								{
									AddFile( localPath, target );
								}

							}

						}

						do
						{
							// Entries are always taken from the front, so queue order is send
							// order.
							if ( sendQueue.Count == 0 || base.M.a() )
							{
								break;
							}

							ChannelOptions entry = (ChannelOptions)sendQueue[0] ;

							try
							{
								// A stored error is rethrown here so that the catch drops this
								// entry too; each remaining entry goes the same way, one per pass,
								// and the error reaches M.g each time.
								if ( lch != null )
								{
									throw lch;
								}

								int state = base.G;

								// State 0 only loads the size and sets base.G to 1, so the headers
								// go out on the following pass.
								if ( state == 0 )
								{
									fileSize    = entry.offset;
									bytesTransferred    =  0;
									base.G    =  1;
								}
								else if ( state == 1 )
								{
									// A non-empty label marks an AddDirectory marker: enabled
									// sends "D<directoryMode> 0 <label>" and disabled sends "E".
									// No reply is awaited here; CheckResponse consumes it later.
									if ( entry.label.Length > 0 )
									{
										string line    = "";

										if ( entry.enabled )
										{
											string[] modes = new string[1] {directoryMode};

											base.M.Yd( B, 0, entry.name, "", entry.description, modes );

											line    = "D" + modes[0] + " 0 " + entry.label + ArrayDefaults.R;

											P( StringUtil.nF(	line ) );
										}
										else
                                        {
											line    = "E" + ArrayDefaults.R;
											P( StringUtil.nF(	line ) );

											base.M.fr( B, 0, entry.name, "", entry.description );
										}

										base.G    =  5;
									}
									else
									{
										// For a regular file, UpdateFileTimes reads its times when
										// preserveTimes is set. Each header must be answered by
										// the zero byte, which ReadResponse returns as an empty
										// line; any other line ends the entry with 1103.
										UpdateFileTimes( entry.name, true );

										string[] modes = new string[1] {fileMode};

										base.M.Yd( B, 0, entry.name, entry.description, entry.h, modes );										

										if ( preserveTimes )
										{
											// Times 100 and 200 give "T100 0 200 0" followed by a
											// newline.
											string timeLine = "T" + modifiedTime + " 0 " + this.accessedTime + " 0" + '\n' ;

											P( StringUtil.nF(	timeLine ) );
											
											string timeResponse    = ReadResponse( false );

											if ( !StringUtil.qR( timeResponse ) )
											{
												throw new PgpException( 1103, "SCP protocol error. " + timeResponse + "." );
											}
										}

										// fileMode "0600", size 1234 and name "a.txt" give "C0600
										// 1234 a.txt" plus ArrayDefaults.R.
										string fileLine = "C" + modes[0] + " " + entry.offset + " " + entry.description + ArrayDefaults.R;

										P( StringUtil.nF(	fileLine ) );
										
										string fileResponse    = ReadResponse( false );

										if ( !StringUtil.qR( fileResponse ) )
										{
											throw new PgpException( 1103, "SCP protocol error. " + fileResponse + "." );
										}
										
										for ( int wait    =  0; wait < keepAliveInterval    /  20; wait++ )
										{
											base.M.Jh();
										}

										base.M.XV(	0 );

										bytesTransferred    =  0;

										base.G    =  4;
										state    =  4;
									}
								}

								// Each pass checks M.BY(), consumes at most one pending reply
								// through CheckResponse (an error reply is rethrown with its
								// code), and then sends up to 1024 bytes.
								if ( state == 4 )
								{
									if ( !base.M.BY() )
									{
										string message = "Encountered error while waiting for packet: server disconnected.";

										throw new PgpException( 1001, message );
									}

									try
									{
										CheckResponse();
									}
									catch ( PgpException ex )
									{
										throw new PgpException( ex.w(), ex.N() );
									}

									if ( !base.M.a() )
									{
										byte[] buffer	= new byte[1024];

										int count = 0;
							
										try
										{
											count	= entry.window.pm(buffer, 0, buffer.Length);
										}
										catch ( Exception readError )
										{
											throw new PgpException( readError );
										}

										// The end of the stream before fileSize is reached ends the
										// entry with an error; an empty file is finished below.
										if ( count < 0 )
										{
											if ( bytesTransferred < fileSize )
											{
												throw new PgpException( new System.IO.EndOfStreamException() );
											}
											count = 0;
										}

										if ( count >= 0 )
										{
											a( buffer, 0, count );
							                    									
											base.M.XV(	0 );

											bytesTransferred    = bytesTransferred    + count;

											// M.Jh runs whenever the running total is a multiple
											// of 262144, for example after 256 full reads; a
											// zero-byte pass at total 0 also reaches it.
											if ( bytesTransferred % 262144	 == 0)
											{
												base.M.Jh();
											}

											byte[] chunk	= StringUtil.w(buffer, 0, count);

											// 512 of 2048 bytes gives 25; a fileSize of 0 gives -1
											// and skips the division.
											int percent	= fileSize    != 	 0 ? (int)((double)bytesTransferred /  (double)fileSize *  (double)100) : -1;

											base.M.a( B, 0, entry.name, entry.description, entry.h, bytesTransferred, percent, chunk );

											// Reaching fileSize finishes the file: M.fr is called,
											// the zero byte ends the body, and the remote reply is
											// read before state 5.
											if ( bytesTransferred >= fileSize	)
											{
												base.M.fr( B, 0, entry.name, entry.description, entry.h );

												P( ScpCommand.ackByte );

												ReadResponse( false );			
							                    									
												base.G    =  5;
											}
										}
									}
								}
							}
							catch ( Exception ex )
							{
								Exception failure = ex;
									
								if ( failure is PgpException )
								{
									lch = (PgpException)failure;
								}
								else
								{
									lch = new PgpException(failure);
								}

								base.M.g( B, lch.w(), lch.N() );
							
								base.G    = 5;
							}
						
							
							// Closes the source only when entry.verbose is true, which covers each
							// AddFile entry and an uploadSource when M.JC() was true. After the
							// last entry, RE() is called and M.Jh runs until Ry() is true.
							if ( base.G == 5 )
							{
								if ( entry.verbose )
								{
									try
									{
										entry.window.Yml();
									}
									catch( IOException )
									{
									}
								}


								sendQueue.RemoveAt( 0 );

								if ( sendQueue.Count == 0 )
								{
									RE();

									while ( !Ry() )
									{
										base.M.Jh();
									}
								}

								base.G    = 0;
							}

						} while ( !base.n );					

						bool stepMode    = base.n;
						PgpException lastError  = lch;

						// sendQueue goes back to null so a later SendFiles call builds a new
						// queue; the rest matches the end of ReceiveFiles, using M.Yk.
						if ( Ry() )
						{
							base.c    =  0;

							sendQueue    = null;

							if ( stepMode )
							{
								int code    = lastError != null ? lastError.w() : 0;
								string description    = lastError != null ? lastError.N() : "";

								base.M.Yk( B, code, description, localPath,	remoteFileName,	remoteDirectory );
							}
							
							s();				
						}

						if ( !stepMode && lastError != null )
                        {
							throw lastError;
						}

						string result    = B;

						return result;				
				}
			/// <summary>
			/// Fills sendQueue depth-first. Matching files are added in listing order, and with
			/// recursive each name for which GN() is true adds an enter marker, its own contents,
			/// then a leave marker. For example, folder d listing a.c and lib (holding b.c) queues
			/// a.c, enter lib, b.c, leave lib.
			/// </summary>
			private void AddDirectory( string pattern, string directory, string remotePath )
				{
					// A wildcard path with no folder part, such as "*.txt", arrives here as "" and
					// becomes ".".
					if ( directory.Equals("") )
					{
						directory = ".";
					}
			
					FilePath folder = null;

					try
					{
						folder = new FilePath( directory ).Gc();
					}
					catch ( IOException ex )
					{
						string message    = "Cannot open LocalFile: " + PgpException.c(ex);

						base.M.g( B, 303, message );
					}

					if ( folder == null )
					{
						return;
					}

					string[] names = folder.GE();

					if ( names == null)
					{
						return;
					}

					for ( int index    =  0; index < names.Length; index++)
					{
						string name = names[index];
						string localEntry = AppendSeparator( directory, ScpCommand.localSeparator ) + name;
						string remoteEntry = AppendSeparator( remotePath, '/' ) + name;

						try
						{
							FilePath entryPath = new FilePath( localEntry ) ;
							
							if ( entryPath.GN() )
							{
								if ( recursive )
								{
									ChannelOptions   entry = new ChannelOptions();
									entry.name    = localEntry;
									entry.description    = remoteEntry;
									entry.label    = name;
									entry.enabled    = true;
									sendQueue.Add(entry);

									AddDirectory( pattern, localEntry, remoteEntry );

									entry = new ChannelOptions();
									entry.name    = localEntry;
									entry.description    = remoteEntry;
									entry.label    = name;
									entry.enabled    = false;
									sendQueue.Add(entry);
								}
							}
							else
							{
								// Only names for which GN() is false are matched against the
								// pattern; the third argument is true when the local separator is
								// not '/'.
								if ( WildcardMatcher.MatchesWithCase( name, pattern,  !('/' == ScpCommand.localSeparator) ) )
								{
									AddFile( localEntry, remoteEntry );
								}
							}
						}
						catch ( PgpException ex )
						{
							// A 1001 error aborts the whole listing; any other error for one name
							// goes to M.g, and the next name is tried.
							if ( ex.w() == 1001 )
							{
								throw ex;
							}

							base.M.g( B, ex.w(), ex.N() );
						}
					}
				}
			/// <summary>
			/// Queues one file, splitting its remote name and folder from remotePath and taking its
			/// size from FilePath.T(), which state 0 loads into fileSize and the C line sends. A
			/// file for which L() is false (305) or that throws IOException on open (303) is
			/// reported and skipped.
			/// </summary>
			private void AddFile( string localFile, string remotePath )
				{
					FilePath file = new FilePath( localFile ) ;
					
					if ( !file.L() )
					{
						base.M.g( B, 305, "Could not open file \"" + localFile + "\"." );
						return;
					}

					BodyStream stream = null;

					try
					{
						stream = new FileByteSource( localFile );
					}
					catch ( IOException ex )
					{
						string message    = "Cannot open LocalFile: " + PgpException.c(ex);

						base.M.g( B, 303, message );
						return;
					}
			
					ChannelOptions   entry = new ChannelOptions();

					entry.window    = stream;
					entry.name    = localFile;
					entry.description    = GetFileNamePart(remotePath);
					entry.h    = GetDirectoryPart(remotePath);
					entry.offset    = file.T();
					entry.verbose    = true;
					sendQueue.Add(entry);
				}
			/// <summary>
			/// Frames an error reply as byte 1, the message text and the ArrayDefaults.fzn
			/// terminator, the same framing ReadResponse turns into code 1104.
			/// </summary>
			private void SendError( string message )
				{
					ByteBuffer   buffer = new ByteBuffer();

					buffer.AppendByte( (byte)1 );
					buffer.AppendText( message );
					buffer.Append( ArrayDefaults.fzn );

					P( buffer.ToArray() );
				}
			/// <summary>
			/// Takes one message from the front of inputBuffer: a lone zero byte returns "", a line
			/// led by byte 1 or 2 throws 1104 or 1103 with the text after that byte, and any other
			/// line up to the terminator is returned. Partial messages stay buffered for the next
			/// pass.
			/// </summary>
			private string ReadResponse( bool once )
				{
					string line    = "";

					// Without once, the wait ends only when a message is complete, when Ry() is
					// true (returning ""), or when M.BY() is false (code 1001). With once, a
					// single pass is made.
					while ( !Ry() || once )
					{
						lock (lcg)
						{
							base.M.Jh();

							if ( inputBuffer.GetLength() > 0 )
							{
								int end    = -1;

								if ( inputBuffer.GetByte( 0) == 0)
								{
									inputBuffer.RemoveRange( 0, 1);
									break;
								}
								else if ( inputBuffer.GetByte( 0) == 1 || inputBuffer.GetByte( 0) == 2)
								{
									end = this.inputBuffer.IndexOf( ArrayDefaults.fzn );

									if ( end > 0)
									{
										string  message = StringUtil.nM(inputBuffer.Slice( 1, end));
										int     code = inputBuffer.GetByte( 0) == 1 ? 1104 : 1103;

										this.inputBuffer.RemoveRange( 0, end + 1);

										throw new PgpException( code, message );
									}
								}
								else
								{
									end = this.inputBuffer.IndexOf( ArrayDefaults.fzn );

									if ( end > 0)
									{
										line    = StringUtil.nM(inputBuffer.Slice( 0, end));
										inputBuffer.RemoveRange( 0, end + 1);
										break;
									}										
								}
							}
						}
						
						if ( once )
                        {
							string result = line;

							return result;
						}

						if ( base.M != null && !base.M.BY())
						{
							throw new PgpException( 1001, "Encountered error while waiting for packet: server disconnected.");
						}
					}

					string response = line;

					return response;
				}
			/// <summary>
			/// A non-waiting counterpart of ReadResponse, used while a body is being sent. It
			/// consumes one complete message if present, throws only for lead byte 1 or 2, and
			/// discards any other full line.
			/// </summary>
			private void CheckResponse()
				{
					if ( inputBuffer.GetLength() > 0 )
					{
						int end    = -1;

						if ( inputBuffer.GetByte( 0) == 0)
						{
							inputBuffer.RemoveRange( 0, 1);
						}
						else if ( inputBuffer.GetByte( 0) == 1 || inputBuffer.GetByte( 0) == 2)
						{
							end = this.inputBuffer.IndexOf( ArrayDefaults.fzn );

							if ( end > 0)
							{
								string message = StringUtil.nM(inputBuffer.Slice( 1, end));
								int    code = inputBuffer.GetByte( 0) == 1 ? 1104 : 1103;

								this.inputBuffer.RemoveRange( 0, end + 1);

								throw new PgpException( code, message );
							}
						}
						else
						{
							end = this.inputBuffer.IndexOf( ArrayDefaults.fzn );

							if ( end > 0)
							{
								this.inputBuffer.RemoveRange( 0, end + 1);
							}
						}
					}
				}
			/// <summary>
			/// With readTimes, it zeroes both times and, when preserveTimes is set, loads them from
			/// FilePath.j() / 1000 for a path where L() is true, or from DateFormatter().w() / 1000
			/// otherwise; accessedTime copies modifiedTime. Without readTimes, any failure is
			/// reported as 1105 instead of being thrown.
			/// </summary>
			private void UpdateFileTimes( string path, bool readTimes )
				{
					if ( readTimes )
					{
						modifiedTime    		 =  0;
						this.accessedTime    = 0;

						if ( preserveTimes )
						{
							if ( new FilePath(path).L() )
							{
								FilePath file = new FilePath( path );

								modifiedTime    		 = (int)( file.j() / 1000 );
								this.accessedTime    = modifiedTime;
							}
							else
							{
								modifiedTime    		 = (int)( new DateFormatter().w() / 1000 );
								this.accessedTime    = modifiedTime;
							}
						}
					}
					else
					{
						try
						{
							if ( preserveTimes )
	                        {
								// The cast to long before multiplying keeps a value such as
								// 2,000,000,000 seconds from overflowing int.
								long time	= (long)modifiedTime    * 1000;
								new FilePath( path ).K(time);
							}
						}
						catch ( Exception )
						{
							base.M.g( B, 1105, "Failed to set the file time.(file:" + path + ")" );
						}
					}
				}
			/// <summary>
			/// While a body is arriving, only the bytes still owed are written: with fileSize 1000,
			/// 900 done and a 256-byte packet, 100 are written and receivingData clears, and the
			/// other 156 are neither written nor buffered. All other data goes to inputBuffer.
			/// </summary>
			public override void ReceiveData( SshPacket packet )
				{
					byte[] data	= packet.R();

					if ( base.c == 1 && receivingData)
					{
						try
						{
							int  count	= (int)Math.Min( fileSize - bytesTransferred	, (long)data.Length );

							bytesTransferred    = bytesTransferred    + count;

							lock (lcg)
							{
								if ( 	outputStream != null )
								{
									outputStream.pY(data	, 0, count);
								}
							}

							data	= StringUtil.w(data	, 0, count);

							int percent	= fileSize != 0	 ? (int)(	(double)bytesTransferred  /  (double)fileSize *  (double)100	) : -1;

							base.M.a( B, 1, currentLocalPath, currentFileName, currentRemotePath, bytesTransferred, percent, data );

							if ( bytesTransferred >= fileSize	)
							{
								receivingData    = false;
							}
						}
						catch ( IOException ex )
						{
							// A write failure is reported as 304 and stored in lch, so state 4
							// finishes the file and the next pass ends the channel.
							string message = "Cannot write LocalFile: " + PgpException.c(ex);

							base.M.g( B, 304, message );
							
							lch    = new PgpException(304, message);
							receivingData    = false;
						}
					}
					else
					{
						if ( data	.Length > 0)
						{
							this.inputBuffer.Append(data	);
						}
					}
				}
			/// <summary>
			/// seconds * 1000L is computed as a long, so large second counts do not overflow before
			/// DateFormatter receives them.
			/// </summary>
			private string FormatTime( int seconds )
				{
					string text = (new DateFormatter(seconds * 1000L)).v("MM/dd/yyyy HH:mm:ss");
					return text;
				}
			/// <summary>
			/// Root "C:\dl", parts ["a", "b"] and '\\' give "C:\dl\a\b\"; a root for which
			/// StringUtil.qR is true yields "a\b\".
			/// </summary>
			private static string BuildPath( string root, ObjectList parts, char separator )
				{
					root    = AppendSeparator(root, separator);
				
					for ( int index    = 0; index < parts.Count; index++)
					{
						root    = root +  parts[index]  +  separator ;
					}

					return root;
				}
			/// <summary>
			/// A path already ending in '/' or in the local separator is returned as is, whichever
			/// separator was requested; otherwise the requested one is added, so "dir" with '/'
			/// gives "dir/".
			/// </summary>
			private static string AppendSeparator( string path, char separator )
				{
					if ( StringUtil.qR(path) )
					{
						return "";
					}
			
					char last = path[path.Length - 1];
			
					if ( last ==  ScpCommand.localSeparator ||  last == '/' )
					{
						return path;
					}

					return  path +  separator ;
				}
			/// <summary>
			/// A path already wrapped in double quotes, or one with no spaces and no backslashes,
			/// passes unchanged; /a b/c becomes "/a b/c".
			/// </summary>
			private static string QuoteIfNeeded( string path )
				{
					if ( StringUtil.qR(path) )
					{
						return path;
					}

					if ( path[0] ==  '\"' && path[path.Length - 1] == '\"' )
					{
						return path;
					}

					if ( path.IndexOf(' ') < 0 && path.IndexOf('\\') < 0 )
					{
						return path;
					}

					return "\"" + path + "\"";
				}
			/// <summary>
			/// Accepts a single name component only: "a.txt" passes, while "..", "x/y", "x\y" and,
			/// where the local separator is '\\', "C:x" are refused.
			/// </summary>
			private static bool IsPlainName( string name )
				{
					if ( StringUtil.qR(name) || name == "." || name == ".." )
					{
						return false;
					}

					if ( name.IndexOf('/') >= 0 || name.IndexOf('\\') >= 0 || name.IndexOf(ScpCommand.localSeparator) >= 0 )
					{
						return false;
					}

					if ( ScpCommand.localSeparator == '\\' && name.IndexOf(':') >= 0 )
					{
						return false;
					}

					return true;
				}
			/// <summary>
			/// '&lt;' counts as a wildcard alongside '?' and '*'.
			/// </summary>
			private static bool HasWildcard( string path )
				{
					for ( int index    = 0; index < path.Length; index++)
					{
						char current = path[index];

						if ( current == '?' || current == '*' || current == '<')
						{
							return true;
						}
					}

					return false;
				}
			/// <summary>
			/// Returns the later of the last '\\' and the last '/', or -1 when neither occurs, so
			/// both separator styles split paths.
			/// </summary>
			private static int LastSeparatorIndex( string path )
				{
					int backslash = path.LastIndexOf('\\');
					int slash = path.LastIndexOf('/');

					if ( backslash > slash )
					{
						slash = backslash;
					}

					return slash;
				}
			/// <summary>
			/// "/a.txt" keeps "/", "a.txt" gives "", "C:\a.txt" keeps "C:\" because the separator
			/// follows a drive colon, and "/home/u/a.txt" gives "/home/u".
			/// </summary>
			private static string GetDirectoryPart( string path )
				{
					int index    = LastSeparatorIndex(path);
					if ( index == 0)
					{
						return StringUtil.wt(path, 0, 1);
					}
					else if ( index ==  -1)
					{
						return "";
					}
					else if ( index > 1 && path[index  -  1]  ==  ':' )
					{
						return StringUtil.wt(path, 0, index  +  1);
					}
				
					return StringUtil.wt(path, 0, index );
				}
			/// <summary>
			/// Returns the text after the last separator, or the whole path when there is none.
			/// </summary>
			private static string GetFileNamePart( string path )
				{
					int index    = LastSeparatorIndex(path);

					if (  index == -1 )
					{
						return path;
					}
					
					return StringUtil.DB(path, index  +  1);
				}
		}

}
