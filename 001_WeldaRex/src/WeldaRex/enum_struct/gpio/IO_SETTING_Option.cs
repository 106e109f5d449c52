/*
 * Models one pin-mux function group as a list of signal names, where each signal has candidate
 * GPIO numbers and at most one chosen GPIO. The two-argument constructor picks the signals from
 * the group type and the parent's project ID, while the params constructor takes the names
 * directly. Both constructors fetch each signal's candidates from the parent IO_MUX_SETTING
 * through addIO. getAvailableGPIO removes candidates the parent marks as not visible. setGPIO
 * accepts only a GPIO that survives that filter, and a negative number clears the choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WeldaRex.enum_struct.gpio
{
    public class IO_SETTING_Option
    {
        public enum IO_Name
        {
            GPIO,
            SDA,
            SCL,
            UART0_TX,
            UART0_RX,
            UART3_TX,
            UART3_RX,
            UART5_TX,
            UART5_RX,
            I2S_WS,
            I2S_DO,
            I2S_BCLK,
            I2S_MCLK,
            I2S_DI,
            DMIC0_CK,
            DMIC0_DAT,
            SPIM_CK,
            SPIM_DI,
            SPIM_DO,
            SPIM_CS1,
            SPIM_CS,
            IISm_WS,
            IISm_CK,
            IISs_WS,
            IISs_CK,
            IIS_DO,
            IIS_DI,


            UART0_CTS,
            UART0_RTS,

            IISm_DO,
            IISm_CKo,
            IISm_DI,

            IISs_DO,
            IISs_CKi,
            IISs_DI,
            SPIm_CS,
            SPIm_DO,
            SPIm_CLK,
            SPIm_DI,
            SPIm_CS1,
            SPIs_CS,
            SPIs_DO,
            SPIs_CLK,
            SPIs_DI,

            

            UART3_RTS,
            UART3_CTS,

            UART4_TX,
            UART4_RX,
            UART4_RTS,
            UART4_CTS,

            UART5_RTS,
            UART5_CTS,
            DMIC_CK,
            DMIC_DAT,
            en,
            sw1,
            sw2,

            IIS2m_WS,
            IIS2m_DO,
            IIS2m_CKo,
            IIS2m_DI,
        }
        public enum IO_Type {
            unknow,
            I2C,
            UART0,
            UART3,
            UART5,
            PCM_I2S,
            DMIC,
            SPIM,
            IISm,
            IISs,

            SPIm,
            SPIs,

            UART4,

            TRSW,
            IIS2m,
        }
        /// <summary>
        /// _list_IO_NAME keeps the signals in insertion order. _dic_IO_GPIO maps each signal to the
        /// candidates fetched when it was added. _dic_IO_GPIO_selected holds only the signals that
        /// currently have a chosen GPIO.
        /// </summary>
        private List<IO_Name> _list_IO_NAME = new List<IO_Name>();
        private Dictionary<IO_Name, List<int>> _dic_IO_GPIO = new Dictionary<IO_Name, List<int>>();
        private Dictionary<IO_Name, int> _dic_IO_GPIO_selected = new Dictionary<IO_Name, int>();

        private IO_MUX_SETTING _parent;
        public IO_MUX_SETTING Parent
        {
            get
            {
                return _parent;
            }
        }
        private IO_Type _io_type;
        public IO_Type Type {
            get {
                return _io_type;
            }
        }
        public List<IO_Name> IO_Names {
            get {
                return _list_IO_NAME;
            }
        }
        /// <summary>
        /// Applies choices only for signals in this group and ignores other entries in dicNameGPIO.
        /// If one entry throws, the signals before it are already changed.
        /// </summary>
        public void setGPIO(Dictionary<IO_Name, int> dicNameGPIO) {
            foreach(IO_Name key in _list_IO_NAME) {
                if (dicNameGPIO.ContainsKey(key)) {
                    int gpio = dicNameGPIO[key];
                    setGPIO(key,gpio);
                }
            }
        }
        public void setGPIO(IO_Name name,int gpio) {
            // A negative gpio clears the selection, so getGPIO then returns -1. Clearing a signal
            // that has no selection does nothing.
            if (gpio < 0) {
                if (_dic_IO_GPIO_selected.ContainsKey(name)) {
                    _dic_IO_GPIO_selected.Remove(name);
                }
                return;
            }
            // Validation uses the filtered list, so a GPIO hidden by the parent is rejected even
            // if it is a candidate. A signal outside this group has no candidates, so any
            // non-negative gpio for it throws.
            if (!getAvailableGPIO(name).Contains(gpio)) {
                throw new Exception("set GPIO error,name=" + name.ToString() + ",gpio=" + gpio.ToString());
            }
            _dic_IO_GPIO_selected[name] = gpio;
        }
        /// <summary>
        /// -1 means no GPIO is chosen, matching the negative value setGPIO uses to clear a
        /// selection.
        /// </summary>
        public int getGPIO(IO_Name name) {
            if (_dic_IO_GPIO_selected.ContainsKey(name)) {
                return _dic_IO_GPIO_selected[name];
            }
            return -1;
        }
        /// <summary>
        /// Returns the stored candidates in order, minus any listed by the parent's
        /// get_GPIO_NOT_VISIBLE. For example, candidates [3, 7, 9] with hidden [7] give [3, 9].
        /// With no parent, the stored list object itself is returned.
        /// </summary>
        public List<int> getAvailableGPIO(IO_Name name) {
            if (!_dic_IO_GPIO.ContainsKey(name)) {
                return new List<int>(); 
            }
            List<int> gpios = _dic_IO_GPIO[name];
            if (_parent == null) {
                return gpios;
            }
            List<int> list = new List<int>();
            List<int> gpio_not_visible = _parent.get_GPIO_NOT_VISIBLE(); 
            foreach (int gpio in gpios) {
                if (!gpio_not_visible.Contains(gpio)) {
                    list.Add(gpio);
                }
            }
            return list;
        }

        /// <summary>
        /// Used for groups whose signals are given explicitly. The parent must be non-null whenever
        /// any names are passed, because addIO queries it.
        /// </summary>
        public IO_SETTING_Option(IO_Type io_type, IO_MUX_SETTING parent, params IO_Name[] ionames) {
            this._parent = parent;
            this._io_type = io_type;
            foreach (IO_Name io in ionames) {
                addIO(io);
            }
        }
        /// <summary>
        /// For UART0, a 279c project also gets CTS and RTS. For PCM_I2S and SPIM, the signal set
        /// depends on whether the project is 279c or 281, and any other project throws. Types
        /// without a case here, such as UART4 or IISm, are stored as unknow with no signals.
        /// </summary>
        public IO_SETTING_Option(IO_Type io_type, IO_MUX_SETTING parent) {
            this._parent = parent;
            this._io_type = io_type;
            if (io_type == IO_Type.I2C) {
                addIO(IO_Name.SDA);
                addIO(IO_Name.SCL);
            } else if (io_type == IO_Type.UART0) {
                addIO(IO_Name.UART0_TX);
                addIO(IO_Name.UART0_RX);
                if (VersionCheckUtil.is279cproject(this._parent.ProjectID)) {
                    addIO(IO_Name.UART0_CTS);
                    addIO(IO_Name.UART0_RTS);
                }
            } else if (io_type == IO_Type.UART3) {
                addIO(IO_Name.UART3_TX);
                addIO(IO_Name.UART3_RX);
            } else if (io_type == IO_Type.UART5) {
                addIO(IO_Name.UART5_TX);
                addIO(IO_Name.UART5_RX);
            } else if (io_type == IO_Type.PCM_I2S) {
                if (VersionCheckUtil.is279cproject(this._parent.ProjectID)) {
                    addIO(IO_Name.I2S_WS);
                    addIO(IO_Name.I2S_DO);
                    addIO(IO_Name.I2S_BCLK);
                    addIO(IO_Name.I2S_DI);
                } else if (VersionCheckUtil.is281project(this._parent.ProjectID)) {
                    addIO(IO_Name.IISm_WS);
                    addIO(IO_Name.IISm_CK);
                    addIO(IO_Name.IISs_WS);
                    addIO(IO_Name.IISs_CK);
                    addIO(IO_Name.IIS_DO);
                    addIO(IO_Name.IIS_DI);

                } else {
                    throw new Exception("unkonwn_project_id=" + parent.ProjectID.ToString());
                }
            } else if (io_type == IO_Type.DMIC) {
                addIO(IO_Name.DMIC0_CK);
                addIO(IO_Name.DMIC0_DAT);
            } else if (io_type == IO_Type.SPIM) {
                if (VersionCheckUtil.is279cproject(this._parent.ProjectID)) {
                    addIO(IO_Name.SPIM_CK);
                    addIO(IO_Name.SPIM_DI);
                    addIO(IO_Name.SPIM_DO);
                    addIO(IO_Name.SPIM_CS);
                } else if (VersionCheckUtil.is281project(this._parent.ProjectID)) {
                    addIO(IO_Name.SPIM_CK);
                    addIO(IO_Name.SPIM_DI);
                    addIO(IO_Name.SPIM_DO);
                    addIO(IO_Name.SPIM_CS1);
                    addIO(IO_Name.SPIM_CS);
                } else {
                    throw new Exception("unkonwn_project_id=" + parent.ProjectID.ToString());
                }
            } else {
                this._io_type = IO_Type.unknow;
            }

        }
        /// <summary>
        /// Candidates are fetched from the parent once, when the signal is added. Adding the same
        /// name twice lists it twice but keeps a single map entry.
        /// </summary>
        private void addIO(IO_Name name) {
            _list_IO_NAME.Add(name);
            _dic_IO_GPIO[name] = _parent.getGPIO(name);
        }
    }
}
