/*
 * Keeps one process-wide link to the MCS message server behind a singleton, and logs on only when
 * the first post or subscribe needs it. The cookie's PartnerID names this process in every server
 * call. Each subscription is also kept locally, so that received messages can be matched to their
 * prototypes and subscriptions can be sent again when a rename forces a new logon. All shared
 * state is changed under one lock. OnMsg only copies the matching subscriptions under it and runs
 * the handlers outside it, catching and tracing each failure so that the other handlers still run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Garlario.MCS.Devices;
using Garlario.MCS.Messages.Standard;
using MCSLib;

namespace Garlario.MCS
{
    /// <summary>
    /// The process's connection to the MCS message server: logs on under the device name, posts
    /// messages and hands received messages to the subscribed message prototypes.
    /// </summary>
    public sealed class Interface : IReceiveMsg
    {
        /// <summary>
        /// A Device whose name is fixed when it is built; a rename replaces the whole object rather
        /// than changing it.
        /// </summary>
        private class NamedDevice : Device
        {
            private readonly string _name;

            public NamedDevice(string name)
            {
                _name = name;
            }

            public override string Name
            {
                get { return _name; }
            }
        }

        /// <summary>
        /// One record per Subscribe call; MsgType and MsgGroup are kept both for matching in OnMsg
        /// and for subscribing again after a new logon.
        /// </summary>
        private class Subscription
        {
            public Message Prototype;
            public Action<Message> Handler;
            public string MsgType;
            public string MsgGroup;
        }

        private static readonly Interface _instance = new Interface();

        /// <summary>
        /// Guards _myDevice, _msgServer, _cookie and _subscriptions.
        /// </summary>
        private readonly object _padLock = new object();
        private readonly SchemaLocationProvider _schemaLocationProvider = new SchemaLocationProvider();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private Device _myDevice;
        private MsgSrvClass _msgServer;
        /// <summary>
        /// Null before the first logon and between logoff and the new logon; non-null means this
        /// process is logged on.
        /// </summary>
        private LogOnCookie _cookie;

        private Interface()
        {
            // The default name is the process name, an underscore and a new GUID, so two running
            // copies of one program get different names.
            _myDevice = new NamedDevice(Process.GetCurrentProcess().ProcessName + "_" + Guid.NewGuid().ToString());
        }

        public static Interface Instance
        {
            get { return _instance; }
        }

        public SchemaLocationProvider SchemaLocationProvider
        {
            get { return _schemaLocationProvider; }
        }

        public Device MyDevice
        {
            get { return _myDevice; }
        }

        /// <summary>
        /// Changes the device name; an existing logon is renewed under the new name.
        /// </summary>
        internal void SetDeviceName(string deviceName)
        {
            lock (_padLock)
            {
                _myDevice = new NamedDevice(deviceName);
                // Without a logon only the name changes; the next post or subscribe logs on with
                // it.
                if (_cookie != null)
                {
                    _msgServer.LogOff(ref _cookie);
                    // Clearing the cookie makes EnsureLoggedOn log on again, now under the new
                    // device name.
                    _cookie = null;
                    EnsureLoggedOn();
                    // Each stored subscription is sent to the server again with the new PartnerID;
                    // the local list stays as it is.
                    foreach (Subscription subscription in _subscriptions)
                        _msgServer.Subscribe(_cookie.PartnerID, subscription.MsgType, "", subscription.MsgGroup, "", "", "", 0);
                }
            }
        }

        /// <summary>
        /// Creates the server object once and logs on only while no cookie exists; every caller
        /// already holds _padLock.
        /// </summary>
        private void EnsureLoggedOn()
        {
            if (_msgServer == null)
                _msgServer = new MsgSrvClass();
            if (_cookie == null)
                _cookie = _msgServer.LogOn(_myDevice.Name, this);
        }

        /// <summary>
        /// Returns whatever PostMessage returns, after logging on if needed.
        /// </summary>
        internal int Post(string receiver, string msgType, string msgValue, string msgGroup, string senderGroup)
        {
            lock (_padLock)
            {
                EnsureLoggedOn();
                return _msgServer.PostMessage(_cookie.PartnerID, receiver, msgType, msgValue, msgGroup, senderGroup, null, 0, 0, 0);
            }
        }

        /// <summary>
        /// The same prototype subscribed twice gets two records, so each matching message calls its
        /// handler twice.
        /// </summary>
        internal void Subscribe(Message prototype, Action<Message> handler, string msgType, string msgGroup)
        {
            lock (_padLock)
            {
                EnsureLoggedOn();
                Subscription subscription = new Subscription();
                subscription.Prototype = prototype;
                subscription.Handler = handler;
                subscription.MsgType = msgType;
                subscription.MsgGroup = msgGroup;
                _subscriptions.Add(subscription);
                _msgServer.Subscribe(_cookie.PartnerID, msgType, "", msgGroup, "", "", "", 0);
            }
        }

        /// <summary>
        /// Removes, by reference, every record of this prototype from the local list; nothing is
        /// sent to the server.
        /// </summary>
        internal void Unsubscribe(Message prototype)
        {
            lock (_padLock)
            {
                _subscriptions.RemoveAll(s => ReferenceEquals(s.Prototype, prototype));
            }
        }

        /// <summary>
        /// Builds a message of the subscribed type from the received text and calls its handler.
        /// </summary>
        public void OnMsg(int MsgID, string MsgType, string MsgValue, string MsgGroup, string Sender, string SenderGroup, string Receiver, DateTime Timestamp)
        {
            // Matches are copied under the lock so the handlers run without holding it.
            List<Subscription> matching = new List<Subscription>();
            lock (_padLock)
            {
                foreach (Subscription subscription in _subscriptions)
                {
                    // The type must match exactly, and an empty or null subscribed group accepts
                    // any group; e.g. group "" receives a message posted in group "A", but group
                    // "B" does not.
                    if (subscription.MsgType == MsgType
                        && (string.IsNullOrEmpty(subscription.MsgGroup) || subscription.MsgGroup == MsgGroup))
                        matching.Add(subscription);
                }
            }
            foreach (Subscription subscription in matching)
            {
                try
                {
                    // Each handler gets its own new instance, parsed by the prototype, with the
                    // server's Timestamp as its ReceiveTime.
                    Message received = subscription.Prototype.CreateReceived(MsgValue, Timestamp);
                    subscription.Handler(received);
                }
                catch (Exception ex)
                {
                    // A parse or handler exception is traced and the loop goes on to the next
                    // match.
                    Trace.WriteLine("MCS: handling of " + MsgType + " failed: " + ex);
                }
            }
        }
    }
}
