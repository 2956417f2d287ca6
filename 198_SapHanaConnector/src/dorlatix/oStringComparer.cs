/*
 * Orders oStringComparer objects: descending ones sort before ascending ones, and ties are broken
 * by Yq.oz on the lower-cased settings. Any other pair of arguments compares as equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace dorlatix
{
  class oStringComparer : IComparer
  {
    private readonly bool descending;
    private readonly string setting;
    public int Compare(object o1, object o2)
    {
      if ((o1 is oStringComparer) && (o2 is oStringComparer))
      {
        oStringComparer left = (oStringComparer)o1;
        oStringComparer right = (oStringComparer)o2;
        if ((left.descending) && (!right.descending))
          return -1;
        if ((!left.descending) && (right.descending))
          return 1;
        // A null setting is compared as an empty string.
        string leftString = (left.getSetting() ?? string.Empty).ToLower();
        string rightString = (right.getSetting() ?? string.Empty).ToLower();
        return Yq.oz(leftString, rightString);
      }
      else
        return 0;
    }
    public string getSetting()
    {
      string s = setting;
      return s;
    }
  }
}
