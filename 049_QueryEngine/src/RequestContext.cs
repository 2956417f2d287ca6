/*
 * Reads the connection, query, state store and page-writer entries and the rows@next value from a
 * RequestContext2 once, at construction. Later changes to the request are not seen. A cast throws
 * InvalidCastException when an entry has another type.
 */
using System;
using dlb211e;
namespace QueryEngine
{
	internal class RequestContext
	{
		public RequestContext(RequestContext2 j)
		{
			this.request = j;
			this.connection = (DataConnection) j.eG("connection");
			this.query = (SqlText) j.eG("query");
			this.stateStore = (StateStore) j.eG("statestore");
			this.pageProvider = (IPageWriter) j.eG("pageProvider");
			this.nextRowsLink = j.Qz("rows@next");
		}
		
		public RequestContext2 GetRequest()
		{
			return request;
		}
		
		public DataConnection GetConnection()
		{
			return connection;
		}
		
		public SqlText GetQuery()
		{
			return query;
		}
		
		public IPageWriter GetPageProvider()
		{
			return pageProvider;
		}
		
		public String GetNextRowsLink()
		{
			return nextRowsLink;
		}

		private RequestContext2 request;
		
		private DataConnection connection;
		
		private SqlText query;
		
		private StateStore stateStore;
		
		private IPageWriter pageProvider;
		
		private String nextRowsLink;
	}
}
