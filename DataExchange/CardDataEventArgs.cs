/*
 * Carries one card's question, answer and optional sound bytes from a source to a sink's
 * card-started and card-complete handlers.
 */
using System;

namespace DataExchange
{
    public class CardDataEventArgs : EventArgs
    {
        public CardDataEventArgs(String question, String answer, Byte[] sound)
        {
            Question = question;
            Answer = answer;
            Sound = sound;
        }

        public String Question { get; private set; }

        public String Answer { get; private set; }

        public Byte[] Sound { get; private set; }
    }
}
