namespace AMVComplex2
{
    /// <summary>
    /// Cостояние задачи конвертирования.
    /// </summary>    
    public enum TaskState
    {
        /// <summary>
        /// Lifecycle of a conversion task, from queued to a final Finished or Error.
        /// </summary>
        Waiting,
        InProcess, 
        Muxing, 
        Finished, 
        Error
    }
}
