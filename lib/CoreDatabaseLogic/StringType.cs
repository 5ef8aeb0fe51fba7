namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The encoding of a string parameter.
    /// </summary>
    public enum StringType
    {
        ASCII,
        UTF8,
        UTF16
    }
}
