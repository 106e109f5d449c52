/*
 * Loads measured response data from CSV files or lines and builds a target curve of frequency,
 * magnitude and phase rows. Each constructor reads magnitude and phase tables, either from one
 * file or by combining three files. merge_mag_phase then pairs the tables into _listTargetCurve
 * and a comma-separated text copy in _target_data. The static readers first try a two-block layout
 * with magnitude in columns 0-1 and phase in columns 2-3. If that finds nothing, they fall back to
 * the ChartUtil three-column parser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace WeldaRex.anc_tuning_2020.measure {

    public class ParseAPCsv {

        /// <summary>
        /// Text form of the target curve, one "freq,mag,phase" line per row, replaced on each
        /// merge.
        /// </summary>
        public string _target_data = "";
        public List<double[]> _listTargetCurve = new List<double[]>(); //freq, mag, phase

        //S2BM檔分左右耳，所以只要放一個參數
        public ParseAPCsv(string FN_S2BM) {
            // merge_mag_phase appends to this list, so it is emptied first.
            _listTargetCurve.Clear();
            List<double[]> list_mag = readAPcsv(FN_S2BM, true);
            List<double[]> list_phase = readAPcsv(FN_S2BM, false);
            merge_mag_phase(list_mag, list_phase);
        }

        //N2E檔是把左右耳外加進來糾正的檔案，關係到是左耳還是右耳，所以有4個檔
        public ParseAPCsv(string FN_N2E, string FN_N2FM, string FN_S2E, double S2E_P) {
            _listTargetCurve.Clear();
            List<double[]> list_mag_l_n2e = readAPcsv(FN_N2E, true);
            List<double[]> list_mag_l_n2fm = readAPcsv(FN_N2FM, true);
            List<double[]> list_mag_l_s2e = readAPcsv(FN_S2E, true);
            // The loop below reads row a of each resampled list for every N2E row. Each resampled
            // list must therefore have at least as many rows as the N2E list.
            list_mag_l_n2fm = ChartUtil.interpolation(list_mag_l_n2fm, list_mag_l_n2e)[1];
            list_mag_l_s2e = ChartUtil.interpolation(list_mag_l_s2e, list_mag_l_n2e)[1];
            List<double[]> list_mag_l = new List<double[]>();
            for(int a = 0; a < list_mag_l_n2e.Count; a++) {
                double freq_l = list_mag_l_n2e[a][0];
                double mag_l_n2e = list_mag_l_n2e[a][1];
                double mag_l_n2fm = list_mag_l_n2fm[a][1];
                double mag_l_s2e = list_mag_l_s2e[a][1];
                // Magnitude is N2E minus the sum of N2FM and S2E, with S2E_P added back. For
                // example, 10 - (3 + 4 - 2) = 5.
                double mag_l = mag_l_n2e - (mag_l_n2fm + mag_l_s2e - S2E_P);
                list_mag_l.Add(new double[] { freq_l, mag_l });
            }

            List<double[]> list_phase_l_n2e = readAPcsv(FN_N2E, false);
            List<double[]> list_phase_l_n2fm = readAPcsv(FN_N2FM, false);
            List<double[]> list_phase_l_s2e = readAPcsv(FN_S2E, false);
            list_phase_l_n2fm = ChartUtil.interpolation(list_phase_l_n2fm, list_phase_l_n2e)[1];
            list_phase_l_s2e = ChartUtil.interpolation(list_phase_l_s2e, list_phase_l_n2e)[1];
            List<double[]> list_phase_l = new List<double[]>();
            for(int a = 0; a < list_phase_l_n2e.Count; a++) {
                double freq_l = list_phase_l_n2e[a][0];
                double phase_l_n2e = list_phase_l_n2e[a][1];
                double phase_l_n2fm = list_phase_l_n2fm[a][1];
                double phase_l_s2e = list_phase_l_s2e[a][1];
                // Phase follows the same subtraction but with no offset.
                double phase_l = phase_l_n2e - (phase_l_n2fm + phase_l_s2e);
                list_phase_l.Add(new double[] { freq_l, phase_l });
            }

            merge_mag_phase(list_mag_l, list_phase_l);
        }

        private void merge_mag_phase(List<double[]> list_mag, List<double[]> list_phase) {
            // Phase is resampled onto the magnitude frequencies, and both lists are cut to the
            // range they share, so each row pairs values at the same frequency.
            List<List<double[]>> tmp = ChartUtil.interpolation(list_phase, list_mag);
            // Index 0 of the result is taken as the magnitude rows and index 1 as the phase rows.
            // Rows are then paired by position.
            list_mag = tmp[0];
            list_phase = tmp[1];
            //freq(300), mag(0.008272098), phase(-4.436827)
            StringBuilder msg = new StringBuilder();
            for(int a = 0; a < list_mag.Count; a++) {
                double freq = list_mag[a][0];
                double mag = list_mag[a][1];
                double phase = list_phase[a][1];
                _listTargetCurve.Add(new double[] { freq, mag, phase });
                // StringBuilder.Append(double) formats with the current culture.
                msg.Append(freq).Append(",").Append(mag).Append(",").Append(phase).Append(Environment.NewLine);
            }
            _target_data = msg.ToString();
        }

        /// <summary>
        /// Reads the whole file once and hands the lines to both parsers. The error message
        /// includes the file name.
        /// </summary>
        public static List<double[]> readAPcsv(string fn, bool is_mag) {
            string[] all_line = File.ReadAllLines(fn);
            List<double[]> list = readAPcsv_ap_format(all_line, is_mag);
            // Any rows found in the AP layout win, and the other layout is not tried.
            if(list.Count > 0) { return list; }

            list = readAPcsv_normal_format(all_line, is_mag);
            if(list.Count == 0) {
                throw new Exception("No data or format error, filename : " + fn);
            }
            return list;
        }

        /// <summary>
        /// Works like the file overload but takes lines already in memory. It logs each attempt.
        /// </summary>
        public static List<double[]> readAPcsv(string[] lines, bool is_mag) {
            //第一種格式，從ap產生出來的 ===============================
            LogBinMsg.getLog().log("__readAPcsv.try1");
            List<double[]> first_format2 = readAPcsv_ap_format(lines, is_mag);
            if(first_format2.Count > 0) {
                return first_format2;
            }
            //第二種格式，這個工具自己處理的 ===============================
            LogBinMsg.getLog().log("__readAPcsv.try2");
            List<double[]> first_format = readAPcsv_normal_format(lines, is_mag);
            if(first_format.Count == 0) {
                throw new Exception("No data or format error");
            }
            LogBinMsg.getLog().log("__readAPcsv.ok");
            return first_format;
        }

        /// <summary>
        /// Parses every row as frequency, magnitude and phase, then returns only the requested
        /// two-column table.
        /// </summary>
        public static List<double[]> readAPcsv_normal_format(string[] lines, bool is_mag) {
            List<double[]> all_data = ChartUtil.toChartData(lines);
            List<double[]> list_mag = new List<double[]>();
            List<double[]> list_phase = new List<double[]>();
            ChartUtil.split2MagPhase(all_data, list_mag, list_phase);
            return (is_mag ? list_mag : list_phase);
        }

        /// <summary>
        /// Collects the first run of lines that parse into two numbers. Blank lines are skipped,
        /// header lines before the run are ignored, and the first other unparsable line after it
        /// ends the read.
        /// </summary>
        public static List<double[]> readAPcsv_ap_format(string[] lines, bool is_mag) {
            // Magnitude uses columns 0 and 1, and phase uses columns 2 and 3.
            bool first = !is_mag;
            bool start_read = false;
            List<double[]> list = new List<double[]>();
            LogBinMsg.getLog().log("readAPcsv_ap_format.1");
            foreach(string s in lines) {
                if(s.Trim().Length == 0) { continue; }
                double[] ds = getVal(s.Split(','), first);
                if(ds != null) {
                    if(!start_read) {
                        start_read = true;
                    }
                    list.Add(ds);
                } else {
                    if(start_read) {
                        break;  //讀過一次了
                    }
                }
            }
            LogBinMsg.getLog().log("readAPcsv_ap_format.2");
            return list;
        }

        /// <summary>
        /// Returns two numbers from columns 2-3 or 0-1. It returns null when columns are missing or
        /// blank.
        /// </summary>
        private static double[] getVal(string[] ss, bool is_column34) {
            try {
                if(ss == null) { return null; }
                if(is_column34) {
                    if(ss.Length < 4) { return null; }
                    if(ss[2] == null || ss[2].Trim().Length == 0) { return null; }
                    if(ss[3] == null || ss[3].Trim().Length == 0) { return null; }
                    return new double[] { double.Parse(ss[2].Trim()), double.Parse(ss[3].Trim()) };
                } else {
                    if(ss.Length < 2) { return null; }
                    if(ss[0] == null || ss[0].Trim().Length == 0) { return null; }
                    if(ss[1] == null || ss[1].Trim().Length == 0) { return null; }
                    return new double[] { double.Parse(ss[0].Trim()), double.Parse(ss[1].Trim()) };
                }
            } catch(Exception) {
                // A number that double.Parse rejects makes the line count as non-data instead of
                // an error.
                return null;
            }
        }

    }
}
