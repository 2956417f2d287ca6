/*
 * Declares a sealed JIN subclass that adds nothing and only forwards its two constructor strings
 * unchanged to the base.
 */
using System.Web;

namespace galveRel {
  internal sealed class GoogleCalendarProvider : JIN {
    public GoogleCalendarProvider(
		string first, string second
 		) : base(first, second
 		) {}
  }
}
