/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace SimplePackingPrinter
{
    public class SelectProductForm
    {
        public SelectProductForm()
        {
        }
    }
}
