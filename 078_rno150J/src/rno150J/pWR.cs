/*
 * Exception that carries an integer severity with its message; o returns the severity.
 */
using System;
namespace rno150J
{
	internal class pWR:System.Exception
	{
		private int m_severity;

		public pWR(int mSev, string messageSev):base(messageSev)
		{
			m_severity = mSev;
		}

		public int o()
		{
			return m_severity;
		}
	}
}
