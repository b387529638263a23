namespace RalleNix.Interfaces
{
    /// <summary>
    /// App and device details shown on the settings page and sent with support requests.
    /// </summary>
    public interface ISettingsInfo
    {
        string GetVersionNumber();
        string GetBuildNumber();
        string GetPID();
        string GetInstallID();
    }
}
