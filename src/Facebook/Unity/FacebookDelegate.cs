namespace Facebook.Unity
{
    /// <summary>
    /// Represents a delegate whose implementations will be invoked when an async action completes.
    /// </summary>
    /// <typeparam name="T">Type of the <see cref="IResult"/> whose subclasses contain the result of the operation.<typeparam>
    /// <param name="result">Result.</param>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
