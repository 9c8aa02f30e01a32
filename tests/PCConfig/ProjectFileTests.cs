using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using Core.Security;
using Ionic.Zip;
using LanguageExt;
using PC_Config_Software.AddComponent.ViewModel;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using PC_Config_Software.Frescos.ViewModel;
using PC_Config_Software.User.Model;
using PC_Config_Software.User.ViewModel;
using PC_Config_Software.Project;
using PC_Config_Software.Project.ViewModel;
using PC_Config_Software.Utility;
using Xunit;
using static LanguageExt.Prelude;

namespace Tests.PCConfig
{
	/// <summary>
	/// The project file steps under File > New, Save and Open, as MainDocumentClass takes them
	/// (DoNewAction, DoSaveAction, OpenProjectArchive), without the window.
	/// </summary>
	[Collection("SecurityModule")]
	public class ProjectFileTests : TestFolder
	{
		public ProjectFileTests() : base("pcconfig")
		{
			SecurityModule.KeyFilePath = Path.Combine(_folder, "Passphrases.key");
		}

		/// <summary>DoNewAction: cleared data and the tree's Add placeholders; then ProjectEditor names it.</summary>
		private static SystemDataModel NewProject(bool encrypted)
		{
			var data = new SystemDataModel(new TreeView().Nodes, new TreeView().Nodes);
			data.ClearAllData();
			data.HardwareNodes.UpdateAddNodes();
			data.Project.Name = "Lobby";
			data.Project.IsEncrypted = encrypted;
			return data;
		}

		private static string Xml(SystemDataModel data)
		{
			using (var stream = new MemoryStream())
			{
				data.SaveToStream(stream);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		/// <summary>DoSaveAction: the XML stream into the one-entry archive.</summary>
		private string Save(SystemDataModel data, Func<EncryptedString> passphrase)
		{
			var archive = Path.Combine(_folder, "Lobby.fcs");
			using (var stream = new MemoryStream())
			{
				data.SaveToStream(stream);
				stream.Position = 0;
				FileManager.SaveDataToArchive(archive, stream, data.Project, passphrase);
			}
			return archive;
		}

		/// <summary>OpenProjectArchive: the id from the comment, then HardwareData.xml into a fresh model.</summary>
		private static (bool, SystemDataModel) Open(string archive, Option<SecureString> password)
		{
			var (id, oldFormat) = FileManager.ZipArchiveDetails(archive);
			Assert.False(oldFormat);
			var data = new SystemDataModel(new TreeView().Nodes, new TreeView().Nodes);
			var read = FileManager.ExtractHardwareDataToStream(archive, s => data.LoadFromStream(s, out _, id.IfNone(Guid.Empty)), password);
			return (read, data);
		}

		[Fact]
		public void NewProjectSavedAsFcsReadsBackEqual()
		{
			var project = NewProject(false);
			Assert.Contains(project.HardwareNodes.Collection, n => n.NodeType == Constants.HardwareNodeType.AddMaster);

			var (read, loaded) = Open(Save(project, () => throw new InvalidOperationException("no passphrase for a plain project")), None);

			Assert.True(read);
			Assert.Equal(project.Project.Id, loaded.Project.Id);
			Assert.Equal("Lobby", loaded.Project.Name);
			Assert.Equal(Xml(project), Xml(loaded));
		}

		[Fact]
		public void ControllerUserAccountAndChosenLocationReachTheFcsAndReadBack()
		{
			using (var form = new MainForm())
			{
				var doc = new MainDocumentClass(form);
				doc.SystemData.HardwareNodes.UpdateAddNodes();
				var add = AddDeviceViewModel.ForAddNode(doc.SystemData, doc.SystemData.HardwareNodes.Collection.Single(n => n.NodeType == Constants.HardwareNodeType.AddMaster));
				add.AddComponentCommand.Execute(null);
				var controller = (FrescoModel)add.AddedNodes.Single().DataObject;

				// UsersView's Add: the new user as UserAddEditDialogView leaves it, then added and updated.
				var users = new UsersViewModel(controller.UserAccounts, doc);
				var user = new UserAddEditViewModel(new UserModel(), users.UserCollection) { Name = "Night guard", Password = "4321", PasswordConfirmation = "4321", Access = FrescoFileUtilities.FirmwareUserAccess.Configure };
				user.Validate();
				Assert.False(user.HasErrors);
				users.UpdateUser(users.AddNewUser(user));
				Assert.True(doc.Dirty);

				// LocationSettingControl: the chosen place's degrees, written back in minutes.
				var london = GeoLocationsViewModel.Locations.Single(l => l.Name.StartsWith("London"));
				controller.Latitude = (short)GeoLocationsViewModel.ConvertDegreesToMinutes(GeoLocationsViewModel.GetGeoLocationLatitudeDegrees(london));
				controller.Longitude = (short)GeoLocationsViewModel.ConvertDegreesToMinutes(GeoLocationsViewModel.GetGeoLocationLongitudeDegrees(london));
				controller.TimeZone = london.TimeZone;
				// The start of day's hour 12 is midnight in the morning and noon in the afternoon.
				controller.StartOfDayHour = 1;
				controller.StartOfDayHour = 12;
				Assert.Equal(0, controller.RolloverOffset);
				controller.StartOfDayAMPM = "PM";
				controller.StartOfDayHour = 1;
				controller.StartOfDayHour = 12;
				Assert.Equal(720, controller.RolloverOffset);
				// Flags read from a controller's file clear Bluetooth when its bit is clear, and leave DST alone.
				controller.Bluetooth = controller.DST = true;
				controller.ParseBinaryAttributeFlags(0);
				Assert.Equal((false, true), (controller.Bluetooth, controller.DST));

				var (read, loaded) = Open(Save(doc.SystemData, () => throw new InvalidOperationException("plain project")), None);
				Assert.True(read);
				var back = (FrescoModel)loaded.HardwareNodes[0].DataObject;
				Assert.Equal(new UserModel { Name = "Night guard", Password = "4321", Access = FrescoFileUtilities.FirmwareUserAccess.Configure }, back.UserAccounts.Collection.Single());
				Assert.Equal((3091, -8, 0), ((int)back.Latitude, (int)back.Longitude, (int)back.TimeZone));

				// Users sharing a name, as the project's validation finds them on opening: all but the admin are reported, and the fix leaves the admin.
				back.UserAccounts.Add(new UserModel { Name = "NIGHT GUARD", Password = "1234", Access = FrescoFileUtilities.FirmwareUserAccess.Admin }, true);
				Assert.False(controller.IsEqual(back) || back.IsEqual(controller));
				PC_Config_Software.Validation.ValidateUsers.ValidateUserNamesAreUnique(back.UserAccounts).Single().ApplyFix.Execute(null);
				Assert.Equal(FrescoFileUtilities.FirmwareUserAccess.Admin, back.UserAccounts.Collection.Single().Access);
			}
		}

		[Fact]
		public void EncryptedArchiveReadsOnlyWithItsPassphrase()
		{
			var project = NewProject(true);
			var archive = Save(project, () => SecurityModule.ToEncryptedString(Secure("open sesame")));

			// The two failures OpenProjectArchive's retry policy turns into a passphrase prompt.
			var missing = Record.Exception(() => Open(archive, None));
			Assert.True(missing is BadPasswordException || missing is ZipException z && z.Message.Contains("Missing password"), missing?.ToString());
			Assert.Throws<BadPasswordException>(() => Open(archive, Some(Secure("wrong"))));

			var (read, loaded) = Open(archive, Some(Secure("open sesame")));
			Assert.True(read);
			Assert.True(loaded.Project.IsEncrypted);
			Assert.Equal(Xml(project), Xml(loaded));
		}

		[Fact]
		public void RecentFilesKeepNewestFirstOnceEachAndOnlyExistingFiles()
		{
			var recent = new MRUFileViewModel();
			recent.RemoveAll();
			var files = Enumerable.Range(0, 3).Select(i => Path.Combine(_folder, $"p{i}.fcs")).ToArray();
			foreach (var f in files) File.WriteAllText(f, "");

			foreach (var f in files) recent.Add(f);
			recent.Add(files[0]);
			recent.Add(Path.Combine(_folder, "gone.fcs"));
			Assert.Equal(new[] { files[0], files[2], files[1] }, recent.Collection);

			// A listed file that no longer exists leaves the list when it is added again.
			File.Delete(files[2]);
			recent.Add(files[2]);
			Assert.Equal(new[] { files[0], files[1] }, recent.Collection);
			recent.RemoveAll();
		}

		/// <summary>Start-up with a recent project whose file is gone: ProjectEditor's OnLoad drops it and lists the other once.</summary>
		[Fact]
		public void MissingRecentProjectLeavesTheListAtStartUp()
		{
			// The user settings (internal to PC_Config) as MRUFileViewModel reads them.
			var settings = (ApplicationSettingsBase)typeof(MainForm).Assembly.GetType("PC_Config_Software.Properties.Settings").GetProperty("Default").GetValue(null);
			var saved = settings["MRUFileList"];
			var kept = Path.Combine(_folder, "kept.fcs");
			File.WriteAllText(kept, "");
			settings["MRUFileList"] = new StringCollection { Path.Combine(_folder, "gone.fcs"), kept };
			// Under Mono a throw in the Load handler reaches Application.ThreadException.
			Exception thrown = null;
			System.Threading.ThreadExceptionEventHandler caught = (s, a) => thrown = a.Exception;
			Application.ThreadException += caught;
			try
			{
				using (var form = new MainForm())
				using (var host = new Form())
				{
					var editor = new ProjectEditor { MainDocument = new MainDocumentClass(form) };
					host.Controls.Add(editor);
					host.Show();
					Assert.Null(thrown);
					Assert.Equal(new[] { kept }, editor.Controls.Find("flowLayoutPanelRecentProjects", true).Single().Controls.OfType<LinkLabel>().Select(l => l.Text));
					Assert.Equal(new[] { kept }, editor.MainDocument.MRUFileList.Collection);
				}
			}
			finally
			{
				settings["MRUFileList"] = saved;
				Application.ThreadException -= caught;
			}
		}
	}
}
