/*
 * Maps 21 numbered rows to signal sources and converts that mapping to and from a count-prefixed
 * list of 16-bit key/value pairs. The family byte _TaskThread decides which of three lookup tables
 * is used; each table entry ties a row, a source and a small selector number. The byte[]
 * constructor reads packed selector words, finds each row's source with ConnectReader and hands
 * the resulting map to the groups that OrderReader built. WriteBroadcaster works the other way: it
 * collects where the groups placed their sources, turns each row's source into its selector with
 * AddReader, and packs those selectors and four bit masks into the same layout. The table is built
 * once and cached in mapperThread, and the family byte also picks the group list and whether
 * selectors are packed four or three bits wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WeldaRex.Maps;
using WeldaRex.Rules;
using WeldaRex.Consumers;
using WeldaRex.Services;
using WeldaRex.Resolver;

namespace LantaDex.Adapter
{
    public partial class QueueErrorAdapter : FieldAdvisorRule
    {
        /// <summary>
        /// Error helper taken from HelperField.CalculateError() in each constructor. The byte[]
        /// constructor passes any exception it catches to this helper's CompareError before
        /// throwing its own.
        /// </summary>
        private HelperField _UtilsThread;
        /// <summary>
        /// The static arrays below are the lists DefineReader can return, one for each
        /// family-and-mode pair it recognises. DefineReader returns these array objects themselves,
        /// not copies, so their contents are exactly what InvokeReader reports. Writing into one
        /// changes every later result for that family and mode.
        /// </summary>
        public static byte[] methodThread = new byte[] { 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };
        public static byte[] _ReponseThread = new byte[] { 4, 6, 7, 8, 9, 10, 11, 12, 13, 18 };
        /// <summary>
        /// Empty list, returned for mode Init_ONLY in both the LogoutException and the
        /// DefineException family. OrderReader leaves those two families in Init_ONLY, so
        /// InvokeReader on a freshly built adapter of either family returns an empty list.
        /// </summary>
        public static byte[] m_RegistryThread = new byte[] { };
        public static byte[] m_ContextThread = new byte[] { 6, 10, 11, 12, 13, };

        public static byte[] _ClassThread = new byte[] { 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };
        public static byte[] indexerThread = new byte[] { 4, 5, 6, 7, 8, 9, 10, 11, 12 };

        public static byte[] algoThread = new byte[] { 4, 5, 6, 7, 8, 9, 10, 11, 12 };
        public static byte[] _RequestThread = new byte[] { 7, 8, 9, 10, 11, };
        public static byte[] m_BridgeThread = new byte[] { 7, 8, 9, 10, 11, 12, 18, };
        /// <summary>
        /// Cache of the row/source/selector table. It starts null and is filled by whichever of
        /// CancelInstance, SetInstance or PrepareInstance runs first through RevertReader. From
        /// then on it is returned unchanged for the life of the adapter.
        /// </summary>
        private List<DatabaseResolverConsumer> mapperThread = null; 
        /// <summary>
        /// Mode that InvokeReader passes to DefineReader; no other method in this class reads it.
        /// Both constructors start it at Init_ONLY. OrderReader then sets Debug for the
        /// InvokeException family and Init_ONLY for the other two families, and LogoutReader can
        /// replace it later.
        /// </summary>
        private OpenState _FactoryThread;
        /// <summary>
        /// Family byte. DefineReader, OrderReader and RevertReader test it with LogoutException,
        /// InvokeException and DefineException in that order, so the first predicate that holds
        /// decides. The byte[] constructor and WriteBroadcaster test only DefineException, to
        /// choose between four-bit and three-bit selector packing.
        /// </summary>
        private byte _TaskThread;

        static QueueErrorAdapter()
        {
            InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// One table entry. m_ImporterAdapter is the row (0 to 20), _ClientAdapter is a source that
        /// row can carry, and m_ParamAdapter is the selector number that picks that source on that
        /// row. ConnectReader looks entries up by row and selector, AddReader by row and source,
        /// and FillReader by source alone.
        /// </summary>
        public class DatabaseResolverConsumer
        {
            public int m_ImporterAdapter;
            public ComposerListenerMap.InformationSource _ClientAdapter;
            public int m_ParamAdapter;

            public DatabaseResolverConsumer(int start_asset,
                ComposerListenerMap.InformationSource cust,
                int dicID)
            {
                InvocationVisitorResolver.PopFilter();
                m_ImporterAdapter = start_asset;
                _ClientAdapter = cust;
                m_ParamAdapter = dicID;
            }

            /// <summary>
            /// True only when the entry's source is the RX source of UART0, UART3, UART4 or UART5.
            /// The row and the selector play no part in the result.
            /// </summary>
            public bool LoginComparator()
            {
                return _ClientAdapter == ComposerListenerMap.InformationSource.UART0_RX
                    || _ClientAdapter == ComposerListenerMap.InformationSource.UART3_RX
                    || _ClientAdapter == ComposerListenerMap.InformationSource.UART4_RX
                    || _ClientAdapter == ComposerListenerMap.InformationSource.UART5_RX;
            }
        }

        /// <summary>
        /// Groups built by OrderReader, one for each ComposerListenerMap.ATTR type it adds. Each
        /// group keeps track of where its sources are placed. The field is readonly, but the list
        /// is cleared and refilled by OrderReader, and SortInstance hands it out as a live list.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly List<ComposerListenerMap> _DefinitionThread;
        /// <summary>
        /// Returns the group list itself, not a copy. RestartReader, ValidateReader,
        /// WriteBroadcaster and both constructors all go through it, so a group that a caller adds
        /// or removes here takes part in all of them.
        /// </summary>
        public List<ComposerListenerMap> SortInstance() { return _DefinitionThread; }
        /// <summary>
        /// Returns the family byte fixed by the constructor.
        /// </summary>
        public byte CreateInstance() { return _TaskThread; }
        /// <summary>
        /// Picks a list first by family and then by mode, and returns an empty array when the pair
        /// is not recognised, so callers never receive null. For example, a byte for which
        /// InvokeException holds and LogoutException does not, with mode Debug, gives algoThread;
        /// the same byte with Init_ONLY matches no branch and gives an empty array. Host is
        /// recognised only in the DefineException family, and Sleep_init only in the
        /// LogoutException family.
        /// </summary>
        public static byte[] DefineReader(byte init_high, OpenState token)
        {
            byte[] carries = null;

            // The family tests run in the same order as in OrderReader and RevertReader. A byte
            // that satisfies more than one predicate is therefore classified the same way in all
            // three.
            if (ProcConsumer.LogoutException(init_high))
            {
                if (token == OpenState.Init_ONLY)
                    carries = m_RegistryThread;
                else if (token == OpenState.Normal_UART)
                    carries = methodThread;
                else if (token == OpenState.Minimal)
                    carries = _ReponseThread;
                else if (token == OpenState.Sleep_init)
                    carries = m_ContextThread;
            }
            else if (ProcConsumer.InvokeException(init_high))
            {
                if (token == OpenState.Normal_UART)
                    carries = _ClassThread;
                else if (token == OpenState.Minimal)
                    carries = indexerThread;
                else if (token == OpenState.Debug)
                    carries = algoThread;
            }
            else if (ProcConsumer.DefineException(init_high))
            {
                if (token == OpenState.Init_ONLY)
                    carries = m_RegistryThread;
                else if (token == OpenState.Host)
                    carries = _RequestThread;
                else if (token == OpenState.Minimal)
                    carries = m_BridgeThread;
            }

            // No family or mode matched. A new empty array is returned instead of null, so
            // InvokeReader can loop over the result without a check.
            if (carries == null)
            {
                return new byte[] { };
            }
            return carries;
        }

        /// <summary>
        /// Converts DefineReader's bytes for the current family byte and mode into ints, keeping
        /// their order. For a DefineException-family adapter in mode Host the result is 7, 8, 9,
        /// 10, 11, copied from _RequestThread. A new list is built on each call, so changing it
        /// does not touch the static array.
        /// </summary>
        public List<int> InvokeReader()
        {
            List<int> indices = new List<int>();
            byte[] idAttr = DefineReader(_TaskThread, _FactoryThread);
            foreach(byte attr in idAttr)
            {
                indices.Add((int)attr);
            }
            return indices;
        }

        /// <summary>
        /// Sets the mode that InvokeReader uses. Nothing is checked here; a mode that DefineReader
        /// does not pair with the family only makes InvokeReader return an empty list.
        /// </summary>
        public void LogoutReader(OpenState instance)
        {
            _FactoryThread = instance;
        }

        /// <summary>
        /// Static entry point to the byte[] constructor. Any exception that constructor throws
        /// passes through unchanged.
        /// </summary>
        public static QueueErrorAdapter CountReader(byte[] spec, byte attramount)
        {
            return new QueueErrorAdapter(spec, attramount);
        }

        /// <summary>
        /// Turns text pairs into the layout the byte[] constructor reads: a leading count byte,
        /// then two ushorts per pair. Each string is split at the first occurrence of the separator
        /// from AwakeSingleton(4034). Both halves are converted with
        /// PrototypeObserverService.FindSerializer. Strings without the separator are skipped and
        /// not counted.
        /// </summary>
        public static byte[] CalcReader(string[] info)
        {
            List<byte> flips = new List<byte>();

            foreach(string item in info)
            {
                int stype = item.IndexOf(AnnotationAdvisorRule.AwakeSingleton(4034));
                if(stype == -1)
                {
                    continue;
                }
                ushort row = PrototypeObserverService.FindSerializer(item.Substring(0, stype));
                ushort col = PrototypeObserverService.FindSerializer(item.Substring(stype + 1));

                // BitConverter writes in the machine's byte order, while BinaryReader in the
                // byte[] constructor always reads little-endian, so the two agree on little-endian
                // machines. Each accepted string adds exactly four bytes: the row value followed
                // by the col value.
                flips.AddRange(BitConverter.GetBytes(row));
                flips.AddRange(BitConverter.GetBytes(col));
            }

            // The count is inserted at the front after the loop, because only then is it known.
            // Each pair is four bytes, so two accepted strings give 8 bytes, a count of 2 and a
            // 9-byte result. With no accepted strings the result is the single byte 0. The byte
            // cast keeps only the low eight bits of the count, so 256 pairs would be recorded as
            // 0.
            flips.Insert(0, (byte)(flips.Count / 4));
            return flips.ToArray();
        }

        /// <summary>
        /// Builds an adapter with the groups for the given family byte, reading no placement data,
        /// then calls CustomizeInstance on the first group for UART0_TX and UART0_RX. An
        /// unsupported family byte makes OrderReader throw, and nothing in this constructor catches
        /// that exception.
        /// </summary>
        public QueueErrorAdapter(byte no__config = (byte)4)
        {
            InvocationVisitorResolver.PopFilter();

            _UtilsThread = HelperField.CalculateError();

            // The cache starts empty, so the first table lookup builds the table that matches the
            // family byte set below.
            mapperThread = null;

            _FactoryThread = OpenState.Init_ONLY;

            _TaskThread = LantaDex.Listeners.ReaderConsumerListener.m_ResolverDatabase;

            // _TaskThread ends up holding the parameter value. OrderReader and every later table
            // lookup branch on it.
            _TaskThread = no__config;
            {
                _DefinitionThread = new List<ComposerListenerMap>();
                // OrderReader must run after _TaskThread is set, because it picks the mode and the
                // group list from that value. It also fills the list that the test below indexes.
                OrderReader();
                // Both branches of OrderReader add a TYPE_UART_G2 group first. The numbers 14 and
                // 15 passed below are the rows at which each of the three tables lists UART0_TX
                // and UART0_RX, respectively.
                if (SortInstance()[0].Type == ComposerListenerMap.ATTR.TYPE_UART_G2)
                {
                    SortInstance()[0].CustomizeInstance(ComposerListenerMap.InformationSource.UART0_TX, 14);
                    SortInstance()[0].CustomizeInstance(ComposerListenerMap.InformationSource.UART0_RX, 15);
                }
            }
        }

        /// <summary>
        /// Rebuilds the groups for family byte sum_cont, then reads a placement from info. The
        /// layout is the one WriteBroadcaster and CalcReader produce: a count byte, then that many
        /// ushort key/value pairs. Keys 0xE040 to 0xE054 hold packed selectors for rows 0 to 20.
        /// Each row's selector is mapped back to a source through ConnectReader, and the finished
        /// map is passed to every group through VerifyInstance.
        /// </summary>
        public QueueErrorAdapter(byte[] info, byte sum_cont)
        {
            InvocationVisitorResolver.PopFilter();

            _UtilsThread = HelperField.CalculateError();

            mapperThread = null;

            _FactoryThread = OpenState.Init_ONLY;
            _TaskThread = LantaDex.Listeners.ReaderConsumerListener.m_ResolverDatabase;

            // Set before the try so that OrderReader, RevertReader and the packing-width choice
            // below all see this family byte.
            _TaskThread = sum_cont;

            // Any failure inside is sent to _UtilsThread and then rethrown as a plain Exception.
            // Failures include an unsupported family byte, a buffer that is too short, or a
            // selector with no table entry. The new exception carries only a fixed prefix plus the
            // original message text.
            try
            {
                _DefinitionThread = new List<ComposerListenerMap>();
                OrderReader();

                // BinaryReader reads little-endian on every platform. If the buffer holds fewer
                // pairs than the count byte promises, reading ends in EndOfStreamException, which
                // the catch below wraps.
                BinaryReader br = new BinaryReader(new MemoryStream(info));
                byte param_no = br.ReadByte();
                // A word whose key never appears stays 0, which unpacks to selector 0 for each of
                // its rows. Every row in all three tables lists GPIO at selector 0, so missing
                // keys leave those rows at GPIO.
                ushort uart0 = 0;
                ushort iis = 0;
                ushort spi = 0;
                ushort gpio = 0;
                ushort others = 0;
                ushort tdm = 0;
                Dictionary<ushort, ushort> dir = new Dictionary<ushort, ushort>();
                // param_no is a byte, so at most 255 pairs are read. Any bytes after the last pair
                // are ignored.
                for (int i = 0; i < param_no; i++)
                {
                    ushort cust = br.ReadUInt16();
                    ushort port = br.ReadUInt16();
                    // Only these six keys are kept. Any other key, such as 0xE008 or 0xE030
                    // written by WriteBroadcaster, is read and dropped. If a key appears twice,
                    // the later value wins.
                    if (cust == 0xE040) uart0 = port;
                    else if (cust == 0xE044) iis = port;
                    else if (cust == 0xE048) spi = port;
                    else if (cust == 0xE04C) gpio = port;
                    else if (cust == 0xE050) others = port;
                    else if (cust == 0xE054) tdm = port;
                }

                // One selector per row, for rows 0 to 20.
                int[] positions = new int[21];
                // DefineException family: selectors are four bits wide, four per word. Rows 0-3
                // come from 0xE040, 4-7 from 0xE044, 8-11 from 0xE048, 12-15 from 0xE04C and 16-19
                // from 0xE050. Row 20 comes from the low nibble of 0xE054. For example, uart0 =
                // 0x00AA gives rows 0 to 3 the selectors 10, 10, 0, 0.
                if (ProcConsumer.DefineException(_TaskThread))
                {
                    positions[0] = (uart0 >> 0) & 0xF;
                    positions[1] = (uart0 >> 4) & 0xF;
                    positions[2] = (uart0 >> 8) & 0xF;
                    positions[3] = (uart0 >> 12) & 0xF;

                    positions[4] = (iis >> 0) & 0xF;
                    positions[5] = (iis >> 4) & 0xF;
                    positions[6] = (iis >> 8) & 0xF;
                    positions[7] = (iis >> 12) & 0xF;

                    positions[8] = (spi >> 0) & 0xF;
                    positions[9] = (spi >> 4) & 0xF;
                    positions[10] = (spi >> 8) & 0xF;
                    positions[11] = (spi >> 12) & 0xF;

                    positions[12] = (gpio >> 0) & 0xF;
                    positions[13] = (gpio >> 4) & 0xF;
                    positions[14] = (gpio >> 8) & 0xF;
                    positions[15] = (gpio >> 12) & 0xF;

                    positions[16] = (others >> 0) & 0xF;
                    positions[17] = (others >> 4) & 0xF;
                    positions[18] = (others >> 8) & 0xF;
                    positions[19] = (others >> 12) & 0xF;

                    positions[20] = (tdm >> 0) & 0xF;
                }
                else
                {
                    // Other families: selectors are three bits wide, five per word in bits 0-14,
                    // and bit 15 is not read. Rows 0-4 come from 0xE040, 5-9 from 0xE044, 10-14
                    // from 0xE048 and 15-19 from 0xE04C. Row 20 comes from the low three bits of
                    // 0xE050, and the 0xE054 word is not used. For example, uart0 = 0x00D1 (1 +
                    // 2*8 + 3*64) gives rows 0 to 4 the selectors 1, 2, 3, 0, 0.
                    positions[0] = (uart0 >> 0) & 0x7;
                    positions[1] = (uart0 >> 3) & 0x7;
                    positions[2] = (uart0 >> 6) & 0x7;
                    positions[3] = (uart0 >> 9) & 0x7;
                    positions[4] = (uart0 >> 12) & 0x7;

                    positions[5] = (iis >> 0) & 0x7;
                    positions[6] = (iis >> 3) & 0x7;
                    positions[7] = (iis >> 6) & 0x7;
                    positions[8] = (iis >> 9) & 0x7;
                    positions[9] = (iis >> 12) & 0x7;

                    positions[10] = (spi >> 0) & 0x7;
                    positions[11] = (spi >> 3) & 0x7;
                    positions[12] = (spi >> 6) & 0x7;
                    positions[13] = (spi >> 9) & 0x7;
                    positions[14] = (spi >> 12) & 0x7;

                    positions[15] = (gpio >> 0) & 0x7;
                    positions[16] = (gpio >> 3) & 0x7;
                    positions[17] = (gpio >> 6) & 0x7;
                    positions[18] = (gpio >> 9) & 0x7;
                    positions[19] = (gpio >> 12) & 0x7;

                    positions[20] = (others >> 0) & 0x7;
                }

                // Maps each source to the row that selected it. A later row that selects the same
                // source overwrites the earlier entry, because rows are visited in ascending
                // order. GPIO, which many rows may select, therefore ends up mapped only to the
                // highest such row.
                Dictionary<ComposerListenerMap.InformationSource, int> inst = new Dictionary<ComposerListenerMap.InformationSource, int>();
                for (int i = 0; i < positions.Length; i++)
                {
                    ConnectReader(i, positions[i], inst);
                }

                // Every group receives the same complete map. What each group takes from it is
                // decided inside ComposerListenerMap.VerifyInstance.
                foreach (ComposerListenerMap item in SortInstance())
                {
                    item.VerifyInstance(inst);
                }
            }
            catch (Exception ex)
            {
                _UtilsThread.CompareError(ex);
                // The caught exception is passed to the helper first, then replaced by the new
                // exception thrown to the caller.
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169812) + ex.Message);
            }
        }

        /// <summary>
        /// Sets the mode and rebuilds the group list from the family byte. Its three tests match
        /// those in RevertReader, so a byte that none of them accept throws here, before any table
        /// is built. The list is cleared before it is refilled, so calling this again does not
        /// duplicate groups.
        /// </summary>
        private void OrderReader()
        {
            if (ProcConsumer.LogoutException(_TaskThread))
                _FactoryThread = OpenState.Init_ONLY;
            else if (ProcConsumer.InvokeException(_TaskThread))
                _FactoryThread = OpenState.Debug;
            else if (ProcConsumer.DefineException(_TaskThread))
                _FactoryThread = OpenState.Init_ONLY;
            else
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(37208) + _TaskThread.ToString());

            // Group order matters. The default constructor treats index 0 as the TYPE_UART_G2
            // group, and RestartReader, ValidateReader and WriteBroadcaster visit groups in this
            // order. When two groups place sources on the same row, the later group wins in
            // WriteBroadcaster.
            SortInstance().Clear();
            // The DefineException family gets twelve groups, each built with the sources it may
            // place. Every source listed in these twelve groups appears on at least one row of
            // PrepareInstance's table.
            if (ProcConsumer.DefineException(_TaskThread))
            {
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_UART_G2, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.UART0_TX,
                    ComposerListenerMap.InformationSource.UART0_RX,
                    ComposerListenerMap.InformationSource.UART0_RTS,
                    ComposerListenerMap.InformationSource.UART0_CTS,
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_UART_G0, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.UART3_TX,
                    ComposerListenerMap.InformationSource.UART3_RX,
                    ComposerListenerMap.InformationSource.UART3_RTS,
                    ComposerListenerMap.InformationSource.UART3_CTS,
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_UART_G11, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.UART4_TX,
                    ComposerListenerMap.InformationSource.UART4_RX,
                    ComposerListenerMap.InformationSource.UART4_RTS,
                    ComposerListenerMap.InformationSource.UART4_CTS,
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_UART_G1, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.UART5_TX,
                    ComposerListenerMap.InformationSource.UART5_RX,
                    ComposerListenerMap.InformationSource.UART5_RTS,
                    ComposerListenerMap.InformationSource.UART5_CTS,
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_I2C, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.SDA,
                    ComposerListenerMap.InformationSource.SCL
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_I2S_G1, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.IISm_WS,
                    ComposerListenerMap.InformationSource.IISm_DO,
                    ComposerListenerMap.InformationSource.IISm_CKo,
                    ComposerListenerMap.InformationSource.IISm_DI,
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_I2S_G0, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.IISs_WS,
                    ComposerListenerMap.InformationSource.IISs_DO,
                    ComposerListenerMap.InformationSource.IISs_CKi,
                    ComposerListenerMap.InformationSource.IISs_DI,
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_SPI, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.SPIm_CS,
                    ComposerListenerMap.InformationSource.SPIm_DO,
                    ComposerListenerMap.InformationSource.SPIm_CLK,
                    ComposerListenerMap.InformationSource.SPIm_DI,
                    ComposerListenerMap.InformationSource.SPIm_CS1
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_SPI_G0, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.SPIs_CS,
                    ComposerListenerMap.InformationSource.SPIs_DO,
                    ComposerListenerMap.InformationSource.SPIs_CLK,
                    ComposerListenerMap.InformationSource.SPIs_DI,
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_DMIC, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.DMIC_CK,
                    ComposerListenerMap.InformationSource.DMIC_DAT
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_KPD, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.en,
                    ComposerListenerMap.InformationSource.sw1,
                    ComposerListenerMap.InformationSource.sw2
                }));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_IIS2, this, new ComposerListenerMap.InformationSource[]
                {
                    ComposerListenerMap.InformationSource.IIS2m_WS,
                    ComposerListenerMap.InformationSource.IIS2m_DO,
                    ComposerListenerMap.InformationSource.IIS2m_CKo,
                    ComposerListenerMap.InformationSource.IIS2m_DI
                }));
            }
            else
            {
                // The other families get seven groups, built only from their type, with no source
                // list passed here.
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_UART_G2, this));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_UART_G0, this));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_UART_G1, this));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_I2C, this));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_I2S, this));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_DMIC, this));
                SortInstance().Add(new ComposerListenerMap(ComposerListenerMap.ATTR.TYPE_SPIM, this));
            }
        }

        /// <summary>
        /// Lists the row of every source that any group has placed, in ascending order. A negative
        /// PopInstance result means the source is not placed, and it is left out. Duplicates are
        /// kept, so two sources on one row give that row twice. For example, placements at rows 15,
        /// 3 and 14 return 3, 14, 15.
        /// </summary>
        public List<int> RestartReader()
        {
            List<int> ret = new List<int>();

            foreach (ComposerListenerMap attr in SortInstance())
            {
                foreach (ComposerListenerMap.InformationSource cust in attr.ForgotInstance())
                {
                    int instance = attr.PopInstance(cust);
                    if (instance < 0) continue;

                    ret.Add(instance);
                }
            }

            ret.Sort();
            return ret;
        }

        /// <summary>
        /// Counts placed sources by building the full ValidateReader result and taking its row
        /// count. This equals the number of non-negative PopInstance results across all groups.
        /// </summary>
        public int CreateBroadcaster()
        {
            ImporterObserverService res = ValidateReader();
            return res._SystemSerializer.Count;
        }

        /// <summary>
        /// Builds a two-column result. Both column headers come from AwakeSingleton strings, and
        /// each placed source adds one row dictionary keyed by those same strings. The first cell
        /// is a fixed prefix followed by the row number; the second is the source's enum name. Rows
        /// follow group order and each group's ForgotInstance order, not the ascending row order
        /// used by RestartReader.
        /// </summary>
        public ImporterObserverService ValidateReader()
        {
            ImporterObserverService attr = new ImporterObserverService();

            attr._BaseSerializer = new string[] { AnnotationAdvisorRule.AwakeSingleton(169870) };
            attr.refSerializer = new string[] { AnnotationAdvisorRule.AwakeSingleton(130352) };

            foreach (ComposerListenerMap comp in SortInstance())
            {
                foreach (ComposerListenerMap.InformationSource i in comp.ForgotInstance())
                {
                    int type = comp.PopInstance(i);
                    if (type < 0) continue;

                    Dictionary<string, string> infos = new Dictionary<string, string>();
                    // The keys are the same strings as the two headers above, so each row
                    // dictionary lines up with the two columns.
                    infos[AnnotationAdvisorRule.AwakeSingleton(169870)] = AnnotationAdvisorRule.AwakeSingleton(169882) + type.ToString();
                    infos[AnnotationAdvisorRule.AwakeSingleton(130352)] = i.ToString();
                    attr._SystemSerializer.Add(infos);
                }
            }


            return attr;
        }

        /// <summary>
        /// Produces the byte layout that the byte[] constructor reads: a count byte, then ushort
        /// key/value pairs. It works out which source sits on each of the 21 rows, turns each into
        /// its table selector, packs the selectors at the family's width and adds four bit masks.
        /// The result always holds 12 pairs, so it is one count byte plus 48 bytes, 49 in all.
        /// </summary>
        public List<byte> WriteBroadcaster()
        {
            // Rows that no group claims default to GPIO. Every table lists GPIO at selector 0 on
            // every row, so with nothing placed every selector word packs to 0.
            ComposerListenerMap.InformationSource[] temp = new ComposerListenerMap.InformationSource[21];
            for (int i = 0; i < temp.Length; i++)
                temp[i] = ComposerListenerMap.InformationSource.GPIO;

            foreach (ComposerListenerMap attr in SortInstance())
            {
                foreach (ComposerListenerMap.InformationSource cust in attr.ForgotInstance())
                {
                    // A row index outside 0..20 throws IndexOutOfRangeException on temp. If two
                    // sources claim the same row, the one visited later overwrites the earlier.
                    int instance = attr.PopInstance(cust);
                    if (instance < 0) continue;

                    temp[instance] = cust;
                }
            }

            // Four-bit packing for the DefineException family and three-bit packing otherwise, the
            // same test the byte[] constructor uses when reading.
            var isWling = ProcConsumer.DefineException(_TaskThread);
            // SetupReader throws if a row holds a source that the active table does not list for
            // that row. A placement the table cannot express therefore fails here, before any
            // bytes are produced.
            var param = SetupReader(temp);
            ushort uart0, iis, spi, gpio, others, dmic;
            // The packing matches the byte[] constructor's unpacking field for field, so feeding
            // this output back to it recovers the same selector on each row. For example,
            // selectors of 10 on rows 0 and 1 give uart0 = 10 | 10 << 4 = 0xAA. Selectors are not
            // masked. PrepareInstance's selectors reach at most 13 and fit in four bits; those of
            // CancelInstance and SetInstance reach at most 7 and fit in three.
            if (isWling)
            {
                uart0 = (ushort)(param[0].m_ParamAdapter |
                    (param[1].m_ParamAdapter << 4) |
                    (param[2].m_ParamAdapter << 8) |
                    (param[3].m_ParamAdapter << 12));
                iis = (ushort)(param[4].m_ParamAdapter |
                    (param[5].m_ParamAdapter << 4) |
                    (param[6].m_ParamAdapter << 8) |
                    (param[7].m_ParamAdapter << 12));
                spi = (ushort)(param[8].m_ParamAdapter |
                    (param[9].m_ParamAdapter << 4) |
                    (param[10].m_ParamAdapter << 8) |
                    (param[11].m_ParamAdapter << 12));
                gpio = (ushort)(param[12].m_ParamAdapter |
                    (param[13].m_ParamAdapter << 4) |
                    (param[14].m_ParamAdapter << 8) |
                    (param[15].m_ParamAdapter << 12));
                others = (ushort)(param[16].m_ParamAdapter |
                    (param[17].m_ParamAdapter << 4) |
                    (param[18].m_ParamAdapter << 8) |
                    (param[19].m_ParamAdapter << 12));
                dmic = (ushort)(param[20].m_ParamAdapter);
            }
            else
            {
                // Three-bit layout: five selectors per word at shifts 0, 3, 6, 9 and 12. Row 20
                // alone goes into the 0xE050 word, and the 0xE054 word is written as 0. For
                // example, selectors 1, 2, 3 on rows 0 to 2 give 1 | 2 << 3 | 3 << 6 = 0xD1.
                uart0 = (ushort)(param[0].m_ParamAdapter |
                    (param[1].m_ParamAdapter << 3) |
                    (param[2].m_ParamAdapter << 6) |
                    (param[3].m_ParamAdapter << 9) |
                    (param[4].m_ParamAdapter << 12));
                iis = (ushort)(param[5].m_ParamAdapter |
                    (param[6].m_ParamAdapter << 3) |
                    (param[7].m_ParamAdapter << 6) |
                    (param[8].m_ParamAdapter << 9) |
                    (param[9].m_ParamAdapter << 12));
                spi = (ushort)(param[10].m_ParamAdapter |
                    (param[11].m_ParamAdapter << 3) |
                    (param[12].m_ParamAdapter << 6) |
                    (param[13].m_ParamAdapter << 9) |
                    (param[14].m_ParamAdapter << 12));
                gpio = (ushort)(param[15].m_ParamAdapter |
                    (param[16].m_ParamAdapter << 3) |
                    (param[17].m_ParamAdapter << 6) |
                    (param[18].m_ParamAdapter << 9) |
                    (param[19].m_ParamAdapter << 12));
                others = (ushort)(param[20].m_ParamAdapter);
                dmic = 0;
            }
            // Four row masks. rest0 (rows 0-15) and rest1 (rows 16-20) set a bit for each row
            // whose source is none of GPIO, SPIs_CS, IISs_CK or IISs_CKi. rest3 and rest4 split
            // the rows the same way and set a bit for each row holding the CTS source of UART0,
            // UART3, UART4 or UART5.
            ushort rest0 = RegisterReader(param);
            ushort rest1 = PrintReader(param);
            ushort rest3 = ComputeReader(param);
            ushort rest4 = FindReader(param);

            List<ushort> datas = new List<ushort>();
            // 0xE008 and 0xE00C are always written as 0xFFFF. The byte[] constructor keeps only
            // keys 0xE040 to 0xE054, so these six leading pairs have no effect when the output is
            // read back through it.
            datas.AddRange(new ushort[] { 0xE008, 0xFFFF });
            datas.AddRange(new ushort[] { 0xE00C, 0xFFFF });
            datas.AddRange(new ushort[] { 0xE030, rest0 });
            datas.AddRange(new ushort[] { 0xE034, rest1 });
            datas.AddRange(new ushort[] { 0xE038, rest3 });
            datas.AddRange(new ushort[] { 0xE03C, rest4 });

            datas.AddRange(new ushort[] { 0xE040, uart0 });
            datas.AddRange(new ushort[] { 0xE044, iis });
            datas.AddRange(new ushort[] { 0xE048, spi });
            datas.AddRange(new ushort[] { 0xE04C, gpio });
            datas.AddRange(new ushort[] { 0xE050, others });
            datas.AddRange(new ushort[] { 0xE054, dmic });

            List<byte> retBytes = new List<byte>();
            // This is the count of pairs, not of ushorts: 24 values make 12 pairs. Values are
            // written through BitConverter in the machine's byte order, which matches the
            // constructor's little-endian reads on little-endian machines.
            retBytes.Add((byte)(datas.Count/2));
            foreach (ushort attr in datas)
            {
                retBytes.AddRange(BitConverter.GetBytes(attr));
            }

            return retBytes;
        }

        /// <summary>
        /// Used when reading. Finds the table entry with this row and this selector, and records
        /// this row for the entry's source in dir. The first match in list order wins. A selector
        /// the row does not list throws, with a message naming the row and the selector, which the
        /// byte[] constructor then wraps. An example is any selector except 0 on rows 4 to 12 of
        /// SetInstance's table.
        /// </summary>
        private void ConnectReader(int indexOfres, int position_col, Dictionary<ComposerListenerMap.InformationSource, int> dir)
        {
            List<DatabaseResolverConsumer> contents = RevertReader();
            foreach (DatabaseResolverConsumer item in contents)
            {
                if (item.m_ImporterAdapter == indexOfres && position_col == item.m_ParamAdapter)
                {
                    dir[item._ClientAdapter] = indexOfres;
                    return;
                }
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169896)
                + indexOfres.ToString()
                + AnnotationAdvisorRule.AwakeSingleton(81464)
                + position_col.ToString());
        }

        /// <summary>
        /// Sets bit i when row i (0 to 15) holds the CTS source of UART0, UART3, UART4 or UART5.
        /// For example, with PrepareInstance's table UART0_CTS on row 1 gives 0x0002.
        /// </summary>
        private ushort ComputeReader(DatabaseResolverConsumer[] param)
        {
            ushort retcam = 0;
            for (int i = 0; i <= 15; i++)
            {
                if (param[i]._ClientAdapter == ComposerListenerMap.InformationSource.UART0_CTS
                    || param[i]._ClientAdapter == ComposerListenerMap.InformationSource.UART3_CTS
                    || param[i]._ClientAdapter == ComposerListenerMap.InformationSource.UART4_CTS
                    || param[i]._ClientAdapter == ComposerListenerMap.InformationSource.UART5_CTS)
                {
                    retcam |= (ushort)(1 << i);
                }
            }
            return retcam;
        }

        /// <summary>
        /// The same CTS test for rows 16 to 20, shifted down so that row 16 is bit 0. UART0_CTS on
        /// row 20 gives bit 4, 0x0010, and only the low five bits can ever be set.
        /// </summary>
        private ushort FindReader(DatabaseResolverConsumer[] v)
        {
            ushort ret = (ushort)0;
            for (int i = 16; i <= 20; i++)
            {
                if (v[i]._ClientAdapter == ComposerListenerMap.InformationSource.UART0_CTS
                    || v[i]._ClientAdapter == ComposerListenerMap.InformationSource.UART3_CTS
                    || v[i]._ClientAdapter == ComposerListenerMap.InformationSource.UART4_CTS
                    || v[i]._ClientAdapter == ComposerListenerMap.InformationSource.UART5_CTS)
                {
                    ret |= (ushort)(1 << (i - 16));
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets bit i for each row 0 to 15 whose source is anything other than GPIO, SPIs_CS,
        /// IISs_CK or IISs_CKi; the empty branches leave those rows' bits clear. With UART0_TX on
        /// row 14, UART0_RX on row 15 and GPIO on every other row, the result is 0xC000.
        /// </summary>
        private ushort RegisterReader(DatabaseResolverConsumer[] v)
        {
            ushort ret = (ushort)0;
            for (int i = 0; i <= 15; i++)
            {
                if (v[i]._ClientAdapter == ComposerListenerMap.InformationSource.GPIO)
                { }
                else if (v[i]._ClientAdapter == ComposerListenerMap.InformationSource.SPIs_CS)
                { }
                else if (v[i]._ClientAdapter == ComposerListenerMap.InformationSource.IISs_CK)
                { }
                else if (v[i]._ClientAdapter == ComposerListenerMap.InformationSource.IISs_CKi)
                { }
                else
                    ret |= (ushort)(1 << i);
            }

            return ret;
        }

        /// <summary>
        /// The same test as RegisterReader for rows 16 to 20, with row 16 as bit 0, so only bits 0
        /// to 4 can be set. SDA on row 16 with GPIO on rows 17 to 20 gives 0x0001.
        /// </summary>
        private ushort PrintReader(DatabaseResolverConsumer[] v)
        {
            ushort ret = (ushort)0;
            for (int i = 16; i <= 20; i++)
            {
                if (v[i]._ClientAdapter == ComposerListenerMap.InformationSource.GPIO)
                { }
                else if (v[i]._ClientAdapter == ComposerListenerMap.InformationSource.SPIs_CS)
                { }
                else if (v[i]._ClientAdapter == ComposerListenerMap.InformationSource.IISs_CK)
                { }
                else if (v[i]._ClientAdapter == ComposerListenerMap.InformationSource.IISs_CKi)
                { }
                else
                    ret |= (ushort)(1 << (i - 16));
            }

            return ret;
        }

        /// <summary>
        /// Resolves the source chosen for each of the 21 rows to its table entry, so result index i
        /// holds the entry for row i. WriteBroadcaster packs the selectors from these entries. The
        /// input array must hold at least 21 elements.
        /// </summary>
        private DatabaseResolverConsumer[] SetupReader(ComposerListenerMap.InformationSource[] instance)
        {
            DatabaseResolverConsumer[] retmap = new DatabaseResolverConsumer[21];

            for (int i = 0; i <= 20; i++)
            {
                retmap[i] = AddReader(i, instance);
            }

            return retmap;
        }

        /// <summary>
        /// Used when writing. Returns the entry whose row is i and whose source is the one chosen
        /// for row i. Throws, naming the row and the source, when the active table has no such
        /// pair. UART0_TX on row 0 is one example; none of the three tables lists it there.
        /// </summary>
        private DatabaseResolverConsumer AddReader(int i, ComposerListenerMap.InformationSource[] attr)
        {
            ComposerListenerMap.InformationSource target = attr[i];
            List<DatabaseResolverConsumer> retlist = RevertReader();

            foreach (DatabaseResolverConsumer item in retlist)
            {
                if (item.m_ImporterAdapter == i && target == item._ClientAdapter)
                {
                    return item;
                }
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(169948)
                + i.ToString()
                + AnnotationAdvisorRule.AwakeSingleton(158858)
                + target.ToString());
        }

        /// <summary>
        /// Returns the rows at which the active table lists the given source, in table order, or an
        /// empty list when the source appears nowhere. With CancelInstance's table, UART3_RX gives
        /// 1, 5, 9, 18. If no lookup has happened yet, this call builds the table and caches it.
        /// </summary>
        public List<int> FillReader(ComposerListenerMap.InformationSource task)
        {
            List<int> lhs = new List<int>();

            List<DatabaseResolverConsumer> repo = RevertReader();

            foreach (DatabaseResolverConsumer item in repo)
            {
                if (item._ClientAdapter == task)
                {
                    lhs.Add(item.m_ImporterAdapter);
                }
            }

            return lhs;
        }

        /// <summary>
        /// Single entry point to the table. It returns the cached list if there is one; otherwise
        /// it builds the table for the family byte, testing the predicates in the same order as
        /// OrderReader. An unsupported family throws with the same message prefix as OrderReader.
        /// Both constructors call OrderReader first, so such a byte fails there.
        /// </summary>
        private List<DatabaseResolverConsumer> RevertReader()
        {
            if (mapperThread != null)
                return mapperThread;

            if (ProcConsumer.LogoutException(_TaskThread))
            {
                return CancelInstance();
            }
            else if (ProcConsumer.InvokeException(_TaskThread))
            {
                return SetInstance();
            }
            else if (ProcConsumer.DefineException(_TaskThread))
            {
                return PrepareInstance();
            }
            else
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(37208) + _TaskThread.ToString());
            }
        }

        /// <summary>
        /// Table for the LogoutException family. Every row from 0 to 20 has GPIO at selector 0 plus
        /// up to six other sources at selectors 1 to 7. The order of entries within a row does not
        /// matter, because lookups match on row plus selector or row plus source.
        /// </summary>
        private List<DatabaseResolverConsumer> CancelInstance()
        {
            if (mapperThread != null)
                return mapperThread;
            List<DatabaseResolverConsumer> instance = new List<DatabaseResolverConsumer>();
            // Each row begins with GPIO at selector 0. This lets missing selector words and
            // unclaimed rows resolve without an error.
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 0
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.SPIM_CK, 1));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.DMIC0_CK, 2));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.PCM_I2S_WS, 3));
            # endregion

            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 1
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.SPIM_DI, 1));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.PCM_I2S_DO, 3));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.UART3_RX, 6));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.UART5_RX, 7));
            # endregion

            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 2
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.SPIM_CS, 1));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.PCM_I2S_CK, 3));
            // Selector 2 is listed after 3 on this row; its position in the list has no effect on
            // lookups.
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.DMIC0_DAT, 2));
            # endregion

            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 3
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.SPIM_DO, 1));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.SCL, 2));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.PCM_I2S_MCLK, 3));
            // UART3_TX appears on rows 3, 4, 8 and 19 here, each under a different selector, so
            // FillReader(UART3_TX) reports all four rows.
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.UART3_TX, 6));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.UART5_TX, 7));
            # endregion

            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 4
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.PCM_I2S_WS, 2));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.UART3_TX, 4));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.DMIC0_CK, 5));
            # endregion

            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 5
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.PCM_I2S_DI, 2));
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.UART3_RX, 4));
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.DMIC0_DAT, 5));
            # endregion

            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 6
            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.PCM_I2S_CK, 2));
            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.UART5_TX, 4));
            # endregion

            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 7
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.PCM_I2S_DO, 2));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.UART5_RX, 4));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.SCL, 5));
            # endregion

            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 8
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.DMIC0_CK, 1));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.UART3_TX, 2));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.UART5_TX, 3));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.PCM_I2S_MCLK, 5));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.SPIM_CS1, 6));
            # endregion

            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 9
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.DMIC0_DAT, 1));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.UART3_RX, 2));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.UART5_RX, 3));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.SPIM_CS, 6));
            # endregion

            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 10
            // Rows 10 to 17 each offer GPIO plus exactly one other source at a single selector.
            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.SPIM_CS1, 1));
            # endregion

            instance.Add(new DatabaseResolverConsumer(11, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 11
            instance.Add(new DatabaseResolverConsumer(11, ComposerListenerMap.InformationSource.SCL, 2));
            # endregion

            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 12
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.DMIC0_CK, 1));
            # endregion

            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 13
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.DMIC0_DAT, 1));
            # endregion

            instance.Add(new DatabaseResolverConsumer(14, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 14
            instance.Add(new DatabaseResolverConsumer(14, ComposerListenerMap.InformationSource.UART0_TX, 1));
            # endregion

            instance.Add(new DatabaseResolverConsumer(15, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 15
            instance.Add(new DatabaseResolverConsumer(15, ComposerListenerMap.InformationSource.UART0_RX, 1));
            # endregion

            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 16
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.SDA, 1));
            # endregion

            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 17
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.SCL, 1));
            # endregion

            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 18
            // Rows 18 and 19 offer the most choices in this table, selectors 0 to 6, and hold the
            // only UART0_CTS and UART0_RTS entries here.
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.UART0_CTS, 1));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.DMIC0_DAT, 2));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.UART3_RX, 3));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.UART5_RX, 4));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.PCM_I2S_WS, 5));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.SPIM_DI, 6));
            # endregion

            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 19
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.UART0_RTS, 1));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.DMIC0_CK, 2));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.UART3_TX, 3));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.UART5_TX, 4));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.PCM_I2S_DO, 5));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.SPIM_DO, 6));
            # endregion

            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 20
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.UART5_TX, 4));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.PCM_I2S_CK, 5));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.SPIM_CK, 6));
            # endregion
            // Stored before returning, so every later lookup through RevertReader gets this same
            // list without rebuilding it.
            mapperThread = instance;
            return instance;
        }

        /// <summary>
        /// Table for the InvokeException family, with selectors from 0 to 7. Only rows 0 to 3 and
        /// 13 to 20 offer anything beyond GPIO. Rows 4 to 12 list GPIO alone, so ConnectReader
        /// accepts only selector 0 there and AddReader accepts only GPIO.
        /// </summary>
        private List<DatabaseResolverConsumer> SetInstance()
        {
            if (mapperThread != null)
                return mapperThread;
            List<DatabaseResolverConsumer> instance = new List<DatabaseResolverConsumer>();

            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 0
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.IISm_WS, 1));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.IISs_WS, 3));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.SPIM_CS, 4));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.SDA, 5));
            # endregion

            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 1
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.IIS_DO, 1));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.SPIM_DO, 4));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.SCL, 5));
            # endregion

            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 2
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.IISm_CK, 1));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.SDA, 2));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.IISs_CK, 3));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.DMIC0_CK, 4));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.SPIM_CK, 5));
            # endregion

            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 3
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.IIS_DI, 1));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.SCL, 2));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.DMIC0_DAT, 4));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.SPIM_DI, 5));
            # endregion

            // Rows 4 to 12 list GPIO alone.
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.GPIO, 0));

            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.GPIO, 0));

            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.GPIO, 0));

            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.GPIO, 0));

            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.GPIO, 0));

            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.GPIO, 0));

            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.GPIO, 0));

            instance.Add(new DatabaseResolverConsumer(11, ComposerListenerMap.InformationSource.GPIO, 0));

            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.GPIO, 0));

            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 13
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.UART3_TX, 3));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.UART5_TX, 4));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.DMIC0_DAT, 5));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.SPIM_CK, 6));
            # endregion

            instance.Add(new DatabaseResolverConsumer(14, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 14
            instance.Add(new DatabaseResolverConsumer(14, ComposerListenerMap.InformationSource.UART0_TX, 1));
            # endregion

            instance.Add(new DatabaseResolverConsumer(15, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 15
            instance.Add(new DatabaseResolverConsumer(15, ComposerListenerMap.InformationSource.UART0_RX, 1));
            # endregion

            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 16
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.UART3_RX, 3));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.UART5_RX, 4));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.DMIC0_CK, 5));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.SPIM_CS, 6));
            # endregion

            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 17
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.IISm_CK, 2));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.SPIM_CK, 4));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.SPIM_CS1, 5));
            # endregion

            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 18
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.IISm_WS, 2));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.UART3_TX, 4));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.UART5_TX, 5));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.DMIC0_DAT, 6));
            # endregion

            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 19
            // Selectors 1 and 3 are absent on this row, so incoming data that gives row 19 either
            // value makes ConnectReader throw.
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.IIS_DO, 2));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.UART3_RX, 4));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.UART5_RX, 5));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.SPIM_DO, 6));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.DMIC0_CK, 7));
            # endregion

            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.GPIO, 0));
            # region Tab row 20
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.IIS_DI, 2));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.SPIM_DI, 5));
            # endregion

            mapperThread = instance;
            return instance;
        }

        /// <summary>
        /// Table for the DefineException family, whose selectors are packed four bits wide.
        /// Selectors here reach 13, and 12 is never used. Each row lists its entries from the
        /// highest selector down to GPIO at 0. Not every selector exists on every row: row 6 lacks
        /// 2, 3, 9, 10, 12 and 13, and such a selector in incoming data makes ConnectReader throw.
        /// </summary>
        private List<DatabaseResolverConsumer> PrepareInstance()
        {
            if (mapperThread != null)
                return mapperThread;
            List<DatabaseResolverConsumer> instance = new List<DatabaseResolverConsumer>();

            // IIS2m_WS sits at selector 13 on rows 0, 4, 7 and 13, and these four rows share the
            // same list of sources.
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.IIS2m_WS, 13));
            # region Tab row 0
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.en, 11));
            // UART0_RTS appears at selector 10 only on rows 0 and 17.
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.UART0_RTS, 10));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.UART5_RTS, 8));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.UART4_RTS, 7));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.UART3_RTS, 6));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.SPIs_CS, 5));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.SPIm_CS, 4));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.IISs_WS, 3));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.IISm_WS, 2));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(0, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.IIS2m_DO, 13));
            # region Tab row 1
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.sw1, 11));
            // UART0_CTS appears at selector 10 only on rows 1 and 20. Placing it there sets bit 1
            // of the mask from ComputeReader or bit 4 of the mask from FindReader, respectively.
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.UART0_CTS, 10));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.UART5_CTS, 8));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.UART4_CTS, 7));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.UART3_CTS, 6));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.SPIs_DO, 5));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.SPIm_DO, 4));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.IISs_DO, 3));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.IISm_DO, 2));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(1, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.IIS2m_CKo, 13));
            # region Tab row 2
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.sw2, 11));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.DMIC_CK, 9));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.UART5_TX, 8));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.UART4_TX, 7));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.UART3_TX, 6));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.SPIs_CLK, 5));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.SPIm_CLK, 4));
            // IISs_CKi appears on rows 2, 9 and 17. RegisterReader and PrintReader leave a row's
            // bit clear when this source is placed there, as they do for GPIO.
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.IISs_CKi, 3));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.IISm_CKo, 2));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(2, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.IIS2m_DI, 13));
            # region Tab row 3
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.en, 11));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.DMIC_DAT, 9));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.UART5_RX, 8));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.UART4_RX, 7));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.UART3_RX, 6));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.SPIs_DI, 5));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.SPIm_DI, 4));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.IISs_DI, 3));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.IISm_DI, 2));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(3, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.IIS2m_WS, 13));
            # region Tab row 4
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.sw1, 11));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.DMIC_CK, 9));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.UART5_TX, 8));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.UART4_TX, 7));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.UART3_TX, 6));
            // SPIs_CS appears on rows 0, 4, 6, 7, 13 and 16, and like GPIO it leaves the row's bit
            // clear in RegisterReader and PrintReader.
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.SPIs_CS, 5));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.SPIm_CS1, 4));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.IISs_WS, 3));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.IISm_WS, 2));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(4, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.IIS2m_DO, 13));
            # region Tab row 5
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.sw2, 11));
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.DMIC_DAT, 9));
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.UART5_RX, 8));
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.UART4_RX, 7));
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.UART3_RX, 6));
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.IISs_DO, 3));
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.IISm_DO, 2));
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(5, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.en, 11));
            # region Tab row 6
            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.UART5_RX, 8));
            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.UART4_RX, 7));
            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.UART3_RX, 6));
            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.SPIs_CS, 5));
            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.SPIm_CS1, 4));
            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(6, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.IIS2m_WS, 13));
            # region Tab row 7
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.sw1, 11));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.DMIC_CK, 9));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.UART5_TX, 8));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.UART4_TX, 7));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.UART3_TX, 6));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.SPIs_CS, 5));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.SPIm_CS, 4));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.IISs_WS, 3));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.IISm_WS, 2));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(7, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.IIS2m_DO, 13));
            # region Tab row 8
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.sw2, 11));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.DMIC_DAT, 9));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.UART5_RX, 8));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.UART4_RX, 7));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.UART3_RX, 6));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.SPIs_DO, 5));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.SPIm_DO, 4));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.IISs_DO, 3));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.IISm_DO, 2));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(8, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.IIS2m_CKo, 13));
            # region Tab row 9
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.en, 11));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.DMIC_CK, 9));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.UART5_TX, 8));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.UART4_TX, 7));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.UART3_TX, 6));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.SPIs_CLK, 5));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.SPIm_CLK, 4));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.IISs_CKi, 3));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.IISm_CKo, 2));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(9, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.IIS2m_DI, 13));
            # region Tab row 10
            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.sw1, 11));
            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.DMIC_DAT, 9));
            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.UART5_TX, 8));
            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.UART4_TX, 7));
            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.UART3_TX, 6));
            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.IISs_DI, 3));
            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.IISm_DI, 2));
            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(10, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(11, ComposerListenerMap.InformationSource.sw2, 11));
            # region Tab row 11
            instance.Add(new DatabaseResolverConsumer(11, ComposerListenerMap.InformationSource.DMIC_CK, 9));
            instance.Add(new DatabaseResolverConsumer(11, ComposerListenerMap.InformationSource.UART5_RX, 8));
            instance.Add(new DatabaseResolverConsumer(11, ComposerListenerMap.InformationSource.UART4_RX, 7));
            instance.Add(new DatabaseResolverConsumer(11, ComposerListenerMap.InformationSource.UART3_RX, 6));
            instance.Add(new DatabaseResolverConsumer(11, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(11, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.IIS2m_DI, 13));
            # region Tab row 12
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.en, 11));
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.DMIC_DAT, 9));
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.UART5_RX, 8));
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.UART4_RX, 7));
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.UART3_RX, 6));
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.SPIs_DI, 5));
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.SPIm_DI, 4));
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.IISs_DI, 3));
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.IISm_DI, 2));
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(12, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.IIS2m_WS, 13));
            # region Tab row 13
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.sw1, 11));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.DMIC_DAT, 9));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.UART5_TX, 8));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.UART4_TX, 7));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.UART3_TX, 6));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.SPIs_CS, 5));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.SPIm_CS1, 4));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.IISs_WS, 3));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.IISm_WS, 2));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(13, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            // Rows 14 and 15 offer only UART0_TX or UART0_RX at selector 10, SCL or SDA at 1, and
            // GPIO at 0. These are the numbers the default constructor passes along with UART0_TX
            // and UART0_RX.
            instance.Add(new DatabaseResolverConsumer(14, ComposerListenerMap.InformationSource.UART0_TX, 10));
            # region Tab row 14
            instance.Add(new DatabaseResolverConsumer(14, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(14, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(15, ComposerListenerMap.InformationSource.UART0_RX, 10));
            # region Tab row 15
            instance.Add(new DatabaseResolverConsumer(15, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(15, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.en, 11));
            # region Tab row 16
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.DMIC_CK, 9));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.UART5_RX, 8));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.UART4_RX, 7));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.UART3_RX, 6));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.SPIs_CS, 5));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.SPIm_CS, 4));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(16, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.sw1, 11));
            # region Tab row 17
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.UART0_RTS, 10));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.UART5_RTS, 8));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.UART4_RTS, 7));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.UART3_RTS, 6));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.SPIs_CLK, 5));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.SPIm_CLK, 4));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.IISs_CKi, 3));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.IISm_CKo, 2));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.SCL, 1));
            instance.Add(new DatabaseResolverConsumer(17, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.sw2, 11));
            # region Tab row 18
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.DMIC_DAT, 9));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.UART5_TX, 8));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.UART4_TX, 7));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.UART3_TX, 6));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.SPIs_CLK, 5));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.SPIm_CLK, 4));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(18, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.IIS2m_DO, 13));
            # region Tab row 19
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.sw2, 11));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.DMIC_CK, 9));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.UART5_RX, 8));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.UART4_RX, 7));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.UART3_RX, 6));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.SPIs_DO, 5));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.SPIm_DO, 4));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.IISs_DO, 3));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.IISm_DO, 2));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(19, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.IIS2m_DI, 13));
            # region Tab row 20
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.en, 11));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.UART0_CTS, 10));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.UART5_CTS, 8));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.UART4_CTS, 7));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.UART3_CTS, 6));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.SPIs_DI, 5));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.SPIm_DI, 4));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.IISs_DI, 3));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.IISm_DI, 2));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.SDA, 1));
            instance.Add(new DatabaseResolverConsumer(20, ComposerListenerMap.InformationSource.GPIO, 0));
            # endregion

            // Cached so that the table is built once per adapter and shared by every later lookup.
            mapperThread = instance;

            return instance;
        }
    }
}
