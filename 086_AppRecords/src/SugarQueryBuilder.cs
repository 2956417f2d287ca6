/*
 * Turns parsed query parts into Sugar JSON fragments. BuildQueryPart first tries BuildSugarPart
 * for the four extra operation names, and falls back to the base builder when the result is null
 * or empty. SugarFilter walks the WHERE tree into $and and $or arrays of {column:{operator:value}}
 * objects. SugarInsert and SugarUpdate build one object of column:value strings, and SugarOrder
 * rewrites the base orderby text into name:ASC/DESC pairs. The culture field is set from the query
 * on each BuildSugarPart call and read later by ConvertValue, so an instance carries state from
 * one call to the next.
 */
using System;
using System.Data.SqlTypes;
using System.Data.Common;

using System.Globalization;
using System.Runtime.CompilerServices;

namespace App.Records {
internal class SugarQueryBuilder : QueryBuilderBase {
	/// <summary>
	/// When StringSplitter.Yx is true for this value, ConvertValue parses doubles with the current
	/// culture instead.
	/// </summary>
	private String culture = null;

	public SugarQueryBuilder() : base(){

  }

	public override ItemList < string > GetOperationNames() {
		ItemList < string > names = base.GetOperationNames();
		names.Add("SugarFilter");
		names.Add("SugarInsert");
		names.Add("SugarUpdate");	
		names.Add("SugarOrder");	
		ItemList < string > result = names;
		return result;
	}

	/// <summary>
	/// Because an empty result defers to the base, a SugarFilter with no conditions returns
	/// whatever the base builder makes for that name.
	/// </summary>
	public override string BuildQueryPart(string name, QueryContext query) {
	
    string part = BuildSugarPart(name, query);
    if(part == null || part.Length <= 0){
	    part = base.BuildQueryPart(name, query);
	  }

    return part;
  }	

	private string BuildSugarPart(string name, QueryContext query) {


    // The schema check runs before the name is matched, so a null schema throws for every name,
    // including SugarOrder, which does not use the schema.
    ItemList < IRecord > schema = query.l;
		bool check = !(schema == null);
		if(!check){
		  throw new FileOperationException("SugarCRMError", "Schema is null");
		}


		culture = query.i.y("culture");

		//SugarFilter
		check = !OperationMatcher.k(name, "SugarFilter");
		if(!check){
			
			InfoBuilder filter = new InfoBuilder(); //USING $and/$or SYNTAX FOR COMPOUND QUERIES.
			InfoBuilder toFilterAndList = new InfoBuilder();
			InfoBuilder toFilterOrList = new InfoBuilder();
			
			// With no WHERE tree both lists stay empty and the filter part is an empty string.
			check = query.C == null || query.C.x() == null || query.C.x().bdq == null;
			if(!check){
				BuildFilter(query.C.x().bdq, query.h, toFilterAndList, toFilterOrList, false, schema);
			}

			check = toFilterAndList.P() > 0;
			// !check == false holds exactly when check is true, that is, when the and-list already
			// has content.
			if(!check == false){
				filter.eF("\"$and\":[" + toFilterAndList.ToString() + "]");
			}
			check = toFilterOrList.P() > 0;
			if(!check == false){
			  check = filter.P() > 0;
			  if(!check == false){		    
					filter.eF(",");
				}
				filter.eF("\"$or\":[" + toFilterOrList.ToString() + "]");
			}


			// The result has the shape "filter":[{"$and":[...],"$or":[...]}], and either key is
			// left out when its list is empty.
			return filter.P() > 0?"\"filter\":[{"+filter.ToString()+"}]":"";

			
		} else {  //SugarInsert
			check = !OperationMatcher.k(name, "SugarInsert");
			if(!check){
				InfoBuilder values = new InfoBuilder();
				// Insert reads its values from O() and update from H(); AppendValues treats both
				// in the same way.
				check = query.C == null || query.C.O() == null || query.C.O().E == null;
				if(!check){
					AppendValues(values, query.h, schema, query.C.O().E);
				}
				return values.P() > 0?"{"+values.ToString()+"}":"";
				
			} else { //SugarUpdate
				check = !OperationMatcher.k(name, "SugarUpdate");
				if(!check){
					InfoBuilder values = new InfoBuilder();
					check = query.C == null || query.C.H() == null || query.C.H().E == null;
					if(!check){
						AppendValues(values, query.h, schema, query.C.H().E);
					}

					return values.P() > 0?"{"+values.ToString()+"}":"";

				} else { //SugarOrder
					//ORDER BY LastName ASC, FirstName DESC - lastname:ASC,firstname:DESC
					check = !OperationMatcher.k(name, "SugarOrder");
					if(!check){
						InfoBuilder order = new InfoBuilder();

						// Each comma-separated part is split on spaces. The second token decides
						// the direction: ASC in any case keeps ASC, and any other word gives DESC.
						// The column name is lower-cased.
						string [] orderParts = StringSplitter.D(base.BuildQueryPart("orderby", query), true, ",");
						foreach(string orderpart in orderParts) {
							string [] asc = StringSplitter.D(orderpart, true, " ");
							check = order.P()>0;
							if(check){
							  order.eF(",");
							}
							order.eF(asc[1].Trim().ToUpper().Equals("ASC")?asc[0].ToLower()+":ASC":asc[0].ToLower()+":DESC");
						}
						
						return order.ToString();
					} 
				}
				
			}
		}
		return "";
	}

	/// <summary>
	/// Recursively flattens the filter tree. A composite node passes its own operator to both
	/// children, so a comparison goes to orList only when its nearest composite parent is Or, and
	/// the nesting is not kept. Example: a=1 AND (b=2 OR c=3) puts a in the and-list and b and c in
	/// the or-list. A logical operator other than And or Or counts as And.
	/// </summary>
	private void BuildFilter(FilterNode node, ItemList < FieldValue > parameters, InfoBuilder andList, InfoBuilder orList, bool useOr, ItemList < IRecord > tableMetadata) {
		
		bool check = !(node != null);
		if(check){
		 	return ;
		}
		
		check = node is CompositeFilter;
		if(check){
			CompositeFilter composite = (CompositeFilter)node;
			bool useOrList=false;
			switch (composite.b){
			case LogicalOperator.And:
				useOrList = false;
				break;
			case LogicalOperator.Or:
				useOrList = true;
				break;
			}
			BuildFilter(composite.p, parameters, andList, orList, useOrList, tableMetadata);
			BuildFilter(composite.J, parameters, andList, orList, useOrList, tableMetadata);
			return;
		}
		
		// Any node that is not composite is cast to a comparison.
		ComparisonFilter comparison=(ComparisonFilter)node;

		string operatorName=comparison.a.ToUpper();
		string column=comparison.bec.j.ToLower();
		string value=comparison.G.j.ToString();

		// When the right-hand side refers to a parameter, the parameter's value replaces the text.
		// If no parameter is found the reference text stays, and a parameter with a null value
		// gives an empty string.
		check = comparison.G.C() && parameters!=null;
		if(check){
			FieldValue parameter = FieldLookup.D(parameters, comparison.G.j);
			check = parameter == null;
			if(!check){
	  		check = parameter.H != null;
			  if(!check){
	  			value = "";
			  } else {
	  			value = parameter.H.ToString();
				}
	  	}
		}

		string sugarOperator="";
		bool quoted=true;
		check = operatorName.Equals("=");
		if(check){
		  sugarOperator = "$equals";
		} else {
			check = operatorName.Equals("<>") || operatorName.Equals("!=");
			if(check){
			  sugarOperator = "$not_equals";
			} else {
				check = operatorName.Equals(">=");
				if(check){
			  	sugarOperator = "$gte";
				} else {
					check = operatorName.Equals("<=");
					if(check){
				  	sugarOperator = "$lte";
					} else {
						check = operatorName.Equals("<");
						if(check){
					  	sugarOperator = "$lt";
						} else {
							check = operatorName.Equals(">");
							if(check){
						  	sugarOperator = "$gt";
							} else {
								// LIKE picks the operator from where % appears: %x% gives
								// $contains, %x gives $ends, x% gives $starts, and no % gives
								// $equals. Every % is then removed, including any in the middle.
								check = operatorName.Equals("LIKE");
								if(check){
									check = value.StartsWith("%")&&value.EndsWith("%");
									if(check){
										sugarOperator = "$contains";
									} else {
										check = value.StartsWith("%");
										if(check){
											sugarOperator = "$ends";
										} else {
											check = value.EndsWith("%");
											if(check){
												sugarOperator = "$starts";
											} else {
												sugarOperator = "$equals";
											}
										}
									}
						  		value = value.Replace("%", "");
								} else {
									check = operatorName.Equals("IS");
									if(check){
								  	value = "";
								  	sugarOperator = "$is_null";
									} else {
										check = operatorName.Equals("IS NOT");
										if(check){
									  	value = "";
									  	sugarOperator = "$not_null";
										} else {
											// IN and NOT IN write a JSON array of quoted items
											// without outer quotes. A parameter item whose
											// parameter is missing or null adds no value to the
											// array.
											check = operatorName.Equals("IN") || operatorName.Equals("NOT IN");
											if(check){

											  quoted = false;
												sugarOperator = operatorName.Equals("IN")?"$in":"$not_in";

												InfoBuilder list=new InfoBuilder();
												ListFilter listFilter=(ListFilter)comparison.G;
												for(int i = 0; i < listFilter.M(); i++) {
													check = list.P() > 0;
													if(check){
											  		list.eF(",");
													}

          				    check = listFilter.q(i).C() && parameters!=null;
          				    if(check){          				    
          				      FieldValue item = FieldLookup.D(parameters, listFilter.q(i).j);
          				      check = !(item == null || item.H == null);
          				      if(check){
          				        list.eF("\""+StringSplitter.cQ(item.H+"", false)+"\"");
          				      }
          				    } else {
          				      list.eF("\""+StringSplitter.cQ(listFilter.q(i).j, false)+"\"");
          				    }

													
												}

											  value = "[" + list.ToString() + "]";
											} else {
												throw new FileOperationException("QueryItemImplException", "Unrecognised operator in WHERE clause: '" + operatorName + "'.");
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		

		// An empty value, including the cleared value of IS and IS NOT, is written as an unquoted
		// "" so that the JSON holds an empty string.
		check = StringSplitter.Yx(value);
		if(check){
			value="\"\"";
			quoted=false;
		}


		// Scans the schema for the filtered column. If that column has a non-blank
		// other:relatedId, the query fails and the message names the id column to use instead. A
		// column not found in the schema passes without this check.
		ItemEnumerator<IRecord> columns=tableMetadata.r();
    try {
  	  while (columns.MoveNext()) {
  	    IRecord columnInfo=columns.Current;
				check = columnInfo.hu("ColumnName") != null && columnInfo.hu("ColumnName").ToLower().Equals(column.ToLower());
				if(check){
					check = StringSplitter.Yx(columnInfo.hu("other:relatedId"));
					if(!check){
						throw new FileOperationException("SugarCRMException", string.Format("SugarCRM does not support filtering related fields by anything other than id.  Use [{0}] instead of [{1}] in the WHERE clause.", columnInfo.hu("other:relatedId"), column));						
          }
					
				}
			}
		}finally {
  	    check = columns == null;
  	    if (!check) {
				((System.IDisposable) (columns)).Dispose();
		}}

		// The condition goes to the list chosen by useOr, separated by commas. Quoted values pass
		// through cQ inside quotes, while IN arrays and empty values are inserted as they are.
		check = !useOr;
		if(check){
			check = andList.P() > 0;
			if(!check == false){
			  andList.eF(",");
			}
			andList.eF("{\"" + StringSplitter.cQ(column, false) + "\":{\""+sugarOperator+"\":"+((quoted)?"\""+StringSplitter.cQ(value, false)+"\"":value)+"}}");
		} else {
			check = orList.P() > 0;
			if(!check == false){
			  orList.eF(",");
			}
			orList.eF("{\"" + StringSplitter.cQ(column, false) + "\":{\""+sugarOperator+"\":"+((quoted)?"\""+StringSplitter.cQ(value, false)+"\"":value)+"}}");
		}		
	}

	/// <summary>
	/// Writes "column":"value" pairs for insert and update, and skips items of type LiteralItem. A
	/// parameter value takes its type from the parameter's V. A text value takes systemdatatype
	/// from the first schema column that CertificateFormatter.lH matches by name, uses string when
	/// that type is blank, and stays untyped when no column matches. Blank values are left out of
	/// the object.
	/// </summary>
	private void AppendValues(InfoBuilder values, ItemList < FieldValue > parameters, ItemList < IRecord >  tableMetadata, ItemList < ValueItem > items){
		ItemEnumerator<ValueItem> itemEnumerator = items.r();
		try {
			while (itemEnumerator.MoveNext()) {
				ValueItem valueItem = itemEnumerator.Current;
				bool literal = valueItem is LiteralItem;
				if(literal){
					continue;
				}

				string colname = valueItem.h;
				string cval="";
				string coltype="";
				bool check = valueItem.o.C() && parameters!=null;
			  
				if(check){
			    
			    FieldValue parameter = FieldLookup.D(parameters, valueItem.o.j);
	        check = !(parameter == null || parameter.H == null);
	        if(check){
		  			cval = parameter.H+"";
		  			coltype = parameter.V.ToLower();
		  		}
				} else {
					cval = valueItem.o.j;

					//Look up type
					ItemEnumerator<IRecord> columns=tableMetadata.r();
			    try {
		  	  	while (columns.MoveNext()) {
		  	    	IRecord columnInfo=columns.Current;
							check = columnInfo.hu("ColumnName") != null && CertificateFormatter.lH(columnInfo.hu("ColumnName"), colname);
						  if(check){
							  check = StringSplitter.Yx(columnInfo.hu("systemdatatype"));
						  	if(!check){
						  		coltype = columnInfo.hu("systemdatatype").ToLower();
							  } else {
									coltype = "string";
								}
								break;
						  }
						}
					}finally {
	  	    		check = columns == null;
	  	    		if (!check) {
							((System.IDisposable) (columns)).Dispose();
					}}
				}

		  	check = StringSplitter.Yx(cval);
		  	if(check){
					continue;
				}

				check = values.P() > 0;
				if(!check == false){
					values.eF(",");
				}

				// Every value is written as a JSON string, numbers and booleans included after
				// conversion, and the column name is lower-cased.
				values.eF("\""+StringSplitter.cQ(""+colname.ToLower(), false)+"\":\""+StringSplitter.cQ(""+ConvertValue(cval, coltype),  false)+"\"");

			}
		} finally {
			bool done = itemEnumerator == null;
			if (!done) {
				((System.IDisposable) (itemEnumerator)).Dispose();
			}
		}
		
	}

	/// <summary>
	/// Normalises a value by its type. Types starting with date are reparsed through DateParser and
	/// reformatted. double is parsed in the query culture, or the current culture, and rewritten in
	/// the invariant culture; for example, under de-DE the text 1,5 becomes 1.5. Types starting
	/// with bool become true or false, and any other type passes through unchanged.
	/// </summary>
	private string ConvertValue(string text, string type) {

    string converted=text;
	
    bool check = type.StartsWith("date");
    if(check){
      try {
        DateParser parsed = DateParser.jG(converted, false, true);
        converted =  parsed.t("", false);
      }catch(System.Exception){
			
		 	// A date that fails to parse is reported with the original text. A double that fails
		 	// to parse is not wrapped here, so the exception from double.Parse propagates.
		 	throw new FileOperationException("Error", "Failed parsing date value [" + text + "]");						

		  }		 
    } else {
    
      check = type.Equals("double");
      if(check){
      check = StringSplitter.Yx(this.culture); 
		  if(!check){
		  	converted = double.Parse(converted, CultureInfo.GetCultureInfo(this.culture)).ToString(CultureInfo.InvariantCulture);
		  } else {
		  	converted = double.Parse(converted, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
		  }
      } else {    

	      check = type.StartsWith("bool");
	      if(check){
	      try {
	        bool parsedBool = StringSplitter.cc(text, false);
	        converted = parsedBool?"true":"false";
	      }catch(System.Exception) 
	      {
			 throw new FileOperationException("Error", "Failed parsing boolean value [" + text + "]");						
	      }
	      }      
      
      }
    }
    
    
    
    return converted;
  }	

}

}  // END NAMESPACE
