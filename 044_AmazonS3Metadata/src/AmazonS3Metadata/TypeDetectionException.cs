/*
 * An AppException with an empty code, built from a message or an inner exception.
 */
using System;

namespace AmazonS3Metadata {
	internal class TypeDetectionException : AppException {
		public TypeDetectionException(string message) : base("", message) {
		}
		public TypeDetectionException(System.Exception inner) : base("", inner.Message, inner) {
		}
	}
}
