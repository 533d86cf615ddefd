// Stand-in for the phone's local notifications: it keeps what is pending and prints each one.
using System;
using System.Collections.Generic;

public static class LocalNotification
{
    public class Pending
    {
        public int id;
        public long seconds;
        public string title;
        public string text;
    }

    static readonly Dictionary<int, Pending> pending = new Dictionary<int, Pending>();

    /// <summary>What the app has scheduled, by id.</summary>
    public static IReadOnlyDictionary<int, Pending> Scheduled { get { return pending; } }

    public static void SendNotification(int id, long delaySeconds, string title, string message)
    {
        pending[id] = new Pending { id = id, seconds = delaySeconds, title = title, text = message };
        Console.WriteLine("notification " + id + " in " + delaySeconds + "s: " + title + " | " + message);
    }

    public static void CancelNotification(int id) { pending.Remove(id); }

    public static void CancelAllNotifications() { pending.Clear(); }
}
