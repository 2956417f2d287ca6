/*
 * Rewrites, through a filter, the attributes of the entries a PropertyGrid currently shows, using
 * reflection on private members. Refresh reads the grid's currentPropEntries field and walks each
 * entry, then its ChildCollection, recursively. For each entry it fetches the Attributes
 * collection and replaces elements of that collection's private _attributes array with the
 * filter's results. A missing member ends that step quietly, and any exception ends the whole
 * refresh without being reported.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace QueryEngine {
	internal sealed class PropertyGridRefresher {
		PropertyGrid propertyGrid;
		IAttributeFilter attributeFilter;
		public PropertyGridRefresher(PropertyGrid propertyGrid, IAttributeFilter attributeFilter) {
			this.propertyGrid = propertyGrid;
			this.attributeFilter = attributeFilter;
		}

		public void Refresh() {
			try {
				FieldInfo currentProFieldInfo = typeof(PropertyGrid).GetField("currentPropEntries", BindingFlags.Instance | BindingFlags.NonPublic);
				if (currentProFieldInfo == null)
					return;

				ICollection collection = currentProFieldInfo.GetValue(this.propertyGrid) as ICollection;
				if (collection == null)
					return;

				RefreshEntries(collection);
			}
			catch (Exception) {
			}
		}

		private void RefreshEntries(ICollection collection) {
			IEnumerator enumerator = collection.GetEnumerator();
			while (enumerator.MoveNext()) {
				object obj = enumerator.Current;
				FilterAttributes(obj);

				PropertyInfo childCollectionPropertyInfo = obj.GetType().GetProperty("ChildCollection", BindingFlags.Instance | BindingFlags.NonPublic);
				if (childCollectionPropertyInfo == null)
					continue;

				MethodInfo methodInfo = childCollectionPropertyInfo.GetGetMethod(true);
				if (methodInfo == null)
					continue;

				// Children are processed depth-first, after their parent entry.
				ICollection childCollection = methodInfo.Invoke(obj, null) as ICollection;
				if (childCollection == null)
					continue;

				RefreshEntries(childCollection);
			}
		}

		private void FilterAttributes(object obj) {
			if (obj == null)
				return;

			//Attributes获取必须使用PropertyInfo.GetGetMethod(true)方法获取_Attributes，否者出错。
			PropertyInfo attributesPropertyInfo = obj.GetType().GetProperty("Attributes", BindingFlags.Instance | BindingFlags.NonPublic);
			if (attributesPropertyInfo == null)
				return;

			MethodInfo methodInfo = attributesPropertyInfo.GetGetMethod(true);
			if (methodInfo == null)
				return;

			AttributeCollection attributeCollection = methodInfo.Invoke(obj, null) as AttributeCollection;
			if (attributeCollection == null)
				return;

			FieldInfo attributesFieldInfo = typeof(AttributeCollection).GetField("_attributes", BindingFlags.Instance | BindingFlags.NonPublic);
			if (attributesFieldInfo == null)
				return;

			// Elements are replaced inside the existing array, so the change shows through the
			// same AttributeCollection object without building a new one.
			Attribute[] attributes = attributesFieldInfo.GetValue(attributeCollection) as Attribute[];
			if (attributes == null)
				return;

			for (int i = 0; i < attributes.Length; i++) {
				//正对PropertyDescriptor's Attributes 进行属性描述过滤。
				if (this.attributeFilter == null)
					continue;
				Attribute attribute = attributes[i];
				attributes[i] = this.attributeFilter.ReplaceAttribute(attribute);
			}
		}
	}
}
