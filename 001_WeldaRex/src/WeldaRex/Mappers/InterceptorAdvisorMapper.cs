/*
 * Checks and trims byte images whose headers carry stored 16-bit checksums. RegisterDatabase reads
 * one BaseFieldWatcher header at the reader's position and verifies two checksums, one over the
 * header tail plus the section after it and one over the body. It picks
 * CollectionResolver.RestartListener or VisitorVisitor.ManageDatabase depending on rulesResolver.
 * FindDatabase applies RegisterDatabase to two headers placed one after the other and cuts the
 * list to their combined length. PrintDatabase either verifies a single image or, with
 * compareconnection, writes fresh checksums into the list in place. AddDatabase and FillDatabase
 * work on the separate AttributeResolver header type, logging through the shared _TemplateVisitor.
 */
using LantaDex.Definitions;
using LantaDex.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WeldaRex.Consumers;
using WeldaRex.Filters;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Watchers;

namespace WeldaRex.Mappers
{



    public class InterceptorAdvisorMapper
    {

        public static bool _InterpreterVisitor = false;
        private static HelperField _TemplateVisitor;
        /// <summary>
        /// When true, AddDatabase also logs the image size and its first 32 bytes.
        /// </summary>
        static bool merchantVisitor = false;

        /// <summary>
        /// Sets up _TemplateVisitor before any static method runs, since AddDatabase logs through
        /// it on failure.
        /// </summary>
        static InterceptorAdvisorMapper()
        {
            InvocationVisitorResolver.PopFilter();
            _InterpreterVisitor = false;
            _TemplateVisitor = HelperField.CalculateError();
            merchantVisitor = false;
        }

        public InterceptorAdvisorMapper()
        {
            InvocationVisitorResolver.PopFilter();
        }


        /// <summary>
        /// Example: if the first header has m_ExceptionResolver 32, broadcasterResolver 100 and
        /// watcherResolver 1000, offset is 1132. Because 1000 % 16 is 8, another 8 bytes of padding
        /// are added and the second header is read at 1140. The result is a new list holding the
        /// first totalLength bytes; bytes past it are dropped.
        /// </summary>
        public static List<byte> FindDatabase(List<byte> image, Interpreter ivk = null)
        {


            byte[] data = image.ToArray();

            BinaryReader reader = new BinaryReader(new MemoryStream(data));




            BaseFieldWatcher firstHeader = RegisterDatabase(reader);

            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(39750) + firstHeader.PatchListener());



            uint offset = firstHeader.m_ExceptionResolver + firstHeader.broadcasterResolver + firstHeader.watcherResolver;
            if (firstHeader.watcherResolver % 16 != 0)
            {
                // The padding is computed from watcherResolver alone, not from the whole offset.
                uint dele16 = 16 - firstHeader.watcherResolver % 16;
                offset += dele16;
                CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(39818) + (firstHeader.watcherResolver % 16).ToString());
            }


            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
            BaseFieldWatcher secondHeader = RegisterDatabase(reader);

            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(39874) + secondHeader.PatchListener());





            // The second image is counted from offset, using the fixed
            // BaseFieldWatcher._PropertyResolver plus the second header's two lengths. The value
            // must not exceed image.Count, or the next check throws.
            int totalLength = (int)(offset + BaseFieldWatcher._PropertyResolver + secondHeader.broadcasterResolver + secondHeader.watcherResolver);









            if (totalLength > image.Count) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(39942));

            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(39982) + image.Count.ToString());
            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(40020) + totalLength.ToString());


            return image.GetRange(0, totalLength);






        }







        /// <summary>
        /// Leaves the stream just past the body, which is what lets FindDatabase seek onward from
        /// there. Example: with m_ExceptionResolver 32 and broadcasterResolver 100, the first
        /// checksum covers the 116 bytes starting at start+16.
        /// </summary>
        public static BaseFieldWatcher RegisterDatabase(BinaryReader param)
        {


            long start = param.BaseStream.Position;



            BaseFieldWatcher header = BaseFieldWatcher.SortListener(param, true);
            bool is_analysis_Ver = header.rulesResolver == ProcConsumer.m_RecordPublisher;





            // The first 16 bytes hold the header checksum (offsets 14 and 15, as PrintDatabase
            // writes them), so they are skipped. The body checksum, at offsets 46 and 47, lies
            // inside this range, so it must be stored before the header checksum is worked out.
            param.BaseStream.Position = start + 16;


            int length = (int)header.m_ExceptionResolver - 16 + (int)header.broadcasterResolver;


            byte[] buf = param.ReadBytes(length);


            ushort strcrc = is_analysis_Ver ? CollectionResolver.RestartListener(buf, uint.MaxValue) : VisitorVisitor.ManageDatabase(buf);

            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(40058) + BitConverter.ToString(BitConverter.GetBytes(header._ParserResolver)));
            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(40100) + BitConverter.ToString(BitConverter.GetBytes(strcrc)));




            // A mismatch stops the whole parse, so the body is never read.
            if (strcrc != header._ParserResolver)
            {

                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(23300));
            }



            byte[] buf2 = param.ReadBytes((int)header.watcherResolver);
            ushort bincrc = is_analysis_Ver ? CollectionResolver.RestartListener(buf2, uint.MaxValue) : VisitorVisitor.ManageDatabase(buf2);


            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(40142) + BitConverter.ToString(BitConverter.GetBytes(header._ParameterResolver)));
            CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(40182) + BitConverter.ToString(BitConverter.GetBytes(bincrc)));



            if (bincrc != header._ParameterResolver)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(40222));
            }


            return header;

        }


        /// <summary>
        /// instance is changed in place when loadfield or compareconnection is set. loadfield
        /// forces the RestartListener checksum and writes the low byte of rulesResolver to offset
        /// 8. compareconnection skips checksum verification and instead stores the body checksum,
        /// then recomputes the header checksum over the patched bytes and stores it at offsets 14
        /// and 15. That order matters because the header range includes the body checksum.
        /// </summary>
        public static List<byte> PrintDatabase(List<byte> instance, bool compareconnection, bool loadfield = false)
        {


            MemoryStream ms = new MemoryStream(instance.ToArray());

            BinaryReader br = new BinaryReader(ms);


            BaseFieldWatcher header = BaseFieldWatcher.SortListener(br, true);


            if (loadfield)
            {
                header.rulesResolver = ProcConsumer.m_RecordPublisher;
                instance[8] = (byte)header.rulesResolver;
            }


            bool is_analysis_Ver = header.rulesResolver == ProcConsumer.m_RecordPublisher;





            br.BaseStream.Position = 16;



            // This pass reads 32 + broadcasterResolver bytes. That matches the m_ExceptionResolver
            // - 16 + broadcasterResolver length used elsewhere only when m_ExceptionResolver is
            // 48. Anything over 1048576 bytes is refused, with both header values put into the
            // message.
            int jump = 32 + (int)header.broadcasterResolver;


            if (jump > 1048576) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(40272) + header.broadcasterResolver.ToString() + AnnotationAdvisorRule.AwakeSingleton(40316) + header.m_ExceptionResolver.ToString());


            byte[] buf = br.ReadBytes(jump);





            ushort strcrc = is_analysis_Ver ? CollectionResolver.RestartListener(buf, uint.MaxValue) : VisitorVisitor.ManageDatabase(buf);




            // In write mode this first header checksum is ignored; a new one is computed after the
            // body checksum has been patched in.
            if (compareconnection)
            {
            }
            else
            {

                if (strcrc != header._ParserResolver)
                {

                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(23300));
                }
            }

            byte[] buf2 = br.ReadBytes((int)header.watcherResolver);
            ushort binCrc = is_analysis_Ver ? CollectionResolver.RestartListener(buf2, uint.MaxValue) : VisitorVisitor.ManageDatabase(buf2);




            if (compareconnection)
            {

                byte[] crcBytes = BitConverter.GetBytes(binCrc);

                // 55 - 9 and 56 - 9 are offsets 46 and 47. With loadfield the same checksum is
                // also copied to offsets 10 and 11.
                instance[55 - 9] = crcBytes[0];
                instance[56 - 9] = crcBytes[1];
                if (loadfield)
                {
                    instance[10] = crcBytes[0];
                    instance[11] = crcBytes[1];
                }
            }

            else
            {

                if (binCrc != header._ParameterResolver)
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(40222));
                }
            }


            ms.Close();




            if (compareconnection)
            {
                // Reparses a fresh copy of the patched list, so the header checksum sees the new
                // body checksum bytes. is_analysis_Ver keeps the value taken before the reparse.
                ms = new MemoryStream(instance.ToArray());
                br = new BinaryReader(ms);


                header = BaseFieldWatcher.SortListener(br, true);


                br.BaseStream.Position = 16;



                jump = (int)header.m_ExceptionResolver - 16 + (int)header.broadcasterResolver;


                buf = br.ReadBytes(jump);


                strcrc = is_analysis_Ver ? CollectionResolver.RestartListener(buf, uint.MaxValue) : VisitorVisitor.ManageDatabase(buf);



                byte[] buf1 = BitConverter.GetBytes(strcrc);

                instance[14] = buf1[0];
                instance[15] = buf1[1];




            }







            // The trimmed length counts from the start of the list. A list shorter than this
            // throws, and any bytes beyond it are dropped.
            int totalLength = (int)(BaseFieldWatcher._PropertyResolver + header.broadcasterResolver + header.watcherResolver);


            if (totalLength > instance.Count)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(39942));
            }



            return instance.GetRange(0, totalLength);
        }




        /// <summary>
        /// Passes only ident and isresult on to AddDatabase.
        /// </summary>
        public static bool SetupDatabase(List<byte> ident, bool isresult, bool canfield, Interpreter def2 = null)
        {







            return AddDatabase(ident, isresult);







        }




        /// <summary>
        /// Reads an AttributeResolver header and checksums the GetListener() bytes that follow
        /// offset 8, always with ManageDatabase. With overrideord, the new checksum is written to
        /// offsets 6 and 7. The return value still compares it with the stored value read before
        /// that write, so it can be false even after patching. Without overrideord, a mismatch
        /// throws. Any failure is passed to _TemplateVisitor.CompareError and then rethrown as a
        /// plain Exception that keeps only the message.
        /// </summary>
        public static bool AddDatabase(List<byte> reference, bool overrideord)
        {



            if (merchantVisitor)
            {
                _TemplateVisitor.log(AnnotationAdvisorRule.AwakeSingleton(40332) + reference.Count.ToString());



                _TemplateVisitor.log(AnnotationAdvisorRule.AwakeSingleton(40360) + BitConverter.ToString(reference.GetRange(0, 32).ToArray()));
            }
            try
            {
                using (BinaryReader br = new BinaryReader(new MemoryStream(reference.ToArray())))
                {



                    AttributeResolver header = AttributeResolver.DisableListener(br);
                    // The checksum starts at offset 8, so the stored value at offsets 6 and 7 is
                    // not part of what it covers.
                    br.BaseStream.Position = 8;



                    int length = header.GetListener();


                    byte[] buf = br.ReadBytes(length);



                    ushort strcrc = VisitorVisitor.ManageDatabase(buf);
                    CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(40380) + BitConverter.ToString(BitConverter.GetBytes(header.m_MappingResolver)));
                    CustomerPublisherDef.OrderListener(AnnotationAdvisorRule.AwakeSingleton(40406) + BitConverter.ToString(BitConverter.GetBytes(strcrc)));

                    if (overrideord)
                    {
                        byte[] crcBytes = BitConverter.GetBytes(strcrc);

                        reference[6] = crcBytes[0];
                        reference[7] = crcBytes[1];
                    }
                    else
                    {

                        if (header.m_MappingResolver != strcrc)
                        {
                            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(23300));
                        }
                    }

                    return header.m_MappingResolver == strcrc;


                }



            }
            catch (Exception ex)
            {
                _TemplateVisitor.CompareError(ex);



                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns a new list: the bytes from ResolveListener() followed by StartListener() bytes
        /// read from wherever DisableListener left the stream. If CollectListener(null) rejects the
        /// header, it throws before reading anything. The shown code never writes to config.
        /// </summary>
        public static List<byte> FillDatabase(List<byte> config)
        {
            List<byte> retList = new List<byte>();
            using (BinaryReader br = new BinaryReader(new MemoryStream(config.ToArray())))
            {
                AttributeResolver writeHeader = AttributeResolver.DisableListener(br);
                if (!writeHeader.CollectListener(null)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(40432));






                byte[] buf = br.ReadBytes((int)writeHeader.StartListener());
                retList.AddRange(writeHeader.ResolveListener());
                retList.AddRange(buf);



            }
            return retList;

        }


    }
}
