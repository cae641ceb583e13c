/*
 * Forwards label-template print requests to the ILabelPrinter supplied at construction. The only
 * public constructor requires that printer, and both print methods pass the JSON through
 * unchanged.
 */
using FendaTec.Core.InterFaces;

namespace FendaTec.LabelPrinter
{
    class LabelPrinterProvider : ILabelPrinterProvider
    {
        private ILabelPrinter _printer;

        private LabelPrinterProvider() {

        }

        public LabelPrinterProvider(ILabelPrinter printer)
        {
            _printer = printer;
        }

        #region 打印模版
        /// <summary>
        /// 标签打印 - 使用模版
        /// </summary>
        /// <param name="json"></param>
        public void PrintTemplet(string json)
        {
            _printer.PrintTemplet(json);
        }

        //标签打印单据
        public void PrintTempletDocument(string json)
        {
            _printer.PrintTempletDocument(json);
        }
        #endregion
    }
}
