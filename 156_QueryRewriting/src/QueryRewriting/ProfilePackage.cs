/*
 * Reads a profile package, an archive of profile files, from a local path or from an http location
 * that is first copied to a temp file. Each public call opens the package through OpenPackage and
 * wraps it in a fresh ArchiveExtractor. The extractor sorts the entry names and collects extracted
 * bytes through its writer callbacks, and it is released in a finally block. Quote returns a
 * profile's text. When asked to check signing, Quote compares digests: the manifest against the
 * .sf file, the profile's manifest section against the .sf file, and the profile bytes against the
 * manifest. ManifestReader splits manifest and .sf bytes into name/value pairs for these checks,
 * and the parsed manifest attributes are cached.
 */
using System;
using System.IO;

namespace QueryRewriting {
	internal class ProfilePackage : INameBuilder {
		/// <summary>
		/// Wraps one GtG archive for a single use: Initialize, then ScanEntries and ExtractAll,
		/// then Release. It passes itself as both GtG constructor arguments. Its IBlockWriter3
		/// methods gather bytes per entry: SetFlags starts a fresh buffer, WriteSized adds data and
		/// remembers the entry name, and Skip files the buffer in contents.
		/// </summary>
		internal sealed class ArchiveExtractor : IBlockWriter3 {
			/// <summary>
			/// Keys are upper-cased both when Skip stores them and when GetFileContents looks them
			/// up, so callers may pass an entry name in any letter case.
			/// </summary>
			PropertyDictionary<string, byte[]> contents;
			ResultList<string> fileNames;
			string signatureName;
			string signatureBlockName;
			string manifestName;
			ArrayHelper currentBuffer;
			string currentFileName;
			/// <summary>
			/// WriteSized sets this on every buffer failure, while WriteSpanned sets it only when
			/// it is still null. ExtractAll throws with it as the inner exception.
			/// </summary>
			Exception extractError;
			StreamAdapter input;
			GtG archive;
			public ArchiveExtractor() {
				contents = new PropertyDictionary<string, byte[]>();
			}
			public void Initialize(StreamAdapter inputStream) {
				// Only the first call opens the archive; later calls are ignored.
				bool W = (archive == null);
				if (W) {
					archive = new GtG(this, this);
					archive.pC(inputStream);
					input = inputStream;
				}
			}
			public void Release() {
				bool W = (archive != null);
				if (W)
					archive.Dispose();
				W = (input != null);
				if (W)
					input.CloseStream();
			}
			public void ScanEntries() {
				// The scan runs once. fileNames stays non-null afterwards, so later calls return
				// without rescanning.
				bool W = (fileNames == null);
				if (W) {
					fileNames = new ResultList<string>();
					archive.O();
					int nfiles = archive.J();
					for (int i = 0; i < nfiles;i = i + 1) {
						string curFile = archive.D(i);
						// Each entry is sorted by the folder that Cr gives. When CZ holds for the
						// folder, or the folder passes uQ against "\\" or "/", the entry is kept
						// as a segment only if UB accepts ".rsd" or ".rsb". Otherwise only a
						// META-INF folder is examined: .sf sets signatureName, .rsa or .dsa sets
						// signatureBlockName, and .mf sets manifestName. A later match overwrites
						// an earlier one.
						string curFolder = StringUtil2.Cr(curFile);
						W = (StringUtil2.CZ(curFolder) || (StringUtil2.uQ("\\", curFolder) || StringUtil2.uQ("/", curFolder)));
						if (W) {
							W = (StringUtil2.UB(curFile, ".rsd", true) || StringUtil2.UB(curFile, ".rsb", true));
							if (W)
								fileNames.Add(archive.D(i));
						} else {
							W = StringUtil2.uQ("META-INF", curFolder);
							if (W) {
								W = StringUtil2.UB(curFile, ".sf", true);
								if (W)
									signatureName = archive.D(i);
								else {
									W = StringUtil2.UB(curFile, ".rsa", true);
									if (W)
										signatureBlockName = archive.D(i);
									else {
										W = StringUtil2.UB(curFile, ".dsa", true);
										if (W)
											signatureBlockName = archive.D(i);
										else {
											W = StringUtil2.UB(curFile,  ".mf", true);
											if (W)
												manifestName = archive.m();
										}
									}
								}
							}
						}
					}
				}
			}
			public void ExtractAll(string fileToExtractName) {
				// Callers pass several entry names joined with "|" in one string. Errors recorded
				// by the callbacks during the CO call surface afterwards as a single exception.
				// When CZ holds for the name, nothing happens.
				bool W = StringUtil2.CZ(fileToExtractName);
				if (!W) {
					archive.CY("writetoprogressevent=true");
					archive.CY("WriteToFile=false");
					archive.CY("FilenamesCaseSensitive=false");
					archive.CO(fileToExtractName);
					W = (extractError != null);
					if (W)
                        throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to extract the files", extractError);
				}
			}
			public ResultList<string> GetFileNames() {
				ResultList<string> result = fileNames;
				return result;
			}
			public string GetSignatureBlockName() {
				string result = signatureBlockName;
				return result;
			}
			public string GetSignatureName() {
				string result = signatureName;
				return result;
			}
			public string GetManifestName() {
				string result = manifestName;
				return result;
			}
			public byte[] GetFileContents(string fileToExtractName) {
				byte[] result;
				// Returns null when CZ holds for the name or when Skip never stored it, so callers
				// test for null instead of catching.
				bool W = StringUtil2.CZ(fileToExtractName);
				if (W)
					result = null;
				else {
					string idxName = fileToExtractName.ToUpper();
					W = contents.ContainsKey(idxName);
					if (W)
						result = contents.Y(idxName);
					else
						result = null;
				}
				return result;
			}
			public void WriteSized(byte[] data, string fileName, long offset, int amountWritten) {
				currentFileName = fileName;
				try {
					// currentBuffer is created only by SetFlags. Data arriving before SetFlags
					// fails here and is kept in extractError instead of being thrown.
					currentBuffer.N(data);
				} catch (Exception E) {
					extractError = E;
				}
			}
			public void WriteSpanned(string errorDescription, int errorCode, int warningCode, string fileName, bool[] cancel) {
				bool W = (extractError == null);
				// Only the first reported error is kept, so the message names the first failing
				// entry.
				if (W)
					extractError = new Exception(StringUtil2.gB("Unable to extract '{0}' file. Error[{1}]: {2}.", fileName, errorCode.ToString(), errorDescription));
			}
			public void WriteList(string[] files, bool[] cancel) {
			}
			public void SetFlags(int currentIndex, bool[] cancel) {
				currentFileName = null;
				currentBuffer = new ArrayHelper();
			}
			public void Skip(int currentIndex) {
				// The gathered bytes are filed only when WriteSized supplied a name. Either way
				// the buffer is dropped, so each entry needs its own SetFlags before more data
				// arrives.
				bool W = !StringUtil2.CZ(currentFileName);
				if (W)
					contents.W(currentFileName.ToUpper(), currentBuffer.N());
				currentFileName = null;
				currentBuffer = null;
			}
		}
		/// <summary>
		/// Splits manifest-style bytes into name/value pairs. A name runs up to ':', and a value
		/// runs to the end of its logical line. A line break followed by a space continues the
		/// value onto the next line.
		/// </summary>
		internal sealed class ManifestReader {
			byte[] data;
			int position;
			string name;
			string value;
			ArrayHelper buffer;
			public ManifestReader(byte[] digFileManifest) {
				this.data = digFileManifest;
				this.position = 0;
				buffer = new ArrayHelper();
			}
			public string GetName() {
				string result = name;
				return result;
			}
			public string GetValue() {
				string result = value;
				return result;
			}
			public bool ReadNextPair() {
				name = ReadToken(':');
				bool result;
				bool W = (name == null);
				if (W)
					result = false;
				else {
					// char.MinValue is the value terminator. A value therefore ends only at a line
					// break followed by a non-space byte, or at the end of data.
					value = ReadToken(char.MinValue);
					result = true;
				}
				return result;
			}
			string ReadToken(char terminator) {
				string result;
				// Null means the data is used up, which ends every ReadNextPair loop.
				bool W = position >= data.Length;
				if (W)
					result = null;
				else {
					int nn = -1;
					bool brr = false;
					buffer.U();
					for (int i = position; i < data.Length;i = i + 1) {
						byte cur = data[i];
						// Spaces are skipped while buffer.m() is zero, which drops the space after
						// a colon.
						W = (cur == 32 && buffer.m() == 0);
						if (W)
							continue;
						W = (cur == (byte)terminator);
						if (W) {
							// The next read starts after the terminator, which is not kept.
							nn = i + 1;
							break;
						}
						// CR and LF bytes are never kept; they only mark that a line ended. A
						// space right after the break joins the next line to this token, and the
						// space itself is dropped. Any other byte ends the token and becomes the
						// next read's start. Example: "abc" CR LF " de" forms one token from abc
						// and de.
						W = (cur == 13 || cur == 10);
						if (W)
							brr = true;
						else {
							W = brr;
							if (W) {
								W = (cur == 32);
								if (W)
									brr = false;
								else {
									nn = i;
									break;
								}
							} else
								buffer.b(cur);
						}
					}
					// Running off the end with no terminator still returns what was gathered and
					// moves position to the end, so the next call returns null.
					W = (nn == -1);
					if (W)
						nn = data.Length;
					position = nn;
					result = StringUtil2.gD(buffer.N(), "utf-8");
				}
				return result;
			}
		}
		/// <summary>
		/// Pairs a digest algorithm label, read from a manifest or .sf pair, with the digest bytes
		/// that vl produces from the pair's value.
		/// </summary>
		internal sealed class DigestEntry {
			public string Name;
			public byte[] Digest;
			public DigestEntry() {
			}
		}
		/// <summary>
		/// Canonical spellings of known attribute names. FindKnownKey swaps a manifest name for the
		/// matching entry, so later lookups such as "SensitiveProfileProps" in IsValidName use this
		/// spelling.
		/// </summary>
		static string [] box = new string[] {"AppCfg", "ConnectionDefaults", "RequiredProperties", "SensitiveProfileProps", "TestQuery", "TestTable", "Updated"};
		static string FindKnownKey(string fileName) {
			int i = 0;
			while (i < box.Length) {
				string item = box[i];
				bool W = StringUtil2.uQ(item, fileName);
				if (W)
					return item;
				i = i + 1;
			}
			return fileName;
		}
		/// <summary>
		/// Collects pairs until the first one whose name passes uQ against "NAME", so the per-entry
		/// sections after it are never read. Each key goes through FindKnownKey first.
		/// </summary>
		PropertyDictionary<string, string> ParseAttributes(byte[] manifest) {
			ProfilePackage.ManifestReader l = new ProfilePackage.ManifestReader(manifest);
			PropertyDictionary<string, string> result = new PropertyDictionary<string, string>();
			while (l.ReadNextPair()) {
				bool W = StringUtil2.uQ("NAME", l.GetName());
				if (W)
					break;
				string key = FindKnownKey(l.GetName());
				result.W(key, l.GetValue());
			}
			return result;
		}
		string location;
		/// <summary>
		/// Temp copy of an http package. It is set only after a complete download, OpenPackage
		/// reuses it, and NormalizeName hands it to Cx.
		/// </summary>
		string downloadedFile;
		ResultList<string> segments;
		PropertyDictionary<string, string> attributes;
		public ProfilePackage(string location) {
			this.location = location;
		}
		public ResultList<string> GetSegments() {
			// The segment list is cached after the first scan. The package is opened again only
			// while the cache is empty.
			bool W = (segments == null);
			if (W) {
				ProfilePackage.ArchiveExtractor zipTool = new ProfilePackage.ArchiveExtractor();
				try {
					zipTool.Initialize(OpenPackage());
					zipTool.ScanEntries();
					segments = zipTool.GetFileNames();
				} finally	{
					try {
						zipTool.Release();
					} catch (Exception) {
						// Ignore errors;
					}
				}
			}
			ResultList<string> result = segments;
			return result;
		}
		public PropertyDictionary<string, string> GetAttributes() {
			// Caches the manifest's main attributes, or an empty dictionary when ScanEntries found
			// no .mf entry. Quote may fill the same cache from a checked manifest.
			bool W = (attributes == null);
			if (W) {
				ProfilePackage.ArchiveExtractor zipTool = new ProfilePackage.ArchiveExtractor();
				try {	
					zipTool.Initialize(OpenPackage());
					zipTool.ScanEntries();
					string mfFilenameInArchive = zipTool.GetManifestName();
					W = StringUtil2.CZ(mfFilenameInArchive);
					if (W)
						attributes = new PropertyDictionary<string, string>();
					else {
						zipTool.ExtractAll(mfFilenameInArchive);
						byte[] imfContent = zipTool.GetFileContents(mfFilenameInArchive);
						attributes = ParseAttributes(imfContent);
					}
				} finally {
					try {
						zipTool.Release();
					} catch (Exception) {
						// Ignore errors;
					}
				}
			}
			PropertyDictionary<string, string> result = attributes;
			return result;
		}
		/// <summary>
		/// Returns null when the archive has no .rsa or .dsa entry. With chkSignFileName, the .sf
		/// entry is required, and both entries are extracted together for GetSignerInfo. Without
		/// it, only the signature block is extracted and passed alone.
		/// </summary>
		public string GetPrefix(bool chkSignFileName) {
			ProfilePackage.ArchiveExtractor zipTool = new ProfilePackage.ArchiveExtractor();
			try {
				zipTool.Initialize(OpenPackage());
				zipTool.ScanEntries();
				string mfFilenameInArchive = zipTool.GetSignatureBlockName();
				bool W = StringUtil2.CZ(mfFilenameInArchive);
				if (!W) {
					W = chkSignFileName;
					if (W) {
						string sfinArchiveStr = zipTool.GetSignatureName();
						W = StringUtil2.CZ(sfinArchiveStr);
						if (W)
							throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to find the signature file in the profile archive.");
						zipTool.ExtractAll((sfinArchiveStr + "|" + mfFilenameInArchive));
						byte[] sfContentBytes = zipTool.GetFileContents(sfinArchiveStr);
						byte[] digestBytes = zipTool.GetFileContents(mfFilenameInArchive);
						W = ((sfContentBytes != null) && (digestBytes != null));
						if (!W)
							throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to find the signature file or digital signature in the profile archive.");
						return this.GetSignerInfo(sfContentBytes, digestBytes);
					}
					zipTool.ExtractAll(mfFilenameInArchive);
					byte[] imfContent = zipTool.GetFileContents(mfFilenameInArchive);
					W = (imfContent == null);
					if (W)
						throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to read the digital signature file.");
					return this.GetSignerInfo(null, imfContent);
				}
				return null;
			} finally {
				try {
					zipTool.Release();
				} catch (Exception) {
					// Ignore errors;
				}
			}
		}
		public string GetSuffix() {
			string result = location;
			return result;
		}
		public string Quote(string profile, bool chkSignFileName) {
			bool W = StringUtil2.CZ(profile);
			if (W)
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "The profile name is empty.");
			ProfilePackage.ArchiveExtractor zipTool = new ProfilePackage.ArchiveExtractor();
			try {
				zipTool.Initialize(OpenPackage());
				string mfFilenameInArchive = null;
				// When chkSignFileName is false, ScanEntries is never called. The signature block
				// name therefore stays null, and the profile is read without any digest checks.
				W = chkSignFileName;
				if (W) {
					zipTool.ScanEntries();
					mfFilenameInArchive = zipTool.GetSignatureBlockName();
				}
				W = StringUtil2.CZ(mfFilenameInArchive);
				byte[] content;
				if (!W) {
					string sfinArchiveStr = zipTool.GetSignatureName();
					string imfFilename = zipTool.GetManifestName();
					W = (StringUtil2.CZ(sfinArchiveStr) || StringUtil2.CZ(imfFilename));
					if (W)
                        throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to find the signature file or manifest in the profile archive.");
					// All four entries are extracted in one call. Here sfContentBytes holds the
					// signature block and mfContentBytes holds the .sf file, which is the argument
					// order the Verify methods below expect.
					zipTool.ExtractAll(StringUtil2.gB("{0}|{1}|{2}|{3}", profile, mfFilenameInArchive, sfinArchiveStr, imfFilename));
					byte[] sfContentBytes = zipTool.GetFileContents(mfFilenameInArchive);
					byte[] mfContentBytes = zipTool.GetFileContents(sfinArchiveStr);
					byte[] imfContent = zipTool.GetFileContents(imfFilename);
					W = ((sfContentBytes != null) && (mfContentBytes != null) && (imfContent != null));
					if (!W)
						throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to find the signature file, digital signature or manifest file in the profile archive.");				
					W = VerifySignatureBlock(mfContentBytes, sfContentBytes);
					if (!W)
						throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Invalid signature digest for .SF file.");
					// The manifest must match the -DIGEST-MANIFEST value in the .sf file.
					// VerifyProfileDigest then checks the profile's manifest section against the
					// .sf file and the profile bytes against the manifest, so a change to any of
					// them throws.
					W = VerifyManifestDigest(imfContent, mfContentBytes);
					if (!W)
						throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Invalid signature digest for .MF file.");
					content = zipTool.GetFileContents(profile);
					W = (content == null);
					if (W)
						throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to find the '{0}' profile in the profile archive.", profile);
					W = VerifyProfileDigest(profile, content, mfContentBytes, imfContent);
					if (!W)
						throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Invalid signature digest for '{0}' file.", profile);
					// Fills the attribute cache from the manifest just checked, unless
					// GetAttributes filled it earlier.
					W = (attributes == null);
					if (W)
						attributes = ParseAttributes(imfContent);
				} else {
					zipTool.ExtractAll(profile);
					content = zipTool.GetFileContents(profile);
				}
				W = (content == null);
				if (W)
                    throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to find the '{0}' profile in the profile archive.", profile);
				string result = StringUtil2.gD(content, "utf-8");
				return result;
			}	finally {
				try {
					zipTool.Release();
				} catch (Exception) {
					// Ignore errors;
				}
			}
		}
		/// <summary>
		/// Returns true when property passes uQ against any item of the SensitiveProfileProps
		/// attribute, split by ky on ",". A missing attribute gives false. So does any failure,
		/// including a failure to open the package.
		/// </summary>
		public bool IsValidName(string property) {
			try {
				PropertyDictionary<string, string> temp1 = this.GetAttributes();
				bool W = temp1.ContainsKey("SensitiveProfileProps");
				if (W) {
					string[] sspA = StringUtil2.ky(temp1.Y("SensitiveProfileProps"), ",");
					int li = 0;
					while (li < sspA.Length) {
						W = StringUtil2.uQ(property, sspA[li]);
						if (W)
							return true;
						li = li + 1;
					}
				}
			} catch (Exception) {
				//Ignore errors
				return false;
			}
			return false;
		}
		/// <summary>
		/// Rebuilds the profile as Description=value; pairs from the tokens of
		/// ColumnMapRewriter.F(profile).c(), putting value in place of every sensitive property and
		/// keeping the other values. Example: tokens User/a and Password/b, with
		/// SensitiveProfileProps "Password" and value "x", give "User=a;Password=x;". On any
		/// failure the whole result is value alone.
		/// </summary>
		public string Join(string profile, string value) {
			string result = "";
			try {
				RowEnumerator<TokenHolder> iter = ColumnMapRewriter.F(profile).c();
				try {
					while (iter.MoveNext()) {
						TokenHolder temp1 = iter.get_Current();
						bool W = IsValidName(temp1.Description);
						if (W)
							result = result + temp1.Description + "=" + value + ";";
						else
							result = result + temp1.Description + "=" + temp1.GetValueOrEmpty() + ";";
					}												
				} finally {
					bool W = (iter != null);
					if (W)
						((IDisposable)iter).Dispose();
				}				
			} catch (Exception) {
				// Ignore errors
				result = value;
			}
			return result;
		}
		public void NormalizeName() {
			// Passes the temp copy to Cx and ignores failures; downloadedFile itself is not
			// cleared.
			bool W = (downloadedFile != null);
			if (W) {
				try {
					StringUtil2.Cx(downloadedFile);
				} catch (Exception) {
					// Ignore Exceptions;
				}
			}
		}
		StreamAdapter OpenPackage() {
			string path = location;
			// A location for which CZ holds is an error. A location that does not parse as a Uri,
			// such as a relative path, is treated as a local path.
			bool W = StringUtil2.CZ(path);
			if (W)
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to open profile package, the 'Location' property is required.");
			bool httpScheme = false;
			try {
				Uri uri = new Uri(path);
				httpScheme = StringUtil2.UU(uri.Scheme, "http", true);
			} catch (Exception) {
			}
			W = httpScheme;
			// An http package is copied only once per ProfilePackage. Double-checked locking on
			// this lets concurrent first calls download it only once, and later calls open the
			// temp copy.
			if (W) {
				W = StringUtil2.CZ(downloadedFile);
				if (W) {
					lock (this) {
						W = StringUtil2.CZ(downloadedFile);
						if (W) {
							QQv source = new QQv();
							source.A(location);
							string tempFile = StringUtil2.X(Path.GetTempPath(), source.b());
							W = StringUtil2.D(tempFile);
							// A file already at the temp path is passed to Cx before the copy
							// starts.
							if (W)
								StringUtil2.Cx(tempFile);
							StreamAdapter src = null;
							StreamAdapter dst = null;
							try {
								src = (StreamAdapter)new FiH().ov(path, "r", false);
								dst = (StreamAdapter) ProtectedFile.OpenFileStream(FileProtection.F, tempFile, 2, true);
								byte[] buffer = new byte[10 * 1024]; // 10 Kb
								int nread = 0;
								// Copies in 10 KB blocks until ReadBlock returns zero or less.
								while ((nread = src.ReadBlock(buffer, 0, 10 * 1024)) > 0) {                                    
									dst.WriteBlock(buffer, 0, nread);
								}
								// Set only after the whole copy, so a failed download leaves
								// downloadedFile empty and the next call tries again.
								downloadedFile = tempFile;
							} catch (Exception) {
								// On failure the partial temp file goes to Cx and the original
								// exception is rethrown. Close errors in finally are swallowed so
								// they cannot replace it.
								try {
									StringUtil2.Cx(tempFile);
								} catch (Exception) {
									// Ignore errors;
								}
								throw;
							} finally {
								W = (src != null);
								if (W) {
									try {
										src.CloseStream();
									} catch (Exception) {
										// Ignore errors;
									}
								}
								W = (dst != null);
								if (W) {
									try {
										dst.CloseStream();
									} catch (Exception) {
										// Ignore errors;
									}
								}
							}																						
						}
					}					
				}
				path = downloadedFile;
			}
			return (StreamAdapter) new FileServiceProvider(null).ov(path, "r", false);
		}
		/// <summary>
		/// With no .sf bytes, the signature block alone goes to Gjr.pF under SignerCertsThumbprint,
		/// and pF's reply is returned. With both, they go under VerifyMessageSignature, and ku
		/// supplies the result.
		/// </summary>
		string GetSignerInfo(byte[] sigFile, byte[] sigBlockFile) {
			bool W = (sigFile == null);
			string result;
			if (W) {
				Gjr certManager = new Gjr();
				result = certManager.pF("SignerCertsThumbprint=" + StringUtil2.vq(sigBlockFile));																									
			} else {
				Gjr certManager = new Gjr();
				certManager.pF("VerifyMessageSignature=" + StringUtil2.vq(sigFile) + "," + StringUtil2.vq(sigBlockFile));		
				result = certManager.ku();
			}  
			return result;
		}
		bool VerifySignatureBlock(byte[] sigFile, byte[] sigBlockFile) {
			Gjr certManager = new Gjr();
			certManager.pF("VerifyMessageSignature=" + StringUtil2.vq(sigFile) + "," + StringUtil2.vq(sigBlockFile));
			bool result = true; 
			return result;
		}
		/// <summary>
		/// Here sigFile is the manifest and fileMF is the .sf file. The first .sf pair whose name
		/// passes UB with "-DIGEST-MANIFEST" gives the algorithm label and the encoded digest, and
		/// the manifest bytes are hashed against it. A missing pair throws instead of returning
		/// false.
		/// </summary>
		bool VerifyManifestDigest(byte[] sigFile, byte[] fileMF) {
			string mdAlgo = null;
			string mdValue = null;
			ProfilePackage.ManifestReader l = new ProfilePackage.ManifestReader(fileMF);
			bool W;
			while (l.ReadNextPair()) {
				W = StringUtil2.UB(l.GetName(), "-DIGEST-MANIFEST", true);
				if (W) {
					mdAlgo = l.GetName();
					mdValue = l.GetValue();
					break;
				}
			}
			W = (StringUtil2.CZ(mdAlgo) || StringUtil2.CZ(mdValue));
			if (W)
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to find the 'DIGEST-MANIFEST' attribute in .SF file.");
			byte[] value = StringUtil2.vl(mdValue);
			ProfilePackage.DigestEntry digSigFile = new ProfilePackage.DigestEntry();
			digSigFile.Name = mdAlgo;
			digSigFile.Digest = value;
			bool result = VerifyDigest(digSigFile, sigFile);
			return result;
		}
		bool VerifyProfileDigest(string profile, byte[] content, byte[] sigFile, byte[] profileSigFile) {
			ProfilePackage.DigestEntry digFile = this.FindProfileDigest(profile, profileSigFile, sigFile);
			bool result;
			// Throws instead of returning false when no digest entry is found. Otherwise the
			// result is the comparison of the profile bytes with the manifest's digest.
			bool W = ((digFile != null) && (digFile.Name != null) && (digFile.Digest != null));
			if (W)
				result = VerifyDigest(digFile, content);
			else
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to find the '{0}' digest in the .MF file", profile);
			return result;
		}
		bool VerifyDigest(ProfilePackage.DigestEntry digSigFile, byte[] sigFile) {
			Gaz algo = new Gaz();
			// The label picks the hash through nyw, using UU against "SHA1" or "SHA-256"; any
			// other label throws. The whole array is hashed and compared with BytesEqual, so
			// digests of different length count as a mismatch.
			bool W = StringUtil2.UU(digSigFile.Name, "SHA1", true);
			if (W)
				algo.nyw(0);
			else {
				W = StringUtil2.UU(digSigFile.Name, "SHA-256", true);
				if (W)
					algo.nyw(2);
				else
                    throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unsupported algorithm '{0}'.", digSigFile.Name);
			}
			algo.E(sigFile, 0, sigFile.Length);
			algo.l(false);
			algo.p();									
			byte[] dig = algo.O();	
			bool result = BytesEqual(digSigFile.Digest, dig);
			return result;
		}
		ProfilePackage.DigestEntry FindProfileDigest(string profile, byte[] content, byte[] sf) {
			// Works in three steps: cut the profile's section out of the manifest, find the digest
			// the .sf file lists for the profile and check the section against it, then return the
			// digest the manifest lists for the profile. Each missing piece or mismatch throws.
			byte[] digSigFile = this.ExtractManifestSection(content, profile);
			bool W = (digSigFile == null);
			if (W)
                throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable to find the '{0}' digest in the .MF file", profile);
			ProfilePackage.DigestEntry temp = this.FindSignatureDigest(profile, sf);
			W = ((temp != null) && (temp.Name != null) && (temp.Digest != null));
			if (W) {
				W = VerifyDigest(temp, digSigFile);
				if (!W)
                    throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Invalid signature file digest.");
				return this.FindManifestDigest(profile, content);
			}
            throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)12, "Unable find the '{0}' digest in the .SF file.", profile);
		}
		ProfilePackage.DigestEntry FindSignatureDigest(string profile, byte[] sf) {
			// Finds the first pair whose value passes uQ against the profile, then takes the very
			// next pair as the algorithm label and digest. Returns null when the name is absent or
			// sits in the last pair.
			ProfilePackage.ManifestReader l = new ProfilePackage.ManifestReader(sf);
			while (l.ReadNextPair()) {
				bool W = StringUtil2.uQ(l.GetValue(), profile);
				if (W) {
					W = l.ReadNextPair();
					if (W) {
						ProfilePackage.DigestEntry digestSigFile = new ProfilePackage.DigestEntry();
						digestSigFile.Name = l.GetName();
						digestSigFile.Digest = StringUtil2.vl(l.GetValue());
						return digestSigFile;
					}
					break;
				}
			}
			return null;
		}
		ProfilePackage.DigestEntry FindManifestDigest(string profile, byte[] profileSF) {
			// Same scan as FindSignatureDigest, run over the manifest.
			ProfilePackage.ManifestReader l = new ProfilePackage.ManifestReader(profileSF);
			while (l.ReadNextPair()) {
				bool W = StringUtil2.uQ(l.GetValue(), profile);
				if (W) {
					W = l.ReadNextPair();
					if (W) {
						ProfilePackage.DigestEntry digestSigFile = new ProfilePackage.DigestEntry();
						digestSigFile.Name = l.GetName();
						digestSigFile.Digest = StringUtil2.vl(l.GetValue());
						return digestSigFile;
					}
					break;
				}
			}
			return null;
		}
		byte[] ExtractManifestSection(byte[] archiveManifestBytes, string fileName) {
			// Finds where the name's bytes first occur, ignoring ASCII case, and copies from the
			// start of that line through the end FindSectionEnd reports. Returns null when the
			// name is absent or FindSectionEnd returns -1.
			int fileIdx = IndexOfIgnoreCase(archiveManifestBytes, StringUtil2.gl(fileName, "utf-8"));
			if (fileIdx > -1) {
				int lo = FindLineStart(archiveManifestBytes, fileIdx);
				int up = FindSectionEnd(archiveManifestBytes, fileIdx);
				if (up <= -1)
					return null;
				// Both ends are inclusive: with lo 10 and up 49 the copy holds 40 bytes.
				byte[] data = new byte[(up + 1) - lo];
				Buffer.BlockCopy(archiveManifestBytes, lo, data, 0, data.Length);
				return data;		
			}
			return null;
		}
		/// <summary>
		/// Walks back from the match to the byte after the nearest CR or LF, or to 0 when the match
		/// is on the first line.
		/// </summary>
		static int FindLineStart(byte[] fileMF, int startPos) {
			int pos = startPos;
			while (pos > -1) {
				byte cur = fileMF[pos];
				bool W = (cur == 13 || cur == 10);
				if (W)
					return pos + 1;
				pos = pos - 1;
			}
			return 0;
		}
		static int FindSectionEnd(byte[] fileMF, int startPos) {
			// Moves line by line from the matched line. It stops after consuming an empty line
			// (the byte after a line end is CR or LF) or when no bytes remain. Example: "Name: a"
			// CRLF "D: x" CRLF CRLF ends at the LF of the final CRLF. A later line with no break
			// makes the result -1.
			int pos = FindLineEnd(fileMF, startPos);
			byte cur;
			while (pos != -1) {
				bool W = pos + 1 < fileMF.Length;
				if (!W)
					break;
				cur = fileMF[pos + 1];
				pos = FindLineEnd(fileMF, pos + 1);
				W = (cur == 13 || cur == 10);
				if (W)
					break;
			}
			return pos;
		}
		/// <summary>
		/// Returns the index of the last byte of the line's terminator: an LF, the LF of a CR LF
		/// pair, or a lone CR. Returns -1 when no terminator follows.
		/// </summary>
		static int FindLineEnd(byte[] fileMF, int startPos) {
			for (int pos = startPos; pos < fileMF.Length;pos = pos + 1) {
				byte cur = fileMF[pos];
				bool W = (cur == 10);
				if (W)            
					return pos;
				W = (cur == 13);
				if (W) {
					W = pos + 1 < fileMF.Length && fileMF[pos + 1] == 10;
					if (W)
						return pos + 1;
					return pos;
				}
			}
			return -1;
		}
		/// <summary>
		/// ASCII-only case-insensitive search: a lower-case data byte also matches its upper-case
		/// pattern byte, and the reverse. An empty pattern matches at 0. A null input, a pattern
		/// longer than the data, or a partial match running into the end gives -1.
		/// </summary>
		static int IndexOfIgnoreCase(byte[] data, byte[] pattStr) {
			bool W = ((data == null) || (pattStr == null));
			if (W)
				return -1;
			W = (data.Length >= pattStr.Length);
			if (!W)
				return -1;
			for (int i = 0; i < data.Length;i = i + 1) {
				int j;
				for (j = 0; j < pattStr.Length;j = j + 1) {
					W = (i + j >= data.Length);
					if (W)
					    return -1;
					W = (data[i + j] != pattStr[j]);
					if (W) {
						byte cur = data[i + j];
						W = 97 <= cur && cur <= 122;
						if (W) {
							W = cur - 32 == pattStr[j];
							if (W)
								continue;
						} else {
							W = 65 <= cur && cur <= 90;
							if (W) {
								W = cur + 32 == pattStr[j];
								if (W)
									continue;
							}
						}
						break;
					}					
				}
				W = (j == pattStr.Length);
				if (W)
					return i;
			}
			return -1;
		}
		static bool BytesEqual(byte[] r1, byte[] r2)	{
			// Two nulls count as equal and one null as unequal. Otherwise the lengths and then
			// every byte must match.
			bool W = ((r1 == null) && (r2 == null));
			if (W)
				return true;
			W = ((r1 == null) || (r2 == null));
			if (W)
				return false;
			W = (r1.Length != r2.Length);
			if (W)
				return false;
			for (int i = 0; i < r1.Length;i = i + 1) {
				W = r1[i] != r2[i];
				if (W)
					return false;
			}
			return true;
		}
	}
}
