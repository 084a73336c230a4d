namespace Facebook.Unity
{
    /// <summary>
    /// Facebook delegate that fires once the InitComplete callback fires.
    /// </summary>
    public delegate void InitDelegate();

    /// <summary>
    /// Delegate invoked when native dialog shows and hides.
    /// </summary>
    /// <param name="isUnityShown"><c>true</c> if native dialog is shown; otherwise, <c>false</c>.</param>
    public delegate void HideUnityDelegate(bool isUnityShown);

    /// <summary>
    /// Delegate invoked when platform responds.
    /// </summary>
    /// <param name="result">Result.</param>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
