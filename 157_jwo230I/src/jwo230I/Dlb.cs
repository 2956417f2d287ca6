using evdefen.util;
namespace jwo230I
{
	class Dlb
	{
	}
}
