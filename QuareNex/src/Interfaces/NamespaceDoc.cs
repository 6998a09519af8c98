/*
 * Declares an empty internal class in the QuareNex.Interfaces namespace.
 */
namespace QuareNex.Interfaces
{
    class NamespaceDoc
    {
    }
}
