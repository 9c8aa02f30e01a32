/*
 * Records the traffic of a FrescoApplication. Once started, it subscribes to the application's
 * MessageSent and MessageReceived events, appends each packet event to an in-memory history under
 * a lock, and then re-raises it as PacketSent or PacketReceived. The history grows until Clear is
 * called and can be copied out with GetHistory; Stop unsubscribes but keeps the history.
 */
using System;
using System.Collections.Generic;

using FrescoService.Services;

namespace FrescoService.Network
{
    public class IpNetworkMonitor
    {
        private bool _monitoring;
        private List<IpPacketEventArgs> _history;
        private FrescoApplication _network;

        public event EventHandler<IpPacketEventArgs> PacketSent;
        public event EventHandler<IpPacketEventArgs> PacketReceived;

        public IpNetworkMonitor()
        {
            // Without an application, Start and Stop only toggle the Monitoring flag.
            _network = null;
            _monitoring = false;
            _history = new List<IpPacketEventArgs>();
        }

        /// <summary>
        /// Creates and opens its own FrescoApplication on the given link.
        /// </summary>
        public IpNetworkMonitor(IpLink link)
        {
            _network = new FrescoApplication();
            _network.Open(link);
            _monitoring = false;
            _history = new List<IpPacketEventArgs>();
        }

        public IpNetworkMonitor(FrescoApplication network)
        {
            _network = network;
            _monitoring = false;
            _history = new List<IpPacketEventArgs>();
        }

        public bool Monitoring
        {
            get { return _monitoring; }
        }

        /// <summary>
        /// Removing the handlers before adding them keeps repeated Start calls from subscribing
        /// twice, which would log and re-raise every packet twice.
        /// </summary>
        public void Start()
        {
            if (_network != null)
            {
                _network.MessageSent -= new EventHandler<IpPacketEventArgs>(MessageSent);
                _network.MessageReceived -= new EventHandler<IpPacketEventArgs>(MessageReceived);
                _network.MessageSent += new EventHandler<IpPacketEventArgs>(MessageSent);
                _network.MessageReceived += new EventHandler<IpPacketEventArgs>(MessageReceived);
            }
            _monitoring = true;
        }

        /// <summary>
        /// The packet goes into the history before subscribers are notified, and the notification
        /// runs outside the lock.
        /// </summary>
        private void MessageSent(object sender, IpPacketEventArgs e)
        {
            LogHistory(e);
            OnSent(e);
        }

        private void MessageReceived(object sender, IpPacketEventArgs e)
        {
            LogHistory(e);
            OnReceived(e);
        }

        private void LogHistory(IpPacketEventArgs e)
        {
            // Locks on the monitor itself, the same lock Clear and GetHistory take, so adds,
            // clears and copies of the list never interleave.
            lock (this)
            {
                _history.Add(e);
            }
        }

        public void Stop()
        {
            if (_network != null)
            {
                _network.MessageSent -= new EventHandler<IpPacketEventArgs>(MessageSent);
                _network.MessageReceived -= new EventHandler<IpPacketEventArgs>(MessageReceived);
            }
            _monitoring = false;
        }

        public void Clear()
        {
            lock (this)
            {
                _history.Clear();
            }
        }

        public IpPacketEventArgs[] GetHistory()
        {
            // The history is copied under the same lock the writers take, so a packet logged
            // after the copy does not appear. Each entry is the same event object that was logged.
            lock (this)
            {
                return (IpPacketEventArgs[])_history.ToArray().Clone();
            }
        }

        #region IpNetworkMonitorEvents
        /// <summary>
        /// Copies the handler to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null delegate to invoke.
        /// </summary>
        protected virtual void OnSent(IpPacketEventArgs e)
        {
            EventHandler<IpPacketEventArgs> p = PacketSent;

            if (p != null)
            {
                p(this, e);
            }
        }

        protected virtual void OnReceived(IpPacketEventArgs e)
        {
            EventHandler<IpPacketEventArgs> p = PacketReceived;

            if (p != null)
            {
                p(this, e);
            }
        }
       #endregion
    }
}
