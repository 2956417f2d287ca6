namespace rjo150g {

 /// <summary>
 /// Same behaviour as Xua, under another type.
 /// </summary>
 internal class XBs : Xua {
 }
}
