namespace rjo150g {
 /// <summary>
 /// Same behaviour as Xuo, under another type.
 /// </summary>
 internal class XuC : Xuo {
 }
}
