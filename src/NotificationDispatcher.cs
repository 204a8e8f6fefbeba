/*
 * A simple publish-subscribe for payloads of type T: each closed generic type keeps its own static
 * listener list, and Post calls every listener registered for that T with the data and a context
 * string.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NotificationDispatcher<T>
{
	private static List<NotificationListener<T>> receivers = new List<NotificationListener<T>>();
	
	public static void AddReceiver(NotificationListener<T> aListener)
	{
        lock (receivers)
        {
		    receivers.Add(aListener);
        }
	}
	
	public static void RemoveReceiver(NotificationListener<T> aListener)
	{
        lock (receivers)
        {
		    receivers.Remove(aListener);
        }
	}	
	
	public static void Post(T data, string context)
	{
        // Listeners run on a copy taken under the lock, so a listener may add or remove receivers
        // during Post without disturbing the current loop.
        NotificationListener<T>[] listeners;
        lock (receivers)
        {
            listeners = receivers.ToArray();
        }
        foreach (NotificationListener<T> listener in listeners)
        {
            listener(data, context);
        }
	}
}
