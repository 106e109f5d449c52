/*
 * Table of protocol constants held as public static fields: two 2-byte frame headers and a set of
 * named command bytes. Reflection-based lookups work by name and by value. CalcInstance maps a
 * field name to its byte, and OrderInstance lists the byte fields whose names start with an
 * underscore. RestartInstance maps a byte back to a name for logs and error messages. Only
 * byte-typed fields take part, so the two header arrays never match.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WeldaRex.Consumers {
    public class DispatcherAnnotation {
        // root flags
        public static readonly byte[] m_DescriptorAnnotation = { (byte)'C', (byte)'B' };
        public static readonly byte[] initializerAnnotation = { (byte)'c', (byte)'b' };
        /// <summary>
        /// These fields are not readonly, so a value changed at run time also changes what the
        /// lookups return.
        /// </summary>
        public static byte tokenizerAnnotation = 0x01;
        public static byte m_AuthenticationAnnotation = 0x02;
        public static byte _InterceptorAnnotation = 0x03;
        public static byte m_StubAnnotation = 0x04;
        public static byte m_RepositoryAnnotation = 0x05;
        public static byte expressionAnnotation = 0x07;
        public static byte regAnnotation = 0x08;
        public static byte m_ModelAnnotation = 0x09;
        public static byte messageAnnotation = 0x0A;
        public static byte proccesorAnnotation = 0x0C;
        public static byte m_FacadeAnnotation = 0x0D;
        public static byte managerAnnotation = 0x0E;
        public static byte _TokenAnnotation = 0x52;
        public static byte m_UtilsAnnotation = 0x53;
        public static byte m_MethodAnnotation = 0x54;
        public static byte m_ReponseAnnotation = 0x55;
        public static byte _RegistryAnnotation = 0x56;
        public static byte contextAnnotation = 0x57;
        public static byte classAnnotation = 0x59;
        public static byte m_IndexerAnnotation = 0x92;
        public static byte algoAnnotation = 0xA0;
        public static byte requestAnnotation = 0xA1;
        public static byte _BridgeAnnotation = 0x60;
        public static byte mapperAnnotation = 0x61;
        public static byte _FactoryAnnotation = 0x63;
        public static byte taskAnnotation = 0x64;

        public static byte m_DefinitionAnnotation = 0x6F;
        public static byte _ProcAnnotation = 0xB0;

        static DispatcherAnnotation() {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }
        public DispatcherAnnotation() {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// Matches the name exactly and case-sensitively. An unknown name, or the name of a header
        /// array, throws.
        /// </summary>
        public static byte CalcInstance(string ident) {
            MemberInfo[] members = typeof(DispatcherAnnotation).GetMembers();
            foreach (MemberInfo member in members) {
                if (member.MemberType != MemberTypes.Field) { continue; }
                object obj = typeof(DispatcherAnnotation).GetField(member.Name).GetValue(null);
                if (!(obj is byte)) { continue; }
                byte b = (byte)obj;
                if (member.Name.Equals(ident)) { return b; }
            }
            throw new Exception("Root element not found in constants class: " + ident);
        }
        /// <summary>
        /// Example: _InterceptorAnnotation, _TokenAnnotation and the other underscore-prefixed byte
        /// fields are returned. Their order follows GetMembers, which reflection does not
        /// guarantee.
        /// </summary>
        public static List<string> OrderInstance() {
            List<string> flags = new List<string>();
            MemberInfo[] members = typeof(DispatcherAnnotation).GetMembers();
            foreach (MemberInfo member in members) {
                if (member.MemberType != MemberTypes.Field) { continue; }
                object obj = typeof(DispatcherAnnotation).GetField(member.Name).GetValue(null);
                if (!(obj is byte)) { continue; }
                byte b = (byte)obj;
                if (member.Name.StartsWith("_")) { flags.Add(member.Name); }
            }
            return flags;
        }
        /// <summary>
        /// Returns the first field with that value whose name does not start with an underscore.
        /// Example: 0x61 gives "mapperAnnotation". 0x03 gives "unrecognized flag", because its only
        /// field, _InterceptorAnnotation, is skipped; bytes with no field at all, such as 0x00 or
        /// 0x20, give the same result.
        /// </summary>
        public static string RestartInstance(byte flagskey) {
            MemberInfo[] members = typeof(DispatcherAnnotation).GetMembers();
            foreach (MemberInfo member in members) {
                if (member.MemberType != MemberTypes.Field) { continue; }
                object obj = typeof(DispatcherAnnotation).GetField(member.Name).GetValue(null);
                if (!(obj is byte)) { continue; }
                byte b = (byte)obj;
                if (b == flagskey) {
                    if (member.Name.StartsWith("_")) { continue; }
                    if (member.Name.StartsWith("__")) { continue; }
                    return member.Name;
                }
            }
            return "unrecognized flag";
        }
    }
}
