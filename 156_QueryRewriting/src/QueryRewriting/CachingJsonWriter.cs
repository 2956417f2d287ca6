/*
 * Tracks JSON array and object values whose paths appear in pathNameMap (or in aoc) while tokens
 * stream through BeginElement, WriteValue and WriteText. Each matching container is pushed onto
 * aoa, and when its closing "]" or "}" arrives, its collected text goes to output under the name
 * looked up for that path. SetPathMap must run before streaming: it fills anz with every mapped
 * path, and EmitValue strikes paths off as values appear, clearing j once none remain. The three
 * public writers return early once pendingError holds an exception, and they store any new
 * exception there instead of throwing.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace QueryRewriting {
	partial class CachingJsonWriter : PathAwareEmitter {
		public override void SetPaths(ResultList<string> sqlAliases){
			base.SetPaths(sqlAliases);
			// Unless X is set, a new path list discards anz and clears j, so paths left over from
			// an earlier SetPathMap are no longer matched.
			if (!X) {
				j = false;
				if (anz != null) {
					anz.Clear();
					anz = null;
				}
			}
		}
		public override void SetPathMap(FPS tablesKeyColumnNames){
			base.SetPathMap(tablesKeyColumnNames);
			// With hasNameFilter, anz gets every key of pathNameMap with an empty value, so
			// EmitValue can remove each one as it is seen; j is true exactly when this set was
			// built.
			if (hasNameFilter) {
				anz = new FPS(pathNameMap.D());
				Cursor enumerator = pathNameMap.I();
				while (enumerator.xi()) {
					anz.b(((string)enumerator.xC()), "");
				}
				j = true;
			} else {
				j = false;
			}
		}
		public override void BeginElement(string val){
			if (pendingError != null) return;
			base.BeginElement(val);
			try
			{
				// aob holds the element name only while aoa is non-empty; WriteText hands it to
				// aoa.R and clears it in its finally block.
				if (!aoa.S()) {
					aob = val;
				}
			} catch (Exception ex) {
				pendingError = ex;
			}
		}
		public override void WriteValue(string val){
			string text;
			bool flag;
			string text2;
			if (pendingError != null) return;
			base.WriteValue(val);
			val = ResolveToken(val);
			text = pathBuilder.ToString();
			// On the first page, a container whose path matches repeatPaths is pushed and flagged
			// with j and b, so that WriteText stores its text in lastValue instead of emitting it.
			if (!pageEmitted && repeatPaths.N() > 0 && ((isArray || isObject) && PathBuilder.ContainsMatch(repeatPaths, text))) {
				aoa.R(text);
				j = true;
				b = true;
			} else {
				if (!output.H() && !Y) {
					return;
				}
				// An array sitting exactly at output's path length is skipped unless it comes
				// right after an opening bracket.
				if (isArray && pathBuilder.GetLength() == output.G().Length && !JsonSerializerBase.IsAfterOpenBracket(tokenizer, tokenizer.Z() - 1)) {
					return;
				}
			}
			// flag lets the push helpers replace an aoa entry at the current path; it needs anx
			// and a path matching output.G().
			flag = anx && pathBuilder.MatchesPath(output.G());
			try
			{
				if (isArray || isObject) {
					text2 = pathBuilder.ToString();
					// Key-column paths from aoc are tried for the path itself, then for c, and
					// when H is set for c with the current index appended; PopLength restores c.
					if (n) {
						PushKeyColumnPath(text2, flag);
						if (K) {
							PushKeyColumnPath(c.ToString(), false);
							if (H) {
								c.AppendIndex(tokenizer.bh(tokenizer.Z() - 1));
								PushKeyColumnPath(c.ToString(), false);
								c.PopLength();
							}
						}
						AdvanceStack();
					}
					if (j) {
						PushMatchingPath(text2, flag);
						AdvanceStack();
					}
				}
			}
			catch (Exception ex) {
				pendingError = ex;
			}
		}
		public override void WriteText(string val){
			if (pendingError != null) return;
			string text = ResolveToken(val);
			try
			{
				if (!aoa.S()) {
					// On a closing bracket, once aoa.Y() holds, the text goes to output named from
					// aoc (when n is set and aoc has the path) or else from pathNameMap. A repeat
					// path flagged by b instead keeps its text in lastValue and resets b.
					if (text.Equals("]")) {
						aoa.X();
						if (aoa.Y()) {
							if (!b || !PathBuilder.ContainsMatch(repeatPaths, aoa.J())) {
								if (n && aoc.ContainsKey(aoa.J())) {
									output.N(aoa.J(), ((string)aoc.S(aoa.J())), (aoa.m() as string));
								} else {
									output.N(aoa.J(), ((string)pathNameMap.S(aoa.J())), (aoa.m() as string));
								}
							} else {
								lastValue = (aoa.m() as string);
								b = false;
							}
							aoa.k();
							isValueStart = false;
						}
					} else if (text.Equals("}")) {
						aoa.l();
						if (aoa.Y()) {
							if (!b || !PathBuilder.ContainsMatch(repeatPaths, aoa.J())) {
								if (n && aoc.ContainsKey(aoa.J())) {
									output.N(aoa.J(), ((string)aoc.S(aoa.J())), (aoa.m() as string));
								} else {
									output.N(aoa.J(), ((string)pathNameMap.S(aoa.J())), (aoa.m() as string));
								}
							} else {
								lastValue = (aoa.m() as string);
								b = false;
							}
							aoa.k();
						}
					} else {
						if (allowRepeatPath && !any) {
							UpdateSkipFlag();
						}
						// Text is pushed when CZ holds or tokenizer.X() is neither 0 nor 1, and
						// aoa.Y() is false; F tells EmitValue that this call pushed.
						if ((StringUtil2.CZ(text) || ((tokenizer.X() != 0) && (tokenizer.X() != 1))) && !aoa.Y()) {
							aoa.R(text, aob);
							F = true;
						}
					}
				}
				base.WriteText(val);
			} catch (Exception ex) {
				pendingError = ex;
			} finally {
				// aob, F and useWildcardPath last for one token only, so they are reset even when
				// an exception was stored.
				aob = null;
				F = false;
				useWildcardPath = false;
			}
		}
		/// <summary>
		/// useWildcardPath makes EmitValue skip base.EmitValue for a token whose path is not a
		/// name-filtered key.
		/// </summary>
		private void UpdateSkipFlag(){
			bool flag = (hasNameFilter && pathNameMap.ContainsKey(pathBuilder.ToString()));
			useWildcardPath = !flag;
		}
		protected internal override void EmitValue(string val){
			int num;
			string text;
			string text2;
			string text3;
			if (F && StringUtil2.CZ(val)) {
				// With j and d, the indexed forms of c and y are written straight to output when
				// pathNameMap names them.
				if (j && d) {
					num = tokenizer.Z() - 1;
					c.AppendIndex(tokenizer.bh(num));
					text = c.ToString();
					c.PopLength();
					if (pathNameMap.ContainsKey(text)) {
						output.N(text, ((string)pathNameMap.S(text)), currentValue);
					}
					num = tokenizer.Z() - 1;
					y.AppendIndex(tokenizer.bh(num));
					text2 = y.ToString();
					y.PopLength();
					if (pathNameMap.ContainsKey(text2)) {
						output.N(text2, ((string)pathNameMap.S(text2)), currentValue);
					}
				} else if ((aoc != null) && !aoc.ContainsKey(c.ToString())) {
					base.EmitValue(val);
				}
			} else {
				if (j) {
					// Example: with mapped paths /a and /b, values seen at both remove both from
					// anz; it is then empty, so it is dropped and j cleared.
					if ((!M) && ((j && anz != null) && (anz.D() > 0))) {
						text3 = pathBuilder.ToString();
						if (anz.ContainsKey(text3)) {
							anz.Remove(text3);
						}
						if (base.j) {
							text = c.ToString();
							if (anz.ContainsKey(text)) {
								anz.Remove(text);
							}
							text2 = y.ToString();
							if (anz.ContainsKey(text2)) {
								anz.Remove(text2);
							}
						}
						if (anz.D() == 0) {
							anz = null;
							j = false;
						}
					}
				}
				if (!useWildcardPath) {
					base.EmitValue(val);
				}
			}
		}
		private void PushMatchingPath(string text, bool flag){
			bool flag2;
			string text2;
			string text3;
			// A mapped path is pushed unless aoa already holds a path starting with it, or flag
			// forces it. Failing that, the path plus "/" and LikeWildcard is tried for objects or
			// right after an opening bracket. Any push drops anz.
			if (pathNameMap.ContainsKey(text)) {
				flag2 = aoa.S() || !aoa.J().StartsWith(text);
				if (flag2 || flag) {
					if (flag && !aoa.S() && pathBuilder.MatchesPath(aoa.J())) {
						aoa.k();
					}
					aoa.R(text);
					anz = null;
				}
			} else if ((flag || aoa.S()) && ((isObject || JsonSerializerBase.IsAfterOpenBracket(tokenizer, tokenizer.Z() - 1)) && pathNameMap.ContainsKey((text + ("/" + JsonSerializerBase.LikeWildcard))))) {
				text = (text + ("/" + JsonSerializerBase.LikeWildcard));
				if (flag && !aoa.S() && PathBuilder.IsExactMatch(text, aoa.J())) {
					aoa.k();
				}
				aoa.R(text);
				anz = null;
			}
			// The paths in c and y are also pushed when mapped and not already on top of aoa.
			if (base.j) {
				text2 = c.ToString();
				if (pathNameMap.ContainsKey(text2)) {
					if (aoa.S() || !PathBuilder.IsExactMatch(aoa.J(), text2)) {
						aoa.R(text2);
						anz = null;
					}
				}
				text3 = y.ToString();
				if (pathNameMap.ContainsKey(text3)) {
					if (aoa.S() || !PathBuilder.IsExactMatch(aoa.J(), text3)) {
						aoa.R(text3);
						anz = null;
					}
				}
			}
		}
		private void AdvanceStack(){
			if (!aoa.S()) {
				if (isArray) {
					// The token two positions back is handed to aoa, through p for arrays and W
					// for objects.
					aoa.p(GetToken((tokenizer.Z() - 2), null));
				} else if (isObject) {
					aoa.W(GetToken((tokenizer.Z() - 2), null));
				}
			}
		}
		private void PushKeyColumnPath(string text, bool flag){
			if (aoc.ContainsKey(text)) {
				// An entry is pushed only when aoa is empty or holds a different path; with flag,
				// a matching top entry is popped first.
				if (aoa.S() || !PathBuilder.IsExactMatch(aoa.J(), text)) {
					if (flag && !aoa.S() && pathBuilder.MatchesPath(aoa.J())) {
						aoa.k();
					}
					aoa.R(text);
				}
			}
		}
	}
}
