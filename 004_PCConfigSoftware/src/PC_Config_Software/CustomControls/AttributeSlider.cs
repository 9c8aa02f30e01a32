/*
 * Shows one channel attribute (Focus, Intensity, Pan, Tilt or Zoom) of a ChannelAttributeModel on
 * a vertical trackbar, with the attribute's name above it and a scaled value with a unit below it.
 * The constructor picks the matching display range from the OutputCapabilityViewModel. If the
 * stored value lies outside that range, it resets the value in the model to the range's midpoint.
 * It then sets the trackbar limits, tick spacing, label divisor and unit suffix. After that, the
 * scroll handler writes each new trackbar value straight back into the same model field, so the
 * model passed in is edited in place.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;

namespace PC_Config_Software.CustomControls
{
    public partial class AttributeSlider : UserControl
    {
#region Private variables
        /// <summary>
        /// Chooses which model field is read in the constructor and written in the scroll handler;
        /// both switch on it.
        /// </summary>
        private readonly Constants.ChannelAttribute channelAttributeType;
        /// <summary>
        /// The model object is shared with the caller: the constructor may overwrite its value, and
        /// every scroll writes to it.
        /// </summary>
        private readonly ChannelAttributeModel channelAttribute;
        /// <summary>
        /// Divisor applied to the trackbar value for the label only, using integer division; the
        /// stored value is never divided. It stays 1 for the parameterless constructor and for Zoom
        /// without a configured range.
        /// </summary>
        private int valueMultiplier = 1;
        /// <summary>
        /// Unit suffix appended to the label text: "%" or "°".
        /// </summary>
        private string rangeType = "%";
#endregion

        /// <summary>
        /// Builds only the designer layout, so the fields keep their defaults and no model is
        /// attached.
        /// </summary>
        public AttributeSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so trackBarIntensity exists before it
        /// is configured here.
        /// </summary>
        public AttributeSlider(Constants.ChannelAttribute channelAttributeType, ChannelAttributeModel channelAttribute, OutputCapabilityViewModel outputCapability, bool displayOnly = false) : this()
        {
            this.channelAttributeType = channelAttributeType;
            this.channelAttribute = channelAttribute;

            switch(channelAttributeType)
            {
                case Constants.ChannelAttribute.Focus:
                    // Out-of-range values are moved to the midpoint by integer division; for
                    // example, with DisplayLow 0 and DisplayHigh 10000, a stored Focus of 12000
                    // becomes 5000.
                    if (channelAttribute.Focus < outputCapability.FocusRange.DisplayLow || channelAttribute.Focus > outputCapability.FocusRange.DisplayHigh)
                    {
                        channelAttribute.Focus = (outputCapability.FocusRange.DisplayHigh + outputCapability.FocusRange.DisplayLow) / 2;
                    }

                    // The limits are set before Value, and the value has already been brought into
                    // range, because a TrackBar rejects a Value outside Minimum..Maximum.
                    trackBarIntensity.Minimum = outputCapability.FocusRange.DisplayLow;
                    trackBarIntensity.Maximum = outputCapability.FocusRange.DisplayHigh;
                    trackBarIntensity.Value = channelAttribute.Focus;
                    // The label shows Value / 100, so 5000 is shown as "50%".
                    this.valueMultiplier = 100;
                    // Splits the range into five tick intervals; 0..10000 gives a tick every 2000.
                    trackBarIntensity.TickFrequency = (trackBarIntensity.Maximum - trackBarIntensity.Minimum) / 5;
                    this.rangeType = "%";
                    break;
                case Constants.ChannelAttribute.Intensity:
                    if (channelAttribute.Intensity < outputCapability.IntensityRange.DisplayLow || channelAttribute.Intensity > outputCapability.IntensityRange.DisplayHigh)
                    {
                        channelAttribute.Intensity = (outputCapability.IntensityRange.DisplayHigh + outputCapability.IntensityRange.DisplayLow) / 2;
                    }

                    trackBarIntensity.Minimum = outputCapability.IntensityRange.DisplayLow;
                    trackBarIntensity.Maximum = outputCapability.IntensityRange.DisplayHigh;
                    trackBarIntensity.Value = channelAttribute.Intensity;
                    // Intensity uses a divisor of 1000, so a value of 50000 is shown as "50%".
                    this.valueMultiplier = 1000;
                    trackBarIntensity.TickFrequency = (trackBarIntensity.Maximum - trackBarIntensity.Minimum) / 5;
                    this.rangeType = "%";
                    break;
                case Constants.ChannelAttribute.Pan:
                    if (channelAttribute.Pan < outputCapability.PanRange.DisplayLow || channelAttribute.Pan > outputCapability.PanRange.DisplayHigh)
                    {
                        channelAttribute.Pan = (outputCapability.PanRange.DisplayHigh + outputCapability.PanRange.DisplayLow) / 2;
                    }

                    trackBarIntensity.Minimum = outputCapability.PanRange.DisplayLow;
                    trackBarIntensity.Maximum = outputCapability.PanRange.DisplayHigh;
                    trackBarIntensity.Value = channelAttribute.Pan;
                    // Pan uses a divisor of 50, so 9000 is shown as "180°".
                    this.valueMultiplier = 50;
                    trackBarIntensity.TickFrequency = (trackBarIntensity.Maximum - trackBarIntensity.Minimum) / 5;
                    this.rangeType = "°";
                    break;
                case Constants.ChannelAttribute.Tilt:
                    if (channelAttribute.Tilt < outputCapability.TiltRange.DisplayLow || channelAttribute.Tilt > outputCapability.TiltRange.DisplayHigh)
                    {
                        channelAttribute.Tilt = (outputCapability.TiltRange.DisplayHigh + outputCapability.TiltRange.DisplayLow) / 2;
                    }

                    trackBarIntensity.Minimum = outputCapability.TiltRange.DisplayLow;
                    trackBarIntensity.Maximum = outputCapability.TiltRange.DisplayHigh;
                    trackBarIntensity.Value = channelAttribute.Tilt;
                    this.valueMultiplier = 100;
                    trackBarIntensity.TickFrequency = (trackBarIntensity.Maximum - trackBarIntensity.Minimum) / 5;
                    this.rangeType = "°";
                    break;
                case Constants.ChannelAttribute.Zoom:
                    // Without a range, the trackbar keeps its designer range of 0..100 and its
                    // starting value. The divisor stays 1 and the suffix stays "%", and the
                    // model's Zoom value is left alone until the user scrolls.
                    if (outputCapability.ZoomRange != null) //Zoom Range not specified in configuration file
                    {
                        if (channelAttribute.Zoom < outputCapability.ZoomRange.DisplayLow || channelAttribute.Zoom > outputCapability.ZoomRange.DisplayHigh)
                        {
                            channelAttribute.Zoom = (outputCapability.ZoomRange.DisplayHigh + outputCapability.ZoomRange.DisplayLow) / 2;
                        }

                        trackBarIntensity.Minimum = outputCapability.ZoomRange.DisplayLow;
                        trackBarIntensity.Maximum = outputCapability.ZoomRange.DisplayHigh;
                        trackBarIntensity.Value = channelAttribute.Zoom;
                        this.valueMultiplier = 100;
                        trackBarIntensity.TickFrequency = (trackBarIntensity.Maximum - trackBarIntensity.Minimum) / 5;
                        this.rangeType = "%";
                    }
                    break;
                default:
                    // Returns before the enable, name and label steps, so the control keeps its
                    // designer texts "ChanName" and "50%".
                    ErrorHandler.ErrorMessage("Invalid channel enum passed (" + channelAttribute.ToString() + ")", ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name);
                    return;
            }

            // In display-only mode, the trackbar shows the value but cannot be moved.
            trackBarIntensity.Enabled = !displayOnly;
            // The name label shows the enum member name, such as "Pan".
            labelName.Text = channelAttributeType.ToString();
            // Integer division truncates, so 5999 with a divisor of 100 is shown as "59%".
            labelIntensity.Text = (trackBarIntensity.Value / this.valueMultiplier) + this.rangeType;
        }

        /// <summary>
        /// Runs when the user moves the trackbar. It recomputes the label with the same formula as
        /// the constructor and copies the raw value into the matching model field. The trackbar
        /// limits keep the value inside the display range.
        /// </summary>
        private void TrackBarIntensity_Scroll(object sender, EventArgs e)
        {
            labelIntensity.Text = (trackBarIntensity.Value / this.valueMultiplier) + this.rangeType;

            switch(channelAttributeType)
            {
                case Constants.ChannelAttribute.Focus:
                    channelAttribute.Focus = trackBarIntensity.Value;
                    break;
                case Constants.ChannelAttribute.Intensity:
                    channelAttribute.Intensity = trackBarIntensity.Value;
                    break;
                case Constants.ChannelAttribute.Pan:
                    channelAttribute.Pan = trackBarIntensity.Value;
                    break;
                case Constants.ChannelAttribute.Tilt:
                    channelAttribute.Tilt = trackBarIntensity.Value;
                    break;
                case Constants.ChannelAttribute.Zoom:
                    channelAttribute.Zoom = trackBarIntensity.Value;
                    break;
                default:
                    // Reports the same error as the constructor; the label has already been
                    // updated by this point.
                    ErrorHandler.ErrorMessage("Invalid channel enum passed (" + channelAttribute.ToString() + ")", ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name);
                    break;
            }
        }
    }
}
