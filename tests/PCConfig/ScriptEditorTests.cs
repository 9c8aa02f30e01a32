/*
 * Drives the script editor's view models the way its UI does. A script is added under a
 * controller; a step is inserted by selecting a list's add node and replacing the resulting
 * new-step placeholder with a chosen kind; the step is then selected and edited. One test saves a
 * script holding every kind of step to project XML and loads it back. Another shows an incomplete
 * condition being dropped once the selection leaves it. The last covers cut, copy, paste, move and
 * delete rules around the end step and an exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Scripts;
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Scripts.ViewModel;
using Xunit;
using static PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;

namespace Tests.PCConfig
{
	/// <summary>The Scripts page's jobs through its view models, as the editor's toolbox, tree and step wizards call them.</summary>
	public class ScriptEditorTests
	{
		/// <summary>
		/// NetworkId 1 and ControllerId 2 give the controller the key "1.2", which the loaded
		/// project's scripts are looked up by.
		/// </summary>
		private static SystemDataModel Project(out FrescoModel fresco)
		{
			var sd = new SystemDataModel();
			fresco = new FrescoModel { NetworkId = 1, ControllerId = 2, Name = "Lobby" };
			sd.HardwareNodes.AddHardwareNode(null, new HardwareNode(fresco));
			return sd;
		}

		/// <summary>
		/// Returns the saved XML as text, so two saves can be compared string for string.
		/// </summary>
		private static string Save(SystemDataModel sd)
		{
			using (var stream = new MemoryStream())
			{
				sd.SaveToStream(stream);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		/// <summary>Clicks the list's "click to add" node and picks the kind in the new step's wizard.</summary>
		private static TreeViewItemViewModel AddStep(ScriptsViewModel vm, TreeViewItemViewModel list, TaskItemType type)
		{
			// Selecting the add node puts a NewStepViewModel in SelectedItem. ReplaceNewStep swaps
			// it for a step of the chosen type in that list, and selecting the step makes it the
			// one edited next.
			vm.Select(list.Children.OfType<AddViewModel>().Single());
			var step = vm.CurrentScriptController.ReplaceNewStep((NewStepViewModel)vm.CurrentScriptController.SelectedItem, type);
			vm.Select(step);
			return step;
		}

		[Fact]
		public void ScriptWithEveryStepIsSavedInTheProjectAndLoadedBackEqual()
		{
			var sd = Project(out var fresco);
			var vm = sd.ScriptVM;
			var dirty = false;
			// Records whether any change raised ScriptDataIsDirtyEvent on the project; this is
			// checked only after the save and load.
			sd.PropertyChanged += (o, e) => dirty |= e.PropertyName == ScriptDataIsDirtyEvent;
			var script = vm.AddScript(fresco);
			script.Name = "Evening";
			vm.Select(script);
			// The variable that the Get step stores into and the Condition tests.
			vm.CurrentScriptController.VariableNames.Add("level");

			((CommentViewModel)AddStep(vm, script, TaskItemType.Comment)).Comment = "lights down";
			var set = (SetViewModel)AddStep(vm, script, TaskItemType.Set);
			set.ObjectType = SubTaskModel.ObjectTypes.Zone;
			set.TargetID = "7";
			set.PropertyType = SubTaskModel.PropertyTypes.attribute_value;
			set.Value = "40";
			var get = (GetViewModel)AddStep(vm, script, TaskItemType.Get);
			get.ObjectType = SubTaskModel.ObjectTypes.Input;
			get.TargetID = "1.2.3";
			get.Value = "level";
			((WaitViewModel)AddStep(vm, script, TaskItemType.Wait)).Wait = 2.5m;
			var loop = (LoopViewModel)AddStep(vm, script, TaskItemType.Loop);
			loop.Count = 3;
			// Steps added to loop go inside it, and the condition then gets its own True and False
			// lists.
			var condition = (ConditionViewModel)AddStep(vm, loop, TaskItemType.Condition);
			condition.ObjectType = SubTaskModel.ObjectTypes.Variable;
			condition.ObjectID = "level";
			condition.ConfigureParameters();
			condition.Value = "10";
			// The True branch ends in an exit, and the False branch holds a zero-length wait, so
			// both branches come back non-empty.
			AddStep(vm, condition.Children.OfType<TrueViewModel>().Single(), TaskItemType.Exit);
			((WaitViewModel)AddStep(vm, condition.Children.OfType<FalseViewModel>().Single(), TaskItemType.Wait)).Wait = 0;
			// Leaves a pending new step selected at save time. kinds skips NewStep nodes, so this
			// step cannot affect the comparison.
			vm.Select(script.Children.OfType<AddViewModel>().Single());
			Assert.IsType<NewStepViewModel>(vm.CurrentScriptController.SelectedItem);

			var saved = Save(sd);
			var loaded = new SystemDataModel();
			Assert.True(loaded.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(saved)), out _, Guid.NewGuid()));

			Assert.True(dirty);
			// A reload saves to identical text, so nothing is lost or reordered by the round trip.
			Assert.Equal(saved, Save(loaded));
			var loadedScript = loaded.ScriptVM.GetScriptController("1.2").GetScript(1);
			// Describes each node by its type plus its Description property, which is read by
			// reflection from each node's own type.
			Func<TreeViewItemViewModel, string[]> kinds = s => s.Descendants().Where(n => n.DataType != TaskItemType.NewStep).Select(n => n.DataType + " " + n.GetType().GetProperty("Description").GetValue(n)).ToArray();
			Assert.Equal(kinds(script), kinds(loadedScript));
			Assert.Equal(new[] { "level" }, loaded.ScriptVM.GetScriptController("1.2").VariableNames);
			// Every list ends with an Add node, and the script's top list also ends with an OnEnd
			// node.
			Assert.Equal(new[] { TaskItemType.Comment, TaskItemType.Set, TaskItemType.Get, TaskItemType.Wait, TaskItemType.Loop, TaskItemType.Add, TaskItemType.OnEnd },
				loadedScript.Children.Select(c => c.DataType).ToArray());
			Assert.Equal(new[] { TaskItemType.Exit }, loadedScript.Descendants().OfType<TrueViewModel>().Single().Children.Select(c => c.DataType).ToArray());
		}

		[Fact]
		public void IncompleteConditionFailsIsValidAndIsDeletedWhenLeft()
		{
			var sd = Project(out var fresco);
			var vm = sd.ScriptVM;
			var script = vm.AddScript(fresco);
			var condition = (ConditionViewModel)AddStep(vm, script, TaskItemType.Condition);
			condition.ObjectType = SubTaskModel.ObjectTypes.Zone;
			// ConfigureObjectTypeDefaultValues leaves the zone id unset, so IsValid fails. Moving
			// the selection off the step then removes it from the script.
			condition.ConfigureObjectTypeDefaultValues();

			Assert.False(condition.IsValid());
			vm.Select(script);
			Assert.DoesNotContain(condition, script.Children);

			condition = (ConditionViewModel)AddStep(vm, script, TaskItemType.Condition);
			condition.ObjectType = SubTaskModel.ObjectTypes.Zone;
			// Setting ObjectID is enough for IsValid here, and the step survives being left.
			condition.ObjectID = "7";
			Assert.True(condition.IsValid());
			vm.Select(script);
			Assert.Contains(condition, script.Children);
		}

		[Fact]
		public void EditingKeepsTheEndStepLastAndNothingAfterAnExit()
		{
			var sd = Project(out var fresco);
			var vm = sd.ScriptVM;
			var script = vm.AddScript(fresco);
			var wait = AddStep(vm, script, TaskItemType.Wait);
			var loop = AddStep(vm, script, TaskItemType.Loop);
			var controller = vm.CurrentScriptController;

			// The children are Wait, Loop, then the Add and OnEnd nodes, so the loop cannot move
			// one place down.
			Assert.False(controller.CanMove(loop, 1));
			vm.Select(wait);
			// Cutting the wait and pasting with the loop selected puts the wait inside the loop,
			// ahead of the loop's Add node.
			vm.CutCommand.Execute(null);
			vm.Select(loop);
			vm.PasteCommand.Execute(null);
			Assert.Equal(new[] { TaskItemType.Wait, TaskItemType.Add }, loop.Children.Select(c => c.DataType).ToArray());
			// The last child is the OnEnd node, which cannot be deleted.
			vm.Select(script.Children.Last());
			Assert.False(controller.CanDelete());

			// After an exit the list has no Add node, so nothing can follow it. Deleting the exit
			// brings the Add node back.
			var exit = AddStep(vm, script, TaskItemType.Exit);
			Assert.Equal(new[] { TaskItemType.Loop, TaskItemType.Exit, TaskItemType.OnEnd }, script.Children.Select(c => c.DataType).ToArray());
			controller.DeleteItem(exit);
			Assert.Equal(new[] { TaskItemType.Loop, TaskItemType.Add, TaskItemType.OnEnd }, script.Children.Select(c => c.DataType).ToArray());

			vm.Select(script);
			// Copying and pasting a selected script makes a second script with ID 2, listed ahead
			// of the original.
			vm.CopyCommand.Execute(null);
			vm.PasteCommand.Execute(null);
			Assert.Equal(new uint[] { 2, 1 }, controller.Children.OfType<ScriptViewModel>().Select(s => s.ID).ToArray());
		}
	}
}
