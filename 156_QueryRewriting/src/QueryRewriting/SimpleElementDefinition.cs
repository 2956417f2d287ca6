/*
 * Describes one simple data element. It holds a data type code, minimum and maximum lengths (the
 * maximum is -1 until set), and an optional ordered list of allowed values with descriptions for
 * each value. Values are added one at a time or from a '\0'-separated string, checked by
 * IsValidValue, compared by IsSameAs and written by BuildNode as an "sde" XML node.
 */
using System;
using System.Xml;
using System.Collections;

namespace QueryRewriting
{
	/// <summary>
	/// Simple data element definition with an optional list of allowed values.
	/// </summary>
	internal sealed class SimpleElementDefinition : ElementDefinition
	{
		private const int ElementKind = 1;

		/// <exclude />
		private ObjectList2 allowedValues;
		
		/// <exclude />
		private Hashtable valueDescriptions;

		/// <exclude />
		private int type = 0;
		
		/// <exclude />
		private int minLen = 0;
		
		/// <exclude />
		private int maxLen = -1;
	
		/// <exclude />
		public SimpleElementDefinition()
		{
		}
	
		/// <exclude />
		public override int GetKind()
		{
			return ElementKind;
		}

		/// <exclude />
		public override int GetMaxLength()
		{
			return this.maxLen;
		}

		/// <exclude />
		public void SetMaxLength(int maxLen)
		{
			this.maxLen = maxLen;
		}
	
		/// <exclude />
		public int GetMinLength()
		{
			return minLen;
		}
	
		/// <exclude />
		public void SetMinLength(int minLen)
		{
			this.minLen = minLen;
		}
		
		/// <exclude />
		public int GetDataTypeCode()
		{
			return type;
		}
	
		/// <exclude />
		public void SetDataTypeCode(int type)
		{
			this.type = type;
		}

		/// <exclude />
		public void SetAllowedValues(ObjectList2 vals)
		{
			allowedValues = vals;
		}
		
		/// <exclude />
		public void SetValueDescriptions(Hashtable desc)
		{
			this.valueDescriptions = desc;
		}
	
		/// <exclude />
		public void AddAllowedValue(string val)
		{
			if (allowedValues == null)
			{
				allowedValues = new ObjectList2();
			}
			
			allowedValues.Add(val);
		}
	
		/// <exclude />
		public void AddValueWithDescription(string val, string desc)
		{
			// The value is always appended, even if it is already present; a description is stored
			// only when it is non-empty.
			if (valueDescriptions == null)
			{
				valueDescriptions = new Hashtable();
			}

			AddAllowedValue(val);
		
			if (desc != null && desc.Length > 0)
			{
				DictionaryHelper.D(valueDescriptions, val, desc);
			}
		}

		/// <exclude />
		public string GetValueDescription(string val)
		{
			// Returns "" when no descriptions have been stored at all.
			if (valueDescriptions == null || DictionaryHelper.k(valueDescriptions) <= 0)
			{
				return "";
			}
			return (string) DictionaryHelper.Y(valueDescriptions, val);
		}

		/// <exclude />
		public string JoinAllowedValues(char sep)
		{
			// Each value is passed to dCL followed by sep, so the separator also follows the last
			// value; without a list the result is "".
			if (allowedValues != null)
			{
				HeaderWriter buf = new HeaderWriter();
				for (int i = 0; i < allowedValues.Count; i ++)
				{
					buf.dCL((string) allowedValues[i]).dCL(sep);
				}

				return buf.W();
			}
			
			return "";
		}
	
		/// <exclude />
		public bool HasAllowedValues()
		{
			return (allowedValues != null && allowedValues.Count > 0);
		}
		
		/// <exclude />
		public bool IsValidValue(string val)
		{
			// A value passes when E() is false, when EdiStringHelper.p rejects it, or when no
			// allowed values exist; otherwise it must equal one of the list entries.
			if (!this.E() || !EdiStringHelper.p(val))
			{
				return true;
			}

			if (!HasAllowedValues())
			{
				return true;
			}
			
			return (allowedValues.IndexOf(val) >= 0);
		}

		/// <exclude />
		public void AddAllowedValues(string str)
		{
			if (!EdiStringHelper.p(str))
			{
				return;
			}

			// Splits on '\0', the same character BuildNode uses to join the enum text.
			string[] ss = EdiStringHelper.k(str, '\0');
			int len = ss.Length;
			for (int i = 0; i < len; i ++)
			{
				AddAllowedValue(ss[i]);
			}
		}
	
		/// <exclude />
		public override bool IsSameAs(ElementDefinition ot)
		{
			// The kind check runs before the cast, so an element of another kind returns false
			// instead of failing.
			if (ot.GetKind() != ElementKind)
			{
				return false;
			}
			
			if (!base.IsSameAs(ot))
			{
				return false;
			}

			SimpleElementDefinition mlu = (SimpleElementDefinition) ot;
			
			ObjectList2 vals1 = this.allowedValues;
			ObjectList2 vals2 = mlu.allowedValues;
			// The number of allowed values is compared first, then the values themselves.
			if (!(this.type == mlu.type && this.minLen == mlu.minLen &&
					this.maxLen == mlu.maxLen && 
					(vals1 != null ? vals1.Count:0) == 
						(vals2 != null ? vals2.Count:0)))
			{
				return false;
			}

			// A null list counts as 0 values, so a null list and an empty list compare equal; once
			// the counts match, values are compared pairwise in order with object.Equals.
			for (int i = 0; vals1 != null && i < vals1.Count; i ++)
			{
				if (!object.Equals(vals1[i], vals2[i]))
				{
					return false;
				}
			}

			return true;
		}

		/// <exclude />
		public override XmlElement BuildNode()
		{
			ObjectList2 childElements = new ObjectList2();
			childElements.Add(XmlBuilder.S("name", O()));
			childElements.Add(XmlBuilder.c("type", this.GetDataTypeCode()));
			childElements.Add(XmlBuilder.c("minLen", this.GetMinLength()));
			childElements.Add(XmlBuilder.c("maxLen", GetMaxLength()));
			childElements.Add(XmlBuilder.c("minOccurs", base.G()));
			childElements.Add(XmlBuilder.c("maxOccurs", base.F()));
			// The allowed values are joined with '\0', so AddAllowedValues can split them again.
			childElements.Add(XmlBuilder.S("enum", JoinAllowedValues('\0')));
			
			XmlElement xn = XmlBuilder.S("sde", childElements, "");
			return xn;
		}
		
	}
}
