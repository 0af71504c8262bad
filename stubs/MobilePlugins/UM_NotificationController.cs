// Stand-in for Ultimate Mobile's notifications: pop-ups and scheduled local notifications are printed.
using UnityEngine;

public class UM_NotificationController : SA_Singleton<UM_NotificationController> {
    public void ShowNotificationPoup(string title, string message) {
        EngineHost.Print("Notification: " + title + ": " + message);
    }
}

public static class LocalNotification {
    public static void ScheduleLocalNotification(string title, string message, int delaySeconds, int id) {
        EngineHost.Print("Local notification " + id + " in " + delaySeconds + "s: " + title + ": " + message);
    }
}
