/*
 * Runs JWE encryption, decryption and parsing over a shared EncryptionContext. Input comes from a
 * caller stream, a file or AppendInput bytes, and output goes to a caller stream, a file or memory
 * collected for GetOutput. Each public operation calls OpenStreams, does its work, and calls
 * CloseStreams in a finally block. Encryption picks one key-management branch from the header's
 * algorithm predicates (direct, RSA, AES wrap or its GCM variant, password, ECDH); each branch
 * ends in ContentCipher.A, and WriteCompactSerialization then writes the header and four segments.
 * Decryption splits the input into five parts, fills the header through ParseHeader and takes the
 * matching branch.
 */
using System;

namespace Archiving
{
	/// <summary>
	///サービス ビジネスクラスです。
	/// </summary>
	internal class JweEncryptor : AuthenticatorBase
	{
		#region 内部変数

		/// <summary>
		/// Shared by every operation: context.n is the header handed to ParseHeader as its
		/// JweHeader. WriteCompactSerialization writes segments f, b, p and i after the header in
		/// that order, and ParseSerialized fills them from compact parts 1 to 4.
		/// </summary>
		private EncryptionContext context = new EncryptionContext();
		/// <summary>
		/// Read by OpenStreams only when no input stream is set and inputFile.j() is not positive;
		/// AppendInput adds to it through dRp.
		/// </summary>
		private TextBuffer inputData = new TextBuffer();
		/// <summary>
		/// CloseStreams adds the memory output stream's bytes here just before calling ddm on that
		/// stream, and GetOutput returns them.
		/// </summary>
		private TextBuffer outputData = new TextBuffer();
		/// <summary>
		/// OpenStreams uses these paths when no stream is set and the path's j() is positive; a
		/// path then takes precedence over inputData or the memory output.
		/// </summary>
		private TextBuffer inputFile = new TextBuffer();
		private TextBuffer outputFile = new TextBuffer();
		/// <summary>
		/// Used by the direct and AES wrap branches in both directions, after ReEncodeBuffer
		/// converts it with keyEncoding into a new buffer.
		/// </summary>
		private ByteBuffer key = new ByteBuffer();
		private TextBuffer password = new TextBuffer();
		/// <summary>
		/// Passed to the RSA and ECDH branches; EncryptContent only checks it for null.
		/// </summary>
		private KeyMaterial certificate = null;
		/// <summary>
		/// AddHeader adds to this list and EncryptKey copies it into the header. ParseHeader
		/// empties it and adds every member it reads, so after Decrypt or Parse it lists the parsed
		/// header.
		/// </summary>
		private ObjectList headerParameters = new ObjectList();

		/// <summary>
		/// Consulted by OpenStreams before an output file is opened; InitializeState sets it to
		/// false.
		/// </summary>
		private bool overwrite;
		/// <summary>
		/// 0 means compact form, the only form WriteCompactSerialization writes; ParseSerialized
		/// sets 0 for five-part input and 1 for anything else.
		/// </summary>
		private int serializationMethod;
		/// <summary>
		/// Copied into the header before password encryption and copied back from the header after
		/// password decryption.
		/// </summary>
		private int pbes2Count;

		/// <summary>
		/// Apply only to streams the caller set; streams that OpenStreams creates are always marked
		/// for closing.
		/// </summary>
		private bool closeInputStream;

		private bool closeOutputStream;
		/// <summary>
		/// Keep the values given to the algorithm setters apart from the header, because
		/// ParseHeader resets the header; under strictValidation, DecryptPayload compares the
		/// parsed codes with these.
		/// </summary>
		private int contentEncryptionAlgorithm;
		private int encryptionAlgorithm;
		private int keyEncoding;
		private int saltLength;

		/// <summary>
		/// When true, DecryptPayload throws 115 if a parsed algorithm code differs from the
		/// expected one.
		/// </summary>
		private bool strictValidation;
		/// <summary>
		/// When true, EncryptContent only requires a key, and EncryptKey takes the direct branch
		/// whatever the header's algorithm.
		/// </summary>
		private bool directKeyMode;

		/// <summary>
		/// Per-run ownership, decided by OpenStreams and consumed by CloseStreams.
		/// </summary>
		private bool closeInput = false;
		private bool closeOutput = false;
		/// <summary>
		/// CloseStreams sets a stream it processed to null, so the next run opens a new one from
		/// the file or buffer.
		/// </summary>
		private NativeStream inputStream = null;
		private NativeStream outputStream = null;

		/// <summary>
		/// Set only when the first constructor argument implements JweEventListener; while null, l,
		/// ReportInfo and ReportProgress do nothing.
		/// </summary>
		protected internal JweEventListener Listener = null;

		#endregion

		// 実装 Implement
		//
		#region << 実装 Implement >>

		public JweEncryptor(object i, object context)
			: base(context)
			{	//コンストラクタ
				// The first argument serves as the event sink; only context is passed to the base
				// class.
				if (i is JweEventListener)
				{
					Listener = (JweEventListener)i;
				}

				// InitializeState does not touch the options assigned below, so these and any
				// later values set through ddB survive Reset.
				InitializeState();	//初期化

				//プロパティ初期化
				closeInputStream = true;
				closeOutputStream = true;
				serializationMethod = 0;
				keyEncoding = 0;
				// Defaults for the password branch: saltLength 16 goes to AppendInt32 when the
				// salt is built, and pbes2Count 1000 becomes the header's p2c.
				saltLength = 16;
				pbes2Count = 1000;

				strictValidation = false;
				directKeyMode = false;
			}

		#endregion

		// メソッド Method
		//
		#region << メソッド Method >>

		/// <summary>
		/// 入力データを追加します。<br />
		/// Appends the input data.
		/// </summary>
		/// <param name="b">Input data.</param>
		public void AppendInput(byte[] b)
		{ inputData.dRp(b); }

		/// <summary>
		/// 出力データを取得します。<br />
		/// Gets the output data.
		/// </summary>
		/// <returns>The output data.</returns>
		public byte[] GetOutput()
		{
			// Holds whatever CloseStreams took from the memory output stream; nothing is added
			// when the output went to a file or a caller's stream.
			byte[] bb = outputData.P();
			return bb;
		}

		/// <summary>
		/// キー ID を取得します。<br />
		/// Gets the key identifier.
		/// </summary>
		/// <returns>The key identifier.</returns>
		public string GetHeaderText()
		{
			// Reads from the shared header, so after Parse or Decrypt this is the parsed kid.
			string i0 = ((JoseHeaderBase)context.n).GetKeyId();
			return i0;
		}

		/// <summary>
		/// キー ID を設定します。<br />
		/// Sets the key identifier.
		/// </summary>
		/// <param name="i0">The key identifier.</param>
		public void SetKeyId(string i0)
		{ context.n.SetKeyId(i0); }

		/// <summary>
		/// 使用する無損失圧縮アルゴリズム設定を取得します。<br />
		/// Gets the loseless compression algorithm setting.
		/// </summary>
		/// <returns>The loseless compression setting.</returns>
		public int GetCompression()
		{
			// An empty zip maps to 0 and DEF to 1; any other value throws 102.
			string i0 = context.n.GetZip();
			int b = CompressionFromName(i0);
			return b;
		}

		/// <summary>
		/// 使用する無損失圧縮アルゴリズム設定を設定します。<br />
		/// Sets the loseless compression algorithm setting.
		/// </summary>
		/// <param name="i">The loseless compression setting.</param>
		public void SetCompression(int i)
		{
			// Mapping happens first, so an unsupported number throws 102 before the header
			// changes; 0 stores an empty zip.
			string b = CompressionToName(i);
			context.n.SetZip(b);
		}

		/// <summary>
		/// コンテントの暗号化に使用するアルゴリズム識別子を取得します。<br />
		/// Gets the identifier of the cryptographic algorithm used to encrypt the content.
		/// </summary>
		/// <returns>The cryptographic algorithm identifier for content encryption.</returns>
		public int GetContentEncryptionAlgorithm()
		{
			int i0 = context.n.GetEncryptionCode();
			return i0;
		}

		/// <summary>
		/// コンテントの暗号化に使用するアルゴリズム識別子を設定します。<br />
		/// Sets the identifier of the cryptographic algorithm used to encrypt the content.
		/// </summary>
		/// <param name="i">The cryptographic algorithm identifier for the content encryption.</param>
		public void SetContentEncryptionAlgorithm(int i)
		{
			// The field keeps the expected code for strictValidation after ParseHeader resets the
			// header.
			contentEncryptionAlgorithm = i;
			context.n.SetEncryptionCode(i);
		}

		/// <summary>
		/// 鍵の暗号化に使用するアルゴリズム識別子を取得します。<br />
		/// Gets the identifier of the cryptographic algorithm used to encrypt the key.
		/// </summary>
		/// <returns>The cryptographic algorithm identifier.</returns>
		public int GetEncryptionAlgorithm()
		{
			int i0 = context.n.GetKeyAlgorithmCode();
			return i0;
		}

		/// <summary>
		/// 鍵の暗号化に使用するアルゴリズム識別子を設定します。<br />
		/// Sets the identifier of the cryptographic algorithm used to encrypt the key.
		/// </summary>
		/// <param name="i">The cryptographic algorithm identifier.</param>
		public void SetEncryptionAlgorithm(int i)
		{
			encryptionAlgorithm = i;
			context.n.SetKeyAlgorithmCode(i);
		}

		/// <summary>
		/// PBES2 キー暗号化方法などのアルゴリズムに使用するパスワードを取得します。<br />
		/// Gets the password for a key-encrypting algorithm.
		/// </summary>
		/// <returns>The password.</returns>
		public string GetPassword()
		{
			string i0 = password.y();
			return i0;
		}

		/// <summary>
		/// PBES2 キー暗号化方法などのアルゴリズムに使用するパスワードを設定します。<br />
		/// Sets the password for a key-encrypting algorithm.
		/// </summary>
		/// <param name="i">The password.</param>
		public void SetPassword(string i)
		{ password.dRo(i); }

		/// <summary>
		/// 鍵を取得します。<br />
		/// Gets the key.
		/// </summary>
		/// <returns>The key.</returns>
		public byte[] GetKey()
		{
			byte[] i0 = key.dlv();
			return i0;
		}

		/// <summary>
		/// 鍵を設定します。<br />
		/// Sets the key.
		/// </summary>
		/// <param name="b">The key.</param>
		public void SetKey(byte[] b)
		{ key.dCl(b); }

		/// <summary>
		/// ヘッダーパラメータコレクションを取得します。<br />
		/// Gets the header parameter collection.
		/// </summary>
		/// <returns>The header parameter collection.</returns>
		public ObjectList GetHeaders()
		{
			ObjectList bo = headerParameters;
			return bo;
		}

		/// <summary>
		/// 出力暗号ストリームの暗号化で使用する公開キー証明書オブジェクトを設定します。<br />
		/// Sets the public key certificate object to be used for encryption of the output cipher stream.
		/// </summary>
		/// <param name="value">The public key certificate object.</param>
		public void SetCertificate(KeyMaterial value)
		{ certificate = value; }

		/// <summary>
		/// 状態を初期化します。<br />
		///  Resets the state.
		/// </summary>
		public void Reset()
		{
			// Clears data, key, password, header list, certificate and algorithm codes, and resets
			// the context. Options such as pbes2Count, saltLength, keyEncoding and
			// strictValidation keep their values.
			InitializeState();
		}

		/// <summary>
		/// JWE コンテントの暗号化を開始します。この操作は、出力ストリームが正しく設定されている必要があります。<br />
		///  Starts encryption of the JWE content.
		///  This operation assumes the output stream is set properly.
		/// </summary>
		public void Encrypt()
		{
			EncryptContent();
		}

		/// <summary>
		/// JWE コンテントの復号を開始します。この操作は、入力ストリームが正しく設定されている必要があります。<br />
		///  Starts decryption of the JWE content.
		///  This operation assumes the input stream is set properly.
		/// </summary>
		public void Decrypt()
		{
			// Decryption parses first, so afterwards the header reflects the input rather than
			// earlier setter calls.
			DecryptContent();
		}

		/// <summary>
		/// JWE コンテントの解析を開始します。この操作は、入力ストリームが正しく設定されている必要があります。<br />
		///  Starts parsing of the JWE content.<br />
		///  This operation assumes the input stream is set properly.
		/// </summary>
		public void Parse()
		{
			ParseContent();
		}

		/// <summary>
		/// ヘッダーパラメータを追加します。
		/// </summary>
		public void AddHeader(string path, string field, int datatype)
		{
			// Entries go into the list that EncryptKey copies into the header; a later Decrypt or
			// Parse drops them.
			JoseHeaderBase.AddHeaderParameter(headerParameters, path, field, datatype);
		}
		/// <summary>
		/// 追加情報の文字列を返す。
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		protected internal override string ddB(ConfigItem key)
		{
			// When key.dlz() is true, the current value is returned as text. Otherwise the new
			// value is read from key and stored, and the empty result is returned. Example:
			// reading PBES2Count on a new instance yields "1000", and boolean options yield "True"
			// or "False" from bool concatenation.
			string result = "";

			if (key.dCh("SerializationMethod"))
			{
				if (key.dlz()) result = serializationMethod + "";
				else serializationMethod = key.dSg();
			}
			else if (key.dCh("PBES2Count"))
			{
				if (key.dlz()) result = pbes2Count + "";
				else pbes2Count = key.dSg();
			}
			else if (key.dCh("PBES2SaltLength"))
			{
				if (key.dlz()) result = saltLength + "";
				else saltLength = key.dSg();
			}
			else if (key.dCh("CloseInputStreamAfterProcess"))
			{
				if (key.dlz()) result = closeInputStream + "";
				else closeInputStream = key.dSi();
			}
			else if (key.dCh("CloseOutputStreamAfterProcess"))
			{
				if (key.dlz()) result = closeOutputStream + "";
				else closeOutputStream = key.dSi();
			}
			else if (key.dCh("CompressionAlgorithm"))
			{
				// Goes through the compression mapping, so writing anything but 0 or 1 throws 102.
				if (key.dlz()) result = GetCompression() + "";
				else SetCompression(key.dSg());
			}
			else if (key.dCh("PartyUInfo"))
			{
				if (key.dlz()) result = context.n.GetApu();
				else context.n.SetX5ThumbprintEncoded(key.dSW());
			}
			else if (key.dCh("PartyVInfo"))
			{
				if (key.dlz()) result = context.n.GetApv();
				else context.n.SetApv(key.dSW());
			}
			else if (key.dCh("StrictValidation"))
			{
				if (key.dlz()) result = strictValidation + "";
				else strictValidation = key.dSi();
			}
			else if (key.dCh("KeyEncoding"))
			{
				if (key.dlz()) result = keyEncoding + "";
				else keyEncoding = key.dSg();
			}
			else if (key.dCh("RawHeader") && key.dlz())
			{
				// RawHeader can only be read; writing it, like any unlisted name, falls through to
				// base.ddB.
				result = "" + context.n;
			}
			else result = base.ddB(key);

			return result;
		}

		#endregion

		// ストリーム
		//
		#region << ストリーム >>

		private void InitializeState()
		{
			// Called from the constructor and Reset; the stream fields themselves are left as they
			// are.
			context.dkp();
			inputData.D();
			outputData.D();
			inputFile.D();
			outputFile.D();
			key.dSm();
			password.D();
			headerParameters.Clear();
			// With overwrite false, OpenStreams applies its existing-file check to outputFile.
			overwrite = false;

			closeInput = closeOutput = false;

			certificate = null;
			contentEncryptionAlgorithm = 0;
			encryptionAlgorithm = 0;
		}

		/// <summary>
		/// 入力ストリーム／出力ストリームを初期化する
		/// </summary>
		/// <exception cref="EdiException"></exception>
		private void OpenStreams()
		{
			// The check runs only when no output stream is set, outputFile.j() is positive and
			// overwrite is false. If IsValidEncoding then returns true for the path, 107 is thrown
			// before any stream is opened.
			if (outputStream == null && outputFile.j() > 0 && !overwrite && JoseEncodingHelper.IsValidEncoding(outputFile.y()))
				throw new EdiException(107, "OutputFile already exists and Overwrite is False.");

			// Ownership is recomputed on every run rather than carried over.
			this.closeInput = closeOutput = false;

			if (inputStream == null)
			{
				this.closeInput = true;

				if (inputFile.j() > 0)
				{
					try
					{
						// An input file takes precedence over inputData; FileNotFoundException
						// becomes 305.
						inputStream = new ContentReader(inputFile.y());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new EdiException(305, "An I/O exception has occurred: " + EdiException.j(ex));
					}
				}
				else
				{
					// Otherwise the bytes gathered by AppendInput are read through a ByteStream.
					inputStream = new ByteStream(inputData.P());
				}
			}
			else
			{
				// A caller's input stream is closed only when CloseInputStreamAfterProcess is
				// true, which is the default.
				this.closeInput = closeInputStream;
			}

			if (outputStream == null)
			{
				this.closeOutput = true;

				if (outputFile.j() > 0)
				{
					try
					{
						outputStream = new EdiWriter(outputFile.y());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						// The input opened above is released before rethrowing, because callers
						// invoke OpenStreams outside their try block and their finally would not
						// run.
						CloseStreams();
						throw new EdiException(306, "An I/O exception has occurred: " + EdiException.j(ex));
					}
					catch (System.Exception)
					{
						CloseStreams();
						throw;
					}
				}
				else
				{
					// Without an output file, the result goes to memory and later into outputData.
					outputStream = new MemoryOutputStream();
				}
			}
			else
			{
				// A caller's output stream is closed only when CloseOutputStreamAfterProcess is
				// true, which is the default.
				this.closeOutput = closeOutputStream;
			}
		}

		private void CloseStreams()
		{
			try
			{
				// Streams not marked for closing stay referenced and are reused by the next run.
				if (closeInput && null != inputStream)
				{
					inputStream.ddm();
					inputStream = null;
				}
				if (closeOutput && null != outputStream)
				{
					// The memory contents are taken before ddm is called and before the field is
					// set to null; this is the only point where outputData receives output.
					if ((object)outputStream is MemoryOutputStream) outputData.dRp(((MemoryOutputStream)(object)outputStream).U());
					outputStream.ddm();
					outputStream = null;
				}
			}
			catch (System.IO.IOException)
			{
				// An IOException from either stream becomes 304.
				throw new EdiException(304, "Error writing data.");
			}
		}

		#endregion
		#region << 処理 >>

		/// <summary>
		/// JWE コンテントの暗号化を開始します。この操作は、出力ストリームが正しく設定されている必要があります。<br />
		///  Starts encryption of the JWE content.
		///  This operation assumes the output stream is set properly.
		/// </summary>
		private void EncryptContent()
		{
			// All checks run before OpenStreams, so a missing key, certificate or password fails
			// without opening or reading anything.
			if (directKeyMode)
			{
				if (key.dSd() <= 0) throw new EdiException(109, "Key must be set.");
			}
			else
			{
				// RSA and ECDH need a certificate; direct and AES wrap algorithms need key.dSd()
				// to be positive; algorithms for which GetPemLines is true need a password.
				if ((context.n.IsRsaAlgorithm() || context.n.IsEcdhAlgorithm()) && !HasCertificate())
					throw new EdiException(110, "Certificate (or RecipientCert) must be set for the selected algorithm.");
				if ((context.n.IsDirectAlgorithm() || context.n.IsAesGcmKeyWrap() || context.n.IsAesKeyWrap()) && key.dSd() <= 0)
					throw new EdiException(109, "Key must be set for the selected algorithm.");
				if (context.n.GetPemLines() && password.j() <= 0)
					throw new EdiException(108, "KeyPassword must be set for the selected algorithm.");
			}

			// OpenStreams sits outside try, so if it fails, CloseStreams is not called here;
			// OpenStreams releases what it opened itself.
			OpenStreams();
			try
			{
				// EncryptKey must run first, because it fills the header and segments that
				// WriteCompactSerialization then writes.
				EncryptKey(context);
				WriteCompactSerialization(context);
				context.b.D();
			}
			finally
			{
				CloseStreams();
			}
		}

		/// <summary>
		/// JWE コンテントのデータ復号を開始します。この操作は、入力ストリームが正しく設定されている必要があります。<br />
		///  Starts data decryption of the JWE content.
		///  This operation assumes the input stream is set properly.
		/// </summary>
		private void DecryptContent()
		{
			OpenStreams();
			try
			{
				TextBuffer i = new TextBuffer();
				// The entire input is read before parsing, since it must be split into parts as a
				// whole.
				JoseHelpers.CopyStream(inputStream, i);
				ParseSerialized(i.y(), context);
				DecryptPayload(context);
			}
			finally
			{
				CloseStreams();
			}
		}

		/// <summary>
		/// JWE コンテントの解析を開始します。この操作は、入力ストリームが正しく設定されている必要があります。<br />
		///  Starts parsing of the JWE content.<br />
		///  This operation assumes the input stream is set properly.
		/// </summary>
		private void ParseContent()
		{
			OpenStreams();
			try
			{
				TextBuffer i = new TextBuffer();
				JoseHelpers.CopyStream(inputStream, i);
				ParseSerialized(i.y(), context);
			}
			finally
			{
				CloseStreams();
			}
		}

		private void EncryptKey(EncryptionContext a)
		{
			// The whole plaintext is buffered and handed to the chosen branch as one array.
			TextBuffer i = new TextBuffer();
			JoseHelpers.CopyStream(inputStream, i);

			// AddHeader parameters enter the header before the branch adds its own values, such as
			// the init vector, tag, salt or epk.
			context.n.SetParameters(headerParameters);

			ByteBuffer buffer;
			// Branches are tried in order and the first match wins; directKeyMode forces the
			// direct branch.
			if (directKeyMode || a.n.IsDirectAlgorithm())
			{
				buffer = new ByteBuffer();
				JoseEncodingHelper.ReEncodeBuffer(this.key, keyEncoding, buffer);
				EncryptDirect(buffer.dlv(), i.P(), a);
			}
			else if (a.n.IsRsaAlgorithm())
			{
				EncryptWithRsa(certificate, i.P(), a);
			}
			else if (a.n.IsAesKeyWrap() || a.n.IsAesGcmKeyWrap())
			{
				buffer = new ByteBuffer();
				JoseEncodingHelper.ReEncodeBuffer(this.key, keyEncoding, buffer);
				EncryptWithAesKeyWrap(buffer.dlv(), i.P(), a);
			}
			else if (a.n.GetPemLines())
			{
				// The configured count goes into the header first, because EncryptWithPassword
				// reads it back through GetP2c.
				a.n.SetP2c(pbes2Count);
				EncryptWithPassword(password.y(), saltLength, i.P(), a);
			}
			else if (a.n.IsEcdhAlgorithm())
			{
				EncryptWithEcdh(certificate, i.P(), a);
			}
			else
				throw new EdiException(104, "Unsupported EncryptionAlgorithm.");
		}

		private void DecryptPayload(EncryptionContext a)
		{
			byte[] bytes = null;

			ByteBuffer buffer;
			// Both expected codes are 0 after Reset, so with strictValidation on, the algorithm
			// setters must be called before Decrypt.
			if (strictValidation)
			{
				if (a.n.GetKeyAlgorithmCode() != encryptionAlgorithm) throw new EdiException(115, "Error decrypting: Invalid EncryptionAlgorithm.");
				if (a.n.GetEncryptionCode() != contentEncryptionAlgorithm) throw new EdiException(115, "Error decrypting: Invalid ContentEncryptionAlgorithm.");
			}

			// The branch order differs from EncryptKey (RSA is tested before direct), and
			// directKeyMode is not consulted.
			if (a.n.IsRsaAlgorithm())
			{
				bytes = DecryptWithRsa(certificate, a);
			}
			else if (a.n.IsDirectAlgorithm())
			{
				buffer = new ByteBuffer();
				JoseEncodingHelper.ReEncodeBuffer(this.key, keyEncoding, buffer);
				bytes = DecryptDirect(buffer.dlv(), a);
			}
			else if (a.n.IsAesKeyWrap() || a.n.IsAesGcmKeyWrap())
			{
				buffer = new ByteBuffer();
				JoseEncodingHelper.ReEncodeBuffer(this.key, keyEncoding, buffer);
				bytes = DecryptWithAesKeyWrap(buffer.dlv(), a);
			}
			else if (a.n.GetPemLines())
			{
				bytes = DecryptWithPassword(password.y(), a);
				// The parsed p2c replaces pbes2Count, so ddB reports the count the input used.
				pbes2Count = a.n.GetP2c();
			}
			else if (a.n.IsEcdhAlgorithm())
			{
				bytes = DecryptWithEcdh(certificate, a);
			}
			else
				throw new EdiException(104, "Unsupported EncryptionAlgorithm.");

			try
			{
				// A null result writes nothing; an IOException from kE becomes 112.
				if (bytes != null)
					outputStream.kE(bytes, 0, bytes.Length);
			}
			catch (System.IO.IOException ex)
			{
				throw new EdiException(ex, 112, "Error writing data.");
			}
		}

		private void WriteCompactSerialization(EncryptionContext a)
		{
			TextBuffer i = new TextBuffer();

			// Any serializationMethod other than 0 throws 116 before anything is written.
			if (serializationMethod == 0)
			{
				// Layout: header, then f, b, p and i, each preceded by a dot, so the text always
				// has five parts and four dots. Example: when a.f.j() is not positive, the f part
				// is skipped and the header is followed directly by two dots.
				a.n.WriteHeaderTo(i);
				i.dRz('.');

				if (a.f.j() > 0)
				{
					JoseEncodingHelper.DecodeBase64UrlBytes(a.f.P(), 0, a.f.j(), i);
				}

				i.dRz('.');

				if (a.b.j() > 0)
				{
					JoseEncodingHelper.DecodeBase64UrlBytes(a.b.P(), 0, a.b.j(), i);
				}

				i.dRz('.');

				// p is passed to the helper without the j() check that guards f, b and i.
				JoseEncodingHelper.DecodeBase64UrlBytes(a.p.P(), 0, a.p.j(), i);

				i.dRz('.');

				if (a.i.j() > 0)
				{
					JoseEncodingHelper.DecodeBase64UrlBytes(a.i.P(), 0, a.i.j(), i);
				}
			}
			else
			{
				throw new EdiException(116, "JSON Serialization is not supported.");
			}

			try
			{
				// The text is built completely and handed to kE in one call.
				outputStream.kE(i.P(), 0, i.j());
			}
			catch (System.IO.IOException ex)
			{
				throw new EdiException(ex, 112, "Error writing data.");
			}
		}

		private void ParseSerialized(string i, EncryptionContext o)
		{
			if (b(i) <= 0) throw new EdiException(116, "No data to parse.");

			StringList i1 = new StringList();
			JoseHelpers.SplitInto(i, i1);
			// Five parts mean compact form: part 0 goes to ParseHeader, and parts 1 to 4 go to f,
			// b, p and i, the order WriteCompactSerialization uses. Any other count is treated as
			// JSON.
			if (i1.r() == 5)
			{
				serializationMethod = 0;
				ParseHeader(i1.dCh(0), o.n);
				o.f.D(); JoseEncodingHelper.AppendCheckedBase64Url(i1.dCh(1), o.f);
				o.b.D(); JoseEncodingHelper.AppendCheckedBase64Url(i1.dCh(2), o.b);
				o.p.D(); JoseEncodingHelper.AppendCheckedBase64Url(i1.dCh(3), o.p);
				o.i.D(); JoseEncodingHelper.AppendCheckedBase64Url(i1.dCh(4), o.i);
			}
			else
			{
				// The JSON branch always ends in an exception: 101 when xt throws EdiException,
				// otherwise 116 after serializationMethod is set to 1.
				JsonWebKey j = new JsonWebKey(this, this); // to parse the JSON.
				j.dhF(i);
				j.dha(true);

				try
				{
					j.xt();
				}
				catch (EdiException) { throw new EdiException(101, "Invalid JSON serialized JWE value."); }

				serializationMethod = 1;

				throw new EdiException(116, "JSON deserialize is not supported.");
			}

			// Only reached for compact input; MatchesExpectedHashes returning false throws 111.
			if (!((JoseHeaderBase)o.n).MatchesExpectedHashes())
				throw new EdiException(111, "A header parameter defined as critical is not present.");
		}

		/// <summary>
		/// Forwards to Listener.e when a listener was given; JwsProcessor2 overrides this and both
		/// report methods to use its own sink.
		/// </summary>
		public override void l(int code, string message)
		{
			if (null != Listener)
			{
				Listener.e(code, message);
			}
		}

		public virtual void ReportInfo(string field, string value)
		{
			if (null != Listener)
			{
				Listener.p(field, value);
			}
		}

		public virtual void ReportProgress(string field, string value, int datatype)
		{
			if (null != Listener)
			{
				Listener.a(field, value, datatype);
			}
		}

		private void ParseHeader(string i, JweHeader o)
		{
			TextBuffer j = new TextBuffer();

			// Entries added with AddHeader before Decrypt or Parse are dropped here.
			headerParameters.Clear();

			// Values set through the header setters before the run are discarded here, which is
			// why the algorithm codes are also kept in fields.
			o.Reset();
			o.SetRawHeader(i);

			// The first compact part passes through AppendCheckedBase64Url into j, whose text a
			// JsonWebKey then parses.
			JoseEncodingHelper.AppendCheckedBase64Url(i, j);

			// i9 is the 1-based position of the member being visited.
			int i9 = 1;
			TextBuffer i2 = new TextBuffer();
			TextBuffer i4 = new TextBuffer();
			
			JsonWebKey p = new JsonWebKey(null, new object() );
			p.dhF(j.y());
			p.dha(true);
			p.dkk(1);
			p.dkR(true);
			p.xt();
			// Members are visited by position: /json/[1] first, then ../[2], ../[3] and so on
			// until dku returns false. Example: for a header with three members, [1], [2] and [3]
			// are visited, and the lookup of ../[4] ends the loop.
			i2.dRo("/json/[1]");
			while (p.dku(i2.y()))
			{
				TextBuffer i5 = new TextBuffer();
				i5.dRo(p.P());
				
				string i7 = p.xf();
				int ia = p.D();
				
				// i5, i7 and ia are passed as path, field and datatype, the same roles as in
				// AddHeader, and every member is reported through ReportProgress before dispatch.
				JoseHeaderBase.AddHeaderParameter(headerParameters, i5.y(), i7, ia);
				ReportProgress(i5.y(), i7, ia);
				
				// A known member updates the matching header property; an unknown alg or enc value
				// throws 104 or 103 respectively.
				if (i5.dTW("alg"))
				{
					o.SetJwk(i7);
					if (o.IsUnknownAlgorithm())
					{
						TextBuffer it = new TextBuffer();
						it.dRu("Unsupported JWE key encryption algorithm ");
						it.dRu(i7);
						throw new EdiException(104, it.y());
					}
				}
				else if (i5.dTW("enc"))
				{
					o.SetEncryption(i7);
					if (o.IsUnknownEncryption())
					{
						TextBuffer i9y = new TextBuffer();
						i9y.dRu("Unsupported JWE ContentEncryptionAlgorithm.");
						i9y.dRu(i7);
						throw new EdiException(103, i9y.y());
					}
				}
				else if (i5.dTW("zip"))
				{
					o.SetZip(i7);
				}
				else if (i5.dTW("cty"))
				{
					o.SetContentType(i7);
				}
				else if (i5.dTW("crit"))
				{
					((JoseHeaderBase)o).SetCritical(i7);
				}
				else if (i5.dTW("jwk"))
				{
					((JoseHeaderBase)o).SetJwk(i7);
				}
				else if (i5.dTW("jku"))
				{
					o.SetJwkSetUrl(i7);
				}
				else if (i5.dTW("kid"))
				{
					o.SetKeyId(i7);
				}
				else if (i5.dTW("typ"))
				{
					o.SetTokenType(i7);
				}
				else if (i5.dTW("x5c"))
				{
					o.SetX5Chain(i7);
				}
				else if (i5.dTW("x5t"))
				{
					o.SetX5Thumbprint(i7);
				}
				else if (i5.dTW("x5t#S256"))
				{
					o.SetX5ThumbprintSha256(i7);
				}
				else if (i5.dTW("x5u"))
				{
					o.SetX5Url(i7);
				}
				else if (i5.dTW("p2s"))
				{
					// The p2s, iv, tag, apu and apv values go through AppendCheckedBase64Url into
					// i4; i4 is shared, so i4.D() runs before each use.
					i4.D(); JoseEncodingHelper.AppendCheckedBase64Url(i7, i4);
					o.SetAuthTag(i4.P());
				}
				else if (i5.dTW("p2c"))
				{
					// int.Parse throws FormatException or OverflowException for a p2c value that
					// is not a valid int.
					o.SetP2c(int.Parse(i7));
				}
				else if (i5.dTW("iv"))
				{
					i4.D(); JoseEncodingHelper.AppendCheckedBase64Url(i7, i4);
					o.SetInitVector(i4.P());
				}
				else if (i5.dTW("tag"))
				{
					i4.D(); JoseEncodingHelper.AppendCheckedBase64Url(i7, i4);
					((JoseHeaderBase)o).SetAuthTag(i4.P());
				}
				else if (i5.dTW("apu"))
				{
					i4.D(); JoseEncodingHelper.AppendCheckedBase64Url(i7, i4);
					o.AppendApu(i4.P());
				}
				else if (i5.dTW("apv"))
				{
					i4.D(); JoseEncodingHelper.AppendCheckedBase64Url(i7, i4);
					o.AppendApv(i4.P());
				}
				else if (i5.dTW("epk"))
				{
					// epk receives the parser itself, positioned at the current member, instead of
					// the value text.
					o.SetEpk(p);
				}
				else
				{
					// Any other member is kept on the header through AddParameter.
					o.AddParameter(i5.y(), i7, ia);
				}
				
				i9++;
				i2.dRo("../[");
				i2.dRJ(i9);
				i2.dRz(']');
			}
			
			// After the loop, ReportInfo receives the header's key id and the result of
			// ClearPemLines.
			ReportInfo(((JoseHeaderBase)o).GetKeyId(), o.ClearPemLines());
		}

		/// <summary>
		/// 0 maps to an empty name and 1 to DEF, the inverse of CompressionFromName.
		/// </summary>
		private string CompressionToName(int a)
		{
			string b;

			if (a == 0)
			{
				b = "";
			}
			else if (a == 1)
			{
				b = "DEF";
			}
			else throw new EdiException(102, "Unsupported compression algorithm.");

			return b;
		}

		private int CompressionFromName(string a)
		{
			TextBuffer b = new TextBuffer();
			b.dRo(a);

			int c;
			if (b.j() <= 0)
			{
				c = 0;
			}
			else if (b.dTW("DEF"))
			{
				c = 1;
			}
			else throw new EdiException(102, "Unsupported compression algorithm.");

			return c;
		}


		private bool HasCertificate()
		{
			bool a = certificate != null;
			return a;
		}

		/// <summary>
		/// 公開鍵で暗号化鍵（CEK）を暗号化して JWE コンテントへ書き込む。
		/// </summary>
		private static void EncryptWithRsa(KeyMaterial a, byte[] i, EncryptionContext o)
		{
			// ty is filled by AppendInt32 with the header's key size. The same bytes go through
			// the RSA-configured CryptoCore into o.f and are then passed with the plaintext to
			// ContentCipher.A.
			TextBuffer ty = new TextBuffer();
			JoseEncodingHelper.AppendInt32(ty, o.n.GetKeySize());

			CryptoCore sigSetting = new CryptoCore(null, new object());
			sigSetting.xD(a);
			ConfigureRsaPadding(sigSetting, o.n.GetKeyAlgorithmCode());
			sigSetting.O(ty.P());
			sigSetting.bO();
			o.f.dRp(sigSetting.G());

			ContentCipher ss = new ContentCipher();
			ss.A(ty.P(), i, o);
		}

		/// <summary>
		/// Code 0 passes false to D; 1 passes true, 0 and SHA1; 2 passes true, 2 and SHA256. Other
		/// codes throw 104 before reaching K(false), which every accepted code receives.
		/// </summary>
		private static void ConfigureRsaPadding(CryptoCore a, int i)
		{
			if (i == 0)
			{
				a.D(false);
			}
			else if (i == 1)
			{
				a.D(true);
				a.M(0);
				a.Z("SHA1");
			}
			else if (i == 2)
			{
				a.D(true);
				a.M(2);
				a.Z("SHA256");
			}
			else throw new EdiException(104, "Invalid EncryptionAlgorithm.");

			a.K(false);
		}

		private static byte[] DecryptWithRsa(KeyMaterial a, EncryptionContext i1)
		{
			TextBuffer j = new TextBuffer();
			int ii = i1.n.GetKeyAlgorithmCode();

			CryptoCore sigSetting = new CryptoCore(null, new object());
			// Uses xr with the key material where EncryptWithRsa uses xD, and reads from segment
			// f.
			sigSetting.xr(a);
			ConfigureRsaPadding(sigSetting, ii);
			sigSetting.O(i1.f.P());
			try
			{
				sigSetting.bP();
				j.dRp(sigSetting.G());
			}
			catch (EdiException ex)
			{
				// An EdiException is rethrown for codes other than 0; for code 0 it is swallowed.
				if (ii != 0) throw ex;
			}

			// For code 0, an empty result is replaced by AppendInt32 output of the key size, the
			// same step EncryptWithRsa uses for ty, so ContentCipher.n runs instead of the RSA
			// error surfacing.
			if (ii == 0 && j.j() == 0) JoseEncodingHelper.AppendInt32(j, i1.n.GetKeySize());

			ContentCipher dec = new ContentCipher();
			byte[] b = dec.n(j.P(), i1);
			return b;
		}

		private static void DeriveEcdhKey(EcKeyParameters sco, EcKeyParameters rco, EncryptionContext hp, TextBuffer ba)
		{
			// PreKeySize is the length handed to ba.H at the end. For code 7 it is the header's
			// key size, with the encryption name as Fixed. For codes 8, 9 and 10 it is 16, 24 or
			// 32, with ClearPemLines as Fixed. Any other code leaves it at 0.
			int PreKeySize = 0;
			TextBuffer Fixed = new TextBuffer();
			int EAID = hp.n.GetKeyAlgorithmCode();
			if (EAID == 7)
			{
				PreKeySize = hp.n.GetKeySize();
				Fixed.dRo(hp.n.GetEncryption());
			}
			else
			{
				if (EAID == 8)
				{
					PreKeySize = 16;
				}
				else if (EAID == 9)
				{
					PreKeySize = 24;
				}
				else if (EAID == 10)
				{
					PreKeySize = 32;
				}
				Fixed.dRo(hp.n.ClearPemLines());
			}

			// Fixed.j() is written as 4 big-endian bytes, then Fixed.P() follows with that count.
			// Example: if Fixed.j() is 7, the prefix is 00 00 00 07.
			ByteBuffer AlgorithmID = new ByteBuffer();
			byte[] tempb = new byte[4];
			WriteUInt32BigEndian((uint)Fixed.j(), tempb, 0);
			AlgorithmID.dCk(tempb);
			AlgorithmID.M(Fixed.P(), Fixed.j());

			// PartyUInfo and PartyVInfo follow the same length-prefixed layout, taking their bytes
			// from MatchesExpectedHashes and GetAuthTag.
			byte[] APUInfo = hp.n.MatchesExpectedHashes();
			byte[] APVInfo = hp.n.GetAuthTag();

			ByteBuffer PartyUInfo = new ByteBuffer();
			tempb = new byte[4];
			WriteUInt32BigEndian((uint)APUInfo.Length, tempb, 0);
			PartyUInfo.dCk(tempb);
			PartyUInfo.dCk(APUInfo);
			ByteBuffer PartyVInfo = new ByteBuffer();
			WriteUInt32BigEndian((uint)APVInfo.Length, tempb, 0);
			PartyVInfo.dCk(tempb);
			PartyVInfo.dCk(APVInfo);

			// SuppPubInfo is PreKeySize times 8: PreKeySize 24 gives 192, written as 00 00 00 C0.
			byte[] SuppPubInfo = new byte[4];
			WriteUInt32BigEndian((uint)(PreKeySize * 8), SuppPubInfo, 0);

			CertificateFactory pe = new CertificateFactory(null, new object());
			pe.ly(AlgorithmID.dlv());
			pe.lq(PartyUInfo.dlv());
			pe.lb(PartyVInfo.dlv());
			pe.hX(SuppPubInfo);

			// These parts, the value 13 and both key parameter sets go to the factory; after HB,
			// the result of e() is passed to ba.H with PreKeySize.
			pe.hD(null);
			pe.ls(13);
			pe.hq(sco);
			pe.hb(rco);
			pe.HB();
			byte[] Temp;
			Temp = pe.e();
			ba.H(Temp, PreKeySize);
		}

		private static EcKeyParameters LoadKeyParameters(KeyMaterial Certificate, bool publicOnly)
		{
			EcKeyParameters dest = null;
			try
			{
				// Any EdiException while loading becomes 110; with publicOnly false, dest.y()
				// returning true also throws 110.
				dest = JoseHelpers.LoadCertificateChain(Certificate);
			}
			catch (EdiException)
			{
				throw new EdiException(110, "Missing or invalid certificate.");
			}
			if (!publicOnly && dest.y())
			{
				throw new EdiException(110, "Certificate must have private key.");
			}
			return dest;
		}

		private static void EncryptWithEcdh(KeyMaterial Certificate, byte[] content, EncryptionContext hp)
		{
			// Only public data is required here. factory.su gets recipient.K(), and HJ yields the
			// ephemeral set, which is copied into epk for the header.
			EcKeyParameters recipient = LoadKeyParameters(Certificate, true);
			CertificateFactory factory = new CertificateFactory(null, new object());
			factory.su(recipient.K());
			EcKeyParameters ephemeral = factory.HJ();
			EcKeyParameters epk = new EcKeyParameters();
			epk.t(ephemeral);

			TextBuffer keybytes = new TextBuffer();
			// The ephemeral set is the first argument here; DecryptWithEcdh passes its own set
			// first and the header's epk second.
			DeriveEcdhKey(ephemeral, recipient, hp, keybytes);

			TextBuffer cek = new TextBuffer();
			// Code 7 uses the derived bytes as cek and calls hp.f.D(). Other codes fill cek
			// through AppendInt32 with the key size, wrap it under the derived bytes with
			// AesKeyWrap and store the result in f; wrap failures become 114.
			if (hp.n.GetKeyAlgorithmCode() == 7)
			{
				cek.dTN(keybytes);
				hp.f.D();
			}
			else
			{
				TextBuffer kek = new TextBuffer();
				JoseEncodingHelper.AppendInt32(cek, hp.n.GetKeySize());
				kek.dTN(keybytes);
				AesKeyWrap wrap = new AesKeyWrap();
				byte[] wrapped;
				try
				{
					wrapped = wrap.P(kek.P(), cek.P(), 0, cek.j());
				}
				catch (Exception ex)
				{
					throw new EdiException(ex, 114, "Error encrypting: Failed to wrap AES key");
				}
				hp.f.dRp(wrapped);
			}

			// The epk is stored before ContentCipher.A runs, so it is part of the header written
			// afterwards.
			hp.n.SetEpkParameters(epk);

			ContentCipher es = new ContentCipher();
			es.A(cek.P(), content, hp);
		}

		private static byte[] DecryptWithEcdh(KeyMaterial Certificate, EncryptionContext hp)
		{
			EcKeyParameters b = hp.n.GetEpkParameters(); // EPK
			// A header for which b.P() is true throws 115. The local set is loaded with publicOnly
			// false, and co.K() must equal b.K(), else 110 is thrown.
			if (b.P()) throw new EdiException(115, "Error decrypting: The \"epk\" header parameter is not present.");

			TextBuffer keybytes = new TextBuffer();
			EcKeyParameters co = LoadKeyParameters(Certificate, false);
			if (co.K() != b.K()) throw new EdiException(110, "Invalid certificate.");
			DeriveEcdhKey(co, b, hp, keybytes);
			TextBuffer bytes = new TextBuffer();
			// Mirrors encryption: code 7 uses the derived bytes directly, and other codes unwrap f
			// under them, with failures becoming 115.
			if (hp.n.GetKeyAlgorithmCode() == 7)
			{
				bytes.dTN(keybytes);
			}
			else
			{
				AesKeyWrap unwrap = new AesKeyWrap();
				try
				{
					bytes.dRp(unwrap.e(keybytes.P(), hp.f.P(), 0, hp.f.j()));
				}
				catch (Exception ex)
				{
					throw new EdiException(ex, 115, "Error decrypting: Failed to unwrap AES key.");
				}
			}

			ContentCipher bs = new ContentCipher();
			byte[] bb = bs.n(bytes.P(), hp);

			return bb;
		}

		private static void EncryptDirect(byte[] i, byte[] b, EncryptionContext o)
		{
			ContentCipher es = new ContentCipher();
			es.A(i, b, o);
		}

		private static byte[] DecryptDirect(byte[] i, EncryptionContext o)
		{
			ContentCipher es = new ContentCipher();
			byte[] b = es.n(i, o);
			return b;
		}

		private static void EncryptWithAesKeyWrap(byte[] i, byte[] b, EncryptionContext o)
		{
			TextBuffer pw = new TextBuffer();

			// The key length is checked before any key material is produced.
			CheckKeySize(i, o);

			// pw receives AppendInt32 output of the header's key size; it is processed under key i
			// into f and also passed to ContentCipher.A with the plaintext.
			JoseEncodingHelper.AppendInt32(pw, o.n.GetKeySize());

			if (o.n.IsAesGcmKeyWrap())
			{
				TextBuffer e = new TextBuffer();

				// For the GCM variant, e is filled by AppendInt32 with 12 and stored as the
				// header's init vector; gcm.ja() goes to the header through SetAuthTag, and
				// gcm.H() goes to f.
				JoseEncodingHelper.AppendInt32(e, 12);

				AesCipher gcm = new AesCipher(null, new object());
				gcm.b(6);
				gcm.c(i);
				gcm.n(e.P());
				gcm.Yt(null);
				gcm.G(128);
				gcm.w(pw.P());
				gcm.jm();

				o.n.SetInitVector(e.P());
				((JoseHeaderBase)o.n).SetAuthTag(gcm.ja());
				o.f.dRp(gcm.H());
			}
			else
			{
				// Plain key wrap stores AesKeyWrap output in f; any exception becomes 114.
				AesKeyWrap wrap = new AesKeyWrap();
				try
				{
					o.f.dRp(wrap.P(i, pw.P(), 0, pw.j()));
				}
				catch (Exception ex)
				{
					throw new EdiException(ex, 114, "Error encrypting: Failed to wrap AES key");
				}
			}

			ContentCipher es = new ContentCipher();
			es.A(pw.P(), b, o);
		}

		/// <summary>
		/// 対称鍵で暗号化鍵（CEK）を JWE コンテントから読み出して復号する。
		/// </summary>
		private static byte[] DecryptWithAesKeyWrap(byte[] i, EncryptionContext o)
		{
			// The key length is checked first, by the same rule as encryption.
			CheckKeySize(i, o);

			TextBuffer pw = new TextBuffer();

			if (o.n.IsAesGcmKeyWrap())
			{
				// The GCM variant needs both the init vector and the tag from the header, else 105
				// is thrown; an EdiException from jF becomes 115 carrying the inner message.
				byte[] iv = ((JoseHeaderBase)o.n).GetInitVector();
				if (iv == null || iv.Length == 0)
					throw new EdiException(105, "Error decrypting: The IV header is not present.");

				byte[] e = ((JoseHeaderBase)o.n).GetAuthTag();
				if (e == null || e.Length == 0)
					throw new EdiException(105, "Error decrypting: The tag header is not present.");

				AesCipher gcm = new AesCipher(null, new object());
				gcm.b(6);
				gcm.c(i);
				gcm.n(iv);
				gcm.Yw(e);
				gcm.Yt(null);
				gcm.G(128);
				gcm.w(o.f.P());

				try
				{
					gcm.jF();
					pw.dRp(gcm.H());
				}
				catch (EdiException ex)
				{
					TextBuffer ty = new TextBuffer();
					ty.dRu("Error decrypting: ");
					ty.dRu(EdiException.j(ex));
					throw new EdiException(115, ty.y());
				}
			}
			else
			{
				// Plain key wrap unwraps f under key i; any exception becomes 115.
				AesKeyWrap unwrap = new AesKeyWrap();
				try
				{
					pw.dRp(unwrap.e(i, o.f.P(), 0, o.f.j()));
				}
				catch (Exception ex)
				{
					throw new EdiException(ex, 115, "Error decrypting: Failed to unwrap AES key.");
				}
			}

			ContentCipher es = new ContentCipher();
			byte[] bytes = es.n(pw.P(), o);
			return bytes;
		}

		private static void CheckKeySize(byte[] i, EncryptionContext o)
		{
			int j = o.n.GetKeyAlgorithmCode();
			int k;

			// Codes 3 and 11 give 128 bits, 4 and 12 give 192, and every other code gives 256; the
			// key array must be that many bits divided by 8. Example: code 4 with a 16-byte key
			// fails, because 192 / 8 = 24.
			if (j == 3 || j == 11)
			{
				k = 128;
			}
			else if (j == 4 || j == 12)
			{
				k = 192;
			}
			else
			{
				k = 256;
			}

			// A null key also throws 106.
			if (i == null || i.Length != k / 8)
			{
				throw new EdiException(106, "Invalid key size.");
			}
		}

		private static void EncryptWithPassword(string i, int j, byte[] b, EncryptionContext o)
		{
			TextBuffer pw = new TextBuffer();
			TextBuffer et1 = new TextBuffer();
			TextBuffer e = new TextBuffer();
			// pw is filled by AppendInt32 with saltLength, used as the salt for derivation and
			// stored in the header through SetAuthTag; ParseHeader stores the p2s value through
			// the same setter.
			JoseEncodingHelper.AppendInt32(pw, j);
			DerivePasswordKey(i, pw.P(), o.n.GetP2c(), o, et1);
			o.n.SetAuthTag(pw.P());
			// e, filled by AppendInt32 with the header key size, is wrapped under the derived
			// bytes into f and passed to ContentCipher.A; wrap failures become 114.
			JoseEncodingHelper.AppendInt32(e, o.n.GetKeySize());
			AesKeyWrap wrap = new AesKeyWrap();
			try
			{
				o.f.dRp(wrap.P(et1.P(), e.P(), 0, e.j()));
			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 114, "Error encrypting: Failed to wrap key with AESKeyWrap.");
			}

			ContentCipher es = new ContentCipher();
			es.A(e.P(), b, o);
		}

		private static byte[] DecryptWithPassword(string i, EncryptionContext o)
		{
			// p2c must be positive and the bytes from GetKeyId must be non-empty, else 105 is
			// thrown.
			int j = o.n.GetP2c();
			if (j <= 0)
				throw new EdiException(105, "Error decrypting: The p2c header is not present.");

			byte[] k = o.n.GetKeyId();
			if (k == null || k.Length <= 0)
				throw new EdiException(105, "Error decrypting: The p2s header is not present.");

			TextBuffer et1 = new TextBuffer();
			// The header's salt and count feed the same derivation as encryption; the unwrapped f
			// goes to ContentCipher.n, and unwrap failures become 115.
			DerivePasswordKey(i, k, j, o, et1);

			AesKeyWrap unwrap = new AesKeyWrap();
			byte[] et2;
			try
			{
				et2 = unwrap.e(et1.P(), o.f.P(), 0, o.f.j());
			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 115, "Error decrypting: Failed to unwrap key with AESKeyWrap");
			}

			ContentCipher es = new ContentCipher();
			byte[] bytes = es.n(et2, o);
			return bytes;
		}

		private static void DerivePasswordKey(string i, byte[] j, int k, EncryptionContext o, TextBuffer e)
		{
			TextBuffer c = new TextBuffer();

			// The salt c is built from ByteConverter.sg of ClearPemLines, then dTm(0), then the
			// bytes of j.
			string pw = o.n.ClearPemLines();
			c.dRC(ByteConverter.sg(pw));
			c.dTm(0);
			c.w(j, j.Length);
			int kl;
			int pswAlgID = o.n.GetKeyAlgorithmCode();
			string algorithmTemp;
			// Code 14 selects hmacsha256 with 128 bits, 15 selects hmacsha384 with 192, and any
			// other code selects hmacsha512 with 256; kl / 8 is the length passed on. Example:
			// code 15 asks for 24 bytes.
			if (pswAlgID == 14)
			{ algorithmTemp = "hmacsha256"; kl = 128; }
			else if (pswAlgID == 15)
			{ algorithmTemp = "hmacsha384"; kl = 192; }
			else
			{ algorithmTemp = "hmacsha512"; kl = 256; }
			try
			{
				e.dRp(IntegerConverter.H(algorithmTemp, ByteConverter.sg(i), c.P(), k, kl / 8));
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				// A CryptographicException becomes 114 with an encrypting message, even when the
				// derivation runs during decryption.
				throw new EdiException(ex, 114, "Error encrypting: Failed to generate password with PBKDF2");
			}
		}

		private static void WriteUInt32BigEndian(uint i, byte[] b, int o)
		{
			// Most significant byte first; b needs at least o + 4 elements. Example: 192 gives 00
			// 00 00 C0.
			b[o] = (byte)((i >> 24) & 0xff);
			b[o + 1] = (byte)((i >> 16) & 0xff);
			b[o + 2] = (byte)((i >> 8) & 0xff);
			b[o + 3] = (byte)((i) & 0xff);
		}

		#endregion
	}
}
