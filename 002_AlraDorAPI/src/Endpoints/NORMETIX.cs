/*
 * Defines the result shapes that APICaller deserializes version responses into: a check result
 * comparing server and client versions, a set result holding old and new values, and a plain get
 * result. Each is serializable, keeps its data in public fields and formats them in ToString for
 * display.
 */
using System;
using System.Text;

namespace AlraDor.API.Endpoints
{
    [Serializable]
    public class NORMETIXCheckVersionResult
    {
        public bool isUpToDate;
        public string serverVersion;
        public string clientVersion;

        public NORMETIXCheckVersionResult(bool upToDate, string serverVersion, string clientVersion)
        {
            this.isUpToDate = upToDate;
            this.serverVersion = serverVersion;
            this.clientVersion = clientVersion;
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            // With isUpToDate false, server "1.2" and client "1.1", the output is three lines, "Is
            // Up To Date: False", "Server Version: 1.2" and "Client Version: 1.1", and each of
            // them, the last included, ends in a newline.
            builder.AppendLine($"Is Up To Date: {isUpToDate}");
            builder.AppendLine($"Server Version: {serverVersion}");
            builder.AppendLine($"Client Version: {clientVersion}");

            return builder.ToString();
        }
    }

    [Serializable]
    public class NORMETIXSetVersionResult
    {
        public bool successful;
        public string newVersion;
        public string oldVersion;

        public NORMETIXSetVersionResult(bool successful, string newVersion, string oldVersion)
        {
            this.successful = successful;
            this.newVersion = newVersion;
            this.oldVersion = oldVersion;
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            // Uses the same one-field-per-line layout, and a bool prints as True or False.
            builder.AppendLine($"Successful: {successful}");
            builder.AppendLine($"New Version: {newVersion}");
            builder.AppendLine($"Old Version: {oldVersion}");

            return builder.ToString();
        }
    }

    [Serializable]
    public class NORMETIXGetVersionResult
    {
        public string serverVersion;

        public NORMETIXGetVersionResult(string serverVersion)
        {
            this.serverVersion = serverVersion;
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.AppendLine($"Server Version: {serverVersion}");

            return builder.ToString();
        }
    }
}
