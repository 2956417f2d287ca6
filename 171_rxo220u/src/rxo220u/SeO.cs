/*
 * Wraps an AXk component behind the SeI interface. Setters and operations forward to AXk and
 * rethrow any Adl as AtZ. Index-based members read or write the Ahp items in AXk's w() list, which
 * d clears and l extends by one. The virtual callback methods pass their arguments on to the WYc
 * settings, and they do nothing while those settings are null.
 */
using System;
using System.IO;

namespace rxo220u
{
	internal class SeO : Sef, SeI, IDisposable
	{
		/// <summary>
		/// Null after Dispose; every member but Dispose dereferences it without a check.
		/// </summary>
		private AXk m_eventSource = null;
		/// <summary>
		/// May be null, which makes each callback a no-op; T(WYc) can replace it after
		/// construction.
		/// </summary>
		private WYc m_connectionSettings = null;

		public SeO() : this((WYc) null)
		{
		}

		public SeO(WYc connectionSettings) : this(connectionSettings, null)
		{
		}

		public SeO(WYc connectionSettings, object owner)
		{
			m_connectionSettings = connectionSettings;
			try
			{
				// The owner defaults to this instance; the defaults below are applied in order,
				// and an Adl from any of them is swallowed, so later defaults may be left unset.
				m_eventSource = new AXk(this, owner == null ? this : owner);
				m_eventSource.sLM(string.Empty);
				((AQY) m_eventSource).b(4);
				m_eventSource.n(0);
				m_eventSource.x(0);
				m_eventSource.h(string.Empty);
				m_eventSource.C(string.Empty);
				((AQJ) m_eventSource).n(true);
				m_eventSource.Y(string.Empty);
				((AQJ) m_eventSource).x(true);
				m_eventSource.R(string.Empty);
			}
			catch (Adl)
			{
			}
		}

		/// <summary>
		/// A second call does nothing because the field is nulled after the first.
		/// </summary>
		public void Dispose()
		{
			if (m_eventSource != null)
			{
				m_eventSource.Dispose();
				m_eventSource = null;
			}
		}

		public void T(WYc connectionSettings)
		{
			m_connectionSettings = connectionSettings;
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
		/// d and l manage the entry list; the index passed to the other members is a position in
		/// that list, valid from 0 to BQ() - 1.
		/// </summary>
		public void d()
		{
			m_eventSource.w().Clear();
		}

		public void l()
		{
			m_eventSource.w().Add(new Ahp());
		}

		public int BQ()
		{
			int count = m_eventSource.w().Count;
			return count;
		}

		/// <summary>
		/// Getters such as O, cg, S, G and q(int) do not catch Adl, unlike the setters.
		/// </summary>
		public string O(int index)
		{
			string x = ((Ahp) m_eventSource.w()[index]).j();
			return x;
		}

		public void q(int index, string value)
		{
			try
			{
				((Ahp) m_eventSource.w()[index]).f(value);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public string cg(int index)
		{
			string x = ((Ahp) m_eventSource.w()[index]).x();
			return x;
		}

		public void h(int index, string value)
		{
			try
			{
				((Ahp) m_eventSource.w()[index]).j(value);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public long S(int index)
		{
			long w = ((Ahp) m_eventSource.w()[index]).G();
			return w;
		}

		/// <summary>
		/// The array is cloned, so later changes made by the caller to value do not reach the
		/// entry; null is passed as null.
		/// </summary>
		public void Y(int index, byte[] value)
		{
			try
			{
				((Ahp) m_eventSource.w()[index]).Km(value != null ? (byte[]) value.Clone() : null);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public Stream G(int index)
		{
			Stream c = (Stream) ((Ahp) m_eventSource.w()[index]).Y();
			return c;
		}

		public string q(int index)
		{
			string x = ((Ahp) m_eventSource.w()[index]).z();
			return x;
		}

		public void d(int index, string value)
		{
			try
			{
				((Ahp) m_eventSource.w()[index]).z(value);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void w(bool value)
		{
			try
			{
				((AQJ) m_eventSource).x(value);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void n()
		{
			try
			{
				m_eventSource.ssH();
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void T()
		{
			try
			{
				m_eventSource.z();
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void q()
		{
			try
			{
				m_eventSource.ssN();
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public string R(string value)
		{
			try
			{
				return ((WfG) m_eventSource).h(value);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void d(string value)
		{
			try
			{
				m_eventSource.qa(value);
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

		public void C()
		{
			try
			{
				m_eventSource.ssu();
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
		/// The cast to Wkt throws InvalidCastException for any other Stream, and that exception is
		/// not wrapped in AtZ, since only Adl is caught.
		/// </summary>
		public void E(Stream stream)
		{
			try
			{
				m_eventSource.qq((Wkt) stream);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		/// <summary>
		/// Each callback forwards to a WYc method under a different name: ee to oW, BL to tL, sL to
		/// sy, eN to oD, eo to oI and Wv to WM.
		/// </summary>
		public virtual void ee(int index, bool[] attributes)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.oW(index, attributes);
			}
		}

		public virtual void BL(int index)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.tL(index);
			}
		}

		public virtual void sL(string query, int index, int count, string name, bool[] flags)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.sy(query, index, count, name, flags);
			}
		}

		public virtual void eN(string[] values, bool[] flags)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.oD(values, flags);
			}
		}

		public virtual void eo(int index, string[] values)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.oI(index, values);
			}
		}

		public virtual void Wv(byte[] data, string name, long offset, int length)
		{
			if (m_connectionSettings != null)
			{
				m_connectionSettings.WM(data, name, offset, length);
			}
		}
	}
}
