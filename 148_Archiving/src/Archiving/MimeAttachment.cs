namespace Archiving
{
	/// Описывает MIME-приложение SOAP-сообщения.
	internal sealed class MimeAttachment : ClaimBase
	{
		private const string ContentSignatureTransform = "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform";

		private const string CompleteSignatureTransform = "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform";

		/// Описание (заголовок) приложения.
		private TextBuffer description = new TextBuffer();
		
		/// Атрибут Content-Disposition.
		private TextBuffer disposition = new TextBuffer();
		
		/// Идентификатор приложения (Content-ID).
		private TextBuffer contentId = new TextBuffer();
		
		/// Расположение (Content-Location).
		private TextBuffer location = new TextBuffer();
		
		/// Формат данных (тип приложения).
		private TextBuffer contentType = new TextBuffer();

		/// Имя (параметр name).
		private TextBuffer name = new TextBuffer();
		
		/// Имя файла исходного приложения.
		private TextBuffer fileName = new TextBuffer();

		private TextBuffer partId = new TextBuffer();

		/// Режим кодирования содержимого.
		private int encodingMode = -1;
		
		/// Алгоритм дайджеста.
		private TextBuffer hashAlgorithm = new TextBuffer();
		
		/// Трансформация подписи.
		private TextBuffer transform = new TextBuffer();

		/// Профиль SwA.
		private TextBuffer profile = new TextBuffer();

		/// Флаг подписи.
		private bool signed = false;
		
		/// Путь к источнику.
		private TextBuffer sourcePath = new TextBuffer();
		
		/// Поток-источник (входной).
		private SpillBuffer currentStream = null;
		
		/// Поток после шифрования.
		private SpillBuffer encryptedStream = null;
		
		/// Поток после упаковки (кодирования).
		private SpillBuffer encodedStream = null;

		/// Поток, определенный извне.
		private NativeStream outerStream = null;
		
		/// Флаг закрытия внешнего потока.
		private bool autoDispose = true;

		private NativeStream baseStream = null;

		/// Флаг шифрования.
		private bool encrypted = false;

		private bool readable = true;

		private bool frozen = false;

		private TextBuffer rawHeader = new TextBuffer();
		
		/// Заголовки части.
		private TextBuffer headerBytes = new TextBuffer();

		/// Кол-во прочитанных байт.
		private long readPosition = 0;

		private NativeStream readStream = null;

		private TextBuffer tag = new TextBuffer();

		private bool writeStarted = false;
		private bool quoteParameters = true;

		/// Конструктор
		public MimeAttachment()
		{
			// Defaults are content-only transform, content-only profile and sha256, so a part can
			// be digested without any setter being called first.
			SetTransformKind(0);
			this.profile.dRo("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only");
			hashAlgorithm.dRo("sha256");
		}
		
		/// Конструктор. Задает имя приложения.
		/// @param a Имя приложения.
		public MimeAttachment(string a)
			: this()
		{
			this.rawHeader.dRo(a);
		}

		/// Начинает запись: задает путь к источнику.
		/// @param a Путь к источнику.
		public void BeginWrite(string a)
		{
			// Only the first call takes effect. Later calls keep the first source path and the
			// stream built from it.
			if (writeStarted)
			{
				return;
			}
			writeStarted = true;
			sourcePath.dRo(a);
			// With a header name set, the input stream is built from that name and the source path
			// is attached to it. Otherwise the stream is built from the source path alone.
			if (this.rawHeader.j() > 0)
			{
				// Инициализируем входной поток
				currentStream = new SpillBuffer(this.rawHeader.ToString());
				currentStream.AddSourcePath(sourcePath.y());
			}
			else
			{
				currentStream = new SpillBuffer(sourcePath.y(), "");
			}
		}

		/// Возвращает базовый поток.
		/// @return Базовый поток.
		public NativeStream GetBaseStream()
		{
			NativeStream a = baseStream;
			return a;
		}

		/// Задает базовый поток.
		/// @param a Базовый поток.
		public void SetBaseStream(NativeStream a)
		{
			baseStream = a;
		}

		/// Задает использование '"' при записи параметров имен файлов.
		/// @param a true: '"', false: без кавычек
		public void SetQuoteParameters(bool a)
		{
			quoteParameters = a;
		}

		/// Записывает описание приложения в буфер.
		/// @param a Буфер, куда записывается описание приложения.
		public void CopyContentDescription(TextBuffer a)
		{
			a.dTN(description);
		}

		/// Записывает атрибут Content-Disposition приложения в буфер.
		/// @param a Буфер, куда записывается атрибут Content-Disposition.
		public void CopyDisposition(TextBuffer a)
		{
			a.dTN(disposition);
		}

		/// Возвращает атрибут Content-Disposition приложения.
		/// @return Атрибут Content-Disposition приложения.
		public string GetDisposition()
		{
			string a = disposition.y();
			return a;
		}

		/// Задает атрибут Content-Disposition приложения.
		/// @param a Атрибут Content-Disposition приложения.
		public void SetDisposition(string a)
		{
			disposition.dRo(a);
		}

		/// Записывает имя файла (Content-Location) в буфер.
		/// @param a Буфер, куда записывается имя файла.
		public void CopyLocation(TextBuffer a)
		{
			a.dTN(location);
		}

		/// Возвращает имя файла (Content-Location).
		/// @return Имя файла (Content-Location).
		public string GetLocation()
		{
			string a = location.y();
			return a;
		}

		/// Задает имя файла (Content-Location).
		/// @param a Имя файла (Content-Location).
		public void SetLocation(string a)
		{
			location.dRo(a);
		}

		/// Записывает идентификатор (Content-ID) в буфер.
		/// @param a Буфер, куда записывается идентификатор.
		public void CopyContentId(TextBuffer a)
		{
			a.dTN(contentId);
		}

		/// Возвращает идентификатор (Content-ID).
		/// @return Идентификатор (Content-ID).
		public string GetContentId()
		{
			string a = contentId.y();
			return a;
		}

		/// Задает идентификатор (Content-ID).
		/// @param a Идентификатор (Content-ID).
		public void SetContentId(string a)
		{
			contentId.dRo(a);
		}

		/// Записывает формат данных (Content-Type) в буфер.
		/// @param a Буфер, куда записывается формат данных.
		public void CopyContentType(TextBuffer a)
		{
			a.dTN(contentType);
		}

		/// Возвращает формат данных (~Content-Type).
		/// @return Формат данных (~Content-Type).
		public string GetContentType()
		{
			string a = contentType.y();
			return a;
		}

		/// Задает формат данных (Content-Type).
		/// @param a Формат данных (Content-Type).
		public void SetContentType(string a)
		{
			contentType.dRo(a);
			headerBytes.D();
		}

		/// Задает имя приложения.
		/// @param a Имя приложения.
		public void AppendHeader(string a)
		{
			this.rawHeader.dRo(a);
		}

		/// Возвращает имя приложения.
		/// @return Имя приложения.
		public string GetRawHeader()
		{
			string a = this.rawHeader.y();
			return a;
		}

		/// Добавляет содержимое в буфер.
		/// @param a Буфер, куда записывается содержимое.
		public void WriteTo(ArrayComparer a)
		{
			// An outer stream, when set, takes priority over the current stream. Its bytes are
			// copied directly and nothing is loaded into the current stream.
			if (outerStream != null)
			{
				WsSecurityUtil.CopyStream(outerStream, a);
			}
			else
			{
				try
				{
					GetCurrentStream().CopyTo(a);
				}
				catch (System.IO.IOException anIOException)
				{
					// IO failures reach callers only as EdiException.
					throw new EdiException(anIOException);
				}
			}
		}

		/// Возвращает содержимое приложения.
		/// @return Содержимое приложения.
		public byte[] ToBytes()
		{
			ArrayComparer a = new ArrayComparer();
			this.WriteTo(a);
			byte[] xs = a.V();
			return xs;
		}

		/// Задает содержимое.
		/// @param a Содержимое.
		public void Write(byte[] a)
		{
			WriteRange(a, 0, a.Length);
		}

		/// Задает содержимое.
		/// @param a Содержимое.
		/// @param b Смещение в буфере.
		/// @param c Длина данных в буфере.
		public void WriteRange(byte[] a, int b, int c)
		{
			try
			{
				GetCurrentStream().AppendBytes(a, b, c);
			}
			catch (System.IO.IOException anIOException)
			{
				throw new EdiException(anIOException);
			}
		}

		/// Задает метку.
		/// @param a Метка.
		public void SetTag(string a)
		{
			this.tag.dRo(a);
		}

		/// Возвращает метку.
		/// @return Метка.
		public string GetTag()
		{
			string a = this.tag.y();
			return a;
		}

		/// Задает содержимое.
		/// @param a Содержимое.
		/// @param b Смещение в буфере.
		/// @param c Длина данных в буфере.
		public void WriteData(byte[] a, int b, int c)
		{
			// Writes straight into the encoded buffer and bypasses the current stream. A later
			// GetEncodedStream(true) then finds the buffer non-empty and does not re-encode.
			SpillBuffer d = GetEncodedStream(false);
			d.OpenWriter().kE(a, b, c);
		}

		/// Проверяет соответствие идентификатора приложения (Content-ID).
		/// @param a Идентификатор.
		/// @return true: совпадает, false: нет.
		public bool MatchesContentId(string a)
		{
			bool b;
			// Any id accepted by ByteConverter.wM matches every part.
			if (ByteConverter.wM(a))
			{
				b = true;
			}
			else
			{
				string d = contentId.y();
				// Both ids are wrapped in angle brackets when not already wrapped, so "abc" and
				// "<abc>" compare as equal.
				if (!d.StartsWith("<", System.StringComparison.Ordinal))
				{
					d = "<" + d + ">";
				}
				if (!a.StartsWith("<", System.StringComparison.Ordinal))
				{
					a = "<" + a + ">";
				}
				b = ByteConverter.av(d, a);
			}
			return b;
		}

		/// Добавляет атрибуты (MIME) приложения в буфер.
		/// @param a Буфер.
		public void WriteMimeHeaders(TextBuffer a)
		{
			TextBuffer b = new TextBuffer();
			CopyContentDescription(b);
			// The description is passed through MimeHeaderUtil.G before it is written. An empty
			// result writes no Content-Description line.
			b.dRo(MimeHeaderUtil.G(b.y()));
			if (b.j() > 0)
			{
				a.dRu("Content-Description: ");
				a.dRC(b.P());
				a.dRC(NewLine2.M);
			}
			TextBuffer d = new TextBuffer();
			CopyDisposition(d);
			if (d.j() > 0)
			{
				a.dRu("Content-Disposition: ");
				a.dRC(d.P());
				a.dRC(NewLine2.M);
			}
			TextBuffer d0 = new TextBuffer();
			CopyContentId(d0);
			if (d0.j() > 0)
			{
				// The id is bracketed here so the header always carries the "<id>" form, even when
				// it was stored bare.
				if (!d0.dTh("<") && !d0.dTg(">"))
				{
					TextBuffer d1 = new TextBuffer();
					d1.dRu("<");
					d1.dRu(d0.y());
					d1.dRu(">");
					d0.dTN(d1);
				}
				a.dRu("Content-ID: ");
				a.dRC(d0.P());
				a.dRC(NewLine2.M);
			}
			TextBuffer d2 = new TextBuffer();
			CopyLocation(d2);
			if (d2.j() > 0)
			{
				d2.dRo(MimeHeaderUtil.G(d2.y()));
				a.dRu("Content-Location: ");
				a.dRC(d2.P());
				a.dRC(NewLine2.M);
			}
			TextBuffer d3 = new TextBuffer();
			CopyContentType(d3);
			if (d3.j() > 0)
			{
				a.dRu("Content-Type: ");
				a.dRC(d3.P());
				a.dRC(NewLine2.M);
			}
		}

		/// Возвращает флаг подписи.
		/// @return Флаг подписи.
		public bool IsSigned()
		{
			bool a = signed;
			return a;
		}

		/// Задает флаг подписи.
		/// @param a Флаг подписи.
		public void SetSigned(bool a)
		{
			signed = a;
		}

		/// Задает алгоритм дайджеста.
		/// @param a Алгоритм дайджеста.
		public void AddHashAlgorithm(string a)
		{
			hashAlgorithm.dRo(a);
		}

		public void AddTransform(string a)
		{
			transform.dRo(a);
		}

		public string GetTransform()
		{
			string a = transform.y();
			return a;
		}

		/// Возвращает вид трансформации.
		/// @return 0: Attachment-Content-Signature-Transform, 1: Attachment-Complete-Signature-Transform.
		public int GetTransformKind()
		{
			int a;
			// Any transform other than the two known URIs reports kind 0, the content-only
			// transform.
			if (transform.dTW(ContentSignatureTransform))
			{
				a = 0;
			}
			else
			{
				if (transform.dTW(CompleteSignatureTransform))
				{
					a = 1;
				}
				else
				{
					a = 0;
				}
			}
			return a;
		}

		/// Задает вид трансформации.
		/// @param a 0: Attachment-Content-Signature-Transform, 1: Attachment-Complete-Signature-Transform.
		public void SetTransformKind(int a)
		{
			switch (a)
			{
			case 0:
				transform.dRo(ContentSignatureTransform);
				break;
			
			case 1:
				transform.dRo(CompleteSignatureTransform);
				break;
			
			// Unknown kinds fall back to the content-only transform rather than leaving the
			// previous value.
			default:
				transform.dRo(ContentSignatureTransform);
				break;
			}
		}

		/// Задает URI профиля.
		/// @param a URI профиля.
		public void SetProfile(string a)
		{
			this.profile.dRo(a);
		}

		/// Подготавливает содержимое по исходному потоку.
		/// @param a Признак загрузки внешнего потока.
		/// @param anInput Входной поток.
		/// @param anOutput Выходной поток.
		/// @param b Признак записи результата во входной поток.
		/// @return Поток содержимого.
		public NativeStream ApplyTransform(bool a, SpillBuffer anInput, ArrayComparer anOutput, bool b)
		{
			NativeStream b0 = null;
			SpillBuffer c = GetCurrentStream();
			if (a)
			{
				// The outer stream is pulled in only when the current stream is still empty, so
				// repeated calls do not append its bytes twice.
				if (this.GetOuterStream() != null && currentStream.IsEmpty())
				{
					LoadOuterStream();
				}
			}
			// Подготавливаем вход
			b0 = c.OpenReader();
			// The reader is opened before the rewind, and the non-XML path returns it unchanged.
			c.Rewind();
			// Для XML выполняем канонизацию
			if (IsXmlContentType(contentType.y()))
			{
				WsSecurityUtil.CopyStream(b0, anOutput);
				string d = WsSecurityUtil.BuildSignedXmlDefault(anOutput.I(), "", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
				// When b is true, the canonical text goes into anInput and the part's own stream
				// keeps the original bytes. When b is false, the canonical text is appended to the
				// current stream.
				if (b)
				{
					c.Rewind();
					anInput.Append(ByteConverter.sQ(d));
					// Подготавливаем вход
					anInput.Rewind();
					b0 = anInput.OpenReader();
				}
				else
				{
					c.Append(ByteConverter.sQ(d));
					// Подготавливаем вход
					c.Rewind();
					b0 = c.OpenReader();
				}
			}
			return b0;
		}

		/// Вычисляет хеш-код содержимого.
		/// @param a Хэш-код1
		/// @param b Признак загрузки внешнего потока.
		/// @param c Хэш-код2 (канонизированное содержимое).
		/// @param d Признак записи результата во входной поток.
		/// @return true/false.
		public bool ComputeSignatures(TextBuffer a, bool b, TextBuffer c, bool d)
		{
			if (b)
			{
				// The header block must exist before digesting. With the complete-signature
				// transform, the MIME headers are part of the digested data.
				BuildHeader();
			}
			// Входной
			SpillBuffer e = new SpillBuffer(sourcePath.y(), "");
			// Выходной
			ArrayComparer ts1 = new ArrayComparer();
			// Поток источник
			NativeStream dig = this.ApplyTransform(b, e, ts1, d);
			System.Security.Cryptography.HashAlgorithm hash1 = null;
			System.Security.Cryptography.HashAlgorithm hash2 = null;
			try
			{
				hash1 = CipherSizes.D(hashAlgorithm.y());
				// The second digest is computed only when the transform produced canonical XML
				// output. For non-XML parts, only the first digest is produced.
				if (ts1.w() > 0)
				{
					hash2 = CipherSizes.D(hashAlgorithm.y());
				}
				// Under the complete-signature transform, the MIME headers are fed to the hash
				// ahead of the content.
				if (transform.dTW(CompleteSignatureTransform))
				{
					TextBuffer content = new TextBuffer();
					WriteMimeHeaders(content);
					byte[] headerData = content.P();
					hash1.TransformBlock(headerData, 0, headerData.Length, null, 0);
					hash1.TransformBlock(AuthenticatorBase.eee, 0, AuthenticatorBase.eee.Length, null, 0);
					if (hash2 != null)
					{
						hash2.TransformBlock(headerData, 0, headerData.Length, null, 0);
						hash2.TransformBlock(AuthenticatorBase.eee, 0, AuthenticatorBase.eee.Length, null, 0);
					}
				}
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				return false;
			}
			try
			{
				hash1.ComputeHash(dig);
				if (hash2 != null)
				{
					hash2.ComputeHash(ts1.V());
				}
			}
			catch (System.Exception)
			{
				return false;
			}
			a.dRp(CipherSizes.O(hash1));
			// The second digest is written only when it exists and the caller supplied a buffer
			// for it.
			if (hash2 != null && c != null)
			{
				c.dRp(CipherSizes.O(hash2));
			}
			return true;
		}

		public void LoadFrom(MimePart d)
		{
			contentType.dRo(d.n());
			contentId.dRo(d.D());
			disposition.dRo(d.M());
			int a = 0;
			while (a < d.A().Count)
			{
				AttachmentItem c = (AttachmentItem)d.A()[a];
				// Header names are matched exactly with Equals, so only these spellings are
				// copied. Any other extra header is ignored.
				if (c.G().Equals("Content-Location"))
				{
					this.location.dRo(c.r());
				}
				else if (c.G().Equals("Content-Description"))
				{
					this.description.dRo(c.r());
				}
				a++;
			}
			partId.dRo(d.c());
			encodingMode = d.G();
			name.dRo(d.s());
			fileName.dRo(d.ddJ());
		}

		public void CopyPartId(TextBuffer d)
		{
			d.dTN(partId);
		}

		public string GetPartId()
		{
			string a = partId.y();
			return a;
		}

		public void SetEncodingMode(int a)
		{
			encodingMode = a;
		}

		public int GetEncodingMode()
		{
			int a = encodingMode;
			return a;
		}

		public SpillBuffer GetCurrentStream()
		{
			SpillBuffer a;
			// The current stream is created on first use from the source path. Writes before
			// BeginWrite therefore use an empty path.
			if (currentStream == null)
			{
				currentStream = new SpillBuffer(sourcePath.y(), "");
			}
			a = currentStream;
			return a;
		}

		public void SetCurrentStream(SpillBuffer a)
		{
			// The replaced stream is closed, so a caller must not keep using it. Passing the same
			// instance again leaves it open.
			if (currentStream != null && currentStream != a)
			{
				// Закрываем поток-источник
				currentStream.Close();
			}
			// Заполняем поток-источник (источник, входной поток)
			currentStream = a;
		}

		private void LoadOuterStream()
		{
			ArrayComparer c = new ArrayComparer();
			WsSecurityUtil.CopyStream(this.GetOuterStream(), c);
			currentStream.Append(c.V());
		}

		private SpillBuffer GetEncryptedStream()
		{
			SpillBuffer a;
			if (encryptedStream == null)
			{
				encryptedStream = new SpillBuffer(sourcePath.y(), "");
			}
			a = encryptedStream;
			return a;
		}

		private void EncodeStream()
		{
			NativeStream a = null;
			SpillBuffer b = GetEncryptedStream();
			// Encrypted content, when present, is encoded in preference to the plain content. This
			// is how Encrypt's output reaches CopyTo and ReadByte.
			if (!b.IsEmpty())
			{
				b.Rewind();
				a = b.OpenReader();
			}
			if (a == null)
			{
				// Входа нет, значит, подготавливаем из исходного потока.
				if (this.GetOuterStream() != null && GetCurrentStream().IsEmpty())
				{
					LoadOuterStream();
				}
				// Вход подготовлен
				currentStream.Rewind();
				a = currentStream.OpenReader();
			}
			NativeStream output = encodedStream.OpenWriter();
			encodedStream.PrepareForWrite();
			Base64Codec tag = new Base64Codec(null, new object());
			tag.w(a);
			tag.X(output);
			// Base64
			if (encodingMode == 2)
			{
				tag.f(1);
				tag.O();
				return;
			}
			byte[] bytes = new byte[4096];
			// Binary
			while (true)
			{
				int n = a.dgC(bytes);
				if (!(n > 0))
				{
					break;
				}
				output.kE(bytes, 0, n);
			}
		}

		/// <summary>
		/// This is the reverse of EncodeStream. It decodes the encoded buffer back into the current
		/// stream, using base64 for mode 2 and a plain copy otherwise. encodedStream must already
		/// exist.
		/// </summary>
		public void Finish()
		{
			encodedStream.Rewind();
			// Ввод подготовлен
			NativeStream s1 = encodedStream.OpenReader();
			// Готовим выходной поток
			NativeStream output = GetCurrentStream().OpenWriter();
			currentStream.PrepareForWrite();
			Base64Codec tag = new Base64Codec(null, new object());
			tag.w(s1);
			tag.X(output);
			// Base64
			int n = encodingMode;
			if (n == 2)
			{
				tag.f(1);
				tag.G();
				return;
			}
			byte[] bytes = new byte[4096];
			// Binary
			while (true)
			{
				n = s1.dgC(bytes);
				if (!(n > 0))
				{
					break;
				}
				output.kE(bytes, 0, n);
			}
		}

		private void BuildDisposition()
		{
			// Content-Disposition
			if (name.j() > 0 || fileName.j() > 0)
			{
				disposition.dRo("attachment");
				// name
				if (name.j() > 0)
				{
					if (quoteParameters)
					{
						disposition.dRu("; name=\"" + this.name.y() + "\"");
					}
					else
					{
						disposition.dRu("; name=" + this.name.y());
					}
				}
				// filename
				if (fileName.j() > 0)
				{
					if (quoteParameters)
					{
						disposition.dRu("; filename=\"" + this.fileName.y() + "\"");
					}
					else
					{
						disposition.dRu("; filename=" + this.fileName.y());
					}
				}
			}
		}

		private void BuildHeader()
		{
			// The header block is built once and then cached. Field changes made afterwards appear
			// only if the cache is emptied first.
			if (headerBytes.j() == 0)
			{
				// Именно Content-Disposition
				BuildDisposition();
				// Другие аттрибуты Mime
				WriteMimeHeaders(headerBytes);
				headerBytes.dRC(ByteConverter.sQ("Content-Transfer-Encoding: "));
				int n = encodingMode;
				if (n == 2)
				{
					headerBytes.dRC(ByteConverter.sQ("base64"));
				}
				else
				{
					headerBytes.dRC(ByteConverter.sQ("binary"));
				}
				headerBytes.dRC(NewLine2.M);
				// Two line breaks end the header block: one ends the transfer-encoding line and
				// the other leaves the blank line before the body.
				headerBytes.dRC(NewLine2.M);
			}
		}

		private SpillBuffer GetEncodedStream(bool a)
		{
			SpillBuffer b;
			if (encodedStream == null)
			{
				encodedStream = new SpillBuffer(sourcePath.y(), "");
			}
			// Encoding runs only while the buffer is empty, so content written through WriteData
			// is sent as written.
			if (a && encodedStream.IsEmpty())
			{
				EncodeStream();
			}
			b = encodedStream;
			return b;
		}

		public void CopyTo(NativeStream a)
		{
			BuildHeader();
			a.dgJ(headerBytes.P());
			// Получение потоков
			SpillBuffer b = GetEncodedStream(true);
			byte[] c = new byte[4096];
			b.Rewind();
			NativeStream dig = b.OpenReader();
			while (true)
			{
				int ii1 = dig.dgC(c);
				if (!(ii1 > 0))
				{
					break;
				}
				a.kE(c, 0, ii1);
			}
			// The encoded buffer is closed after one copy. A second CopyTo on the same part relies
			// on GetEncodedStream refilling it.
			b.Close();
		}

		public int ReadByte()
		{
			BuildHeader();
			int r;
			// Positions 0 to H-1 return header bytes, where H is the header length. Reaching H
			// opens the encoded content. With H = 120, read 121 (position 120) opens the reader
			// and returns the first content byte, and -1 follows once the reader is exhausted.
			if (readPosition >= 0 && readPosition < headerBytes.j())
			{
				r = headerBytes.P()[(int)readPosition];
				readPosition++;
				return r;
			}
			else
			{
				if (readPosition == headerBytes.j())
				{
					// Получение потоков
					SpillBuffer b = GetEncodedStream(true);
					// Заворачиваем в поток
					b.Rewind();
					readStream = b.OpenReader();
				}
				readPosition++;
				if (readStream != null)
				{
					r = readStream.dmz();
				}
				else
				{
					r = -1;
				}
				return r;
			}
		}

		public void Decrypt(ByteBuffer a, string b, TextBuffer c)
		{
			if (encryptedStream != null)
			{
				encryptedStream.Close();
			}
			// The current stream becomes the ciphertext source. Any earlier encrypted buffer is
			// closed first, so it is not leaked.
			encryptedStream = currentStream;
			encryptedStream.Rewind();
			SpillBuffer e = new SpillBuffer(sourcePath.y(), "");
			try
			{
				WsSecurityUtil.EncryptStream(encryptedStream.OpenReader(), e.OpenWriter(), b, a);
			}
			catch (System.Exception afe)
			{
				e.Close();
				throw new EdiException(afe);
			}
			// Under the Attachment-Complete profile, the decrypted data starts with its own MIME
			// headers. These are parsed back into this part before the content is taken.
			if (this.profile.dTW("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete"))
			{
				// Разбор заголовков расшифрованного приложения
				e.Rewind();
				try
				{
					BoundaryReadStream vkx = new BoundaryReadStream(e.OpenReader(), NewLine2.A);
					vkx.SetBoundaryCheck(false);
					vkx.SetDelimiter(NewLine2.A);
					byte[] bs = vkx.ReadAllBytes();
					ITextDecoder taw = new ITextDecoder(false);
					if (bs == null || !WsSecurityUtil.ProcessReferenceTransforms(this, bs, taw))
					{
						throw new EdiException(1224, "Cannot parse the decrypted attachment heaaders.");
					}
					try
					{
						// Старый поток
						SpillBuffer vyN = encodedStream;
						// Обновляем его
						encodedStream = new SpillBuffer(sourcePath.y(), "");
						// Вносим изменения
						WsseSoapMessage.WriteMimePart(this, vkx, c);
						currentStream = encodedStream;
						// Возвращаем старый поток
						encodedStream = vyN;
					}
					catch (System.IO.IOException)
					{
						throw new EdiException(1224, "Cannot parse the decrypted attachment content.");
					}
				}
				finally
				{
					e.Close();
				}
			}
			else
			{
				// For content-only parts, the decrypted bytes directly become the current stream.
				this.currentStream = e;
			}
		}

		public void Encrypt(ByteBuffer a, string d)
		{
			// Like ApplyTransform, this loads the outer stream only into an empty current stream.
			// currentStream must be non-null here, since this method does not create it.
			if (this.GetOuterStream() != null && currentStream.IsEmpty())
			{
				LoadOuterStream();
			}
			currentStream.Rewind();
			NativeStream d0 = currentStream.OpenReader();
			NativeStream dig = GetEncryptedStream().OpenWriter();
			WsSecurityUtil.DecryptStream(d0, dig, d, a);
		}

		public bool IsEncrypted()
		{
			bool a = encrypted;
			return a;
		}

		public void SetEncrypted(bool a)
		{
			encrypted = a;
		}

		public bool IsReadable()
		{
			bool a = readable;
			return a;
		}

		public void SetFrozen(bool a)
		{
			frozen = a;
		}

		/// Возвращает поток, определенный извне.
		/// @return Поток, определенный извне.
		public NativeStream GetOuterStream()
		{
			NativeStream a = outerStream;
			return a;
		}

		/// Задает поток, определенный извне.
		/// @param a Поток, определенный извне.
		public void SetOuterStream(NativeStream a)
		{
			outerStream = a;
		}

		public void WriteBytes(byte[] a)
		{
			GetCurrentStream().Append(a);
		}

		public void WriteBuffer(ArrayComparer a)
		{
			GetCurrentStream().CopyTo(a);
		}

		public void ReleaseOuter()
		{
			// Ничего не делаем
			if (autoDispose == false)
			{
				return;
			}
			if (outerStream != null)
			{
				// Закрываем поток (если открыт).
				try
				{
					outerStream.ddm();
				}
				catch (System.IO.IOException)
				{
				}
			}
			// Отмечаем, что все закрыто (собственно говоря).
			outerStream = null;
		}

		/// Преобразовывает в текст (читаемый вид).
		/// @return Идентификатор и тип приложения в текстовом виде.
		public override string ToString()
		{
			string a = contentId.y() + ":" + contentType.y();
			return a;
		}

		public void CloseStreams()
		{
			if (currentStream != null)
			{
				currentStream.Close();
			}

			if (encryptedStream != null)
			{
				encryptedStream.Close();
			}
			if (encodedStream != null)
			{
				encodedStream.Close();
			}

			this.ReleaseOuter();
		}

		public void CopyName(TextBuffer d)
		{
			d.dTN(name);
		}

		public string GetName()
		{
			string a = name.y();
			return a;
		}

		public void SetName(string a)
		{
			name.dRo(a);
		}

		public void CopyFileName(TextBuffer d)
		{
			d.dTN(fileName);
		}

		public string GetFileName()
		{
			string a = fileName.y();
			return a;
		}

		public void SetFileName(string a)
		{
			fileName.dRo(a);
		}

		public static bool IsXmlContentType(string a)
		{
			// XML detection accepts only these two exact media types as compared by
			// ByteConverter.av. Types with parameters or other XML types do not take the
			// canonicalization path.
			bool ii1 = ByteConverter.av(a, "text/xml") || ByteConverter.av(a, "application/xml");
			return ii1;
		}

		public void SetAutoDispose(bool a)
		{
			autoDispose = a;
		}
	}
}
