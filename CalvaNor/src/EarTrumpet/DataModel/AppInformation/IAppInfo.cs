/*
 * Describes an application by its names, install and logo paths and desktop flag, and raises
 * Stopped with itself.
 */
using System;

namespace EarTrumpet.DataModel.AppInformation
{
    public interface IAppInfo
    {
        string DisplayName { get; }
        string ExeName { get; }
        string PackageInstallPath { get; }
        string SmallLogoPath { get; }
        bool IsDesktopApp { get; }
        event Action<IAppInfo> Stopped;
    }
}
