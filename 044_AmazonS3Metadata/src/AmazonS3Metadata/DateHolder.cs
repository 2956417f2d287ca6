/*
 * Holds a private timestamp and returns it through an overridable getter.
 */
using System;

namespace AmazonS3Metadata {
	internal class DateHolder {
		private DateTime timestamp;
		public virtual System.DateTime GetTimestamp() {
			return timestamp;
		}
		private static EmptyMarker marker = new EmptyMarker();
	}
}
