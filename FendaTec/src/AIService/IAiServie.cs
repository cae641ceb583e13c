/*
 * Lists the operations an AI recognition backend exposes to the rest of the program. Every member
 * except AiAutoDetect returns a ResponseEntity.
 */
using FendaTec.AIService.Request;
using FendaTec.AIService.Response;
using FendaTec.Bean;

namespace FendaTec.AIService
{
	internal interface IAiServie
    {
		ResponseEntity Download();

		ResponseEntity Init(string ativateCode, params object[] keyParams);

		ResponseEntity GetCameraAreaInfo();

		ResponseEntity SetCameraArea(GetCameraAreaResponse request);

		ResponseEntity GetCameraImageInfo();

		ResponseEntity SyncPluInfo();

		ResponseEntity AiMarkSku(AiMarkSkuRequest request);

		/// <summary>
		/// Returns nothing, so an implementation has to send its result out some other way.
		/// </summary>
		void AiAutoDetect(int weight, params object[] keyParams);

		ResponseEntity AiRelease(bool isAppClose = false);
    }
}
