namespace Facebook.Unity
{
    /// <summary>
    /// Called once the SDK has been initialized.
    /// </summary>
    public delegate void InitDelegate();
}
