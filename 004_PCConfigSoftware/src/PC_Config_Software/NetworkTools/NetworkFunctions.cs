/*
 * Toggles an identify flash for one input, output or device at a time. All state is static, so a
 * new Flash call replaces whatever was flashing. Calling Flash again with the same object stops
 * the flash and returns null. Calling it with another object stops the old flash first. The user
 * then picks a link in a modal NetworkConnectionForm. Connect finds the item's controller and
 * object address, and Identify(true) starts the blink. A modeless FlashingDialog is shown, centred
 * on the owner form. Its stop button, or a repeat Flash call, runs StopFlashing, which turns
 * identify off and disposes the connection.
 */
using PC_Config_Software.HardwareModels;
using PC_Config_Software.Inputs;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Outputs;
using PC_Config_Software.Outputs.Model;
using PC_Config_Software.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FrescoService.Network;
using FrescoService.Services;

namespace PC_Config_Software.NetworkTools
{
	public class NetworkFunctions
	{
		public delegate void StopFlashingEventHandler(); // when the stop flashing button is clicked
		/// <summary>
		/// Raised by StopFlashing only while a dialog is open. This includes the case where
		/// starting another item replaces the current one.
		/// </summary>
		public static event StopFlashingEventHandler OnUserStopFlashing;

		/// <summary>
		/// Compared by reference in Flash, because one side of the == is object.
		/// </summary>
		static private object currentlyFlashing;
		static private FlashingDialog flashingDialog;
		static private string message;
		static private Form ownerForm;
		static private FrescoApplication connection;
		static private uint controllerAddress;
		static private byte objectType;
		static private ulong objectId;

		static public object Flash(Form dialogOwner, InputViewModel input)
		{
			ownerForm = dialogOwner;

			if (input == currentlyFlashing)
			{
				// stop flashing
				StopFlashing();
				return null;
			}
			else
			{
				// Set before StartFlashing, which copies it into the new dialog.
				message = input.Name + " - " + input.Number;
                StartFlashing(input);
				return input;
			}	
		}

		static public object Flash(Form dialogOwner, OutputModel output)
		{
			ownerForm = dialogOwner;

			if (output == currentlyFlashing)
			{
				// stop flashing
				StopFlashing();
				return null;
			}
			else
			{
				message = output.Name + " - " + output.Index;
				StartFlashing(output);
				return output;
			}	
		}

		static public object Flash(Form dialogOwner, ComponentViewModel device)
		{
			ownerForm = dialogOwner;

			if (device == currentlyFlashing)
			{
				// stop flashing
				StopFlashing();
				return null;
			}
			else
			{
				message = device.Name + " - " + device.HotelNumber;
				StartFlashing(device);
				return device;
			}
		}

		static public object Flash(UserControl userControl, InputViewModel input)
		{
			// FindForm gives the Windows Forms form that contains the control. That form is then
			// used to centre the dialog.
			return Flash(userControl.FindForm(), input);				
		}

		static public object Flash(UserControl userControl, OutputModel output)
		{
			return Flash(userControl.FindForm(), output);
		}

		static public object Flash(UserControl userControl, ComponentViewModel device)
		{
			return Flash(userControl.FindForm(), device);
		}

		static private void StopFlashing()
		{
			// Does nothing when nothing is flashing.
			if (currentlyFlashing != null)
			{
				if (flashingDialog != null)
				{
					if (OnUserStopFlashing != null)
						OnUserStopFlashing();

					flashingDialog.Dispose();
					flashingDialog = null;
				}

				// Runs before the connection is disposed, because Identify needs it.
				Identify(false);
				connection?.Dispose();
				connection = null;

				currentlyFlashing = null;
			}
		}

		static private void StartFlashing(object flashingObject)
		{
			// Clears the previous item's blink, dialog and connection before the static fields are
			// overwritten.
			StopFlashing();

			currentlyFlashing = flashingObject;

			flashingDialog = new FlashingDialog();
			flashingDialog.OnUserControlButtonClicked += new FlashingDialog.ButtonClickedEventHandler(OnStopButtonClicked);

			flashingDialog.Message = message;

            NetworkConnectionForm frmNetworkConnect = new NetworkConnectionForm()
            {
                StartPosition = FormStartPosition.CenterParent,
            };
            // If the user cancels or picks no link, connection stays null after StopFlashing.
            // Identify then does nothing, but the dialog is still shown.
            if (frmNetworkConnect.ShowDialog() == DialogResult.OK && frmNetworkConnect.SelectedLink != null)
            {
                Connect(frmNetworkConnect.SelectedLink, flashingObject);
                Identify(true);
            }

            flashingDialog.StartPosition = FormStartPosition.Manual;
            // For example, an owner at X=100 that is 800 wide and a dialog 300 wide give X = 100 +
            // (800 - 300) / 2 = 350.
            flashingDialog.Location = new System.Drawing.Point(ownerForm.Location.X + (ownerForm.Width - flashingDialog.Width) / 2,
                ownerForm.Location.Y + (ownerForm.Height - flashingDialog.Height) / 2);
            flashingDialog.Show();
		}

		/// <summary>
		/// Finds the item's controller on the link (by its serial address, else by its controller
		/// id) and what the item is on it: the controller itself, one of its devices, an input or an
		/// output.
		/// </summary>
		static private void Connect(IpLink link, object item)
		{
			// Outputs give null here; inputs use their parent device.
			var device = item as ComponentViewModel ?? (item as InputViewModel)?.ParentDevice;
			var found = new List<IpConnection>();
			connection = new FrescoApplication(1, link);
			// Only discovery events that carry a connection are kept. The list is read as soon as
			// WhoIs returns.
			connection.Discovery += (s, e) => e.PacketOrConnection.IfRight(c => found.Add(c));
			connection.WhoIs(1);
			// A controller item is matched on its serial address first. Otherwise the first
			// connection with the same ControllerId is used, or the first of any when device is
			// null. If nothing is found the address is 0, which makes Identify skip.
			var controller = found.FirstOrDefault(c => device is ControllerModel && c.ControllerAddress == device.SerialAddress)
				?? found.FirstOrDefault(c => device == null || c.ControllerId == device.ControllerId);
			controllerAddress = controller?.ControllerAddress ?? 0;

			// Picks the object address of the item on its controller. Inputs use their encoded id
			// and outputs their index. A controller is addressed as object 0 of type
			// Initialization. Any other device uses its DeviceId.
			switch (item)
			{
				case InputViewModel input:
					objectType = (byte)ZenrotroObject.OBJ_TYPE_INPUT;
					objectId = input.EvrimexEncodedId;
					break;
				case OutputModel output:
					objectType = (byte)ZenrotroObject.OBJ_TYPE_OUTPUT;
					objectId = output.Index;
					break;
				case ControllerModel _:
					objectType = (byte)ObjectType.Initialization;
					objectId = 0;
					break;
				default:
					objectType = (byte)ObjectType.Dalririo;
					objectId = (ulong)device.DeviceId;
					break;
			}
		}

		/// <summary>Starts or stops the identify blink of the flashing item on its controller.</summary>
		static private void Identify(bool on)
		{
			// Skips when no link was chosen or no controller answered.
			if (connection == null || controllerAddress == 0) return;
			// The one-byte value is 1 to start the blink and 0 to stop it.
			connection.PropertySet(controllerAddress, objectType, objectId, (ushort)ZenrotroProperty.PROPERTY_IDENTIFY, 0, new[] { (byte)(on ? 1 : 0) });
		}

		static private void OnStopButtonClicked(object sender, System.EventArgs e)
		{
			StopFlashing();
		}

	}
}
