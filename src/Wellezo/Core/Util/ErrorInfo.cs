namespace Wellezo.Core.Util
{
    using System;

    /// <summary>
    /// Describes why an operation failed: an error code, a message, the error that caused it and
    /// the exception, any of which may be null.
    /// </summary>
    public class ErrorInfo
    {
        public ErrorInfo(object error, string message, ErrorInfo innerError, Exception e)
        {
            Error = error;
            Message = message;
            InnerError = innerError;
            Exception = e;
        }

        public object Error { get; private set; }
        public string Message { get; private set; }
        public ErrorInfo InnerError { get; private set; }
        public Exception Exception { get; private set; }

        /// <summary>
        /// The code and message of this error and of each inner error, outermost first.
        /// </summary>
        public override string ToString()
        {
            string text = (Error != null ? Error + ": " : string.Empty) + Message;
            if (Exception != null)
            {
                text += " (" + Exception.GetType().Name + ": " + Exception.Message + ")";
            }
            if (InnerError != null)
            {
                text += " <- " + InnerError;
            }
            return text;
        }
    }

    public class ErrorInfo<TError> : ErrorInfo
    {
        public ErrorInfo(TError error, string message, ErrorInfo innerError, Exception e)
            : base(error, message, innerError, e)
        {
        }
    }
}
