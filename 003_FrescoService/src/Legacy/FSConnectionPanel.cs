/*
 * Drives a line-based text protocol over one serial port to a panel that relays commands to
 * addressed modules. Send writes a command line and Receive reads one reply line, each mapping the
 * outcome to FSPanelStatus; SendWithResponse repeats that pair until it gets a reply. The
 * higher-level operations (module find and assign, get and set of parameters, module inventory
 * refresh, firmware download) build command strings on top of these calls. Most of them open the
 * port if needed and close it when done. Download runs the record transfer on a background task
 * that reports through DownloadProgressEvent and can be stopped with DownloadCancel.
 */
namespace FrescoService.Legacy
{
    using FrescoService;
    using FrescoService.Data;

    using System;
    using System.Diagnostics;
    using System.IO.Ports;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using NLog;

    public class FSConnectionPanel : IDisposable
    {
        /// <summary>
        /// The single port used by every method, including the background download task; it is
        /// created once and reconfigured by Connect.
        /// </summary>
        SerialPort _port;
        /// <summary>
        /// Modules keyed by long address, rebuilt by Refresh and read back as a snapshot by
        /// ConnectionStatus.
        /// </summary>
        Dictionary<uint, FSConnectionPanelStatus> _status;
        /// <summary>
        /// Passed as retry_count to SendWithResponse, whose loop runs retry_count + 1 times, so
        /// this allows up to 4 attempts.
        /// </summary>
        const int MAX_RETRIES = 3;
        /// <summary>
        /// Milliseconds slept after each failed send or receive before the next attempt.
        /// </summary>
        const int MAX_RETRY_DELAY = 500;
        /// <summary>
        /// Milliseconds a ReadLine may block before it throws TimeoutException, which Receive turns
        /// into Error.
        /// </summary>
        const int COM_READ_TIMEOUT = 3000;
        const int COM_WRITE_TIMEOUT = 3000;
        public const string AcuityPanelString = "Acuity Brands LMP Device";

        /// <summary>
        /// The most recent download's state, kept so DownloadCancel can reach it; each Download
        /// call replaces it.
        /// </summary>
        PanelDownloadTaskState downloadstate = null;

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        public event EventHandler<ProgressEventArgs> DownloadProgressEvent;

        /// <summary>
        /// Set only after a successful Open, so the parameterless Connect reopens the last port
        /// that actually worked.
        /// </summary>
        private string _portname = "";

        public FSConnectionPanel()
        {
            _port = new SerialPort();
            _status = new Dictionary<uint, FSConnectionPanelStatus>();
            _portname = "";
        }

        /// <summary>
        /// Connects the by com name.
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            if (string.IsNullOrEmpty(_portname))
            {
                return false;
            }
            return Connect(_portname);
        }

        /// <summary>
        /// Connects the by com name.
        /// </summary>
        /// <param name="portname">The portname.</param>
        /// <returns></returns>
        public bool Connect(string portname)
        {
            try
            {

				if (string.IsNullOrEmpty(portname))
				{
					return false;
				}

                // The port is closed first because SerialPort does not allow PortName to change
                // while it is open.
                if (_port.IsOpen)
                {
                    Disconnect();					
                }

				Trace.TraceInformation("Connect:{0}", portname);
				_port.PortName = portname;
				_port.ReadTimeout = COM_READ_TIMEOUT;
				_port.WriteTimeout = COM_WRITE_TIMEOUT;
				_port.Open();

				// Stored after Open succeeds, so a name that failed to open is never remembered.
				_portname = portname;
				return true;
            }
            catch (Exception e)
            {
                // Any failure to open, such as a missing or busy port, leaves the port closed and
                // reports false.
                Trace.TraceError("Connect:{0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public FSPanelStatus Send(string command)
        {
            try
            {
                // When closed, this tries to reopen the last good port but still fails this call;
                // a retrying caller such as SendWithResponse can succeed on its next attempt.
                if(!_port.IsOpen)
                {
                    Log.Debug(string.Format("Send:Not connected."));
                    Connect();
                    return FSPanelStatus.Error;
                }
                Log.Debug(string.Format("Send:{0}", command));
                _port.WriteLine(command);

                return FSPanelStatus.Okay;
            }
            catch(TimeoutException te)
            {
                System.Diagnostics.Trace.TraceError(string.Format("Send:TimeoutException. {0}", te.Message));
                return FSPanelStatus.Error;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(string.Format("Send:Exception. {0}", e.Message));
                return FSPanelStatus.Error;
            }
        }

        /// <summary>
        /// Receives the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public FSPanelStatus Receive(ref string data)
        {
            try
            {
                if(!_port.IsOpen)
                {
                    Log.Debug(string.Format("Receive:Not connected."));
                    return FSPanelStatus.Error;
                }
                // Blocks up to COM_READ_TIMEOUT; a timeout throws and is reported as Error by the
                // catch below.
                string line = _port.ReadLine();
                Log.Debug(string.Format("Receive:{0}", line));
                if (line == null) return FSPanelStatus.Error;
                // A reply of exactly "X" is Pending and leaves data unchanged, and
                // SendWithResponse treats it as a failed attempt and resends.
                if (line == "X") return FSPanelStatus.Pending;
                data = line;
                return FSPanelStatus.Okay;
            }
            catch (Exception ex)
            {
                Log.Debug(string.Format("Receive:Exception. {0}", ex.Message));
                return FSPanelStatus.Error;
            }
        }

        /// <summary>
        /// Sends the with response.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="data">The data.</param>
        /// <param name="retry_count">The retry count.</param>
        /// <returns></returns>
        public FSPanelStatus SendWithResponse(string command, ref string data, int retry_count)
        {
            // With retry_count 0 this is a single attempt; with MAX_RETRIES it is 4. In the worst
            // case each attempt can wait the full read timeout and then sleep 500 ms.
            for (int i = 0; i <= retry_count; i++)
            {
                try
                {
                    FSPanelStatus status = FSPanelStatus.Error;
                    status = Send(command);
                    if (status != FSPanelStatus.Okay)
                    {
                        System.Threading.Thread.Sleep(MAX_RETRY_DELAY);
                        continue;

                    }
                    // data is written only when the reply is Okay, so after a failure it keeps
                    // whatever the caller passed in.
                    status = Receive(ref data);
                    if (status != FSPanelStatus.Okay)
                    {
                        System.Threading.Thread.Sleep(MAX_RETRY_DELAY);
                        continue;
                    }
					return status;
                }
                catch (Exception ex)
                {
                    Log.Debug(string.Format("SendWithResponse:Exception. {0}", ex.Message));
                    return FSPanelStatus.Error;
                }
            }
            return FSPanelStatus.Error;
        }


        /// <summary>
        /// Finds the specified module with the given longaddress.
        /// </summary>
        /// <param name="longaddress">The longaddress.</param>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        public FSPanelStatus ModuleFind(uint longaddress, bool enable)
        {
            try
            {
                // Long address as 8 hex digits, e.g. 0x1A2B with enable true gives "F 00001A2B 1".
                // No reply is read.
                string command = string.Format("F {0:X8} {1}", longaddress, enable ? "1" : "0");
                if(!_port.IsOpen)
                {
                    _port.Open();
                }

                FSPanelStatus r = Send(command);
                _port.Close();

                return r;
            }
            catch (Exception)
            {
                return FSPanelStatus.Error;
            }
        }

        /// <summary>
        /// Sets the DMX level.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <returns></returns>
        public FSPanelStatus SetDMX(byte level)
        {
            try
            {
                // The level is written in decimal, e.g. 255 gives "DMX 255"; the port is closed
                // again straight after sending.
                string command = string.Format("DMX {0}", level);

                _port.Open();
                FSPanelStatus r = Send(command);
                _port.Close();

                return r;
            }
            catch (Exception)
            {
                return FSPanelStatus.Error;
            }
        }

        public FSPanelStatus ModuleAssign(uint longaddress, byte shortaddress)
        {
            try
            {
                // Long address padded to 8 hex digits, short address unpadded hex: 0x1A2B and 10
                // give "R 00001A2B A".
                string command = string.Format("R {0:X8} {1:X}", longaddress, shortaddress);
                if(!_port.IsOpen)
                {
                    _port.Open();
                }

                FSPanelStatus r = Send(command);

                _port.Close();
                return r;
            }
            catch (Exception)
            {
                return FSPanelStatus.Error;
            }
        }

        /// <summary>
        /// Determines if connected.
        /// </summary>
        /// <returns></returns>
        public bool IsConnected
        {
            get
            {
                return _port.IsOpen;
            }
        }

        /// <summary>
        /// Refreshes the module connection status.
        /// </summary>
        public void Refresh()
        {
            try
            {
				// The inventory request. The panel's reply lines are read until a Receive is not
				// Okay, whether from a timeout, an error or an "X". This method does not open the
				// port, so Connect must have succeeded first.
				string command = string.Format("I");
				string data = null;
				string[] items = null;

				// Cleared before sending, so a failed request leaves an empty module list.
				_status.Clear();

				if (Send(command) != FSPanelStatus.Okay)
				{
					return;
				}

				while (true)
				{
					if (Receive(ref data) != FSPanelStatus.Okay)
					{
						break;
					}

					// Expected form is "S <long hex> <short hex> <type>", e.g. "S 00001A2B 0A T"
					// gives long 0x1A2B, short 10. Lines whose first token is not "S" are skipped.
					// A short or non-hex line throws, which ends the refresh but keeps modules
					// already added.
					items = data.Split(' ');

					if (items[0] == "S")
					{
						uint longaddr = System.Convert.ToUInt32(items[1], 16);
						byte shortaddr = System.Convert.ToByte(items[2], 16);
						string moduletype = items[3];

						// A repeated long address only refreshes its timestamp; the first short
						// address and type seen are kept.
						if (_status.ContainsKey(longaddr))
						{
							_status[longaddr].Update();
						}
						else
						{
							Log.Debug(string.Format("Module Discovered {0:X}", longaddr));
							_status.Add(longaddr, new FSConnectionPanelStatus(longaddr, shortaddr, moduletype));
						}
					}
				}
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses hex text, e.g. "1A2B" gives 6699; non-hex text or more than 8 digits throws.
        /// </summary>
        public uint ConvertAsciiToHex(string asciiString)
        {
            return Convert.ToUInt32(asciiString, 16);
        }


        /// <summary>
        /// True only for two non-empty arrays of equal length whose elements match in order as
        /// exact, case-sensitive strings.
        /// </summary>
        private bool ValidateResponse(string[] response, string[] expectedresponse)
        {
            if (response == null) return false;
            if (expectedresponse == null) return false;
            if (response.Length == 0) return false;
            if (expectedresponse.Length == 0) return false;
            if (response.Length != expectedresponse.Length) return false;

            for (int i = 0; i < response.Length; i++)
            {
                if (response[i] != expectedresponse[i]) return false;
            }

            return true;


        }


        protected virtual void OnDownloadProgressEvent(ProgressEventArgs e)
        {
            // Handlers run synchronously on the calling thread, which for download progress is the
            // background task.
            DownloadProgressEvent?.Invoke(this, e);
        }


        /// <summary>
        /// Does nothing before the first Download; otherwise it signals the latest state, which
        /// DownloadProcess checks before each record.
        /// </summary>
        public void DownloadCancel()
        {
            if (downloadstate != null)
            {
                downloadstate.Cancel();
            }
        }

        /// <summary>
        /// Download the Firmware to a Module.
        /// </summary>
        /// <param name="longaddress">The longaddress.</param>
        /// <param name="firmwarefile">The firmwarefile.</param>
        /// <returns></returns>
        public FSPanelStatus Download(string longaddress, FileS19 firmwarefile)
        {
            
            // Okay here only means the task was started. The status DownloadProcess produces stays
            // inside the Task and never reaches this caller, so a progress value of 0 after
            // records have been sent is the only sign of failure.
            PanelDownloadTaskState taskstate = new PanelDownloadTaskState
            {
                FirmwareFile = firmwarefile,
                LongAddress = longaddress
            };

            downloadstate = taskstate;
            Task<FSPanelStatus> download =
                Task.Factory.StartNew<FSPanelStatus>(this.DownloadProcess, taskstate);

            return FSPanelStatus.Okay;
        }

        private FSPanelStatus DownloadProcess(object state)
        {
            PanelDownloadTaskState downloadstate = (PanelDownloadTaskState)state;

            string data = null;
            uint address;
            string longaddress = downloadstate.LongAddress;
            FileS19 firmwarefile = downloadstate.FirmwareFile;
            

            // The task opens the port itself and closes it on every return path.
            if (!_port.IsOpen)
            {
                _port.Open();
            }

            if (firmwarefile == null)
            {
                _port.Close();
                return FSPanelStatus.Error;
            }

            // Opens a download session. The reply must be exactly the three tokens "D", "S" and
            // the same longaddress text, so that text must match the panel's echo character for
            // character.
            string command = $"D S {longaddress}";
            FSPanelStatus r = SendWithResponse(command, ref data, MAX_RETRIES);
            if (r != FSPanelStatus.Okay)
            {
                // Module Not Found
                _port.Close();
                return FSPanelStatus.Error;
            }

            string[] items = data.Split(' ');
            if (!ValidateResponse(items, new string[] { "D", "S", longaddress }))
            {
                _port.Close();
                return FSPanelStatus.Error;
            }


            // Progress starts at 0 and then reports each record index against the total count.
            var records = firmwarefile.SRecordLines;
            OnDownloadProgressEvent(new ProgressEventArgs(0u));
            try
            {
                for (int i = 0; i < records.Count; i++)
                {
                    // Cancelling leaves the loop but still sends "D D", reports 100 and returns
                    // that send's status.
                    if (downloadstate.IsCancellationRequested) break;

                    OnDownloadProgressEvent(new ProgressEventArgs(i, records.Count));
                    // Only S1, S2 and S3 data records are sent; other record types are skipped but
                    // still count toward progress.
                    if (records[i].Instruction == S19Line.S19Instruction.S1 ||
                        records[i].Instruction == S19Line.S19Instruction.S2 ||
                        records[i].Instruction == S19Line.S19Instruction.S3)
                    {
                        // The record size as two hex digits.
                        string size = String.Format("{0:X2}", records[i].Size);
                        string adr = records[i].Address;
                        string db = records[i].DataAndChecksum;

                        address = ConvertAsciiToHex(adr);

                        command = $"D {longaddress} {size} {adr} {db}";
                        // The expected acknowledgement uses the address padded to 8 hex digits,
                        // e.g. record address "1000" must be answered with "D A 00001000".
                        adr = string.Format("{0:X8}", address);

                        r = SendWithResponse(command, ref data, MAX_RETRIES);
                        if (r != FSPanelStatus.Okay)
                        {
                            // Progress is reset to 0 whenever the transfer fails.
                            OnDownloadProgressEvent(new ProgressEventArgs(0u));
                            _port.Close();
                            return FSPanelStatus.Error;
                        }

                        items = data.Split(' ');
                        if (!ValidateResponse(items, new string[] { "D", "A", adr }))
                        {
                            OnDownloadProgressEvent(new ProgressEventArgs(0u));
                            _port.Close();
                            return FSPanelStatus.Error;
                        }

                    }
                }

				// Ends the session; it is sent once, no reply is read, and its status is what the
				// task returns.
				command = $"D D";
				r = Send(command);

			}

			catch (Exception e)
			{
				// Covers failures inside the loop, such as a record address that is not valid hex.
				Log.Debug(string.Format("Exception:{0}", e.Message));
				_port.Close();
				return FSPanelStatus.Error;
			}

            // Reported even when the loop ended by cancellation.
            OnDownloadProgressEvent(new ProgressEventArgs(100u));

            _port.Close();
            return r;
        }


        public FSPanelStatus Get(string shortaddress, string parameter, ref string data)
        {
            try
            {
                if(!_port.IsOpen)
                {
                    _port.Open();
                }

                string command = null;
                string response = null;
				string header = $"G {shortaddress} {parameter}";
				command = $"G {shortaddress} {parameter}";

				FSPanelStatus r = SendWithResponse(command, ref response, 0);

				if (r != FSPanelStatus.Okay)
				{
					_port.Close();
					return r;
				}

				if (!response.StartsWith(header))
				{
					_port.Close();
					return FSPanelStatus.Error;
				}

				// For header "G 0A LEVEL": reply "G 0A LEVEL 75" gives "75", and reply "G 0A
				// LEVEL" or "G 0A LEVEL " gives "".
				if (response.Length <= header.Length + 1)
				{
					data = "";
				}
				else
				{
					data = response.Substring(header.Length + 1);
				}

				_port.Close();

				return FSPanelStatus.Okay;
            }
            catch (Exception)
            {
                return FSPanelStatus.Error;
            }
        }

        /// <summary>
        /// Joins with single spaces, e.g. "LEVEL" and ["1","2"] give "LEVEL 1 2"; an empty array
        /// returns the parameter unchanged.
        /// </summary>
        private string CombineParamters(string parameter, string[] parameterdata)
        {
            string r = parameter;

            if (parameterdata.Length == 0) return r;

            for (int i = 0; i < parameterdata.Length; i++)
            {
                r = r + " " + parameterdata[i];
            }

            return r;
        }

        public FSPanelStatus Get(string shortaddress, string parameter, string[] parameterdata, ref string data)
        {
            string p = CombineParamters(parameter, parameterdata);

            return Get(shortaddress, p, ref data);
        }

        /// <summary>
        /// The joined text becomes the parameter, so the reply header checked by Set includes the
        /// values as well.
        /// </summary>
        public FSPanelStatus Set(string shortaddress, string parameter, string[] parameterdata, ref string data)
        {
			string pd = CombineParamters(parameter, parameterdata);
			return Set(shortaddress, pd, ref data);
        }

        /// <summary>
        /// Sets the specified shortaddress.
        /// </summary>
        /// <param name="shortaddress">The shortaddress.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public FSPanelStatus Set(string shortaddress, string parameter, ref string data)
        {
            try
            {
                string command = null;
                string response = null;
				string header = $"S {shortaddress} {parameter}";
				command = $"S {shortaddress} {parameter}";

                _port.Open();
                FSPanelStatus r = SendWithResponse(command, ref response, 0);
                _port.Close();

                if (r != FSPanelStatus.Okay)
                {
                    return FSPanelStatus.Error;

                }

                if (!response.StartsWith(header))
                {
                    return FSPanelStatus.Error;
                }

                if (response.Length <= header.Length + 1)
                {
                    data = "";
                }
                else
                {
                    data = response.Substring(header.Length + 1);
                }
                return FSPanelStatus.Okay;
            }
            catch (Exception)
            {
                return FSPanelStatus.Error;
            }
        }


        /// <summary>
        /// A new array of the objects from the last Refresh, so later refreshes do not change this
        /// array's contents.
        /// </summary>
        public FSConnectionPanelStatus[] ConnectionStatus()
        {
            return _status.Values.ToArray();
        }

        public void Disconnect()
        {
            try
            {
                // Close errors are ignored, so this never throws.
                if (_port.IsOpen)
                {
                    _port.Close();
                }
            }
            catch (Exception)
            {
            }

        }

        public void Dispose()
        {
            if (_port != null) _port.Close();
        }

    }
}
