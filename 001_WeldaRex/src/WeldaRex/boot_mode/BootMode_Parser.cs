/*
 * Rebuilds boot-mode reply frames from serial chunks and matches them to the one command being
 * awaited. Bytes are appended to a shared list. readNext cuts whole frames off its front through
 * fetchNext, then logs each one, decodes 0x1D text-log frames, and completes the ack when a
 * frame's command byte equals the awaited id. setWaitCmd re-targets the same ack object in place
 * and clears its earlier reply. While counting is on, matched frames for commands 0x24 and 0x26
 * are also counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Runtime.ExceptionServices;

namespace WeldaRex.boot_mode
{
    // boot_mode, CMD_BLUETOOTH_EARBUD_DEVCOMM
    // 通訊框格式如下,有兩種，0x26 會使用新格式

    //1.[  Header 2B   ]  [1B]      [1B]         [LEN]           
    //  |  TX  |  RX  |CMD|LEN|       DATA      |

    //2.[  Header 2B   ]   [1B]     [2B]       [LEN]           
    //  |  TX  |  RX  | CMD |  LEN  |  DATA  ...  |


    //CMD 如下
    //    Header[2]("px" Rx)
    //    0x23 :CMD_HFP_CMUX_BIN
    //    0x24 :CMD_HFP_CMUX
    //    0x25 :CMD_HFP_CMUX_BIN_APAC
    //    0x26 :CMD_HFP_CMUX_APAC
    //    0x1D :CMD_TEXT_LOG
    public class BootMode_Parser
    {
        private LogBinMsg _log = LogBinMsg.getLog();
        private List<Byte> _listBuf = new List<byte>();
        /// <summary>
        /// The single ack that every frame is compared against. setWaitCmd reuses this object,
        /// while setWaitAck replaces it.
        /// </summary>
        private BootMode_Ack _ack = new BootMode_Ack(0);
        /// <summary>
        /// Decides only whether received frames are logged; parsing and ack matching happen either
        /// way.
        /// </summary>
        internal bool _isLogTxRx = true;
        private Boolean _isCountMoreFrame = false;
        private int _moreFrameCount = 0;
        public static Boolean HAS_LOG_MORE_FRAME = false;


        public bool IsCountMoreFrame
        {
            // Switching counting on or off also resets the count to zero.
            set { 
                this._isCountMoreFrame = value;
                this._moreFrameCount = 0;
            }
            get { return this._isCountMoreFrame; }
        }
        public int MoreFrameCount
        {
            get { return this._moreFrameCount; }
        }



        public void setWaitAck(BootMode_Ack ack)
        {
            this._ack = ack;
        }

        /// <summary>
        /// Clears the ack's flag and data, then points it at cmd. It returns the same object so the
        /// caller can wait on it.
        /// </summary>
        public BootMode_Ack setWaitCmd(byte cmd)
        {
            this._ack.reset();
            this._ack.command_id = cmd;
            this._ack.cmd_name = BootMode_Commands.getCmdName(cmd);
            return this._ack;
        }
        public void processing(byte[] buf)
        {
            addBuf(buf);
            readNext();
        }

        public void addBuf(byte[] buf)
        {
            _listBuf.AddRange(buf);
        }

        public void clearBuf()
        {
            _listBuf.Clear();
        }

        public int getBufCount()
        {
            // Logs the whole pending buffer as a side effect of reading its size.
            _log.log("buf_data=" + BitConverter.ToString(_listBuf.ToArray()));
            return _listBuf.Count;
        }

        /// <summary>
        /// Cuts every whole frame from the buffer first and processes them afterwards. Any partial
        /// frame stays buffered for the next chunk, and the return value lists only the frames cut
        /// on this call.
        /// </summary>
        public List<byte[]> readNext()
        {
            List<byte[]> list = new List<byte[]>();
            while(_listBuf.Count > 0)
            {
                byte[] resp = fetchNext();
                if(resp == null)
                {
                    break;
                }
                list.Add(resp);
            }
            try
            {
                foreach(byte[] buf in list)
                {
                    String str = String.Format("[{0}][RX]{1}",Thread.CurrentThread.Name, BitConverter.ToString(buf));

                    // In a text-log frame, byte 3 is the text length and the UTF-8 text starts at
                    // byte 4, which is the one-byte length layout.
                    if (buf[2] == 0x1D)
                    {
                        int text_len = buf[3];
                        
                        byte[] text_data = new byte[text_len];
                        Array.Copy(buf, 4, text_data, 0, text_len);
                        str = String.Format("[{0}][RX][CMD_TEXT_LOG] {1}", Thread.CurrentThread.Name, System.Text.Encoding.UTF8.GetString(text_data));
                    }

                    // Data and flag are set before the pulse so the waiter sees them when it
                    // wakes. Pulse needs the lock on the same object that wait locks.
                    if(buf[2] == _ack.command_id)
                    {
                        _ack.IS_ACK = true;
                        _ack.data = buf;
                        lock(_ack)
                        {
                            Monitor.Pulse(_ack);
                            if (this._isCountMoreFrame)
                            {
                                
                                // Only these two command ids are counted, once for each matched
                                // frame.
                                if (_ack.command_id == 0x24 || _ack.command_id == 0x26)
                                {
                                    this._moreFrameCount++;
                                }
                            }
                        }
                    }

                    if(_isLogTxRx)
                    {
                        _log.log(str);
                    }
                }
            }
            catch(Exception exp)
            {
                // The error is logged first and then passed back to the caller.
                _log.writeError(exp);
                throw exp;
            }

            return list;
        }

        /// <summary>
        /// Returns one whole frame from the front of the buffer, or null when more bytes are
        /// needed.
        /// </summary>
        private byte[] fetchNext()
        {
            // minimum size of response is 4, HEADER(2) | CMD(1) | LEN(1) | ...
            if(_listBuf.Count < 4)
            {
                return null;
            }

            // check buffer header is correct
            if( _listBuf[0] != 'p' || _listBuf[1] != 'x')
            {
                // Resync: idx defaults to the whole buffer, otherwise it is the position of the
                // first 'p','x' pair, and everything before idx is dropped.
                int idx = _listBuf.Count;
                for(int i = 0; i < _listBuf.Count - 1; i++)
                {
                    if(_listBuf[i] == 'p' && _listBuf[i+1] == 'x')
                    {
                        idx = i;
                        break;
                    }
                }
                // A lone trailing 'p' is kept because it may start a header split across chunks.
                // Example: 01-02-70 drops 01-02 and keeps 70.
                if(idx == _listBuf.Count && _listBuf[_listBuf.Count - 1] == 'p')
                {
                    idx = _listBuf.Count - 1;
                }
                _log.log("[unknow]" + BitConverter.ToString(_listBuf.GetRange(0, idx).ToArray()));
                _listBuf.RemoveRange(0, idx);
            }

            // minimum size of response is 4, HEADER(2) | CMD(1) | LEN(1) | ...
            if(_listBuf.Count < 4)
            {
                return null;
            }

            // check data length 
            int data_len = _listBuf[3];
            // Command 0x26 uses a two-byte length at bytes 3-4, read by BitConverter in host byte
            // order, plus a 5-byte prefix. On a little-endian PC, bytes 10-00 give 16, so the
            // frame is 21 bytes.
            if (_listBuf[2] == 0x26)
            {
                if (_listBuf.Count < 5)
                {
                    return null;
                }
                data_len = BitConverter.ToUInt16(_listBuf.ToArray(), 3);                
                data_len += 5;
            }
            else
            {
                // One-byte form: for example, a length of 3 gives a 7-byte frame.
                data_len += 4;
            }

            // data is not complete, wait next
            if(_listBuf.Count < data_len) { return null; }


            // data is complete, split the buffer and send to caller
            byte[] response = _listBuf.GetRange(0, data_len).ToArray();
            // Removing the frame leaves the next frame's header at index 0 for the next call.
            _listBuf.RemoveRange(0, data_len);

            return response;

            // if _listBuf.Count>data_len, recall readNext in caller,reduce loop time
        }


        /// <summary>
        /// Reads hex lines from a file and feeds them one at a time through addBuf and readNext, so
        /// each line acts as one received chunk.
        /// </summary>
        public static void test()
        {
            BootMode_Parser par = new BootMode_Parser();
            String[] lines = System.IO.File.ReadAllLines(@"d:\test_dat.txt");
            foreach (String line in lines)
            {
                if (line.Length == 0) { continue; }
                Byte[] buf3=Utils.fromStr(line);
                LogBinMsg.getLog().log("[RW]" + BitConverter.ToString(buf3));
                par.addBuf(buf3);
                par.readNext();
            }
        }

    }
}
