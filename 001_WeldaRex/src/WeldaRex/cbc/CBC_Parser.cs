/*
 * Rebuilds CBC reply frames from serial chunks and resolves the one pending CBC_Ack. Chunks are
 * appended to a byte list. readNext cuts each whole frame from its front through fetchNext, then
 * stores the frame in the ack and sets IS_ACK when the command byte matches the awaited id, or
 * IS_ACK_FAIL when it is the error command, and pulses the ack. Only the RX header and a one-byte
 * length are accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Runtime.ExceptionServices;


namespace WeldaRex.cbc
{
    /// <summary>
    /// cbc2.0 基本結構，
    /// HEADER | CMD_ID | LEN <= 252 | PARAMETER | 
    /// HEADER: 2 bytes,  TX= 0x43 0x42 , RX=0x63 0x62
    /// CMD_ID: 1 byte
    /// size: 1 byte
    /// </summary>
    public class CBC_Parser
    {
        private LogBinMsg _log = LogBinMsg.getLog();
        private List<Byte> _listBuf = new List<byte>();
        /// <summary>
        /// The single shared ack; setWaitCmd resets and re-targets this same object for every
        /// command.
        /// </summary>
        private CBC_Ack _ack = new CBC_Ack(0);
        public void setWaitAck(CBC_Ack ack)
        {
            this._ack = ack;
        }

        public CBC_Ack setWaitCmd(byte cmd)
        {
            this._ack.reset();
            this._ack.command_id = cmd;
            this._ack.cmd_name = CBC_Commands.getCmdName(cmd);
            return this._ack;
        }
        public void processing(byte[] buf)
        {
            addBuf(buf);
            readNext();
        }
 
        public List<byte[]> readNext()
        {
            List<byte[]> list = new List<byte[]>();
            while (_listBuf.Count > 0)
            {
                byte[] resp = fetchNext();
                if (resp == null)
                {
                    break;
                }
                list.Add(resp);
            }
            try
            {
                foreach (byte[] buf in list)
                {
                    String str = String.Format("[{0}][RX]{1}",Thread.CurrentThread.Name, BitConverter.ToString(buf));
                    // Matching uses the command byte only, so any frame carrying the awaited id
                    // completes the wait.
                    if (buf[2] == _ack.command_id)
                    {
                        _ack.IS_ACK = true;
                        _ack.data = buf;
                        lock (_ack)
                        {
                            Monitor.Pulse(_ack);
                        }
                    }
                    else if (buf[2] == CBC_Commands.CMD_ERROR_ACK)
                    {
                        // An error frame fails whichever command is pending, and its bytes are
                        // kept for the exception message.
                        _ack.IS_ACK_FAIL = true;
                        _ack.data = buf;
                        lock (_ack)
                        {
                            Monitor.Pulse(_ack);
                        }
                    }

                    _log.log(str);
                }
            }
            catch (Exception exp)
            {
                _log.writeError(exp);
                throw exp;
            }
            return list;
        }


        /// <summary>
        /// Returns one whole frame or null. Example: 63-62-01-02-AA-BB is 4+2 = 6 bytes.
        /// </summary>
        private byte[] fetchNext()
        {
            // minimum size of response is 4, HEADER(2) | CMD(1) | LEN(1) | ...
            if (_listBuf.Count < 4) { return null; }
            // check buffer header is correct
            if (_listBuf[0] != CBC_Commands.RX_H[0] || _listBuf[1] != CBC_Commands.RX_H[1])
            {
                // Drops bytes up to the first RX header pair. If there is no pair, the whole
                // buffer is dropped.
                int idx = _listBuf.Count;
                for (int i = 0; i < _listBuf.Count - 1; i++)
                {
                    if (_listBuf[i] == CBC_Commands.RX_H[0] && _listBuf[i + 1] == CBC_Commands.RX_H[1])
                    {
                        idx = i;
                        break;
                    }
                }
                _log.log("[unknow]" + BitConverter.ToString(_listBuf.GetRange(0, idx).ToArray()));
                _listBuf.RemoveRange(0, idx);
            }

            // minimum size of response is 4, HEADER(2) | CMD(1) | LEN(1) | ...
            if (_listBuf.Count < 4) { return null; }

            // check data length 
            int data_len = _listBuf[3];

            data_len += 4; // 4 = HEADER(2) + CMD_ID(1) + LEN(1)
            // data is not complete, wait next
            if (_listBuf.Count < data_len) { return null; }


            // data is complete, split the buffer and send to caller
            byte[] response = _listBuf.GetRange(0, data_len).ToArray();
            _listBuf.RemoveRange(0, data_len);

            return response;

            // if _listBuf.Count>data_len, recall readNext in caller,reduce loop time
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
            // Logs the whole pending buffer as a side effect.
            _log.log("buf_data=" + BitConverter.ToString(_listBuf.ToArray()));
            return _listBuf.Count;
        }
    }
}
