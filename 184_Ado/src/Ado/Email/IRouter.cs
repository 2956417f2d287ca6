/*
 * Contract taking a RouteInfo and a TableRef, with no result.
 */
namespace Ado.Email {
    internal interface IRouter {
        void Route(RouteInfo route, TableRef table);
    }
}
