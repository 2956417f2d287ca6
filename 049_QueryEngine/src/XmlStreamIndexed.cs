using System;
using System.Collections.Generic;

namespace QueryEngine {
	// Class for Streaming Flattened Data for Non-Aggregated XMl Streams
	class XmlStreamIndexed : XmlStreamAggregate {
		/// <summary>
		/// Set once a needed path contains a bracket after its first character; enables the
		/// instance-level lookup against aggregatePath in OpenElement.
		/// </summary>
		protected internal bool HasIndexedItems;
		/// <summary>
		/// Set when a path holds "[0]" before its final three characters; aliasMap then maps the
		/// unindexed form to the indexed one.
		/// </summary>
		protected internal bool HasZeroIndex;
		protected internal bool HasTrailingIndex;

		private NameStack nameStack;
		private bool trackTopLevel;
		private PathWriter aggregateWriter;
		private bool isAggregate;
		private bool writerOption;
		private bool hasElementNames;
		private SynchronizedTable < string, ValueList < string >> pendingAggregates;
		private HeaderCollection elementNames;
		private HeaderCollection topLevelPaths;
		private SynchronizedTable < string, string > aggregateStarts;
		private ValueList < string > parentNames;
		private ValueList < string > parentValues;



		/// <summary>
		/// Set this object's Accessors.
		/// </summary>
		/// <param name="accessors">Container of accessors to set and utilize.</param>
		public override void InitializePaths(TypedList < string > accessors) {
			// The base accessors are set up first; the top-level tracking below is dropped only
			// when the stream is not aggregated.
			base.InitializePaths(accessors);
			if(!isAggregate) {
				// Not used for child elements
				trackTopLevel = false;
				if(topLevelPaths != null) {
					topLevelPaths.Clear();
				}
				topLevelPaths = null;
			}
		}

		/// <summary>
		/// Signal that XML Streaming is complete.
		/// </summary>
		public override void CompleteOutput() {
			// Pending aggregates are written as columns before the base completes output, so the
			// last row still receives them.
			if(hasElementNames) {
				FlushAggregates();
			}
			base.CompleteOutput();
		}

		/// <summary>
		/// Signal the expected use of an aggregated XML data set.
		/// </summary>
		/// <param name="aggregated"></param>
		public override void SetAggregate(bool aggregated) {
			isAggregate = aggregated;
		}

		/// <summary>
		/// New element mapping - map Element names you are looking for.
		/// </summary>
		/// <param name="elementMap">Element Names - both GUI/XSD and XML</param>
		public override void SetRootTable(HeaderCollection elementMap) {
			base.SetRootTable(elementMap);
			if(hasTable) {
				// Include elements at top-level
				topLevelPaths = new HeaderCollection(PathTable.M());
				AttributeEnumerator keys = PathTable.t();
				while(keys.UK()) {
					topLevelPaths.C((string)keys.UH(), "");
				}
				trackTopLevel = true;
			} else {
				trackTopLevel = false;
			}
		}

		/// <summary>
		/// Element names that are needed, specifically.
		/// </summary>
		/// <param name="names"></param>
		public override void SetAggregateTable(HeaderCollection names) {
			// Normalized with LowerCaseNames, so the ContainsKey lookups in OpenElement match
			// paths in that same case form.
			elementNames = BuildNormalizedTable(names, LowerCaseNames, false);
			hasElementNames = elementNames != null && elementNames.M() > 0;

			if(hasElementNames) {
				AttributeEnumerator keys = elementNames.t();
				while(keys.UK()) {
					string path = (string)keys.UH();
					string attribute = "";
					// The attribute suffix is kept from the "@" onward and put back on both alias
					// keys; an "@" at position 0 is left in the path.
					int atIndex = path.IndexOf('@');
					if(atIndex > 0) {
						attribute = StringUtil2.S(path, atIndex);
						path = StringUtil2.C(path, 0, atIndex);
					}
					if(!HasTrailingIndex && path.EndsWith("]")) {
						HasTrailingIndex = true;
					}
					if(path.IndexOf('[') > 0) {
						HasIndexedItems = true;
						// For "a[0]/b" the "[0]" starts before Length - 3, so "a/b" is aliased to
						// "a[0]/b". A path whose only "[0]" is at the very end gives 1 < 1 false
						// and gets no alias. A path with no "[0]" gives -1, which also passes this
						// test.
						if(path.IndexOf("[0]") < path.Length - 3) {
							this.HasZeroIndex = true;
							string unindexed = StringUtil.Fd(path, "[0]", "");
							// A trailing "[0]" is cut off so the alias target names the element
							// itself and not its first occurrence.
							if(path.EndsWith("[0]")) {
								path = StringUtil2.C(path, 0, path.Length - 3);
							}

							aliasMap.Swap(unindexed + attribute, path + attribute);
						}
					}
				}
			}
		}
		public override void OpenElement(string xmlElemPath, string elemName, string elemValue, bool actualValue) {
			// Once an error is recorded every later event is ignored; the stored exception is
			// raised later by the caller.
			if(Error != null) {
				// Throw exception that is captured later
				return;
			}
			// Read before base.OpenElement extends the path, so StartAggregate receives the
			// parent's path.
			string currPath = aggregatePath.ToString();
			try {
				if(isAggregate) {
					// A pending aggregate is closed before the base moves into the new element,
					// because CloseAggregate builds the child path from the current level plus
					// elemName.
					CloseAggregate(xmlElemPath, elemName, elemValue, actualValue);
				}
			} catch(Exception e) {
				Error = e;
				return;
			}
			base.OpenElement(xmlElemPath, elemName, elemValue, actualValue);
			if(writer.HasParent()) {
				try {
					if(hasElementNames) {
						string pathName = pathBuilder.ToString();
						// A name is pushed only when the stack is empty or does not already hold
						// it, so repeated occurrences do not stack the same path twice.
						if(elementNames.ContainsKey(pathName) && (nameStack.h() || !nameStack.J(pathName))) {
							nameStack.E(pathName);
						}
						if(HasIndexedItems) {
							// With indexes - need for filter to find at the instance-level
							pathName = aggregatePath.ToString();
							// Path without array bracket indexes
							if(this.HasZeroIndex) {
								// Only if index is not zero
								if(aliasMap.ContainsKey(pathName)) {
									pathName = aliasMap.GetItem(pathName);
								}
							}

							if(elementNames.ContainsKey(pathName) && (nameStack.h() || !nameStack.J(pathName))) {
								nameStack.E(pathName);
							}
							if(HasTrailingIndex) {
								// Non-Occurring, strip of the index, since it's at the object-level
								aggregatePath.AppendIndex(pathStack.S(pathStack.S() - 2));
								string pathNonOccAll = aggregateBuffer.ToString();
								aggregatePath.RestoreLevel();
								if(elementNames.ContainsKey(pathNonOccAll) && (nameStack.h() || !nameStack.J(pathNonOccAll))) {
									nameStack.E(pathNonOccAll);
								}
							}
						}
						// The element name and its attributes are recorded only when a matching
						// path was pushed above.
						if(!nameStack.h()) {
							nameStack.h(elemName);
							if(autoClose) {
								int count = attributes.g();
								for(int i = 0; i < count; ++i) {
									nameStack.a(attributes.i(i), attributes.a(i));
								}
							}
						}
					}
					if(isAggregate) {
						// Aggregated format - only publish root-level Aggregated Elements.  Complete
						this.StartAggregate(currPath, xmlElemPath, elemName, elemValue, actualValue);
					}
				} catch(Exception e) {
					Error = e;
				}
			}
		}

		public override void CloseElement(string xmlEndElemPath, string elemName, string elemValue, bool actualValue) {
			if(Error != null) {
				// Throw exception that is captured later
				return;
			}
			try {
				// The collected name/value pairs are moved into pendingAggregates keyed by path;
				// repeated elements on the same key add more values to one list.
				if(!nameStack.h()) {
					nameStack.M(valueBuffer.ToString());
					nameStack.M();
					while(nameStack.W()) {
						// Add to hash
						if(pendingAggregates.ContainsKey(nameStack.X())) {
							// Append
							pendingAggregates.GetItem(nameStack.X()).Add(nameStack.p());
						} else {
							ValueList < string > values = new ValueList < string > ();
							values.Add(nameStack.p());
							pendingAggregates.Swap(nameStack.X(), values);
						}

						nameStack.C();
					}
				}

				// The aggregated element must map to a path that has key value equal to the current path
				if(aggregateWriter != null) {
					aggregateWriter.t(valueBuffer.ToString());
					aggregateWriter.C();
					// An existing list is always extended, but a new list is started only for
					// paths registered in aggregateStarts by StartAggregate.
					if(pendingAggregates.ContainsKey(aggregateWriter.n())) {
						// Append
						pendingAggregates.GetItem(aggregateWriter.n()).Add(aggregateWriter.ToString());
					} else {
						if(aggregateStarts.ContainsKey(aggregateWriter.n())) {
							ValueList < string > values = new ValueList < string > ();
							values.Add(aggregateWriter.ToString());
							pendingAggregates.Swap(aggregateWriter.n(), values);
						}
					}
				}
				// Stream out before the end
				if(writer.HasParent() && pendingAggregates.GetCount() > 0 && pathBuilder.MatchesBuffer(writer.GetCurrentPath())) {
					// Convert the pending Aggregates
					FlushAggregates();
				}

				base.CloseElement(xmlEndElemPath, elemName, elemValue, actualValue);
			} catch(Exception e) {
				Error = e;
			}
		}

		protected internal override void FlushPending() {
			// Flushes only when a record is open; base.FlushPending runs even when nothing is
			// pending.
			if(writer.HasParent() && pendingAggregates.GetCount() > 0) {
				// Data pending or needed for Streaming Flattened
				FlushAggregates();
			}

			base.FlushPending();
		}

		/// <summary>
		/// Alternative End Element handling.  Allows Derived Classes to use their own rules.
		/// </summary>
		/// <param name="elemName">Current Path</param>
		protected internal override void RegisterPath(string elemName) {
			// Top-level bookkeeping is updated first, so a path that was just removed is no longer
			// treated as an aggregate start.
			TrimTopLevel();
			if(trackTopLevel) {
				string path = aggregatePath.ToString();
				if(aliasMap.ContainsKey(path)) {
					path = aliasMap.GetItem(path);
				}
				// An aggregate start path is registered as a node value instead of a plain path,
				// which keeps it out of normal column registration.
				if(aggregateStarts.ContainsKey(path)) {
					base.RegisterNodeValue(elemName, true);
					return;
				}
			}
			base.RegisterPath(elemName);
		}

		/// <summary>
		/// Each pending path becomes one column, with its values joined by TextBuilder.NV and
		/// labelled through PathTable. The table is cleared afterwards, so each value is written
		/// once.
		/// </summary>
		private void FlushAggregates() {
			AttributeEnumerator keys = pendingAggregates.GetKeyList();
			while(keys.UK()) {
				// key == element path - value == aggregate path
				string path = (string)keys.UH();
				ValueList < string > values = pendingAggregates.GetItem(path);
				TextBuilder builder = new TextBuilder();
				foreach(string value in values) {
					builder.NV(value);
				}

				writer.AddPrefixedColumn(path, (string)PathTable.M(path), builder.ToString());
			}

			pendingAggregates.Clear();
		}

		/// <summary>
		/// Handle the Tail-End of the element/path when it ends.
		/// </summary>
		private void TrimTopLevel() {
			if(trackTopLevel && topLevelPaths != null) {
				// Check for path that matches element path (with no index)
				string path = pathBuilder.ToString();
				if(topLevelPaths.ContainsKey(path)) {
					topLevelPaths.Remove(path);
				}
				path = aggregatePath.ToString();
				if(hasZeroIndex) {
					if(aliasMap.ContainsKey(path)) {
						path = aliasMap.GetItem(path);
					}
				}
				if(isRepeatingElement) {
					// For repeating elements the indexed key is also removed, for example "a/b[2]"
					// when the stack index is 2.
					string indexed = path + "[" + pathStack.E() + "]";
					if(topLevelPaths.ContainsKey(indexed)) {
						topLevelPaths.Remove(indexed);
					}
				}
				if(hasIndexedPath) {
					if(topLevelPaths.ContainsKey(path)) {
						topLevelPaths.Remove(path);
					}
				}
				// With no top-level paths left, tracking turns off, and StartAggregate and
				// CloseAggregate return at once from then on.
				if(topLevelPaths.M() == 0) {
					topLevelPaths = null;
					trackTopLevel = false;
				}

			}
		}



		/// <summary>
		/// Use aggregate methods to home in on where data will be sent
		/// </summary>
		private void CloseAggregate(string xmlPath, string elemName, string elemValue, bool actualValue) {
			if(!trackTopLevel) {
				return;
			}
			// This runs only while an aggregate started here still has values pending under the
			// writer's key.
			if(aggregateStarts.GetCount() > 0 && aggregateWriter != null && pendingAggregates.ContainsKey(aggregateWriter.n())) {
				// find which map element needs to be found
				string currPath;
				if(aggregatePath.GetLength() > 0) {
					// Already processing
					if(pathStack.E() > 0) {
						aggregatePath.AppendIndex(pathStack.E());
					}
					aggregatePath.AppendSegment(elemName);
					currPath = aggregatePath.ToString();
					aggregatePath.RestoreLevel();
					if(pathStack.E() > 0) {
						// reinit the path for this subsequent test
						aggregatePath.RestoreLevel();
					}
				} else {
					pathBuilder.AppendSegment(elemName);
					currPath = pathBuilder.ToString();
					pathBuilder.RestoreLevel();
				}

				// Entering any element other than the aggregate's own path ends that aggregate:
				// its values are written as one column and its writer is released.
				if(!PathBuilder.EqualChars(aggregateWriter.n(), currPath) && pendingAggregates.ContainsKey(aggregateWriter.n())) {
					// Process the Aggregated Element Path
					ValueList < string > values = pendingAggregates.GetItem(aggregateWriter.n());
					TextBuilder builder = new TextBuilder();
					foreach(string value in values) {
						builder.NV(value);
					}

					writer.AddPrefixedColumn(aggregateWriter.n(), (string)PathTable.M(aggregateWriter.n()), builder.ToString());
					pendingAggregates.RemoveItem(aggregateWriter.n());
					aggregateWriter.t();
					aggregateWriter = null;
				}
			}
		}

		/// <summary>
		/// Handle the Start of the element/path when it starts.
		/// </summary>
		private void StartAggregate(string currPath, string xmlElemPath, string elemName, string elemValue, bool actualValue) {
			if(!trackTopLevel) {
				return;
			}
			bool completed = false;
			// Only elements deeper than the record path are treated as candidate aggregate
			// boundaries.
			if(elementStartKey.Length > writer.GetCurrentPath().Length) {
				// A start key that was seen before means a new occurrence, so the collected data
				// is pushed back onto the name stack as one aggregate element.
				if(seenKeys.ContainsKey(elementStartKey)) {
					// New aggregated row - only past the table name level, process the aggregated list
					if(PathTable.ContainsKey(elementStartKey) && (nameStack.h() || !nameStack.J(elementStartKey))) {
						// Complete the current data as an aggregate element, push back to its key list
						nameStack.E(elementStartKey);
						// The last path segment of elementStartKey, taken after the final "/", is
						// stored at the position just below the stack top.
						nameStack.n(StringUtil2.S(elementStartKey, elementStartKey.LastIndexOf('/') + 1), nameStack.n() - 1);
						// The value of this element was an array: push it back too!
						if(parentNames.k() > 0) {
							for(int j = 0; j < parentNames.k(); ++j) {
								nameStack.L(parentNames.h(j), parentValues.h(j), nameStack.n() - 1);
							}
						}
						topLevelPaths = null;
						completed = true;
					}

					if(hasIndexedPath) {
						if(hasZeroIndex) {
							if(aliasMap.ContainsKey(currPath)) {
								currPath = aliasMap.GetItem(currPath);
							}
						}
						if(PathTable.ContainsKey(currPath) && (nameStack.h() || !nameStack.J(currPath))) {
							// Complete the current data as an aggregate element, push back to its key list
							nameStack.E(currPath);
							nameStack.n(StringUtil2.S(elementStartKey, elementStartKey.LastIndexOf('/') + 1), nameStack.n() - 1);
							// The value of this element was an array: push it back too!
							if(parentNames.k() > 0) {
								for(int j = 0; j < parentNames.k(); ++j) {
									nameStack.L(parentNames.h(j), parentValues.h(j), nameStack.n() - 1);
								}
							}
							topLevelPaths = null;
							completed = true;
						}

						if(isRepeatingElement) {
							// The index two levels down is used, for example "x/y[3]".
							string indexed = currPath + "[" + pathStack.S(pathStack.S() - 2) + "]";
							if(PathTable.ContainsKey(indexed) && (nameStack.h() || !nameStack.J(indexed))) {
								// Complete the current data as an aggregate element, push back to its key list
								nameStack.E(indexed);
								nameStack.n(StringUtil2.S(elementStartKey, elementStartKey.LastIndexOf('/') + 1), nameStack.n() - 1);
								// The value of this element was an array: push it back too!
								if(parentNames.k() > 0) {
									for(int j = 0; j < parentNames.k(); ++j) {
										nameStack.L(parentNames.h(j), parentValues.h(j), nameStack.n() - 1);
									}
								}
								topLevelPaths = null;
								completed = true;
							}
						}
					}
				}

				// Attributes of the current element replace the saved parent attributes so they
				// can be pushed back with the next completed aggregate.
				if(autoClose) {
					// Clear Non-Occurring Repository
					parentNames.Clear();
					parentValues.Clear();

					int count = attributes.g();
					for(int j = 0; j < count; ++j) {
						parentNames.Add(attributes.i(j));
						parentValues.Add(attributes.a(j));
					}
				}

				// A completed aggregate discards the active writer; a new one is created on a
				// later element.
				if(completed && aggregateWriter != null) {
					aggregateWriter.O();
					aggregateWriter = null;
				}
			}

			// Potentially start a new aggregate
			if(!completed) {
				// Locate where the start path is
				string path = aggregatePath.ToString();
				if(aliasMap.ContainsKey(path)) {
					path = aliasMap.GetItem(path);
				}
				// A new aggregate starts only on a table path whose unaliased form has not been
				// seen before.
				if(PathTable.ContainsKey(path) && !seenKeys.ContainsKey(pathBuilder.ToString())) {
					// Only a repeated occurrence, with a stack index above 0, records the start
					// and pads earlier rows of the column. Any previous writer's value is moved
					// into pendingAggregates.
					if(pathStack.E() > 0) {
						if(!aggregateStarts.ContainsKey(path)) {
							aggregateStarts.Swap(path, writer.GetCurrentPath());
							writer.PadColumnRows(path);
							if(aggregateWriter != null) {
								// Search for another aggregated piece that has ended
								ValueList < string > values = new ValueList < string > ();
								values.Add(aggregateWriter.ToString());
								pendingAggregates.Swap(aggregateWriter.n(), values);
								aggregateWriter.O();
							}
							topLevelPaths = null;
						}
					}
					// A new writer replaces any earlier one for each qualifying start, including
					// the first occurrence.
					aggregateWriter = new PathWriter(path, writerOption);
					aggregateWriter.M(elemName);
					if(autoClose) {
						// Current Parents
						parentNames.Clear();
						parentValues.Clear();
						int count = attributes.g();
						for(int j = 0; j < count; ++j) {
							aggregateWriter.S(attributes.i(j), attributes.a(j));
							// For later - to collect Non-Occurring Elements (if any)
							parentNames.Add(attributes.i(j));
							parentValues.Add(attributes.a(j));
						}
					}
				} else if(PathTable.ContainsKey(pathBuilder.ToString())) {
					if(autoClose) {
						// Default - Add All Parents
						parentNames.Clear();
						parentValues.Clear();
						int count = attributes.g();
						for(int j = 0; j < count; ++j) {
							parentNames.Add(attributes.i(j));
							parentValues.Add(attributes.a(j));
						}
					}
				}
			}
			if(!nameStack.h()) {
				nameStack.h(elemName);
				if(autoClose) {
					int count = attributes.g();
					for(int j = 0; j < count; ++j) {
						nameStack.a(attributes.i(j), attributes.a(j));
					}
				}
			}
		}
	}
}
