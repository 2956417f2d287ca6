/*
 * Wraps an AXO component for SeI, applying defaults at construction and rethrowing Adl as AtZ from
 * setters and operations. There is no entry list here; O returns a single value from h(). The
 * callbacks forward to AIA only when the settings are non-null.
 */
using System;

namespace rxo220u
{
	internal class Seu : SeG, SeI, IDisposable
	{
		private AXO m_eventSource = null;
		private AIA m_connectionSettings = null;

		public Seu() : this(null)
		{
		}

		public Seu(AIA connectionSettings) : this(connectionSettings, null)
		{
		}

		public Seu(AIA connectionSettings, object owner)
		{
			m_connectionSettings = connectionSettings;
			try
			{
				// The owner defaults to this; an Adl from any default is swallowed, leaving the
				// defaults after it unset.
				m_eventSource = new AXO(this, owner == null ? this : owner);
				m_eventSource.sLM(string.Empty);
				m_eventSource.b(4);
				m_eventSource.A(0);
				m_eventSource.w(string.Empty);
				m_eventSource.i(string.Empty);
				m_eventSource.b(string.Empty);
			}
			catch (Adl)
			{
			}
		}

		public void Dispose()
		{
			if (m_eventSource != null)
			{
				m_eventSource.Dispose();
				m_eventSource = null;
			}
		}

		public void cQ(string value)
		{
			try
			{
				m_eventSource.sLM(value);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		/// <summary>
		/// Here cZ sets w on AXO, where SeO and SeR set C.
		/// </summary>
		public void cZ(string value)
		{
			try
			{
				m_eventSource.w(value);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		/// <summary>
		/// O does not catch Adl, unlike the other members.
		/// </summary>
		public string O()
		{
			string x = m_eventSource.h();
			return x;
		}

		public void K()
		{
			try
			{
				m_eventSource.m();
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void BP()
		{
			try
			{
				m_eventSource.O();
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		/// <summary>
		/// ee maps to n, BL to x, sL to V, eN to u and Wv to U on AIA.
		/// </summary>
		public virtual void ee(int index, bool[] attributes)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.n(index, attributes);
			}
		}

		public virtual void BL(int index)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.x(index);
			}
		}

		public virtual void sL(string query, int index, int count, string name, bool[] flags)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.V(query, index, count, name, flags);
			}
		}

		public virtual void eN(string[] values, bool[] flags)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.u(values, flags);
			}
		}

		public virtual void Wv(byte[] data, string name, long offset, int length)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.U(data, name, offset, length);
			}
		}
	}
}
