/*
 * Carries two raw byte blocks of 48*2*2 = 192 and 6*10*4*4*2 = 1920 bytes. FindObject reads them
 * back to back and RegisterObject concatenates them, 2112 bytes in all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LantaDex.Models;
using System.IO;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace LantaDex.Serialization
{
    public class DicPageDeSerializer
    {
        public byte[] adapterThread;
        public byte[] m_ParamsThread;
        public DicPageDeSerializer()
        {
            InvocationVisitorResolver.PopFilter();
            adapterThread = new byte[48 * 2 * 2];
            m_ParamsThread = new byte[6 * 10 * 4 * 4 * 2];
            for (int i = 0; i < adapterThread.Length; i++)
                adapterThread[i] = 0;
            for (int i = 0; i < m_ParamsThread.Length; i++)
                m_ParamsThread[i] = 0;
        }

        /// <summary>
        /// ReadBytes returns fewer bytes when the stream ends early. A short input therefore yields
        /// shorter arrays without an error, and RegisterObject then writes fewer than 2112 bytes.
        /// </summary>
        public static DicPageDeSerializer FindObject(BinaryReader value)
        {
            DicPageDeSerializer _returner = new DicPageDeSerializer();
            byte[] lb = value.ReadBytes(48 * 2 * 2);
            _returner.adapterThread = lb;
            lb = value.ReadBytes(6 * 10 * 4 * 4 * 2);
            _returner.m_ParamsThread = lb;
            return _returner;
        }

        /// <summary>
        /// Writes the arrays as stored, with no length prefix, so any reader must know both sizes
        /// in advance.
        /// </summary>
        public byte[] RegisterObject()
        {
            List<byte> data = new List<byte>();
            data.AddRange(adapterThread);
            data.AddRange(m_ParamsThread);
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(167652) + data.Count.ToString());
            return data.ToArray();
        }
    }
}
