/*
 * Declares an empty internal class in the QuareNex.Generic namespace.
 */
namespace QuareNex.Generic
{
    class NamespaceDoc
    {
    }
}
