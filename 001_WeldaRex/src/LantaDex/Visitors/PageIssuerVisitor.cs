/*
 * Drives a device over a serial port and layers register, flash and block writes on top of a text
 * command/response exchange. RestartWorker has to run first, because it creates the log sink in
 * queue. It then opens the port and negotiates the baud rate through DestroyWorker and FindWorker,
 * and initializes the link with initHC05. Text commands go through WriteWorker, which arms _Model
 * and then blocks until CustomizeExporter reports. Meanwhile RevertWrapper appends incoming text
 * to _Model and pulses it, and InterruptWorker polls for results, which gather in the static
 * _Container that all instances share. Register accessors turn a word index into base + index*4 in
 * one of four banks and funnel into common_read_register or common_write_register.
 */
using System;
using System.Text;
using LantaDex.Adapter;
using LantaDex.Visitors;
using LantaDex.Instances;

using System.Linq;
using System.Collections.Generic;

using System.IO.Ports;
using LantaDex.Properties;


using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Threading;

using LantaDex.Roles;
using WeldaRex.Common;
using WeldaRex.Listeners;
using WeldaRex.Specifications;
using WeldaRex.Records;
using WeldaRex.Filter;
using WeldaRex.Resolver;

namespace LantaDex.Visitors{
public partial class PageIssuerVisitor:ObserverStubListener{
/// <summary>
/// Writes word number offset_config of the serviceFacade bank, so index 3 lands at serviceFacade +
/// 12. The default helpercount of uint.MaxValue equals the all-ones mask, so the whole word is
/// written; any other mask becomes a read-modify-write.
/// </summary>
public   void PublishDatabase(uint offset_config,uint attr, uint helpercount = uint.MaxValue ,int pol2_end=2000){

            offset_config = InvocationRuleRecord.serviceFacade+ offset_config*4;

            common_write_register(offset_config,attr,helpercount,pol2_end);

        }



        /// <summary>
        /// Reads word number insert_REFERENCEAt of the same serviceFacade bank that PublishDatabase
        /// writes.
        /// </summary>
        public   uint CancelDatabase(uint insert_REFERENCEAt,int num_cfg=2000){

            insert_REFERENCEAt = InvocationRuleRecord.serviceFacade+ insert_REFERENCEAt*4;

            return common_read_register(insert_REFERENCEAt,num_cfg);

        }

        public   ServiceWrapperSpec ListDatabase(){

            return CalculateMessage();

        }

        /// <summary>
        /// Only pred.m_ModelIndexer is copied into a fresh list and handed to MapMessage.
        /// </summary>
        public void RateDatabase(ServiceWrapperSpec.WriterItemWriter res, ReponseMessage.ProcessProccesorRole pred, bool istag = true){
            var temp2 = new List<byte>();
            temp2.AddRange(pred.m_ModelIndexer);
            MapMessage(temp2, true);
        }



        public void CountWrapper(ReponseMessage key, Action<String> visitor = null){
            @object = 0;
            _Prototype = 0;
            listener = true;
            if (_Comparator) listener=false;
            try{
                var expression = key.VisitConfiguration();
                // The optional visitor only receives progress text and does not affect what is
                // written.
                if (visitor == null) {
                } else visitor(CallbackProduct.ConnectDatabase(12800));
                SelectWrapper(expression);
                foreach(ReponseMessage.ProcessProccesorRole logicalNode in key._TokenMessage){
                   // The token's descriptorIndexer selects the item in expression, and that item
                   // supplies the device address for this token's bytes.
                   ServiceWrapperSpec.WriterItemWriter statement = expression.PostItem(logicalNode.descriptorIndexer);
                   if (statement == null) {
                   } else {
                        if (visitor == null) {
                        } else visitor(statement.clientIndexer.ToString() + CallbackProduct.ConnectDatabase(12858));

                        CompareDatabase(statement._BroadcasterIndexer,logicalNode.m_ModelIndexer);
                        // Adds the block length, so two tokens of 256 and 100 bytes leave @object
                        // at 356.
                        @object +=logicalNode.m_ModelIndexer.Length;
                   }
                }
            }finally{listener  = false;}
        }



        /// <summary>
        /// Builds the header as two 0xFF bytes, then the 16-bit value 0xFF in host byte order (FF
        /// 00 on little-endian), then the item bytes. The payload therefore starts at index 4, the
        /// offset handed to CalculateServer, and the result is written to address 0.
        /// </summary>
        public void SelectWrapper(ServiceWrapperSpec v){
            UInt16 crc = 0xFF;
            var en = new List<byte>();
            en.AddRange(new byte[]{0xFF,0xFF });
            en.AddRange(BitConverter.GetBytes(crc));
            en.AddRange(v.CompareItem());
            ListenerStubListener.CalculateServer(en,4,0xff);
            CompareDatabase(0, en.ToArray());
        }


        /// <summary>
        /// Copies map into a new list and hands it to RemoveMessage, so the caller's array is not
        /// passed on.
        /// </summary>
        public   void CompareDatabase(uint mean_ident, byte[] map, int template_Low = 10000)
        {
            var value = new List<byte>();
            value.AddRange(map);
            RemoveMessage(mean_ident, value);
        }

        /// <summary>
        /// Both addr and len must be multiples of the 4096-byte block size. For example, 0x2000 is
        /// accepted while 0x2800 throws before anything is sent. listener is raised only while
        /// DestroyStub runs and is lowered even if it throws.
        /// </summary>
        public   void common_flash_erase(uint addr,uint len, int timeout = 3000){
            uint blockSize = 4096;
            if (addr%blockSize!=0) throw new Exception(CallbackProduct.ConnectDatabase(12886) + addr.ToString(CallbackProduct.ConnectDatabase(2202))) ;
            if (len%blockSize!=0) throw new Exception(CallbackProduct.ConnectDatabase(12944) + len.ToString(CallbackProduct.ConnectDatabase(2202))) ;

            try{
                listener = true;
                DestroyStub(addr,len,timeout);
            }finally{listener  = false;}
        }

        /// <summary>
        /// The request is the fixed 11-byte header followed by addr and len as 4 host-order bytes
        /// each, 19 bytes in all. The handle is taken from config before sending, and its wait and
        /// reply checks follow the send. The reply must be flagged by paramsMessage and be at least
        /// 15 bytes long, because the 16-bit result is read from bytes 13 and 14.
        /// </summary>
        public   uint common_flash_get_crc16(uint addr, uint len, int timeout = 3000){
            var handle = config.CalculateCreator();
            var param = new byte[] { 0x50, 0x41, 6, 0, 0x0D, 0, 0x25, 0xCC, 0xFA, 0x00, 0x00  };
            var temp = new List<byte>();
            temp.AddRange(param);
            temp.AddRange(BitConverter.GetBytes(addr));
            temp.AddRange(BitConverter.GetBytes(len));
            param = temp.ToArray();

            LoginStub(param, CallbackProduct.ConnectDatabase(12996), true);
            handle.UpdateCreator(timeout, false);
            if (!handle.paramsMessage || handle.m_RecordMessage.Length < 15)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(13064));
            }
            return BitConverter.ToUInt16(handle.m_RecordMessage, 13);
        }
        /// <summary>
        /// Same request as common_flash_get_crc16 except for one header byte (0xCF instead of
        /// 0xCC). The reply must hold at least 17 bytes, because the 32-bit result occupies bytes
        /// 13 through 16.
        /// </summary>
        public   uint common_flash_get_crc32(uint addr, uint len, int timeout = 3000){
            var handle = config.CalculateCreator();
            var param = new byte[] { 0x50, 0x41, 6, 0, 0x0D, 0, 0x25, 0xCF, 0xFA, 0x00, 0x00  };
            var temp = new List<byte>();
            temp.AddRange(param);
            temp.AddRange(BitConverter.GetBytes(addr));
            temp.AddRange(BitConverter.GetBytes(len));
            param = temp.ToArray();

            LoginStub(param, CallbackProduct.ConnectDatabase(13136), true);
            handle.UpdateCreator(timeout, false);
            if (!handle.paramsMessage || handle.m_RecordMessage.Length < 17)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(13204));
            }
            return BitConverter.ToUInt32(handle.m_RecordMessage, 13);
        }
public List<byte> InsertDatabase(uint version_init,uint max_counter, int filter = 10000 ){
    return PublishMessage( version_init,  max_counter,  filter);
}

       /// <summary>
       /// With a partial mask the current word is read first, using the same timeout, and only the
       /// masked bits are replaced. For example, old 0x12345678, data 0x0000AB00 and mask
       /// 0x0000FF00 give 0x1234AB78.
       /// </summary>
       public void common_write_register(uint addr, uint data, uint mask = 0xffffffff, int timeout = 2000)
        {
            if (mask == 0xffffffff)
            {
                UpdateMessage(addr,data,  timeout);
            }else
            {
                var olddata = common_read_register(addr,timeout);
                var newdata = (data & mask) | (olddata & (~mask));
                UpdateMessage(addr, newdata, timeout);
            }
        }

        /// <summary>
        /// When any of the three ReaderProccesorRole checks accepts the value from FindMessage, the
        /// word is read through QueryWorker with a fixed 3000 ms timeout instead of timeout.
        /// </summary>
        public uint common_read_register(uint addr, int timeout = 2000)
        {
            var len = (uint)4;

            uint ze = FindMessage();
            if ((
                    ReaderProccesorRole.FillCode(ze)||
                    ReaderProccesorRole.VisitCode(ze)||
                    ReaderProccesorRole.ManageCode(ze)
            ))
            {
                return QueryWorker(addr, 3000);
            }

            var temp = QueryMessage(addr, len, timeout);

            // The first four bytes returned by QueryMessage are interpreted in host byte order.
            return BitConverter.ToUInt32(temp.ToArray(), 0);
        }

       /// <summary>
       /// Same as PublishDatabase, but for the _DefinitionFacade bank.
       /// </summary>
       public void PostDatabase(uint next_spec,uint offsetconnection, uint ruleend = uint.MaxValue ,int setup2_low=2000){

            next_spec = WeldaRex.Records.InvocationRuleRecord._DefinitionFacade+ next_spec*4;

            common_write_register(next_spec,offsetconnection,ruleend,setup2_low);

        }



        /// <summary>
        /// Reads word number previous_setup of the _DefinitionFacade bank.
        /// </summary>
        public   uint VerifyDatabase(uint previous_setup,int startpred=2000){

            previous_setup = WeldaRex.Records.InvocationRuleRecord._DefinitionFacade+ previous_setup*4;

            return common_read_register(previous_setup,startpred);

        }

       /// <summary>
       /// Writes word idx_res of the annotationFacade bank, with the same mask behavior as
       /// PublishDatabase.
       /// </summary>
       public void ComputeDatabase(uint idx_res,uint connectionmax, uint template_min = uint.MaxValue ,int selection2=2000){

            idx_res = WeldaRex.Records.InvocationRuleRecord.annotationFacade+ idx_res*4;

            common_write_register(idx_res,connectionmax,template_min,selection2);

        }



        /// <summary>
        /// Reads word min_instance of the annotationFacade bank.
        /// </summary>
        public   uint MapDatabase(uint min_instance,int sum_vis=2000){

            min_instance = WeldaRex.Records.InvocationRuleRecord.annotationFacade+ min_instance*4;

            return common_read_register(min_instance,sum_vis);

        }

       /// <summary>
       /// Writes word insertSPECAt of the m_InterpreterFacade bank, with the same mask behavior as
       /// PublishDatabase.
       /// </summary>
       public void PatchDatabase(uint insertSPECAt,uint b_size, uint lengthconsumer = uint.MaxValue ,int positionattr2=2000){

            insertSPECAt = WeldaRex.Records.InvocationRuleRecord.m_InterpreterFacade+ insertSPECAt*4;

            common_write_register(insertSPECAt,b_size,lengthconsumer,positionattr2);

        }

        /// <summary>
        /// Reads word indexOf_first of the m_InterpreterFacade bank.
        /// </summary>
        public   uint AssetDatabase(uint indexOf_first,int end_counter=2000){

            indexOf_first = WeldaRex.Records.InvocationRuleRecord.m_InterpreterFacade+ indexOf_first*4;

            return common_read_register(indexOf_first,end_counter);

        }
    }
}
namespace LantaDex.Visitors{
public partial class PageIssuerVisitor {
        /// <summary>
        /// Returns the value cached by DefineWorker; RestartWorker clears it to an empty string.
        /// </summary>
        public string PushRule(){ return m_Exception; }
        public string BD_ADDR { get { return consumer; }}
}
}
namespace LantaDex.Visitors{
 public partial class PageIssuerVisitor{
 /// <summary>
 /// m_Producer is the number of consecutive failed probes in InterruptWorker that triggers a port
 /// reopen; RestartWorker also sets it.
 /// </summary>
 public int CloneRule(){return m_Producer;}
public void CollectRule(int flags_instance){ m_Producer = flags_instance;}

}
}
namespace LantaDex.Visitors
{
    public partial class PageIssuerVisitor
    {
        /// <summary>
        /// _Descriptor becomes true in RestartWorker once the port has been opened, before rate
        /// negotiation and initialization run.
        /// </summary>
        public bool MoveRule() { return _Descriptor; }

        /// <summary>
        /// Decodes a received chunk as UTF-8 and appends it to the reply buffer in _Model and to
        /// the line parser. When VisitExporter accepts the buffer, it sets listenerStub and wakes
        /// one thread waiting on _Model. Monitor.Pulse may only be called while the lock on _Model
        /// is held.
        /// </summary>
        private void RevertWrapper(byte[] setup)
        {
            var v = Encoding.UTF8.GetString(setup);
            queue.log(CallbackProduct.ConnectDatabase(13276) + v);
                    _Model.m_ComparatorStub.Append(v);
                    ConnectWorker(v);
                if (_Model.VisitExporter())
                {
                    _Model.listenerStub = true;
                    lock (_Model)
                    {
                        Monitor.Pulse(_Model);
                    }
                }
        }

        /// <summary>
        /// Splits the accumulated text on '\n' and passes each line with the expected prefix and
        /// suffix to RegisterExporter; non-null results go to the shared _Container one at a time.
        /// </summary>
        private void ConnectWorker(string spec)
        {
            _Ref.Append(spec);
            String[] messages = _Ref.ToString().Split('\n');
            foreach (String message in messages)
            {
                if (message.StartsWith(CallbackProduct.ConnectDatabase(13288)) && message.EndsWith(CallbackProduct.ConnectDatabase(13302)))
                {
                    var vm = ResolverWorkerFilter.RegisterExporter(message);
                    if(vm!= null)
                    {
                        var vv = new List<ResolverWorkerFilter>();
                        vv.Add(vm);
                        _Container.CountInterceptor(vv);
                    }
                }
            }
            // Only the final piece survives the reset, and only when it lacks the suffix, so a
            // line cut across two chunks is completed by the next call. For example, with "A\nB"
            // pending, "B" is kept.
            _Ref = new StringBuilder();
            var last = messages[messages.Length - 1];
            if (!last.EndsWith(CallbackProduct.ConnectDatabase(13302)))
            {
                _Ref.Append(last);
            }
        }

        /// <summary>
        /// i is the port name and IDpred the starting baud rate; asset3_High becomes the reconnect
        /// threshold. On any failure the error is logged, the port is closed and the exception is
        /// rethrown, so the method never returns false.
        /// </summary>
        public bool RestartWorker(string i, int IDpred, string res = "5,24", string cont2 = "0000", int asset3_High = 3)
        {

            try
            {
                writer = i;
                manager = IDpred;
                m_Producer = asset3_High;
                m_Exception="";
                m_CodeWrapper =  CustomAttributeBagCompletionPart.AWSPP;
                m_Proc = false;
                m_Bridge = false;
                pageWrapper = false;
                queue = ContextMessage.PostConnection();
                config.FindCreator(queue);
                // Takes the second comma-separated field of res and scales it by 1.28, truncating
                // the result. "5,24" gives 30, which InterruptWorker turns into a 30000 ms wait. A
                // res without a comma throws here.
                _Predicate =(int)(Convert.ToInt32(res.Split(',')[1]) * 1.28);
                queue.log(CallbackProduct.ConnectDatabase(13308) + _Predicate.ToString());
                // The port is opened first, then negotiated and initialized, and only after that
                // is the check command sent. The check is tried twice and must find the expected
                // text in the reply buffer.
                RunWorker();
                log(CallbackProduct.ConnectDatabase(13346) + i + CallbackProduct.ConnectDatabase(13362) + IDpred.ToString());
                _Descriptor = true;
                DestroyWorker();
                initHC05(res, cont2);
                
                WriteWorker(CallbackProduct.ConnectDatabase(13396), 3000, CallbackProduct.ConnectDatabase(13422));
                if (_Model.m_ComparatorStub.ToString().IndexOf(CallbackProduct.ConnectDatabase(13468)) == -1)
                {
                    WriteWorker(CallbackProduct.ConnectDatabase(13396), 3000, CallbackProduct.ConnectDatabase(13422));
                    if (_Model.m_ComparatorStub.ToString().IndexOf(CallbackProduct.ConnectDatabase(13468)) == -1)
                    {
                        throw new Exception(CallbackProduct.ConnectDatabase(13496) + _Model.m_ComparatorStub.ToString());
                    }
                }
                DefineWorker();
                return true;
            }
            catch (Exception ex)
            {
                error(ex);
                if (collection != null)
                { collection.Close(); }
                throw ex;
            }
        }

        /// <summary>
        /// Runs only while m_Exception is empty, so a value fetched once is kept until
        /// RestartWorker clears it. Errors are logged and not rethrown.
        /// </summary>
        public void DefineWorker()
        {
            try
            {
                if (m_Exception.Length > 0) return;
                var v = CallWorker();
                if (v.Length > 0)
                {

                    m_Exception = ResolverWorkerFilter.MoveExporter(v);
                    _Container.ConcatInterceptor(m_Exception);
                }

            }
            catch (Exception e)
            {
                queue.PatchConnection(e);
            }
        }



        /// <summary>
        /// The DataReceived handler is detached before the port is closed and disposed, so
        /// CancelStub is no longer raised for this port; collection is left null until RunWorker
        /// runs again.
        /// </summary>
        private void PrepareWorker()
        {
            collection.DataReceived -= new SerialDataReceivedEventHandler(CancelStub);
            queue.log(CallbackProduct.ConnectDatabase(13542) + writer);
            collection.Close();
            collection.Dispose();
            collection = null;
            queue.log(CallbackProduct.ConnectDatabase(13586) + writer);
        }

        /// <summary>
        /// Opens writer at manager baud with 8 data bits, no parity and one stop bit, 409600-byte
        /// buffers and 3000 ms timeouts. Stale data is discarded before the handler is attached, so
        /// the handler only sees traffic after the open.
        /// </summary>
        private void RunWorker()
        {
            collection = new SerialPort(writer, manager, Parity.None, 8, StopBits.One);
            log(CallbackProduct.ConnectDatabase(13628) + writer + CallbackProduct.ConnectDatabase(13690) + manager.ToString());
            collection.ReadBufferSize = 409600;
            log(CallbackProduct.ConnectDatabase(13716) + collection.ReadBufferSize.ToString());
            collection.WriteBufferSize = 409600;
            log(CallbackProduct.ConnectDatabase(13760) + collection.WriteBufferSize.ToString());
            collection.WriteTimeout = 3000;
            collection.ReadTimeout = 3000;
            collection.Open();
            log(CallbackProduct.ConnectDatabase(13806));
            collection.DiscardInBuffer();
            collection.DiscardOutBuffer();
            collection.DataReceived += new SerialDataReceivedEventHandler(CancelStub);
        }

        /// <summary>
        /// Drives RTS low and DTR high, waits _Repository ms (240 by default), raises RTS, then
        /// waits m_Record ms (125 by default). The caller is blocked for about 365 ms with the
        /// defaults.
        /// </summary>
        public void hc05_offon()
        {
            queue.log(CallbackProduct.ConnectDatabase(13832) + _Repository.ToString() + CallbackProduct.ConnectDatabase(13872) + m_Record.ToString());
            collection.RtsEnable = false;
            collection.DtrEnable = true;
            queue.log(CallbackProduct.ConnectDatabase(13914) + collection.RtsEnable.ToString());
            queue.log(CallbackProduct.ConnectDatabase(13948) + collection.DtrEnable.ToString());
            queue.log(CallbackProduct.ConnectDatabase(13982));
            queue.log(CallbackProduct.ConnectDatabase(14016));
            Thread.Sleep(_Repository);
            collection.RtsEnable = true;
            queue.log(CallbackProduct.ConnectDatabase(13914) + collection.RtsEnable.ToString());
            queue.log(CallbackProduct.ConnectDatabase(14044));
            Thread.Sleep(m_Record);
            queue.log(CallbackProduct.ConnectDatabase(14076));
        }

        /// <summary>
        /// Probes at the current rate with a 500 ms timeout. If there is no answer it scans factory
        /// from 921600 down and stops at the first rate that answers, throwing if none does. When a
        /// responding rate differs from factory[0] and map is set, the device is told to switch to
        /// factory[0] and the port is reopened there through FindWorker.
        /// </summary>
        private void DestroyWorker()
        {
            hc05_offon();
            ResolveWorker();
            if (WriteWorker(CallbackProduct.ConnectDatabase(14100), 500, ""))
            {
                if (collection.BaudRate == factory[0])
                {
                    queue.log(CallbackProduct.ConnectDatabase(14108) + collection.BaudRate.ToString());
                    return;
                }
                else if (map)
                {
                    WriteWorker(CallbackProduct.ConnectDatabase(14150) + factory[0].ToString() + CallbackProduct.ConnectDatabase(14170), 3000, "");
                    FindWorker(factory[0]);
                }
            }
            else
            {
                Boolean success = false;
                foreach (var r in factory)
                {
                    collection.BaudRate = r;
                    queue.log(CallbackProduct.ConnectDatabase(14182) + r.ToString());
                    if (WriteWorker(CallbackProduct.ConnectDatabase(14100), 500, ""))
                    {
                        queue.log(CallbackProduct.ConnectDatabase(14108) + collection.BaudRate.ToString());
                        if (factory[0] == r) return;
                        if (map)
                        {
                            WriteWorker(CallbackProduct.ConnectDatabase(14150) + factory[0].ToString() + CallbackProduct.ConnectDatabase(14170), 3000, "");
                        }
                        success = true;
                        break;
                    }
                }
                if (success)
                {
                    if (map)
                    {
                        FindWorker(factory[0]);
                    }
                }
                else
                {
                    throw new Exception(CallbackProduct.ConnectDatabase(14212));
                }

            }
        }

        /// <summary>
        /// Reopens the port at value_high, repeats the line toggle, then scans every rate in
        /// factory from the top until one answers the probe. It throws when none does, and leaves
        /// collection at the rate that answered.
        /// </summary>
        private void FindWorker(int value_high)
        {
            queue.log(CallbackProduct.ConnectDatabase(14244) + value_high.ToString());
            manager = value_high;
            PrepareWorker();
            RunWorker();

            hc05_offon();
            ResolveWorker();

            foreach (var r in factory)
            {
                collection.BaudRate = r;
                queue.log(CallbackProduct.ConnectDatabase(14280) + r.ToString());
                if (WriteWorker(CallbackProduct.ConnectDatabase(14100), 500, ""))
                {
                    queue.log(CallbackProduct.ConnectDatabase(14324) + collection.BaudRate.ToString());
                    return;
                }
            }
            throw new Exception(CallbackProduct.ConnectDatabase(14380));
        }

        /// <summary>
        /// The first two commands must succeed or an exception is thrown. The last one, which joins
        /// refStub and _AttributeStub with a separator, uses a 1000 ms timeout and its result is
        /// ignored.
        /// </summary>
        public void setHC05Param(IteratorStub param)
        {
            queue.log(CallbackProduct.ConnectDatabase(14416));

            if (!WriteWorker(CallbackProduct.ConnectDatabase(14444) + param._ModelStub, 3000, ""))
                throw new Exception(CallbackProduct.ConnectDatabase(14464));

            if (!WriteWorker(CallbackProduct.ConnectDatabase(14494) + param.producerStub, 3000, ""))
                throw new Exception(CallbackProduct.ConnectDatabase(14516));

            string v = param.refStub.ToString() +CallbackProduct.ConnectDatabase(6312)+param._AttributeStub.ToString();
            WriteWorker(CallbackProduct.ConnectDatabase(14548) + v, 1000, "");
        }

        /// <summary>
        /// Commands whose result is checked throw on failure, while the others are sent and their
        /// result ignored. PSWD is appended to one command and INQM_param to the last.
        /// </summary>
        public void initHC05(string INQM_param = "5,24", string PSWD = "0000")
        {
            queue.log(CallbackProduct.ConnectDatabase(14572));
            if (!WriteWorker(CallbackProduct.ConnectDatabase(14592), 3000, ""))
                throw new Exception(CallbackProduct.ConnectDatabase(14614));

            WriteWorker(CallbackProduct.ConnectDatabase(14650), 3000, "");
            if (!WriteWorker(CallbackProduct.ConnectDatabase(14444) + PSWD, 3000, ""))
                throw new Exception(CallbackProduct.ConnectDatabase(14464));

            if (!WriteWorker(CallbackProduct.ConnectDatabase(14668), 3000, ""))
                throw new Exception(CallbackProduct.ConnectDatabase(14516));

            if (!WriteWorker(CallbackProduct.ConnectDatabase(14692), 3000, ""))
                throw new Exception(CallbackProduct.ConnectDatabase(14716));

            WriteWorker(CallbackProduct.ConnectDatabase(14746), 3000, "");
            WriteWorker(CallbackProduct.ConnectDatabase(14764), 3000, "");
            WriteWorker(CallbackProduct.ConnectDatabase(14548) + INQM_param, 1000, "");
        }

        /// <summary>
        /// Wakes the waiter early, but only when the command awaiting a reply is the one
        /// InterruptWorker sends with its long timeout.
        /// </summary>
        public void PopWorker()
        {
            if (_Model._PrototypeStub.Equals(CallbackProduct.ConnectDatabase(14784)))
            {
                lock (_Model)
                {
                    Monitor.Pulse(_Model);
                }
            }
        }

        /// <summary>
        /// _Model is reset and given the command and the expected text before the bytes go out, so
        /// a reply that arrives during the write is matched against this command. The command is
        /// sent as ASCII with a fixed terminator appended, and the result is whatever
        /// CustomizeExporter reports within sum_ord ms.
        /// </summary>
        public bool WriteWorker(string value, int sum_ord = 3000, string template = "")
        {
                    _Model.reset();
                    _Model._PrototypeStub = value;
                    _Model.m_ObjectStub = template;
                    var v = Encoding.ASCII.GetBytes(value + CallbackProduct.ConnectDatabase(14800));
                    collection.Write(v, 0, v.Length);
                    queue.LoginConnection(CallbackProduct.ConnectDatabase(14808) + value);

            return _Model.CustomizeExporter(sum_ord);

        }

        /// <summary>
        /// Appends entries from _Invocation whose _DefinitionStub is not yet present, so duplicates
        /// within _Invocation are also dropped. It then clears _Invocation under its lock and
        /// returns the same init list, now extended.
        /// </summary>
        private List<ResolverWorkerFilter> CalculateWorker(List<ResolverWorkerFilter> init)
        {
            if (_Invocation.Count == 0) return init;
            var candidate = new List<string>();
            foreach (var v in init)
            {
                candidate.Add(v._DefinitionStub);
            }
            lock (_Invocation)
            {
                foreach (var v in _Invocation)
                {
                    if (candidate.Contains(v._DefinitionStub))
                    {
                        continue;
                    }
                    init.Add(v);
                    candidate.Add(v._DefinitionStub);
                    queue.log(CallbackProduct.ConnectDatabase(14820) + v.ToString());
                }
                _Invocation.Clear();
                return init;
            }
        }

        /// <summary>
        /// Each call first probes the device. Consecutive failures count in _Attribute, and when
        /// the count reaches m_Producer (three by default) the port is reopened at manager. Failure
        /// paths set tag false and return an empty list.
        /// </summary>
        public List<ResolverWorkerFilter> InterruptWorker()
        {
            var v = false;
            try
            {
                queue.log(CallbackProduct.ConnectDatabase(14852));
                if (WriteWorker(CallbackProduct.ConnectDatabase(14100), 3000))
                {
                    _Attribute = 0;
                }
                else
                {

                    _Attribute++;
                    if (_Attribute >= m_Producer)
                    {
                        FindWorker(manager);
                        _Attribute = 0;
                    }
                    tag = false;
                    return new List<ResolverWorkerFilter>();
                }
                // Results already queued in _Container are returned without starting a new
                // inquiry.
                var w = _Container.RemoveInterceptor();
                if (w.Count > 0)
                {
                    tag = true;
                    return w;
                }

                // Waits _Predicate seconds, then parses the whole reply buffer into the shared
                // container and drains it, so results queued by other paths come back too.
                if (WriteWorker(CallbackProduct.ConnectDatabase(14784), _Predicate * 1000))
                {
                    v = true;
                    _Attribute = 0;
                    var m2 = ResolverWorkerFilter.CollectExporter(_Model.m_ComparatorStub.ToString());
                    _Container.CountInterceptor(m2);
                    w = _Container.RemoveInterceptor();
                    if (w.Count > 0)
                    {
                        tag = true;
                    }
                    return w;
                }
                else
                {
                    tag = false;
                    return new List<ResolverWorkerFilter>();
                }
            }
            finally
            {
                // The follow-up command is sent only after a successful inquiry, and it still runs
                // when the method returns from inside the try.
                if (v)
                    WriteWorker(CallbackProduct.ConnectDatabase(14868), 3000);
            }
        }

        /// <summary>
        /// Sends the query and then slices the reply buffer: the value is the text after the first
        /// marker, cut at the second marker or else at the first newline, and trimmed. If the first
        /// marker is missing or slicing throws, the result is an empty string.
        /// </summary>
        public string CallWorker()
        {
            WriteWorker(CallbackProduct.ConnectDatabase(14886), 3000, CallbackProduct.ConnectDatabase(14906));

            queue.log(CallbackProduct.ConnectDatabase(14920) + _Model.m_ComparatorStub.ToString() + CallbackProduct.ConnectDatabase(14952));
            var num = _Model.m_ComparatorStub.ToString();
            var ind = 0;
            try
            {
                ind = num.IndexOf(CallbackProduct.ConnectDatabase(14958));
                if (ind == -1)
                    return "";
                num = num.Substring(ind+ CallbackProduct.ConnectDatabase(14958).Length);

                ind = num.IndexOf(CallbackProduct.ConnectDatabase(14974));
                if (ind != -1)
                {
                    num = num.Substring(0,ind);
                }else
                {
                    ind = num.IndexOf('\n');
                    if (ind != -1)
                    {
                        num = num.Substring(0, ind);
                    }
                }
                queue.log(CallbackProduct.ConnectDatabase(14982)+num.Trim()+ CallbackProduct.ConnectDatabase(14952));
                return num.Trim();
            }catch (Exception e)
            {
                queue.PatchConnection(e);
            }
            return "";
        }


        /// <summary>
        /// A non-empty _StatusStub is returned without any traffic. Otherwise the query is sent for
        /// the entry's _DefinitionStub, the reply is handed to CloneExporter, and the value read
        /// afterwards is returned.
        /// </summary>
        public string ExcludeWorker(ResolverWorkerFilter i)
        {
            if (i._StatusStub.Length > 0) return i._StatusStub;
            WriteWorker(CallbackProduct.ConnectDatabase(15014) + ResolverWorkerFilter.PrintExporter(i._DefinitionStub), 3000, CallbackProduct.ConnectDatabase(15038));
            i.CloneExporter(_Model.m_ComparatorStub.ToString());
            queue.LoginConnection(CallbackProduct.ConnectDatabase(15054) + i._StatusStub + CallbackProduct.ConnectDatabase(14952));
            return i._StatusStub;
        }
    }
}

namespace LantaDex.Visitors
{
     public partial class PageIssuerVisitor
     {
    /// <summary>
    /// Static, so setting it on any instance keeps listener low during CountWrapper in every
    /// instance.
    /// </summary>
    public static Boolean _Comparator;
    public Boolean _Merchant;
    public Boolean _Identifier;

    public Boolean _Instance;
    private Boolean _Annotation;
    private Boolean m_Bridge;
    private Boolean m_Proc;
    private Boolean _RulesWrapper;


    private bool wrapperWrapper;
        private bool _WorkerWrapper;
        private bool messageWrapper;
        private bool stubWrapper;
        

        private List<ParamProccesorRole> _RuleWrapper;


        public PageIssuerVisitor.QueuedBuildUpdate parserWrapper;
        public ComposerProccesorRole itemWrapper;
        private byte connectionWrapper;
        public  ContextIssuerVisitor m_CreatorWrapper;
        private byte[] serverWrapper;
        private OrderCreatorInstance _ConfigurationWrapper;

        private MethodProccesorRole interceptorWrapper;
        private NetworkStream _ExporterWrapper;
        private bool facadeWrapper;
        private Thread _ProccesorWrapper;
        internal int _IssuerWrapper;
        internal int m_IndexerWrapper;
        public     int importerWrapper;
        public     int m_RequestWrapper;
        public DateTime dispatcherWrapper;
        private byte _CallbackWrapper;
        private bool productWrapper;
        private bool parameterWrapper;
        private bool adapterWrapper;
        private IteratorRuleRecord m_SchemaWrapper;
        private ImporterMessage registryWrapper;

        private CustomAttributeBagCompletionPart m_CodeWrapper;

        private bool visitorWrapper;

        private List<string> m_InfoWrapper;



        /// <summary>
        /// Static and shared by all instances; RestartWorker resets it to false.
        /// </summary>
        private static Boolean pageWrapper = false;


    }
}


namespace LantaDex.Visitors{
public partial class PageIssuerVisitor:ObserverStubListener{

/// <summary>
/// Static, so results queued by any instance are returned by InterruptWorker on every instance.
/// </summary>
public static SetterIssuerVisitor _Container = new SetterIssuerVisitor();
public double test=0;

/// <summary>
/// Holds the pending command, the expected text and the reply buffer, and serves as the monitor
/// that RevertWrapper and PopWorker pulse.
/// </summary>
public ExpressionCreatorInstance _Model;


        public double m_Filter = 0;
/// <summary>
/// True only while CountWrapper or common_flash_erase is running; both lower it in a finally block.
/// </summary>
private Boolean listener =  false;



         public Dictionary<String,Object> m_Observer =  new Dictionary<string, object>();
              protected int m_Attr = 0;
              public int _Repository = 240;
                  public int m_Record = 125;
          /// <summary>
          /// Count of consecutive failed probes in InterruptWorker, reset to zero on any success.
          /// </summary>
          private int _Attribute = 0;
                private int m_Producer  = 3;


        /// <summary>
        /// Current port baud rate and the rate FindWorker reopens at when InterruptWorker gives up
        /// on the link.
        /// </summary>
        int manager=9600;
        string writer;

        string consumer;

        /// <summary>
        /// Inquiry wait in seconds, derived from res in RestartWorker.
        /// </summary>
        int _Predicate = 20;

        int _Prototype = 0;

        /// <summary>
        /// Bytes written by the last CountWrapper call.
        /// </summary>
        int @object = 0;

        private bool map;




        /// <summary>
        /// Candidate rates in descending order; factory[0] is the target that negotiation moves the
        /// device to when map is set.
        /// </summary>
        private int[] factory =  {921600,460800,256000,230400,115200,57600,38400,19200,9600};
    private string m_Candidate;
    public SerialPort collection;
    private string m_Exception = "";



    /// <summary>
    /// Holds any trailing partial line between calls to ConnectWorker.
    /// </summary>
    private StringBuilder _Ref = new StringBuilder();
    /// <summary>
    /// Null until RestartWorker assigns it, so the logging calls here depend on RestartWorker
    /// having run.
    /// </summary>
    private ContextMessage queue = null;

    private ResolverMessage config = new ResolverMessage();

    private Boolean _Descriptor = false;
    /// <summary>
    /// Guarded by its own lock in CalculateWorker and emptied after each merge.
    /// </summary>
    private List<ResolverWorkerFilter> _Invocation = new List<ResolverWorkerFilter>();


    /// <summary>
    /// Set by InterruptWorker to whether its last call returned any results.
    /// </summary>
    bool tag = false;



    private ProcessRuleRecord m_Definition  =null;

    private SEID interpreter=null;





    private uint _Account = 0;


    private ServiceWrapperSpec m_Status =null;

    }
}
