/*
 * Speaks text through one static SpeechSynthesizer shared by all requests. Func parses the request
 * JSON into SpeakModel and hands it to SpeakImpService.Speak. Speak either queues behind speech
 * already playing or cancels it first.
 */
using Newtonsoft.Json;
using System;
using System.Speech.Synthesis;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    [ServiceMapper(Mapper = "speak")]
    class SpeakService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func(dynamic p)
        {
            // The result starts as success and is never changed, so the caller sees success even
            // when parsing or speaking fails.
            var result = new ServiceResult() { IsSuccess = true };



            try
            {
                // The dynamic request is printed back to text and parsed as SpeakModel, so it must
                // serialize to JSON with content and isQueue keys.
                var jsonData = JsonConvert.DeserializeObject<SpeakModel>(p.ToString());


                SpeakImpService.Speak(jsonData);


            }
            catch (Exception ex)
            {
                LogHelper.Error("播放语音speak异常", ex);

            }


            return result;
        }
    }


    public static class SpeakImpService
    {
        /// <summary>
        /// This single static instance is shared by all callers, so cancelling speech affects every
        /// pending request.
        /// </summary>
        private static SpeechSynthesizer synthesizer;

        static SpeakImpService()
        {
            synthesizer = new SpeechSynthesizer();

            if (synthesizer == null)
            {
                synthesizer = new SpeechSynthesizer();
            }
        }


        public static void Speak(SpeakModel model)
        {
            // A missing isQueue or "0" cancels all pending speech before speaking, while any other
            // value queues behind it. With isQueue "0" and empty content, the call only stops
            // current speech.
            if (string.IsNullOrEmpty(model.isQueue) || model.isQueue == "0")
            {
                synthesizer.SpeakAsyncCancelAll();
            }
            // SpeakAsync returns at once, and the text plays in the background.
            if (!string.IsNullOrEmpty(model.content))
            {
                synthesizer.SpeakAsync(model.content);
            }

        }

        /// <summary>
        /// Speaks synchronously, blocking the calling thread until the text finishes.
        /// </summary>
        private static void SpeakDelegate(string text)
        {
            synthesizer.Speak(text);
        }

        /// <summary>
        /// Cancels all queued speech on the shared synthesizer.
        /// </summary>
        private static void Completed(IAsyncResult result)
        {
            synthesizer.SpeakAsyncCancelAll();
        }
    }

    public class SpeakModel
    {
        public String content { get; set; }
        public String isQueue { get; set; }
    }
}
