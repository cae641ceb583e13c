/*
 * Declares SPBQ as an empty internal class with no members.
 */
namespace FendaTec.LabelPrinter.PrinterTypes
{
    class SPBQ
    {
    }
}
