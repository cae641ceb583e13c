namespace FendaTec.Core.CoreServices
{
    using System;
    using System.Collections.Concurrent;
    using FendaTec.Core.CoreServices.Interfaces;
    using FendaTec.Core.InterFaces;
    using FendaTec.Models;
    using FendaTec.Service.SettlementService.Print;

    internal class PrinterEngine : IEngine
    {

        /// <summary>
        /// Keyed by Guid in a ConcurrentDictionary, so threads can add or look up printers without
        /// extra locking.
        /// </summary>
        private ConcurrentDictionary<Guid, IPrinter> _printers;

        public PrinterEngine() {

        }
        

    }
}
