namespace rjo150g {

 /// <summary>
 /// Adds nothing to Xou.
 /// </summary>
 internal class Xue : Xou {
 }
}
