/*
 * Builds outgoing command packets as byte arrays and parses incoming packets one byte at a time,
 * handing finished packets to subscribed handlers. Every builder returns a fresh array: a 4-byte
 * header (byte 0 always zero, byte 1 the number of payload bytes that follow the header, bytes 2
 * and 3 two selector values), then the arguments. Multi-byte integers are written low byte first,
 * and each variable-length array gets a one-byte length prefix. NewResolver writes a built packet
 * to a SerialPort and raises a busy flag. VisitResolver collects received bytes in a shared buffer
 * until the length in the header is reached, clears that flag when a response arrives, and raises
 * one of six events according to the selector bytes.
 */
using Bluegiga.BLE.Events.ATTClient;
using Bluegiga.BLE.Events.Connection;
using Bluegiga.BLE.Events.GAP;
using Bluegiga.BLE.Responses.Connection;
using System;
using System.IO.Ports;
using System.Linq;
using WeldaRex.Resolver;

namespace LantaDex.Objects
{
    /// <summary>
    /// Holds no state for the builders; only the receive buffer, parse counters and flags below are
    /// shared, between VisitResolver, NewResolver and the flag accessors. An instance is not
    /// guarded for concurrent use, so feeding bytes from one thread while sending from another
    /// leaves the flag and buffer unsynchronised.
    /// </summary>
    public class CallbackCustomerObject
    {
        /// <summary>
        /// Payload is one byte, so byte 1 is 1 and the packet is 5 bytes long; byte 2 is 0 for
        /// every builder from here through ReadIssuer, with byte 3 running 0 to 17.
        /// </summary>
        public byte[] DisableIssuer(byte res_Low)
        {
            return new byte[] { 0, 1, 0, 0, res_Low };
        }


        /// <summary>
        /// A header with a payload count of 0 is a complete packet; the other parameterless
        /// builders follow the same four-byte form with different selector bytes.
        /// </summary>
        public byte[] GetIssuer()
        {
            return new byte[] { 0, 0, 0, 1 };
        }


        public byte[] IncludeIssuer()
        {
            return new byte[] { 0, 0, 0, 2 };
        }


        /// <summary>
        /// The ushort is split low byte first, then the flag byte follows. Example:
        /// CloneIssuer(0x1234, 7) gives {0, 3, 0, 3, 0x34, 0x12, 7}, where the 3 in byte 1 counts
        /// the three argument bytes.
        /// </summary>
        public byte[] CloneIssuer(ushort previous_task, byte flags_second)
        {
            return new byte[] { 0, 3, 0, 3, (byte)previous_task, (byte)(previous_task >> 8), flags_second };
        }


        /// <summary>
        /// Two payload bytes for one ushort, low byte first, so 300 (0x012C) is written as 0x2C,
        /// 0x01.
        /// </summary>
        public byte[] ResolveIssuer(ushort task_amount)
        {
            return new byte[] { 0, 2, 0, 4, (byte)task_amount, (byte)(task_amount >> 8) };
        }


        public byte[] CollectIssuer()
        {
            return new byte[] { 0, 0, 0, 5 };
        }


        public byte[] RateIssuer()
        {
            return new byte[] { 0, 0, 0, 6 };
        }


        /// <summary>
        /// The uint takes four bytes, lowest first, then one more byte, giving a payload count of
        /// 5. Example: 0x01020304 with min_token 9 gives bytes 4, 3, 2, 1, 9 after the header.
        /// </summary>
        public byte[] ResetIssuer(uint startsetup, byte min_token)
        {
            return new byte[] { 0, 5, 0, 7, (byte)startsetup, (byte)(startsetup >> 8), (byte)(startsetup >> 16), (byte)(startsetup >> 24), min_token };
        }


        public byte[] MoveIssuer()
        {
            return new byte[] { 0, 0, 0, 8 };
        }


        /// <summary>
        /// Variable-length form: the header, one fixed byte, a length byte, then the array.
        /// Example: a 3-byte counter gives a 9-byte packet whose byte 1 is 5 (the fixed byte, the
        /// length byte and the three data bytes) and byte 5 is 3. A null counter throws before
        /// anything is built.
        /// </summary>
        public byte[] RemoveIssuer(byte referencemin, byte[] counter)
        {
            byte[] b = new byte[6 + counter.Length];
            // Both length values are cast to byte, so an array longer than 253 bytes wraps the
            // payload count while the packet still carries all the data; byte 0 is always zero, so
            // no higher length bits are set.
            Array.Copy(new byte[] { 0, (byte)(2 + counter.Length), 0, 9, referencemin, (byte)(counter.Length) }, 0, b, 0, 6);
            Array.Copy(counter, 0, b, 6, counter.Length);
            return b;
        }


        /// <summary>
        /// Builds a fixed 11-byte packet: the six zeros at offsets 4 to 9 are placeholders, and
        /// indexsecond sits at offset 10.
        /// </summary>
        public byte[] QueryIssuer(byte[] v, byte indexsecond)
        {
            byte[] b = new byte[11];
            Array.Copy(new byte[] { 0, 7, 0, 10, 0, 0, 0, 0, 0, 0, indexsecond }, 0, b, 0, 11);
            // Copies exactly the first six bytes of v over the placeholders; a longer array is cut
            // to six, while a shorter or null one makes Array.Copy throw.
            Array.Copy(v, 0, b, 4, 6);
            return b;
        }


        /// <summary>
        /// Same layout as QueryIssuer, differing only in byte 3 (11 instead of 10); value must also
        /// hold at least six bytes.
        /// </summary>
        public byte[] ExcludeIssuer(byte[] value, byte numb)
        {
            byte[] b = new byte[11];
            Array.Copy(new byte[] { 0, 7, 0, 11, 0, 0, 0, 0, 0, 0, numb }, 0, b, 0, 11);
            Array.Copy(value, 0, b, 4, 6);
            return b;
        }


        public byte[] ListIssuer()
        {
            return new byte[] { 0, 0, 0, 12 };
        }


        /// <summary>
        /// Two single-byte arguments placed in the order given, payload count 2.
        /// </summary>
        public byte[] PushIssuer(byte num_init, byte min_selection)
        {
            return new byte[] { 0, 2, 0, 13, num_init, min_selection };
        }


        public byte[] InstantiateIssuer(byte last_min, byte position_reg, byte row_template)
        {
            return new byte[] { 0, 3, 0, 14, last_min, position_reg, row_template };
        }


        /// <summary>
        /// Array-only form: a 5-byte header and length prefix, then the data, so an empty array
        /// yields {0, 1, 0, 15, 0}. TestIssuer, FlushIssuer and ReadIssuer share this shape and
        /// differ only in byte 3.
        /// </summary>
        public byte[] TestIssuer(byte[] last)
        {
            byte[] b = new byte[5 + last.Length];
            Array.Copy(new byte[] { 0, (byte)(1 + last.Length), 0, 15, (byte)(last.Length) }, 0, b, 0, 5);
            Array.Copy(last, 0, b, 5, last.Length);
            return b;
        }


        public byte[] FlushIssuer(byte[] def)
        {
            byte[] b = new byte[5 + def.Length];
            Array.Copy(new byte[] { 0, (byte)(1 + def.Length), 0, 16, (byte)(def.Length) }, 0, b, 0, 5);
            Array.Copy(def, 0, b, 5, def.Length);
            return b;
        }


        public byte[] ReadIssuer(byte[] v)
        {
            byte[] b = new byte[5 + v.Length];
            Array.Copy(new byte[] { 0, (byte)(1 + v.Length), 0, 17, (byte)(v.Length) }, 0, b, 0, 5);
            Array.Copy(v, 0, b, 5, v.Length);
            return b;
        }


        /// <summary>
        /// Byte 2 becomes 1 for the builders from here through CompareIssuer, with byte 3
        /// restarting at 0.
        /// </summary>
        public byte[] StartIssuer()
        {
            return new byte[] { 0, 0, 1, 0 };
        }


        public byte[] EnableIssuer()
        {
            return new byte[] { 0, 0, 1, 1 };
        }


        public byte[] InterruptIssuer()
        {
            return new byte[] { 0, 0, 1, 2 };
        }


        /// <summary>
        /// A ushort, then a length-prefixed array: 7 fixed bytes before the data. With a 2-byte
        /// selection and index 0x0010, the packet is {0, 5, 1, 3, 0x10, 0x00, 2, s0, s1}.
        /// </summary>
        public byte[] CheckIssuer(ushort indexOfdef, byte[] selection)
        {
            byte[] b = new byte[7 + selection.Length];
            Array.Copy(new byte[] { 0, (byte)(3 + selection.Length), 1, 3, (byte)indexOfdef, (byte)(indexOfdef >> 8), (byte)(selection.Length) }, 0, b, 0, 7);
            Array.Copy(selection, 0, b, 7, selection.Length);
            return b;
        }


        public byte[] CalculateIssuer(ushort indexOf_item)
        {
            return new byte[] { 0, 2, 1, 4, (byte)indexOf_item, (byte)(indexOf_item >> 8) };
        }


        public byte[] InsertIssuer(ushort i_min)
        {
            return new byte[] { 0, 2, 1, 5, (byte)i_min, (byte)(i_min >> 8) };
        }


        public byte[] ViewIssuer(byte v_max)
        {
            return new byte[] { 0, 1, 1, 6, v_max };
        }


        /// <summary>
        /// The uint fills offsets 4 to 7 low byte first and the array length sits at offset 8, so
        /// the data starts at offset 9 and the payload count is 5 plus the array length.
        /// </summary>
        public byte[] SearchIssuer(uint setuplow, byte[] attr)
        {
            byte[] b = new byte[9 + attr.Length];
            Array.Copy(new byte[] { 0, (byte)(5 + attr.Length), 1, 7, (byte)setuplow, (byte)(setuplow >> 8), (byte)(setuplow >> 16), (byte)(setuplow >> 24), (byte)(attr.Length) }, 0, b, 0, 9);
            Array.Copy(attr, 0, b, 9, attr.Length);
            return b;
        }


        public byte[] CompareIssuer(uint def, byte offset_reg)
        {
            return new byte[] { 0, 5, 1, 8, (byte)def, (byte)(def >> 8), (byte)(def >> 16), (byte)(def >> 24), offset_reg };
        }


        /// <summary>
        /// Byte 2 is 2 for this group; layout is ushort, one byte, length byte, data, so the data
        /// begins at offset 8.
        /// </summary>
        public byte[] ChangeIssuer(ushort mean_reference, byte offset_col, byte[] state)
        {
            byte[] b = new byte[8 + state.Length];
            Array.Copy(new byte[] { 0, (byte)(4 + state.Length), 2, 0, (byte)mean_reference, (byte)(mean_reference >> 8), offset_col, (byte)(state.Length) }, 0, b, 0, 8);
            Array.Copy(state, 0, b, 8, state.Length);
            return b;
        }


        /// <summary>
        /// Two ushorts back to back, each low byte first, giving a payload of 4.
        /// </summary>
        public byte[] PublishIssuer(ushort key_Z, ushort position_ord)
        {
            return new byte[] { 0, 4, 2, 1, (byte)key_Z, (byte)(key_Z >> 8), (byte)position_ord, (byte)(position_ord >> 8) };
        }


        public byte[] ReflectIssuer(ushort suminstance)
        {
            return new byte[] { 0, 2, 2, 2, (byte)suminstance, (byte)(suminstance >> 8) };
        }


        /// <summary>
        /// Two single bytes, then the length byte at offset 6 and the data from offset 7.
        /// </summary>
        public byte[] UpdateIssuer(byte task_Z, byte attr_amount, byte[] util)
        {
            byte[] b = new byte[7 + util.Length];
            Array.Copy(new byte[] { 0, (byte)(3 + util.Length), 2, 3, task_Z, attr_amount, (byte)(util.Length) }, 0, b, 0, 7);
            Array.Copy(util, 0, b, 7, util.Length);
            return b;
        }


        public byte[] DestroyIssuer(byte indexOf_key, byte caller_min)
        {
            return new byte[] { 0, 2, 2, 4, indexOf_key, caller_min };
        }


        /// <summary>
        /// A single byte precedes the ushort here, so the ushort occupies offsets 5 and 6 and the
        /// length byte offset 7.
        /// </summary>
        public byte[] CallIssuer(byte min_spec, ushort attrend, byte[] dir)
        {
            byte[] b = new byte[8 + dir.Length];
            Array.Copy(new byte[] { 0, (byte)(4 + dir.Length), 2, 5, min_spec, (byte)attrend, (byte)(attrend >> 8), (byte)(dir.Length) }, 0, b, 0, 8);
            Array.Copy(dir, 0, b, 8, dir.Length);
            return b;
        }


        /// <summary>
        /// Byte 2 is 3 for the builders from here through AssetIssuer.
        /// </summary>
        public byte[] VisitIssuer(byte no__def)
        {
            return new byte[] { 0, 1, 3, 0, no__def };
        }


        public byte[] NewIssuer(byte columnasset)
        {
            return new byte[] { 0, 1, 3, 1, columnasset };
        }


        /// <summary>
        /// One byte followed by four ushorts, each low byte first: 1 + 4×2 = 9 payload bytes,
        /// matching byte 1, for a 13-byte packet.
        /// </summary>
        public byte[] PostIssuer(byte rowfirst, ushort offset_token, ushort lengthcontrol, ushort token2_counter, ushort connection3_Position)
        {
            return new byte[] { 0, 9, 3, 2, rowfirst, (byte)offset_token, (byte)(offset_token >> 8), (byte)lengthcontrol, (byte)(lengthcontrol >> 8), (byte)token2_counter, (byte)(token2_counter >> 8), (byte)connection3_Position, (byte)(connection3_Position >> 8) };
        }


        public byte[] RunIssuer(byte meansetup)
        {
            return new byte[] { 0, 1, 3, 3, meansetup };
        }


        public byte[] SelectIssuer(byte version_info)
        {
            return new byte[] { 0, 1, 3, 4, version_info };
        }


        /// <summary>
        /// One byte, then a length-prefixed array starting at offset 6; the same shape as
        /// AssetIssuer apart from byte 3.
        /// </summary>
        public byte[] StopIssuer(byte key_ID, byte[] second)
        {
            byte[] b = new byte[6 + second.Length];
            Array.Copy(new byte[] { 0, (byte)(2 + second.Length), 3, 5, key_ID, (byte)(second.Length) }, 0, b, 0, 6);
            Array.Copy(second, 0, b, 6, second.Length);
            return b;
        }


        public byte[] ConcatIssuer(byte nexttask)
        {
            return new byte[] { 0, 1, 3, 6, nexttask };
        }


        public byte[] InitIssuer(byte task)
        {
            return new byte[] { 0, 1, 3, 7, task };
        }


        public byte[] AssetIssuer(byte v_High, byte[] cont)
        {
            byte[] b = new byte[6 + cont.Length];
            Array.Copy(new byte[] { 0, (byte)(2 + cont.Length), 3, 8, v_High, (byte)(cont.Length) }, 0, b, 0, 6);
            Array.Copy(cont, 0, b, 6, cont.Length);
            return b;
        }


        /// <summary>
        /// Byte 2 is 4 for the builders from here through RegisterIssuer. One byte and three
        /// ushorts fill offsets 4 to 10, the array length is at 11, and the data starts at 12; the
        /// payload count is 8 plus the array length.
        /// </summary>
        public byte[] DefineIssuer(byte insert_KEYAt, ushort indexOf_connection, ushort next_rule, ushort item2, byte[] cont3)
        {
            byte[] b = new byte[12 + cont3.Length];
            Array.Copy(new byte[] { 0, (byte)(8 + cont3.Length), 4, 0, insert_KEYAt, (byte)indexOf_connection, (byte)(indexOf_connection >> 8), (byte)next_rule, (byte)(next_rule >> 8), (byte)item2, (byte)(item2 >> 8), (byte)(cont3.Length) }, 0, b, 0, 12);
            Array.Copy(cont3, 0, b, 12, cont3.Length);
            return b;
        }


        /// <summary>
        /// One byte and two ushorts precede the array length at offset 9, so the data starts at
        /// offset 10. LogoutIssuer and ComputeIssuer use the same layout with other selector values
        /// in byte 3.
        /// </summary>
        public byte[] InvokeIssuer(byte setup_max, ushort visitorY, ushort util_count, byte[] pol2)
        {
            byte[] b = new byte[10 + pol2.Length];
            Array.Copy(new byte[] { 0, (byte)(6 + pol2.Length), 4, 1, setup_max, (byte)visitorY, (byte)(visitorY >> 8), (byte)util_count, (byte)(util_count >> 8), (byte)(pol2.Length) }, 0, b, 0, 10);
            Array.Copy(pol2, 0, b, 10, pol2.Length);
            return b;
        }


        public byte[] LogoutIssuer(byte param_amount, ushort sum_reg, ushort ID_c, byte[] setup2)
        {
            byte[] b = new byte[10 + setup2.Length];
            Array.Copy(new byte[] { 0, (byte)(6 + setup2.Length), 4, 2, param_amount, (byte)sum_reg, (byte)(sum_reg >> 8), (byte)ID_c, (byte)(ID_c >> 8), (byte)(setup2.Length) }, 0, b, 0, 10);
            Array.Copy(setup2, 0, b, 10, setup2.Length);
            return b;
        }


        /// <summary>
        /// Fixed 9-byte packet: one byte, then two ushorts low byte first.
        /// </summary>
        public byte[] CountIssuer(byte keyLow, ushort versioncust, ushort tempamount)
        {
            return new byte[] { 0, 5, 4, 3, keyLow, (byte)versioncust, (byte)(versioncust >> 8), (byte)tempamount, (byte)(tempamount >> 8) };
        }


        public byte[] CalcIssuer(byte indexOf_spec, ushort pol_offset)
        {
            return new byte[] { 0, 3, 4, 4, indexOf_spec, (byte)pol_offset, (byte)(pol_offset >> 8) };
        }


        /// <summary>
        /// One byte, a ushort at offsets 5 and 6, the length at 7 and the data from 8;
        /// RestartIssuer has the same layout.
        /// </summary>
        public byte[] OrderIssuer(byte v, ushort vis_Low, byte[] dir)
        {
            byte[] b = new byte[8 + dir.Length];
            Array.Copy(new byte[] { 0, (byte)(4 + dir.Length), 4, 5, v, (byte)vis_Low, (byte)(vis_Low >> 8), (byte)(dir.Length) }, 0, b, 0, 8);
            Array.Copy(dir, 0, b, 8, dir.Length);
            return b;
        }


        public byte[] RestartIssuer(byte indexOf_spec, ushort indexOf_caller, byte[] comp)
        {
            byte[] b = new byte[8 + comp.Length];
            Array.Copy(new byte[] { 0, (byte)(4 + comp.Length), 4, 6, indexOf_spec, (byte)indexOf_caller, (byte)(indexOf_caller >> 8), (byte)(comp.Length) }, 0, b, 0, 8);
            Array.Copy(comp, 0, b, 8, comp.Length);
            return b;
        }


        /// <summary>
        /// Single-byte payload; ValidateIssuer and ConnectIssuer still belong to the byte-2 value 4
        /// group.
        /// </summary>
        public byte[] ValidateIssuer(byte size_res)
        {
            return new byte[] { 0, 1, 4, 7, size_res };
        }


        public byte[] ConnectIssuer(byte sum_item, ushort token_amount)
        {
            return new byte[] { 0, 3, 4, 8, sum_item, (byte)token_amount, (byte)(token_amount >> 8) };
        }


        public byte[] ComputeIssuer(byte res, ushort rowcust, ushort sizecontrol, byte[] config2)
        {
            byte[] b = new byte[10 + config2.Length];
            Array.Copy(new byte[] { 0, (byte)(6 + config2.Length), 4, 9, res, (byte)rowcust, (byte)(rowcust >> 8), (byte)sizecontrol, (byte)(sizecontrol >> 8), (byte)(config2.Length) }, 0, b, 0, 10);
            Array.Copy(config2, 0, b, 10, config2.Length);
            return b;
        }


        public byte[] FindIssuer(byte itemHigh, byte predID)
        {
            return new byte[] { 0, 2, 4, 10, itemHigh, predID };
        }


        /// <summary>
        /// One byte and a length-prefixed array; an empty cust still writes the zero length byte,
        /// giving a 6-byte packet.
        /// </summary>
        public byte[] RegisterIssuer(byte asset, byte[] cust)
        {
            byte[] b = new byte[6 + cust.Length];
            Array.Copy(new byte[] { 0, (byte)(2 + cust.Length), 4, 11, asset, (byte)(cust.Length) }, 0, b, 0, 6);
            Array.Copy(cust, 0, b, 6, cust.Length);
            return b;
        }


        /// <summary>
        /// Byte 2 is 5 for the builders from here through PrepareResolver.
        /// </summary>
        public byte[] PrintIssuer(byte init, byte flags_ord)
        {
            return new byte[] { 0, 2, 5, 0, init, flags_ord };
        }


        public byte[] SetupIssuer(byte identcounter)
        {
            return new byte[] { 0, 1, 5, 1, identcounter };
        }


        public byte[] AddIssuer(byte no__last)
        {
            return new byte[] { 0, 1, 5, 2, no__last };
        }


        public byte[] FillIssuer(byte ID_ident, byte num_attr, byte ruleoffset)
        {
            return new byte[] { 0, 3, 5, 3, ID_ident, num_attr, ruleoffset };
        }


        /// <summary>
        /// The byte comes before the uint here, so the uint occupies offsets 5 to 8.
        /// </summary>
        public byte[] RevertIssuer(byte param_Low, uint mean_col)
        {
            return new byte[] { 0, 5, 5, 4, param_Low, (byte)mean_col, (byte)(mean_col >> 8), (byte)(mean_col >> 16), (byte)(mean_col >> 24) };
        }


        /// <summary>
        /// Despite the different name ending, this builds a packet in the same format as the Issuer
        /// builders: header only, payload count 0.
        /// </summary>
        public byte[] CancelResolver()
        {
            return new byte[] { 0, 0, 5, 5 };
        }


        /// <summary>
        /// Array-only form as in TestIssuer, with selectors 5 and 6.
        /// </summary>
        public byte[] SetResolver(byte[] init)
        {
            byte[] b = new byte[5 + init.Length];
            Array.Copy(new byte[] { 0, (byte)(1 + init.Length), 5, 6, (byte)(init.Length) }, 0, b, 0, 5);
            Array.Copy(init, 0, b, 5, init.Length);
            return b;
        }


        public byte[] PrepareResolver()
        {
            return new byte[] { 0, 0, 5, 7 };
        }


        /// <summary>
        /// Byte 2 is 6 for the builders from here through ManageResolver.
        /// </summary>
        public byte[] SortResolver(byte ident_Position, byte callercounter)
        {
            return new byte[] { 0, 2, 6, 0, ident_Position, callercounter };
        }


        public byte[] WriteResolver(byte i, byte index_caller)
        {
            return new byte[] { 0, 2, 6, 1, i, index_caller };
        }


        public byte[] CreateResolver(byte sumres)
        {
            return new byte[] { 0, 1, 6, 2, sumres };
        }


        /// <summary>
        /// Fixed 19-byte packet with payload count 15: six placeholder zeros at offsets 4 to 9,
        /// cfgcounter at 10, then four ushorts low byte first at offsets 11 to 18.
        /// </summary>
        public byte[] PatchResolver(byte[] def, byte cfgcounter, ushort previous_filter, ushort startx2, ushort end_selection3, ushort size_pred4)
        {
            byte[] b = new byte[19];
            Array.Copy(new byte[] { 0, 15, 6, 3, 0, 0, 0, 0, 0, 0, cfgcounter, (byte)previous_filter, (byte)(previous_filter >> 8), (byte)startx2, (byte)(startx2 >> 8), (byte)end_selection3, (byte)(end_selection3 >> 8), (byte)size_pred4, (byte)(size_pred4 >> 8) }, 0, b, 0, 19);
            // Overwrites the placeholders with the first six bytes of def; def needs at least six
            // bytes or Array.Copy throws.
            Array.Copy(def, 0, b, 4, 6);
            return b;
        }


        public byte[] VerifyResolver()
        {
            return new byte[] { 0, 0, 6, 4 };
        }


        /// <summary>
        /// Four ushorts only, 8 payload bytes, written in argument order, each low byte first.
        /// </summary>
        public byte[] CustomizeResolver(ushort flags_asset, ushort connectionoffset, ushort field_end, ushort indexOfident2)
        {
            return new byte[] { 0, 8, 6, 5, (byte)flags_asset, (byte)(flags_asset >> 8), (byte)connectionoffset, (byte)(connectionoffset >> 8), (byte)field_end, (byte)(field_end >> 8), (byte)indexOfident2, (byte)(indexOfident2 >> 8) };
        }


        public byte[] PopResolver(byte var1Y, byte counter, byte util_Position)
        {
            return new byte[] { 0, 3, 6, 6, var1Y, counter, util_Position };
        }


        /// <summary>
        /// Two ushorts followed by one byte; AwakeResolver has the same layout with byte 3 equal to
        /// 8.
        /// </summary>
        public byte[] DeleteResolver(ushort flags_info, ushort column_token, byte consumer_start)
        {
            return new byte[] { 0, 5, 6, 7, (byte)flags_info, (byte)(flags_info >> 8), (byte)column_token, (byte)(column_token >> 8), consumer_start };
        }


        public byte[] AwakeResolver(ushort first_Low, ushort idxivk, byte IDrole)
        {
            return new byte[] { 0, 5, 6, 8, (byte)first_Low, (byte)(first_Low >> 8), (byte)idxivk, (byte)(idxivk >> 8), IDrole };
        }


        /// <summary>
        /// One byte, then a length-prefixed array from offset 6.
        /// </summary>
        public byte[] LoginResolver(byte identoffset, byte[] counter)
        {
            byte[] b = new byte[6 + counter.Length];
            Array.Copy(new byte[] { 0, (byte)(2 + counter.Length), 6, 9, identoffset, (byte)(counter.Length) }, 0, b, 0, 6);
            Array.Copy(counter, 0, b, 6, counter.Length);
            return b;
        }


        /// <summary>
        /// Same 11-byte layout as QueryIssuer with selectors 6 and 10; key must hold at least six
        /// bytes.
        /// </summary>
        public byte[] ManageResolver(byte[] key, byte tokenX)
        {
            byte[] b = new byte[11];
            Array.Copy(new byte[] { 0, 7, 6, 10, 0, 0, 0, 0, 0, 0, tokenX }, 0, b, 0, 11);
            Array.Copy(key, 0, b, 4, 6);
            return b;
        }


        /// <summary>
        /// Byte 2 is 7 for the builders from here through StartResolver, with byte 3 running 0 to
        /// 20.
        /// </summary>
        public byte[] MapResolver(byte size_setup, byte ivkhigh, byte field_Position)
        {
            return new byte[] { 0, 3, 7, 0, size_setup, ivkhigh, field_Position };
        }


        /// <summary>
        /// The uint fills offsets 4 to 7, followed by two single bytes, for a payload of 6.
        /// </summary>
        public byte[] ForgotResolver(uint param_min, byte countermin, byte tempY)
        {
            return new byte[] { 0, 6, 7, 1, (byte)param_min, (byte)(param_min >> 8), (byte)(param_min >> 16), (byte)(param_min >> 24), countermin, tempY };
        }


        public byte[] DisableResolver(byte no__v, byte mapPosition, byte min_c)
        {
            return new byte[] { 0, 3, 7, 2, no__v, mapPosition, min_c };
        }


        public byte[] GetResolver(byte indexOfv, byte meancust)
        {
            return new byte[] { 0, 2, 7, 3, indexOfv, meancust };
        }


        public byte[] IncludeResolver(byte mean_i, byte ivkID)
        {
            return new byte[] { 0, 2, 7, 4, mean_i, ivkID };
        }


        public byte[] CloneResolver(byte nexttask, byte versioncol, byte rolesize)
        {
            return new byte[] { 0, 3, 7, 5, nexttask, versioncol, rolesize };
        }


        public byte[] ResolveResolver(byte position_key, byte result_low, byte nextfield)
        {
            return new byte[] { 0, 3, 7, 6, position_key, result_low, nextfield };
        }


        public byte[] CollectResolver(byte num_reference, byte reg_Low)
        {
            return new byte[] { 0, 2, 7, 7, num_reference, reg_Low };
        }


        /// <summary>
        /// Six single bytes copied in argument order; payload count 6.
        /// </summary>
        public byte[] RateResolver(byte res_Z, byte indexOfcfg, byte procLow, byte idxvisitor2, byte flagslast3, byte next_value4)
        {
            return new byte[] { 0, 6, 7, 8, res_Z, indexOfcfg, procLow, idxvisitor2, flagslast3, next_value4 };
        }


        public byte[] ResetResolver(byte end_ident, byte[] col)
        {
            byte[] b = new byte[6 + col.Length];
            Array.Copy(new byte[] { 0, (byte)(2 + col.Length), 7, 9, end_ident, (byte)(col.Length) }, 0, b, 0, 6);
            Array.Copy(col, 0, b, 6, col.Length);
            return b;
        }


        public byte[] MoveResolver(byte taskmax, byte map_size, byte helper_offset)
        {
            return new byte[] { 0, 3, 7, 10, taskmax, map_size, helper_offset };
        }


        /// <summary>
        /// Two bytes, then a length byte at offset 6 and the data from offset 7.
        /// </summary>
        public byte[] RemoveResolver(byte spec_counter, byte ord_low, byte[] template)
        {
            byte[] b = new byte[7 + template.Length];
            Array.Copy(new byte[] { 0, (byte)(3 + template.Length), 7, 11, spec_counter, ord_low, (byte)(template.Length) }, 0, b, 0, 7);
            Array.Copy(template, 0, b, 7, template.Length);
            return b;
        }


        public byte[] QueryResolver(byte no__def)
        {
            return new byte[] { 0, 1, 7, 12, no__def };
        }


        /// <summary>
        /// Three single bytes, then a ushort at offsets 7 and 8, low byte first.
        /// </summary>
        public byte[] ExcludeResolver(byte tasklength, byte cust_Z, byte version_dir, ushort offset_reference2)
        {
            return new byte[] { 0, 5, 7, 13, tasklength, cust_Z, version_dir, (byte)offset_reference2, (byte)(offset_reference2 >> 8) };
        }


        public byte[] ListResolver(byte sum_var1, byte visitor)
        {
            return new byte[] { 0, 2, 7, 14, sum_var1, visitor };
        }


        public byte[] PushResolver(byte min_def, byte next_ivk)
        {
            return new byte[] { 0, 2, 7, 15, min_def, next_ivk };
        }


        public byte[] InstantiateResolver(byte var1)
        {
            return new byte[] { 0, 1, 7, 16, var1 };
        }


        public byte[] TestResolver()
        {
            return new byte[] { 0, 0, 7, 17 };
        }


        public byte[] FlushResolver(byte remove_ASSETAt)
        {
            return new byte[] { 0, 1, 7, 18, remove_ASSETAt };
        }


        public byte[] ReadResolver(byte reference)
        {
            return new byte[] { 0, 1, 7, 19, reference };
        }


        public byte[] StartResolver(byte version_config)
        {
            return new byte[] { 0, 1, 7, 20, version_config };
        }


        /// <summary>
        /// Byte 2 is 8 for the builders from here through SearchResolver.
        /// </summary>
        public byte[] EnableResolver(byte minitem, byte pred, byte previoushelper)
        {
            return new byte[] { 0, 3, 8, 0, minitem, pred, previoushelper };
        }


        public byte[] InterruptResolver(byte def_offset)
        {
            return new byte[] { 0, 1, 8, 1, def_offset };
        }


        public byte[] CheckResolver()
        {
            return new byte[] { 0, 0, 8, 2 };
        }


        public byte[] CalculateResolver()
        {
            return new byte[] { 0, 0, 8, 3 };
        }


        public byte[] InsertResolver()
        {
            return new byte[] { 0, 0, 8, 4 };
        }


        /// <summary>
        /// Array-only form: length byte at offset 4, data from offset 5.
        /// </summary>
        public byte[] ViewResolver(byte[] value)
        {
            byte[] b = new byte[5 + value.Length];
            Array.Copy(new byte[] { 0, (byte)(1 + value.Length), 8, 5, (byte)(value.Length) }, 0, b, 0, 5);
            Array.Copy(value, 0, b, 5, value.Length);
            return b;
        }


        public byte[] SearchResolver(byte setupamount)
        {
            return new byte[] { 0, 1, 8, 6, setupamount };
        }


        /// <summary>
        /// Byte 2 is 9 for the last four builders.
        /// </summary>
        public byte[] CompareResolver(byte def_length)
        {
            return new byte[] { 0, 1, 9, 0, def_length };
        }


        /// <summary>
        /// A lone uint, four bytes, lowest first, giving a payload count of 4.
        /// </summary>
        public byte[] ChangeResolver(uint def_Ptr)
        {
            return new byte[] { 0, 4, 9, 1, (byte)def_Ptr, (byte)(def_Ptr >> 8), (byte)(def_Ptr >> 16), (byte)(def_Ptr >> 24) };
        }


        /// <summary>
        /// Array-only form with selectors 9 and 2; payload count is 1 plus the array length.
        /// </summary>
        public byte[] PublishResolver(byte[] item)
        {
            byte[] b = new byte[5 + item.Length];
            Array.Copy(new byte[] { 0, (byte)(1 + item.Length), 9, 2, (byte)(item.Length) }, 0, b, 0, 5);
            Array.Copy(item, 0, b, 5, item.Length);
            return b;
        }


        /// <summary>
        /// Header-only packet; the last of the builders.
        /// </summary>
        public byte[] ReflectResolver()
        {
            return new byte[] { 0, 0, 9, 3 };
        }


        /// <summary>
        /// Each event is raised only from VisitResolver when a complete packet with the matching
        /// selector bytes arrives; handlers are attached and detached through the paired methods
        /// below.
        /// </summary>
        private event DisconnectEventHandler _Thread;
        private event StatusEventHandler annotation;
        private event ProcedureCompletedEventHandler role;
        private event FindInformationFoundEventHandler customer;
        private event AttributeValueEventHandler consumer;
        private event ScanResponseEventHandler _Helper;
        /// <summary>
        /// Receive buffer for a single packet: 4 header bytes plus at most 61 payload bytes, the
        /// ceiling enforced in VisitResolver.
        /// </summary>
        private byte[] _Candidate;
        /// <summary>
        /// Number of bytes of the current packet stored so far; 0 means the next byte is treated as
        /// the start of a new packet.
        /// </summary>
        private int m_State;
        /// <summary>
        /// Payload length decoded from the first two bytes of the packet being received.
        /// </summary>
        private int adapter;
        /// <summary>
        /// When true, NewResolver sends a one-byte length before each packet.
        /// </summary>
        private bool decorator;
        /// <summary>
        /// Busy flag: set by NewResolver before a packet is written and cleared when a response
        /// packet finishes parsing, so DestroyResolver reports whether a reply is still
        /// outstanding.
        /// </summary>
        private bool m_Iterator;
        public CallbackCustomerObject()
        {
            // Called before any field is initialised here; its effect is defined in
            // InvocationVisitorResolver.
            InvocationVisitorResolver.PopFilter();
            _Candidate = new byte[65];
            m_State = 0;
            adapter = 0;
            decorator = false;
            m_Iterator = false;
        }
        /// <summary>
        /// Each Post/Run, Stop/Concat, Asset/Define, Logout/Count, Order/Restart and
        /// Connect/Compute pair adds and removes a handler on one event; removing a handler that
        /// was never added leaves the event unchanged.
        /// </summary>
        public void PostResolver(DisconnectEventHandler i)
        {
            this._Thread += i;
        }
        public void RunResolver(DisconnectEventHandler var1)
        {
            this._Thread -= var1;
        }
        public void StopResolver(StatusEventHandler ident)
        {
            this.annotation += ident;
        }
        public void ConcatResolver(StatusEventHandler param)
        {
            this.annotation -= param;
        }
        public void AssetResolver(ProcedureCompletedEventHandler i)
        {
            this.role += i;
        }
        public void DefineResolver(ProcedureCompletedEventHandler last)
        {
            this.role -= last;
        }
        public void LogoutResolver(FindInformationFoundEventHandler item)
        {
            this.customer += item;
        }
        public void CountResolver(FindInformationFoundEventHandler def)
        {
            this.customer -= def;
        }
        public void OrderResolver(AttributeValueEventHandler reference)
        {
            this.consumer += reference;
        }
        public void RestartResolver(AttributeValueEventHandler item)
        {
            this.consumer -= item;
        }
        public void ConnectResolver(ScanResponseEventHandler config)
        {
            this._Helper += config;
        }
        public void ComputeResolver(ScanResponseEventHandler key)
        {
            this._Helper -= key;
        }
        /// <summary>
        /// Sets the busy flag directly; NewResolver and VisitResolver also drive it.
        /// </summary>
        public void UpdateResolver(bool addconfig)
        {
            m_Iterator = addconfig;
        }
        /// <summary>
        /// Returns true from the moment NewResolver starts sending until VisitResolver completes a
        /// response packet.
        /// </summary>
        public bool DestroyResolver()
        {
            return m_Iterator;
        }
        /// <summary>
        /// Enables or disables the length prefix that NewResolver writes; it affects only packets
        /// sent afterwards.
        /// </summary>
        public void CallResolver(bool getparam)
        {
            decorator = getparam;
        }
        /// <summary>
        /// Feed received bytes one at a time. Returns 1 when a byte is rejected as a packet start
        /// or the declared length is too large, and 0 otherwise, including for bytes that only
        /// extend an unfinished packet. Dispatch happens on the byte that completes the packet.
        /// </summary>
        public ushort VisitResolver(byte setup)
        {
            if (m_State == 0)
            {
                // 120 is 0x78, so bits 3 to 6 of a first byte must be clear. A rejected byte is
                // not stored and m_State stays 0, so the next byte is tried as a fresh start,
                // which lets the parser resynchronise.
                if ((setup & 120) == 0)
                {
                    _Candidate[m_State++] = setup;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                _Candidate[m_State++] = setup;

                if (m_State == 2)
                {
                    // The low three bits of byte 0 are the high part of an 11-bit payload length.
                    // Example: first bytes 0x80, 0x10 give 16, so the packet completes after 20
                    // bytes; 0x81, 0x10 give 0x110 = 272 and are rejected.
                    adapter = setup + ((_Candidate[0] & 0x07) << 8);
                    // Dropping the packet here keeps later writes inside the 65-byte buffer; the
                    // bytes already received are discarded and parsing restarts.
                    if (adapter + 4 > _Candidate.Length)
                    {
                        m_State = 0;
                        return 1;
                    }
                }
                else
                if (m_State == adapter + 4)
                {
                    // Bit 0x80 of byte 0 clear marks a response, set marks an event.
                    if ((_Candidate[0] & 0x80) == 0)
                    {
                        if (_Candidate[2] == 0)
                        {
                            switch (_Candidate[3])
                            {
                                case 0:
                                    UpdateResolver(false);
                                    break;
                            }
                        }
                        else if (_Candidate[2] == 3)
                        {
                            switch (_Candidate[3])
                            {
                                case 0:
                                    // Byte 4 is passed as is and bytes 5 and 6 are combined low
                                    // byte first into a ushort.
                                    _Thread?.Invoke(this, new DisconnectEventArgs(_Candidate[4], (ushort)((_Candidate[5]) + (_Candidate[6] << 8))));
                                    break;
                            }
                        }
                        // Every completed response clears the busy flag, whatever its selector
                        // bytes, so even an unrecognised reply ends the wait.
                        UpdateResolver(false);
                    }
                    else
                    {
                        // Event packets do not go through the clearing step above, so only the
                        // selector pair 0, 0 resets the busy flag here.
                        if (_Candidate[2] == 0)
                        {
                            switch (_Candidate[3])
                            {
                                case 0:
                                    UpdateResolver(false);
                                    break;
                            }
                        }
                        else if (_Candidate[2] == 3)
                        {
                            switch (_Candidate[3])
                            {
                                case 0:
                                    // Reads fixed offsets: two single bytes, a 6-byte slice from
                                    // offset 6, a byte at 12, three ushorts at 13 to 18 and a
                                    // final byte at 19, so it assumes a payload of at least 16
                                    // bytes.
                                    annotation?.Invoke(this, new StatusEventArgs(_Candidate[4], _Candidate[5], _Candidate.Skip(6).Take(6).ToArray(), _Candidate[12], (ushort)((_Candidate[13]) + (_Candidate[14] << 8)), (ushort)((_Candidate[15]) + (_Candidate[16] << 8)), (ushort)((_Candidate[17]) + (_Candidate[18] << 8)), _Candidate[19]));
                                    break;
                            }
                        }
                        else if (_Candidate[2] == 4)
                        {
                            switch (_Candidate[3])
                            {
                                case 1:
                                    role?.Invoke(this, new ProcedureCompletedEventArgs(_Candidate[4], (ushort)((_Candidate[5]) + (_Candidate[6] << 8)), (ushort)((_Candidate[7]) + (_Candidate[8] << 8))));
                                    break;
                                case 4:
                                    // Byte 7 holds the length of the trailing data that starts at
                                    // offset 8; Take stops at the end of the 65-byte buffer if
                                    // that length runs past it.
                                    customer?.Invoke(this, new FindInformationFoundEventArgs(_Candidate[4], (ushort)((_Candidate[5]) + (_Candidate[6] << 8)), _Candidate.Skip(8).Take(_Candidate[7]).ToArray()));
                                    break;
                                case 5:
                                    // One more fixed byte sits at offset 7 here, so the length
                                    // moves to offset 8 and the data starts at offset 9.
                                    consumer?.Invoke(this, new AttributeValueEventArgs(_Candidate[4], (ushort)((_Candidate[5]) + (_Candidate[6] << 8)), _Candidate[7], _Candidate.Skip(9).Take(_Candidate[8]).ToArray()));
                                    break;
                            }
                        }
                        else if (_Candidate[2] == 6)
                        {
                            switch (_Candidate[3])
                            {
                                case 0:
                                    // Byte 4 is reinterpreted as signed, so 0xC4 arrives as -60;
                                    // the 6-byte slice comes from offsets 6 to 11, and the data
                                    // length byte at 14 governs the slice from offset 15.
                                    _Helper?.Invoke(this, new ScanResponseEventArgs((sbyte)_Candidate[4], _Candidate[5], _Candidate.Skip(6).Take(6).ToArray(), _Candidate[12], _Candidate[13], _Candidate.Skip(15).Take(_Candidate[14]).ToArray()));
                                    break;
                            }
                        }
                    }
                    // Reset after every completed packet, whether or not any selector matched, so
                    // unrecognised packets are dropped silently and the next byte starts a new
                    // packet.
                    m_State = 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Marks the exchange busy before writing, so the flag is already set when a fast reply is
        /// parsed. The optional prefix is the packet length cast to byte, which wraps for packets
        /// over 255 bytes.
        /// </summary>
        public ushort NewResolver(SerialPort res, byte[] visitor)
        {
            UpdateResolver(true);
            if (decorator) res.Write(new byte[] { (byte)(visitor.Length) }, 0, 1);
            res.Write(visitor, 0, visitor.Length);

            // The return value is always 0; failures of the port surface as exceptions from Write.
            return 0;
        }
    }
}
