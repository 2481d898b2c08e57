/*
 * Routes each notification by message name to the handlers registered for it, filtered by sender.
 * AddObserver builds a list per message, and PostNotification walks a snapshot of that list and
 * then hands the notification to Release. Because of that, a handler should read what it needs
 * while it runs and not keep the notification afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands each posted notification to the observers of its message; an observer added for a sender
/// (null: any) gets only that sender's. The notification goes back to its pool afterwards.
/// </summary>
public class NotificationCenter : SceneSingleton<NotificationCenter>
{
    class Observer
    {
        public Action<Notification> handler;
        public GameObject sender;
    }

    readonly Dictionary<string, List<Observer>> observers = new Dictionary<string, List<Observer>>();

    /// <summary>
    /// Nothing is merged, so a handler added twice under one message runs twice for each post.
    /// </summary>
    public void AddObserver(Action<Notification> handler, string message, GameObject sender)
    {
        List<Observer> list;
        if (!observers.TryGetValue(message, out list))
        {
            observers[message] = list = new List<Observer>();
        }
        list.Add(new Observer { handler = handler, sender = sender });
    }

    /// <summary>
    /// Delegates compare equal when they have the same method and target, so every registration of
    /// the handler is dropped under all messages and senders; emptied lists stay in the dictionary.
    /// </summary>
    public void RemoveObserver(Action<Notification> handler)
    {
        foreach (List<Observer> list in observers.Values)
        {
            list.RemoveAll(o => o.handler == handler);
        }
    }

    public void PostNotification(string message)
    {
        // These overloads post with a null sender, so they reach only observers that were added
        // with a null sender.
        PostNotification(Notification.Instantiate(message, null));
    }

    public void PostNotification(string message, IDictionary userInfo)
    {
        Notification notification = Notification.Instantiate(message, null);
        notification.userInfo = userInfo;
        PostNotification(notification);
    }

    public void PostNotification(Notification notification)
    {
        List<Observer> list;
        if (observers.TryGetValue(notification.message, out list))
        {
            // The post iterates over a copy, so a handler may add or remove observers without
            // breaking the loop. Observers removed mid-post still get this notification.
            foreach (Observer observer in list.ToArray())
            {
                // ReferenceEquals ignores Unity's overloaded ==, so an observer whose sender
                // object was destroyed is not mistaken for an any-sender observer.
                if (ReferenceEquals(observer.sender, null) || ReferenceEquals(observer.sender, notification.sender))
                {
                    observer.handler(notification);
                }
            }
        }
        // The notification is released even when no observer is registered for the message.
        Notification.Release(notification);
    }
}
