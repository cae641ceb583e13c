// Stand-in for System.Speech (System.Speech.dll, which Mono lacks): only the members the POS calls
// (Services/Common/SpeakService.cs). There is no voice: a text is "spoken" by writing it to standard output as one
// line, "[speech] <text>". SpeakAsync queues the text and returns, and a background thread speaks the queue in order;
// SpeakAsyncCancelAll drops what is queued and not yet spoken; Speak speaks at once and returns when it is done.
using System.Collections.Generic;
using System.Threading;

namespace System.Speech.Synthesis
{
    public class SpeechSynthesizer
    {
        private readonly Queue<string> queue = new Queue<string>();
        private readonly object sync = new object();
        private bool speaking;

        public void SpeakAsync(string textToSpeak)
        {
            lock (sync)
            {
                queue.Enqueue(textToSpeak);
                if (speaking)
                    return;
                speaking = true;
            }
            ThreadPool.QueueUserWorkItem(_ => SpeakQueue());
        }

        public void SpeakAsyncCancelAll()
        {
            lock (sync)
                queue.Clear();
        }

        public void Speak(string textToSpeak)
        {
            Say(textToSpeak);
        }

        private void SpeakQueue()
        {
            while (true)
            {
                string text;
                lock (sync)
                {
                    if (queue.Count == 0)
                    {
                        speaking = false;
                        return;
                    }
                    text = queue.Dequeue();
                }
                Say(text);
            }
        }

        private static void Say(string text)
        {
            Console.Out.WriteLine("[speech] " + (text ?? "").Replace("\r", " ").Replace("\n", " "));
        }
    }
}
