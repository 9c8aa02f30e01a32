namespace FrescoService.Network
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using FrescoService.Services;
    using NLog;

    /// <summary>
    /// Represents a UDP network transport.
    /// </summary>
    public class UdpNetwork : IDisposable
    {
        private readonly IpTransportStatistics _statistics;

        private readonly CancellationTokenSource _cancel;

        private readonly Task _task;

        private readonly UdpClient _udpclient;

        private readonly IPEndPoint _interfaceep;

        /// <summary>
        /// The local interface addresses, read once when bound to all interfaces (else null): a
        /// datagram from one of them is this system's own.
        /// </summary>
        private readonly IPAddress[] _localAddresses;

        /// <summary>
        /// A null interfaceip binds to all local interfaces on interfaceport. ReuseAddress must be
        /// set before Bind so other sockets can share the port. Setup errors are logged and
        /// rethrown.
        /// </summary>
        public UdpNetwork(IPAddress interfaceip, ushort interfaceport)
        {
            _statistics = new IpTransportStatistics();

            try
            {
                if (interfaceip == null)
                {
                    _interfaceep = new IPEndPoint(IPAddress.Any, interfaceport);
                }
                else
                {
                    _interfaceep = new IPEndPoint(interfaceip, interfaceport);
                }

                // The "all adapters" link binds 0.0.0.0, the same as a null interfaceip.
                if (_interfaceep.Address.Equals(IPAddress.Any))
                {
                    _localAddresses = new IpConnectivityService().Enumerate().Select(link => link.Address).ToArray();
                }

                _udpclient = new UdpClient { EnableBroadcast = true };
                _udpclient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _udpclient.Client.Bind(_interfaceep);

                _cancel = new CancellationTokenSource();
                // The task only posts the first asynchronous receive; each callback then posts the
                // next, so receiving continues after the task has finished.
                _task = Task.Factory.StartNew(SafeBeginReceive, null, _cancel.Token);
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Error setting up UDP network using interface IP: {interfaceip} and interface Port: {interfaceport}\n...Check network configuration settings.");
                // Rethrowing with throw ex resets the stack trace to this line.
                throw ex;
            }
        }

        public event EventHandler<IpPacketEventArgs> Receive;

        public event EventHandler<IpPacketEventArgs> Transmit;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Order matters: cancel first so callbacks stop re-arming, wait for the start task, then
        /// close the socket to end the pending receive.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cancel.Cancel();
                try
                {
                    Task.WaitAll(_task);
                }
                catch (AggregateException e)
                {
                    Log.Error(e, $"A task failed while disposing {nameof(UdpNetwork)}");
                }

                _udpclient.Close();

                _cancel.Dispose();
            }
        }

        private void SafeBeginReceive(object state)
        {
            if (!_cancel.IsCancellationRequested)
            {
                _udpclient.BeginReceive(ReceiveCallback, _udpclient);
            }
        }

        public TransportStatistics Statistics
        {
            get
            {
                return _statistics;
            }
        }

        protected virtual void OnTransmit(IpPacketEventArgs e)
        {
            Transmit?.Invoke(this, e);
        }

        protected virtual void OnReceive(IpPacketEventArgs e)
        {
            Receive?.Invoke(this, e);
        }

        /// <summary>
        /// A null packet is silently ignored. Statistics and the Transmit event are updated only
        /// after Send returns without throwing.
        /// </summary>
        public void Send(IpPacket packet)
        {
            if (packet == null)
            {
                return;
            }

            _udpclient.Send(packet.Data, packet.Length, packet.Endpoint);
            _statistics.Transmitted((ulong)packet.Length);

            OnTransmit(new IpPacketEventArgs(packet, true));
        }

        /// <summary>
        /// Runs on a thread-pool thread for every datagram and re-arms itself, so Receive handlers
        /// run off the caller's thread and should not block.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            UdpClient u = (UdpClient)ar.AsyncState;

            IPEndPoint anyep = new IPEndPoint(IPAddress.Any, _interfaceep.Port);

            // Once cancellation is requested the chain stops here without re-arming.
            if (_cancel.IsCancellationRequested)
                return;

            try
            {
                byte[] data = u.EndReceive(ar, ref anyep);

                IPEndPoint remoteep = (IPEndPoint)u.Client.LocalEndPoint;

                // Traffic originating from this system not handled. Bound to all interfaces, the
                // socket's own address is the any-address, so every local address counts as its own.
                if (_localAddresses != null ? !_localAddresses.Contains(anyep.Address) : !anyep.Address.Equals(remoteep.Address))
                {
                    OnReceive(new IpPacketEventArgs(new IpPacket(anyep, data), true));
                }
            }
            catch (Exception ex)
            {
                // A closed socket ends the pending receive once Dispose has cancelled; the chain
                // stops then. Any other socket error or a failing Receive handler is logged, and
                // the next datagram is still received.
                if (_cancel.IsCancellationRequested)
                    return;
                Log.Error(ex, "Error receiving a UDP datagram");
            }

            u.BeginReceive(ReceiveCallback, ar.AsyncState);
        }

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
