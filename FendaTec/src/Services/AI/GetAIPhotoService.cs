/*
 * Handles the getphoto request by returning AiDetectService's camera image result unchanged.
 */
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Entity;

namespace FendaTec.Services.AI
{
    /// <summary>
    /// 拍照识别
    /// </summary>
    [ServiceMapper(Mapper = "getphoto")]
    public class GetAIPhotoService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetAIPhoto()
        {
            return new AiDetectService().GetCameraImageInfo();
        }
    }
}
