/*
 * HTTP verbs for requests, with GET explicitly zero and so the default value.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET = 0,
        POST,
        DELETE,
    }
}
