/*
 * Wraps one JwtAuthenticator behind a flat set of read and write methods, so a caller can set
 * claims, option codes and keys and then run signing, verification, encryption or decryption on
 * it. Three KeyMaterial slots, signing, verification and encryption, each get the same group of
 * import overloads and per-field accessors, and every accessor reaches its key through the
 * authenticator on each call. Integer option codes are exposed both raw and as names, with switch
 * tables and if chains translating between the two. Every Write, Import, Store and action method
 * turns an EdiException into a ClientException, while the simple Read and Is accessors other than
 * the IsXAbsent checks let exceptions pass unchanged. The Report methods forward to an optional
 * LogSink3 and do nothing when none was supplied.
 */
using System;
using System.Data;
namespace Archiving {
	/// <summary>
	/// Owns the authenticator held in jwt; after Dispose that field is null, so any member that
	/// dereferences it throws NullReferenceException, which none of the EdiException handlers
	/// catch.
	/// </summary>
	internal class JoseSession:ILogSink2, IDisposable {

		/// <summary>
		/// Chains to the sink-taking constructor with no sink, so every Report method on this
		/// instance does nothing.
		/// </summary>
		public JoseSession():this((LogSink3)null) {
		}

		/// <summary>
		/// Passes a null owner, which the full constructor replaces with this session itself when
		/// building the authenticator.
		/// </summary>
		public JoseSession(LogSink3 sink):this(sink, (object)null) {
		}

		/// <summary>
		/// Every accessor and action reaches the authenticator through this field rather than
		/// keeping its own copy of any value; it is set to null by Dispose.
		/// </summary>
		private JwtAuthenticator jwt = null;
		/// <summary>
		/// Target of the Report methods; when null, their arguments are dropped without any call.
		/// </summary>
		private LogSink3 logSink = null;
		/// <summary>
		/// Creates the authenticator with this session as the first argument and owner, or this
		/// session when owner is null, as the second, then seeds every claim, option code and key
		/// value before any caller setter runs.
		/// </summary>
		public JoseSession(LogSink3 sink, object owner) {
			this.logSink = sink;
			// An EdiException from any step is caught and not rethrown, so the constructor returns
			// with only the steps before the failure applied; if the authenticator's own
			// constructor fails, jwt stays null.
			try {
				jwt = new JwtAuthenticator(this, owner == null ? this : owner);
				jwt.AddAudience("");
				jwt.AddExpiration("");
				jwt.AddIssuedAt("");
				jwt.AddIssuer("");
				jwt.AddJwtId("");
				jwt.AddNotBefore("");
				jwt.AddSubject("");
				// SetJwsOption backs the ReadJweAlgorithmCode pair; 0 is the code that
				// ReadJweAlgorithm names A128CBC_HS256.
				jwt.SetJwsOption(0);
				// The encoded token string read back by ReadSessionCipher starts from this seeded
				// value.
				jwt.SetEncodedJwt("");
				// SetJwsFlag backs the ReadKeyAlgorithmCode pair; 0 is the code ReadKeyAlgorithm
				// names RSA1_5.
				jwt.SetJwsFlag(0);
				// Seeds the key bytes with a zero-length array, which ReadSessionBytes returns
				// until a writer replaces it, if the authenticator stores it as given.
				jwt.SetKeyBytes(new byte[0]);
				jwt.SetSecretKey("");
				jwt.SetKeyId("");
				// SetJweOption backs the ReadSignatureCode pair; 0 is the code
				// ReadSignatureAlgorithm names HS256.
				jwt.SetJweOption(0);
			}
			catch(EdiException ) {
			}
		}

		/// <summary>
		/// A second call finds jwt already null and returns without touching anything.
		/// </summary>
		public void Dispose() {
			bool disposed = jwt == null;
			if(!disposed) {
				// Release comes before the field is cleared, so the authenticator's Dispose still
				// runs even if later code would fault on the null field.
				jwt.Dispose();
				jwt = null;
			}
		}

		/// <summary>
		/// Hands a KeyMaterial from its parameterless constructor to SetSigningKey; every
		/// signing-key accessor below then reaches that object through GetSigningKey.
		/// </summary>
		public virtual void ImportRecord() {
			try {
				jwt.SetSigningKey(new KeyMaterial());
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The string goes to KeyMaterial unchanged; how it is interpreted is left to that
		/// constructor.
		/// </summary>
		public virtual void ImportRecord(string source) {
			try {
				jwt.SetSigningKey(new KeyMaterial(source));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// A non-null array is cloned first, so later edits by the caller to source do not reach
		/// what KeyMaterial received; null passes through as null.
		/// </summary>
		public virtual void ImportRecord(byte[] source) {
			try {
				jwt.SetSigningKey(new KeyMaterial((source != null ? (byte[])source.Clone() : (byte[])null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// All four values go to KeyMaterial unchanged; no string argument is copied or checked
		/// here.
		/// </summary>
		public virtual void ImportRecord(int storeType, string store, string password, string subject) {
			try {
				jwt.SetSigningKey(new KeyMaterial(storeType, store, password, subject));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same as the four-argument form, with one more string passed through to KeyMaterial
		/// untouched.
		/// </summary>
		public virtual void ImportRecord(int storeType, string store, string password, string subject, string extra) {
			try {
				jwt.SetSigningKey(new KeyMaterial(storeType, store, password, subject, extra));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Only subject is an array in this overload, so only it is cloned; store and password stay
		/// as given.
		/// </summary>
		public virtual void ImportRecord(int storeType, string store, string password, byte[] subject) {
			try {
				jwt.SetSigningKey(new KeyMaterial(storeType, store, password, (subject != null ? (byte[])subject.Clone() : (byte[])null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Here store is the array and is cloned, while subject stays a string.
		/// </summary>
		public virtual void ImportRecord(int storeType, byte[] store, string password, string subject) {
			try {
				jwt.SetSigningKey(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : (byte[])null), password, subject));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The five-argument form with a byte array store; store is cloned and the extra string
		/// passes through.
		/// </summary>
		public virtual void ImportRecord(int storeType, byte[] store, string password, string subject, string extra) {
			try {
				jwt.SetSigningKey(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : (byte[])null), password, subject, extra));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both arrays are cloned independently and either may be null; a null one reaches
		/// KeyMaterial as null.
		/// </summary>
		public virtual void ImportRecord(int storeType, byte[] store, string password, byte[] subject) {
			try {
				jwt.SetSigningKey(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : (byte[])null), password, (subject != null ? (byte[])subject.Clone() : (byte[])null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Call this before the signing-key accessors: they dereference GetSigningKey() with no
		/// null test, so when it returns null they throw NullReferenceException, which is not
		/// converted to ClientException.
		/// </summary>
		public virtual bool IsKeyAbsent() {
			try {
				return jwt.GetSigningKey() == null;
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// No try block here, so an EdiException from the key reaches the caller unwrapped rather
		/// than as ClientException; every plain signing-key reader below behaves the same way.
		/// </summary>
		public virtual string ReadKeyName() {
			string result = jwt.GetSigningKey().dWW();
			return result;
		}

		/// <summary>
		/// Returns whatever array ddu gives without copying it here, unlike WriteKeyBytes, which
		/// clones its input.
		/// </summary>
		public virtual byte[] ReadKeyBytes() {
			byte[] result = jwt.GetSigningKey().ddu();
			return result;
		}

		/// <summary>
		/// value is cloned before K receives it, so the caller keeps sole use of its own array;
		/// null is passed on as null.
		/// </summary>
		public virtual void WriteKeyBytes(byte[] value) {
			try {
				jwt.GetSigningKey().K((value != null ? (byte[])value.Clone() : (byte[])null));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// buffer, offset and length go to ByteConverter.BQ and its result to K; this method
		/// performs no bounds check of its own.
		/// </summary>
		public virtual void WriteKeySegment(byte[] buffer, int offset, int length) {
			try {
				jwt.GetSigningKey().K(ByteConverter.BQ(buffer, offset, length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// K receives ByteConverter.sQ(value) rather than the string itself.
		/// </summary>
		public virtual void WriteKeyText(string value) {
			try {
				jwt.GetSigningKey().K(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through dWi, while WriteKeyPassword writes through y; the two calls are the only
		/// link between the pair.
		/// </summary>
		public virtual string ReadKeyPassword() {
			string result = jwt.GetSigningKey().dWi();
			return result;
		}

		/// <summary>
		/// There is no matching writer for this field in this class.
		/// </summary>
		public virtual string ReadKeyAlias() {
			string result = jwt.GetSigningKey().dWm();
			return result;
		}

		/// <summary>
		/// Any EdiException from y comes back as ClientException, the wrapping used by every key
		/// writer.
		/// </summary>
		public virtual void WriteKeyPassword(string value) {
			try {
				jwt.GetSigningKey().y(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadKeyUsage() {
			string result = jwt.GetSigningKey().dih();
			return result;
		}

		/// <summary>
		/// Like the other readers, this returns the value as given with no conversion or null
		/// handling.
		/// </summary>
		public virtual string ReadKeyIssuer() {
			string result = jwt.GetSigningKey().dik();
			return result;
		}

		public virtual string ReadKeySubject() {
			string result = jwt.GetSigningKey().diR();
			return result;
		}

		public virtual string ReadKeyFormat() {
			string result = jwt.GetSigningKey().dWR();
			return result;
		}

		public virtual string ReadKeyLabel() {
			string result = jwt.GetSigningKey().dWB();
			return result;
		}

		/// <summary>
		/// Returns dWS directly; when no signing key is present this throws NullReferenceException
		/// instead of reporting false.
		/// </summary>
		public virtual bool IsKeyExportable() {
			bool result = jwt.GetSigningKey().dWS();
			return result;
		}

		public virtual string ReadKeyComment() {
			string result = jwt.GetSigningKey().dWl();
			return result;
		}

		public virtual string ReadKeyCreator() {
			string result = jwt.GetSigningKey().dWN();
			return result;
		}

		public virtual string ReadKeyCurve() {
			string result = jwt.GetSigningKey().dWx();
			return result;
		}

		/// <summary>
		/// Writes through j, the counterpart of the dWx reader above.
		/// </summary>
		public virtual void WriteKeyCurve(string value) {
			try {
				jwt.GetSigningKey().j(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the integer from dWY as is; no unit or range is applied here.
		/// </summary>
		public virtual int ReadKeyLength() {
			int result = jwt.GetSigningKey().dWY();
			return result;
		}

		public virtual string ReadKeyCategory() {
			string result = jwt.GetSigningKey().dWa();
			return result;
		}

		public virtual string ReadKeyFingerprint() {
			string result = jwt.GetSigningKey().dWF();
			return result;
		}

		/// <summary>
		/// Returns the array from ddS as is, without the copy that the matching writers make on
		/// input.
		/// </summary>
		public virtual byte[] ReadKeyPublicBytes() {
			byte[] result = jwt.GetSigningKey().ddS();
			return result;
		}

		/// <summary>
		/// Clones value before H receives it, the same isolation WriteKeyBytes gives K.
		/// </summary>
		public virtual void WriteKeyPublicBytes(byte[] value) {
			try {
				jwt.GetSigningKey().H((value != null ? (byte[])value.Clone() : (byte[])null));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The slice is cut by ByteConverter.BQ before H receives it; offset and length are not
		/// checked in this method.
		/// </summary>
		public virtual void WriteKeyPublicSegment(byte[] buffer, int offset, int length) {
			try {
				jwt.GetSigningKey().H(ByteConverter.BQ(buffer, offset, length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// H receives ByteConverter.sQ(value) rather than the string.
		/// </summary>
		public virtual void WriteKeyPublicText(string value) {
			try {
				jwt.GetSigningKey().H(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadKeyEncoding() {
			string result = jwt.GetSigningKey().ddB();
			return result;
		}

		/// <summary>
		/// Writes through X; ReadKeyEncoding reads the same field through ddB.
		/// </summary>
		public virtual void WriteKeyEncoding(string value) {
			try {
				jwt.GetSigningKey().X(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Raw integer behind ReadKeyStorageName; it is returned even when no name exists for it.
		/// </summary>
		public virtual int ReadKeyStorageCode() {
			int result = jwt.GetSigningKey().ddN();
			return result;
		}

		/// <summary>
		/// Translates the storage code through a table of 25 names, codes 0 to 23 in order plus 99
		/// for AUTO; for example 5 gives JKSBLOB. Any other code, such as 24 or -1, raises
		/// EdiException, which the catch turns into ClientException. The call to ReadKeyStorageCode
		/// sits inside the try, so an EdiException from it is wrapped here too.
		/// </summary>
		public virtual string ReadKeyStorageName() {
			int code;
			string str;

			try {
				code = this.ReadKeyStorageCode();
				switch(code) {
				case 0:
					str = "USER";
					break;
				case 1:
					str = "MACHINE";
					break;
				case 2:
					str = "PFXFILE";
					break;
				case 3:
					str = "PFXBLOB";
					break;
				case 4:
					str = "JKSFILE";
					break;
				case 5:
					str = "JKSBLOB";
					break;
				case 6:
					str = "PEMKEY_FILE";
					break;
				case 7:
					str = "PEMKEY_BLOB";
					break;
				case 8:
					str = "PUBLIC_KEY_FILE";
					break;
				case 9:
					str = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					str = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					str = "P7BFILE";
					break;
				case 12:
					str = "P7BBLOB";
					break;
				case 13:
					str = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					str = "PPKFILE";
					break;
				case 15:
					str = "PPKBLOB";
					break;
				case 16:
					str = "XMLFILE";
					break;
				case 17:
					str = "XMLBLOB";
					break;
				case 18:
					str = "JWKFILE";
					break;
				case 19:
					str = "JWKBLOB";
					break;
				case 20:
					str = "SECURITY_KEY";
					break;
				case 21:
					str = "BCFKSFILE";
					break;
				case 22:
					str = "BCFKSBLOB";
					break;
				case 23:
					str = "PKCS11";
					break;
				// 99 stands apart from the 0 to 23 run, so every code from 24 to 98 falls to
				// default.
				case 99:
					str = "AUTO";
					break;
				default:
					// Thrown inside the try so that callers see the same ClientException as for
					// any other failure.
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
			// Reached only after a case assigned str, since default always throws.
			return str;
		}

		/// <summary>
		/// The code is passed to n as is; no range check is applied here, so this setter accepts
		/// codes the name reader would reject.
		/// </summary>
		public virtual void WriteKeyStorageCode(int value) {
			try {
				jwt.GetSigningKey().n(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Null is rejected first so ToUpper is never called on it. Matching ignores case through
		/// ToUpper: for example pfxBlob becomes PFXBLOB and writes 3. Names are tried in code order
		/// and the first match wins; an unknown name throws EdiException, turned into
		/// ClientException by the outer catch.
		/// </summary>
		public virtual void WriteKeyStorageName(string value) {
			try {
				bool hasValue = !(value == null);
				if(!hasValue) {
					throw new EdiException("The Enum string value can't be null.");
				}
				// ToUpper runs again in each branch, so a value that reaches AUTO is upper-cased
				// 25 times.
				bool isUser = value.ToUpper() == "USER";
				if(isUser) {
					// Delegating to WriteKeyStorageCode keeps a single path to the key's n member
					// for both the name and the code setter.
					this.WriteKeyStorageCode(0);
				} else {
					bool isMachine = value.ToUpper() == "MACHINE";
					if(isMachine) {
						this.WriteKeyStorageCode(1);
					} else {
						bool isPfxFile = value.ToUpper() == "PFXFILE";
						if(isPfxFile) {
							this.WriteKeyStorageCode(2);
						} else {
							bool isPfxBlob = value.ToUpper() == "PFXBLOB";
							if(isPfxBlob) {
								this.WriteKeyStorageCode(3);
							} else {
								bool isJksFile = value.ToUpper() == "JKSFILE";
								if(isJksFile) {
									this.WriteKeyStorageCode(4);
								} else {
									bool isJksBlob = value.ToUpper() == "JKSBLOB";
									if(isJksBlob) {
										this.WriteKeyStorageCode(5);
									} else {
										bool isPemKeyFile = value.ToUpper() == "PEMKEY_FILE";
										if(isPemKeyFile) {
											this.WriteKeyStorageCode(6);
										} else {
											bool isPemKeyBlob = value.ToUpper() == "PEMKEY_BLOB";
											if(isPemKeyBlob) {
												this.WriteKeyStorageCode(7);
											} else {
												bool isPublicKeyFile = value.ToUpper() == "PUBLIC_KEY_FILE";
												if(isPublicKeyFile) {
													this.WriteKeyStorageCode(8);
												} else {
													bool isPublicKeyBlob = value.ToUpper() == "PUBLIC_KEY_BLOB";
													if(isPublicKeyBlob) {
														this.WriteKeyStorageCode(9);
													} else {
														bool isSshPublicKeyBlob = value.ToUpper() == "SSHPUBLIC_KEY_BLOB";
														if(isSshPublicKeyBlob) {
															this.WriteKeyStorageCode(10);
														} else {
															bool isP7bFile = value.ToUpper() == "P7BFILE";
															if(isP7bFile) {
																this.WriteKeyStorageCode(11);
															} else {
																bool isP7bBlob = value.ToUpper() == "P7BBLOB";
																if(isP7bBlob) {
																	this.WriteKeyStorageCode(12);
																} else {
																	bool isSshPublicKeyFile = value.ToUpper() == "SSHPUBLIC_KEY_FILE";
																	if(isSshPublicKeyFile) {
																		this.WriteKeyStorageCode(13);
																	} else {
																		bool isPpkFile = value.ToUpper() == "PPKFILE";
																		if(isPpkFile) {
																			this.WriteKeyStorageCode(14);
																		} else {
																			bool isPpkBlob = value.ToUpper() == "PPKBLOB";
																			if(isPpkBlob) {
																				this.WriteKeyStorageCode(15);
																			} else {
																				bool isXmlFile = value.ToUpper() == "XMLFILE";
																				if(isXmlFile) {
																					this.WriteKeyStorageCode(16);
																				} else {
																					bool isXmlBlob = value.ToUpper() == "XMLBLOB";
																					if(isXmlBlob) {
																						this.WriteKeyStorageCode(17);
																					} else {
																						bool isJwkFile = value.ToUpper() == "JWKFILE";
																						if(isJwkFile) {
																							this.WriteKeyStorageCode(18);
																						} else {
																							bool isJwkBlob = value.ToUpper() == "JWKBLOB";
																							if(isJwkBlob) {
																								this.WriteKeyStorageCode(19);
																							} else {
																								bool isSecurityKey = value.ToUpper() == "SECURITY_KEY";
																								if(isSecurityKey) {
																									this.WriteKeyStorageCode(20);
																								} else {
																									bool isBcfksFile = value.ToUpper() == "BCFKSFILE";
																									if(isBcfksFile) {
																										this.WriteKeyStorageCode(21);
																									} else {
																										bool isBcfksBlob = value.ToUpper() == "BCFKSBLOB";
																										if(isBcfksBlob) {
																											this.WriteKeyStorageCode(22);
																										} else {
																											bool isPkcs11 = value.ToUpper() == "PKCS11";
																											if(isPkcs11) {
																												this.WriteKeyStorageCode(23);
																											} else {
																												bool isAuto = value.ToUpper() == "AUTO";
																												if(isAuto) {
																													// AUTO maps to 99, the same code the reader's case
																													// 99 turns back into AUTO.
																													this.WriteKeyStorageCode(99);
																												} else {
																													// Reached only after all 25 comparisons fail; the
																													// original, not the upper-cased, value appears in
																													// the message.
																													throw new EdiException("The Enum string value '" + value + "' is invalid.");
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
								}
							}
						}
					}
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through dWh, while WriteKeyRole writes through U.
		/// </summary>
		public virtual string ReadKeyRole() {
			string result = jwt.GetSigningKey().dWh();
			return result;
		}

		public virtual void WriteKeyRole(string value) {
			try {
				jwt.GetSigningKey().U(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Like the other plain readers, this has no matching writer and no exception wrapping.
		/// </summary>
		public virtual string ReadKeyOwner() {
			string result = jwt.GetSigningKey().dda();
			return result;
		}

		public virtual string ReadKeyGroup() {
			string result = jwt.GetSigningKey().dWo();
			return result;
		}

		public virtual string ReadKeyScope() {
			string result = jwt.GetSigningKey().dWp();
			return result;
		}

		public virtual string ReadKeyProfile() {
			string result = jwt.GetSigningKey().dWv();
			return result;
		}

		public virtual string ReadKeyNotes() {
			string result = jwt.GetSigningKey().dWz();
			return result;
		}

		/// <summary>
		/// Writes through b; the reader uses dWz.
		/// </summary>
		public virtual void WriteKeyNotes(string value) {
			try {
				jwt.GetSigningKey().b(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the integer from dim as is; individual bits are not interpreted here.
		/// </summary>
		public virtual int ReadKeyFlags() {
			int result = jwt.GetSigningKey().dim();
			return result;
		}

		/// <summary>
		/// The integer goes to nV unchanged; no mask is applied here.
		/// </summary>
		public virtual void WriteKeyFlags(int value) {
			try {
				jwt.GetSigningKey().nV(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns did as given; no writer for this field exists in this class.
		/// </summary>
		public virtual string ReadKeySerial() {
			string result = jwt.GetSigningKey().did();
			return result;
		}

		/// <summary>
		/// Despite its name, this returns the audience claim through GetAudience, and
		/// WriteSessionTag writes through AddAudience.
		/// </summary>
		public virtual string ReadSessionTag() {
			string result = jwt.GetAudience();
			return result;
		}

		/// <summary>
		/// The value is handed to AddAudience; whether that adds or replaces is decided by the
		/// authenticator.
		/// </summary>
		public virtual void WriteSessionTag(string value) {
			try {
				jwt.AddAudience(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// This pair reaches the expiration claim, through GetExpiration and AddExpiration.
		/// </summary>
		public virtual string ReadSessionId() {
			string result = jwt.GetExpiration();
			return result;
		}

		public virtual void WriteSessionId(string value) {
			try {
				jwt.AddExpiration(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// This pair reaches the issued-at claim, through GetIssuedAt and AddIssuedAt.
		/// </summary>
		public virtual string ReadSessionKey() {
			string result = jwt.GetIssuedAt();
			return result;
		}

		public virtual void WriteSessionKey(string value) {
			try {
				jwt.AddIssuedAt(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// This pair reaches the issuer claim, through GetIssuer and AddIssuer.
		/// </summary>
		public virtual string ReadSessionSecret() {
			string result = jwt.GetIssuer();
			return result;
		}

		public virtual void WriteSessionSecret(string value) {
			try {
				jwt.AddIssuer(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// This pair reaches the JWT id claim, through GetJwtId and AddJwtId.
		/// </summary>
		public virtual string ReadSessionNonce() {
			string result = jwt.GetJwtId();
			return result;
		}

		public virtual void WriteSessionNonce(string value) {
			try {
				jwt.AddJwtId(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// This pair reaches the not-before claim, through GetNotBefore and AddNotBefore.
		/// </summary>
		public virtual string ReadSessionLabel() {
			string result = jwt.GetNotBefore();
			return result;
		}

		public virtual void WriteSessionLabel(string value) {
			try {
				jwt.AddNotBefore(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// index selects an element of GetClaimList, cast to JwtClaim; with no try block, an
		/// out-of-range index raises whatever the list throws, and a non-JwtClaim element raises
		/// InvalidCastException.
		/// </summary>
		public virtual int ReadEntryNumber(int index) {
			int num = ((JwtClaim)jwt.GetClaimList()[index]).GetValueType();
			return num;
		}

		/// <summary>
		/// Only EdiException is wrapped, so a bad index or a failed cast reaches the caller
		/// unchanged, not as ClientException.
		/// </summary>
		public virtual void WriteEntryNumber(int index, int value) {
			try {
				((JwtClaim)jwt.GetClaimList()[index]).SetValueType(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the claim's name; the claim's value is what ReadEntryLabel returns.
		/// </summary>
		public virtual string ReadEntryText(int index) {
			string text = ((JwtClaim)jwt.GetClaimList()[index]).GetName();
			return text;
		}

		/// <summary>
		/// Renames the claim in place through SetName; the list's order and length are unchanged.
		/// </summary>
		public virtual void WriteEntryText(int index, string value) {
			try {
				((JwtClaim)jwt.GetClaimList()[index]).SetName(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the claim's value, the counterpart of ReadEntryText's name.
		/// </summary>
		public virtual string ReadEntryLabel(int index) {
			string text = ((JwtClaim)jwt.GetClaimList()[index]).GetValue();
			return text;
		}

		/// <summary>
		/// Sets the value of the claim at index; as with the other Entry writers, index errors are
		/// not wrapped.
		/// </summary>
		public virtual void WriteEntryLabel(int index, string value) {
			try {
				((JwtClaim)jwt.GetClaimList()[index]).SetValue(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// This pair reaches the subject claim, through GetSubject and AddSubject.
		/// </summary>
		public virtual string ReadSessionHandle() {
			string result = jwt.GetSubject();
			return result;
		}

		public virtual void WriteSessionHandle(string value) {
			try {
				jwt.AddSubject(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads GetJwsOption, the same member the constructor seeded with 0 through SetJwsOption.
		/// </summary>
		public virtual int ReadJweAlgorithmCode() {
			int result = jwt.GetJwsOption();
			return result;
		}

		/// <summary>
		/// Six names for codes 0 to 5 with no gap, for example 3 gives A128GCM; 6 or any other code
		/// throws EdiException, wrapped as ClientException.
		/// </summary>
		public virtual string ReadJweAlgorithm() {
			int code;
			string str;

			try {
				code = this.ReadJweAlgorithmCode();
				switch(code) {
				case 0:
					str = "A128CBC_HS256";
					break;
				case 1:
					str = "A192CBC_HS384";
					break;
				case 2:
					str = "A256CBC_HS512";
					break;
				case 3:
					str = "A128GCM";
					break;
				case 4:
					str = "A192GCM";
					break;
				case 5:
					str = "A256GCM";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
			return str;
		}

		/// <summary>
		/// The code goes to SetJwsOption unchecked, so values outside 0 to 5 are accepted here even
		/// though the name reader rejects them.
		/// </summary>
		public virtual void WriteJweAlgorithmCode(int value) {
			try {
				jwt.SetJwsOption(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Null is rejected, case is folded with ToUpper and the names are tried in code order:
		/// a256gcm gives 5, an unknown name throws.
		/// </summary>
		public virtual void WriteJweAlgorithm(string value) {
			try {
				bool hasValue = !(value == null);
				if(!hasValue) {
					throw new EdiException("The Enum string value can't be null.");
				}
				bool isA128CbcHs256 = value.ToUpper() == "A128CBC_HS256";
				if(isA128CbcHs256) {
					this.WriteJweAlgorithmCode(0);
				} else {
					bool isA192CbcHs384 = value.ToUpper() == "A192CBC_HS384";
					if(isA192CbcHs384) {
						this.WriteJweAlgorithmCode(1);
					} else {
						bool isA256CbcHs512 = value.ToUpper() == "A256CBC_HS512";
						if(isA256CbcHs512) {
							this.WriteJweAlgorithmCode(2);
						} else {
							bool isA128Gcm = value.ToUpper() == "A128GCM";
							if(isA128Gcm) {
								this.WriteJweAlgorithmCode(3);
							} else {
								bool isA192Gcm = value.ToUpper() == "A192GCM";
								if(isA192Gcm) {
									this.WriteJweAlgorithmCode(4);
								} else {
									bool isA256Gcm = value.ToUpper() == "A256GCM";
									if(isA256Gcm) {
										this.WriteJweAlgorithmCode(5);
									} else {
										throw new EdiException("The Enum string value '" + value + "' is invalid.");
									}
								}
							}
						}
					}
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the encoded token held by the authenticator, which the constructor seeded
		/// through SetEncodedJwt.
		/// </summary>
		public virtual string ReadSessionCipher() {
			string result = jwt.GetEncodedJwt();
			return result;
		}

		/// <summary>
		/// Replaces the encoded token through SetEncodedJwt, so later actions on the authenticator
		/// see this value.
		/// </summary>
		public virtual void WriteSessionCipher(string value) {
			try {
				jwt.SetEncodedJwt(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Raw code from GetJwsFlag behind ReadKeyAlgorithm.
		/// </summary>
		public virtual int ReadKeyAlgorithmCode() {
			int result = jwt.GetJwsFlag();
			return result;
		}

		/// <summary>
		/// Seventeen names for codes 0 to 16 with no gap, for example 6 gives DIR and 14 gives
		/// PBES2_HS256_A128KW; any other code throws EdiException, wrapped as ClientException.
		/// </summary>
		public virtual string ReadKeyAlgorithm() {
			int code;
			string str;

			try {
				code = this.ReadKeyAlgorithmCode();
				switch(code) {
				case 0:
					str = "RSA1_5";
					break;
				case 1:
					str = "RSA_OAEP";
					break;
				case 2:
					str = "RSA_OAEP_256";
					break;
				case 3:
					str = "A128KW";
					break;
				case 4:
					str = "A192KW";
					break;
				case 5:
					str = "A256KW";
					break;
				case 6:
					str = "DIR";
					break;
				case 7:
					str = "ECDH_ES";
					break;
				case 8:
					str = "ECDH_ES_A128KW";
					break;
				case 9:
					str = "ECDH_ES_A192KW";
					break;
				case 10:
					str = "ECDH_ES_A256KW";
					break;
				case 11:
					str = "A128GCMKW";
					break;
				case 12:
					str = "A192GCMKW";
					break;
				case 13:
					str = "A256GCMKW";
					break;
				case 14:
					str = "PBES2_HS256_A128KW";
					break;
				case 15:
					str = "PBES2_HS384_A192KW";
					break;
				case 16:
					str = "PBES2_HS512_A256KW";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
			return str;
		}

		/// <summary>
		/// The code goes to SetJwsFlag unchecked, so values outside 0 to 16 are accepted here.
		/// </summary>
		public virtual void WriteKeyAlgorithmCode(int value) {
			try {
				jwt.SetJwsFlag(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same scheme as the other name setters: null rejected, ToUpper for case folding, first
		/// match wins, for example ecdh_es_a128kw gives 8.
		/// </summary>
		public virtual void WriteKeyAlgorithm(string value) {
			try {
				bool hasValue = !(value == null);
				if(!hasValue) {
					throw new EdiException("The Enum string value can't be null.");
				}
				bool isRsa15 = value.ToUpper() == "RSA1_5";
				if(isRsa15) {
					this.WriteKeyAlgorithmCode(0);
				} else {
					bool isRsaOaep = value.ToUpper() == "RSA_OAEP";
					if(isRsaOaep) {
						this.WriteKeyAlgorithmCode(1);
					} else {
						bool isRsaOaep256 = value.ToUpper() == "RSA_OAEP_256";
						if(isRsaOaep256) {
							this.WriteKeyAlgorithmCode(2);
						} else {
							bool isA128Kw = value.ToUpper() == "A128KW";
							if(isA128Kw) {
								this.WriteKeyAlgorithmCode(3);
							} else {
								bool isA192Kw = value.ToUpper() == "A192KW";
								if(isA192Kw) {
									this.WriteKeyAlgorithmCode(4);
								} else {
									bool isA256Kw = value.ToUpper() == "A256KW";
									if(isA256Kw) {
										this.WriteKeyAlgorithmCode(5);
									} else {
										bool isDir = value.ToUpper() == "DIR";
										if(isDir) {
											this.WriteKeyAlgorithmCode(6);
										} else {
											bool isEcdhEs = value.ToUpper() == "ECDH_ES";
											if(isEcdhEs) {
												this.WriteKeyAlgorithmCode(7);
											} else {
												bool isEcdhEsA128Kw = value.ToUpper() == "ECDH_ES_A128KW";
												if(isEcdhEsA128Kw) {
													this.WriteKeyAlgorithmCode(8);
												} else {
													bool isEcdhEsA192Kw = value.ToUpper() == "ECDH_ES_A192KW";
													if(isEcdhEsA192Kw) {
														this.WriteKeyAlgorithmCode(9);
													} else {
														bool isEcdhEsA256Kw = value.ToUpper() == "ECDH_ES_A256KW";
														if(isEcdhEsA256Kw) {
															this.WriteKeyAlgorithmCode(10);
														} else {
															bool isA128GcmKw = value.ToUpper() == "A128GCMKW";
															if(isA128GcmKw) {
																this.WriteKeyAlgorithmCode(11);
															} else {
																bool isA192GcmKw = value.ToUpper() == "A192GCMKW";
																if(isA192GcmKw) {
																	this.WriteKeyAlgorithmCode(12);
																} else {
																	bool isA256GcmKw = value.ToUpper() == "A256GCMKW";
																	if(isA256GcmKw) {
																		this.WriteKeyAlgorithmCode(13);
																	} else {
																		bool isPbes2Hs256A128Kw = value.ToUpper() == "PBES2_HS256_A128KW";
																		if(isPbes2Hs256A128Kw) {
																			this.WriteKeyAlgorithmCode(14);
																		} else {
																			bool isPbes2Hs384A192Kw = value.ToUpper() == "PBES2_HS384_A192KW";
																			if(isPbes2Hs384A192Kw) {
																				this.WriteKeyAlgorithmCode(15);
																			} else {
																				bool isPbes2Hs512A256Kw = value.ToUpper() == "PBES2_HS512_A256KW";
																				if(isPbes2Hs512A256Kw) {
																					this.WriteKeyAlgorithmCode(16);
																				} else {
																					// Reached only after all 17 comparisons fail.
																					throw new EdiException("The Enum string value '" + value + "' is invalid.");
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
										}
									}
								}
							}
						}
					}
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Slot methods index GetClaimEntries, a different getter from the Entry methods, and cast
		/// each element to ClaimEntry; this reader has no try block, so a bad index or cast is not
		/// wrapped.
		/// </summary>
		public virtual int ReadSlotNumber(int index) {
			int num = ((ClaimEntry)jwt.GetClaimEntries()[index]).b();
			return num;
		}

		/// <summary>
		/// Passes value to the element's V member; only EdiException is wrapped.
		/// </summary>
		public virtual void WriteSlotNumber(int index, int value) {
			try {
				((ClaimEntry)jwt.GetClaimEntries()[index]).V(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the element's n member at index; an out-of-range index raises whatever the list
		/// throws.
		/// </summary>
		public virtual string ReadSlotText(int index) {
			string text = ((ClaimEntry)jwt.GetClaimEntries()[index]).n();
			return text;
		}

		/// <summary>
		/// Passes value to the element's j member; index and cast errors reach the caller
		/// unchanged.
		/// </summary>
		public virtual void WriteSlotText(int index, string value) {
			try {
				((ClaimEntry)jwt.GetClaimEntries()[index]).j(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the element's c member at index with no wrapping.
		/// </summary>
		public virtual string ReadSlotLabel(int index) {
			string text = ((ClaimEntry)jwt.GetClaimEntries()[index]).c();
			return text;
		}

		/// <summary>
		/// Passes value to the element's e member; only EdiException becomes ClientException.
		/// </summary>
		public virtual void WriteSlotLabel(int index, string value) {
			try {
				((ClaimEntry)jwt.GetClaimEntries()[index]).e(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns GetKeyBytes as given; no copy is made here.
		/// </summary>
		public virtual byte[] ReadSessionBytes() {
			byte[] result = jwt.GetKeyBytes();
			return result;
		}

		/// <summary>
		/// Unlike the key-material writers, value is handed over without cloning, so this method
		/// does not isolate the caller's array.
		/// </summary>
		public virtual void WriteSessionBytes(byte[] value) {
			try {
				jwt.SetKeyBytes(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The slice is cut by ByteConverter.BQ before SetKeyBytes receives it; no bounds check is
		/// done here.
		/// </summary>
		public virtual void WriteSessionSegment(byte[] buffer, int offset, int length) {
			try {
				jwt.SetKeyBytes(ByteConverter.BQ(buffer, offset, length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The conversion takes jwt.ov() as its second argument, read at the time of the call, so
		/// its result depends on the authenticator's state then.
		/// </summary>
		public virtual void WriteSessionEncoded(string value) {
			try {
				jwt.SetKeyBytes(TextCodec2.V(value, jwt.ov()));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// ReadSessionName reads GetPayload, while WriteSessionName writes through SetSecretKey, so
		/// the pair reaches two different authenticator members.
		/// </summary>
		public virtual string ReadSessionName() {
			string result = jwt.GetPayload();
			return result;
		}

		/// <summary>
		/// Writes the secret key through SetSecretKey, which the constructor seeded at startup.
		/// </summary>
		public virtual void WriteSessionName(string value) {
			try {
				jwt.SetSecretKey(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// This pair reaches the key id, through GetKeyId and SetKeyId.
		/// </summary>
		public virtual string ReadSessionPath() {
			string result = jwt.GetKeyId();
			return result;
		}

		public virtual void WriteSessionPath(string value) {
			try {
				jwt.SetKeyId(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The Secondary methods mirror the signing-key group exactly, but go through
		/// SetVerificationKey and GetVerificationKey.
		/// </summary>
		public virtual void ImportSecondaryRecord() {
			try {
				jwt.SetVerificationKey(new KeyMaterial());
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportSecondaryRecord(string source) {
			try {
				jwt.SetVerificationKey(new KeyMaterial(source));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// A non-null array is cloned before KeyMaterial receives it; null passes through.
		/// </summary>
		public virtual void ImportSecondaryRecord(byte[] source) {
			try {
				jwt.SetVerificationKey(new KeyMaterial((source != null ? (byte[])source.Clone() : (byte[])null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportSecondaryRecord(int storeType, string store, string password, string subject) {
			try {
				jwt.SetVerificationKey(new KeyMaterial(storeType, store, password, subject));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportSecondaryRecord(int storeType, string store, string password, string subject, string extra) {
			try {
				jwt.SetVerificationKey(new KeyMaterial(storeType, store, password, subject, extra));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportSecondaryRecord(int storeType, string store, string password, byte[] subject) {
			try {
				jwt.SetVerificationKey(new KeyMaterial(storeType, store, password, (subject != null ? (byte[])subject.Clone() : (byte[])null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportSecondaryRecord(int storeType, byte[] store, string password, string subject) {
			try {
				jwt.SetVerificationKey(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : (byte[])null), password, subject));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportSecondaryRecord(int storeType, byte[] store, string password, string subject, string extra) {
			try {
				jwt.SetVerificationKey(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : (byte[])null), password, subject, extra));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both arrays are cloned independently before the verification key is built.
		/// </summary>
		public virtual void ImportSecondaryRecord(int storeType, byte[] store, string password, byte[] subject) {
			try {
				jwt.SetVerificationKey(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : (byte[])null), password, (subject != null ? (byte[])subject.Clone() : (byte[])null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Check this before the verification-key accessors, which dereference GetVerificationKey()
		/// without a null test.
		/// </summary>
		public virtual bool IsSecondaryKeyAbsent() {
			try {
				return jwt.GetVerificationKey() == null;
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// No try block, so an EdiException from the verification key reaches the caller unwrapped,
		/// as with every plain Secondary reader.
		/// </summary>
		public virtual string ReadSecondaryKeyName() {
			string result = jwt.GetVerificationKey().dWW();
			return result;
		}

		public virtual byte[] ReadSecondaryKeyBytes() {
			byte[] result = jwt.GetVerificationKey().ddu();
			return result;
		}

		/// <summary>
		/// value is cloned before K receives it; null is passed on as null.
		/// </summary>
		public virtual void WriteSecondaryKeyBytes(byte[] value) {
			try {
				jwt.GetVerificationKey().K((value != null ? (byte[])value.Clone() : (byte[])null));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// ByteConverter.BQ cuts the slice; offset and length are not checked here.
		/// </summary>
		public virtual void WriteSecondaryKeySegment(byte[] buffer, int offset, int length) {
			try {
				jwt.GetVerificationKey().K(ByteConverter.BQ(buffer, offset, length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void WriteSecondaryKeyText(string value) {
			try {
				jwt.GetVerificationKey().K(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadSecondaryKeyPassword() {
			string result = jwt.GetVerificationKey().dWi();
			return result;
		}

		public virtual string ReadSecondaryKeyAlias() {
			string result = jwt.GetVerificationKey().dWm();
			return result;
		}

		public virtual void WriteSecondaryKeyPassword(string value) {
			try {
				jwt.GetVerificationKey().y(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadSecondaryKeyUsage() {
			string result = jwt.GetVerificationKey().dih();
			return result;
		}

		public virtual string ReadSecondaryKeyIssuer() {
			string result = jwt.GetVerificationKey().dik();
			return result;
		}

		public virtual string ReadSecondaryKeySubject() {
			string result = jwt.GetVerificationKey().diR();
			return result;
		}

		public virtual string ReadSecondaryKeyFormat() {
			string result = jwt.GetVerificationKey().dWR();
			return result;
		}

		public virtual string ReadSecondaryKeyLabel() {
			string result = jwt.GetVerificationKey().dWB();
			return result;
		}

		/// <summary>
		/// Throws NullReferenceException rather than returning false when no verification key is
		/// present.
		/// </summary>
		public virtual bool IsSecondaryKeyExportable() {
			bool result = jwt.GetVerificationKey().dWS();
			return result;
		}

		public virtual string ReadSecondaryKeyComment() {
			string result = jwt.GetVerificationKey().dWl();
			return result;
		}

		public virtual string ReadSecondaryKeyCreator() {
			string result = jwt.GetVerificationKey().dWN();
			return result;
		}

		public virtual string ReadSecondaryKeyCurve() {
			string result = jwt.GetVerificationKey().dWx();
			return result;
		}

		public virtual void WriteSecondaryKeyCurve(string value) {
			try {
				jwt.GetVerificationKey().j(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int ReadSecondaryKeyLength() {
			int result = jwt.GetVerificationKey().dWY();
			return result;
		}

		public virtual string ReadSecondaryKeyCategory() {
			string result = jwt.GetVerificationKey().dWa();
			return result;
		}

		public virtual string ReadSecondaryKeyFingerprint() {
			string result = jwt.GetVerificationKey().dWF();
			return result;
		}

		public virtual byte[] ReadSecondaryKeyPublicBytes() {
			byte[] result = jwt.GetVerificationKey().ddS();
			return result;
		}

		/// <summary>
		/// Clones value before H receives it, matching the signing-key writer.
		/// </summary>
		public virtual void WriteSecondaryKeyPublicBytes(byte[] value) {
			try {
				jwt.GetVerificationKey().H((value != null ? (byte[])value.Clone() : (byte[])null));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void WriteSecondaryKeyPublicSegment(byte[] buffer, int offset, int length) {
			try {
				jwt.GetVerificationKey().H(ByteConverter.BQ(buffer, offset, length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void WriteSecondaryKeyPublicText(string value) {
			try {
				jwt.GetVerificationKey().H(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadSecondaryKeyEncoding() {
			string result = jwt.GetVerificationKey().ddB();
			return result;
		}

		public virtual void WriteSecondaryKeyEncoding(string value) {
			try {
				jwt.GetVerificationKey().X(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Raw storage code of the verification key, returned even when no name exists for it.
		/// </summary>
		public virtual int ReadSecondaryKeyStorageCode() {
			int result = jwt.GetVerificationKey().ddN();
			return result;
		}

		/// <summary>
		/// Same 25-entry table as ReadKeyStorageName, applied to the verification key's code: 0 to
		/// 23 plus 99 for AUTO, anything else wrapped as ClientException.
		/// </summary>
		public virtual string ReadSecondaryKeyStorageName() {
			int code;
			string str;

			try {
				code = this.ReadSecondaryKeyStorageCode();
				switch(code) {
				case 0:
					str = "USER";
					break;
				case 1:
					str = "MACHINE";
					break;
				case 2:
					str = "PFXFILE";
					break;
				case 3:
					str = "PFXBLOB";
					break;
				case 4:
					str = "JKSFILE";
					break;
				case 5:
					str = "JKSBLOB";
					break;
				case 6:
					str = "PEMKEY_FILE";
					break;
				case 7:
					str = "PEMKEY_BLOB";
					break;
				case 8:
					str = "PUBLIC_KEY_FILE";
					break;
				case 9:
					str = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					str = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					str = "P7BFILE";
					break;
				case 12:
					str = "P7BBLOB";
					break;
				case 13:
					str = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					str = "PPKFILE";
					break;
				case 15:
					str = "PPKBLOB";
					break;
				case 16:
					str = "XMLFILE";
					break;
				case 17:
					str = "XMLBLOB";
					break;
				case 18:
					str = "JWKFILE";
					break;
				case 19:
					str = "JWKBLOB";
					break;
				case 20:
					str = "SECURITY_KEY";
					break;
				case 21:
					str = "BCFKSFILE";
					break;
				case 22:
					str = "BCFKSBLOB";
					break;
				case 23:
					str = "PKCS11";
					break;
				case 99:
					str = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
			return str;
		}

		/// <summary>
		/// The code is passed to n unchecked, so it may be one the name reader rejects.
		/// </summary>
		public virtual void WriteSecondaryKeyStorageCode(int value) {
			try {
				jwt.GetVerificationKey().n(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same scheme as WriteKeyStorageName but aimed at the verification key: for example
		/// Jwkfile upper-cases to JWKFILE and writes 18.
		/// </summary>
		public virtual void WriteSecondaryKeyStorageName(string value) {
			try {
				bool hasValue = !(value == null);
				if(!hasValue) {
					throw new EdiException("The Enum string value can't be null.");
				}
				bool isUser = value.ToUpper() == "USER";
				if(isUser) {
					this.WriteSecondaryKeyStorageCode(0);
				} else {
					bool isMachine = value.ToUpper() == "MACHINE";
					if(isMachine) {
						this.WriteSecondaryKeyStorageCode(1);
					} else {
						bool isPfxFile = value.ToUpper() == "PFXFILE";
						if(isPfxFile) {
							this.WriteSecondaryKeyStorageCode(2);
						} else {
							bool isPfxBlob = value.ToUpper() == "PFXBLOB";
							if(isPfxBlob) {
								this.WriteSecondaryKeyStorageCode(3);
							} else {
								bool isJksFile = value.ToUpper() == "JKSFILE";
								if(isJksFile) {
									this.WriteSecondaryKeyStorageCode(4);
								} else {
									bool isJksBlob = value.ToUpper() == "JKSBLOB";
									if(isJksBlob) {
										this.WriteSecondaryKeyStorageCode(5);
									} else {
										bool isPemKeyFile = value.ToUpper() == "PEMKEY_FILE";
										if(isPemKeyFile) {
											this.WriteSecondaryKeyStorageCode(6);
										} else {
											bool isPemKeyBlob = value.ToUpper() == "PEMKEY_BLOB";
											if(isPemKeyBlob) {
												this.WriteSecondaryKeyStorageCode(7);
											} else {
												bool isPublicKeyFile = value.ToUpper() == "PUBLIC_KEY_FILE";
												if(isPublicKeyFile) {
													this.WriteSecondaryKeyStorageCode(8);
												} else {
													bool isPublicKeyBlob = value.ToUpper() == "PUBLIC_KEY_BLOB";
													if(isPublicKeyBlob) {
														this.WriteSecondaryKeyStorageCode(9);
													} else {
														bool isSshPublicKeyBlob = value.ToUpper() == "SSHPUBLIC_KEY_BLOB";
														if(isSshPublicKeyBlob) {
															this.WriteSecondaryKeyStorageCode(10);
														} else {
															bool isP7bFile = value.ToUpper() == "P7BFILE";
															if(isP7bFile) {
																this.WriteSecondaryKeyStorageCode(11);
															} else {
																bool isP7bBlob = value.ToUpper() == "P7BBLOB";
																if(isP7bBlob) {
																	this.WriteSecondaryKeyStorageCode(12);
																} else {
																	bool isSshPublicKeyFile = value.ToUpper() == "SSHPUBLIC_KEY_FILE";
																	if(isSshPublicKeyFile) {
																		this.WriteSecondaryKeyStorageCode(13);
																	} else {
																		bool isPpkFile = value.ToUpper() == "PPKFILE";
																		if(isPpkFile) {
																			this.WriteSecondaryKeyStorageCode(14);
																		} else {
																			bool isPpkBlob = value.ToUpper() == "PPKBLOB";
																			if(isPpkBlob) {
																				this.WriteSecondaryKeyStorageCode(15);
																			} else {
																				bool isXmlFile = value.ToUpper() == "XMLFILE";
																				if(isXmlFile) {
																					this.WriteSecondaryKeyStorageCode(16);
																				} else {
																					bool isXmlBlob = value.ToUpper() == "XMLBLOB";
																					if(isXmlBlob) {
																						this.WriteSecondaryKeyStorageCode(17);
																					} else {
																						bool isJwkFile = value.ToUpper() == "JWKFILE";
																						if(isJwkFile) {
																							this.WriteSecondaryKeyStorageCode(18);
																						} else {
																							bool isJwkBlob = value.ToUpper() == "JWKBLOB";
																							if(isJwkBlob) {
																								this.WriteSecondaryKeyStorageCode(19);
																							} else {
																								bool isSecurityKey = value.ToUpper() == "SECURITY_KEY";
																								if(isSecurityKey) {
																									this.WriteSecondaryKeyStorageCode(20);
																								} else {
																									bool isBcfksFile = value.ToUpper() == "BCFKSFILE";
																									if(isBcfksFile) {
																										this.WriteSecondaryKeyStorageCode(21);
																									} else {
																										bool isBcfksBlob = value.ToUpper() == "BCFKSBLOB";
																										if(isBcfksBlob) {
																											this.WriteSecondaryKeyStorageCode(22);
																										} else {
																											bool isPkcs11 = value.ToUpper() == "PKCS11";
																											if(isPkcs11) {
																												this.WriteSecondaryKeyStorageCode(23);
																											} else {
																												bool isAuto = value.ToUpper() == "AUTO";
																												if(isAuto) {
																													// AUTO writes 99, the value the reader turns back
																													// into AUTO.
																													this.WriteSecondaryKeyStorageCode(99);
																												} else {
																													throw new EdiException("The Enum string value '" + value + "' is invalid.");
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
								}
							}
						}
					}
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadSecondaryKeyRole() {
			string result = jwt.GetVerificationKey().dWh();
			return result;
		}

		/// <summary>
		/// Writes through U on the verification key.
		/// </summary>
		public virtual void WriteSecondaryKeyRole(string value) {
			try {
				jwt.GetVerificationKey().U(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadSecondaryKeyOwner() {
			string result = jwt.GetVerificationKey().dda();
			return result;
		}

		public virtual string ReadSecondaryKeyGroup() {
			string result = jwt.GetVerificationKey().dWo();
			return result;
		}

		public virtual string ReadSecondaryKeyScope() {
			string result = jwt.GetVerificationKey().dWp();
			return result;
		}

		public virtual string ReadSecondaryKeyProfile() {
			string result = jwt.GetVerificationKey().dWv();
			return result;
		}

		public virtual string ReadSecondaryKeyNotes() {
			string result = jwt.GetVerificationKey().dWz();
			return result;
		}

		public virtual void WriteSecondaryKeyNotes(string value) {
			try {
				jwt.GetVerificationKey().b(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int ReadSecondaryKeyFlags() {
			int result = jwt.GetVerificationKey().dim();
			return result;
		}

		/// <summary>
		/// The integer goes to nV unchanged; no mask is applied.
		/// </summary>
		public virtual void WriteSecondaryKeyFlags(int value) {
			try {
				jwt.GetVerificationKey().nV(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadSecondaryKeySerial() {
			string result = jwt.GetVerificationKey().did();
			return result;
		}

		/// <summary>
		/// The Tertiary methods mirror the signing-key group but go through SetEncryptionKey and
		/// GetEncryptionKey.
		/// </summary>
		public virtual void ImportTertiaryRecord() {
			try {
				jwt.SetEncryptionKey(new KeyMaterial());
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportTertiaryRecord(string source) {
			try {
				jwt.SetEncryptionKey(new KeyMaterial(source));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// A non-null array is cloned before KeyMaterial receives it; null passes through.
		/// </summary>
		public virtual void ImportTertiaryRecord(byte[] source) {
			try {
				jwt.SetEncryptionKey(new KeyMaterial((source != null ? (byte[])source.Clone() : (byte[])null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportTertiaryRecord(int storeType, string store, string password, string subject) {
			try {
				jwt.SetEncryptionKey(new KeyMaterial(storeType, store, password, subject));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportTertiaryRecord(int storeType, string store, string password, string subject, string extra) {
			try {
				jwt.SetEncryptionKey(new KeyMaterial(storeType, store, password, subject, extra));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportTertiaryRecord(int storeType, string store, string password, byte[] subject) {
			try {
				jwt.SetEncryptionKey(new KeyMaterial(storeType, store, password, (subject != null ? (byte[])subject.Clone() : (byte[])null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportTertiaryRecord(int storeType, byte[] store, string password, string subject) {
			try {
				jwt.SetEncryptionKey(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : (byte[])null), password, subject));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ImportTertiaryRecord(int storeType, byte[] store, string password, string subject, string extra) {
			try {
				jwt.SetEncryptionKey(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : (byte[])null), password, subject, extra));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both arrays are cloned independently before the encryption key is built.
		/// </summary>
		public virtual void ImportTertiaryRecord(int storeType, byte[] store, string password, byte[] subject) {
			try {
				jwt.SetEncryptionKey(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : (byte[])null), password, (subject != null ? (byte[])subject.Clone() : (byte[])null)));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Check this before the encryption-key accessors, which dereference GetEncryptionKey()
		/// without a null test.
		/// </summary>
		public virtual bool IsTertiaryKeyAbsent() {
			try {
				return jwt.GetEncryptionKey() == null;
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// No try block, so an EdiException from the encryption key is not wrapped, as with every
		/// plain Tertiary reader.
		/// </summary>
		public virtual string ReadTertiaryKeyName() {
			string result = jwt.GetEncryptionKey().dWW();
			return result;
		}

		public virtual byte[] ReadTertiaryKeyBytes() {
			byte[] result = jwt.GetEncryptionKey().ddu();
			return result;
		}

		/// <summary>
		/// value is cloned before K receives it.
		/// </summary>
		public virtual void WriteTertiaryKeyBytes(byte[] value) {
			try {
				jwt.GetEncryptionKey().K((value != null ? (byte[])value.Clone() : (byte[])null));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// ByteConverter.BQ cuts the slice before K receives it; no bounds check here.
		/// </summary>
		public virtual void WriteTertiaryKeySegment(byte[] buffer, int offset, int length) {
			try {
				jwt.GetEncryptionKey().K(ByteConverter.BQ(buffer, offset, length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void WriteTertiaryKeyText(string value) {
			try {
				jwt.GetEncryptionKey().K(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadTertiaryKeyPassword() {
			string result = jwt.GetEncryptionKey().dWi();
			return result;
		}

		public virtual string ReadTertiaryKeyAlias() {
			string result = jwt.GetEncryptionKey().dWm();
			return result;
		}

		public virtual void WriteTertiaryKeyPassword(string value) {
			try {
				jwt.GetEncryptionKey().y(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadTertiaryKeyUsage() {
			string result = jwt.GetEncryptionKey().dih();
			return result;
		}

		public virtual string ReadTertiaryKeyIssuer() {
			string result = jwt.GetEncryptionKey().dik();
			return result;
		}

		public virtual string ReadTertiaryKeySubject() {
			string result = jwt.GetEncryptionKey().diR();
			return result;
		}

		public virtual string ReadTertiaryKeyFormat() {
			string result = jwt.GetEncryptionKey().dWR();
			return result;
		}

		public virtual string ReadTertiaryKeyLabel() {
			string result = jwt.GetEncryptionKey().dWB();
			return result;
		}

		/// <summary>
		/// Throws NullReferenceException rather than returning false when no encryption key is
		/// present.
		/// </summary>
		public virtual bool IsTertiaryKeyExportable() {
			bool result = jwt.GetEncryptionKey().dWS();
			return result;
		}

		public virtual string ReadTertiaryKeyComment() {
			string result = jwt.GetEncryptionKey().dWl();
			return result;
		}

		public virtual string ReadTertiaryKeyCreator() {
			string result = jwt.GetEncryptionKey().dWN();
			return result;
		}

		public virtual string ReadTertiaryKeyCurve() {
			string result = jwt.GetEncryptionKey().dWx();
			return result;
		}

		public virtual void WriteTertiaryKeyCurve(string value) {
			try {
				jwt.GetEncryptionKey().j(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int ReadTertiaryKeyLength() {
			int result = jwt.GetEncryptionKey().dWY();
			return result;
		}

		public virtual string ReadTertiaryKeyCategory() {
			string result = jwt.GetEncryptionKey().dWa();
			return result;
		}

		public virtual string ReadTertiaryKeyFingerprint() {
			string result = jwt.GetEncryptionKey().dWF();
			return result;
		}

		public virtual byte[] ReadTertiaryKeyPublicBytes() {
			byte[] result = jwt.GetEncryptionKey().ddS();
			return result;
		}

		/// <summary>
		/// Clones value before H receives it.
		/// </summary>
		public virtual void WriteTertiaryKeyPublicBytes(byte[] value) {
			try {
				jwt.GetEncryptionKey().H((value != null ? (byte[])value.Clone() : (byte[])null));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void WriteTertiaryKeyPublicSegment(byte[] buffer, int offset, int length) {
			try {
				jwt.GetEncryptionKey().H(ByteConverter.BQ(buffer, offset, length));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void WriteTertiaryKeyPublicText(string value) {
			try {
				jwt.GetEncryptionKey().H(ByteConverter.sQ(value));
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadTertiaryKeyEncoding() {
			string result = jwt.GetEncryptionKey().ddB();
			return result;
		}

		public virtual void WriteTertiaryKeyEncoding(string value) {
			try {
				jwt.GetEncryptionKey().X(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Raw storage code of the encryption key.
		/// </summary>
		public virtual int ReadTertiaryKeyStorageCode() {
			int result = jwt.GetEncryptionKey().ddN();
			return result;
		}

		/// <summary>
		/// Same 25-entry table as the other storage readers, applied to the encryption key; for
		/// example 11 gives P7BFILE.
		/// </summary>
		public virtual string ReadTertiaryKeyStorageName() {
			int code;
			string str;

			try {
				code = this.ReadTertiaryKeyStorageCode();
				switch(code) {
				case 0:
					str = "USER";
					break;
				case 1:
					str = "MACHINE";
					break;
				case 2:
					str = "PFXFILE";
					break;
				case 3:
					str = "PFXBLOB";
					break;
				case 4:
					str = "JKSFILE";
					break;
				case 5:
					str = "JKSBLOB";
					break;
				case 6:
					str = "PEMKEY_FILE";
					break;
				case 7:
					str = "PEMKEY_BLOB";
					break;
				case 8:
					str = "PUBLIC_KEY_FILE";
					break;
				case 9:
					str = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					str = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					str = "P7BFILE";
					break;
				case 12:
					str = "P7BBLOB";
					break;
				case 13:
					str = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					str = "PPKFILE";
					break;
				case 15:
					str = "PPKBLOB";
					break;
				case 16:
					str = "XMLFILE";
					break;
				case 17:
					str = "XMLBLOB";
					break;
				case 18:
					str = "JWKFILE";
					break;
				case 19:
					str = "JWKBLOB";
					break;
				case 20:
					str = "SECURITY_KEY";
					break;
				case 21:
					str = "BCFKSFILE";
					break;
				case 22:
					str = "BCFKSBLOB";
					break;
				case 23:
					str = "PKCS11";
					break;
				case 99:
					str = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
			return str;
		}

		/// <summary>
		/// The code goes to n unchecked.
		/// </summary>
		public virtual void WriteTertiaryKeyStorageCode(int value) {
			try {
				jwt.GetEncryptionKey().n(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same scheme as the other storage setters, aimed at the encryption key: for example
		/// bcfksfile upper-cases to BCFKSFILE and writes 21.
		/// </summary>
		public virtual void WriteTertiaryKeyStorageName(string value) {
			try {
				bool hasValue = !(value == null);
				if(!hasValue) {
					throw new EdiException("The Enum string value can't be null.");
				}
				bool isUser = value.ToUpper() == "USER";
				if(isUser) {
					this.WriteTertiaryKeyStorageCode(0);
				} else {
					bool isMachine = value.ToUpper() == "MACHINE";
					if(isMachine) {
						this.WriteTertiaryKeyStorageCode(1);
					} else {
						bool isPfxFile = value.ToUpper() == "PFXFILE";
						if(isPfxFile) {
							this.WriteTertiaryKeyStorageCode(2);
						} else {
							bool isPfxBlob = value.ToUpper() == "PFXBLOB";
							if(isPfxBlob) {
								this.WriteTertiaryKeyStorageCode(3);
							} else {
								bool isJksFile = value.ToUpper() == "JKSFILE";
								if(isJksFile) {
									this.WriteTertiaryKeyStorageCode(4);
								} else {
									bool isJksBlob = value.ToUpper() == "JKSBLOB";
									if(isJksBlob) {
										this.WriteTertiaryKeyStorageCode(5);
									} else {
										bool isPemKeyFile = value.ToUpper() == "PEMKEY_FILE";
										if(isPemKeyFile) {
											this.WriteTertiaryKeyStorageCode(6);
										} else {
											bool isPemKeyBlob = value.ToUpper() == "PEMKEY_BLOB";
											if(isPemKeyBlob) {
												this.WriteTertiaryKeyStorageCode(7);
											} else {
												bool isPublicKeyFile = value.ToUpper() == "PUBLIC_KEY_FILE";
												if(isPublicKeyFile) {
													this.WriteTertiaryKeyStorageCode(8);
												} else {
													bool isPublicKeyBlob = value.ToUpper() == "PUBLIC_KEY_BLOB";
													if(isPublicKeyBlob) {
														this.WriteTertiaryKeyStorageCode(9);
													} else {
														bool isSshPublicKeyBlob = value.ToUpper() == "SSHPUBLIC_KEY_BLOB";
														if(isSshPublicKeyBlob) {
															this.WriteTertiaryKeyStorageCode(10);
														} else {
															bool isP7bFile = value.ToUpper() == "P7BFILE";
															if(isP7bFile) {
																this.WriteTertiaryKeyStorageCode(11);
															} else {
																bool isP7bBlob = value.ToUpper() == "P7BBLOB";
																if(isP7bBlob) {
																	this.WriteTertiaryKeyStorageCode(12);
																} else {
																	bool isSshPublicKeyFile = value.ToUpper() == "SSHPUBLIC_KEY_FILE";
																	if(isSshPublicKeyFile) {
																		this.WriteTertiaryKeyStorageCode(13);
																	} else {
																		bool isPpkFile = value.ToUpper() == "PPKFILE";
																		if(isPpkFile) {
																			this.WriteTertiaryKeyStorageCode(14);
																		} else {
																			bool isPpkBlob = value.ToUpper() == "PPKBLOB";
																			if(isPpkBlob) {
																				this.WriteTertiaryKeyStorageCode(15);
																			} else {
																				bool isXmlFile = value.ToUpper() == "XMLFILE";
																				if(isXmlFile) {
																					this.WriteTertiaryKeyStorageCode(16);
																				} else {
																					bool isXmlBlob = value.ToUpper() == "XMLBLOB";
																					if(isXmlBlob) {
																						this.WriteTertiaryKeyStorageCode(17);
																					} else {
																						bool isJwkFile = value.ToUpper() == "JWKFILE";
																						if(isJwkFile) {
																							this.WriteTertiaryKeyStorageCode(18);
																						} else {
																							bool isJwkBlob = value.ToUpper() == "JWKBLOB";
																							if(isJwkBlob) {
																								this.WriteTertiaryKeyStorageCode(19);
																							} else {
																								bool isSecurityKey = value.ToUpper() == "SECURITY_KEY";
																								if(isSecurityKey) {
																									this.WriteTertiaryKeyStorageCode(20);
																								} else {
																									bool isBcfksFile = value.ToUpper() == "BCFKSFILE";
																									if(isBcfksFile) {
																										this.WriteTertiaryKeyStorageCode(21);
																									} else {
																										bool isBcfksBlob = value.ToUpper() == "BCFKSBLOB";
																										if(isBcfksBlob) {
																											this.WriteTertiaryKeyStorageCode(22);
																										} else {
																											bool isPkcs11 = value.ToUpper() == "PKCS11";
																											if(isPkcs11) {
																												this.WriteTertiaryKeyStorageCode(23);
																											} else {
																												bool isAuto = value.ToUpper() == "AUTO";
																												if(isAuto) {
																													// AUTO writes 99, the value the reader maps back to
																													// AUTO.
																													this.WriteTertiaryKeyStorageCode(99);
																												} else {
																													throw new EdiException("The Enum string value '" + value + "' is invalid.");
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
								}
							}
						}
					}
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadTertiaryKeyRole() {
			string result = jwt.GetEncryptionKey().dWh();
			return result;
		}

		public virtual void WriteTertiaryKeyRole(string value) {
			try {
				jwt.GetEncryptionKey().U(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadTertiaryKeyOwner() {
			string result = jwt.GetEncryptionKey().dda();
			return result;
		}

		public virtual string ReadTertiaryKeyGroup() {
			string result = jwt.GetEncryptionKey().dWo();
			return result;
		}

		public virtual string ReadTertiaryKeyScope() {
			string result = jwt.GetEncryptionKey().dWp();
			return result;
		}

		public virtual string ReadTertiaryKeyProfile() {
			string result = jwt.GetEncryptionKey().dWv();
			return result;
		}

		public virtual string ReadTertiaryKeyNotes() {
			string result = jwt.GetEncryptionKey().dWz();
			return result;
		}

		/// <summary>
		/// Writes through b on the encryption key.
		/// </summary>
		public virtual void WriteTertiaryKeyNotes(string value) {
			try {
				jwt.GetEncryptionKey().b(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int ReadTertiaryKeyFlags() {
			int result = jwt.GetEncryptionKey().dim();
			return result;
		}

		/// <summary>
		/// The integer goes to nV unchanged.
		/// </summary>
		public virtual void WriteTertiaryKeyFlags(int value) {
			try {
				jwt.GetEncryptionKey().nV(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string ReadTertiaryKeySerial() {
			string result = jwt.GetEncryptionKey().did();
			return result;
		}

		/// <summary>
		/// Raw code from GetJweOption, which the constructor seeded with 0 through SetJweOption.
		/// </summary>
		public virtual int ReadSignatureCode() {
			int result = jwt.GetJweOption();
			return result;
		}

		/// <summary>
		/// Fourteen names: codes 0 to 12 in order plus 99 for NONE; for example 12 gives ES256K,
		/// while 13 or any other code throws EdiException, wrapped as ClientException.
		/// </summary>
		public virtual string ReadSignatureAlgorithm() {
			int code;
			string str;

			try {
				code = this.ReadSignatureCode();
				switch(code) {
				case 0:
					str = "HS256";
					break;
				case 1:
					str = "HS384";
					break;
				case 2:
					str = "HS512";
					break;
				case 3:
					str = "RS256";
					break;
				case 4:
					str = "RS384";
					break;
				case 5:
					str = "RS512";
					break;
				case 6:
					str = "ES256";
					break;
				case 7:
					str = "ES384";
					break;
				case 8:
					str = "ES512";
					break;
				case 9:
					str = "PS256";
					break;
				case 10:
					str = "PS384";
					break;
				case 11:
					str = "PS512";
					break;
				case 12:
					str = "ES256K";
					break;
				// 99 stands apart from the 0 to 12 run, so every code from 13 to 98 falls to
				// default.
				case 99:
					str = "NONE";
					break;
				default:
					throw new EdiException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
			return str;
		}

		/// <summary>
		/// The code goes to SetJweOption unchecked.
		/// </summary>
		public virtual void WriteSignatureCode(int value) {
			try {
				jwt.SetJweOption(value);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Null is rejected and case is folded with ToUpper: none writes 99 and es256k writes 12;
		/// an unknown name throws.
		/// </summary>
		public virtual void WriteSignatureAlgorithm(string value) {
			try {
				bool hasValue = !(value == null);
				if(!hasValue) {
					throw new EdiException("The Enum string value can't be null.");
				}
				bool isHs256 = value.ToUpper() == "HS256";
				if(isHs256) {
					this.WriteSignatureCode(0);
				} else {
					bool isHs384 = value.ToUpper() == "HS384";
					if(isHs384) {
						this.WriteSignatureCode(1);
					} else {
						bool isHs512 = value.ToUpper() == "HS512";
						if(isHs512) {
							this.WriteSignatureCode(2);
						} else {
							bool isRs256 = value.ToUpper() == "RS256";
							if(isRs256) {
								this.WriteSignatureCode(3);
							} else {
								bool isRs384 = value.ToUpper() == "RS384";
								if(isRs384) {
									this.WriteSignatureCode(4);
								} else {
									bool isRs512 = value.ToUpper() == "RS512";
									if(isRs512) {
										this.WriteSignatureCode(5);
									} else {
										bool isEs256 = value.ToUpper() == "ES256";
										if(isEs256) {
											this.WriteSignatureCode(6);
										} else {
											bool isEs384 = value.ToUpper() == "ES384";
											if(isEs384) {
												this.WriteSignatureCode(7);
											} else {
												bool isEs512 = value.ToUpper() == "ES512";
												if(isEs512) {
													this.WriteSignatureCode(8);
												} else {
													bool isPs256 = value.ToUpper() == "PS256";
													if(isPs256) {
														this.WriteSignatureCode(9);
													} else {
														bool isPs384 = value.ToUpper() == "PS384";
														if(isPs384) {
															this.WriteSignatureCode(10);
														} else {
															bool isPs512 = value.ToUpper() == "PS512";
															if(isPs512) {
																this.WriteSignatureCode(11);
															} else {
																bool isEs256k = value.ToUpper() == "ES256K";
																if(isEs256k) {
																	this.WriteSignatureCode(12);
																} else {
																	bool isNone = value.ToUpper() == "NONE";
																	if(isNone) {
																		this.WriteSignatureCode(99);
																	} else {
																		throw new EdiException("The Enum string value '" + value + "' is invalid.");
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
							}
						}
					}
				}
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Hands name, value and valueType to AddClaim unchanged; StoreSessionEntryCopy does the
		/// same through AddClaimEntry.
		/// </summary>
		public virtual void StoreSessionEntry(string name, string value, int valueType) {
			try {
				jwt.AddClaim(name, value, valueType);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Differs from StoreSessionEntry only in calling AddClaimEntry instead of AddClaim.
		/// </summary>
		public virtual void StoreSessionEntryCopy(string name, string value, int valueType) {
			try {
				jwt.AddClaimEntry(name, value, valueType);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Unlike the plain readers, an EdiException from GetParameter is wrapped as
		/// ClientException here.
		/// </summary>
		public virtual string DecodeSessionText(string name) {
			try {
				return jwt.GetParameter(name);
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Runs ProcessSign on the same authenticator that holds every key, claim and option code
		/// set through this class.
		/// </summary>
		public virtual void BeginSession() {
			try {
				jwt.ProcessSign();
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Runs ProcessSignedPayload on the shared authenticator; failures arrive as
		/// ClientException.
		/// </summary>
		public virtual void EndSession() {
			try {
				jwt.ProcessSignedPayload();
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Runs ProcessVerify on the shared authenticator; failures arrive as ClientException.
		/// </summary>
		public virtual void FlushSession() {
			try {
				jwt.ProcessVerify();
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Runs ResetState on the authenticator; this object's own fields, jwt and logSink, are
		/// left as they are.
		/// </summary>
		public virtual void ResetSession() {
			try {
				jwt.ResetState();
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Runs ProcessEncrypt on the shared authenticator; failures arrive as ClientException.
		/// </summary>
		public virtual void CommitSession() {
			try {
				jwt.ProcessEncrypt();
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Runs ProcessDecrypt on the shared authenticator; failures arrive as ClientException.
		/// </summary>
		public virtual void AbortSession() {
			try {
				jwt.ProcessDecrypt();
			}
			catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Forwards to logSink.m only when a sink was supplied; with none, the call is dropped.
		/// </summary>
		public virtual void ReportEntry(string name, string text, int code) {
			bool hasSink = logSink != null;
			if(hasSink) {
				logSink.m(name, text, code);
			}
		}

		/// <summary>
		/// Takes the code first and the text second, the same order logSink.x receives them in.
		/// </summary>
		public virtual void ReportMessage(int code, string text) {
			bool hasSink = logSink != null;
			if(hasSink) {
				logSink.x(code, text);
			}
		}

		/// <summary>
		/// Forwards to logSink.d with the arguments in the order received; without a sink, nothing
		/// happens.
		/// </summary>
		public virtual void ReportWarning(string name, string text, int code) {
			bool hasSink = logSink != null;
			if(hasSink) {
				logSink.d(name, text, code);
			}
		}

		/// <summary>
		/// Forwards name and text to logSink.s when a sink exists.
		/// </summary>
		public virtual void ReportNotice(string name, string text) {
			bool hasSink = logSink != null;
			if(hasSink) {
				logSink.s(name, text);
			}
		}

		/// <summary>
		/// Forwards name and text to logSink.w when a sink exists; otherwise returns at once.
		/// </summary>
		public virtual void ReportDetail(string name, string text) {
			bool hasSink = logSink != null;
			if(hasSink) {
				logSink.w(name, text);
			}
		}
	}
}
