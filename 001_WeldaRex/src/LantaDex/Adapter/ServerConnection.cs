/*
 * Finds connected HID devices through the InterceptorConnection wrappers. It opens each one to
 * read its identity and two capability numbers, then sorts the recognised ones into
 * OrderCreatorInstance.ValidationStep values. ConcatProduct lists device interface paths,
 * optionally filtered by VID/PID pairs. StartProduct opens one path and stores a WriterWrapperSpec
 * for it in the static _ConfigurationConnection dictionary, keyed by that path, and LoginProduct
 * classifies that record. OrderProduct and CheckProduct chain these calls, dropping paths that
 * RemoveProduct cannot resolve, paths starting with the DESKTOP prefix and products whose name
 * contains "test". Only OrderProduct clears the shared dictionary first, so CheckProduct calls add
 * to whatever entries are already there.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZENLEVIO;
using System.ComponentModel;
using LantaDex.Identifiers;
using LantaDex.Instances;
using System.IO;

namespace LantaDex.Adapter
{
    public class ServerConnection
    {
        /// <summary>
        /// questo dizionario contiene le impostazioni dello strumento che verranno applicate
        /// </summary>
        public static Dictionary<string, WriterWrapperSpec> _ConfigurationConnection = new Dictionary<string, WriterWrapperSpec>();

        public ServerConnection()
        {

        }

        /// <summary>
        /// Per-device record built by StartProduct, which fills every field from the opened handle
        /// and keeps the same instance in _ConfigurationConnection.
        /// </summary>
        public class WriterWrapperSpec
        {
            public WriterWrapperSpec()
            {
            }

            /// <summary>
            /// usata per il debug
            /// </summary>
            public string requestRequest;

            /// <summary>
            /// VID
            /// </summary>
            public ushort dispatcherRequest;

            /// <summary>
            /// PID
            /// </summary>
            public ushort m_CallbackRequest;


            /// <summary>
            /// revisione: ret=major*10 +minor: es:124
            /// </summary>
            public int productRequest;

            /// <summary>
            /// seriale
            /// </summary>
            public string parameterRequest;

            ///<summary>
            ///nome del produttore (manufacturer)
            /// </summary>
            public string _AdapterRequest;

            ///<summary>
            ///nome del prodotto (product)
            ///es MelroVex.dll (RTK)
            /// </summary>
            public string m_SchemaRequest;

            /// <summary>
            /// HidP_GetCaps -> InputReportByteLength
            /// </summary>
            public ushort registryRequest=0;

            /// <summary>
            /// HidP_GetCaps -> OutputReportByteLength
            /// </summary>
            public ushort _CodeRequest=0;

            /// <summary>
            /// converte le informazioni del dispositivo in un oggetto AW_HID_Info
            /// </summary>
            /// <returns></returns>
            public AW_HID_Info DeleteProxy()
            {
                // Copies only path, VID, PID, serial, manufacturer and product; productRequest,
                // registryRequest and _CodeRequest are not carried into the AW_HID_Info.
                AW_HID_Info req = new AW_HID_Info();
                req.Path = this.requestRequest;
                req.VID = this.dispatcherRequest;
                req.PID = this.m_CallbackRequest;
                req.SerialNumber = this.parameterRequest;
                req.Manufacturer = this._AdapterRequest;
                req.Product = this.m_SchemaRequest;
                return req;
            }


        }

        ///<summary>
        ///usata per analizzare quale prodotto è stato fornito in ingresso e in quale step validare il prodotto (RTK, AWTXh,=...)
        ///</summary>
        public static OrderCreatorInstance.ValidationStep AssetProduct(string param)
        {
            // Matching is a case-sensitive substring search, and each branch also needs
            // "LantaDex.dll" in the string. For example, "...VID_0403&PID_6965...LantaDex.dll"
            // falls through the first test and returns RTK. A lowercase "vid_0403" matches
            // nothing, and a null param throws on the first IndexOf.
            if (param.IndexOf("VID_0401") != -1 &&
               param.IndexOf("PID_0415") != -1 &&
              param.IndexOf("LantaDex.dll") != -1)
            {//AWTXh
                return OrderCreatorInstance.ValidationStep.AWTXh;

            }
            else if (param.IndexOf("VID_0403") != -1 &&
               param.IndexOf("PID_6965") != -1 &&
              param.IndexOf("LantaDex.dll") != -1)
            {//RTK
                return OrderCreatorInstance.ValidationStep.RTK;
            }
            else if (param.IndexOf("VID_0483") != -1 &&
               param.IndexOf("PID_5750") != -1 &&
              param.IndexOf("LantaDex.dll") != -1)
            {//FT260
                return OrderCreatorInstance.ValidationStep.FT260;
            }
            // Reached when no VID/PID/name combination matched, including every string without
            // "LantaDex.dll".
            return OrderCreatorInstance.ValidationStep.none;
        }

        ///<summary>
        ///usata nell'analisi successiva all'apertura del prodotto..
        ///</summary>
        public static OrderCreatorInstance.ValidationStep LoginProduct(ServerConnection.WriterWrapperSpec task)
        {
            // Classification uses the pair (registryRequest, _CodeRequest) as StartProduct filled
            // it, and the first matching branch wins. For example, (8, 515) gives RTK, while (8,
            // 8) matches nothing and gives none.
            if (task.registryRequest == 65 &&
              task._CodeRequest == 65)
            {//AWTXh
                return OrderCreatorInstance.ValidationStep.AWTXh;

            }
            else if (task.registryRequest == 8 &&
              task._CodeRequest == 515)
            {//RTK
                return OrderCreatorInstance.ValidationStep.RTK;
            }
            else if (task.registryRequest == 62 &&
              task._CodeRequest == 62)
            {//FT260
                return OrderCreatorInstance.ValidationStep.FT260;
            }
            else if (task.registryRequest == 64 &&
             task._CodeRequest == 64)
            {//AWTXh_m
                // The pairs (64, 64) and (64, 127) share the first value, so only _CodeRequest
                // separates AWTXhm from AWTX_enduro.
                return OrderCreatorInstance.ValidationStep.AWTXhm;

            }
            else if (task.registryRequest == 64 &&
             task._CodeRequest == 127)
            {//AWTXh_enduro
                return OrderCreatorInstance.ValidationStep.AWTX_enduro;

            }
            // Any other pair, such as (65, 64), is reported as none, which OrderProduct treats as
            // a device to skip.
            return OrderCreatorInstance.ValidationStep.none;
        }

        ///<summary>
        ///racchiude nella stringa le key del dizionario che verranno usati per la sessione
        /// List<string> temp = ServerConnection.SearchProduct(0x401, 0x415);
        ///</summary>
        public static List<string> SearchProduct(ushort indexOf_def, ushort rowcont)
        {
            // Enumerates with no VID/PID filter, so every HID interface path is scanned here and
            // then filtered by substring.
            List<string> plist = ConcatProduct();
            List<string> temp = new List<string>();

            // Builds a lowercase, four-digit hex token. For example, 0x401 gives "401", is padded
            // to "0401" and becomes "vid_0401".
            string MVID = "vid_" + indexOf_def.ToString("x").PadLeft(4, '0').ToLower();
            string PID = "pid_" + rowcont.ToString("x").PadLeft(4, '0').ToLower();
            foreach (string par in plist)//ricerca dei product connessi
            {
                // Both the path and the tokens are lowercased, so the match ignores case. Both
                // tokens must appear anywhere in the path; their order and position are not
                // checked.
                if (par.ToLower().IndexOf(MVID) != -1 && par.ToLower().IndexOf(PID) != -1)
                {
                    temp.Add(par);
                }
            }
            return temp;
        }

        /// <summary>
        /// aggiorna il dizionario di _ConfigurationConnection e restituisce i product connessi riconosciuti, filtrati per step
        /// </summary>
        /// <param name="param"></param>
        /// <param name="ivk"></param>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static Dictionary<string, string> OrderProduct(OrderCreatorInstance.ValidationStep param = OrderCreatorInstance.ValidationStep.none, ushort[] ivk=null, ushort[] dir = null)
        {
            try
            {
                // The shared dictionary is emptied before the scan, so after this call it holds
                // only devices that StartProduct opened during this pass.
                ServerConnection._ConfigurationConnection.Clear();
                Dictionary<string, string> temp = new Dictionary<string, string>();
                // When both arrays are given, only paths whose VID/PID equals some pair (ivk[i],
                // dir[i]) are returned. When either is null, all paths are returned.
                List<string> cancel = ServerConnection.ConcatProduct(ivk, dir);
                List<string> def_cancel = new List<string>();

                foreach (string par in cancel)//ricerca dei product connessi
                {
                    // A null result means no usable path for this entry, so it is skipped before
                    // any open is attempted.
                    string path = InterceptorConnection.RemoveProduct(par);
                    if (path == null)
                    {
                        continue;
                    }
                    ContextMessage.PostConnection().log("#Pathf:" + path);
                    // The prefix is compared case-sensitively and is written as the C# escape of
                    // \\?\DESKTOP.
                    if (path.StartsWith("\\\\?\\DESKTOP"))//test usato prima della consegna del 31/07/2024
                    {
                        ContextMessage.PostConnection().log("#D.SESSION_test: il dispositivo è di test, non inserirlo");
                        continue;
                    }
                    // StartProduct has already stored the device in _ConfigurationConnection.
                    // Devices dropped by the checks below therefore stay in the dictionary even
                    // though they are missing from the returned map.
                    ServerConnection.WriterWrapperSpec hidproduct = ServerConnection.StartProduct(par);
                    if (hidproduct == null)
                    {
                        continue;
                    }
                    // The product name is lowercased before the search, so "TEST" and "Test" are
                    // excluded too. A null name is kept.
                    if (hidproduct.m_SchemaRequest != null && hidproduct.m_SchemaRequest.ToLower().IndexOf("test") != -1)
                    {//esclusione del product che ha un nome che include la stringa "test"
                        continue;
                    }
                    ContextMessage.PostConnection().log("#Firmware_hidproduct.registryRequest" + hidproduct.registryRequest);
                    ContextMessage.PostConnection().log("#Firmware_hidproduct._CodeRequest" + hidproduct._CodeRequest);
                    // The two numbers logged just above are the inputs to this classification.
                    OrderCreatorInstance.ValidationStep vs = ServerConnection.LoginProduct(hidproduct);
                    if (vs == OrderCreatorInstance.ValidationStep.none)
                    {
                        //product non analizzabile..
                        continue;
                    }
                    else
                    {
                        // A param of none accepts every recognised step. Otherwise only devices
                        // whose step equals param are kept.
                        if (param != OrderCreatorInstance.ValidationStep.none)
                        {
                            if (param != vs)
                            {//l'asset richiesto non è il product_escluso...
                                continue;
                            }
                        }
                        ContextMessage.PostConnection().log("#step:" + vs.ToString());
                        ContextMessage.PostConnection().log("#product-nomeDelDispositivo:" + par);
                        
                        string ref_t = vs.ToString();
                        // The key is the enumerated string and the value is the step name, "#" and
                        // the resolved path, for example "RTK#" followed by the path. A repeated
                        // key overwrites the earlier value.
                        temp[par] = ref_t + "#" + path;
                        def_cancel.Add(path);
                      
                    }
                }
              

                return temp;
            }
            catch(Exception e)
            {
                throw e;
            }

        }

        ///<summary>
        ///racchiude nella stringa le key del dizionario che verranno usati per la dinamica del test
        /// </summary>
        public static List<string> ConcatProduct(ushort[] reference=null, ushort[] result = null)
        {

            List<string> temp = new List<string>();
            try
            {

                // guid starts empty and is filled by WriteParameter before it is used as the class
                // filter for the device list.
                Guid guid = Guid.Empty;
                uint _deviceIndex = 0;
                InterceptorConnection.WriteParameter(ref guid);
                IntPtr devInfo = InterceptorConnection.CalculateParameter(ref guid, 0, IntPtr.Zero, (InterceptorConnection.SecurityTokenReferenceStyle)18);


                // A zero handle means no device list was created, and the still-empty list is
                // returned.
                if (devInfo == (IntPtr)0)
                {
                    InterceptorConnection.ExcludeParameter(devInfo);
                    return temp;
                }
                InterceptorConnection.DatabaseRequest deviceInfoData;
                deviceInfoData = new InterceptorConnection.DatabaseRequest();
                // The interface-data size field is set from the managed struct size once, before
                // the loop, and reused for every index.
                deviceInfoData._AlgoRequest = Marshal.SizeOf(
                    deviceInfoData);
                _deviceIndex = 0;
                // The indices 0 to 63 are each tried once. A failed index does not end the scan,
                // so devices after a gap are still found, but any interface beyond index 63 is
                // never seen.
                while (_deviceIndex < 64)
                {
                    // A false result for this index moves straight to the next index.
                    if (!InterceptorConnection.InterruptParameter(devInfo, IntPtr.Zero, ref guid, _deviceIndex, ref deviceInfoData))
                    {
                        _deviceIndex++;
                        continue;
                    }

                    int pdevInf = 0;
                    // First call, with a null buffer and a length of zero, only reports the needed
                    // buffer size in pdevInf.
                    InterceptorConnection.CallParameter(devInfo, ref deviceInfoData, IntPtr.Zero, 0, ref pdevInf, null);
                    IntPtr pdevInfIntPtr = Marshal.AllocHGlobal(pdevInf);
                    // The size field is written at the start of the freshly allocated buffer
                    // before the second call.
                    Marshal.StructureToPtr(new InterceptorConnection.InitializerWrapperSpec
                    {
                        getterRequest = Marshal
                       .SizeOf(typeof(
                           InterceptorConnection.InitializerWrapperSpec))
                    }, pdevInfIntPtr, false);
                    // Second call fills the buffer. If it fails, this index adds nothing, but the
                    // buffer is still freed below.
                    if (InterceptorConnection.CallParameter(devInfo, ref deviceInfoData, pdevInfIntPtr, pdevInf, ref pdevInf, null))
                    {
                        // The path text starts four bytes in, after the size field written above.
                        string temp_data = Marshal.PtrToStringAuto(pdevInfIntPtr + 4);
                        // Filtering happens only when both arrays are non-null. One null array
                        // disables filtering entirely.
                        if (reference == null || result == null)
                        {
                            temp.Add(temp_data);
                            ContextMessage.PostConnection().log(temp_data);
                        }
                        else
                        {
                            ushort mVID, mPID;
                            InterceptorConnection.InstantiateProduct(temp_data, out mVID, out mPID);
                            // The arrays are walked in parallel up to the shorter length. A path
                            // is added once per matching pair, so duplicate pairs add it more than
                            // once.
                            for (int i = 0; i < reference.Length && i < result.Length; i++)
                            {
                                if (reference[i] == mVID && result[i] == mPID)
                                {
                                    temp.Add(temp_data);
                                    ContextMessage.PostConnection().log(temp_data);
                                }
                            }

                        }


                    }
                    // Runs for every enumerated index, whether the second detail call succeeded or
                    // not.
                    Marshal.FreeHGlobal(pdevInfIntPtr);
                    _deviceIndex++;
                }
                InterceptorConnection.ExcludeParameter(devInfo);
            }
            catch (Win32Exception e)
            {
                // Errors are logged and not rethrown, so the caller gets whatever paths were
                // collected before the failure, possibly none.
                ContextMessage.PostConnection().PatchConnection(e);
            }
            catch (AccessViolationException e)
            {
                ContextMessage.PostConnection().PatchConnection(e);
            }
            catch (System.Runtime.InteropServices.SEHException e)
            {
                ContextMessage.PostConnection().log("#SEH-ERROR:" + e.ErrorCode);
            }
            catch (Exception e)
            {
                ContextMessage.PostConnection().PatchConnection(e);
            }
            return temp;
        }


        ///<summary>
        ///inizializza o aggiorna il product specificato dal parametro spec (chiave del dizionario _ConfigurationConnection)
        /// </summary>
        public static ServerConnection.WriterWrapperSpec StartProduct(string spec)
        {
            IntPtr iusbPtr = new IntPtr(0);
            try
            {

                // The handle returned here is passed to CloseHandleX in the finally block, on
                // every exit path.
                iusbPtr = InterceptorConnection.PopParameter(spec, 0xC0000000, 0, 0, 3, 0x40000000, 0);
                // When the handle equals OrderCreatorInstance.writerItem, null is returned and no
                // record is stored. The finally block still runs.
                if (OrderCreatorInstance.writerItem == iusbPtr)
                {
                    ContextMessage.PostConnection().log("#sono in inizializzazione");
                    return null;
                }
                InterceptorConnection.ServiceFacadeStatus myinfo;
                IntPtr pp;
                // RevertProduct yields pp, which RestartParameter reads into myinfo.
                // ConnectParameter(pp) is called only after that read.
                InterceptorConnection.RevertProduct(iusbPtr, out pp);
                InterceptorConnection.RestartParameter(pp, out myinfo);
                InterceptorConnection.ConnectParameter(pp);
                ContextMessage.PostConnection().log("#version-asset=" + myinfo.pageRequest.ToString());
                ContextMessage.PostConnection().log("#firmware-software-version=" + myinfo._DecoratorRequest.ToString());


                InterceptorConnection.ProccesorStubObject attr;
                // FindParameter fills attr with the VID, PID and the value later stored in
                // productRequest.
                InterceptorConnection.FindParameter(iusbPtr, out attr);
                ContextMessage.PostConnection().log("#DETAIL-VID=" + attr._RoleRequest.ToString("x"));
                ContextMessage.PostConnection().log("#DETAIL-PID=" + attr.m_TestsRequest.ToString("x"));

                // Each string buffer is 4093 bytes and read as UTF-16. The HID call's result is
                // not checked, so each buffer starts with a terminator and a failed read yields an empty string.
                IntPtr pDevSerialNum = Marshal.AllocHGlobal(4093);
                Marshal.WriteInt16(pDevSerialNum, 0);
                InterceptorConnection.DefineParameter(iusbPtr, pDevSerialNum, 4093);
                string mydevSerialNum = Marshal.PtrToStringUni(pDevSerialNum);
                Marshal.FreeHGlobal(pDevSerialNum);

                ContextMessage.PostConnection().log("#DETAIL-SERIAL-NUMBER=" + mydevSerialNum);

                IntPtr ptrManufact = Marshal.AllocHGlobal(4093); //py
                Marshal.WriteInt16(ptrManufact, 0);
                InterceptorConnection.PrepareParameter(iusbPtr, ptrManufact, 4093);
                string manufact = Marshal.PtrToStringUni(ptrManufact);
                Marshal.FreeHGlobal(ptrManufact);
                ContextMessage.PostConnection().log("#DETAIL-MANUFACT-STRING=" + manufact);

                IntPtr ptrProduct = Marshal.AllocHGlobal(4093); //py
                Marshal.WriteInt16(ptrProduct, 0);
                InterceptorConnection.RunParameter(iusbPtr, ptrProduct, 4093);
                string product = Marshal.PtrToStringUni(ptrProduct);
                Marshal.FreeHGlobal(ptrProduct);

                ContextMessage.PostConnection().log("#DETAIL-PRODUCT-STRING=" + product);


                ServerConnection.WriterWrapperSpec temp = new ServerConnection.WriterWrapperSpec();
                // The record is placed in the shared dictionary before its fields are set,
                // replacing any earlier record for the same path. Because the same instance is
                // stored, the assignments below are visible through the dictionary.
                ServerConnection._ConfigurationConnection[spec] = temp;
                temp.requestRequest = spec;

                temp.dispatcherRequest = attr._RoleRequest;
                temp.m_CallbackRequest = attr.m_TestsRequest;
                // productRequest comes from attr. registryRequest and _CodeRequest, used by
                // LoginProduct, come from myinfo.
                temp.productRequest = attr.m_UtilsRequest;
                temp._AdapterRequest = manufact;
                temp.m_SchemaRequest = product;
                temp.parameterRequest = mydevSerialNum;
                temp.registryRequest = myinfo.pageRequest;
                temp._CodeRequest = myinfo._DecoratorRequest;
                return temp;
            }
            catch (Win32Exception e)
            {
                ContextMessage.PostConnection().PatchConnection(e);
            }
            catch (AccessViolationException e)
            {
                ContextMessage.PostConnection().PatchConnection(e);
            }
            catch (System.Runtime.InteropServices.SEHException e)
            {
                ContextMessage.PostConnection().log("#SEH-ERROR:" + e.ErrorCode);
            }
            catch (Exception e)
            {
                ContextMessage.PostConnection().PatchConnection(e);
            }
            finally
            {
                // Runs after both the successful return and the null returns, so the handle is
                // passed to CloseHandleX exactly once per call.
                InterceptorConnection.CloseHandleX(iusbPtr);
            }

            // Reached only after one of the catch blocks logged an exception. No dictionary entry
            // is written unless the exception came after the assignment above.
            return null;

        }

        ///<summary>
        ///restituisce i product connessi, esclusi quelli di test
        /// </summary>
        public static List<ServerConnection.WriterWrapperSpec> CheckProduct(ushort[] instance = null, ushort[] second = null)
        {

            List<ServerConnection.WriterWrapperSpec> temp = new List<ServerConnection.WriterWrapperSpec>();
            // Accepts the same optional parallel VID/PID arrays as ConcatProduct.
            List<string> module = ServerConnection.ConcatProduct(instance, second);
            foreach (string par in module)//ricerca dei product connessi
            {
                // Applies the same exclusions as OrderProduct, but without LoginProduct
                // classification or a step filter.
                string path = InterceptorConnection.RemoveProduct(par);
                if (path == null)
                {
                    continue;
                }
                ContextMessage.PostConnection().log("#Pathf:" + path);
                if (path.StartsWith("\\\\?\\DESKTOP"))
                {
                    ContextMessage.PostConnection().log("#D.SESSION_test: il dispositivo è di test, non inserirlo");
                    continue;
                }
                // Each successful open also adds or replaces the device's entry in
                // _ConfigurationConnection, which this method never clears.
                ServerConnection.WriterWrapperSpec hidproduct = ServerConnection.StartProduct(par);
                if (hidproduct == null)
                {
                    continue;
                }
                if (hidproduct.m_SchemaRequest != null && hidproduct.m_SchemaRequest.ToLower().IndexOf("test") != -1)
                {//esclusione del product che ha un nome che include la stringa "test"
                    continue;
                }
                // The returned list holds the same instances as the dictionary, so changes made
                // through either are seen by both.
                temp.Add(hidproduct);
            }
            return temp;
        }
    }
}
