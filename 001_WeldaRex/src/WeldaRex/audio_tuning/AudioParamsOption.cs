/*
 * Reads a comma-separated DSP parameter table from an embedded resource into a map of
 * per-parameter attributes. While reading, it seeds the shared tuning-value dictionary in
 * AudioParams with each parameter's user or default value. It then fills WinForms controls from
 * that map. One static instance holds the map, and reset2default rebuilds it by rerunning the
 * constructor. lookComboBox walks a control tree, takes a parameter name from each control's name
 * by removing a prefix, and fills combo items, check states and numeric ranges. checkParamChange
 * later turns a label blue when its control no longer matches the parameter's user or default
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace WeldaRex.audio_tuning
{
    public class AudioParamsOption
    {
        /// <summary>
        /// Created when the type initializes. Callers that kept a reference from before
        /// reset2default keep the old map, because getAudioParamsOption returns whichever instance
        /// is current.
        /// </summary>
        private static AudioParamsOption _audioParamsOption = new AudioParamsOption();

        public static AudioParamsOption getAudioParamsOption(){
            return _audioParamsOption;
        }

        public static void reset2default()
        {
            // The new constructor run writes the table values back into AudioParams'
            // _dicTuningParams and, when HAS_VOLTB is set, resets the volume table, so this also
            // resets the tuning values.
            _audioParamsOption = new AudioParamsOption();
        }

        private LogBinMsg _log = LogBinMsg.getLog();

        /// <summary>
        /// Holds only parameters whose table row parsed, so lookups should go through
        /// getDspParamAttr or a ContainsKey check.
        /// </summary>
        public Dictionary<AudioParams.ParamName, DspParamAttr> _dicParamAttr = new Dictionary<AudioParams.ParamName, DspParamAttr>();
        public class DspParamAttr
        {
            public string Name = "";
            public string DisplayName = "";
            public uint Supported = 0;
            public string DefaultValue = "";
            public string MaxValue = "";
            public string MinValue = "";
            public string UserValue = "";
            public String enum_ = "";
            /// <summary>
            /// Built from the enum column: for an item "Low=0" the key is "0" and the value "Low",
            /// so the key serves as the combo value and the value as its display text. Null when
            /// the row has no enum text.
            /// </summary>
            public Dictionary<string, string> dicCombo;//enumsValue = enumsDisplayName
            public DspParamAttr()
            {
            }

            public override string ToString()
            {
                return "[" + Supported + "][" + Name + "][" + DisplayName + "][" + DefaultValue + "][" + MaxValue + "][" + MinValue + "][" + UserValue + "]";
            }
        }

        /// <summary>
        /// Returns null instead of throwing for parameters absent from the table.
        /// </summary>
        public AudioParamsOption.DspParamAttr getDspParamAttr(AudioParams.ParamName pn) {
            if (_dicParamAttr.ContainsKey(pn)){
                return _dicParamAttr[pn];
            }
            return null;
        }
        /// <summary>
        ///AudioParams.enum_,String item
        /// </summary>
        private AudioParamsOption()
        {
            try
            {
                // Splits on '\n' only. A '\r' left by Windows line endings stays on the last
                // field, which is removed because every field read below is trimmed.
                string[] lineEnums = Properties.Resources.dsp_tuning_params.Split(new char[] { '\n' });
                List<string> lst_names = new List<string>();
                lst_names.AddRange(System.Enum.GetNames(typeof(AudioParams.ParamName)));
                foreach (string le in lineEnums)
                {
                    string[] els = le.Split(new char[] { ',' });
                    // Skips rows that do not have exactly 20 comma-separated fields, such as blank
                    // lines.
                    if (els.Length != 20)
                    {
                        continue;
                    }
                    try
                    {
                        string name = els[7].Trim();
                        // Column 7 holds the parameter name, matched case-sensitively against the
                        // ParamName members. Rows naming any other parameter are dropped.
                        if (!lst_names.Contains(name))
                        {
                            continue;
                        }
                        // Placeholder needed for definite assignment; the parse below overwrites
                        // it.
                        AudioParams.ParamName pn = AudioParams.ParamName.A_IIREQEna;
                        try
                        {
                            pn = (AudioParams.ParamName)System.Enum.Parse(typeof(AudioParams.ParamName), name);
                        }
                        catch (Exception exp)
                        {
                            Console.WriteLine(exp.Message + "=" + name);
                            continue;
                        }
                        String enums = els[12].Trim();
                        DspParamAttr dpa = new DspParamAttr();
                        // A non-numeric Supported column throws here, and the catch below logs it.
                        // The row is then skipped without being registered.
                        dpa.Supported = Convert.ToUInt32(els[0]);
                        dpa.Name = name;
                        dpa.DisplayName = els[8].Trim();
                        dpa.DefaultValue = els[10].Trim();
                        dpa.MaxValue = els[16].Trim();
                        dpa.MinValue = els[17].Trim();
                        dpa.UserValue = els[19].Trim();
                        dpa.enum_ = enums;
                        //init audio tuning params.
                        try
                        {
                            // A user value takes precedence over the default, the same rule
                            // checkParamChange and bindComboBox use. If the conversion fails, for
                            // example on empty or negative text, the error is logged and the
                            // attribute is still stored.
                            string value = dpa.UserValue.Length > 0 ? dpa.UserValue : dpa.DefaultValue;
                            AudioParams.getAudioParams()._dicTuningParams[name] = Convert.ToUInt32(value);
                        }
                        catch (Exception exp)
                        {
                            _log.writeError(exp);
                        }
                        // Stored before the enum parsing so that parameters without a combo list
                        // are still registered.
                        _dicParamAttr[pn] = dpa;
                        if (enums.Length == 0)
                        {
                            continue;
                        }
                        dpa.dicCombo = new Dictionary<string, string>();
                        // For "Off=0;On=1" this gives {"0":"Off","1":"On"}. Items without exactly
                        // one '=' are ignored, and a repeated value keeps the later display name.
                        foreach (string item in enums.Split(new char[] { ';' }))
                        {
                            string[] kvs = item.Split(new char[] { '=' });
                            if (kvs.Length == 2)
                            {
                                dpa.dicCombo[kvs[1]] = kvs[0];
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        Console.WriteLine(exp.Message);
                        _log.writeError(exp);
                    }
                }

                //init voltable
                if (AudioParams.HAS_VOLTB)
                {
                    // Runs once, after every row has been processed.
                    AudioParams.getAudioParams().toDefaultVolTable();
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
                _log.writeError(exp);
            }
        }

        /// <summary>
        /// Builds a fresh list on each call, in the dictionary's enumeration order.
        /// </summary>
        public List<string> Params
        {
            get
            {
                List<string> ret = new List<string>();
                foreach (AudioParams.ParamName item in _dicParamAttr.Keys.ToArray<AudioParams.ParamName>())
                {
                    ret.Add(item.ToString());
                }
                return ret;
            }
        }
        /// <summary>
        /// 用来标记当前界面数值是否与参数的用户值或默认值有区别,
        /// </summary>
        /// <param name="pn">adsp enum</param>
        /// <param name="lab">要在里面-标记的label</param>
        /// <param name="c">要取界面值的combox</param>
        public void checkParamChange(AudioParams.ParamName pn, Control lab, Control c) {
            DspParamAttr dpa = getDspParamAttr(pn);
            // Parameters that were not loaded from the table have nothing to compare with.
            if (dpa == null) return;
            string dv = dpa.UserValue.Length > 0 ? dpa.UserValue : dpa.DefaultValue;
            bool change = false;
            if (c is ComboBox)
            {
                ComboBox cb = (ComboBox)c;
                // SelectedValue is the dicCombo key. A missing selection is compared as an empty
                // string.
                change = dv.Equals(cb.SelectedValue == null ? "" : cb.SelectedValue.ToString());
            }
            else if (c is CheckBox)
            {
                CheckBox cb = (CheckBox)c;
                change = dv.Equals(cb.Checked ? "1" : "0");
                // These two parameters are inverted: checked stands for "0". lookComboBox uses the
                // same inversion.
                if (pn == AudioParams.ParamName.DMHpfDis || pn == AudioParams.ParamName.SpkNRHpfDis) {
                    change = dv.Equals(cb.Checked ? "0" : "1");
                }
            }
            else if (c is NumericUpDown) {
                // Compares the text, not the number, so the control's decimal must format exactly
                // as the stored string.
                change = ((NumericUpDown)c).Value.ToString().Equals(dv);
            }
            else
            {
                // Only ComboBox, CheckBox and NumericUpDown are accepted; any other control
                // throws.
                throw new Exception("unknow control="+c.GetType().Name);
            }
            // change is true when the control matches the stored value. The label then gets the
            // normal color, and blue marks a difference.
            if (change)
            {
                lab.ForeColor = SystemColors.ControlText;
            }
            else {
                lab.ForeColor = Color.Blue;
            }
        }

        /// <summary>
        /// recursive lookup ComboBox
        /// </summary>
        /// <param name="p"></param>
        public void lookComboBox(Control p)
        {
            foreach (Control c in p.Controls)
            {
                // A UserControl is skipped together with its children, so it has to fill its own
                // controls.
                if(c is UserControl){
                    continue;
                }else if (c is Panel)
                {
                    // Recursion goes only through Panel and GroupBox. Other containers fall into
                    // the final branch, and their children are not visited.
                    lookComboBox((Panel)c);
                }
                else if (c is GroupBox) {
                    lookComboBox((GroupBox)c);
                }
                else if (c is ComboBox)
                {
                    ComboBox cc = (ComboBox)c;

                    // The longer prefix must be removed first: "comboBox_b_Gain" becomes "Gain",
                    // but the reverse order would leave "b_Gain".
                    string name = cc.Name.Replace("comboBox_b_", "");
                    name = name.Replace("comboBox_", "");
                    // bindComboBox throws when the stripped name is not a ParamName. Nothing
                    // catches it here, so the exception ends the whole walk.
                    bindComboBox((ComboBox)c, name);

                }
                else if (c is CheckBox)
                {
                    string name = c.Name.Replace("checkBox_b_", "");
                    name = name.Replace("checkBox_", "");
                    string dv = "";
                    try
                    {
                        AudioParams.ParamName pn = (AudioParams.ParamName)System.Enum.Parse(typeof(AudioParams.ParamName), name);
                        if(_dicParamAttr.ContainsKey(pn)){
                            // Check boxes start from DefaultValue only, never UserValue. For a
                            // parameter not in the map dv stays empty, which leaves the box
                            // unchecked in both branches.
                            dv = _dicParamAttr[pn].DefaultValue;
                        }
                        CheckBox cbox = (CheckBox)c;
                        if(pn == AudioParams.ParamName.DMHpfDis || pn == AudioParams.ParamName.SpkNRHpfDis){
                            cbox.Checked = dv.Equals("0");
                        }else{
                           cbox.Checked = dv.Equals("1");
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (c is NumericUpDown)
                {
                    // Prefixes are removed longest first, for the same reason as for combo boxes.
                    string name = c.Name.Replace("numericUpDown_d_", "");
                    name = name.Replace("numericUpDown_b_", "");
                    name = name.Replace("numericUpDown_", "");

                    try
                    {
                        AudioParams.ParamName pn = (AudioParams.ParamName)System.Enum.Parse(typeof(AudioParams.ParamName),name);
                        // The indexer throws for a parameter not in the map. The empty catch
                        // swallows it and leaves the control as it was.
                        DspParamAttr dpa = _dicParamAttr[pn];
                        NumericUpDown udc = ((NumericUpDown)c);
                        if (dpa.MaxValue.Length > 0)
                        {
                            // The range is applied before Value. A default outside the range makes
                            // the Value setter throw, which is swallowed, so the old value stays.
                            udc.Maximum = Convert.ToDecimal(dpa.MaxValue);
                        }
                        if (dpa.MinValue.Length > 0)
                        {
                            udc.Minimum = Convert.ToDecimal(dpa.MinValue);
                        }
                        udc.Value = Convert.ToDecimal(dpa.DefaultValue);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (!(c is Label) && !(c is Button))
                {
                    Console.WriteLine("unknow control="+c.GetType().ToString());
                }
            }
        }



        private void bindComboBox(ComboBox cb,String name) {
            // These names are skipped on purpose, leaving their items as they are.
            if (name.Equals("bypass_mic")) {//应为4.1的效果器item value被替换掉，并被别的控件使用。
                return;
            }else if (name.Equals("sample_rate_sr1")){
                return;
            }else if (name.Equals("sample_rate_sr2")){
                return;
            }else if (name.Equals("sample_rate_ht")){
                return;
            }else if (name.Equals("eqp_type_327_44k")){
                return;
            }else if (name.Equals("eqp_type_327_88k")){
                return;
            }
            // Throws ArgumentException for names that are not ParamName members.
            AudioParams.ParamName pn = (AudioParams.ParamName)System.Enum.Parse(typeof(AudioParams.ParamName), name);
            if (!_dicParamAttr.ContainsKey(pn)) {
                Console.WriteLine("ERROR enums not found=" + name);
                return;
            }
            DspParamAttr dpa = _dicParamAttr[pn];
            Dictionary<string, string> ed = dpa.dicCombo;
           
            if (ed == null || ed.Count == 0)
            {
                return;
            }
           
            // DropDownList limits the user to the listed items. The BindingSource over the
            // dictionary exposes KeyValuePair items, whose Key and Value properties are named
            // below.
            cb.DropDownStyle = ComboBoxStyle.DropDownList;
            cb.DisplayMember = "Value";
            cb.ValueMember = "Key";
            cb.DataSource = new BindingSource(ed, null);
            cb.SelectedValue = dpa.UserValue.Length>0 ? dpa.UserValue : dpa.DefaultValue;
        }
        public static void changeComboBoxOption2Default(ComboBox cb,string name) {
            // Saves the current selection, rebinds the table's items, then restores the selection,
            // which overrides the user/default selection bindComboBox made.
            object valueTmp = cb.SelectedValue;
            getAudioParamsOption().bindComboBox(cb, name);
            cb.SelectedValue = valueTmp;
        }

        /// <summary>
        /// rebuild the ComboBox items from an enum string, keeping the current selection
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="enums"></param>
        public static void changeComboBoxOption(ComboBox cb, String enums) {
             // Parsed the same way as in the constructor: the text right of '=' becomes the key
             // and the text left of it the display text.
             Dictionary<string, string> ed = new Dictionary<string, string>();
                foreach (string item in enums.Split(new char[] { ';' }))
                {
                    string[] kvs = item.Split(new char[] { '=' });
                    if (kvs.Length == 2)
                    {
                        ed[kvs[1]] = kvs[0];
                    }
                }
           
                object valueTmp = cb.SelectedValue;
           
                cb.DataSource = new BindingSource(ed, null);
                // The earlier selection is put back only when one existed.
                if (valueTmp != null)
                {
                    cb.SelectedValue = valueTmp;
                }
        }
    }
}
