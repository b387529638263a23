/*
 * Builds an email to PIDEmailAddress carrying the app version, build, install ID and, when one is
 * set, the PID, all read from the platform ISettingsInfo service.
 */
using RalleNix.Helpers;
using RalleNix.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace RalleNix.ViewModels.Commands
{
    public class SetingsEmailInfoCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter)
        {
            List<string> sendTo = new List<string>{ Constants.PIDEmailAddress };
            // The subject line asks the sender to type in an incident number by hand before
            // sending.
            await Utilities.SendEmail("Device info for <please replace this with your incident number>", Body(), sendTo);
        }

        public event EventHandler CanExecuteChanged;

        #endregion

        string Body()
        {
            string versionNumber = DependencyService.Get<ISettingsInfo>().GetVersionNumber();
            string buildNumber = DependencyService.Get<ISettingsInfo>().GetBuildNumber();
            string installID = DependencyService.Get<ISettingsInfo>().GetInstallID();
            string pid = string.Empty;
            // The PID line is added only when GetPID returns something other than an empty string.
            // Otherwise the body ends with "Install ID: …" followed by a bare line break.
            if (DependencyService.Get<ISettingsInfo>().GetPID() != string.Empty)
            {
                pid = $"PID: {DependencyService.Get<ISettingsInfo>().GetPID()}";
            }

            return $"Version: {versionNumber}\r\nBuild: {buildNumber}\r\nInstall ID: {installID}\r\n{pid}";
        }
    }
}
