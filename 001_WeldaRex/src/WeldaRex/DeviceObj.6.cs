using ZENLEVIO;
using VELROVIO;
using LantaDex;
using LantaDex.Definitions;
using LantaDex.Models;
using LantaDex.Objects;
using LantaDex.Stubs;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WeldaRex.Mappers;
using WeldaRex.Resolvers;
using WeldaRex.Rules;
using WeldaRex.Transmitters;
using WeldaRex.Watchers;

namespace WeldaRex.Filters
{
	public partial class Interpreter : ReaderSerializer
	{
		/// <summary>
		/// Without a port logger, the exception goes to the shared logger from HelperField.
		/// </summary>
		public void PublishAdvisor(Exception task)
		{
			if (list != null)
			{
				list.ChangeError(AnnotationAdvisorRule.AwakeSingleton(16496) + task.Message + AnnotationAdvisorRule.AwakeSingleton(18594) + task.GetType().ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
				list.ChangeError(task.StackTrace);
			}
			else
			{
				HelperField helperField = HelperField.CalculateError();
				helperField.ChangeError(AnnotationAdvisorRule.AwakeSingleton(16496) + task.Message + AnnotationAdvisorRule.AwakeSingleton(18594) + task.GetType().ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
				helperField.ChangeError(task.StackTrace);
			}
		}

		public void ReflectAdvisor(string text)
		{
			if (_Definition == Interpreter.TraceSourceKind.O11JADESOURCE)
			{
				text = AnnotationAdvisorRule.AwakeSingleton(16496) + _IssuerResolver.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762) + text;
			}
			if (list != null)
			{
				list.ChangeError(text);
			}
		}

		public void UpdateAdvisor(int num_key)
		{
			if (list == null)
			{
				return;
			}
			list.DestroyError(num_key);
		}

		public void log(string msg)
		{
			if (_Definition == Interpreter.TraceSourceKind.O11JADESOURCE)
			{
				msg = AnnotationAdvisorRule.AwakeSingleton(16496) + _IssuerResolver.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762) + msg;
			}
			if (list != null)
			{
				list.PublishError(msg);
			}
		}

		/// <summary>
		/// DataReceived runs on a pool thread. Every exception is caught here, because an unhandled
		/// one there would end the process.
		/// </summary>
		private void DestroyAdvisor(object last, SerialDataReceivedEventArgs ord)
		{
			try
			{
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
				// Read may return fewer bytes than BytesToRead reported; the mismatch is logged.
				if (num != bytesToRead)
				{
					this.list.PublishError(AnnotationAdvisorRule.AwakeSingleton(28468) + bytesToRead.ToString() + AnnotationAdvisorRule.AwakeSingleton(28612) + num.ToString());
				}
				// The pool thread is named after the port once, so log lines can be told apart.
				if (Thread.CurrentThread.Name == null)
				{
					Thread.CurrentThread.Name = this.facade;
				}
				this.m_ThreadResolver = DateTime.Now;
				if (this.template)
				{
					this.RevertResolver(array);
				}
				else
				{
					this.VisitAdvisor(array);
				}
			}
			catch (Exception ex)
			{
				if (this.list != null)
				{
					this.list.CompareError(ex);
				}
				else
				{
					CustomerPublisherDef.OrderListener(ex.Message);
					CustomerPublisherDef.OrderListener(ex.StackTrace);
				}
			}
		}

		/// <summary>
		/// Parses one packet as a 3-byte little-endian header plus payload. The header is padded to
		/// 4 bytes so it can be read as a UInt32. The low 14 bits (mask 16383) give the payload
		/// length, and bits 22–23 give a 2-bit kind. Example: header 0A 00 00 gives length 10, kind
		/// 0, so the text is logged; header 0A 00 C0 gives kind 3, so the packet is ignored. If the
		/// packet is short, ReadBytes returns fewer bytes instead of throwing.
		/// </summary>
		private void CallAdvisor(PrinterCustomerObject spec)
		{
			try
			{
				BinaryReader binaryReader = new BinaryReader(new MemoryStream(spec.InstantiateError()));
				byte[] value = binaryReader.ReadBytes(3);
				byte[] array = new byte[4];
				Array.Copy(value, array, value.Length);
				uint num = BitConverter.ToUInt32(array, 0);
				int num2 = (int)(num & 16383u);
				int num4 = (int)((num >> 22) & 3u);
				byte[] value2 = binaryReader.ReadBytes(num2);
				if (num4 != 0)
				{
					return;
				}
				this.list.StartError(Encoding.ASCII.GetString(value2));
			}
			catch (Exception ex)
			{
				this.list.CompareError(ex);
			}
		}

		/// <summary>
		/// Feeds raw bytes to the parser and handles each complete packet. The local list shadows
		/// the logger field, so the logger is always reached through this.list. An empty batch
		/// returns before m_Utils is told.
		/// </summary>
		private bool VisitAdvisor(byte[] config)
		{
			bool flag = false;
			this.list.SearchError(config);
			this._Order.RegisterError(config);
			List<PrinterCustomerObject> list = this._Order.SetSerializer(ref flag);
			if (list.Count == 0)
			{
				return flag;
			}
			foreach (PrinterCustomerObject current in list)
			{
				string text = current.m_PageField + AnnotationAdvisorRule.AwakeSingleton(3580) + current.m_ErrorField;
				// Packet types 16 and 4 are never echoed as text.
				if (!this._Authentication && current.fieldField != 16 && current.fieldField != 4)
				{
					this.list.PublishError(text);
					if (this.consumerResolver)
					{
						if (current._SerializerField == null)
						{
							this.list.ReflectError(text);
						}
						else
						{
							string str = current.m_PageField;
							// m_PageField must be at least 8 characters long, or Remove throws.
							// That exception reaches the DataReceived handler's catch.
							str = str.Remove(7, 1);
							str = str.Insert(7, AnnotationAdvisorRule.AwakeSingleton(28658));
							this.list.ReflectError(str + AnnotationAdvisorRule.AwakeSingleton(3580) + current._SerializerField);
						}
					}
				}
				// Type 16 also falls through to the m_Method branch below, so both handlers run
				// for it.
				if (current.fieldField == 16)
				{
					this.CallAdvisor(current);
				}
				if (current.fieldField == 2)
				{
					if (current.m_ErrorField.Equals(AnnotationAdvisorRule.AwakeSingleton(28664)) || current.m_ErrorField.Equals(AnnotationAdvisorRule.AwakeSingleton(28690)))
					{
						this.test = false;
						this._Mapper = false;
						this.SelectAdvisor(AnnotationAdvisorRule.AwakeSingleton(28712));
						lock (this.m_Task)
						{
							this.list.log(AnnotationAdvisorRule.AwakeSingleton(28742));
							PrinterCustomerObject printerCustomerObject = new PrinterCustomerObject();
							printerCustomerObject.roleField = MapFieldWatcher.USER_MMI_FSM_STATE_POWER_OFF;
							this.m_Task.Add(printerCustomerObject);
							if (this._Token != null)
							{
								this._Token(this, printerCustomerObject);
							}
						}
					}
					else
					{
						// This prefix starts reconnection off the receive thread: PostAdvisor when
						// m_Class is set, otherwise NewAdvisor.
						if (current.m_ErrorField.StartsWith(AnnotationAdvisorRule.AwakeSingleton(28844)) && (this.m_Class || this.m_Indexer))
						{
							ThreadStart start = new ThreadStart(this.PostAdvisor);
							if (!this.m_Class)
							{
								start = new ThreadStart(this.NewAdvisor);
							}
							Thread thread = new Thread(start);
							thread.Priority = ThreadPriority.Highest;
							thread.Start();
						}
					}
					// _Request is never reset in this class, so this start runs at most once.
					if (this.m_Indexer && !this._Request)
					{
						this._Request = true;
						Thread thread2 = new Thread(new ThreadStart(this.NewAdvisor));
						thread2.Start();
					}
				}
				else
				{
					if (current.fieldField == 4)
					{
						this.list.ViewError(current.publisherField);
						if (this.m_HelperResolver != null)
						{
							this.m_HelperResolver.ManageBroadcaster(current.publisherField);
						}
					}
					else
					{
						if (current.fieldField == 7)
						{
							this._Mapper = true;
							lock (this.m_Task)
							{
								this.m_Task.Add(current);
							}
							// Command responses are queued but not forwarded to _Token.
							if (current.roleField != MapFieldWatcher.MMI_CMD_RESPONSE && this._Token != null)
							{
								this._Token(this, current);
							}
							if (current.roleField == MapFieldWatcher.USER_MMI_FSM_STATE_POWER_OFF || current.roleField == MapFieldWatcher.TR_MMI_STATE_POWER_OFF)
							{
								this.test = false;
								this._Mapper = false;
								this.SelectAdvisor(AnnotationAdvisorRule.AwakeSingleton(28712));
							}
							Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(28906) + BitConverter.ToString(current.publisherField) + AnnotationAdvisorRule.AwakeSingleton(16496) + current.roleField.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
						}
						else
						{
							if (current.fieldField == 12)
							{
								if (this._Reponse != null)
								{
									this._Reponse(this, current);
								}
							}
							else
							{
								if (current.fieldField == 16)
								{
									if (this.m_Method != null)
									{
										this.m_Method(this, current);
									}
								}
								else
								{
									if (current.fieldField == 14)
									{
										if (this.registry != null)
										{
											T_GAP_INQUIRY_RESULT_INFO inquiryResult = T_GAP_INQUIRY_RESULT_INFO.read(current.InstantiateError());
											if (inquiryResult != null)
											{
												this.list.log(AnnotationAdvisorRule.AwakeSingleton(28914) + inquiryResult.ToString());
												this.registry(this, inquiryResult);
											}
										}
									}
									else
									{
										if (current.fieldField == 11)
										{
											try
											{
												byte[] array = current.InstantiateError();
												// Only payloads with bit 0x40 of the first byte are
												// raised. An empty payload throws and is logged
												// here.
												if ((array[0] & 64) > 0 && this.context != null)
												{
													this.context(this, current);
												}
											}
											catch (Exception ex)
											{
												this.list.CompareError(ex);
											}
										}
									}
								}
							}
						}
					}
				}
				if (this._AdapterResolver && current.fieldField != 2)
				{
					this.m_ParamsResolver.Add(AnnotationAdvisorRule.AwakeSingleton(28970) + BitConverter.ToString(current.publisherField).Replace(AnnotationAdvisorRule.AwakeSingleton(3580), AnnotationAdvisorRule.AwakeSingleton(2094)));
				}
			}
			// Subscribers get the whole batch once, after every packet has been handled.
			if (this.m_Utils != null)
			{
				this.m_Utils(this, list);
			}
			return flag;
		}

		private void NewAdvisor()
		{
			try
			{
				if (!this.algo)
				{
					return;
				}
				this.list.log(AnnotationAdvisorRule.AwakeSingleton(28980));
				// Makes up to 10 tries, 50 ms apart. Each InitAdvisor call may itself wait up to
				// 3000 ms. The reported attempt number is 1-based.
				for (int i = 0; i < 10; i++)
				{
					if (!this.InitAdvisor())
					{
						Thread.Sleep(50);
					}
					else
					{
						this.list.log(AnnotationAdvisorRule.AwakeSingleton(29032) + i.ToString());
						this.SelectAdvisor(AnnotationAdvisorRule.AwakeSingleton(29068) + (i + 1).ToString());
						Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(29032) + i.ToString());
						return;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.list != null)
				{
					this.list.CompareError(ex);
				}
			}
		}

		private void PostAdvisor()
		{
			try
			{
				Interpreter.d d = new Interpreter.d();
				d._FacadeConsumer = this;
				d.m_ProccesorConsumer = 0;
				// Makes up to 10 handshakes of up to 2000 ms each. On success, test is set before
				// the follow-up thread starts.
				while (d.m_ProccesorConsumer < 10)
				{
					if (!this.SortObserver(true, 2000))
					{
						Thread.Sleep(50);
					}
					else
					{
						this.list.log(AnnotationAdvisorRule.AwakeSingleton(29094));
						this.test = true;
						Thread thread = new Thread(new ThreadStart(d.RevertTag));
						thread.Start();
						break;
					}
					d.m_ProccesorConsumer++;
				}
			}
			catch (Exception ex)
			{
				if (this.list != null)
				{
					this.list.CompareError(ex);
				}
			}
		}

		private void RunAdvisor(int flags_info)
		{
			try
			{
				this.SelectAdvisor(AnnotationAdvisorRule.AwakeSingleton(29118) + (flags_info + 1).ToString());
				if (this.m_Indexer && this.InitAdvisor())
				{
					this.SelectAdvisor(AnnotationAdvisorRule.AwakeSingleton(29118) + (flags_info + 1).ToString() + AnnotationAdvisorRule.AwakeSingleton(29144));
				}
			}
			catch (Exception ex)
			{
				if (this.list != null)
				{
					this.list.CompareError(ex);
				}
			}
		}

		/// <summary>
		/// Status text travels to _Token as a synthetic object. Nothing happens without
		/// subscribers.
		/// </summary>
		private void SelectAdvisor(string res)
		{
			if (this._Token == null)
			{
				return;
			}
			PrinterCustomerObject printerCustomerObject = new PrinterCustomerObject();
			printerCustomerObject.threadField = res;
			this._Token(this, printerCustomerObject);
		}

		/// <summary>
		/// Teardown order: the reader thread is stopped, then the socket is closed, then the serial
		/// port is closed.
		/// </summary>
		public void StopAdvisor(bool allowfirst = false)
		{
			Interpreter.f f = new Interpreter.f();
			f.m_ManagerConsumer = this;
			f.tokenConsumer = allowfirst;
			this.PrepareField();
			TemplateField._ProxyField = -1;
			try
			{
				if (this.listenerResolver)
				{
					this.listenerResolver = false;
				}
				if (this.m_DatabaseResolver != null)
				{
					this.m_DatabaseResolver.Interrupt();
					this.m_DatabaseResolver = null;
				}
				this.observerResolver = null;
			}
			catch (Exception)
			{
			}
			try
			{
				if (this.advisorResolver != null)
				{
					this.advisorResolver.Close();
				}
				this.advisorResolver = null;
			}
			catch (Exception ex)
			{
				this.list.CompareError(ex);
			}
			if (this.proccesor == null)
			{
				return;
			}
			DateTime now = DateTime.Now;
			// Close runs on its own thread and is joined for at most 1 s, so a hung close cannot
			// block the caller longer. The elapsed time is logged.
			Thread thread = new Thread(new ThreadStart(f.CancelProduct));
			thread.Start();
			thread.Join(1000);
			CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(16496) + this.facade + AnnotationAdvisorRule.AwakeSingleton(29150) + DateTime.Now.Subtract(now).TotalSeconds.ToString());
			if (this.proccesor != null)
			{
				CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(29168) + this.proccesor.IsOpen.ToString());
			}
		}

		private void ConcatAdvisor(bool usekey)
		{
			// The handler is detached before Close so no new DataReceived reaches a port being
			// torn down.
			this.proccesor.DataReceived -= new SerialDataReceivedEventHandler(this.DestroyAdvisor);
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(16496) + this.facade + AnnotationAdvisorRule.AwakeSingleton(29234));
			this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + this.facade + AnnotationAdvisorRule.AwakeSingleton(29234));
			this.proccesor.Close();
			this.proccesor = null;
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(16496) + this.facade + AnnotationAdvisorRule.AwakeSingleton(29280));
			this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + this.facade + AnnotationAdvisorRule.AwakeSingleton(29280));
			// With usekey the logger is released too, and this.list becomes null.
			if (usekey)
			{
				if (this.list != null)
				{
					this.list.PostError();
				}
				this.list = null;
			}
		}

		/// <summary>
		/// When algo is off this succeeds without sending anything. Otherwise it waits up to 3000
		/// ms.
		/// </summary>
		public bool InitAdvisor()
		{
			return !this.algo || this.DefineVisitor(AnnotationAdvisorRule.AwakeSingleton(29324), 3000);
		}

		/// <summary>
		/// Sends one frame over the link chosen by _Definition. A pending abort
		/// (_DecoratorResolver) makes exactly one call throw, and that call clears the flag.
		/// TimeoutException is rethrown to the caller; any other exception also propagates.
		/// </summary>
		public bool AssetAdvisor(byte[] item, string pred = "", bool checkrole = true)
		{
			if (this._DecoratorResolver)
			{
				this._DecoratorResolver = false;
				throw new IxnoNo(AnnotationAdvisorRule.AwakeSingleton(29380));
			}
			bool result;
			try
			{
				// For frames starting 80, 65 with byte 3 still 0, byte 3 is stamped with a rolling
				// sequence number. The counter counts 1..127 and then wraps to 0. The caller's
				// array is changed in place, so resending the same array keeps the first stamp.
				if (item.Length >= 5 && item[0] == 80 && item[1] == 65 && item[3] == 0)
				{
					this.m_AnnotationResolver += 1;
					if (this.m_AnnotationResolver >= 128)
					{
						this.m_AnnotationResolver = 0;
					}
					item[3] = this.m_AnnotationResolver;
				}
				// The sent frame is queued for the parser under its own lock so later replies can
				// be matched against it.
				if (this._Order.PopSerializer())
				{
					lock (this._Order.m_CollectionField)
					{
						this._Order.m_CollectionField.Add(item);
						if (this._Interceptor)
						{
							if (item.Length >= 10)
							{
								this.list.log(AnnotationAdvisorRule.AwakeSingleton(29394) + item[3].ToString(AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0'));
							}
						}
					}
				}
				if (this._Definition == Interpreter.TraceSourceKind.O11JADESOURCE)
				{
					this._Proc.write_attr(this._IssuerResolver, item, false);
				}
				else
				{
					if (this._Definition == Interpreter.TraceSourceKind.O11HTTPSOURCE)
					{
						this.resolverResolver.PushAnnotation(this.visitorResolver, item);
					}
					else
					{
						if (this._Definition == Interpreter.TraceSourceKind.O11HIDSOURCE)
						{
							this._FieldResolver.PushParams(item, pred);
						}
						else
						{
							if (this._Definition == Interpreter.TraceSourceKind.O11SOCKETSOURCE)
							{
								if (this.observerResolver != null)
								{
									this.observerResolver.Write(item, 0, item.Length);
								}
							}
							else
							{
								if (this.proccesor != null)
								{
									this.proccesor.Write(item, 0, item.Length);
								}
							}
						}
					}
				}
				if (checkrole && this.list != null)
				{
					this.list.PublishError(BitConverter.ToString(item) + AnnotationAdvisorRule.AwakeSingleton(29418) + pred);
				}
				// In capture mode, a blank line separates each sent command from the previous one.
				// Received packets are appended by VisitAdvisor.
				if (this._AdapterResolver)
				{
					if (this.m_ParamsResolver.Count > 0)
					{
						this.m_ParamsResolver.Add("");
					}
					this.m_ParamsResolver.Add(AnnotationAdvisorRule.AwakeSingleton(29444) + BitConverter.ToString(item).Replace(AnnotationAdvisorRule.AwakeSingleton(3580), AnnotationAdvisorRule.AwakeSingleton(2094)));
				}
				result = true;
			}
			catch (TimeoutException ex)
			{
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// Send gate used before every command. It only checks when m_Class is set and the link is
		/// a serial port; otherwise it always allows the send. A closed port refuses the send and
		/// records the refusal.
		/// </summary>
		public bool DefineAdvisor()
		{
			bool result;
			if (!this.m_Class)
			{
				result = true;
			}
			else
			{
				if (this._Definition != Interpreter.TraceSourceKind.O11PORTSOURCE)
				{
					result = true;
				}
				else
				{
					if (this.proccesor == null || !this.proccesor.IsOpen)
					{
						Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(29454) + this.facade);
						if (this.candidateResolver != null)
						{
							this.candidateResolver.SetBroadcaster(this.facade, AnnotationAdvisorRule.AwakeSingleton(29486), "", DateTime.Now, "");
						}
						result = false;
					}
					else
					{
						// The handshake runs once; test stays true until a power-off event clears
						// it. With m_Indexer, the follow-up after 1 s ignores its result.
						if (!this.test)
						{
							if (!this.SortObserver(true, 2000))
							{
								Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(29516));
								if (this.candidateResolver != null)
								{
									this.candidateResolver.SetBroadcaster(this.facade, AnnotationAdvisorRule.AwakeSingleton(29564), "", DateTime.Now, "");
								}
								return false;
							}
							this.test = true;
							this.SelectAdvisor(AnnotationAdvisorRule.AwakeSingleton(29602));
							if (this.m_Indexer)
							{
								Thread.Sleep(1000);
								this.InitAdvisor();
							}
						}
						result = true;
					}
				}
			}
			return result;
		}

		public byte InvokeAdvisor(bool setfirst)
		{
			TemplateField templateField = this.CalcAdvisor(66);
			byte result;
			// Command 66 answers with 16 bytes, and the two values of interest are bytes 14 and
			// 15. Any other reply, or no reply, yields 7.
			if (templateField.configurationField && templateField.codeField.Length == 16)
			{
				if (setfirst)
				{
					result = templateField.codeField[15];
				}
				else
				{
					result = templateField.codeField[14];
				}
			}
			else
			{
				result = 7;
			}
			return result;
		}

		public byte[] LogoutAdvisor()
		{
			byte[] result;
			TemplateField templateField = this.CalcAdvisor(66);
			if (templateField.configurationField && templateField.codeField.Length == 16)
			{
				byte[] array = new byte[2];
				array[0] = templateField.codeField[14];
				array[1] = templateField.codeField[15];
				result = array;
			}
			else
			{
				result = new byte[]
				{
					7,
					7
				};
			}
			return result;
		}

		public byte[] CountAdvisor()
		{
			byte[] result;
			TemplateField templateField = this.CalcAdvisor(64);
			// Command 64 answers with 20 bytes. Bytes 14–19 are copied out; otherwise an empty
			// array is returned.
			if (templateField.configurationField && templateField.codeField.Length == 20)
			{
				byte[] array = new byte[6];
				int num = 0;
				int num2 = 14;
				while (num2 < 20)
				{
					array[num] = templateField.codeField[num2];
					num2++;
					num++;
				}
				result = array;
			}
			else
			{
				result = new byte[0];
			}
			return result;
		}

		public TemplateField CalcAdvisor(byte column_task)
		{
			TemplateField templateField = new TemplateField();
			templateField._WriterField = new int[]
			{
				0,
				1,
				2,
				10,
				13
			};
			templateField._RecordField = new byte[]
			{
				80,
				73,
				7,
				128,
				0
			};
			// The waiter matches replies whose bytes at positions 0, 1, 2, 10 and 13 equal 80, 73,
			// 7, 128 and 0. It is registered even when DefineAdvisor then refuses to send, in
			// which case the empty template is returned.
			this._Order.FindError(templateField);
			TemplateField result;
			if (!this.DefineAdvisor())
			{
				result = templateField;
			}
			else
			{
				string commandName = AccountField.AssetError(column_task);
				byte[] array = new byte[]
				{
					80,
					65,
					7,
					0,
					3,
					8,
					0,
					column_task
				};
				this.AssetAdvisor(array, AnnotationAdvisorRule.AwakeSingleton(16496) + commandName + AnnotationAdvisorRule.AwakeSingleton(15762), true);
				DateTime now = DateTime.Now;
				templateField.MoveSerializer(3000);
				if (this.candidateResolver != null)
				{
					string threadField = BitConverter.ToString(templateField.codeField);
					this.candidateResolver.SetBroadcaster(this.facade, AccountField.AssetError(column_task), templateField.configurationField ? AnnotationAdvisorRule.AwakeSingleton(15784) : AnnotationAdvisorRule.AwakeSingleton(29634), now, threadField);
				}
				result = templateField;
			}
			return result;
		}

		public MapFieldWatcher OrderAdvisor(byte command)
		{
			MapFieldWatcher result;
			if (!this.DefineAdvisor())
			{
				result = MapFieldWatcher.UNKONW;
			}
			else
			{
				string commandName = AccountField.AssetError(command);
				TemplateField templateField = new TemplateField();
				templateField._WriterField = new int[]
				{
					0,
					1,
					2,
					10,
					13
				};
				templateField._RecordField = new byte[]
				{
					80,
					73,
					7,
					128,
					0
				};
				this._Order.FindError(templateField);
				// m_Task is cleared so only events arriving after this command remain.
				lock (this)
				{
					this.m_Task.Clear();
				}
				byte[] array = new byte[]
				{
					80,
					65,
					7,
					0,
					3,
					8,
					0,
					command
				};
				if (!this.AssetAdvisor(array, AnnotationAdvisorRule.AwakeSingleton(16496) + commandName + AnnotationAdvisorRule.AwakeSingleton(15762), true))
				{
					CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(29642) + commandName);
					this.list.PublishError(BitConverter.ToString(array) + AnnotationAdvisorRule.AwakeSingleton(29676) + commandName + AnnotationAdvisorRule.AwakeSingleton(15762));
					result = MapFieldWatcher.UNKONW;
				}
				else
				{
					DateTime now = DateTime.Now;
					// Subscribers see a synthetic entry carrying the command name before the reply
					// arrives.
					if (this.m_Utils != null)
					{
						PrinterCustomerObject printerCustomerObject = new PrinterCustomerObject();
						printerCustomerObject.m_ErrorField = AnnotationAdvisorRule.AwakeSingleton(16496) + commandName + AnnotationAdvisorRule.AwakeSingleton(15762);
						List<PrinterCustomerObject> items = new List<PrinterCustomerObject>
						{
							printerCustomerObject
						};
						this.m_Utils(this, items);
					}
					// Waits only if the reply has not already arrived. The flag is checked again
					// afterwards because Monitor.Wait can return on timeout.
					if (!templateField.configurationField)
					{
						lock (templateField)
						{
							Monitor.Wait(templateField, 3000);
						}
					}
					if (!templateField.configurationField)
					{
						result = MapFieldWatcher.UNKONW;
					}
					else
					{
						if (templateField.codeField.Length < 15)
						{
							result = MapFieldWatcher.UNKONW;
						}
						else
						{
							MapFieldWatcher mapFieldWatcher = MapFieldWatcher.UNKONW;
							// Only commands 65 and 113 are decoded into a state. Other commands
							// return UNKONW even when a reply arrives, though the reply is still
							// logged.
							if (command == 65 || command == 113)
							{
								Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(29714) + BitConverter.ToString(templateField.codeField));
								mapFieldWatcher = GetterPublisher.PrepareException(templateField.codeField);
							}
							string text = BitConverter.ToString(templateField.codeField) + AnnotationAdvisorRule.AwakeSingleton(29740) + mapFieldWatcher.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762);
							Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(29768) + text);
							this.list.PublishError(text);
							if (this.candidateResolver != null)
							{
								this.candidateResolver.SetBroadcaster(this.facade, AccountField.AssetError(command), templateField.configurationField ? AnnotationAdvisorRule.AwakeSingleton(15784) : AnnotationAdvisorRule.AwakeSingleton(29634), now, mapFieldWatcher.ToString());
							}
							result = mapFieldWatcher;
						}
					}
				}
			}
			return result;
		}

		public bool RestartAdvisor(bool updatesetup, int secondHigh = 3000)
		{
			string description = AnnotationAdvisorRule.AwakeSingleton(29776) + (updatesetup ? AnnotationAdvisorRule.AwakeSingleton(19326) : AnnotationAdvisorRule.AwakeSingleton(19316));
			// The waiter for message 3 is taken before sending. The frame's length byte of 2
			// covers the sub-command byte 2 and the on/off flag.
			TemplateField templateField = this._Order.ComputeError(3);
			List<byte> list = new List<byte>();
			list.Add(80);
			list.Add(65);
			list.Add(3);
			list.Add(0);
			list.Add(2);
			list.Add(2);
			if (updatesetup)
			{
				list.Add(1);
			}
			else
			{
				list.Add(0);
			}
			byte[] item = list.ToArray();
			this.AssetAdvisor(item, AnnotationAdvisorRule.AwakeSingleton(16496) + description + AnnotationAdvisorRule.AwakeSingleton(15762), true);
			return templateField.ResolveSerializer(2, secondHigh);
		}

		public byte[] ValidateAdvisor(byte[] i, int flags_vis = 3000)
		{
			TemplateField templateField = new TemplateField();
			templateField._WriterField = new int[]
			{
				0,
				1,
				2
			};
			templateField._RecordField = new byte[]
			{
				80,
				73,
				8
			};
			// The waiter is registered before sending. Here the length byte is a plain cast, so an
			// input longer than 255 bytes wraps the length silently.
			this._Order.FindError(templateField);
			List<byte> list = new List<byte>();
			list.AddRange(new byte[]
			{
				80,
				65,
				8,
				0,
				(byte)i.Length
			});
			list.AddRange(i);
			this.AssetAdvisor(list.ToArray(), AnnotationAdvisorRule.AwakeSingleton(29806), true);
			// A timeout throws. A reply without data yields an empty array, never null.
			if (!templateField.QuerySerializer(flags_vis))
			{
				throw new Exception(AnnotationAdvisorRule.AwakeSingleton(3586));
			}
			byte[] array = templateField.MapSerializer();
			byte[] result;
			if (array == null)
			{
				result = new byte[0];
			}
			else
			{
				result = array;
			}
			return result;
		}

		/// <summary>
		/// Drives the serial control lines. The first chain handles 241–244 and the second handles
		/// 245–250, so any code hits at most one branch. Codes 241–246 block the caller for the
		/// pulse time. Codes 247–250 only set a line level. Any code in 241–250 needs an open port
		/// object; other codes only record the result.
		/// </summary>
		public void ConnectAdvisor(byte num_param, byte[] selection = null)
		{
			string text = AccountField.AssetError(num_param);
			DateTime now = DateTime.Now;
			if (num_param == 241 || num_param == 243)
			{
				this.proccesor.RtsEnable = true;
				this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(29852));
				Thread.Sleep(this.publisherResolver);
				this.proccesor.RtsEnable = false;
				this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(29888) + this.publisherResolver.ToString());
			}
			else
			{
				if (num_param == 242 || num_param == 244)
				{
					this.proccesor.DtrEnable = true;
					this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(29942));
					Thread.Sleep(this.pageResolver);
					this.proccesor.DtrEnable = false;
					this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(29978) + this.pageResolver.ToString());
				}
			}
			// Codes 245 and 246 pulse the line low and then high, the inverse of 241–244.
			if (num_param == 245)
			{
				this.proccesor.RtsEnable = false;
				this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(30032));
				Thread.Sleep(this.publisherResolver);
				this.proccesor.RtsEnable = true;
				this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(30066) + this.publisherResolver.ToString());
			}
			else
			{
				if (num_param == 246)
				{
					this.proccesor.DtrEnable = false;
					this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(30122));
					Thread.Sleep(this.pageResolver);
					this.proccesor.DtrEnable = true;
					this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(30156) + this.pageResolver.ToString());
				}
				else
				{
					if (num_param == 247)
					{
						this.proccesor.RtsEnable = true;
						this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(29852));
					}
					else
					{
						if (num_param == 249)
						{
							this.proccesor.RtsEnable = false;
							this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(30032));
						}
						else
						{
							if (num_param == 248)
							{
								this.proccesor.DtrEnable = true;
								this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(29942));
							}
							else
							{
								if (num_param == 250)
								{
									this.proccesor.DtrEnable = false;
									this.list.log(AnnotationAdvisorRule.AwakeSingleton(16496) + text + AnnotationAdvisorRule.AwakeSingleton(30122));
								}
							}
						}
					}
				}
			}
			if (this.candidateResolver != null)
			{
				this.candidateResolver.SetBroadcaster(this.facade, text, AnnotationAdvisorRule.AwakeSingleton(15784), now, "");
			}
		}

		public TemplateField ComputeAdvisor(byte init, byte[] visitor = null)
		{
			// The reply waiter is registered before the frame is sent so a fast reply is not
			// missed.
			TemplateField templateField = this._Order.ValidateError(init);
			byte[] array = new byte[]
			{
				80,
				65,
				12,
				0,
				0,
				init
			};
			if (visitor != null && visitor.Length != 0)
			{
				List<byte> list = new List<byte>();
				list.AddRange(array);
				list.AddRange(visitor);
				array = list.ToArray();
			}
			// Byte 4 holds the number of bytes after the 5-byte header. Example: with no extra
			// data the frame is 6 bytes, so the length is 1 (just init). With 3 extra bytes the
			// length is 4. Convert.ToByte throws once this exceeds 255.
			array[4] = Convert.ToByte(array.Length - 5);
			this.AssetAdvisor(array, AnnotationAdvisorRule.AwakeSingleton(30212) + init.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)), true);
			if (!templateField.CloneSerializer(2000))
			{
				throw new Exception(AnnotationAdvisorRule.AwakeSingleton(30252));
			}
			return templateField;
		}
	}
}
