namespace Facebook.Unity
{
    /// <summary>
    /// The result of creating a group.
    /// </summary>
    public interface IGroupCreateResult : IResult
    {
        /// <summary>
        /// Gets the id of the created group.
        /// </summary>
        string GroupId { get; }
    }
}
