/*
 * Base exception that carries an int code next to the message. Every constructor chains to the
 * (inner, code, message) form, and static helpers derive a code and message from any Exception.
 */
using System;
using System.Net.Sockets;


namespace QbXmlRequests
{
	internal class QbSdkException : Exception
	{

		public static string MessageOf(Exception exception)
		{
			return exception.Message;
		}

		public static int CodeOf(Exception exception)
		{
			return QbSdkException.ResolveCode(exception);
		}

		/// <summary>
		/// The code comes from GetCode for a QbSdkException and from ErrorCode for a
		/// SocketException; anything else, including null, gives 700.
		/// </summary>
		private static int ResolveCode(Exception exception)
		{
			int code;
			bool isOther = !(exception is QbSdkException);
			if (!isOther)
			{
				code = ((QbSdkException)exception).GetCode();
			}
			else
			{
				isOther = !(exception is SocketException);
				if (!isOther)
				{
					code = ((SocketException)exception).ErrorCode;
				}
				else
				{
					code = 700;
				}
			}
			return code;
		}

		private static string ResolveMessage(Exception exception)
		{
			string message;
			bool isOther = !(exception is QbSdkException);
			if (!isOther)
			{
				message = ((QbSdkException)exception).GetMessage();
			}
			else
			{
				// Exceptions from outside the library get a "System error: " prefix before their
				// own message.
				message = "System error: " + QbSdkException.MessageOf(exception);
			}
			return message;
		}

		private int code = 0;

		public QbSdkException(Exception inner, int code, string message) : base(message, inner)
		{
			this.code = code;
		}

		public QbSdkException(int code, string message) : this(null, code, message)
		{
		}

		/// <summary>
		/// A message-only exception gets code 0.
		/// </summary>
		public QbSdkException(string message) : this(0, message)
		{
		}

		public QbSdkException(Exception inner, string message) : this(inner, QbSdkException.ResolveCode(inner), message)
		{
		}

		public QbSdkException(Exception inner) : this(inner, QbSdkException.ResolveMessage(inner))
		{
		}

		public virtual int GetCode()
		{
			return this.code;
		}

		public virtual string GetMessage()
		{
			return base.Message;
		}
	}
}
