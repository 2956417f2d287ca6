using System;
using calrebex;

namespace calrebex {
	// <summary>
	// XML Base class for xpaths
	// </summary>
	internal class CBn {
		// <summary>
		// Name of the element.
		// </summary>
		private string elementName=null;

		// <summary>
		// Value of the element.
		// </summary>
		private string elementValue=null;
		
		// <summary>
		// Attributes for element.
		// </summary>
		private calrebex.CRa attributeNames=null;
		
		// <summary>
		// Attribute values for element.
		// </summary>
		private calrebex.CRa attributeValues=null;
		
		// <summary>
		// Sub elements for element.
		// </summary>
		private calrebex.CRa children=null;

		// <summary>
		// Constructor.
		// </summary>
		// <param name='name'>String: Name of the element</param>
		// <param name='value'>String: Value of the element.</param>
		public CBn(string name,string value) : this(name,value,null,null) {
		} // CBn

		// <summary>
		// Constructor.
		// </summary>
		// <param name='name'>String: Name of the element</param>
		// <param name='value'>String: Value of the element.</param>
		// <param name='attributeName'>String: Name of an atribute.</param>
		// <param name='subElements'>Sub elements of the element.</param>
		public CBn(string name,string value,string attributeName,calrebex.CRa subElements) {
			o(name);
			// attributeNames is always null in a new object, so both attribute lists are always
			// created.
			bool check=!(attributeNames==null);
			if (!check) {
				attributeNames=new calrebex.CRa();
				attributeValues=new calrebex.CRa();
			}
			
			// With an attribute name, the value goes to that attribute and the element text is
			// empty.
			check=calrebex.CnO.XP(attributeName);
			if (!check) {
				attributeNames.Add(attributeName);
				attributeValues.Add(value);
				T("");
			} else {
				T(value);
			} // if
			
			check=!(subElements==null);
			if (!check) {
				children=new calrebex.CRa();
			} else {
				children=subElements;
			} // if
		} // CBn
		
		// <summary>
		// Get the name of the element ( not the xpath )
		// </summary>
		public string o() {
			string result=elementName;
			return result;
		} // o
		
		// <summary>
		// Set the name of the element ( not the xpath )
		// </summary>
		public void o(string name) {
			bool check=!calrebex.CnO.XP(name);
			if (!check) {
				throw new calrebex.CgF("XmlNode Error","You must specify an element name.");
			}
			
			elementName=name;
		} // o

		// <summary>
		// Get the value of the element.
		// </summary>
		public string T() {
			string result=elementValue;
			return result;
		} // T

		// <summary>
		// Get the properly encoded value of the element.
		// </summary>
		public string A() {
			string result;
			// Values for which CnO.XP holds are returned unencoded.
			bool check=!calrebex.CnO.XP(elementValue);
			if (!check) {
				result=elementValue;
				return result;
			}
			
			result=calrebex.CnO.Xn(elementValue);
			return result;
		} // A
		
		// <summary>
		// Set the value of the element.
		// </summary>
		public void T(string value) {
			bool check=!calrebex.CnO.XP(value);
			if (!check) {
				// A value for which CnO.XP holds is stored as "", so the getter never returns
				// null.
				elementValue="";
			} else {
				elementValue=value;
			} // if
		} // T
		
		// <summary>
		// Get the attribute names.
		// </summary>
		public calrebex.CRa m() {
			calrebex.CRa result=attributeNames;
			return result;
		} // m
		
		// <summary>
		// Get the sub elements.
		// </summary>
		public calrebex.CRa r() {
			calrebex.CRa result=children;
			return result;
		} // r
		
		// <summary>
		// Get the sub element at a position.
		// </summary>
		public calrebex.CBn A(int index) {
			calrebex.CBn result = (calrebex.CBn)children.r(index);
			return result;
		} // A
		
		// <summary>
		// Add a sub element to the colleciton. 
		// </summary>
		public void m(calrebex.CBn child) {
			r().Add(child);
		} // m

		// <summary>
		// Add an attribute to the element.
		// </summary>
		public void T(string name,string value) {
			// Attributes whose name fails CnO.XP's check are dropped, and names and values stay
			// paired by index.
			bool check=calrebex.CnO.XP(name);
			if (!check) {
				attributeNames.Add(name);
				attributeValues.Add(value);
			} // if
		} // T
		
		// <summary>
		// Write the element.
		// </summary>
		public void H(string indent,calrebex.CDM output) {
			// A newline is written only when output already has text, so the result never starts
			// with a blank line.
			bool flag=output.S()>0;
			if (flag) {
				output.yF("\r\n");
			}
			
			output.yF(indent).yF("<");
			
			// The name "~empty~" writes a tag with no name.
			flag=o().Equals("~empty~");
			if (!flag) {
				output.yF(o());
			}
			
			for (int index=0; index<m().K(); index++) {
				string attrName=(string)attributeNames.r(index);
				string attrValue=(string)attributeValues.r(index);
				
				flag=calrebex.CnO.XP(attrValue);
				if (!flag) {
					attrValue=calrebex.CnO.Xn(attrValue);
				}
				
				output.yF(" ").yF(attrName).yF("=");
				
				output.yF("\"").yF(attrValue).yF("\"");
			} // for
			
			output.yF(">");
			
			// With children, the element's own text is not written, and each level indents two
			// more spaces.
			flag=r().K()>0;
			if (flag) {
				for (int index=0; index<r().K(); index++) {
					A(index).H(indent+"  ",output);
				}
				
				output.yF("\r\n").yF(indent).yF("</");
				
				flag=o().Equals("~empty~");
				if (!flag) {
					output.yF(o());
				}
				
				output.yF(">");
			} else	{
				// A leaf keeps its value and closing tag on the opening line.
				output.yF(A());
				output.yF("</");
				
				flag=o().Equals("~empty~");
				if (!flag) {
					output.yF(o());
				}
				
				output.yF(">");
			}
		} // H
	}
}
