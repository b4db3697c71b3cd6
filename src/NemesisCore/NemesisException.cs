using System;

namespace NemesisCore
{
    public enum NemesisExceptionCode_t
    {
        RP1210_DLL_BAD_ID,
        DeviceConfig_WriteConfigFile_IOException,
        DeviceConfig_ReadConfigFile_IOException
    }

    public enum NemesisErrorType_t
    {
        PCLINK_ERROR,
        Failure
    }

    /// <summary>
    /// Error of the PC link, carrying the file (or method) and line where it was found.
    /// </summary>
    public class NemesisException : Exception
    {
        private string fileName;
        private uint lineNumber;

        public NemesisException(string message, NemesisExceptionCode_t code, NemesisErrorType_t errorType,
            string fileName, uint lineNumber) : base(message)
        {
            this.fileName = fileName;
            this.lineNumber = lineNumber;
        }

        public string getFileName()
        {
            return fileName;
        }

        public uint getLineNumber()
        {
            return lineNumber;
        }
    }
}
