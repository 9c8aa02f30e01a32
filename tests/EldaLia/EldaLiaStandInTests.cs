using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ControllerStandIn;
using EldaLia.LocalFirmware.ViewModel;
using EldaLia.ProductXML.ViewModel;
using EldaLia.UpdateDevice.ViewModel;
using EldaLia.Utility;
using FrescoService.Network;
using FrescoService.Services;
using Ionic.Zip;
using LanguageExt;
using LanguageExt.ClassInstances;
using UpdateServer;
using Xunit;
using Settings = EldaLia.Properties.Settings;

namespace Tests.EldaLia
{
	/// <summary>
	/// EldaLia's jobs against the update server and controller stand-ins (stubs/). The port and the
	/// service address are static settings, shared with the other stand-in tests.
	/// </summary>
	[Collection("SecurityModule")]
	public class EldaLiaStandInTests : IDisposable
	{
		private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "eldalia-" + Guid.NewGuid().ToString("N"))).FullName;

		public void Dispose() => Directory.Delete(folder, true);

		private static int FreePort(SocketType type)
		{
			using (var socket = new Socket(AddressFamily.InterNetwork, type, type == SocketType.Dgram ? ProtocolType.Udp : ProtocolType.Tcp))
			{
				socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
				return ((IPEndPoint)socket.LocalEndPoint).Port;
			}
		}

		/// <summary>
		/// Each entry holds its own name as ASCII bytes.
		/// </summary>
		private static void Zip(string path, params string[] entries)
		{
			using (var zip = new ZipFile())
			{
				foreach (var entry in entries)
				{
					zip.AddEntry(entry, Encoding.ASCII.GetBytes(entry));
				}
				zip.Save(path);
			}
		}

		[Fact]
		public async Task ServiceRevisionsAreMergedIntoTheLocalTree()
		{
			// The local tree holds 200.30 with a change file, while the server offers 200.30 and
			// 200.31 as one-byte files, so only 200.31 is new.
			var local = Directory.CreateDirectory(Path.Combine(folder, "firmware", Constants.DirectoryHeader, "Stable", "FR12")).FullName;
			Zip(Path.Combine(local, "FR12V200.30.zip"), "FR12V200.30.s19", "FR12changes.txt");
			var served = Directory.CreateDirectory(Path.Combine(folder, "updates", "Stable", "FR12")).FullName;
			File.WriteAllBytes(Path.Combine(served, "200.30.zip"), new byte[] { 1 });
			File.WriteAllBytes(Path.Combine(served, "200.31.zip"), new byte[] { 2 });
			var saved = Settings.Default.FirmwareDirectory;
			using (var server = new Server(Path.Combine(folder, "updates"), FreePort(SocketType.Stream)).Start())
			{
				try
				{
					global::FrescoService.Properties.Settings.Default["UpdateServiceUrl"] = server.Url;
					Settings.Default.FirmwareDirectory = Path.Combine(folder, "firmware");
					var firmware = new LocalFirmwareViewModel();
					var manifests = ProductManifests.ReadXMLFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.LocalXmlProductFilePath));

					// Only the Stable channel is loaded, and the set compares channel names
					// ignoring case.
					await firmware.LoadArchiveData(manifests, new HashSet<EqStringOrdinalIgnoreCase, string>(new[] { "Stable" }));

					var fr12 = firmware.GetChannel("Stable").GetProductFamily(Constants.ProductType.FR12);
					// Newest first: 200.31 is known only from the server, with no file on disk and
					// no change notes, while 200.30 is on disk and its notes name comes from
					// inside its archive.
					Assert.Equal(new[] { ("FR12V200.31.zip", false, null), ("FR12V200.30.zip", true, "FR12changes.txt") },
						fr12.ChildView.Select(p => (p.Name, p.ExistsOnDisk, p.Changes)));
					Assert.Empty(firmware.GetChannel("Stable").GetProductFamily("FR10").Children);
					Assert.Equal("FR12V200.31", firmware.NewFilesAvailable().Single().DisplayName);
				}
				finally
				{
					Settings.Default.FirmwareDirectory = saved;
				}
			}
		}

		[Theory]
		[InlineData(Constants.ProductType.FR12, "FR12S200.31", "execute 8.0", "execute 5.0")]
		[InlineData(Constants.ProductType.LMP, "LMP1S1.0", "reset", null)]
		public void SendFirmwareUpdatesTheController(Constants.ProductType type, string version, string firstEvent, string secondEvent)
		{
			// FS_PORT is static, so it is set before either side is built for the controller and
			// the application to meet on the same UDP port.
			FsProtocol.FS_PORT = (ushort)FreePort(SocketType.Dgram);
			using (var controller = new Controller { Port = FsProtocol.FS_PORT, Root = Path.Combine(folder, "controller") }.Start())
			using (var app = new FrescoApplication(1, new IpLink("lo", "127.0.0.1", "255.0.0.0")))
			{
				var found = new List<IpConnection>();
				// Only the Right side of each discovery result, a connection, is kept, and the
				// device below uses the first one found.
				app.Discovery += (s, e) => e.PacketOrConnection.IfRight(c => found.Add(c));
				app.WhoIs(1);
				var package = Directory.CreateDirectory(Path.Combine(folder, "package")).FullName;
				// A small S-record firmware file plus an images folder make up the package; for
				// FR12 the images are what reaches the controller as its 5.0 file.
				File.WriteAllLines(Path.Combine(package, "FW.s19"), new[] { "S00600004844521B", "S1130100000102030405060708090A0B0C0D0E0F73", "S113200000050A0F14191E23282D32373C41464B74", "S9030000FC" });
				Directory.CreateDirectory(Path.Combine(package, "images"));
				File.WriteAllText(Path.Combine(package, "images", "logo.bmp"), "logo");
				// The device starts at the inline version, and after the send its Version must
				// come from the product's file name without extension, FR12V200.32.
				var device = new DeviceViewModel(null, new LocalFirmwareViewModel(), found.First())
				{
					SerialNumber = controller.Serial, ProductType = type, Version = version,
					ProductViewModel = new ProductViewModel(null, "200.32") { Name = "FR12V200.32.zip" }
				};
				var progress = new List<string>();
				// Progress messages arrive as UserState strings and are collected to check the
				// main file step.
				var worker = new BackgroundWorker { WorkerReportsProgress = true };
				worker.ProgressChanged += (s, e) => progress.Add((string)e.UserState);

				Assert.True(app.SendFirmware(package, device, worker));
				Assert.Equal((Constants.UpdateStatus.Updated, "FR12V200.32"), (device.UpdateStatus, device.Version));
				Assert.Contains(firstEvent, controller.Events);
				if (secondEvent != null)
				{
					Assert.Contains(secondEvent, controller.Events);
					// The controller stores the file it received as 5.0, which must be a zip
					// holding just the images folder and its logo.
					using (var sent = ZipFile.Read(Path.Combine(controller.Root, "5.0")))
					{
						Assert.Equal(new[] { "images/", "images/logo.bmp" }, sent.EntryFileNames.OrderBy(n => n));
					}
					Assert.Contains("Updating main file (FW.zip)", progress);
				}
			}
		}
	}
}
