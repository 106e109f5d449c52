/*
 * Runs and loads register command scripts. run_command performs audio register writes directly
 * through an ICommonRW. loadScript parses a text file into RegCmd entries for read, write and WAIT
 * commands without executing them. Both parse hex fields and throw an exception that includes the
 * offending command or line.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Windows.Forms;


namespace WeldaRex
{
    public class REG_DATA_Command
    {
        public const UInt32 ADDR_ANC_MAG_FF = 0x4001CC8C;
        public const UInt32 ADDR_ANC_MAG_FB = 0x4001CC98;

        public const string CMD_WAIT = "WAIT";
        public const string CMD_AHB = "AHB";
        public const string CMD_BB = "BB";
        public const string CMD_PMU = "PMU";
        public const string CMD_RF = "RF";
        public const string CMD_AU = "AU";

        /// <summary>
        /// Commands run in the given order and stop at the first failure, so writes issued before a
        /// bad entry stay applied. Only strings starting with WAU, in any case, are handled; blank
        /// strings are skipped and any other text throws not_implement_yet.
        /// </summary>
        public static void run_command(enum_struct.ICommonRW crw,params string[] cmds)
        {
            foreach (string cmd in cmds)
            {
                if (cmd.Trim().Length == 0) continue;

                if (cmd.ToUpper().StartsWith("WAU"))
                {
                    try
                    {
                        // Expects "WAU,addr,value,mask" with hex fields split on commas only. A
                        // missing field raises IndexOutOfRangeException, which the catch wraps
                        // together with the command text.
                        string[] ss = cmd.Split(',');
                        UInt32 addr = Convert.ToUInt32(ss[1],16);
                        UInt32 value = Convert.ToUInt32(ss[2], 16);
                        UInt32 mask = Convert.ToUInt32(ss[3], 16);

                        _log.log("[run_reg_command]" + cmd);
                        crw.common_write_register_AUDIO(addr, value, mask, 2000);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("common_write_register_AUDIO_fail [" + cmd + "] " + ex.Message);
                    }
                                                          
                }
                else
                {
                    throw new Exception("not_implement_yet=" + cmd);
                }
            }
        }
 

        /// <summary>
        /// One parsed script line. Name is the uppercased mnemonic; Address, Value and Mask are set
        /// only for the kinds that carry them, and WAIT keeps its number in Value.
        /// </summary>
        public class RegCmd
        {
            public UInt32 Address;
            public UInt32 Value;
            public UInt32 Mask;
            public string Name = "";
        };

        public static List<RegCmd> loadScript(string fn)
        {
            List<string> PstW = new List<string>();
            PstW.Add("WAHB");
            PstW.Add("WBB");
            PstW.Add("WPMU");
            PstW.Add("WRF");

            PstW.Add("WAU");

            List<string> PstR = new List<string>();
            PstR.Add("RAHB");
            PstR.Add("RBB");
            PstR.Add("RPMU");
            PstR.Add("RRF");
            PstR.Add("RAU");

            List<RegCmd> cmds = new List<RegCmd>();

            #region Process      
            foreach (string line in File.ReadAllLines(fn))
	        {
		        string tmp = line.Trim();
            	if(tmp.Length == 0)continue;                
                // A line starting with # is skipped whole, and a # later in a line cuts off the
                // rest. For example, "WBB 10 FF 0F # note" keeps "WBB 10 FF 0F" and yields Address
                // 0x10, Value 0xFF, Mask 0x0F.
                if(tmp.StartsWith("#"))continue;

                int pos = tmp.IndexOf("#");
                if (pos != -1)
                {
                    tmp = tmp.Substring(0, pos).Trim();
                }

                tmp = tmp.ToUpper();
                string[] ss = tmp.Split(new Char[] { ',', ' ', '\t' });
                string o = ss[0].Trim();
                // Lines whose first token starts with neither W nor R are skipped. W or R tokens
                // outside the known lists, such as WXYZ, reach the else-continue and are dropped
                // without error.
                if ((o.StartsWith("W") == false) && (o.StartsWith("R") == false)) continue;

                try
                {
                    RegCmd rc = new RegCmd();
                    rc.Name = o;
                    // WAIT is tested first because it also starts with W; its number goes through
                    // Utils.toUInt32 rather than base-16 parsing.
                    if (o.Equals(CMD_WAIT))
                    {
                        rc.Value = Utils.toUInt32(ss[1].TrimEnd()); 
                    }
                    else if(PstR.Contains(o))
                    {
                        rc.Address = Convert.ToUInt32(ss[1].Trim(),16);
                    }
                    else if(PstW.Contains(o))
                    {
                        rc.Address = Convert.ToUInt32(ss[1].Trim(),16);
                        rc.Value = Convert.ToUInt32(ss[2].Trim(),16);
                        rc.Mask = Convert.ToUInt32(ss[3].Trim(),16);
                    }
                    else continue;

                    cmds.Add(rc);
                }
                catch (Exception ex)
                {
                    throw new Exception("Parse Error : \r\n" + line + "\r\n\r\n" + ex.Message);
                }
            }
             #endregion

             return cmds;
        }

        /// <summary>
        /// Static field initialized when the class is first used, so it is ready before run_command
        /// logs.
        /// </summary>
        private static LogBinMsg _log = LogBinMsg.getLog();

    
    }
}
