/*
 * Wraps a UdpNetwork so that senders on any thread can send a request and block for its reply. A
 * send registers a Request in a locked list before transmitting. OnReceive, on the network's
 * thread, decrypts each frame and hands it to the first waiting Request whose filter it passes,
 * which releases that sender. A frame that no Request claims is raised as Handle. Open must come
 * before any send, and a controller must be added with Add before requests can reach it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Core.Security;
using FrescoService.Services;
using LanguageExt;
using NLog;

namespace FrescoService.Network
{
    /// <summary>
    /// The UDP conversation with the controllers on one link, at FsProtocol.FS_PORT. Requests go
    /// to a known connection and wait for the reply that matches them (same sender address, and for
    /// new frames the response bit, command and transaction id; for legacy frames
    /// FsProtocol.IsExpectedResponsePacket), resending on timeout. Encrypted frames are opened with
    /// the controller's passphrase from the cache, else the project's; everything that answers no
    /// request goes to Handle.
    /// </summary>
    public sealed class IpSession : IDisposable
    {
        /// <summary>
        /// Source address placed in new-style requests.
        /// </summary>
        private readonly uint _localId;
        /// <summary>
        /// A null cache becomes PassphraseCache.Empty, so key lookups need no null check.
        /// </summary>
        private readonly PassphraseCache _cache;
        /// <summary>
        /// When null, only the controller's own passphrases are tried.
        /// </summary>
        private readonly Guid? _projectId;
        /// <summary>
        /// Keyed by controller address and locked on itself, because senders and discovery can
        /// touch it from different threads.
        /// </summary>
        private readonly Dictionary<uint, IpConnection> _connections = new Dictionary<uint, IpConnection>();
        /// <summary>
        /// Written by senders and read by OnReceive, always under a lock on the list.
        /// </summary>
        private readonly List<Request> _pending = new List<Request>();
        /// <summary>
        /// Send reads this once into a local, so a Close in another thread cannot null it partway
        /// through a send.
        /// </summary>
        private UdpNetwork _network;
        /// <summary>
        /// Gives transaction ids; while the counter is positive the ids run 2 to 255 and then 1,
        /// e.g. counter 254 gives 255 and counter 255 gives 1.
        /// </summary>
        private int _transaction;

        public IpSession(uint localId, PassphraseCache cache, Guid? projectId)
        {
            _localId = localId;
            _cache = cache ?? PassphraseCache.Empty;
            _projectId = projectId;
        }

        /// <summary>
        /// Packets that answer no request.
        /// </summary>
        public event EventHandler<IpPacketEventArgs> Handle;

        /// <summary>
        /// Every frame sent, in its plain form.
        /// </summary>
        public event EventHandler<IpPacketEventArgs> Sent;

        /// <summary>
        /// Every frame received, decrypted where a passphrase opened it.
        /// </summary>
        public event EventHandler<IpPacketEventArgs> Received;

        public IpLink Link { get; private set; }

        public IpConnection[] Connections
        {
            get
            {
                lock (_connections)
                {
                    return _connections.Values.ToArray();
                }
            }
        }

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Closing first leaves at most one network subscribed to OnReceive.
        /// </summary>
        public void Open(IpLink link)
        {
            Close();
            _network = new UdpNetwork(link.Address, FsProtocol.FS_PORT);
            _network.Receive += OnReceive;
            Link = link;
        }

        public void Close()
        {
            // The exchange makes Close safe to repeat: a later call, such as Dispose after Close,
            // finds null and does nothing.
            var network = Interlocked.Exchange(ref _network, null);
            if (network != null)
            {
                // Unsubscribing before disposing keeps late packets away from OnReceive.
                network.Receive -= OnReceive;
                network.Dispose();
            }
        }

        public void Dispose() => Close();

        /// <summary>
        /// A connection with the same controller address replaces the one known.
        /// </summary>
        public void Add(IpConnection connection)
        {
            lock (_connections)
            {
                _connections[connection.ControllerAddress] = connection;
            }
        }

        public void Clear()
        {
            lock (_connections)
            {
                _connections.Clear();
            }
        }

        public IpConnection GetConnection(uint serial)
        {
            lock (_connections)
            {
                // An unknown serial gives null, and Send then refuses with a warning.
                return _connections.TryGetValue(serial, out var connection) ? connection : null;
            }
        }

        /// <summary>
        /// Sends a new-style request and waits up to timeout ms for its reply, trying
        /// Max(retries, 1) times in all.
        /// </summary>
        public bool ZenrotroSend(uint destination, PacketBuilder data, out IpPacket response, int timeout = ZenrotroProtocol.TIMEOUT, int retries = ZenrotroProtocol.MAX_RETRIES)
        {
            var connection = GetConnection(destination);
            // Encrypted connections get ZENROTRO_FRAME and all others ZENROTRO_FRAME_ANY; Send
            // then reads request.IsEncrypted to decide whether a key is needed.
            var type = connection?.Encrypted == true ? FrescoFrameType.ZENROTRO_FRAME : FrescoFrameType.ZENROTRO_FRAME_ANY;
            var request = new ZenrotroPacket(destination, _localId, data, (byte)type);
            // The filter reads request.TransactionId only when a reply arrives, so it sees the id
            // that Send assigns after this point.
            return Send(connection, request, reply => !reply.IsLegacy && reply.IsResponse && reply.Command == request.Command && reply.TransactionId == request.TransactionId,
                out response, timeout, retries);
        }

        /// <summary>
        /// As ZenrotroSend, with a legacy frame.
        /// </summary>
        public bool LegacySend(uint destination, PacketBuilder data, out IpPacket response, int timeout = ZenrotroProtocol.TIMEOUT, int retries = ZenrotroProtocol.MAX_RETRIES)
        {
            var connection = GetConnection(destination);
            var request = LegacyRequest(connection, destination, data);
            // The length check runs first, so IsExpected only sees replies with at least a legacy
            // header.
            return Send(connection, request, reply => reply.IsLegacy && reply.Length >= ZenrotroPacket.LEGACY_HEADER_LENGTH && IsExpected(request, reply),
                out response, timeout, retries);
        }

        /// <summary>
        /// Sends a legacy request without waiting for a reply.
        /// </summary>
        public bool Singlecast(uint destination, PacketBuilder data)
        {
            var connection = GetConnection(destination);
            // With no filter, Send transmits once and returns whether the frame was handed to the
            // network.
            return Send(connection, LegacyRequest(connection, destination, data), null, out _, 0, 1);
        }

        /// <summary>
        /// Sends to the link's broadcast address. Replies reach Handle.
        /// </summary>
        public void Broadcast(ZenrotroPacket packet)
        {
            // Unlike Send, this throws when closed. It passes no key, so Transmit looks one up by
            // the packet's destination.
            var network = _network ?? throw new InvalidOperationException("The session is not open.");
            Transmit(network, packet, null, new IPEndPoint(Link.Broadcast, FsProtocol.FS_PORT));
        }

        private ZenrotroPacket LegacyRequest(IpConnection connection, uint destination, PacketBuilder data)
        {
            var type = connection?.Encrypted == true ? FrescoFrameType.ZENROTRO_FRAME_LEGACY : FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY;
            return new ZenrotroPacket(0, destination, data.Data(), (byte)type);
        }

        private static bool IsExpected(ZenrotroPacket request, ZenrotroPacket reply)
        {
            try
            {
                // Any exception from the protocol check is logged and treated as no match, so one
                // odd reply cannot break OnReceive.
                return FsProtocol.IsExpectedResponsePacket(request, reply);
            }
            catch (Exception e)
            {
                Log.Warn(e, $"No reply can match request {request}");
                return false;
            }
        }

        private bool Send(IpConnection connection, ZenrotroPacket request, Func<ZenrotroPacket, bool> match, out IpPacket response, int timeout, int retries)
        {
            response = null;
            var network = _network;
            // Sends nothing unless the session is open and the destination was added.
            if (network == null || connection == null)
            {
                Log.Warn(network == null ? "The session is not open" : $"No connection to controller {request.Destination:X8}");
                return false;
            }

            // Each retry of one Send reuses this id, so a late reply to an earlier attempt still
            // matches.
            request.TransactionId = (byte)(Interlocked.Increment(ref _transaction) % 255 + 1);
            var key = Key(connection.ControllerAddress, request);
            if (request.IsEncrypted && key == null)
            {
                Log.Warn($"No passphrase is known for controller {connection.ControllerAddress:X8}");
                return false;
            }

            // The key is disposed once every attempt is over; a null key is allowed by using.
            using (key)
            {
                if (match == null)
                {
                    return Transmit(network, request, key, connection.Endpoint);
                }

                // The Request is registered before the first transmit, so a fast reply cannot
                // arrive unclaimed.
                using (var pending = new Request(connection.Endpoint.Address, match))
                {
                    lock (_pending)
                    {
                        _pending.Add(pending);
                    }

                    try
                    {
                        // A retries value of 0 or less still sends once. A failed transmit skips
                        // the wait, so with timeout 500 and retries 3 the call blocks for at most
                        // about 1500 ms.
                        for (var attempt = 0; attempt < Math.Max(retries, 1); attempt++)
                        {
                            if (Transmit(network, request, key, connection.Endpoint) && pending.Done.Wait(timeout))
                            {
                                response = pending.Reply;
                                return true;
                            }
                        }
                    }
                    finally
                    {
                        // Removing the Request under the lock before its Dispose means Answer can
                        // never set a disposed event.
                        lock (_pending)
                        {
                            _pending.Remove(pending);
                        }
                    }
                }
            }

            Log.Warn($"No reply from controller {connection.ControllerAddress:X8} to {request}");
            return false;
        }

        private bool Transmit(UdpNetwork network, ZenrotroPacket packet, SecureHash key, IPEndPoint endpoint)
        {
            try
            {
                // Plain frames go out as they are. Any exception, from encryption or the socket,
                // is logged and turned into false.
                var wire = packet.IsEncrypted ? packet.ToWire(key ?? Key(packet.Destination, packet)) : packet.Data;
                network.Send(new IpPacket(endpoint, wire));
                // Sent carries the plain bytes, not the wire bytes, and is raised only after the
                // network accepted them.
                Raise(Sent, new IpPacketEventArgs(new IpPacket(endpoint, packet.Data), true));
                return true;
            }
            catch (Exception e)
            {
                Log.Warn(e, $"Failed to send {packet} to {endpoint}");
                return false;
            }
        }

        /// <summary>
        /// The key of the controller's passphrase, else of the project's; null when neither is
        /// known or opens on this machine. Only encrypted frames need one.
        /// </summary>
        private SecureHash Key(uint serial, ZenrotroPacket packet) =>
            packet.IsEncrypted ? Keys(serial).Select(Open).FirstOrDefault(k => k != null) : null;

        /// <summary>
        /// The controller's hashes come first and the project's after, so that order decides which
        /// key Key and Decrypt try first.
        /// </summary>
        private IEnumerable<EncryptedHash> Keys(uint serial)
        {
            foreach (var hash in _cache.SerialToPassphraseHash.Find(serial))
            {
                yield return hash;
            }

            if (_projectId.HasValue)
            {
                foreach (var project in _cache.ProjectGuidToPassphrase.Find(_projectId.Value))
                {
                    yield return project.Hash;
                }
            }
        }

        /// <summary>
        /// Only InvalidDataException is caught, so other failures reach the caller.
        /// </summary>
        private static SecureHash Open(EncryptedHash hash)
        {
            try
            {
                return hash.ToSecureHash();
            }
            catch (InvalidDataException e)
            {
                Log.Warn(e, "A cached passphrase does not open on this machine");
                return null;
            }
        }

        private void OnReceive(object sender, IpPacketEventArgs e)
        {
            try
            {
                var packet = e.Packet;
                var decrypted = true;
                // The first byte tells whether a frame is encrypted. Bytes from offset 1 give the
                // serial used to choose keys, so a frame shorter than 5 bytes counts as
                // undecrypted.
                if (packet.Length > 0 && ZenrotroPacket.IsEncryptedType(packet.Data[0]))
                {
                    var plain = packet.Length >= 5 ? Decrypt(packet.Data, packet.Data.DecodeUInt(1)) : Option<ZenrotroPacket>.None;
                    decrypted = plain.IsSome;
                    // When no key opens the frame, the bytes as received are kept.
                    packet = plain.Match(p => new IpPacket(packet.Endpoint, p.Data), () => packet);
                }

                var args = new IpPacketEventArgs(packet, decrypted);
                // Received sees every frame. Handle gets the frames that are undecrypted or that
                // no waiting request claimed.
                Raise(Received, args);
                if (!decrypted || !Answer(packet))
                {
                    Raise(Handle, args);
                }
            }
            catch (Exception ex)
            {
                // Errors from parsing or from event subscribers are logged here and are not
                // rethrown to the network.
                Log.Error(ex, $"Failed to handle the packet {e.Packet}");
            }
        }

        private Option<ZenrotroPacket> Decrypt(byte[] data, uint serial)
        {
            // Each opened key is disposed after its attempt, and the first key that decrypts the
            // frame wins.
            foreach (var hash in Keys(serial))
            {
                using (var key = Open(hash))
                {
                    var plain = key == null ? Option<ZenrotroPacket>.None : ZenrotroPacket.CreateDecryptedPacket(data, key);
                    if (plain.IsSome)
                    {
                        return plain;
                    }
                }
            }

            return Option<ZenrotroPacket>.None;
        }

        /// <summary>
        /// Gives the packet to the first waiting request it answers.
        /// </summary>
        private bool Answer(IpPacket packet)
        {
            // A frame too short for a header can answer nothing and goes to Handle.
            if (packet.Length < ZenrotroPacket.LEGACY_HEADER_LENGTH)
            {
                return false;
            }

            var reply = new ZenrotroPacket(packet.Data);
            lock (_pending)
            {
                // Requests are checked in the order they were added. Ones already done are
                // skipped, so a duplicate reply passes on to the next match or to Handle. The
                // address check stops another host's frame with the same ids from matching.
                var request = _pending.FirstOrDefault(r => !r.Done.IsSet && r.Address.Equals(packet.Endpoint.Address) && r.Match(reply));
                if (request == null)
                {
                    return false;
                }

                // Reply is set before Done, so the sender finds it as soon as Wait returns.
                request.Reply = packet;
                request.Done.Set();
                return true;
            }
        }

        private void Raise(EventHandler<IpPacketEventArgs> handler, IpPacketEventArgs args) => handler?.Invoke(this, args);

        /// <summary>
        /// One waiting send: its peer's address, its match test, and the event plus reply slot that
        /// Answer fills.
        /// </summary>
        private sealed class Request : IDisposable
        {
            public Request(IPAddress address, Func<ZenrotroPacket, bool> match)
            {
                Address = address;
                Match = match;
            }

            public IPAddress Address { get; }
            public Func<ZenrotroPacket, bool> Match { get; }
            public ManualResetEventSlim Done { get; } = new ManualResetEventSlim();
            public IpPacket Reply { get; set; }

            public void Dispose() => Done.Dispose();
        }
    }
}
