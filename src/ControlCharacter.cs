/*
 * Holds framing control codes and computes an LRC check character for a message.
 */
using System;
using System.Text;

namespace MelveDex.Core
{
    public class ControlCharacter
    {
        public static char STX = (char) 0x02;
        public static char ETX = (char) 0x03;
        public static char ENQ = (char) 0x05;
        public static char ACK = (char) 0x06;
        public static char NAK = (char) 0x15;
        public static char FS = (char) 0x1C;
        public static char NUL = (char) 0x00;

        /// <summary>
        /// XORs every byte of the Encoding.Default form of the message except STX bytes, wherever
        /// they occur. For \x02AB the STX is skipped and 0x41 XOR 0x42 gives 0x03.
        /// </summary>
        public static char CalculateLRC(string message)
        {
            byte lrc = 0x00;
            var rawMessage = Encoding.Default.GetBytes(message);
            for (var i = 0; i < rawMessage.Length; i++)
                if (!rawMessage[i].Equals(Convert.ToByte(STX)))
                    lrc ^= rawMessage[i];

            return Convert.ToChar(lrc);
        }
    }
}
