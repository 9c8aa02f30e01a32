/*
 * Backs a dialog that edits many selected scene-channel grid cells at once. The constructor copies
 * the selected cells and turns on a Has flag for each column header found among them, so the view
 * can show only the matching editors. The user then sets one shared value per column, picking a
 * color through the document's modal color selector. ExecuteSave walks the copied cells again and
 * writes each value into the cell's row view model, chosen by the same header text. Until save
 * runs, the values live only in this object.
 */
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Drawing.Color;
using LogManager = NLog.LogManager;

namespace PC_Config_Software.Scene.ViewModel
{
	public class SceneChannelMassChangeViewModel : ViewModelBase
	{
		/// <summary>
		/// Logging
		/// </summary>
		private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

		#region Fields

		private DelegateCommand changeColorCommand;

		/// <summary>
		/// Private copy of the caller's list, filled in the constructor, so later changes to the
		/// caller's list do not change which cells ExecuteSave writes.
		/// </summary>
		private readonly IList<DataGridCellInfo> selectedCells;

		private readonly global::PC_Config_Software.App.MainDocumentClass mainDocument;

		/// <summary>
		/// Each Has flag means at least one selected cell lies in that column. Each value field is
		/// the single value written to every such cell. Values start at 0, false and an empty
		/// color, and ExecuteSave writes whatever is held, whether or not the user edited it.
		/// </summary>
		private bool hasIntensity;
		private int intensity;

		private bool hasColor;
		private Color color;

		private bool hasPan;
		private int pan;

		private bool hasTilt;
		private int tilt;

		private bool hasZoom;
		private int zoom;

		private bool hasFocus;
		private int focus;

		private bool hasColorTemp;
		private int colorTemp;

		private bool hasDeltaUV;
		private int deltaUV;

		private bool hasIncluded;

		private bool included;

		private DelegateCommand saveCommand;

		#endregion //Fields

		#region CONSTRUCTOR

		public SceneChannelMassChangeViewModel(IList<DataGridCellInfo> selectedCells, global::PC_Config_Software.App.MainDocumentClass mainDocument)
		{
			// A fresh list is built rather than keeping the caller's reference; the loop below
			// fills it element by element.
			this.selectedCells = new List<DataGridCellInfo>();

			this.mainDocument = mainDocument;
			
			// Several cells in one column just set the same flag again, and the setter's equality
			// check keeps that to one change notification.
			for (int i = 0; i < selectedCells.Count; i++)
			{
				this.selectedCells.Add(selectedCells[i]);

				DataGridCellInfo currCell = this.selectedCells[i];

				// The column header text is the key here and in ExecuteSave, so renaming a grid
				// column breaks both. "Shade Level" shows the intensity editor, since ExecuteSave
				// writes Intensity to those cells.
				switch (currCell.Column.Header.ToString())
				{
					case "Shade Level":
					case "Intensity":
						HasIntensity = true;
						break;
					case "Color (R,G,B)":
						HasColor = true;
						break;
					case "Pan":
						HasPan = true;
						break;
					case "Tilt":
						HasTilt = true;
						break;
					case "Zoom":
						HasZoom = true;
						break;
					case "Focus":
						HasFocus = true;
						break;
					case "Color Temp":
						HasColorTemp = true;
						break;
					case "Delta UV":
						HasDeltaUV = true;
						break;
					case "Include":
						HasIncluded = true;
						break;
				}
			}
		}

		#endregion  //CONSTRUCTOR

		/// <summary>
		/// Created on first read and cached, so every binding gets the same command instance.
		/// </summary>
		public ICommand SaveCommand
		{
			get
			{
				if (saveCommand == null)
				{
					saveCommand = new DelegateCommand(ExecuteSave, CanExecuteSave);
				}

				return saveCommand;
			}
		}

		#region Properties
		public bool HasIntensity
		{
			get { return hasIntensity; }
			set
			{
				if (hasIntensity == value)
				{
					return;
				}

				hasIntensity = value;
				RaisePropertyChanged(() => HasIntensity);
			}
		}

		public int Intensity
		{
			get { return intensity; }
			set
			{
				if (intensity == value)
				{
					return;
				}

				intensity = value;
				// Every value setter also raises a change for SaveCommand by name, so bindings on
				// the command are refreshed whenever any shared value changes.
				RaisePropertyChanged("SaveCommand");
				RaisePropertyChanged(() => Intensity);
			}
		}

		public bool HasColor
		{
			get { return hasColor; }
			set
			{
				if (hasColor == value)
				{
					return;
				}

				hasColor = value;
				RaisePropertyChanged(() => HasColor);
			}
		}

		public Color Color
		{
			get { return color; }
			set
			{
				if (color == value)
				{
					return;
				}

				// MyColor and ContrastColor are computed from Color on each read, so they are
				// refreshed here along with it.
				color = value;
				RaisePropertyChanged("SaveCommand");
				RaisePropertyChanged(() => Color);
				RaisePropertyChanged(() => MyColor);
				RaisePropertyChanged(() => ContrastColor);
			}
		}

		public SolidColorBrush MyColor
		{
			get
			{
				// Alpha is forced to 255, so the swatch is always opaque. For example, the initial
				// empty color has R, G and B all 0 and gives an opaque black brush.
				System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(255, Color.R, Color.G, Color.B);

				return new SolidColorBrush(color);
			}
		}

		public SolidColorBrush ContrastColor
		{
			get
			{
				// A perceived brightness of 130 or less gives white, and anything above gives
				// black, so text drawn on the swatch stays readable.
				return PC_Config_Software.Utility.ScreenUtils.PerceivedBrightness(Color) <= 130 ? Brushes.White : Brushes.Black;
			}
		}

		public bool HasPan
		{
			get { return hasPan; }
			set
			{
				if (hasPan == value)
				{
					return;
				}

				hasPan = value;
				RaisePropertyChanged(() => HasPan);
			}
		}

		public int Pan
		{
			get { return pan; }
			set
			{
				if (pan == value)
				{
					return;
				}

				pan = value;
				RaisePropertyChanged("SaveCommand");
				RaisePropertyChanged(() => Pan);
			}
		}

		public bool HasTilt
		{
			get { return hasTilt; }
			set
			{
				if (hasTilt == value)
				{
					return;
				}

				hasTilt = value;
				RaisePropertyChanged(() => HasTilt);
			}
		}

		public int Tilt
		{
			get { return tilt; }
			set
			{
				if (tilt == value)
				{
					return;
				}

				tilt = value;
				RaisePropertyChanged("SaveCommand");
				RaisePropertyChanged(() => Tilt);
			}
		}

		public bool HasZoom
		{
			get { return hasZoom; }
			set
			{
				if (hasZoom == value)
				{
					return;
				}

				hasZoom = value;
				RaisePropertyChanged(() => HasZoom);
			}
		}

		public int Zoom
		{
			get { return zoom; }
			set
			{
				if (zoom == value)
				{
					return;
				}

				zoom = value;
				RaisePropertyChanged("SaveCommand");
				RaisePropertyChanged(() => Zoom);
			}
		}

		public bool HasFocus
		{
			get { return hasFocus; }
			set
			{
				if (hasFocus == value)
				{
					return;
				}

				hasFocus = value;
				RaisePropertyChanged(() => HasFocus);
			}
		}

		public int Focus
		{
			get { return focus; }
			set
			{
				if (focus == value)
				{
					return;
				}

				focus = value;
				RaisePropertyChanged("SaveCommand");
				RaisePropertyChanged(() => Focus);
			}
		}

		public bool HasColorTemp
		{
			get { return hasColorTemp; }
			set
			{
				if (hasColorTemp == value)
				{
					return;
				}

				hasColorTemp = value;
				RaisePropertyChanged(() => HasColorTemp);
			}
		}

		public int ColorTemp
		{
			get { return colorTemp; }
			set
			{
				if (colorTemp == value)
				{
					return;
				}

				colorTemp = value;
				RaisePropertyChanged("SaveCommand");
				RaisePropertyChanged(() => ColorTemp);
			}
		}

		public bool HasDeltaUV
		{
			get { return hasDeltaUV; }
			set
			{
				if (hasDeltaUV == value)
				{
					return;
				}

				hasDeltaUV = value;
				RaisePropertyChanged(() => HasDeltaUV);
			}
		}

		public int DeltaUV
		{
			get { return deltaUV; }
			set
			{
				if (deltaUV == value)
				{
					return;
				}

				deltaUV = value;
				RaisePropertyChanged("SaveCommand");
				RaisePropertyChanged(() => DeltaUV);
			}
		}

		public bool HasIncluded
		{
			get { return hasIncluded; }
			set
			{
				if (hasIncluded == value)
				{
					return;
				}

				hasIncluded = value;
				RaisePropertyChanged(() => HasIncluded);
			}
		}

		public bool Included
		{
			get { return included; }
			set
			{
				if (included == value)
				{
					return;
				}

				included = value;
				RaisePropertyChanged("SaveCommand");
				RaisePropertyChanged(() => Included);
			}
		}

		public global::PC_Config_Software.App.SystemDataModel SystemData
		{
			get
			{
				return mainDocument.SystemData;
			}
		}

		#endregion Properties
		
		#region ChangeColorCommand

		/// <summary>
		/// Lazily created once, like SaveCommand.
		/// </summary>
		public ICommand ChangeColorCommand
		{
			get
			{
				if (changeColorCommand == null)
				{
					changeColorCommand = new DelegateCommand(ExecuteChangeColor, CanExecuteChangeColor);
				}

				return changeColorCommand;
			}
		}
		#endregion //ChangeColorCommand

		private bool CanExecuteSave(object obj)
		{
			return true;
		}

		private void ExecuteSave(object obj)
		{
			// Each cell's Item must be a SceneChannelViewModel, or the cast throws. Cells whose
			// header matches no case are left untouched. A row selected in two columns gets both
			// values written, one per cell.
			for (int i = 0; i < selectedCells.Count; i++)
			{
				SceneChannelViewModel currSceneChannelViewModel = (SceneChannelViewModel)selectedCells[i].Item;

				switch (selectedCells[i].Column.Header.ToString())
				{
					case "Shade Level":
						currSceneChannelViewModel.Intensity = Intensity;
						break;
					case "Intensity":
						currSceneChannelViewModel.Intensity = Intensity;
						break;
					case "Color (R,G,B)":
						currSceneChannelViewModel.WinFormColor = Color;
						break;
					case "Pan":
						currSceneChannelViewModel.Pan = Pan;
						break;
					case "Tilt":
						currSceneChannelViewModel.Tilt = Tilt;
						break;
					case "Zoom":
						currSceneChannelViewModel.Zoom = Zoom;
						break;
					case "Focus":
						currSceneChannelViewModel.Focus = Focus;
						break;
					case "Color Temp":
						currSceneChannelViewModel.ColorTempWithEvent = ColorTemp;
						break;
					case "Delta UV":
						currSceneChannelViewModel.DeltaUV = DeltaUV;
						break;
					case "Include":
						currSceneChannelViewModel.Include = Included;
						break;
				}
			}
		}
		
		private bool CanExecuteChangeColor(object obj)
		{
			return true;
		}

		private void ExecuteChangeColor(object obj)
		{
			// ShowDialog blocks until the selector is closed. TopMost set beforehand keeps it
			// above other windows, and afterwards it is hidden again.
			mainDocument.ColorSelector.Activate();
			mainDocument.ColorSelector.TopMost = true;
			mainDocument.ColorSelector.ShowDialog();
			mainDocument.ColorSelector.Visible = false;

			if (!mainDocument.ColorSelector.withColor())
			{
				return; //if color wasn't selected, don't update
			}

			try
			{
				// The channels are read from the selector's returned color. Any exception while
				// reading or building the color is logged as a warning rather than passed up to
				// the command's caller.
				Color = Color.FromArgb(mainDocument.ColorSelector.returnColor().red, mainDocument.ColorSelector.returnColor().green, mainDocument.ColorSelector.returnColor().blue);
				RaisePropertyChanged("ColorAsString");
				RaisePropertyChanged(() => ContrastColor);

			}
			catch (Exception exception)
			{
				Log.Warn(exception, exception.Message);
			}
		}
	}
}
