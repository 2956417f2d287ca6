/*
 * Request that wraps another ConnectionHandle. Connection info, source name, timeout and the
 * cached flag pass through to the inner handle, while the query, options, filter and marked flag
 * live here and can be replaced. Parameters are not kept: GetParameters returns null, and
 * SetParameters and ResetRequest do nothing. HasOptions is true when options are non-null, and
 * ExecModel then skips query evaluation.
 */
using System;

using QueryEngine;

namespace QueryEngine
{
	internal sealed class WrappedRequest: ExecRequest, ConnectionHandle, kOg {
		private ConnectionHandle	m_Inner;
		private SessionContext		m_Query;
		/// <summary>
		/// Not set by the constructor; it stays null until SetFilter is called.
		/// </summary>
		private QueryField			m_Filter;
		private FilterWalker		m_Options	= null;
		private bool				m_bMarked	= false;

		public WrappedRequest(ConnectionHandle inner, SessionContext query, FilterWalker options) {
			this.m_Inner = inner;
			this.m_Query = query;
			this.m_Options = options;
		}

		public AdapterOptions GetConnectionInfo() {
			AdapterOptions result = this.m_Inner.GetConnectionInfo();
			return (result);
		}

		public String GetSourceName() {
			String result = this.m_Inner.GetSourceName();
			return (result);
		}

		public SessionContext GetQuery() {
			SessionContext result = this.m_Query;
			return (result);
		}

		public void SetQuery(SessionContext query) {
			this.m_Query = query;
		}

		public DataValueCollection GetParameters() {
			DataValueCollection result = null;
			return (result);
		}

		public void SetParameters(DataValueCollection parameters) {
		}

		public void ResetRequest() {
		}

		public void SetMarked(bool value) {
			this.m_bMarked = value;
		}

		public bool IsMarked() {
			bool result = this.m_bMarked;
			return (result);
		}

		public int GetTimeout() {
			int result = this.m_Inner.GetTimeout();
			return (result);
		}

		/// <summary>
		/// Writes through to the inner handle rather than keeping a value here.
		/// </summary>
		public void SetTimeout(int value) {
			this.m_Inner.SetTimeout(value);
		}

		public bool IsCached() {
			bool result = this.m_Inner.IsCached();
			return (result);
		}

		public void SetCached(bool value) {
			this.m_Inner.SetCached(value);
		}

		public ConnectionHandle GetInner() {
			ConnectionHandle result = this.m_Inner;
			return (result);
		}

		public void SetOptions(FilterWalker options) {
			this.m_Options = options;
		}

		public FilterWalker GetOptions() {
			FilterWalker result = this.m_Options;
			return (result);
		}

		public bool HasOptions() {
			bool result = this.m_Options != null;
			return (result);
		}

		public void SetFilter(QueryField filter) {
			this.m_Filter = filter;
		}

		public QueryField GetFilter() {
			QueryField result = this.m_Filter;
			return (result);
		}
	}
}
