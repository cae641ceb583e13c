/*
 * Declares LabelPrinterBuilder as an empty internal class with no members.
 */
using FendaTec.Core.InterFaces;
using FendaTec.Models;

namespace FendaTec.LabelPrinter
{
    class LabelPrinterBuilder
    {
    }
}
