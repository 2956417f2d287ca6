/*
 * Walks an array of CommandRequest pages, reading each through one IResultSet at a time that the
 * factory's K call builds from the stored statement, isolation, row limit, nesting value, token
 * and store properties. Construction opens page 0 straight away. IsOpen moves to the next page
 * once the current reader reports closed, closing the old reader with Open before replacing it.
 * GetRows relies on this to skip pages that are empty or failing. The other result-set calls, and
 * QueueToken, forward to whichever reader is current.
 */
using System;
using System.Collections.Generic;

namespace ConnectionProperties {
	internal sealed class FailoverCursor : IResultSet, IPageCursor, IPageSink {
		private int _currentPage;
		private readonly CommandHandle _statementInterface;
		private readonly CommandRequest[] _allPages;
		private IResultSet _valueManager;
		private readonly ReaderFactory _connection;
		private readonly ParameterCollection _isolation;
		private readonly int _maxRowsCount;
		private readonly int _coll_size;
		private readonly string _resultSetToken;
		private readonly ParameterSet _storeProps;

		/// <summary>
		/// An empty _pages array makes the lookup of index 0 in the constructor throw
		/// IndexOutOfRangeException.
		/// </summary>
		public FailoverCursor(ReaderFactory _conn, CommandHandle _stmt, CommandRequest[] _pages, ParameterCollection _isol, int _maxrows, int _nesting,
			string _resSetToken, ParameterSet storeProps) {
			_currentPage = 0;
			_resultSetToken = _resSetToken;

			_statementInterface = _stmt;
			_allPages = _pages;
			_connection = _conn;
			_maxRowsCount = _maxrows;

			this._coll_size = _nesting;
			this._storeProps = storeProps;
			_isolation = _isol;

			// Init
			_valueManager = _connection.K(_stmt, _allPages[_currentPage], _isolation, _maxRowsCount, _coll_size,
										  _resultSetToken, this._storeProps);
		}

		public ElementList<IStringList> GetRows() {
			ElementList<IStringList> rowResult;
			try {
				rowResult = _valueManager.GetRows();
			} catch (ProviderException ex) {
				// A failure matching KeyNotFoundException is swallowed unless the JZ lookup of
				// ThrowsKeyNotFound returns true; reading then resumes through IsOpen, or an empty
				// list is returned when no page is left. Any other ProviderException is rethrown.
				bool KeyNotFoundEx = StringUtil2.Qi(ex, typeof(KeyNotFoundException));
				if (KeyNotFoundEx && !_connection.bob.JZ("ThrowsKeyNotFound", false)) {
					if (this.IsOpen()) {
						rowResult = GetRows();
					} else {
						rowResult = new ElementList<IStringList>();
					}
				} else {
					throw;
				}
			}

			// Always try to find at least one row.
			while ((rowResult == null || rowResult.fs() == 0) && this.IsOpen()) {
				// Recurses while the result is null or fs() is 0; each pass reads the current
				// reader again or, through IsOpen, the next page, stopping once rows arrive or
				// IsOpen returns false.
				rowResult = GetRows();
			}
			return rowResult;
		}

		public string GetMessage() {
			string token = _valueManager.GetMessage();
			return token;
		}

		public ElementList<IStringList> GetErrors() {
			ElementList<IStringList> rowResult = _valueManager.GetErrors();
			return rowResult;
		}

		public ColumnMetadataSet GetStatus() {
			ColumnMetadataSet dataType = _valueManager.GetStatus();
			return dataType;
		}

		public bool IsOpen() {
			if (_valueManager.IsOpen()) {
				return true;
			}

			// With three pages, once page 1 is exhausted 1 + 1 < 3, so page 2 is loaded; once page
			// 2 is exhausted 2 + 1 >= 3, so false is returned and _currentPage stays at 2.
			if (_currentPage + 1 >= _allPages.Length) {
				return false;
			}

			_currentPage++;
			CommandRequest page = _allPages[_currentPage];

			// Close the old value holder
			_valueManager.Open();

			// Create a new holder
			_valueManager = _connection.K(_statementInterface, page, _isolation, _maxRowsCount, _coll_size,
										  _resultSetToken, _storeProps);
			return true;
		}

		/// <summary>
		/// Closes only the current reader, since earlier ones were closed as IsOpen advanced.
		/// </summary>
		public void Open() {
			_valueManager.Open();
		}

		public void QueueToken(string nextpage) {
			// A reader of any other type drops the token without notice.
			if (_valueManager is BasePageReader) {
				((BasePageReader)_valueManager).QueueToken(nextpage);
			} else if (_valueManager is PagedDataReader) {
				((PagedDataReader)_valueManager).QueueToken(nextpage);
			}
		}

		public Exception GetException() {
			Exception _ex = _valueManager.GetException();
			return _ex;
		}
	}
}
