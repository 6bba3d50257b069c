namespace System.Threading.Tasks
{
    /// <summary>
    /// The lifecycle state of a task.
    /// </summary>
    public enum TaskStatus
    {
        /// <summary>
        /// Members carry no explicit values and sort alphabetically, so comparing by order tells
        /// nothing about lifecycle stage.
        /// </summary>
        Canceled,
        Created,
        Faulted,
        RanToCompletion,
        Running,
        WaitingForActivation,
        WaitingForChildrenToComplete,
        WaitingToRun
    }
}
