/*
 * Stand-in for Hardcodet.NotifyIcon.Wpf, which the package registry does not serve. It keeps that
 * library's names (Hardcodet.Wpf.TaskbarNotification: TaskbarIcon, BalloonIcon) for TrayIconService
 * and hands the work to H.NotifyIcon.Wpf, its continuation. An icon made in code, outside any
 * window, appears there only after ForceCreate, so the constructor calls it, with efficiency mode
 * off so the program is not throttled as a hidden one.
 */
using H.NotifyIcon.Core;

namespace Hardcodet.Wpf.TaskbarNotification;

public enum BalloonIcon
{
    None,
    Info,
    Warning,
    Error
}

public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
{
    public TaskbarIcon()
    {
        ForceCreate(false);
    }

    public void ShowBalloonTip(string title, string message, BalloonIcon icon)
        => ShowNotification(title, message, icon switch
        {
            BalloonIcon.Info => NotificationIcon.Info,
            BalloonIcon.Warning => NotificationIcon.Warning,
            BalloonIcon.Error => NotificationIcon.Error,
            _ => NotificationIcon.None
        });
}
