/*
 * Scans a binary file for headers that start with one of three four-byte signatures, and maps
 * two-byte tags to and from CompositionEventState values. CountDatabase loads the whole file into
 * memory and steps through it in 16-byte chunks. When CalcDatabase accepts a chunk, CountDatabase
 * rewinds to the start of that chunk and lets BaseFieldWatcher.SortListener parse the header
 * there. ValidateDatabase then turns the header's _RefResolver into a category, and the offset and
 * category are printed. ComputeDatabase is the reverse table from category to tag, and
 * ConnectDatabase applies it to a ConnectionPageDeSerializer's m_RegistryConsumer.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using WeldaRex.Consumers;
using WeldaRex.Consumers.AdvisorVisitor;
using WeldaRex.Definitions;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Watchers;

namespace LantaDex.Models
{
    public class FactoryAnnotationModel
    {



        /// <summary>
        /// The first three arrays are four-byte header signatures, compared as whole uint values by
        /// CalcDatabase, OrderDatabase and RestartDatabase. The remaining arrays are two-byte tags:
        /// ValidateDatabase tests them and ComputeDatabase returns them.
        /// </summary>
        public readonly static byte[] predicateVisitor = new byte[] { 0x50, 0x58, 0x41, 0x54 };
        public readonly static byte[] m_AccountVisitor = new byte[] { 0x41, 0x57, 0x44, 0x43 };
        public readonly static byte[] m_PropertyVisitor = new byte[] { 0x50, 0x58, 0x44, 0x43 };
        public readonly static byte[] policyVisitor = new byte[] { 0x4D, 0x43 };
        public readonly static byte[] m_AttributeVisitor = new byte[] { 0x44, 0x43 };
        public readonly static byte[] globalVisitor = new byte[] { 0x44, 0x33 };
        public readonly static byte[] _ServerVisitor = new byte[] { 0x44, 0x50 };
        public readonly static byte[] mappingVisitor = new byte[] { 0x41, 0x44 };
        public readonly static byte[] configVisitor = new byte[] { 0x44, 0x32 };
        public readonly static byte[] _SpecificationVisitor = new byte[] { 0x4D, 0x50 };
        public readonly static byte[] filterVisitor = new byte[] { 0x43, 0x54 };
        public readonly static byte[] m_GetterVisitor = new byte[] { 0x43, 0x30 };
        public readonly static byte[] strategyVisitor = new byte[] { 0x43, 0x31 };
        public readonly static byte[] m_CallbackVisitor = new byte[] { 0x43, 0x32 };
        public readonly static byte[] mockVisitor = new byte[] { 0x43, 0x33 };
        public readonly static byte[] printerVisitor = new byte[] { 0x58, 0x50 };
        public readonly static byte[] m_ValVisitor = new byte[] { 0x41, 0x43 };
        public readonly static byte[] m_StructVisitor = new byte[] { 0x41, 0x50 };
        public readonly static byte[] setterVisitor = new byte[] { 0x41, 0x4E };
        /// <summary>
        /// ComputeDatabase returns this tag for OTA_Tmp, but ValidateDatabase has no branch for it,
        /// so reading this tag back yields UNKNOW.
        /// </summary>
        public readonly static byte[] containerVisitor = new byte[] { 0x4F, 0x54 };
        public readonly static byte[] _CollectionVisitor = new byte[] { 0x52, 0x4F };

        /// <summary>
        /// The static constructor runs PopFilter once, before the type is first used; the instance
        /// constructor runs it again for every new instance.
        /// </summary>
        static FactoryAnnotationModel()
        {
            InvocationVisitorResolver.PopFilter();
        }

        public FactoryAnnotationModel()
        {
            InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// task is a file path, and the whole file is read into memory at once. Any exception, such
        /// as a missing file or a header cut short, is caught here and its message and stack trace
        /// are printed, so callers never see a failure. A chunk that does not match advances the
        /// scan by 16 bytes, so headers are found only at 16-byte steps. After a match, scanning
        /// goes on from wherever SortListener left the stream.
        /// </summary>
        public static void CountDatabase(string task)
        {
            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(task))))
                {

                    while (reader.BaseStream.Position < reader.BaseStream.Length)
                    {
                        long headerStart = reader.BaseStream.Position;
                        // Near the end of the file ReadBytes can return fewer than 16 bytes;
                        // CalcDatabase rejects anything shorter than four.
                        byte[] val = reader.ReadBytes(16);

                        if (CalcDatabase(val))
                        {
                            // Rewinding is needed because SortListener parses the header from its
                            // first byte, and the signature bytes have already been consumed.
                            reader.BaseStream.Position = headerStart;
                            BaseFieldWatcher watcher = BaseFieldWatcher.SortListener(reader, false);

                            CompositionEventState checker = ValidateDatabase(watcher._RefResolver);


                            // The line shows the header offset, formatted with the format text
                            // from AwakeSingleton(2022), followed by the enum name of the
                            // category.
                            Console.WriteLine(
                                    AnnotationAdvisorRule.AwakeSingleton(39698) + headerStart.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(5332) + checker.ToString());




                        }


                    }
                }


            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }


        }





        /// <summary>
        /// Returns false for null or for fewer than four bytes. Both the chunk and each signature
        /// go through the same BitConverter.ToUInt32 call, so a match means the first four bytes
        /// are equal byte for byte, whatever the machine's byte order.
        /// </summary>
        public static bool CalcDatabase(byte[] task)
        {

            if (task == null || task.Length < predicateVisitor.Length) return false;
            uint num = BitConverter.ToUInt32(task, 0);
            if (BitConverter.ToUInt32(predicateVisitor, 0) == num) return true;
            else if (BitConverter.ToUInt32(m_AccountVisitor, 0) == num) return true;
            else if (BitConverter.ToUInt32(m_PropertyVisitor, 0) == num) return true;
            else return false;
        }
        /// <summary>
        /// Accepts only the first two signatures; RestartDatabase accepts only the third. Between
        /// them they split the set that CalcDatabase accepts. init_max must come from the same
        /// ToUInt32 conversion, or the byte order will not line up.
        /// </summary>
        public static bool OrderDatabase(uint init_max)
        {

            if (BitConverter.ToUInt32(predicateVisitor, 0) == init_max) return true;
            else if (BitConverter.ToUInt32(m_AccountVisitor, 0) == init_max) return true;

            else return false;
        }
        public static bool RestartDatabase(uint num_def)
        {

            if (BitConverter.ToUInt32(m_PropertyVisitor, 0) == num_def) return true;
            else return false;
        }


        /// <summary>
        /// BitConverter.GetBytes turns the value into two bytes in machine byte order before each
        /// tag is tested. Branches are tried from top to bottom and the first one RatePublisher
        /// accepts wins, so reordering them can change the result. If nothing matches, the result
        /// is UNKNOW.
        /// </summary>
        public static CompositionEventState ValidateDatabase(ushort length_def)
        {


            byte[] val_catagory = BitConverter.GetBytes(length_def);


            if (PrototypeObserverService.RatePublisher(val_catagory, policyVisitor)) return CompositionEventState.MCU_CODE;
            else if (PrototypeObserverService.RatePublisher(val_catagory, m_AttributeVisitor)) return CompositionEventState.DSP_CODE;
            else if (PrototypeObserverService.RatePublisher(val_catagory, configVisitor)) return CompositionEventState.DHA_CODE;
            else if (PrototypeObserverService.RatePublisher(val_catagory, filterVisitor)) return CompositionEventState.CUST_DEFAULT;

            else if (PrototypeObserverService.RatePublisher(val_catagory, _ServerVisitor)) return CompositionEventState.DSP_PARAM;
            else if (PrototypeObserverService.RatePublisher(val_catagory, _SpecificationVisitor)) return CompositionEventState.MP_DATA;
            else if (PrototypeObserverService.RatePublisher(val_catagory, mappingVisitor)) return CompositionEventState.AUDIO_DATA;

            else if (PrototypeObserverService.RatePublisher(val_catagory, m_GetterVisitor)) return CompositionEventState.Customer0;

            else if (PrototypeObserverService.RatePublisher(val_catagory, strategyVisitor)) return CompositionEventState.Customer1;

            else if (PrototypeObserverService.RatePublisher(val_catagory, m_CallbackVisitor)) return CompositionEventState.HA_Parameter;


            else if (PrototypeObserverService.RatePublisher(val_catagory, mockVisitor)) return CompositionEventState.Customer3;

            else if (PrototypeObserverService.RatePublisher(val_catagory, printerVisitor)) return CompositionEventState.MCU_XIP_Code;

            else if (PrototypeObserverService.RatePublisher(val_catagory, m_ValVisitor)) return CompositionEventState.AP_Code;
            else if (PrototypeObserverService.RatePublisher(val_catagory, m_StructVisitor)) return CompositionEventState.AP_Parameter;



            else if (PrototypeObserverService.RatePublisher(val_catagory, setterVisitor)) return CompositionEventState.ANC_Parameter;

            else if (PrototypeObserverService.RatePublisher(val_catagory, globalVisitor)) return CompositionEventState.DSP1_DYNAMIC_CODE;
            else if (PrototypeObserverService.RatePublisher(val_catagory, _CollectionVisitor)) return CompositionEventState.ROM;


            else return CompositionEventState.UNKNOW;
        }


        /// <summary>
        /// Fails the same way ComputeDatabase does when the category has no tag.
        /// </summary>
        public static byte[] ConnectDatabase(ConnectionPageDeSerializer res)
        {





            return ComputeDatabase(res.m_RegistryConsumer);
        }
        /// <summary>
        /// Returns the shared static array itself, so writing into the result changes the table for
        /// every caller. UNKNOW, and any other category without a branch, throws an Exception whose
        /// message ends with the category name.
        /// </summary>
        public static byte[] ComputeDatabase(CompositionEventState init)
        {
            if (init == CompositionEventState.MCU_CODE) return policyVisitor;

            else if (init == CompositionEventState.DSP_CODE) return m_AttributeVisitor;
            else if (init == CompositionEventState.DSP1_DYNAMIC_CODE) return globalVisitor;
            else if (init == CompositionEventState.DSP_PARAM) return _ServerVisitor;
            else if (init == CompositionEventState.AUDIO_DATA) return mappingVisitor;
            else if (init == CompositionEventState.DHA_CODE) return configVisitor;


            else if (init == CompositionEventState.MP_DATA) return _SpecificationVisitor;
            else if (init == CompositionEventState.CUST_DEFAULT) return filterVisitor;
            else if (init == CompositionEventState.Customer0) return m_GetterVisitor;
            else if (init == CompositionEventState.Customer1) return strategyVisitor;
            else if (init == CompositionEventState.HA_Parameter) return m_CallbackVisitor;
            else if (init == CompositionEventState.Customer3) return mockVisitor;
            else if (init == CompositionEventState.MCU_XIP_Code) return printerVisitor;
            else if (init == CompositionEventState.AP_Code) return m_ValVisitor;
            else if (init == CompositionEventState.AP_Parameter) return m_StructVisitor;
            else if (init == CompositionEventState.OTA_Tmp) return containerVisitor;
            else if (init == CompositionEventState.ANC_Parameter) return setterVisitor;
            else if (init == CompositionEventState.ROM) return _CollectionVisitor;
            else throw new Exception(AnnotationAdvisorRule.AwakeSingleton(39720) + init.ToString());
        }
    }
}
