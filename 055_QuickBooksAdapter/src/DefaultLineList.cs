/*
 * A LineList whose AddItem wraps each incoming line string in a new AdjustmentLine and appends it
 * to Items; the constructor forwards every argument to LineList unchanged.
 */
namespace QuickBooksAdapter {
   /// <summary>
   /// Line list that holds adjustment lines.
   /// </summary>
   internal sealed class DefaultLineList : QuickBooksAdapter.LineList
   {
      internal DefaultLineList( object owner, string listItemName, string listKeyName, string itemTag, string valueTag, int option1, int option2, int option3 )
         : base( owner, listItemName, listKeyName, itemTag, valueTag, option1, option2, option3 )
      {
      }
      
      public override void AddItem(string line)
      {
         this.Items.Add((object)new AdjustmentLine(line));
      }
   }
}
