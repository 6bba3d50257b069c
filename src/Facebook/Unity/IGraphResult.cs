namespace Facebook.Unity
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The result of a graph request.
    /// </summary>
    public interface IGraphResult : IResult
    {
        /// <summary>
        /// Gets the result as a list.
        /// </summary>
        IList<object> ResultList { get; }

        /// <summary>
        /// Gets the texture returned by the request.
        /// </summary>
        Texture2D Texture { get; }
    }
}
