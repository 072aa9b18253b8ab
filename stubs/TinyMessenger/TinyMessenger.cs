// Stand-in for TinyMessenger (the TinyIoC messenger hub): messages, subscription tokens and the hub.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TinyMessenger
{
    public interface ITinyMessage
    {
    }

    public abstract class TinyMessageBase : ITinyMessage
    {
        /// <summary>
        /// The sender is dropped here; TinyMessenger's TinyMessageBase keeps it and exposes it as
        /// Sender.
        /// </summary>
        protected TinyMessageBase(object sender)
        {
        }
    }

    public sealed class TinyMessageSubscriptionToken
    {
        internal TinyMessageSubscriptionToken(Type messageType, Action<object> deliver)
        {
            MessageType = messageType;
            Deliver = deliver;
        }

        internal Type MessageType { get; }
        internal Action<object> Deliver { get; }
    }

    public interface ITinyMessengerHub
    {
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage;
        void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage;
        void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage;
    }

    public class TinyMessengerHub : ITinyMessengerHub
    {
        readonly List<TinyMessageSubscriptionToken> _subscriptions = new List<TinyMessageSubscriptionToken>();

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
        {
            var token = new TinyMessageSubscriptionToken(typeof(TMessage), m => deliveryAction((TMessage)m));
            lock (_subscriptions)
                _subscriptions.Add(token);
            return token;
        }

        public void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage
        {
            lock (_subscriptions)
                _subscriptions.Remove(subscriptionToken);
        }

        // Delivers to a copy of the list, so a handler may unsubscribe while it runs.
        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            List<TinyMessageSubscriptionToken> targets;
            lock (_subscriptions)
                targets = _subscriptions.Where(s => s.MessageType.IsInstanceOfType(message)).ToList();
            // A handler's exception reaches the publisher and stops later deliveries here;
            // TinyMessenger catches and ignores it.
            foreach (var target in targets)
                target.Deliver(message);
        }
    }
}
