/*
 * Answers the "readIDCardInfo" request by reading card data through a new ICCardController,
 * holding a static lock so only one read runs at a time across all instances. A successful read
 * returns the controller's result directly; an exception is logged and turned into a failed
 * result.
 */
using System;
using FendaTec.Actions;
using FendaTec.Device.Controller;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.ICCard
{
    [ServiceMapper(Mapper = "readIDCardInfo")]
  public class ICCardService : ServiceSupplyLogic
  {
        private static readonly object Lock = new object();

      [ServiceMethodExecuter]
      public ServiceResult Func(object p)
      {
          // This result is returned only when the read throws, so IsSuccess stays false and
          // ErrorMessge carries the exception text.
          var result = new ServiceResult { IsSuccess = false };
          try
          {
              lock (Lock)
              {
                 
                  return new ICCardController().GetIDCardInfo();
          
                 
      
              }
              

          }
          catch (Exception ex)
          {
              LogHelper.Error("geticcardinfo err",ex);
              result.ErrorMessge = ex.Message;
            
          }
          return result;
      }

  }

    public class ICCardResponse
    {
        public string shopcode { get; set; } 
        public string branchcode { get; set; }
        public string cardchipno { get; set; }
    }
}
