/*
 * Holds per-execution options with fixed defaults: a 150000 row limit, caching off, Buffered and
 * Streaming modes allowed, and logging on. Subclasses change these through protected setters,
 * while ExecModel reads them and sets the row limit from connection paging settings.
 * DefaultSettings is the concrete form, and the static Default field is one instance shared by
 * every caller that uses it.
 */
using System;

using QueryEngine;

namespace QueryEngine
{
	internal abstract class ExecSettings {
		private bool				m_bReadOnly		= false;
		private int					m_nMaxRows		= 150000;
		private bool				m_bUseCache		= false;
		private int					m_nCacheLevel	= 0;
		private String				m_sCacheKey		= null;
		private TypedList<ExecMode>	m_AllowedModes	= new TypedList<ExecMode>();
		private bool				m_bLogEnabled	= true;
		private bool				m_bStrict		= false;
		private int					m_nMaxDepth		= 10;
		private bool				m_bTracked		= false;
		private bool				m_bBypassed		= false;

		public ExecSettings() {
			this.m_AllowedModes.Add(ExecMode.Buffered);
			this.m_AllowedModes.Add(ExecMode.Streaming);
		}

		/// <summary>
		/// The base returns null; DefaultSettings overrides it to return a fresh instance with
		/// default values.
		/// </summary>
		public virtual ExecSettings Copy() {
			ExecSettings result = null;
			return (result);
		}

		protected virtual void SetReadOnly(bool value) {
			this.m_bReadOnly = value;
		}

		protected virtual void ApplyOptions(bool useCache, int cacheLevel, TypedList<ExecMode> modes) {
			this.ApplyOptionsWithKey(useCache, cacheLevel, modes, (String)null);
		}

		protected virtual void ApplyOptionsWithKey(bool useCache, int cacheLevel, TypedList<ExecMode> modes, String cacheKey) {
			this.m_bUseCache = useCache;
			// Zero or negative levels are stored as 0, and null modes keep the current list.
			this.m_nCacheLevel = cacheLevel > 0 ? cacheLevel : 0;
			if(modes != null) {
				this.m_AllowedModes = modes;
			}
			this.m_sCacheKey = cacheKey;
		}

		protected virtual void SetLogEnabled(bool value) {
			this.m_bLogEnabled = value;
		}

		public bool IsReadOnly() {
			bool result = this.m_bReadOnly;
			return (result);
		}

		public bool UseCache() {
			bool result = this.m_bUseCache;
			return (result);
		}

		public int GetCacheLevel() {
			int result = this.m_nCacheLevel;
			return (result);
		}

		public String GetCacheKey() {
			String result = this.m_sCacheKey;
			return (result);
		}

		public TypedList<ExecMode> GetAllowedModes() {
			TypedList<ExecMode> result = this.m_AllowedModes;
			return (result);
		}

		/// <summary>
		/// Accepts only 1 through 149999 and leaves the current limit for any other value, so the
		/// limit can never rise above its 150000 default.
		/// </summary>
		public void SetMaxRows(int value) {
			if(value > 0 && value < 150000) {
				this.m_nMaxRows = value;
			}
		}

		public int GetMaxRows() {
			int result = this.m_nMaxRows;
			return (result);
		}

		public bool IsLogEnabled() {
			bool result = this.m_bLogEnabled;
			return (result);
		}

		public bool IsStrict() {
			bool result = this.m_bStrict;
			return (result);
		}

		public int GetMaxDepth() {
			int result = this.m_nMaxDepth;
			return (result);
		}

		public bool IsTracked() {
			bool result = this.m_bTracked;
			return (result);
		}

		public bool IsBypassed() {
			bool result = this.m_bBypassed;
			return (result);
		}

		public static ExecSettings Default = new DefaultSettings();
	}

	internal sealed class DefaultSettings: ExecSettings {
		public override ExecSettings Copy() {
			ExecSettings result = new DefaultSettings();
			return (result);
		}

		public DefaultSettings() {
		}
	}
}
