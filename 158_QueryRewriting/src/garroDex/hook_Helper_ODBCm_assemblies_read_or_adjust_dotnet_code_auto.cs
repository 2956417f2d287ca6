/*
 * Runs LDAP directory operations: changing and resetting passwords, deleting, modifying, renaming
 * and moving entries, searching, and removing group members. It also holds a bilingual message
 * catalog and copies connection-string settings into a property set. Each operation class reads
 * its arguments from the DuC passed to EF and throws an EYg-built error when a required key fails
 * the lA.jw check. Except for EYR, each then builds a vgO in M and runs a, T, the request calls
 * and d in the same order, treating M.j() of 0 as success. It writes resultcode, result and a
 * success or modified flag back onto the same input. EYR issues an UPDATE statement through the
 * connection, and EYk fills a property set from the connection's settings.
 */
using System;
using System.Text;

using garroDex;

namespace garroDex {
	/// <summary>
	/// Changes a password with one request that carries two value slots on the same attribute: the
	/// old value and the new value.
	/// </summary>
	class ECu: ECO, fj{
		public string sG(){
			String _text = "";
			
			return _text;
		}
		/// <summary>
		/// Both passwords are encoded the same way, so the old and new byte arrays always match
		/// each other's format.
		/// </summary>
		public void EF(DuC input){
			((nR)this).o = input;
			// Defaults to unicodePwd and is replaced only when the passwordAttribute input passes
			// the lA.jw check. The choice decides which encoding branch runs below.
			String passwordAttribute = "unicodePwd";
			bool _tmp;
			String newPassword,oldPassword;
			byte[] newBytes,oldBytes;
			
			_tmp = lA.jw(input.ki("newpassword"));
			if (_tmp){
				throw EYg.L("Change Password Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "NewPassword" });
			}
			
			_tmp = !(lA.jw(input.ki("passwordAttribute")));
			if (_tmp){
				passwordAttribute = input.ki("passwordAttribute");
			}
			// The operation classes run the same setup sequence: a fresh vgO bound to this
			// handler, J set to the operation name, then a(J) and T(), before M receives any
			// request data.
			M = new vgO((ECS)this);
			J = "changepassword";
			a(J);
			T();
			newPassword = null;oldPassword = null;newBytes = null;oldBytes = null;
			// The unicodePwd form wraps the text in double quotes and encodes it with
			// Encoding.Unicode, which is UTF-16 little-endian. For example, abc becomes a quoted
			// string of 5 characters, which is 10 bytes.
			_tmp = EEX.e(passwordAttribute, "unicodePwd");
			if (_tmp){
				newPassword = "\"" + input.ki("newpassword") + "\"";
				oldPassword = "\"" + input.ki("password") + "\"";
				try {
					newBytes = Encoding.Unicode.GetBytes(newPassword);
					oldBytes = Encoding.Unicode.GetBytes(oldPassword);
				} catch (Exception) {
					throw EYg.L("Change Password Exception", "The password text can't be encoded to UTF-16LE bytes.", new object[] {  });
				}
			}else {
				// Any other attribute takes the raw text with no quotes and converts it through
				// lA.FC instead of UTF-16.
				newPassword = input.ki("newpassword");
				oldPassword = input.ki("password");
				newBytes = lA.FC(newPassword);
				oldBytes = lA.FC(oldPassword);
			}
			// Slot 0 holds the old bytes with code 1 and slot 1 holds the new bytes with code 0.
			// EYD.EF maps DELETE to 1 and ADD to 0, so the old value is removed and the new one
			// added in a single request.
			M.w(passwordAttribute);
			M.I(0, oldBytes);
			M.L(0, 1);
			M.w(passwordAttribute);
			M.I(1, newBytes);
			M.L(1, 0);
			M.DB();
			d();
			// w is set only on a zero result code, so every non-zero code leaves w false and
			// reports failure.
			_tmp = (M.j() == 0);
			if (_tmp){
				this.w = true;
			}
			// String.Concat turns the code and the bool into text, so success is stored as True or
			// False.
			input.Dx("resultcode", String.Concat(M.j()));
			input.Dx("result", M.f());
			input.Dx("success", String.Concat(this.w));
			B();
			// A failed call gives a message of the form Error 5: description, built from the same
			// M.j() and M.f() values stored just above.
			input.DA(((this.w) ? "Password modified successfully." :  ("Error " + M.j() + ": " + M.f())), null);
		}
	}
	/// <summary>
	/// Tracks one attribute of one DN that is read in windows of fixed size. T, m, f and B are
	/// fixed at construction, and only the start offset X changes.
	/// </summary>
	sealed class ECz{
		public readonly int T;
		public readonly String m;
		public readonly String f;
		public readonly int B;
		public int X;
		internal ECz(int type, String dn, String attribute, int step){
			T = type;
			m = dn;
			f = attribute;
			B = step;
			X = 0;
		}
		/// <summary>
		/// With f = member, B = 1500 and X = 0, the result is member;range=0-1499. The upper bound
		/// is inclusive, hence X+B-1.
		/// </summary>
		public String c(){
			String _text = f + ";range=" + X + "-" + (X+B-1);
			return _text;
		}
		/// <summary>
		/// Advances to the next window. Starting from X = 0 with B = 1500, one call sets X to 1500,
		/// and c() then gives range=1500-2999.
		/// </summary>
		public void M(){
			X += B;
		}
	}
	/// <summary>
	/// Deletes the entry named by dn and reports back only when the result code is zero.
	/// </summary>
	class EYp: ECO, fj{
		public string sG(){
			String _text = "";
			
			return _text;
		}
		public void EF(DuC input){
			((nR)this).o = input;
			bool _tmp;
			
			_tmp = lA.jw(input.ki("dn"));
			if (_tmp){
				throw EYg.L("Delete Entry Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "DN" });
			}
			M = new vgO((ECS)this);
			J = "delete";
			a(J);
			T();
			// The target DN is set on M before M.g() runs the delete.
			M.I(input.ki("dn"));
			M.g();
			d();
			_tmp = (M.j() == 0);
			// Output keys are written only on success. input.Yi() sits between @affectedrows and
			// the remaining keys, the same order EYD and EYE use.
			if (_tmp){
				this.w = true;
				input.Dx("@affectedrows", String.Concat(1));
				input.Yi();
				input.Dx("dn", input.ki("dn"));
				input.Dx("resultcode", String.Concat(M.j()));
				input.Dx("result", M.f());
				input.Dx("success", String.Concat(this.w));
			}
			B();
			_tmp = this.w;
			if (_tmp){
				input.DA("Entry deleted successfully.", null);
			}
		}
	}
	/// <summary>
	/// Message catalog and error factory: English texts map to Japanese, and the shared instance M
	/// is passed along with every error built through L.
	/// </summary>
	class EYg: g{
		/// <summary>
		/// Lookup is by exact English text, so a key must match the text passed to u character for
		/// character. Some keys end in a period or a trailing space, and those must be matched as
		/// well.
		/// </summary>
		private DCz<String, String> translations = null;
		protected internal EYg()
		: base(){
			translations = new DCz<String, String>();
			translations.p("Either AuthUID or AuthDN must be specified.", "AuthUIDまたはAuthDNのいずれかを指定する必要があります。");
			translations.p("You must provide UserBaseDN when providing AuthUID.", "AuthUIDを提供する場合はUserBaseDNを提供する必要があります。");
			translations.p("Could not find user {0}.", "ユーザー{0}が見つかりません。");
			translations.p("The password text can't be encoded to UTF-16LE bytes.", "パスワードテキストをUTF-16LEバイトにエンコードできません。");
			translations.p("Status of last server result: {0}. Last result description: {1}", "サーバーの最終結果の状況: {0}。最終結果の説明: {1}");
			translations.p("Error pushing LDAP search result: {0}", "LDAP検索結果の受け渡しのエラー: {0}");
			translations.p("LDAP Code: {0}. Error due to an attribute problem: {1}", "LDAPコード: {0}。属性の問題に起因するエラー: {1}");
			translations.p("LDAP Code: {0}. Error due to a naming problem with the DN: {1}", "LDAPコード: {0}。DNによる名前付けの問題に起因するエラー: {1}");
			translations.p("LDAP Code: {0}. Error authenticating user {1}", "LDAPコード: {0}。ユーザー{1}の認証のエラー");
			translations.p("LDAP Code: {0}. Error due to a security problem: {1}", "LDAPコード: {0}。セキュリティの問題に起因するエラー: {1}");
			translations.p("LDAP Code: {0}. Error due to a service problem: {1}", "LDAPコード: {0}。サービスの問題に起因するエラー: {1}");
			translations.p("LDAP Code: {0}. Error due to an update problem: {1}.", "LDAPコード: {0}。更新の問題に起因するエラー: {1}。");
			translations.p("LDAP Code: {0}. Connection error: {1}. ", "LDAPコード: {0}。接続エラー: {1}。");
			translations.p("LDAP Code: {0}. Connection status error: {2}. Connection event: {1}", "LDAPコード: {0}。接続状況エラー: {2}。接続イベント: {1}");
			translations.p("LDAP Code: {0}. Disconnection error: {1}", "LDAPコード: {0}。接続の切断エラー: {1}");
			translations.p("Error parsing LDAP search result: {0}", "LDAP検索結果の解析のエラー: {0}");
			translations.p("Password modified successfully", "パスワードは正常に変更されました");
			translations.p("LDAP Code: {0}. Description: {1}", "LDAPコード: {0}。説明: {1}");
			translations.p("pushDataFormat and pushDataFormatCol must be the same length.", "pushDataFormatとpushDataFormatColは同じ長さでなければなりません。");
			translations.p("The schema must be included as input.", "スキーマを入力として含む必要があります。");
			translations.p("The schema element NAME is required.", "スキーマ要素NAMEが必要です。");
			translations.p("The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}", "LDAPサーバーは次のリフェラルを返しました。自動的にリフェラルをフォローするには、接続文字列でFollowRedirects=TRUEを設定します。REF: {0}");
			translations.p("The LDAP referral could not be followed.", "LDAPリフェラルをフォローできませんでした。");
			translations.p("Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.", "サーバー名またはIPが無効です: {0}。PortおよびBaseDN接続プロパティを使用してLDAPディレクトリを指定することもできます。");
			translations.p("When performing an INSERT, a relative distinguished name (RDN) must be specified.", "INSERTを実行する場合は、相対識別名（RDN）を指定する必要があります。");
			translations.p("When modifying the RDN, other attributes cannot be updated.", "RDNを変更する場合、他の属性は更新できません。");
			translations.p("You must specify the Id of the item you wish to modify.", "変更するアイテムのIDを指定する必要があります。");
			translations.p("You must specify the Id of the entry you wish to delete.", "削除するエントリのIDを指定する必要があります。");
			translations.p("Only get, post, merge, and delete are valid actions.", "get、post、merge、deleteだけが有効なアクションです。");
			translations.p("The distinguished name {0} does not exist on the LDAP server.", "識別名{0}はLDAPサーバーに存在しません。");
			translations.p("Results cannot be limited based on the RDN. Only searching by complete DNs is supported.", "結果をRDNに基づいて制限することはできません。完全なDNによる検索だけがサポートされます。");
			translations.p("Wildcard searches cannot be performed on distinguished names. Search using the full DN and the equals operator.", "識別名にワイルドカード検索は実行できません。完全なDNと等価演算子を使用して検索してください。");
			translations.p("LDAP does not support search filters with < or >. Use <= and >= instead.", "LDAPは<または>を使用した検索フィルターをサポートしません。代わりに<=と>=を使用してください。");
			translations.p("The operator {0} is not supported.", "演算子{0}はサポートされていません。");
			translations.p("The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.", "The operator {0} is not supported for the attribute {1} (type: [{2}]) when SupportEnhancedSQL is False.");
			translations.p("The server specified in the DN does not match the server specified in the connection string.", "DNで指定されたサーバーは、接続文字列で指定されたサーバーと一致しません。");
			translations.p("The operation {0} has not been mapped.", "操作{0}がマッピングされていません。");
			translations.p("Invalid encoding ' {0} ' specified for column ' {1} '.", "Invalid encoding ' {0} ' specified for column ' {1} '.");
			translations.p("Property ' {0} ' must be specified in connection string.", "Property ' {0} ' must be specified in connection string.");
			translations.p("Property ' {0} ' must be specified in the input.", "Property ' {0} ' must be specified in the input.");
		}
		/// <summary>
		/// Returns text unchanged unless locale equals kX.q and the looked-up translation passes
		/// the lA.jw check. An unmatched key therefore falls back to the English text.
		/// </summary>
		public String u(String locale, String text){
			String _text = text;
			
			bool _tmp;
			String translated;
			
			_tmp = locale.Equals(kX.q);
			if (_tmp){
				translated = translations.L(text);
				_tmp = !(lA.jw(translated));
				if (_tmp){
					_text = translated;
				}
			}
			return _text;
		}
		/// <summary>
		/// Builds the il that callers throw, passing the shared catalog instance as the g so the
		/// message can be looked up in it.
		/// </summary>
		public static il L(String title, String message, params object[] args){
			il e = kX.r((g)M, title, message, args);
			return e;
		}
		/// <summary>
		/// Created once when the class is first used. Its constructor fills the table, so every L
		/// call shares one catalog.
		/// </summary>
		public static EYg M = new EYg();
	}
	/// <summary>
	/// Applies numbered attribute modifications to one DN. An EmptyUpdateBehavior value skips the
	/// request entirely.
	/// </summary>
	class EYD: ECO, fj{
		public string sG(){
			String _text = "";
			
			return _text;
		}
		public void EF(DuC input){
			((nR)this).o = input;
			bool _tmp;
			String behavior;
			int index,operation;
			String operationName;
			
			// With EmptyUpdateBehavior set, no request is sent. @affectedrows is 1 only for the
			// exact upper-case ONEROWSAFFECTED and 0 for any other value.
			_tmp = !(lA.jw(input.ki("EmptyUpdateBehavior")));
			if (_tmp){
				behavior = input.ki("EmptyUpdateBehavior");
				_tmp = behavior.Equals("ONEROWSAFFECTED");
				if (_tmp){
					input.Dx("@affectedrows", String.Concat(1));
				}else {
					input.Dx("@affectedrows", String.Concat(0));
				}
				input.Yi();
			}else {
				
				_tmp = lA.jw(input.ki("dn"));
				if (_tmp){
					throw EYg.L("Modify Entry Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "DN" });
				}
				M = new vgO((ECS)this);
				J = "modify";
				a(J);
				T();
				// Keys are numbered from 1: attrModOp#n, attrType#n and attrValue#n, and key n
				// fills slot n-1. Because this is a do-while loop, set #1 is always read.
				index = 1;
				do{
					// An operation name other than ADD, DELETE or REPLACE keeps code 0, the same
					// as ADD.
					operation = 0;
					operationName = input.ki("attrModOp#" + index).ToUpper();
					_tmp = operationName.Equals("ADD");
					if (_tmp){
						operation = 0;
					}else {
						_tmp = operationName.Equals("DELETE");
						if (_tmp){
							operation = 1;
						}else {
							_tmp = operationName.Equals("REPLACE");
							if (_tmp){
								operation = 2;
							}
						}
					}
					// When attrType#n is exactly BASE64, the value goes through lA.eB and the slot
					// and code are set by separate calls. Every other type passes type, value and
					// code to M.f in one call.
					_tmp = input.ki("attrType#" + index).Equals("BASE64");
					if (_tmp){
						M.w(input.ki("attrType#" + index));
						M.e((index-1), lA.eB(input.ki("attrValue#" + index)));
						M.L((index-1), operation);
					}else {
						M.f(input.ki("attrType#" + index), input.ki("attrValue#" + index), operation);
					}
					index++;
					// The loop stops at the first missing attrType. With sets #1 and #2, index
					// reaches 3, attrType#3 is null, and two slots are sent.
					_tmp = !((input.ki("attrType#" + index) == null));
				} while (_tmp);
				// The DN is set only after every modification has been queued, just before M.DB()
				// runs.
				M.I(input.ki("dn"));
				M.DB();
				d();
				_tmp = (M.j() == 0);
				if (_tmp){
					this.w = true;
				}
				_tmp = this.w;
				if (_tmp){
					input.Dx("@affectedrows", String.Concat(1));
					input.Yi();
					input.Dx("dn", input.ki("dn"));
					input.Dx("resultcode", String.Concat(M.j()));
					input.Dx("result", M.f());
					input.Dx("success", String.Concat(this.w));
				}
				B();
				_tmp = this.w;
				if (_tmp){
					input.DA("Entry modified successfully.", null);
				}
			}
		}
	}
	/// <summary>
	/// Renames an entry by giving it a new RDN, and reports modified rather than success.
	/// </summary>
	class EYE: ECO, fj{
		public string sG(){
			String _text = "";
			
			return _text;
		}
		public void EF(DuC input){
			((nR)this).o = input;
			bool _tmp;
			
			_tmp = lA.jw(input.ki("DN"));
			if (_tmp){
				throw EYg.L("Modify DN Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "DN" });
			}
			_tmp = lA.jw(input.ki("NewRDN"));
			if (_tmp){
				throw EYg.L("Modify DN Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "NewRDN" });
			}
			M = new vgO((ECS)this);
			J = "modifyrdn";
			a(J);
			T();
			M.I(input.ki("dn"));
			// The new RDN is passed to M.qo after the DN. There is no separate DB call, and d()
			// follows directly.
			M.qo(input.ki("newRDN"));
			d();
			_tmp = (M.j() == 0);
			if (_tmp){
				this.w = true;
				input.Dx("@affectedrows", String.Concat(1));
				input.Yi();
				input.Dx("dn", input.ki("dn"));
				input.Dx("resultcode", String.Concat(M.j()));
				input.Dx("result", M.f());
				input.Dx("modified", String.Concat(this.w));
			}
			B();
			_tmp = this.w;
			if (_tmp){
				input.DA("The modification was successful.", null);
			}
		}
	}
	/// <summary>
	/// Moves the entry DN under NewParentDN. Unlike delete and rename, it writes its result keys
	/// whatever the outcome.
	/// </summary>
	class EYn: ECO, fj{
		public string sG(){
			String _text = "";
			
			return _text;
		}
		public void EF(DuC input){
			((nR)this).o = input;
			bool _tmp;
			
			_tmp = lA.jw(input.ki("DN"));
			if (_tmp){
				throw EYg.L("Move DN Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "DN" });
			}
			_tmp = lA.jw(input.ki("NewParentDN"));
			if (_tmp){
				throw EYg.L("Move DN Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "NewParentDN" });
			}
			M = new vgO((ECS)this);
			J = "movetodn";
			a(J);
			T();
			M.I(input.ki("DN"));
			M.qX(input.ki("NewParentDN"));
			d();
			_tmp = (M.j() == 0);
			if (_tmp){
				this.w = true;
			}
			input.Dx("resultcode", String.Concat(M.j()));
			input.Dx("result", M.f());
			input.Dx("modified", String.Concat(this.w));
			B();
			// The failure text reads back the resultcode and result just stored through
			// input.YE(). With code 5 it reads: The movement was unsuccessful with code 5:
			// followed by the description and a period.
			input.DA("The movement was " + ((this.w) ? "successful" : "unsuccessful with code " + input.YE().kH("resultcode") + ": " + input.YE().kH("result")) +".", null);
		}
	}
	/// <summary>
	/// Removes DNs from a group's Member value by rewriting that value with an UPDATE statement run
	/// through the connection taken from the input.
	/// </summary>
	class EYR: ECO, fj{
		internal Sv connection;
		internal string groupId;
		public string sG(){
			String _text = "";
			
			return _text;
		}
		public void EF(DuC input){
			((nR)this).o = input;
			// The connection must be present in the input under connection and be an Sv, or this
			// cast throws. It is tagged with opName before validation runs.
			this.connection = (Sv)input.kG("connection");
			this.connection.r("opName", (object)"RemoveMembersFromGroup");
			bool _tmp;
			
			_tmp = lA.jw(input.ki("GroupId"));
			if (_tmp){
				throw EYg.L("RemoveMembersFromGroup Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "GroupId" });
			}
			_tmp = lA.jw(input.ki("UserDNs"));
			if (_tmp){
				throw EYg.L("RemoveMembersFromGroup Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "UserDNs" });
			}
			groupId = ((nR)this).o.ki("GroupId");
			RemoveMembers();
			input.Dx("Success", "True");
			input.Yi();
		}
		/// <summary>
		/// Reads the group's current members, resolves UserDNs into rows with gvA.w, and removes
		/// every DN found in each row's dn value, which is split on semicolons. The remainder is
		/// written back.
		/// </summary>
		private void RemoveMembers(){
			gYD<String> members = d(connection, groupId);
			Epu[] users;
			Exception error;
			try {
				users = gvA.w(connection.lA(),  ((nR)this).o.ki("UserDNs"), null, null, true, true);
			} catch (Exception ex) {
				error = ex;
				throw new kS(error);
			}
			foreach (Epu user in users)
			{
				String[] dns = lA.vP(user.kH("dn"), ';');
				foreach (String dn in dns)
				{
					members.Remove(dn);
				}
			}
			// Each remaining member is followed by a semicolon. For members a, b and c with b
			// removed, the loop builds a;c; before the lA.Yu and lA.vm step.
			String memberList = "";
			foreach (String member in members.o()){
				memberList = memberList + member + ";";
			}
			bool _tmp;
			
			_tmp = lA.Yu(memberList, ";", true);
			if (_tmp){
				memberList = lA.vm(memberList, ';');
			}
			DpY parameters = new DpY();
			String query = "";
			
			// When no members remain, the statement sets Member to NULL. The @userDNs parameter is
			// added in both cases.
			_tmp = lA.jw(memberList);
			if (_tmp){
				query = "UPDATE Group Set Member = NULL Where Id = @group";
			}else {
				query = "UPDATE Group Set Member = @userDNs Where Id = @group";
			}
			parameters.Add(new DpC("@group", 16, groupId));
			parameters.Add(new DpC("@userDNs", 16, memberList));
			try{
				// Failures in the lookup above and in this statement are both wrapped in kS, so
				// callers see one exception type.
				HH command = connection.PH().NC(connection, 1, query);
				command.Ei(parameters);
			}catch (Exception ex){
				error = ex;
				throw new kS(error);
			}
		}
	}
	/// <summary>
	/// Sets a new password on the entry DN without the old one, using a single value slot.
	/// </summary>
	class EYv: ECO, fj{
		public string sG(){
			String _text = "";
			
			return _text;
		}
		public void EF(DuC input){
			((nR)this).o = input;
			String passwordAttribute = "unicodePwd";
			bool _tmp;
			String newPassword;
			byte[] newBytes;
			
			_tmp = lA.jw(input.ki("DN"));
			if (_tmp){
				throw EYg.L("Reset Password Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "DN" });
			}
			_tmp = lA.jw(input.ki("newpassword"));
			if (_tmp){
				throw EYg.L("Reset Password Exception", "Property ' {0} ' must be specified in the input.", new object[] {  "NewPassword" });
			}
			_tmp = !(lA.jw(input.ki("passwordAttribute")));
			if (_tmp){
				passwordAttribute = input.ki("passwordAttribute");
			}
			M = new vgO((ECS)this);
			J = "setpassword";
			a(J);
			T();
			newPassword = null;newBytes = null;
			// Uses the same encoding rule as ECu: quoted UTF-16LE for unicodePwd, and lA.FC on the
			// raw text for any other attribute.
			_tmp = EEX.e(passwordAttribute, "unicodePwd");
			if (_tmp){
				newPassword = "\"" + input.ki("newpassword") + "\"";
				try {
					newBytes = Encoding.Unicode.GetBytes(newPassword);
				} catch (Exception) {
					throw EYg.L("Ldap Reset Password Exception", "The password text can't be encoded to UTF-16LE bytes.", new object[] {  });
				}
			}else {
				newPassword = input.ki("newpassword");
				newBytes = lA.FC(newPassword);
			}
			M.w(passwordAttribute);
			M.I(0, newBytes);
			// Code 2 is the number EYD.EF assigns to REPLACE. Unlike ECu, the DN is set on M after
			// the slot.
			M.L(0, 2);
			M.I(input.ki("dn"));
			M.DB();
			d();
			_tmp = (M.j() == 0);
			if (_tmp){
				this.w = true;
			}
			input.Dx("resultcode", String.Concat(M.j()));
			input.Dx("result", M.f());
			input.Dx("success", String.Concat(this.w));
			B();
			// The success text matches an EYg catalog key exactly, with no period. The failure
			// text uses the catalog's LDAP Code format with the code and description filled in.
			input.DA(((this.w) ? "Password modified successfully" :  lA.ve("LDAP Code: {0}. Description: {1}", new String[] { String.Concat(M.j()), M.f() })), null);
		}
	}
	/// <summary>
	/// Searches from a base DN with scope, filter, paging, limits and per-column formats, then
	/// repeats the search for each pending ECz range window.
	/// </summary>
	class EYi: ECO, fj{
		internal EEp searchState = new EEp();
		public string sG(){
			String _text = "";
			
			return _text;
		}
		public void EF(DuC input){
			((nR)this).o = input;
			bool _tmp;
			String scope,sortAttributes,filter;
			int index,timeLimit,pageSize;
			ECz range;
			
			M = new vgO((ECS)this);
			J = "search";
			a(J);
			T();
			_tmp = !(lA.jw(input.ki("dn")));
			if (_tmp){
				M.I(input.ki("dn"));
			}else {
				
				// This branch only runs when dn is empty, so the condition reduces to
				// "noUserFilter is set". A base DN is therefore required when noUserFilter is set.
				_tmp = !(lA.jw(input.ki("dn")) && lA.jw(input.ki("noUserFilter")));
				if (_tmp){
					throw EYg.L("500", "Property ' {0} ' must be specified in connection string.", new object[] {  "BaseDN" });
				}
			}
			_tmp = !(lA.jw(input.YE().kH("DN")));
			if (_tmp){
				input.Dx("dn", "");
			}
			// The scope is lowercased before comparison. With no value, BASEOBJECT gives 0;
			// singlelevel gives 1, wholesubtree gives 2, and any other text also gives 0.
			scope = lA.Sh(input.ki("scope"), "BASEOBJECT").ToLower();
			_tmp = scope.Equals("singlelevel");
			if (_tmp){
				M.p(1);
			}else {
				_tmp = scope.Equals("wholesubtree");
				if (_tmp){
					M.p(2);
				}else {
					M.p(0);
				}
			}
			// Formats come as two parallel lists that must have equal lengths. Column names are
			// lowercased as keys, so a pushDataFormatCol of Photo is stored under photo.
			_tmp = input.kD("pushDataFormat") > 0;
			if (_tmp){
				_tmp = input.kD("pushDataFormat") == input.kD("pushDataFormatCol");
				if (!_tmp){
					throw EYg.L("LDAP Search Entries Exception", "pushDataFormat and pushDataFormatCol must be the same length.", new object[] {  });
				}
				R = new EEk();
				index = 0;
				while(index < input.kD("pushDataFormat")) {
					R.a(input.Di("pushDataFormatCol", index).ToLower(), input.Di("pushDataFormat", index));
					index++;
				}
			}
			// The encodingType and encodingCol lists follow the same pairing and length rule, and
			// are stored in dgr.
			_tmp = input.kD("encodingType") > 0;
			if (_tmp){
				_tmp = input.kD("encodingType") == input.kD("encodingCol");
				if (!_tmp){
					throw EYg.L("LDAP Search Entries Exception", "encodingType and encodingCol must be the same length.", new object[] {  });
				}
				dgr = new EEk();
				index = 0;
				while(index < input.kD("encodingType")) {
					dgr.a(input.Di("encodingCol", index).ToLower(), input.Di("encodingType", index));
					index++;
				}
			}
			// Values paired with each setting: timeLimit 0, pagesize 250, sizeLimit 0 (kept in
			// dgo), sort empty, and the filter objectClass=*.
			timeLimit = lA.Sv(input.ki("timeLimit"), 0);
			pageSize = lA.Sv(input.ki("pagesize"), 250);
			dgo = lA.Sv(input.ki("sizeLimit"), 0);
			sortAttributes = lA.Sh(input.ki("sortAttributes"), "");
			filter = lA.Sh(input.ki("filter"), "objectClass=*");
			M.qh(sortAttributes);
			M.qw(timeLimit);
			M.L(pageSize);
			M.y(lA.SP(input.ki("returnValues"), true));
			// Each limitAttributes entry is added to M and appended tab-separated to one line of e
			// output, which e("") closes.
			e("LDAP Search: LimitAttributes: ", 3, true, false, true);
			index = 0;
			while(index < input.kD("limitAttributes")) {
				M.w(input.Di("limitAttributes", index));
				e(input.Di("limitAttributes", index) + "\t", 3, false, false, false);
				index++;
			}
			e("", 3, true, false, false);
			e("LDAP Search: Filter='" + filter + "' Sort='" + sortAttributes + "' PageSize='" + pageSize + "' SearchSize='" + dgo + "' TimeLimit='" + timeLimit + "'", 3, true, false, true);
			M.qf(filter);
			// After n(), if r is set the loop takes the last ECz in dgu and advances its window.
			// It re-targets that ECz's DN, requests range.c() and repeats the filter. With a step
			// of 1500, the first repeat asks for range=1500-2999.
			n();
			_tmp = r;
			if (_tmp){
				P = true;
				while(dgu.AO() > 0) {
					range = dgu.ix((dgu.AO() - 1));
					range.M();
					M.I(range.m);
					M.B();
					M.w(range.c());
					M.qf(filter);
				}
			}
			y();
			d();
			_tmp = (M.j() == 0);
			if (_tmp){
				this.w = true;
			}
			B();
		}
	}
	/// <summary>
	/// Copies connection-string settings into properties under the names the LDAP layer reads,
	/// deriving basedn when UseDefaultDC is on and no BaseDN is given.
	/// </summary>
	class EYk{
		public static void L(DuC input, Epu properties){
			Sv connection = (Sv)input.kG("connection");
			// Oq.f runs before any key below is set, so every explicit setting here is applied
			// after it.
			Oq.f(properties, (wE)connection);
			bool integratedSecurity,_tmp,useDefaultDC;
			integratedSecurity = lA.SP(connection.Ps("IntegratedSecurity"), false);
			useDefaultDC = lA.SP(connection.Ps("UseDefaultDC"), false);
			vgO ldap;
			String[] domainParts;
			StringBuilder baseDN;
			int index;
			bool useInternalSecurityAPI;
			String authMechanism;
			
			_tmp = useDefaultDC;
			if (_tmp){
				properties.@is("UseDefaultDC", String.Concat(useDefaultDC));
			}
			_tmp = !lA.jw(connection.Ps("user"));
			if (_tmp){
				properties.@is("authdn", connection.Ps("user"));
			}
			_tmp = !lA.jw(connection.Ps("password"));
			if (_tmp){
				properties.@is("password", connection.Ps("password"));
			}
			// A server is required unless UseDefaultDC is true, in which case the missing value is
			// allowed.
			_tmp = !lA.jw(connection.Ps("server"));
			if (_tmp){
				properties.@is("server", connection.Ps("server"));
			}else {
				_tmp = useDefaultDC;
				if (!_tmp){
					throw EYg.L("500", "Property ' {0} ' must be specified in connection string.", new object[] {  "server" });
				}
			}
			_tmp = !lA.jw(connection.Ps("port"));
			if (_tmp){
				properties.@is("port", connection.Ps("port"));
			}
			// Version takes priority, and LDAPVersion is read only when Version fails the lA.jw
			// check.
			_tmp = !lA.jw(connection.Ps("Version"));
			if (_tmp){
				properties.@is("version", connection.Ps("Version"));
			}else {
				_tmp = !lA.jw(connection.Ps("LDAPVersion"));
				if (_tmp){
					properties.@is("version", connection.Ps("LDAPVersion"));
				}
			}
			// With no BaseDN and UseDefaultDC on, the base DN is built from the pieces lA.vL
			// returns for the domain controller name. For pieces a, b and c, the loop produces
			// DC=a,DC=b,DC=c.
			_tmp = !lA.jw(connection.Ps("BaseDN"));
			if (_tmp){
				properties.@is("basedn", connection.Ps("BaseDN"));
			}else {
				_tmp = useDefaultDC;
				if (_tmp){
					ldap = new vgO();
					ldap.qS("UseDefaultDC=true");
					ldap.qS("UseNTLMv2=true");
					domainParts = lA.vL(ldap.qS("DomainController"), ".");
					baseDN = new StringBuilder();
					index = 0;
					while(index < domainParts.Length) {
						baseDN.Append(((index == 0) ? ("DC=" + domainParts[index]) :  (",DC=" + domainParts[index])));
						index++;
					}
					properties.@is("basedn", baseDN.ToString());
				}
			}
			_tmp = !lA.jw(connection.Ps("schema"));
			if (_tmp){
				properties.@is("schema", connection.Ps("schema"));
			}
			_tmp = !lA.jw(connection.Ps("PageSize"));
			if (_tmp){
				properties.@is("pagesize", connection.Ps("PageSize"));
			}
			_tmp = !lA.jw(connection.Ps("Scope"));
			if (_tmp){
				properties.@is("Scope", connection.Ps("Scope"));
			}
			_tmp = !lA.jw(connection.Ps("DNAttributeFilter"));
			if (_tmp){
				properties.@is("DNAttributeFilter", connection.Ps("DNAttributeFilter"));
			}
			_tmp = !lA.jw(connection.Ps("FollowReferrals"));
			if (_tmp){
				properties.@is("followreferrals", connection.Ps("FollowReferrals"));
			}
			// The flag is stored as the upper-case text of its parsed bool, and an unparsable
			// value counts as false.
			_tmp = !lA.jw(connection.Ps("UseInternalSecurityAPI"));
			if (_tmp){
				useInternalSecurityAPI = lA.SP(connection.Ps("UseInternalSecurityAPI"), false);
				properties.@is("UseInternalSecurityAPI", lA.jB(useInternalSecurityAPI).ToUpper());
			}
			_tmp = !lA.jw(connection.Ps("AuthMechanism"));
			if (_tmp){
				properties.@is("authmechanism", connection.Ps("AuthMechanism"));
			}
			_tmp = !lA.jw(connection.Ps("connectionobject"));
			if (_tmp){
				properties.@is("connectionobject", connection.Ps("connectionobject"));
			}
			_tmp = !lA.jw(connection.Ps("FriendlyGUID"));
			if (_tmp){
				properties.@is("FriendlyGUID", connection.Ps("FriendlyGUID"));
			}
			_tmp = !lA.jw(connection.Ps("FriendlySID"));
			if (_tmp){
				properties.@is("FriendlySID", connection.Ps("FriendlySID"));
			}
			// SSLMode is set to EXPLICIT only when UseSSL is present and lA.SP reads it as true.
			_tmp = lA.jw(connection.Ps("UseSSL")) || !lA.SP(connection.Ps("UseSSL"), false);
			if (!_tmp){
				properties.@is("SSLMode", "EXPLICIT");
			}
			// Integrated security requires the mechanism to pass the lA.SA comparison with
			// NEGOTIATE, where a missing value counts as SIMPLE. It then blanks authdn and
			// password, overriding the user and password copied earlier.
			_tmp = integratedSecurity;
			if (_tmp){
				authMechanism = lA.Sh(properties.kH("AuthMechanism"), "SIMPLE");
				_tmp = lA.SA(authMechanism, "NEGOTIATE");
				if (!_tmp){
					throw new il("LDAP", "Integrated Authentication only supported when AuthMechanism is set to NEGOTITATE");
				}
				properties.@is("authdn", "");
				properties.@is("password", "");
			}
		}
	}
}
