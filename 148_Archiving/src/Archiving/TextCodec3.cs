/*
 * Wraps a Base64Codec behind a flat API in which each public member forwards to one codec call.
 * Setters and actions rethrow EdiException as ClientException, while getters pass straight
 * through. The constructor seeds every configurable value, so a new instance reports defined
 * settings before any setter runs. Encoding codes and names are converted by two switch tables
 * that must stay in step, and the optional listener receives status and code notices. Dispose
 * releases the codec once and ignores later calls.
 */
using System;
using Archiving;

namespace Archiving {
	internal class TextCodec3 : CodecBase, IDisposable {
		public TextCodec3() : this(null) {}

		public TextCodec3(CodecListener listener) : this(listener, null) {}
		/// <summary>
		/// Created by the constructor and cleared by Dispose; every other member forwards to it.
		/// </summary>
		private Base64Codec codec = null;
		private CodecListener listener = null;

		public TextCodec3(CodecListener listener, object owner) {
			this.listener = listener;
			// An EdiException from these steps is discarded; if the Base64Codec constructor itself
			// throws, codec stays null.
			try {
				// Passes itself as the first argument, and also as the owner when none is given.
				this.codec = new Base64Codec(this, (owner == null) ? this : owner);
				// Seeds r, L and D with empty strings, the encoding with 0 (UUENCODE in
				// GetEncodingName), oj with "0755", c with false and K with 1; the matching
				// setters later replace these.
				this.codec.r("");
				this.codec.L("");
				this.codec.D("");
				this.codec.f(0);
				this.codec.oj("0755");
				this.codec.c(false);
				this.codec.K(1);
			}
			catch (EdiException) {}
		}


		public void Dispose() {
			global::System.Boolean released = (codec == null);
			if(!released) {
				this.codec.Dispose();
				this.codec = null;
			}
		}


		/// <summary>
		/// The codec overloads by arity: f() here returns bytes while f(int) sets the encoding, and
		/// D(string) sets the separator while D() is what Finish calls.
		/// </summary>
		public virtual byte[] GetBytes() {
			byte[] ret = this.codec.f();

			return ret;
		}


		public virtual void SetBytes(byte[] value) {
			try {
				this.codec.j(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void SetBytesRange(byte[] value, int start, int length) {
			try {
				this.codec.j(ByteConverter.BQ(value, start, length));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// TextCodec2.V receives the text and the codec's ov() value, and its result is stored
		/// through j, as SetBytes would store it.
		/// </summary>
		public virtual void SetText(global::System.String value) {
			try {
				this.codec.j(TextCodec2.V(value, this.codec.ov()));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual global::System.String GetText() {
			global::System.String ret = this.codec.A();

			return ret;
		}


		public virtual void SetCharset(global::System.String value) {
			try {
				this.codec.r(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual byte[] GetRawBytes() {
			byte[] ret = this.codec.q();

			return ret;
		}


		public virtual void SetRawBytes(byte[] value) {
			try {
				this.codec.n(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void SetRawBytesRange(byte[] value, int start, int length) {
			try {
				this.codec.n(ByteConverter.BQ(value, start, length));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Same conversion as SetText, but the result is stored through n, the member SetRawBytes
		/// uses.
		/// </summary>
		public virtual void SetRawText(global::System.String value) {
			try {
				this.codec.n(TextCodec2.V(value, this.codec.ov()));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual global::System.String GetRawText() {
			global::System.String ret = this.codec.b();

			return ret;
		}


		public virtual void SetSubject(global::System.String value) {
			try {
				this.codec.L(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual int GetLineLength() {
			int ret = this.codec.lZ();

			return ret;
		}


		public virtual global::System.String GetSeparator() {
			global::System.String ret = this.codec.y();

			return ret;
		}


		public virtual void SetSeparator(global::System.String value) {
			try {
				this.codec.D(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual int GetEncoding() {
			int ret = this.codec.lX();

			return ret;
		}


		/// <summary>
		/// Codes 0 to 16 map to names; any other, such as 17, throws an EdiException that the catch
		/// rewraps as ClientException.
		/// </summary>
		public virtual global::System.String GetEncodingName() {
			global::System.String ret = null;
			try {
				int encoding = GetEncoding();
				switch(encoding) {
					case 0:
						ret = "UUENCODE";
						break;
					case 1:
						ret = "BASE_64";
						break;
					case 2:
						ret = "QP";
						break;
					case 3:
						ret = "URL";
						break;
					case 4:
						ret = "JIS";
						break;
					case 5:
						ret = "YENCODE";
						break;
					case 6:
						ret = "MD5HASH";
						break;
					case 7:
						ret = "SHA1HASH";
						break;
					case 8:
						ret = "HEX";
						break;
					case 9:
						ret = "HTML";
						break;
					case 10:
						ret = "HMAC";
						break;
					case 11:
						ret = "UTF8";
						break;
					case 12:
						ret = "UTF7";
						break;
					case 13:
						ret = "BASE_32";
						break;
					case 14:
						ret = "BASE_64URL";
						break;
					case 15:
						ret = "SHA256HASH";
						break;
					case 16:
						ret = "PUNYCODE";
						break;
					default:
						throw new EdiException("The Enum value '" + encoding + "' is invalid.");
				}
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}

			return ret;
		}


		public virtual void SetEncoding(int encoding) {
			try {
				this.codec.f(encoding);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Case-insensitive inverse of GetEncodingName, so "base_64" gives 1; null is rejected
		/// first because ToUpper cannot be called on it.
		/// </summary>
		public virtual void SetEncoding(global::System.String encoding) {
			try {
				global::System.Boolean isNull = (encoding == null);
				if(isNull) {
					throw new EdiException("The Enum string value can't be null.");
				}

				switch(encoding.ToUpper()) {
					case "UUENCODE":
						SetEncoding(0);
						break;

					case "BASE_64":
						SetEncoding(1);
						break;

					case "QP":
						SetEncoding(2);
						break;

					case "URL":
						SetEncoding(3);
						break;

					case "JIS":
						SetEncoding(4);
						break;

					case "YENCODE":
						SetEncoding(5);
						break;

					case "MD5HASH":
						SetEncoding(6);
						break;

					case "SHA1HASH":
						SetEncoding(7);
						break;

					case "HEX":
						SetEncoding(8);
						break;

					case "HTML":
						SetEncoding(9);
						break;

					case "HMAC":
						SetEncoding(10);
						break;

					case "UTF8":
						SetEncoding(11);
						break;

					case "UTF7":
						SetEncoding(12);
						break;

					case "BASE_32":
						SetEncoding(13);
						break;

					case "BASE_64URL":
						SetEncoding(14);
						break;

					case "SHA256HASH":
						SetEncoding(15);
						break;

					case "PUNYCODE":
						SetEncoding(16);
						break;

					default:
						throw new EdiException("The Enum string value '" + encoding + "' is invalid.");
				}
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual global::System.String GetPermissions() {
			global::System.String ret = this.codec.lt();

			return ret;
		}


		public virtual void SetPermissions(global::System.String value) {
			try {
				this.codec.oj(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual bool IsEnabled() {
			bool ret = this.codec.Z();

			return ret;
		}


		public virtual void SetEnabled(bool value) {
			try {
				this.codec.c(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual int GetLevel() {
			int ret = this.codec.t();

			return ret;
		}


		public virtual void SetLevel(int value) {
			try {
				this.codec.K(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual global::System.String ProcessText(global::System.String value) {
			try {
				return this.codec.ddB(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void Initialize() {
			try {
				this.codec.G();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void Flush() {
			try {
				this.codec.O();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void Commit() {
			try {
				this.codec.s();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void Finish() {
			try {
				this.codec.D();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// The Stream is cast to NativeStream, so any other Stream type fails with
		/// InvalidCastException, which passes through unconverted because the catch only handles
		/// EdiException.
		/// </summary>
		public virtual void LoadFromStream(System.IO.Stream stream) {
			try {
				this.codec.w((NativeStream)stream);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Uses the same NativeStream cast as LoadFromStream, with the same effect for other Stream
		/// types.
		/// </summary>
		public virtual void SaveToStream(System.IO.Stream stream) {
			try {
				this.codec.X((NativeStream)stream);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Both notify methods forward only when a listener was supplied; otherwise the notice is
		/// dropped.
		/// </summary>
		public virtual void NotifyStatus(int code, global::System.String message) {
			if (this.listener != null) {
				this.listener.l(code, message);
			}
		}


		public virtual void NotifyCode(int code) {
			if (this.listener != null) {
				this.listener.f(code);
			}
		}

	}
}
