/*
 * Routes remote file storage work to one of several per-provider client objects chosen by
 * serviceProvider. Settings come in through short public setters and the named options of lS, and
 * they stay in fields until an operation runs. Perform refuses to start while another action runs
 * and records the action code. ConfigureProvider then builds the matching client on first use and
 * copies every stored setting into it, and the action method resolves names against the current
 * directory. Clients call back through event objects bound to this instance, and those calls go on
 * to the owner's sink; listing entries are filtered and collected only during a listing.
 */
using System;
using System.Linq;

namespace belmelia
{
	/// <summary>
	/// Implements ATB and HF so that the per-provider event objects can call back into it, and the
	/// same ATB methods then pass each event on to the owner's sink. Each provider client is held
	/// in its own field and reused across operations once built.
	/// </summary>
	internal sealed class ATr : AdQ, ATB, HF {
		/// <summary>
		/// When true, each data chunk event first calls Mh on the current provider's client. It
		/// also lets Download proceed with neither a local file nor a download stream. Set through
		/// the AllowTransferEventOnly option.
		/// </summary>
		private bool allowTransferEventOnly;
		
		/// <summary>
		/// Passed to each client's i call in ConfigureProvider; set by Y and reset to 0.
		/// </summary>
		private int transferOption;
		
		/// <summary>
		/// Third argument to MatchesMask when listed names are filtered against remoteFile; Reset
		/// makes it true.
		/// </summary>
		private bool ignoreFileMaskCasing;
		
		/// <summary>
		/// Read only by the provider 1 branch of Upload. With it set and overwrite on, an existing
		/// item gets a new version through F instead of being deleted and uploaded again.
		/// </summary>
		private bool newVersionOnOverwrite;
		
		/// <summary>
		/// Download checks it against an existing local file, several Upload branches check it
		/// against an existing remote item, and every client receives it.
		/// </summary>
		private bool overwrite;
		
		/// <summary>
		/// Set by the RecursiveDirList option. ListDirectory hands it to several clients, and for
		/// the bucket-style providers a false value makes ss("/") be called before listing.
		/// </summary>
		protected internal bool Q;
		
		/// <summary>
		/// Provider code that every switch in this class branches on. Codes 0 to 4 and 6 to 14 have
		/// branches, and ConfigureProvider rejects any other code with error 601. Reset sets it to
		/// 0.
		/// </summary>
		private int serviceProvider;
		
		private long startByte;
		
		/// <summary>
		/// Each client field stays null until lS or ConfigureProvider first needs that provider,
		/// and Reset sets all of them back to null.
		/// </summary>
		private AOJ azureBlobClient;
		
		private AOx azureFileClient;
		
		private AOc backblazeClient;
		
		private AOe provider1Client;
		
		private AOY provider2Client;
		
		private AOG googleDriveClient;
		
		private ATv provider10Client;
		
		private ATT provider4Client;
		
		/// <summary>
		/// Code of the action Perform is running, 0 when idle. CheckNotBusy refuses new work while
		/// it is nonzero, and w only collects listing entries while it is 7.
		/// </summary>
		private int currentAction;
		
		/// <summary>
		/// Firewall settings that ApplyFirewall compares with and installs into the active client;
		/// created once in the constructor.
		/// </summary>
		private ApY firewall;
		
		private dHp connectionSettings;
		
		/// <summary>
		/// Set by Ki and handed to each client through lB.
		/// </summary>
		private AYQ clientSettings;
		
		private AYQ serverSettings;
		
		/// <summary>
		/// Replaced on every ConfigureProvider call by the Pe value of the current client, read
		/// after the connection values are applied.
		/// </summary>
		private AYQ providerSettings;
		
		/// <summary>
		/// Set by KY and handed to each client through Vj.
		/// </summary>
		private int connectionOption;
		
		/// <summary>
		/// Owner that receives forwarded events. It stays null when the owner does not implement
		/// ATB, and then every forwarding method does nothing.
		/// </summary>
		private ATB eventSink;
		
		/// <summary>
		/// Credential values; ConfigureProvider reads different members of it for different
		/// providers.
		/// </summary>
		private ATM authSettings = new ATM();
		
		/// <summary>
		/// Entries built by w during a listing. ListDirectory clears it first, and the
		/// NormalizedFileName option reads it by index.
		/// </summary>
		private AFx directoryEntries = new AFx();
		
		/// <summary>
		/// Set by i; given through KH or s to the providers that take a token.
		/// </summary>
		private dOA accessToken = new dOA();
		
		/// <summary>
		/// Output pattern FormatDate applies to listed times. Reset puts in a default, and the
		/// DateFormat option replaces it.
		/// </summary>
		private dOA dateFormat = new dOA();
		
		/// <summary>
		/// The three encryption values go to every client. Download also checks them when startByte
		/// is positive.
		/// </summary>
		private dOA encryptionPassword = new dOA();
		
		private dOA encryptionIV = new dOA();
		
		private dOA encryptionKey = new dOA();
		
		/// <summary>
		/// Set by L or D. Its t() value is what Download and Upload test for a given local file.
		/// </summary>
		private IWA localFile = new IWA();
		
		/// <summary>
		/// Compared with each client's ehf by ApplyLocalHost and installed through lx when they
		/// differ.
		/// </summary>
		private dOA localHost = new dOA();
		
		/// <summary>
		/// Name used by Download, Upload, RenameFile and CopyFile, and the mask for listing
		/// callbacks; MakeDirectory overwrites it with the directory it created.
		/// </summary>
		private dOA remoteFile = new dOA();
		
		/// <summary>
		/// Current remote directory text, rebuilt by Z from remotePathParts with a "/" before each
		/// part; ResolvePath joins relative names onto it.
		/// </summary>
		private dOA remotePath = new dOA();
		
		/// <summary>
		/// Segments of the current remote directory, kept in step with remotePath by Z.
		/// </summary>
		private IWQ remotePathParts = new IWQ();
		
		/// <summary>
		/// Download gives this to the client's c call before fetching. Download also accepts a
		/// non-null value in place of a local file name.
		/// </summary>
		private AFz downloadStream = null;
		
		/// <summary>
		/// Upload gives this to the client's r call and accepts a non-null value in place of a
		/// local file name.
		/// </summary>
		private AFz uploadStream = null;
		/// <summary>
		/// Keeps the owner as the event sink only when it implements ATB, and creates the firewall
		/// and connection settings objects. It then runs Reset, which relies on authSettings,
		/// directoryEntries and the other field initialisers having run already.
		/// </summary>
		public ATr(object owner, object settings) : 
				base(settings) {
			bool notSink = !(owner is ATB);
			if (!notSink) {
				eventSink = ((ATB)(owner));
			}
			firewall = new ApY();
			connectionSettings = new dHp();
			this.Reset();
		}
		/// <summary>
		/// Puts every option back to its default and drops all provider clients, so the next
		/// ConfigureProvider builds fresh ones. The text holders are emptied through G, and
		/// dateFormat receives its default pattern.
		/// </summary>
		private void Reset() {
			allowTransferEventOnly = false;
			this.currentAction = 0;
			downloadStream = null;
			transferOption = 0;
			ignoreFileMaskCasing = true;
			newVersionOnOverwrite = false;
			this.overwrite = false;
			Q = false;
			remotePathParts.p();
			serviceProvider = 0;
			this.startByte = 0;
			uploadStream = null;
			connectionOption = 0;
			eyr = null;
			azureBlobClient = null;
			azureFileClient = null;
			provider1Client = null;
			this.backblazeClient = null;
			eyv = null;
			provider2Client = null;
			googleDriveClient = null;
			eyx = null;
			provider10Client = null;
			eyz = null;
			eza = null;
			provider4Client = null;
			ezc = null;
			authSettings.h();
			accessToken.G();
			dateFormat.s("yyyy-MM-dd\'T\'HH:mm:ss");
			directoryEntries.Clear();
			encryptionPassword.G();
			encryptionIV.G();
			encryptionKey.G();
			localFile.L();
			localHost.G();
			remoteFile.G();
			remotePath.G();
		}
		public void i(string value) {
			accessToken.s(value);
		}
		public void Y(int value) {
			transferOption = value;
		}
		/// <summary>
		/// Getter and setter pairs for the IV and key; lS reuses them for the EncryptionIV and
		/// EncryptionKey options.
		/// </summary>
		public string p() {
			string result = encryptionIV.D();
			return result;
		}
		public void e(string value) {
			encryptionIV.s(value);
		}
		public string F() {
			string result = encryptionKey.D();
			return result;
		}
		public void V(string value) {
			encryptionKey.s(value);
		}
		public void L(string fileName) {
			localFile.t(fileName);
		}
		public void D(IWA file) {
			localFile.L(file);
		}
		public void o(bool value) {
			this.overwrite = value;
		}
		/// <summary>
		/// Stores the remote file name after the same Hv call with a backslash and a forward slash
		/// that Z applies to directories.
		/// </summary>
		public void w(string fileName) {
			remoteFile.s(fileName);
			remoteFile.Hv("\\", "/");
		}
		/// <summary>
		/// Changes the current remote directory. An empty directory, or one for which mh("/")
		/// holds, resets the path to the root. Otherwise the text is split into non-empty segments.
		/// When mn("/") holds, those segments replace the stored ones; otherwise they are applied
		/// one by one to the stored ones. The remote path text is then rebuilt from the segment
		/// list. It is refused while an action runs, because the action methods read remotePath.
		/// </summary>
		public void Z(string directory) {
			dOA path = new dOA();
			CheckNotBusy();
			path.s(directory);
			path.Hv("\\", "/");
			IWQ parts;
			bool absolute;
			int index;
			bool flag = (path.e() <= 0) || path.mh("/");
			if (!flag) {
				parts = new IWQ();
				absolute = path.mn("/");
				SplitPath(path.D(), "/", parts);
				// flag is reused here: it becomes true when mn("/") did not hold, which takes the
				// relative branch below.
				flag = !absolute;
				if (!flag) {
					remotePathParts.p();
					for (index = 0; (index < parts.h()); index = (index + 1)) {
						remotePathParts.D(parts.k(index));
					}
				}
				else {
					// Relative walk: an item for which s(".", item) is 0 is skipped, an item
					// matching ".." that way drops the last stored segment, and anything else is
					// added. For example, stored [docs] with items [a, .., b] becomes [docs, a],
					// then [docs], then [docs, b].
					for (index = 0; (index < parts.h()); index = (index + 1)) {
						flag = !(s(".", parts.k(index)) == 0);
						if (!flag) {
							continue;
						}
						flag = !(s("..", parts.k(index)) == 0);
						if (!flag) {
							flag = remotePathParts.h() > 0;
							if (!flag) {
								// Thrown with 604 when ".." arrives and no stored segment is left
								// to drop.
								throw new dWA(604, "Cannot change to parent directory. The current directory is the root.");
							}
							else {
								remotePathParts.w((remotePathParts.h() - 1));
							}
						}
						else {
							remotePathParts.D(parts.k(index));
						}
					}
				}
				// The text is rebuilt from nothing, with "/" before each stored segment, so [docs,
				// b] yields /docs/b and an empty list yields empty text.
				remotePath.G();
				for (index = 0; (index < remotePathParts.h()); index = (index + 1)) {
					remotePath.h("/");
					remotePath.h(remotePathParts.k(index));
				}
			}
			else {
				remotePath.s("");
				remotePathParts.p();
			}
		}
		public void Ki(AYQ settings) {
			clientSettings = settings;
		}
		public void KY(int value) {
			connectionOption = value;
		}
		/// <summary>
		/// Handles named options. For the options held here, a false option.D() reads the current
		/// value back as text, and a true one stores the value from option.o() or option.M() and
		/// returns empty text. NormalizedFileName and CopyFile have their own conditions below. Any
		/// other name, or those two when their condition fails, goes to the current provider's
		/// client, built on first use so options can be set before any operation. With an unknown
		/// provider code the base class answers.
		/// </summary>
		protected internal override string lS(IMe option) {
			int index;
			AIe s3Events;
			AIF blobEvents;
			AIY fileEvents;
			AIp b2Events;
			AIG provider1Events;
			AOU oceanEvents;
			AOv provider2Events;
			AOA driveEvents;
			AOI provider9Events;
			AOT provider10Events;
			AOr provider13Events;
			AOW provider14Events;
			AOK provider4Events;
			PELBEDOR provider7Events;
			string result;
			// Option names are tested through option.i one at a time in this order, and the first
			// match decides.
			bool flag = !option.i("AllowTransferEventOnly");
			if (!flag) {
				flag = !option.D();
				if (!flag) {
					result = allowTransferEventOnly.ToString();
				}
				else {
					allowTransferEventOnly = option.M();
					result = "";
				}
			}
			else {
				flag = !option.i("DateFormat");
				if (!flag) {
					flag = !option.D();
					if (!flag) {
						result = dateFormat.D();
					}
					else {
						dateFormat.s(option.o());
						result = "";
					}
				}
				else {
					flag = !option.i("EncryptionIV");
					if (!flag) {
						flag = !option.D();
						if (!flag) {
							result = this.p();
						}
						else {
							this.e(option.o());
							result = "";
						}
					}
					else {
						flag = !option.i("EncryptionKey");
						if (!flag) {
							flag = !option.D();
							if (!flag) {
								result = F();
							}
							else {
								V(option.o());
								result = "";
							}
						}
						else {
							flag = !option.i("IgnoreFileMaskCasing");
							if (!flag) {
								flag = !option.D();
								if (!flag) {
									result = ignoreFileMaskCasing.ToString();
								}
								else {
									ignoreFileMaskCasing = option.M();
									result = "";
								}
							}
							else {
								flag = !option.i("NewVersionOnOverwrite");
								if (!flag) {
									flag = !option.D();
									if (!flag) {
										result = (newVersionOnOverwrite ? "True" : "False");
									}
									else {
										newVersionOnOverwrite = option.M();
										result = "";
									}
								}
								else {
									// Answered only when option.D() is true. It requires provider
									// 3, which the error text names GoogleDrive, and returns the j
									// value of the listed entry at index option.k(), or empty text
									// when the index is outside the list. With 2 entries, index 2
									// or -1 gives empty text.
									flag = !option.i("NormalizedFileName") || !option.D();
									if (!flag) {
										flag = serviceProvider == 3;
										if (!flag) {
											throw new dWA(601, "NormalizedFileName can only be used with the GoogleDrive provider.");
										}
										index = option.k();
										flag = (index < 0) || !(index < directoryEntries.Count);
										if (!flag) {
											result = ((AIN)(directoryEntries[index])).j();
										}
										else {
											result = "";
										}
									}
									else {
										flag = !option.i("RecursiveDirList");
										if (!flag) {
											flag = !option.D();
											if (!flag) {
												result = Q.ToString();
											}
											else {
												Q = option.M();
												result = "";
											}
										}
										else {
											// CopyFile starts a copy through Ke when option.D() is
											// false, using option.o() as the target name, and
											// returns empty text. A true D() sends the name on to
											// the provider client instead.
											flag = !option.i("CopyFile") || option.D();
											if (!flag) {
												this.Ke(option.o());
												result = "";
											}
											else {
												// Each branch builds an event object bound to this,
												// creates the client with it and egi, then gives the
												// event object the client, in the same order
												// ConfigureProvider uses. Providers 2, 3, 9, 10, 13,
												// 14 and 4 also pass this instance to the client.
												switch (serviceProvider) {
												case 0:
													flag = !(eyr == null);
													if (!flag) {
														s3Events = new AIe(this);
														eyr = new AdK(s3Events, egi);
														s3Events.w(eyr);
													}
													result = eyr.lS(option);
													break;
												case 6:
													flag = !(azureBlobClient == null);
													if (!flag) {
														blobEvents = new AIF(this);
														azureBlobClient = new AOJ(blobEvents, egi);
														blobEvents.i(azureBlobClient);
													}
													result = azureBlobClient.lS(option);
													break;
												case 11:
													flag = !(azureFileClient == null);
													if (!flag) {
														fileEvents = new AIY(this);
														azureFileClient = new AOx(fileEvents, egi);
														fileEvents.h(azureFileClient);
													}
													result = azureFileClient.lS(option);
													break;
												case 12:
													flag = !(backblazeClient == null);
													if (!flag) {
														b2Events = new AIp(this);
														backblazeClient = new AOc(b2Events, egi);
														b2Events.F(backblazeClient);
													}
													result = backblazeClient.lS(option);
													break;
												case 1:
													flag = !(provider1Client == null);
													if (!flag) {
														provider1Events = new AIG(this);
														provider1Client = new AOe(provider1Events, egi);
														provider1Events.b(provider1Client);
													}
													result = provider1Client.lS(option);
													break;
												case 8:
													flag = !(eyv == null);
													if (!flag) {
														oceanEvents = new AOU(this);
														eyv = new ATK(oceanEvents, egi);
														oceanEvents.w(eyv);
													}
													result = eyv.lS(option);
													break;
												case 2:
													flag = !(provider2Client == null);
													if (!flag) {
														provider2Events = new AOv(this);
														provider2Client = new AOY(provider2Events, egi, this);
														provider2Events.h(provider2Client);
													}
													result = provider2Client.lS(option);
													break;
												case 3:
													flag = !(googleDriveClient == null);
													if (!flag) {
														driveEvents = new AOA(this);
														googleDriveClient = new AOG(driveEvents, egi, this);
														driveEvents.X(googleDriveClient);
													}
													result = googleDriveClient.lS(option);
													break;
												case 9:
													flag = !(eyx == null);
													if (!flag) {
														provider9Events = new AOI(this);
														eyx = new ATU(provider9Events, egi, this);
														provider9Events.w(eyx);
													}
													result = eyx.lS(option);
													break;
												case 10:
													flag = !(provider10Client == null);
													if (!flag) {
														provider10Events = new AOT(this);
														provider10Client = new ATv(provider10Events, egi, this);
														provider10Events.i(provider10Client);
													}
													result = provider10Client.lS(option);
													break;
												case 13:
													flag = !(eyz == null);
													if (!flag) {
														provider13Events = new AOr(this);
														eyz = new ATA(provider13Events, egi, this);
														provider13Events.w(eyz);
													}
													result = eyz.lS(option);
													break;
												case 14:
													flag = !(eza == null);
													if (!flag) {
														provider14Events = new AOW(this);
														eza = new ATI(provider14Events, egi, this);
														provider14Events.w(eza);
													}
													result = eza.lS(option);
													break;
												case 4:
													flag = !(provider4Client == null);
													if (!flag) {
														provider4Events = new AOK(this);
														provider4Client = new ATT(provider4Events, egi, this);
														provider4Events.r(provider4Client);
													}
													result = provider4Client.lS(option);
													break;
												case 7:
													flag = !(ezc == null);
													if (!flag) {
														provider7Events = new PELBEDOR(this);
														ezc = new ABv(provider7Events, egi);
														provider7Events.w(ezc);
													}
													result = ezc.lS(option);
													break;
												default:
													result = base.lS(option);
													break;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Forwards xT only to the client of the current provider, and only when that client has
		/// been built. Clients of other providers are left alone, and an unknown code does nothing.
		/// </summary>
		public override void xT() {
			int provider = serviceProvider;
			bool isNull;
			switch (provider) {
				case 0:
				isNull = (eyr == null);
				if (!isNull) {
					eyr.xT();
				}
				break;
				case 6:
				isNull = (azureBlobClient == null);
				if (!isNull) {
					azureBlobClient.xT();
				}
				break;
				case 11:
				isNull = (azureFileClient == null);
				if (!isNull) {
					azureFileClient.xT();
				}
				break;
				case 12:
				isNull = (backblazeClient == null);
				if (!isNull) {
					backblazeClient.xT();
				}
				break;
				case 1:
				isNull = (provider1Client == null);
				if (!isNull) {
					provider1Client.xT();
				}
				break;
				case 8:
				isNull = (eyv == null);
				if (!isNull) {
					eyv.xT();
				}
				break;
				case 2:
				isNull = (provider2Client == null);
				if (!isNull) {
					provider2Client.xT();
				}
				break;
				case 3:
				isNull = (googleDriveClient == null);
				if (!isNull) {
					googleDriveClient.xT();
				}
				break;
				case 9:
				isNull = (eyx == null);
				if (!isNull) {
					eyx.xT();
				}
				break;
				case 10:
				isNull = (provider10Client == null);
				if (!isNull) {
					provider10Client.xT();
				}
				break;
				case 13:
				isNull = (eyz == null);
				if (!isNull) {
					eyz.xT();
				}
				break;
				case 14:
				isNull = (eza == null);
				if (!isNull) {
					eza.xT();
				}
				break;
				case 4:
				isNull = (provider4Client == null);
				if (!isNull) {
					provider4Client.xT();
				}
				break;
				case 7:
				isNull = (ezc == null);
				if (!isNull) {
					ezc.xT();
				}
				break;
			}
		}
		/// <summary>
		/// Public entry for a copy: runs action 8 through Perform with the target name.
		/// </summary>
		public void Ke(string targetName) {
			Perform(8, targetName);
		}
		/// <summary>
		/// Action codes: 1 make directory, 2 remove directory, 3 upload, 4 download, 5 rename, 6
		/// delete, 7 list, 8 copy. The busy check comes before currentAction is set. The finally
		/// block puts currentAction back to 0 even when configuration or the action throws, so a
		/// failed call does not leave the object refusing all later work. An unknown code still
		/// configures the provider and then does nothing.
		/// </summary>
		private void Perform(int action, string argument) {
			CheckNotBusy();
			currentAction = action;
			try {
				ConfigureProvider();
				switch (currentAction) {
					case 6:
					DeleteFile(argument);
					break;
					case 4:
					Download();
					break;
					case 7:
					ListDirectory();
					break;
					case 1:
					MakeDirectory(argument);
					break;
					case 2:
					RemoveDirectory(argument);
					break;
					case 5:
					RenameFile(argument);
					break;
					case 3:
					Upload();
					break;
					case 8:
					CopyFile(argument);
					break;
				}
			}
			finally {
				currentAction = 0;
			}
		}
		/// <summary>
		/// Builds the current provider's client on first use. On every call it then pushes the
		/// whole stored state into it: firewall, connection, server and client settings, connection
		/// option, credentials, transfer option, encryption values, overwrite flag, local host,
		/// local file, start byte and xf(). Credentials differ: 0, 7, 8, 13 and 14 take
		/// authSettings b and c; 9 takes those plus the token and t; 1, 2, 3 and 4 only the token;
		/// 6 and 11 take b and w; 12 takes p and r; 10 takes the token plus L, k, s and n.
		/// </summary>
		private void ConfigureProvider() {
			AIe s3Events;
			AIF blobEvents;
			AIY fileEvents;
			AIp b2Events;
			AIG provider1Events;
			AOU oceanEvents;
			AOv provider2Events;
			AOA driveEvents;
			AOI provider9Events;
			AOT provider10Events;
			AOr provider13Events;
			AOW provider14Events;
			AOK provider4Events;
			PELBEDOR provider7Events;
			int provider = serviceProvider;
			bool flag;
			switch (provider) {
				case 0:
				flag = !(eyr == null);
				if (!flag) {
					s3Events = new AIe(this);
					eyr = new AdK(s3Events, egi);
					s3Events.w(eyr);
				}
				ApplyFirewall(eyr);
				eyr.@as(connectionSettings);
				eyr.VN(serverSettings);
				eyr.lB(clientSettings);
				eyr.Vj(connectionOption);
				// providerSettings is read back only after the connection values above are set.
				providerSettings = eyr.Pe();
				eyr.s(authSettings.b());
				eyr.sY(authSettings.c());
				eyr.i(transferOption);
				eyr.A(encryptionPassword.D());
				((AdT)(eyr)).w(encryptionIV.D());
				((AdT)(eyr)).h(encryptionKey.D());
				eyr.u(overwrite);
				ApplyLocalHost(eyr);
				eyr.p(localFile);
				eyr.Y(startByte);
				eyr.lv(xf());
				break;
				case 6:
				flag = !(azureBlobClient == null);
				if (!flag) {
					blobEvents = new AIF(this);
					azureBlobClient = new AOJ(blobEvents, egi);
					blobEvents.i(azureBlobClient);
				}
				ApplyFirewall(azureBlobClient);
				azureBlobClient.@as(connectionSettings);
				azureBlobClient.VN(serverSettings);
				azureBlobClient.lB(clientSettings);
				azureBlobClient.Vj(connectionOption);
				providerSettings = azureBlobClient.Pe();
				azureBlobClient.r(authSettings.b());
				azureBlobClient.o(authSettings.w());
				azureBlobClient.i(transferOption);
				((AdT)(azureBlobClient)).A(encryptionPassword.D());
				azureBlobClient.w(encryptionIV.D());
				((AdT)(azureBlobClient)).h(encryptionKey.D());
				((AdT)(azureBlobClient)).u(overwrite);
				ApplyLocalHost(azureBlobClient);
				azureBlobClient.p(localFile);
				// Only the blob branch also calls c with empty text after setting the local file.
				azureBlobClient.c("");
				azureBlobClient.Y(startByte);
				azureBlobClient.lv(xf());
				break;
				case 11:
				flag = !(azureFileClient == null);
				if (!flag) {
					fileEvents = new AIY(this);
					azureFileClient = new AOx(fileEvents, egi);
					fileEvents.h(azureFileClient);
				}
				ApplyFirewall(azureFileClient);
				azureFileClient.@as(connectionSettings);
				azureFileClient.VN(serverSettings);
				azureFileClient.lB(clientSettings);
				azureFileClient.Vj(connectionOption);
				providerSettings = azureFileClient.Pe();
				azureFileClient.c(authSettings.b());
				azureFileClient.k(authSettings.w());
				azureFileClient.i(transferOption);
				((AdT)(azureFileClient)).A(encryptionPassword.D());
				((AdT)(azureFileClient)).w(encryptionIV.D());
				((AdT)(azureFileClient)).h(encryptionKey.D());
				azureFileClient.u(overwrite);
				ApplyLocalHost(azureFileClient);
				azureFileClient.p(localFile);
				azureFileClient.Y(startByte);
				azureFileClient.lv(xf());
				break;
				case 12:
				flag = !(backblazeClient == null);
				if (!flag) {
					b2Events = new AIp(this);
					backblazeClient = new AOc(b2Events, egi);
					b2Events.F(backblazeClient);
				}
				ApplyFirewall(backblazeClient);
				backblazeClient.@as(connectionSettings);
				backblazeClient.VN(serverSettings);
				backblazeClient.lB(clientSettings);
				backblazeClient.Vj(connectionOption);
				providerSettings = backblazeClient.Pe();
				backblazeClient.h(authSettings.p());
				backblazeClient.s(authSettings.r());
				backblazeClient.i(transferOption);
				((AdT)(backblazeClient)).A(encryptionPassword.D());
				((AdT)(backblazeClient)).w(encryptionIV.D());
				((AdT)(backblazeClient)).h(encryptionKey.D());
				backblazeClient.u(overwrite);
				backblazeClient.p(localFile);
				ApplyLocalHost(backblazeClient);
				backblazeClient.Y(startByte);
				backblazeClient.lv(xf());
				break;
				case 1:
				flag = !(provider1Client == null);
				if (!flag) {
					provider1Events = new AIG(this);
					provider1Client = new AOe(provider1Events, egi);
					provider1Events.b(provider1Client);
				}
				ApplyFirewall(provider1Client);
				provider1Client.@as(connectionSettings);
				provider1Client.VN(serverSettings);
				provider1Client.lB(clientSettings);
				provider1Client.Vj(connectionOption);
				providerSettings = provider1Client.Pe();
				provider1Client.KH(accessToken.D());
				((AdT)(provider1Client)).i(transferOption);
				((AdT)(provider1Client)).A(encryptionPassword.D());
				((AdT)(provider1Client)).w(encryptionIV.D());
				provider1Client.h(encryptionKey.D());
				((AdT)(provider1Client)).u(overwrite);
				provider1Client.p(localFile);
				ApplyLocalHost(provider1Client);
				provider1Client.Y(startByte);
				provider1Client.lv(xf());
				break;
				case 8:
				flag = !(eyv == null);
				if (!flag) {
					oceanEvents = new AOU(this);
					eyv = new ATK(oceanEvents, egi);
					oceanEvents.w(eyv);
				}
				ApplyFirewall(eyv);
				eyv.@as(connectionSettings);
				eyv.VN(serverSettings);
				eyv.lB(clientSettings);
				eyv.Vj(connectionOption);
				providerSettings = eyv.Pe();
				eyv.s(authSettings.b());
				eyv.sY(authSettings.c());
				eyv.i(transferOption);
				eyv.A(encryptionPassword.D());
				((AdT)(eyv)).w(encryptionIV.D());
				((AdT)(eyv)).h(encryptionKey.D());
				eyv.u(overwrite);
				ApplyLocalHost(eyv);
				eyv.p(localFile);
				eyv.Y(startByte);
				eyv.lv(xf());
				break;
				case 2:
				flag = !(provider2Client == null);
				if (!flag) {
					provider2Events = new AOv(this);
					provider2Client = new AOY(provider2Events, egi, this);
					provider2Events.h(provider2Client);
				}
				ApplyFirewall(provider2Client);
				provider2Client.@as(connectionSettings);
				provider2Client.VN(serverSettings);
				provider2Client.lB(clientSettings);
				provider2Client.Vj(connectionOption);
				providerSettings = provider2Client.Pe();
				provider2Client.KH(accessToken.D());
				((AdT)(provider2Client)).i(transferOption);
				provider2Client.A(encryptionPassword.D());
				((AdT)(provider2Client)).w(encryptionIV.D());
				provider2Client.h(encryptionKey.D());
				provider2Client.p(localFile);
				ApplyLocalHost(provider2Client);
				provider2Client.u(overwrite);
				provider2Client.Y(startByte);
				provider2Client.lv(xf());
				break;
				case 3:
				flag = !(googleDriveClient == null);
				if (!flag) {
					driveEvents = new AOA(this);
					googleDriveClient = new AOG(driveEvents, egi, this);
					driveEvents.X(googleDriveClient);
				}
				ApplyFirewall(googleDriveClient);
				googleDriveClient.@as(connectionSettings);
				googleDriveClient.VN(serverSettings);
				googleDriveClient.lB(clientSettings);
				googleDriveClient.Vj(connectionOption);
				providerSettings = googleDriveClient.Pe();
				googleDriveClient.KH(accessToken.D());
				googleDriveClient.i(transferOption);
				((AdT)(googleDriveClient)).A(encryptionPassword.D());
				((AdT)(googleDriveClient)).w(encryptionIV.D());
				googleDriveClient.h(encryptionKey.D());
				googleDriveClient.p(localFile);
				ApplyLocalHost(googleDriveClient);
				googleDriveClient.u(overwrite);
				googleDriveClient.Y(startByte);
				googleDriveClient.lv(xf());
				break;
				case 9:
				flag = !(eyx == null);
				if (!flag) {
					provider9Events = new AOI(this);
					eyx = new ATU(provider9Events, egi, this);
					provider9Events.w(eyx);
				}
				ApplyFirewall(eyx);
				eyx.@as(connectionSettings);
				eyx.VN(serverSettings);
				eyx.lB(clientSettings);
				eyx.Vj(connectionOption);
				providerSettings = eyx.Pe();
				eyx.s(authSettings.b());
				eyx.KH(accessToken.D());
				eyx.sY(authSettings.c());
				eyx.i(transferOption);
				eyx.A(encryptionPassword.D());
				((AdT)(eyx)).w(encryptionIV.D());
				((AdT)(eyx)).h(encryptionKey.D());
				eyx.u(overwrite);
				ApplyLocalHost(eyx);
				eyx.p(localFile);
				eyx.se(authSettings.t());
				eyx.Y(startByte);
				eyx.lv(xf());
				break;
				case 10:
				flag = !(provider10Client == null);
				if (!flag) {
					provider10Events = new AOT(this);
					provider10Client = new ATv(provider10Events, egi, this);
					provider10Events.i(provider10Client);
				}
				ApplyFirewall(provider10Client);
				provider10Client.@as(connectionSettings);
				provider10Client.VN(serverSettings);
				provider10Client.lB(clientSettings);
				provider10Client.Vj(connectionOption);
				providerSettings = provider10Client.Pe();
				provider10Client.t(authSettings.L());
				((ATH)(provider10Client)).s(accessToken.D());
				provider10Client.i(transferOption);
				((AdT)(provider10Client)).A(encryptionPassword.D());
				((AdT)(provider10Client)).w(encryptionIV.D());
				provider10Client.h(encryptionKey.D());
				provider10Client.u(overwrite);
				ApplyLocalHost(provider10Client);
				provider10Client.p(localFile);
				((ATH)(provider10Client)).r(authSettings.k());
				provider10Client.Y(startByte);
				((ATH)(provider10Client)).Y(authSettings.s());
				((ATH)(provider10Client)).j(authSettings.n());
				provider10Client.lv(xf());
				break;
				case 13:
				flag = !(eyz == null);
				if (!flag) {
					provider13Events = new AOr(this);
					eyz = new ATA(provider13Events, egi, this);
					provider13Events.w(eyz);
				}
				ApplyFirewall(eyz);
				eyz.@as(connectionSettings);
				eyz.VN(serverSettings);
				eyz.lB(clientSettings);
				eyz.Vj(connectionOption);
				providerSettings = eyz.Pe();
				eyz.s(authSettings.b());
				eyz.sY(authSettings.c());
				eyz.i(transferOption);
				((AdT)(eyz)).A(encryptionPassword.D());
				((AdT)(eyz)).w(encryptionIV.D());
				((AdT)(eyz)).h(encryptionKey.D());
				eyz.u(overwrite);
				ApplyLocalHost(eyz);
				eyz.p(localFile);
				eyz.Y(startByte);
				eyz.lv(xf());
				break;
				case 14:
				flag = !(eza == null);
				if (!flag) {
					provider14Events = new AOW(this);
					eza = new ATI(provider14Events, egi, this);
					provider14Events.w(eza);
				}
				ApplyFirewall(eza);
				eza.@as(connectionSettings);
				eza.VN(serverSettings);
				eza.lB(clientSettings);
				eza.Vj(connectionOption);
				providerSettings = eza.Pe();
				eza.s(authSettings.b());
				eza.sY(authSettings.c());
				eza.i(transferOption);
				eza.A(encryptionPassword.D());
				((AdT)(eza)).w(encryptionIV.D());
				((AdT)(eza)).h(encryptionKey.D());
				eza.u(overwrite);
				ApplyLocalHost(eza);
				eza.p(localFile);
				eza.Y(startByte);
				eza.lv(xf());
				break;
				case 4:
				flag = !(provider4Client == null);
				if (!flag) {
					provider4Events = new AOK(this);
					provider4Client = new ATT(provider4Events, egi, this);
					provider4Events.r(provider4Client);
				}
				ApplyFirewall(provider4Client);
				provider4Client.@as(connectionSettings);
				provider4Client.VN(serverSettings);
				provider4Client.lB(clientSettings);
				provider4Client.Vj(connectionOption);
				providerSettings = provider4Client.Pe();
				provider4Client.KH(accessToken.D());
				provider4Client.i(transferOption);
				provider4Client.A(encryptionPassword.D());
				((AdT)(provider4Client)).w(encryptionIV.D());
				((AdT)(provider4Client)).h(encryptionKey.D());
				provider4Client.p(localFile);
				ApplyLocalHost(provider4Client);
				provider4Client.u(overwrite);
				provider4Client.Y(startByte);
				provider4Client.lv(xf());
				break;
				case 7:
				flag = !(ezc == null);
				if (!flag) {
					provider7Events = new PELBEDOR(this);
					ezc = new ABv(provider7Events, egi);
					provider7Events.w(ezc);
				}
				ApplyFirewall(ezc);
				ezc.@as(connectionSettings);
				ezc.VN(serverSettings);
				ezc.lB(clientSettings);
				ezc.Vj(connectionOption);
				providerSettings = ezc.Pe();
				ezc.s(authSettings.b());
				ezc.sY(authSettings.c());
				ezc.i(transferOption);
				ezc.A(encryptionPassword.D());
				((AdT)(ezc)).w(encryptionIV.D());
				((AdT)(ezc)).h(encryptionKey.D());
				ezc.u(overwrite);
				ApplyLocalHost(ezc);
				ezc.p(localFile);
				ezc.Y(startByte);
				ezc.lv(xf());
				break;
				// Provider code 5 and any code outside 0 to 14 end here, before any action runs.
				default:
				throw new dWA(601, "The specified ServiceProvider is not supported.");
			}
		}
		/// <summary>
		/// Brings the client's firewall in line with the stored one. PX().q is first given
		/// firewall.Hr(), and if PX() then equals the stored firewall nothing more happens.
		/// Otherwise ep installs it. When that throws dWA with code 211, an Info event is logged,
		/// xB is called on the client and ep is tried again. A dWA with any other code ends the
		/// method without rethrowing.
		/// </summary>
		private void ApplyFirewall(AdO client) {
			client.PX().q(firewall.Hr());
			bool flag = !client.PX().Equals(firewall);
			if (!flag) {
				return;
			}
			try {
				client.ep(firewall);
			}
			catch (dWA ex) {
				flag = !(ex.fIl() == 211);
				if (!flag) {
					aH(1, "Firewall changed, disconnect the current connection", "Info");
					client.xB();
					client.ep(firewall);
				}
			}
		}
		/// <summary>
		/// Same pattern for the local host: it compares the client's ehf with the stored text, and
		/// on code 211 logs, calls xB and sets it again through lx.
		/// </summary>
		private void ApplyLocalHost(AdO client) {
			bool flag = !client.ehf.Equals(localHost.D());
			if (!flag) {
				return;
			}
			try {
				client.lx(localHost.D());
			}
			catch (dWA ex) {
				flag = !(ex.fIl() == 211);
				if (!flag) {
					aH(1, "LocalHost changed, disconnect the current connection", "Info");
					client.xB();
					client.lx(localHost.D());
				}
			}
		}
		/// <summary>
		/// Resolves the name against the current directory and deletes it. Providers 0, 8 and 7
		/// split the resolved path with AdT.e into a bucket and a key, require a non-empty bucket,
		/// select it with e and delete the key with sx. The other providers take the whole resolved
		/// path.
		/// </summary>
		private void DeleteFile(string fileName) {
			dOA path = new dOA();
			ResolvePath(fileName, remotePath.D(), path);
			switch (serviceProvider) {
				case 0:
				dOA s3Bucket = new dOA();
				dOA s3Key = new dOA();
				AdT.e(path.D(), s3Bucket, s3Key, true);
				this.RequireRemotePath(s3Bucket);
				eyr.e(s3Bucket.D());
				eyr.sx(s3Key.D());
				break;
				case 6:
				azureBlobClient.e(path.D());
				break;
				case 11:
				azureFileClient.i(path.D());
				break;
				case 12:
				backblazeClient.c(path.D());
				break;
				case 1:
				provider1Client.A(path.D());
				break;
				case 8:
				dOA oceanBucket = new dOA();
				dOA oceanKey = new dOA();
				AdT.e(path.D(), oceanBucket, oceanKey, true);
				this.RequireRemotePath(oceanBucket);
				eyv.e(oceanBucket.D());
				eyv.sx(oceanKey.D());
				break;
				case 2:
				provider2Client.i(path.D());
				break;
				case 3:
				googleDriveClient.k(path.D());
				break;
				case 9:
				eyx.r(path.D());
				break;
				case 10:
				provider10Client.Y(path.D());
				break;
				case 13:
				eyz.i(path.D());
				break;
				case 14:
				eza.c(path.D());
				break;
				case 4:
				provider4Client.h(path.D());
				break;
				case 7:
				dOA provider7Bucket = new dOA();
				dOA provider7Key = new dOA();
				AdT.e(path.D(), provider7Bucket, provider7Key, true);
				this.RequireRemotePath(provider7Bucket);
				ezc.e(provider7Bucket.D());
				ezc.sx(provider7Key.D());
				break;
			}
		}
		private void Download() {
			dOA path = new dOA();
			dOA s3Bucket;
			dOA s3Key;
			dOA oceanBucket;
			dOA oceanKey;
			dOA provider7Bucket;
			dOA provider7Key;
			// The error text shows that e() of zero means no remote file was given.
			bool flag = !(remoteFile.e() == 0);
			if (!flag) {
				throw new dWA(604, "Please specify a remote file for download.");
			}
			// A destination is needed unless AllowTransferEventOnly is set: either a local file
			// whose t() is nonzero, or a download stream.
			flag = (allowTransferEventOnly || (localFile.t() != 0)) || !(downloadStream == null);
			if (!flag) {
				throw new dWA(611, "Please specify a local file for download");
			}
			// With startByte at 0 and a named local file that already exists, Overwrite must be
			// on, or error 608 follows. A nonzero startByte skips this check.
			flag = ((startByte != 0) || !(localFile.t() > 0)) || !LocalFileExists(localFile) || overwrite;
			if (!flag) {
				throw new dWA(608, "LocalFile already exists and Overwrite is False.");
			}
			// A positive startByte with no encryption password, key or IV requires that the local
			// file already exist; with any encryption value set, this check is skipped.
			flag = (startByte <= 0) || !(encryptionPassword.e() == 0) || !(encryptionKey.e() == 0) || !(encryptionIV.e() == 0) || LocalFileExists(localFile);
			if (!flag) {
				throw new dWA(611, "Local file does not exist and StartByte > 0.");
			}
			// Every branch uses the resolved path. Each branch gives the stream to the client
			// before its fetch call, and 0, 8 and 7 also split the path into bucket and key first.
			ResolvePath(remoteFile.D(), remotePath.D(), path);
			switch (serviceProvider) {
				case 0:
				s3Bucket = new dOA();
				s3Key = new dOA();
				eyr.c(downloadStream);
				AdT.e(path.D(), s3Bucket, s3Key, true);
				this.RequireRemotePath(s3Bucket);
				eyr.e(s3Bucket.D());
				eyr.sl(s3Key.D());
				break;
				case 6:
				azureBlobClient.c(downloadStream);
				azureBlobClient.k(path.D());
				break;
				case 11:
				azureFileClient.c(downloadStream);
				azureFileClient.w(path.D());
				break;
				case 12:
				backblazeClient.c(downloadStream);
				backblazeClient.e(path.D());
				break;
				case 1:
				provider1Client.c(downloadStream);
				provider1Client.r(path.D());
				break;
				case 8:
				oceanBucket = new dOA();
				oceanKey = new dOA();
				eyv.c(downloadStream);
				AdT.e(path.D(), oceanBucket, oceanKey, true);
				this.RequireRemotePath(oceanBucket);
				eyv.e(oceanBucket.D());
				eyv.sl(oceanKey.D());
				break;
				case 2:
				provider2Client.c(downloadStream);
				provider2Client.Y(path.D());
				break;
				case 3:
				googleDriveClient.c(downloadStream);
				googleDriveClient.p(path.D());
				break;
				case 9:
				eyx.c(downloadStream);
				eyx.i(path.D());
				break;
				case 10:
				provider10Client.c(downloadStream);
				provider10Client.A(path.D());
				break;
				case 13:
				eyz.c(downloadStream);
				eyz.w(path.D());
				break;
				case 14:
				eza.c(downloadStream);
				eza.X(path.D());
				break;
				case 4:
				provider4Client.c(downloadStream);
				provider4Client.c(path.D());
				break;
				case 7:
				provider7Bucket = new dOA();
				provider7Key = new dOA();
				ezc.c(downloadStream);
				AdT.e(path.D(), provider7Bucket, provider7Key, true);
				this.RequireRemotePath(provider7Bucket);
				ezc.e(provider7Bucket.D());
				ezc.sl(provider7Key.D());
				break;
			}
		}
		/// <summary>
		/// Lists the current remote directory. It takes no name argument and always starts from
		/// remotePath. Results arrive through the w callback while currentAction is 7 and land in
		/// directoryEntries, which is emptied first.
		/// </summary>
		private void ListDirectory() {
			dOA path = new dOA();
			directoryEntries.Clear();
			path.h(remotePath.D());
			dOA s3Bucket;
			dOA s3Prefix;
			dOA oceanBucket;
			dOA oceanPrefix;
			dOA provider7Bucket;
			dOA provider7Prefix;
			int provider = serviceProvider;
			bool flag;
			switch (provider) {
				case 0:
				s3Bucket = new dOA();
				s3Prefix = new dOA();
				// For provider 0, and the same way for 8 and 7, the path splits into bucket and
				// prefix; with an empty bucket, aX is called instead of a listing.
				AdT.e(path.D(), s3Bucket, s3Prefix, true);
				flag = !(s3Bucket.e() == 0);
				if (!flag) {
					eyr.aX();
				}
				else {
					eyr.e(s3Bucket.D());
					flag = Q;
					if (!flag) {
						eyr.ss("/");
					}
					// A non-empty prefix is made to satisfy mF("/") by appending a slash, then set
					// through sM together with sK(true).
					flag = s3Prefix.e() <= 0;
					if (!flag) {
						flag = s3Prefix.mF("/");
						if (!flag) {
							s3Prefix.h("/");
						}
						eyr.sM(s3Prefix.D());
						eyr.sK(true);
					}
					// aY is repeated while D of the client's D() is positive. The finally block
					// clears the prefix, sK and ss on the cached client even after an error, so
					// the next operation on that reused client does not inherit them.
					try {
						do {
							eyr.aY();
						}
						while (D(eyr.D()) > 0);
					}
					finally {
						eyr.sM("");
						eyr.sK(false);
						eyr.ss("");
					}
				}
				break;
				case 6:
				azureBlobClient.X(path.D(), Q);
				break;
				case 11:
				azureFileClient.u(path.D());
				break;
				case 12:
				backblazeClient.c(path.D(), Q);
				break;
				case 1:
				provider1Client.c(path.D());
				break;
				case 8:
				oceanBucket = new dOA();
				oceanPrefix = new dOA();
				AdT.e(path.D(), oceanBucket, oceanPrefix, true);
				flag = !(oceanBucket.e() == 0);
				if (!flag) {
					eyv.aX();
				}
				else {
					eyv.e(oceanBucket.D());
					flag = Q;
					if (!flag) {
						eyv.ss("/");
					}
					flag = oceanPrefix.e() <= 0;
					if (!flag) {
						flag = oceanPrefix.mF("/");
						if (!flag) {
							oceanPrefix.h("/");
						}
						eyv.sM(oceanPrefix.D());
						eyv.sK(true);
					}
					try {
						do {
							eyv.aY();
						}
						while (D(eyv.D()) > 0);
					}
					finally {
						eyv.sM("");
						eyv.sK(false);
						eyv.ss("");
					}
				}
				break;
				case 2:
				provider2Client.V(path.D());
				break;
				case 3:
				googleDriveClient.n(path.D());
				break;
				case 9:
				eyx.e(path.D(), Q);
				break;
				case 10:
				provider10Client.V(path.D());
				break;
				case 13:
				eyz.c(path.D(), Q);
				break;
				case 14:
				eza.A(path.D(), Q);
				break;
				case 4:
				provider4Client.i(path.D());
				break;
				case 7:
				provider7Bucket = new dOA();
				provider7Prefix = new dOA();
				AdT.e(path.D(), provider7Bucket, provider7Prefix, true);
				flag = !(provider7Bucket.e() == 0);
				if (!flag) {
					ezc.aX();
				}
				else {
					ezc.e(provider7Bucket.D());
					flag = Q;
					if (!flag) {
						ezc.ss("/");
					}
					flag = provider7Prefix.e() <= 0;
					if (!flag) {
						flag = provider7Prefix.mF("/");
						if (!flag) {
							provider7Prefix.h("/");
						}
						ezc.sM(provider7Prefix.D());
						ezc.sK(true);
					}
					try {
						do {
							ezc.aY();
						}
						while (D(ezc.D()) > 0);
					}
					finally {
						ezc.sM("");
						ezc.sK(false);
						ezc.ss("");
					}
				}
				break;
			}
		}
		/// <summary>
		/// Creates a directory at the resolved path. Bucket providers 0, 8 and 7 call aG when the
		/// key part is empty, and otherwise create the key with a trailing slash through sn.
		/// Providers 1, 3 and 4 split with false into parent and folder name, and the rest take the
		/// full path.
		/// </summary>
		private void MakeDirectory(string directory) {
			dOA path = new dOA();
			ResolvePath(directory, remotePath.D(), path);
			dOA s3Bucket;
			dOA s3Key;
			dOA parentPath;
			dOA folderName;
			dOA oceanBucket;
			dOA oceanKey;
			dOA provider7Bucket;
			dOA provider7Key;
			int provider = serviceProvider;
			bool flag;
			switch (provider) {
				case 0:
				s3Bucket = new dOA();
				s3Key = new dOA();
				AdT.e(path.D(), s3Bucket, s3Key, true);
				eyr.e(s3Bucket.D());
				flag = !(s3Key.e() == 0);
				if (!flag) {
					eyr.aG();
				}
				else {
					flag = s3Key.mF("/");
					if (!flag) {
						s3Key.h("/");
					}
					eyr.sn(s3Key.D());
				}
				break;
				case 6:
				azureBlobClient.j(path.D());
				break;
				case 11:
				azureFileClient.A(path.D());
				break;
				case 12:
				backblazeClient.F(path.D());
				break;
				case 1:
				parentPath = new dOA();
				folderName = new dOA();
				AdT.e(path.D(), parentPath, folderName, false);
				provider1Client.i(parentPath.D(), folderName.D());
				break;
				case 8:
				oceanBucket = new dOA();
				oceanKey = new dOA();
				AdT.e(path.D(), oceanBucket, oceanKey, true);
				eyv.e(oceanBucket.D());
				flag = !(oceanKey.e() == 0);
				if (!flag) {
					eyv.aG();
				}
				else {
					flag = oceanKey.mF("/");
					if (!flag) {
						oceanKey.h("/");
					}
					eyv.sn(oceanKey.D());
				}
				break;
				case 2:
				provider2Client.L(path.D());
				break;
				case 3:
				parentPath = new dOA();
				folderName = new dOA();
				AdT.e(path.D(), parentPath, folderName, false);
				googleDriveClient.D(parentPath.D(), folderName.D());
				break;
				case 9:
				eyx.w(path.D());
				break;
				case 10:
				provider10Client.s(path.D());
				break;
				case 13:
				eyz.u(path.D());
				break;
				case 14:
				eza.n(path.D());
				break;
				case 4:
				parentPath = new dOA();
				folderName = new dOA();
				AdT.e(path.D(), parentPath, folderName, false);
				provider4Client.i(parentPath.D(), folderName.D());
				break;
				case 7:
				provider7Bucket = new dOA();
				provider7Key = new dOA();
				AdT.e(path.D(), provider7Bucket, provider7Key, true);
				ezc.e(provider7Bucket.D());
				flag = !(provider7Key.e() == 0);
				if (!flag) {
					ezc.aG();
				}
				else {
					flag = provider7Key.mF("/");
					if (!flag) {
						provider7Key.h("/");
					}
					ezc.sn(provider7Key.D());
				}
				break;
			}
			// Afterwards remoteFile holds the resolved directory path, so a later Upload,
			// Download, rename, copy or listing mask sees that path unless remoteFile is set
			// again.
			remoteFile.s(path.D());
		}
		/// <summary>
		/// For bucket providers an empty key means the bucket itself: aY is called, every item G()
		/// returns is deleted through sx using its e() value, and then ah is called. A non-empty
		/// key gets a trailing slash and is deleted with sx. Other providers take the full path.
		/// </summary>
		private void RemoveDirectory(string directory) {
			dOA path = new dOA();
			ResolvePath(directory, remotePath.D(), path);
			dOA s3Bucket;
			dOA s3Key;
			int index;
			dOA oceanBucket;
			dOA oceanKey;
			dOA provider7Bucket;
			dOA provider7Key;
			int provider = serviceProvider;
			bool flag;
			switch (provider) {
				case 0:
				s3Bucket = new dOA();
				s3Key = new dOA();
				AdT.e(path.D(), s3Bucket, s3Key, true);
				eyr.e(s3Bucket.D());
				flag = !(s3Key.e() == 0);
				if (!flag) {
					eyr.aY();
					for (index = 0; (index < eyr.G().Count); index = (index + 1)) {
						eyr.sx(((dAc)(eyr.G()[index])).e());
					}
					eyr.ah();
				}
				else {
					flag = s3Key.mF("/");
					if (!flag) {
						s3Key.h("/");
					}
					eyr.sx(s3Key.D());
				}
				break;
				case 6:
				azureBlobClient.F(path.D());
				break;
				case 11:
				azureFileClient.F(path.D());
				break;
				case 12:
				backblazeClient.Y(path.D());
				break;
				case 1:
				provider1Client.e(path.D());
				break;
				case 8:
				oceanBucket = new dOA();
				oceanKey = new dOA();
				AdT.e(path.D(), oceanBucket, oceanKey, true);
				eyv.e(oceanBucket.D());
				flag = !(oceanKey.e() == 0);
				if (!flag) {
					eyv.aY();
					for (index = 0; (index < eyv.G().Count); index = (index + 1)) {
						eyv.sx(((dAc)(eyv.G()[index])).e());
					}
					eyv.ah();
				}
				else {
					flag = oceanKey.mF("/");
					if (!flag) {
						oceanKey.h("/");
					}
					eyv.sx(oceanKey.D());
				}
				break;
				case 2:
				provider2Client.D(path.D());
				break;
				case 3:
				googleDriveClient.o(path.D());
				break;
				case 9:
				eyx.Y(path.D());
				break;
				case 10:
				provider10Client.r(path.D());
				break;
				case 13:
				eyz.A(path.D());
				break;
				case 14:
				eza.b(path.D());
				break;
				case 4:
				provider4Client.t(path.D());
				break;
				case 7:
				provider7Bucket = new dOA();
				provider7Key = new dOA();
				AdT.e(path.D(), provider7Bucket, provider7Key, true);
				ezc.e(provider7Bucket.D());
				flag = !(provider7Key.e() == 0);
				if (!flag) {
					ezc.aY();
					for (index = 0; (index < ezc.G().Count); index = (index + 1)) {
						ezc.sx(((dAc)(ezc.G()[index])).e());
					}
					ezc.ah();
				}
				else {
					flag = provider7Key.mF("/");
					if (!flag) {
						provider7Key.h("/");
					}
					ezc.sx(provider7Key.D());
				}
				break;
			}
		}
		/// <summary>
		/// Renames remoteFile, resolved against the current directory, to newName, which must be a
		/// bare name: a value for which mk("/") holds is refused with 601. Providers 0, 6, 11, 12
		/// and 8 throw 601. Providers 1, 2, 3, 10 and 4 call M().L() on the client before renaming,
		/// and 7 splits off the bucket and renames the key with t.
		/// </summary>
		private void RenameFile(string newName) {
			dOA path = new dOA();
			path.s(newName);
			dOA provider7Bucket;
			dOA provider7Key;
			bool flag = !(remoteFile.e() == 0);
			if (!flag) {
				throw new dWA(604, "Please specify a remote file for rename.");
			}
			flag = !path.mk("/");
			if (!flag) {
				throw new dWA(601, "Renaming a file to a different path is not supported.");
			}
			// path is emptied and then refilled by ResolvePath; newName itself goes to the client
			// unchanged.
			path.G();
			ResolvePath(remoteFile.D(), remotePath.D(), path);
			switch (serviceProvider) {
				case 0:
				throw new dWA(601, "RenameFile is not supported for AmazonS3.");
				case 6:
				throw new dWA(601, "RenameFile is not supported for AzureBlob.");
				case 11:
				throw new dWA(601, "RenameFile is not supported for AzureFile.");
				case 12:
				throw new dWA(601, "RenameFile is not supported for BackblazeB2.");
				case 1:
				((AdT)(provider1Client)).M().L();
				provider1Client.w(path.D(), newName);
				break;
				case 8:
				throw new dWA(601, "RenameFile is not supported for DigitalOcean.");
				case 2:
				provider2Client.M().L();
				provider2Client.h(path.D(), newName);
				break;
				case 3:
				((AdT)(googleDriveClient)).M().L();
				googleDriveClient.h(path.D(), newName);
				break;
				case 9:
				eyx.G(path.D(), newName);
				break;
				case 10:
				provider10Client.M().L();
				provider10Client.p(path.D(), newName);
				break;
				case 13:
				eyz.u(path.D(), newName);
				break;
				case 14:
				eza.r(path.D(), newName);
				break;
				case 4:
				((AdT)(provider4Client)).M().L();
				provider4Client.Y(path.D(), newName);
				break;
				case 7:
				provider7Bucket = new dOA();
				provider7Key = new dOA();
				AdT.e(path.D(), provider7Bucket, provider7Key, true);
				this.RequireRemotePath(provider7Bucket);
				ezc.e(provider7Bucket.D());
				ezc.t(provider7Key.D(), newName);
				break;
			}
		}
		/// <summary>
		/// Needs a remote file name, and either a local file or an upload stream. It then uploads
		/// to the resolved path, applying the overwrite rule in a different way for each provider.
		/// </summary>
		private void Upload() {
			dOA path = new dOA();
			dOA s3Bucket;
			dOA s3Key;
			bool exists;
			dOA parentPath;
			dOA fileName;
			bool useNewVersion;
			dOA oceanBucket;
			dOA oceanKey;
			dOA provider7Bucket;
			dOA provider7Key;
			bool flag = !(remoteFile.e() == 0);
			if (!flag) {
				throw new dWA(604, "Please specify a remote file for upload.");
			}
			flag = ((localFile.t() != 0) || !(uploadStream == null));
			if (!flag) {
				throw new dWA(611, "Please specify a local file for upload.");
			}
			ResolvePath(remoteFile.D(), remotePath.D(), path);
			switch (serviceProvider) {
				case 0:
				s3Bucket = new dOA();
				s3Key = new dOA();
				AdT.e(path.D(), s3Bucket, s3Key, true);
				this.RequireRemotePath(s3Bucket);
				// When overwrite is off, bucket providers probe the key with sP. A probe that
				// returns counts as an existing item and throws 608, while a dWA from the probe is
				// taken to mean the key is free.
				eyr.Y(0);
				eyr.e(s3Bucket.D());
				flag = overwrite;
				if (!flag) {
					exists = false;
					try {
						eyr.sP(s3Key.D());
						exists = true;
					}
					catch (dWA) {
					}
					flag = !exists;
					if (!flag) {
						throw new dWA(608, "Item with the same name already exists.");
					}
				}
				eyr.r(uploadStream);
				eyr.sn(s3Key.D());
				break;
				case 6:
				azureBlobClient.r(uploadStream);
				azureBlobClient.Y(0);
				azureBlobClient.M(path.D());
				break;
				case 11:
				azureFileClient.r(uploadStream);
				azureFileClient.Y(0);
				azureFileClient.Y(path.D());
				break;
				case 12:
				backblazeClient.r(uploadStream);
				backblazeClient.Y(0);
				backblazeClient.e(path.D(), overwrite);
				break;
				case 1:
				parentPath = new dOA();
				fileName = new dOA();
				useNewVersion = false;
				// Provider 1: when M(path) reports an existing item, overwrite off throws 608.
				// Overwrite on with NewVersionOnOverwrite uploads a new version through F(path).
				// Otherwise the old item is deleted with A(path), the call DeleteFile uses, before
				// a normal upload into parent and file name.
				flag = !provider1Client.M(path.D());
				if (!flag) {
					flag = !overwrite;
					if (!flag) {
						flag = !newVersionOnOverwrite;
						if (!flag) {
							useNewVersion = true;
						}
						else {
							provider1Client.A(path.D());
						}
					}
					else {
						throw new dWA(608, "Item with the same name already exists.");
					}
				}
				provider1Client.r(uploadStream);
				provider1Client.Y(0);
				flag = !useNewVersion;
				if (!flag) {
					provider1Client.F(path.D());
				}
				else {
					AdT.e(path.D(), parentPath, fileName, false);
					provider1Client.Y(parentPath.D(), fileName.D());
				}
				break;
				case 8:
				oceanBucket = new dOA();
				oceanKey = new dOA();
				AdT.e(path.D(), oceanBucket, oceanKey, true);
				this.RequireRemotePath(oceanBucket);
				eyv.Y(0);
				eyv.e(oceanBucket.D());
				flag = overwrite;
				if (!flag) {
					exists = false;
					try {
						eyv.sP(oceanKey.D());
						exists = true;
					}
					catch (dWA) {
					}
					flag = !exists;
					if (!flag) {
						throw new dWA(608, "Item with the same name already exists.");
					}
				}
				eyv.r(uploadStream);
				eyv.sn(oceanKey.D());
				break;
				case 2:
				// Providers 2, 10 and 4 throw 608 only when overwrite is off and the client's
				// check says the path exists; with overwrite on, they upload without deleting
				// first.
				flag = overwrite || !provider2Client.e(path.D());
				if (!flag) {
					throw new dWA(608, "Item with the same name already exists.");
				}
				provider2Client.r(uploadStream);
				provider2Client.Y(0);
				provider2Client.o(path.D());
				break;
				case 3:
				parentPath = new dOA();
				fileName = new dOA();
				// When overwrite is on, provider 3 deletes an existing item with k, the call
				// DeleteFile uses, before uploading.
				flag = !googleDriveClient.D(path.D());
				if (!flag) {
					flag = !overwrite;
					if (!flag) {
						googleDriveClient.k(path.D());
					}
					else {
						throw new dWA(608, "Item with the same name already exists.");
					}
				}
				googleDriveClient.r(uploadStream);
				googleDriveClient.Y(0);
				AdT.e(path.D(), parentPath, fileName, false);
				googleDriveClient.X(parentPath.D(), fileName.D());
				break;
				// Providers 12, 9, 13 and 14 receive the overwrite flag with the path and decide
				// for themselves; 6 and 11 upload with no existence check here.
				case 9:
				eyx.r(uploadStream);
				eyx.Y(0);
				eyx.i(path.D(), overwrite);
				break;
				case 10:
				flag = overwrite || !provider10Client.j(path.D());
				if (!flag) {
					throw new dWA(608, "Item with the same name already exists.");
				}
				provider10Client.r(uploadStream);
				provider10Client.Y(0);
				provider10Client.o(path.D());
				break;
				case 13:
				eyz.r(uploadStream);
				eyz.Y(0);
				eyz.n(path.D(), overwrite);
				break;
				case 14:
				eza.r(uploadStream);
				eza.Y(0);
				eza.M(path.D(), overwrite);
				break;
				case 4:
				parentPath = new dOA();
				fileName = new dOA();
				flag = overwrite || !provider4Client.Y(path.D());
				if (!flag) {
					throw new dWA(608, "Item with the same name already exists.");
				}
				provider4Client.r(uploadStream);
				provider4Client.Y(0);
				AdT.e(path.D(), parentPath, fileName, false);
				provider4Client.e(parentPath.D(), fileName.D());
				break;
				case 7:
				provider7Bucket = new dOA();
				provider7Key = new dOA();
				AdT.e(path.D(), provider7Bucket, provider7Key, true);
				this.RequireRemotePath(provider7Bucket);
				ezc.Y(0);
				ezc.e(provider7Bucket.D());
				flag = overwrite;
				if (!flag) {
					exists = false;
					try {
						ezc.sP(provider7Key.D());
						exists = true;
					}
					catch (dWA) {
					}
					flag = !exists;
					if (!flag) {
						throw new dWA(608, "Item with the same name already exists.");
					}
				}
				ezc.r(uploadStream);
				ezc.sn(provider7Key.D());
				break;
			}
		}
		/// <summary>
		/// Copies remoteFile, resolved against the current directory, to targetName. The target is
		/// not resolved against remotePath. Bucket providers split targetName itself into a target
		/// bucket and key and require both buckets, and the others receive targetName as given.
		/// </summary>
		private void CopyFile(string targetName) {
			dOA path = new dOA();
			path.s(targetName);
			dOA s3Bucket;
			dOA s3Key;
			dOA s3TargetBucket;
			dOA s3TargetKey;
			dOA oceanBucket;
			dOA oceanKey;
			dOA oceanTargetBucket;
			dOA oceanTargetKey;
			dOA provider7Bucket;
			dOA provider7Key;
			dOA provider7TargetBucket;
			dOA provider7TargetKey;
			bool flag = !(remoteFile.e() == 0);
			if (!flag) {
				throw new dWA(604, "Please specify a remote file for rename.");
			}
			// path briefly holds targetName but is emptied and refilled by ResolvePath, so only
			// the source path is built here.
			path.G();
			ResolvePath(remoteFile.D(), remotePath.D(), path);
			switch (serviceProvider) {
				case 0:
				s3Bucket = new dOA();
				s3Key = new dOA();
				s3TargetBucket = new dOA();
				s3TargetKey = new dOA();
				AdT.e(path.D(), s3Bucket, s3Key, true);
				AdT.e(targetName, s3TargetBucket, s3TargetKey, true);
				this.RequireRemotePath(s3TargetBucket);
				this.RequireRemotePath(s3Bucket);
				eyr.e(s3Bucket.D());
				eyr.h(s3Key.D(), s3TargetBucket.D(), s3TargetKey.D());
				break;
				case 6:
				azureBlobClient.s(path.D(), targetName);
				break;
				case 11:
				azureFileClient.c(path.D(), targetName);
				break;
				case 12:
				backblazeClient.F(path.D(), targetName);
				break;
				case 1:
				((AdT)(provider1Client)).M().L();
				provider1Client.A(path.D(), targetName);
				break;
				case 8:
				oceanBucket = new dOA();
				oceanKey = new dOA();
				oceanTargetBucket = new dOA();
				oceanTargetKey = new dOA();
				AdT.e(path.D(), oceanBucket, oceanKey, true);
				AdT.e(targetName, oceanTargetBucket, oceanTargetKey, true);
				this.RequireRemotePath(oceanTargetBucket);
				this.RequireRemotePath(oceanBucket);
				eyv.e(oceanBucket.D());
				eyv.h(oceanKey.D(), oceanTargetBucket.D(), oceanTargetKey.D());
				break;
				case 2:
				provider2Client.M().L();
				provider2Client.p(path.D(), targetName);
				break;
				case 3:
				((AdT)(googleDriveClient)).M().L();
				googleDriveClient.e(path.D(), targetName);
				break;
				case 9:
				eyx.j(path.D(), targetName);
				break;
				case 10:
				provider10Client.M().L();
				provider10Client.F(path.D(), targetName);
				break;
				case 13:
				eyz.Y(path.D(), targetName);
				break;
				case 14:
				eza.c(path.D(), targetName);
				break;
				case 4:
				((AdT)(provider4Client)).M().L();
				provider4Client.V(path.D(), targetName);
				break;
				case 7:
				provider7Bucket = new dOA();
				provider7Key = new dOA();
				provider7TargetBucket = new dOA();
				provider7TargetKey = new dOA();
				AdT.e(path.D(), provider7Bucket, provider7Key, true);
				AdT.e(targetName, provider7TargetBucket, provider7TargetKey, true);
				this.RequireRemotePath(provider7Bucket);
				this.RequireRemotePath(provider7TargetBucket);
				ezc.e(provider7Bucket.D());
				ezc.h(provider7Key.D(), provider7TargetBucket.D(), provider7TargetKey.D());
				break;
			}
		}
		/// <summary>
		/// Throws 143 while Perform has an action running, so an event handler that calls Z or
		/// starts an action during an operation gets this error.
		/// </summary>
		private void CheckNotBusy() {
			bool idle = (currentAction == 0);
			if (!idle) {
				throw new dWA(143, "Busy performing current action");
			}
		}
		/// <summary>
		/// Throws 604 when the bucket part split from a path has e() of zero.
		/// </summary>
		private void RequireRemotePath(dOA value) {
			bool flag = !(value.e() == 0);
			if (!flag) {
				throw new dWA(604, "RemotePath must be specified.");
			}
		}
		/// <summary>
		/// Builds the full remote name into result. A name that is empty, or for which mn("/")
		/// holds, is kept as it is. Otherwise directory goes first, with "/" in front of it unless
		/// it is empty or mn("/") holds for it, followed by "/" and the name. For example, a.txt
		/// with directory docs gives /docs/a.txt, and with an empty directory gives /a.txt.
		/// </summary>
		private void ResolvePath(string name, string directory, dOA result) {
			result.s(name);
			bool flag = (result.e() <= 0) || result.mn("/");
			if (!flag) {
				result.s(directory);
				flag = (result.e() <= 0) || result.mn("/");
				if (!flag) {
					result.s("/");
					result.h(directory);
				}
				result.h("/");
				result.h(name);
			}
		}
		/// <summary>
		/// Returns the e() result of an IWr built from the file's e() value.
		/// </summary>
		private bool LocalFileExists(IWA file) {
			bool exists = false;
			bool result;
			bool flag = !new IWr(file.e()).e();
			if (!flag) {
				exists = true;
			}
			result = exists;
			return result;
		}
		/// <summary>
		/// Rewrites a listed time in dateFormat. Empty input or an empty format leaves the value
		/// unchanged. Otherwise the text is parsed against the patterns in U. For every provider
		/// except 1, a value for which mF("Z") holds has date.L() passed to date.Y before
		/// formatting.
		/// </summary>
		private void FormatDate(dOA value) {
			dOA format = new dOA();
			format.s(dateFormat.D());
			AFY date;
			int offset;
			bool flag = ((value.e() <= 0) || !(format.e() > 0));
			if (!flag) {
				date = new AFY(AFY.A(value.D(), U, true));
				flag = (serviceProvider == 1);
				if (!flag) {
					flag = !value.mF("Z");
					if (!flag) {
						offset = date.L();
						date.Y(offset);
					}
				}
				value.s(date.e(dateFormat.D()));
			}
		}
		private bool MatchesMask(dOA name, dOA mask, bool ignoreCase) {
			bool result = IWd.D(name.D(), mask.D(), ignoreCase);
			return result;
		}
		/// <summary>
		/// Clears parts, then adds each item IMF.qo returns whose length is above zero, so no empty
		/// segment reaches the caller's list.
		/// </summary>
		private void SplitPath(string path, string separator, IWQ parts) {
			parts.p();
			string[] items = IMF.qo(path, separator);
			for (int index = 0; (index < items.Length); index = (index + 1)) {
				bool flag = (items[index].Length <= 0);
				if (!flag) {
					parts.D(items[index]);
				}
			}
		}
		/// <summary>
		/// Listing callback from the clients. Outside a listing, when currentAction is not 7, it
		/// does nothing. With a remote file set, only names that MatchesMask accepts against it are
		/// kept, case-insensitively by default; an empty remoteFile keeps every name. A kept entry
		/// has its time run through FormatDate, is stored with its normalized name and is raised
		/// through TT with the formatted time.
		/// </summary>
		public void w(string fileName, bool isDirectory, long fileSize, string fileTime, string normalizedName) {
			dOA name = new dOA();
			dOA time;
			AIN entry;
			// A null name leaves name empty for the mask test, while the original null still goes
			// into the entry and the TT event.
			bool flag = (fileName == null);
			if (!flag) {
				name.s(fileName);
			}
			flag = !(currentAction == 7);
			if (!flag) {
				flag = (remoteFile.e() != 0) && !MatchesMask(name, remoteFile, ignoreFileMaskCasing);
				if (!flag) {
					time = new dOA();
					time.s(fileTime);
					FormatDate(time);
					fileTime = time.D();
					entry = new AIN(fileName, fileTime, isDirectory, fileSize, normalizedName);
					directoryEntries.Add(entry);
					TT(fileName, isDirectory, fileSize, fileTime);
				}
			}
		}
		/// <summary>
		/// BL, F, e, q, s, BD and Bo are the callbacks the event objects use; each passes its
		/// arguments unchanged to the matching forwarding method below.
		/// </summary>
		public void BL(int code) {
			xa(code);
		}
		public void F(int code, string message) {
			N(code, message);
		}
		public void e(int level, string message, string category) {
			aH(level, message, category);
		}
		public void q(int direction, long bytesTransferred, long total, int percent) {
			TI(direction, bytesTransferred, total, percent);
		}
		public void s(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			C(certificate, subject, issuer, status, accept);
		}
		public void BD(string message) {
			W(message);
		}
		public void Bo(int code) {
			xU(code);
		}
		/// <summary>
		/// Data chunk callback: when AllowTransferEventOnly is set, it first calls Mh on the
		/// current provider's client. In every case it then forwards the chunk through Ta.
		/// </summary>
		public void o(int direction, long position, int length, byte[] data) {
			bool flag = !allowTransferEventOnly;
			if (!flag) {
				switch (serviceProvider) {
					case 0:
					eyr.Mh();
					break;
					case 6:
					azureBlobClient.Mh();
					break;
					case 11:
					azureFileClient.Mh();
					break;
					case 12:
					backblazeClient.Mh();
					break;
					case 1:
					provider1Client.Mh();
					break;
					case 8:
					eyv.Mh();
					break;
					case 2:
					provider2Client.Mh();
					break;
					case 3:
					googleDriveClient.Mh();
					break;
					case 9:
					eyx.Mh();
					break;
					case 10:
					provider10Client.Mh();
					break;
					case 13:
					eyz.Mh();
					break;
					case 14:
					eza.Mh();
					break;
					case 4:
					provider4Client.Mh();
					break;
					case 7:
					ezc.Mh();
					break;
				}
			}
			Ta(direction, position, length, data);
		}
		/// <summary>
		/// TT, xa, N, aH, TI, C, W, xU and Ta each pass the event to eventSink when one was given
		/// and drop it otherwise; N overrides the base version.
		/// </summary>
		public void TT(string fileName, bool isDirectory, long fileSize, string fileTime) {
			bool isNull = (eventSink == null);
			if (!isNull) {
				eventSink.TT(fileName, isDirectory, fileSize, fileTime);
			}
		}
		public void xa(int code) {
			bool isNull = (eventSink == null);
			if (!isNull) {
				eventSink.xa(code);
			}
		}
		public override void N(int code, string message) {
			bool isNull = (eventSink == null);
			if (!isNull) {
				eventSink.N(code, message);
			}
		}
		public void aH(int level, string message, string category) {
			bool isNull = (eventSink == null);
			if (!isNull) {
				eventSink.aH(level, message, category);
			}
		}
		public void TI(int direction, long bytesTransferred, long total, int percent) {
			bool isNull = (eventSink == null);
			if (!isNull) {
				eventSink.TI(direction, bytesTransferred, total, percent);
			}
		}
		public void C(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			bool isNull = (eventSink == null);
			if (!isNull) {
				eventSink.C(certificate, subject, issuer, status, accept);
			}
		}
		public void W(string message) {
			bool isNull = (eventSink == null);
			if (!isNull) {
				eventSink.W(message);
			}
		}
		public void xU(int code) {
			bool isNull = (eventSink == null);
			if (!isNull) {
				eventSink.xU(code);
			}
		}
		public void Ta(int direction, long position, int length, byte[] data) {
			bool isNull = (eventSink == null);
			if (!isNull) {
				eventSink.Ta(direction, position, length, data);
			}
		}
		/// <summary>
		/// Input patterns FormatDate passes to AFY.A when parsing listed times.
		/// </summary>
		public static string[] U = new string[] {
			    "yyyy-MM-dd\'T\'HH:mm:ss.SSS\'Z\'",
			    "yyyy-MM-dd\'T\'HH:mm:ss.fff\'Z\'",
			    "yyyy-MM-dd\'T\'HH:mm:ss.SS\'Z\'",
			    "yyyy-MM-dd\'T\'HH:mm:ss.ff\'Z\'",
			    "yyyy-MM-dd\'T\'HH:mm:ss.S\'Z\'",
			    "yyyy-MM-dd\'T\'HH:mm:ss.f\'Z\'",
			    "yyyy-MM-dd\'T\'HH:mm:ss\'Z\'",
			    "yyyy-MM-dd\'T\'HH:mm:sszzzz",
			    "yyyy-MM-dd HH:mm:ss",
			    "yyyyMMdd HH:mm:ss",
			    "E, dd MMM yyyy HH:mm:ss z",
			    "ddd, dd MMM yyyy HH\':\'mm\':\'ss \'GMT\'"};
	}
}
