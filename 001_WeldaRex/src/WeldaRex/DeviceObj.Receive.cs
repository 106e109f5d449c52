/*
 * Handles the receive side and shutdown of a DeviceObj connection, along with its logging helpers
 * and outgoing writes. Bytes arriving on the serial port go through port_DataReceived to
 * processingAT or parseData. parseData feeds rbParser, sends each parsed ResMessage by event_type
 * to logs, the _listLastState queue and the subscriber events, then raises AllDataEvent with the
 * batch. Some messages start background threads that retry MMI registration or the tracer write,
 * and these report progress through reportMsg. write adds a sequence byte to matching frames and
 * sends them over the transport chosen by _bleMode.
 */
using ZENLEVIO;
using VELROVIO;
using LantaDex;
using LantaDex.Definitions;
using LantaDex.Objects;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WeldaRex.Rules;

namespace WeldaRex
{
	public partial class DeviceObj
	{
		/// <summary>
		/// Without a port logger, the exception goes to the shared logger from LogBinMsg.
		/// </summary>
		public void error(Exception task)
		{
			// Both branches write the same two lines, the formatted message and type and then the
			// stack trace; only the target logger differs.
			if (_log != null)
			{
				_log.writeError(AnnotationAdvisorRule.AwakeSingleton(16496) + task.Message + AnnotationAdvisorRule.AwakeSingleton(18594) + task.GetType().ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
				_log.writeError(task.StackTrace);
			}
			else
			{
				LogBinMsg helperField = LogBinMsg.getLog();
				helperField.writeError(AnnotationAdvisorRule.AwakeSingleton(16496) + task.Message + AnnotationAdvisorRule.AwakeSingleton(18594) + task.GetType().ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
				helperField.writeError(task.StackTrace);
			}
		}

		/// <summary>
		/// Unlike error(Exception), this overload has no fallback, so with no port logger the text
		/// is dropped. In BLE112 mode the connection handle is put in front of the text.
		/// </summary>
		public void error(string text)
		{
			if (_bleMode == DeviceObj.BLEMode.BLE112)
			{
				text = AnnotationAdvisorRule.AwakeSingleton(16496) + _ble112connection.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762) + text;
			}
			if (_log != null)
			{
				_log.writeError(text);
			}
		}

		/// <summary>
		/// Does nothing when no logger is attached.
		/// </summary>
		public void logKey(int num_key)
		{
			if (_log == null)
			{
				return;
			}
			_log.logKey(num_key);
		}

		/// <summary>
		/// Uses the same prefix and null rule as error(string), but writes through writeText
		/// instead of writeError.
		/// </summary>
		public void log(string msg)
		{
			if (_bleMode == DeviceObj.BLEMode.BLE112)
			{
				msg = AnnotationAdvisorRule.AwakeSingleton(16496) + _ble112connection.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762) + msg;
			}
			if (_log != null)
			{
				_log.writeText(msg);
			}
		}

		private void port_DataReceived(object last, SerialDataReceivedEventArgs ord)
		{
			try
			{
				// The sender is cast to SerialPort, so an event from any other source throws into
				// the catch below.
				SerialPort serialPort = (SerialPort)last;
				int bytesToRead = serialPort.BytesToRead;
				if (bytesToRead == 0)
				{
					return;
				}
				byte[] array = new byte[bytesToRead];
				int num = serialPort.Read(array, 0, bytesToRead);
				if (num <= 0)
				{
					return;
				}
				// Read may return fewer bytes than BytesToRead reported; the mismatch is logged and
				// only the bytes read are parsed.
				if (num != bytesToRead)
				{
					this._log.writeText(AnnotationAdvisorRule.AwakeSingleton(28468) + bytesToRead.ToString() + AnnotationAdvisorRule.AwakeSingleton(28612) + num.ToString());
					Array.Resize(ref array, num);
				}
				// The first unnamed thread that runs this handler is named after the port; the
				// null check keeps the name from being set again.
				if (Thread.CurrentThread.Name == null)
				{
					Thread.CurrentThread.Name = this._portname;
				}
				this.lastReceiveTime = DateTime.Now;
				// In HC-05 AT mode the bytes skip the packet parser entirely.
				if (this._isHC05_AT_mode)
				{
					this.processingAT(array);
				}
				else
				{
					this.parseData(array);
				}
			}
			catch (Exception ex)
			{
				// Any exception from reading, parsing or dispatch stops here and does not leave
				// the serial event; with no logger it goes to the console.
				if (this._log != null)
				{
					this._log.writeError(ex);
				}
				else
				{
					ConsoleX.WriteLine(ex.Message);
					ConsoleX.WriteLine(ex.StackTrace);
				}
			}
		}

		private void logTextPacket(ResMessage spec)
		{
			try
			{
				// The payload starts with a 3-byte header, zero-padded to 4 bytes. Its low 14 bits
				// give the text length and bits 22–23 give a kind field. Example on a
				// little-endian machine: header bytes 05 00 00 give num 5, length 5 and kind 0, so
				// the next 5 bytes are logged as ASCII.
				BinaryReader binaryReader = new BinaryReader(new MemoryStream(spec.getData()));
				byte[] value = binaryReader.ReadBytes(3);
				byte[] array = new byte[4];
				Array.Copy(value, array, value.Length);
				uint num = BitConverter.ToUInt32(array, 0);
				int num2 = (int)(num & 16383u);
				int num4 = (int)((num >> 22) & 3u);
				byte[] value2 = binaryReader.ReadBytes(num2);
				// Only kind 0 is logged. If fewer than num2 bytes remain, ReadBytes returns only
				// what is left.
				if (num4 != 0)
				{
					return;
				}
				this._log.logPacketText(Encoding.ASCII.GetString(value2));
			}
			catch (Exception ex)
			{
				this._log.writeError(ex);
			}
		}

		/// <summary>
		/// Feeds raw bytes to the parser and handles each complete packet. An empty batch
		/// returns before AllDataEvent is told.
		/// </summary>
		private bool parseData(byte[] config)
		{
			bool flag = false;
			// Every batch is logged raw and handed to rbParser. readNextMsg returns whatever
			// packets it yields and sets flag, which is passed back unchanged.
			this._log.logRx(config);
			this.rbParser.addBuf(config);
			List<ResMessage> list = this.rbParser.readNextMsg(ref flag);
			if (list.Count == 0)
			{
				return flag;
			}
			foreach (ResMessage current in list)
			{
				// The header and message, joined by a fixed separator, form the line used in the
				// text and fixed logs.
				string text = current.header + AnnotationAdvisorRule.AwakeSingleton(3580) + current.msg;
				// Types 16 and 4 are not text-logged here because logTextPacket and logLiveReport
				// cover them. Nothing is text-logged while _isMoreFrameRunning is set.
				if (!this._isMoreFrameRunning && current.event_type != 16 && current.event_type != 4)
				{
					this._log.writeText(text);
					if (this._isLogFixedLogRawData)
					{
						// Without a fixed-log form the plain line is written; otherwise a modified
						// header is paired with msg_fixed_log.
						if (current.msg_fixed_log == null)
						{
							this._log.logFixedLog(text);
						}
						else
						{
							string str = current.header;
							// header must be at least 8 characters long, or Remove throws.
							// That exception reaches the DataReceived handler's catch.
							str = str.Remove(7, 1);
							// Remove and Insert together replace the eighth character of the
							// header with a fixed marker.
							str = str.Insert(7, AnnotationAdvisorRule.AwakeSingleton(28658));
							this._log.logFixedLog(str + AnnotationAdvisorRule.AwakeSingleton(3580) + current.msg_fixed_log);
						}
					}
				}
				// Type 16 also falls through to the onCF1MessageNotify branch below, so both handlers run
				// for it.
				if (current.event_type == 16)
				{
					this.logTextPacket(current);
				}
				if (current.event_type == 2)
				{
					// Either of two fixed messages counts as the device powering off. The
					// registration flags are cleared, status is reported, and a synthetic
					// POWER_OFF state is queued and sent to onMMIStateNotify.
					if (current.msg.Equals(AnnotationAdvisorRule.AwakeSingleton(28664)) || current.msg.Equals(AnnotationAdvisorRule.AwakeSingleton(28690)))
					{
						this._is_reg_MMI = false;
						this._Mapper = false;
						this.reportMsg(AnnotationAdvisorRule.AwakeSingleton(28712));
						// The handler runs while the lock on _listLastState is held, so it
						// finishes before other threads can use that list under the same lock.
						lock (this._listLastState)
						{
							this._log.log(AnnotationAdvisorRule.AwakeSingleton(28742));
							ResMessage resMessage = new ResMessage();
							resMessage.state = MMI_P2P_STATE.USER_MMI_FSM_STATE_POWER_OFF;
							this._listLastState.Add(resMessage);
							if (this.onMMIStateNotify != null)
							{
								this.onMMIStateNotify(this, resMessage);
							}
						}
					}
					else
					{
						// This prefix starts reconnection off the receive thread: retryRegisterMMI when
						// _isAutoRegMMI is set, otherwise retryWriteTracerNvdsw.
						if (current.msg.StartsWith(AnnotationAdvisorRule.AwakeSingleton(28844)) && (this._isAutoRegMMI || this._isAutoWriteTracerNvdsw))
						{
							ThreadStart start = new ThreadStart(this.retryRegisterMMI);
							if (!this._isAutoRegMMI)
							{
								start = new ThreadStart(this.retryWriteTracerNvdsw);
							}
							// The retry gets its own highest-priority thread because registration
							// attempts block for up to 2000 ms each, which would hold up the
							// receive thread.
							Thread thread = new Thread(start);
							thread.Priority = ThreadPriority.Highest;
							thread.Start();
						}
					}
					// _isTracerNvdswStarted is never reset in this class, so this start runs at most once.
					if (this._isAutoWriteTracerNvdsw && !this._isTracerNvdswStarted)
					{
						this._isTracerNvdswStarted = true;
						Thread thread2 = new Thread(new ThreadStart(this.retryWriteTracerNvdsw));
						thread2.Start();
					}
				}
				else
				{
					if (current.event_type == 4)
					{
						// Live reports are logged and, when _frontlineLiveReport exists, passed on
						// as raw bytes.
						this._log.logLiveReport(current.raw_data);
						if (this._frontlineLiveReport != null)
						{
							this._frontlineLiveReport.sendFrame(current.raw_data);
						}
					}
					else
					{
						if (current.event_type == 7)
						{
							// Every state message sets _Mapper and is queued, including a
							// power-off state, which clears the flags again just below.
							this._Mapper = true;
							lock (this._listLastState)
							{
								this._listLastState.Add(current);
							}
							// Command responses are queued but not forwarded to onMMIStateNotify.
							if (current.state != MMI_P2P_STATE.MMI_CMD_RESPONSE && this.onMMIStateNotify != null)
							{
								this.onMMIStateNotify(this, current);
							}
							if (current.state == MMI_P2P_STATE.USER_MMI_FSM_STATE_POWER_OFF || current.state == MMI_P2P_STATE.TR_MMI_STATE_POWER_OFF)
							{
								this._is_reg_MMI = false;
								this._Mapper = false;
								this.reportMsg(AnnotationAdvisorRule.AwakeSingleton(28712));
							}
							Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(28906) + BitConverter.ToString(current.raw_data) + AnnotationAdvisorRule.AwakeSingleton(16496) + current.state.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
						}
						else
						{
							if (current.event_type == 12)
							{
								if (this.onTouchLiveReport != null)
								{
									this.onTouchLiveReport(this, current);
								}
							}
							else
							{
								if (current.event_type == 16)
								{
									if (this.onCF1MessageNotify != null)
									{
										this.onCF1MessageNotify(this, current);
									}
								}
								else
								{
									if (current.event_type == 14)
									{
										if (this.onHIDScanResult != null)
										{
											// read may return null, and in that case no scan
											// result is logged or raised.
											T_GAP_INQUIRY_RESULT_INFO inquiryResult = T_GAP_INQUIRY_RESULT_INFO.read(current.getData());
											if (inquiryResult != null)
											{
												this._log.log(AnnotationAdvisorRule.AwakeSingleton(28914) + inquiryResult.ToString());
												this.onHIDScanResult(this, inquiryResult);
											}
										}
									}
									else
									{
										if (current.event_type == 11)
										{
											try
											{
												byte[] array = current.getData();
												// Only frames whose first data byte has bit 0x40 set
												// reach onHAMessageNotify. An empty payload throws
												// on array[0], and the local catch logs it so the
												// loop goes on.
												if ((array[0] & 64) > 0 && this.onHAMessageNotify != null)
												{
													this.onHAMessageNotify(this, current);
												}
											}
											catch (Exception ex)
											{
												this._log.writeError(ex);
											}
										}
									}
								}
							}
						}
					}
				}
				if (this._isCaptureMode && current.event_type != 2)
				{
					// In capture mode every received packet except type 2 is recorded as a line of
					// its bytes with the separator replaced; write adds the lines for sent frames.
					this._captureLines.Add(AnnotationAdvisorRule.AwakeSingleton(28970) + BitConverter.ToString(current.raw_data).Replace(AnnotationAdvisorRule.AwakeSingleton(3580), AnnotationAdvisorRule.AwakeSingleton(2094)));
				}
			}
			// AllDataEvent gets the whole batch after the per-packet handling, including packets
			// already dispatched above.
			if (this.AllDataEvent != null)
			{
				this.AllDataEvent(this, list);
			}
			return flag;
		}

		private void retryWriteTracerNvdsw()
		{
			try
			{
				// With algo false nothing is written; write_tracer_nvdsw would return true at once
				// in that case anyway.
				if (!this.algo)
				{
					return;
				}
				this._log.log(AnnotationAdvisorRule.AwakeSingleton(28980));
				// Makes up to 10 tries, 50 ms apart. Each write_tracer_nvdsw call may itself wait up to
				// 3000 ms. The reported attempt number is 1-based.
				for (int i = 0; i < 10; i++)
				{
					if (!this.write_tracer_nvdsw())
					{
						Thread.Sleep(50);
					}
					else
					{
						// The log line shows the 0-based index i, while the status report shows i
						// + 1. If all 10 tries fail, the method ends without a report.
						this._log.log(AnnotationAdvisorRule.AwakeSingleton(29032) + i.ToString());
						this.reportMsg(AnnotationAdvisorRule.AwakeSingleton(29068) + (i + 1).ToString());
						Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(29032) + i.ToString());
						return;
					}
				}
			}
			catch (Exception ex)
			{
				if (this._log != null)
				{
					this._log.writeError(ex);
				}
			}
		}

		private void retryRegisterMMI()
		{
			try
			{
				// RegisterMMIStep carries this device and the attempt count into the follow-up
				// thread started on success.
				DeviceObj.RegisterMMIStep step = new DeviceObj.RegisterMMIStep();
				step.device = this;
				step.attempt = 0;
				// Makes up to 10 handshakes of up to 2000 ms each. On success, _is_reg_MMI is set before
				// the follow-up thread starts.
				while (step.attempt < 10)
				{
					if (!this.registerMMI(true, 2000))
					{
						Thread.Sleep(50);
					}
					else
					{
						this._log.log(AnnotationAdvisorRule.AwakeSingleton(29094));
						this._is_reg_MMI = true;
						// The follow-up runs on its own thread, so this retry thread ends right
						// after success. If all 10 attempts fail, nothing is reported.
						Thread thread = new Thread(new ThreadStart(step.run));
						thread.Start();
						break;
					}
					step.attempt++;
				}
			}
			catch (Exception ex)
			{
				if (this._log != null)
				{
					this._log.writeError(ex);
				}
			}
		}

		private void afterRegisterMMI(int flags_info)
		{
			try
			{
				// flags_info is shown as flags_info + 1. A second report with a suffix follows
				// only when the automatic tracer write is enabled and succeeds.
				this.reportMsg(AnnotationAdvisorRule.AwakeSingleton(29118) + (flags_info + 1).ToString());
				if (this._isAutoWriteTracerNvdsw && this.write_tracer_nvdsw())
				{
					this.reportMsg(AnnotationAdvisorRule.AwakeSingleton(29118) + (flags_info + 1).ToString() + AnnotationAdvisorRule.AwakeSingleton(29144));
				}
			}
			catch (Exception ex)
			{
				if (this._log != null)
				{
					this._log.writeError(ex);
				}
			}
		}

		/// <summary>
		/// Status text travels to onMMIStateNotify as a synthetic object. Nothing happens without
		/// subscribers.
		/// </summary>
		private void reportMsg(string res)
		{
			if (this.onMMIStateNotify == null)
			{
				return;
			}
			ResMessage resMessage = new ResMessage();
			resMessage.threadField = res;
			this.onMMIStateNotify(this, resMessage);
		}

		public void close(bool allowfirst = false)
		{
			DeviceObj.PortClose closing = new DeviceObj.PortClose();
			closing.device = this;
			closing.releaseLog = allowfirst;
			this.clearCacheData();
			// DefaultTimeout is set through the type, so this value applies to every ResReadInfo
			// and not just this device.
			ResReadInfo.DefaultTimeout = -1;
			try
			{
				// Clearing the flag and interrupting the thread stop the stream reader. Errors
				// here are ignored so the later steps still run.
				if (this._isNetworkStreamRunning)
				{
					this._isNetworkStreamRunning = false;
				}
				if (this._threadNetworkStream != null)
				{
					this._threadNetworkStream.Interrupt();
					this._threadNetworkStream = null;
				}
				this._network_stream = null;
			}
			catch (Exception)
			{
			}
			try
			{
				if (this._bc != null)
				{
					this._bc.Close();
				}
				this._bc = null;
			}
			catch (Exception ex)
			{
				this._log.writeError(ex);
			}
			if (this._port == null)
			{
				return;
			}
			DateTime now = DateTime.Now;
			// The port is closed on a helper thread that is joined for at most 1000 ms, so close
			// returns even if closing blocks. Afterwards the elapsed time is printed, and if _port
			// is still set, its IsOpen state too.
			Thread thread = new Thread(new ThreadStart(closing.run));
			thread.Start();
			thread.Join(1000);
			ConsoleX.WriteLine(AnnotationAdvisorRule.AwakeSingleton(16496) + this._portname + AnnotationAdvisorRule.AwakeSingleton(29150) + DateTime.Now.Subtract(now).TotalSeconds.ToString());
			if (this._port != null)
			{
				ConsoleX.WriteLine(AnnotationAdvisorRule.AwakeSingleton(29168) + this._port.IsOpen.ToString());
			}
		}

		private void closePort(bool usekey)
		{
			// The handler is removed before Close so no further DataReceived events reach
			// port_DataReceived for this port.
			this._port.DataReceived -= new SerialDataReceivedEventHandler(this.port_DataReceived);
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(16496) + this._portname + AnnotationAdvisorRule.AwakeSingleton(29234));
			this._log.log(AnnotationAdvisorRule.AwakeSingleton(16496) + this._portname + AnnotationAdvisorRule.AwakeSingleton(29234));
			// _port is set to null after Close, and write and close both check for that.
			this._port.Close();
			this._port = null;
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(16496) + this._portname + AnnotationAdvisorRule.AwakeSingleton(29280));
			this._log.log(AnnotationAdvisorRule.AwakeSingleton(16496) + this._portname + AnnotationAdvisorRule.AwakeSingleton(29280));
			// With usekey the logger is released too, and this._log becomes null.
			if (usekey)
			{
				if (this._log != null)
				{
					this._log.release();
				}
				this._log = null;
			}
		}

		public bool write_tracer_nvdsw()
		{
			// When algo is false this reports success without sending. Otherwise it sends a fixed
			// tracer command and returns write_tracer's result, waiting up to 3000 ms.
			return !this.algo || this.write_tracer(AnnotationAdvisorRule.AwakeSingleton(29324), 3000);
		}

		/// <summary>
		/// Sends one frame over the link chosen by _bleMode. A pending abort
		/// (_isAbort) makes exactly one call throw, and that call clears the flag.
		/// TimeoutException is rethrown to the caller; any other exception also propagates.
		/// </summary>
		public bool write(byte[] item, string pred = "", bool checkrole = true)
		{
			if (_isAbort)
			{
				_isAbort = false;
				throw new IxnoNo(AnnotationAdvisorRule.AwakeSingleton(29380));
			}
			bool result;
			try
			{
				// Frames whose first two bytes are 80 and 65 and whose fourth byte is 0 get a
				// sequence number written into byte 3, which changes the caller's array. The
				// counter wraps from 128 to 0: from 127 the frame gets 0, and from 0 it gets 1.
				if (item.Length >= 5 && item[0] == 80 && item[1] == 65 && item[3] == 0)
				{
					this._transmission += 1;
					if (this._transmission >= 128)
					{
						this._transmission = 0;
					}
					item[3] = this._transmission;
				}
				if (this.rbParser.IsCountResponseOTA)
				{
					// Each sent frame's array is added to _listFrameTrx under that list's lock,
					// and later changes to the array are visible there.
					lock (this.rbParser._listFrameTrx)
					{
						this.rbParser._listFrameTrx.Add(item);
						if (HAS_LOG_MORE_FRAME)
						{
							if (item.Length >= 10)
							{
								this._log.log(AnnotationAdvisorRule.AwakeSingleton(29394) + item[3].ToString(AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0'));
							}
						}
					}
				}
				// The transport follows _bleMode. For NETWORK_STREAM or the serial fallback, a
				// missing stream or port means nothing is sent, yet the method still returns true.
				if (this._bleMode == DeviceObj.BLEMode.BLE112)
				{
					this._ble112.write_attr(this._ble112connection, item, false);
				}
				else
				{
					if (this._bleMode == DeviceObj.BLEMode.BLE267)
					{
						this._ble267.write_attr_cmd(this._ble267connection, item);
					}
					else
					{
						if (this._bleMode == DeviceObj.BLEMode.HID)
						{
							this._hid.write(item);
						}
						else
						{
							if (this._bleMode == DeviceObj.BLEMode.NETWORK_STREAM)
							{
								if (this._network_stream != null)
								{
									this._network_stream.Write(item, 0, item.Length);
								}
							}
							else
							{
								if (this._port != null)
								{
									this._port.Write(item, 0, item.Length);
								}
							}
						}
					}
				}
				// When checkrole is false only the hex log line is skipped; the frame is still
				// sent and captured.
				if (checkrole && this._log != null)
				{
					this._log.writeText(BitConverter.ToString(item) + AnnotationAdvisorRule.AwakeSingleton(29418) + pred);
				}
				// In capture mode, a blank line separates each sent command from the previous one.
				// Received packets are appended by parseData.
				if (this._isCaptureMode)
				{
					if (this._captureLines.Count > 0)
					{
						this._captureLines.Add("");
					}
					this._captureLines.Add(AnnotationAdvisorRule.AwakeSingleton(29444) + BitConverter.ToString(item).Replace(AnnotationAdvisorRule.AwakeSingleton(3580), AnnotationAdvisorRule.AwakeSingleton(2094)));
				}
				result = true;
			}
			catch (TimeoutException ex)
			{
				throw ex;
			}
			return result;
		}
	}
}
