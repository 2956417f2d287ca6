/*
 * Presents an ItemBackend as an AttributeItem in which each attribute holds at most one value,
 * reading through Backend.PP and writing through Backend.QG. Index-based and multi-value
 * operations are reduced to that single value, copying and appending throw, and dropping or
 * resetting does nothing.
 */
using System;

namespace DataAccess
{
	internal sealed class OperationItem:AttributeItem
	{
		internal ItemBackend Backend = null;
		public System.String ItemName = "_dyntemp";
		public OperationItem(ItemBackend backend):base()
		{
			Backend = backend;
			ItemName = backend.BM();
		}
		
		public override void CopyFrom(AttributeItem source, bool parsed)
		{
			throw new ActivityException("rsb:item", "CopyFrom operation is not supported by " + ItemName);
		}
		
		public override System.String GetValue(System.String name, bool parsed, int idx)
		{
			System.String value;
			// Only index 1 exists; any other index throws.
			if (idx == 1)
			{
				value = Backend.PP(name);
			}
			else 
			{
				throw new ActivityException("rsb:item", "Invalid index, there is only a single value for the attribute " + name + " in item " + ItemName);
			}
			return value;
		}
		
		public override int GetCount(System.String name, bool parsed)
		{
			int ln = 0;
			int count;
			// The count is 1 when the backend returns a value and 0 otherwise.
			if (Backend.PP(name) != null)
			{
				ln = 1;
			}
			count = ln;
			return count;
		}
		
		public override System.String GetAttribute(System.String name, bool parsed)
		{
			System.String value = null;
			value = Backend.PP(name);
			System.String result = value;
			return result;
		}
		
		public override ObjectList GetValues(System.String name, bool parsed)
		{
			ObjectList tmp = new ObjectList();
			System.String val = null;
			// A backend ActivityException yields an empty list rather than an error.
			try
			{
				val = Backend.PP(name);
			}
			catch (ActivityException)
			{
			}
			
			ObjectList result;
			if (val != null)
			{
				tmp.Add(val);
			}
			result = tmp;
			return result;
		}
		
		public override void SetAttribute(System.String name, ObjectList vals)
		{
			// Only the first value is written; a null or empty list writes nothing, and backend
			// failures are ignored.
			if (vals != null && vals.I() > 0)
			{
				try
				{
					Backend.QG(name, (System.String) vals.L(0));
				}
				catch (ActivityException)
				{
				}
			}
		}
		
		public override void SetAttribute(System.String name, System.String val)
		{
			try
			{
				Backend.QG(name, val);
			}
			catch (ActivityException)
			{
			}
		}
		
		public override ObjectList ListAttributeNames(System.String nm, bool includeIndexed)
		{
			// A null pattern becomes "*"; each name from Backend.Ba() is kept when PathHelper.QV
			// returns true for it and the pattern.
			if (nm == null)
			{
				nm = "*";
			}
			System.String[] names = Backend.Ba();
			ObjectList matches = new ObjectList();
			for (int i = 0; i < names.Length; i++)
			{
				System.String name = names[i];
				if (PathHelper.QV(name, nm))
				{
					matches.Add(name);
				}
			}
			ObjectList result;
			result = matches;
			return result;
		}
		
		public override void DropAttribute(System.String name, System.String value)
		{
		}
		
		public override void ResetAttribute(System.String name, System.String value)
		{
		}
		
		public override bool TrySetAttribute(System.String name, System.String value)
		{
			// Unlike SetAttribute, a failure is reported as false, while WriteAttribute lets the
			// exception propagate.
			try
			{
				Backend.QG(name, value);
				return true;
			}
			catch (ActivityException)
			{
				return false;
			}
		}
		
		public override void WriteAttribute(System.String name, System.String value)
		{
			Backend.QG(name, value);
		}
		
		public override void AppendAttribute(System.String name, System.String value)
		{
			throw new ActivityException("rsb:item", "appendAttr operation is not supported by " + ItemName);
		}
		
		public override System.String GetRawValue(System.String name)
		{
			System.String result = null;
			return result;
		}
		
		public override void ClearAttribute(System.String name)
		{
			// Clearing passes null as the new value to the backend.
			Backend.QG(name, null);
		}
		
		public override AttributeCollection CreateAttributeCollection()
		{
			AttributeCollection collection = new AttributeCollection()
			;
			return collection;
		}
	}
}
