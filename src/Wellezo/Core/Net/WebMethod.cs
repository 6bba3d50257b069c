namespace Wellezo.Core.Net
{
    /// <summary>
    /// HTTP methods for a web request.
    /// </summary>
    public enum WebMethod
    {
        /// <summary>
        /// Get is 0, so a default-initialized WebMethod is Get.
        /// </summary>
        Get,
        Post,
        Put,
        Delete
    }
}
