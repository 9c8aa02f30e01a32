using PC_Config_Software.Inputs;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Outputs;
using PC_Config_Software.Outputs.Model;
using PC_Config_Software.ViewModel;
using System.Windows.Forms;

namespace PC_Config_Software.NetworkTools
{
	/// <summary>
	/// Tracks at most one flashing object at a time across the whole application, since all state
	/// is static.
	/// </summary>
	public class NetworkFunctions
	{
		public delegate void StopFlashingEventHandler(); // when the stop flashing button is clicked
		public static event StopFlashingEventHandler OnUserStopFlashing;

		static private object currentlyFlashing;
		static private FlashingDialog flashingDialog;
		static private string message;
		static private Form ownerForm;

		/// <summary>
		/// Calling again with the item already flashing toggles it off and returns null; otherwise
		/// the item becomes the one flashing and is returned.
		/// </summary>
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
				// The dialog text is stored here and read by StartFlashing, so it must be set
				// before that call.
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
				message = output.Name + " - " + output.Number;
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

		/// <summary>
		/// Subscribers to OnUserStopFlashing are told only when a dialog was open, before it is
		/// disposed.
		/// </summary>
		static private void StopFlashing()
		{
			if (currentlyFlashing != null)
			{
				if (flashingDialog != null)
				{
					if (OnUserStopFlashing != null)
						OnUserStopFlashing();

					flashingDialog.Dispose();
					flashingDialog = null;
				}

				currentlyFlashing = null;
			}
		}

		static private void StartFlashing(object flashingObject)
		{
			// Stops any previous item first, so starting a new one replaces it instead of opening
			// a second dialog.
			StopFlashing();

			currentlyFlashing = flashingObject;

			flashingDialog = new FlashingDialog();
			flashingDialog.OnUserControlButtonClicked += new FlashingDialog.ButtonClickedEventHandler(OnStopButtonClicked);

			flashingDialog.Message = message;

            NetworkConnectionForm frmNetworkConnect = new NetworkConnectionForm()
            {
                StartPosition = FormStartPosition.CenterParent,
            };
            // Runs modally, so the flashing dialog is shown only after this window closes.
            frmNetworkConnect.ShowDialog();

            flashingDialog.StartPosition = FormStartPosition.Manual;
            // Centres the dialog over the owner form; for an 800x600 owner at (100,50) and a
            // 200x100 dialog it lands at (400,300).
            flashingDialog.Location = new System.Drawing.Point(ownerForm.Location.X + (ownerForm.Width - flashingDialog.Width) / 2,
                ownerForm.Location.Y + (ownerForm.Height - flashingDialog.Height) / 2);
            flashingDialog.Show();
		}

		static private void OnStopButtonClicked(object sender, System.EventArgs e)
		{
			StopFlashing();
		}

	}
}
