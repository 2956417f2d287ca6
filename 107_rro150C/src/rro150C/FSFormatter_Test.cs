/*
 * Declares FSFormatter_Test as FSFormatter_StripHTML under another name, with no added members.
 */
namespace rro150C {
  class FSFormatter_Test : FSFormatter_StripHTML {
  }
}
