/*
 * Pairs a download's long address and firmware file with its inherited cancellation state.
 */
namespace FrescoService.Legacy
{
    public class PanelDownloadTaskState : TaskState
    {
        public string LongAddress { get; set; }
        public FileS19 FirmwareFile { get; set; }
    }
}
