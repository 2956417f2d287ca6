/*
 * Orders ColumnDefinition objects by Name with an ordinal, case-insensitive comparison, except
 * that a key column is compared as if its name were "a". That moves it ahead of names that begin
 * with a later letter.
 */
using System;
using System.Collections;
namespace bn200L {
	
	
	internal class ColumnDefinitionComparer : System.Collections.IComparer {
		public ColumnDefinitionComparer() {
		}
		
		public int Compare(System.Object first, System.Object second) {
			ColumnDefinition left = ((ColumnDefinition)(first));
			ColumnDefinition right = ((ColumnDefinition)(second));
			System.String leftName = left.Name;
			System.String rightName = right.Name;
			// Example: key sys_id against "number" compares "a" with "number", so sys_id sorts
			// first. Two key columns compare equal, and an argument that is not a ColumnDefinition
			// fails the cast.
			if ((left.IsKey != false)) {
				leftName = "a";
			}
			if ((right.IsKey != false)) {
				rightName = "a";
			}
			return System.String.Compare(leftName, rightName, System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
