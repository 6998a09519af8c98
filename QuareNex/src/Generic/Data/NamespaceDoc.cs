/*
 * Declares an empty internal class inside the QuareNex.Generic.Data namespace.
 */
namespace QuareNex.Generic.Data
{
    class NamespaceDoc
    {
    }
}
