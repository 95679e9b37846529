// Stand-in for the speech engine (System.Speech), which Mono does not have: it speaks nothing
// and writes each text it is given as one line to standard output, in the order it was given.
using System;

namespace System.Speech.Synthesis
{
    public sealed class SpeechSynthesizer
    {
        public void SpeakAsync(string textToSpeak)
        {
            Console.WriteLine(textToSpeak);
        }
    }
}
