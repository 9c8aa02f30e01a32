// Stand-in for a lighting controller on the LAN, NOT the device. It answers FrescoService's own frames
// (ZenrotroPacket, FsProtocol, ZenrotroProtocol) on loopback so the library's jobs run on a machine
// without controllers; every layout and value the library chose is taken as it stands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using Core.Security;
using FrescoService.Data;
using FrescoService.Network;
using FrescoService.Utility;

namespace ControllerStandIn
{
    /// <summary>
    /// One controller. It takes broadcasts on 0.0.0.0:Port and requests on Address:Port and replies
    /// from Address, which must differ from the address the program binds (UdpNetwork drops
    /// datagrams from its own address). Its files live in Root: Zenrotro file id 3 (INFO) is
    /// INFO.TXT, another id and index is "id.index"; legacy paths are taken below Root. With a
    /// passphrase it opens only frames encrypted with it, and it answers plain discovery broadcasts
    /// in encrypted frames.
    /// </summary>
    public sealed class Controller : IDisposable
    {
        private const int LegacyBlock = FsProtocol.FILE_BLOCK_SIZE;
        private static readonly byte[] Document = { 1, 0 };

        /// <summary>
        /// Where the loader and the application sit in memory: ZenrotroUpdate writes the S-records
        /// inside these ranges.
        /// </summary>
        private static readonly Dictionary<byte, (uint Start, uint Size)> Regions = new Dictionary<byte, (uint Start, uint Size)>
        {
            [(byte)ZenrotroFileId.FILE_ID_LOADER] = (0x0000, 0x1000),
            [(byte)ZenrotroFileId.FILE_ID_APPLICATION] = (0x1000, 0xF000),
        };

        private readonly List<Socket> _sockets = new List<Socket>();
        private readonly Dictionary<byte, byte[]> _tests = new Dictionary<byte, byte[]>();
        private SecureHash _key;
        private TimeSpan _clock;
        private string _writePath;
        private byte[] _writeData = new byte[0];
        private byte[] _readData = new byte[0];
        private volatile bool _stopped;

        public uint Serial { get; set; } = 0x12345678;
        public byte ControllerType { get; set; } = 1;
        public byte ControllerId { get; set; } = 1;
        public byte NetworkId { get; set; } = 1;
        public byte Area { get; set; }
        public uint Room { get; set; } = 101;
        public string RoomName { get; set; } = "Lobby";
        public string Firmware { get; set; } = "FR12S200.31";
        public string Loader { get; set; } = "L1.5";
        /// <summary>
        /// In tenths: 23 is protocol 2.3.
        /// </summary>
        public byte Protocol { get; set; } = 23;
        public string Name { get; set; } = "Controller";
        /// <summary>
        /// 0 while the application runs, else the loader runs.
        /// </summary>
        public byte LoaderMode { get; set; }
        public ushort Proximity { get; set; } = 500;
        public string Root { get; set; } = "controller-files";
        public IPAddress Address { get; set; } = IPAddress.Parse("127.0.0.2");
        public ushort Port { get; set; } = FsProtocol.FS_PORT;
        public string Passphrase { get; set; }

        /// <summary>
        /// What the controller did that no reply shows: executed files, resets, test data set,
        /// identify blinks.
        /// </summary>
        public List<string> Events { get; } = new List<string>();

        /// <summary>
        /// The controller runs as a console process. Its options come in name/value pairs with
        /// leading dashes dropped, so "--port 9000" sets port. A last argument without a value is
        /// ignored. The serial is read as hexadecimal, so "serial 1A" gives 0x1A.
        /// </summary>
        public static void Main(string[] args)
        {
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i].TrimStart('-')] = args[i + 1];
            }

            string Option(string name, string fallback) => options.TryGetValue(name, out var value) ? value : fallback;
            var controller = new Controller
            {
                Port = ushort.Parse(Option("port", FsProtocol.FS_PORT.ToString())),
                Address = IPAddress.Parse(Option("address", "127.0.0.2")),
                Serial = Convert.ToUInt32(Option("serial", "12345678"), 16),
                NetworkId = byte.Parse(Option("network", "1")),
                ControllerId = byte.Parse(Option("id", "1")),
                Room = uint.Parse(Option("room", "101")),
                Firmware = Option("firmware", "FR12S200.31"),
                Name = Option("name", "Controller"),
                Passphrase = Option("passphrase", null),
                Root = Option("root", "controller-files"),
            }.Start();
            Console.WriteLine($"Controller stand-in {controller.Serial:X8} (not a device) at {controller.Address}:{controller.Port}, files in {Path.GetFullPath(controller.Root)}");
            Thread.Sleep(Timeout.Infinite);
        }

        public Controller Start()
        {
            // The controller's files are plain files in Root on the host's disk. INFO.TXT is
            // written only when it is missing, so a later Firmware option does not change an
            // existing one.
            Directory.CreateDirectory(Root);
            var info = Path.Combine(Root, "INFO.TXT");
            if (!File.Exists(info))
            {
                File.WriteAllText(info, $"FIRMWARE:{Firmware}\r\nDEVICES:1,32\r\n");
            }

            if (Passphrase != null)
            {
                var secure = new SecureString();
                foreach (var c in Passphrase)
                {
                    secure.AppendChar(c);
                }

                _key = secure.ToSecureHash();
            }

            foreach (var address in new[] { Address, IPAddress.Any })
            {
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ReceiveTimeout = 200 };
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(address, Port));
                _sockets.Add(socket);
                new Thread(() => Receive(socket)) { IsBackground = true }.Start();
            }

            return this;
        }

        public void Dispose()
        {
            _stopped = true;
            _sockets.ForEach(s => s.Close());
            _key?.Dispose();
        }

        private void Note(string text)
        {
            Events.Add(text);
            Console.WriteLine(text);
        }

        private void Receive(Socket socket)
        {
            var buffer = new byte[4096];
            while (!_stopped)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = socket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    Answer(buffer.Take(length).ToArray(), (IPEndPoint)from);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"Request from {from} not answered: {e.Message}");
                }
            }
        }

        private void Answer(byte[] raw, IPEndPoint from)
        {
            var request = new ZenrotroPacket(raw);
            if (request.IsEncrypted)
            {
                var opened = _key == null ? LanguageExt.Option<ZenrotroPacket>.None : ZenrotroPacket.CreateDecryptedPacket(raw, _key);
                if (opened.IsNone)
                {
                    return;
                }

                request = opened.IfNone(request);
            }

            if (request.Length < ZenrotroPacket.LEGACY_HEADER_LENGTH || request.IsResponse)
            {
                return;
            }

            var discovery = request.Command == (request.IsLegacy ? (byte)CMDS.CMD_WHO_IS : (byte)ZenrotroCommandMode.ZENROTRO_DISCOVER);
            if ((_key != null && !request.IsEncrypted && !discovery) || (!discovery && request.Destination != Serial))
            {
                return;
            }

            ZenrotroPacket reply;
            lock (this)
            {
                reply = request.IsLegacy ? Legacy(request) : Zenrotro(request);
            }

            if (reply != null)
            {
                _sockets[0].SendTo(reply.ToWire(_key), from);
            }
        }

        private static byte[] Text(string text) => Encoding.ASCII.GetBytes(text + "\0");

        private static byte[] Bytes<T>(T value) where T : struct
        {
            var bytes = new byte[Marshal.SizeOf(typeof(T))];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            handle.Free();
            return bytes;
        }

        private static byte[] Padded(byte[] data, int size) => data.Concat(new byte[Math.Max(0, size - data.Length)]).ToArray();

        private string Local(string remote) => Path.Combine(Root, remote.Replace('\\', '/').TrimStart('/'));

        private ZenrotroPacket Reply(ZenrotroPacket request, ZenrotroStatus status, byte[] payload)
        {
            var pb = new PacketBuilder();
            pb.EncodeByte((byte)(request.Command | ZenrotroPacket.RESPONSE_MASK));
            pb.EncodeByte(0);
            pb.EncodeByte((byte)status);
            pb.EncodeByteArray(payload);
            var type = _key == null ? FrescoFrameType.ZENROTRO_FRAME_ANY : FrescoFrameType.ZENROTRO_FRAME;
            return new ZenrotroPacket(request.Source, Serial, pb, (byte)type) { TransactionId = request.TransactionId };
        }

        private ZenrotroPacket Zenrotro(ZenrotroPacket request)
        {
            var p = request.Payload;
            switch ((ZenrotroCommandMode)request.Command)
            {
                case ZenrotroCommandMode.ZENROTRO_DISCOVER:
                    var wanted = p.Length >= 4 ? p.DecodeUInt(0) : 0;
                    // The reported Uptime is the host machine's time since it started, not a
                    // controller's own running time. It is Environment.TickCount cast to uint and
                    // divided by 1000, so a count of 90000 gives 90.
                    return wanted != 0 && wanted != Serial ? null : Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, Bytes(new IpConnection.FirmwareControllerInfo
                    {
                        SerialId = Serial,
                        ControllerType = ControllerType,
                        ControllerId = ControllerId,
                        Location = ((uint)Area << 24) | (Room & 0xFFFFFF),
                        ProtocolVersion = Protocol,
                        MaxPacketSize = 1024,
                        NetworkAddress = NetworkId,
                        Uptime = (uint)Environment.TickCount / 1000,
                    }));
                case ZenrotroCommandMode.ZENROTRO_PROPGET:
                case ZenrotroCommandMode.ZENROTRO_PROPSET:
                    return Property(request, p);
                case ZenrotroCommandMode.ZENROTRO_FILE:
                    return FileOperation(request, p);
                default:
                    return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_NOT_ALLOWED, new byte[0]);
            }
        }

        /// <summary>
        /// Request payload: object type, object id (8), property (2), index (2), then for a set the
        /// value's length byte and the value.
        /// </summary>
        private ZenrotroPacket Property(ZenrotroPacket request, byte[] p)
        {
            var head = p.Take(13).ToArray();
            var property = (PropertyId)p.DecodeUShort(9);
            if ((ZenrotroProperty)property == ZenrotroProperty.PROPERTY_IDENTIFY && request.Command == (byte)ZenrotroCommandMode.ZENROTRO_PROPSET)
            {
                // Any object blinks (1) or stops (0): object type, id, value.
                Note($"identify {p[0]} {p.DecodeULong(1)} {p[14]}");
                return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, head);
            }
            if (p[0] == (byte)ObjectType.Initialization && request.Command == (byte)ZenrotroCommandMode.ZENROTRO_PROPSET)
            {
                var value = p.Skip(14).Take(p[13]).ToArray();
                switch (property)
                {
                    case PropertyId.PROP_INIT_NAME:
                        Name = FSUtility.AsciiBytesToString(value);
                        return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, head);
                    case PropertyId.PROP_ROOM_ID:
                        Room = value.DecodeUInt(0);
                        return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, head);
                    case PropertyId.PROP_RESET:
                        LoaderMode = 0;
                        Note("reset");
                        return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, head);
                }
            }
            else if (p[0] == (byte)ObjectType.Initialization)
            {
                var value = Value(property);
                if (value != null)
                {
                    return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, head.Concat(new[] { (byte)value.Length }).Concat(Padded(value, 255)).ToArray());
                }
            }

            return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_NOT_ALLOWED, head);
        }

        private byte[] Value(PropertyId property)
        {
            switch (property)
            {
                case PropertyId.PROP_FIRMWARE_VERSION: return Text(Firmware);
                case PropertyId.PROP_BOOTER_VERSION: return Text(Loader);
                case PropertyId.PROP_PROTO_VERSION: return new[] { Protocol };
                case PropertyId.PROP_NET_ID: return new[] { NetworkId };
                case PropertyId.PROP_ROOM_ID: return BitConverter.GetBytes(Room);
                case PropertyId.PROP_INIT_NAME: return Text(Name);
                case PropertyId.PROP_CLOCK_MODE: return new[] { LoaderMode };
                default: return null;
            }
        }

        /// <summary>
        /// Request payload: operation, file id, file index (4), then for read and write the offset
        /// (4) and length, and for a write the data.
        /// </summary>
        private ZenrotroPacket FileOperation(ZenrotroPacket request, byte[] p)
        {
            var id = p[1];
            var index = p.DecodeUInt(2);
            var head = p.Take(6).ToArray();
            var path = Path.Combine(Root, id == (byte)ZenrotroFileId.FILE_ID_INFO_FILE && index == 0 ? "INFO.TXT" : $"{id}.{index}");
            var content = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            var region = Regions.TryGetValue(id, out var r) ? r : ((uint Start, uint Size)?)null;
            switch ((ZenrotroFileOperation)p[0])
            {
                case ZenrotroFileOperation.FILE_OPERATION_CREATE:
                    File.WriteAllBytes(path, content);
                    return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, head);
                case ZenrotroFileOperation.FILE_OPERATION_WRITE_INFO_GET:
                case ZenrotroFileOperation.FILE_OPERATION_READ_INFO_GET:
                    return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, Bytes(new ZenrotroFileInfoData
                    {
                        FileOperation = new FileOperationData { Operation = p[0], Id = id, Index = index },
                        StartAddress = region?.Start ?? 0,
                        FileSize = region?.Size ?? (uint)content.Length,
                        BlockSize = 128,
                        Crc = FSUtility.CRC16(content),
                    }));
                case ZenrotroFileOperation.FILE_OPERATION_READ:
                    var part = content.Skip((int)p.DecodeUInt(6)).Take(p[10]).ToArray();
                    return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, p.Take(10).Concat(new[] { (byte)part.Length }).Concat(Padded(part, 255)).ToArray());
                case ZenrotroFileOperation.FILE_OPERATION_WRITE:
                    // A write from the start of an ordinary file begins it anew; the loader and
                    // application are written at their memory addresses.
                    var offset = (int)(p.DecodeUInt(6) - (region?.Start ?? 0));
                    var data = p.Skip(11).Take(p[10]).ToArray();
                    content = region == null && offset == 0 ? new byte[0] : content;
                    if (content.Length < offset + data.Length)
                    {
                        Array.Resize(ref content, offset + data.Length);
                    }

                    Array.Copy(data, 0, content, offset, data.Length);
                    File.WriteAllBytes(path, content);
                    return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, p.Take(10).ToArray());
                case ZenrotroFileOperation.FILE_OPERATION_ERASE:
                    File.WriteAllBytes(path, new byte[0]);
                    if (id == (byte)ZenrotroFileId.FILE_ID_APPLICATION)
                    {
                        // Without an application the controller runs its loader.
                        LoaderMode = 1;
                    }

                    return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, head);
                case ZenrotroFileOperation.FILE_OPERATION_EXECUTE:
                    Note($"execute {id}.{index}");
                    if (id == (byte)ZenrotroFileId.FILE_ID_PROGRAMMING && content.Length > 0)
                    {
                        // The program is a zip of the controller's file tree: it is installed there.
                        using (var zip = ZipFile.OpenRead(path))
                        {
                            foreach (var entry in zip.Entries.Where(e => e.Name.Length > 0))
                            {
                                var target = Local(entry.FullName);
                                Directory.CreateDirectory(Path.GetDirectoryName(target));
                                entry.ExtractToFile(target, true);
                            }
                        }
                    }

                    return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_OK, head);
                default:
                    return Reply(request, ZenrotroStatus.ZENROTRO_STATUS_NOT_ALLOWED, head);
            }
        }

        /// <summary>
        /// A legacy reply: the command, this controller's serial, then the data.
        /// </summary>
        private ZenrotroPacket LegacyReply(ZenrotroPacket request, CMDS command, params byte[][] parts)
        {
            var pb = new PacketBuilder();
            pb.EncodeByte((byte)command);
            pb.EncodeUInt(Serial);
            foreach (var part in parts)
            {
                pb.EncodeByteArray(part);
            }

            var type = _key == null ? FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY : FrescoFrameType.ZENROTRO_FRAME_LEGACY;
            return new ZenrotroPacket(request.TransactionId, request.Source, pb.Data(), (byte)type);
        }

        private ZenrotroPacket Status(ZenrotroPacket request, uint status) =>
            LegacyReply(request, CMDS.CMD_FILE_STATUS_REPORT, Document, BitConverter.GetBytes(status));

        private ZenrotroPacket Legacy(ZenrotroPacket request)
        {
            var p = request.Payload;
            var command = (CMDS)request.Command;
            switch (command)
            {
                case CMDS.CMD_WHO_IS:
                    return LegacyReply(request, CMDS.CMD_I_AM, BitConverter.GetBytes(Serial), new[] { ControllerType, ControllerId },
                        BitConverter.GetBytes(((uint)Area << 24) | (Room & 0xFFFFFF)));
                case CMDS.CMD_VERSION_GET:
                    var versions = new[] { Firmware, Loader, (Protocol / 10.0).ToString(CultureInfo.InvariantCulture) };
                    return LegacyReply(request, CMDS.CMD_VERSION_REPORT, versions.Select(v => Padded(Encoding.ASCII.GetBytes(v).Take(FsProtocol.VERSION_LENGTH).ToArray(), FsProtocol.VERSION_LENGTH)).ToArray());
                case CMDS.CMD_CLOCK_SET:
                    // The clock is only an offset from the host's DateTime.Now. It therefore
                    // follows the host's clock, and it starts again at the host's time whenever
                    // the process restarts. Byte p[4] of the request is not read, and it goes out
                    // as 0 in every clock report.
                    _clock = new DateTime(p.DecodeUShort(0), p[2], p[3], p[5], p[6], p[7]) - DateTime.Now;
                    goto case CMDS.CMD_CLOCK_GET;
                case CMDS.CMD_CLOCK_GET:
                    var now = DateTime.Now + _clock;
                    return LegacyReply(request, CMDS.CMD_CLOCK_REPORT, BitConverter.GetBytes((ushort)now.Year),
                        new[] { (byte)now.Month, (byte)now.Day, (byte)0, (byte)now.Hour, (byte)now.Minute, (byte)now.Second });
                case CMDS.CMD_CONTROLLER_CONFIGURATION_GET:
                    return LegacyReply(request, CMDS.CMD_CONTROLLER_CONFIGURATION_REPORT, new[] { p[0] }, Configuration((PropertyType)p[0]));
                case CMDS.CMD_TEST_SET:
                    _tests[p[0]] = p.Skip(1).ToArray();
                    Note($"test {p[0]} {BitConverter.ToString(_tests[p[0]])}");
                    return null;
                case CMDS.CMD_TEST_GET:
                    var test = p[0] == (byte)CMDS.CMD_PROXIMITY ? BitConverter.GetBytes(Proximity) : _tests.TryGetValue(p[0], out var set) ? set : new byte[0];
                    return LegacyReply(request, CMDS.CMD_TEST_REPORT, new[] { p[0] }, test);
                case CMDS.CMD_FILE_LIST:
                case CMDS.CMD_FILE_DIRECTORY_LIST:
                    var folder = Local(FSUtility.AsciiBytesToString(p));
                    var names = !Directory.Exists(folder) ? new string[0]
                        : (command == CMDS.CMD_FILE_LIST ? Directory.GetFiles(folder) : Directory.GetDirectories(folder)).Select(Path.GetFileName).OrderBy(n => n).ToArray();
                    return LegacyReply(request, command == CMDS.CMD_FILE_LIST ? CMDS.CMD_FILE_LIST_REPORT : CMDS.CMD_FILE_DIRECTORY_LIST_REPORT,
                        new[] { (byte)names.Length }, names.SelectMany(Text).ToArray());
                case CMDS.CMD_FILE_REQUEST:
                    return FileRequest(request, (FileOperations)p[0], Local(FSUtility.AsciiBytesToString(p.Skip(1).ToArray())));
                case CMDS.CMD_FILE_BLOCKDATA:
                    // A block of the file being written: document (2), block (2), size (2), data. A
                    // block shorter than the block size is the last.
                    var start = p.DecodeUShort(2) * LegacyBlock;
                    var size = p.DecodeUShort(4);
                    Array.Resize(ref _writeData, Math.Max(_writeData.Length, start + size));
                    Array.Copy(p, 6, _writeData, start, size);
                    if (size < LegacyBlock && _writePath != null)
                    {
                        Array.Resize(ref _writeData, start + size);
                        File.WriteAllBytes(_writePath, _writeData);
                    }

                    return LegacyReply(request, CMDS.CMD_FILE_BLOCKACK, p.Take(4).ToArray());
                case CMDS.CMD_FILE_BLOCKACK:
                    // The reader acknowledges a block by asking for the next one.
                    return Block(request, p.DecodeUShort(2));
                default:
                    return null;
            }
        }

        private byte[] Configuration(PropertyType property)
        {
            switch (property)
            {
                case PropertyType.PROPERTY_PHYSICAL_ADDRESS: return new byte[] { 2, 0 }.Concat(BitConverter.GetBytes(Serial).AsEnumerable().Reverse()).ToArray();
                case PropertyType.PROPERTY_NETWORK: return new[] { NetworkId };
                case PropertyType.PROPERTY_ROOM: return Text(RoomName);
                case PropertyType.PROPERTY_ROOM_ID: return BitConverter.GetBytes(Room);
                case PropertyType.PROPERTY_NAME: return Text(Name);
                default: return new byte[] { 0 };
            }
        }

        private ZenrotroPacket FileRequest(ZenrotroPacket request, FileOperations operation, string path)
        {
            var exists = File.Exists(path);
            switch (operation)
            {
                case FileOperations.OPER_WRITE:
                    _writePath = path;
                    _writeData = new byte[0];
                    return LegacyReply(request, CMDS.CMD_FILE_BLOCKACK, Document, new byte[2]);
                case FileOperations.OPER_READ:
                    _readData = exists ? File.ReadAllBytes(path) : null;
                    return exists ? Block(request, 0) : Status(request, 1);
                case FileOperations.OPER_DELETE:
                    // An empty folder is deleted as a file is.
                    if (Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any())
                    {
                        Directory.Delete(path);
                        return Status(request, 0);
                    }

                    File.Delete(path);
                    return Status(request, exists ? 0u : 1u);
                case FileOperations.OPER_MDIR:
                    Directory.CreateDirectory(path);
                    return Status(request, 0);
                case FileOperations.OPER_SIZE:
                    return exists ? LegacyReply(request, CMDS.CMD_FILE_SIZE_REPORT, Document, BitConverter.GetBytes((uint)new FileInfo(path).Length)) : Status(request, 1);
                case FileOperations.OPER_CHECK:
                    return exists ? LegacyReply(request, CMDS.CMD_FILE_CHECK_REPORT, Document, BitConverter.GetBytes(FSUtility.CRC32(File.ReadAllBytes(path)))) : Status(request, 1);
                default:
                    return Status(request, 1);
            }
        }

        /// <summary>
        /// Block n of the file being read: document (2), block (2), size (2), data; after the last
        /// block, a status report of success.
        /// </summary>
        private ZenrotroPacket Block(ZenrotroPacket request, ushort block)
        {
            var start = block * LegacyBlock;
            if (_readData == null || (block > 0 && start >= _readData.Length))
            {
                return Status(request, _readData == null ? 1u : 0u);
            }

            var data = _readData.Skip(start).Take(LegacyBlock).ToArray();
            return LegacyReply(request, CMDS.CMD_FILE_BLOCKDATA, Document, BitConverter.GetBytes(block), BitConverter.GetBytes((ushort)data.Length), data);
        }
    }
}
