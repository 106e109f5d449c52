/*
 * Static helpers for voice prompts and tones. They map a project id to an image version string or
 * an event CSV, and keep a byte-to-name table of events that EventName reads. They save and load
 * two folder paths in voice_prompt.ini and turn tone lists into CSV text and back. For audio, they
 * run executables found under _tempPath: conver2imagebin sends WAV audio through encoder.exe into
 * image bytes, while playWav and playTone send image bytes through a decoder and either play the
 * PCM result or write it as WAV. Each of these three works through fixed temp file names that it
 * deletes before and after the run.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using WeldaRex.mmi_db.dao;
using WeldaRex.mmi_mapping;

namespace WeldaRex
{
    public class AudioUtil
    {
        /// <summary>
        /// Shared logger. readINI, writeINI, initEventId and conver2imagebin write the exceptions
        /// they catch to it.
        /// </summary>
        private static LogBinMsg _log = LogBinMsg.getLog();

        /// <summary>最大帧数</summary>
        public static int MAX_AUDIO_DATA_IMAGE_SIZE = 250;

        /// <summary>
        /// Default tone CSV read by the parameterless getToneSample; the relative path resolves
        /// against the process current directory.
        /// </summary>
        private static String _filename_tone_sample = "data\\ToneSample_Tone_03.csv";

        /// <summary>
        /// Fallback event CSV that initEventId reads when it is given no MMI_Mapping.
        /// </summary>
        private static String _filename_event_setting = "data\\EventSetting.csv";
        //2017.08.09 add new vp_file to host
        public static String _file_event_setting_267g = "DB\\config\\vp_event\\EventSetting267.csv";
        /// <summary>
        /// Per-project event CSVs chosen by readEventByProject; there is no 267c file because that
        /// project reuses the 267g one.
        /// </summary>
        public static String _file_event_setting_279 = "DB\\config\\vp_event\\EventSetting279.csv";
        public static String _file_event_setting_279c = "DB\\config\\vp_event\\EventSetting279c.csv";
        public static String _file_event_setting_279c_dongle = "DB\\config\\vp_event\\EventSetting279c_dongle.csv";
        public static String _file_event_setting_279c_adapter = "DB\\config\\vp_event\\EventSetting279c_adapter.csv";
        public static String _file_event_setting_279c_ha = "DB\\config\\vp_event\\EventSetting279c_ha.csv";
        public static String _file_event_setting_281 = "DB\\config\\vp_event\\EventSetting281.csv";
        public static String _file_event_setting_281_dongle = "DB\\config\\vp_event\\EventSetting281_dongle.csv";
        public static String _file_event_setting_281c = "DB\\config\\vp_event\\EventSetting281c.csv";
        public static String _file_event_setting_281c_dongle = "DB\\config\\vp_event\\EventSetting281c_dongle.csv";
        public static String _file_event_setting_327 = "DB\\config\\vp_event\\EventSetting327.csv";

        /// <summary>
        /// Relative folder that must hold decoder.exe, ToneGenDecoder.exe and encoder.exe, and
        /// where the temp .bin and .pcm files are written; the tools are started with working
        /// directory ".".
        /// </summary>
        public static string _tempPath = "AP";
        /// <summary>voice prompt event only (message.c),this is config by MMI_Mapping construct</summary>
        private static Dictionary<byte, String> dicEventIdName = new Dictionary<byte, String>();
        /// <summary>voice prompt event only (message.c)</summary>
        public static Dictionary<String, byte> dicEventNameId = new Dictionary<string, byte>();

        /// <summary>WaveOut.DeviceNumber</summary>
        public static int WaveOut_DeviceNumber = -1;
        public const int PhoneNumber = 10;
        /// <summary>
        /// conver2imagebin compares its sample_rate argument against SampleRate32K; any other
        /// value, SampleRate16K included, gets the 16 kHz flag.
        /// </summary>
        public const String SampleRate16K = "16000";
        public const String SampleRate32K = "32000";

        public static string[] OtherPhoneNumber = { "REPORT_BAT_POWER",
                "REPORT_BAT_OFF",
                "REPORT_BAT_LV_0",
                "REPORT_BAT_LV_1",
                "REPORT_BAT_LV_2",
                "REPORT_BAT_LV_3",
                "REPORT_BAT_LV_4",
                "REPORT_BAT_LV_5",
                "REPORT_BAT_LV_6",
                "REPORT_BAT_LV_7",
                "REPORT_BAT_LV_8",
                "REPORT_BAT_LV_9",

                "USED_EQ_0",
                "USED_EQ_1",
                "USED_EQ_2",
                "USED_EQ_3",
                "USED_EQ_4",
                "USED_EQ_5",
                "USED_EQ_6"
        };
        //20241108 move apc/wav data path to ini config file
        public static String _INI_filename = "voice_prompt.ini";

        /// <summary>
        /// Both default to the current directory when the class loads; readINI replaces them from
        /// voice_prompt.ini and writeINI saves them back.
        /// </summary>
        public static String InitialDirectory_APC = System.Environment.CurrentDirectory;
        public static String InitialDirectory_WAV = System.Environment.CurrentDirectory;

        /// <summary>
        /// Returns the AudioDataAPC version constant for a project. Ids outside this chain throw,
        /// including 267c and 279c_ha, which readEventByProject does accept.
        /// </summary>
        public static string getImageVersionByProject(byte project_id)
        {
            if (project_id == C_PROJECT.project_id_267g)
            {
                return AudioDataAPC.IMAGE_VERSION_267G;
            }
            else if (project_id == C_PROJECT.project_id_279)
            {
                return AudioDataAPC.IMAGE_VERSION_279;
            }
            else if (project_id == C_PROJECT.project_id_279c)
            {
                return AudioDataAPC.IMAGE_VERSION_279C;
            }
            else if (project_id == C_PROJECT.project_id_279c_dongle)
            {
                return AudioDataAPC.IMAGE_VERSION_279C_dongle;
            }
            else if (project_id == C_PROJECT.project_id_279c_adapter)
            {
                return AudioDataAPC.IMAGE_VERSION_279C_adapter;
            }
            else if (project_id == C_PROJECT.project_id_281)
            {
                return AudioDataAPC.IMAGE_VERSION_281;
            }
            else if (project_id == C_PROJECT.project_id_281_dongle)
            {
                return AudioDataAPC.IMAGE_VERSION_281_dongle;
            }
            else if (project_id == C_PROJECT.project_id_281c)
            {
                return AudioDataAPC.IMAGE_VERSION_281C;
            }
            else if (project_id == C_PROJECT.project_id_281c_dongle)
            {
                return AudioDataAPC.IMAGE_VERSION_281C_dongle;
            }
            else if (project_id == C_PROJECT.project_id_327)
            {
                return AudioDataAPC.IMAGE_VERSION_327;
            }
            throw new Exception("not_support_project_id=" + project_id.ToString());
        }

        /// <summary>
        /// Picks the event CSV for a project and parses it with readEventFromCsv. Both 267g and
        /// 267c read the 267g file, and an id that is not listed throws before any file is touched.
        /// </summary>
        public static Dictionary<byte, String> readEventByProject(byte project_id)
        {
            string file;
            if (project_id == C_PROJECT.project_id_267g)
            {
                file = _file_event_setting_267g;
            }
            else if (project_id == C_PROJECT.project_id_267c)
            {
                file = _file_event_setting_267g;
            }
            else if (project_id == C_PROJECT.project_id_279)
            {
                file = _file_event_setting_279;
            }
            else if (project_id == C_PROJECT.project_id_279c)
            {
                file = _file_event_setting_279c;
            }
            else if (project_id == C_PROJECT.project_id_279c_dongle)
            {
                file = _file_event_setting_279c_dongle;
            }
            else if (project_id == C_PROJECT.project_id_279c_adapter)
            {
                file = _file_event_setting_279c_adapter;
            }
            else if (project_id == C_PROJECT.project_id_279c_ha)
            {
                file = _file_event_setting_279c_ha;
            }
            else if (project_id == C_PROJECT.project_id_281)
            {
                file = _file_event_setting_281;
            }
            else if (project_id == C_PROJECT.project_id_281_dongle)
            {
                file = _file_event_setting_281_dongle;
            }
            else if (project_id == C_PROJECT.project_id_281c)
            {
                file = _file_event_setting_281c;
            }
            else if (project_id == C_PROJECT.project_id_281c_dongle)
            {
                file = _file_event_setting_281c_dongle;
            }
            else if (project_id == C_PROJECT.project_id_327)
            {
                file = _file_event_setting_327;
            }
            else
            {
                throw new Exception("not_support_project_id=" + project_id.ToString());
            }
            // A DownloadVPEventXMLHTTP is built only when the file is absent. The same path is
            // read afterwards, so if the file still does not exist, File.ReadAllLines throws
            // FileNotFoundException to the caller.
            if (!File.Exists(file))
            {
                WeldaRex.mmi_db.DownloadVPEventXMLHTTP vpEvent = new WeldaRex.mmi_db.DownloadVPEventXMLHTTP();
            }
            return readEventFromCsv(file);
        }

        /// <summary>is voice prompt event only (message.c)</summary>
        public static String EventName(byte eventId)
        {
            // Looks the id up in the table set by initEventId. An unknown id comes back as
            // two-digit uppercase hex, so 5 gives "0x05" and 171 gives "0xAB".
            if (dicEventIdName.ContainsKey(eventId))
            {
                return dicEventIdName[eventId];
            }
            return "0x" + eventId.ToString("X").PadLeft(2, '0');
        }

        /// <summary>
        /// only voice_prompt.ini
        /// </summary>
        public static void readINI()
        {
            try
            {
                // If reading the INI throws, the error is only logged and both directory fields
                // keep their earlier values.
                Dictionary<string, string> map = Utils.readINI(_INI_filename);
                map.TryGetValue("InitialDirectory_APC",out InitialDirectory_APC);
                map.TryGetValue("InitialDirectory_WAV", out InitialDirectory_WAV);

                // TryGetValue sets its out argument to null when the key is missing, so each
                // missing key falls back to the current directory here.
                if (InitialDirectory_APC == null)
                {
                    InitialDirectory_APC = Environment.CurrentDirectory;
                }
                if (InitialDirectory_WAV == null)
                {
                    InitialDirectory_WAV = Environment.CurrentDirectory;
                }
                Console.WriteLine("InitialDirectory_APC=" + InitialDirectory_APC);
                Console.WriteLine("InitialDirectory_WAV=" + InitialDirectory_WAV);
            }
            catch (Exception _e)
            {
                _log.writeError(_e);
            }
        }
        /// <summary>
        /// only voice_prompt.ini
        /// </summary>
        public static void writeINI()
        {
            try
            {
                // Writes the same two keys that readINI looks up, as key=value lines, and replaces
                // the whole file.
                List<String> list = new List<string>();
                list.Add("InitialDirectory_APC=" + InitialDirectory_APC);
                list.Add("InitialDirectory_WAV=" + InitialDirectory_WAV);
                File.WriteAllLines(_INI_filename, list.ToArray());
            }
            catch (Exception _e)
            {
                _log.writeError(_e);
            }
        }

        /// <summary>
        /// 匯出tone.csv格式
        /// </summary>
        public static String exportTone(List<tone_element_t> list_tone)
        {
            // Writes one CSV row per ToneStruct decoded from each element's _data. The comment
            // cell is filled only on an element's last row, and this is the marker getToneSample
            // uses to close a group, so the output reads back as the same elements.
            StringBuilder sb = new StringBuilder();
            sb.Append("Channel,Duration (ms),Musical Scale (index),Envelope Attack Time (ms),Volume Attack,Envelope Decay Time (ms),Volume Sustain,Envelope Release Time (ms),Comment").Append(Environment.NewLine);
            for (int i = 0; i < list_tone.Count; i++)
            {
                tone_element_t bean = list_tone[i];
                ToneStruct[] arrTS = ToneStruct.read(bean._data);
                for (int seq = 0; seq < arrTS.Length; seq++)
                {
                    ToneStruct ts = arrTS[seq];
                    sb.Append(ts.Channel).Append(",");
                    sb.Append(ts.Duration).Append(",");
                    sb.Append(ts.Tone).Append(",");
                    sb.Append(ts.EvelopeAttackTime).Append(",");
                    sb.Append(ts.VolumeAttack).Append(",");
                    sb.Append(ts.EnvelopeDecayTime).Append(",");
                    sb.Append(ts.VolumeSustain).Append(",");
                    sb.Append(ts.EnvelopeReleaseTime).Append(",");
                    if (seq == arrTS.Length - 1)
                    {
                        String cmt = bean.comment;
                        // A blank comment still has to mark the end of the group, so the element
                        // index is used: the third element becomes "Tone_2".
                        if (cmt == null || cmt.Trim().Length == 0)
                        {
                            cmt = "Tone_" + i;
                        }
                        sb.Append(cmt);
                    }
                    sb.Append(Environment.NewLine);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// tone.csv
        /// </summary>
        public static List<tone_element_t> getToneSample()
        {
            return getToneSample(_filename_tone_sample);
        }

        /// <summary>
        /// tone.csv
        /// </summary>
        public static List<tone_element_t> getToneSample(String file)
        {
            // Rows are gathered in temp until a row with a non-empty comment appears. Then the
            // bytes of all gathered ToneStructs are joined into one tone_element_t. For example,
            // rows A (no comment), B (no comment), C ("Beep") give one element holding the bytes
            // of A, B and C, with comment "Beep".
            List<tone_element_t> noteList = new List<tone_element_t>();
            try
            {
                String[] arrLine = File.ReadAllLines(file);
                List<ToneStruct> temp = new List<ToneStruct>();
                foreach (String line in arrLine)
                {
                    string[] arrField = line.Split(',');
                    // Only rows with exactly nine fields count, and the header row is skipped
                    // because its ninth field is "Comment".
                    if (arrField.Length == 9 && !arrField[8].Trim().ToLower().Equals("comment"))
                    {
                        try
                        {
                            ToneStruct ts = new ToneStruct();
                            ts.Channel = Convert.ToByte(arrField[0].Trim());
                            ts.Duration = Convert.ToUInt16(arrField[1].Trim());
                            ts.Tone = Convert.ToByte(arrField[2].Trim());
                            ts.EvelopeAttackTime = Convert.ToUInt16(arrField[3].Trim());
                            ts.VolumeAttack = Convert.ToByte(arrField[4].Trim());
                            ts.EnvelopeDecayTime = Convert.ToUInt16(arrField[5].Trim());
                            ts.VolumeSustain = Convert.ToByte(arrField[6].Trim());
                            ts.EnvelopeReleaseTime = Convert.ToUInt16(arrField[7].Trim());
                            temp.Add(ts);
                        }
                        catch (Exception _e)
                        {
                            // A row that fails to parse is dropped, and the continue skips its
                            // comment check too. If that row carried the comment, its group stays
                            // open and merges with the rows that follow.
                            Console.WriteLine(_e.Message);
                            continue;
                        }
                        String field8 = arrField[8].Trim();
                        // The first non-empty comment closes the group. Rows after the last
                        // commented row are never emitted.
                        if (field8.Length != 0)
                        {
                            tone_element_t note = new tone_element_t();
                            note.comment = field8;
                            List<byte> buf = new List<byte>();
                            foreach (ToneStruct ts in temp)
                            {
                                buf.AddRange(ts.getBytes());
                            }
                            note._data = buf.ToArray();
                            noteList.Add(note);
                            temp.Clear();
                        }
                    }
                }
            }
            catch (Exception _e)
            {
                // A read failure returns the elements built so far, which may be an empty list.
                Console.WriteLine(_e.Message);
                Console.WriteLine(_e.StackTrace);
            }
            return noteList;
        }

        public static void reInitEventId(MMI_Mapping mm)
        {
            // Fresh dictionaries are set before initEventId runs, so if initialization fails the
            // tables are left empty rather than holding the previous project's events.
            dicEventIdName = new Dictionary<byte, String>();
            dicEventNameId = new Dictionary<string, byte>();
            initEventId(mm);
        }

        /// <summary>
        /// 初始化event==voice prompt event only (message.c)
        /// </summary>
        public static void initEventId(MMI_Mapping mm)
        {
            try
            {
                if (mm != null)
                {
                    // A mapping with no events throws; the catch below only logs it, so the tables
                    // stay as they were before this call.
                    if (mm._dic_VP_Event == null || mm._dic_VP_Event.Count == 0)
                    {
                        throw new Exception("vp_event_not_found");
                    }
                    // The table takes the mapping's own dictionary object rather than a copy, so
                    // later changes to mm._dic_VP_Event show through EventName.
                    dicEventIdName = mm._dic_VP_Event;
                }
                else
                {
                    dicEventIdName = readEventFromCsv(_filename_event_setting);
                }
                // Reverse table for lookups from name to id, rebuilt every time the forward table
                // is set.
                dicEventNameId = Utils.reverseKV(dicEventIdName);
            }
            catch (Exception _e)
            {
                _log.writeError(_e);
            }
        }

        /// <summary>
        /// Parses lines of the form "id,name", where id is hex with or without a "0x" prefix and
        /// only the first two cells are used. Lines without a comma, or blank lines, are skipped. A
        /// repeated id keeps the last name read.
        /// </summary>
        public static Dictionary<byte, String> readEventFromCsv(String fn)
        {
            Dictionary<byte, String> map = new Dictionary<byte, string>();
            String[] lines = File.ReadAllLines(fn);
            foreach (String line in lines)
            {
                if (line.IndexOf(",") != -1 && line.Trim().Length != 0)
                {
                    string[] arrCell = line.Split(',');
                    if (arrCell[0].StartsWith("0x"))
                    {
                        arrCell[0] = arrCell[0].Substring(2);
                    }
                    // Text that is not hex, or a value above FF, throws out of this method. A
                    // header line that contains a comma would also throw here.
                    byte key = Convert.ToByte(arrCell[0], 16);
                    String value = arrCell[1].Trim();
                    map[key] = value;
                }
            }
            return map;
        }
        /// <summary>解碼Voice prompt</summary>
        public static void playWav(byte[] buf, Stream output = null)
        {
            // Fixed names under _tempPath: the reordered image bytes go to voice.bin, and
            // decoder.exe writes PCM to voice.pcm.
            string pcmPath_Decoder = _tempPath + @"\voice.bin";
            string pcmPath_Output = _tempPath + @"\voice.pcm";
            try {

                if (File.Exists(pcmPath_Decoder))
                {
                    File.Delete(pcmPath_Decoder);
                }
                // Any old output is removed first, so if the decoder writes nothing, ReadAllBytes
                // below throws instead of playing a stale result.
                if (File.Exists(pcmPath_Output))
                {
                    File.Delete(pcmPath_Output);
                }
                int sample_rate = 16000;
                byte[] buf2 = new byte[buf.Length];
                // Each 6-byte group b1..b6 is rearranged to b2,b3,b6,b1,b4,b5, which undoes the
                // reordering done in conver2imagebin. For example, the stored bytes
                // 1,10,11,14,15,12 become 10,11,12,0,14,15 once the rate flag below is cleared.
                for (int i = 0; i < buf.Length; i += 6)
                {
                    byte b1 = buf[i];
                    byte b2 = buf[i + 1];
                    byte b3 = buf[i + 2];
                    byte b4 = buf[i + 3];
                    byte b5 = buf[i + 4];
                    byte b6 = buf[i + 5];
                    // The first byte of the image is the rate flag that conver2imagebin writes: 1
                    // means 32 kHz. It is reset to 0 before being passed on, because the flag took
                    // the place of an encoder byte.
                    if (i == 0 && b1 == 1)
                    {
                        sample_rate = 32000;
                        b1 = 0;
                    }

                    buf2[i] = b2;
                    buf2[i + 1] = b3;
                    buf2[i + 2] = b6;
                    buf2[i + 3] = b1;
                    buf2[i + 4] = b4;
                    buf2[i + 5] = b5;
                }
                //寫檔
                BinaryWriter binWriter = new BinaryWriter(File.Open(pcmPath_Decoder, FileMode.Create));
                binWriter.Write(buf2);
                binWriter.Flush();
                binWriter.Close();

                Console.WriteLine("process start");
                using (Process myProcess = new Process())
                {
                    myProcess.StartInfo.UseShellExecute = false;
                    myProcess.StartInfo.FileName = _tempPath + @"\decoder.exe";
                    myProcess.StartInfo.CreateNoWindow = true;
                    myProcess.StartInfo.WorkingDirectory = ".";
                    // Both paths are wrapped in quotes so folder names with spaces stay single
                    // arguments.
                    myProcess.StartInfo.Arguments = "\"" + pcmPath_Decoder + "\" \"" + pcmPath_Output + "\"";
                    myProcess.Start();

                    DateTime now = DateTime.Now;
                    // Progress is printed for about 3 seconds; then the wait goes on silently
                    // until the decoder has written its output file.
                    while (!myProcess.HasExited)
                    {
                        Thread.Sleep(100);
                        if (DateTime.Now.Subtract(now).TotalMilliseconds >= 3000)
                        {
                            break;
                        }
                        Console.WriteLine("waiting...");
                    }
                    myProcess.WaitForExit();
                }
                Console.WriteLine("process end");

                if (output != null)
                {
                    MemoryStream ms = new MemoryStream();
                    byte[] outputPcm = File.ReadAllBytes(pcmPath_Output);
                    // The header describes mono 16-bit PCM, so the byte count is halved: 32000
                    // bytes gives 16000 samples, one second at 16 kHz.
                    WaveHeader.WriteWavHeader(ms, false, 1, 16, sample_rate, outputPcm.Length / 2);
                    byte[] wavHeader = ms.ToArray();

                    output.Write(wavHeader, 0, wavHeader.Length);
                    output.Write(outputPcm, 0, outputPcm.Length);
                }
                else
                {
                    NAudio.Wave.WaveOut waveOut = new NAudio.Wave.WaveOut();
                    // -1 keeps NAudio's default output device.
                    if (WaveOut_DeviceNumber >= 0)
                    {
                        waveOut.DeviceNumber = WaveOut_DeviceNumber;
                    }
                    Console.WriteLine("waveOut.DeviceNumber=" + waveOut.DeviceNumber);

                    // The PCM is loaded into memory, so the finally block can delete the file
                    // while playback continues. Play returns without waiting for the sound to end.
                    MemoryStream memStream = new MemoryStream(File.ReadAllBytes(pcmPath_Output));
                    NAudio.Wave.WaveFormat waveFormat = new NAudio.Wave.WaveFormat(sample_rate, 16, 1);

                    NAudio.Wave.RawSourceWaveStream rffs = new NAudio.Wave.RawSourceWaveStream(memStream, waveFormat);
                    waveOut.Init(rffs);
                    waveOut.Play();
                }
            }
            catch (Exception _e)
            {
                // The exception is rethrown after the finally block has removed the temp files.
                throw _e;
            }
            finally {
                try
                {
                    if (File.Exists(pcmPath_Decoder))
                    {
                        File.Delete(pcmPath_Decoder);
                    }
                    if (File.Exists(pcmPath_Output))
                    {
                        File.Delete(pcmPath_Output);
                    }
                }
                catch (Exception _e)
                {
                    Console.WriteLine(_e.Message);
                    Console.WriteLine(_e.StackTrace);
                }
            }
        }
        /// <summary>解碼tone</summary>
        public static void playTone(byte[] buf, Stream output = null)
        {
            // Unlike playWav, the tone bytes are written unchanged and the output is always
            // treated as 16 kHz mono 16-bit.
            string toneBin = _tempPath + @"\tone.bin";
            string pcmPath_Output = _tempPath + @"\output.pcm";
            try { 
                if (File.Exists(toneBin))
                {
                    File.Delete(toneBin);
                }
                if (File.Exists(pcmPath_Output))
                {
                    File.Delete(pcmPath_Output);
                }
                //寫檔
                BinaryWriter binWriter = new BinaryWriter(File.Open(toneBin, FileMode.Create));
                binWriter.Write(buf);
                binWriter.Flush();
                binWriter.Close();

                Console.WriteLine("process start, buf.Length=" + buf.Length);
                using (Process myProcess = new Process())
                {
                    myProcess.StartInfo.UseShellExecute = false;
                    myProcess.StartInfo.FileName = _tempPath + @"\ToneGenDecoder.exe";
                    myProcess.StartInfo.CreateNoWindow = true;
                    myProcess.StartInfo.WorkingDirectory = ".";
                    myProcess.StartInfo.Arguments = "\"" + toneBin + "\" \"" + pcmPath_Output + "\"";
                    myProcess.Start();

                    Console.WriteLine("myProcess.StartInfo.Arguments=" + myProcess.StartInfo.Arguments);
                    DateTime now = DateTime.Now;
                    // Progress is printed for about 3 seconds; then the wait goes on silently
                    // until the process has exited.
                    while (!myProcess.HasExited)
                    {
                        Thread.Sleep(100);
                        if (DateTime.Now.Subtract(now).TotalMilliseconds >= 3000)
                        {
                            break;
                        }
                        Console.WriteLine("waiting...");
                    }
                    myProcess.WaitForExit();
                }
                Console.WriteLine("process end");

                if (output != null)
                {
                    MemoryStream ms = new MemoryStream();
                    byte[] outputPcm = File.ReadAllBytes(pcmPath_Output);
                    WaveHeader.WriteWavHeader(ms, false, 1, 16, 16000, outputPcm.Length / 2);
                    byte[] wavHeader = ms.ToArray();

                    output.Write(wavHeader, 0, wavHeader.Length);
                    output.Write(outputPcm, 0, outputPcm.Length);
                }
                else
                {
                    NAudio.Wave.WaveOut waveOut = new NAudio.Wave.WaveOut();
                    if (WaveOut_DeviceNumber >= 0)
                    {
                        waveOut.DeviceNumber = WaveOut_DeviceNumber;
                    }
                    Console.WriteLine("waveOut.DeviceNumber=" + waveOut.DeviceNumber);

                    MemoryStream memStream = new MemoryStream(File.ReadAllBytes(pcmPath_Output));
                    NAudio.Wave.WaveFormat waveFormat = new NAudio.Wave.WaveFormat(16000, 16, 1);

                    NAudio.Wave.RawSourceWaveStream rffs = new NAudio.Wave.RawSourceWaveStream(memStream, waveFormat);
                    waveOut.Init(rffs);
                    waveOut.Play();
                }
            }
            catch (Exception _e)
            {
                throw _e;
            }
            finally {
                // Each file is deleted in its own try, so a failure on the output file still lets
                // the tone file be removed.
                try
                {
                    if (File.Exists(pcmPath_Output))
                    {
                        File.Delete(pcmPath_Output);
                    }
                }
                catch (Exception _e)
                {
                    Console.WriteLine(_e.Message);
                    Console.WriteLine(_e.StackTrace);
                }
                try
                {
                    if (File.Exists(toneBin))
                    {
                        File.Delete(toneBin);
                    }
                }
                catch (Exception _e)
                {
                    Console.WriteLine(_e.Message);
                    Console.WriteLine(_e.StackTrace);
                }
            }
        }

        /// <summary>
        /// 轉成image格式
        /// </summary>
        /// <param name="file_path"></param>
        public static byte[] conver2imagebin(String file_path, String bit_rate, String sample_rate)
        {
            // Extracts the PCM from a WAV file and runs encoder.exe on it with the given bit rate.
            // The result is then reordered into the image layout, and the sample rate is stored as
            // a flag in the first byte, which playWav reads back.
            FileStream fs2 = null;
            FileStream outputStream = null;
            string pcmPath_WavAdvance = _tempPath + @"\temp.pcm";
            string outputPath = _tempPath + @"\temp.bin";
            try
            {
                // An empty or null bit rate is refused before any file is touched.
                if (bit_rate == null || bit_rate.Length == 0)
                {
                    throw new Exception("error_bit_rate_empty");
                }
                if (File.Exists(outputPath))
                {
                    File.Delete(outputPath);
                }
                if (File.Exists(pcmPath_WavAdvance))
                {
                    File.Delete(pcmPath_WavAdvance);
                }
                fs2 = new FileStream(file_path, FileMode.Open, FileAccess.Read);
                outputStream = new FileStream(pcmPath_WavAdvance, FileMode.Create, FileAccess.Write);

                byte[] wavBuf = WaveHeader.readPCM(new BinaryReader(fs2));
                outputStream.Write(wavBuf, 0, wavBuf.Length);
                // The streams are closed before the encoder starts, so temp.pcm is complete and
                // not held open. They are set to null so the finally block does not close them
                // again.
                fs2.Close();
                fs2.Dispose();
                outputStream.Close();
                outputStream.Dispose();

                fs2 = null;
                outputStream = null;
                
                Console.WriteLine("process start");
                using (Process myProcess = new Process())
                {
                    myProcess.StartInfo.UseShellExecute = false;
                    myProcess.StartInfo.FileName = _tempPath + @"\encoder.exe";
                    myProcess.StartInfo.CreateNoWindow = true;
                    myProcess.StartInfo.WorkingDirectory = ".";
                    // Quotes are stripped from bit_rate so it cannot break the quoting of the
                    // argument list.
                    myProcess.StartInfo.Arguments = "\"" + pcmPath_WavAdvance + "\" \"" + outputPath + "\" \"" + bit_rate.Replace("\"", "") + "\"";
                    myProcess.Start();

                    Console.WriteLine("myProcess.StartInfo.Arguments=" + myProcess.StartInfo.Arguments);
                    // Progress is printed for about three seconds; after that, WaitForExit waits
                    // for the encoder with no time limit.
                    DateTime now = DateTime.Now;
                    while (!myProcess.HasExited)
                    {
                        Thread.Sleep(100);
                        if (DateTime.Now.Subtract(now).TotalMilliseconds >= 3000)
                        {
                            break;
                        }
                        Console.WriteLine("waiting...");
                    }
                    myProcess.WaitForExit();
                }
                Console.WriteLine("process end");
                
                byte[] temp = File.ReadAllBytes(outputPath);

                byte[] buf = new byte[temp.Length];

                // Each 6-byte encoder group t1..t6 becomes t4,t1,t2,t5,t6,t3. For example,
                // 10,11,12,13,14,15 at 32 kHz becomes 1,10,11,14,15,12, because t4 of the first
                // group is replaced by the rate flag.
                for (int i = 0; i < temp.Length; i += 6)
                {
                    byte b1 = temp[i];
                    byte b2 = temp[i + 1];
                    byte b3 = temp[i + 2];
                    byte b4 = temp[i + 3];
                    byte b5 = temp[i + 4];
                    byte b6 = temp[i + 5];
                    if (i == 0)
                    {
                        // The flag is 1 only for exactly "32000"; it is 0 for every other rate
                        // string.
                        if (sample_rate.Equals(WeldaRex.AudioUtil.SampleRate32K))
                        {
                            b4 = 1;
                        }
                        else
                        {
                            b4 = 0;
                        }
                        Console.WriteLine("b4=" + b4);
                    }
                    buf[i] = b4;
                    buf[i + 1] = b1;
                    buf[i + 2] = b2;
                    buf[i + 3] = b5;
                    buf[i + 4] = b6;
                    buf[i + 5] = b3;
                }
                return buf;
            }
            catch (Exception _e)
            {
                // Errors are logged here and still passed to the caller; the finally block removes
                // both temp files either way.
                _log.writeError(_e);
                throw _e;
            }
            finally
            {
                if (fs2 != null)
                {
                    fs2.Close();
                    fs2.Dispose();
                }
                if (outputStream != null)
                {
                    outputStream.Close();
                    outputStream.Dispose();
                }
                try
                {
                    if (File.Exists(outputPath))
                    {
                        File.Delete(outputPath);
                    }
                    if (File.Exists(pcmPath_WavAdvance))
                    {
                        File.Delete(pcmPath_WavAdvance);
                    }
                }
                catch (Exception _e)
                {
                    Console.WriteLine(_e.Message);
                    Console.WriteLine(_e.StackTrace);
                }
            }
        }
    }
}
