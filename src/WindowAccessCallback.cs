namespace Brimerel.MassCalculator
{
    /// <summary>
    /// Called with the editor window once it has been shown.
    /// </summary>
    public delegate void WindowAccessCallback(IWindowAccess windowAccess);
}
