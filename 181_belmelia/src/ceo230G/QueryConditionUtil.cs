/*
 * Translates a parsed query's condition tree and column list into the pieces of an Exchange
 * request: restriction XML, a sort-order element, a comma-joined parent folder id list, and
 * "names|values" strings for insert and update. Recursive walkers descend the logic nodes and
 * resolve each leaf through OY.V into left and right parts. Leaf names are matched against the
 * data columns from agQ to get field URIs, indexes and types. filterNodes fills from inserted or
 * updated values and fieldValuePairs from query conditions, and callers read both after the build
 * methods run.
 */
using System;

namespace ceo230G
{
	/// <summary>
	/// Builds Exchange query fragments from the query condition tree.
	/// </summary>
	class QueryConditionUtil : OH
	{

		/// <summary>
		/// Decides which build methods do work: buildQuery and buildUpdateValues check it, and only
		/// the constructor assigns it.
		/// </summary>
		private JcI operation;
		/// <summary>
		/// Set when a calendar leaf gives a start or end bound with &gt;= or &lt;=. Once both are
		/// set, leaves are dropped; buildSelectProperties resets both flags at the start of each
		/// call.
		/// </summary>
		private bool isStartCondition = false;
		private bool isEndCondition = false;

		/// <summary>
		/// Cleared before each leaf's operator is mapped and set again only for LIKE, so it steers
		/// the Contains branch for that one leaf.
		/// </summary>
		private bool useOrQuery = false;

		/// <summary>
		/// When true, an unmapped operator or an ends-with LIKE drops the leaf instead of throwing
		/// kU.
		/// </summary>
		private bool skipUnsupported;
		/// <summary>
		/// Nothing resets this, so it spans every buildSelectProperties call on this instance, and
		/// a second impersonationuser leaf throws.
		/// </summary>
		private bool impersonationUserSet = false;
		private JGJ qInfo = null;
		private SO agQ = null;
		private llb filterNodes = new llb();
		private llb fieldValuePairs = new llb();

		public QueryConditionUtil(JGJ q, SO ag, JcI op, bool skipIfUnsupported)
		{
			qInfo = q;
			agQ = ag;
			operation = op;
			skipUnsupported = skipIfUnsupported;
		}

		/// <summary>
		/// Joins VC().X(i) for each i below VC().A() with commas, so two entries A and B give
		/// "A,B". A null qInfo or a null VC() gives an empty string.
		/// </summary>
		public string BuildFolderID()
		{
			string folderID = "";
			if (qInfo != null)
			{
				if(qInfo.VC()!=null)
				{
					for(int i=0;i<qInfo.VC().A();i++)
					{
						folderID+=qInfo.VC().X(i);
						if(i!=(qInfo.VC().A()-1))
						{
							folderID+=",";
						}
					}

				}
			}
			return folderID;		
		}

		/// <summary>
		/// Collects the parent folder ids that the query refers to.
		/// </summary>
		/// <returns></returns>
		public string buildQuery()
		{
			// Select, update and delete read parentfolderid EQ leaves from the filter. Insert
			// passes a null node, so the column branch reads the parentfolderid column value
			// instead. Any other operation returns an empty string.
			lYJ res = new lYJ();
			if ( (this.operation == JcI.ExchangeOperationSelect)
				|| (this.operation == JcI.ExchangeOperationUpdate)
				|| (this.operation == JcI.ExchangeOperationDelete))
			{
				if (qInfo.dq() !=null)
				{
					doBuildSelectProperties((JGb)qInfo.dq(),res,qInfo.dY());
				}
			}
			else if (operation == JcI.ExchangeOperationInsert)
			{
				if (qInfo.dY()!=null)
				{
					doBuildSelectProperties(null, res, qInfo.dY());
				}
			}
			return res.ToString();
		}

		/// <summary>
		/// Build the field names and values of the columns to insert.
		/// </summary>
		/// <returns></returns>
		public string buildInsertValues()
		{
			// Unlike buildUpdateValues, this runs buildTree for any operation as long as the
			// column list exists.
			lYJ res = new lYJ();
			if (qInfo.dY()!=null)
			{
				buildTree(res, qInfo.dY());
			}
			return res.ToString();
		}

		/// <summary>
		/// Build the field names and values of the columns to update.
		/// </summary>
		/// <returns></returns>
		public string buildUpdateValues()
		{
			lYJ res = new lYJ();
			if (operation == JcI.ExchangeOperationUpdate && qInfo.dY()!=null)
			{
				buildTree(res, qInfo.dY());
			}
			return res.ToString();
		}


		/// <summary>
		/// Build the sort string that Exchange query.
		/// </summary>
		/// <returns></returns>
		public string buildSortOrder() 
		{	
			// Only the first sort item is written. Its field is matched to a data column with
			// lYc.A to get other:fieldURI and other:fieldindex. With no index a FieldURI element
			// is written, otherwise an IndexedFieldURI element. If no column matches, the FieldURI
			// attribute is empty.
			lYJ buffer = new lYJ();
			if(qInfo != null) 
			{
				// We only query the first sort order
				JvZ select = (JvZ)qInfo;
				if (select.Vg()!=null) 
				{
					JGq<Jvb> sortItemList = select.Vg();
					if (sortItemList.A() > 0)
					{
						Jvb item = sortItemList.X(0);
						buffer.Fm("<m:SortOrder>");
						string order = item.u()==Jvh.JsaSortAscending?"Ascending":"Descending";
						buffer.Fm("<t:FieldOrder Order=\""+order+"\">");
						String fieldName = item.y();

						String fieldIndex ="";
						String fieldURI = "";
						JZS[] cols = agQ.s();
						foreach (JZS col in cols)
						{
							if (col.A() != null && lYc.A(col.A(),fieldName))
							{
								fieldURI = col.it("other:fieldURI");
								fieldIndex = col.it("other:fieldindex");
								break;
							}
						}

						if (qd.Ft(fieldIndex))
						{
							buffer.Fm("<t:FieldURI FieldURI=\""+fieldURI+"\" />");
						}
						else
						{
							buffer.Fm("<t:IndexedFieldURI FieldURI=\""+fieldURI+"\" FieldIndex=\""+fieldIndex+"\" />");
						}
						buffer.Fm("</t:FieldOrder>");
						buffer.Fm("</m:SortOrder>");
					}
				}
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Build the restriction that Exchange service need.
		/// </summary>
		/// <returns></returns>
		public string buildSelectProperties(lJY props) 
		{
			// The calendar bound flags are cleared first so bounds from an earlier call do not
			// drop leaves in this one. props receives calendar view settings as a side output.
			lYJ buffer = new lYJ();		
			this.isStartCondition = false;
			this.isEndCondition = false;
			if(qInfo.dq() != null)
			{
				doBuildTree((JGb)qInfo.dq(),buffer, props);
			}
			return buffer.ToString();
		}


		/// <summary>
		/// Returns true when the subtree added at least one parent folder id to buffer. Both
		/// children of a logic node are always visited, so ids from AND and OR branches alike land
		/// in one comma list; parentfolderid EQ a OR parentfolderid EQ b yields "a,b".
		/// </summary>
		private bool doBuildSelectProperties(JGb node,lYJ buffer, JGq<JGf> cols) 
		{
			bool ret = false;

			if (node!=null && node is JGI) 
			{
				JGI logic = (JGI)node;
				bool leftResult = doBuildSelectProperties(logic.X(), buffer, cols);
				bool rightResult = doBuildSelectProperties(logic.I(), buffer, cols);
				lYJ tmp = null;
				if (leftResult) 
				{
					tmp = buffer;
				}
				if (rightResult) 
				{
					tmp=buffer;
				}
				if (tmp!=null) 
				{
					ret = true;
				}
			}
			else if (node!=null && node is JGS) 
			{
				JGS criteria = (JGS)node;
				Jml _operator = criteria.B();
				if(!isSupportedOperator(_operator))
				{
					return false;
				}

				JUP left = new JUP();
				JUP right = new JUP();
				bool retVal = OY.V((JGS)node,left, right, this.agQ, _operator,"");
				if(!retVal)
				{
					return false;
				}
				string lName = left.PL();
				string rName = right.PL();

				// Only an EQ comparison on parentfolderid contributes; other operators on it, and
				// every other name, return false.
				if (lName.ToLower().Equals("parentfolderid") && _operator == Jml.JsaOperatorEQ)
				{
					if(!qd.Ft(buffer.ToString()))
					{
						buffer.Fm(",");
					}
					//if you use parentfolderid eq 'userdef',then you must specify EQ,not IN.
					buffer.Fm(rName);
					ret = true;
				} 
				else 
				{
					ret = false;
				}
			}
			else if (node == null)
			{
				//No filter
				JGt<JGf> it = cols.j();
				try
				{
					while(it.MoveNext())
					{
						JGf col = it.Current;				
						if(col is Jxt)
						{	
							continue;
						}
						string value;
						try
						{
							value = col.Vk().VC().A().ToString();
						}
						catch ( System.Exception e) 
						{
							throw new kU("BuildExchangeData", "The value can not be evaluated");
						}
						if (col.K().ToLower().Equals("parentfolderid")) 
						{
							if(!qd.Ft(buffer.ToString()))
							{
								buffer.Fm(",");
							}
							buffer.Fm(value);	
							ret = true;
							break;
						}
					}
				}
				finally
				{
					// Disposal sits in finally so the enumerator is released even when kU is
					// thrown from the loop.
					if (it != null)
						((IDisposable)it).Dispose();
				}
			}			
			return ret;
		}


		/// <summary>
		/// Produces "names|values", and each kept pair is also put into filterNodes with its
		/// converted value. For example, DisplayName Inbox2 and parentfolderid x give
		/// "DisplayName|Inbox2", because parentfolderid is left out. If no column is kept, the
		/// output is just "|".
		/// </summary>
		public void buildTree(lYJ buffer, JGq<JGf> cols) 
		{
			String fieldNames = "";
			String fieldValues = "";
			JGt<JGf> it = cols.j();
			try
			{
				while(it.MoveNext())
				{
					JGf col = it.Current;				
					if(col is Jxt) 
					{
						continue;
					}
					string fieldName = col.K();

					// fetch the original column name that we use build the nodes.
					JZS[] dataColumns = this.agQ.s();
					foreach (JZS dataColumn in dataColumns) 
					{
						// The first data column for which lle.j holds replaces fieldName, so the
						// output uses the data column's spelling.
						if (lle.j(fieldName, dataColumn.A()))
						{
							fieldName = dataColumn.A();
							break;
						}
					}
					if (lle.j(fieldName, "parentfolderid"))
					{
						continue;
					}

					String value;
					try
					{
						value = col.Vk().VC().A().ToString();
						// Boolean data values, and fields for which agQ.j(fieldName).j() equals 3,
						// are rewritten to "true" or "false" from the result of qd.yv.
						if (col.Vk().VC().f() == Jcv.JsaDataValueBoolean || this.agQ.j(fieldName).j() == 3) 
						{
							value = qd.yv(value, false) ? "true" : "false";
						}
					}
					catch ( System.Exception e) 
					{
						throw new kU("BuildExchangeData", "The value can not be evaluated");
					}
					if (qd.Ft(value)) 
					{
						// An empty value (per qd.Ft) is replaced by a single space, so every name
						// keeps a non-empty entry in fieldValues.
						value = " ";
					}
					if (!fieldNames.Equals("")) 
					{
						fieldNames += ",";
					}
					fieldNames += fieldName;
					
					if (!fieldValues.Equals("")) 
					{
						fieldValues += ",";
					}
					// Date and time values are formatted for the column's data type before being
					// appended and recorded.
					string fu = getFieldURIValue(value, getFieldURIType(col));
					fieldValues += fu;
					filterNodes.K(fieldName, fu);
				}
			}
			finally
			{
				if (it != null)
					((IDisposable)it).Dispose();
			}
			
			buffer.Fm(fieldNames);	
			buffer.Fm("|");
			buffer.Fm(fieldValues);		
		}

		/// <summary>
		/// This function will build query for Select and Delete operation.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="buffer"></param>
		/// <param name="props"></param>
		/// <returns></returns>
		private bool doBuildTree(JGb node, lYJ buffer, lJY props) 
		{
			bool ret = false;
			if (node != null && node is JGI) 
			{
				JGI logic = (JGI)node;
				lYJ left1 = new lYJ();
				bool left = doBuildTree(logic.X(), left1, props);
				lYJ right1 = new lYJ();
				bool right = doBuildTree(logic.I(), right1, props);
				// We only support And and Or. Not for NOT operator
				if(left && right)
				{
					switch(logic.K())
					{
						case JvU.JsaOperatorAnd:
							buffer.Fm("<t:And>");
							break;
						case JvU.JsaOperatorOr:
							buffer.Fm("<t:Or>");
							break;
					}
					buffer.Fm(left1.ToString());
					buffer.Fm(right1.ToString());
					switch(logic.K())
					{
						case JvU.JsaOperatorAnd:
							buffer.Fm("</t:And>");
							break;
						case JvU.JsaOperatorOr:
							buffer.Fm("</t:Or>");
							break;
					}
					ret = true;
				} 
				else
				{
					lYJ tmp = null;
					if (left) 
					{
						tmp = left1;
					}
					if (right) 
					{
						tmp = right1;
					}
					if (tmp!=null) 
					{
						buffer.Fm(tmp.ToString());
						ret = true;
					}
				}
			} 
			else 
			{		
				JGS criteria;
				// A JxU node wraps a criterion. Its inner JGS is used, and any output is later
				// enclosed in <t:Not>.
				if (node is JxU) 
				{
					criteria = (JGS)((JxU)node).X();
				} 
				else 
				{
					criteria = (JGS)node;
				}

				Jml _operator = criteria.B();
				if(!isSupportedOperator(_operator))
				{
					return false;
				}
				JUP left = new JUP();
				JUP right = new JUP();
				bool retVal = OY.V(criteria, left, right, this.agQ, _operator,"");
				if(!retVal)
				{
					return false;
				}
				string lName = left.PL();
				string rName = right.PL();
				// useOrQuery must be cleared before getOperatorValue, which sets it only for LIKE.
				// Without this, a LIKE leaf earlier in the tree would send a later EQ leaf down
				// the Contains branch, where nothing is written.
				this.useOrQuery = false;
				string strOperator = getOperatorValue(_operator);
				
				// EXEC MODEL comes back only when skipUnsupported is set and the operator has no
				// mapping, such as NotIn or Execute, which pass isSupportedOperator. Such leaves
				// are dropped.
				if (strOperator.Equals("EXEC MODEL"))
				{
					return false;
				}
				else
				{
					lName = lName.ToLower();
					// Leaves on impersonationuser and parentfolderid never enter the restriction,
					// and a second impersonationuser leaf throws.
					if (lName.Equals("impersonationuser"))
					{
						if(impersonationUserSet)
						{
							throw new kU("","Only one impersonation user can be set.");
						}
						impersonationUserSet=true;
						return false;
					}
					else if (lName.Equals("parentfolderid"))
					{
						return false;
					}
					else if (qInfo.VL().ToLower().Equals("calendar")
						&& (_operator.Equals(Jml.JsaOperatorGreaterThanOrEqual) || _operator.Equals(Jml.JsaOperatorLessThanOrEqual)))
					{
						if (lName.Equals("start"))
						{
							isStartCondition = true;
							props.gg("UseCalendarView", "true");
							props.gg("CalendarStartValue", rName);
						}
						else if (lName.Equals("end"))
						{
							isEndCondition = true;
							props.gg("UseCalendarView", "true");
							props.gg("CalendarEndValue", rName);
						}
					}
					if (isStartCondition && isEndCondition)
					{
						return false;
					}

					// Names found case-insensitively in lIl.etw are dropped from the restriction.
					for (int i = 0; i < lIl.etw.Length; i++) 
					{
						if (lIl.etw[i].ToLower().Equals(lName))
						{
							return false; 
						}
					}
					string type = "";
					string xpath = "";
					string fieldIndex ="";
					JZS[] cols1 = agQ.s();
					foreach (JZS col in cols1)
					{
						if (col.A() != null && lYc.A(col.A(),lName))
						{
							type = lOO.X(col);
							type = type.ToLower();
							xpath = col.it("other:fieldURI");
							fieldIndex = col.it("other:fieldIndex");
							break;
						}
					}

					// An unmatched name (type stays empty), a matched column with no field URI, or
					// an aggregate column writes nothing, and the leaf returns false.
					if (qd.Ft(xpath) || type.Equals("") || type.Equals("aggregate")) 
					{
						// Don't show the right field or Aggregate column.
					}
					else 
					{
						rName = getFieldURIValue(rName, type);
						if (!qd.Ft(left.Pb().it("other:enumValues"))) 
						{
							rName = getEnumValue(rName, left.Pb());
						}
						if (this.useOrQuery) 
						{
							if (strOperator.ToUpper().Equals("LIKE")) 
							{
								strOperator = "Contains";
								string containmentMode = "";
								string containmentComparison ="Exact";
								// LIKE patterns map to containment modes before the value is
								// trimmed through lle.R: "%abc%" gives Substring, "abc%" gives
								// Prefixed, and "abc" gives FullString. "%abc" is an ends-with
								// match, which is dropped or throws depending on skipUnsupported.
								if (rName.StartsWith("%") && lle.R(rName, 1).EndsWith("%")) 
								{
									containmentMode = "Substring";
									rName = lle.R(rName, 1, rName.Length-1);
								} 
								else if (rName.EndsWith("%")) 
								{
									containmentMode = "Prefixed";
									rName = lle.R(rName, 0, rName.Length-1);
								} 
								else if(rName.StartsWith("%")) 
								{
									// Ends-with matching is not supported
									if(this.skipUnsupported)
									{
										return false;
									}
									else
									{
										throw new kU("Exchange Error", qd.bb("Unsupported comparison: {0}", new string[] { rName }));
									}
								}
								else
								{
									containmentMode = "FullString";
								}
								if(node is JxU)
								{
									buffer.Fm("<t:Not>");
								}
								
								buffer.Fm("<t:"+ strOperator+" ContainmentMode=\""+containmentMode+"\" ContainmentComparison=\""+containmentComparison+"\" >");
								if (qd.Ft(fieldIndex))
								{
									buffer.Fm("<t:FieldURI FieldURI=\""+xpath+"\" />");
								}
								else
								{
									buffer.Fm("<t:IndexedFieldURI FieldURI=\""+xpath+"\" FieldIndex=\""+fieldIndex+"\" />");
								}
								buffer.Fm("<t:Constant Value=\""+qd.FH(rName)+"\" />");
								buffer.Fm("</t:"+ strOperator+">");
							}
						} 
						else 
						{
							if(node is JxU)
							{
								buffer.Fm("<t:Not>");
							}
							// IN values go through getORQueryNode as OR-ed IsEqualTo tests. Every
							// other operator becomes one comparison element named by
							// getOperatorValue, such as IsGreaterThan.
							if (strOperator.Equals("IN")) 
							{
								buffer.Fm(getORQueryNode(lName, rName, fieldIndex, xpath));
							} 
							else 
							{
								buffer.Fm("<t:" + strOperator+">");
								if (qd.Ft(fieldIndex))
								{
									buffer.Fm("<t:FieldURI FieldURI=\""+xpath+"\" />");
								}
								else
								{
									buffer.Fm("<t:IndexedFieldURI FieldURI=\""+xpath+"\" FieldIndex=\""+fieldIndex+"\" />");
								}
								buffer.Fm("<t:FieldURIOrConstant><t:Constant Value=\""+qd.FH(rName)+"\" /></t:FieldURIOrConstant>");
								buffer.Fm("</t:" + strOperator+">");
							}
						}
						if(node is JxU)
						{
							buffer.Fm("</t:Not>");
						}
						ret = true;
						
					}
					// Only leaves that wrote a restriction are recorded, under the lower-cased
					// name with the converted right-hand value.
					if(ret)
					{
						// fieldValuePairs only holds the query field value pairs.
						fieldValuePairs.K(lName, rName);
					}
				}
			}			
			return ret;
		}

		/// <summary>
		/// Returns the enumValues entry for which qd.yx holds, spelled as listed, or originalValue
		/// when none does.
		/// </summary>
		private string getEnumValue(string originalValue, JZS col)
		{
			String[] enumValues = qd.Fv(col.it("other:enumValues"), ",");
			foreach(String e in enumValues)
			{
				if (qd.yx(originalValue, e))
				{
					return e;
				}
			}
			return originalValue;

		}

		/// <summary>
		/// Records every EQ leaf under its lower-cased name with the right-hand value, recursing
		/// through logic nodes whatever their operator. Callers run it before reading folderid or
		/// folderchangekey from getFieldValuePair.
		/// </summary>
		public void preBuildSelectProperties(JGb node) 
		{
			if (node != null) 
			{
				if (node is JGI) 
				{
					JGI logic = (JGI)node;
					preBuildSelectProperties(logic.X());
					preBuildSelectProperties(logic.I());
				}  
				else 
				{	
					JGS criteria = (JGS)node;								
					Jml _operator = criteria.B();

					//get left and right
					JUP left = new JUP();
					JUP right = new JUP();
					bool retVal = OY.V(criteria, left, right, this.agQ, _operator,"");
					if(!retVal)
					{
						return;
					}

					string lName = left.PL();
					string rName = right.PL();
					if (_operator == Jml.JsaOperatorEQ)
					{
						// just a simple query
						fieldValuePairs.K(lName.ToLower(), rName);
					}
				}				
			}
		}

		/// <summary>
		/// build the SID=123 OR SID=456 query
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <param name="fieldIndex"></param>
		/// <param name="xpath"></param>
		/// <returns></returns>
		private string getORQueryNode(string name, string value, string fieldIndex, string xpath)
		{
			// If qd.ym yields three parts a, b and c, the result nests as Or(IsEqualTo a,
			// Or(IsEqualTo b, IsEqualTo c)), with the vs.Length-1 closing Or tags appended at the
			// end. One part gives a bare IsEqualTo, and the name itemid gives an empty string.
			string retVal="";
			if (name.Equals("itemid"))
			{
				return retVal;
			}
			String[] vs = qd.ym(value,true, "||");
			for(int i =0;i<vs.Length;i++) 
			{
				if (i < vs.Length-1)
				{
					retVal+="<t:Or>";
				}
				retVal+="<t:IsEqualTo>";
				if (qd.Ft(fieldIndex))
				{
					retVal = retVal + "<t:FieldURI FieldURI=\""+xpath+"\" />";
				}
				else
				{
					retVal = retVal + "<t:IndexedFieldURI FieldURI=\""+xpath+"\" FieldIndex=\""+fieldIndex+"\" />";
				}
				retVal = retVal + "<t:FieldURIOrConstant><t:Constant Value=\""+qd.FH(vs[i])+"\" /></t:FieldURIOrConstant>";
				retVal+="</t:IsEqualTo>";
			}
			for(int i =0 ;i<vs.Length-1;i++) 
			{
				retVal+="</t:Or>";
			}
			return retVal;
		}

		/// <summary>
		/// Prefers the column's other:DataSourceDataType and falls back to lOO.X of the column. The
		/// result is lower-cased to match the lower-case type names that getFieldURIValue compares.
		/// </summary>
		private string getFieldURIType(JGf node)
		{
			string ret = "";
			
			JZS dataColumn = OY.M(node.K(), this.agQ);
			ret = dataColumn.it("other:DataSourceDataType");
			if (qd.Ft(ret))
			{
				ret = lOO.X(dataColumn);
			}
			ret = ret.ToLower();
			
			return ret;
		}

		/// <summary>
		/// Only edm.datetime and edm.time values are reformatted, datetime with the pattern
		/// yyyy-MM-dd'T'HH:mm:ssZ and time with an empty pattern. Any other type returns value
		/// unchanged.
		/// </summary>
		private static string getFieldURIValue(string value, string type)
		{
			if (type.Equals("edm.datetime")) 
			{
				value = (bs.R(value, false, true).kd("yyyy-MM-dd'T'HH:mm:ssZ"));				
			} 
			else if (type.Equals("edm.time")) 
			{
				value = (bs.R(value, false, true).kd(""));				
			}
			return value;
		}

		/// <summary>
		/// Ten operators pass, among them NotIn and Execute, which getOperatorValue does not map.
		/// </summary>
		private bool isSupportedOperator(Jml _operator)
		{
			if (_operator == Jml.JsaOperatorGreaterThan
				|| _operator == Jml.JsaOperatorLike
				|| _operator == Jml.JsaOperatorIn
				|| _operator == Jml.JsaOperatorNotIn
				|| _operator == Jml.JsaOperatorLessThan
				|| _operator == Jml.JsaOperatorGreaterThanOrEqual
				|| _operator == Jml.JsaOperatorExecute
				|| _operator == Jml.JsaOperatorLessThanOrEqual
				|| _operator == Jml.JsaOperatorEQ
				|| _operator == Jml.JsaOperatorNE)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// LIKE sets useOrQuery as a side effect. Unmapped operators return EXEC MODEL when
		/// skipUnsupported is set, and otherwise throw kU naming the operator.
		/// </summary>
		private string getOperatorValue(Jml _operator)
		{
			if (_operator == Jml.JsaOperatorEQ) 
			{
				return "IsEqualTo";
			} 
			else if (_operator == Jml.JsaOperatorNE) 
			{
				return "IsNotEqualTo";
			} 
			else if (_operator == Jml.JsaOperatorLessThan) 
			{
				return "IsLessThan";
			} 
			else if (_operator == Jml.JsaOperatorLessThanOrEqual) 
			{
				return "IsLessThanOrEqualTo";
			} 
			else if (_operator == Jml.JsaOperatorGreaterThan) 
			{
				return "IsGreaterThan";
			} 
			else if (_operator == Jml.JsaOperatorGreaterThanOrEqual) 
			{
				return "IsGreaterThanOrEqualTo";
			} 
			else if (_operator == Jml.JsaOperatorIn) 
			{
				return "IN";
			} 
			else if (_operator == Jml.JsaOperatorLike) 
			{
				useOrQuery = true;
				return "LIKE";
			} 
			else if (skipUnsupported)
			{
				return "EXEC MODEL";
			}
			else
			{
				throw new kU("ExchangeQueryItem", "Unsupported operator in filter criteria: [" + _operator.ToString() + "]");
			}
		}

		/// <summary>
		/// Filled only by buildTree, so it stays empty until buildInsertValues, buildUpdateValues
		/// or a direct buildTree call has run.
		/// </summary>
		public llb getFilterNodes()
		{
			return filterNodes;
		}

		/// <summary>
		/// Holds pairs from preBuildSelectProperties and from restriction leaves written by
		/// buildSelectProperties. ExchangeClientUtil reads folderid and folderchangekey from it.
		/// </summary>
		public llb getFieldValuePair()
		{
			return fieldValuePairs;
		}
	}
}
