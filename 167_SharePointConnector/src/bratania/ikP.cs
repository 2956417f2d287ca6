/*
 * Pushes a start, end and node entry onto a depth-limited stack, or passes the node to Uy once the
 * limit is reached.
 */
namespace bratania {
  internal partial class ikP {
    private static void id(ikP.co stack, int start, int end, ikP.cU node)
    {
      ikP.jz entry = new ikP.jz();
      stack.S = stack.S + 1;
      // S is raised before this check, so any push that brings it to 100 or more goes to Uy
      // instead of being stored.
      bool hasRoom = stack.S < 100;
      if (!hasRoom)
      {
        ikP.Uy(stack, node);
      }
      else
      {
        stack.m[stack.S] = entry;
        entry.C = start;
        entry.E = end;
        entry.k = node;
      }
    }
  }
}
