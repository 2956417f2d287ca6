/*
 * Creates IQueryResult objects from text, or prepares text without returning anything.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ICommandFactory {
    IQueryResult CreateCommand(string text);
    IQueryResult CreateQuery(string text);
    void Prepare(string text);
  }
}
