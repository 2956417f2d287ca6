/*
 * Discovers the columns of a DynamoDB table by scanning it page by page and inferring one column
 * per attribute path from the returned items. ab sends each Scan and feeds the JSON text to a jj
 * parser, which calls F when a token starts, N for a value and d when a token ends. These
 * callbacks keep the full path in currentPath, the column name being built in columnPath and type
 * codes in typeStack, and they rebuild LastEvaluatedKey as text in e, which ab sends back as
 * ExclusiveStartKey. After the last page every collected column is written to the request.
 */
using System;

namespace dds200F 
{	internal class dxK : dAU, pt, jq 
	{	public string aP() 
		{	string result = "";
			return result;
		}
		public void ab(joK request) 
		{	
			T(request);
			string tableName = this.n(request, "tablename");
			// -1 means no limit; nb.Md falls back to -1 when the limit text cannot be used.
			int limit = -1;
			bool noLimit = nb.bF(request.Cj("limit"));
			if (
				noLimit == false )
			{	limit = nb.Md(request.Cj("limit"), limit);
			}
			string flatteningPath = request.Cj("VerticalFlatteningPath");
			AddItemPaths("/json/Items", flatteningPath);
			int rowsRead = 0;
			// The first pass always runs because e starts empty; later passes need a start key, a
			// non-empty previous page and room under the limit.
			while (
				this.e.Length == 0 ||
				this.e.Length > 0 && rowsRead > 0 && ( limit == -1 || limit > rowsRead ) )
			{	jpd body = new jpd();
				body.SF("{\r\n");
				
				if (
					this.e.Length > 0 )
				{	string startKey = jHZ.W(this.e, this.e.IndexOf("{"));
					body.SF("  \"ExclusiveStartKey\": " + startKey + ",\r\n");
				}
				
				if (
					limit > -1 )
				{	body.SF("  \"Limit\": " + (limit - rowsRead) + ",\r\n");
				}
				
				if (
					nb.bF(flatteningPath) == true )
				{	body.SF("  \"Select\": \"ALL_ATTRIBUTES\",\r\n");
				}
				else
				{	this.verticalFlattening = true;
					// Only the first segment of the flattening path is projected, through the #c1
					// alias: tags/name projects tags.
					string attributeName = flatteningPath;
					if (
						flatteningPath.IndexOf('/') > -1 )
					{	attributeName = jHZ.T(flatteningPath, 0, flatteningPath.IndexOf('/'));
					}
					body.SF("  \"ExpressionAttributeNames\": {  \"#c1\":\"" + attributeName + "\"  },\r\n");
					body.SF("  \"ProjectionExpression\": \"#c1\",\r\n");
				}
				body.SF("  \"TableName\": " + nb.xp(tableName) + "\r\n");
				body.SF("}");
				// e and pageCount are cleared before each request, so a response without
				// LastEvaluatedKey or Count ends the loop through the break below.
				this.e = "";
				this.pageCount = 0;
				this.g(body, "Scan", request);
				jr response = new jr(this.cri);
				response.T(nb.pY(body.ToString(), "utf-8"));
				string json = null;
				try
 				{	json = new jb().A(response);
				}	 finally
 				{
 					response.g();
 				}
				if (nb.bb(response.d(), "json", true) == false )
				{	throw Aj.o("500", "Invalid JSON markup. Expected json, but instead found [{0}].", response.d());
				}
				this.columnSeparator = request.Cj("SeparatorCharacter");
				this.pathSeparator = request.Cj("PathSeparator");
				this.flattenObjects = nb.Mq(request.Cj("FlattenObjects"), this.flattenObjects);
				this.arrayCount = nb.Md(request.Cj("FlattenArrays"), this.arrayCount);
				// Bracket events are requested because F and d treat the tokens {, [, } and ]
				// differently from names.
				jj parser = new jj();
				parser.v(this);
				parser.e(false);
				parser.o("FireEventsOnBrackets=True");
				parser.X(json);
				parser.W();
				rowsRead += this.pageCount;
				if (this.e.Length == 0 || this.pageCount == 0) {
					break;
				}
			}
			// Runs once after all pages and emits one row per distinct path; ishidden is written
			// as the bool's text.
			jHv keys = this.columns.T();
			while(keys.Gl() )
			{	dAi column = this.columns.O((string)keys.Gb());
				request.wd("columnname", column.k);
				request.wd("xpath", column.v);
				request.wd("dynamodbtype", AttributeTypeMapper.g(column.E));
				request.wd("type", column.s);
				request.wd("ishidden", column.y+"");
				request.VQ();
			}
		}
		/// <summary>
		/// Fills itemPaths, the paths at which inItems is switched on and off. Without a flattening
		/// path it is basePath alone; each segment adds both an /L/M form and an /M form, so
		/// /json/Items with tags/name gives /json/Items/L/M/tags/name/L/M and
		/// /json/Items/tags/M/name/L/M.
		/// </summary>
		private void AddItemPaths(string basePath, string flatteningPath)
		{	if (
				nb.bF(flatteningPath) == false )
			{	if (
					flatteningPath.IndexOf('/') == -1 )
				{	this.itemPaths.Add(basePath + "/" + flatteningPath + "/L/M");
				}
				else
				{	string attributeName = jHZ.T(flatteningPath, 0, flatteningPath.IndexOf('/'));
					flatteningPath = jHZ.W(flatteningPath, flatteningPath.IndexOf('/')+1);
					this.AddItemPaths(basePath + "/L/M/" + attributeName, flatteningPath);
					this.AddItemPaths(basePath + "/" + attributeName + "/M", flatteningPath);
				}
			}
			else
			{	this.itemPaths.Add(basePath);
			}
		}
		/// <summary>
		/// Looks for type code 6 anywhere below the top of typeStack; the top entry itself is
		/// skipped.
		/// </summary>
		private bool HasMapAncestor()
		{	bool found = false;
			for (
				int index = this.typeStack.n()-2; 
				index > -1; 
				index--
			)
			{	if (
					this.typeStack.q(index) == 6 )
				{	found = true;
					break;
				}
			}
			return found;
		}
		/// <summary>
		/// Decides which columns a finished attribute produces. Nothing is added for a type-6 value
		/// when flattenObjects is set, or, when it is not set, for a nested path under a type-6
		/// ancestor. With arrayCount n above zero, a path holding {0} becomes n columns, and a type
		/// 4, 3 or 1 value outside arrays becomes n element columns plus a hidden column for the
		/// path itself.
		/// </summary>
		private void RegisterColumn(string path, int type, string value)
		{	if (!(
					this.flattenObjects == true && type == 6 || 
					this.flattenObjects == false && path.Contains(this.pathSeparator) && this.HasMapAncestor()
				)
			)
			{	if (
					this.arrayCount != 0 && 
					path.Contains("{0}") )
				{	for (
						int index = 0; 
						index < this.arrayCount; 
						index++
					)
					{	this.AddColumn(string.Format(path, index), type, "");
					}
				}
				else if (
					this.arrayCount > 0 && 
					type == 0 && 
					arrayDepth == 0 )
				{	this.AddColumn(path, type, value);
				}
				else if (
					this.arrayCount > 0 && 
					arrayDepth == 0 && 
					(
						type == 4 || 
						type == 3 || 
						type == 1
					) )
				{	int elementType = 2;
					if (
						type == 4 )
					{	elementType = 5;
					}
					else if (
						type == 3 )
					{	elementType = 8;
					}
					for (
						int index = 0; 
						index < this.arrayCount; 
						index++
					)
					{	this.AddColumn(path + this.pathSeparator + index, elementType, "");
					}
					this.PutColumn(path, type, value, true);
				}
				else
				{	this.AddColumn(path, type, value);
				}
			}
		}
		private void AddColumn(string path, int type, string value)
		{	this.PutColumn(path, type, value, false);
		}
		/// <summary>
		/// When a path is seen again its type is merged through AttributeTypeMapper.x. A new column is created only
		/// for a known type, that is, not -1.
		/// </summary>
		private void PutColumn(string path, int type, string value, bool hidden)
		{	int previousType = -1;
			if (
				this.columns.ContainsKey(path) == true )
			{	previousType = this.columns.O(path).E;
				dAi column = this.columns.O(path);
				column.E = AttributeTypeMapper.x(previousType, type);
				// A later non-empty value replaces s, except for type 9; the hidden flag is kept
				// from when the column was created.
				if ( type != 9 &&
					nb.bF(value) == false )
				{	column.s = column.f.J(value);
				}
				this.columns.H(path, column);
			}
			else if (
				type != -1 )
			{	dAi column = new dAi();
				// The stored path keeps pathSeparator while the name uses columnSeparator: a.b
				// with separator _ is named a_b.
				string columnName = path.Replace(this.pathSeparator, this.columnSeparator);
				column.k = columnName;
				column.v = path;
				column.E = AttributeTypeMapper.x(previousType, type);
				nA options = new nA();
				options.K = false;
				options.S = false;
				options.N = false;
				options.O = false;
				options.g = false;
				column.f = new nx(columnName, options);
				if ( type != 9 &&
					nb.bF(value) == false )
				{	column.s = column.f.J(value);
				}
				column.y = hidden;
				this.columns.H(path, column);
			}
		}
		/// <summary>
		/// Handles the end of a token. For a name it first removes /token from currentPath. Inside
		/// items it then either registers a column and pops typeStack, at levels holding type
		/// tokens, or strips the name from columnPath, at name levels, and unwinds depth,
		/// arrayDepth and arrayIndexes to match what F pushed.
		/// </summary>
		public void d(string token)
		{	if (
				token.Equals("") == false )
			{	bool isBracket = false;
				if (
					token.Equals("}") || 
					token.Equals("]") )
				{	isBracket = true;
				}
				if (
					isBracket == false )
				{	int pathLength = this.currentPath.B() - (token.Length+1);
					this.currentPath.J(pathLength);
					if (
						this.inItems == true && 
						this.depth > 0 )
					{	int type = -1;
						int parentType = -1;
						if (
							this.typeStack.n() > 1 )
						{	parentType = this.typeStack.T(this.typeStack.n() - 2);
						}
						if (
							parentType == 0 )
						{	type = this.typeStack.q();
							if ( token.Equals("M") == false &&
								type == 6 )
							{	type = -1;
							}
							else
							{	this.parity = 1-this.parity;
								this.RegisterColumn(this.columnPath.ToString(), type, this.lastValue);
								this.typeStack.x(this.typeStack.n() - 1);
							}
						}
						else
						{	if (
								this.depth > 1 && 
								this.depth%2 == this.parity )
							{	type = this.typeStack.q();
								if (
									this.arrayDepth == 1 && 
									this.flattenObjects == true || 
									this.arrayDepth == 0 ||
									this.arrayDepth > 1 && 
									this.arrayCount > 0 )
								{	this.RegisterColumn(this.columnPath.ToString(), type, this.lastValue);
								}
								this.typeStack.x(this.typeStack.n() - 1);
							}
							else
							{	if (
									this.arrayDepth == 0 )
								{	if ( this.columnPath.B() > token.Length )
									{	this.columnPath.J(this.columnPath.B()-(token.Length+this.pathSeparator.Length));
									}
									else
									{	this.columnPath.J(0);
									}
								}
							}
						}
						this.levelFlags.x(this.levelFlags.n() - 1);
						if (
							type == 4 || 
							type == 3 || 
							type == 1 ||
							type == 0 )
						{	this.arrayIndexes.x(this.arrayIndexes.n() - 1);
						}
						if (
							this.arrayDepth > 0 )
						{	this.arrayDepth--;
						}
						this.depth--;
					}
					else
					{	this.columnPath.J(0);
					}
				}
				else
				{	if (
						this.arrayDepth > 0 )
					{	this.arrayDepth--;
						if (this.inItems == true && 
							this.columnPath.B() > 0 && 
							this.lastEvent != 2 && 
							token.Equals("}") && 
							this.arrayIndexes.n() > 0 ) {
							if (this.columnPath.A(this.pathSeparator+"{0}") > 0 &&
								(this.typeStack.q() == 6 || this.typeStack.q() == 0)) {
								this.columnPath.J(this.columnPath.A(this.pathSeparator+"{0}"));
							}
						}
					}
				}

			}
			// Closes the parts of e: leaving LastEvaluatedKey (path back to /json) adds the outer
			// }, leaving an attribute (last / at 5) adds its }, and leaving an NS, SS or BS entry
			// (last / at 22) adds the ] that ends the set.
			if (
				token.Equals("") == false && 
				token.Equals("}") == false && 
				token.Equals("]") == false && 
				( jHZ.D(this.currentPath, 0).StartsWith("/json/LastEvaluatedKey") == true || 
					( jHZ.D(this.currentPath, 0).Equals("/json") == true && 
						token.Equals("LastEvaluatedKey") == true ) ) )
			{	if (
					jHZ.D(this.currentPath, 0).LastIndexOf("/") == 0 )
				{	this.e += "\r\n  }";
				}
				else if (
					jHZ.D(this.currentPath, 0).LastIndexOf("/") == 5 )
				{	this.e += "}";
				}
				else if (
					jHZ.D(this.currentPath, 0).LastIndexOf("/") == 22 )
				{	if (
						token.Equals("NS") == true || 
						token.Equals("SS") == true || 
						token.Equals("BS") == true )
					{	this.e += "]";
					}
				}
			}
			// lastEvent records the latest callback: 0 for F, 1 for d and 2 for N.
			this.lastEvent = 1;
			// Leaving a name whose remaining path is an item path turns inItems off; F turns it
			// back on when the next token starts under that path, so Count and LastEvaluatedKey
			// are never read as item attributes.
			if (
				this.inItems == true && 
				this.itemPaths.Contains(this.currentPath.ToString()) == true )
			{	this.inItems = false;
			}
		}
		/// <summary>
		/// Handles the start of a token. Inside items each name raises depth; at type-token levels,
		/// or directly below a type-0 entry, the name is mapped with AttributeTypeMapper.p and
		/// pushed on typeStack, while names that keep type -1 are appended to columnPath. Example:
		/// for an item {"price":{"N":"5"}}, price at depth 1 starts columnPath, N at depth 2 is
		/// pushed as a type, and d registers price when N ends.
		/// </summary>
		public void F(string token)
		{	if (
				token.Equals("") == false )
			{	bool isBracket = false;
				if (
					this.inItems == false && 
					this.itemPaths.Contains(this.currentPath.ToString()) == true )
				{	this.inItems = true;
				}
				if (
					token.Equals("{") || 
					token.Equals("[") )
				{	isBracket = true;
				}
				else
				{	this.currentPath.SF("/"+token);
				}
				if (
					this.inItems == true && 
					isBracket == false )
				{	int type = -1;
					int parentType = -1;
					this.depth++;
					if (
						this.typeStack.n() > 0 )
					{	parentType = this.typeStack.q();
					}
					if (
						parentType == 0 )
					{	type = AttributeTypeMapper.p(token);
						// Children of a type-0 entry are mapped at any depth, so parity flips to
						// keep the depth rule in step below them.
						this.typeStack.Add(type);
						this.parity = 1-this.parity;
					}
					else
					{	if (
							this.depth%2 == this.parity )
						{	type = AttributeTypeMapper.p(token);
							this.typeStack.Add(type);
						}
					}
					// Types 4, 3, 1 and 0 get an element counter in arrayIndexes; without array
					// flattening they also open arrayDepth, and once it is open every deeper name
					// raises it.
					if (
						type == 4 || 
						type == 3 || 
						type == 1 || 
						type == 0 )
					{	this.arrayIndexes.Add(0);
					}
					if (
						this.arrayCount == 0 && 
						(
							type == 4 || 
							type == 3 || 
							type == 1 || 
							type == 0
						)
					)
					{	this.arrayDepth++;
					}
					else
					{	if (
							this.arrayDepth > 0 )
						{	this.arrayDepth++;
						}
					}
					if (
						type == -1 )
					{	this.levelFlags.Add(false);
					}
					else if (
						parentType == 0 && 
						type == 6 )
					{	this.levelFlags.Add(false);
					}
					else
					{	this.levelFlags.Add(true);
					}
					if (
						this.arrayDepth > 1 && 
						this.arrayCount == 0 )
					{	// Skip nested array levels when arrays are not flattened
					}
					else
					{	if (
							type == -1 )
						{	if (
								this.depth == 1 )
							{	this.columnPath.SF(token);
							}
							else
							{	if (
									this.arrayDepth > 1 && 
									this.arrayCount > 0 )
								{	if (
										this.typeStack.n() >= 2 && 
										this.typeStack.q(this.typeStack.n() - 2) == 0 && 
										parentType == 6 )
									{	this.columnPath.SF(this.pathSeparator+"{0}"+this.pathSeparator+token);
									}
									else
									{	this.columnPath.SF(this.pathSeparator+"{0}");
									}
								}
								else
								{	this.columnPath.SF(this.pathSeparator+token);
								}
							}
						}
					}
				}
				else
				{	if (
						this.inItems == true && 
						isBracket == true && 
						this.arrayDepth > 0 )
					{	this.arrayDepth++;
					}
					else
					{	if (
							this.inItems == true && 
							this.columnPath.B() > 0 && 
							this.arrayIndexes.n() > 0 && 
							token.Equals("{") )
						{	int index = this.arrayIndexes.q();
							this.arrayIndexes.m(index + 1, this.arrayIndexes.n() - 1);
							this.arrayDepth++;
						}
					}
				}
			}
			// Writes LastEvaluatedKey names into e: a comma separates attributes, the key name
			// opens its object with {, each attribute name adds {, and an NS, SS or BS type opens
			// [ for the set values.
			if (
				jHZ.D(this.currentPath, 0).StartsWith("/json/LastEvaluatedKey") == true && 
				token.Equals("") == false && 
				token.Equals("{") == false && 
				token.Equals("[") == false )
			{	if (
					this.e.EndsWith("}") == true )
				{	this.e += ",\r\n    ";
				}
				if (
					this.e.Length == 0 )
				{	this.e += "  ";
				}
				this.e = this.e + nb.xp(token) + ": ";
				if (
					jHZ.D(this.currentPath, 0).LastIndexOf("/") == 5 )
				{	this.e += "{\r\n    ";
				}
				else if (
					jHZ.D(this.currentPath, 0).LastIndexOf("/") == 22 )
				{	this.e += " {";
				}
				else if (
					jHZ.D(this.currentPath, 0).LastIndexOf("/") > 22 )
				{	if (
						token.Equals("NS") == true || 
						token.Equals("SS") == true || 
						token.Equals("BS") == true )
					{	this.e += "[";
					}
				}
			}
			this.lastEvent = 0;
		}
		/// <summary>
		/// Values under LastEvaluatedKey are appended to e, with a comma after a preceding quoted
		/// value so set members stay separated; /json/Count sets pageCount, falling back to 0; any
		/// other value is kept in lastValue for the column that d registers next.
		/// </summary>
		public void N(string token)
		{	if (
				this.parseError == null )
			{	try
				{	if (
						jHZ.D(this.currentPath, 0).StartsWith("/json/LastEvaluatedKey") == true )
					{	if (
							this.e.EndsWith("\"") == true )
						{	this.e += ",";
						}
						this.e += token;
					}
					else
					{	if (
							jHZ.D(this.currentPath, 0).Equals("/json/Count") == true )
						{	try
 							{	this.pageCount = nb.Md(token, 0);
							}
							catch (Exception)
 							{	// Do nothing
 							}

						}
						else
						{	this.lastValue = nb.pd(token, true);
						}
					}
				}
				catch (Exception ex)
				{	this.parseError = ex;
				}
				this.lastEvent = 2;
			}
		}
		public void F(int code, string text) {}
		public void o(string token) {}
		public void S() {}
		public void C() {}
		public void P(string token) {}
		/// <summary>
		/// Full path of the current token, such as /json/Items/price.
		/// </summary>
		private jpd currentPath = new jpd();
		private string lastValue = "";
		/// <summary>
		/// LastEvaluatedKey rebuilt as JSON text; empty means there is no further page.
		/// </summary>
		public string e = "";
		private jHy<string> itemPaths = new jHy<string>();
		private string columnSeparator = "";
		private string pathSeparator = ".";
		private int pageCount = 0;
		private int arrayCount = 0;
		private bool flattenObjects = true; 
		private bool inItems = false; 
		private bool verticalFlattening = false; 
		private Exception parseError = null; 
		private jpd columnPath = new jpd();
		private jHy<int> typeStack = new jHy<int>();
		private jHy<bool> levelFlags = new jHy<bool>();
		private jHy<int> arrayIndexes = new jHy<int>();
		private int depth = 0; 
		private int arrayDepth = 0;
		private int lastEvent = -1;
		/// <summary>
		/// Depth parity at which tokens are type tokens; with 0, depth 2 of a plain item is a type
		/// level.
		/// </summary>
		private int parity = 0;

		private jKi<string, dAi> columns = new jKi<string, dAi>();
	}
}
