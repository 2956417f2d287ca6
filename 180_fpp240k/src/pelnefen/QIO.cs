/*
 * Base for token exchange steps: Y stores a QrQ credential set and C hands it to subclasses, which
 * implement tw. The static d factory picks the concrete step.
 */
using pelnefen;
using System;

namespace pelnefen
{
	internal abstract class QIO
	{
		private QrQ credentials;

		/// <summary>
		/// Returns a fresh QIB when FeQ.Q(mechanism, mechanism) holds. Otherwise it throws, so
		/// callers never receive null.
		/// </summary>
		public static QIO d(string mechanism)
		{
			bool flag = !FeQ.Q(mechanism, mechanism);
			QIO result;
			if (!flag)
			{
				result = new QIB();
			}
			else
			{
				Exception ex = new Exception("Not supported GSS authentication");
				throw ex;
			}
			return result;
		}

		public void Y(QrQ value)
		{
			credentials = value;
		}

		public QrQ C()
		{
			QrQ result = credentials;
			return result;
		}

		public abstract byte[] tw(byte[] token);

		protected QIO()
		{
		}
	}
}
