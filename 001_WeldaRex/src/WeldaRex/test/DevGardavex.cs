/*
 * Turns a byte stream that arrives in arbitrary chunks into RACE frames and hands them out.
 * processing appends each chunk to a shared buffer, then readNextMsg pulls complete frames through
 * readNext and fetchNext. fetchNext drops bytes until it finds a 0x05 sync byte followed by a
 * known type and a plausible length, and it leaves a partial frame in the buffer for a later call.
 * Frames of type 0x5d are raised through OnDataEvent. Other frames whose race_id equals
 * _wait_race_id are stored in _payload, and Monitor.Pulse wakes a thread waiting on this object.
 * Dropped bytes are gathered and logged once per processing call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Gardavex EKs-BT　API リファレンス
/// </summary>
namespace WeldaRex.test
{
    public class DevGardavex
    {
        /// <summary>
        /// One decoded frame: type holds the sync byte and type byte together, len counts the bytes
        /// after the 4-byte header (race_id included), data is what follows race_id, and raw_data
        /// is the whole frame.
        /// </summary>
        public class Payload
        {
            public ushort type;
            public ushort len;
            public ushort race_id;
            public byte[] data;
            public byte[] raw_data;
        }

        private LogBinMsg _log = LogBinMsg.getLog();


        public WeldaRex.hid.HID _hid;
        /// <summary>
        /// The response id a waiting caller expects, compared under lock(this) as each non-notify
        /// frame arrives.
        /// </summary>
        public ushort _wait_race_id;
        public delegate void NotifyMessageHandler(object sender,DevGardavex.Payload pl);
        public event NotifyMessageHandler OnDataEvent;

        public DevGardavex.Payload _payload = null;

        private List<byte> _listBuf = new List<byte>();
        private List<byte> _listBufDrop = new List<byte>(); // dropped buffer (debug)


        public static readonly ushort RACE_BLE_SCAN = 0x3060;       // 12384
        public static readonly ushort RACE_BLE_CONNECT = 0x3061;    // 12385
        public static readonly ushort RACE_BLE_GET_DEVICE_LIST = 0x3062;    // 12386
        public static readonly ushort RACE_LE_AUDIO_GET_CONN_LIST = 0x3063;    // 12387

        /// <summary>
        /// Dispatch to events and waiters happens inside readNextMsg, so the returned list is not
        /// needed here.
        /// </summary>
        public void processing(byte[] buf)
        {
            _listBuf.AddRange(buf);

            // RACE Command/Notify Event
            foreach (var pl in readNextMsg())
            {
            }
            if (_listBufDrop.Count > 0)
            {
                _log.log("[drop]" + BitConverter.ToString(_listBufDrop.ToArray()));
                _listBufDrop.Clear();
            }
        }

        public List<Payload> readNextMsg()
        {
            List<Payload> ret = new List<Payload>();

            var list = readNext();
            if (list.Count == 0)
            {
                return ret;
            }
            foreach (var buff in list)
            {
                _log.log("[RX]" + BitConverter.ToString(buff));

                DevGardavex.Payload pl = new DevGardavex.Payload();

                // Example on a little-endian host: 05 5D 06 00 41 0F AA BB CC DD gives len 6 and
                // race_id 0x0F41 = 3905.
                pl.type = BitConverter.ToUInt16(buff, 0);
                pl.len = BitConverter.ToUInt16(buff, 2);
                pl.race_id = BitConverter.ToUInt16(buff, 4);
                pl.raw_data = buff;



                if (buff[1] == 0x5d)
                {
					// These three ids are skipped before data is built, so they are neither
					// returned nor raised as events.
					var race_id = pl.race_id;
                    // BT_SINK_SRV_EVENT_PLAY と BT_SINK_SRV_EVENT_INCOMING,BT_SINK_SRV_EVENT_OUTGOING は応答なし
                    if (race_id == 3905 || race_id == 3888 || race_id == 3904)
                    {
                        continue; // releaseが返る、ここでスキップ;
                    }
                }

                // len includes the 2-byte race_id, so data is len - 2 bytes starting at offset 6;
                // with len 6, bytes 6..9 are copied, ending exactly at len + 4.
                pl.data = new byte[pl.len - 2];
                Array.Copy(buff, 6, pl.data, 0, pl.data.Length);

                ret.Add(pl);

                // RACE notify Event
                if (buff[1] == 0x5d)
                {
                    if (OnDataEvent != null)
                        OnDataEvent.Invoke(this, pl);
                    continue;
                }

                //Responseのケース
                lock (this)
                {
                    // Only a response matching the awaited id is handed over; other responses
                    // appear only in the returned list.
                    if (_wait_race_id == pl.race_id)
                    {
                        _payload = pl;
                        System.Threading.Monitor.Pulse(this);
                    }
                }
            }
            return ret;
        }

        public List<byte[]> readNext()
        {
            List<byte[]> ret = new List<byte[]>();
            // Stops at the first null from fetchNext, leaving an incomplete frame buffered until
            // more bytes arrive.
            while(_listBuf.Count > 0)
            {
                var buff = fetchNext();
                if (buff == null)
                    break;
                ret.Add(buff);
            }
            return ret;
        }

        //ゴミ読み飲み込み対応修正：

        //header: sync_word:[0x05], type:[0x5a, 0x5b, 0x5c, 0x5d]

        private byte[] fetchNext() //ゴミ読み飲み込み対応：成功： LAPM ACT ON   オフ→オン時
        {
            while (_listBuf.Count > 0)
            {
                // Resynchronises one byte at a time, so a frame hidden after junk is still found.
                if (_listBuf[0] != 0x05) 
                {
                    _listBufDrop.Add(_listBuf[0]);
                    _listBuf.RemoveAt(0);
                    continue;
                }
                // Type and length can't be read until all 4 header bytes are present.
                if (_listBuf.Count < 4)
                {   //先頭byte=sync_word:05 、len=全体2byteが未受信(4byte)
                    return null;
                }
                var type = _listBuf[1];
                if (type != 0x5a && type != 0x5b && type != 0x5c && type != 0x5d)
                {
                    _listBufDrop.Add(_listBuf[0]);
                    _listBuf.RemoveAt(0);
                    continue;
                }

                // Payloadのサイズ（2バイト）により次Packetまでのサイズを計算する
                var len = _listBuf[2] | (_listBuf[3] << 8);
                var nextpacket_pos = len + 4;   // 次Packetまでのサイズ

                // 次Packetまでのサイズが2KB以上なら
                if (nextpacket_pos > 2000)
                {
                    _listBufDrop.Add(_listBuf[0]);
                    _listBuf.RemoveAt(0);
                    continue;
                }


                // A frame under 6 bytes has no room for the 2-byte race_id.
                if (nextpacket_pos < 6)
                {   //次Packetまでのサイズが6Byteに満たないならsync_wordを捨てる
                    _listBufDrop.Add(_listBuf[0]);
                    _listBuf.RemoveAt(0);
                    continue;
                }
                if (nextpacket_pos > _listBuf.Count)
                {   //次Packet分のデータがまだバッファに受信されてないならreturn
                    return null;    //payload部分が足りない
                }

                if(len == 0)
                {
                    _listBufDrop.Add(_listBuf[0]);
                    _listBuf.RemoveAt(0);
                    continue;
                }

                // Removes the whole frame, header included, so the next call starts at the
                // following byte.
                var list = _listBuf.GetRange(0, nextpacket_pos);
                _listBuf.RemoveRange(0, nextpacket_pos);
                return list.ToArray();
            }
            return null;
        }

    }
}
