/*
 * Parses, checks and builds a fixed-size partition table that places firmware and data regions in
 * flash: an 8-byte WIXP header, a run of start/length slots and a 16-bit checksum. A 140-byte or
 * 268-byte array is split by its header version into 16 or 32 slots, and each slot's type comes
 * from its position. The table is then checked against the checksum over everything before it, and
 * the highest region end sets the flash size. Static builders instead fill hard-coded layouts and
 * pass them through StartDatabase, and GetDatabase picks which builders run and keys the results
 * by name. CheckDatabase writes any instance back to the same byte format, while IncludeDatabase
 * and CloneDatabase repack the regions and report gaps. _ProcessVisitor is the shared state, and
 * the named per-type fields point at its entries, so a change made through either is seen by both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LantaDex.Connections;
using LantaDex.Definitions;
using LantaDex.Listeners;
using LantaDex.Serialization;

namespace WeldaRex.Consumers
{
  /// <summary>
  /// Binbar 解析
  /// </summary>
  public partial class AdvisorVisitor
  {
    /// <summary>
    /// Binbar 格式
    /// </summary>
    public enum CompositionEventState {
      /// <summary>
      /// Implicit values run from 0 (MCU_CODE) to 20 (FF) in declaration order. IncludeDatabase
      /// compares a type against 0 to mean MCU_CODE, so inserting a member before it would change
      /// that check. The type is never written to the binary: a slot's type comes from its position
      /// in the parse and builder sequences, not from this numbering.
      /// </summary>
      MCU_CODE,
      DSP_CODE,
      AUDIO_DATA,
      DHA_CODE,
      MP_DATA,
      CUST_DEFAULT,
      DSP_PARAM,
      DSP1_DYNAMIC_CODE,
      Customer0,
      Customer1,
      HA_Parameter,
      Customer3,
      ANC_Parameter,
      /// <summary>
      /// No slot is read with this type directly. ForgotDatabase and DisableDatabase retype the
      /// Customer3 slot to it when a region ends above 0x200000. CollectDatabase and RateDatabase
      /// put it in that same twelfth position.
      /// </summary>
      MCU_XIP_Code,
      AP_Code,
      AP_Parameter,
      ROM,
      NVDS,
      OTA_Tmp,
      /// <summary>
      /// UNKNOW is the type a default-constructed entry carries until a parse or builder assigns a
      /// real one, and SetProduct refuses it.
      /// </summary>
      UNKNOW,
      /// <summary>
      /// FF fills the fifteen spare slots between OTA_Tmp and ROM in every 32-slot layout.
      /// StartDatabase binds no field to it, so those entries can only be reached through the list.
      /// </summary>
      FF
    }

    /// <summary>
    /// Binbar 檔頭
    /// </summary>
    public class FieldHelper {
      /// <summary>
      /// WIXP 檢查
      /// </summary>
      public UInt32 m_AdvisorHelper = 0;

      /// <summary>
      /// 檔頭版本
      /// </summary>
      public UInt16 observerHelper = 0;

      /// <summary>
      /// 保留檔頭
      /// </summary>
      public UInt16 m_ListenerHelper = 0;

      /// <summary>
      /// 設定標頭(一定要14或者26 Bytes)
      /// </summary>
      /// <param name="config"></param>
      /// <returns></returns>
      public static FieldHelper PrepareProduct(BinaryReader config) {
        FieldHelper info = new FieldHelper();
        // BinaryReader reads these four bytes as little-endian, and BitConverter builds the
        // comparison value from the bytes W, I, X, P in host order. On a little-endian host the
        // check therefore passes exactly when the table starts with the ASCII text WIXP. Any other
        // start throws before the version is read, and EnableDatabase relies on that exception to
        // stop.
        info.m_AdvisorHelper = config.ReadUInt32();
        if (info.m_AdvisorHelper != BitConverter.ToUInt32(new byte[] {(byte)'W', (byte)'I', (byte)'X',(byte)'P' },0))  {
          throw new Exception("DafuDFU: WIXP 頭不對!");
        }
        // The version decides the slot count downstream: 1 means 16 slots in a 140-byte table, 2
        // means 32 slots in a 268-byte table, and the constructor and EnableDatabase reject any
        // other value. After these two reads the reader sits exactly 8 bytes past where it
        // started.
        info.observerHelper = config.ReadUInt16();
        info.m_ListenerHelper = config.ReadUInt16();
        return info;
      }

      /// <summary>
      /// 取 Headder Binary
      /// </summary>
      /// <returns></returns>
      public byte[] SortProduct() {
        // Rebuilds the 8-byte header in the same field order PrepareProduct reads (magic, version,
        // reserve), so CheckDatabase output begins with a header PrepareProduct accepts. The byte
        // order is whatever BitConverter uses on the host.
        List<byte> list = new List<byte>();
        list.AddRange(BitConverter.GetBytes(m_AdvisorHelper));
        list.AddRange(BitConverter.GetBytes(observerHelper));
        list.AddRange(BitConverter.GetBytes(m_ListenerHelper));
        return list.ToArray();
      }

      /// <summary>
      /// Renders the magic back as ASCII text, the version in decimal and the reserve field as
      /// hyphenated hex bytes, for example FF-FF for the 0xFFFF that every builder stores.
      /// </summary>
      public override string ToString() {
        StringBuilder sbInfo = new StringBuilder();
        sbInfo.Append("Headder: " + Encoding.ASCII.GetString( BitConverter.GetBytes(m_AdvisorHelper)));
        sbInfo.Append("\tversion: " + observerHelper.ToString());
        sbInfo.Append("\tReserve: " + BitConverter.ToString(BitConverter.GetBytes(m_ListenerHelper)));
        return sbInfo.ToString();
      }
    }

    /// <summary>
    /// 單一定影位置說明
    /// </summary>
    public class ConnectionPageDeSerializer : IComparable<ConnectionPageDeSerializer> {
      /// <summary>
      /// 種類
      /// </summary>
      public CompositionEventState m_RegistryConsumer;

      /// <summary>
      /// Index 編號
      /// </summary>
      public byte _ContextConsumer;

      /// <summary>
      /// 起始位置
      /// </summary>
      public UInt32 classConsumer;

      /// <summary>
      /// 長度
      /// </summary>
      public UInt32 _IndexerConsumer;

      /// <summary>
      /// 是否在 BinBar 內
      /// </summary>
      public bool _AlgoConsumer;

      /// <summary>
      /// 目的 0x00000000
      /// </summary>
      public UInt32 _RequestConsumer = 0;

      /// <summary>
      /// Enable Bit (有 0x20190118 表示有這個)
      /// </summary>
      public UInt32 m_IssuerHelper = 0;

      /// <summary>
      /// 系統 Ver 4 Bytes, Min 2 Bytes, Max 2 Bytes, 
      /// </summary>
      public UInt16 _ResolverHelper = 0;

      /// <summary>
      /// Check SUM
      /// </summary>
      public UInt32 m_VisitorHelper = 0;

      /// <summary>
      /// constructor
      /// </summary>
      public ConnectionPageDeSerializer() {
        // Start and length stay at 0, not at the 0xFFFFFFFF value that the rest of the code treats
        // as "absent". A default entry therefore looks like a zero-length region at offset 0 until
        // a parse or builder fills it.
        m_RegistryConsumer = CompositionEventState.UNKNOW;
        _AlgoConsumer = false;
        _RequestConsumer = 0;
        m_IssuerHelper = 0;
      }

      /// <summary>
      /// Every builder uses this overload: version_reg becomes the start offset and mean_serv the
      /// length. Passing 0xFFFFFFFF for both keeps the slot in the table but marks it as holding no
      /// region.
      /// </summary>
      public ConnectionPageDeSerializer(CompositionEventState def, UInt32 version_reg, UInt32 mean_serv) {
        m_RegistryConsumer = CompositionEventState.UNKNOW;
        _AlgoConsumer = false;
        _RequestConsumer = 0;
        m_IssuerHelper = 0;
        m_RegistryConsumer = def;
        classConsumer = version_reg;
        _IndexerConsumer = mean_serv;
      }

      /// <summary>
      /// 設定
      /// </summary>
      public bool SetProduct() {
        // Returns true only for a region that is actually placed. The FF, OTA_Tmp, UNKNOW and NVDS
        // types are refused whatever their values, and any other type is refused when its start or
        // length holds the 0xFFFFFFFF marker. For example, DSP_CODE at 0x42000 with length 0x2A000
        // gives true, while NVDS at 0xFE000 with length 0x2000 gives false.
        if (m_RegistryConsumer == CompositionEventState.FF) return false;
        if (m_RegistryConsumer == CompositionEventState.OTA_Tmp) return false;
        if (m_RegistryConsumer == CompositionEventState.UNKNOW) return false;
        if (m_RegistryConsumer == CompositionEventState.NVDS) return false;
        if (this.classConsumer == 0xFFFFFFFF) return false;
        if (this._IndexerConsumer == 0xFFFFFFFF) return false;
        return true;
      }

      public override string ToString() {
        return "Type:" + m_RegistryConsumer.ToString() + "\tStart:0x" + _IndexerConsumer.ToString("x8") + "h";
     
      }

      /// <summary>
      /// Orders entries by start offset only. List.Sort therefore puts entries with start
      /// 0xFFFFFFFF last, and any non-null entry sorts after null. Two entries with the same start
      /// compare equal, and since List.Sort is unstable they may come out in either order.
      /// </summary>
      public int CompareTo(ConnectionPageDeSerializer info) {
        if (info == null) return 1;
        if (this.classConsumer == info.classConsumer) return 0;
        if (this.classConsumer < info.classConsumer) return -1;
        return 1;
      }
    }

    /// <summary>
    /// Binbar 定義
    /// </summary>
    FieldHelper m_IteratorVisitor = null;

    /// <summary>
    /// 定影位置定義
    /// </summary>
    List<ConnectionPageDeSerializer> _ProcessVisitor = new List<ConnectionPageDeSerializer>();
    /// <summary>
    /// One named entry per region type, used as placeholders until a parse or builder replaces
    /// them; _ProcessVisitor above holds the slots in table order, which is also the order
    /// CheckDatabase writes them. The byte-array constructor flags seven of these objects before
    /// parsing, and InterruptDatabase fills the same objects in place, so they enter the list
    /// carrying the flag. Builders instead rebind these fields to their own list entries in
    /// StartDatabase.
    /// </summary>
    public ConnectionPageDeSerializer listenerVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer databaseVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer errorVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer _SerializerVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer publisherVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer pageVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer threadVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer _AnnotationVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer _RoleVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer customerVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer _ConsumerVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer m_HelperVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer _CandidateVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer _StateVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer m_AdapterVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer m_ParamsVisitor = new ConnectionPageDeSerializer();
    public ConnectionPageDeSerializer decoratorVisitor = new ConnectionPageDeSerializer();

    /// <summary>
    /// Binbar 全部內容
    /// </summary>
    byte[] _InfoVisitor = null;

    /// <summary>
    /// DUT 相對應的類型
    /// </summary>
    public Int32 m_ExceptionVisitor = 0x00100000;

    /// <summary>
    /// Helper
    /// </summary>
    WeldaRex.Rules.HelperField m_ObserverVisitor = WeldaRex.Rules.HelperField.CalculateError();

    /// <summary>
    /// Binbar 全部內容
    /// </summary>
    public byte[] ChangeDatabase() {
      // Returns the raw table exactly as passed to the byte-array constructor, with no copy made.
      // Instances made by the static builders never set it, so for them this returns null.
      return _InfoVisitor;
    }

    /// <summary>
    /// Binbar 檔頭
    /// </summary>
    public FieldHelper ReflectDatabase() {
      // Returns the header object itself, so changes made to it show up in the next CheckDatabase
      // output.
      return m_IteratorVisitor;
    }

    /// <summary>
    /// Only the static builders use this constructor. It leaves the header null and the list empty,
    /// so each builder must set m_IteratorVisitor before CheckDatabase can run, and must call
    /// StartDatabase after filling the list.
    /// </summary>
    private AdvisorVisitor() {
      m_ExceptionVisitor = 0x00100000;
    }

    /// <summary>
    /// 讀 Binbar 檔案
    /// </summary>
    /// <param name="init"></param>
    public AdvisorVisitor(byte[] init, byte index_visitor) {
      // The size starts at 0x00100000 and is raised only by the bank check at the end of
      // ForgotDatabase or DisableDatabase.
      m_ExceptionVisitor = 0x00100000;
      // Null, or any length other than 140 (16 slots) or 268 (32 slots), is rejected before
      // anything is read. A header that does not match the length fails later: a 140-byte array
      // whose header says version 2 runs out of data in ForgotDatabase and BinaryReader throws
      // EndOfStreamException. A 268-byte array with version 1 is parsed from its first 138 bytes
      // only.
      if (init == null) throw new Exception("Binbar 檔案內容錯誤!");
      // The nested ifs throw only when the length matches neither accepted size.
      if (init.Length != 140)
        // OLD
        if (init.Length != 268)
          // NEW
          throw new Exception("Binbar 檔案內容錯誤!");
      // This reader only peeks at the header to choose the version. The parse methods open their
      // own reader and read the header again from offset 0, which keeps their slot reads starting
      // at byte 8.
      using (BinaryReader br = new BinaryReader(new MemoryStream(init))) {
        m_IteratorVisitor = FieldHelper.PrepareProduct(br);
      }
      // These seven types, MCU_CODE, DSP_CODE, DHA_CODE, DSP1_DYNAMIC_CODE, AP_Code, AP_Parameter
      // and ROM, are the same set MapDatabase returns true for. They are flagged before parsing,
      // and because the parse fills these same objects in place the flag survives. All other slot
      // entries keep false.
      listenerVisitor._AlgoConsumer = true;
      databaseVisitor._AlgoConsumer = true;
      _SerializerVisitor._AlgoConsumer = true;
      _AnnotationVisitor._AlgoConsumer = true;
      _CandidateVisitor._AlgoConsumer = true;
      _StateVisitor._AlgoConsumer = true;
      decoratorVisitor._AlgoConsumer = true;
      //解析
      if (m_IteratorVisitor.observerHelper == 2) {
        // 有 Stage 2
        ForgotDatabase(init, index_visitor);
      } else if (m_IteratorVisitor.observerHelper == 1) {
        // 沒有 Stage 2
        DisableDatabase(init, index_visitor);
      } else {
        // Only versions 1 and 2 are handled; any other value aborts construction, with the version
        // shown in the message.
        throw new Exception("Binbar Headder Ver不正確! Ver:" + m_IteratorVisitor.observerHelper.ToString());
      }
    }

    /// <summary>
    /// 是否為需要切換頻道的?
    /// </summary>
    /// <param name="instance"></param>
    /// <returns></returns>
    public static bool MapDatabase(CompositionEventState instance) {
      // Returns true for exactly seven types (MCU_CODE, DSP_CODE, DHA_CODE, DSP1_DYNAMIC_CODE,
      // AP_Code, AP_Parameter and ROM), the same set the byte-array constructor flags as inside
      // the table. Every other type, MCU_XIP_Code included, falls through to false.
      switch (instance) {
        case CompositionEventState.MCU_CODE:
          return true;
        case CompositionEventState.DSP_CODE:
          return true;
        case CompositionEventState.DHA_CODE:
          return true;
        case CompositionEventState.DSP1_DYNAMIC_CODE:
          return true;
        case CompositionEventState.AP_Code:
          return true;
        case CompositionEventState.AP_Parameter:
          return true;
        case CompositionEventState.ROM:
          return true;
      }
      return false;
    }

    /// <summary>
    /// 新版 WIXP格式
    /// </summary>
    /// <param name="v"></param>
    private void ForgotDatabase(byte[] v, byte cfg_Low) {
      // Parses the 32-slot table: the header again, then 32 start/length pairs with fixed types,
      // then a 2-byte checksum at offset 264.
      BinaryReader br = new BinaryReader(new MemoryStream(v));
      //讀頭
      FieldHelper.PrepareProduct(br);
      // Clearing first means each parse leaves exactly 32 entries in the list, in the order
      // CheckDatabase writes them back.
      this._ProcessVisitor.Clear();
      //讀各定影位置
      InterruptDatabase(this.listenerVisitor, CompositionEventState.MCU_CODE, br);
      InterruptDatabase(this.databaseVisitor, CompositionEventState.DSP_CODE, br);
      InterruptDatabase(this.errorVisitor, CompositionEventState.AUDIO_DATA, br);
      InterruptDatabase(this._SerializerVisitor, CompositionEventState.DHA_CODE, br);
      InterruptDatabase(this.publisherVisitor, CompositionEventState.MP_DATA, br);
      InterruptDatabase(this.pageVisitor, CompositionEventState.CUST_DEFAULT, br);
      InterruptDatabase(this.threadVisitor, CompositionEventState.DSP_PARAM, br);
      InterruptDatabase(this._AnnotationVisitor, CompositionEventState.DSP1_DYNAMIC_CODE, br);
      InterruptDatabase(this._RoleVisitor, CompositionEventState.ANC_Parameter, br);
      InterruptDatabase(this.customerVisitor, CompositionEventState.Customer1, br);
      InterruptDatabase(this._ConsumerVisitor, CompositionEventState.HA_Parameter, br);
      InterruptDatabase(this.m_HelperVisitor, CompositionEventState.Customer3, br);
      InterruptDatabase(this._CandidateVisitor, CompositionEventState.AP_Code, br);
      InterruptDatabase(this._StateVisitor, CompositionEventState.AP_Parameter, br);
      InterruptDatabase(this.m_AdapterVisitor, CompositionEventState.NVDS, br);
      InterruptDatabase(this.m_ParamsVisitor, CompositionEventState.OTA_Tmp, br);
      // Fifteen spare slots, read into fresh objects that no field refers to. They still go into
      // the list, so CheckDatabase writes them back and the checksum covers them.
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      InterruptDatabase(new ConnectionPageDeSerializer(), CompositionEventState.FF, br);
      // ROM is the 32nd slot. After it the reader sits at offset 8 + 32 * 8 = 264, where the
      // checksum begins.
      InterruptDatabase(this.decoratorVisitor, CompositionEventState.ROM, br);
      // These are the two stored checksum bytes at offsets 264 and 265, which a 268-byte array
      // always contains.
      byte[] r = br.ReadBytes(2);
      br.Close();
      //檢查
      byte[] checker = new byte[264];
      Array.Copy(v, 0, checker, 0, checker.Length);
      string sSource = BitConverter.ToString(r);
      string sCheckSum = BitConverter.ToString(BitConverter.GetBytes(VisitorVisitor.ManageDatabase(checker)));
      if (!sSource.Equals(sCheckSum)) {
        throw new Exception("Binbar 檔案檢查碼失敗！");
      }

      //檢查是否頻道錯誤
      var hl = CompareDatabase();
      if (hl == TestPublisherConnector.TwoBank) {
        //需要高低頻道
        m_ExceptionVisitor = 0x00800000; // 8M = 0x800000
        // Only the type changes; start and length stay. After this, InsertDatabase finds the entry
        // under MCU_XIP_Code and no longer under Customer3.
        m_HelperVisitor.m_RegistryConsumer = CompositionEventState.MCU_XIP_Code; //把 code 類型改掉。
      } else if (hl == TestPublisherConnector.OneBank) {
        //只要高頻道
        m_ExceptionVisitor = 0x00200000; // 2M = 0x200000
      }
      // Stored last, by reference, once every check has passed.
      _InfoVisitor = v;
    }

    /// <summary>
    /// 舊版 WIXP格式(過度時期用的)
    /// </summary>
    /// <param name="v"></param>
    private void DisableDatabase(byte[] def, byte length_pol) {
      // The same steps as ForgotDatabase, applied to the 16-slot table: 8-byte header, 16 pairs,
      // then the checksum at offset 136.
      BinaryReader br = new BinaryReader(new MemoryStream(def));
      //讀頭
      FieldHelper.PrepareProduct(br);
      this._ProcessVisitor.Clear();
      //讀各定影位置
      InterruptDatabase(this.listenerVisitor, CompositionEventState.MCU_CODE, br);
      InterruptDatabase(this.databaseVisitor, CompositionEventState.DSP_CODE, br);
      InterruptDatabase(this.errorVisitor, CompositionEventState.AUDIO_DATA, br);
      InterruptDatabase(this._SerializerVisitor, CompositionEventState.DHA_CODE, br);
      InterruptDatabase(this.publisherVisitor, CompositionEventState.MP_DATA, br);
      InterruptDatabase(this.pageVisitor, CompositionEventState.CUST_DEFAULT, br);
      InterruptDatabase(this.threadVisitor, CompositionEventState.DSP_PARAM, br);
      InterruptDatabase(this._AnnotationVisitor, CompositionEventState.DSP1_DYNAMIC_CODE, br);
      // Slot 9 is read as Customer0 when length_pol equals either ReaderConsumerListener value,
      // 255 or 0, and as ANC_Parameter otherwise. Both branches read the same 8 bytes into
      // _RoleVisitor; only the type label, and so the key InsertDatabase finds it under, changes.
      if (length_pol == ReaderConsumerListener.m_DefinitionListener || length_pol == ReaderConsumerListener.procListener || length_pol == 255 || length_pol == 0) {
        InterruptDatabase(this._RoleVisitor, CompositionEventState.Customer0, br);
      } else {
        InterruptDatabase(this._RoleVisitor, CompositionEventState.ANC_Parameter, br);
      }
      InterruptDatabase(this.customerVisitor, CompositionEventState.Customer1, br);
      InterruptDatabase(this._ConsumerVisitor, CompositionEventState.HA_Parameter, br);
      InterruptDatabase(this.m_HelperVisitor, CompositionEventState.Customer3, br);
      InterruptDatabase(this._CandidateVisitor, CompositionEventState.AP_Code, br);
      InterruptDatabase(this._StateVisitor, CompositionEventState.AP_Parameter, br);
      InterruptDatabase(this.m_AdapterVisitor, CompositionEventState.NVDS, br);
      InterruptDatabase(this.m_ParamsVisitor, CompositionEventState.OTA_Tmp, br);
      // After 16 slots the reader is at 8 + 16 * 8 = 136, so these are bytes 136 and 137. The last
      // two bytes of the 140-byte array are not read; CheckDatabase fills them with 0xFF padding.
      byte[] r = br.ReadBytes(2);
      br.Close();
      //檢查
      byte[] checker = new byte[136];
      Array.Copy(def, 0, checker, 0, checker.Length);
      string sSource = BitConverter.ToString(r);
      string sCheckSum = BitConverter.ToString(BitConverter.GetBytes(VisitorVisitor.ManageDatabase(checker)));
      if (!sSource.Equals(sCheckSum)) {
        throw new Exception("Binbar 檔案檢查碼失敗！");
      }

      //檢查是否頻道錯誤
      var hl = CompareDatabase();
      // The same size rule as in ForgotDatabase. In the 16-slot order Customer3 is also the
      // twelfth slot, so the retype hits the same position.
      if (hl == TestPublisherConnector.TwoBank) {
        //需要高低頻道
        m_ExceptionVisitor = 0x00800000; // 8M = 0x800000
        m_HelperVisitor.m_RegistryConsumer = CompositionEventState.MCU_XIP_Code; //把 code 類型改掉。
      } else if (hl == TestPublisherConnector.OneBank) {
        //只要高頻道
        m_ExceptionVisitor = 0x00200000; // 2M = 0x200000
      }
      _InfoVisitor = def;
    }

    /// <summary>
    /// Get Binbar 內容.
    /// </summary>
    /// <param name="isdef">是否為兩段式Bank</param>
    /// <param name="sum_ord">兩段式的 Bank 1 還是 2</param>
    /// <param name="canfield">需要 OTA 試算表吧?</param>
    /// <param name="havefirst2">這片 Binbar 需不需要燒入兩次到FALSH</param>
    /// <returns></returns>
    public static Dictionary<String, AdvisorVisitor> GetDatabase(bool isdef, Int32 sum_ord, bool canfield, bool havefirst2) {
      // Keys are the REG_BINBAR_* names and values are layouts freshly built on each call. The
      // sum_ord tests run in order and only the first match adds its entries. If none match and
      // neither of the later havefirst2 blocks applies, the dictionary comes back empty.
      Dictionary<String, AdvisorVisitor> dicBinbar = new Dictionary<string, AdvisorVisitor>();
      //讀 Binbar
      if (ProcConsumer.DefineException((byte)sum_ord)) {
        // 第三段
        // Customer3 不燒
        //無要讀的 Binbar
        if (isdef) {
          // Two Stage 
          dicBinbar[REG_BINBAR_FILE_ALL] = RemoveDatabase();
        }
      } else if (ProcConsumer.InvokeException((byte)sum_ord)) {
        // 第二段
        // Customer1 不燒
        dicBinbar[REG_BINBAR_FILE_B] = FlushDatabase(); // OTA用的 Binbar 
        dicBinbar[REG_BINBAR_DATA_B] = ReadDatabase();  // 讀  傳輸用的 Binbar 
      } else if (ProcConsumer.LogoutException((byte)sum_ord) || sum_ord == ReaderConsumerListener._IssuerDatabase) {
        // XIP(單段) OR XIP 一段式 OR 第一段
        // Customer0 不燒
        //讀 Binbar
        dicBinbar[REG_BINBAR_FILE_B] = TestDatabase();  // OTA用的 Binbar  
        dicBinbar[REG_BINBAR_DATA_C] = InstantiateDatabase(); // 讀  傳輸用的 Binbar 
        dicBinbar[REG_BINBAR_DATA_A] = PushDatabase(); //一般燒錄用的 Binbar 
        // Two-stage adds the 16-slot ALL and BLOCK_B layouts on top of the three single-bank ones,
        // so this branch can produce five entries.
        if (isdef) {
          // Two Stage XIP
          dicBinbar[REG_BINBAR_FILE_ALL] = QueryDatabase();
          dicBinbar[REG_BINBAR_BLOCK_B] = ExcludeDatabase();
        }
      } else if (sum_ord == ReaderConsumerListener.m_DefinitionListener || sum_ord == ReaderConsumerListener.procListener) {
        //兩段式格式燒錄只讀  
        dicBinbar[REG_BINBAR_FILE_B] = ListDatabase(TestPublisherConnector.Normal); //讀  傳輸用的 Binbar 
        // ResolveDatabase(0x20000) sets Customer0 to 0x20000 bytes and shrinks AUDIO_DATA to
        // 0x1F000, so that together they still end at 0xBB000.
        dicBinbar[REG_BINBAR_READ_A] = ResolveDatabase(0x20000); //一般燒錄用的 Binbar 
        if (isdef) {
          // 要寫出2Bank
          dicBinbar[REG_BINBAR_BLOCK_A] = ListDatabase(TestPublisherConnector.OneBank); //一般燒錄用的 Binbar 
        }
      }
      // PAGE_A and the IMAGE entries need havefirst2 as well as their own flag. For the
      // DefineException case the sum_ord test picks the 32-slot builders (ResetDatabase,
      // CollectDatabase); otherwise it picks the 16-slot ones (MoveDatabase, RateDatabase).
      if (isdef && havefirst2) {
        //有三段的定影位置檔案
        if (ProcConsumer.DefineException((byte)sum_ord)) {
          // 傳輸 Binbar - 第三段燒錄用 
          dicBinbar[REG_BINBAR_PAGE_A] = ResetDatabase();
        } else {
          // 傳輸 Binbar 
          dicBinbar[REG_BINBAR_PAGE_A] = MoveDatabase();
        }
      }
      if (canfield && havefirst2) {
        //需要 OTA 試算表
        if (ProcConsumer.DefineException((byte)sum_ord)) {
          // Test From File - 第三段生檔用 
          dicBinbar[REG_BINBAR_IMAGE_ALL] = CollectDatabase();
        } else {
          // Test From File
          dicBinbar[REG_BINBAR_IMAGE_A] = RateDatabase();
        }
      }
      return dicBinbar;
    }

    /// <summary>
    /// 整併所有定影位置 (起始在偏移 4K 處)
    /// </summary>
    public void IncludeDatabase() {
      // Logs a banner, repacks the placed regions back to back from 0x1000, then reports any
      // remaining gap or overlap through CloneDatabase. Entries are changed in place, so the new
      // offsets appear in _ProcessVisitor, in the named fields and in the next CheckDatabase
      // output.
      CustomerPublisherDef.OrderListener("=============================定影位置共用=============================");

      List<ConnectionPageDeSerializer> validInfo = new List<ConnectionPageDeSerializer>();
      foreach (ConnectionPageDeSerializer dat in this._ProcessVisitor) {
        // Slots whose length is the 0xFFFFFFFF marker are left out of the repack and keep their
        // values.
        if (dat._IndexerConsumer == 0xFFFFFFFF) continue;
        validInfo.Add(dat);
        // 這個定影位置從 4K 後開始
        if (dat.m_RegistryConsumer == CompositionEventState.MCU_CODE) dat.classConsumer = 0x2000;
      }
      //排序
      validInfo.Sort();
      //開始判斷是否需要重新排序定影位置(因為有 BinBar 2)
      for (int i = 0; i < validInfo.Count; i++) {
        ConnectionPageDeSerializer curr = validInfo[i];
        // Position 0 must be MP_DATA; it gets start 0x1000 and a length equal to that start, also
        // 0x1000. Position 1 must be type 0 (MCU_CODE) and is pinned at 0x2000. Any other order
        // throws, after earlier positions have already been changed.
        if (i == 0) {
          if (curr.m_RegistryConsumer != CompositionEventState.MP_DATA)
            throw new Exception("定影位置錯亂!");
          curr.classConsumer = 0x1000;
          curr._IndexerConsumer = curr.classConsumer;
        } else if (i == 1) {
          if ((int)(curr.m_RegistryConsumer) != 0)
            throw new Exception("定影位置錯亂!");
          //固定 MCU 到 8k
          curr.classConsumer = 0x2000;
        } else {
          ConnectionPageDeSerializer prev = validInfo[i - 1];
          // Each later region starts where the previous one ends. For example, MCU at 0x2000 with
          // length 0x40000 puts the next sorted region at 0x42000. Changing one length moves every
          // region after it, but the sorted order is kept.
          curr.classConsumer = prev.classConsumer + prev._IndexerConsumer;
        }
      }
      //判斷是否有定影位置重疊
      CloneDatabase();
    }

    /// <summary>
    /// 在合併後的檢查還有沒有定影位置重疊
    /// </summary>
    /// <returns></returns>
    public bool CloneDatabase() {
      // Sorts a copy of the full list by start; the entries themselves are shared, not copied.
      // Each neighbour pair is then compared, and pairs where either start is 0xFFFFFFFF are
      // skipped. Because those entries sort last, this skips the tail of absent slots.
      List<ConnectionPageDeSerializer> validInfo = new List<ConnectionPageDeSerializer>();
      validInfo.AddRange(this._ProcessVisitor);
      validInfo.Sort();
      for (int i = 0; i < validInfo.Count - 1; i++) {
        ConnectionPageDeSerializer curr = validInfo[i];
        ConnectionPageDeSerializer next = validInfo[i + 1];
        if (curr.classConsumer == 0xFFFFFFFF || next.classConsumer == 0xFFFFFFFF) continue;
        // Gap = next start - current start - current length, computed in Int64 so that an overlap
        // shows as a negative number instead of wrapping. A region at 0x2000 of length 0x53000
        // followed by one at 0x55000 gives 0. If the next one started at 0x54000 instead, the
        // result would be -4096 and would be logged.
        Int64 diff = ((Int64)next.classConsumer - (Int64)curr.classConsumer) - curr._IndexerConsumer;
        if (diff == 0) continue;
        // A nonzero gap is only written to the log, with both entries' offset, length and type.
        // The method does not throw, and it returns true in every case.
        CustomerPublisherDef.OrderListener("偏址0x" + curr.classConsumer.ToString("x8").PadLeft(8, '0') + "\t長度0x" + curr._IndexerConsumer.ToString("x8").PadLeft(8, '0') + "\t型態" + curr.m_RegistryConsumer.ToString());
        CustomerPublisherDef.OrderListener("生成Image偏移不等於0:" + diff.ToString());
        CustomerPublisherDef.OrderListener("偏址0x" + next.classConsumer.ToString("x8").PadLeft(8, '0') + "\t長度0x" + next._IndexerConsumer.ToString("x8").PadLeft(8, '0') + "\t型態" + next.m_RegistryConsumer.ToString());
      }
      return true;
    }

    /// <summary>
    /// Binbar FL=1Bank, VER = 2
    /// </summary>
    public static AdvisorVisitor ResolveDatabase(uint spec_end = 0xF000) {
      // spec_end is the new Customer0 size and must stay below 0x3F000, the span shared by
      // AUDIO_DATA and Customer0. The layout starts from the Normal 16-slot template, whose
      // Customer0 slot holds the 0xFFFFFFFF marker until these lines overwrite it.
      if (spec_end >= 0x3F000) throw new Exception("fw定影位置錯誤");
      AdvisorVisitor vhaInfo = ListDatabase(TestPublisherConnector.Normal);
      ConnectionPageDeSerializer curCustom = vhaInfo.InsertDatabase(CompositionEventState.Customer0);
      ConnectionPageDeSerializer prevAudio = vhaInfo.InsertDatabase(CompositionEventState.AUDIO_DATA);
      // AUDIO_DATA keeps its start at 0x7C000 and shrinks so that it and Customer0 together fill
      // 0x3F000 bytes. With the default 0xF000, AUDIO_DATA gets length 0x30000 and Customer0 runs
      // from 0xAC000 to 0xBB000, where OTA_Tmp begins. A spec_end of 0 gives Customer0 length 0 at
      // 0xBB000.
      prevAudio._IndexerConsumer = 0x3f000 - spec_end;
      curCustom.classConsumer = prevAudio.classConsumer + prevAudio._IndexerConsumer;
      curCustom._IndexerConsumer = spec_end; //原4k
      return vhaInfo;
    }

    /// <summary>
    /// Binbar 生 Image用版本(auto json 1 BC)
    /// </summary>
    /// <returns></returns>
    private static AdvisorVisitor CollectDatabase() {
      // A 32-slot image layout sized 0x00800000. ROM ends at 0x700000 + 0x100000 = 0x800000,
      // exactly that size, and the twelfth slot already carries MCU_XIP_Code, as a parse of a
      // TwoBank table would produce. StartDatabase binds nothing to MCU_XIP_Code, so
      // m_HelperVisitor keeps its placeholder.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 2;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00800000;

      // Entries must follow the parse order (MCU_CODE through OTA_Tmp, fifteen FF, then ROM),
      // because CheckDatabase writes in list order and each slot's type is implied only by its
      // position.
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x100000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x102000, 0x80000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0x24E000, 0x2D000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0x18E000, 0x80000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0x3C3000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0x3C4000, 0x4000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0x182000, 0xC000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer0, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_XIP_Code, 0x3CA000, 0x40000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0x20E000, 0x40000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0x27B000, 0x48000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0x3C8000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0x2C3000, 0x100000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ROM, 0x700000, 0x100000));
      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// Binbar 生 Image用版本(auto json 1 BC)
    /// </summary>
    /// <returns></returns>
    private static AdvisorVisitor RateDatabase() {
      // The 16-slot counterpart, also sized 0x00800000. Its highest end is MCU_XIP_Code at
      // 0x38A000 + 0x40000 = 0x3CA000, above 0x200000, so CompareDatabase would classify it as
      // TwoBank too.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 1;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00800000;

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x100000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x102000, 0x80000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0x20E000, 0x2D000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0x18E000, 0x40000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0x383000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0x384000, 0x4000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0x182000, 0xC000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer0, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_XIP_Code, 0x38A000, 0x40000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0x1CE000, 0x40000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0x23B000, 0x48000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0x388000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0x283000, 0x100000));

      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// Binbar 第三段生 Image用版本(auto json 2 BC)
    /// </summary>
    /// <returns></returns>
    private static AdvisorVisitor ResetDatabase() {
      // A 32-slot layout sized 0x00200000. OTA_Tmp ends at 0x1B4000 + 0x4C000 = 0x200000 exactly,
      // which CompareDatabase counts as OneBank because its test is strictly greater than
      // 0x200000. AP_Code (0x182000 to 0x192000) and AUDIO_DATA (0x192000 to 0x1AD000) meet
      // CUST_DEFAULT at 0x1AD000.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 2;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00200000;

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x100000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x102000, 0x80000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0x192000, 0x1B000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0x1AD000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0x1AE000, 0x4000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer0, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_XIP_Code, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0x182000, 0x10000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0x1B2000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0x1B4000, 0x4C000));

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ROM, 0xFFFFFFFF, 0xFFFFFFFF));

      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// Binbar 第三段生 Image用版本(auto json 2 BC)
    /// </summary>
    /// <returns></returns>
    private static AdvisorVisitor MoveDatabase() {
      // A 16-slot version-1 layout with the same size and the same NVDS and OTA_Tmp as
      // ResetDatabase. Here AUDIO_DATA alone spans 0x182000 + 0x2B000 = 0x1AD000, and AP_Code is
      // absent.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 1;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00200000;

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x100000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x102000, 0x80000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0x182000, 0x2B000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0x1AD000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0x1AE000, 0x4000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer0, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_XIP_Code, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0x1B2000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0x1B4000, 0x4C000));

      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// Binbar Customer 0 用來生 Image 和 Binbar
    /// </summary>
    /// <returns></returns>
    public static AdvisorVisitor RemoveDatabase() {
      // A 32-slot layout sized 0x00200000 with ANC_Parameter in slot 9. The code regions chain:
      // MCU_CODE 0x2000 + 0x58000 = 0x5A000 where DSP_CODE starts, and DSP_CODE 0x5A000 + 0x2E000
      // = 0x88000 where DSP1_DYNAMIC_CODE starts. NVDS ends at 0x1FE000 + 0x2000 = 0x200000.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 2;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00200000;

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x58000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x5A000, 0x2E000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0xEA000, 0x33000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0x98000, 0x12000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0x1FB000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0x1FC000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0x88000, 0x10000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ANC_Parameter, 0x13F000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0x11D000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer3, 0x11F000, 0x20000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0xAA000, 0x10000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0x1FE000, 0x2000));
      
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0x19E000, 0x5D000));

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.FF, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ROM, 0xFFFFFFFF, 0xFFFFFFFF));

      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// Binbar Customer 1 用來生 Image
    /// </summary>
    /// <returns></returns>
    public static AdvisorVisitor QueryDatabase() {
      // Version 1 with the first 16 positions and most values of RemoveDatabase. AP_Code grows to
      // 0x40000 (ending 0xEA000, where AUDIO_DATA starts), and AP_Parameter is placed at 0x141000
      // with length 0x5D000.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 1;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00200000;

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x58000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x5A000, 0x2E000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0xEA000, 0x33000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0x98000, 0x12000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0x1FB000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0x1FC000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0x88000, 0x10000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ANC_Parameter, 0x13F000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0x11D000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer3, 0x11F000, 0x20000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0xAA000, 0x40000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0x141000, 0x5D000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0x1FE000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0x19E000, 0x5D000));

      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// Binbar Customer 3 用來生 Image 和 Binbar
    /// </summary>
    /// <returns></returns>
    public static AdvisorVisitor ExcludeDatabase() {
      // Like QueryDatabase, but MCU_CODE is 0x4000 longer (0x5C000), which moves DSP_CODE to
      // 0x5E000, DSP1_DYNAMIC_CODE to 0x8C000 and DHA_CODE to 0x9C000. AP_Code starts 0x4000 later
      // and is 0x4000 shorter, so it still ends at 0xAE000 + 0x3C000 = 0xEA000.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 1;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00200000;

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x5C000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x5E000, 0x2E000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0xEA000, 0x33000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0x9C000, 0x12000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0x1FB000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0x1FC000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0x8C000, 0x10000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ANC_Parameter, 0x13F000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0x11D000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer3, 0x11F000, 0x20000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0xAE000, 0x3C000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0x141000, 0x5D000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0x1FE000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0x19E000, 0x5D000));

      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// 輸出 Binbar  || CustbarEOL 專用
    /// </summary>
    /// <returns></returns>
    public static AdvisorVisitor ListDatabase(TestPublisherConnector ident) {
      // A 16-slot layout in which Customer0, Customer1 and the size depend on ident. OneBank
      // places them at 0x100000 and 0x120000, ending at 0x140000, with size 0x00200000. Any other
      // value leaves them absent with size 0x00100000. NVDS at 0xFE000 + 0x2000 ends at 0x100000
      // in both cases.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 1;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x40000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x42000, 0x2A000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0x7C000, 0x3F000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0x6C000, 0x10000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0xFB000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0xFC000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0xFFFFFFFF, 0xFFFFFFFF));

      if (ident == TestPublisherConnector.OneBank) {
        vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer0, 0x100000, 0x20000));
        vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0x120000, 0x20000));
        vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
        vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer3, 0xFFFFFFFF, 0xFFFFFFFF));
        vhaInfo.m_ExceptionVisitor = 0x00200000; //有 BankA BankB 的設定
      } else {
        vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer0, 0xFFFFFFFF, 0xFFFFFFFF));
        vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
        vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
        vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer3, 0xFFFFFFFF, 0xFFFFFFFF));
        vhaInfo.m_ExceptionVisitor = 0x00100000; //BankA BankB 一樣設定
      }
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0xFE000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0xBB000, 0x40000));
      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// push Binbar 
    /// </summary>
    /// <returns></returns>
    public static AdvisorVisitor PushDatabase() {
      // A 16-slot 0x00100000 layout. NVDS at 0xFE000 + 0x2000 ends exactly at 0x100000, and
      // HA_Parameter fills 0xFC000 to 0xFE000 just below it.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 1;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00100000;
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x53000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x55000, 0x2E000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0x83000, 0x11000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0x94000, 0x12000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0xF9000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0xFA000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ANC_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFC000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer3, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0xFE000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0xA6000, 0x53000));
      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// impor 產生的用 Binbar
    /// </summary>
    /// <returns></returns>
    public static AdvisorVisitor InstantiateDatabase() {
      // A 16-slot 0x00100000 layout without DHA_CODE. MCU_CODE 0x2000 + 0x4F000 = 0x51000 and
      // DSP_CODE 0x51000 + 0x25000 = 0x76000 chain into AUDIO_DATA.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 1;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00100000;

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x4F000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x51000, 0x25000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0x76000, 0x36000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0xFB000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0xFC000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ANC_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer3, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0xFE000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0xAC000, 0x4F000));
      StartDatabase(vhaInfo);
      return vhaInfo;
    }
    /// <summary>
    /// For СEL (Testprogram)
    /// </summary>
    /// <returns></returns>
    public static AdvisorVisitor TestDatabase() {
      // A 16-slot 0x00100000 layout. Compared with PushDatabase, DSP_CODE is 0x25000 long,
      // AUDIO_DATA runs from 0x7A000 to 0x96000 and DHA_CODE from 0x96000 to 0xA8000, where
      // OTA_Tmp starts. HA_Parameter is absent.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 1;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00100000;
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x53000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x55000, 0x25000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0x7A000, 0x1C000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0x96000, 0x12000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0xFB000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0xFC000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ANC_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer3, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0xFE000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0xA8000, 0x53000));

      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// product 用的 Binbar, MCU 6K 開始, 96 塊為 Bootloader 
    /// </summary>
    /// <returns></returns>
    public static AdvisorVisitor FlushDatabase() {
      // A 16-slot 0x00100000 layout that ends lower than the others: DSP_PARAM 0xED000 + 0x4000 =
      // 0xF1000, where NVDS starts and runs to 0xF3000.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 1;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00100000;

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x53000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x55000, 0x25000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0x7A000, 0x1F000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0xEC000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0xED000, 0x4000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ANC_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer3, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0xF1000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0x99000, 0x53000));

      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// read back 物 BIN Bar
    /// </summary>
    /// <returns></returns>
    public static AdvisorVisitor ReadDatabase() {
      // The same as FlushDatabase except that ANC_Parameter occupies 0xF3000 to 0xF5000, directly
      // after NVDS.
      AdvisorVisitor vhaInfo = new AdvisorVisitor();
      vhaInfo.m_IteratorVisitor = new AdvisorVisitor.FieldHelper();
      vhaInfo.m_IteratorVisitor.m_AdvisorHelper = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
      vhaInfo.m_IteratorVisitor.observerHelper = 1;
      vhaInfo.m_IteratorVisitor.m_ListenerHelper = 0xFFFF;
      vhaInfo.m_ExceptionVisitor = 0x00100000;

      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MCU_CODE, 0x2000, 0x53000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_CODE, 0x55000, 0x25000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AUDIO_DATA, 0x7A000, 0x1F000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DHA_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.MP_DATA, 0x1000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.CUST_DEFAULT, 0xEC000, 0x1000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP_PARAM, 0xED000, 0x4000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.DSP1_DYNAMIC_CODE, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.ANC_Parameter, 0xF3000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer1, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.HA_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.Customer3, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Code, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.AP_Parameter, 0xFFFFFFFF, 0xFFFFFFFF));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.NVDS, 0xF1000, 0x2000));
      vhaInfo._ProcessVisitor.Add(new ConnectionPageDeSerializer(CompositionEventState.OTA_Tmp, 0x99000, 0x53000));

      StartDatabase(vhaInfo);
      return vhaInfo;
    }

    /// <summary>
    /// 初始化 Binbar 中的定影位置
    /// Mapping 會用到的檔案.
    /// </summary>
    /// <param name="value"></param>
    private static void StartDatabase(AdvisorVisitor value) {
      // Numbers the entries 0, 1, 2 … in list order as their slot index, a byte that is wide
      // enough for the 32 slots used here. It then points each named field at the entry of its
      // type, and if a type occurs twice the later entry wins. Customer0 and ANC_Parameter both
      // land in _RoleVisitor. FF and MCU_XIP_Code match no branch, so no field is rebound for
      // them.
      byte i = 0x00;
      foreach (ConnectionPageDeSerializer dat in value._ProcessVisitor) {
        dat._ContextConsumer = i++;
        if (dat.m_RegistryConsumer == CompositionEventState.MCU_CODE) value.listenerVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.DSP_CODE) value.databaseVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.AUDIO_DATA) value.errorVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.DHA_CODE) value._SerializerVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.MP_DATA) value.publisherVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.CUST_DEFAULT) value.pageVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.DSP_PARAM) value.threadVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.DSP1_DYNAMIC_CODE) value._AnnotationVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.Customer0) value._RoleVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.Customer1) value.customerVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.HA_Parameter) value._ConsumerVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.Customer3) value.m_HelperVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.AP_Code) value._CandidateVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.AP_Parameter) value._StateVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.NVDS) value.m_AdapterVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.OTA_Tmp) value.m_ParamsVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.ANC_Parameter) value._RoleVisitor = dat;
        else if (dat.m_RegistryConsumer == CompositionEventState.ROM) value.decoratorVisitor = dat;
      }
    }

    /// <summary>
    /// 類似 ReadHead 看是哪一種 Binbar
    /// </summary>
    /// <param name="init"></param>
    /// <returns></returns>
    public static AdvisorVisitor EnableDatabase(BinaryReader init, byte meanattr) {
      // Reads tables one after another from the stream. Each round peeks at the 8-byte header,
      // rewinds, and then hands 268 or 140 bytes to the constructor according to the version. The
      // loop ends at the first exception of any kind: end of stream, wrong magic, bad version,
      // wrong size or checksum failure.
      AdvisorVisitor nVHA = null;
      Exception ex;
      int aPos = 0;
      while (true) {
        try {
          long nIdent = init.BaseStream.Position;
          FieldHelper info = FieldHelper.PrepareProduct(init);
          // Rewinding makes the constructor see the header as its first bytes.
          init.BaseStream.Position = nIdent;
          if (info.observerHelper == 2) {
            // Near the end of the stream ReadBytes can return fewer bytes than asked for; the
            // constructor then throws, which ends the loop.
            nVHA = new AdvisorVisitor(init.ReadBytes(268), meanattr);
          } else if (info.observerHelper == 1) {
            nVHA = new AdvisorVisitor(init.ReadBytes(140), meanattr);
          } else {
            throw new Exception("Binbar Headder Ver不正確! Ver:" + info.observerHelper.ToString());
          }
          aPos++;
        } catch (Exception exe) {
          ex = exe;
          break;
        }
      }
      // Returns the last table that parsed. If none did, the exception that ended the loop is
      // thrown. For example, a stream holding two valid 140-byte tables yields the second one, and
      // the EndOfStreamException from the third header read is discarded.
      if (nVHA != null)
        return nVHA;
      throw ex;
    }

    /// <summary>
    /// 讀到一半 BinBar 的資訊
    /// </summary>
    /// <param name="last"></param>
    /// <param name="result"></param>
    /// <param name="consumer"></param>
    private void InterruptDatabase(ConnectionPageDeSerializer last, CompositionEventState result, BinaryReader consumer) {
      // Fills the given entry in place rather than creating a new one, so the caller's named field
      // and the list share one object. Each call consumes 8 bytes, start then length, as
      // little-endian UInt32 values.
      last.m_RegistryConsumer = result;
      last.classConsumer = consumer.ReadUInt32();
      last._IndexerConsumer = consumer.ReadUInt32();
      this._ProcessVisitor.Add(last);
    }

    /// <summary>
    /// 取 Binbar CheckSum
    /// </summary>
    /// <returns></returns>
    public byte[] CheckDatabase() {
      // Writes the header, then start and length for every list entry in order (types are not
      // written), then the 16-bit checksum over all preceding bytes, then 0xFF padding. For 16
      // slots that is 8 + 128 = 136, plus 2 = 138, padded to 140; for 32 slots, 264 + 2 = 266,
      // padded to 268. These are the two sizes the byte-array constructor accepts.
      // m_IteratorVisitor must be set first.
      List<byte> list = new List<byte>();
      list.AddRange(m_IteratorVisitor.SortProduct());
      foreach (ConnectionPageDeSerializer dat in this._ProcessVisitor) {
        list.AddRange(BitConverter.GetBytes(dat.classConsumer));
        list.AddRange(BitConverter.GetBytes(dat._IndexerConsumer));
      }
      UInt16 sum = VisitorVisitor.ManageDatabase(list.ToArray());
      list.AddRange(BitConverter.GetBytes(sum));
      //最終 32 bit 對齊
      int len = list.Count % 4;
      if (len > 0) {
        len = 4 - len;
        for (int i = 0; i < len; i++) {
          list.Add(0xFF);
        }
      }

      return list.ToArray();
    }

    /// <summary>
    /// 檢查是不是有這個定影位置
    /// </summary>
    /// <param name="asset"></param>
    /// <returns></returns>
    public bool CalculateDatabase(CompositionEventState asset) {
      // True only when an entry of that type exists and neither its start nor its length is the
      // 0xFFFFFFFF marker. Unlike SetProduct, it accepts NVDS and OTA_Tmp.
      ConnectionPageDeSerializer vla = InsertDatabase(asset);
      if (vla == null) return false;
      return !(vla.classConsumer == 0xFFFFFFFF || vla._IndexerConsumer == 0xFFFFFFFF);
    }

    /// <summary>
    /// Get Binbar 定影位置
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public ConnectionPageDeSerializer InsertDatabase(CompositionEventState key) {
      // A linear search in list order that returns the first match, so asking for FF returns the
      // first spare slot. Null means no entry has that type, for example Customer3 after the parse
      // retyped that slot to MCU_XIP_Code.
      foreach (ConnectionPageDeSerializer dat in _ProcessVisitor) {
        if (dat.m_RegistryConsumer == key) {
          return dat;
        }
      }
      return null;
    }

    /// <summary>
    /// 回復整個 Binbar 清單
    /// </summary>
    /// <returns></returns>
    public Dictionary<CompositionEventState, ConnectionPageDeSerializer> ViewDatabase() {
      // Keyed by type, so later entries of the same type overwrite earlier ones. The fifteen FF
      // slots collapse to the last one, and a parsed 32-slot table yields 18 keys. A new
      // dictionary is built on every call.
      Dictionary<CompositionEventState, ConnectionPageDeSerializer> list = new Dictionary<CompositionEventState, ConnectionPageDeSerializer>();
      foreach (ConnectionPageDeSerializer dat in _ProcessVisitor) {
        list[dat.m_RegistryConsumer] = dat;
      }
      return list;
    }

    /// <summary>
    /// Get Binbar Information
    /// </summary>
    /// <returns></returns>
    public ConnectionPageDeSerializer[] SearchDatabase() {
      // The array is new, but its entries are the same objects as in the list, so editing them
      // changes this instance.
      return _ProcessVisitor.ToArray();
    }

    /// <summary>
    /// bin bar (CL) 用來 Compare 是 1Bank or 2Bank
    /// </summary>
    /// <returns></returns>
    public TestPublisherConnector CompareDatabase() {
      // Classifies the layout by region end = start + length, skipping entries that carry either
      // marker. Each qualifying entry overwrites the result, so the last entry in list order that
      // ends above 0x100000 decides: above 0x200000 gives TwoBank, otherwise OneBank. If no entry
      // ends above 0x100000, Normal is returned. For example, ListDatabase(OneBank) gives
      // Customer1 0x120000 + 0x20000 = 0x140000, so OneBank.
      TestPublisherConnector result = TestPublisherConnector.Normal;
      foreach (ConnectionPageDeSerializer info in _ProcessVisitor) {
        if (info.classConsumer == 0xFFFFFFFF) continue;
        if (info._IndexerConsumer == 0xFFFFFFFF) continue;
        if (info.classConsumer + info._IndexerConsumer > 0x200000) {
          result = TestPublisherConnector.TwoBank;
        } else if (info.classConsumer + info._IndexerConsumer > 0x100000) {
          result = TestPublisherConnector.OneBank;
        }
      }
      return result;
    }

    /// <summary>
    /// 列 Binbar 相關資訊
    /// </summary>
    /// <returns></returns>
    public override string ToString() {
      // One line per slot in list order, spare FF slots included, each ending with CRLF.
      StringBuilder sbInfo = new StringBuilder();
      foreach (ConnectionPageDeSerializer dat in _ProcessVisitor) {
        sbInfo.Append(dat.ToString()).Append("\t型態" + dat.m_RegistryConsumer.ToString() + "\r\n");
      }
      return sbInfo.ToString();
    }

  }
}
