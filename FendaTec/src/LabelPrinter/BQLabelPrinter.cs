/*
 * All four print methods throw NotSupportedException without reading json, so any call to this
 * IBQLabelPrinter implementation fails and nothing is printed.
 */
using System;
using FendaTec.Core.InterFaces;

namespace FendaTec.LabelPrinter
{
    class BQLabelPrinter : IBQLabelPrinter
    {
        public void PrintTemplet(string json)
        {
            throw new NotSupportedException();
        }

        public void PrintTempletDocument(string json)
        {
            throw new NotSupportedException();
        }

        public void PrintTempletDocumentDrive(string json)
        {
            throw new NotSupportedException();
        }

        public void PrintTempletDrive(string json)
        {
            throw new NotSupportedException();
        }
    }
}
