namespace QueryRewriting {
internal partial class Connection : ConnectionBase, IConnectionHost, IOptionSetter {
internal sealed partial class CloudPathMatcher {
public static System.Boolean MatchesAnyPrefix(System.String value, System.String[] prefixes) {
System.Int32 index = 0;
while (index < prefixes.Length) {
System.String text = StringUtil2.Cy(value);
System.String prefix = StringUtil2.Cy(prefixes[index]);
if (text.StartsWith(prefix) && text.Length > prefix.Length) {
 return true;
}
index++;
}
return false;
}
public readonly static System.String[] CloudPrefixes = new System.String[] {"s3://"};
}
}
}
