using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading;
using ControllerStandIn;
using Core.Security;
using FrescoService.Data;
using FrescoService.FirmwareInfo;
using FrescoService.Legacy;
using FrescoService.Network;
using FrescoService.Services;
using UpdateServer;
using Xunit;

namespace Tests.Service
{
	/// <summary>
	/// FrescoService's jobs against the stand-ins under stubs/. FsProtocol.FS_PORT and the security
	/// module's key file are static: these share a collection with the other tests that set them.
	/// </summary>
	[Collection("SecurityModule")]
	public class StandInTests : TestFolder
	{
		/// <summary>
		/// Every FrescoApplication here is bound to this link, so discovery and all traffic stay on
		/// 127.0.0.1.
		/// </summary>
		private static readonly IpLink Loopback = new IpLink("lo", "127.0.0.1", "255.0.0.0");

		public StandInTests() : base("standin") { }

		/// <summary>
		/// Binding to port 0 lets the OS choose an unused port; the socket is disposed before
		/// returning, so the port is only likely, not guaranteed, to be free when the caller binds
		/// it. TransferTests uses it too.
		/// </summary>
		internal static int FreePort(SocketType type)
		{
			using (var socket = new Socket(AddressFamily.InterNetwork, type, type == SocketType.Dgram ? ProtocolType.Udp : ProtocolType.Tcp))
			{
				socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
				return ((IPEndPoint)socket.LocalEndPoint).Port;
			}
		}

		private Controller StandIn(string passphrase = null)
		{
			FsProtocol.FS_PORT = (ushort)FreePort(SocketType.Dgram);
			return new Controller { Port = FsProtocol.FS_PORT, Root = Path.Combine(_folder, "controller"), Passphrase = passphrase }.Start();
		}

		/// <summary>
		/// The Discovery handler is attached before WhoIs so connections answered during discovery
		/// are collected; IfRight keeps only the connection side, and a null list collects nothing.
		/// The caller disposes the returned app.
		/// </summary>
		private static FrescoApplication Discovered(PassphraseCache cache = null, List<IpConnection> found = null)
		{
			var app = new FrescoApplication(1, Loopback, cache);
			app.Discovery += (s, e) => e.PacketOrConnection.IfRight(c => found?.Add(c));
			app.WhoIs(1);
			return app;
		}

		/// <summary>
		/// Writes the file only when data is given, so the same call also names a file that a read
		/// will create later.
		/// </summary>
		private string Local(string name, byte[] data = null)
		{
			var path = Path.Combine(_folder, name);
			if (data != null) File.WriteAllBytes(path, data);
			return path;
		}

		/// <summary>
		/// Each value is truncated to a byte: with step 7, i = 37 gives 259, stored as 3.
		/// </summary>
		private static byte[] Bytes(int count, int step) => Enumerable.Range(0, count).Select(i => (byte)(i * step)).ToArray();

		private static string S1(int address, byte[] data)
		{
			// Count byte = data length + 3, covering the two big-endian address bytes and the
			// checksum; for 16 data bytes it is 0x13.
			var raw = new[] { (byte)(data.Length + 3), (byte)(address >> 8), (byte)address }.Concat(data).ToArray();
			// The checksum is the ones' complement of the low byte of the sum of the count,
			// address and data bytes.
			return "S1" + BitConverter.ToString(raw).Replace("-", "") + ((byte)~raw.Sum(b => b)).ToString("X2");
		}

		[Fact]
		public void DiscoveryFindsTheControllerAndItsIdentityReadsBack()
		{
			using (var controller = StandIn())
			{
				var found = new List<IpConnection>();
				using (var app = Discovered(found: found))
				{
					var serial = controller.Serial;
					// Discovery yields one legacy and one non-legacy connection to the same
					// controller; ordering puts false first.
					Assert.Equal(new[] { false, true }, found.Select(c => c.IsLegacy).OrderBy(l => l));
					Assert.All(found, c => Assert.Equal((serial, (byte)1, (byte)1, false), (c.ControllerAddress, c.ControllerId, c.ControllerType, c.Encrypted)));

					string firmware = null, loader = null, protocol = null, name = null, legacyName = null, application = null, boot = null, legacyProtocol = null;
					uint room = 0;
					var network = 0;
					// The && chain stops at the first failing getter, so a single true means every
					// query was answered.
					Assert.True(app.GetFirmwareVersion(serial, ref firmware) && app.GetLoaderVersion(serial, ref loader) && app.GetProtocolVersion(serial, ref protocol)
						&& app.GetNetworkID(serial, ref network) && app.GetRoomID(serial, ref room) && app.Version(serial, ref application, ref boot, ref legacyProtocol));
					Assert.Equal(("FR12S200.31", "L1.5", "2.3", 1, 101u), (firmware, loader, protocol, network, room));
					Assert.Equal(("FR12S200.31", "L1.5", "2.3"), (application, boot, legacyProtocol));

					Assert.True(app.SetName(serial, "Suite 12") && app.GetName(serial, ref name) && app.ControllerPropertyGet(serial, PropertyType.PROPERTY_NAME, ref legacyName));
					Assert.Equal(("Suite 12", "Suite 12"), (name, legacyName));
				}
			}
		}

		[Fact]
		public void ZenrotroFileIsWrittenReadBackErasedAndExecuted()
		{
			using (var controller = StandIn())
			using (var app = Discovered())
			{
				var serial = controller.Serial;
				var data = Bytes(300, 7);
				var progress = new List<int>();
				string error = null;
				Assert.True(app.ZenrotroWrite(serial, ZenrotroFileId.ZENROTRO_PROGRAM, Local("program.zip", data), ref error, onFileProgress: e => progress.Add(e.Progress)));
				Assert.Equal(new[] { 0, 0, 37, 75, 100 }, progress);
				// File 15, index 0 is read back and must equal what was written as
				// ZENROTRO_PROGRAM; the execute event below names the same file.
				Assert.True(app.ZenrotroRead(serial, 15, 0, Local("back.zip")));
				Assert.Equal(data, File.ReadAllBytes(Local("back.zip")));

				var info = new ZenrotroFileInfoData();
				// After the erase, the info query must report a size of 0 for that file.
				Assert.True(app.ZenrotroErase(serial, 15, 0) && app.ZenrotroInfo(serial, 15, 0, ref info) && app.ZenrotroExecute(serial, 15, 0));
				Assert.Equal(0u, info.FileSize);
				Assert.Contains("execute 15.0", controller.Events);

				var infoFile = new InfoTxtModel();
				Assert.True(app.ZenrotroRead(serial, (byte)ZenrotroFileId.FILE_ID_INFO_FILE, 0, Local("info.txt")) && infoFile.ReadInfoFile(Local("info.txt")));
				Assert.Equal(12u, infoFile.HardwareVersion);
			}
		}

		[Fact]
		public void LegacyFileSystemWritesListsReadsAndDeletes()
		{
			using (var controller = StandIn())
			using (var app = Discovered())
			{
				var serial = controller.Serial;
				var data = Bytes(150, 3);
				string[] files = null, folders = null;
				// The legacy file system takes backslash paths, and the folder is created before
				// the file is written into it.
				Assert.True(app.DirectoryCreate(serial, "\\LIB") && app.FileWrite(serial, "\\LIB\\NLIB.BIN", Local("nLib.bin", data)));
				Assert.True(app.FileList(serial, "\\LIB", ref files) && app.DirectoryList(serial, "\\", ref folders));
				Assert.Equal(new[] { "NLIB.BIN" }, files);
				Assert.Equal(new[] { "LIB" }, folders);

				Assert.True(app.FileRead(serial, "\\LIB\\NLIB.BIN", Local("back.bin")));
				Assert.Equal(data, File.ReadAllBytes(Local("back.bin")));
				Assert.True(app.FileDelete(serial, "\\LIB\\NLIB.BIN"));
				// The second delete and the read fail because the first delete removed the file.
				Assert.False(app.FileDelete(serial, "\\LIB\\NLIB.BIN"));
				Assert.False(app.FileRead(serial, "\\LIB\\NLIB.BIN", Local("back.bin")));
				Assert.True(app.FileList(serial, "\\LIB", ref files));
				Assert.Empty(files);
			}
		}

		[Fact]
		public void ZenrotroUpdateWritesTheLoaderAndApplicationRecordsThenResets()
		{
			using (var controller = StandIn())
			using (var app = Discovered())
			{
				var s19 = Local("FR12S200.32.s19");
				// A header record, two S1 records at 0x0100 and 0x2000, and a terminator record.
				File.WriteAllLines(s19, new[] { "S00600004844521B", S1(0x0100, Bytes(16, 1)), S1(0x2000, Bytes(16, 5)), "S9030000FC" });
				var progress = new List<string>();

				Assert.True(app.ZenrotroUpdate(controller.Serial, s19, stage => e => progress.Add($"{stage} {e.Progress}")));
				// The test expects the record at 0x0100 in file 1.0 at offset 0x100, and the
				// record at 0x2000 in file 2.0 at offset 0x1000.
				Assert.Equal(Bytes(16, 1), File.ReadAllBytes(Path.Combine(controller.Root, "1.0")).Skip(0x100));
				Assert.Equal(Bytes(16, 5), File.ReadAllBytes(Path.Combine(controller.Root, "2.0")).Skip(0x1000));
				Assert.Equal(new[] { "Updating Launcher 0", "Updating Launcher 100", "Updating Launcher 100", "Updating Application 0", "Updating Application 100", "Updating Application 100" }, progress);
				// After a successful update the loader mode is back to 0 and a reset was logged.
				Assert.Equal((byte)0, controller.LoaderMode);
				Assert.Contains("reset", controller.Events);

				// A controller left running its loader takes no loader write, and the update reports failure.
				File.Delete(Path.Combine(controller.Root, "1.0"));
				controller.LoaderMode = 1;
				Assert.False(app.ZenrotroUpdate(controller.Serial, s19, null));
				Assert.False(File.Exists(Path.Combine(controller.Root, "1.0")));
			}
		}

		[Fact]
		public void EncryptedControllerAnswersItsPassphraseOnly()
		{
			// The key file path is static, which is why this class shares the SecurityModule
			// collection.
			SecurityModule.KeyFilePath = Local("Passphrases.key");
			using (var controller = StandIn("open sesame"))
			{
				var serial = controller.Serial;
				IpConnection connection;
				string name = null;
				using (var app = Discovered(PassphraseCache.Empty.AddOrUpdateSerialAddress(serial, Secure("open sesame").ToEncryptedHash())))
				{
					connection = app.Session.GetConnection(serial);
					Assert.True(connection.Encrypted && app.GetName(serial, ref name));
					Assert.Equal("Controller", name);
				}

				// A wrong passphrase gets no answer: the call ends as any unanswered one does.
				var wrong = PassphraseCache.Empty.AddOrUpdateSerialAddress(serial, Secure("open sesame!").ToEncryptedHash());
				// Reusing the first connection skips discovery, so the wrong passphrase is tried
				// directly on the call.
				using (var app = new FrescoApplication(1, Loopback, wrong, connections: new[] { connection }))
				{
					var watch = Stopwatch.StartNew();
					Assert.False(app.GetName(serial, ref name));
					// The lower bound is TIMEOUT × MAX_RETRIES, proving every retry ran before
					// failure; 10 s caps the wait.
					Assert.InRange(watch.ElapsedMilliseconds, ZenrotroProtocol.TIMEOUT * ZenrotroProtocol.MAX_RETRIES, 10000);
				}
			}
		}

		[Fact]
		public void ProductionFixtureRunsItsControllerTests()
		{
			// Not in a using: it is disposed mid-test to make the Firmware test fail, and again in
			// finally for early assertion failures.
			var controller = StandIn();
			var settings = Path.Combine(Directory.GetCurrentDirectory(), "fixtures.xml");
			var values = new Dictionary<string, object>
			{
				["interfaceip"] = "127.0.0.1", ["clientport"] = FsProtocol.FS_PORT, ["firmwarename"] = controller.Firmware,
				["proximitymin"] = 100, ["proximitymax"] = 900, ["targetaddress"] = 0, ["targetphysical"] = "",
			};
			File.WriteAllText(settings, "<fixtures><fixture name='AtomProduction'><settings>"
				+ string.Concat(values.Select(v => $"<setting name='{v.Key}' value='{v.Value}'/>")) + "</settings></fixture></fixtures>");
			FsProtocol.FS_PORT = 1;
			try
			{
				var fixture = new FixtureAtomProduction();
				Assert.True(fixture.Connect());
				Assert.Equal(("0x12345678", "02-00-12-34-56-78"), (fixture["targetaddress"], fixture["targetphysical"]));
				Assert.True(fixture.Serialize("87654321", "001122334455"));
				var tests = new[] { "Firmware", "Clock", "Proximity", "Bluetooth" };
				foreach (var test in tests) fixture.ExecuteTest(test);
				Assert.All(fixture.Tests.Where(t => tests.Contains(t.Name)), t => Assert.Equal(FSTestResult.Passed, t.Result));
				// Serial "87654321" arrives as 21-43-65-87, its byte pairs reversed.
				Assert.Contains("test 1 21-43-65-87", controller.Events);
				Assert.Contains("test 2 00-11-22-33-44-55", controller.Events);

				controller.Dispose();
				fixture.ExecuteTest("Firmware");
				Assert.Equal(FSTestResult.Failed, fixture.Tests.Single(t => t.Name == "Firmware").Result);
			}
			finally
			{
				controller.Dispose();
				File.Delete(settings);
			}
		}

		[Fact]
		public void SerialPanelConnectsRefreshesSetsAndDownloads()
		{
			var script = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
			while (!File.Exists(Path.Combine(script, "stubs/serial-panel/serial_panel.py"))) script = Path.GetDirectoryName(script);
			var start = new ProcessStartInfo("python3", $"\"{script}/stubs/serial-panel/serial_panel.py\" --module 0012ABCD:5:DIM") { RedirectStandardOutput = true, UseShellExecute = false };
			var s19 = Local("module.s19");
			File.WriteAllLines(s19, new[] { "S00600004844521B", S1(0x0100, Bytes(16, 1)), S1(0x0110, Bytes(8, 2)), "S9030000FC" });
			using (var python = Process.Start(start))
			using (var panel = new FSConnectionPanel())
			{
				try
				{
					string value = null;
					// The script's first output line is the connection argument Connect takes.
					Assert.True(panel.Connect(python.StandardOutput.ReadLine()));
					panel.Refresh();
					var module = panel.ConnectionStatus().Single();
					Assert.Equal((0x0012ABCDu, (byte)5, "DIM"), (module.LongAddress, module.ShortAddress, module.ModuleType));

					Assert.Equal(FSPanelStatus.Okay, panel.Get("5", "LEVEL", ref value));
					Assert.Equal("0", value);
					Assert.Equal(FSPanelStatus.Okay, panel.Set("5", "LEVEL", new[] { "80" }, ref value));
					Assert.Equal(FSPanelStatus.Okay, panel.Get("5", "LEVEL", ref value));
					Assert.Equal("80", value);

					var progress = new List<int>();
					var done = new ManualResetEventSlim();
					panel.DownloadProgressEvent += (s, e) => { progress.Add(e.Progress); if (e.Progress == 100) done.Set(); };
					Assert.Equal(FSPanelStatus.Okay, panel.Download("0012ABCD", new FileS19(s19, true)));
					Assert.True(done.Wait(10000));
					Assert.Equal(new[] { 0, 0, 25, 50, 75, 100 }, progress);
					// After the download the script prints one line reporting how many records it
					// received.
					var line = python.StandardOutput.ReadLineAsync();
					Assert.True(line.Wait(5000));
					Assert.Equal("downloaded 2 records to 0012ABCD", line.Result);
				}
				finally
				{
					// Killed in finally so the Python process never outlives a failed assertion.
					python.Kill();
				}
			}
		}

		[Fact]
		public void UpdateServiceAsksTheServerAndCatchesItsAbsence()
		{
			// The server serves updates/<channel>/<product>/<version>.zip.
			var product = Directory.CreateDirectory(Path.Combine(_folder, "updates", "Release", "FR12"));
			File.WriteAllBytes(Path.Combine(product.FullName, "200.31.zip"), new byte[] { 1, 2, 3 });
			File.WriteAllBytes(Path.Combine(product.FullName, "200.100.zip"), new byte[] { 4, 5 });
			using (var server = new Server(Path.Combine(_folder, "updates"), FreePort(SocketType.Stream)).Start())
			{
				// The URL setting is static and stays pointing at this server after it stops,
				// which the checks after the block rely on.
				global::FrescoService.Properties.Settings.Default["UpdateServiceUrl"] = server.Url;
				var service = new UpdateService();
				Assert.True(service.Ping());
				// Ordinal sorting puts "200.100" before "200.31", while the latest version below
				// is 200.100, so GetLatestVersion does not pick by string order.
				Assert.Equal(new[] { "200.100", "200.31" }, service.GetProductRevisionList("Release", "FR12").OrderBy(v => v));
				Assert.Equal("200.100", service.GetLatestVersion("Release", "FR12"));
				Assert.Equal(new byte[] { 4, 5 }, service.GetProductRevision("Release", "FR12", "200.100"));
				Assert.Null(service.GetProductRevision("Release", "FR12", "1.0"));
			}

			// With the server gone, Ping reports false, but the list request throws WebException.
			var down = new UpdateService();
			Assert.False(down.Ping());
			Assert.Throws<WebException>(() => down.GetProductRevisionList("Release", "FR12"));
		}
	}
}
