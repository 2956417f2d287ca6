/*
 * One parameterless bool check; ISessionContext declares an IsReady of its own.
 */
namespace App.Failures {
  internal interface IReadyCheck {
    bool IsReady();
  }
}
