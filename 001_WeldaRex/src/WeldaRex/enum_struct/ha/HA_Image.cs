/*
 * Reads, edits and writes a binary image made of a header, a directory of 32 offset and length
 * entries, and up to ten sections, each wrapping one parameter model. Loading goes through
 * SortObject, which reads the header and directory, copies each non-empty entry's bytes and hands
 * them to the matching nested class's static parser. Saving goes the other way: PopObject or
 * DeleteObject serialize sections into the shared directory object, lay their bytes out after it
 * and recompute the entries, then toImageData or CustomizeObject put the header in front.
 * PageFlagValuePage bits name the sections in both the bit-set constructor and RevertRules, and
 * WriteObject carries parameters over from a newer image.
 */
using WeldaRex.enum_struct.ha.HA_FDSG;
using System;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using WeldaRex.Consumers;
using LantaDex.Composer;
using WeldaRex.Rules;
using WeldaRex.Pools;
using WeldaRex.Resolver;
using LantaDex.Authentication;
using LantaDex.Objects;
using LantaDex.Adapter;
using LantaDex.Models;

namespace WeldaRex.enum_struct.ha
{
    /// <summary>
    /// A null section field means that section is absent. The constructors leave it null when its
    /// bits are not requested, SortObject leaves it null when the image has no bytes for it, and
    /// every accessor below throws instead of returning null. The two leading bytes of each section
    /// read from an image are kept in the section object and written back unchanged on save.
    /// </summary>
    public class HA_Image
    {
        /// <summary>
        /// Filled once by the static constructor with five strings from AwakeSingleton. As a public
        /// static array, its contents are shared by every instance and can be replaced from
        /// outside.
        /// </summary>
        public static string[] _releaseVer;

        /// <summary>
        /// Replaced as a whole by SortObject. WriteObject and SetObject change only its version,
        /// through code_header.changeImageVersion, and the packing methods place it before the
        /// directory and sections.
        /// </summary>
        public img_header_data_t _header;
        /// <summary>
        /// The directory is both the result of parsing and the scratch area for writing. PopObject
        /// and DeleteObject clear all 32 entries and refill them on every call, so after a save its
        /// entries describe the bytes just produced.
        /// </summary>
        private BridgeState _ConfigurationPage;
        /// <summary>
        /// Flag bit STATEMAPPER, directory slot _NAME. It wraps the HA_DSPParameter_Table whose
        /// version field drives WriteObject and the proxy default in SortObject.
        /// </summary>
        private ProcState _PrototypePage;
        /// <summary>
        /// Flag bit WRAPPERRESOLVER, slot _BUFFER. Its HA_APParameter policy page is where
        /// PatchObject copies migrated fields.
        /// </summary>
        private ValThreadWrapper _WriterPage;
        /// <summary>
        /// Flag bit DEFINITIONPROPERTY, slot _INTERPRETER. It wraps the MEQ table, which is stored
        /// as fixed-width elements.
        /// </summary>
        private ReaderAnnotationStub _RecordPage;
        /// <summary>
        /// Flag bit GROUPCONTEXT, slot _FILTER. It wraps the WDRC table, which is stored as
        /// fixed-width elements.
        /// </summary>
        private CustomerAdapter codePage;
        /// <summary>
        /// Flag bit ERROREXTENSION, slot _VISITOR_INTERPRETER. It wraps an AnnotationDatabasePool
        /// and is the one section beyond the core four that DeleteObject requires.
        /// </summary>
        private ListenerResolverConsumer proxyPage;
        /// <summary>
        /// Flag bit READERFIELD, slot _RESOLVER. It is created and written only together with
        /// m_ExporterPage.
        /// </summary>
        private MappingListenerMap invocationPage;
        /// <summary>
        /// Flag bit PARAMORIGIN, slot _VISITOR_OBJECT. It wraps a SerializerThread.
        /// </summary>
        private MerchantCustomerObject m_ExporterPage;
        /// <summary>
        /// Flag bit MESSAGEPAGE, slot _LOCKER. It wraps a ContainerCustomerObject.
        /// </summary>
        private ConfigListenerMap importerPage;
        /// <summary>
        /// Flag bit MESSAGEMAPPER, slot _NAMES. It wraps a ServiceRoleAuth.
        /// </summary>
        private BroadcasterAdapter _ClientPage;
        /// <summary>
        /// Flag bit PARAMERRORS, slot _PARAM_ERROR. It wraps an EARZEN_DSPParameter, and
        /// CreateObject can also create it later.
        /// </summary>
        private AccountAdapter m_ParamPage;

        static HA_Image()
        {
            InvocationVisitorResolver.PopFilter();
            // Each entry comes from AwakeSingleton with a fixed argument. A static constructor
            // runs once, before the class is first used, so every instance sees the same five
            // values.
            _releaseVer = new string[] {
                AnnotationAdvisorRule.AwakeSingleton(82388),
                AnnotationAdvisorRule.AwakeSingleton(78792),
                AnnotationAdvisorRule.AwakeSingleton(49064),
                AnnotationAdvisorRule.AwakeSingleton(82394),
                AnnotationAdvisorRule.AwakeSingleton(82382)
            };
        }

        /// <summary>
        /// Creates all ten sections with default models. RevertRules on a fresh instance therefore
        /// reports all ten bits, and both toImageData and CustomizeObject can serialize it without
        /// further setup.
        /// </summary>
        public HA_Image()
        {
            InvocationVisitorResolver.PopFilter();
            _header = new img_header_data_t();
            // The header starts from the toDefault template. The signature is then set to the
            // first two bytes of ImageSignature.CUST_2 read as a UInt16 in machine byte order,
            // which is the value SortObject and WriteObject require when reading.
            _header.code_header = fs_code_image_header_t.toDefault(AnnotationAdvisorRule.AwakeSingleton(36516));
            _header.code_header._image_signature = BitConverter.ToUInt16(ImageSignature.CUST_2, 0); ;
            // The bit-set constructor uses these same version bytes when neither message section
            // is requested.
            _header.code_header.changeImageVersion(new byte[] { 2, 200, 0, 0, 6, 0 });

            // The optional data holds one entry tagged 7 whose value is the four bytes of the int
            // 0. It is laid out against the _image_offset that toDefault left in the header.
            OptionalInformation b = new OptionalInformation();
            b.addData(7, BitConverter.GetBytes(0));
            _header.code_header._optional_data = b.toBytes((int)_header.code_header._image_offset, false);
            // An empty directory of 32 blank entries; offsets and lengths are filled only when the
            // image is written.
            _ConfigurationPage = new BridgeState();

            _PrototypePage = new ProcState();
            _WriterPage = new ValThreadWrapper();
            _RecordPage = new ReaderAnnotationStub();
            codePage = new CustomerAdapter();
            proxyPage = new ListenerResolverConsumer();
            invocationPage = new MappingListenerMap();
            m_ExporterPage = new MerchantCustomerObject();
            _ClientPage = new BroadcasterAdapter();
            importerPage = new ConfigListenerMap();
            m_ParamPage = new AccountAdapter();
            // Each section's first byte starts at 1. The serializers write it as the first byte of
            // the section, and the parsers read it back into the same field.
            _PrototypePage._IssuerAdapter = 1;
            _WriterPage.m_ObserverAdapter = 1;
            _RecordPage._PublisherAdapter = 1;
            codePage._ConsumerAdapter = 1;
            proxyPage.paramsAdapter = 1;
            invocationPage.m_ExceptionAdapter = 1;
            m_ExporterPage.parserAdapter = 1;
            importerPage.m_TagAdapter = 1;
            _ClientPage.watcherAdapter = 1;
            m_ParamPage.m_PropertyAdapter = 1;
            // Each section gets a freshly constructed model. The setters and accessor methods
            // below can replace these later.
            _PrototypePage.advisorAdapter = new HA_DSPParameter_Table();
            _WriterPage.m_SerializerAdapter = new HA_APParameter();
            _RecordPage._RoleAdapter = new HA_DSPParameter_MEQTable();
            codePage._AdapterAdapter = new HA_DSPParameter_WDRCTable();
            proxyPage.m_InfoAdapter = new AnnotationDatabasePool();
            invocationPage._InstanceAdapter = new ValuePage();
            m_ExporterPage._StatusAdapter = new SerializerThread();
            importerPage.m_SingletonAdapter = new ContainerCustomerObject();
            _ClientPage.predicateAdapter = new ServiceRoleAuth();
            m_ParamPage.m_ServerAdapter = new EARZEN_DSPParameter();
        }

        /// <summary>
        /// res_count is a bit set of PageFlagValuePage values rather than a count. Only the
        /// sections whose bits are present are created, and the rest stay null. RevertRules later
        /// reports the created sections, so a partial core or resolver group in res_count is not
        /// echoed back.
        /// </summary>
        public HA_Image(int res_count)
        {
            InvocationVisitorResolver.PopFilter();
            _header = new img_header_data_t();
            _header.code_header = fs_code_image_header_t.toDefault(AnnotationAdvisorRule.AwakeSingleton(36516));

            _header.code_header._image_signature = BitConverter.ToUInt16(ImageSignature.CUST_2, 0); ;

            // This reduces to a single test, because the second clause needs both message bits
            // anyway: the version bytes become 2,2,0,201,0,0 when MESSAGEPAGE or MESSAGEMAPPER is
            // set. Otherwise the default constructor's 2,200,0,0,6,0 applies; for example, a
            // res_count holding only PARAMERRORS takes the else branch.
            if (!((res_count & (int)PageFlagValuePage.MESSAGEPAGE) != (int)PageFlagValuePage.MESSAGEPAGE && (res_count & (int)PageFlagValuePage.MESSAGEMAPPER) != (int)PageFlagValuePage.MESSAGEMAPPER) || ((res_count & ((int)PageFlagValuePage.MESSAGEPAGE | (int)PageFlagValuePage.MESSAGEMAPPER | (int)PageFlagValuePage.PARAMERRORS)) == ((int)PageFlagValuePage.MESSAGEPAGE | (int)PageFlagValuePage.MESSAGEMAPPER | (int)PageFlagValuePage.PARAMERRORS)))
            {
                _header.code_header.changeImageVersion(new byte[] { 2, 2, 0, 201, 0, 0 });
            }
            else
            {
                _header.code_header.changeImageVersion(new byte[] { 2, 200, 0, 0, 6, 0 });
            }

            // Same optional data as the default constructor: one entry tagged 7 holding four zero
            // bytes, laid out against _image_offset.
            OptionalInformation b = new OptionalInformation();
            b.addData(7, BitConverter.GetBytes(0));
            _header.code_header._optional_data = b.toBytes((int)_header.code_header._image_offset, false);
            _ConfigurationPage = new BridgeState();
            // The four core sections are created only as a group, so STATEMAPPER, WRAPPERRESOLVER,
            // DEFINITIONPROPERTY and GROUPCONTEXT must all be set. With three of the four bits
            // none of them is created, and the DSP and AP accessors will throw.
            if ((res_count & ((int)PageFlagValuePage.STATEMAPPER | (int)PageFlagValuePage.WRAPPERRESOLVER | (int)PageFlagValuePage.DEFINITIONPROPERTY | (int)PageFlagValuePage.GROUPCONTEXT)) == ((int)PageFlagValuePage.STATEMAPPER | (int)PageFlagValuePage.WRAPPERRESOLVER | (int)PageFlagValuePage.DEFINITIONPROPERTY | (int)PageFlagValuePage.GROUPCONTEXT))
            {
                _PrototypePage = new ProcState();
                _WriterPage = new ValThreadWrapper();
                _RecordPage = new ReaderAnnotationStub();
                codePage = new CustomerAdapter();

                _PrototypePage._IssuerAdapter = 1;
                _WriterPage.m_ObserverAdapter = 1;
                _RecordPage._PublisherAdapter = 1;
                codePage._ConsumerAdapter = 1;
                _PrototypePage.advisorAdapter = new HA_DSPParameter_Table();
                _WriterPage.m_SerializerAdapter = new HA_APParameter();
                _RecordPage._RoleAdapter = new HA_DSPParameter_MEQTable();
                codePage._AdapterAdapter = new HA_DSPParameter_WDRCTable();
            }

            // ERROREXTENSION alone controls the proxy section. Without it, toImageData throws,
            // because DeleteObject requires proxyPage.
            if ((res_count & (int)PageFlagValuePage.ERROREXTENSION) == (int)PageFlagValuePage.ERROREXTENSION)
            {
                proxyPage = new ListenerResolverConsumer();
                proxyPage.paramsAdapter = 1;
                proxyPage.m_InfoAdapter = new AnnotationDatabasePool();
            }

            // READERFIELD and PARAMORIGIN must both be set; either bit alone leaves both sections
            // null.
            if ((res_count & ((int)PageFlagValuePage.READERFIELD | (int)PageFlagValuePage.PARAMORIGIN)) == ((int)PageFlagValuePage.READERFIELD | (int)PageFlagValuePage.PARAMORIGIN))
            {
                invocationPage = new MappingListenerMap();
                m_ExporterPage = new MerchantCustomerObject();

                invocationPage.m_ExceptionAdapter = 1;
                m_ExporterPage.parserAdapter = 1;
                invocationPage._InstanceAdapter = new ValuePage();
                m_ExporterPage._StatusAdapter = new SerializerThread();
            }

            // A single bit creates this section, and the same bit also selects the 2,2,0,201,0,0
            // version above.
            if ((res_count & (int)PageFlagValuePage.MESSAGEPAGE) == (int)PageFlagValuePage.MESSAGEPAGE)
            {
                importerPage = new ConfigListenerMap();

                importerPage.m_TagAdapter = 1;
                importerPage.m_SingletonAdapter = new ContainerCustomerObject();
            }

            // Like MESSAGEPAGE, this bit both creates its section and selects the 2,2,0,201,0,0
            // version.
            if ((res_count & (int)PageFlagValuePage.MESSAGEMAPPER) == (int)PageFlagValuePage.MESSAGEMAPPER)
            {
                _ClientPage = new BroadcasterAdapter();

                _ClientPage.watcherAdapter = 1;
                _ClientPage.predicateAdapter = new ServiceRoleAuth();
            }

            // PARAMERRORS alone creates this section, with the same defaults that CreateObject
            // uses.
            if ((res_count & (int)PageFlagValuePage.PARAMERRORS) == (int)PageFlagValuePage.PARAMERRORS)
            {
                m_ParamPage = new AccountAdapter();
                m_ParamPage.m_PropertyAdapter = 1;
                m_ParamPage.m_ServerAdapter = new EARZEN_DSPParameter();
            }
        }

        /// <summary>
        /// Builds the bit set from whichever section fields are non-null, one bit per field.
        /// CustomizeObject uses it when no bits are given. PopObject writes the core group and the
        /// resolver pair only when all their bits are set, so a loaded image holding _PrototypePage
        /// but no codePage gives a bit set whose core sections are all left out of the output.
        /// </summary>
        public int RevertRules()
        {
            int b = 0;
            if (_PrototypePage != null) b |= (int)PageFlagValuePage.STATEMAPPER;
            if (_WriterPage != null) b |= (int)PageFlagValuePage.WRAPPERRESOLVER;
            if (codePage != null) b |= (int)PageFlagValuePage.GROUPCONTEXT;
            if (_RecordPage != null) b |= (int)PageFlagValuePage.DEFINITIONPROPERTY;
            if (proxyPage != null) b |= (int)PageFlagValuePage.ERROREXTENSION;
            if (invocationPage != null) b |= (int)PageFlagValuePage.READERFIELD;
            if (m_ExporterPage != null) b |= (int)PageFlagValuePage.PARAMORIGIN;
            if (importerPage != null) b |= (int)PageFlagValuePage.MESSAGEPAGE;
            if (_ClientPage != null) b |= (int)PageFlagValuePage.MESSAGEMAPPER;
            if (m_ParamPage != null) b |= (int)PageFlagValuePage.PARAMERRORS;
            return b;
        }

        /// <summary>
        /// Returns the header's version string. WriteObject splits it on '.' and writes it back
        /// through SetObject, so its fields are positions in that dotted form.
        /// </summary>
        public string CancelObject()
        {
            return _header.ToVersionString();
        }
        /// <summary>
        /// The string must pass VersionCheckUtil.getCodeVersion, or nothing is changed and an
        /// exception is thrown.
        /// </summary>
        public void SetObject(string info)
        {
            if (VersionCheckUtil.getCodeVersion(info) == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165564) + 6.ToString() + AnnotationAdvisorRule.AwakeSingleton(165622));

            // toCodeVersion yields the byte form that changeImageVersion takes, the same form the
            // constructors pass as literal arrays.
            byte[] data = VersionCheckUtil.toCodeVersion(info);
            _header.code_header.changeImageVersion(data);
        }



        /// <summary>
        /// Parses the image through SortObject. Sections with no bytes in asset stay null, so
        /// RevertRules tells which accessors will work.
        /// </summary>
        public HA_Image(byte[] asset)
        {
            InvocationVisitorResolver.PopFilter();
            SortObject(asset);
        }
        /// <summary>
        /// Gets or sets the table inside the _NAME section. Both directions throw while the section
        /// is absent, and setting never creates the section.
        /// </summary>
        public HA_DSPParameter_Table DSPParameter { get
        {
            if (_PrototypePage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165630));

            return _PrototypePage.advisorAdapter;
        }

        /// <summary>
        /// The assigned object is serialized as is by SelectRule. A null here makes toImageData
        /// and CustomizeObject throw.
        /// </summary>
        set
        {
            if (_PrototypePage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165630));

            _PrototypePage.advisorAdapter = value;
        } }
        /// <summary>
        /// Gets or sets the HA_APParameter of the _BUFFER section and throws while _WriterPage is
        /// null. WriteObject and PatchObject read and write this object's m_PolicyPage directly.
        /// </summary>
        public HA_APParameter APParameter { get
        {
            if (_WriterPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165682));

            return _WriterPage.m_SerializerAdapter;
        }

        set
        {
            if (_WriterPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165682));

            _WriterPage.m_SerializerAdapter = value;
        } }
        /// <summary>
        /// Gets or sets the MEQ table of the _INTERPRETER section. A replacement must serialize to
        /// a whole number of its elements, or AssetRule throws on save.
        /// </summary>
        public HA_DSPParameter_MEQTable DSPParameter_MEQTable { get
        {
            if (_RecordPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165734));

            return _RecordPage._RoleAdapter;
        }

        set
        {
            if (_RecordPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165734));

            _RecordPage._RoleAdapter = value;
        } }
        /// <summary>
        /// Gets or sets the WDRC table of the _FILTER section. A replacement's byte length must
        /// divide evenly by its number_of_element, or InvokeRule throws on save.
        /// </summary>
        public HA_DSPParameter_WDRCTable DSPParameter_WDRCTable { get
        {
            if (codePage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165776));

            return codePage._AdapterAdapter;
        }

        set
        {
            if (codePage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165776));

            codePage._AdapterAdapter = value;
        } }
        /// <summary>
        /// Returns the proxy section's pool and throws while proxyPage is null. For images whose
        /// table version is below 2, SortObject leaves this as a fresh default pool.
        /// </summary>
        public AnnotationDatabasePool ResetObject()
        {
            if (proxyPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165822));

            return proxyPage.m_InfoAdapter;
        }

        /// <summary>
        /// Replaces the pool, but the section must already exist. CountRule serializes the new pool
        /// through CompareObject on the next save.
        /// </summary>
        public void MoveObject(AnnotationDatabasePool asset)
        {
            if (proxyPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165864));

            proxyPage.m_InfoAdapter = asset;
        }
        /// <summary>
        /// Returns the ValuePage of the _RESOLVER section and throws while invocationPage is null.
        /// </summary>
        public ValuePage QueryObject()
        {
            if (invocationPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165908));

            return invocationPage._InstanceAdapter;
        }

        /// <summary>
        /// Replaces that ValuePage; OrderRule serializes it through ReflectObject on the next save.
        /// </summary>
        public void ExcludeObject(ValuePage init)
        {
            if (invocationPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165908));

            invocationPage._InstanceAdapter = init;
        }
        /// <summary>
        /// Returns the SerializerThread held by m_ExporterPage and throws while that section is
        /// absent.
        /// </summary>
        public SerializerThread PushObject()
        {
            if (m_ExporterPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165962));

            return m_ExporterPage._StatusAdapter;
        }

        /// <summary>
        /// Replaces it; ValidateRule serializes it through RestartObject on the next save.
        /// </summary>
        public void InstantiateObject(SerializerThread init)
        {
            if (m_ExporterPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165962));

            m_ExporterPage._StatusAdapter = init;
        }
        /// <summary>
        /// Returns the ContainerCustomerObject of the _LOCKER section and throws while importerPage
        /// is null.
        /// </summary>
        public ContainerCustomerObject FlushObject()
        {
            if (importerPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165996));

            return importerPage.m_SingletonAdapter;
        }

        /// <summary>
        /// Replaces it; ComputeRule serializes it through QueryReader on the next save.
        /// </summary>
        public void ReadObject(ContainerCustomerObject asset)
        {
            if (importerPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(165996));

            importerPage.m_SingletonAdapter = asset;
        }
        /// <summary>
        /// Returns the ServiceRoleAuth of the _NAMES section and throws while _ClientPage is null.
        /// </summary>
        public ServiceRoleAuth EnableObject()
        {
            if (_ClientPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166054));

            return _ClientPage.predicateAdapter;
        }

        /// <summary>
        /// Replaces it; RegisterRule serializes it through FlushReader on the next save.
        /// </summary>
        public void InterruptObject(ServiceRoleAuth asset)
        {
            if (_ClientPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166054));

            _ClientPage.predicateAdapter = asset;
        }
        /// <summary>
        /// Returns the EARZEN_DSPParameter of the _PARAM_ERROR section. CreateObject can add that
        /// section when it is missing.
        /// </summary>
        public EARZEN_DSPParameter CalculateObject()
        {
            if (m_ParamPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166100));

            return m_ParamPage.m_ServerAdapter;
        }

        /// <summary>
        /// Replaces it; SetupRule serializes it through toBinaryData on the next save.
        /// </summary>
        public void InsertObject(EARZEN_DSPParameter info)
        {
            if (m_ParamPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166100));

            m_ParamPage.m_ServerAdapter = info;
        }


        public static void PrepareObject()
        {
        }



        /// <summary>
        /// Replaces the header and directory with those in def, then sets section fields from the
        /// entries that carry bytes. Fields for sections with no bytes are not cleared. Calling
        /// this on an instance that already holds sections therefore keeps those objects next to
        /// the newly parsed ones.
        /// </summary>
        public void SortObject(byte[] def)
        {
            // The reader is disposed once the directory and raw section bytes are read; the
            // section parsers below work only on the copied arrays.
            using (System.IO.BinaryReader b = new System.IO.BinaryReader(new System.IO.MemoryStream(def)))
            {
                _header = img_header_data_t.read(b);

                // _header has already been replaced when these checks run. The signature must
                // equal the CUST_2 value that the constructors write.
                if (_header.code_header == null) throw new System.Exception(AnnotationAdvisorRule.AwakeSingleton(166160));
                
                if (_header.image_signature != System.BitConverter.ToUInt16(ImageSignature.CUST_2, 0)) throw new System.Exception(AnnotationAdvisorRule.AwakeSingleton(166232));


                // Directory offsets are relative to this position, the first byte after the
                // header. For example, if the header ends at byte 40 and an entry's offset is 260,
                // its section starts at byte 300 of def.
                long basePos = b.BaseStream.Position;
                // Reads the fixed 260-byte directory: a UInt16, two bytes, and 32 pairs of UInt32
                // offset and length.
                _ConfigurationPage = BridgeState.NewRule(b);

                foreach (ClassState astBlk in _ConfigurationPage.definitionState)
                {
                    // A zero length marks an absent section. Its m_RequestState stays null, which
                    // is the test the parse steps below use.
                    if (astBlk._AlgoState == 0)
                    {
                        continue;
                    }
                    long valCalculatedPos = basePos + astBlk.m_IndexerState;
                    b.BaseStream.Seek(valCalculatedPos, SeekOrigin.Begin);
                    // BinaryReader.ReadBytes returns fewer bytes instead of throwing when the
                    // stream ends early, so a length that runs past the buffer yields a shortened
                    // section.
                    astBlk.m_RequestState = b.ReadBytes((int)astBlk._AlgoState);
                }
            }

            // Each present section is parsed from its own copied bytes by its class's static
            // parser. _NAME comes first because the proxy decision below reads its version.
            if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._NAME].m_RequestState != null)
            {
                _PrototypePage = ProcState.RunRule(_ConfigurationPage.definitionState[(int)PageFlagValuePage._NAME].m_RequestState);
            }

            if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._BUFFER].m_RequestState != null)
            {
                _WriterPage = ValThreadWrapper.StopRule(_ConfigurationPage.definitionState[(int)PageFlagValuePage._BUFFER].m_RequestState);
            }

            if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._FILTER].m_RequestState != null)
            {
                codePage = CustomerAdapter.DefineRule(_ConfigurationPage.definitionState[(int)PageFlagValuePage._FILTER].m_RequestState);
            }

            if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._INTERPRETER].m_RequestState != null)
            {
                _RecordPage = ReaderAnnotationStub.InitRule(_ConfigurationPage.definitionState[(int)PageFlagValuePage._INTERPRETER].m_RequestState);
            }

            // Images whose version is below 2 get a fresh default proxy section, and any
            // stored _VISITOR_INTERPRETER bytes are ignored. The null check short-circuits, so
            // _PrototypePage is set whenever the version is read.
            if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._NAME].m_RequestState != null && _PrototypePage.advisorAdapter.version < 2)
            {
                proxyPage = new ListenerResolverConsumer();
                proxyPage.paramsAdapter = 1;
                proxyPage.m_InfoAdapter = new AnnotationDatabasePool();
            }
            else if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._VISITOR_INTERPRETER].m_RequestState != null)
            {
                proxyPage = ListenerResolverConsumer.LogoutRule(_ConfigurationPage.definitionState[(int)PageFlagValuePage._VISITOR_INTERPRETER].m_RequestState);
            }

            if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._RESOLVER].m_RequestState != null)
            {
                invocationPage = MappingListenerMap.CalcRule(_ConfigurationPage.definitionState[(int)PageFlagValuePage._RESOLVER].m_RequestState);
            }

            if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._RESOLVER].m_RequestState != null)
            {
                m_ExporterPage = MerchantCustomerObject.RestartRule(_ConfigurationPage.definitionState[(int)PageFlagValuePage._VISITOR_OBJECT].m_RequestState);
            }

            // The three single-section slots follow the same rule: when the slot has bytes, a
            // newly parsed object replaces the field.
            if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._LOCKER].m_RequestState != null)
            {
                importerPage = ConfigListenerMap.ConnectRule(_ConfigurationPage.definitionState[(int)PageFlagValuePage._LOCKER].m_RequestState);
            }

            if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._NAMES].m_RequestState != null)
            {
                _ClientPage = BroadcasterAdapter.FindRule(_ConfigurationPage.definitionState[(int)PageFlagValuePage._NAMES].m_RequestState);
            }

            if (_ConfigurationPage.definitionState[(int)PageFlagValuePage._PARAM_ERROR].m_RequestState != null)
            {
                m_ParamPage = AccountAdapter.PrintRule(_ConfigurationPage.definitionState[(int)PageFlagValuePage._PARAM_ERROR].m_RequestState);
            }
        }

        /// <summary>
        /// Carries parameters from a newer image in source into this already loaded one, then
        /// returns the rebuilt image. Source is read as in SortObject but into locals, and only its
        /// _NAME and _BUFFER sections are parsed. This instance must hold _PrototypePage and
        /// _WriterPage with their models.
        /// </summary>
        public List<byte> WriteObject(byte[] source)
        {
            try
            {
                img_header_data_t annotationHeaderOld;
                BridgeState config;
                // These start as empty objects and are replaced only when source has the matching
                // section.
                ProcState protoConfigurationNew = new ProcState();
                ValThreadWrapper fstvData = new ValThreadWrapper();
                using (BinaryReader b = new BinaryReader(new MemoryStream(source)))
                {
                    // Same header checks as SortObject, but this instance's _header is left as it
                    // is.
                    annotationHeaderOld = img_header_data_t.read(b);
                    if (annotationHeaderOld.code_header == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166160));

                    if (annotationHeaderOld.image_signature != BitConverter.ToUInt16(ImageSignature.CUST_2, 0)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166232));


                    // Offsets here are also relative to the directory start, as in SortObject.
                    long basePos = b.BaseStream.Position;
                    config = BridgeState.NewRule(b);

                    foreach (ClassState astBlk in config.definitionState)
                    {
                        if (astBlk._AlgoState == 0)
                        {
                            continue;
                        }
                        long valCalculatedPos = basePos + astBlk.m_IndexerState;
                        b.BaseStream.Seek(valCalculatedPos, SeekOrigin.Begin);
                        astBlk.m_RequestState = b.ReadBytes((int)astBlk._AlgoState);
                    }
                }

                if (config.definitionState[(int)PageFlagValuePage._NAME].m_RequestState != null)
                {
                    protoConfigurationNew = ProcState.RunRule(config.definitionState[(int)PageFlagValuePage._NAME].m_RequestState);
                }

                if (config.definitionState[(int)PageFlagValuePage._BUFFER].m_RequestState != null)
                {
                    fstvData = ValThreadWrapper.StopRule(config.definitionState[(int)PageFlagValuePage._BUFFER].m_RequestState);
                }


                // A migration only goes forward. The source image must carry a strictly higher
                // version than the one loaded here, otherwise it throws and nothing has
                // been changed yet.
                if (protoConfigurationNew.advisorAdapter.version <= _PrototypePage.advisorAdapter.version)
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166268) + annotationHeaderOld.ToVersionString() + AnnotationAdvisorRule.AwakeSingleton(166320) + _header.ToVersionString() + AnnotationAdvisorRule.AwakeSingleton(3380));
                }

                // This runs before PatchObject and before the version key is overwritten, so it
                // depends on the version the loaded table had when WriteObject began.
                if (_PrototypePage.advisorAdapter.version == 1)
                {
                    _PrototypePage.advisorAdapter.enable_element_v1();
                    _PrototypePage.advisorAdapter.enable_element_v2();
                }
                // The old and new versions are passed as values, so the SetValueUI on the next
                // line cannot change which blocks are copied. The source's policy page and table
                // supply the copied values.
                PatchObject(_PrototypePage.advisorAdapter.version, protoConfigurationNew.advisorAdapter.version, fstvData.m_SerializerAdapter.m_PolicyPage, protoConfigurationNew.advisorAdapter);
                // The loaded table takes the source version under the key from
                // AwakeSingleton(68082). SelectRule serializes that value on the next save.
                _PrototypePage.advisorAdapter.SetValueUI(AnnotationAdvisorRule.AwakeSingleton(68082), protoConfigurationNew.advisorAdapter.version);

                // The version string needs at least five dot-separated fields, or spl[4] throws.
                string[] spl = CancelObject().Split('.');

                // Fields 0 and 1 become 2 and 200, the leading values of the default constructor's
                // version bytes. For a version a.b.c.d.e and a new table version 5, the result is
                // 2.200.c.d.5 followed by any further fields.
                spl[0] = ((byte)2).ToString();
                spl[1] = ((byte)200).ToString();
                // The fifth header field carries the new version, so the header version
                // matches the migrated section data.
                spl[4] = protoConfigurationNew.advisorAdapter.version.ToString();
                // The fields are rejoined with the separator from AwakeSingleton(210) and then
                // pass through SetObject's check. The sections have already been patched by this
                // point, so an exception here leaves those changes in place.
                SetObject(string.Join(AnnotationAdvisorRule.AwakeSingleton(210), spl));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The migrated image is rebuilt through toImageData, so it holds only the sections
            // that DeleteObject writes.
            return toImageData();
        }
        /// <summary>
        /// Acts only on the PARAMERRORS bit; every other bit in end_spec is ignored. When that bit
        /// is set, a fresh default section replaces any existing m_ParamPage and its model.
        /// </summary>
        public void CreateObject(int end_spec)
        {
            try
            {

                if ((end_spec & (int)PageFlagValuePage.PARAMERRORS) == (int)PageFlagValuePage.PARAMERRORS)
                {
                    m_ParamPage = new AccountAdapter();
                    m_ParamPage.m_PropertyAdapter = 1;
                    m_ParamPage.m_ServerAdapter = new EARZEN_DSPParameter();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// defend is the loaded table's version and token_count is the source's. Each block copies
        /// the fields of one version step when the old version is below that step and the new one
        /// reaches it. For example, going from 2 to 4 copies m_WrapperPublisher, m_SchemaPublisher
        /// and _IdentifierPublisher from state but not the three table values. Going from 4 to 5
        /// copies only the table values.
        /// </summary>
        private void PatchObject(int defend, int token_count, ParamErrorAdapter state, HA_DSPParameter_Table map2)
        {
            if (defend < 3)
            {
                if (token_count >= 3)
                {
                    _WriterPage.m_SerializerAdapter.m_PolicyPage.m_WrapperPublisher = state.m_WrapperPublisher;
                }
            }

            if (defend < 4)
            {
                if (token_count >= 4)
                {
                    _WriterPage.m_SerializerAdapter.m_PolicyPage.m_SchemaPublisher = state.m_SchemaPublisher;
                    _WriterPage.m_SerializerAdapter.m_PolicyPage._IdentifierPublisher = state._IdentifierPublisher;
                }
            }

            if (defend < 5)
            {
                if (token_count >= 5)
                {
                    // Each value is read from map2 and written into the loaded table under the
                    // same key from AwakeSingleton.
                    _PrototypePage.advisorAdapter.SetValueUI(AnnotationAdvisorRule.AwakeSingleton(164732), map2.GetValueUI(AnnotationAdvisorRule.AwakeSingleton(164732)));
                    _PrototypePage.advisorAdapter.SetValueUI(AnnotationAdvisorRule.AwakeSingleton(164764), map2.GetValueUI(AnnotationAdvisorRule.AwakeSingleton(164764)));
                    _PrototypePage.advisorAdapter.SetValueUI(AnnotationAdvisorRule.AwakeSingleton(164794), map2.GetValueUI(AnnotationAdvisorRule.AwakeSingleton(164794)));
                }
            }
        }

        /// <summary>
        /// The section bytes are combined with _header by PackImageData.packHeaderBody to
        /// form the full image.
        /// </summary>
        public List<byte> toImageData()
        {
            List<byte> content = DeleteObject();
            return PackImageData.packHeaderBody(_header, content);
        }

        /// <summary>
        /// offset_instance is a PageFlagValuePage bit set choosing which sections to write, and 0
        /// means every present section via RevertRules. If all sections are absent, RevertRules
        /// also gives 0 and the result is the header with an empty directory. A bit for a missing
        /// section makes PopObject throw.
        /// </summary>
        public List<byte> CustomizeObject(int offset_instance = 0)
        {
            if (offset_instance == 0)
            {
                offset_instance = RevertRules();
            }
            List<byte> content = PopObject(offset_instance);
            return PackImageData.packHeaderBody(_header, content);
        }

        /// <summary>
        /// Writes the sections selected by setup_Low in four steps. It checks presence first,
        /// clears the directory, serializes each chosen section into its slot and assigns offsets,
        /// then joins directory and section bytes.
        /// </summary>
        private List<byte> PopObject(int setup_Low)
        {
            // All checks run before the directory is cleared. A missing section therefore throws
            // while the directory and section objects are still as they were.
            if ((setup_Low & ((int)PageFlagValuePage.STATEMAPPER | (int)PageFlagValuePage.WRAPPERRESOLVER | (int)PageFlagValuePage.DEFINITIONPROPERTY | (int)PageFlagValuePage.GROUPCONTEXT)) ==
                    ((int)PageFlagValuePage.STATEMAPPER | (int)PageFlagValuePage.WRAPPERRESOLVER | (int)PageFlagValuePage.DEFINITIONPROPERTY | (int)PageFlagValuePage.GROUPCONTEXT))
            {
                if (_PrototypePage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166386));

                if (_WriterPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166438));

                if (codePage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166490));

                if (_RecordPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166536));
            }

            if ((setup_Low & (int)PageFlagValuePage.ERROREXTENSION) == (int)PageFlagValuePage.ERROREXTENSION)
            {
                if (proxyPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166578));
            }

            if ((setup_Low & ((int)PageFlagValuePage.READERFIELD | (int)PageFlagValuePage.PARAMORIGIN)) ==
                    ((int)PageFlagValuePage.READERFIELD | (int)PageFlagValuePage.PARAMORIGIN))
            {
                if (invocationPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166622));

                if (m_ExporterPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166678));
            }

            if ((setup_Low & (int)PageFlagValuePage.MESSAGEPAGE) == (int)PageFlagValuePage.MESSAGEPAGE)
            {
                if (importerPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166714));
            }

            if ((setup_Low & (int)PageFlagValuePage.MESSAGEMAPPER) == (int)PageFlagValuePage.MESSAGEMAPPER)
            {
                if (_ClientPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166772));
            }

            if ((setup_Low & (int)PageFlagValuePage.PARAMERRORS) == (int)PageFlagValuePage.PARAMERRORS)
            {
                if (m_ParamPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166820));
            }

            // Every entry is cleared, so slots not selected by setup_Low come out empty even when
            // that section was loaded.
            foreach (ClassState astBlk in _ConfigurationPage.definitionState)
            {
                astBlk.m_IndexerState = 0;
                astBlk._AlgoState = 0;
                astBlk.m_RequestState = null;
            }
            {
                if ((setup_Low & ((int)PageFlagValuePage.STATEMAPPER | (int)PageFlagValuePage.WRAPPERRESOLVER | (int)PageFlagValuePage.DEFINITIONPROPERTY | (int)PageFlagValuePage.GROUPCONTEXT)) ==
                    ((int)PageFlagValuePage.STATEMAPPER | (int)PageFlagValuePage.WRAPPERRESOLVER | (int)PageFlagValuePage.DEFINITIONPROPERTY | (int)PageFlagValuePage.GROUPCONTEXT))
                {
                    // Serializing also refreshes each section object's own length and payload
                    // fields.
                    _ConfigurationPage.definitionState[(int)PageFlagValuePage._NAME].m_RequestState = _PrototypePage.SelectRule().ToArray();
                    _ConfigurationPage.definitionState[(int)PageFlagValuePage._BUFFER].m_RequestState = _WriterPage.ConcatRule().ToArray();
                    _ConfigurationPage.definitionState[(int)PageFlagValuePage._FILTER].m_RequestState = codePage.InvokeRule().ToArray();
                    _ConfigurationPage.definitionState[(int)PageFlagValuePage._INTERPRETER].m_RequestState = _RecordPage.AssetRule().ToArray();
                }

                if ((setup_Low & (int)PageFlagValuePage.ERROREXTENSION) == (int)PageFlagValuePage.ERROREXTENSION)
                {
                    _ConfigurationPage.definitionState[(int)PageFlagValuePage._VISITOR_INTERPRETER].m_RequestState = proxyPage.CountRule().ToArray();
                }

                if ((setup_Low & ((int)PageFlagValuePage.READERFIELD | (int)PageFlagValuePage.PARAMORIGIN)) ==
                    ((int)PageFlagValuePage.READERFIELD | (int)PageFlagValuePage.PARAMORIGIN))
                {
                    _ConfigurationPage.definitionState[(int)PageFlagValuePage._RESOLVER].m_RequestState = invocationPage.OrderRule().ToArray();
                    _ConfigurationPage.definitionState[(int)PageFlagValuePage._VISITOR_OBJECT].m_RequestState = m_ExporterPage.ValidateRule().ToArray();
                }

                if ((setup_Low & (int)PageFlagValuePage.MESSAGEPAGE) == (int)PageFlagValuePage.MESSAGEPAGE)
                {
                    _ConfigurationPage.definitionState[(int)PageFlagValuePage._LOCKER].m_RequestState = importerPage.ComputeRule().ToArray();
                }

                if ((setup_Low & (int)PageFlagValuePage.MESSAGEMAPPER) == (int)PageFlagValuePage.MESSAGEMAPPER)
                {
                    _ConfigurationPage.definitionState[(int)PageFlagValuePage._NAMES].m_RequestState = _ClientPage.RegisterRule().ToArray();
                }

                if ((setup_Low & (int)PageFlagValuePage.PARAMERRORS) == (int)PageFlagValuePage.PARAMERRORS)
                {
                    _ConfigurationPage.definitionState[(int)PageFlagValuePage._PARAM_ERROR].m_RequestState = m_ParamPage.SetupRule().ToArray();
                }

                // Offsets start right after the directory, whose serialized length is always 260
                // bytes, matching basePos in SortObject. For example, sections of 100 and 50 bytes
                // in slots 0 and 1 get offsets 260 and 360, and a third section would start at
                // 410.
                uint valAnnotationPos = (uint)_ConfigurationPage.PostRule().LongLength;
                for (int idx = 0; idx < _ConfigurationPage.definitionState.Length; ++idx)
                {
                    ClassState astBlk = _ConfigurationPage.definitionState[idx];
                    // Empty slots keep offset and length 0, and SortObject skips any slot with
                    // zero length.
                    if (astBlk.m_RequestState == null || astBlk.m_RequestState.Length == 0)
                    {
                        astBlk.m_IndexerState = 0;
                        astBlk._AlgoState = 0;
                    }
                    else
                    {
                        astBlk._AlgoState = (uint)astBlk.m_RequestState.Length;
                        astBlk.m_IndexerState = valAnnotationPos;
                        valAnnotationPos += astBlk._AlgoState;
                    }
                }
            }
            List<byte> g = new List<byte>();
            // PostRule is called again now that offsets and lengths are set. The earlier call only
            // supplied its length, which does not depend on the entry values.
            g.AddRange(_ConfigurationPage.PostRule());
            foreach (ClassState astBlk in _ConfigurationPage.definitionState)
            {
                // Section bytes are appended in slot order, the same order in which offsets were
                // handed out, so each offset points at its own bytes. Every filled slot passes
                // this test, because its offset is at least 260.
                if (astBlk.m_IndexerState != 0 && astBlk._AlgoState > 0 && astBlk.m_RequestState != null && astBlk.m_RequestState.Length != 0)
                {
                    g.AddRange(astBlk.m_RequestState);
                }
            }
            return g;
        }

        /// <summary>
        /// This builds the section area for toImageData. The four core sections and the proxy
        /// section must all exist, or it throws before anything is changed.
        /// </summary>
        private List<byte> DeleteObject()
        {
            if (_PrototypePage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166386));

            if (_WriterPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166438));

            if (_RecordPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166536));

            if (codePage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166490));

            if (proxyPage == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(166578));

            // Clears entries as PopObject does. Only the five slots written below appear in the
            // result, whatever was loaded into the other five section fields.
            foreach (ClassState astBlk in _ConfigurationPage.definitionState)
            {
                astBlk.m_IndexerState = 0;
                astBlk._AlgoState = 0;
                astBlk.m_RequestState = null;
            }
            {
                _ConfigurationPage.definitionState[(int)PageFlagValuePage._NAME].m_RequestState = _PrototypePage.SelectRule().ToArray();
                _ConfigurationPage.definitionState[(int)PageFlagValuePage._BUFFER].m_RequestState = _WriterPage.ConcatRule().ToArray();
                _ConfigurationPage.definitionState[(int)PageFlagValuePage._FILTER].m_RequestState = codePage.InvokeRule().ToArray();
                _ConfigurationPage.definitionState[(int)PageFlagValuePage._INTERPRETER].m_RequestState = _RecordPage.AssetRule().ToArray();
                _ConfigurationPage.definitionState[(int)PageFlagValuePage._VISITOR_INTERPRETER].m_RequestState = proxyPage.CountRule().ToArray();
                // Same layout as PopObject: offsets start at the directory's 260-byte length and
                // advance by each section's length in slot order.
                uint valAnnotationPos = (uint)_ConfigurationPage.PostRule().LongLength;
                for (int idx = 0; idx < _ConfigurationPage.definitionState.Length; ++idx)
                {
                    ClassState astBlk = _ConfigurationPage.definitionState[idx];
                    if (astBlk.m_RequestState == null || astBlk.m_RequestState.Length == 0)
                    {
                        astBlk.m_IndexerState = 0;
                        astBlk._AlgoState = 0;
                    }
                    else
                    {
                        astBlk._AlgoState = (uint)astBlk.m_RequestState.Length;
                        astBlk.m_IndexerState = valAnnotationPos;
                        valAnnotationPos += astBlk._AlgoState;
                    }
                }
            }
            List<byte> g = new List<byte>();
            g.AddRange(_ConfigurationPage.PostRule());
            foreach (ClassState astBlk in _ConfigurationPage.definitionState)
            {
                if (astBlk.m_IndexerState != 0 && astBlk._AlgoState > 0 && astBlk.m_RequestState != null && astBlk.m_RequestState.Length != 0)
                {
                    g.AddRange(astBlk.m_RequestState);
                }
            }
            return g;
        }





        /// <summary>
        /// One directory entry. m_IndexerState is the offset from the directory start and
        /// _AlgoState is the length. m_RequestState holds the section bytes; PostRule never writes
        /// it, and only the readers and serializers fill it.
        /// </summary>
        public class ClassState
        {
            public uint m_IndexerState;
            public uint _AlgoState;
            public byte[] m_RequestState;
            public ClassState() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// mapperState, m_FactoryState and m_TaskState are read and written back unchanged. Nothing
        /// in this file sets them, so a newly constructed directory writes zeros there.
        /// </summary>
        public class BridgeState
        {
            public ushort mapperState;
            public byte m_FactoryState;
            public byte m_TaskState;
            public ClassState[] definitionState;


            public BridgeState()
            {
                InvocationVisitorResolver.PopFilter();
                // The slot count is fixed at 32. PageFlagValuePage slot values index this array,
                // so they must be below 32.
                definitionState = new ClassState[32];
                for (int i = 0; i < definitionState.Length; ++i)
                {
                    definitionState[i] = new ClassState();
                }
            }

            /// <summary>
            /// Reads exactly 260 bytes, and BinaryReader throws EndOfStreamException if fewer
            /// remain. Entry bytes are left null for the caller to fill.
            /// </summary>
            public static BridgeState NewRule(System.IO.BinaryReader i)
            {
                BridgeState d = new BridgeState();
                d.mapperState = i.ReadUInt16();
                d.m_FactoryState = i.ReadByte();
                d.m_TaskState = i.ReadByte();
                for (int idx = 0; idx < d.definitionState.Length; ++idx)
                {
                    d.definitionState[idx].m_IndexerState = i.ReadUInt32();
                    d.definitionState[idx]._AlgoState = i.ReadUInt32();
                }
                return d;
            }

            /// <summary>
            /// Writes the same 260-byte layout that NewRule reads, using BitConverter and therefore
            /// the machine's byte order.
            /// </summary>
            public byte[] PostRule()
            {
                List<byte> data = new List<byte>();
                {
                    data.AddRange(System.BitConverter.GetBytes(mapperState));
                    data.Add(m_FactoryState);
                    data.Add(m_TaskState);
                }
                foreach (ClassState a in definitionState)
                {
                    data.AddRange(System.BitConverter.GetBytes(a.m_IndexerState));
                    data.AddRange(System.BitConverter.GetBytes(a._AlgoState));
                }
                return data.ToArray();

            }
        }
        /// <summary>
        /// Section holding the DSP table. Its bytes are a leading byte, a second byte, a UInt16
        /// payload length, then the payload. The other length-prefixed sections below share this
        /// layout; the MEQ and WDRC sections differ.
        /// </summary>
        public class ProcState
        {
            public byte _IssuerAdapter;
            public byte _ResolverAdapter;
            public ushort m_VisitorAdapter;
            public byte[] m_FieldAdapter;
            public HA_DSPParameter_Table advisorAdapter;
            /// <summary>
            /// Throws on null input. A payload shorter than the declared length comes back short
            /// from ReadBytes and is passed as is to the table constructor.
            /// </summary>
            public static ProcState RunRule(byte[] i)
            {
                if (i == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(200804));

                ProcState d = new ProcState();
                using (System.IO.BinaryReader e = new System.IO.BinaryReader(new System.IO.MemoryStream(i)))
                {
                    d._IssuerAdapter = e.ReadByte();
                    d._ResolverAdapter = e.ReadByte();
                    d.m_VisitorAdapter = e.ReadUInt16();
                    d.m_FieldAdapter = e.ReadBytes(d.m_VisitorAdapter);
                }
                d.advisorAdapter = new HA_DSPParameter_Table(d.m_FieldAdapter);
                return d;
            }

            /// <summary>
            /// Re-serializes the table and refreshes m_FieldAdapter and m_VisitorAdapter before
            /// writing. The ushort cast keeps only the low 16 bits, so a 65536-byte payload would
            /// be prefixed 0. Payloads must stay below 65536 bytes to read back.
            /// </summary>
            public byte[] SelectRule()
            {
                if (advisorAdapter == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(200874));

                m_FieldAdapter = advisorAdapter.toImageData().ToArray();
                m_VisitorAdapter = (ushort)m_FieldAdapter.Length;

                List<byte> b = new List<byte>();
                b.Add(_IssuerAdapter);
                b.Add(_ResolverAdapter);

                b.AddRange(System.BitConverter.GetBytes(m_VisitorAdapter));
                b.AddRange(m_FieldAdapter);

                return b.ToArray();
            }
            public ProcState() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// Section holding the HA_APParameter, in the same length-prefixed layout as ProcState.
        /// </summary>
        public class ValThreadWrapper
        {
            public byte m_ObserverAdapter;
            public byte listenerAdapter;
            public ushort _DatabaseAdapter;
            public byte[] m_ErrorAdapter;
            public HA_APParameter m_SerializerAdapter;
            public static ValThreadWrapper StopRule(byte[] spec)
            {
                if (spec == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(200930));

                ValThreadWrapper d = new ValThreadWrapper();
                using (System.IO.BinaryReader e = new System.IO.BinaryReader(new System.IO.MemoryStream(spec)))
                {
                    d.m_ObserverAdapter = e.ReadByte();
                    d.listenerAdapter = e.ReadByte();
                    d._DatabaseAdapter = e.ReadUInt16();
                    d.m_ErrorAdapter = e.ReadBytes(d._DatabaseAdapter);
                }
                d.m_SerializerAdapter = new HA_APParameter(d.m_ErrorAdapter);
                return d;
            }

            /// <summary>
            /// The payload comes from toBinaryData, and the same 16-bit length limit applies.
            /// </summary>
            public byte[] ConcatRule()
            {
                if (m_SerializerAdapter == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201000));

                m_ErrorAdapter = m_SerializerAdapter.toBinaryData();
                _DatabaseAdapter = (ushort)m_ErrorAdapter.Length;

                List<byte> b = new List<byte>();
                b.Add(m_ObserverAdapter);
                b.Add(listenerAdapter);

                b.AddRange(System.BitConverter.GetBytes(_DatabaseAdapter));
                b.AddRange(m_ErrorAdapter);

                return b.ToArray();
            }
            public ValThreadWrapper() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// Section holding the MEQ table as a grid. The second byte is the element width, the
        /// UInt16 is the element count, and the payload is width times count bytes.
        /// </summary>
        public class ReaderAnnotationStub
        {
            public byte _PublisherAdapter;
            public byte _PageAdapter;
            public ushort m_ThreadAdapter;
            public byte[] _AnnotationAdapter;
            public HA_DSPParameter_MEQTable _RoleAdapter;
            public static ReaderAnnotationStub InitRule(byte[] config)
            {
                if (config == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201042));

                ReaderAnnotationStub d = new ReaderAnnotationStub();
                using (System.IO.BinaryReader e = new System.IO.BinaryReader(new System.IO.MemoryStream(config)))
                {
                    d._PublisherAdapter = e.ReadByte();
                    d._PageAdapter = e.ReadByte();
                    d.m_ThreadAdapter = e.ReadUInt16();
                    // For example, width 4 and count 10 read 40 bytes, while a width of 0 reads no
                    // payload.
                    d._AnnotationAdapter = e.ReadBytes(d._PageAdapter * d.m_ThreadAdapter);
                }
                d._RoleAdapter = new HA_DSPParameter_MEQTable(d._AnnotationAdapter, d._PageAdapter, d.m_ThreadAdapter);
                return d;
            }

            public byte[] AssetRule()
            {
                if (_RoleAdapter == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201102));

                _AnnotationAdapter = _RoleAdapter.toImageData().ToArray();
                // The width is cast to a byte, so number_of_element must be 1 to 255 to round-trip.
                _PageAdapter = (byte)_RoleAdapter.number_of_element;
                // For example, a 40-byte payload with width 4 gives count 10. A 42-byte payload
                // also gives count 10 but then fails the remainder check, so nothing is returned.
                m_ThreadAdapter = (ushort)(_AnnotationAdapter.Length / _PageAdapter);
                if (_AnnotationAdapter.LongLength % _PageAdapter != 0) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201164));

                List<byte> b = new List<byte>();
                b.Add(_PublisherAdapter);
                b.Add(_PageAdapter);

                b.AddRange(System.BitConverter.GetBytes(m_ThreadAdapter));
                b.AddRange(_AnnotationAdapter);

                return b.ToArray();
            }
            public ReaderAnnotationStub() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// Section holding the WDRC table, in the same width-and-count layout as
        /// ReaderAnnotationStub.
        /// </summary>
        public class CustomerAdapter
        {
            public byte _ConsumerAdapter;
            public byte m_HelperAdapter;
            public ushort candidateAdapter;
            public byte[] stateAdapter;
            public HA_DSPParameter_WDRCTable _AdapterAdapter;
            public static CustomerAdapter DefineRule(byte[] v)
            {
                if (v == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201042));

                CustomerAdapter d = new CustomerAdapter();
                using (System.IO.BinaryReader e = new System.IO.BinaryReader(new System.IO.MemoryStream(v)))
                {
                    d._ConsumerAdapter = e.ReadByte();
                    d.m_HelperAdapter = e.ReadByte();
                    d.candidateAdapter = e.ReadUInt16();
                    // The payload length is width times count, as in InitRule; for example, width
                    // 2 and count 8 read 16 bytes.
                    d.stateAdapter = e.ReadBytes(d.m_HelperAdapter * d.candidateAdapter);
                }
                d._AdapterAdapter = new HA_DSPParameter_WDRCTable(d.stateAdapter, d.m_HelperAdapter, d.candidateAdapter);
                return d;
            }

            public byte[] InvokeRule()
            {
                if (_AdapterAdapter == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201232));

                stateAdapter = _AdapterAdapter.toImageData().ToArray();
                m_HelperAdapter = (byte)_AdapterAdapter.number_of_element;
                // The count is the payload length divided by the width. A width of 0 throws
                // DivideByZeroException, and a remainder makes the check below throw.
                candidateAdapter = (ushort)(stateAdapter.Length / m_HelperAdapter);
                if (stateAdapter.LongLength % m_HelperAdapter != 0) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201296));

                List<byte> b = new List<byte>();
                b.Add(_ConsumerAdapter);
                b.Add(m_HelperAdapter);

                b.AddRange(System.BitConverter.GetBytes(candidateAdapter));
                b.AddRange(stateAdapter);

                return b.ToArray();
            }
            public CustomerAdapter() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// Section holding the AnnotationDatabasePool, in the length-prefixed layout.
        /// </summary>
        public class ListenerResolverConsumer
        {
            public byte paramsAdapter;
            public byte m_DecoratorAdapter;
            public ushort iteratorAdapter;
            public byte[] m_ProcessAdapter;
            public AnnotationDatabasePool m_InfoAdapter;
            public static ListenerResolverConsumer LogoutRule(byte[] def)
            {
                ListenerResolverConsumer d = new ListenerResolverConsumer();
                // Unlike the other parsers, this one accepts null and returns both leading bytes
                // as 1 with a 36-byte zero payload. SortObject only passes non-null bytes here and
                // builds its version-below-2 default with the constructor instead.
                if (def == null)
                {
                    d.paramsAdapter = 1;
                    d.m_DecoratorAdapter = 1;
                    d.iteratorAdapter = 36;
                    d.m_ProcessAdapter = new byte[36];
                    d.m_InfoAdapter = new AnnotationDatabasePool(d.m_ProcessAdapter);

                    return d;
                }
                using (System.IO.BinaryReader e = new System.IO.BinaryReader(new System.IO.MemoryStream(def)))
                {
                    d.paramsAdapter = e.ReadByte();
                    d.m_DecoratorAdapter = e.ReadByte();
                    d.iteratorAdapter = e.ReadUInt16();
                    d.m_ProcessAdapter = e.ReadBytes(d.iteratorAdapter);
                }
                d.m_InfoAdapter = new AnnotationDatabasePool(d.m_ProcessAdapter);
                return d;
            }

            /// <summary>
            /// The payload comes from the pool's CompareObject, and the 16-bit length limit
            /// applies.
            /// </summary>
            public byte[] CountRule()
            {
                if (m_InfoAdapter == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201366));

                m_ProcessAdapter = m_InfoAdapter.CompareObject();
                iteratorAdapter = (ushort)m_ProcessAdapter.Length;

                List<byte> b = new List<byte>();
                b.Add(paramsAdapter);
                b.Add(m_DecoratorAdapter);

                b.AddRange(System.BitConverter.GetBytes(iteratorAdapter));
                b.AddRange(m_ProcessAdapter);

                return b.ToArray();
            }
            public ListenerResolverConsumer() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// Section holding a ValuePage, in the length-prefixed layout. The ValuePage constructor
        /// rebuilds it on read, and ReflectObject supplies its bytes on write.
        /// </summary>
        public class MappingListenerMap
        {
            public byte m_ExceptionAdapter;
            public byte m_RulesAdapter;
            public ushort _ObjectAdapter;
            public byte[] readerAdapter;
            public ValuePage _InstanceAdapter;
            public static MappingListenerMap CalcRule(byte[] ident)
            {
                if (ident == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201438));

                MappingListenerMap d = new MappingListenerMap();
                using (System.IO.BinaryReader e = new System.IO.BinaryReader(new System.IO.MemoryStream(ident)))
                {
                    d.m_ExceptionAdapter = e.ReadByte();
                    d.m_RulesAdapter = e.ReadByte();
                    d._ObjectAdapter = e.ReadUInt16();
                    d.readerAdapter = e.ReadBytes(d._ObjectAdapter);
                }
                d._InstanceAdapter = new ValuePage(d.readerAdapter);
                return d;
            }

            public byte[] OrderRule()
            {
                if (_InstanceAdapter == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201510));

                readerAdapter = _InstanceAdapter.ReflectObject();
                _ObjectAdapter = (ushort)readerAdapter.Length;

                List<byte> b = new List<byte>();
                b.Add(m_ExceptionAdapter);
                b.Add(m_RulesAdapter);

                b.AddRange(System.BitConverter.GetBytes(_ObjectAdapter));
                b.AddRange(readerAdapter);

                return b.ToArray();
            }
            public MappingListenerMap() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// Section holding a SerializerThread, in the length-prefixed layout. It is rebuilt on read
        /// from the payload, and RestartObject supplies the payload on write.
        /// </summary>
        public class MerchantCustomerObject
        {
            public byte parserAdapter;
            public byte m_BaseAdapter;
            public ushort refAdapter;
            public byte[] _SystemAdapter;
            public SerializerThread _StatusAdapter;
            public static MerchantCustomerObject RestartRule(byte[] res)
            {
                if (res == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201578));

                MerchantCustomerObject d = new MerchantCustomerObject();
                using (System.IO.BinaryReader e = new System.IO.BinaryReader(new System.IO.MemoryStream(res)))
                {
                    d.parserAdapter = e.ReadByte();
                    d.m_BaseAdapter = e.ReadByte();
                    d.refAdapter = e.ReadUInt16();
                    d._SystemAdapter = e.ReadBytes(d.refAdapter);
                }
                d._StatusAdapter = new SerializerThread(d._SystemAdapter);
                return d;
            }

            public byte[] ValidateRule()
            {
                if (_StatusAdapter == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201578));

                _SystemAdapter = _StatusAdapter.RestartObject();
                refAdapter = (ushort)_SystemAdapter.Length;

                List<byte> b = new List<byte>();
                b.Add(parserAdapter);
                b.Add(m_BaseAdapter);

                b.AddRange(System.BitConverter.GetBytes(refAdapter));
                b.AddRange(_SystemAdapter);

                return b.ToArray();
            }
            public MerchantCustomerObject() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// Section holding a ContainerCustomerObject, in the length-prefixed layout. QueryReader
        /// supplies its payload on write.
        /// </summary>
        public class ConfigListenerMap
        {
            public byte m_TagAdapter;
            public byte m_ProductAdapter;
            public ushort m_RuleAdapter;
            public byte[] m_ComparatorAdapter;
            public ContainerCustomerObject m_SingletonAdapter;
            public static ConfigListenerMap ConnectRule(byte[] last)
            {
                if (last == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201630));

                ConfigListenerMap d = new ConfigListenerMap();
                using (System.IO.BinaryReader e = new System.IO.BinaryReader(new System.IO.MemoryStream(last)))
                {
                    d.m_TagAdapter = e.ReadByte();
                    d.m_ProductAdapter = e.ReadByte();
                    d.m_RuleAdapter = e.ReadUInt16();
                    d.m_ComparatorAdapter = e.ReadBytes(d.m_RuleAdapter);
                }
                d.m_SingletonAdapter = new ContainerCustomerObject(d.m_ComparatorAdapter);
                return d;
            }

            public byte[] ComputeRule()
            {
                if (m_SingletonAdapter == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201630));

                m_ComparatorAdapter = m_SingletonAdapter.QueryReader();
                m_RuleAdapter = (ushort)m_ComparatorAdapter.Length;

                List<byte> b = new List<byte>();
                b.Add(m_TagAdapter);
                b.Add(m_ProductAdapter);

                b.AddRange(System.BitConverter.GetBytes(m_RuleAdapter));
                b.AddRange(m_ComparatorAdapter);

                return b.ToArray();
            }
            public ConfigListenerMap() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// Section holding a ServiceRoleAuth, in the length-prefixed layout. FlushReader supplies
        /// its payload on write.
        /// </summary>
        public class BroadcasterAdapter
        {
            public byte watcherAdapter;
            public byte workerAdapter;
            public ushort parameterAdapter;
            public byte[] composerAdapter;
            public ServiceRoleAuth predicateAdapter;
            public static BroadcasterAdapter FindRule(byte[] v)
            {
                if (v == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201704));

                BroadcasterAdapter d = new BroadcasterAdapter();
                using (System.IO.BinaryReader e = new System.IO.BinaryReader(new System.IO.MemoryStream(v)))
                {
                    d.watcherAdapter = e.ReadByte();
                    d.workerAdapter = e.ReadByte();
                    d.parameterAdapter = e.ReadUInt16();
                    d.composerAdapter = e.ReadBytes(d.parameterAdapter);
                }
                d.predicateAdapter = new ServiceRoleAuth(d.composerAdapter);
                return d;
            }
            public byte[] RegisterRule()
            {
                if (predicateAdapter == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201704));

                composerAdapter = predicateAdapter.FlushReader();
                parameterAdapter = (ushort)composerAdapter.Length;

                List<byte> b = new List<byte>();
                b.Add(watcherAdapter);
                b.Add(workerAdapter);

                b.AddRange(System.BitConverter.GetBytes(parameterAdapter));
                b.AddRange(composerAdapter);

                return b.ToArray();
            }
            public BroadcasterAdapter() => InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// Section holding an EARZEN_DSPParameter, in the length-prefixed layout. toBinaryData
        /// supplies its payload on write.
        /// </summary>
        public class AccountAdapter
        {
            public byte m_PropertyAdapter;
            public byte m_PolicyAdapter;
            public ushort attributeAdapter;
            public byte[] m_GlobalAdapter;
            public EARZEN_DSPParameter m_ServerAdapter;
            /// <summary>
            /// Throws on null input. Otherwise it reads the two leading bytes and the
            /// length-prefixed payload, which becomes a new EARZEN_DSPParameter.
            /// </summary>
            public static AccountAdapter PrintRule(byte[] config)
            {
                if (config == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201768));

                AccountAdapter d = new AccountAdapter();
                using (System.IO.BinaryReader e = new System.IO.BinaryReader(new System.IO.MemoryStream(config)))
                {
                    d.m_PropertyAdapter = e.ReadByte();
                    d.m_PolicyAdapter = e.ReadByte();
                    d.attributeAdapter = e.ReadUInt16();
                    d.m_GlobalAdapter = e.ReadBytes(d.attributeAdapter);
                }
                d.m_ServerAdapter = new EARZEN_DSPParameter(d.m_GlobalAdapter);
                return d;
            }

            public byte[] SetupRule()
            {
                if (m_ServerAdapter == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(201768));

                m_GlobalAdapter = m_ServerAdapter.toBinaryData();
                attributeAdapter = (ushort)m_GlobalAdapter.Length;

                List<byte> b = new List<byte>();
                b.Add(m_PropertyAdapter);
                b.Add(m_PolicyAdapter);

                b.AddRange(System.BitConverter.GetBytes(attributeAdapter));
                b.AddRange(m_GlobalAdapter);

                return b.ToArray();
            }
            public AccountAdapter() => InvocationVisitorResolver.PopFilter();
        }
    }
}
