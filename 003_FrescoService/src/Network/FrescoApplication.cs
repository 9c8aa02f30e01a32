using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.Security;
using FrescoService.Data;
using FrescoService.Legacy;
using FrescoService.Services;
using FrescoService.Utility;
using LanguageExt;
using NLog;

namespace FrescoService.Network
{
    /// <summary>
    /// Client for lighting controllers over an IpSession. It holds two families of calls. The older
    /// Fs* commands are sent with LegacySend or Singlecast. The Zenrotro* commands are sent with
    /// ZenrotroSend, mostly through the object/property model. Incoming packets reach
    /// ApplicationHandler, which turns replies into Discovery and ApplicationMessage events.
    /// </summary>
    public sealed class FrescoApplication : IDisposable
    {
        #region Events

        public event EventHandler<IpPacketEventArgs> MessageSent;
        public event EventHandler<IpPacketEventArgs> MessageReceived;
        public event EventHandler<DiscoveryEventArgs> Discovery;
        public event EventHandler<DiscoveryCompleteEventArgs> DiscoveryComplete;
        public event EventHandler<ApplicationEventArgs> ApplicationMessage;

        #endregion

        #region Properties

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Source address stamped into every outgoing request. WhoIsAllAsync sets it to the managed
        /// thread id, so it need not be a fixed value.
        /// </summary>
        public uint LocalComputerId { get; set; }

        public IpLink IpLink { get; private set; }
        public IpSession Session { get; }

        #endregion

        #region Constructors

        /// <summary>
        ///     Startup a new network connection to a controller
        /// </summary>
        public FrescoApplication(
            uint localSerialAddress = 1,
            IpLink link = null,
            PassphraseCache cache = null,
            Guid? projectId = null,
            IEnumerable<IpConnection> connections = null)
        {
            // The id must be set before the session is built, because IpSession takes it at
            // construction.
            LocalComputerId = localSerialAddress;

            Session = new IpSession(LocalComputerId, cache, projectId);
            Session.Sent += (s, e) => MessageSent?.Invoke(this, e);
            Session.Received += (s, e) => MessageReceived?.Invoke(this, e);

            // Known connections are registered before the handler is hooked and before the link
            // opens, so addressed sends to them work at once.
            if (connections != null)
            {
                foreach (var connection in connections)
                {
                    Session.Add(connection);
                }
            }

            // The handler is attached before Open so that no reply arriving right after the link
            // opens is lost.
            Session.Handle += ApplicationHandler;

            if (link != null)
            {
                // Open is the obsolete path, but the constructor still routes through it so that
                // IpLink and the session stay in step.
                Open(link);
            }
        }

        #endregion

        #region Connection
        [System.Obsolete("Initialize with constructor instead")]
        public void Open(IpLink link)
        {
            // A null link is ignored rather than replacing the current one, so IpLink keeps its
            // last non-null value.
            if (link != null)
            {
                IpLink = link;
                Session.Open(link);
            }
        }

        public void Close()
        {
            // The handler is detached first so that no event fires while the session shuts down.
            Session.Handle -= ApplicationHandler;
            Session.Close();
        }

        #endregion

        #region Subscribe

        public bool Subscribe(uint controlleraddress, byte objtype, ulong objid)
        {
            Log.Trace("Subscribing to property changes...");

            var sdata = ZenrotroProtocol.Subscribe(LocalComputerId, controlleraddress, objtype, objid, 0xFFFF);

            // Any reply counts as success; the response packet is discarded. The same applies to
            // Unsubscribe.
            if (!Session.ZenrotroSend(controlleraddress, sdata, out var _, timeout: 1000, retries: 3))
            {
                Log.Warn($"Failed to subscribe to object type {objtype} with object id {objid} on controller {controlleraddress:X8}");
                return false;
            }

            Log.Trace(
                $"Successfully subscribed to object type {objtype} with object id {objid} on controller {controlleraddress:X8}");
            return true;
        }

        public bool Unsubscribe(uint controlleraddress, byte objtype, ulong objid)
        {
            Log.Trace("Unsubscribing from property changes...");

            var usdata = ZenrotroProtocol.Unsubscribe(LocalComputerId, controlleraddress, objtype, objid);

            if (!Session.ZenrotroSend(controlleraddress, usdata, out var _, timeout: 1000, retries: 3))
            {
                Log.Warn($"Failed to unsubscribe to object type {objtype} with object id {objid} on controller {controlleraddress:X8}");
                return false;
            }

            Log.Trace($"Successfully unsubscribe to object type {objtype} with object id {objid} on controller {controlleraddress:X8}");
            return true;
        }

        #endregion

        #region Clock

        /// <summary>
        ///     Set the controllers clock
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="month">
        ///     The month to set the clock to
        /// </param>
        /// <param name="day">
        ///     The day to set the clock to
        /// </param>
        /// <param name="year">
        ///     The year to set the clock to
        /// </param>
        /// <param name="hour">
        ///     The hour to set the clock to
        /// </param>
        /// <param name="minute">
        ///     The minute to set the clock to
        /// </param>
        /// <param name="second">
        ///     The second to set the clock to
        /// </param>
        [System.Obsolete]
        public bool ClockSet(uint controlleraddress, byte month, byte day, ushort year, byte hour, byte minute,
            byte second)
        {
            Log.Trace("Setting clock...");

            var data = FsProtocol.ClockSet(LocalComputerId, month, day, year, hour, minute, second);

            // The call waits for a reply (1 s timeout, 3 retries), unlike the test commands below,
            // which are fire-and-forget Singlecast sends.
            if (!Session.LegacySend(controlleraddress, data, out var _, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"Failed to set clock month: {month}, day: {day}, year: {year}, hour: {hour}, minute: {minute}, and seconds: {second} on controller {controlleraddress:X8}");
                return false;
            }

            Log.Trace(
                $"Successfully set clock month: {month}, day: {day}, year: {year}, hour: {hour}, minute: {minute}, and seconds: {second} on controller {controlleraddress:X8}");
            return true;
        }

        /// <summary>
        ///     Get the controller's clock
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="month">
        ///     The month of the clock decoded from the returned packet is returned in this parameter
        /// </param>
        /// <param name="day">
        ///     The day of the clock decoded from the packet is returned in this parameter
        /// </param>
        /// <param name="year">
        ///     The year of the clock decoded from the packet is returned in this parameter
        /// </param>
        /// <param name="hour">
        ///     The hour of the clock decoded from the packet is returned in this parameter
        /// </param>
        /// <param name="minute">
        ///     The minute of the clock decoded from the packet is returned in this parameter
        /// </param>
        /// <param name="second">
        ///     The second of the clock decoded from the packet is returned in this parameter
        /// </param>
        [System.Obsolete]
        public bool ClockGet(uint controlleraddress, ref byte month, ref byte day, ref ushort year, ref byte hour,
            ref byte minute, ref byte second)
        {
            Log.Trace("Retrieving clock...");

            var data = FsProtocol.ClockGet(LocalComputerId);

            if (!Session.LegacySend(controlleraddress, data, out var packet, timeout: 1000, retries: 3))
            {
                Log.Warn($"Failed to retrieve clock time from controller {controlleraddress:X8}");
                return false;
            }

            // The fields are decoded into the caller's refs only after a reply arrives. On failure
            // the refs keep whatever the caller passed in.
            FsProtocol.ClockReportDecode(packet.Data, ref month, ref day, ref year, ref hour, ref minute, ref second);

            Log.Trace(
                $"Successfully retrieved clock month: {month}, day: {day}, year: {year}, hour: {hour}, minute: {minute}, second: {second} from controller {controlleraddress:X8}");
            return true;
        }

        #endregion

        #region Test & Diagnostics

        /// <summary>
        ///     Turns the bluetooth on
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        [System.Obsolete]
        public bool BluetoothOn(uint controlleraddress)
        {
            Log.Trace("Turning on bluetooth...");

            var data = FsProtocol.TestSet(LocalComputerId, (byte)CMDS.CMD_BLUETOOTH, new byte[] { });

            // Singlecast waits for no reply, so true only means the packet was handed to the
            // session, not that the controller acted on it.
            if (!Session.Singlecast(controlleraddress, data))
            {
                Log.Warn($"Failed to turn on bluetooth on controller {controlleraddress:X8}");
                return false;
            }

            Log.Trace($"Successfully turned on bluetooth on controller {controlleraddress:X8}");
            return true;
        }

        /// <summary>
        ///     Turns the audio on
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        [System.Obsolete]
        public bool AudioOn(uint controlleraddress)
        {
            Log.Trace("Turning on audio...");

            var data = FsProtocol.TestSet(LocalComputerId, (byte)CMDS.CMD_AUDIO, new byte[] { });

            if (!Session.Singlecast(controlleraddress, data))
            {
                Log.Warn($"Failed to turn on audio on controller {controlleraddress:X8}");
                return false;
            }

            Log.Trace($"Successfully turned on audio on controller {controlleraddress:X8}");
            return true;
        }

        /// <summary>
        ///     Gets the proximity settings from the controller
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom to request the proximity settings
        /// </param>
        /// <param name="reading">
        ///     Returns the proximity setting in this reference parameter
        /// </param>
        [System.Obsolete]
        public bool ProximityGet(uint controlleraddress, ref ushort reading)
        {
            var testData = new byte[] { };

            Log.Trace("Getting the proximity setting...");
            if (!TestGet(controlleraddress, (byte)CMDS.CMD_PROXIMITY, ref testData))
            {
                Log.Warn($"Failed to retrieve the proximity setting from controller {controlleraddress:X8}");
                return false;
            }

            // Reads the first two bytes of the test reply in host byte order. For example, bytes
            // 0x10,0x27 give 10000 on a little-endian machine. The reply must carry at least two
            // bytes.
            reading = BitConverter.ToUInt16(new[] { testData[0], testData[1] }, 0);

            Log.Trace($"Successfully retrieved the proximity setting {reading} from controller {controlleraddress:X8}");
            return true;
        }

        /// <summary>
        ///     TestSet is used to run one of the device's diagnostic features. Before running a diagnostic, the controller will
        ///     double check that the supplied test id is valid and check if device has a connection to a dongle that is required.
        ///     Additionally, controls can get blocked from running the diagnostic because another feature on the controller is
        ///     already running or if the controller failed to reserve the particular fContexts hardware.(This is why there's a
        ///     diagnostic status flag sent back in the report packet)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="testid">
        ///     the id of the test being requested
        /// </param>
        /// <param name="testdata">
        ///     the associate data with the test id being requested
        /// </param>
        [System.Obsolete]
        public bool TestSet(uint controlleraddress, byte testid, byte[] testdata)
        {
            Log.Trace("Setting test data...");

            var data = FsProtocol.TestSet(LocalComputerId, testid, testdata);

            if (!Session.Singlecast(controlleraddress, data))
            {
                Log.Warn($"Failed to set test data on controller {controlleraddress:X8} with test id {testid}");
                return false;
            }

            Log.Trace($"Successfully set test data {testdata} on controller {controlleraddress:X8} with test id {testid}");
            return true;
        }

        /// <summary>
        ///     TestGet is used to run one of the device's diagnostic features. Before running a diagnostic, the controller will
        ///     double check that the supplied test id is valid and check if device has a connection to a dongle that is required.
        ///     Additionally, controls can get blocked from running the diagnostic because another feature on the controller is
        ///     already running or if the controller failed to reserve the particular fContexts hardware. (This is why there's a
        ///     diagnostic status flag sent back in the report packet)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="testid">
        ///     The id of the test being requested
        /// </param>
        /// <param name="testdata">
        ///     The associate data with the test id being requested
        /// </param>
        [System.Obsolete]
        public bool TestGet(uint controlleraddress, byte testid, ref byte[] testdata)
        {
            byte status = 0;

            Log.Trace("Getting test data...");

            // The current contents of testdata go out with the request and are then overwritten by
            // the decoded reply.
            var data = FsProtocol.TestGet(LocalComputerId, testid, testdata);

            if (!Session.LegacySend(controlleraddress, data, out var packet, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"Failed to retrieve test data from controller {controlleraddress:X8} with test id {testid}");
                return false;
            }

            // The diagnostic status byte is decoded but not surfaced. A reply counts as success
            // whatever that status says.
            FsProtocol.TestReportDecode(packet.Data, ref status, ref testdata);

            Log.Trace(
                $"Successfully retrieved test data {testdata} from controller {controlleraddress:X8} with test id {testid}");
            return true;
        }

        #endregion

        #region Controller

        /// <summary>
        ///     Retrieve a controller's properties (Used by classic software)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="propertyid">
        ///     The id of the property that is being requested
        /// </param>
        /// <param name="propertydata">
        ///     Returns the property's data in this reference parameter
        /// </param>
        [System.Obsolete]
        public bool ControllerPropertyGet(uint controlleraddress, PropertyType propertyid, ref byte[] propertydata)
        {
            byte status = 0;

            Log.Trace("Getting controller property value...");

            var data = FsProtocol.ControllerPropertyGet(LocalComputerId, propertyid);

            if (!Session.LegacySend(controlleraddress, data, out var packet, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"Failed to retrieve property data from controller {controlleraddress:X8} for property id {propertyid}");
                return false;
            }

            // The status byte is decoded but not checked, so any reply counts as success.
            FsProtocol.PropertyReportDecode(packet.Data, ref status, ref propertydata);

            Log.Trace(
                $"Successfully retrieved property data {propertydata} from controller {controlleraddress:X8} for property id {propertyid}");
            return true;
        }

        /// <summary>
        ///     Retrieve a controller's property (used by classic software)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="propertyid">
        ///     The id of the property that is being requested
        /// </param>
        /// <param name="propertydata">
        ///     Returns the property's data in this reference parameter
        /// </param>
        [System.Obsolete]
        public bool ControllerPropertyGet(uint controlleraddress, PropertyType propertyid, ref string propertydata)
        {
            byte[] propdata = null;

            Log.Trace("Getting controller property value...");

            if (!ControllerPropertyGet(controlleraddress, propertyid, ref propdata))
            {
                Log.Warn(
                    $"Failed to retrieve property data from controller {controlleraddress:X8} for property id {propertyid}");
                return false;
            }

            // The last byte, the string terminator, is dropped before decoding. The call therefore
            // needs at least one byte back; an empty reply would give a negative length.
            propertydata = Encoding.ASCII.GetString(propdata, 0, (propdata.Length - 1));

            Log.Trace(
                $"Successfully retrieved property data {propertydata} from controller {controlleraddress:X8} for property id{propertyid}");
            return true;
        }

        /// <summary>
        ///     Retrieve firmware version (used by classic software)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="appversion">
        ///     Return the application version in this parameter
        /// </param>
        /// <param name="bootversion">
        ///     Returns the boot version in this parameter
        /// </param>
        /// <param name="protoversion">
        ///     Returns the protocol version
        /// </param>
        [System.Obsolete]
        public bool Version(uint controlleraddress, ref string appversion, ref string bootversion, ref string protoversion)
        {
            Log.Trace("Getting firmware version...");

            var data = FsProtocol.VersionGet(LocalComputerId);

            if (!Session.LegacySend(controlleraddress, data, out var packet, timeout: 1000, retries: 3))
            {
                Log.Warn($"Failed to retrieve version info from controller {controlleraddress:X8}");
                return false;
            }

            // The three version strings are written only after a reply arrives. On failure the
            // caller's refs are left untouched.
            FsProtocol.VersionReportDecode(packet.Data, ref appversion, ref bootversion, ref protoversion);

            Log.Trace(
                $"Successfully retrieved version info from controller {controlleraddress:X8} that has app version: {appversion}, boot version: {bootversion}, and proto version: {protoversion}");
            return true;
        }

        /// <summary>
        ///     Retrieves fContexts information from the controller
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="fileid">
        ///     The id of the file that is to be read
        /// </param>
        /// <param name="fileindex">
        ///     The index of the file to be read
        /// </param>
        /// <param name="fileinfo">
        ///     Returns the fContexts information in this reference parameter
        /// </param>
        public bool ZenrotroInfo(uint controlleraddress, byte fileid, uint fileindex, ref ZenrotroFileInfoData fileinfo)
        {
            // Step 1 - Create a file using File id and index 
            // Step 2 - Get file information from the controller
            // Step 3 - Read file information

            var fileCreateData = ZenrotroProtocol.FileCreate(LocalComputerId, controlleraddress, fileid, fileindex);

            // FileCreate must be acknowledged before FileInfo is asked for. ZenrotroInfo returns false
            // without querying info if the create send fails.
            Log.Trace("Getting file info...");

            // Step 1 - Create a file using File id and index
            if (Session.ZenrotroSend(controlleraddress, fileCreateData, out var _, timeout: ZenrotroProtocol.FILE_INFO_TIMEOUT, retries: 3))
            {
                // Step 2 - Read file information
                if (!ZenrotroReadInfo(controlleraddress, fileid, fileindex, ref fileinfo))
                {
                    Log.Warn(
                        $"Read Request File CRC failed with file id {fileid} and file index {fileindex} on controller {controlleraddress:X8}");
                    return false;
                }

                Log.Trace(
                    $"Successfully retrieved file information {fileinfo} from the controller {controlleraddress:X8}");
                return true;
            }

            Log.Warn(
                $"Failed to retrieve file information with file id {fileid} and file index {fileindex} from the controller {controlleraddress:X8}");
            return false;
        }
        /// <summary>
        ///     Read a controller's information (Used by classic software)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="fileid">
        ///     The id of the file that is to read in information from
        /// </param>
        /// <param name="fileindex">
        ///     The file index of the file
        /// </param>
        /// <param name="fileinfo">
        ///     Returns the file data in this reference parameter
        /// </param>
        public bool ZenrotroReadInfo(uint controlleraddress, byte fileid, uint fileindex, ref ZenrotroFileInfoData fileinfo)
        {
            var success = false;

            Log.Trace("Getting file info from file...");

            // The final true asks for info in read form. ZenrotroReadInfo then expects operation 6 in
            // the reply, where ZenrotroWriteFileInfo passes false and expects operation 0.
            var fileInfoData = ZenrotroProtocol.FileInfo(LocalComputerId, controlleraddress, fileid, fileindex, true);

            if (Session.ZenrotroSend(controlleraddress, fileInfoData, out var resultPacket, timeout: ZenrotroProtocol.FILE_INFO_TIMEOUT, retries: 3))
            {
                var result = new ZenrotroPacket(resultPacket.Data);
                // Status 0 and 2 are both treated as carrying a usable info payload. Any other
                // status is logged by name and yields false.
                if (result.Status == (byte)ZenrotroStatus.ZENROTRO_STATUS_OK || result.Status == (byte)ZenrotroStatus.ZENROTRO_STATUS_NON_SEGMENTED_RESPONSE)
                {
                    // The payload array is pinned so that PtrToStructure can read its bytes at a
                    // fixed address. The handle is freed straight after the copy, since the struct
                    // holds its own values.
                    var handle = GCHandle.Alloc(result.Payload, GCHandleType.Pinned);
                    fileinfo = (ZenrotroFileInfoData)Marshal.PtrToStructure(
                        handle.AddrOfPinnedObject(),
                        typeof(ZenrotroFileInfoData));
                    handle.Free();

                    // The reply is accepted only if it echoes the same file id and index and has
                    // operation 6. This guards against a stale reply for another file being taken
                    // as this one.
                    if ((fileinfo.FileOperation.Id == fileid) &&
                        (fileinfo.FileOperation.Index == fileindex) &&
                        (fileinfo.FileOperation.Operation == (byte)ZenrotroFileOperation.FILE_OPERATION_READ_INFO_GET))
                    {
                        Log.Trace($"Successfully retrieve file information {fileinfo} from controller {controlleraddress:X8}");
                        success = true;
                    }
                }
                else
                {
                    Log.Warn($"Packet Status: {(ZenrotroStatus)result.Status}");
                }
            }
            else
            {
                Log.Warn(
                    $"Failed to retrieve the file information with file id {fileid} and file index {fileindex} from controller {controlleraddress:X8}");
            }

            return success;
        }

        /// <summary>
        ///     Read a file from a controller (Used by classic software)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="fileid">
        ///     The id of the file that is to be read
        /// </param>
        /// <param name="fileindex">
        ///     The index of the file that is to be read
        /// </param>
        /// <param name="filename">
        ///     The name of the file that is to be read
        /// </param>
        /// <param name="onFileProgress">
        ///     A action delegate for reporting progress
        /// </param>
        public bool ZenrotroRead(uint controlleraddress, byte fileid, uint fileindex, string filename, Action<ProgressEventArgs> onFileProgress = null)
        {
            // The CRC starts at 0 and is filled by FSUtility.FileCRC over the local file after the
            // download.
            uint calculatedFileCrc = 0;
            var blockOffset = 0u;
            var success = false;

            var fileInfoData = new ZenrotroFileInfoData();

            // Progress runs from 0 through per-block updates to 100. The 100 is sent even when the
            // CRC check fails.
            onFileProgress?.Invoke(new ProgressEventArgs(0));

            // Step 1 - Create a file using File id and index
            var fileCreateData = ZenrotroProtocol.FileCreate(LocalComputerId, controlleraddress, fileid, fileindex);

            Log.Trace("Reading file...");

            // Same sequence as ZenrotroInfo: create, then read info. The info supplies FileSize,
            // BlockSize and Crc, which drive the loop below.
            if (!Session.ZenrotroSend(controlleraddress, fileCreateData, out var _, timeout: ZenrotroProtocol.FILE_INFO_TIMEOUT, retries: 3))
            {
                Log.Warn(
                    $"Failed to create a file with file id {fileid}, file index {fileindex}, file name {filename} and on controller {controlleraddress:X8}");
                return false;
            }

            // Step 2 - Get file information from the controller
            if (!ZenrotroReadInfo(controlleraddress, fileid, fileindex, ref fileInfoData))
            {
                Log.Warn("Read Request File CRC failed");
                return false;
            }

            // Step 3 - Read file data from controller using offsets and blocksize from file info
            var fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
            try
            {
                // Offsets step by the controller's BlockSize, not by the length each reply
                // reports. For example, FileSize 1000 and BlockSize 256 request offsets 0, 256,
                // 512 and 768.
                while (blockOffset < fileInfoData.FileSize)
                {
                    onFileProgress?.Invoke(new ProgressEventArgs(blockOffset, fileInfoData.FileSize));

                    var readBlockData = ZenrotroProtocol.FileRead(LocalComputerId, controlleraddress, fileid, fileindex,
                        blockOffset, fileInfoData.BlockSize);

                    // Any failure inside the loop breaks out rather than returning. The file is
                    // still closed and the CRC check below decides the result, so a truncated
                    // download fails there.
                    if (!Session.ZenrotroSend(controlleraddress, readBlockData, out var response, timeout: 1000, retries: 3))
                    {
                        Log.Warn("Read Block Failed");
                        break;
                    }

                    try
                    {
                        var result = new ZenrotroPacket(response.Data);

                        var handle = GCHandle.Alloc(result.Payload, GCHandleType.Pinned);
                        var readOperationResults = (ZenrotroFileReadResponseData)Marshal.PtrToStructure(
                            handle.AddrOfPinnedObject(),
                            typeof(ZenrotroFileReadResponseData));
                        handle.Free();

                        Log.Trace(
                            $"Read Offset:{readOperationResults.Offset} Length:{readOperationResults.Length}");

                        // The loop stops if the reply claims more bytes than its data array holds,
                        // so Write never reads past the received block.
                        if (readOperationResults.Data == null || readOperationResults.Length > readOperationResults.Data.Length)
                        {
                            Log.Warn($"Read length {readOperationResults.Length} exceeds the received block data");
                            break;
                        }

                        // A zero-length block is taken as end of data even if the offset has not
                        // reached FileSize.
                        if (readOperationResults.Length > 0)
                        {
                            fs.Write(readOperationResults.Data, 0, (int)readOperationResults.Length);
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Warn(e, "Read Exception ");
                        break;
                    }

                    blockOffset += fileInfoData.BlockSize;
                }
            }
            finally
            {
                // The stream is closed before the CRC pass, because FileCRC reopens the file by
                // name.
                fs?.Dispose();
            }

            FSUtility.FileCRC(filename, 0, ref calculatedFileCrc);
            // The result is true only when the CRC of the bytes written locally equals the Crc
            // reported in the file info.
            if (calculatedFileCrc == fileInfoData.Crc)
            {
                Log.Trace(
                    $"Successfully read file crc {fileInfoData.Crc} on controller {controlleraddress:X8}");
                success = true;
            }
            else
            {
                Log.Warn("Read Check failed");
            }

            onFileProgress?.Invoke(new ProgressEventArgs(100));

            return success;
        }

        /// <summary>
        ///     Writes controller information to the controller
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="fileid">
        ///     The id of the file to whom the information is being sent to
        /// </param>
        /// <param name="fileindex">
        ///     The index of the file
        /// </param>
        /// <param name="fileinfo">
        ///     The file information that will be sent
        /// </param>
        public bool ZenrotroWriteFileInfo(uint controlleraddress, byte fileid, uint fileindex, ref ZenrotroFileInfoData fileinfo)
        {
            var success = false;

            Log.Trace("Getting file information from file...");

            var fileInfo = ZenrotroProtocol.FileInfo(LocalComputerId, controlleraddress, fileid, fileindex, false);

            if (Session.ZenrotroSend(controlleraddress, fileInfo, out var resultPacket, timeout: ZenrotroProtocol.FILE_INFO_TIMEOUT, retries: 3))
            {
                var result = new ZenrotroPacket(resultPacket.Data);

                // Status 0 and 2 are both accepted here too. The info is used after a write to
                // confirm the size and CRC the controller now holds.
                if ((result.Status == (byte)ZenrotroStatus.ZENROTRO_STATUS_OK) || (result.Status == (byte)ZenrotroStatus.ZENROTRO_STATUS_NON_SEGMENTED_RESPONSE))
                {
                    var handle = GCHandle.Alloc(result.Payload, GCHandleType.Pinned);
                    fileinfo = (ZenrotroFileInfoData)Marshal.PtrToStructure(
                        handle.AddrOfPinnedObject(),
                        typeof(ZenrotroFileInfoData));
                    handle.Free();

                    // Operation 0 is expected here, the reply form that goes with the final false
                    // in the FileInfo request above.
                    if ((fileinfo.FileOperation.Id == fileid) &&
                        (fileinfo.FileOperation.Index == fileindex) &&
                        (fileinfo.FileOperation.Operation == (byte)ZenrotroFileOperation.FILE_OPERATION_WRITE_INFO_GET))
                    {
                        Log.Trace($"Successfully retrieved file info {fileinfo} from controller {controlleraddress:X8}");
                        success = true;
                    }
                }
                else
                {
                    Log.Warn($"Packet Status: {(ZenrotroStatus)result.Status}");
                }
            }
            else
            {
                Log.Warn(
                    $"Failed to retrieve file info with file id {fileid} and file index {fileindex} from controller {controlleraddress:X8}");
            }

            return success;
        }

        /// <summary>
        ///     Write bytes of a file to the controller
        /// </summary>
        /// <param name="controllerSerialAddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="fileid">
        ///     The id of the file
        /// </param>
        /// <param name="filename">
        ///     The name of the file that will be sent to the controller
        /// </param>
        /// <param name="worker">
        ///     The background worker that is handling the progress of the write
        /// </param>
        /// <param name="errorMessage">
        ///     The error raised during the write
        /// </param>
        /// <param name="blockSize">
        ///     The number of bytes sent per packet
        /// </param>
        /// <param name="fileindex">
        ///     The file index is used if a file id can contain multiple files or images
        /// </param>
        /// <param name="onFileProgress">
        ///     A action delegate to update progress
        /// </param>
        public bool ZenrotroWrite(uint controllerSerialAddress, ZenrotroFileId fileid, String filename, ref string errorMessage, BackgroundWorker worker = null, byte blockSize = 0x72, uint fileindex = 0, Action<ProgressEventArgs> onFileProgress = null)
        {
            errorMessage = null;

            // A missing file throws rather than returning false, unlike most calls in this class.
            // errorMessage is cleared first, so a stale message never survives.
            if (!File.Exists(filename))
            {
                Log.Warn($"File {filename} doesn't exit");
                throw new FileNotFoundException(filename);
            }

            var data = File.ReadAllBytes(filename);

            Log.Trace("Writing file...");

            // The enum id is narrowed to a byte for the wire overload. Note that fileindex and
            // data swap positions between the two overloads.
            return ZenrotroWrite(controllerSerialAddress, (byte)fileid, fileindex, data, ref errorMessage, worker, blockSize, onFileProgress);
        }

        /// <summary>
        ///     Write a byte array to the controller
        /// </summary>
        /// <param name="controllerSerialAddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="fileid">
        ///     The id of the file
        /// </param>
        /// <param name="fileindex">
        ///     The file index is used if a file id can contain multiple files or images
        /// </param>
        /// <param name="data">
        ///     The data that will be written to the controller
        /// </param>
        /// <param name="worker">
        ///     The background worker that is handling the progress of the write
        /// </param>
        /// <param name="errorMessage">
        ///     The error raised during the write
        /// </param>
        /// <param name="blockSize">
        ///     The number of bytes sent per packet
        /// </param>
        /// <param name="onFileProgress">
        ///     A action delegate to update progress
        /// </param>
        public bool ZenrotroWrite(uint controllerSerialAddress, byte fileid, uint fileindex, byte[] data, ref string errorMessage,
            BackgroundWorker worker = null, byte blockSize = 0x72, Action<ProgressEventArgs> onFileProgress = null)
        {
            uint calculatedCrc = 0;
            // CRC16 of the whole payload, computed before sending. The post-transfer check accepts
            // a controller Crc equal to this value.
            var payloadCrc = FSUtility.CRC16(data);

            Log.Debug($"Writing data with file id {fileid} and file index {fileindex} to controller {controllerSerialAddress:X8}");

            onFileProgress?.Invoke(new ProgressEventArgs(0));

            // One FileWrite packet is sent per blockSize step. With the default 0x72 (114) bytes,
            // a 300-byte payload goes out at offsets 0, 114 and 228, in three packets; FileWrite
            // receives the whole array and the offset. An empty array sends no blocks and goes
            // straight to verification.
            for (var blockOffset = 0u; blockOffset < data.Length; blockOffset += blockSize)
            {
                onFileProgress?.Invoke(new ProgressEventArgs(blockOffset, data.Length));

                // Cancellation is checked before each block. A cancelled write returns false with
                // errorMessage left null and a partly written file on the controller.
                if (worker?.CancellationPending == true)
                {
                    return false;
                }

                var packetData = ZenrotroProtocol.FileWrite(LocalComputerId, controllerSerialAddress, 0, fileid, fileindex, blockOffset,
                    data, blockSize);

                if (!Session.ZenrotroSend(controllerSerialAddress, packetData, out var _, timeout: 1000, retries: 3))
                {
                    Log.Warn($"Failed to send data with file id {fileid} and file index {fileindex} to controller {controllerSerialAddress:X8}");
                    errorMessage = "Failed sending a block to fresco.";
                    return false;
                }

                Log.Trace("Write Offset:{0} Length:{1}", blockOffset, data.Length);
            }

            ZenrotroFileInfoData fileInfo;
            fileInfo = new ZenrotroFileInfoData();
            // The write is confirmed by a fresh FileInfo. The size must equal data.Length exactly,
            // and the Crc must equal one of the two accepted values.
            if (!ZenrotroWriteFileInfo(controllerSerialAddress, fileid, fileindex, ref fileInfo) ||
                (fileInfo.FileSize != data.Length) ||
                ((fileInfo.Crc != calculatedCrc) && (fileInfo.Crc != payloadCrc)))
            {
                Log.Warn("Check Failed");
                errorMessage = "CRC check failed after file transfer.";
                return false;
            }

            onFileProgress?.Invoke(new ProgressEventArgs(100));

            Log.Trace($"Successfully wrote data to controller {controllerSerialAddress:X8}");
            return true;
        }

        /// <summary>
        ///     Erases a file from the controller
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="fileid">
        ///     The id of the file
        /// </param>
        /// <param name="fileindex">
        ///     The file index is used if a file id can contain multiple files or images
        /// </param>
        public bool ZenrotroErase(uint controlleraddress, byte fileid, uint fileindex)
        {
            // The erase is acknowledged by any reply; the reply content is not inspected.
            var data = ZenrotroProtocol.FileErase(LocalComputerId, controlleraddress, fileid, fileindex);

            Log.Trace("Erasing file...");

            if (!Session.ZenrotroSend(controlleraddress, data, out var _, timeout: 1000, retries: 3))
            {
                Log.Warn($"Failed to erase file with file id {fileid} and file index {fileindex} off of controller {controlleraddress:X8}");
                return false;
            }

            Log.Trace($"Successfully erased file with file id {fileid} and file index {fileindex} off of controller {controlleraddress:X8}");
            return true;
        }

        /// <summary>
        ///     Tells the controller to execut the file
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="fileid">
        ///     The id of the file
        /// </param>
        /// <param name="fileindex">
        ///     The file index is used if a file id can contain multiple files or images
        /// </param>
        public bool ZenrotroExecute(uint controlleraddress, byte fileid, uint fileindex)
        {

            var data = ZenrotroProtocol.FileExecute(LocalComputerId, controlleraddress, fileid, fileindex);

            Log.Trace("Executing file...");

            // Execute uses its own FILE_EXECUTE_TIMEOUT rather than the 1 s used for ordinary
            // blocks.
            if (!Session.ZenrotroSend(controlleraddress, data, out var _, timeout: ZenrotroProtocol.FILE_EXECUTE_TIMEOUT, retries: 3))
            {
                Log.Warn($"Failed to file execute with file id {fileid} and file index {fileindex} to controller {controlleraddress:X8}");
                return false;
            }

            Log.Trace($"Successfully executed file with file id {fileid} and file index {fileindex} to controller {controlleraddress:X8}");
            return true;
        }

        /// <summary>
        ///     Update the firmware of a controller
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="fileName">
        ///     The name of the file that will be sent to the controller
        /// </param>
        /// <param name="onFileProgress">
        ///     A action delegate to update progress
        /// </param>
        public bool ZenrotroUpdate(uint controlleraddress, string fileName, Func<string, Action<ProgressEventArgs>> onFileProgress = null)
        {
            FileS19 s19File;

            var loaderSuccess = false;

            if (!File.Exists(fileName))
            {
                Log.Warn($"The file {fileName} does not exist");
                return false;
            }

            // The same parsed S-record image feeds both the loader and the application writes.
            // Each write keeps only the lines inside that file's address range on the controller.
            s19File = new FileS19(fileName, false);

            // The loader goes first. ZENROTROWriteApplication writes the loader only while the
            // controller reports app mode, so this attempt can fail harmlessly and is retried
            // below.
            loaderSuccess = ZENROTROWriteApplication(s19File, ZenrotroFileId.FILE_ID_LOADER, controlleraddress, onFileProgress != null ? onFileProgress("Updating Launcher") : null);

            Log.Trace("Updating firmware...");

            // The application write is what decides the overall result. A loader failure alone
            // does not fail the update at this point.
            var success =
                ZENROTROWriteApplication(s19File, ZenrotroFileId.FILE_ID_APPLICATION, controlleraddress, onFileProgress != null ? onFileProgress("Updating Application") : null);

            if (success)
            {
                Log.Trace(
                    $"Successfully update firmware using firmware file {fileName} on controller {controlleraddress:X8}");

                // Once the application has been written, the loader is tried again. Its result
                // then replaces success, so a second loader failure makes the whole update return
                // false.
                if (!loaderSuccess)
                {
                    Log.Trace(
                        $"Failed to update the loader with firmware file {fileName} on controller {controlleraddress:X8}");
                    success = ZENROTROWriteApplication(s19File, ZenrotroFileId.FILE_ID_LOADER, controlleraddress, onFileProgress != null ? onFileProgress("Updating Launcher") : null);
                }

                // The reset is sent only after a successful application write. Its own result is
                // only logged and does not change the return value.
                ControllerReset(controlleraddress);
            }
            else
            {
                Log.Warn(
                    $"Failed to update firmware using firmware file {fileName} on controller {controlleraddress:X8}");
            }

            return success;
        }

        /// <summary>
        ///     Retrieve firmware version of the controller (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="firmwareversion">
        ///     Returns the version of the firmware in this argument
        /// </param>
        public bool GetFirmwareVersion(uint controlleraddress, ref string firmwareversion)
        {
            byte[] buffer = null;

            Log.Trace("Getting firmware version...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Initialization, 0, (ushort)PropertyId.PROP_FIRMWARE_VERSION,
                0, ref buffer);

            if (success)
            {
                firmwareversion = (FSUtility.AsciiBytesToString(buffer));

                Log.Trace(
                    $"Successfully retrieved firmware version {firmwareversion} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve firmware version from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieve loader version of the controller (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="returnString">
        ///     Returns the loader version string in this reference parameter
        /// </param>
        public bool GetLoaderVersion(uint controlleraddress, ref string returnString)
        {
            byte[] buffer = null;

            Log.Trace("Getting loader version...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Initialization, 0, (ushort)PropertyId.PROP_BOOTER_VERSION,
                0, ref buffer);

            if (success)
            {
                returnString = (FSUtility.AsciiBytesToString(buffer));

                Log.Trace(
                    $"Successfully retrieved loader version {returnString} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve loader version from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieves the room id off of the controller (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="returnInt">
        ///     Returns the room id in this reference parameter
        /// </param>
        public bool GetRoomID(uint controlleraddress, ref uint returnInt)
        {
            byte[] buffer = null;

            Log.Trace("Getting room id...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Initialization, 0, (ushort)PropertyId.PROP_ROOM_ID, 0,
                ref buffer);

            if (success)
            {
                // Needs at least four bytes back, read in host byte order.
                returnInt = BitConverter.ToUInt32(buffer, 0);

                Log.Trace($"Successfully retrieved room id {returnInt} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve room id from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieve the name of the controller (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="returnString">
        ///     Returns the name of the controller in this reference parameter
        /// </param>
        public bool GetName(uint controlleraddress, ref string returnString)
        {
            byte[] buffer = null;

            Log.Trace("Getting controller name...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Initialization, 0, (ushort)PropertyId.PROP_INIT_NAME, 0,
                ref buffer);

            if (success)
            {
                returnString = (FSUtility.AsciiBytesToString(buffer));
                Log.Trace(
                    $"Successfully retrieved controller name {returnString} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve name from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieve the protocol version of the controller (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="returnString">
        ///     Returns the protocol version of the controller in this reference parameter
        /// </param>
        public bool GetProtocolVersion(uint controlleraddress, ref string returnString)
        {
            byte[] buffer = null;

            Log.Trace("Getting protocol version...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Initialization, 0, (ushort)PropertyId.PROP_PROTO_VERSION,
                0, ref buffer);

            if (success)
            {
                // The protocol version travels as tenths in one byte. For example, 23 becomes
                // "2.3", formatted in the current culture.
                returnString = Convert.ToString((buffer[0] / 10.0));

                Log.Trace(
                    $"Successfully retrieved protocol version {returnString} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve protocol version from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieves the id of the controller on the network (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="returnInt">
        ///     Returns the network id of the controller in this reference parameter
        /// </param>
        public bool GetNetworkID(uint controlleraddress, ref int returnInt)
        {
            byte[] buffer = null;

            Log.Trace("Getting network id...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Initialization, 0, (ushort)PropertyId.PROP_NET_ID, 0,
                ref buffer);

            if (success)
            {
                // Only the first byte is used, so network ids above 255 cannot be represented
                // here.
                returnInt = buffer[0];

                Log.Trace($"Successfully retrieved network id {returnInt} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve network id from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the name of the controller (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="controllername">
        ///     The new name that will be set for the controller
        /// </param>
        public bool SetName(uint controlleraddress, string controllername)
        {
            // A NUL terminator is appended because the controller stores names as C strings.
            // Characters outside ASCII become '?'. The same encoding is used for channel, zone and
            // group names.
            var buffer = Encoding.ASCII.GetBytes(controllername + "\0");

            Log.Trace("Setting the controller name...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Initialization, 0, (ushort)PropertyId.PROP_INIT_NAME, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set controller name {controllername} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set controller name {controllername} on controller {controlleraddress:X8}");
            return success;
        }
        #endregion

        #region dalriRio

        /// <summary>
        ///     Adds a dalriRio device to the controller (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="id">
        ///     The id of device you want to add
        /// </param>
        /// <param name="model">
        ///     The model id of the device you want to add
        /// </param>
        /// <param name="serial">
        ///     The serial number of the device you want to add
        /// </param>
        /// <param name="zone">
        ///     The zone of the device you want to add
        /// </param>
        /// <param name="save">
        ///     Let's the controller know whether or not to save this programmed device
        /// </param>
        public bool CreateDevice(uint controlleraddress, byte id, uint model, uint serial, uint zone, bool save)
        {
            byte[] buffer;

            // The field order and widths form the record the controller expects for PROP_NET_ADD:
            // a 1-byte id, three 4-byte values, then the save flag.
            var deviceData = new PacketBuilder();
            deviceData.EncodeByte(id);
            deviceData.EncodeUInt(model);
            deviceData.EncodeUInt(serial);
            deviceData.EncodeUInt(zone);
            deviceData.EncodeBoolean(save);
            buffer = deviceData.Data();

            Log.Trace("Adding dalririo device programming...");
            var success = PropertySet(controlleraddress, (byte)ObjectType.Dalririo, 0, (ushort)PropertyId.PROP_NET_ADD, 0, buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to add an dalriRio device with device id {id}, model id {model}, serial number {serial}, and zone id {zone} to controller {controlleraddress:X8}");
            }
            else
            {
                Log.Trace(
                    $"Successfully added an dalriRio device with device id {id}, model id {model}, serial number {serial}, and zone id {zone} to controller {controlleraddress:X8}");
            }

            return success;
        }

        /// <summary>
        ///     Deletes a dalriRio device from the controller (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="id">
        ///     The id of the device you want to delete
        /// </param>
        public bool DeleteDevice(uint controlleraddress, uint id)
        {
            // A one-byte zero buffer goes along because PropertySet always sends a value. The
            // device is chosen by the object id, not by the buffer.
            var buffer = new byte[1];

            Log.Trace("Deleting dalriRio device programming...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Dalririo, id, (ushort)PropertyId.PROP_NET_REMOVE, 0, buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to delete dalriRio device with device id {id} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully deleted dalriRio device with device id {id} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Deletes all dalriRio devices from the controller (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        public bool DeleteAllDevices(uint controlleraddress)
        {
            var buffer = new byte[1];

            Log.Trace("Deleting all dalriRio device programming...");

            // Index -1 with object id 0 selects every device rather than a single one.
            var success = PropertySet(controlleraddress, (byte)ObjectType.Dalririo, 0, (ushort)PropertyId.PROP_NET_REMOVE, -1,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to delete all dalriRio devices from controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace($"Successfully deleted dalriRio devices from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieves the dalriRio device count (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="devicecount">
        ///     Returns the dalririo device count in this reference parameter
        /// </param>
        public bool GetDeviceCount(uint controlleraddress, ref ushort devicecount)
        {
            byte[] buffer = null;

            Log.Trace("Getting dalriRio device count...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Dalririo, 0, (ushort)PropertyId.PROP_NUMBER_OF_RW, 0,
                ref buffer);

            if (success)
            {
                // The device count is read as two bytes in host byte order.
                devicecount = BitConverter.ToUInt16(buffer, 0);

                Log.Trace(
                    $"Successfully retrieved dalriRio device count {devicecount} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve dalriRio device count from controller {controlleraddress:X8}");
            return success;
        }
        #endregion

        #region Channel

        /// <summary>
        ///     Maps a channel with an object (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to map an object to
        /// </param>
        /// <param name="data">
        ///     The data of the object you want to map to a channel
        /// </param>
        public bool ChannelSetControl(uint controlleraddress, uint channelid, byte[] data)
        {
            Log.Trace("Setting channel to control an object...");
            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_CONTROL, 0,
                data);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set object with object id {((data[1] << 24) & (data[2] << 16) & (data[3] << 8) & data[4])} to channel {channelid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set object with object id {((data[1] << 24) & (data[2] << 16) & (data[3] << 8) & data[4])} to channel {channelid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Set the present value of the channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to set the present value to
        /// </param>
        /// <param name="presentvalue">
        ///     The present value you want to set the channel to
        /// </param>
        public bool ChannelSetPresentValue(uint controlleraddress, uint channelid, ushort presentvalue)
        {
            // The present value goes out as two bytes in host byte order. Per the zone and group
            // docs, the scale runs 0 to 10000.
            var buffer = BitConverter.GetBytes(presentvalue);

            Log.Trace("Setting present value of channel...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_PRESENTVALUE,
                0, buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the present value {presentvalue} to channel {channelid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the present value {presentvalue} to channel {channelid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Set whether or not a channel is included in a scene (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you are setting the include variable to
        /// </param>
        /// <param name="included">
        ///     A true or false variable where true means include and false means don't include
        /// </param>
        public bool ChannelSetIncluded(uint controlleraddress, uint channelid, bool included)
        {
            // BitConverter writes a bool as a single byte, 1 or 0, which is what the channel flag
            // properties below expect.
            var buffer = BitConverter.GetBytes(included);

            Log.Trace("Setting channel to be included or not...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_INCLUDED,
                0, buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the included value to {included} for channel {channelid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the included value {included} for channel {channelid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Set whether or not a channel is dimmable (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you are setting the obvelix variable to
        /// </param>
        /// <param name="obvelix">
        ///     A true or false variable where true means the channel can't be dimmed and false means it can be dimmed
        /// </param>
        public bool ChannelSetObveLixChannel(uint controlleraddress, uint channelid, bool obvelix)
        {
            var buffer = BitConverter.GetBytes(obvelix);

            Log.Trace("Setting channel to obvelix or dimming channel...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_NON_DIM, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the obvelix value to {obvelix} for channel {channelid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the obvelix value {obvelix} for channel {channelid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Set whether or not a channel is a master channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you are setting the master affects channel variable to
        /// </param>
        /// <param name="masteraffects">
        ///     A true or false variable where true means the channel is a master channel and false means it is not
        /// </param>
        public bool ChannelSetMasterAffectsChannel(uint controlleraddress, uint channelid, bool masteraffects)
        {
            var buffer = BitConverter.GetBytes(masteraffects);

            Log.Trace("Setting channel to obvelix or dimming channel...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_MASTER_AFFECTS, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the master affects value to {masteraffects} for channel {channelid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the master affects value {masteraffects} for channel {channelid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets whether or not the channel is a shade channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you are setting the shade channel variable to
        /// </param>
        /// <param name="shadechannel">
        ///     true or false variable where true means it is a shade channel and false means it's a light channel
        /// </param>
        public bool ChannelSetShadeChannel(uint controlleraddress, uint channelid, bool shadechannel)
        {
            var buffer = BitConverter.GetBytes(shadechannel);

            Log.Trace("Setting channel to shade or light channel...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_IS_SHADE_CHANNEL,
                0, buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the shade channel value to {shadechannel} for channel {channelid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the shade channel value {shadechannel} for channel {channelid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets whether or not the channel is an up down channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you are setting the obvelix variable to
        /// </param>
        /// <param name="updownchannel">
        ///     A true or false variable where true means it is an up down (shade) channel and false means it is a dimming
        ///     channel
        /// </param>
        public bool ChannelSetUpDownChannel(uint controlleraddress, uint channelid, bool updownchannel)
        {
            var buffer = BitConverter.GetBytes(updownchannel);

            Log.Trace("Setting channel to up down or dimming channel...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_IS_UP_DOWN_CHAN,
                0, buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the up down channel value to {updownchannel} for channel {channelid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the up down channel value {updownchannel} for channel {channelid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the whether or not the channel is a blackout shade (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you are setting the obvelix variable to
        /// </param>
        /// <param name="blackoutshade">
        ///     A true or false variable where true means the shade has blackout effect and false means it is not a blackout
        ///     shade
        /// </param>
        /// <remarks>
        ///     There is no way to check whether or not the channel is already setup as a shade channel. You can use
        ///     ChannelGetShadeChannel to check.
        /// </remarks>
        public bool ChannelSetShadeBlackoutChannel(uint controlleraddress, uint channelid, bool blackoutshade)
        {
            var buffer = BitConverter.GetBytes(blackoutshade);

            Log.Trace("Setting channel to black out shade or regular shade channel...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_IS_SHADE_BLACK,
                0, buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the blackout shade channel value to {blackoutshade} for channel {channelid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the blackout shade channel value {blackoutshade} for channel {channelid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Set the name of a channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to set the name of
        /// </param>
        /// <param name="channelname">
        ///     The name you want to provide the channel
        /// </param>
        public bool ChannelSetName(uint controlleraddress, uint channelid, string channelname)
        {
            var buffer = Encoding.ASCII.GetBytes(channelname + "\0");

            Log.Trace("Setting name of a channel...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_INIT_NAME, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the name of channel {channelid} to {channelname} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the name of channel {channelid} to {channelname} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Set the attribute value of the channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to set the attribute value of
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to set the value of on the channel
        /// </param>
        /// <param name="attributevalue">
        ///     The attribute value you want to set to the channel
        /// </param>
        public bool ChannelSetAttributeValue(uint controlleraddress, uint channelid, short attributetype,
            byte[] attributevalue)
        {
            Log.Trace("Setting attribute value for the channel...");

            // attributetype travels as the property index, so each attribute type is its own
            // indexed slot of PROP_ATTRIBUTES.
            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_ATTRIBUTES,
                attributetype, attributevalue);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the attribute value of channel {channelid} to {attributevalue} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the attribute value of channel {channelid} to {attributevalue} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the fade time of a channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you wish to set the fade on
        /// </param>
        /// <param name="fadevalue">
        ///     The time of the fade in milliseconds
        /// </param>
        public bool ChannelSetFade(uint controlleraddress, uint channelid, uint fadevalue)
        {
            // The fade time is sent as four bytes in host byte order.
            var buffer = BitConverter.GetBytes(fadevalue);

            Log.Trace("Setting fade value of a channel...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_FADE_TIME, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the fade time of channel id {channelid} to {fadevalue} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the fade time of channel id {channelid} to {fadevalue} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the control data of a channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to get the object id of
        /// </param>
        /// <param name="data">
        ///     Returns the control data in this reference parameter
        /// </param>
        public bool ChannelGetControl(uint controlleraddress, uint channelid, ref byte[] data)
        {
            Log.Trace("Getting channel control data...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_CONTROL, 0,
                ref data);

            if (!success)
            {
                Log.Warn(
                    $"Failed to retrieve control data of channel {channelid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully retrieved object with object id {((data[1] << 24) & (data[2] << 16) & (data[3] << 8) & data[4])} to channel {channelid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the name of a channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you wish to retrieve the name of
        /// </param>
        /// <param name="channelname">
        ///     Returns the name of the channel in this reference parameter
        /// </param>
        public bool ChannelGetName(uint controlleraddress, uint channelid, ref string channelname)
        {
            byte[] buffer = null;

            Log.Trace("Getting name of a channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_INIT_NAME, 0,
                ref buffer);

            if (success)
            {
                channelname = (FSUtility.AsciiBytesToString(buffer));
                Log.Trace(
                    $"Successfully retrieved the channel name {channelname} from channel id {channelid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the channel name from channel id {channelid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Get the default name of a channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you wish to retrieve the default name of
        /// </param>
        /// <param name="defaultname">
        ///     Returns the default name of the channel in this reference parameter
        /// </param>
        public bool ChannelGetDefaultName(uint controlleraddress, uint channelid, ref string defaultname)
        {
            byte[] buffer = null;

            Log.Trace("Getting default name of a channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_DEFAULT_NAME, 0,
                ref buffer);

            if (success)
            {
                defaultname = (FSUtility.AsciiBytesToString(buffer));
                Log.Trace(
                    $"Successfully retrieved the default name {defaultname} of channel id {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the default name of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the present value of a channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you are getting the present value of
        /// </param>
        /// <param name="presentvalue">
        ///     Returns the current present value in this reference parameter
        /// </param>
        public bool ChannelGetPresentValue(uint controlleraddress, uint channelid, ref ushort presentvalue)
        {
            byte[] buffer = null;

            Log.Trace("Getting present value of channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_PRESENTVALUE,
                0, ref buffer);

            if (success)
            {
                presentvalue = BitConverter.ToUInt16(buffer, 0);
                Log.Trace(
                    $"Successfully retrieved the present value {presentvalue} of channel {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the present value of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Get the attribute value of the channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to get the attribute value of
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to get the attribute value of the channel
        /// </param>
        /// <param name="attributevalue">
        ///     Returns the attribute value in this reference parameter
        /// </param>
        public bool ChannelGetAttributeValue(uint controlleraddress, uint channelid, short attributetype,
            ref byte[] attributevalue)
        {
            byte[] buffer = null;

            Log.Trace("Getting attribute value for the channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_ATTRIBUTES,
                attributetype, ref buffer);

            if (success)
            {
                attributevalue = buffer;
                Log.Trace(
                    $"Successfully retrieve attribute value {attributevalue} of channel {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve attribute value of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieves attribute limits of a channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to attribute limits of the channel
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to get the limits of on the channel
        /// </param>
        /// <param name="attributelimits">
        ///     Returns the limits of the channel's attribute in this reference parameter
        /// </param>
        public bool ChannelGetAttributeLimits(uint controlleraddress, uint channelid, short attributetype,
            ref int[] attributelimits)
        {
            byte[] buffer = null;

            Log.Trace("Setting attribute limits for channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid,
                (ushort)PropertyId.PROP_ATTRIBUTE_LIMITS, attributetype, ref buffer);

            if (success)
            {
                // Each limit is four bytes. For example, an 8-byte reply gives two ints, copied
                // raw in host byte order.
                attributelimits = new int[buffer.Length / 4];
                Buffer.BlockCopy(buffer, 0, attributelimits, 0, buffer.Length);
                Log.Trace(
                    $"Successfully retrieved attribute limits {attributelimits} of channel {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve attribute limits of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieves fade time of a channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to retrieve the fade time of
        /// </param>
        /// <param name="fadevalue">
        ///     Returns the fade time of the channel in this reference parameter
        /// </param>
        public bool ChannelGetFade(uint controlleraddress, uint channelid, ref uint fadevalue)
        {
            byte[] buffer = null;

            Log.Trace("Getting fade value of a channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_FADE_TIME, 0,
                ref buffer);

            if (success)
            {
                // The fade time is read as four bytes in host byte order, so at least four bytes
                // must come back.
                fadevalue = BitConverter.ToUInt32(buffer, 0);
                Log.Trace(
                    $"Successfully get the fade time {fadevalue} of channel {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve the fade time of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieve whether or not the channel is included (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to retrieve the include of
        /// </param>
        /// <param name="included">
        ///     Returns the either true or false in this reference parameter
        /// </param>
        public bool ChannelGetIncluded(uint controlleraddress, uint channelid, ref bool included)
        {
            byte[] buffer = null;

            Log.Trace("Getting included value of channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_INCLUDED, 0,
                ref buffer);

            if (success)
            {
                // Any non-zero first byte reads as true.
                included = Convert.ToBoolean(buffer[0]);
                Log.Trace(
                    $"Successfully retrieved the included value {included} of channel {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the included value of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets whether or not the channel is a obvelix channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to retrieve whether or not it is a obvelix
        /// </param>
        /// <param name="obvelix">
        ///     Returns the either true or false in this reference parameter
        /// </param>
        public bool ChannelGetObveLixChannel(uint controlleraddress, uint channelid, ref bool obvelix)
        {
            byte[] buffer = null;

            Log.Trace("Getting obvelix value of channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_NON_DIM, 0,
                ref buffer);

            if (success)
            {
                obvelix = Convert.ToBoolean(buffer[0]);
                Log.Trace(
                    $"Successfully retrieved the obvelix value {obvelix} of channel {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the obvelix value of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets whether or not the channel is a master channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to retrieve whether or not it is a master channel
        /// </param>
        /// <param name="masteraffects">
        ///     Returns the either true or false in this reference parameter
        /// </param>
        public bool ChannelGetMasterAffectsChannel(uint controlleraddress, uint channelid, ref bool masteraffects)
        {
            byte[] buffer = null;

            Log.Trace("Getting master affects value of channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_MASTER_AFFECTS,
                0, ref buffer);

            if (success)
            {
                masteraffects = Convert.ToBoolean(buffer[0]);
                Log.Trace(
                    $"Successfully retrieved the master affects value {masteraffects} of channel {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the master affects value of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets whether or not the channel is a shade channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to retrieve whether or not it is a shade channel
        /// </param>
        /// <param name="shadechannel">
        ///     Returns the either true or false in this reference parameter
        /// </param>
        public bool ChannelGetShadeChannel(uint controlleraddress, uint channelid, ref bool shadechannel)
        {
            byte[] buffer = null;

            Log.Trace("Getting shade channel value of channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_IS_SHADE_CHANNEL,
                0, ref buffer);

            if (success)
            {
                shadechannel = Convert.ToBoolean(buffer[0]);
                Log.Trace(
                    $"Successfully retrieved the shade channel value {shadechannel} of channel {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the shade channel value of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets whether or not the channel is an up down channel (shade channel) (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to retrieve whether or not it is an up down channel
        /// </param>
        /// <param name="updownchannel">
        ///     Returns the either true or false in this reference parameter
        /// </param>
        public bool ChannelGetUpDownChannel(uint controlleraddress, uint channelid, ref bool updownchannel)
        {
            byte[] buffer = null;

            Log.Trace("Getting up down channel value of channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_IS_UP_DOWN_CHAN,
                0, ref buffer);

            if (success)
            {
                updownchannel = Convert.ToBoolean(buffer[0]);
                Log.Trace(
                    $"Successfully retrieved the up down channel value {updownchannel} of channel {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the up down channel value of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets whether or not the channel is a blackout shade channel (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="channelid">
        ///     The id of the channel you want to retrieve whether or not it is a blackout shade channel
        /// </param>
        /// <param name="blackoutshade">
        ///     Returns the either true or false in this reference parameter
        /// </param>
        public bool ChannelGetShadeBlackoutChannel(uint controlleraddress, uint channelid, ref bool blackoutshade)
        {
            byte[] buffer = null;

            Log.Trace("Getting blackout shade channel value of channel...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Output, channelid, (ushort)PropertyId.PROP_IS_SHADE_BLACK,
                0, ref buffer);

            if (success)
            {
                blackoutshade = Convert.ToBoolean(buffer[0]);
                Log.Trace(
                    $"Successfully retrieved the blackout shade channel value {blackoutshade} of channel {channelid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the blockout shade channel value of channel {channelid} from controller {controlleraddress:X8}");
            return success;
        }
        #endregion

        #region Controller
        /// <summary>
        ///     Resets a controller (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        public void ControllerReset(uint controlleraddress)
        {
            // Byte 0 and the boolean second byte make up the reset request body the controller
            // expects for PROP_RESET.
            var buffer = new byte[2];
            buffer[0] = 1;
            buffer[1] = Convert.ToByte(true);

            Log.Trace("Reseting the controller...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Initialization, 0, (ushort)PropertyId.PROP_RESET, 0,
                buffer);

            if (!success)
            {
                Log.Warn($"Failed to reset controller {controlleraddress:X8}");
                return;
            }

            Log.Trace($"Successfully reset controller {controlleraddress:X8}");
        }
        #endregion

        #region Zone

        /// <summary>
        ///     Sets the zone fade (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to set the fade of
        /// </param>
        /// <param name="fadevalue">
        ///     The fade value in milliseconds
        /// </param>
        public bool ZoneSetFade(uint controlleraddress, uint zoneid, uint fadevalue)
        {
            var buffer = BitConverter.GetBytes(fadevalue);

            Log.Trace("Setting fade value of a zone...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Zone, zoneid, (ushort)PropertyId.PROP_FADE_TIME, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the fade time of zone id {zoneid} to {fadevalue} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the fade time of zone id {zoneid} to {fadevalue} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the present value of a zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want set the present value of
        /// </param>
        /// <param name="presentvalue">
        ///     The present value on a scale of 0-10,000
        /// </param>
        public bool ZoneSetPresentValue(uint controlleraddress, uint zoneid, ushort presentvalue)
        {
            var buffer = BitConverter.GetBytes(presentvalue);

            Log.Trace("Setting present value of zone...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Zone, zoneid, (ushort)PropertyId.PROP_PRESENTVALUE, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the present value of zone {zoneid} to {presentvalue} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the present value of zone {zoneid} to {presentvalue} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the name of a zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to set the name of
        /// </param>
        /// <param name="zonename">
        ///     The name you want to provide the zone
        /// </param>
        public bool ZoneSetName(uint controlleraddress, uint zoneid, string zonename)
        {
            var buffer = Encoding.ASCII.GetBytes(zonename + "\0");

            Log.Trace("Setting name of a zone...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Zone, zoneid, (ushort)PropertyId.PROP_INIT_NAME, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the name of zone {zoneid} to {zonename} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the name of zone {zoneid} to {zonename} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the attribute value of the zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to set the attribute value of
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to set the value of on the zone
        /// </param>
        /// <param name="attributevalue">
        ///     The attribute value you want to set to the zone
        /// </param>
        public bool ZoneSetAttributeValue(uint controlleraddress, uint zoneid, short attributetype, byte[] attributevalue)
        {
            Log.Trace("Setting attribute value for the zone...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Zone, zoneid, (ushort)PropertyId.PROP_ATTRIBUTES,
                attributetype, attributevalue);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the attribute value of zone {zoneid} to {attributevalue} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the attribute value of zone {zoneid} to {attributevalue} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the attribute limits of a zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to attribute limits on the zone
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to set the limits of on the zone
        /// </param>
        /// <param name="attributelimits">
        ///     The attribute limits you want to set to the zone
        /// </param>
        public bool ZoneSetAttributeLimits(uint controlleraddress, uint zoneid, short attributetype, int[] attributelimits)
        {
            // Each int limit becomes four raw bytes. For example, two limits become an 8-byte
            // buffer, the inverse of the Get*AttributeLimits decode.
            var buffer = new byte[attributelimits.Length * 4];
            Buffer.BlockCopy(attributelimits, 0, buffer, 0, attributelimits.Length * 4);

            Log.Trace("Setting attribute limits for zone...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Zone, zoneid, (ushort)PropertyId.PROP_ATTRIBUTE_LIMITS,
                attributetype, buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the attribute limits of zone {zoneid} to {attributelimits} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the attribute limits of zone {zoneid} to {attributelimits} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieves the zone count (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="zonecount">
        ///     Returns the zone count in this reference parameter
        /// </param>
        public bool ZoneGetObjectCount(uint controlleraddress, ref ushort zonecount)
        {
            byte[] buffer = null;

            Log.Trace("Getting zone count...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Zone, 0, (ushort)PropertyId.PROP_NUMBER_OF_RW, 0,
                ref buffer);

            if (success)
            {
                zonecount = BitConverter.ToUInt16(buffer, 0);
                Log.Trace(
                    $"Successfully retrieved the zone count {zonecount} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve the zone count from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the id of a zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="zoneindex">
        ///     The index of a zone
        /// </param>
        /// <param name="zoneid">
        ///     Returns the id of the zone in this reference parameter
        /// </param>
        public bool ZoneGetObjectId(uint controlleraddress, short zoneindex, ref ushort zoneid)
        {
            byte[] buffer = null;

            Log.Trace("Getting the id of zone...");

            // The zone index is passed as the property index with object id 0, so zones are listed
            // by position, 0 up to the count from ZoneGetObjectCount.
            var success = PropertyGet(controlleraddress, (byte)ObjectType.Zone, 0, (ushort)PropertyId.PROP_OBJECT_ID, zoneindex,
                ref buffer);

            if (success)
            {
                zoneid = BitConverter.ToUInt16(buffer, 0);
                Log.Trace(
                    $"Successfully retrieved of zone id {zoneid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve zone id using zone index {zoneindex} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the fade value of a zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to get the fade value of
        /// </param>
        /// <param name="fadevalue">
        ///     Returns the fade value of the specified zone in this reference parameter
        /// </param>
        public bool ZoneGetFade(uint controlleraddress, uint zoneid, ref uint fadevalue)
        {
            byte[] buffer = null;

            Log.Trace("Getting fade value of a zone...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Zone, zoneid, (ushort)PropertyId.PROP_FADE_TIME, 0,
                ref buffer);

            if (success)
            {
                fadevalue = BitConverter.ToUInt32(buffer, 0);
                Log.Trace(
                    $"Successfully get the fade time {fadevalue} of zone {zoneid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve the fade time of zone {zoneid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the present value of a zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want get the present value of
        /// </param>
        /// <param name="presentvalue">
        ///     Returns the present value of the specified zone in this reference parameter
        /// </param>
        public bool ZoneGetPresentValue(uint controlleraddress, uint zoneid, ref ushort presentvalue)
        {
            byte[] buffer = null;

            Log.Trace("Getting present value of a zone...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Zone, zoneid, (ushort)PropertyId.PROP_PRESENTVALUE, 0,
                ref buffer);

            if (success)
            {
                presentvalue = BitConverter.ToUInt16(buffer, 0);
                Log.Trace(
                    $"Successfully retrieved present value {presentvalue} of zone {zoneid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve present value of zone {zoneid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the name of a zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to get the name of
        /// </param>
        /// <param name="zonename">
        ///     Returns the name of the zone in this reference parameter
        /// </param>
        public bool ZoneGetName(uint controlleraddress, uint zoneid, ref string zonename)
        {
            byte[] buffer = null;

            Log.Trace("Getting name of a zone...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Zone, zoneid, (ushort)PropertyId.PROP_INIT_NAME, 0,
                ref buffer);

            if (success)
            {
                zonename = (FSUtility.AsciiBytesToString(buffer));
                Log.Trace(
                    $"Successfully retrieved the zone name {zonename} from zone id {zoneid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the zone name from zone id {zoneid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the default name of a zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to get the default name of
        /// </param>
        /// <param name="defaultname">
        ///     Returns the default name of the specified zone in this reference parameter
        /// </param>
        public bool ZoneGetDefaultName(uint controlleraddress, uint zoneid, ref string defaultname)
        {
            byte[] buffer = null;

            Log.Trace("Getting default name of a zone...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Zone, zoneid, (ushort)PropertyId.PROP_DEFAULT_NAME, 0,
                ref buffer);

            if (success)
            {
                defaultname = (FSUtility.AsciiBytesToString(buffer));
                Log.Trace(
                    $"Successfully retrieved the default name {defaultname} of zone id {zoneid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve the default name of zone {zoneid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieve the attribute value of the zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to retrieve the attribute of
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to get the attribute value of the zone
        /// </param>
        /// <param name="attributevalue">
        ///     Returns the attribute value in this reference parameter
        /// </param>
        public bool ZoneGetAttributeValue(uint controlleraddress, uint zoneid, short attributetype,
            ref byte[] attributevalue)
        {
            byte[] buffer = null;

            Log.Trace("Getting attribute value for the zone...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Zone, zoneid, (ushort)PropertyId.PROP_ATTRIBUTES, attributetype,
                ref buffer);

            if (success)
            {
                attributevalue = buffer;
                Log.Trace(
                    $"Successfully retrieve attribute value {attributevalue} of zone {zoneid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve attribute value of zone {zoneid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieves attribute limits of a zone (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to set retrieve the attribute limits of the zone
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to get the limits of on the zone
        /// </param>
        /// <param name="attributelimits">
        ///     Returns the limits of the zone's attribute in this reference parameter
        /// </param>
        public bool ZoneGetAttributeLimits(uint controlleraddress, uint zoneid, short attributetype,
            ref int[] attributelimits)
        {
            byte[] buffer = null;

            Log.Trace("Setting attribute limits for zone...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Zone, zoneid,
                (ushort)PropertyId.PROP_ATTRIBUTE_LIMITS, attributetype, ref buffer);

            if (success)
            {
                attributelimits = new int[buffer.Length / 4];
                Buffer.BlockCopy(buffer, 0, attributelimits, 0, buffer.Length);
                Log.Trace(
                    $"Successfully retrieved attribute limits {attributelimits} of zone {zoneid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve attribute limits of zone {zoneid} from controller {controlleraddress:X8}");
            return success;
        }

        #endregion

        #region Group

        /// <summary>
        ///     Creates a controller group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group
        /// </param>
        public bool CreateGroup(uint controlleraddress, uint groupid)
        {
            var buffer = new byte[1];

            Log.Trace("Adding group...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_NET_ADD, 0, buffer);

            if (!success)
            {
                Log.Warn($"Failed to add group {groupid} to controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully added group id {groupid} to controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Deletes a controller group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group
        /// </param>
        public bool DeleteGroup(uint controlleraddress, uint groupid)
        {
            var buffer = new byte[1];

            Log.Trace("Deleting group...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_NET_REMOVE, 0, buffer);

            if (!success)
            {
                Log.Warn($"Failed to delete group {groupid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully deleted group id {groupid} from controller {controlleraddress:X8}");

            return success;
        }

        /// <summary>
        ///     Sets the name of the group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The address of the group that will have the name changed
        /// </param>
        /// <param name="groupname">
        ///     The new name for the group
        /// </param>
        public bool GroupSetName(uint controlleraddress, uint groupid, string groupname)
        {
            var buffer = Encoding.ASCII.GetBytes(groupname + "\0");

            Log.Trace("Setting the group name...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_INIT_NAME, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set name of group id {groupid} to {groupname} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set name of group id {groupid} to {groupname} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the group fade (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want to set the fade of
        /// </param>
        /// <param name="fadevalue">
        ///     The fade value in milliseconds
        /// </param>
        public bool GroupSetFade(uint controlleraddress, uint groupid, uint fadevalue)
        {
            var buffer = BitConverter.GetBytes(fadevalue);

            Log.Trace("Setting fade value of a group...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_FADE_TIME, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the fade time of group {groupid} to {fadevalue} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the fade time of group {groupid} to {fadevalue} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the present value of a group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want set the present value of
        /// </param>
        /// <param name="presentvalue">
        ///     The present value on a scale of 0-10,000
        /// </param>
        public bool GroupSetPresentValue(uint controlleraddress, uint groupid, ushort presentvalue)
        {
            var buffer = BitConverter.GetBytes(presentvalue);

            Log.Trace("Setting present value of group...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_PRESENTVALUE, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the present value of group {groupid} to {presentvalue} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the present value of group {groupid} to {presentvalue} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the attribute value of the group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want to set the attribute of
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to set the value of on the group
        /// </param>
        /// <param name="attributevalue">
        ///     The attribute value you want to set to the group
        /// </param>
        public bool GroupSetAttributeValue(uint controlleraddress, uint groupid, short attributetype,
            byte[] attributevalue)
        {
            Log.Trace("Setting attribute value for the group...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_ATTRIBUTES,
                attributetype, attributevalue);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the attribute value of group {groupid} to {attributevalue} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the attribute value of group {groupid} to {attributevalue} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Sets the attribute limits of a group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want to set attribute limits of
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to set the limits of on the group
        /// </param>
        /// <param name="attributelimits">
        ///     The attribute limits you want to set to the group
        /// </param>
        public bool GroupSetAttributeLimits(uint controlleraddress, uint groupid, short attributetype, int[] attributelimits)
        {
            var buffer = new byte[attributelimits.Length * 4];
            Buffer.BlockCopy(attributelimits, 0, buffer, 0, attributelimits.Length * 4);

            Log.Trace("Setting attribute limits for group...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_ATTRIBUTE_LIMITS,
                attributetype, buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to set the attribute limits of group {groupid} to {attributelimits} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully set the attribute limits of group {groupid} to {attributelimits} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Adds a zone to a specifioed group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want to add a zone to
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to add to the specified group
        /// </param>
        public bool GroupAddZone(uint controlleraddress, uint groupid, ushort zoneid)
        {
            // The zone id goes out as two bytes in host byte order.
            var buffer = BitConverter.GetBytes(zoneid);

            Log.Trace("Adding zone to group...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_ADD_OBJECT, 0, buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to add zone {zoneid} to group {groupid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully added zone {zoneid} to group {groupid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Removes a zone from a specified group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want to remove a zone from
        /// </param>
        /// <param name="zoneid">
        ///     The id of the zone you want to remove from the specified group
        /// </param>
        public bool GroupRemoveZone(uint controlleraddress, uint groupid, ushort zoneid)
        {
            var buffer = BitConverter.GetBytes(zoneid);

            Log.Trace("Removing zone to group...");

            var success = PropertySet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_REMOVE_OBJECT, 0,
                buffer);

            if (!success)
            {
                Log.Warn(
                    $"Failed to remove zone {zoneid} from group {groupid} on controller {controlleraddress:X8}");
                return success;
            }

            Log.Trace(
                $"Successfully removed zone {zoneid} from group {groupid} on controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the name of a group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want to retrieve the name of
        /// </param>
        /// <param name="groupname">
        ///     Returns the name of the group in this reference parameter
        /// </param>
        public bool GroupGetName(uint controlleraddress, uint groupid, ref string groupname)
        {
            byte[] buffer = null;

            Log.Trace("Getting group name...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_INIT_NAME, 0,
                ref buffer);

            if (success)
            {
                groupname = (FSUtility.AsciiBytesToString(buffer));
                Log.Trace(
                    $"Successfully retrieved group id {groupid} name {groupname} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve group {groupid} name from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the fade value of a group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want to get the fade value of
        /// </param>
        /// <param name="fadevalue">
        ///     Returns the fade value of the specified group in this reference parameter
        /// </param>
        public bool GroupGetFade(uint controlleraddress, uint groupid, ref uint fadevalue)
        {
            byte[] buffer = null;

            Log.Trace("Getting fade value of a group...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_FADE_TIME, 0,
                ref buffer);

            if (success)
            {
                fadevalue = BitConverter.ToUInt32(buffer, 0);
                Log.Trace(
                    $"Successfully retrieved the fade time {fadevalue} of group id {groupid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve the fade time of group {groupid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets the present value of a group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want get the present value of
        /// </param>
        /// <param name="presentvalue">
        ///     Returns the present value of the specified group in this reference parameter
        /// </param>
        public bool GroupGetPresentValue(uint controlleraddress, uint groupid, ref ushort presentvalue)
        {
            byte[] buffer = null;

            Log.Trace("Getting present value of a group...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_PRESENTVALUE, 0,
                ref buffer);

            if (success)
            {
                presentvalue = BitConverter.ToUInt16(buffer, 0);
                Log.Trace(
                    $"Successfully retrieved present value {presentvalue} of group id {groupid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve present value of group {groupid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Gets whether or not the group is in warn mode (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group
        /// </param>
        /// <param name="warnmode">
        ///     Returns the either true or false reference parameter
        /// </param>
        public bool GroupGetInWarn(uint controlleraddress, uint groupid, ref bool warnmode)
        {
            byte[] buffer = null;

            Log.Trace("Getting warn mode of group...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_IN_WARN, 0,
                ref buffer);

            if (success)
            {
                // Reads only the first byte; any non-zero value means the group is in warn mode.
                warnmode = BitConverter.ToBoolean(buffer, 0);
                Log.Trace(
                    $"Successfully retrieved warn mode {warnmode} of group id {groupid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn($"Failed to retrieve warn mode of group {groupid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Get the attribute value of the group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want to get the attribute of
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to get the attribute value of the group
        /// </param>
        /// <param name="attributevalue">
        ///     Returns the attribute value in this reference parameter
        /// </param>
        public bool GroupGetAttributeValue(uint controlleraddress, uint groupid, short attributetype,
            ref byte[] attributevalue)
        {
            byte[] buffer = null;

            Log.Trace("Getting attribute value for the group...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Grp, groupid, (ushort)PropertyId.PROP_ATTRIBUTES,
                attributetype, ref buffer);

            if (success)
            {
                attributevalue = buffer;
                Log.Trace(
                    $"Successfully retrieved attribute value {attributevalue} of group id {groupid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve attribute value of group {groupid} from controller {controlleraddress:X8}");
            return success;
        }

        /// <summary>
        ///     Retrieves attribute limits of a group (Uses properties)
        /// </summary>
        /// <param name="controlleraddress">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="groupid">
        ///     The id of the group you want to set retrieve the attribute limits of the group
        /// </param>
        /// <param name="attributetype">
        ///     The attribute type you want to get the limits of on the group
        /// </param>
        /// <param name="attributelimits">
        ///     Returns the limits of the groups's attribute in this reference parameter
        /// </param>
        public bool GroupGetAttributeLimits(uint controlleraddress, uint groupid, short attributetype,
            ref int[] attributelimits)
        {
            byte[] buffer = null;

            Log.Trace("Getting attribute limits for the group...");

            var success = PropertyGet(controlleraddress, (byte)ObjectType.Grp, groupid,
                (ushort)PropertyId.PROP_ATTRIBUTE_LIMITS, attributetype, ref buffer);

            if (success)
            {
                attributelimits = new int[buffer.Length / 4];
                Buffer.BlockCopy(buffer, 0, attributelimits, 0, buffer.Length);
                Log.Trace(
                    $"Successfully retrieved attribute limits {attributelimits} of group id {groupid} from controller {controlleraddress:X8}");
                return success;
            }

            Log.Warn(
                $"Failed to retrieve attribute limits of group {groupid} from controller {controlleraddress:X8}");
            return success;
        }
        #endregion

        #region Object Property Control

        /// <summary>
        /// Shorthand for the unindexed form, with property index 0.
        /// </summary>
        public bool PropertyGet(uint controlleraddress, byte objtype, ulong objid, ushort property, ref byte[] propertydata)
        {
            return PropertyGet(controlleraddress, objtype, objid, property, 0, ref propertydata);
        }

        public bool PropertyGet(uint controlleraddress, byte objtype, ulong objid, ushort property, short propertyindex,
            ref byte[] propertydata)
        {
            var success = false;

            Log.Trace("Getting object indexed property...");

            // propertydata is sent with the request, so callers pass null or a seed buffer. On
            // success it is replaced by a new array.
            var requestPropertyData =
                ZenrotroProtocol.PropertyGet(LocalComputerId, controlleraddress, objtype, objid, property, propertyindex, propertydata);

            if (!Session.ZenrotroSend(controlleraddress, requestPropertyData, out var response, timeout: 1000, retries: 3))
            {
                Log.Warn($"Failed to retrieve property from {controlleraddress:X8}");
                return false;
            }

            var packet = new ZenrotroPacket(response.Data);

            // Status 0 and 2 both carry a property payload. Other statuses are logged by name and
            // give false, and propertydata is left unchanged.
            if (packet.Status == (byte)ZenrotroStatus.ZENROTRO_STATUS_OK || packet.Status == (byte)ZenrotroStatus.ZENROTRO_STATUS_NON_SEGMENTED_RESPONSE)
            {
                var handle = GCHandle.Alloc(packet.Payload, GCHandleType.Pinned);
                var zenrotroPropertyData64 = (ZenrotroPropertyData64)Marshal.PtrToStructure(
                    handle.AddrOfPinnedObject(),
                    typeof(ZenrotroPropertyData64));
                handle.Free();
                // PropertyLength comes from the controller. It is checked against the bytes
                // actually received before copying, so a short packet fails instead of throwing.
                if (zenrotroPropertyData64.Data == null || zenrotroPropertyData64.PropertyLength > zenrotroPropertyData64.Data.Length)
                {
                    Log.Warn($"Property length {zenrotroPropertyData64.PropertyLength} exceeds the received data from {controlleraddress:X8}");
                    return false;
                }

                // Only PropertyLength bytes are returned, not the full fixed-size Data field of
                // the struct.
                propertydata = new byte[zenrotroPropertyData64.PropertyLength];
                Array.Copy(zenrotroPropertyData64.Data, propertydata, zenrotroPropertyData64.PropertyLength);
                success = true;
            }
            else
            {
                Log.Warn($"Packet Status: {(ZenrotroStatus)packet.Status}");
            }

            return success;
        }

        public bool PropertySet(uint controlleraddress, byte objtype, ulong objid, ushort property, short propertyindex,
            byte[] propertydata)
        {
            Log.Trace("Setting object property...");

            var data = ZenrotroProtocol.PropertySet(LocalComputerId, controlleraddress, objtype, objid, property, propertyindex,
                propertydata);

            // Success means only that the send was acknowledged. The reply status is not
            // inspected, unlike in PropertyGet.
            if (!Session.ZenrotroSend(controlleraddress, data, out var _, timeout: 1000, retries: 3))
            {
                Log.Warn($"Failed to set property on controller {controlleraddress:X8}");
                return false;
            }

            Log.Trace($"Successfully set property on controller {controlleraddress:X8}");
            return true;
        }

        #endregion

        #region Channel Actions & Properties
        [System.Obsolete]
        public bool ChannelSetIntensity(uint controlleraddress, byte channelid, uint fade, byte intensity)
        {
            Log.Trace("Setting channel intensity...");

            var data = FsProtocol.ChannelSetIntensity(LocalComputerId, channelid, fade, intensity);

            if (!Session.Singlecast(controlleraddress, data))
            {
                Log.Warn(
                    $"Failed to set intensity for channel {channelid} to {intensity} and fade time to {fade} on {controlleraddress:X8}");
                return false;
            }

            Log.Trace(
                $"Successfully set intensity for channel {channelid} to {intensity} and fade time to {fade} on {controlleraddress:X8}");
            return true;
        }

        #endregion

        #region File Management
        /// <summary>
        ///     Retrieves the CRC of a file on the controller (Used by classic software)
        /// </summary>
        /// <param name="destination">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="remotefile">
        ///     The file on the controller from which the CRC will be gathered
        /// </param>
        /// <param name="filecrc">
        ///     Returns the CRC of the file in this reference parameter
        /// </param>
        [System.Obsolete]
        public bool FileCheck(uint destination, string remotefile, ref uint filecrc)
        {
            var packet = new PacketBuilder();
            uint src = 0;
            byte cmd = 0;
            uint status = 0;
            // Three outer attempts, each of which is itself a LegacySend with 3 retries and a 10 s
            // timeout, because computing a CRC can take the controller longer than a normal reply.
            var retryCounter = 3;
            var gotResult = false;

            Log.Trace("Getting file crc...");

            Log.Trace($"FileCheck: {remotefile}");

            while ((retryCounter > 0) && (!gotResult))
            {
                retryCounter--;

                var data = FsProtocol.FileRequest(LocalComputerId, remotefile, (byte)FileOperations.OPER_CHECK);

                if (!Session.LegacySend(destination, data, out var response, timeout: 10000, retries: 3))
                {
                    Log.Warn(
                        $"Failed to send the document request using remote file {remotefile} to controller {destination:X8}");
                    continue;
                }

                // The legacy reply layout is 8 header bytes to skip, a 1-byte command and a 4-byte
                // source, then a 2-byte document id before the command-specific fields.
                packet.Set(response.Data);
                packet.DecodeSkip(8);
                cmd = packet.DecodeByte();
                src = packet.DecodeUInt();

                switch ((CMDS)cmd)
                {
                    case CMDS.CMD_FILE_STATUS_REPORT:
                        packet.DecodeUShort();
                        status = packet.DecodeUInt();
                        // A status report means the CRC is not ready yet. The 500 ms pause gives
                        // the controller time before the loop asks again.
                        Thread.Sleep(500);
                        Log.Trace($"Document Status {status}");
                        break;
                    case CMDS.CMD_FILE_CHECK_REPORT:
                        packet.DecodeUShort();
                        var crc = packet.DecodeUInt();
                        Log.Trace($"FileCheck {crc}");
                        filecrc = crc;
                        Log.Trace(
                            $"Successfully retrieved file crc {filecrc} from controller {destination:X8}");
                        gotResult = true;
                        break;
                    // An unexpected command uses up an attempt without stopping the loop.
                    default:
                        Log.Warn(
                            $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"File Check"}");
                        break;
                }
            }

            return gotResult;
        }

        /// <summary>
        ///     Retrieves the file size of a file on the controller (Used by classic software)
        /// </summary>
        /// <param name="destination">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="remotefile">
        ///     The file on the controller from which the size will be gathered
        /// </param>
        /// <param name="filesize">
        ///     Returns the size of the file in this reference parameter
        /// </param>
        [System.Obsolete]
        public bool FileSize(uint destination, string remotefile, ref uint filesize)
        {
            var packet = new PacketBuilder();
            uint src = 0;
            byte cmd = 0;
            uint status = 0;
            uint size = 0;

            Log.Trace("Getting file size...");

            Log.Trace($"FileSize:{remotefile}");

            var data = FsProtocol.FileRequest(LocalComputerId, remotefile, (byte)FileOperations.OPER_SIZE);

            if (!Session.LegacySend(destination, data, out var response, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"Failed to send the document request using remote file {remotefile} to controller {destination:X8}");
                return false;
            }

            packet.Set(response.Data);
            packet.DecodeSkip(8);
            cmd = packet.DecodeByte();
            src = packet.DecodeUInt();

            switch ((CMDS)cmd)
            {
                case CMDS.CMD_FILE_STATUS_REPORT:
                    packet.DecodeUShort();
                    status = packet.DecodeUInt();
                    Log.Trace($"Document Status {status}");
                    // A status report in place of a size report means the request failed, and
                    // filesize is left unchanged.
                    return false;
                case CMDS.CMD_FILE_SIZE_REPORT:
                    packet.DecodeUShort();
                    size = packet.DecodeUInt();
                    Log.Trace($"FileSize {size}");
                    filesize = size;
                    break;
                default:
                    Log.Warn(
                        $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"File Size"}");
                    return false;
            }

            Log.Trace(
                $"Successfully retrieved file size {filesize} from controller {destination:X8}");
            return true;
        }

        /// <summary>
        ///     Writes a file to the controller (Used by classic software)
        /// </summary>
        /// <param name="destination">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="remotefile">
        ///     The file on the controller that will be written
        /// </param>
        /// <param name="filename">
        ///     The name of the file that will be sent to the controller
        /// </param>
        /// <param name="worker">
        ///     The background worker for reporting progress
        /// </param>
        /// <param name="onFileProgress">
        ///     A action delegate for reporting current progress
        /// </param>
        [System.Obsolete]
        public bool FileWrite(uint destination, string remotefile, string filename, BackgroundWorker worker = null, Action<ProgressEventArgs> onFileProgress = null)
        {
            var packet = new PacketBuilder();
            uint src = 0;
            byte cmd = 0;
            ushort result = 0;
            ushort blockAck = 0;
            ushort block = 0;
            ushort status = 0;
            ushort bufferLength = 64;
            var buffer = new byte[bufferLength];
            uint checkcrc = 0;
            uint filecrc = 0;

            if (!File.Exists(filename))
            {
                Log.Warn($"File {filename} doesn't exist");
                throw new FileNotFoundException($"File {filename} doesn't exist");
            }

            onFileProgress?.Invoke(new ProgressEventArgs(0));

            // The local CRC is taken with mode 2, the same mode FileRead uses, so it can be
            // compared with what FileCheck reports after the upload.
            var result1 = FSUtility.FileCRC(filename, 2, ref checkcrc);

            if (!result1)
            {
                Log.Warn("Validation exception");
                return false;
            }

            var data = File.ReadAllBytes(filename);

            Log.Trace("Writing file...");

            Log.Trace(
                $"FileWrite:{remotefile} length:{data.Length} expected blocks:{data.Length / bufferLength}");

            var fileRequestData = FsProtocol.FileRequest(LocalComputerId, remotefile, (byte)FileOperations.OPER_WRITE);

            if (!Session.LegacySend(destination, fileRequestData, out var response, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"No Initial DOCACK. Failed to send file request using remote file {remotefile} to controller {destination:X8}");
                return false;
            }

            packet.Set(response.Data);
            packet.DecodeSkip(8);
            cmd = packet.DecodeByte();
            src = packet.DecodeUInt();

            switch ((CMDS)cmd)
            {
                // The controller's first reply must be a block ack for block 0, or a success
                // status. Anything else aborts before any data is sent.
                case CMDS.CMD_FILE_BLOCKACK:
                    packet.DecodeUShort();
                    block = packet.DecodeUShort();
                    if (block != blockAck)
                    {
                        Log.Warn("Invalid Initial Block");
                        return false;
                    }

                    break;
                case CMDS.CMD_FILE_STATUS_REPORT:
                    packet.DecodeUShort();
                    status = packet.DecodeUShort();
                    if (status != (ushort)FileOperationStatus.FILE_OPERATION_SUCCESS)
                    {
                        Log.Warn($"Document Error {status}");
                        return false;
                    }

                    break;
                default:
                    Log.Warn(
                        $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"File Write"}");
                    return false;
            }

            // Always one block more than the whole 64-byte blocks. For example, 130 bytes gives 3
            // blocks of 64, 64 and 2 bytes, and 128 bytes gives 3 blocks, the last of size 0.
            var blocks = (uint)(data.Length / bufferLength + 1);
            blockAck = 0;
            for (var index = 0u; index < blocks; index++)
            {
                ushort size;
                var remaining = data.Length - (int)(index * bufferLength);

                // Progress is reported by block count here, not by bytes.
                onFileProgress?.Invoke(new ProgressEventArgs(index + 1, blocks));

                if (worker?.CancellationPending == true)
                {
                    return false;
                }

                // Only the final block is short. The bytes left over in buffer from the previous
                // block are not cleared, but size tells the controller how many bytes count.
                if (bufferLength > remaining)
                {
                    size = (byte)(data.Length - (index * bufferLength));
                    Array.Copy(data, index * bufferLength, buffer, 0, data.Length - (index * bufferLength));
                }
                else
                {
                    size = bufferLength;
                    Array.Copy(data, index * bufferLength, buffer, 0, bufferLength);
                }

                Log.Trace(
                    $"Writing Block:{index} Size:{size} Remaining:{remaining}");

                fileRequestData = FsProtocol.FileBlockData(LocalComputerId, result, blockAck, size, buffer);

                if (!Session.LegacySend(destination, fileRequestData, out response, timeout: 1000, retries: 3))
                {
                    Log.Warn(
                        $"No DOCACK For {blockAck}. Failed to send file block data to controller {destination:X8}");
                    return false;
                }

                packet.Set(response.Data);
                packet.DecodeSkip(8);
                cmd = packet.DecodeByte();
                src = packet.DecodeUInt();

                switch ((CMDS)cmd)
                {
                    case CMDS.CMD_FILE_BLOCKACK:
                        packet.DecodeUShort();
                        block = packet.DecodeUShort();
                        // Each block must be acked with its own number. A mismatch aborts, since
                        // the protocol has no resend of a single block here.
                        if (block != blockAck)
                        {
                            Log.Warn($"Expected Block {block} != Block {blockAck}");
                            return false;
                        }

                        break;
                    case CMDS.CMD_FILE_STATUS_REPORT:
                        packet.DecodeUShort();
                        status = packet.DecodeUShort();
                        if (status != (ushort)FileOperationStatus.FILE_OPERATION_SUCCESS)
                        {
                            Log.Warn($"Document Error {status}");
                            return false;
                        }

                        break;
                    default:
                        Log.Warn(
                            $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"File Write"}");
                        return false;
                }

                blockAck++;
            }

            // Verification re-reads the CRC from the controller and compares it with the local
            // mode-2 CRC taken before sending.
            if (!FileCheck(destination, remotefile, ref filecrc))
            {
                Log.Warn("Remote CRC failed.");
                return false;
            }

            if (filecrc != checkcrc)
            {
                Log.Warn($"Validation failed {filecrc}<=>{checkcrc}");
                return false;
            }

            onFileProgress?.Invoke(new ProgressEventArgs(100));

            Log.Trace(
                $"Successfully write file to controller {destination:X8}");
            return true;
        }

        /// <summary>
        ///     Reads information off of the controller (Used by classic software)
        /// </summary>
        /// <param name="destination">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="remotefile">
        ///     The file on the controller that will be read
        /// </param>
        /// <param name="filename">
        ///     The name of the local file the data will be written to
        /// </param>
        /// <param name="onFileProgress">
        ///     A action delegate for reporting current progress
        /// </param>
        [System.Obsolete]
        public bool FileRead(uint destination, string remotefile, string filename, Action<ProgressEventArgs> onFileProgress = null)
        {
            var packet = new PacketBuilder();
            uint src = 0;
            byte cmd = 0;
            ushort result = 0;
            ushort blockAck = 0;
            ushort docid = 0;
            ushort block = 0;
            uint status = 0;
            ushort blocksize = 0;
            List<byte> receivedbytebuffer = new List<byte>();
            uint filesize = 0;
            uint readbytes = 0;
            uint filereadcrc = 0;
            uint filecrc = 0;

            Log.Debug($"Destination: {destination}, FileRead: {remotefile}, File Name: {filename}");

            onFileProgress?.Invoke(new ProgressEventArgs(0));

            // The remote CRC is fetched first, so a file that cannot be checked is never
            // downloaded.
            if (!FileCheck(destination, remotefile, ref filereadcrc))
            {
                Log.Warn("Request File CRC failed");
                return false;
            }

            Log.Trace("Reading file...");

            // Next comes a size request, used for progress and for the completeness warning. Then
            // the transfer starts with a read request.
            var data = FsProtocol.FileRequest(LocalComputerId, remotefile, (byte)FileOperations.OPER_SIZE);

            if (!Session.LegacySend(destination, data, out var response, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"No Size Response. Failed to read file using remote file {remotefile} from controller {destination:X8}");
                return false;
            }

            packet.Set(response.Data);
            packet.DecodeSkip(8);
            cmd = packet.DecodeByte();
            src = packet.DecodeUInt();

            switch ((CMDS)cmd)
            {
                case CMDS.CMD_FILE_STATUS_REPORT:
                    docid = packet.DecodeUShort();
                    status = packet.DecodeUInt();
                    Log.Trace($"Document Status {status}");
                    return false;
                case CMDS.CMD_FILE_SIZE_REPORT:
                    docid = packet.DecodeUShort();
                    filesize = packet.DecodeUInt();
                    Log.Trace($"FileSize {filesize}");
                    break;
                default:
                    Log.Warn(
                        $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"File Read"}");
                    return false;
            }

            data = FsProtocol.FileRequest(LocalComputerId, remotefile, (byte)FileOperations.OPER_READ);

            if (!Session.LegacySend(destination, data, out response, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"Failed to send file request using remote file {remotefile} to controller {destination:X8}");
                return false;
            }

            packet.Set(response.Data);
            packet.DecodeSkip(8);
            cmd = packet.DecodeByte();
            src = packet.DecodeUInt();

            switch ((CMDS)cmd)
            {
                case CMDS.CMD_FILE_BLOCKDATA:
                    docid = packet.DecodeUShort();
                    block = packet.DecodeUShort();
                    blocksize = packet.DecodeUShort();
                    // The first data block must be number 0. Each later request acks the previous
                    // block and receives the next one.
                    if (block != blockAck)
                    {
                        Log.Warn("Invalid Initial Block");
                        return false;
                    }

                    readbytes += blocksize;
                    Log.Trace($"BlockSize {blocksize}");
                    receivedbytebuffer.AddRange(packet.Data());
                    break;
                case CMDS.CMD_FILE_STATUS_REPORT:
                    docid = packet.DecodeUShort();
                    status = packet.DecodeUInt();
                    Log.Trace($"Document Status {status}");
                    return false;
                default:
                    Log.Warn(
                        $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"File Read"}");
                    return false;
            }

            blockAck++;
            while (true)
            {
                Log.Trace($"BlockAck {blockAck}");
                data = FsProtocol.FileBlockAcknowledge(LocalComputerId, result, blockAck);

                if (!Session.LegacySend(destination, data, out response, timeout: 1000, retries: 3))
                {
                    Log.Warn(
                        $"No Block {blockAck}. Failed to acknowledge each block for controller {destination:X8}");
                    return false;
                }

                packet.Set(response.Data);
                packet.DecodeSkip(8);
                cmd = packet.DecodeByte();
                src = packet.DecodeUInt();

                switch ((CMDS)cmd)
                {
                    case CMDS.CMD_FILE_BLOCKDATA:
                        docid = packet.DecodeUShort();
                        block = packet.DecodeUShort();
                        blocksize = packet.DecodeUShort();
                        if (block != blockAck)
                        {
                            Log.Warn($"Expected Block {block} != Block {blockAck}");
                            return false;
                        }

                        readbytes += blocksize;
                        // A short block is only logged. The CRC check at the end decides whether
                        // the file is accepted.
                        if (blocksize != packet.Data().Length)
                            Log.Warn($"Block Incomplete Name:{filename} DocId:{docid} Size:{receivedbytebuffer.Count} Expected:{filesize}");
                        Log.Trace($"BlockSize {blocksize}");
                        lock (this)
                        {
                            receivedbytebuffer.AddRange(packet.Data());
                        }

                        onFileProgress?.Invoke(new ProgressEventArgs((uint)receivedbytebuffer.Count, filesize));
                        break;
                    case CMDS.CMD_FILE_STATUS_REPORT:
                        docid = packet.DecodeUShort();
                        status = packet.DecodeUInt();
                        Log.Trace($"Document Status {status}");
                        // A status report ends the transfer. Only status 0 goes on to write and
                        // verify the file.
                        if (status != 0) return false;
                        if (receivedbytebuffer.Count != filesize)
                            Log.Warn(
                                $"Document Incomplete Name:{Path.GetFileName(filename)} DocId:{docid} Size:{receivedbytebuffer.Count} Expected:{filesize}");
                        // The file is written before verification, so a CRC mismatch still leaves
                        // the received bytes on disk.
                        File.WriteAllBytes(filename, receivedbytebuffer.ToArray());
                        if (!FSUtility.FileCRC(filename, 2, ref filecrc))
                        {
                            Log.Warn("Validation exception");
                            return false;
                        }

                        if (filecrc != filereadcrc)
                        {
                            Log.Warn($"Validation failed {filecrc}<=>{filereadcrc}");
                            return false;
                        }

                        Log.Trace(
                            $"Document Complete Name:{Path.GetFileName(filename)} DocId:{docid} Size:{receivedbytebuffer.Count} CRC:{filecrc}");

                        onFileProgress?.Invoke(new ProgressEventArgs(100));

                        Log.Trace(
                            $"Successfully read file from controller {destination:X8}");
                        return true;
                    default:
                        Log.Warn(
                            $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"File Read"}");
                        // An unknown message re-sends the same ack without advancing blockAck. The
                        // loop ends only through a failed send, a block mismatch or a status
                        // report.
                        continue;
                }

                blockAck++;
            }
        }
        #endregion

        #region Discovery
        /// <summary>
        ///     Discover device(s) on the network (used by classic software)
        /// </summary>
        /// <param name="retries">
        ///     The amount of times a discovery request will be resent
        /// </param>
        /// <param name="controllerAddress">
        ///     Optional controller id to find
        /// </param>
        [System.Obsolete]
        public bool WhoIs(uint retries = 3, uint? controllerAddress = null)
        {
            var success = false;

            // The count is taken before Clear and is kept for the log. Success means at least one
            // controller answered in a round.
            var existingCount = Session.Connections.Length;

            Session.Clear();

            Log.Trace("Discovering controller(s)");

            for (var counter = 0; counter < retries; counter++)
            {
                var data = FsProtocol.WhoIs(LocalComputerId);

                // Both the legacy and the newer discovery broadcasts are sent, so controllers on
                // either protocol answer. Replies arrive through ApplicationHandler, which adds
                // them to the session.
                Session.Broadcast(new ZenrotroPacket(0, uint.MaxValue, data.Data(), (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY));

                var whoIsData = ZenrotroProtocol.Discover();

                Session.Broadcast(new ZenrotroPacket(uint.MaxValue, LocalComputerId, whoIsData, (byte)FrescoFrameType.ZENROTRO_FRAME_ANY));

                // The 1 s pause lets replies come in before the connection count is compared.
                Thread.Sleep(1000);

                if (Session.Connections.Length > 0)
                {
                    // With a target address, the first round that finds a controller ends the
                    // search, and the result depends only on whether that controller is among the
                    // replies.
                    if (controllerAddress != null)
                    {
                        if (Session.GetConnection(Convert.ToUInt32(controllerAddress)) != null)
                        {
                            Log.Trace($"Controller {controllerAddress} found");
                            success = true;
                            break;
                        }

                        success = false;
                        break;
                    }

                    success = true;
                    break;
                }
            }

            // DiscoveryComplete is raised whatever the outcome.
            OnDiscoveryComplete(new DiscoveryCompleteEventArgs());

            Log.Trace($"{Session.Connections.Length}/{existingCount} found");

            if (success)
                Log.Trace("All controller(s) found");

            return success;
        }

        /// <summary>
        ///     Discover device(s) on the network
        /// </summary>
        public async Task WhoIsAsync()
        {
            // The async form does not report a result. Callers get the controllers from the
            // Discovery events raised during the 3 s wait.
            Session.Clear();

            var data = FsProtocol.WhoIs(LocalComputerId);

            // Send using the legacy Fresco Protocol
            this.Session.Broadcast(new ZenrotroPacket(0, uint.MaxValue, data.Data(), (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY));

            var whoIsData = ZenrotroProtocol.Discover();
            var whoIsPacket = new ZenrotroPacket(uint.MaxValue, this.LocalComputerId, whoIsData, (byte)FrescoFrameType.ZENROTRO_FRAME_ANY);
            this.Session.Broadcast(whoIsPacket);

            await Task.Delay(3000);
        }

        /// <summary>
        ///     Create a directory on the controller (Used by classic software)
        /// </summary>
        /// <param name="destination">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="remotepath">
        ///     The name of the directory that will be created
        /// </param>
        [System.Obsolete]
        public bool DirectoryCreate(uint destination, string remotepath)
        {
            var packet = new PacketBuilder();
            uint src = 0;
            byte cmd = 0;
            ushort result = 0;

            Log.Trace("Creating a directory...");

            Log.Trace($"DirectoryCreate:{remotepath}");


            var data = FsProtocol.FileRequest(LocalComputerId, remotepath, (byte)FileOperations.OPER_MDIR);

            if (!Session.LegacySend(destination, data, out var response, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"No Initial Block. Failed to send file request using remote path {remotepath} to controller {destination:X8}");
                return false;
            }

            packet.Set(response.Data);
            packet.DecodeSkip(8);
            cmd = packet.DecodeByte();
            src = packet.DecodeUInt();

            switch ((CMDS)cmd)
            {
                case CMDS.CMD_FILE_STATUS_REPORT:
                    packet.DecodeUShort();
                    result = packet.DecodeUShort();
                    if (result != (ushort)FileOperationStatus.FILE_OPERATION_SUCCESS)
                    {
                        Log.Warn($"Document Error {result}");
                        return false;
                    }

                    break;
                default:
                    Log.Warn(
                        $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"Directory Create"}");
                    return false;
            }

            Log.Trace(
                $"Successfully created directory at remote path {remotepath} for controller {destination:X8}");
            return true;
        }

        /// <summary>
        ///     Retrieves a directory list (Used by classic software)
        /// </summary>
        /// <param name="destination">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="remotepath">
        ///     The location of the directory to be listed
        /// </param>
        /// <param name="directories">
        ///     Returns the list of directories in this reference parameter
        /// </param>
        [System.Obsolete]
        public bool DirectoryList(uint destination, string remotepath, ref string[] directories)
        {
            var packet = new PacketBuilder();
            uint src = 0;
            byte cmd = 0;
            byte count = 0;

            Log.Trace("Getting a directory list...");

            Log.Trace($"DirectoryList: {remotepath}");

            var data = FsProtocol.FileDirectoryList(LocalComputerId, remotepath);

            if (!Session.LegacySend(destination, data, out var response, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"Failed to send file directory list using remote path {remotepath} to controller {destination:X8}");
                return false;
            }

            packet.Set(response.Data);
            packet.DecodeSkip(8);
            cmd = packet.DecodeByte();
            src = packet.DecodeUInt();

            switch ((CMDS)cmd)
            {
                case CMDS.CMD_FILE_DIRECTORY_LIST_REPORT:
                    // One count byte limits the list to 255 entries, each read as a string from
                    // the reply.
                    count = packet.DecodeByte();
                    directories = new string[count];
                    for (var index = 0; index < count; index++)
                    {
                        directories[index] = packet.DecodeString();
                    }

                    Log.Trace(
                        $"Successfully retrieved a directory list {directories} from controller {destination:X8}");
                    break;
                default:
                    Log.Warn(
                        $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"Directory List"}");
                    return false;
            }

            return true;
        }

        /// <summary>
        ///     Deletes a file off of the controller
        /// </summary>
        /// <param name="destination">
        ///     The address of the controller to whom the data will be sent
        /// </param>
        /// <param name="remotefile">
        ///     The file that will be deleted off of the controller
        /// </param>
        [System.Obsolete]
        public bool FileDelete(uint destination, string remotefile)
        {
            var packet = new PacketBuilder();
            uint src = 0;
            byte cmd = 0;
            ushort result = 0;

            Log.Trace("Deleting file...");

            var data = FsProtocol.FileRequest(LocalComputerId, remotefile, (byte)FileOperations.OPER_DELETE);

            if (!Session.LegacySend(destination, data, out var response, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"No Initial DOCACK. Failed to send file request using remote file {remotefile} to controller {destination:X8}");
                return false;
            }

            packet.Set(response.Data);
            packet.DecodeSkip(8);
            cmd = packet.DecodeByte();
            src = packet.DecodeUInt();

            switch ((CMDS)cmd)
            {
                case CMDS.CMD_FILE_STATUS_REPORT:
                    packet.DecodeUShort();
                    result = packet.DecodeUShort();
                    if (result != (ushort)FileOperationStatus.FILE_OPERATION_SUCCESS)
                    {
                        Log.Warn($"Document Error {result}");
                        return false;
                    }

                    break;
                default:
                    Log.Warn(
                        $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"File Delete"}");
                    return false;
            }

            Log.Trace(
                $"Successfully deleted file {remotefile} on controller {destination:X8}");
            return true;
        }

        /// <summary>
        ///     Gets a list of files on the controller (Used by classic software)
        /// </summary>
        /// <param name="destination">
        ///     The address of the controller to whom the request will be sent
        /// </param>
        /// <param name="remotepath">
        ///     The path of the file lists you want
        /// </param>
        /// <param name="files">
        ///     Returns the lsit of files in this reference parameter
        /// </param>
        [System.Obsolete]
        public bool FileList(uint destination, string remotepath, ref string[] files)
        {
            var packet = new PacketBuilder();
            uint src = 0;
            byte cmd = 0;
            byte count = 0;

            Log.Trace("Listing files on remote controllers...");

            var data = FsProtocol.FileList(LocalComputerId, remotepath);
            if (!Session.LegacySend(destination, data, out var response, timeout: 1000, retries: 3))
            {
                Log.Warn(
                    $"Failed sending file list using remote path {remotepath} to controller {destination:X8}");
                return false;
            }

            packet.Set(response.Data);
            packet.DecodeSkip(8);
            cmd = packet.DecodeByte();
            src = packet.DecodeUInt();

            switch ((CMDS)cmd)
            {
                case CMDS.CMD_FILE_LIST_REPORT:
                    count = packet.DecodeByte();
                    files = new string[count];
                    for (var index = 0; index < count; index++)
                    {
                        files[index] = packet.DecodeString();
                    }

                    Log.Trace(
                        $"Successfully sent file list to remote path {remotepath} on controller {destination:X8}");
                    break;
                default:
                    Log.Warn(
                        $"Unsupported Message Src:{src:X8} Msg:{(CMDS)cmd} For:{"File List"}");
                    return false;
            }

            return true;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Close detaches the handler before the session is disposed, so no events arrive during
        /// teardown.
        /// </summary>
        public void Dispose()
        {
            Close();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Events

        /// <summary>
        /// Exceptions from subscribers are logged and swallowed, so a faulty handler cannot break
        /// packet processing. The same holds for the other raisers below.
        /// </summary>
        private void OnApplicationMessage(ApplicationEventArgs e)
        {
            var handler = ApplicationMessage;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, e);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex,
                        $"An error occurred while invoking the {nameof(ApplicationMessage)} event handler");
                }
            }
        }

        private void OnDiscovery(DiscoveryEventArgs e)
        {
            Log.Trace($"Discovered {e.ToString()}");
            var handler = Discovery;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, e);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex,
                        $"An error occurred while invoking the {nameof(Discovery)} event handler");
                }
            }
        }

        private void OnDiscoveryComplete(DiscoveryCompleteEventArgs e)
        {
            var handler = DiscoveryComplete;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, e);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex,
                        $"An error occurred while invoking the {nameof(DiscoveryComplete)} event handler");
                }
            }
        }
        #endregion

        #region ZENROTRO

        private void Dispose(bool disposing)
        {
            Session?.Dispose();
        }

        /// <summary>
        ///     Used to write firmware to the controller
        /// </summary>
        /// <param name="s19file">
        ///     The file that houses the firmware
        /// </param>
        /// <param name="zenrotroFileId">
        ///     The id of the file that you want to write the firmware to
        /// </param>
        /// <param name="controllerAddress">
        ///     The address of the controller you are sending the firmware to
        /// </param>
        /// <param name="onFileProgress">
        ///     A action delegate to update progress
        /// </param>
        private bool ZENROTROWriteApplication(FileS19 s19file, ZenrotroFileId zenrotroFileId, uint controllerAddress, Action<ProgressEventArgs> onFileProgress = null)
        {
            uint bytesSent = 0;
            byte offset = 0;
            byte size;
            uint address;

            // Filled by ZenrotroInfo with the controller's StartAddress and FileSize for this file id.
            // These bound which image lines are written.
            var fileInfo = new ZenrotroFileInfoData();

            // Step 1 - Does this file have an image?
            // && Step 2 - Check the device clock status
            if ((zenrotroFileId != ZenrotroFileId.FILE_ID_LOADER) || ZENROTROCheckDeviceMode(zenrotroFileId, controllerAddress))
            {
                // Step 2 - Go to the start address of the firmware file
                if (!(ZenrotroInfo(controllerAddress, (byte)zenrotroFileId, 0, ref fileInfo)))
                {
                    Log.Warn($"Failed to retrieve the start and size of the firmware data from controller");
                    return false;
                }

                // The byte count is taken before erasing, so an image with nothing in range
                // returns false and leaves the controller's current file intact.
                var bytesToSend = GetTotalUpdateBytes(s19file, fileInfo.StartAddress, fileInfo.StartAddress + fileInfo.FileSize);

                if (bytesToSend <= 0)
                {
                    Log.Warn("There is nothing to send to the controller");
                    return false;
                }

                // Step 3 - Erase the data from that start address in the file
                if (!ZenrotroErase(controllerAddress, (byte)zenrotroFileId, 0))
                {
                    Log.Warn("Failed to erase the current data from the controller");
                    return false;
                }

                // Step 5 - Recheck the device clock status
                if (ZENROTROCheckDeviceMode(zenrotroFileId, controllerAddress))
                {
                    // Inform the user about the progress of the firmware update
                    // because the Donut wheel isn't much use.
                    onFileProgress?.Invoke(new ProgressEventArgs(0, bytesToSend));

                    // Step 6 - Read the lines from the firmware file
                    try
                    {
                        var fileLines = s19file.SRecordLines;
                        // Only S1, S2 and S3 data records are written. Headers, counts and start
                        // records are skipped.
                        for (var index = 0; index < fileLines.Count; index++)
                        {
                            // If this line isn't an S1, S2, or S3 then don't do anything
                            if (!((fileLines[index].Instruction == S19Line.S19Instruction.S1) ||
                                  (fileLines[index].Instruction == S19Line.S19Instruction.S2) ||
                                  (fileLines[index].Instruction == S19Line.S19Instruction.S3)))
                            {
                                continue;
                            }

                            // Record addresses are hex text. Each pair of hex characters in Data
                            // is one byte, so "0A1B2C" is 3 bytes.
                            address = uint.Parse(fileLines[index].Address, NumberStyles.HexNumber);
                            size = (byte)((fileLines[index].Data.Length) / 2);

                            // if the address falls between the address and size of the device and the buffer fits the data size
                            // then go ahead and proceed. Otherwise, do not parce to prevent growing the firmware
                            // every time we update.
                            if (!((address >= fileInfo.StartAddress) && ((address + size) < (fileInfo.StartAddress + fileInfo.FileSize))))
                            {
                                continue;
                            }

                            // A line that fails its own check aborts the update partway, after the
                            // erase.
                            if (fileLines[index].CheckLineForErrors())
                            {
                                Log.Warn("Line check failed");
                                return false;
                            }

                            var dataArray = new byte[size];

                            for (var i = 0; i < size; i++)
                            {
                                dataArray[i] = byte.Parse(fileLines[index].Data.Substring(i * 2, 2), NumberStyles.HexNumber);
                            }

                            // Each record goes out with its absolute address. The controller
                            // places it, so line order in the file does not matter.
                            var data = ZenrotroProtocol.S19FileWrite(this.LocalComputerId, controllerAddress, offset, (byte)zenrotroFileId, 0, address, dataArray);

                            Log.Trace("Writing file to controller...");

                            if (!Session.ZenrotroSend(controllerAddress, data, out var response, timeout: 1000, retries: 3))
                            {
                                Log.Warn($"Write Failed to send to controller {controllerAddress:X8}");
                                return false;
                            }

                            // This progress total counts only in-range lines that were sent, to
                            // match bytesToSend.
                            bytesSent += size;

                            onFileProgress?.Invoke(new ProgressEventArgs(bytesSent, bytesToSend));
                        }
                    }
                    catch (Exception e)
                    {
                        // Log the rats nest for later
                        Log.Error(e, "The inner workings of the S19 file application have failed");
                        return false;
                    }
                }
                else
                {
                    Log.Warn($"Controller {controllerAddress:X8} is not in the required mode after erase");
                    return false;
                }
            }
            else
            {
                Log.Warn($"Controller {controllerAddress:X8} is not in the required mode");
                return false;
            }

            // Show that progress is now complete.
            onFileProgress?.Invoke(new ProgressEventArgs(100));

            Log.Trace($"Successfully wrote a section of a firmware update for controller {controllerAddress:X8}");
            return true;
        }

        /// <summary>
        ///     Retrieve the total amount of bytes to update on the controller
        /// </summary>
        /// <param name="s19file">
        ///     The firmware file
        /// </param>
        /// <param name="start">
        ///     The start address of the firmware on the controller
        /// </param>
        /// <param name="end">
        ///     The end address of the firmware on the controller
        /// </param>
        private int GetTotalUpdateBytes(FileS19 s19file, uint start, uint end)
        {
            // Counting stops at the first line that fails its check or reaches the end address, so
            // the total can be lower than what the write loop later sends.
            var bytessent = 0;

            // Count the bytes in the file that will be written to the controller
            try
            {
                uint address;
                byte size;

                var fileLines = s19file.SRecordLines;
                for (var index = 0; index < fileLines.Count; index++)
                {
                    if (!((fileLines[index].Instruction == S19Line.S19Instruction.S1) ||
                          (fileLines[index].Instruction == S19Line.S19Instruction.S2) ||
                          (fileLines[index].Instruction == S19Line.S19Instruction.S3)))
                    {
                        continue;
                    }

                    if (fileLines[index].CheckLineForErrors())
                    {
                        break;
                    }

                    address = uint.Parse(fileLines[index].Address, NumberStyles.HexNumber);
                    size = (byte)(fileLines[index].Data.Length / 2);

                    if (address >= start)
                    {
                        // reached end of content, now going to the old image data
                        if (address + size >= end)
                            break;

                        bytessent += size;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Failed to retrieve total update bytes");
                // -1 signals a parse failure. The caller treats any value of 0 or below as nothing
                // to send.
                return -1;
            }

            return bytessent;
        }

        /// <summary>
        ///     Checks the device mode of the controller
        /// </summary>
        /// <param name="zenrotroFileId">
        ///     The id of the file
        /// </param>
        /// <param name="controllerAddress">
        ///     The address of the controller
        /// </param>
        private bool ZENROTROCheckDeviceMode(ZenrotroFileId zenrotroFileId, uint controllerAddress)
        {
            byte[] buffer = null;

            Log.Trace("Checking device mode...");

            // The mode byte tells which image is running: zero for the loader context, non-zero
            // for the application context, per the checks below.
            var success = PropertyGet(controllerAddress, (byte)ObjectType.Initialization, 0, (ushort)PropertyId.PROP_CLOCK_MODE, ref buffer);

            if (success)
            {
                // if (iLoaderOrApplication) ==  FILE_ID_APPLICATION operate in bootloader mode != 0 (means we have booted into app)
                // if (!iLoaderOrApplication) == FILE_ID_LOADER  operate in app mode == 0 (means we have booted into boot)
                if (zenrotroFileId == ZenrotroFileId.FILE_ID_APPLICATION)
                {
                    // if bootloader mode then proceed
                    if (buffer[0] != 0)
                    {
                        Log.Trace(
                            $"Successfully checked device mode {buffer[0]} for controller {controllerAddress:X8}");
                        return true;
                    }
                }
                else
                {
                    // if app mode then proceed
                    if (buffer[0] == 0)
                    {
                        Log.Trace(
                            $"Successfully checked device mode {buffer[0]} for controller {controllerAddress:X8}");
                        return true;
                    }
                }
            }
            else
            {
                Log.Warn($"Failed to check device mode for controller {controllerAddress:X8}");
            }

            return false;
        }

        #endregion

        #region ZENROTRO Network Handling

        private void ApplicationHandler(Object sender, IpPacketEventArgs e)
        {
            try
            {
                // Packets the session could not decrypt are reported as discoveries. The 4-byte
                // identifier is read from offset 1 of the raw data, so the controller still shows
                // up without a passphrase.
                if (!e.SuccessfullyDecrypted)
                {
                    var identifier = e.Packet.Data.DecodeUInt(1);
                    OnDiscovery(new DiscoveryEventArgs(identifier, e.Packet));
                    return;
                }

                var packetBytes = e.Packet.Data;

                var packet = new ZenrotroPacket(packetBytes);

                // Legacy frames carry a command. Only I_AM creates a connection; every other
                // legacy command goes out as an ApplicationMessage.
                if (packet.FrameType == (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY || packet.FrameType == (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY)
                {
                    var command = (CMDS)packet.Command;
                    if (command == CMDS.CMD_I_AM)
                    {
                        var serialAddress = 0u;
                        byte modelId = 0;
                        byte firmwareVersion = 0;
                        byte protocolVersion = 0;
                        uint status = 0;

                        FsProtocol.IAmDecode(packetBytes, ref serialAddress, ref modelId, ref firmwareVersion,
                            ref protocolVersion, ref status);
                        var findController = new IpConnection(e.Packet.Endpoint, serialAddress, modelId, firmwareVersion, protocolVersion,
                            status, packet.FrameType == (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY);
                        Session.Add(findController);
                        OnDiscovery(new DiscoveryEventArgs(serialAddress, findController));
                    }
                    else
                    {
                        OnApplicationMessage(new ApplicationEventArgs(packet));
                    }
                }
                else if (packet.FrameType == (byte)FrescoFrameType.ZENROTRO_FRAME_ANY || packet.FrameType == (byte)FrescoFrameType.ZENROTRO_FRAME)
                {
                    // Newer frames that are not responses are dropped silently.
                    if (packet.IsResponse)
                    {
                        var messageid = (ZenrotroMessage)packet.Command;
                        if (messageid == ZenrotroMessage.ZENROTRO_CMD_WHO_IS)
                        {
                            var zenrotroControllerInfo = new IpConnection.FirmwareControllerInfo();

                            ZenrotroProtocol.DecodeWhoIs(packet.Payload, ref zenrotroControllerInfo);
                            // WHO_IS responses become connections. Other responses are passed on
                            // as ApplicationMessage.
                            var findController = new IpConnection(e.Packet.Endpoint, zenrotroControllerInfo, packet.FrameType == (byte)FrescoFrameType.ZENROTRO_FRAME);
                            Session.Add(findController);
                            OnDiscovery(new DiscoveryEventArgs(zenrotroControllerInfo.SerialId, findController));
                        }
                        else
                        {
                            OnApplicationMessage(new ApplicationEventArgs(packet));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting IP session event handler");
                // The exception is rethrown after logging, so the session's event invoker sees the
                // failure.
                throw;
            }
        }
        #endregion

        #region Multicast Discovery

        public static async Task<IEnumerable<(IpLink Link, DiscoveryEventArgs Event)>> WhoIsAllAsync(
            IEnumerable<IpLink> links,
            PassphraseCache cache = null,
            Guid? projectId = null)
        {
            // Links are probed in parallel, so results are gathered in a thread-safe bag.
            var discoveries = new ConcurrentBag<(IpLink Link, DiscoveryEventArgs Event)>();
            await Task.WhenAll(links.Select(async l =>
            {
                // Each link gets a short-lived application, disposed after the 3 s WhoIsAsync
                // window. Its local id is the managed thread id at the moment of creation.
                using (var networkConnection = new FrescoApplication(Convert.ToUInt32(Thread.CurrentThread.ManagedThreadId),
                    l, cache: cache, projectId: projectId))
                {
                    using (Observable.FromEventPattern<DiscoveryEventArgs>(
                            h => networkConnection.Discovery += h,
                            h => networkConnection.Discovery -= h)
                        .Distinct(x => x.EventArgs.ControllerAddress)
                        .Subscribe(s =>
                            discoveries.Add((l, s.EventArgs))
                        ))
                    {
                        await networkConnection.WhoIsAsync();
                    }
                }
            }).ToArray());
            return discoveries;
        }

        #endregion
    }
}
