/*
 * An exception that carries an integer code alongside its message and an optional inner exception.
 * When it wraps another exception, it keeps that exception's code if it is itself a WWf and
 * otherwise uses 700. The message then comes from pO.Fh.
 */
using System;



using  rxo220u;

namespace rxo220u
{
	/// <summary>
	/// Exception raised by the spreadsheet reader.
	/// </summary>
	internal class WWf : Exception {
		private static int GetCode(Exception ex) {
			return (ex is WWf)? ((WWf) ex).b() : 700;
		}
		private static string GetMessage(Exception ex) {
			return pO.Fh(ex);
		}
		private int code = 0;
		public WWf(Exception inner, int errorCode, string message) : base(message, inner) {
			code = errorCode;
		}
		public WWf(int errorCode, string message) : this(null, errorCode, message) {
		}
		public WWf(Exception inner, string message) : this(inner, GetCode(inner), message) {
		}
		public WWf(Exception inner) : this(inner, GetMessage(inner)) {
		}
		public int b() {
			return code;
		}
	}
}
