namespace rjo150g {
 /// <summary>
 /// Same behaviour as Xun, under another type.
 /// </summary>
 internal class XuQ : Xun {
 }
}
