/*
 * Two record rewriters built on ER. RuleSet stores rules in the order they are added. For each
 * record it picks a type code, keeps the rules whose criteria match the record's key parts, and
 * passes the record through each kept rule's Transform before handing it to the base Rewrite.
 * UriRewriter acts only when ayg is YvY.Uri. It fills missing key parts from configured
 * replacements, gated by mask bits, and shortens long names. It also rebuilds XMn records when Eq
 * accepts an ExportWriter over the request.
 */
using System;
using System.Data;
using System.Resources;


namespace App.Buffers {
	internal sealed class RuleSet : ER {
		private ResultList<Rule> rules;

		public RuleSet() {
			rules = new ResultList<Rule>();
		}
		
		public void AddTargetRule(string from, string to, string fromUdt, string toUdt, string typeName) {
			RuleSet.TargetRule rule = new RuleSet.TargetRule(from, to, fromUdt, toUdt, typeName);
			this.rules.Add(rule);
		}
		
		public void AddScopeRule(string from, string to, string fromUdt, string toUdt) {
			RuleSet.ScopeRule rule = new RuleSet.ScopeRule(from, to, fromUdt, toUdt);
			this.rules.Add(rule);
		}
		
		/// <summary>
		/// Rules run in insertion order, and each one sees the record returned by the one before
		/// it.
		/// </summary>
		protected override Record Rewrite(Record record) {
			int type = ResolveType(record);
			Rule[] matching = this.SelectRules(type, record);
			Rule[] list = matching;
			for (int len = 0; len < list.Length; ++len) {
				Rule rule = list[len];
				record = rule.Transform(record);
			}
			Record result = base.Rewrite(record);
			return result;
		}

		private Rule[] SelectRules(int type, Record record) {
			ResultList<Rule> selected = new ResultList<Rule>();
			int count = this.rules.qX();
			// A null key leads to matching with null for the first three criteria instead of the
			// key's x, h and S parts.
			ColumnKey key = ayh.yE((record.di() == null ? null : record.di().S()));
			for (int index = 0; index < count; ++index) {
				Rule rule = this.rules.lH(index);
				// The double negation reduces to this: with no key, add the rule if it matches
				// null parts; with a key, add it if it matches the key's x, h and S parts.
				// record.m() is the fourth criterion in both cases.
				if (!((key != null || !rule.Matches(type, null, null, null, record.m())) && (key == null || !rule.Matches(type, key.x(), key.h(), key.S(), record.m())))) {
					selected.Add(rule);
				}
			}
			Rule[] result = selected.x(typeof(Rule));
			return result;
		}
		
		/// <summary>
		/// The checks run in order, so membership in ayh.dj() gives 1 whatever ayg holds; with no
		/// match the code is 0.
		/// </summary>
		private int ResolveType(Record record) {
			int num = 0;
			if (ayh.dj().IndexOf(record) > -1) {
				num = 1;
			}
			else if (ayg == YvY.ZDa) {
				num = 3;
			}
			else if (ayg == YvY.XA) {
				num = 6;
			}
			else if (ayg == YvY.XMk) {
				num = 5;
			}
			else if (ayg == YvY.YZ) {
				num = 4;
			}
			return num;
		}

		internal sealed class ScopeRule : Rule {
			private string from;
			private string to;
			private string fromUdt;
			private string toUdt;
			public ScopeRule(string _From, string _To, string _FromUDT, string _ToUDT) {
				this.from = _From;
				this.to = _To;
				this.fromUdt = _FromUDT;
				this.toUdt = _ToUDT;
			}
			
			protected internal override Record Transform(Record lot) {
				// The replacement Yul receives m() as both its second and third arguments; XMb
				// records and those where e() is true pass through unchanged.
				if (lot is Yul && !(lot is XMb) && !(lot.e())) {
					lot = new Yul(lot.di(), lot.m(), lot.m(), lot.du());
				}
				return lot;
			}
			
			/// <summary>
			/// A null criterion acts as a wildcard, and only type 1 records can match.
			/// </summary>
			protected internal override bool Matches(int Type, string From, string To, string FromUDT, string ToUDT) {
				return Type == 1 && (this.from == null || StringHelper.si(From, this.from)) && (this.to == null || StringHelper.si(To, this.to)) && (this.fromUdt == null || StringHelper.si(FromUDT, this.fromUdt)) && (this.toUdt == null || StringHelper.si(ToUDT, this.toUdt));
			}
		}
		
		internal sealed class TargetRule : Rule {
			private string from;
			private string to;
			private string fromUdt;
			private string toUdt;
			private string typeName;
			public TargetRule(string _From, string _To, string _FromUDT, string _ToUDT, string _TypeName) {
				this.from = _From;
				this.to = _To;
				this.fromUdt = _FromUDT;
				this.toUdt = _ToUDT;
				this.typeName = _TypeName;
			}

			protected internal override bool Matches(int Type, string From, string To, string FromUDT, string ToUDT) {
				// Type is ignored here, and toUdt is always compared rather than treated as a
				// wildcard when null.
				return (this.from == null || StringHelper.si(From, this.from)) && (this.to == null || StringHelper.si(To, this.to)) && (this.fromUdt == null || StringHelper.si(FromUDT, this.fromUdt)) && StringHelper.si(ToUDT, this.toUdt);
			}

			protected internal override Record Transform(Record lot) {
				if (lot is Yul && !(lot is XMb)) {
					// e() chooses the constructor; only the e() branch carries v() into the new
					// Yul.
					if (lot.e()) {
						lot = new Yul(lot.di(), this.typeName, lot.v(), lot.du());
					}
					else {
						lot = new Yul(lot.di(), this.typeName, lot.du());
					}
				}
				return lot;
			}
		}
	}
	
	internal abstract class Rule {
		protected internal abstract Record Transform(Record p0);
		protected internal abstract bool Matches(int p0, string p1, string p2, string p3, string p4);
	}
	
	internal sealed class UriRewriter : ER {
		/// <summary>
		/// Only a positive value enables truncation, so the default -1 leaves names untouched.
		/// </summary>
		private int maxNameLength = -1;
		
		/// <summary>
		/// Bit 4 keeps the x part and bit 2 keeps the h part; bit 1 is not read in this class.
		/// </summary>
		private int componentMask = 7;
		
		private string replacementHost;
		
		private string replacementPath;
		public UriRewriter() {
			this.replacementHost = null;
			this.replacementPath = null;
		}
		
		public void SetComponentMask(int _Types) {
			this.componentMask = _Types;
		}
		
		public void SetReplacementHost(string _NewCatalog) {
			this.replacementHost = _NewCatalog;
		}
		
		public void SetReplacementPath(string _NewSchema) {
			this.replacementPath = _NewSchema;
		}

		protected override ColumnKey RewriteUriParts(ColumnKey key) {
			if (ayg == YvY.Uri) {
				string text = null;
				string text2 = key.x();
				// With the bit clear, text stays null, so for example mask 2 drops the x part from
				// any rebuilt key.
				if ((this.componentMask & 4) > 0) {
					text = text2;
					if(text == null) {
						text = this.replacementHost;
					}
				}
				string text3 = null;
				string text4 = key.h();
				if ((this.componentMask & 2) > 0) {
					text3 = text4;
					if(text3 == null) {
						text3 = this.replacementPath;
					}
				}
				string text5 = key.S();
				string text6 = text5;
				// For example, a limit of 8 sends a 12-character name through StringHelper.K with
				// start 0 and length 8.
				if (this.maxNameLength > 0) {
					if (text6 != null && text6.Length > this.maxNameLength) {
						text6 = global::StringHelper.K(text6, 0, this.maxNameLength);
					}
				}
				bool flag = false;
				// The key is rebuilt only when some part changed, and every other property is
				// copied across; g gets K() when xv() is true, otherwise the original name.
				if (!StringHelper.si(text2, text) || !StringHelper.si(text4, text3) || !StringHelper.si(text5, text6)) {
					flag = true;
				}
				if (flag) {
					key = ColumnKey.F(text, text3, text6).g(key.xv() ? key.K() : text5).x(key.v()).J(key.o()).R(key.Q()).Y(key.L()).P(key.Z()).m(key.xj()).F();
				}
			}
			ColumnKey result = base.RewriteUriParts(key);
			return result;
		}
		
		protected override Record RewriteRequestBody(Record record) {
			if (record is XMn) {
				// Both casts throw InvalidCastException if ds() is not XMk or the request is not
				// also a ServiceContext.
				IRestRequest request = (IRestRequest)((XMk)record.ds()).R().dX();
				if (Eq(new ExportWriter((ServiceContext)request))) {
					record = new XMn(record.v(), new XMk(request));
				}
			}
			Record result = base.RewriteRequestBody(record);
			return result;
		}
	}
}
