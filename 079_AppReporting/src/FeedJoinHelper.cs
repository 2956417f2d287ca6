/*
 * Shared helpers for the join operation. They build errors with the feed:join code and compare
 * values, ordering numbers and dates by value and caching parsed values in a map the caller
 * supplies.
 */
using System;
using System.Web;
namespace App.Reporting
{
internal sealed class FeedJoinHelper
{
    public static FeedException CreateError(string d)
    {
        FeedException u;
        u=new FeedException("feed:join",d);
        return u;
    }
    
    public static FeedException CreateErrorFrom(Exception e)
    {
        FeedException t;
        t=CreateError(e.Message);
        return t;
    }
    
    public static bool IsNullOrEmpty(string d)
    {
        bool result;
        result=(d==null || !(d.Length>0));
        return result;
    }
    
    /// <summary>
    /// Tries a number first, then a date, using the current culture's formats, and falls back to
    /// the raw string. Parse failures are swallowed.
    /// </summary>
    private static object ParseValue(string d)
    {
        object result;
        try
        {
            result=double.Parse(d);
        }
        catch (Exception)
        {
            try
            {
                result=DateTime.Parse(d);
            }
            catch (Exception)
            {
                result=d;
            }
        }
        return result;
    }
    
    /// <summary>
    /// A null left value sorts before any non-null right value and equals a null one. Values
    /// compare numerically only when both parse as numbers, or as dates when both parse as dates;
    /// otherwise the original strings are compared. Example: 10 against 9 gives a positive result,
    /// while a string comparison would give a negative one. Parsed values are stored in f, keyed by
    /// their text, so each distinct string is parsed once per map.
    /// </summary>
    public static int CompareValues(string d,string e,ValueMap f)
    {
        int result;
        if (d==null)
        {
            if (e!=null)
            {
                result=-1;
            }
            else
            {
                result=0;
            }
        }
        else
        {
            object obj;
            obj=(f.ContainsKey(d) ? f.Get(d) : ParseValue(d));
            object obj2;
            obj2=(f.ContainsKey(e) ? f.Get(e) : ParseValue(e));
            int num;
            if (obj is double && obj2 is double)
            {
                num=((double)obj).CompareTo((double)obj2);
            }
            else if (obj is DateTime && obj2 is DateTime)
            {
                num=((DateTime)obj).CompareTo((DateTime)obj2);
            }
            else
            {
                num=d.CompareTo(e);
            }
            if (!f.ContainsKey(d))
            {
                f.Put(d,obj);
            }
            if (!f.ContainsKey(e))
            {
                f.Put(e,obj2);
            }
            result=num;
        }
        return result;
    }
}
}
