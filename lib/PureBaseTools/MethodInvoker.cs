namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// A method without arguments and result.
    /// </summary>
    public delegate void MethodInvoker();
}
