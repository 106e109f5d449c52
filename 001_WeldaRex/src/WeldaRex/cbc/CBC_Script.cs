/*
 * Loads a script of comma-separated name,parameter lines and plays it against a DevObjCBC. init
 * checks every line first, so an unknown name or a bad parameter throws before anything is sent,
 * and it stores name/parameter pairs. run saves the adapter's on and off delays and its auto-off
 * mode, sets all three to zero for the run, carries out the steps in order while reporting each
 * one to the form, and puts the saved values back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace WeldaRex.cbc
{
    public class CBC_Script
    {
        public const string ADAP_ON = "ADAP_ON";
        public const string WAIT = "WAIT";
        public const string ADAP_OFF = "ADAP_OFF";
        public const string CBC_CMD = "CBC_CMD";
        public const string CBC_RAW = "CBC_RAW";
        /// <summary>
        /// Each entry is {upper-cased name, trimmed parameter}; the parameter is empty when a line
        /// has no comma.
        /// </summary>
        private List<String[]> _listCmds = new List<string[]>();

        public CBC_Script(String fn)
        {
            
            String[] lines = File.ReadAllLines(fn);
            init(lines);
        }

        public CBC_Script(String[] lines)
        {
            init(lines);
        }
        private void init(String[] lines)
        {
            String[] cmd_names = { ADAP_ON, WAIT, ADAP_OFF, CBC_CMD, CBC_RAW };
            List<String> clist = new List<string>();
            clist.AddRange(cmd_names);
            foreach (String line in lines)
            {
                // Only the first two fields are used. A blank line gives an empty name and so
                // throws as unknown.
                String[] sa = line.Split(',');
                if (sa.Length < 1) { continue; }
                // Names are case-insensitive, so "wait" works, while parameters keep their case.
                String cmd = sa[0].Trim().ToUpper();
                String param = "";
                if (sa.Length > 1)
                {
                    param = sa[1].Trim();
                }
                if (!clist.Contains(cmd))
                {
                    throw new Exception("unknow cmd name : " + cmd);
                }
                try
                {
                    // These parses only check the parameter; the results are thrown away and
                    // parsed again in run. For example, "WAIT,abc" throws here.
                    if (cmd.Equals(WAIT))
                    {
                        Convert.ToInt32(param);
                    }
                    if (cmd.Equals(CBC_CMD))
                    {
                        Utils.toByte(param);
                    }
                    if (cmd.Equals(CBC_RAW))
                    {
                        Utils.fromStr(param);
                    }
                }
                catch (Exception exp)
                {
                    throw new Exception("["+cmd+"] parameter error : " + exp.Message +
                        "\r\nCBC Command=" +cmd +", Paramter="+param);
                }
                _listCmds.Add(new string[]{cmd,param});
            }
        }
        public void run(DevObjCBC dev, ICBCParent form)
        {
            form.appendMsg("starting...");

            // The current settings are read before any of them is changed.
            uint adap_off_delay_bak = dev.CMD_GET_ADAP_OFF_DELAY_TIME();
            uint adap_on_delay_bak = dev.CMD_GET_ADAP_ON_DELAY_TIME();
            bool adap_off_automode_bak = dev.CMD_GET_ADAP_AUTO_OFF();
            dev.CMD_SET_ADAP_OFF_DELAY_TIME(0);
            dev.CMD_SET_ADAP_ON_DELAY_TIME(0);
            dev.CMD_SET_ADAP_AUTO_OFF(0);
            form.appendMsg("SET ADAP delay time to zero");
            try
            {
                foreach (String[] strs in _listCmds)
                {
                    String cmd = strs[0];
                    String param = strs[1];
                    if (cmd.Equals(ADAP_ON))
                    {
                        dev.CMD_SET_ADAP(true);
                    }
                    else if (cmd.Equals(ADAP_OFF))
                    {
                        dev.CMD_SET_ADAP(false);
                    }
                    else if (cmd.Equals(WAIT))
                    {
                        // The WAIT parameter is in milliseconds and blocks the calling thread.
                        Thread.Sleep(Convert.ToInt32(param));
                    }
                    else if (cmd.Equals(CBC_CMD))
                    {
                       Byte cmd_id=Utils.toByte(param);
                        dev.CMD_SEND_CBC_CMD(cmd_id);
                    }
                    else if (cmd.Equals(CBC_RAW))
                    {
                        Byte[] raw = Utils.fromStr(param);
                        dev.CMD_SEND_CBC_RAW(raw);
                    }


                    // Logged only after the step succeeds, so on failure the last logged line is
                    // the last step that finished.
                    form.appendMsg("["+cmd+"] "+param);
                }
            }
            finally
            {
                // This is reached whether or not every step succeeds, so the saved delays are put back.
                dev.CMD_SET_ADAP_OFF_DELAY_TIME(adap_off_delay_bak);
                dev.CMD_SET_ADAP_ON_DELAY_TIME(adap_on_delay_bak);
                dev.CMD_SET_ADAP_AUTO_OFF((byte)(adap_off_automode_bak? 1:0));
                form.appendMsg($"Restore delay time, ADAP_off_delay={adap_off_delay_bak}, ADAP_on_delay={adap_on_delay_bak}" );
            }
            // Reached only when no step threw; an exception passes out after the restore.
            form.appendMsg("finish successfully");
        }
    }
}
