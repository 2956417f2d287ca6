/*
 * A sealed ErrorDetails subtype that adds no members of its own.
 */
namespace App.Core {
	using System;

	internal sealed class ForwardingRecord : ErrorDetails {

	  /// <summary>
	  /// Passes both arguments unchanged to the base constructor.
	  /// </summary>
	  public ForwardingRecord(int width, String content) : base(width, content) {
	  }
	}
}
