/*
 * Property-only attributes: one carries a comma-separated list of standard values that
 * DelimitedValuesConverter splits into a property grid drop-down, and the other carries no data.
 */
using System;

namespace YouTubeAnalytics {
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	sealed class ValueListAttribute : Attribute {
		private string standardValues;

		public ValueListAttribute(string standardValues) {
			this.standardValues = standardValues;
		}

		public string GetValues() {
			return standardValues;
		}	
	}

	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	sealed class MarkerAttribute : Attribute {
	}
}
