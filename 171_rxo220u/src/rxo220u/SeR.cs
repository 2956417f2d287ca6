/*
 * Wraps an AQA component for SeI with a smaller surface than SeO. Only one entry getter is
 * offered, reading x() from the AhS items in R(). Setters and operations rethrow Adl as AtZ. The
 * callbacks forward to AII only when the settings are non-null.
 */
using System;

namespace rxo220u
{
	internal class SeR : See, SeI, IDisposable
	{
		/// <summary>
		/// Null after Dispose; the other members use it without a null check.
		/// </summary>
		private AQA m_eventSource = null;
		private AII m_connectionSettings = null;

		public SeR() : this(null)
		{
		}

		public SeR(AII connectionSettings) : this(connectionSettings, null)
		{
		}

		public SeR(AII connectionSettings, object owner)
		{
			m_connectionSettings = connectionSettings;

			try
			{
				// The owner defaults to this; m starts false, and Y(bool) can change it later. An
				// Adl from any default is swallowed.
				m_eventSource = new AQA(this, owner == null ? this : owner);
				m_eventSource.sLM(string.Empty);
				m_eventSource.h(string.Empty);
				m_eventSource.C(string.Empty);
				m_eventSource.n(true);
				m_eventSource.x(true);
				m_eventSource.m(false);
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

		public void cZ(string value)
		{
			try
			{
				m_eventSource.C(value);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		/// <summary>
		/// BQ and cg read R() directly, so counts and names reflect AQA's current list without any
		/// wrapping of Adl.
		/// </summary>
		public int BQ()
		{
			int count = m_eventSource.R().Count;
			return count;
		}

		public string cg(int index)
		{
			string x = ((AhS)m_eventSource.R()[index]).x();
			return x;
		}

		public void Y(bool value)
		{
			try
			{
				m_eventSource.m(value);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void cX(string value)
		{
			try
			{
				m_eventSource.p(value);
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
				m_eventSource.sse();
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		/// <summary>
		/// ee maps to H, BL to R, sL to g, eN to e and Wv to V on AII.
		/// </summary>
		public virtual void ee(int index, bool[] attributes)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.H(index, attributes);
			}
		}

		public virtual void BL(int index)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.R(index);
			}
		}

		public virtual void sL(string query, int index, int count, string name, bool[] flags)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.g(query, index, count, name, flags);
			}
		}

		public virtual void eN(string[] values, bool[] flags)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.e(values, flags);
			}
		}

		public virtual void Wv(byte[] data, string name, long offset, int length)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.V(data, name, offset, length);
			}
		}
	}
}
