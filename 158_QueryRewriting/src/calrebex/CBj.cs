using calrebex;
using System;
namespace calrebex {
	/// <summary>
	/// This class stores the xpaths added to the writer and converts to a string.
	/// </summary>
	internal class CBj {
		/// <summary>
		/// Top-level nodes in insertion order; ToString writes each one in this order.
		/// </summary>
		calrebex.CRa rootNodes=null;
		/// <summary>
		/// Walk cursor for one xpath; null means the next segment is looked up among rootNodes.
		/// </summary>
		calrebex.CBD currentNode=null;
		
		
		/// <summary>
		/// Indicates if xpaths should be encoded.
		/// </summary>
		protected internal bool cqg=false;

		/// <summary>
		/// Indicates if we are in compatibility mode.
		/// </summary>
		protected internal bool cqh=false;

		/// <summary>
		/// Indicates if we are pretty printing.
		/// </summary>
		protected internal bool c=true;

		/// <summary>
		/// Constructor.
		/// </summary>
		public CBj() {
			rootNodes=new calrebex.CRa();
		} // CBj

		/// <summary>
		/// Encode the xpaths.
		/// </summary>
		/// <param name='enable'>Option to enable Xpath encoding: true = Encode; False = Xpath is already encoded.</param>
		public void A(bool enable) {
			cqg=enable;
		} // A

		/// <summary>
		/// Indicates we are in backwards compatibility mode.
		/// </summary>
		/// <param name='enable'>Boolean: Yes = Enable backwards compatibility mode; False = Disable backwards compatibility mode.</param>
		public void g(bool enable) {
			cqh=enable;
		} // g

		/// <summary>
		/// Pretty print the string
		/// </summary>
		/// <param name='enable'>Boolean: Yes = enable pretty printing; No = disable pretty printing.</param>
		public void H(bool enable) {
			c=enable;
		} // H

		/// <summary>
		/// Add an xpath to the collection of xpaths.
		/// </summary>
		/// <param name='xpath'>String: Xpath</param>
		/// <param name='value'>String: Value</param>
		public void E(string xpath,string value) {
			W(xpath,value,calrebex.CBD.F);
		} // E

		/// <summary>
		/// Add an xpath to the collection of xpaths.
		/// </summary>
		/// <param name='xpath'>String: Xpath</param>
		/// <param name='value'>String: Value</param>
		/// <param name='tagType'>Integer: Tag Type</param>
		public void W(string xpath,string value,int tagType) {
			H(xpath,value,tagType,true);
		} // W

		/// <summary>
		/// Add an xpath to the collection of xpaths.
		/// </summary>
		/// <param name='xpath'>String: Xpath</param>
		/// <param name='value'>String: Value</param>
		/// <param name='tagType'>Integer: Tag Type</param>
		/// <param name='isNew'>Boolean: Indicates a new xpath.</param>
		public void H(string xpath,string value,int tagType,bool isNew) {
			try {
				string[] parts=calrebex.CnO.W(xpath,false,'/');
				// Type F values go through EncodeValue, type m values are trimmed, and any value
				// for which CnO.XP holds is left unchanged.
				string text=value;
				
				// Encode the values
				if (calrebex.CnO.XP(text)) {
				} else if (tagType==calrebex.CBD.F) {
					text=EncodeValue(value);
				} else if (tagType==calrebex.CBD.m) {
					text=text.Trim();
				}
				
				// Iterate through the xpath element/attrs.
				for (int i=0; i<parts.Length; i++) {
					string part=parts[i];
					// Empty segments, such as the one before a leading '/', are skipped without
					// moving the cursor.
					if (part.Equals("")) {
						continue;
					}
					
					// Only the final segment receives the value; earlier segments only create or
					// find container nodes.
					bool isLast=i==(parts.Length-1);
					string name=StripPredicate(part);
					int index=0;
					// A '[' in first position is not treated as a predicate, and index 0 stands
					// for the first occurrence.
					if (part.IndexOf('[')>0) {
						index=GetIndex(part);
					}
					
					// Find the similar tag
					if (currentNode==null) {
						// At root level nodes are matched by name alone; a predicate is used only
						// by the repeating branch below.
						foreach (object item in rootNodes) {
							if (((calrebex.CBD)item).li().Equals(name)) {
								currentNode=(calrebex.CBD)item;
								break;
							}
						}

						if (currentNode==null) {
							currentNode=new calrebex.CBD(name,"");

							if (isLast) {
								if (tagType == calrebex.CBD.w && text != null) {
									calrebex.CBD node = new calrebex.CBD("",text);
									currentNode.f(node);
								} else {
									currentNode.K(text);
								}
								currentNode.H(tagType);
							} else if (cqh && tagType <= calrebex.CBD.F) {
								// Safe to look ahead because a segment that is not last always has
								// a next part.
								if (StripPredicate(parts[i+1]).Equals("Row")) {
									currentNode.H(calrebex.CBD.w);
								} else {
									currentNode.H(calrebex.CBD.m);
								}
							}
							rootNodes.Add(currentNode);
						} else {
							// A repeated root value goes into a new Row when the root already
							// holds Rows, so value children and Row children stay separate.
							if (tagType == calrebex.CBD.w && index>0) {
								calrebex.CBD node=new calrebex.CBD("",text);
								if (currentNode.lj().K() > 0 && currentNode.C(0).li().Equals("Row")) {
									calrebex.CBD row=new calrebex.CBD("Row","",calrebex.CBD.w);
									row.f(node);
									currentNode.f(row);
								} else {
									currentNode.f(node);
								}
							} else {
								if (isLast && tagType>calrebex.CBD.F) {
									currentNode.H(tagType);
								}
							}
						}
					} else {
						bool found=false;
						int position=-1;
						int foundAt=-1;
						// position counts earlier siblings with this name and the loop stops once
						// it reaches index; for a final repeating value, or a compat-mode
						// repeating child, position jumps to that child's child count minus one,
						// so the branches below compare index against existing values.
						for (int k=0; position<index && k<currentNode.lj ().K(); k++) {
							if (currentNode.C(k).li().Equals(name)) {
								found=true;
								foundAt=k;
								if (isLast && (tagType==calrebex.CBD.w && !name.Equals("Row") 
									|| cqh && currentNode.C(k).lu()==calrebex.CBD.w)) {
									position=(currentNode.C (k).lj().K() - 1);
								} else {
									position=position+1;
								}
							}
						} // for
						
						// If tag not found, create a new one or back compatibility
						// Back compat checks for repeating tags and decides new or same elem.
						if (cqh) {
							if (!found) {
								calrebex.CBD node=new calrebex.CBD(name,(!isLast ? "" : text),tagType);
								if (currentNode.li().Equals("Row")) {
									currentNode.H(calrebex.CBD.m);
								}
								currentNode.f(node);
								currentNode=node;
							} else if (position==index) {
								if (isLast) {
									currentNode=currentNode.C(foundAt);
									currentNode.K(text);
								} else {
									currentNode=currentNode.C(foundAt);
								}
							} else if (foundAt!=-1 && foundAt<currentNode.lj().K()) {
								calrebex.CBD existing=currentNode.C(foundAt);

								if (isLast) {
									// An existing scalar's value moves into an unnamed child so
									// the old and new values sit side by side as siblings.
									if (existing.lj().K() == 0 && existing.lu() != calrebex.CBD.w) {
										// Move the value/content into a temp tag
										calrebex.CBD temp=new calrebex.CBD("",existing.lx(),existing.lu());
										existing.K("");
										existing.H(calrebex.CBD.w);
										existing.f(temp);
									}

									// If a scalar then it really wasn't a repeating element
									if (!(existing.C(0).li().Equals("Row"))) {
										calrebex.CBD node=new calrebex.CBD("",text,tagType);
										existing.f(node);
									}
								} else {
									if (name.Equals("Row")) {
										calrebex.CBD node=new calrebex.CBD("Row","",(tagType<calrebex.CBD.m ? calrebex.CBD.m : tagType));
										currentNode.f(node);
										currentNode=node;
									} else {
										// Scalar to Array transform
										if (!(existing.C(0).li().Equals("Row"))) {
											// Scalar to array: the existing children move into a
											// first Row, existing becomes repeating, and a second
											// empty Row becomes the cursor for the rest of the
											// xpath.
											calrebex.CBD row=new calrebex.CBD("Row",calrebex.CBD.m,new calrebex.CRa(existing.lj()));
											existing.ln();
											existing.H(calrebex.CBD.w);
											existing.f(row);
											row=new calrebex.CBD("Row","",calrebex.CBD.m);
											existing.f(row);
											currentNode=row;
										} else if (index==existing.lj().K()) {
											calrebex.CBD row=new calrebex.CBD("Row","",calrebex.CBD.w);
											existing.f(row);
											currentNode=row;
										} else {
											currentNode=existing.C(existing.lj().K()-1);
										}
									}
								}
							} else {
								throw new calrebex.CgF("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
							}
							
						// Proper hierarchal
						} else {
							if (!found) {
								calrebex.CBD node;
								if (isLast && tagType == calrebex.CBD.w && text != null) {
									currentNode.H(calrebex.CBD.m);
									// A new value, or one for which CnO.XP holds, is wrapped in an
									// unnamed child; otherwise it is stored on the node itself.
									if (isNew || calrebex.CnO.XP(text)) {
										node = new calrebex.CBD(name,"",tagType);
										calrebex.CBD temp=new calrebex.CBD("",text);
										node.f(temp);
									} else {
										node=new calrebex.CBD(name,text,tagType);
									}
								} else if (name.Equals("Row")) {
									// Adding a Row turns every non-Row child into a repeating node
									// named Row that wraps a copy of its old name, value and type,
									// so after this step all children of currentNode are Rows.
									for (int childIndex=0; childIndex<currentNode.lj().K(); childIndex++) {
										if (!(currentNode.C(childIndex).li().Equals("Row"))) {
											calrebex.CBD child=currentNode.C(childIndex);
											calrebex.CBD copy=new calrebex.CBD(child.li(),child.lx(),child.lu());
											child.E("Row");
											child.K("");
											child.H(calrebex.CBD.w);
											child.f(copy);
										}
									}
									if (currentNode.lu() == calrebex.CBD.m) {
										currentNode.H(calrebex.CBD.w);
									}
									node=new calrebex.CBD(name,(!isLast ? "" : text),(tagType<calrebex.CBD.m ? calrebex.CBD.m : tagType));
								} else if (!isLast) {
									if (currentNode.li().Equals("Row")) {
										currentNode.H(calrebex.CBD.m);
									}
									node=new calrebex.CBD(name,"",calrebex.CBD.m);
								} else if (tagType == calrebex.CBD.w) {
									currentNode.H(calrebex.CBD.m);
									node=new calrebex.CBD(name,text,tagType);
								} else {
									node=new calrebex.CBD(name,text,tagType);
								}
								currentNode.f(node);
								currentNode=node;

							} else if (position==index) {
								if (isLast) {
									currentNode=currentNode.C(foundAt);
									currentNode.K(text);
								} else {
									currentNode=currentNode.C(foundAt);
								}
							} else if (position==(index-1)) {
								calrebex.CBD existing=currentNode.C(foundAt);
								
								if (name.Equals("Row")) {
									calrebex.CBD node=new calrebex.CBD("Row","",(tagType<calrebex.CBD.m ? calrebex.CBD.m : tagType));
									if (isLast) {
										node.f(new calrebex.CBD("",text,tagType));
									}
									currentNode.f(node);
									currentNode=node;
								} else if (isLast && tagType == calrebex.CBD.w) {
									calrebex.CBD node=currentNode.C(foundAt);
									if (node.lj().K() > 0 && node.C(0).li().Equals("Row")) {
										node=new calrebex.CBD("Row","",calrebex.CBD.w);
										node.f(new calrebex.CBD("",text));
									} else {
										node=new calrebex.CBD("",text);
									}
									currentNode.C(foundAt).f(node);
								} else if (isLast && existing.lj().K() == 0 && existing.lu() != calrebex.CBD.w) {
									// Move the value/content into a temp tag
									calrebex.CBD temp=new calrebex.CBD("",existing.lx(),existing.lu());
									existing.K("");
									existing.H(calrebex.CBD.w);
									existing.f(temp);
									
									calrebex.CBD node=new calrebex.CBD("",text,tagType);
									existing.f(node);
								} else {
									calrebex.CBD node=new calrebex.CBD(name,text,tagType);
									currentNode.f(node);
									currentNode=node;
								}
							} else {
								// Reached when index is more than one past the matches; only a
								// final segment is accepted, and it just retypes the matched node.
								if (isLast) {
									currentNode=currentNode.C(foundAt);
									currentNode.H(tagType);
								} else {
									throw new calrebex.CgF("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
								}
							}
						} // if (back compat)
					}
					
				} // for
				
				// Prepare for the next addXPath
				currentNode=null;
			} catch (calrebex.CgF ex) {
				// Only CgF is rewrapped as Cny with the prefixed message; other exceptions pass
				// through unchanged.
				throw new calrebex.Cny("Error adding XPath: " + ex.W());
			} finally {
				currentNode=null;
			}
		} // H

		/// <summary>
		/// Get a predicate value.
		/// </summary>
		private int GetIndex(string part) {
			int start=part.IndexOf('[');
			int end=part.IndexOf(']');
			// With no complete "[...]", the predicate defaults to "0", the first occurrence.
			string predicate="0";
			if (!(start<0 || end<0)) {
				predicate=calrebex.CDS.A(part,start+1,end);
			}
			int index;
			try {
				index=calrebex.CnO.XF(predicate);
			} catch (System.Exception) {
				// Any failure to read the predicate becomes a CgF, which H rewraps, so non-numeric
				// predicates are rejected.
				throw new calrebex.CgF("JsonWriter Error","Illegal XPath, predicate only supports indicies. XPath="+part);
			} // try
			
			return index;
		} // GetIndex
		
		/// <summary>
		/// Encode the value when encoding is enabled.
		/// </summary>
		private string EncodeValue(string value) {
			string result;
			// null is returned unchanged whether or not encoding is on.
			if (value==null) {
				result=value;
			} else if (cqg) {
				result=calrebex.CnO.Xe(value);
			} else {
				result=value;
			}
			return result;
		} // EncodeValue
		
		/// <summary>
		/// Remove the predicate if it exists
		/// Does not support ".", "..", or child paths like "../job"
		/// </summary>
		private string StripPredicate(string part) {
			int start = part.IndexOf('[');
			string name;
			if (!(start<0)) {
				// The name is the text before the first '['.
				name = calrebex.CDS.A(part,0,start);
			} else {
				name = part;
			}
			return name;
		} // StripPredicate
		
		/// <summary>
		/// Convert to string form
		/// </summary>
		public override string ToString() {
			calrebex.CDM output = new calrebex.CDM();
			for (int i=0; i<rootNodes.K(); i++) {
				((calrebex.CBD)rootNodes.r(i)).I("",output,c);
			}
			
			string result;
			// Output made only of "[]" or "{}" is returned as an empty string.
			if (output.ToString().Equals("[]") || output.ToString().Equals("{}")) {
				result = "";
			} else {
				result = output.ToString();
			}

			return result;
		} // ToString
	}
	
}
