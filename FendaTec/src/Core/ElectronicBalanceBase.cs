/*
 * Abstract base for balance drivers: subclasses must supply opening and closing the port, the
 * weight loop and JSON init, while the callback and write hooks have empty bodies.
 */
using System.IO.Ports;


namespace FendaTec.Core
{
    abstract class ElectronicBalanceBase : IElectronicBalance
    {
        protected SerialPort _SerialPort;
        
        public abstract void CloseCom();

        public abstract void OpenCom();

        public abstract void GetWeightLoop();
        public abstract void Init(string json);
        public virtual void CallBackInvoke(object state)
        {

        }

        public virtual void WriteCom()
        {

        }

        public void WriteCom(byte[] str)
        {
            
        }
    }
}
