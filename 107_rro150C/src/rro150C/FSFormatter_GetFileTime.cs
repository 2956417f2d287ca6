/*
 * Ignores its input and returns the current time from DateUtil.Now(), formatted with the "file"
 * specifier that DateUtil.ToString accepts; Get supplies the matching metadata.
 */
using System;

namespace rro150C {
  class FSFormatter_GetFileTime : FSFormatter_NoAttr, iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title='[rss:attr | " + Utils.getName(this).ToLower()
              + "()]"
              + "' desc='Returns the date and time for the current system file time.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><output desc='Current system file time expressed as a date and time.'/></rsb:info>";
    }
    public override string Save(string val, string[] parameters) {
      string now = DateUtil.Now().ToString("file");
      return now;
    }
  }
}
