/*
 * Holds built-in script texts in a static two-level table, keyed first by upper-cased schema name
 * and then by upper-cased file name. The static constructor fills it once with the MongoDB
 * entries. ForSchema and Default return an instance bound to one schema's inner table, and
 * GetScript, HasScript and GetNames then look up or list that schema's scripts. Names ending in
 * .RSD carry only an info block describing a system table. Names ending in .RSB also set a call
 * query with positional parameters and run it.
 */
using System;
using System.Data.Common;
using System.Security.Permissions;
using System.Security;

namespace mivavik170B {	
	internal class ScriptResources {
		/// <summary>
		/// Maps each schema key to that schema's script table. It is assigned only in the static
		/// constructor, so every instance reads the same entries.
		/// </summary>
		static private wgM<string, wgM<string, string>> scriptsBySchema;
		/// <summary>
		/// Each instance's script table starts as a freshly created one. ForSchema replaces it only
		/// when the schema key is known, so an unknown schema leaves lookups on this fresh table.
		/// </summary>
		private wgM<string, string> scripts=new wgM<string, string>();
		/// <summary>
		/// The constructor is private, so instances come only from ForSchema or Default.
		/// </summary>
		private ScriptResources() {
		}
		static ScriptResources() {
			scriptsBySchema = new wgM<string, wgM<string, string>>();
			wgM<string, string> a1=new wgM<string, string>();
			// The schema key is stored upper-cased to match the ToUpper in ForSchema, so "MongoDB"
			// and "mongodb" reach the same table.
			scriptsBySchema.R("MongoDB".ToUpper(), a1);
			// Each key is upper-case and includes its extension, so a lookup must name .RSD or
			// .RSB. For example, GetScript("eval") finds nothing, while GetScript("eval.rsb")
			// finds the Eval script.
			a1.R("SYS_CALL.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""sys_call"" description=""これは、指定されたMongoDB からストアドプロシージャの呼び出しを可能にするシステムテーブルです。通常、このテーブルを直接使用することはありません。"">  </rsb:info></rsb:script>");
			a1.R("SYS_CONNECT.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""Sys_Connect"" description=""これは、接続をテストするためのシステムテーブルです。"">  </rsb:info></rsb:script>");
			a1.R("SYS_DATA.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""sys_data"" description=""これは、指定されたMongoDB からデータを提供するシステムテーブルです。通常、このテーブルを直接使用することはありません。"">    <input name=""*"" desc=""入力はテーブルに依存します。"" />    <input name=""Table"" desc=""テーブル名。"" />  </rsb:info></rsb:script>");
			a1.R("SYS_DISCONNECT.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""sys_disconnect"" description=""これは、接続を切断するためのシステムテーブルです。"">  </rsb:info></rsb:script>");
			a1.R("SYS_SCHEMAS.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""sys_schemas"" description=""使用可能なスキーマをリストします。"">  </rsb:info></rsb:script>");
			a1.R("SYS_SPS.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""sys_procedures"" description=""これは有効なプロシージャのリストです。"">  </rsb:info></rsb:script>");
			a1.R("SYS_TABLECOLUMNS.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""sys_tablecolumns"" description=""このスクリプトは、テーブルカラムをリストします。"">    <attr name=""ColumnName"" desc=""カラム名。"" />    <attr name=""IsKey"" desc=""カラムがキーかどうか。""  />    <attr name=""SystemDataType"" desc=""カラムのデータ型。"" />    <attr name=""IsReadOnly"" desc=""カラムが読み取り専用かどうか。"" />    <attr name=""Description"" desc=""カラムの説明。"" />    <input name=""TableName"" desc=""カラムのリスト先のテーブル名。"" />    <input name=""CatalogName"" desc=""カラムのリスト先のカタログ名。"" />    <input name=""SchemaName"" desc=""カラムのリスト先のスキーマ名。"" />  </rsb:info></rsb:script>");
			a1.R("SYS_TABLES.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""sys_tables"" description=""使用可能なテーブルをリストします。"">  <attr name=""Id"" />  <attr name=""SchemaName"" />  <attr name=""CatalogName"" />  <attr name=""Type"" />  <attr name=""TableName"" desc=""テーブル名。"" />  <input name=""CatalogName"" desc=""テーブルのリスト先のカタログ名。"" />  <input name=""SchemaName"" desc=""テーブルのリスト先のスキーマ名。"" />  </rsb:info></rsb:script>");
			// The param# lines are listed in the same order as the ? placeholders in the query,
			// one per placeholder, so keep the two in step when editing a script.
			a1.R("ADDDOCUMENT.RSB", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">	<rsb:info title=""AddDocument"" description=""全JSON ドキュメントをMongoDB にそのまま挿入します。"">	    <input  name=""collection""   desc=""挿入するコレクション名。"" required=""true""/>    <input  name=""document""     desc=""挿入するJSON ドキュメント。"" required=""true""/>        		<output name=""success"" desc=""処理が成功した場合はtrue を返し、それ以外の場合は例外を返します。"" /> 	</rsb:info>  <rsb:set attr=""query"" value=""call AddDocument (?, ?)"" />  <rsb:set attr=""param#"" value=""[_input.collection]"" />  <rsb:set attr=""param#"" value=""[_input.document]"" />  <rsb:call op=""coreExecOperation"" out=""toout"">    <rsb:push item=""toout""/>  </rsb:call></rsb:script>");
			a1.R("CREATESCHEMA.RSB", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""CreateSchema"" desc=""コレクションのスキーマファイルを作成します。"">    <input name=""SchemaName""       desc=""コレクションのスキーマ。"" required=""True""/>    <input name=""TableName""       desc=""コレクション名。"" required=""True""/>    <input name=""FileName""       desc=""生成されたスキーマの完全名。"" required=""True""/>    <output name=""Result""      desc=""Success またはFailure を返します。""/>  </rsb:info>    <rsb:set attr=""query"" value=""call CreateSchema (?, ?, ?)"" />  <rsb:set attr=""param#"" value=""[_input.SchemaName]"" />  <rsb:set attr=""param#"" value=""[_input.TableName]"" />  <rsb:set attr=""param#"" value=""[_input.FileName]"" />    <rsb:call op=""coreExecOperation"" out=""toout"">    <rsb:push item=""toout""/>  </rsb:call></rsb:script>");
			a1.R("EVAL.RSB", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""Eval"" description=""JavaScript コードをMongoDB サーバーで実行可能にします。"">	    <input  name=""jsfunction""      desc=""実行するJavaScript 関数。"" required=""true""/>    <output name=""*"" desc=""出力は各コレクションによって異なります。""/>       </rsb:info>  <rsb:set attr=""query"" value=""call Eval (?)"" />  <rsb:set attr=""param#"" value=""[_input.jsfunction]"" />  <rsb:call op=""coreExecOperation"" out=""toout"">    <rsb:push item=""toout""/>  </rsb:call></rsb:script>");
			a1.R("GETDOCUMENT.RSB", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">	<rsb:info title=""GetDocument"" description=""パススルークエリでドキュメントを取得します。"">	    <input  name=""collection""      desc=""挿入するコレクション名。"" required=""true""/>    <input  name=""query""           desc=""JSON 形式のMongo パススルークエリ。"" required=""true""/>            <input  name=""projection""      desc=""JSON 形式のMongo パススループロジェクション。"" required=""true""/>       <output name=""*"" desc=""出力は各コレクションによって異なります。""/>     	</rsb:info>  <rsb:set attr=""query"" value=""call GetDocument (?, ?, ?)"" />  <rsb:set attr=""param#"" value=""[_input.collection]"" />  <rsb:set attr=""param#"" value=""[_input.query]"" />  <rsb:set attr=""param#"" value=""[_input.projection]"" />  <rsb:call op=""coreExecOperation"" out=""toout"">    <rsb:push item=""toout""/>  </rsb:call></rsb:script>");
			a1.R("SEARCHDOCUMENT.RSB", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">	<rsb:info title=""SearchDocument"" description=""ドキュメント全体を文字列として取得します。"">	    <input  name=""collection""    desc=""検索するコレクション名。"" required=""true""/>    <input  name=""_id""           desc=""コレクションの主キー値。"" required=""true""/>        		<output name=""Document""      desc=""ドキュメント全体を文字列として返します。"" /> 	</rsb:info>  <rsb:set attr=""query"" value=""call SearchDocument (?, ?)"" />  <rsb:set attr=""param#"" value=""[_input.collection]"" />  <rsb:set attr=""param#"" value=""[_input._id]"" />  <rsb:call op=""coreExecOperation"" out=""toout"">    <rsb:push item=""toout""/>  </rsb:call>  </rsb:script>");
		}

		/// <summary>
		/// Returns null for a null or empty name and for a name absent from this schema's table. A
		/// name that is found returns its script text.
		/// </summary>
		public string GetScript(string k) {
			string s=null;
			if (string.IsNullOrEmpty(k))
				return s;
			string lk;
		  	// Invariant upper-casing matches the upper-case keys stored in the static constructor
		  	// under every culture.
		  	lk=k.ToUpperInvariant();
		  	// Checking ContainsKey first means a missing key leaves s as null instead of reaching
		  	// the read.
		  	if (this.scripts.ContainsKey(lk)) {
		    	s=this.scripts.y(lk);
		  	}
			return s;
		}

		/// <summary>
		/// Returns true exactly when GetScript would return non-null, so the same case-insensitive,
		/// extension-included naming applies.
		/// </summary>
		public bool HasScript(string k) {
			bool b=(GetScript(k)!=null);
			return b;
		}

		/// <summary>
		/// The array length comes from h(), while the loop stores one name per rH() step of t0, so
		/// the two counts must agree. Each entry is cast to string.
		/// </summary>
		public string[] GetNames() {
		    wTA t0=this.scripts.m();
		    string[] names=new string[this.scripts.h()];
		    int i0=0;
		    while (t0.rH()) names[i0++]=(string)t0.rQ();
		    return names;
		}

		/// <summary>
		/// Shorthand for ForSchema with the only schema registered in the static constructor.
		/// </summary>
		public static ScriptResources Default() {
			ScriptResources resxswt=ForSchema("MongoDB");
			return resxswt;
		}

		/// <summary>
		/// Each call builds a new instance. A null schema throws from ToUpper, and an unknown
		/// schema keeps the instance's own table rather than failing.
		/// </summary>
		public static ScriptResources ForSchema(string schema) {
			string lk=schema.ToUpper();
			ScriptResources resxswt=new ScriptResources();
			if(scriptsBySchema.ContainsKey(lk)) {
				resxswt.scripts=scriptsBySchema.y(lk);
			}
			return resxswt;
		}
	}
}
