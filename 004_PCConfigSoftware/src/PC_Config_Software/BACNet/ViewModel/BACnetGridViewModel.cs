using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core;
using GalaSoft.MvvmLight;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using PC_Config_Software.Room;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BACNet.ViewModel
{
    /// <summary>
    /// The BACnet page: the BACnet map of the chosen network's controller (each network's master
    /// serves its own map, BACMAP.bin), with the add-map panel for that network.
    /// </summary>
    public class BACnetGridViewModel : ViewModelBase
    {
        private FrescoModel currentFresco;
        private AddBACnetMapViewModel addMap;

        public BACnetGridViewModel(SystemDataModel systemData)
        {
            SystemData = systemData;
            SystemData.BACNet.Collection.CollectionChanged += (o, e) => RaisePropertyChanged(nameof(Maps));
            SystemData.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName != MainDocumentClass.EventAllDataUpdated && e.PropertyName != Constants.EventHardwareTreeUpdated && e.PropertyName != Constants.EventHardwareControllerChanged) return;
                RaisePropertyChanged(nameof(Frescos));
                CurrentFresco = Frescos.Contains(CurrentFresco) ? CurrentFresco : Frescos.FirstOrDefault();
            };
            CurrentFresco = Frescos.FirstOrDefault();
        }

        public SystemDataModel SystemData { get; }

        /// <summary>The map types with their descriptions, for the map type lists.</summary>
        public IEnumerable<KeyValuePair<FrescoFileUtilities.FirmwareMapType, string>> MapTypes { get; } = Enum.GetValues(typeof(FrescoFileUtilities.FirmwareMapType))
            .Cast<FrescoFileUtilities.FirmwareMapType>().Select(t => new KeyValuePair<FrescoFileUtilities.FirmwareMapType, string>(t, EnumUtils.GetDescription(t))).ToList();

        /// <summary>The master controller of each network.</summary>
        public IEnumerable<FrescoModel> Frescos => SystemData.HardwareNodes.Collection.Select(n => n.DataObject).OfType<FrescoModel>().ToList();

        public FrescoModel CurrentFresco
        {
            get => currentFresco;
            set
            {
                currentFresco = value;
                AddMap = value == null ? null : new AddBACnetMapViewModel(SystemData, value.NetworkId);
                RaisePropertyChanged(nameof(Maps));
                RaisePropertyChanged();
            }
        }

        /// <summary>The maps of the current network.</summary>
        public List<BACNetViewModel> Maps => SystemData.BACNet.Collection.Where(m => m.NetworkId == CurrentFresco?.NetworkId).ToList();

        /// <summary>Its Add puts the new map in the project, with a free instance of its BACnet object type.</summary>
        public AddBACnetMapViewModel AddMap
        {
            get => addMap;
            private set
            {
                if (addMap != null) addMap.PropertyChanged -= AddMap_PropertyChanged;
                addMap = value;
                if (addMap != null)
                {
                    addMap.PropertyChanged += AddMap_PropertyChanged;
                    FirstObjectType();
                }
                RaisePropertyChanged();
            }
        }

        private void AddMap_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AddBACnetMapViewModel.FirmwareMapType)) FirstObjectType();
            if (e.PropertyName == nameof(AddBACnetMapViewModel.BACNetViewModel)) Add(addMap.BACNetViewModel);
        }

        /// <summary>The object type stays one that the map type takes.</summary>
        private void FirstObjectType()
        {
            if (addMap.AvailableObjectTypes.All(t => t.Key != addMap.FirmwareObjType)) addMap.FirmwareObjType = addMap.AvailableObjectTypes.First().Key;
        }

        private void Add(BACNetViewModel map)
        {
            SystemData.BACNet.Collection.Add(map);
            SystemData.BACNet.ValidateAndCorrectObjectInstances(map);
        }

        /// <summary>Maps each scene of the room that the network does not map yet to a scene activation.</summary>
        public void AddScenes(RoomModel room)
        {
            foreach (var scene in room.Scenes.Collection)
            {
                var map = new BACNetViewModel(SystemData) { NetworkId = CurrentFresco.NetworkId, ObjectType = FirmwareObjType.OBJ_TYPE_SCENE, MapType = FrescoFileUtilities.FirmwareMapType.SceneActivation, RoomId = room.Id, SceneId = scene.Id };
                if (!SystemData.BACNet.Exists(map)) Add(map);
            }
        }
    }
}
