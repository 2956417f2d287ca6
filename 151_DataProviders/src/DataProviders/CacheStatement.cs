/*
 * Parses and holds one cache-setting statement. The constructor passes the reader to ParseOptions,
 * which sets exactly one of four values: the schema-cache flag, the connection-cache flag, the
 * connection limit or the cache name. The getters expose these values, and Clone with CopyFrom
 * carries all four to a new instance.
 */
using System;

namespace DataProviders {
public class CacheStatement: CommandParameters {
	
	private bool schemaCache = false;
	
	private bool connectionCache = false;
	
	private string cacheName = null;
	
	/// <summary>
	/// This stays -1 unless a MAX CONNECTIONS clause was parsed.
	/// </summary>
	private int maxConnections = -1;
	
	public CacheStatement(TokenReader reader, SqlDialect  dialect): base(dialect) {
		this.ParseOptions(reader);
	}
	
	/// <summary>
	/// Only Clone uses this constructor, and it then fills the fields through CopyFrom.
	/// </summary>
	private CacheStatement(SqlDialect dialect): base(dialect) { }
	
	public void ParseOptions(TokenReader reader) {
		// The first token is consumed without inspection. The option keyword is only peeked, so
		// each branch can consume it itself.
		reader.ReadToken();
		Token  token = reader.PeekToken();
		if (token.HasText("CONNECTION")) {
			reader.ReadToken();
			reader.Expect("SCHEMA");
			reader.Expect("CACHE");
			this.connectionCache = true;
		} else {
			if (token.HasText("SCHEMA")) {
				reader.ReadToken();
				reader.Expect("CACHE");
				this.schemaCache = true;
			} else {
				if (token.HasText("MAX")) {
					reader.ReadToken();
					reader.Expect("CONNECTIONS");
					// int.Parse failures are reported with the offending token's text, so "MAX
					// CONNECTIONS ten" fails with "Syntax error near [ten]. Expected an integer
					// value." A number too large for an int fails the same way.
					try {
						token = reader.ReadToken();
						this.maxConnections = int.Parse(token.text);
					} catch (Exception ) {
						throw reader.CreateError(MessageFormatter.Format("Syntax error near [{0}]. Expected an integer value.", new object[] { token.text }));
					}
				} else {
					// Any other token becomes the cache name. HasNext() must then return true, or
					// the error names that token.
					reader.ReadToken();
					this.cacheName = token.text;
					if (!reader.HasNext()) {
						throw reader.CreateError(MessageFormatter.Format("Syntax error near [{0}]", new object[] { token.text }));
					}
				}
			}
		}
	}
	
	public bool IsSchemaCache() {
		bool  result = this.schemaCache;
		return result;
	}
	
	public bool IsConnectionCache() {
		bool  result = this.connectionCache;
		return result;
	}
	
	public string GetMaxSetting() {
		string  result = this.cacheName;
		return result as string;
	}
	
	public int GetMaxConnections() {
		int  result = this.maxConnections;
		return result;
	}
	
	public override object  Clone() {
		CacheStatement copy = new CacheStatement((SqlDialect)null);
		copy.CopyFrom((CommandParameters) this);
		object  result = copy;
		return result as object;
	}
	
	protected override void  CopyFrom(CommandParameters source) {
		base.CopyFrom(source);
		// The cast throws InvalidCastException if source is any other CommandParameters subtype.
		CacheStatement  other = (CacheStatement)source;
		schemaCache = other.schemaCache;
		maxConnections = other.maxConnections;
		connectionCache = other.connectionCache;
		cacheName = other.cacheName;
	}
	
	/// <summary>
	/// Empty, so visitors never see anything inside this statement.
	/// </summary>
	public override void  Accept(IVisitorSink visitor) { }
}

}
