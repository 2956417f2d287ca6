/*
 * Flattens streamed JSON into key/value pairs in output, which GetFlattened returns. WriteValue
 * pushes array and object paths deeper than output.G() onto E, notes their kind in aoe when C is
 * set, and builds indexed paths in aod when H sets an array limit. WriteText pops E on "]" or "}"
 * and emits the collected text through EmitPair. When E is empty, EmitValue writes scalars
 * directly under their path, and SetPathMap always throws NotSupported.
 */
using System;
using EvdeFen.Sql;

namespace QueryRewriting {
	partial class ObjectStackWriter : JsonItemStream {
		public override PropertyDictionary<string, string> GetFlattened(){
			PropertyDictionary<string, string> result = output.m();
			return result;
		}
		public override void SetPathMap(FPS tablesKeyColumnNames){
			throw ExceptionConverter.WrapRecord(new ErrorRecord(ErrorCode.NotSupported, "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates"));
		}
		public override void SetIgnoreCase(bool orderStack){
			base.SetIgnoreCase(orderStack);
			// The same flag is also handed to aod.SetEscaping.
			aod.SetEscaping(orderStack);
		}
		public override void BeginElement(string val){
			base.BeginElement(val);
			try
			{
				// D collects the element name only while E is non-empty; WriteText passes it to
				// E.R and resets it with k(0) in its finally block.
				if (!this.E.S()) {
					D.Md(val);
				}
			} catch (Exception ex) {
				pendingError = ex;
			}
		}
		public override void WriteValue(string val){
			string text;
			int num;
			string text2;
			if (pendingError != null) return;
			base.WriteValue(val);
			val = ResolveToken(val);
			// Nothing is done unless output.H() holds; with hasPathFilter, an array at exactly
			// output's path length is skipped.
			if (output.H() && (!hasPathFilter || !isArray || !(pathBuilder.GetLength() == output.G().Length))) {
				try
				{
					if (this.E.S()) {
						// With E empty, only containers deeper than output's path are pushed;
						// objects are left out when g is set.
						if (isObject && !g) {
							if (pathBuilder.GetLength() > output.G().Length) {
								text = pathBuilder.ToString();
								this.E.R(text);
								if (C) {
									aoe.W(text, "object");
								}
							}
						} else if (isArray) {
							if (pathBuilder.GetLength() > output.G().Length) {
								text = pathBuilder.ToString();
								this.E.R(text);
								if (C) {
									aoe.W(text, "array");
								}
								// With an array limit, aod starts from the full path text, then
								// grows by later tokens.
								if (HasArrayLimit()) {
									if (aod.GetLength() > 0) {
										aod.AppendSegment(GetToken((tokenizer.Z() - 2), null));
									} else {
										aod.AppendRaw(text);
									}
								}
							}
						}
					} else if (aod.GetLength() > 0) {
						if (isArray || isObject) {
							num = tokenizer.Z() - 2;
							// num steps back past open-bracket positions to the enclosing
							// container, whose index decides whether aod grows or is reset.
							// Example: with H = 3, index 2 grows aod and index 3 resets it.
							while (JsonSerializerBase.IsAfterOpenBracket(tokenizer, num)) {
								num--;
							}
							if (WithinArrayLimit(tokenizer.bh(num))) {
								if (tokenizer.bE(num).Equals("[")) {
									aod.AppendIndex(tokenizer.bh(num));
								} else {
									aod.PushLength();
								}
								// aod paths are pushed only while E holds fewer than two entries,
								// so deeper nested containers get no entry of their own.
								if (this.E.c() < 2) {
									if (isObject && !g) {
										text2 = aod.ToString();
										this.E.R(text2);
										if (C) {
											aoe.W(text2, "object");
										}
									} else if (isArray && HasArrayLimit()) {
										text2 = aod.ToString();
										this.E.R(text2);
										if (C) {
											aoe.W(text2, "array");
										}
									}
								}
							} else {
								aod.Reset();
							}
						} else {
							aod.AppendSegment(val);
						}
					}
					if (!this.E.S()) {
						if (isArray) {
							this.E.p(GetToken((tokenizer.Z() - 2), null));
						} else if (isObject) {
							this.E.W(GetToken((tokenizer.Z() - 2), null));
						}
					}
				} catch (Exception ex) {
					pendingError = ex;
				}
			}
		}
		public override void WriteText(string val){
			try
			{
				{
					string text;
					text = ResolveToken(val);
					bool flag = StringUtil2.CZ(text);
					if (!this.E.S()) {
						if (text.Equals("]")) {
							this.E.X();
							if (this.E.Y()) {
								EmitPair(this.E.J(), (this.E.m() as string));
								this.E.k();
								isValueStart = false;
							}
						} else if (text.Equals("}")) {
							{
								this.E.l();
								if (this.E.Y()) {
									EmitPair(this.E.J(), (this.E.m() as string));
									this.E.k();
								}
							}
						} else {
							if (flag || ((tokenizer.X() != 0) && (tokenizer.X() != 1))) {
								{
									// Scalar text inside a tracked container is emitted under
									// aod's path, with the array index when CZ holds and the index
									// passes the limit.
									if ((this.E.c() < 2) && (aod.GetLength() > 0)) {
										if (flag) {
											{
												int num = tokenizer.Z() - 1;
												if (WithinArrayLimit(tokenizer.bh(num))) {
													aod.AppendIndex(tokenizer.bh(num));
													EmitPair(aod.ToString(), currentValue);
													aod.PopLength();
												}
											}
										} else {
											EmitPair(aod.ToString(), currentValue);
										}
									}
									if (!this.E.Y()) {
										{
											this.E.R(text, D.ToString());
										}
									}
								}
							}
						}
					} else if (flag) {
						// With E empty, a scalar at output's exact path length is emitted with its
						// index appended, then popped so pathBuilder is unchanged.
						if (pathBuilder.GetLength() == output.G().Length) {
							int num2 = tokenizer.Z() - 1;
							if (WithinArrayLimit(tokenizer.bh(num2))) {
								pathBuilder.AppendIndex(tokenizer.bh(num2));
								EmitPair(pathBuilder.ToString(), currentValue);
								pathBuilder.PopLength();
							}
						}
					}
					if (!flag) {
						{
							aod.PopLength();
						}
					}
					base.WriteText(val);
				}
			} catch (Exception ex) {
				pendingError = ex;
			} finally {
				// D is cleared after every token, even when an exception was stored.
				D.k(0);
			}
		}
		protected internal override void EmitValue(string val){
			string text = pathBuilder.ToString();
			// On the first page, a value at a repeat path is kept in lastValue as well as written.
			if (!pageEmitted && repeatPaths.N() > 0 && PathBuilder.ContainsMatch(repeatPaths, text)) {
				lastValue = currentValue;
			}
			if (output.H() && this.E.S()) {
				output.N(text, currentValue);
			}
		}
		protected internal virtual void EmitPair(string key, string val){
			output.N(key, val);
		}
		private bool HasArrayLimit(){
			// Any nonzero H counts as a limit, including a negative one.
			return !(this.H == 0);
		}
		private bool WithinArrayLimit(int i){
			// A negative H accepts every index; otherwise indexes 0 to H-1 pass. Example: H = 2
			// accepts 0 and 1 and rejects 2.
			return ((this.H < 0) || (i < this.H));
		}
	}
}
