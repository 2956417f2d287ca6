/*
 * Presents a Qf object as an AttributeItem: lookups call Context.pr and treat the result as the
 * list of values, writes go through Context.nr, and names come from Context.pe. Settings are not
 * kept, and copying or appending values is refused with a QueueException that names Description.
 */
using System;
using System.Collections;

namespace ConnectionProperties {
internal sealed class TempItemAttributes : AttributeItem {
	internal Qf Context=null;
	public string Description="_dyntemp";
	public TempItemAttributes(Qf source) {
		this.Context=source;
		Description=source.pJ();
	}
	/// <summary>
	/// A negative index with several values throws as ambiguous. Otherwise a null list or an index
	/// past the last value gives null.
	/// </summary>
	private object LookupValue(string name,int index) {
		ItemList values=ToItemList(this.Context.pr(name));
		object result;
		if (values == null) {
			result=null;
		} else {
			if (values.y() > 1 && index < 0) {
				throw new QueueException("rsb:item","More than one value is available for the attribute '" + name + "'. Please be explicit by using a name of the form attrname#1.");
			}
			if (index < 0) {
				index=0;
			}
			result=index < values.y() ? values.s(index) : null;
		}
		return result;
	}
	public override void CopyFrom(AttributeItem source,bool flag) {
		throw new QueueException("rsb:item","CopyFrom operation is not supported by " + Description);
	}
	/// <summary>
	/// Indexes are 1-based: index 1 reads the first value, so GetAttribute returns the first value
	/// and an index past the last one gives null.
	/// </summary>
	public override string GetIndexedValue(string name,bool flag,int index) {
		if (index <= 0) {
			throw new QueueException("rsb:item","Attribute value index cannot be 0. Attribute value index start from 1.");
		}
		index--;
		object value=this.LookupValue(name,index);
		string result;
		if (value == null) {
			result=null;
		} else {
			result=value.ToString();
		}
		return result;
	}
	public override int CountAttr(string name,bool flag) {
		ArrayList values=this.Context.pr(name);
		int count=(values == null ? 0 : values.Count);
		return count;
	}
	public override string GetAttribute(string name,bool flag) {
		string value=GetIndexedValue(name,flag,1);
		return value;
	}
	/// <summary>
	/// A QueueException from the lookup becomes null here, whereas GetAttribute lets it propagate.
	/// </summary>
	public override ItemList FindValues(string name,bool flag) {
		ItemList result;
		try {
			result=ToItemList(this.Context.pr(name));
		} catch (QueueException) {
			result=null;
		}
		return result;
	}
	/// <summary>
	/// Only the first value is written; an empty or null list writes nothing.
	/// </summary>
	public override void SetAttrValues(string name,ItemList values) {
		if (values != null && values.y() > 0) {
			try {
				this.Context.nr(name,(string) values.F(0));
			} catch (QueueException) {
			}
		}
	}
	/// <summary>
	/// Write failures are swallowed here and reported only by TrySetAttr's result, while SetAttr
	/// lets them propagate.
	/// </summary>
	public override void SetAttribute(string name,string value) {
		try {
			this.Context.nr(name,value);
		} catch (QueueException) {
		}
	}
	/// <summary>
	/// A null pattern means *, and each name from pe is kept when AttributeNames.T accepts it with
	/// the pattern.
	/// </summary>
	public override ItemList QueryValues(string pattern,bool flag) {
		if (pattern == null) {
			pattern="*";
		}
		string[] names=this.Context.pe();
		ItemList result=new ItemList();
		for (int index=0;names != null && index < names.Length;index++) {
			string name=names[index];
			if (AttributeNames.T(name,pattern)) {
				result.Add(name);
			}
		}
		return result;
	}
	public override void SetSetting(string name,string value) {
	}
	public override void RemoveSetting(string name,string value) {
	}
	public override bool TrySetAttr(string name,string value) {
		try {
			this.Context.nr(name,value);
			return true;
		} catch (QueueException) {
			return false;
		}
	}
	public override void SetAttr(string name,string value) {
		this.Context.nr(name,value);
	}
	public override void AppendAttribute(string name,string value) {
		throw new QueueException("rsb:item","appendAttr operation is not supported by " + Description);
	}
	public override string GetSetting(string name) {
		string result=null;
		return result;
	}
	/// <summary>
	/// Clearing writes a null value for the name.
	/// </summary>
	public override void ClearAttribute(string name) {
		this.Context.nr(name,null);
	}
	public override PropertyMap GetSettings() {
		PropertyMap settings=new PropertyMap();
		return settings;
	}
	/// <summary>
	/// An ItemList is returned as is, any other list is wrapped, and null stays null.
	/// </summary>
	private static ItemList ToItemList(ArrayList values) {
		ItemList result;
		if (values == null) {
			result=null;
		} else if (values is ItemList) {
			result=(ItemList) values;
		} else {
			result=new ItemList(values);
		}
		return result;
	}
}

}
