namespace rjo150g {
 /// <summary>
 /// Same behaviour as XuD, under another type.
 /// </summary>
 internal class XuF : XuD {
 }
}
