// Stands in for MAUI's MessagingCenter, which is internal in MAUI 10: a message reaches the subscribers
// of the same message name, sender type and argument type. Subscribers are held weakly, and each
// callback lives as long as its subscriber.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Microsoft.Maui.Controls
{
    public static class MessagingCenter
    {
        record Subscription(string Message, Type SenderType, Type ArgsType, Delegate Callback, object Source);

        static readonly ConditionalWeakTable<object, List<Subscription>> _subscribers = new ConditionalWeakTable<object, List<Subscription>>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            if (sender == null)
                throw new ArgumentNullException(nameof(sender));
            var callbacks = new List<Action<TSender, TArgs>>();
            lock (_subscribers)
            {
                foreach (var subscriber in _subscribers)
                    foreach (var s in subscriber.Value)
                        if (s.Message == message && s.SenderType == typeof(TSender) && s.ArgsType == typeof(TArgs) && (s.Source == null || s.Source == sender))
                            callbacks.Add((Action<TSender, TArgs>)s.Callback);
            }
            foreach (var callback in callbacks)
                callback(sender, args);
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            if (subscriber == null)
                throw new ArgumentNullException(nameof(subscriber));
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            lock (_subscribers)
                _subscribers.GetOrCreateValue(subscriber).Add(new Subscription(message, typeof(TSender), typeof(TArgs), callback, source));
        }
    }
}
