// Stand-in for the MCS message server (COM coclass MCSLib.MsgSrvClass, not available here): an
// in-process message bus shared by every MsgSrvClass instance of the process. Partners log on
// with a name and a receiver; a posted message goes to the partner logged on under the receiver
// name and to every partner whose subscriptions match it. Each partner gets its messages in
// order on its own delivery thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace MCSLib
{
    /// <summary>
    /// Receives the messages delivered to a partner.
    /// </summary>
    public interface IReceiveMsg
    {
        void OnMsg(int MsgID, string MsgType, string MsgValue, string MsgGroup, string Sender, string SenderGroup, string Receiver, DateTime Timestamp);
    }

    /// <summary>
    /// Acknowledge callback of a posted message (not called by this stand-in).
    /// </summary>
    public interface IAckMsg
    {
    }

    /// <summary>
    /// Identifies a logged-on partner.
    /// </summary>
    public class LogOnCookie
    {
        private readonly int _partnerId;

        internal LogOnCookie(int partnerId)
        {
            _partnerId = partnerId;
        }

        public int PartnerID
        {
            get { return _partnerId; }
        }
    }

    public class MsgSrvClass
    {
        private class Subscription
        {
            public int Id;
            public string MsgType;
            public string Sender;
            public string Group;
            public string SenderGroup;
            public string Receiver;

            public bool Matches(string msgType, string sender, string group, string senderGroup, string receiver)
            {
                return Match(MsgType, msgType) && Match(Sender, sender) && Match(Group, group)
                    && Match(SenderGroup, senderGroup) && Match(Receiver, receiver);
            }

            private static bool Match(string filter, string value)
            {
                return string.IsNullOrEmpty(filter) || string.Equals(filter, value, StringComparison.OrdinalIgnoreCase);
            }
        }

        private class Partner
        {
            public int Id;
            public string Name;
            public IReceiveMsg Sink;
            public readonly List<Subscription> Subscriptions = new List<Subscription>();
            public readonly Queue<Action> Inbox = new Queue<Action>();
            public bool LoggedOff;

            public void Deliver(Action delivery)
            {
                lock (Inbox)
                {
                    Inbox.Enqueue(delivery);
                    Monitor.Pulse(Inbox);
                }
            }

            public void Run()
            {
                while (true)
                {
                    Action delivery;
                    lock (Inbox)
                    {
                        while (Inbox.Count == 0 && !LoggedOff)
                            Monitor.Wait(Inbox);
                        if (LoggedOff)
                            return;
                        delivery = Inbox.Dequeue();
                    }
                    try
                    {
                        delivery();
                    }
                    catch (Exception)
                    {
                        // a failing receiver must not stop delivery to it
                    }
                }
            }
        }

        private static readonly object _padLock = new object();
        private static readonly Dictionary<int, Partner> _partners = new Dictionary<int, Partner>();
        private static int _lastPartnerId;
        private static int _lastMsgId;
        private static int _lastSubscriptionId;

        public LogOnCookie LogOn(string name, IReceiveMsg sink)
        {
            Partner partner = new Partner();
            partner.Name = name ?? string.Empty;
            partner.Sink = sink;
            lock (_padLock)
            {
                partner.Id = ++_lastPartnerId;
                _partners.Add(partner.Id, partner);
            }
            Thread thread = new Thread(partner.Run);
            thread.IsBackground = true;
            thread.Name = "MCS delivery to " + partner.Name;
            thread.Start();
            return new LogOnCookie(partner.Id);
        }

        public void LogOff(ref LogOnCookie cookie)
        {
            if (cookie == null)
                return;
            Partner partner;
            lock (_padLock)
            {
                if (!_partners.TryGetValue(cookie.PartnerID, out partner))
                    return;
                _partners.Remove(cookie.PartnerID);
            }
            lock (partner.Inbox)
            {
                partner.LoggedOff = true;
                Monitor.Pulse(partner.Inbox);
            }
        }

        /// <summary>
        /// Subscribes a partner to messages; an empty filter matches any value. Returns the id of
        /// the subscription.
        /// </summary>
        public int Subscribe(int partnerId, string msgType, string sender, string group, string senderGroup, string receiver, string reserved, int flags)
        {
            lock (_padLock)
            {
                Partner partner;
                if (!_partners.TryGetValue(partnerId, out partner))
                    throw new InvalidOperationException("Partner " + partnerId + " is not logged on");
                Subscription subscription = new Subscription();
                subscription.Id = ++_lastSubscriptionId;
                subscription.MsgType = msgType;
                subscription.Sender = sender;
                subscription.Group = group;
                subscription.SenderGroup = senderGroup;
                subscription.Receiver = receiver;
                partner.Subscriptions.Add(subscription);
                return subscription.Id;
            }
        }

        /// <summary>
        /// Posts a message; returns the message id.
        /// </summary>
        public int PostMessage(int partnerId, string receiver, string msgType, string msgValue, string group, string senderGroup, IAckMsg ack, int realTime, int timeout, int priority)
        {
            int msgId;
            DateTime timestamp = DateTime.Now;
            string sender;
            List<Partner> recipients = new List<Partner>();
            lock (_padLock)
            {
                Partner from;
                if (!_partners.TryGetValue(partnerId, out from))
                    throw new InvalidOperationException("Partner " + partnerId + " is not logged on");
                sender = from.Name;
                msgId = ++_lastMsgId;
                foreach (Partner partner in _partners.Values)
                {
                    bool addressed = !string.IsNullOrEmpty(receiver)
                        && string.Equals(partner.Name, receiver, StringComparison.OrdinalIgnoreCase);
                    bool subscribed = partner.Subscriptions.Exists(s => s.Matches(msgType, sender, group, senderGroup, receiver));
                    if ((addressed || subscribed) && partner.Sink != null)
                        recipients.Add(partner);
                }
            }
            foreach (Partner partner in recipients)
            {
                IReceiveMsg sink = partner.Sink;
                partner.Deliver(() => sink.OnMsg(msgId, msgType, msgValue, group, sender, senderGroup, receiver, timestamp));
            }
            return msgId;
        }
    }
}
