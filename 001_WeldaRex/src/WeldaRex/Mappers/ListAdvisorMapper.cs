/*
 * Loads a command script with one "KEY,value" line per command, checks every line up front, and
 * later replays the script against a device through GetterThreadWrapper. The constructor rejects
 * unknown keys and values that fail conversion, so a bad script fails before any device command is
 * sent. RevertInstance saves three device values and zeroes them. It then runs the commands in
 * file order and writes the saved values back.
 */
using LantaDex.Wrappers;
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Maps;
using WeldaRex.Rules;
using WeldaRex.Services;

namespace WeldaRex.Mappers {
    public class ListAdvisorMapper {
        private List<string[]> registryMapper;
        public ListAdvisorMapper(string reference) {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            registryMapper = new List<string[]>();
            string[] proxyMapper = File.ReadAllLines(reference);
            FillInstance(proxyMapper);
        }
        public ListAdvisorMapper(string[] instance) {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            registryMapper = new List<string[]>();
            FillInstance(instance);
        }
        private void FillInstance(string[] i) {
            string[] modelMapper = { "DBG", "DELAY", "IND", "PIND", "VAR" };
            List<string> root = new List<string>();
            root.AddRange(modelMapper);
            foreach (string p in i) {
                // Only the first two comma-separated fields are used. A blank line splits into one
                // empty field, which becomes an empty key and is rejected as an invalid command.
                string[] kp = p.Split(',');
                if (kp.Length < 1) { continue; }
                // Keys are case-insensitive; values keep their case and are only trimmed.
                string k = kp[0].Trim().ToUpper();
                string v = "";
                if (kp.Length > 1) v = kp[1].Trim();
                if (!root.Contains(k)) throw new Exception("Invalid command: " + k);
                try {
                    // Values are converted here only to check them; RevertInstance runs the same
                    // conversions again.
                    if (k.Equals("DELAY")) { Convert.ToInt32(v); }
                    if (k.Equals("PIND")) { PrototypeObserverService.RegisterSerializer(v); }
                    else if (k.Equals("VAR")) { PrototypeObserverService.RemovePublisher(v); }
                } catch (Exception ex) {
                    throw new Exception("[" + k + "] erroneous value read: " + ex.Message + ". capsule: " + k + ", value: " + v);
                }
                registryMapper.Add(new string[] { k, v });
            }
        }
        public void RevertInstance(GetterThreadWrapper task, BaseAnnotation result) {
            result.CheckBroadcaster("applying command set");
            // Values read with commands 0x12, 0x10 and 0x14 are zeroed through 0x13, 0x11 and 0x15
            // and restored at the end. An exception from any command propagates before the restore
            // runs.
            uint codeMapper = task.LoginParser();
            uint id_methodMapper = task.ManageParser();
            bool response = task.AwakeParser();
            task.PopParser(0);
            task.CustomizeParser(0);
            task.DeleteParser(0);
            result.CheckBroadcaster("scanning command set");
            foreach (string[] p in registryMapper) {
                string k = p[0];
                string v = p[1];
                if (k.Equals("DBG")) {
                    task.VerifyParser(true);
                } else if (k.Equals("IND")) {
                    task.VerifyParser(false);
                } else if (k.Equals("DELAY")) {
                    // Blocks the calling thread for the given number of milliseconds.
                    System.Threading.Thread.Sleep(Convert.ToInt32(v));
                } else if (k.Equals("PIND")) {
                    byte pinValue = PrototypeObserverService.RegisterSerializer(v);
                    task.PatchParser(pinValue);
                } else if (k.Equals("VAR")) {
                    byte[] background = PrototypeObserverService.RemovePublisher(v);
                    task.CreateParser(background);
                }
                result.CheckBroadcaster("[" + k + "] applied: " + v);
            }
            task.PopParser(codeMapper);
            task.CustomizeParser(id_methodMapper);
            task.DeleteParser(response ? (byte)0x1 : (byte)0x0);
            result.CheckBroadcaster("-> code: " + codeMapper.ToString() + " | id method: " + id_methodMapper.ToString());
            result.CheckBroadcaster("-> application complete");
        }
    }
}
