namespace Wellezo.Core.Util
{
    using System;

    /// <summary>
    /// The outcome of an operation: successful when it carries no error info.
    /// </summary>
    public class Result
    {
        public Result()
        {
        }

        public Result(ErrorInfo errorInfo)
        {
            ErrorInfo = errorInfo;
        }

        public ErrorInfo ErrorInfo { get; private set; }

        public bool IsSuccessful
        {
            get { return ErrorInfo == null; }
        }

        /// <summary>
        /// Hands the result on unchanged, so a caller that has looked at it can return it to the
        /// next receiver, which checks it again.
        /// </summary>
        public Result ResetErrorCheck()
        {
            return this;
        }

        public static Result Success()
        {
            return new Result();
        }

        public static Result Error(ErrorInfo errorInfo)
        {
            return new Result(errorInfo);
        }

        public static Result Error(object error, string message, ErrorInfo innerError, Exception e)
        {
            return new Result(new ErrorInfo(error, message, innerError, e));
        }
    }

    /// <summary>
    /// A result whose error info carries an error code of type TError.
    /// </summary>
    public class Result<TError> : Result
    {
        public Result()
        {
        }

        public Result(ErrorInfo<TError> errorInfo)
            : base(errorInfo)
        {
        }

        public new Result<TError> ResetErrorCheck()
        {
            return this;
        }

        public new static Result<TError> Success()
        {
            return new Result<TError>();
        }

        public static Result<TError> Error(ErrorInfo<TError> errorInfo)
        {
            return new Result<TError>(errorInfo);
        }
    }
}
