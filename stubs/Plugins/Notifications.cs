// Stand-in for the mobile notifications package (Unity.Notifications.Android) and its sample
// wrapper (NotificationSamples: GameNotificationsManager, GameNotificationChannel). Nothing is
// delivered; each scheduled notification is recorded in GameNotificationsManager.Scheduled and
// logged. The package itself is not rebuilt.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NotificationSamples
{
    public struct GameNotificationChannel
    {
        public string Id { get; }
        public string Name { get; }
        public string Description { get; }
        public GameNotificationChannel(string id, string name, string description) { Id = id; Name = name; Description = description; }
    }

    public interface IGameNotification
    {
        string Title { get; set; }
        string Body { get; set; }
        string Group { get; set; }
        DateTime? DeliveryTime { get; set; }
        bool ShouldAutoCancel { get; set; }
    }

    sealed class GameNotification : IGameNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string Group { get; set; }
        public DateTime? DeliveryTime { get; set; }
        public bool ShouldAutoCancel { get; set; }
        public override string ToString() { return "[" + Group + "] " + DeliveryTime + " " + Title + ": " + Body; }
    }

    public class GameNotificationsManager : MonoBehaviour
    {
        /// <summary>Every notification scheduled so far, oldest first.</summary>
        public static readonly List<IGameNotification> Scheduled = new List<IGameNotification>();

        bool initialized;

        public void Initialize(params GameNotificationChannel[] channels) { initialized = true; }

        /// <summary>A new notification, or null before Initialize.</summary>
        public IGameNotification CreateNotification() { return initialized ? new GameNotification() : null; }

        public void ScheduleNotification(IGameNotification notification)
        {
            if (notification == null) return;
            Scheduled.Add(notification);
            Debug.Log("Notification scheduled: " + notification);
        }
    }
}

// Imported by the game's notification code without naming a type from it.
namespace Unity.Notifications.Android { static class Placeholder { } }
