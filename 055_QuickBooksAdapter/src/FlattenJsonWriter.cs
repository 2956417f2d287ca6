/*
 * Flattens parsed JSON into path/value pairs held in PathState, which GetFlattenedValues returns.
 * The base JsonFlattener tracks the current path; OnStartElement then decides whether a nested
 * object or array under the active path is captured whole by Containers or split into indexed
 * paths built in PrefixStack, limited by MaxDepth. OnEndElement writes scalars at those indexed
 * paths or passes them to Containers along with the keys SetValue gathered in KeyStack. WriteValue
 * writes directly only while no container capture is running.
 */
using System;

namespace QuickBooksAdapter
{
	/// <summary>
	/// A .NET stream adapter for JSON documents and streams
	/// </summary>
	internal class FlattenJsonWriter : JsonFlattener
	{
		/// <summary>
		/// Zero turns off the prefix push in the array-capture branch; a negative value lets
		/// WithinDepth accept every index, and a positive value accepts indices 0 to MaxDepth-1, so
		/// 2 accepts [0] and [1] but not [2].
		/// </summary>
		protected internal int MaxDepth;
		protected internal bool IsNested;
		protected internal bool TrackKeyTypes;
		protected internal PathCacheWriter Containers;
		/// <summary>
		/// Keys received while Containers is capturing; passed to Containers.AddValue as one
		/// string, then emptied after every end event.
		/// </summary>
		protected internal QbXmlBuffer KeyStack;
		protected internal QbXmlBuffer PrefixStack;
		/// <summary>
		/// A tracking of the current element row types - used to tell the receiving process what type of row to expect
		/// </summary>
		protected internal KeyValueMap<string, string> KeyTypes;
		/// <summary>
		/// Length of PrefixStack before each PushPrefix, so PopPrefix can cut exactly one fragment
		/// back off.
		/// </summary>
		private IntStack PrefixMarks;
		public override KeyValueMap<string, string> GetFlattenedValues()
		{
			KeyValueMap<string, string> values = PathState.GetValues();
			return values;
		}
		public override void SetPathValues(NameValueMap pathValues)
		{
			// Always throws, so callers must read results through GetFlattenedValues.
			throw new QbException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
		}
		public override void SetValue(string key)
		{
			base.SetValue(key);
			try
			{
				bool idle = Containers.IsIdle();
				if (!idle)
				{
					KeyStack.Append(key);
				}
			}
			catch (System.Exception ex)
			{
				Error = ex;
			}
		}
		public override void OnStartElement(string token)
		{
			string path;
			int level;
			string prefix;
			bool flag = Error == null;
			if (!flag)
			{
				return;
			}
			base.OnStartElement(token);
			flag = PathState.IsActive();
			if (!flag)
			{
				return;
			}
			// Stops here when named paths are in use and an array opens exactly at the active
			// path.
			flag = !HasNamedPaths || !base.IsArrayOpen || !(CurrentPath.Length() == PathState.Path().Length);
			if (!flag)
			{
				return;
			}
			try
			{
				// With no capture running, an object (unless nested) or an array deeper than the
				// active path starts one at the current path.
				flag = !Containers.IsIdle();
				if (!flag)
				{
					flag = !IsObjectOpen || this.IsNested;
					if (!flag)
					{
						flag = CurrentPath.Length() <= PathState.Path().Length;
						if (!flag)
						{
							path = CurrentPath.ToString();
							Containers.Start(path);
							flag = !TrackKeyTypes;
							if (!flag)
							{
								KeyTypes.Set(path, "object");
							}
						}
					}
					else
					{
						flag = !base.IsArrayOpen;
						if (!flag)
						{
							flag = CurrentPath.Length() <= PathState.Path().Length;
							if (!flag)
							{
								path = CurrentPath.ToString();
								Containers.Start(path);
								flag = !TrackKeyTypes;
								if (!flag)
								{
									KeyTypes.Set(path, "array");
								}
								// With a depth limit set, the array also becomes a prefix: "/"
								// plus the key two levels up if a prefix exists, otherwise the
								// whole current path.
								flag = !HasMaxDepth();
								if (!flag)
								{
									flag = PrefixStack.Length() <= 0;
									if (!flag)
									{
										this.PushPrefix("/" + this.Reader.TokenAt(this.Reader.Depth() - 2));
									}
									else
									{
										this.PushPrefix(CurrentPath.ToString());
									}
								}
							}
						}
					}
				}
				else
				{
					flag = PrefixStack.Length() <= 0;
					if (!flag)
					{
						flag = !base.IsArrayOpen && !IsObjectOpen;
						if (!flag)
						{
							// Steps down past key levels so the enclosing container's index is the
							// one checked against the depth limit.
							level = this.Reader.Depth() - 2;
							while (JsonHandlerBase.IsKeyLevel(this.Reader, level))
							{
								level--;
							}
							// Within the limit, array items push "[i]" and other levels push an
							// empty fragment so pops stay balanced; beyond it the whole prefix is
							// dropped.
							flag = !this.WithinDepth(this.Reader.IndexAt(level));
							if (!flag)
							{
								flag = !this.Reader.TokenAt(level).Equals("[");
								if (!flag)
								{
									this.PushPrefix("[" + this.Reader.IndexAt(level) + "]");
								}
								else
								{
									this.PushPrefix("");
								}
								// A nested capture starts at the prefix only while fewer than two
								// containers are open.
								flag = Containers.Depth() >= 2;
								if (!flag)
								{
									flag = !IsObjectOpen || this.IsNested;
									if (!flag)
									{
										prefix = PrefixStack.ToString();
										Containers.Start(prefix);
										flag = !TrackKeyTypes;
										if (!flag)
										{
											KeyTypes.Set(prefix, "object");
										}
									}
									else
									{
										flag = !base.IsArrayOpen || !HasMaxDepth();
										if (!flag)
										{
											prefix = PrefixStack.ToString();
											Containers.Start(prefix);
											flag = !TrackKeyTypes;
											if (!flag)
											{
												KeyTypes.Set(prefix, "array");
											}
										}
									}
								}
							}
							else
							{
								this.PrefixMarks.Clear();
								PrefixStack.SetLength(0);
							}
						}
						else
						{
							this.PushPrefix("/" + token);
						}
					}
				}
				// Keeps the capture's nesting in step with each opened object or array, labelled
				// by the key two levels up.
				flag = Containers.IsIdle();
				if (!flag)
				{
					flag = !base.IsArrayOpen;
					if (!flag)
					{
						Containers.OpenArray(this.Reader.TokenAt(this.Reader.Depth() - 2));
					}
					else
					{
						flag = !IsObjectOpen;
						if (!flag)
						{
							Containers.OpenObject(this.Reader.TokenAt(this.Reader.Depth() - 2));
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				Error = ex;
			}
		}
		public override void OnEndElement(string token)
		{
			try
			{
				bool empty = StringHelper2.IsNullOrEmpty(token);
				int index;
				bool flag = Containers.IsIdle();
				if (!flag)
				{
					flag = !token.Equals("]");
					if (!flag)
					{
						Containers.CloseArray();
						flag = !Containers.IsComplete();
						if (!flag)
						{
							// A finished capture is stored as one flat value at the path where it
							// started.
							this.WriteFlat(Containers.Path(), Containers.Text());
							Containers.Reset();
							PendingElement = false;
						}
					}
					else
					{
						flag = !token.Equals("}");
						if (!flag)
						{
							Containers.CloseObject();
							flag = !Containers.IsComplete();
							if (!flag)
							{
								this.WriteFlat(Containers.Path(), Containers.Text());
								Containers.Reset();
							}
						}
						else
						{
							// Scalar end: the token is empty or the reader state is neither 0 nor
							// 1.
							flag = !empty && (this.Reader.State() == 0 || this.Reader.State() == 1);
							if (!flag)
							{
								flag = Containers.Depth() >= 2 || !(PrefixStack.Length() > 0);
								if (!flag)
								{
									flag = !empty;
									if (!flag)
									{
										index = this.Reader.IndexAt(this.Reader.Depth() - 1);
										flag = !this.WithinDepth(index);
										if (!flag)
										{
											// An empty token marks an array item, so reader index
											// 3 writes to prefix + "[3]", but only within
											// MaxDepth.
											this.WriteFlat(PrefixStack.ToString() + "[" + index + "]", this.CurrentValue);
										}
									}
									else
									{
										this.WriteFlat(PrefixStack.ToString(), this.CurrentValue);
									}
								}
								flag = Containers.IsComplete();
								if (!flag)
								{
									Containers.AddValue(token, KeyStack.ToString());
								}
							}
						}
					}
				}
				else
				{
					// With no capture running, a scalar array item directly at the active path is
					// written as path[index].
					flag = !empty || !(CurrentPath.Length() == PathState.Path().Length);
					if (!flag)
					{
						index = this.Reader.IndexAt(this.Reader.Depth() - 1);
						flag = !this.WithinDepth(index);
						if (!flag)
						{
							this.WriteFlat(CurrentPath.ToString() + "[" + index + "]", this.CurrentValue);
						}
					}
				}
				// Only non-empty tokens pop a prefix fragment; PopPrefix does nothing when no
				// marks remain.
				flag = empty;
				if (!flag)
				{
					PopPrefix();
				}
				base.OnEndElement(token);
			}
			catch (System.Exception ex)
			{
				Error = ex;
			}
			finally
			{
			    KeyStack.SetLength(0);
			}
		}
		protected internal override void WriteValue(string value)
		{
			string resolved = PathResolver.Resolve(CurrentPath);
			// Charset takes the current value when paging has not started and the resolved path
			// equals LastPath.
			bool flag = this.PagingStarted || StringHelper2.IsNullOrEmpty(LastPath) || !LastPath.Equals(resolved);
			if (!flag)
			{
				base.Charset = this.CurrentValue;
			}
			// Values inside a capture are skipped here; they reach PathState through the
			// container's text instead.
			flag = !PathState.IsActive() || !Containers.IsIdle();
			if (!flag)
			{
				PathState.Put(CurrentPath.ToString(), this.CurrentValue);
			}
		}
		protected internal virtual void WriteFlat(string path, string value)
		{
			PathState.Put(path, value);
		}
		private bool HasMaxDepth()
		{
			bool hasLimit = !(MaxDepth == 0);
			return hasLimit;
		}
		private bool WithinDepth(int index)
		{
			bool within = MaxDepth < 0 || index < MaxDepth;
			return within;
		}
		private void PushPrefix(string fragment)
		{
			this.PrefixMarks.Push(PrefixStack.Length());
			PrefixStack.Append(fragment);
		}
		private void PopPrefix()
		{
			bool hasMarks = !(this.PrefixMarks.Count() == 0);
			if (!hasMarks)
			{
				return;
			}
			PrefixStack.SetLength(this.PrefixMarks.Pop());
		}
	}

}
