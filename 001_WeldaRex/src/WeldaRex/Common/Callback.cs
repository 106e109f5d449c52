/*
 * Turns text configuration into structured values. PrintResolver parses "S,id,addr,size" command
 * strings as hex, logs each one through a shared printer and registers it with a ReaderSerializer.
 * SetupResolver reads a file line by line, strips ';' comments, upper-cases the text and splits it
 * on commas, spaces or tabs. It then builds one DispatcherConsumer per recognised line, and any
 * parse failure is rethrown with the offending line attached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LantaDex.Models;
using LantaDex.Serialization;


using WeldaRex.Common;
using WeldaRex.Rules;
using WeldaRex.Services;


namespace WeldaRex.Common
{
    public class Callback
    {
        /// <summary>
        /// Shared by every call and assigned once by the static constructor before Callback is
        /// first used.
        /// </summary>
        static HelperField printer;
        static Callback() { printer = HelperField.CalculateError(); }

        public static void PrintResolver(ReaderSerializer config, params string[] cmds)
        {
            foreach (var cmd in cmds)
            {
                if (cmd.Trim().Length == 0) continue;

                // The prefix test is case-insensitive, and the three fields after it are read as
                // hex; e.g. "s,1A,100,20" gives id 26, addr 256 and size 32.
                if (cmd.ToUpper().StartsWith("S,"))
                {
                    try
                    {
                        string[] temp = cmd.Split(',');
                        uint _id = Convert.ToUInt32(temp[1], 16);
                        uint _addr = Convert.ToUInt32(temp[2], 16);
                        uint _size = Convert.ToUInt32(temp[3], 16);
                        printer.log(": " + cmd);
                        config.AddSingleton(_id, _addr, _size, 2000);
                    }
                    catch (Exception ex)
                    {
                        // Missing fields, non-hex text and values too large for 32 bits all end up
                        // here, wrapped with the command that caused them.
                        throw new Exception("Param err:  " + cmd + "\n" + ex.Message);
                    }
                }
                else
                    throw new Exception("未能识别的配置序列 : " + cmd);

            }
        }


        /// <summary>
        /// Holds one parsed config line: the upper-cased token plus up to three numbers, and which
        /// numbers are set depends on the token.
        /// </summary>
        public class DispatcherConsumer
        {
            public String descriptorConsumer;
            public UInt32 initializerConsumer;
            public UInt32 _TokenizerConsumer;
            public UInt32 authenticationConsumer;
            /// <summary>
            /// The numeric fields stay 0 unless the token's branch assigns them.
            /// </summary>
            public DispatcherConsumer() { descriptorConsumer = ""; }
        }

        public static List<DispatcherConsumer> SetupResolver(string last)
        {
            List<String> _withId = new List<string>() { "PT", "PG", "PP", "PD", "S" };//with id,include id
            List<String> _withoutId = new List<string>() { "BT", "BG", "BP", "BD", "BM", };//without id

            List<DispatcherConsumer> rule = new List<DispatcherConsumer>();

            string[] lines = System.IO.File.ReadAllLines(last);
            foreach (string line in lines)
            {
                string _line = line.Trim();
                if (_line.Length == 0) continue;
                if (_line.StartsWith(";")) continue;

                // A trailing ';' comment is cut off before splitting; e.g. "PT 1 2 3 ; note"
                // becomes "PT 1 2 3".
                int temp_index = _line.IndexOf(";");
                if (temp_index != -1)
                    _line = _line.Substring(0, temp_index).Trim();

                _line = _line.ToUpper();
                // Adjacent separators produce empty tokens, so "PT, 1" yields "PT", "" and "1",
                // and parsing the empty vals[1] throws.
                string[] vals = _line.Split(new char[] { ',', ' ', '\t' });

                string starter = vals[0].Trim();
                // Lines whose first token does not begin with A, B, P or S are dropped silently, and
                // so are tokens found in neither list.
                if (!starter.StartsWith("A") && !starter.StartsWith("B") && !starter.StartsWith("P") && !starter.StartsWith("S"))
                    continue;
                try
                {
                    DispatcherConsumer val = new DispatcherConsumer();
                    val.descriptorConsumer = starter;

                    // BM is tested before the list lookup because it also appears in _withoutId,
                    // and its value goes through ComputeSerializer instead of hex parsing.
                    if (starter.Equals("BM"))
                    {
                        val._TokenizerConsumer = ((PrototypeObserverService.ComputeSerializer(vals[1].TrimEnd())));
                    }
                    else if (_withoutId.Contains(starter))
                    {
                        val.initializerConsumer = Convert.ToUInt32(vals[1].Trim(), 16);
                    }
                    else if (_withId.Contains(starter))
                    {
                        val.initializerConsumer = Convert.ToUInt32(vals[1].Trim(), 16);
                        val._TokenizerConsumer = Convert.ToUInt32(vals[2].Trim(), 16);
                        val.authenticationConsumer = Convert.ToUInt32(vals[3].Trim(), 16);
                    }
                    else
                        continue;

                    rule.Add(val);
                }
                catch (Exception ex)
                {
                    // The first bad line ends the whole read, so the entries collected before it
                    // are discarded, and the message shows the raw, untrimmed line.
                    throw new Exception("config file err ln: " + line + "\n" + ex.Message);
                }

            }

            return rule;
        }
    }

}
