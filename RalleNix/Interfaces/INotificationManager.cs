using System.Threading.Tasks;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// Platform notification services, registered by each platform head through DependencyService.
    /// </summary>
    public interface INotificationManager
    {
        bool NotificationsPermited();
        Task RegisterDeviceForNotifications(string token, string[] tags);
        void UpdateNotificationsBadges();
        void PlayNotificationSound();
    }
}
