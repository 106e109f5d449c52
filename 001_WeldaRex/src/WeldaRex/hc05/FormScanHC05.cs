/*
 * Shows a dialog that lists devices found through _dev's inquiry command and hands the chosen one
 * back in ScanResult with DialogResult.OK. Once the form is shown, it hides the top panel and
 * checks the scanning box, which starts a background loop. Each round of that loop calls
 * sendAT_INQ, adds Hc05Manager's waiting list, looks up names, filters by FilterName and
 * FilterRSSI, and redraws the grid on the UI thread through Invoke. _isRunning is the shared stop
 * flag: unchecking the box or closing the form clears it. setDevObj must be called before the form
 * is shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using LantaDex.Definitions;

namespace WeldaRex.hc05
{
    public partial class FormScanHC05 : Form
    {
        /// <summary>
        /// Null until setDevObj is called, and both scan paths call methods on it.
        /// </summary>
        DeviceObj _dev = null;
        /// <summary>
        /// Stays null when the dialog is cancelled or closed with no row selected.
        /// </summary>
        public WeldaRex.hc05.HC05ScanResult ScanResult = null;
        /// <summary>
        /// Its column names must match the grid columns' DataPropertyName values (bd_addr, class,
        /// rssi, name), or the bound columns stay empty.
        /// </summary>
        System.Data.DataTable _dt = new DataTable();
        LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Filled by the one-shot scan thread and copied into _dt only on the UI thread, in
        /// showResult.
        /// </summary>
        List<DataRow> _listTmp= new List<DataRow>();

        /// <summary>
        /// Case-insensitive substring match on the device name, and empty means no name filter.
        /// While it is set, devices with an empty name are dropped.
        /// </summary>
        public String FilterName = "";
        /// <summary>
        /// Inclusive lower bound: with -100, a device reporting -100 is kept and one reporting -101
        /// is dropped.
        /// </summary>
        public int FilterRSSI = -100;

        public FormScanHC05()
        {
            InitializeComponent();
            init();
        }

        private void init()
        {
            this.Icon = System.Drawing.Icon.FromHandle(global::WeldaRex.Properties.Resources.logo.GetHicon());
            _dt.Columns.Add("bd_addr");
            _dt.Columns.Add("class");
            _dt.Columns.Add("rssi");
            _dt.Columns.Add("name");
            // Rows added to or cleared from _dt appear in the grid, so _dt is changed only on the
            // UI thread.
            dataGridView1.DataSource = _dt;
        }

        public void setDevObj(DeviceObj dev)
        {
            _dev = dev;
        }

        private void button_start_scan_Click(object sender, EventArgs e)
        {
            try
            {
                _dt.Rows.Clear();
                _listTmp.Clear();
                // Starts a one-shot scan: the form and a thread that runs scanning() are passed to
                // SetupListener.
                ImporterResolver.SetupListener(new Thread(() => {
                    this.scanning();
                }
                ),this);
            }
            catch(Exception ex)
            {
                _log.writeError(ex);
            }
        }

        private void scanning()
        {

            try
            {
                DeviceObj.Hc05Manager.resetList();
                List<WeldaRex.hc05.HC05ScanResult> listR = _dev.sendAT_INQ();
                listR.AddRange(DeviceObj.Hc05Manager.getAllWaitingList());
                foreach (WeldaRex.hc05.HC05ScanResult r in listR)
                {
                    String name = "";
                    // When the box is unchecked, name stays empty, so any non-empty FilterName
                    // drops every device.
                    if (checkBox_get_name.Checked)
                    {
                        name = _dev.getHC05RemoteName(r);
                    }
                    if (this.FilterName.Length > 0)
                    {
                        if (name.Length <= 0)
                        {
                            continue;
                        }
                        if (name.ToLower().IndexOf(this.FilterName.ToLower()) == -1)
                        {
                            continue;
                        }
                    }

                    if (r.RSSI >= this.FilterRSSI)
                    {
                        DataRow dr = _dt.NewRow();
                        dr["bd_addr"] = r.BD_ADDR;
                        dr["class"] = r.CLASS;
                        dr["rssi"] = r.RSSI;
                        dr["name"] = r.NAME;
                        // The row is built here but added to _dt only later, in showResult, on the
                        // UI thread.
                        _listTmp.Add(dr);
                        DeviceObj.Hc05Manager.removeBdAddr(r.BD_ADDR);
                    }


                }
                // An empty string tells showResult that the scan succeeded.
                showResult("");
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
                showResult("Scan fail : "+ex.Message);
            }
            finally
            {
                // Runs after both success and failure.
                ImporterResolver.AddListener(this);
            }
        }

        /// <summary>
        /// When called from the worker, it re-enters itself on the UI thread through Invoke, which
        /// blocks until it is done. A non-empty error only shows a message box and leaves the grid
        /// as it was.
        /// </summary>
        private void showResult(String error)
        {
            if (this.InvokeRequired)
            {
                Action<String> a = new Action<String>(showResult);
                this.Invoke(a, error);
                return;
            }
            if (error.Length > 0)
            {
                MessageBox.Show(this, error, "Error");
                return;
            }
            dataGridView1.SuspendLayout();
            _dt.Rows.Clear();
            foreach (DataRow dr in _listTmp)
            {
                _dt.Rows.Add(dr);
            }
            dataGridView1.ResumeLayout();
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            if (dataGridView1.SelectedRows == null)
            {
                return;
            }
            // With no row selected, OK does nothing and the dialog stays open.
            if (dataGridView1.SelectedRows.Count <= 0)
            {
                return;
            }
            ScanResult = new WeldaRex.hc05.HC05ScanResult();
            // Cells are looked up by the column Name set in the designer, not by DataPropertyName.
            ScanResult.BD_ADDR = dataGridView1.SelectedRows[0].Cells["Column_bd_addr"].Value.ToString();
            ScanResult.CLASS = dataGridView1.SelectedRows[0].Cells["ColumnClass"].Value.ToString();
            ScanResult.RSSI = Convert.ToInt16(dataGridView1.SelectedRows[0].Cells["Column_rssi"].Value);
            ScanResult.NAME = dataGridView1.SelectedRows[0].Cells["ColumnName"].Value.ToString();
            // Setting DialogResult closes the form when it is shown modally.
            this.DialogResult = DialogResult.OK;
        }

        private void FormScanHC05_Shown(object sender, EventArgs e)
        {
            // Setting Checked raises CheckedChanged, which starts the continuous scan. With the
            // top panel hidden, Start Scan can't be reached.
            panel_top.Visible = false;
            checkBox_scanning.Checked = true;
        }


        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicking a cell does the same as pressing OK.
            this.button_ok_Click(sender, e);
        }

        //continue scaning************************************************
        private void checkBox_scanning_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                if (checkBox_scanning.Checked)
                {
                    // Only one loop thread at a time: checking the box while _thread is set
                    // reports an error. Unchecking only clears the flag, and the loop ends after
                    // its current round.
                    if (_thread == null)
                    {
                        _isRunning = true;
                        _thread = new Thread(() => {
                            continue_scanning();
                        }
                        );
                        _thread.Start();
                    }
                    else
                    {
                        throw new Exception("thread is running...");
                    }
                }
                else
                {
                    _isRunning = false;
                }

            }catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The loop thread sets this back to null when it exits, which lets a later check start a
        /// new loop.
        /// </summary>
        private Thread _thread = null;
        private bool _isRunning = false;
        /// <summary>
        /// Addresses are kept in first-seen order so rows hold their positions, and _dicSR keeps
        /// the newest result for each address. Example: round one finds A and B, round two finds B
        /// and C; the grid shows A, B, C, with B's round-two values.
        /// </summary>
        List<String> _listBdAddrSeq= new List<string>();
        Dictionary<String, WeldaRex.hc05.HC05ScanResult> _dicSR= new Dictionary<string, WeldaRex.hc05.HC05ScanResult>();
        private void continue_scanning()
        {
            try {
                // Devices from an earlier scanning session are forgotten.
                _listBdAddrSeq.Clear();
                _dicSR.Clear();
                while (_isRunning)
                {
                    Console.WriteLine("scanning..." + DateTime.Now.ToString("yyyy-MM-dd_HH:mm:ss.fff"));
                    DeviceObj.Hc05Manager.resetList();
                    List<WeldaRex.hc05.HC05ScanResult> listR = _dev.sendAT_INQ();
                    listR.AddRange(DeviceObj.Hc05Manager.getAllWaitingList());
                    Console.WriteLine("getHC05RemoteName=" + listR.Count.ToString());
                    foreach (WeldaRex.hc05.HC05ScanResult r in listR)
                    {
                        // In this loop the name is always looked up and read from r.NAME, whatever
                        // the Get Device Name box shows.
                        _dev.getHC05RemoteName(r);
                        if (this.FilterName.Length > 0)
                        {
                            if (r.NAME.Length <= 0)
                            {
                                continue;
                            }
                            if (r.NAME.ToLower().IndexOf(this.FilterName.ToLower()) == -1)
                            {
                                continue;
                            }
                        }
                        if (r.RSSI >= this.FilterRSSI)
                        {
                            if (_listBdAddrSeq.Contains(r.BD_ADDR) == false)
                            {
                                _listBdAddrSeq.Add(r.BD_ADDR);
                            }
                            // A device missing from later rounds stays listed with its last
                            // result.
                            _dicSR[r.BD_ADDR] = r;
                        }
                    }
                    Console.WriteLine("listR.Count=" + listR.Count);

                    // Blocks until the grid is redrawn, because showContinueResult uses Invoke.
                    showContinueResult();
                }
                Console.WriteLine("exit while...");
                _thread = null;
            }catch(Exception e)
            {
                _thread = null;
                _log.writeError(e);
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
        }

        private void showContinueResult()
        {
            // Skips the redraw once a stop was requested. The check runs again on the UI thread
            // after the Invoke.
            if (_isRunning == false) return;
            if (this.InvokeRequired)
            {
                Action a = new Action(showContinueResult);
                this.Invoke(a);
                return;
            }
            // Remembers the selected address so the selection survives the rebuild. If that device
            // is no longer listed, the grid ends up with nothing selected.
            String cur_bd_addr = "";
            if (dataGridView1.SelectedRows != null)
            {
                if (dataGridView1.SelectedRows.Count >0 )
                {
                    cur_bd_addr = dataGridView1.SelectedRows[0].Cells["Column_bd_addr"].Value.ToString();
                }
            }

            Console.WriteLine("cur_bd_addr=" + cur_bd_addr);
            dataGridView1.SuspendLayout();
            _dt.Rows.Clear();
            foreach (String bd_addr in _listBdAddrSeq)
            {
                if (_dicSR.ContainsKey(bd_addr))
                {
                    WeldaRex.hc05.HC05ScanResult r = _dicSR[bd_addr];
                    DataRow dr = _dt.NewRow();
                    dr["bd_addr"] = r.BD_ADDR;
                    dr["class"] = r.CLASS;
                    dr["rssi"] = r.RSSI;
                    dr["name"] = r.NAME;
                    _dt.Rows.Add(dr);
                }
            }
            if (cur_bd_addr.Length > 0)
            {
                this.dataGridView1.ClearSelection();
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (row.Cells["Column_bd_addr"].Value.ToString().Equals(cur_bd_addr)){
                        row.Selected = true;
                        Console.WriteLine("reselected");
                        break;
                    }
                }
            }
            else
            {
                this.dataGridView1.ClearSelection();
            }
            dataGridView1.ResumeLayout();
        }

        private void FormScanHC05_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                _isRunning = false;
                if (_thread != null)
                {
                    Console.WriteLine("waiting thread end");
                    // Waits at most 30 seconds; after that the form closes whether or not the loop
                    // has ended.
                    _thread.Join(30000);
                    Console.WriteLine("waited  thread end");
                }
            }
            catch(Exception ex)
            {
                _log.writeError(ex);
            }
        }
    }
}
