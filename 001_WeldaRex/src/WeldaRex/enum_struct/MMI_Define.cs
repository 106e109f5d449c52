/*
 * Reads and writes the binary button and LED setting blocks, and turns them into DataTables and
 * CompareData rows for display and comparison. button_setting_s parses an 8-byte GPIO slot map and
 * a count byte, then 7-byte event records until the buffer ends; it resolves button bitmasks to
 * GPIO names through the slot map and an MMI_Mapping. MMI_LED parses five count-prefixed tables in
 * a fixed order, handing each record to a small tag type's read, and toImageData writes them back
 * in the same order. Bit-packed bytes are split with masks on read and rebuilt from their fields
 * on write. Both top-level classes load by parsing into a temporary instance and copying its
 * fields across.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using WeldaRex.mmi_mapping;

namespace WeldaRex.enum_struct
{
	/// <summary>
	/// Button configuration: eight GPIO slots plus a table of button event records. Each slot byte
	/// uses bit 7 as an enabled flag and bits 0-4 as a GPIO id from 0 to 31; bits 5-6 are ignored
	/// throughout. For example, slot byte 0x85 is enabled with GPIO id 5.
	/// </summary>
	public class button_setting_s : IImage
	{
		/// <summary>
		/// Starts as eight disabled slots and an empty event table, so the empty instance
		/// serializes to nine zero bytes.
		/// </summary>
		public button_setting_s()
		{
			this.button_gpio_map = new byte[8];
			this.button_event_number = 0;
			this.button_event_table = new event_rom_button_tag[0];
		}

		/// <summary>
		/// Parses into a temporary instance first, so a parse exception leaves this instance's
		/// fields unchanged.
		/// </summary>
		public void loadImage(byte[] data)
		{
			button_setting_s t = read(data);
			button_gpio_map = t.button_gpio_map;
			button_event_number = t.button_event_number;
			button_event_table = t.button_event_table;
		}

		/// <summary>
		/// Layout is 8 slot bytes, one count byte, then records of 7 bytes each: a little-endian
		/// 4-byte StateMask, then Button, Action and Event. The count byte is stored but not used
		/// to bound the loop; records are read until the stream ends. A tail shorter than 7 bytes
		/// makes BinaryReader throw EndOfStreamException.
		/// </summary>
		public static button_setting_s read(byte[] buf)
		{
			button_setting_s button_setting_s = new button_setting_s();
			List<event_rom_button_tag> list = new List<event_rom_button_tag>();
			using (MemoryStream memoryStream = new MemoryStream(buf))
			{
				BinaryReader binaryReader = new BinaryReader(memoryStream);
				button_setting_s.button_gpio_map = binaryReader.ReadBytes(8);
				button_setting_s.button_event_number = binaryReader.ReadByte();
				// Reading stops on stream length rather than on the count byte, so the parsed
				// table can hold a different number of records than button_event_number says.
				while (binaryReader.BaseStream.Position < binaryReader.BaseStream.Length)
				{
					event_rom_button_tag event_rom_button_tag = new event_rom_button_tag();
					event_rom_button_tag.StateMask = binaryReader.ReadUInt32();
					event_rom_button_tag.Button = binaryReader.ReadByte();
					event_rom_button_tag.Action = binaryReader.ReadByte();
					event_rom_button_tag.Event = binaryReader.ReadByte();
					list.Add(event_rom_button_tag);
				}
				if (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
				{
					Console.WriteLine("[ERROR][BUTTON]br.BaseStream.Position=" + binaryReader.BaseStream.Position.ToString());
					Console.WriteLine("[ERROR][BUTTON]br.BaseStream.Length=" + binaryReader.BaseStream.Length.ToString());
				}
			}
			button_setting_s.button_event_table = list.ToArray();
			return button_setting_s;
		}

		/// <summary>
		/// Removes every record whose Event id is in listEvt, keeps the rest in order, and resets
		/// the count byte to the new table length. An empty list returns without touching the table
		/// or the count.
		/// </summary>
		public void remove_event(List<byte> listEvt)
		{
			if (listEvt.Count == 0)
			{
				return;
			}
			List<event_rom_button_tag> list = new List<event_rom_button_tag>();
			foreach (event_rom_button_tag event_rom_button_tag in this.button_event_table)
			{
				if (!listEvt.Contains(event_rom_button_tag.Event))
				{
					list.Add(event_rom_button_tag);
				}
			}
			this.button_event_table = list.ToArray();
			this.button_event_number = ((this.button_event_table != null) ? ((byte)this.button_event_table.Length) : (byte)0);
		}

		/// <summary>
		/// Deep copy made by serializing and parsing again, so the copy shares no arrays or record
		/// objects with this instance. As a side effect, toImageData first resets
		/// button_event_number to the table length.
		/// </summary>
		public button_setting_s copy()
		{
			return button_setting_s.read(this.toImageData().ToArray());
		}

		/// <summary>
		/// Lists the GPIO names that can be offered for a button. With no mapping, or a mapping
		/// with no GPIO entries, it falls back to the 33 generic names IO_0 to IO_31 plus PWON_N.
		/// With product info present, only GPIOs the mapping reports as visible are kept; otherwise
		/// every mapped name is kept.
		/// </summary>
		public static List<string> getAllGPIO(MMI_Mapping mm)
		{
			List<string> list = new List<string>();
			if (mm != null && mm._dicGPIO.Count > 0)
			{
				if (mm._product_info != null)
				{
					foreach (KeyValuePair<byte, string> keyValuePair in mm._dicGPIO)
					{
						if (mm.isGPIOVisible(keyValuePair.Key))
						{
							list.Add(keyValuePair.Value);
						}
					}
				}
				else
				{
					list.AddRange(mm._dicGPIO.Values);
				}
			}
			else
			{
				int i = 0;
				while (i <= 31)
				{
					list.Add("IO_" + i.ToString());
					i++;
				}
				list.Add("PWON_N");
			}
			// Applied on every path, so INT_TOUCH_0 is never offered, whether it came from the
			// mapping or not.
			list.Remove("INT_TOUCH_0");
			return list;
		}

		/// <summary>
		/// Returns the GPIO id of each enabled slot, in slot order. Disabled slots are skipped, and
		/// a GPIO id used by two slots appears twice.
		/// </summary>
		public List<int> getGPIOUsedList()
		{
			List<int> list = new List<int>();
			byte[] array = this.button_gpio_map;
			checked
			{
				for (int i = 0; i < array.Length; i++)
				{
					byte b = array[i];
					byte b2 = (byte)((int)b >> 7);
					byte b3 = (byte)((int)b & 31);
					if (b2 != 0)
					{
						list.Add((int)b3);
					}
				}
				return list;
			}
		}

		/// <summary>
		/// Turns a button bitmask into GPIO names: bit i selects slot i of the slot map. The binary
		/// string is reversed so that index i matches bit i. For example, btn 5 gives "101", which
		/// selects slots 0 and 2. A selected slot that is disabled adds nothing.
		/// </summary>
		public string getButtonText(MMI_Mapping mm, byte btn)
		{
			char[] array = Convert.ToString((int)btn, 2).ToCharArray();
			Array.Reverse(array);
			List<string> list = new List<string>();
			checked
			{
				for (int i = 0; i < array.Length; i++)
				{
					if (array[i] == '1')
					{
						int index = i;
						byte b = this.button_gpio_map[index];
						byte b2 = (byte)((int)b >> 7);
						byte b3 = (byte)((int)b & 31);
						if (b2 != 0)
						{
							// Name lookup order is the mapping's GPIO name first, then PWON_N for
							// id 31, then the generic IO_n form. getGPIO and toStrGPIO use the
							// same order.
							if (mm._dicGPIO.ContainsKey(b3))
							{
								list.Add(mm._dicGPIO[b3]);
							}
							else if (b3 == 31)
							{
								list.Add("PWON_N");
							}
							else
							{
								list.Add("IO_" + b3.ToString());
							}
						}
					}
				}
				return Utils.toStr(list);
			}
		}

		/// <summary>
		/// Inverse of getButtonText. Each name is resolved to a GPIO id, and the bit of the first
		/// enabled slot holding that id is set. For example, "IO_5" with slot 2 holding 0x85 gives
		/// 4. A name that fits no rule throws. A resolvable name with no matching enabled slot is
		/// skipped, but throws if no bit at all ends up set.
		/// </summary>
		public byte getButtonValue(MMI_Mapping mm, string str)
		{
			List<string> list = Utils.toListString(str);
			Dictionary<string, byte> dictionary = Utils.reverseKV(mm._dicGPIO);
			byte b = 0;
			foreach (string text in list)
			{
				byte index = 0;
				if (dictionary.ContainsKey(text))
				{
					index = dictionary[text];
				}
				else if (object.Equals(text, "PWON_N"))
				{
					index = 31;
				}
				else if (text.StartsWith("IO_"))
				{
					// Everything after the prefix must parse as a byte, or Convert.ToByte throws.
					index = Convert.ToByte(text.Replace("IO_", ""));
				}
				else
				{
					throw new Exception("unknow_button : " + str);
				}
				checked
				{
					for (int i = 0; i < this.button_gpio_map.Length; i++)
					{
						byte b2 = this.button_gpio_map[i];
						byte b3 = (byte)((int)b2 >> 7);
						if (b3 != 0)
						{
							byte b4 = (byte)((int)b2 & 31);
							if (index == b4)
							{
								// i is below 8, so 2^i is at most 128 and fits in a byte.
								b |= (byte)Math.Pow(2.0, (double)i);
								break;
							}
						}
					}
				}
			}
			if (b == 0)
			{
				throw new Exception("gpio_id not found : " + str);
			}
			return b;
		}

		/// <summary>
		/// Names the GPIO of each enabled slot, in slot order, and skips disabled slots. Since the
		/// byte is shifted right by 7, b2 can only be 0 or 1, so the == 1 test matches the != 0
		/// test used elsewhere.
		/// </summary>
		public List<string> getGPIO(MMI_Mapping mm)
		{
			List<string> list = new List<string>();
			checked
			{
				for (int i = 0; i < this.button_gpio_map.Length; i++)
				{
					byte b = this.button_gpio_map[i];
					byte b2 = (byte)((int)b >> 7);
					byte b3 = (byte)((int)b & 31);
					if (b2 == 1)
					{
						if (mm._dicGPIO.ContainsKey(b3))
						{
							list.Add(mm._dicGPIO[b3]);
						}
						else if (b3 == 31)
						{
							list.Add("PWON_N");
						}
						else
						{
							list.Add("IO_" + b3.ToString());
						}
					}
				}
				return list;
			}
		}

		/// <summary>
		/// Builds comparison rows keyed by event name plus action name. The first row is a
		/// synthetic entry whose event is "button_gpio_map" and whose button lists the enabled GPIO
		/// names. That lets a change in the slot map appear as a row change too. It has no action
		/// or statemask entries.
		/// </summary>
		public CompareData toCompareData(MMI_Mapping mm)
		{
			CompareData compareData = new CompareData();
			compareData.key_columns = new string[]
			{
				"event",
				"action"
			};
			compareData.value_columns = new string[]
			{
				"button",
				"statemask"
			};
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary["event"] = "button_gpio_map";
			dictionary["button"] = Utils.toStr(this.getGPIO(mm));
			compareData._listData.Add(dictionary);
			event_rom_button_tag[] array = this.button_event_table;
			checked
			{
				for (int i = 0; i < array.Length; i++)
				{
					event_rom_button_tag event_rom_button_tag = array[i];
					Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
					dictionary2["event"] = mm.Event(event_rom_button_tag.Event);
					dictionary2["button"] = this.getButtonText(mm, event_rom_button_tag.Button);
					dictionary2["action"] = mm.ButtonTriggle(event_rom_button_tag.Action);
					dictionary2["statemask"] = button_setting_s.toButtonStatus(event_rom_button_tag.StateMask, mm._dicButtonStatus);
					compareData._listData.Add(dictionary2);
				}
				return compareData;
			}
		}

		/// <summary>
		/// Parses newline-separated state names into a 32-bit mask. Each name's index is set in a
		/// 32-character array that is then reversed, so index b lands on bit b. For example, a name
		/// mapped to 3 gives 8. Trim removes the carriage return of a Windows newline. A name not
		/// in the dictionary throws, and an index of 32 or more throws IndexOutOfRangeException.
		/// </summary>
		public static uint fromButtonStatus(string statemask, Dictionary<byte, string> dicMMI_State)
		{
			string[] array = statemask.Split(new char[]
			{
				'\n'
			});
			Dictionary<string, byte> dictionary = Utils.reverseKV(dicMMI_State);
			char[] array2 = Convert.ToString(0, 2).PadLeft(32, '0').ToCharArray();
			checked
			{
				foreach (string text in array)
				{
					string key = text.Trim();
					if (!dictionary.ContainsKey(key))
					{
						throw new Exception("define not found : " + key);
					}
					byte b = dictionary[key];
					array2[(int)b] = '1';
				}
				Array.Reverse(array2);
				return Convert.ToUInt32(new string(array2), 2);
			}
		}

		/// <summary>
		/// Renders each set bit of the mask, from low to high. Known bits become their state name;
		/// unknown bits become their one-based position. For example, mask 5 with only bit 0 named
		/// "A" gives "A,3". The separator depends on the item being appended: a newline before a
		/// name, a comma before a number.
		/// </summary>
		public static string toButtonStatus(uint statemask, Dictionary<byte, string> dicMMI_State)
		{
			char[] array = Convert.ToString((long)statemask, 2).PadLeft(32, '0').ToCharArray();
			Array.Reverse(array);
			StringBuilder stringBuilder = new StringBuilder();
			checked
			{
				for (int i = 0; i < array.Length; i++)
				{
					// Numbered entries are not names in the dictionary, so fromButtonStatus cannot
					// parse this text back when it contains them.
					if (array[i] != '0')
					{
						byte key = (byte)i;
						if (dicMMI_State.ContainsKey(key))
						{
							if (stringBuilder.Length > 0)
							{
								stringBuilder.Append(Environment.NewLine);
							}
							stringBuilder.Append(dicMMI_State[key]);
						}
						else
						{
							if (stringBuilder.Length > 0)
							{
								stringBuilder.Append(",");
							}
							stringBuilder.Append(checked(i + 1));
						}
					}
				}
				return stringBuilder.ToString();
			}
		}

		/// <summary>
		/// Serializes in the layout read expects. It first sets the count byte to the table length,
		/// so the header always matches the records written. The slot map is written as it is, so
		/// it must hold 8 bytes for read to parse the result back. A null table writes the header
		/// only.
		/// </summary>
		public List<byte> toImageData()
		{
			List<byte> list = new List<byte>();
			this.button_event_number = ((this.button_event_table != null) ? ((byte)this.button_event_table.Length) : (byte)0);
			checked
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
					binaryWriter.Write(this.button_gpio_map);
					binaryWriter.Write(this.button_event_number);
					if (this.button_event_table != null)
					{
						event_rom_button_tag[] array = this.button_event_table;
						for (int i = 0; i < array.Length; i++)
						{
							event_rom_button_tag event_rom_button_tag = array[i];
							// BinaryWriter writes the uint as 4 little-endian bytes, matching
							// ReadUInt32 in read.
							binaryWriter.Write(event_rom_button_tag.StateMask);
							binaryWriter.Write(event_rom_button_tag.Button);
							binaryWriter.Write(event_rom_button_tag.Action);
							binaryWriter.Write(event_rom_button_tag.Event);
						}
					}
					list.AddRange(memoryStream.ToArray());
				}
				return list;
			}
		}

		/// <summary>
		/// Returns one string per slot, with an empty string for a disabled slot. Unlike the other
		/// name lookups, a null mapping is allowed here; it falls back to PWON_N or IO_n.
		/// </summary>
		public string[] toStrGPIO(MMI_Mapping mm)
		{
			string[] array = new string[this.button_gpio_map.Length];
			checked
			{
				string[] result;
				try
				{
					for (int i = 0; i < this.button_gpio_map.Length; i++)
					{
						byte b = this.button_gpio_map[i];
						byte b2 = (byte)((int)b >> 7);
						byte b3 = (byte)((int)b & 31);
						if (b2 != 1)
						{
							array[i] = "";
						}
						else if (mm != null && mm._dicGPIO.ContainsKey(b3))
						{
							array[i] = mm._dicGPIO[b3];
						}
						else if (b3 == 31)
						{
							array[i] = "PWON_N";
						}
						else
						{
							array[i] = "IO_" + b3.ToString();
						}
					}
					result = array;
				}
				catch (Exception ex)
				{
					throw ex;
				}
				return result;
			}
		}

		/// <summary>
		/// One row per event record, with a one-based "no" column. The event, action and statemask
		/// columns use the same mapping calls as toCompareData, so both views show the same text.
		/// </summary>
		public DataTable toDataTable(MMI_Mapping mm)
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("no", typeof(int));
			dataTable.Columns.Add("event");
			dataTable.Columns.Add("button");
			dataTable.Columns.Add("action");
			dataTable.Columns.Add("statemask");
			int num = 0;
			checked
			{
				event_rom_button_tag[] array = this.button_event_table;
				for (int i = 0; i < array.Length; i++)
				{
					event_rom_button_tag event_rom_button_tag = array[i];
					num++;
					DataRow dataRow = dataTable.NewRow();
					dataRow["no"] = num;
					dataRow["event"] = mm.Event(event_rom_button_tag.Event);
					dataRow["button"] = this.getButtonText(mm, event_rom_button_tag.Button);
					dataRow["action"] = mm.ButtonTriggle(event_rom_button_tag.Action);
					dataRow["statemask"] = button_setting_s.toButtonStatus(event_rom_button_tag.StateMask, mm._dicButtonStatus);
					dataTable.Rows.Add(dataRow);
				}
				return dataTable;
			}
		}

		/// <summary>
		/// Returns the stored count byte, which after read may differ from the parsed table length
		/// until toImageData or remove_event resets it.
		/// </summary>
		public int getDataCount()
		{
			return (int)this.button_event_number;
		}

		public byte[] button_gpio_map;

		public byte button_event_number;

		public event_rom_button_tag[] button_event_table;

		/// <summary>
		/// Equals the number of slot bytes and the width of the byte button masks.
		/// </summary>
		public const int MAX_BUTTON_NUMBER = 8;
	}

	/// <summary>
	/// One button event record. Its serialized size is 7 bytes, in the field order below.
	/// </summary>
	public class event_rom_button_tag
	{
		/// <summary>
		/// Debug text: Action and Event in hex without padding, and StateMask as a 32-digit binary
		/// string with bit 31 first.
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Button=").Append(this.Button);
			stringBuilder.Append(",Action=0x").Append(this.Action.ToString("X"));
			stringBuilder.Append(",Event=0x").Append(this.Event.ToString("X"));
			stringBuilder.Append(",StateMask=").Append(Convert.ToString((long)this.StateMask, 2).PadLeft(32, '0'));
			return stringBuilder.ToString();
		}

		public uint StateMask;

		public byte Button;

		public byte Action;

		public byte Event;
	}

	/// <summary>
	/// LED configuration held as five tables, each preceded in the binary form by its own count
	/// byte. Each table and its count field are kept side by side.
	/// </summary>
	public class MMI_LED : IImage
	{
		public void loadImage(byte[] data)
		{
			MMI_LED t = read(data);
			event_table_number = t.event_table_number;
			read_event_table = t.read_event_table;
			state_map_number = t.state_map_number;
			read_state_mapping_table = t.read_state_mapping_table;
			status_number = t.status_number;
			read_status_mapping_table = t.read_status_mapping_table;
			status_create_cancel_number = t.status_create_cancel_number;
			read_status_create_cancel_table = t.read_status_create_cancel_table;
			tip_number = t.tip_number;
			read_tip_mapping_table = t.read_tip_mapping_table;
		}

		/// <summary>
		/// Reads, in order: event records of 13 bytes each, then state-to-LED pairs, status-to-LED
		/// pairs, event-to-status pairs and tip event-to-LED pairs, 2 bytes per pair. Each count is
		/// a single byte, so a table holds at most 255 records. A short buffer throws
		/// EndOfStreamException. Trailing bytes are only logged.
		/// </summary>
		public static MMI_LED read(byte[] buf)
		{
			MMI_LED mmi_LED = new MMI_LED();
			checked
			{
				using (MemoryStream memoryStream = new MemoryStream(buf))
				{
					BinaryReader binaryReader = new BinaryReader(memoryStream);
					mmi_LED.event_table_number = binaryReader.ReadByte();
					mmi_LED.read_event_table = new event_rom_led_tag[(int)mmi_LED.event_table_number];
					for (int i = 0; i < mmi_LED.read_event_table.Length; i++)
					{
						mmi_LED.read_event_table[i] = event_rom_led_tag.read(binaryReader);
					}
					mmi_LED.state_map_number = binaryReader.ReadByte();
					mmi_LED.read_state_mapping_table = new led_state_id_map_rom_table_tag[(int)mmi_LED.state_map_number];
					for (int j = 0; j < mmi_LED.read_state_mapping_table.Length; j++)
					{
						mmi_LED.read_state_mapping_table[j] = led_state_id_map_rom_table_tag.read(binaryReader);
					}
					mmi_LED.status_number = binaryReader.ReadByte();
					mmi_LED.read_status_mapping_table = new led_status_id_map_rom_table_tag[(int)mmi_LED.status_number];
					for (int k = 0; k < mmi_LED.read_status_mapping_table.Length; k++)
					{
						mmi_LED.read_status_mapping_table[k] = led_status_id_map_rom_table_tag.read(binaryReader);
					}
					mmi_LED.status_create_cancel_number = binaryReader.ReadByte();
					mmi_LED.read_status_create_cancel_table = new led_event_status_map_rom_table_tag[(int)mmi_LED.status_create_cancel_number];
					for (int l = 0; l < mmi_LED.read_status_create_cancel_table.Length; l++)
					{
						mmi_LED.read_status_create_cancel_table[l] = led_event_status_map_rom_table_tag.read(binaryReader);
					}
					mmi_LED.tip_number = binaryReader.ReadByte();
					mmi_LED.read_tip_mapping_table = new led_event_id_map_rom_table_tag[(int)mmi_LED.tip_number];
					for (int m = 0; m < mmi_LED.read_tip_mapping_table.Length; m++)
					{
						mmi_LED.read_tip_mapping_table[m] = led_event_id_map_rom_table_tag.read(binaryReader);
					}
					if (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
					{
						Console.WriteLine("LED.Position=" + binaryReader.BaseStream.Position.ToString());
						Console.WriteLine("LED.Length=" + binaryReader.BaseStream.Length.ToString());
					}
				}
				return mmi_LED;
			}
		}

		/// <summary>
		/// Writes each stored count byte, then the records of the matching array. The count is not
		/// recomputed from the array length, so anyone editing a table must update its count too,
		/// or read will misparse the result. Table order and field order inside each record must
		/// stay as read expects.
		/// </summary>
		public List<byte> toImageData()
		{
			List<byte> list = new List<byte>();
			checked
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
					binaryWriter.Write(this.event_table_number);
					event_rom_led_tag[] array = this.read_event_table;
					for (int i = 0; i < array.Length; i++)
					{
						event_rom_led_tag event_rom_led_tag = array[i];
						byte[] array2 = event_rom_led_tag.toBinary();
						binaryWriter.Write(array2);
					}
					binaryWriter.Write(this.state_map_number);
					led_state_id_map_rom_table_tag[] array3 = this.read_state_mapping_table;
					for (int j = 0; j < array3.Length; j++)
					{
						led_state_id_map_rom_table_tag led_state_id_map_rom_table_tag = array3[j];
						binaryWriter.Write(led_state_id_map_rom_table_tag.LedState);
						binaryWriter.Write(led_state_id_map_rom_table_tag.LedID);
					}
					binaryWriter.Write(this.status_number);
					led_status_id_map_rom_table_tag[] array4 = this.read_status_mapping_table;
					for (int k = 0; k < array4.Length; k++)
					{
						led_status_id_map_rom_table_tag led_status_id_map_rom_table_tag = array4[k];
						// The status map record has the packed status byte first and the LED id
						// second. The event-status table below has the reverse order.
						binaryWriter.Write(led_status_id_map_rom_table_tag.LedStatus.toBinary());
						binaryWriter.Write(led_status_id_map_rom_table_tag.LedID);
					}
					binaryWriter.Write(this.status_create_cancel_number);
					led_event_status_map_rom_table_tag[] array5 = this.read_status_create_cancel_table;
					for (int l = 0; l < array5.Length; l++)
					{
						led_event_status_map_rom_table_tag led_event_status_map_rom_table_tag = array5[l];
						binaryWriter.Write(led_event_status_map_rom_table_tag.LedEvent);
						binaryWriter.Write(led_event_status_map_rom_table_tag.LedStatus.toBinary());
					}
					binaryWriter.Write(this.tip_number);
					led_event_id_map_rom_table_tag[] array6 = this.read_tip_mapping_table;
					for (int m = 0; m < array6.Length; m++)
					{
						led_event_id_map_rom_table_tag led_event_id_map_rom_table_tag = array6[m];
						binaryWriter.Write(led_event_id_map_rom_table_tag.LedEvent);
						binaryWriter.Write(led_event_id_map_rom_table_tag.LedID);
					}
					list.AddRange(memoryStream.ToArray());
				}
				return list;
			}
		}

		/// <summary>
		/// Builds one comparison row per LED event record, keyed by the display name of the LED id.
		/// Names come from the state table, then the status table, then the tip table; a later
		/// table overwrites an earlier one for the same LED id. An id in none of them gets an empty
		/// name and priority.
		/// </summary>
		public CompareData toCompareData(MMI_Mapping mm)
		{
			CompareData compareData = new CompareData();
			compareData.key_columns = new string[]
			{
				"LEDEvent"
			};
			compareData.value_columns = new string[]
			{
				"LEDPrority",
				"LED1OnTime",
				"LED1OffTime",
				"LED1IdleTime",
				"LED1Flash",
				"LED2OnTime",
				"LED2OffTime",
				"LED2IdleTime",
				"LED2Flash",
				"LED2Follow",
				"LED3OnTime",
				"LED3OffTime",
				"LED3IdleTime",
				"LED3Flash",
				"LED3Follow"
			};
			checked
			{
				// Maps each status to its priority, taken from the create/cancel table; for a
				// repeated status the last record wins. The status loop below indexes this
				// dictionary directly, so a status that appears only in the status map throws
				// KeyNotFoundException.
				Dictionary<byte, byte> dictionary = new Dictionary<byte, byte>();
				led_event_status_map_rom_table_tag[] array = this.read_status_create_cancel_table;
				for (int i = 0; i < array.Length; i++)
				{
					led_event_status_map_rom_table_tag led_event_status_map_rom_table_tag = array[i];
					dictionary[led_event_status_map_rom_table_tag.LedStatus.Status] = led_event_status_map_rom_table_tag.LedStatus.Priority;
				}
				Dictionary<byte, string> dictionary2 = new Dictionary<byte, string>();
				Dictionary<byte, string> dictionary3 = new Dictionary<byte, string>();
				led_state_id_map_rom_table_tag[] array2 = this.read_state_mapping_table;
				for (int j = 0; j < array2.Length; j++)
				{
					led_state_id_map_rom_table_tag led_state_id_map_rom_table_tag = array2[j];
					dictionary2[led_state_id_map_rom_table_tag.LedID] = mm.LED_State(led_state_id_map_rom_table_tag.LedState);
					dictionary3[led_state_id_map_rom_table_tag.LedID] = "state(1)";
				}
				led_status_id_map_rom_table_tag[] array3 = this.read_status_mapping_table;
				for (int k = 0; k < array3.Length; k++)
				{
					led_status_id_map_rom_table_tag led_status_id_map_rom_table_tag = array3[k];
					dictionary2[led_status_id_map_rom_table_tag.LedID] = mm.LED_Status(led_status_id_map_rom_table_tag.LedStatus.Status);
					Dictionary<byte, string> dictionary4 = dictionary3;
					byte ledID = led_status_id_map_rom_table_tag.LedID;
					string str = "status (";
					byte b = dictionary[led_status_id_map_rom_table_tag.LedStatus.Status];
					// Priority is a 2-bit field from 0 to 3, so the label runs from "status (2)"
					// to "status (5)". For example, priority 1 gives "status (3)". This places it
					// between the fixed labels state(1) and tip(6).
					dictionary4[ledID] = str + (b + 2).ToString() + ")";
				}
				led_event_id_map_rom_table_tag[] array4 = this.read_tip_mapping_table;
				for (int l = 0; l < array4.Length; l++)
				{
					led_event_id_map_rom_table_tag led_event_id_map_rom_table_tag = array4[l];
					dictionary2[led_event_id_map_rom_table_tag.LedID] = mm.LED_Tip(led_event_id_map_rom_table_tag.LedEvent);
					dictionary3[led_event_id_map_rom_table_tag.LedID] = "tip(6)";
				}
				event_rom_led_tag[] array5 = this.read_event_table;
				for (int m = 0; m < array5.Length; m++)
				{
					event_rom_led_tag event_rom_led_tag = array5[m];
					Dictionary<string, string> dictionary5 = new Dictionary<string, string>();
					// ID is filled in but is neither a key nor a value column, so it does not take
					// part in the comparison.
					dictionary5["ID"] = "0x" + event_rom_led_tag.Id.ToString("X").PadLeft(2, '0');
					dictionary5["LEDEvent"] = (dictionary2.ContainsKey(event_rom_led_tag.Id) ? dictionary2[event_rom_led_tag.Id] : "");
					dictionary5["LEDPrority"] = (dictionary3.ContainsKey(event_rom_led_tag.Id) ? dictionary3[event_rom_led_tag.Id] : "");
					dictionary5["LED1OnTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led1_tag.OnTime);
					dictionary5["LED1OffTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led1_tag.OffTime);
					dictionary5["LED1IdleTime"] = mm.LEDIdle(event_rom_led_tag.led_table_led1_tag.IdleTime);
					dictionary5["LED1Flash"] = mm.LED_flash_mode(event_rom_led_tag.led_table_led1_tag.FlashMode);
					dictionary5["LED2OnTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led2_tag.OnTime);
					dictionary5["LED2OffTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led2_tag.OffTime);
					dictionary5["LED2IdleTime"] = mm.LEDIdle(event_rom_led_tag.led_table_led2_tag.IdleTime);
					dictionary5["LED2Flash"] = mm.LED_flash_mode(event_rom_led_tag.led_table_led2_tag.FlashMode);
					// LED2 and LED3 have a follow flag; LED1 does not.
					dictionary5["LED2Follow"] = ((event_rom_led_tag.led_table_led2_tag.FollowLed1 == 1) ? "Y" : "N");
					dictionary5["LED3OnTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led3_tag.OnTime);
					dictionary5["LED3OffTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led3_tag.OffTime);
					dictionary5["LED3IdleTime"] = mm.LEDIdle(event_rom_led_tag.led_table_led3_tag.IdleTime);
					dictionary5["LED3Flash"] = mm.LED_flash_mode(event_rom_led_tag.led_table_led3_tag.FlashMode);
					dictionary5["LED3Follow"] = ((event_rom_led_tag.led_table_led3_tag.FollowLed1 == 1) ? "Y" : "N");
					compareData._listData.Add(dictionary5);
				}
				return compareData;
			}
		}

		/// <summary>
		/// index selects which table to show: 0 for the resolved event view also built by
		/// toCompareData, 1 to 4 for the raw state, status, create/cancel and tip tables. Any other
		/// index returns a table with no columns. Column widths are written into the caller's
		/// dicVcWidth, which this method changes.
		/// </summary>
		public DataTable toDataTable(MMI_Mapping mm, int index, Dictionary<string, int> dicVcWidth)
		{
			DataTable dataTable = new DataTable();
			checked
			{
				if (index == 0)
				{
					Dictionary<byte, byte> dictionary = new Dictionary<byte, byte>();
					led_event_status_map_rom_table_tag[] array = this.read_status_create_cancel_table;
					for (int i = 0; i < array.Length; i++)
					{
						led_event_status_map_rom_table_tag led_event_status_map_rom_table_tag = array[i];
						dictionary[led_event_status_map_rom_table_tag.LedStatus.Status] = led_event_status_map_rom_table_tag.LedStatus.Priority;
					}
					Dictionary<byte, string> dictionary2 = new Dictionary<byte, string>();
					Dictionary<byte, string> dictionary3 = new Dictionary<byte, string>();
					led_state_id_map_rom_table_tag[] array2 = this.read_state_mapping_table;
					for (int j = 0; j < array2.Length; j++)
					{
						led_state_id_map_rom_table_tag led_state_id_map_rom_table_tag = array2[j];
						dictionary2[led_state_id_map_rom_table_tag.LedID] = mm.LED_State(led_state_id_map_rom_table_tag.LedState);
						dictionary3[led_state_id_map_rom_table_tag.LedID] = "state(1)";
					}
					led_status_id_map_rom_table_tag[] array3 = this.read_status_mapping_table;
					for (int k = 0; k < array3.Length; k++)
					{
						led_status_id_map_rom_table_tag led_status_id_map_rom_table_tag = array3[k];
						dictionary2[led_status_id_map_rom_table_tag.LedID] = mm.LED_Status(led_status_id_map_rom_table_tag.LedStatus.Status);
						Dictionary<byte, string> dictionary4 = dictionary3;
						byte ledID = led_status_id_map_rom_table_tag.LedID;
						string str = "status (";
						byte b = dictionary[led_status_id_map_rom_table_tag.LedStatus.Status];
						dictionary4[ledID] = str + (b + 2).ToString() + ")";
						if (led_status_id_map_rom_table_tag.LedID == 17)
						{
							Console.WriteLine(led_status_id_map_rom_table_tag.ToString() + "x01111111111");
							Console.WriteLine("t.LedStatus.Status=" + led_status_id_map_rom_table_tag.LedStatus.Status.ToString());
							Console.WriteLine("dicStatusPriority[t.LedStatus.Status]=" + dictionary[led_status_id_map_rom_table_tag.LedStatus.Status].ToString());
						}
					}
					led_event_id_map_rom_table_tag[] array4 = this.read_tip_mapping_table;
					for (int l = 0; l < array4.Length; l++)
					{
						led_event_id_map_rom_table_tag led_event_id_map_rom_table_tag = array4[l];
						dictionary2[led_event_id_map_rom_table_tag.LedID] = mm.LED_Tip(led_event_id_map_rom_table_tag.LedEvent);
						dictionary3[led_event_id_map_rom_table_tag.LedID] = "tip(6)";
					}
					dataTable.Columns.Add("ID");
					dataTable.Columns.Add("LEDEvent");
					dataTable.Columns.Add("LEDPrority");
					dataTable.Columns.Add("LED1OnTime");
					dataTable.Columns.Add("LED1OffTime");
					dataTable.Columns.Add("LED1IdleTime");
					dataTable.Columns.Add("LED1Flash");
					dataTable.Columns.Add("LED2OnTime");
					dataTable.Columns.Add("LED2OffTime");
					dataTable.Columns.Add("LED2IdleTime");
					dataTable.Columns.Add("LED2Flash");
					dataTable.Columns.Add("LED2Follow");
					dataTable.Columns.Add("LED3OnTime");
					dataTable.Columns.Add("LED3OffTime");
					dataTable.Columns.Add("LED3IdleTime");
					dataTable.Columns.Add("LED3Flash");
					dataTable.Columns.Add("LED3Follow");
					dicVcWidth["LEDEvent"] = 230;
					event_rom_led_tag[] array5 = this.read_event_table;
					for (int m = 0; m < array5.Length; m++)
					{
						event_rom_led_tag event_rom_led_tag = array5[m];
						DataRow dataRow = dataTable.NewRow();
						dataRow["ID"] = "0x" + event_rom_led_tag.Id.ToString("X").PadLeft(2, '0');
						dataRow["LEDEvent"] = (dictionary2.ContainsKey(event_rom_led_tag.Id) ? dictionary2[event_rom_led_tag.Id] : "");
						dataRow["LEDPrority"] = (dictionary3.ContainsKey(event_rom_led_tag.Id) ? dictionary3[event_rom_led_tag.Id] : "");
						dataRow["LED1OnTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led1_tag.OnTime);
						dataRow["LED1OffTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led1_tag.OffTime);
						dataRow["LED1IdleTime"] = mm.LEDIdle(event_rom_led_tag.led_table_led1_tag.IdleTime);
						dataRow["LED1Flash"] = mm.LED_flash_mode(event_rom_led_tag.led_table_led1_tag.FlashMode);
						dataRow["LED2OnTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led2_tag.OnTime);
						dataRow["LED2OffTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led2_tag.OffTime);
						dataRow["LED2IdleTime"] = mm.LEDIdle(event_rom_led_tag.led_table_led2_tag.IdleTime);
						dataRow["LED2Flash"] = mm.LED_flash_mode(event_rom_led_tag.led_table_led2_tag.FlashMode);
						dataRow["LED2Follow"] = ((event_rom_led_tag.led_table_led2_tag.FollowLed1 == 1) ? "Y" : "N");
						dataRow["LED3OnTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led3_tag.OnTime);
						dataRow["LED3OffTime"] = mm.LEDOnff(event_rom_led_tag.led_table_led3_tag.OffTime);
						dataRow["LED3IdleTime"] = mm.LEDIdle(event_rom_led_tag.led_table_led3_tag.IdleTime);
						dataRow["LED3Flash"] = mm.LED_flash_mode(event_rom_led_tag.led_table_led3_tag.FlashMode);
						dataRow["LED3Follow"] = ((event_rom_led_tag.led_table_led3_tag.FollowLed1 == 1) ? "Y" : "N");
						dataTable.Rows.Add(dataRow);
					}
				}
				else if (index == 1)
				{
					dataTable.Columns.Add("LedState");
					dataTable.Columns.Add("LedState_Name");
					dataTable.Columns.Add("LedID");
					dicVcWidth["LedState_Name"] = 230;
					led_state_id_map_rom_table_tag[] array6 = this.read_state_mapping_table;
					for (int n = 0; n < array6.Length; n++)
					{
						led_state_id_map_rom_table_tag led_state_id_map_rom_table_tag2 = array6[n];
						DataRow dataRow2 = dataTable.NewRow();
						dataRow2["LedState"] = led_state_id_map_rom_table_tag2.LedState;
						dataRow2["LedState_Name"] = mm.LED_State(led_state_id_map_rom_table_tag2.LedState);
						dataRow2["LedID"] = "0x" + led_state_id_map_rom_table_tag2.LedID.ToString("X").PadLeft(2, '0');
						dataTable.Rows.Add(dataRow2);
					}
				}
				else if (index == 2)
				{
					dataTable.Columns.Add("LedID");
					dataTable.Columns.Add("Status");
					dataTable.Columns.Add("Status_Name");
					dataTable.Columns.Add("Priority");
					dataTable.Columns.Add("Create");
					dicVcWidth["Status_Name"] = 220;
					led_status_id_map_rom_table_tag[] array7 = this.read_status_mapping_table;
					for (int num = 0; num < array7.Length; num++)
					{
						led_status_id_map_rom_table_tag led_status_id_map_rom_table_tag2 = array7[num];
						DataRow dataRow3 = dataTable.NewRow();
						dataRow3["LedID"] = "0x" + led_status_id_map_rom_table_tag2.LedID.ToString("X").PadLeft(2, '0');
						dataRow3["Status"] = led_status_id_map_rom_table_tag2.LedStatus.Status;
						dataRow3["Status_Name"] = mm.LED_Status(led_status_id_map_rom_table_tag2.LedStatus.Status);
						dataRow3["Priority"] = led_status_id_map_rom_table_tag2.LedStatus.Priority;
						dataRow3["Create"] = led_status_id_map_rom_table_tag2.LedStatus.Create;
						dataTable.Rows.Add(dataRow3);
					}
				}
				else if (index == 3)
				{
					dataTable.Columns.Add("LedEvent");
					dataTable.Columns.Add("LedEvent_Name");
					dataTable.Columns.Add("Status");
					dataTable.Columns.Add("Status_Name");
					dataTable.Columns.Add("Priority");
					dataTable.Columns.Add("Create");
					dicVcWidth["LedEvent_Name"] = 280;
					dicVcWidth["Status_Name"] = 220;
					led_event_status_map_rom_table_tag[] array8 = this.read_status_create_cancel_table;
					for (int num2 = 0; num2 < array8.Length; num2++)
					{
						led_event_status_map_rom_table_tag led_event_status_map_rom_table_tag2 = array8[num2];
						DataRow dataRow4 = dataTable.NewRow();
						dataRow4["LedEvent"] = "0x" + led_event_status_map_rom_table_tag2.LedEvent.ToString("X").PadLeft(2, '0');
						dataRow4["LedEvent_Name"] = mm.LED_Event(led_event_status_map_rom_table_tag2.LedEvent);
						dataRow4["Status"] = led_event_status_map_rom_table_tag2.LedStatus.Status;
						// The Status_Name here comes from OLD_LED_Status, while the status map
						// table at index 2 uses LED_Status for the same field.
						dataRow4["Status_Name"] = mm.OLD_LED_Status(led_event_status_map_rom_table_tag2.LedStatus.Status);
						dataRow4["Priority"] = led_event_status_map_rom_table_tag2.LedStatus.Priority;
						dataRow4["Create"] = led_event_status_map_rom_table_tag2.LedStatus.Create;
						dataTable.Rows.Add(dataRow4);
					}
				}
				else if (index == 4)
				{
					dataTable.Columns.Add("LedEvent");
					dataTable.Columns.Add("LedEvent_Name");
					dataTable.Columns.Add("LedID");
					dicVcWidth["LedEvent_Name"] = 230;
					led_event_id_map_rom_table_tag[] array9 = this.read_tip_mapping_table;
					for (int num3 = 0; num3 < array9.Length; num3++)
					{
						led_event_id_map_rom_table_tag led_event_id_map_rom_table_tag2 = array9[num3];
						DataRow dataRow5 = dataTable.NewRow();
						dataRow5["LedEvent"] = "0x" + led_event_id_map_rom_table_tag2.LedEvent.ToString("X").PadLeft(2, '0');
						dataRow5["LedEvent_Name"] = mm.LED_Tip(led_event_id_map_rom_table_tag2.LedEvent);
						dataRow5["LedID"] = "0x" + led_event_id_map_rom_table_tag2.LedID.ToString("X").PadLeft(2, '0');
						dataTable.Rows.Add(dataRow5);
					}
				}
				return dataTable;
			}
		}

		/// <summary>
		/// Returns the stored event count, not the array length; the two differ only if one was
		/// changed without the other.
		/// </summary>
		public int getDataCount()
		{
			return (int)this.event_table_number;
		}

		public byte event_table_number;

		public event_rom_led_tag[] read_event_table;

		public byte state_map_number;

		public led_state_id_map_rom_table_tag[] read_state_mapping_table;

		public byte status_number;

		public led_status_id_map_rom_table_tag[] read_status_mapping_table;

		public byte status_create_cancel_number;

		public led_event_status_map_rom_table_tag[] read_status_create_cancel_table;

		public byte tip_number;

		public led_event_id_map_rom_table_tag[] read_tip_mapping_table;
	}

	/// <summary>
	/// One LED event record: an id byte followed by three 4-byte LED settings, 13 bytes in all.
	/// toBinary and read use the same order.
	/// </summary>
	public class event_rom_led_tag
	{
		/// <summary>
		/// Creates all three LED settings, so toBinary works on a new instance without null checks.
		/// </summary>
		public event_rom_led_tag()
		{
			this.led_table_led1_tag = new led_table_led_tag();
			this.led_table_led2_tag = new led_table_led_tag();
			this.led_table_led3_tag = new led_table_led_tag();
		}

		public byte[] toBinary()
		{
			List<byte> list = new List<byte>
			{
				this.Id
			};
			list.AddRange(this.led_table_led1_tag.toBinary());
			list.AddRange(this.led_table_led2_tag.toBinary());
			list.AddRange(this.led_table_led3_tag.toBinary());
			return list.ToArray();
		}

		public static event_rom_led_tag read(BinaryReader br)
		{
			return new event_rom_led_tag
			{
				Id = br.ReadByte(),
				led_table_led1_tag = led_table_led_tag.read(br),
				led_table_led2_tag = led_table_led_tag.read(br),
				led_table_led3_tag = led_table_led_tag.read(br)
			};
		}

		public byte Id;

		public led_table_led_tag led_table_led1_tag;

		public led_table_led_tag led_table_led2_tag;

		public led_table_led_tag led_table_led3_tag;
	}

	/// <summary>
	/// Timing and flash settings for one LED, serialized as OffTime, IdleTime, OnTime and then one
	/// packed byte. The packed byte holds FlashMode in bits 0-4, Rev in bits 5-6 and FollowLed1 in
	/// bit 7.
	/// </summary>
	public class led_table_led_tag
	{
		public byte[] toBinary()
		{
			// Each field is shifted into place and masked, so values that do not fit are cut off
			// rather than spilling into other fields. For example, FlashMode 40 is stored as 8,
			// and Rev 4 is stored as 0.
			byte b = (byte)((int)(this.FlashMode & led_table_led_tag.mask_flash_mode) | (int)(this.Rev << 5 & led_table_led_tag.mask_rev) | (int)(this.FollowLed1 << 7 & led_table_led_tag.mask_follow_led1));
			return new byte[]
			{
				this.OffTime,
				this.IdleTime,
				this.OnTime,
				b
			};
		}

		public static led_table_led_tag read(BinaryReader br)
		{
			led_table_led_tag led_table_led_tag = new led_table_led_tag();
			led_table_led_tag.OffTime = br.ReadByte();
			led_table_led_tag.IdleTime = br.ReadByte();
			led_table_led_tag.OnTime = br.ReadByte();
			// Split by mask and shift. For example, 0xA3 gives FlashMode 3, Rev 1 and FollowLed1
			// 1.
			byte b = br.ReadByte();
			led_table_led_tag.FlashMode = (byte)(b & led_table_led_tag.mask_flash_mode);
			led_table_led_tag.Rev = (byte)((b & led_table_led_tag.mask_rev) >> 5);
			led_table_led_tag.FollowLed1 = (byte)((b & led_table_led_tag.mask_follow_led1) >> 7);
			return led_table_led_tag;
		}

		public byte OffTime;

		public byte IdleTime;

		public byte OnTime;

		public byte FlashMode;

		public byte Rev;

		public byte FollowLed1;

		/// <summary>
		/// The three masks are 0x1F, 0x60 and 0x80. They do not overlap, so every bit of the byte
		/// belongs to exactly one field.
		/// </summary>
		public static byte mask_flash_mode = Convert.ToByte("00011111", 2);

		public static byte mask_rev = Convert.ToByte("01100000", 2);

		public static byte mask_follow_led1 = Convert.ToByte("10000000", 2);
	}

	/// <summary>
	/// One packed status byte: Status in bits 0-4, Priority in bits 5-6 and Create in bit 7. This
	/// is the same bit layout as the LED flags byte.
	/// </summary>
	public class led_status_tag
	{
		/// <summary>
		/// Rebuilt from the fields alone. param is ignored, so editing Status, Priority or Create
		/// changes the output even though param keeps the old raw byte.
		/// </summary>
		public byte toBinary()
		{
			return (byte)((int)(this.Status & led_status_tag.mask_status) | (int)(this.Priority << 5 & led_status_tag.mask_priority) | (int)(this.Create << 7 & led_status_tag.mask_create));
		}

		public static led_status_tag read(BinaryReader br)
		{
			led_status_tag led_status_tag = new led_status_tag();
			// Keeps the raw byte as read; only read sets param.
			led_status_tag.param = br.ReadByte();
			led_status_tag.Status = (byte)(led_status_tag.param & led_status_tag.mask_status);
			led_status_tag.Priority = (byte)((led_status_tag.param & led_status_tag.mask_priority) >> 5);
			led_status_tag.Create = (byte)((led_status_tag.param & led_status_tag.mask_create) >> 7);
			return led_status_tag;
		}

		public byte param;

		public byte Status;

		public byte Priority;

		public byte Create;

		public static byte mask_status = Convert.ToByte("00011111", 2);

		public static byte mask_priority = Convert.ToByte("01100000", 2);

		public static byte mask_create = Convert.ToByte("10000000", 2);
	}

	/// <summary>
	/// State-to-LED pair, serialized as LedState then LedID.
	/// </summary>
	public class led_state_id_map_rom_table_tag
	{
		public static led_state_id_map_rom_table_tag read(BinaryReader br)
		{
			return new led_state_id_map_rom_table_tag
			{
				LedState = br.ReadByte(),
				LedID = br.ReadByte()
			};
		}

		public byte LedState;

		public byte LedID;
	}

	/// <summary>
	/// Status-to-LED pair, serialized as the packed status byte first, then LedID.
	/// </summary>
	public class led_status_id_map_rom_table_tag
	{
		public static led_status_id_map_rom_table_tag read(BinaryReader br)
		{
			return new led_status_id_map_rom_table_tag
			{
				LedStatus = led_status_tag.read(br),
				LedID = br.ReadByte()
			};
		}

		public led_status_tag LedStatus;

		public byte LedID;
	}

	/// <summary>
	/// Event-to-status pair used for the create/cancel table, serialized as LedEvent first, then
	/// the packed status byte.
	/// </summary>
	public class led_event_status_map_rom_table_tag
	{
		public static led_event_status_map_rom_table_tag read(BinaryReader br)
		{
			return new led_event_status_map_rom_table_tag
			{
				LedEvent = br.ReadByte(),
				LedStatus = led_status_tag.read(br)
			};
		}

		public byte LedEvent;

		public led_status_tag LedStatus;
	}
}
