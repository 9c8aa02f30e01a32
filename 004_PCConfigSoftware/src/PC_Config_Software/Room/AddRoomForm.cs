using System;
using System.Linq;
using System.Windows.Forms;
using FrescoUI.Utility;
using PC_Config_Software.App;
using PC_Config_Software.Shared.SelectRoom;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Room
{
    /// <summary>
    /// Adds a room to the project's first area, as the Rooms page does: the room number and name are
    /// chosen in SelectRoomView among the numbers not yet used. OK gives the new room's RoomId.
    /// </summary>
    public class AddRoomForm : IDisposable
    {
        private readonly MainDocumentClass mainDocument;

        public AddRoomForm(MainDocumentClass document)
        {
            mainDocument = document;
        }

        public uint RoomId { get; private set; }

        public DialogResult ShowDialog()
        {
            var area = mainDocument.SystemData.Areas[0];
            var chosen = new SelectRoomView(new SelectRoomViewModel(FirmwareObjType.OBJ_TYPE_ROOM, 0u, area.RoomCollection.Select(r => r.Id)))
                .ShowDialog(v => v.Model, AppWindow.MainApp);
            if (chosen == null) return DialogResult.Cancel;

            area.AddRoom(new RoomModel(chosen.RoomId) { Name = chosen.RoomName });
            mainDocument.Dirty = true;
            RoomId = chosen.RoomId;
            return DialogResult.OK;
        }

        public void Dispose()
        {
        }
    }
}
