using System;
using Ugml;

namespace dgp150N
{
	/// <summary>
	/// Samples documents from a collection and reports one row per key with its most frequent data
	/// type. Yb reads the sampling size and the flattening settings and queries up to that many
	/// documents. WriteKeys then tallies types per key, either over top-level fields only or, with
	/// flattenobjects, over nested paths gathered by the recursive CollectKeys. CollectKeys fills a
	/// key-to-type-count table and three parallel lists in first-seen order, which WriteKeys walks
	/// to pick the winning type for each key.
	/// </summary>
	internal class ListKeysOperation: NxJ, CW
	{
		public string cq()
		{
			string StringResult = "<rsb:info desc='Lists the keys in the collection.'>" + "<input name='server' desc='The server address' required='true' default='127.0.0.1' />" + "<input name='port' desc='The server port' default='27017' />" + "<input name='timeout' desc='TBD.' default='30' />" + "<input name='user' desc='The username for authentication' />" + "<input name='password' desc='The password for authentication' />" + "<input name='database' desc='The database name' required='true' />" + "<input name='collection' desc='The collection name.' required='true' />" + "<input name='sampling' desc='The number of sampling rows to determinate the type.' required='true' default='100' />" + "<output name='keyname' desc='The name of the key.' />" + "<output name='datatype' desc='The data type of the column.' />" + "</rsb:info>";
			return StringResult;
		}

		public void Yb(NaF param)
		{
			this.B(param);

			string _dbName = param.gK("database");
			string _authDbName = param.gK("authdatabase");
			string _mongoDbName = param.gK("mongodbcatalog");
			string _collection = param.gK("collection");
			
			// The sampling value (100 is given as the fallback argument) becomes numberToReturn of
			// the query, capping the number of documents inspected.
			int _samplingCount = NxJ.Q(param, "sampling", 100);
			
			bool _slaveok = NSQ.A(param.gK("slaveok"), false);
			bool _flattenObject = NSQ.A(param.gK("flattenobjects"), false);
			string _readPref = param.gK("readpreference");

			string _flatArrays = param.gK("flattenarrays");
			int _nFlatArrayIndex = 0;
			NYC _aNamedIndexes = null;

			// flattenarrays is read three ways. Absent or blank text gives a limit of 0, and text
			// that NSQ.l accepts sets the limit. Text it throws on goes to NxJ.C, whose table then
			// sets per-column limits instead.
			if (_flatArrays == null)
			{
				_nFlatArrayIndex = 0;
			}
			else
			{
				_flatArrays = _flatArrays.Trim();
				if (_flatArrays.Length == 0)
				{
					_nFlatArrayIndex = 0;
				}
				else
				{
					try
					{
						_nFlatArrayIndex = NSQ.l(_flatArrays, 0);
					}
					catch (Exception)
					{
						_aNamedIndexes = NxJ.C(_flatArrays);
					}
				}
			}

			this.r("operation: listkeys");
			this.r("database: " + _dbName);
			this.r("collection: " + _collection);
			this.r("sampling: " + _samplingCount);
			this.y();

			NBJ _connection = this.s(param);

			MessageQueue _msgQueue = new MessageQueue(_connection);
			// With a read preference, the query document becomes {$query: {}, $readPreference:
			// {mode: readpreference}}; otherwise NxC.n is sent as is.
			NxC cmd = NxC.n;
			if (!NSQ.Pa(_readPref))
			{
				NxJ.G(_readPref);
				NxC _prefCmd = new NxC();
				_prefCmd.G("mode", _readPref);
	
				cmd.B("$query", new NxC());
				cmd.B("$readPreference", _prefCmd);
			}
			
			NdN _response = _msgQueue.Query(_dbName, _authDbName, _mongoDbName, _collection, cmd, null, 0, _samplingCount, null, _slaveok);

			this.WriteKeys(param, _response.V, _flattenObject, _nFlatArrayIndex, _aNamedIndexes);
			
			this.y();
		}


		private void CollectKeys(NxC document, string rootElement, string parentKey, string parentPath, NYC tableData, NYB keyList, NYB rootElementList, NYB pathList, int maxFlattenedArrayKeys, NYC collectionToInspectColumnCounter)
		{
			int _count = document.i();
			
			int _forCount;
			
			// Only a document whose NxG i() is 4, the code treated as array at the recursion
			// below, gets its element count capped.
			if (((NxG)document).i() == 4)
			{
				if (collectionToInspectColumnCounter != null)
				{
					// arrays are flattened up to the number of elements configured for the column
					if (collectionToInspectColumnCounter.ContainsKey(parentKey))
					{
						// parse the configured value to see how many elements to flatten
						_forCount = NSQ.Pv((string) collectionToInspectColumnCounter.Q(parentKey));
						// A configured count caps the elements only when it is smaller than the
						// array and not -1. A setting of 2 on a 5-element array reads elements 0
						// and 1, while -1 reads all 5.
						if (_forCount < document.i() && _forCount != -1)
						{
							_count = _forCount;
						}
					}
					else
					{
						// An array whose column is missing from the per-column table contributes
						// no elements at all.
						_count = 0;
					}
				}
				else
				{
					// Without a table, the single limit applies the same way; with the limit 0
					// from a blank flattenarrays, every array is skipped, since 0 is below any
					// non-empty length.
					if (maxFlattenedArrayKeys < document.i() && maxFlattenedArrayKeys != -1)
					{
						_count = maxFlattenedArrayKeys;
					}
				}
			}

			for (int i = 0; i < _count; i++)
			{
				NxB entry = document.k(i);
				if (entry != null)
				{
					string _flatkey;
					if (!NSQ.Pa(parentKey))
					{
						// Keys join with '_' and paths with '.': a field city under address gives
						// key address_city and path address.city.
						_flatkey = parentKey + "_" + entry.x();
					}
					else
					{
						_flatkey = entry.x();
					}
					
					string _flatName;
					if (!NSQ.Pa(parentPath))
					{
						_flatName = parentPath + "." + entry.x();
					}
					else
					{
						_flatName = entry.x();
					}
					int valueType = entry.y();

					// Nested documents are not recorded as columns themselves; only their leaves
					// are, and rootElement keeps the top-level key they descend from.
					if (valueType == 3)
					{
						// if the value type is a document, do a recursive call
						this.CollectKeys((NxC) entry.J(), rootElement == null ? _flatkey : rootElement, _flatkey, _flatName, tableData, keyList, rootElementList, pathList, maxFlattenedArrayKeys, collectionToInspectColumnCounter);
					}
					else
					{
						string _entryName = entry.h();

						// tableData maps each flat key to a table counting each entry.h() text
						// seen for it. A first sighting also appends to keyList, rootElementList
						// and pathList, keeping the three lists index-aligned.
						if (tableData.ContainsKey(_flatkey))
						{
							NYC _columnInfo = (NYC) tableData.Q(_flatkey);

							int _count2 = 0;
							if (_columnInfo.ContainsKey(_entryName))
							{
								_count2 = (int) _columnInfo.Q(_entryName);
							}
							_columnInfo.Q(_entryName, ++_count2);
						}
						else
						{
							NYC _columnInfo = new NYC();
							_columnInfo.Q(_entryName, 1);
							tableData.Q(_flatkey, _columnInfo);
							keyList.Add(_flatkey);
							rootElementList.Add(rootElement);
							pathList.Add(_flatName);
						}

						// An array under a non-array parent is recorded as a column and then
						// descended into, but an array inside an array is not descended.
						if (valueType == 4 && ((NxG)document).i() != 4)
						{
							// if the value type is array and the parent is not an array, do a recursive call
							this.CollectKeys((NxC) entry.J(), rootElement == null ? _flatkey : rootElement, _flatkey, _flatName, tableData, keyList, rootElementList, pathList, maxFlattenedArrayKeys, collectionToInspectColumnCounter);
						}
					}
				}
			}
		}

		private void WriteKeys(NaF param, NYd<NxC> responseDocs, bool flattenObject, int maxFlattenedArrayKeys, NYC collectionToInspectColumnCounter)
		{
			
			// An empty sample still yields one row: the _id key with type NxG.e(7).
			if (responseDocs.v() == 0)
			{
				param.cP("columnbsonpath", "_id");
				param.cP("keyname", "_id");
				param.cP("datatype", NxG.e(7));
				this.r("columnbsonpath: _id");
				this.r("keyname: _id");
				this.r("datatype: " + NxG.e(7));
				param.gY();
				
			}
			else
			{
				if (flattenObject)
				{
					NYC tableData = new NYC();
					NYB keyList = new NYB();
					NYB collectionNameList = new NYB();
					NYB nameList = new NYB();
					
					for (int i = 0; i < responseDocs.v(); i++)
					{
						
						// get the next document
						NxC document = (NxC) responseDocs.x(i);
						// Each call starts with a null root element, so top-level leaves report a
						// null rootelement.
						CollectKeys(document, null, "", "", tableData, keyList, collectionNameList, nameList, maxFlattenedArrayKeys, collectionToInspectColumnCounter);
					}

					for (int j = 0; j < keyList.i(); j++)
					{
						string _key = (string) keyList.F(j);
						string _collectionName = (string) collectionNameList.F(j);
						string _flatkey = (string) nameList.F(j);
						
						NYC _attributes = (NYC) tableData.Q(_key);
						if (_attributes != null)
						{
							NYJ _iterator = _attributes.t();

							string _pkey = null;
							int _pvalue = 0;
							// The strict > keeps the first type met in iteration order on ties;
							// with counts A=60 and B=40, A wins.
							while (_iterator.gK())
							{
								string _ckey = (string)_iterator.gj();
								
								int _cvalue = (int) _attributes.Q(_ckey);
								if (_cvalue > _pvalue)
								{
									_pvalue = _cvalue;
									_pkey = _ckey;
								}
							}
							
							if (_pkey != null)
							{
								param.cP("columnbsonpath", _flatkey);
								param.cP("rootelement", _collectionName);
								param.cP("keyname", _key);
								param.cP("datatype", _pkey);
								this.r("columnbsonpath:" + _flatkey);
								this.r("rootelement:" + _collectionName);
								this.r("keyname: " + _key);
								this.r("datatype: " + _pkey);
								param.gY();
							}
						}
					}
				}
				else
				{
					// first we need to collection a list of object to run through the keys
					NYC stringBuffer = new NYC();
					NYB keyList = new NYB();
					
					for (int i = 0; i < responseDocs.v(); i++)
					{
						// get the next document
						NxC document = (NxC) responseDocs.x(i);
						
						// Without flattening, only top-level entries are tallied, by their
						// entry.x() name, and nested content is not inspected; columnbsonpath and
						// keyname are then the same name.
						for (int j = 0; j < document.i(); j++)
						{
							// get the BSON entry
							NxB entry = document.k(j);
							if (entry != null)
							{
								string _entryName = entry.x();
								string _entryValue = entry.h();
								
								if (stringBuffer.ContainsKey(_entryName))
								{
									NYC _columnInfo = (NYC) stringBuffer.Q(_entryName);

									int _count2 = 0;
									if (_columnInfo.ContainsKey(_entryValue))
									{
										_count2 = (int) _columnInfo.Q(_entryValue);
									}
									_columnInfo.Q(_entryValue, ++_count2);
								}
								else
								{
									NYC _columnInfo = new NYC();
									_columnInfo.Q(_entryValue, 1);
									stringBuffer.Q(_entryName, _columnInfo);
									keyList.Add(_entryName);
								}
							}
						}
					}
					
					for (int i = 0; i < keyList.i(); i++)
					{
						string _entryName = (string) keyList.F(i);
						
						NYC _attributes = (NYC) stringBuffer.Q(_entryName);
						if (_attributes != null)
						{
							NYJ _iterator = _attributes.t();

							string _pkey = null;
							int _pvalue = 0;
							while (_iterator.gK())
							{
								string _ckey = (string)_iterator.gj();
								int _cvalue = (int) _attributes.Q(_ckey);
								if (_cvalue > _pvalue)
								{
									_pvalue = _cvalue;
									_pkey = _ckey;
								}
							}
							
							if (_pkey != null)
							{
								param.cP("columnbsonpath", _entryName);
								param.cP("keyname", _entryName);
								param.cP("datatype", _pkey);
								this.r("columnbsonpath: " + _entryName);
								this.r("keyname: " + _entryName);
								this.r("datatype: " + _pkey);
								param.gY();
							}
						}
					}
				}
			}
		}
	}
}
