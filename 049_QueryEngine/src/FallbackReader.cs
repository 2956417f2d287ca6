/*
 * Reads pages from a list of sessions in turn, getting one inner reader per session from
 * credentials.d and moving to the next session when the current reader runs out. A
 * KeyNotFoundError from the current reader means "try the next session", unless the
 * ThrowsKeyNotFound setting is on. Empty pages are skipped while further sessions remain. Token,
 * statistics and error queries go to whichever inner reader is current.
 */
using System;

using dlj;
using dlx;

namespace QueryEngine
{
	// A multi-buffer class for processing any number of requests in sequence.
	internal sealed class FallbackReader : ReaderBase, IPageWriter, IPageReader
	{
		public FallbackReader(CredentialManagerBase credentials, ConnectionHandle handle, SessionContext[] sessions, DataValueCollection values, int pageSize, int maxRows, string query, HeaderCollection headers)
		{
			this.sessionIndex	= 0;
			this.query 		= query;
			this.handle 		= handle;

			this.sessions 		= sessions;	
			this.credentials 		= credentials;

			this.pageSize		= pageSize;
			this.maxRows	= maxRows;
			this.headers = headers;
			this.values 		= values;

			// The first session's reader is opened at once, so sessions must hold at least one
			// entry.
			this.current	= this.credentials.d(handle, this.sessions[this.sessionIndex], this.values, this.pageSize, this.maxRows, this.query, this.headers);
		}

		public TypedList<ColumnSpec2> NextPage()						
		{
			TypedList<ColumnSpec2> page;
			
			try
			{	
				page = this.current.NextPage();
			}
			catch (SinkException err)
			{
				// The exception is rethrown when StringUtil.HO does not match it to
				// KeyNotFoundError, and also when ThrowsKeyNotFound is set.
				if (!StringUtil.HO(err, typeof(KeyNotFoundError)) || this.credentials.U.Vz("ThrowsKeyNotFound", false))
  					throw;

  				// HasMorePages may switch to the next session, so the recursive call reads from
  				// that session; when none is left, an empty page is returned.
  				if (this.HasMorePages())  	// Look for key in next table.
  					page = this.NextPage();
  				else
  					page = new TypedList<ColumnSpec2>();
			}

			// Keeps going until a page has rows or no session is left; e.g. with session A empty
			// and B holding rows, one call returns B's rows.
			while( (page == null || page.CountItems() == 0) && this.HasMorePages())		// Data conditioning may result in empty set.
				page = this.NextPage();

			return page;
		}	

		public string GetCurrentToken()							{	return this.current.GetCurrentToken();		}
		public TypedList<ColumnSpec2> GetBufferedRows()						{	return this.current.GetBufferedRows();		}
		public ColumnCollection2 GetStatistics()									{	return this.current.GetStatistics();		}

		public bool HasMorePages()																			
		{
			if (this.current.HasMorePages())
				return true;

			// Advances only when the current reader is done and another session exists. The old
			// reader is closed before its replacement is created.
			if (this.sessionIndex + 1 >= this.sessions.Length)
				return false;

			this.sessionIndex++;

			SessionContext next = this.sessions[this.sessionIndex];

			current.Close();
			this.current = this.credentials.d(this.handle, next, this.values, this.pageSize, this.maxRows, this.query, this.headers);
				
			return true;	
		}

		public void Close()							
		{
			this.current.Close();
		}

		public void SetPageToken(string pagetoken)
		{
			// Page tokens reach only PageReaderBase or DualPageReader readers; any other reader
			// does not receive them.
			if (this.current is PageReaderBase)
				((PageReaderBase) this.current).SetPageToken(pagetoken);
			else if (this.current is DualPageReader)
                ((DualPageReader)this.current).AddPage(pagetoken);
		}

		public System.Exception GetLastError()				
		{
			return this.current.GetLastError();
		}

		// Members.
		
		private int 	sessionIndex;
		private ConnectionHandle 			handle;
		private SessionContext[] 			sessions;
		private ReaderBase 			current;
		private CredentialManagerBase 			credentials;
		private DataValueCollection				values;
		private int				pageSize;
		private int				maxRows;
		private string 			query;
		private HeaderCollection 			headers;
	}
}
