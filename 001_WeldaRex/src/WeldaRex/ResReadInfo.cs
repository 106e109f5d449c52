/*
 * Records one awaited response. The parser tests each batch of received frames against its offset
 * and byte rule, stores the first matching frame in result, sets IS_OK and pulses the object. The
 * requesting thread calls an is*OK method, which waits on the same object with Monitor.Wait unless
 * a match has already arrived, then checks status bytes at offsets that vary by command kind.
 * Offsets count from the first sync byte. Most waits are raised to DefaultTimeout when it is
 * larger, but isHA_event_OK and isRFTestOK keep their own timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WeldaRex
{
    public class ResReadInfo
    {
        /// <summary>
        /// Set by isOK(List) on the parser's thread; if it is still false after a wait, the wait
        /// timed out.
        /// </summary>
        public bool IS_OK = false;

        /// <summary>
        /// Device status, set only by some checks. It stays false when the frame is too short for
        /// the check that sets it.
        /// </summary>
        public bool RES_OK = false;

        /// <summary>
        /// The parser discards a still-unmatched record 20 seconds after this time.
        /// </summary>
        public DateTime start = DateTime.Now;
        public int[] match_seq = new int[0];
        public byte[] match_data = new byte[0];

        public byte[] result = new byte[0];

        /// <summary>
        /// At -1 it never exceeds a non-negative timeout, so it has no effect. Any larger value
        /// lengthens every wait that consults it, and -1 handed to Monitor.Wait means wait forever.
        /// </summary>
        public static int DefaultTimeout = -1;


        /// <summary>
        /// Returns the frame from byte 10 onward, e.g. 4 bytes of a 14-byte frame, or null when
        /// result holds 10 bytes or fewer, the empty default included.
        /// </summary>
        public byte[] getData()
        {
            if (result == null || result.Length <= 10)
            {
                return null;
            }
            byte[] data = new byte[result.Length - 10];
            Array.Copy(result, 10, data, 0, data.Length);
            return data;
        }

        /// <summary>
        /// Returns true once any frame has matched, whatever its status; the device result goes
        /// into RES_OK from byte 12, so callers must also read RES_OK. isHA_OK and isFG_TEST_OK
        /// take the same steps.
        /// </summary>
        public bool isLinkQuality_OK(int timeout=3000)
        {
            if (DefaultTimeout > timeout)
            {
                timeout = DefaultTimeout;
            }
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                return false;
            }

            if (result.Length >= 13)
            {
                RES_OK = (result[12] == 0x00);
            }

            return IS_OK;
        }

        /// <summary>
        /// Same as isLinkQuality_OK, except that status comes from byte 13 and DefaultTimeout is
        /// ignored.
        /// </summary>
        public bool isHA_event_OK(int timeout = 3000)
        {
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                return false;
            }

            if (result.Length >= 14)
            {
                RES_OK = (result[13] == 0x00);
            }

            return IS_OK;
        }

        public bool isHA_OK(int timeout = 3000)
        {
            if (DefaultTimeout > timeout)
            {
                timeout = DefaultTimeout;
            }
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                return false;
            }
            if (result.Length >= 13)
            {
                RES_OK = (result[12] == 0x00);
            }

            return IS_OK;
        }

        public bool isFG_TEST_OK(int timeout = 3000)
        {
            if (DefaultTimeout > timeout)
            {
                timeout = DefaultTimeout;
            }
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                return false;
            }

            if (result.Length >= 13)
            {
                RES_OK = (result[12] == 0x00);
            }

            return IS_OK;
        }

        /// <summary>
        /// Status is at byte 11 and decides the return; a frame under 12 bytes counts as failure.
        /// </summary>
        public bool isTouchCmdOK(int timeout = 3000)
        {
            if (DefaultTimeout > timeout)
            {
                timeout = DefaultTimeout;
            }
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                return false;
            }

            if (result.Length < 12)
            {
                return false;
            }

            return (result[11] == 0x00);

        }

        /// <summary>
        /// Succeeds only when byte 12 echoes debug_cmd and byte 13 is 0; a frame under 14 bytes
        /// fails.
        /// </summary>
        public bool isCT03DebugOK(byte debug_cmd, int timeout = 3000)
        {
            if (DefaultTimeout > timeout)
            {
                timeout = DefaultTimeout;
            }
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                return false;
            }

            if (result.Length < 14)
            {
                return false;
            }


            if (result[12] != debug_cmd)
            {
                return false;
            }

            if (result[13] != 0x00)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Also requires task 0x0F at byte 10 before checking the cmd_id echo at byte 12 and zero
        /// status at byte 13.
        /// </summary>
        public bool isRFTestOK(byte cmd_id, int timeout = 3000)
        {
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                return false;
            }

            if (result.Length < 14)
            {
                return false;
            }

            if (result[10] != 0x0F)
            {
                return false;
            }

            if (result[12] != cmd_id)
            {
                return false;
            }

            if (result[13] != 0x00)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Bytes 12 to 15 must all be 0; a frame under 16 bytes fails.
        /// </summary>
        public bool isDSPQueryOK(int timeout = 3000)
        {
            if (DefaultTimeout > timeout)
            {
                timeout = DefaultTimeout;
            }
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                return false;
            }

            if (result.Length < 16)
            {
                return false;
            }

            if (result[12] != 0)
            {
                return false;
            }
            if (result[13] != 0)
            {
                return false;
            }
            if (result[14] != 0)
            {
                return false;
            }
            if (result[15] != 0)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// A missing reply throws No Response here instead of returning false; the four status
        /// bytes read as one 32-bit value are zero only when all four are.
        /// </summary>
        public bool isDSPCmdOK(int timeout = 3500)
        {
            if (DefaultTimeout > timeout)
            {
                timeout = DefaultTimeout;
            }

            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                throw new Exception("No Response");
            }

            if (result.Length < 16)
            {
                return false;
            }

            return BitConverter.ToUInt32(result, 12) == 0x00;

        }

        /// <summary>
        /// Throws on timeout and on frames under 15 bytes; otherwise status byte 14 decides.
        /// </summary>
        public bool isMMICmdOK(int timeout = 3000)
        {
            if (DefaultTimeout > timeout)
            {
                timeout = DefaultTimeout;
            }
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                throw new Exception("no_response");
            }

            if (result.Length < 15)
            {
                throw new Exception("no_response_length_not_enough");
            }

            return result[14] == 0x00;
        }

        /// <summary>
        /// need_release_event is taken for the callers that name it; the wait is the same.
        /// </summary>
        public bool isOTACmdOK(int timeout = 3000, bool is_response_fail_exception = false, bool need_release_event = false)
        {
            if (DefaultTimeout > timeout)
            {
                timeout = DefaultTimeout;
            }
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            if (!IS_OK)
            {
                return false;
            }

            if (result.Length < 13)
            {
                return false;
            }

            // Statuses 0 and 1 both count as success. Any other value either throws, with the
            // status in unpadded hex (0x02 gives Response Fail (0x2)), or returns false, depending
            // on is_response_fail_exception.
            if (result[12] != 0x00 && result[12] != 0x01)
            {
                if (is_response_fail_exception)
                {
                    throw new Exception("Response Fail (0x" + result[12].ToString("X") + ")");
                }
                else
                {
                    return false;
                }
            }

            RES_OK = true;
            return true;
        }

        /// <summary>
        /// Waits without examining the frame; true only means some frame matched.
        /// </summary>
        public bool isOK(int timeout = 3000)
        {
            if (DefaultTimeout > timeout)
            {
                timeout = DefaultTimeout;
            }
            if (!IS_OK)
            {
                lock (this)
                {
                    System.Threading.Monitor.Wait(this, timeout);
                }
            }
            return IS_OK;
        }

        /// <summary>
        /// A null, empty or unequal-length rule never matches. A frame must be longer than the
        /// largest offset, so offsets up to 11 need 12 bytes, and every listed byte must be equal.
        /// The first match in the batch wins, and the return is IS_OK, which stays true once set.
        /// </summary>
        internal bool isOK(List<byte[]> listB)
        {
            if (this.match_seq == null)
            {
                return false;
            }
            if (this.match_data == null)
            {
                return false;
            }
            if (this.match_seq.Length == 0)
            {
                return false;
            }
            if (this.match_data.Length == 0)
            {
                return false;
            }
            if (this.match_seq.Length != this.match_data.Length)
            {
                return false;
            }
            int max = this.match_seq.Max();
            foreach (byte[] b in listB)
            {
                if (b != null && b.Length > max)
                {
                    bool ok = true;
                    for (int i = 0; i < this.match_seq.Length; i++)
                    {
                        int ii = this.match_seq[i];
                        byte b2 = this.match_data[i];
                        if (b[ii] != b2)
                        {
                            ok = false;
                        }
                    }
                    if (ok)
                    {
                        this.result = b;
                        this.IS_OK = true;
                        break;
                    }
                }
            }
            return IS_OK;
        }

    }
}
