/*
 * A static facade that forwards every AI operation to one IAiServie implementation, chosen when
 * AiActiveCode is assigned. Code 1001 creates a YouyouAiService and 3001 creates an OsaiService.
 * So AiActiveCode must be set before any other call. Download, SyncPluInfo, Init and the other
 * forwarders dereference the instance directly and throw NullReferenceException until it exists.
 * GetCameraImageInfo and AiRelease use null-conditional calls and return null instead.
 */
using System;
using FendaTec.AIService.Osai;
using FendaTec.AIService.Request;
using FendaTec.AIService.Response;
using FendaTec.Bean;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Config;
using FendaTec.Dao.Contexts;

namespace FendaTec.AIService
{
    public class AiServie
    {
        private static IAiServie AiServieInstance;
       
        public static int AiActiveCode
        {
            get
            {
                return _aiActiveCode;
            }
            set
            {
                _aiActiveCode = value;
                // The instance is created only once, on the first positive code that matches a
                // case. Later assignments change the stored code but keep the first
                // implementation, and an unmatched code such as 2001 leaves the instance null.
                if (_aiActiveCode > 0 && AiServieInstance== null)
                {
                    switch (_aiActiveCode)
                    {
                        case 1001:
                            AiServieInstance = new YouyouAiService();
                            break;
                        case 3001:
                            AiServieInstance = new OsaiService();
                            break;
                    }
                }
            }
        }

        private static int _aiActiveCode = 0;


        public static ResponseEntity Download()
        {
            return AiServieInstance.Download();
        }

        public static ResponseEntity SyncPluInfo()
        {
            return AiServieInstance.SyncPluInfo();
        }
        public static ResponseEntity GetCameraAreaInfo()
        {
            return AiServieInstance.GetCameraAreaInfo();
        }
        public static ResponseEntity SetCameraArea(GetCameraAreaResponse request)
        {
            return AiServieInstance.SetCameraArea(request);
        }
        public static ResponseEntity GetCameraImageInfo()
        {
            return AiServieInstance?.GetCameraImageInfo();
        }

        public static  void AiAutoDetect(int weight, params object[] keyParams)
        {
             AiServieInstance.AiAutoDetect(weight,keyParams);
        }

        public static ResponseEntity AiMarkSku(AiMarkSkuRequest request)
        {
            return AiServieInstance.AiMarkSku(request);
        }

        public static ResponseEntity AiRelease(bool isAppClose = false)
        {
            ResponseEntity result = AiServieInstance?.AiRelease(isAppClose);
            // A failed release clears the shared AiStatus flag. A null result (no instance) or a
            // successful one leaves the flag unchanged.
            if (result != null && result.code != ResponseCode.SUCCESS)
            {
                AppContext.Instance.AiStatus = false;
            }
           
            return result;
        }

        public static ResponseEntity Init(string ativateCode, params object[] keyParams)
        {
            return AiServieInstance.Init(ativateCode,keyParams);
        }
    }
}
