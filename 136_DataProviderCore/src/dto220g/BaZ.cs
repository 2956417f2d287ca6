/*
 * Caches one schema's procedures and its tables grouped by table type, and tracks how complete
 * each group is. The constructor asks connection.wP() for two arrays of type names and creates one
 * Bvq per upper-cased name. setAttribute then files tables into those Bvq objects by type and
 * keeps procedures in a map of its own. getPropertyInfo reads from these stores and returns null
 * when the relevant state does not cover the request. defineState raises these states and
 * invalidate lowers them.
 */
using System;
using System.Collections;

namespace dto220g
{
	internal sealed class BaZ
	{
		/// <summary>
		/// Completeness of the procedures: Unknown at start and after full invalidation, Incomplete
		/// after one procedure is removed, and raised by defineState.
		/// </summary>
		private Bad proceduresState;
		private Bwa schema;
		private BvB settings;
		private SyncOrderedMap procedures;
		private SyncOrderedMap tableTypes;
		private Nq connection;
		internal BaZ(Bwa table, Nq cxn, BvB connInfo)
		{
			schema = table;
			settings = connInfo;
			proceduresState = Bad.Unknown;
			procedures = new SyncOrderedMap();
			this.tableTypes = new SyncOrderedMap();
			connection = cxn;
			BSr metaData = cxn.wP();
			String[] typeNames = metaData.KH();
			int i = 0;
			while (i < typeNames.Length)
			{
				// Keys are upper-cased so that lookups from setAttribute and getTableInfo match
				// whatever case the metadata used. A name repeated within or across both arrays,
				// in any case, makes put throw.
				this.tableTypes.put(typeNames[i].ToUpper(), new Bvq(typeNames[i], settings));
				i++;
			}
			typeNames = metaData.KT();
			i = 0;
			while (i < typeNames.Length)
			{
				this.tableTypes.put(typeNames[i].ToUpper(), new Bvq(typeNames[i], settings));
				i++;
			}
		}

		/// <summary>
		/// Shared read rule. A null name returns all values, taken under the map's lock, and needs
		/// colValue Complete; a named lookup returns the one value if present, and an empty result
		/// also needs Complete. Example: with state Incomplete and procedure P cached, P gives [P]
		/// and a missing Q gives null; with state Complete, a missing Q gives an empty list.
		/// </summary>
		private static BSa<object> getInfo(Bad colValue, string name, SyncOrderedMap propMap)
		{
			BSa<object> result = new BSa<object>();
			if (name == null)
			{
				Object syncLock = propMap;
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(syncLock, ref lockTaken);
					IDictionaryEnumerator iter = propMap.getEnumerator();
					while (iter.MoveNext())
					{
						result.Add(iter.Value);
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(syncLock);
					}
				}
			}
			else
			{
				string fullName = Baw.D(name);
				if (propMap.containsKey(fullName))
				{
					result.Add(propMap.get(fullName));
				}
			}
			if (name == null && colValue != Bad.Complete)
			{
				return null;
			}
			else if (result.Ka() == 0 && colValue != Bad.Complete)
			{
				return null;
			}
			else
			{
				return result;
			}
		}

		public Bwa host()
		{
			Bwa result = schema;
			return result;
		}

		public void invalidate(BaO objectType, string propertyName)
		{
			if (objectType == BaO.Table)
			{
				// Table and View invalidate only the TABLE and VIEW buckets. Any other table types
				// from the metadata are left as they are.
				if (this.tableTypes.containsKey("TABLE"))
				{
					Bvq tableType = ((Bvq)(this.tableTypes.get("TABLE")));
					tableType.invalidate(propertyName);
				}
			}
			else if (objectType == BaO.View)
			{
				if (this.tableTypes.containsKey("VIEW"))
				{
					Bvq viewType = ((Bvq)(this.tableTypes.get("VIEW")));
					viewType.invalidate(propertyName);
				}
			}
			else if (objectType == BaO.Procedure)
			{
				if (propertyName != null)
				{
					// A named procedure is removed by copy-on-write, and the state drops to
					// Incomplete whether or not the name was cached.
					string fullPropName = Baw.D(propertyName);
					SyncOrderedMap newInfoMap = procedures.copy();
					newInfoMap.removeKey(fullPropName);
					procedures = newInfoMap;
					proceduresState = Bad.Incomplete;
				}
				else
				{
					procedures = new SyncOrderedMap();
					proceduresState = Bad.Unknown;
				}
			}
		}

		/// <summary>
		/// The value is applied only to states not already Complete, so a Complete group stays
		/// Complete until invalidate resets it.
		/// </summary>
		public void defineState(BaO objectType, Bad value, string[] attrValues)
		{
			if (objectType == BaO.Table)
			{
				// attrValues chooses the table types through getTableTypes; null or a null first
				// entry means all types.
				var iter = this.getTableTypes(attrValues).U();
				try
				{
					while (iter.MoveNext())
					{
						Bvq propType = iter.Current;
						if (propType.State != Bad.Complete)
						{
							propType.State = value;
						}
					}
				}
				finally
				{
					if (iter != null)
					{
						((System.IDisposable)iter).Dispose();
					}
				}
			}
			else if (objectType == BaO.Procedure)
			{
				if (proceduresState != Bad.Complete)
				{
					proceduresState = value;
				}
			}
		}

		public void setAttribute(BaO objectType, string name, object value)
		{
			Bvq type = null;
			if (objectType == BaO.Table)
			{
				type = null;
				// The table type comes from the value's G(). A missing type defaults to TABLE, and
				// names are upper-cased to match the keys built in the constructor.
				string typeName = ((Bwr)(value)).G();
				if (typeName == null)
				{
					typeName = "TABLE";
				}
				else
				{
					typeName = typeName.ToUpper();
				}
				if (this.tableTypes.containsKey(typeName))
				{
					type = ((Bvq)(this.tableTypes.get(typeName)));
				}
				else
				{
					// A type name not among this schema's table types is rejected.
					throw new ArgumentException("The table type '" + typeName + "' is not supported!");
				}
				type.set(name, value);
			}
			else if (objectType == BaO.Procedure)
			{
				// Procedures are keyed by Baw.D of the name. An existing entry is replaced, which
				// moves it to the end of the insertion order.
				string fullPropName = Baw.D(name);
				if (procedures.containsKey(fullPropName))
				{
					procedures.removeKey(fullPropName);
					procedures.put(fullPropName, value);
				}
				else
				{
					procedures.put(fullPropName, value);
				}
			}
		}

		/// <summary>
		/// Only Procedure and Table are answered; every other object type returns null, which BaX
		/// passes up as a null result.
		/// </summary>
		public BSa<object> getPropertyInfo(BaO objectType, string name, string[] attrValues)
		{
			if (BaO.Procedure == objectType)
			{
				return getProcedureInfo(name);
			}
			else if (BaO.Table == objectType)
			{
				return getTableInfo(name, attrValues);
			}
			return null;
		}

		private BSa<Bvq> getTableTypes(string[] names)
		{
			SyncOrderedMap n = default(SyncOrderedMap);
			BSa<Bvq> propTypes = new BSa<Bvq>();
			// Callers must pass null or a non-empty array, because names[0] is read before any
			// length check. Unknown type names are skipped rather than rejected.
			if (names == null || names[0] == null)
			{
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(n = tableTypes, ref lockTaken);
					IDictionaryEnumerator iter = this.tableTypes.getEnumerator();
					while (iter.MoveNext())
					{
						propTypes.Add(((Bvq)(iter.Value)));
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(n);
					}
				}
			}
			else
			{
				int i = 0;
				while (i < names.Length)
				{
					string fullName = names[i].ToUpper();
					if (!this.tableTypes.containsKey(fullName))
					{
						i++;
						continue;
					}
					propTypes.Add(((Bvq)(this.tableTypes.get(fullName))));
					i++;
				}
			}
			return propTypes;
		}

		private BSa<object> getProcedureInfo(string name)
		{
			BSa<object> result = getInfo(proceduresState, name, procedures);
			return result;
		}

		private BSa<object> getTableInfo(string name, string[] propValues)
		{
			SyncOrderedMap n = default(SyncOrderedMap);
			BSa<object> result = new BSa<object>();
			BSa<string> names = new BSa<string>();
			// Here an empty array passes the guard and yields no type names, so the result is an
			// empty list rather than null. Null, or a null first entry, means every type.
			if (propValues == null || (propValues.Length > 0 && propValues[0] == null))
			{
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(n = tableTypes, ref lockTaken);
					IDictionaryEnumerator iter = this.tableTypes.getEnumerator();
					while (iter.MoveNext())
					{
						names.Add(((string)(iter.Key)));
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(n);
					}
				}
			}
			else
			{
				int k = 0;
				while (k < propValues.Length)
				{
					// Upper-casing matches the constructor's keys; for example, ['table','view']
					// looks up TABLE and VIEW.
					names.Add(propValues[k].ToUpper());
					k++;
				}
			}
			int i = 0;
			while (i < names.Ka())
			{
				string fullName = names.Ov(i);
				if (!this.tableTypes.containsKey(fullName))
				{
					i++;
					continue;
				}
				Bvq type = ((Bvq)(this.tableTypes.get(fullName)));
				BSa<object> properties = type.getPropertyInfo(name);
				// A type bucket whose Bvq.getPropertyInfo returns null makes the whole table
				// result null, while type names with no bucket are simply skipped.
				if (properties == null)
				{
					return null;
				}
				result.t(properties);
				i++;
			}
			return result;
		}
	}
}
