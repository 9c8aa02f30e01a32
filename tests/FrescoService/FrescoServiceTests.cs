/*
 * Checks the FrescoService helpers, from S-record files, CRCs and versions up to live UDP traffic.
 * Most tests build packets in memory and check how they parse, match and decrypt. Reply assembles
 * the answers that the discovery and session tests feed back. The last two tests bind UdpClients
 * on loopback: one answers a FrescoApplication on a port written into the static
 * FsProtocol.FS_PORT, and the other sends to a UdpNetwork bound on all interfaces.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Core.Security;
using FrescoService.Legacy;
using FrescoService.Network;
using FrescoService.Services;
using FrescoService.Utility;
using Xunit;
using static Tests.TestFolder;

namespace Tests.FrescoService
{
	/// <summary>
	/// ProjectFileTests shares this collection and sets the static SecurityModule.KeyFilePath, so
	/// xUnit runs the two classes one after the other, not in parallel.
	/// </summary>
	[Collection("SecurityModule")]
	public class FrescoServiceTests
	{
		/// <summary>
		/// Each call creates a new temp file and overwrites it with the given lines, so FileS19
		/// reads a real path.
		/// </summary>
		private static string TempFile(params string[] lines)
		{
			var path = Path.GetTempFileName();
			File.WriteAllLines(path, lines);
			return path;
		}

		[Fact]
		public void SRecordFileParses()
		{
			// Five lines, one of them empty, give the four records expected below. With true the
			// constructor refuses a file with a bad line, as the next test shows, so reaching the
			// asserts means every checksum held.
			var file = new FileS19(TempFile("S008000048656C6C6F03", "S1C13F2E3177C39C81343578FF", "", "S20801A010DEADBEEF0E", "S9031A00E2"), true);

			Assert.Equal("S0 S1 S2 S9", string.Join(" ", file.SRecordLines.Select(l => l.Instruction)));
			var s2 = file.SRecordLines[2];
			// The S2 line is count 08, address 01A010, data DEADBEEF and checksum 0E, and Size is
			// the count: 3 + 4 + 1 = 8. The checksum is the complement of the byte sum's low byte:
			// 08+01+A0+10+DE+AD+BE+EF = 0x3F1, whose low byte F1 complements to 0E.
			Assert.Equal(("01A010", "DEADBEEF", "DEADBEEF0E", (byte)8), (s2.Address, s2.Data, s2.DataAndChecksum, s2.Size));
			Assert.DoesNotContain(file.SRecordLines, l => l.CheckLineForErrors());
		}

		[Fact]
		public void SRecordWithABadChecksumIsFlaggedAndRefused()
		{
			// The two lines differ only in the checksum; their byte sum is 0x49, whose complement
			// B6 is right, so B7 is flagged.
			var path = TempFile("S1C13F2E3177C39C81343578FF", "S1871A9039DCB021BA30512B05");

			Assert.True(new FileS19(path, false).SRecordLines[1].CheckLineForErrors());
			// Count 0C claims twelve bytes where eleven follow, and with 0C in the sum the
			// checksum would have to be B5.
			Assert.True(new S19Line("S10C1A000102030405060708B6").CheckLineForErrors());
			Assert.Throws<InvalidDataException>(() => new FileS19(path, true));
		}

		[Fact]
		public void Crc16OfAKnownInputChainsAndSkipsTheCrcField()
		{
			var data = Encoding.ASCII.GetBytes("123456789");

			Assert.Equal(0x31C3, FSUtility.CRC16(data));
			// The second argument is a starting CRC, so the CRC of the first four bytes, fed in as
			// the start for the other five, equals the CRC of all nine.
			Assert.Equal(FSUtility.CRC16(data), FSUtility.CRC16(data.Skip(4).ToArray(), FSUtility.CRC16(data.Take(4).ToArray())));
			// The three-argument form leaves out the span given by 0 and 2, here the first two
			// bytes, so a CRC stored in a buffer stays out of its own check.
			Assert.Equal(FSUtility.CRC16(data.Skip(2).ToArray()), FSUtility.CRC16(data, 0, 2));
		}

		[Fact]
		public void NumericVersionsOrderByNumberNotText()
		{
			Assert.True(new NumericVersion("200.100") > new NumericVersion("200.31"));
			Assert.True(new NumericVersion("9.0") < "10.0");
			Assert.Equal(0, new NumericVersion("1.2.0").CompareTo((object)new NumericVersion("1.2.0")));
			// Contains needs "4.2.1" and "4.2" to be Equal with equal hash codes, so equality does
			// not need every part to match.
			Assert.Contains(new NumericVersion("4.2.1"), new System.Collections.Generic.HashSet<NumericVersion> { new NumericVersion("4.2") });
		}

		/// <summary>
		/// Answers request as a controller would. The reply goes back to its Source from serial,
		/// carrying its command with the response bit, a zero byte, the status, the payload and its
		/// TransactionId, by which a reply is paired with its request.
		/// </summary>
		private static ZenrotroPacket Reply(ZenrotroPacket request, uint serial, byte status, byte[] payload, FrescoFrameType type = FrescoFrameType.ZENROTRO_FRAME_ANY)
		{
			var pb = new PacketBuilder();
			pb.EncodeByte((byte)(request.Command | ZenrotroPacket.RESPONSE_MASK));
			pb.EncodeByte(0);
			pb.EncodeByte(status);
			pb.EncodeByteArray(payload);
			return new ZenrotroPacket(request.Source, serial, pb, (byte)type) { TransactionId = request.TransactionId };
		}

		[Fact]
		public void ZenrotroPacketEncryptsAndOnlyItsPassphraseOpensIt()
		{
			var request = new ZenrotroPacket(0x1234, 7, ZenrotroProtocol.FileErase(7, 0x1234, 15, 0), (byte)FrescoFrameType.ZENROTRO_FRAME) { TransactionId = 9 };
			var plain = new ZenrotroPacket(request.Data.ToArray());
			Assert.Equal((0x1234u, 7u, (byte)ZenrotroCommandMode.ZENROTRO_FILE, false), (plain.Destination, plain.Source, plain.Command, plain.IsResponse));
			Assert.Equal(new byte[] { 1, 15, 0, 0, 0, 0 }, plain.Payload);

			using (var key = Secure("open sesame").ToSecureHash())
			using (var wrong = Secure("open sesame!").ToSecureHash())
			{
				var wire = request.ToWire(key);
				Assert.Equal(7u, wire.DecodeUInt(1));
				Assert.Equal(request.Data, ZenrotroPacket.CreateDecryptedPacket(wire, key).Map(p => p.Data).IfNone(new byte[0]));
				Assert.True(ZenrotroPacket.CreateDecryptedPacket(wire, wrong).IsNone);
				// One flipped bit in the last byte also gives None, so the check covers the final
				// byte.
				wire[wire.Length - 1] ^= 1;
				Assert.True(ZenrotroPacket.CreateDecryptedPacket(wire, key).IsNone);
			}
		}

		[Fact]
		public void LegacyRequestMatchesItsReportAndDecodes()
		{
			var request = new ZenrotroPacket(3, 0x1234, FsProtocol.VersionGet(1).Data(), (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY);
			var report = new PacketBuilder();
			report.EncodeByte((byte)CMDS.CMD_VERSION_REPORT);
			report.EncodeUInt(0x1234);
			foreach (var text in new[] { "FR12S200.31", "L1.5", "P3" })
				report.EncodeByteArray(Encoding.ASCII.GetBytes(text.PadRight(FsProtocol.VERSION_LENGTH, '\0')));
			// Rebuilt from its bytes, the legacy reply takes its Source from the 0x1234 written
			// after the command byte, not from the 1 passed here.
			var reply = new ZenrotroPacket(new ZenrotroPacket(3, 1, report.Data(), (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY).Data);

			Assert.True(FsProtocol.IsExpectedResponsePacket(request, reply));
			Assert.False(FsProtocol.IsExpectedResponsePacket(request, new ZenrotroPacket(3, 1, FsProtocol.ClockGet(0x1234).Data(), (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY)));
			string application = null, loader = null, protocol = null;
			FsProtocol.VersionReportDecode(reply.Data, ref application, ref loader, ref protocol);
			Assert.Equal(("FR12S200.31", "L1.5", "P3", 0x1234u), (application, loader, protocol, reply.Source));
		}

		[Theory]
		[InlineData(FileOperations.OPER_WRITE, CMDS.CMD_FILE_BLOCKACK, true)]
		[InlineData(FileOperations.OPER_READ, CMDS.CMD_FILE_BLOCKDATA, true)]
		[InlineData(FileOperations.OPER_SIZE, CMDS.CMD_FILE_SIZE_REPORT, true)]
		[InlineData(FileOperations.OPER_CHECK, CMDS.CMD_FILE_STATUS_REPORT, true)]
		[InlineData(FileOperations.OPER_SIZE, CMDS.CMD_FILE_BLOCKDATA, false)]
		public void LegacyFileRequestsMatchTheRepliesTheirCallersRead(FileOperations mode, CMDS reply, bool expected)
		{
			var request = new ZenrotroPacket(1, 0x1234, FsProtocol.FileRequest(1, "INFO.TXT", (byte)mode).Data(), (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY);
			var answer = new PacketBuilder();
			answer.EncodeByte((byte)reply);
			answer.EncodeUInt(0x1234);
			// The address and zero word are the same in every case, so for a given mode only the
			// reply's command byte decides the match.
			answer.EncodeUInt(0);

			Assert.Equal(expected, FsProtocol.IsExpectedResponsePacket(request, new ZenrotroPacket(0, 1, answer.Data(), (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY)));
		}

		[Fact]
		public void DiscoveryReplyDecodesToTheControllerInfo()
		{
			var request = new ZenrotroPacket(uint.MaxValue, 1, ZenrotroProtocol.Discover(), (byte)FrescoFrameType.ZENROTRO_FRAME_ANY);
			var info = new IpConnection.FirmwareControllerInfo { SerialId = 0xA1B2C3D4, ControllerType = 1, ControllerId = 4, Uptime = 3600 };
			// Copies the struct's marshalled layout into a byte array through a pinned handle;
			// those bytes are the payload DecodeWhoIs reads back.
			var bytes = new byte[Marshal.SizeOf(info)];
			var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			Marshal.StructureToPtr(info, handle.AddrOfPinnedObject(), false);
			handle.Free();
			var reply = new ZenrotroPacket(Reply(request, info.SerialId, 0, bytes).Data);

			var decoded = new IpConnection.FirmwareControllerInfo();
			Assert.True(reply.IsResponse && reply.Command == (byte)ZenrotroMessage.ZENROTRO_CMD_WHO_IS);
			Assert.True(ZenrotroProtocol.DecodeWhoIs(reply.Payload, ref decoded));
			Assert.Equal(info, decoded);
			Assert.False(ZenrotroProtocol.DecodeWhoIs(bytes.Take(10).ToArray(), ref decoded));
		}

		/// <summary>
		/// A controller stand-in on 127.0.0.2 that ignores the first request, then answers with a
		/// stale transaction id before the right reply.
		/// </summary>
		[Fact]
		public async Task SessionResendsAndTakesOnlyTheMatchingReply()
		{
			const uint serial = 0xC0FFEE;
			var controller = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0));
			// FS_PORT is static, so the application and the IpConnection below both send to this
			// test's port.
			FsProtocol.FS_PORT = (ushort)((IPEndPoint)controller.Client.LocalEndPoint).Port;
			var connection = new IpConnection(new IPEndPoint(IPAddress.Parse("127.0.0.2"), FsProtocol.FS_PORT), new IpConnection.FirmwareControllerInfo { SerialId = serial }, false);
			using (controller)
			using (var app = new FrescoApplication(1, new IpLink("lo", "127.0.0.1", "255.0.0.0"), null, null, new[] { connection }))
			{
				var received = 0;
				app.MessageReceived += (s, e) => received++;
				var answer = Task.Run(async () =>
				{
					// The first request goes unanswered, so GetFirmwareVersion gets a reply only
					// after sending again.
					await controller.ReceiveAsync();
					var result = await controller.ReceiveAsync();
					var request = new ZenrotroPacket(result.Buffer);
					var value = new PacketBuilder();
					// The reply echoes 13 payload bytes of the resent request, then a 7 and the
					// NUL-terminated "200.31" that GetFirmwareVersion returns.
					value.EncodeByteArray(request.Payload.Take(13).ToArray());
					value.EncodeByte(7);
					value.EncodeByteArray(Encoding.ASCII.GetBytes("200.31\0"));
					var stale = Reply(request, serial, 0, new byte[0]);
					// The same reply with the next transaction id goes out first and must not be
					// taken as the answer; it still raises MessageReceived, hence the count of 2.
					stale.TransactionId++;
					foreach (var reply in new[] { stale, Reply(request, serial, 0, value.Data()) })
						await controller.SendAsync(reply.Data, reply.Length, result.RemoteEndPoint);
				});

				var version = string.Empty;
				Assert.True(app.GetFirmwareVersion(serial, ref version));
				await answer;
				Assert.Equal(("200.31", 2), (version, received));
				// No connection has serial + 1 and nothing answers it, so ZenrotroSend returns
				// false.
				Assert.False(app.Session.ZenrotroSend(serial + 1, ZenrotroProtocol.Discover(), out _, 50, 1));
			}
		}

		/// <summary>
		/// Bound to all interfaces (the "all adapters" link), its own datagram is dropped, and a
		/// Receive handler that throws does not stop the next datagram.
		/// </summary>
		[Fact]
		public void NetworkOnAllInterfacesDropsItsOwnDatagramsAndOutlivesAFailingHandler()
		{
			int port;
			using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
				port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
			var target = new IPEndPoint(IPAddress.Loopback, port);
			using (var network = new UdpNetwork(IpLink.AllLinks.Address, (ushort)port))
			using (var controller = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0)))
			{
				var received = new System.Collections.Concurrent.BlockingCollection<byte>();
				// Byte 1 makes the handler throw before Add runs; other bytes are queued.
				network.Receive += (s, e) => received.Add(e.Packet.Data[0] == 1 ? throw new InvalidOperationException("handler") : e.Packet.Data[0]);
				controller.Send(new byte[] { 1 }, 1, target);
				network.Send(new IpPacket(target, new byte[] { 2 }));
				controller.Send(new byte[] { 3 }, 1, target);
				// Datagram 1 hit the throwing handler and 2 was the network's own send. The first
				// byte taken within five seconds must therefore be 3: the throw did not stop
				// receiving and the network's own datagram was dropped.
				Assert.True(received.TryTake(out var first, 5000));
				Assert.Equal(3, first);
			}
		}
	}
}
