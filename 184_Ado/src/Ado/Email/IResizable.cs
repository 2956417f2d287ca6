/*
 * Contract receiving a width and a height as integers.
 */
namespace Ado.Email {
    internal interface IResizable {
        void Resize(int width, int height);
    }
}
