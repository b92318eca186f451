/*
 * The notification-area icon: Initialize gives it its image, ShowNotification a balloon tip.
 */
namespace MinoMex.Desktop.Services;

public interface ITrayIconService
{
    void Initialize();
    void ShowNotification(string title, string body);
}
