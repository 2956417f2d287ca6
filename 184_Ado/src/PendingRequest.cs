/*
 * Holds the arguments of one request in a tagged form: the constructor ties it to an owner and
 * keeps the owner's l value, then a Set call fills the fields for one shape and records that shape
 * in kind.
 */
using System;using System.Text;using System.IO;using System.Collections;using System.Data;using System.Data.Common;using System.Xml;using System.Globalization;using System.Security.Cryptography.X509Certificates;using System.Security.Authentication;using System.Text.RegularExpressions;using System.Diagnostics;using System.Threading;using System.Reflection;using DataException=System.Data.DataException;namespace reo230i {
internal sealed class PendingRequest {
private jhF owner;
private object ownerState;
/// <summary>
/// Stays 0 until a Set call runs; then 1 means ids, 2 a range, 3 code and text, 4 one name, 5 three
/// names.
/// </summary>
private int kind;
private string first;
private string second;
private string third;
private int[] ids;
private int rangeStart;
private int rangeEnd;
private int code;
private string text;
    internal PendingRequest(jhF d) {
    owner = d;
    ownerState = d.l;
}
    internal void SetWithIds(string d, string g, string i, int[] j) {
    kind = 1;
    first = d;
    second = g;
    third = i;
    this.ids = j;
}
    internal void SetWithRange(string d, string g, string i, int j, int l) {
    kind = 2;
    first = d;
    second = g;
    third = i;
    rangeStart = j;
    rangeEnd = l;
}
    internal void SetWithCode(int d, string g) {
    kind = 3;
    code = d;
    this.text = g;
}
    /// <summary>
    /// Changes only kind and second, so first, third and the other fields keep whatever an earlier
    /// Set call left.
    /// </summary>
    internal void SetWithName(string d) {
    kind = 4;
    second = d;
}
    internal void SetWithNames(string d, string g, string i) {
    kind = 5;
    first = d;
    second = g;
    third = i;
}
    /// <summary>
    /// True only while no Set method has run, because each one sets kind to a nonzero value.
    /// </summary>
    internal bool IsEmpty() {
    bool d = kind == 0;
    return d;
}
}}
