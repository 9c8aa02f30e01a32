/*
 * Checks EldaLia parts that need no server: the shipped and hand-made product XML, command-line
 * defaults, archive file names per channel, the version filter behind the FilesToDownload setting,
 * and change notes read out of archives. Tests that change Settings.Default put the old value back
 * in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CommandLine;
using EldaLia;
using EldaLia.LocalFirmware.ViewModel;
using EldaLia.ProductXML;
using EldaLia.ProductXML.ViewModel;
using EldaLia.Utility;
using Ionic.Zip;
using Xunit;
using Settings = EldaLia.Properties.Settings;

namespace Tests.EldaLia
{
	public class EldaLiaTests
	{
		/// <summary>
		/// A FR12 family with zip archives, used for the file name test.
		/// </summary>
		private static readonly ProductManifest Fr12 = new ProductManifest("FR12", "Fresco FR12", "zip", Constants.ProductType.FR12);

		[Fact]
		public void ShippedProductsXmlNamesEveryProductType()
		{
			var manifests = ProductManifests.ReadXMLFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.LocalXmlProductFilePath));

			Assert.Equal(new Version(1, 0), manifests.FileVersion);
			// The families must list every ProductType in declaration order except the first one.
			Assert.Equal(Enum.GetValues(typeof(Constants.ProductType)).Cast<Constants.ProductType>().Skip(1),
				manifests.ProductFamiliesFromXML.Select(f => f.ProductType));
			Assert.Equal("exe", manifests.ProductFamiliesFromXML.Single(f => f.Name == "FrescoStudio").Extension);
		}

		[Fact]
		public void ProductsXmlWithUnknownFamilyOrBadVersion()
		{
			// A family name matching no ProductType reads as Invalid and a file without a
			// FileVersion element gives a null version, while an unparsable version makes the
			// whole read return null.
			var unknown = ProductManifests.ReadXMLFile(Encoding.UTF8.GetBytes("<P><Family Name=\"XY99\" Description=\"d\" Extension=\"zip\" /></P>"));
			Assert.Equal(Constants.ProductType.Invalid, unknown.ProductFamiliesFromXML.Single().ProductType);
			Assert.Null(unknown.FileVersion);
			Assert.Null(ProductManifests.ReadXMLFile(Encoding.UTF8.GetBytes("<P><FileVersion Version=\"x\" /></P>")));
		}

		[Fact]
		public void CommandLineKeepsTheDefaultPortUnlessGiven()
		{
			// The cast throws if parsing failed, so a bad option fails the test right there.
			CommandLineOptions Parse(params string[] args) => ((Parsed<CommandLineOptions>)Parser.Default.ParseArguments<CommandLineOptions>(args)).Value;

			Assert.Equal((61680, (Guid?)null), (Parse().Port, Parse().ProjectId));
			var id = Guid.NewGuid();
			Assert.Equal((5000, id), (Parse("--port", "5000", "--projectId", id.ToString()).Port, Parse("--projectId", id.ToString()).ProjectId.Value));
		}

		[Theory]
		[InlineData("stable", "FR12V200.31.zip")]
		[InlineData("Integration", "FR12X200.31.zip")]
		public void ArchiveFileNameMarksTheChannel(string channel, string expected)
		{
			// The channel picks the letter after the family name: lowercase stable gives V and
			// Integration gives X.
			Assert.Equal(expected, Constants.ProductFileName(channel, Fr12, "200.31"));
		}

		[Theory]
		[InlineData("Current Version", Constants.ProductType.FR12, "2.1.5")]
		[InlineData("Major Versions", Constants.ProductType.FR12, "1.2.9 2.1.5")]
		[InlineData("Major Versions", Constants.ProductType.FrescoStudio, "1.2.3.7 1.2.9 2.1.0 2.1.5")]
		[InlineData("All Available", Constants.ProductType.FR12, "1.2.3.1 1.2.3.7 1.2.9 2.1.0 2.1.5")]
		public void VersionFilterFollowsFilesToDownload(string setting, Constants.ProductType type, string expected)
		{
			var saved = Settings.Default.FilesToDownload;
			try
			{
				Settings.Default.FilesToDownload = setting;
				var kept = Constants.FilterByVersion(new[] { "1.2.3.1", "2.1.5", "1.2.3.7", "1.2.9", "2.1.0" }, type, Version.Parse);
				// Sorting by Version before joining makes the check independent of the order the
				// filter returns.
				Assert.Equal(expected, string.Join(" ", kept.OrderBy(Version.Parse)));
			}
			finally
			{
				Settings.Default.FilesToDownload = saved;
			}
		}

		[Fact]
		public void ChangeNotesAreReadFromTheArchive()
		{
			var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
			try
			{
				// The notes entry is found inside a subfolder and read as text; an archive without
				// one gives null, and so do the same zip bytes under an .exe name.
				var withNotes = Zip(Path.Combine(dir, "FR12V200.31.zip"), "FR12V200.31.s19", "images/FR12changes.txt");
				var withoutNotes = Zip(Path.Combine(dir, "FR12V200.30.zip"), "FR12V200.30.s19");
				File.Copy(withNotes, Path.Combine(dir, "Studio.exe"));

				Assert.Equal("images/FR12changes.txt text", LocalFirmwareViewModel.ReadChangeFileFromArchive(withNotes));
				Assert.Null(LocalFirmwareViewModel.ReadChangeFileFromArchive(withoutNotes));
				Assert.Null(LocalFirmwareViewModel.ReadChangeFileFromArchive(Path.Combine(dir, "Studio.exe")));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// Each entry holds its name followed by " text", which is what the change notes read back
		/// as.
		/// </summary>
		private static string Zip(string path, params string[] entries)
		{
			using (var zip = new ZipFile())
			{
				foreach (var entry in entries)
				{
					zip.AddEntry(entry, Encoding.ASCII.GetBytes(entry + " text"));
				}
				zip.Save(path);
			}
			return path;
		}
	}
}
