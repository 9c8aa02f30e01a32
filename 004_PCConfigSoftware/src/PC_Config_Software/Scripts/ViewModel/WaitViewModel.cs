/*
 * Holds a wait step whose length is either a fixed number of seconds or a reference to a
 * controller variable, kept in a WaitModel and chosen by WaitTimeIsVariable. Wait stores decimal
 * seconds; WaitHours, WaitMinutes and WaitSeconds split it through TimeSpan, and each of their
 * setters rebuilds the total and routes it back through Wait, which raises the notifications for
 * every part. Description follows the selected mode and is refreshed when the controller's
 * variable names change. Loading reads one value attribute whose "variable" prefix picks the mode,
 * and saving writes it back in the same form.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Utility;
using System.Linq;
using System.Collections.ObjectModel;

namespace PC_Config_Software.Scripts.ViewModel
{
    public class WaitViewModel : TreeViewItemViewModel
    {
        public const string XmlNodeName = "Wait";

        /// <summary>
        /// This is the Data Model for the wait.
        /// </summary>
        private WaitModel dataModel;

        /// <summary>
        /// Initializes a new instance of the WaitViewModel class.
        /// </summary>
        public WaitViewModel(TreeViewItemViewModel parent)
            : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.Wait;
            DataModel = new WaitModel();
            // A new wait lasts one second; the Wait setter raises its notifications only if the
            // model's starting value differs.
            Wait = 1m;
            // Description looks a variable name up by position, so it is refreshed whenever the
            // controller's name list changes.
            Controller.VariableNames.CollectionChanged += VariableNames_CollectionChanged;
        }

        private void VariableNames_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Description");
        }

        /// <summary>
        /// Gets or sets the data model for this view model.
        /// </summary>
        public WaitModel DataModel
        {
            get { return dataModel; }
            set
            {
                if (value != dataModel)
                {
                    dataModel = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the description about the wait for the script.
        /// </summary>
        public string Description
        {
            get
            {
                if (!WaitTimeIsVariable)
                {
                    return "Wait for " + Conversions.FadeTimeAsString(Wait);
                }
                else
                {
                    // ValueVariableId is one-based: with names ["Speed", "Level"], id 2 shows
                    // "Level", while id 0 or 5 falls outside the list, ElementAtOrDefault returns
                    // null and "1" is shown.
                    return string.Format("Wait for Time Specified in variable {0}", Controller.VariableNames.ElementAtOrDefault(ValueVariableId-1) ?? "1");
                }
            }
        }

        public bool WaitTimeIsVariable
        {
            get
            {
                return DataModel.WaitTimeIsVariable;
            }

            set
            {
                DataModel.WaitTimeIsVariable = value;
                OnPropertyChanged("WaitTimeIsVariable");
                // XmlNodeName is "Wait", so this raises the change for the Wait property.
                OnPropertyChanged(XmlNodeName);
                OnPropertyChanged("ValueVariableId");
                OnPropertyChanged("Description");
                OnPropertyChanged(ScriptDataIsDirtyEvent);
            }
        }

        /// <summary>
        /// Gets or sets the wait for this script.
        /// </summary>
        public decimal Wait
        {
            get
            {
                return DataModel.Wait;
            }

            set
            {
                // Equal values are ignored, so a part setter that rebuilds the same total raises
                // nothing.
                if (value != DataModel.Wait)
                {
                    DataModel.Wait = value;
                    OnPropertyChanged(XmlNodeName);
                    OnPropertyChanged("WaitHours");
                    OnPropertyChanged("WaitMinutes");
                    OnPropertyChanged("WaitSeconds");
                    OnPropertyChanged("Description");
                    OnPropertyChanged(ScriptDataIsDirtyEvent);
                }
            }
        }

        public int ValueVariableId
        {
            get
            {
                return DataModel.Variable;
            }
            set
            {
                DataModel.Variable = value;
                OnPropertyChanged("ValueVariableId");
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets the Hours of the wait.
        /// </summary>
        public uint WaitHours
        {
            get
            {
                // TimeSpan splits the seconds into parts: a Wait of 3725.5 gives 1 hour, 2 minutes
                // and 5.5 seconds. Hours runs 0 to 23 with whole days kept apart, so 90000 seconds
                // shows 1 hour.
                return (uint)TimeSpan.FromSeconds((double)DataModel.Wait).Hours;
            }

            set
            {
                var time = TimeSpan.FromSeconds((double)DataModel.Wait);
                // Only the hours are replaced and the other parts, days included, are kept; the
                // constructor adds all parts into one total, so setting 30 hours on 3725.5 seconds
                // gives 108125.5, rolling into days.
                var result = new TimeSpan(time.Days, (int)value, time.Minutes, time.Seconds, time.Milliseconds);
                Wait = (decimal)result.TotalMilliseconds / new Decimal(1000);
            }
        }

        /// <summary>
        /// Gets or sets the Minutes of the wait.
        /// </summary>
        public uint WaitMinutes
        {
            get
            {
                return (uint)TimeSpan.FromSeconds((double)DataModel.Wait).Minutes;
            }

            set
            {
                var time = TimeSpan.FromSeconds((double)DataModel.Wait);
                var result = new TimeSpan(time.Days, time.Hours, (int)value, time.Seconds, time.Milliseconds);
                Wait = (decimal)result.TotalMilliseconds / new Decimal(1000);
            }
        }

        /// <summary>
        /// Gets or sets the Seconds of the wait.
        /// </summary>
        public decimal WaitSeconds
        {
            get
            {
                TimeSpan time = TimeSpan.FromSeconds((double)DataModel.Wait);
                return time.Seconds + (decimal)time.Milliseconds / new Decimal(1000);
            }

            set
            {
                // Whole seconds and the fraction are split: 5.25 gives 5 seconds and 250
                // milliseconds, so with 1 hour 2 minutes set the new Wait is 3725.25. Digits
                // beyond milliseconds are cut off by the int cast.
                var milliseconds = (value - Math.Truncate(value)) * 1000;
                var time = TimeSpan.FromSeconds((double)DataModel.Wait);
                var result = new TimeSpan(
                    time.Days,
                    time.Hours,
                    time.Minutes,
                    (int)Math.Truncate(value),
                    (int)milliseconds);
                Wait = (decimal)result.TotalMilliseconds / new Decimal(1000);
            }
        }

        public override TreeViewItemViewModel DeepCopy()
        {
            WaitViewModel copy = (WaitViewModel)MemberwiseClone();
            // Children and the model are replaced because MemberwiseClone leaves them shared with
            // the original.
            copy.Children = new ObservableCollection<TreeViewItemViewModel>();

            copy.DataModel = (WaitModel)DataModel.DeepCopy();

            foreach (TreeViewItemViewModel child in Children)
            {
                TreeViewItemViewModel copyChild = child.DeepCopy();
                copyChild.Parent = copy;
                copy.Children.Add(copyChild);
            }

            return copy;
        }

        public override bool IsValid()
        {
            return true;
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            string attribute = string.Empty;
            string badAttributeValue = string.Empty;

            try
            {
                if (xmlNode.Attributes["value"] != null)
                {
                    attribute = "value";
                    badAttributeValue = xmlNode.Attributes["value"].Value;
                    string value = xmlNode.Attributes["value"].Value;

                    // "variable3" selects variable mode with id 3; a bare "variable" leaves empty
                    // text, Convert.ToInt32 throws, and the load returns false with variable mode
                    // already switched on.
                    if (value.StartsWith("variable"))
                    {
                        WaitTimeIsVariable = true;
                        ValueVariableId = Convert.ToInt32(value.Substring("variable".Length));
                    }
                    else
                    {
                        WaitTimeIsVariable = false;
                        // Both this conversion and Wait.ToString in SaveToXml use the current
                        // culture's number format.
                        Wait = Convert.ToDecimal(xmlNode.Attributes["value"].Value);
                    }
                }

                if (xmlNode.HasChildNodes)
                {
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        LoadChildNode(childNode);
                    }
                }
            }
            catch (Exception ex)
            {
                PC_Config_Software.Utility.ErrorHandler.ErrorMessage(
                    "Error loading a script loop from the project file.  The value for "
                    + attribute + " which is set to " + badAttributeValue + " is invalid.",
                    ErrorTypes.FileError,
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    ex,
                    System.Diagnostics.TraceEventType.Error);
                return false;
            }

            return true;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            // Only the value for the current mode is written, so in variable mode the fixed Wait
            // is not saved and a load leaves whatever Wait the node already has, one second for a
            // new one. The element stays open for children and the end tag.
            writer.WriteStartElement(XmlNodeName);

            // The value is written in both modes, a Wait of zero included; only an element without
            // one loads the one-second default.
            if (WaitTimeIsVariable)
            {
                writer.WriteAttributeString("value", "variable" + ValueVariableId);
            }
            else
            {
                writer.WriteAttributeString("value", Wait.ToString());
            }
        }
    }
}
