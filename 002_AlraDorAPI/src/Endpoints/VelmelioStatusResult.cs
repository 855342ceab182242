/*
 * Holds the status reply that CheckStatus deserializes, which is a functional flag and a message.
 * ToString prints both with lowercase labels, for example "functional: True" and then "message:
 * ...", each on its own newline-terminated line.
 */
using System;
using System.Text;

namespace AlraDor.API.Endpoints
{
    [Serializable]
    public class VelmelioStatusResult
    {
        public bool functional;
        public string message;

        public VelmelioStatusResult(bool functional, string message)
        {
            this.functional = functional;
            this.message = message;
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.AppendLine($"functional: {functional}");
            builder.AppendLine($"message: {message}");

            return builder.ToString();
        }
    }
}
