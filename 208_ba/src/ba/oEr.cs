/*
 * Inherits oEa unchanged; oEP registers this type in dfj.
 */
namespace ba{
internal class oEr : oEa
{

}
}
