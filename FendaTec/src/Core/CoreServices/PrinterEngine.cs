/*
 * Implements IEngine and declares a thread-safe map of printers keyed by Guid; its constructor
 * does no work.
 */
namespace FendaTec.Core.CoreServices
{
    using System;
    using System.Collections.Concurrent;
    using FendaTec.Core.InterFaces;
    using FendaTec.Models;

    internal class PrinterEngine : IEngine
    {

        private ConcurrentDictionary<Guid, IPrinter> _printers;

        public PrinterEngine() {

        }
        

    }
}
