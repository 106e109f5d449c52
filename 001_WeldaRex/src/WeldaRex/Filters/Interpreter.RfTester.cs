/*
 * Implements the device's request/response commands as byte frames beginning 80, 65, with a
 * command byte, an optional argument payload and, in most frames, a little-endian length at bytes
 * 4–5. Each frame is sent through AssetAdvisor, which receives a response holder taken from _Order
 * (or registered with it) before the send. The caller then waits on that holder with a timeout and
 * takes the reply payload from byte 13 onward. The mode-switching methods branch on the device
 * mode that WriteField caches in tests and record the outcome in the _Expression dictionary.
 * PatchField also uses _Expression as a cache, and PrepareField clears it along with every other
 * cached value, so the next calls read everything from the device again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;

namespace WeldaRex.Filters
{
    /// <summary>
    /// RF-Tester USB Server 通讯命令实现
    /// </summary>
    public partial class Interpreter : LantaDex.Models.ReaderSerializer
    {

#region Device_FirmWare_Visitor



    /// <summary>
    /// 根据设备模式切换状态
    /// </summary>
public void ComputeVisitor(bool islast)
{
    // Returns the cached mode and goes to the device only when the cache is still zero.
    uint mode = WriteField();
    // The first mode family sends raw command 179 with a two-byte payload. The second family goes
    // through CheckVisitor. Any other mode throws.
    if (WeldaRex.Consumers.ProcConsumer.UpdateException(mode) || WeldaRex.Consumers.ProcConsumer.ReflectException(mode))
    {
        //保存模式标记
        roleResolver = false;
        // roleResolver and AccountField._PropertyField are always set together. This family leaves
        // both false, while the usemap path in FindVisitor sets both true.
        AccountField._PropertyField = false;

        // islast becomes the first payload byte (1 or 0), and the second byte is always 1. For
        // example, islast = true sends { 1, 1 }.
        byte cmdIndex = (byte)(islast ? 1 : 0);
        byte param = 1;

        // PrepareObserver reports failure by returning false, which is turned into an exception
        // here so the state entry at the end is not written.
        if (!PrepareObserver(
            179,
            new byte[] { cmdIndex, param })
        )
        {
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19616));
        }

    }
    else if (WeldaRex.Consumers.ProcConsumer.SearchException(mode) || WeldaRex.Consumers.ProcConsumer.ViewException(mode))
    {
        // The name passed to CheckVisitor is chosen by islast, and the one-element array repeats
        // the same choice as 1 or 0.
        CheckVisitor(islast ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19656) : WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19640), (ushort)5, new int[] { (islast ? 1 : 0) });
    }
    else
    {
        // The message includes the unsupported mode value, formatted with the same format string
        // this file uses for every numeric log value.
        throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19670) + mode.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
    }

    // Records which variant ran last, under its own key in _Expression. PrepareField clears this
    // entry along with the rest of the dictionary.
    _Expression[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19710)] = islast ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730) : WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890);
}

    /// <summary>
    /// 根据设备模式进入或恢复工作模式
    /// </summary>
public void FindVisitor(bool isinit , bool usemap = false)
    {
        // Uses the same cached mode as ComputeVisitor, so both methods branch on one value until
        // SortField or PrepareField changes it.
        uint mode = WriteField();
        if (WeldaRex.Consumers.ProcConsumer.UpdateException(mode) || WeldaRex.Consumers.ProcConsumer.ReflectException(mode))
        {
            //保存模式标记
            roleResolver = false;
            AccountField._PropertyField = false;

            // SetupVisitor sends command 176 and waits up to 3000 ms for the reply. A false result
            // means either the send failed or no reply arrived.
            if (!SetupVisitor(isinit))
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(18706));
        }
        else if (WeldaRex.Consumers.ProcConsumer.SearchException(mode) || WeldaRex.Consumers.ProcConsumer.ViewException(mode))
        {
            // new int[1] passes a single 0, so this is the same call ComputeVisitor makes for
            // islast = false. The 10 ms sleep gives the device a short gap before the next
            // command.
            CheckVisitor(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19640), 5, new int[1]);

            System.Threading.Thread.Sleep(10);
            // Compare, Change and View modes use CheckVisitor unless usemap is set. Every other
            // mode in this family, and any mode when usemap is set, sends command 86 (init) or 87
            // (restore) with no payload and marks both flags true.
            if ((WeldaRex.Consumers.ProcConsumer.CompareException(mode) || WeldaRex.Consumers.ProcConsumer.ChangeException(mode)
                || WeldaRex.Consumers.ProcConsumer.ViewException(mode)) && !usemap)
            {
                CheckVisitor(isinit ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12324) : WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12306), (ushort)1, new int[] { (isinit ? 1 : 0) });
            }
            else
            {
                //保存模式标记
                roleResolver = true;
                AccountField._PropertyField = true;
                if (!PrepareObserver(isinit ? (byte)86 : (byte)87, null))
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12352));
            }

            // On init only, waits 300 ms before the clock and sample-rate registers are
            // programmed.
            if (isinit)
                System.Threading.Thread.Sleep(300);

            if (isinit)
            {
                // PrintVisitor returns false without writing anything when the service flag or
                // filterConsumer is off. In that case the clock is read back from the register
                // instead of being written.
                if (!PrintVisitor(false))
                {
                    RegisterVisitor();
                }
            }

            // In View modes, init saves two hardware values and restore writes them back. A
            // restore call therefore depends on an init call having run since the last
            // PrepareField, which sets both fields to NaN.
            if (WeldaRex.Consumers.ProcConsumer.ViewException(mode))
            {
                if (isinit)
                {
                    // The 0x3FFFFFFF mask keeps bits 0–29. The same mask is passed when writing
                    // back, so bits 30–31 of each register are not taken from the saved value.
                    _Producer = common_read_register(1073859724U, 2000) & 0x3FFFFFFFU;
                    m_Identifier = common_read_register(1073859736U, 2000) & 0x3FFFFFFFU;
                    list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19736) + ((UInt32)_Producer).ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
                    list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19796) + ((UInt32)m_Identifier).ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
                }
                else
                {
                    // The third argument is the bit mask, which matches how PrintVisitor passes a
                    // value and its mask, for example kk << 11 with 0x800.
                    common_write_register(1073859724U, (UInt32)_Producer, 0x3FFFFFFFU, 2000);
                    common_write_register(1073859736U, (UInt32)m_Identifier, 0x3FFFFFFFU, 2000);

                    list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19856) + ((UInt32)_Producer).ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
                    list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19916) + ((UInt32)m_Identifier).ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));

                    // The two status helpers are each called once for true and once for false,
                    // with zero values.
                    LantaDex.Stubs.RulesAnnotationStub.DeleteStatus(this, true, 0u, 0u);
                    LantaDex.Stubs.RulesAnnotationStub.DeleteStatus(this, false, 0u, 0u);

                    LantaDex.Stubs.RulesAnnotationStub.LoginStatus(this, true, 0u);
                    LantaDex.Stubs.RulesAnnotationStub.LoginStatus(this, false, 0u);

                    // Writes 0 under mask 0x0f, which clears the low four bits of this register.
                    common_write_register(1073859796U, 0x0, 0x0f, 2000);
                }
            }

        }
        else
        {
            // Same unsupported-mode message as in ComputeVisitor.
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19670) + mode.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
        }

        // Records init or restore under a key separate from ComputeVisitor's, reusing the same two
        // value strings.
        _Expression[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19976)] = isinit ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730) : WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890);
    }

    /// <summary>
    ///  根据寄存器值设置 ANA_CLK
    /// </summary>
    public void RegisterVisitor()
    {
        // Reads bit 11 of the clock register back into the current settings. This is the inverse
        // of PrintVisitor, which sets that bit when ANA_CLK is 13000000.
        LantaDex.Stubs.SingletonConsumer currentOne = ServiceResolverFilter.GetStatus().RestartStatus();
        uint value2 = common_read_register(1073859668U, 2000);
        // value2 & 0x800 is either 0 or 0x800, so "> 1" is true exactly when bit 11 is set. A set
        // bit selects watcherConsumer[0], and a clear bit selects watcherConsumer[1].
        if ((value2 & 0x800) > 1)
        {
            currentOne.ANA_CLK = LantaDex.Stubs.SingletonConsumer.watcherConsumer[0];
        }
        else
        {
            currentOne.ANA_CLK = LantaDex.Stubs.SingletonConsumer.watcherConsumer[1];
        }
        list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19998) + currentOne.ANA_CLK.ToString());
    }

    public bool PrintVisitor(bool removei = false)
    {
        // Returning false here tells FindVisitor to fall back to RegisterVisitor.
        if (!ServiceResolverFilter._InterceptorCustomer)
            return false;
        LantaDex.Stubs.SingletonConsumer currentOne = ServiceResolverFilter.GetStatus().RestartStatus();
        if (!currentOne.filterConsumer)
            return false;
        // Uses an exact double comparison. ANA_CLK = 13000000.0 gives kk = 1, which writes 0x800
        // under mask 0x800 and 0x200000 under mask 0x200000. Any other value clears both bits.
        int kk = currentOne.ANA_CLK == 13000000.0 ? 1 : 0;

        list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20034) + kk.ToString());
        common_write_register(1073859668U, (UInt32)kk << 11, 0x800, 2000);
        common_write_register(1073859656U, (UInt32)kk << 21, 0x200000, 2000);

        // removei selects SampleRateHT instead of SampleRate.
        double SampleRateHT = removei ? currentOne.SampleRateHT : currentOne.SampleRate;

        // Maps the rate to a 4-bit code by comparing it exactly with the table entries. When
        // nothing matches, the code stays 11, the same as for entry [2]. For example, a rate equal
        // to entry [5] gives 2.
        int uu = 11;
        if (SampleRateHT == LantaDex.Stubs.SingletonConsumer.m_BroadcasterConsumer[0])
            uu = 7;
        else if (SampleRateHT == LantaDex.Stubs.SingletonConsumer.m_BroadcasterConsumer[1])
            uu = 9;
        else if (SampleRateHT == LantaDex.Stubs.SingletonConsumer.m_BroadcasterConsumer[2])
            uu = 11;
        else if (SampleRateHT == LantaDex.Stubs.SingletonConsumer.m_BroadcasterConsumer[3])
            uu = 12;
        else if (SampleRateHT == LantaDex.Stubs.SingletonConsumer.m_BroadcasterConsumer[4])
            uu = 13;
        else if (SampleRateHT == LantaDex.Stubs.SingletonConsumer.m_BroadcasterConsumer[5])
            uu = 2;
        else if (SampleRateHT == LantaDex.Stubs.SingletonConsumer.m_BroadcasterConsumer[6])
            uu = 5;

        list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20070) + uu.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
        // The code is placed in bits 24–27. For example, uu = 12 writes 0x0C000000 under mask
        // 0xF000000. The largest code, 13, still fits in these four bits.
        common_write_register(1073859780U, (UInt32)uu << 24, 0xf000000, 2000);

        return true;
    }

    /// <summary>
    ///  发送模式切换命令并等待应答
    /// </summary>
private bool SetupVisitor(bool isinfo)
{
// Locks on the instance, the same lock RateField uses, so these sends do not interleave with basic
// register reads.
lock (this)
{
        byte val = 1;
byte up = (byte)(isinfo ? 1 : 0);

// Byte 7 holds command 176. It is followed by the direction byte (1 when isinfo) and a fixed 1.
byte[] cmds = new byte[]
    {
            80,65,7,0,
            5,8,0,
            176,  // command
            up,
            val
    };

    // Takes the response holder before sending, so the reply is waited on through that holder.
    WeldaRex.Mappers.TemplateField _answer = _Order.RestartError();
    if (!AssetAdvisor(cmds, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20104) + isinfo.ToString(), true))
    {
        return false;
    }

        // Returns whether the reply arrived within 3000 ms.
        return _answer.MoveSerializer(3000);
}

}
#endregion


#region Picture_Visitor


    /// <summary>
    /// Unlike the other commands, this one builds its own response holder and registers it with
    /// _Order through FindError before sending.
    /// </summary>
    public bool AddVisitor(bool verifyreference, bool containscfg, int serv_end)
    {
        WeldaRex.Mappers.TemplateField _answer = new WeldaRex.Mappers.TemplateField();
        // The holder is set up with four positions and four bytes before registration.
        _answer._WriterField = new int[] { 0, 1, 2, 10 };
        _answer._RecordField = new byte[]
        {
            80,
            73,
            1,
            9
        };
        _Order.FindError(_answer);


        // 50 selects the verify form of the command and 51 the other form.
        byte cmdType = (byte)(verifyreference ? 50 : 51); //读写模式


        // Ten fixed bytes are followed by two 32-bit values in host byte order (little-endian on
        // common platforms), giving 18 bytes in total.
        byte[] cmds = new byte[]
        {
                80,65,//2个
                9,0, //数据长度:2byte
                13,
                cmdType,  //命令

                0,0,0,
                2
        };

        // containscfg sends 1, otherwise 2.
        uint mode = containscfg ? (UInt32)1 : (UInt32)0x2;
        var lstModeData = new List<byte>();
        lstModeData.AddRange(cmds);
        lstModeData.AddRange(BitConverter.GetBytes(mode));
        lstModeData.AddRange(BitConverter.GetBytes(serv_end));

        cmds = lstModeData.ToArray();

        if (!AssetAdvisor(cmds, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20132), true))
        {
            return false;
        }

        // If the reply flag is not already set, waits up to 2000 ms for a Pulse on the holder. The
        // flag is then returned whether or not the wait timed out.
        if (!_answer.configurationField)
        {
            lock (_answer)
            {
                System.Threading.Monitor.Wait(_answer, 2000);
            }
        }

        return _answer.configurationField;
    }


    public bool FillVisitor(string param, uint mincaller, params uint[] dsp_params)
    {
        // Builds the argument list as mincaller followed by dsp_params. For example,
        // FillVisitor(p, 3, 7, 9) passes { 3, 7, 9 } with command 105.
        byte cmdType = 105;
        var lst = new List<uint>();
        lst.Add(mincaller);
        lst.AddRange(dsp_params);
        return RunVisitor(null, param, cmdType, lst.ToArray());
    }



    /// <summary>
    /// 写图片 TRMAP
    /// </summary>
    public bool RevertVisitor(string value, uint selection_Ptr, params uint[] dsp_params)
    {

        // Same layout as FillVisitor, but uses command 106 with selection_Ptr as the first value.
        byte cmdType = 106;
        var lst = new List<uint>();
        lst.Add(selection_Ptr); //数据块计数器
        lst.AddRange(dsp_params);
        return RunVisitor(null, value, cmdType, lst.ToArray());
    }

    #endregion

#region Picture_Visitor_MERIRITE

    /// <summary>
    /// 置改变习并其标签转换
    /// </summary>
    public bool CancelField(string message, uint remove_POLAt, params uint[] dsp_params )
    {

        // Logs the message before calling CountVisitor.
        list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20172) + message);

        CountVisitor(remove_POLAt);

        var vcmds = new List<byte[]>();

        // Each parameter becomes its own 4-byte host-order array. An empty dsp_params passes an
        // empty list to CalcVisitor.
        for (int i = 0; i < dsp_params.Length; i++)
        {
            byte[] vals = BitConverter.GetBytes(dsp_params[i]);
            vcmds.Add(vals);
        }

        CalcVisitor(vcmds);

        // The result comes from RestartVisitor alone.
        return RestartVisitor();
    }



#endregion



#region  Picture_Visitor_Burn


/// <summary>
/// 添加监听
/// </summary>
public void NewObserver(InitializerRoleAuth key)
{
    // Adds the handler without a lock. The combined delegate is stored only if m_Descriptor is
    // still the value read, and otherwise the loop retries with the newer value, so concurrent
    // adds are not lost.
    InitializerRoleAuth reader = m_Descriptor;
    InitializerRoleAuth listener;
    do
    {
        listener = reader;
        InitializerRoleAuth combined = (InitializerRoleAuth)Delegate.Combine(listener, key);
        reader = System.Threading.Interlocked.CompareExchange(ref m_Descriptor, combined, listener);
    }
    while ((object)reader != listener);
}

/// <summary>
/// 移除监听
/// </summary>
public void PostObserver(InitializerRoleAuth def)
{
    InitializerRoleAuth reader = m_Descriptor;
    InitializerRoleAuth listener;
    do
    {
        listener = reader;
        // Works like NewObserver but uses Delegate.Remove. Removing the last handler leaves
        // m_Descriptor null, and removing a handler that is not present leaves it unchanged.
        InitializerRoleAuth removed = (InitializerRoleAuth)Delegate.Remove(listener, def);
        reader = System.Threading.Interlocked.CompareExchange(ref m_Descriptor, removed, listener);
    }
    while ((object)reader != listener);
}


/// <summary>
/// 监视器删除操作
/// </summary>
public void SetField()
{
    // Zeroes both counters that ManageObserver adds together.
    _Stub = 0;
    repository = 0;
}

/// <summary>
///  统一制指针组数状态
/// </summary>
public int ManageObserver()
{
    // Returns the sum of the two counters, cast to int. It is 0 right after SetField.
    return (int)(_Stub + repository);
}

/// <summary>
/// 获取硬件类型
/// </summary>
public WeldaRex.Consumers.XPathAxis ForgotObserver()
{
    // Returns the cached hardware type without querying the device. CreateField is the variant
    // that queries it.
    return m_Creator;
}

/// <summary>
/// 转成后重制状态
/// </summary>
public void PrepareField()
{
    // Resets every cached value, so the next WriteField, CreateField, VerifyField and PatchField
    // calls all go back to the device or rebuild their data.
    m_Creator = WeldaRex.Consumers.XPathAxis.Unknow;
    _Dic = WeldaRex.Consumers.MSGFLT.Unknow;
    dispatcher = null;
    tests = 0;
    _Expression.Clear();
    _Producer = double.NaN;
    m_Identifier = double.NaN;
    _Wrapper = false;
    m_Bridge = false;
}


    /// <summary>
    /// Hidden from the property grid and from designer code serialization.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public int CloneObserver
{
    get
    {
        return m_Reg;
    }
    set
    {
        m_Reg = value;
    }
}


/// <summary>
/// 重新读取设备模式
/// </summary>
public void SortField()
{
    // Always re-reads the mode, unlike WriteField, which re-reads only when the cache is zero.
    tests = RevertSingleton();
}

/// <summary>
/// 获取设备模式
/// </summary>
public uint WriteField()
{
    // Zero means "not yet read". A device that actually reports mode 0 would therefore be re-read
    // on every call.
    if (tests == 0)
    {
        tests = RevertSingleton();
    }
    return tests;
}

/// <summary>
/// 获取硬件类型
/// </summary>
public WeldaRex.Consumers.XPathAxis CreateField()
{
    if (m_Creator == WeldaRex.Consumers.XPathAxis.Unknow)
    {
        // ResetField itself stores m_Creator on success. On failure the field stays Unknow and the
        // next call queries again.
        m_Creator = ResetField();
    }
    return m_Creator;
}


/// <summary>
/// 初始化链表访问指针压栈命令
/// </summary>
public System.Collections.Generic.List<byte> PatchField(WeldaRex.Consumers.AdvisorVisitor.CompositionEventState task)
{
    // Queries the hardware type on every call rather than using the cached m_Creator.
    WeldaRex.Consumers.XPathAxis _decoder = ResetField();
    if (_decoder == WeldaRex.Consumers.XPathAxis.Unknow)
    {
        if (_decoder == WeldaRex.Consumers.XPathAxis.Unknow)
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));
    }

    // The cache key combines the hardware type and the task, so the same task gets a separate
    // entry for each hardware type.
    string _dataSet = _decoder + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + task;
    if (_Expression.ContainsKey(_dataSet))
    {
        list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20204) + (_dataSet));
        // Returns the same List instance that is stored in the cache, so changes made by the
        // caller are also visible to later callers.
        return (List<byte>)(_Expression[_dataSet]);
    }
    WeldaRex.Consumers.AdvisorVisitor visitor = VerifyField();
    if (visitor == null)
        throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));

    WeldaRex.Consumers.AdvisorVisitor.ConnectionPageDeSerializer _info = visitor.InsertDatabase(task);

    // Builds the command list with a 20000 ms timeout and caches it until PrepareField clears
    // _Expression.
    var commands = FlushField(_info, 20000);
    _Expression[_dataSet] = commands;

    return commands;
}


/// <summary>
/// 获取操作处理方
/// </summary>
public WeldaRex.Consumers.AdvisorVisitor VerifyField()
{
    // Creates the dispatcher lazily through ListField and keeps it until PrepareField sets it back
    // to null.
    if (dispatcher != null)
        return dispatcher;
    dispatcher = ListField();
    return dispatcher;
}

    /// <summary>
    /// RF-Tester 测试模块设置 TRIM
    /// </summary>
    public void CustomizeField(byte param_Low, byte[] result)
    {

        // OrderError supplies the holder for the reply before the frame is sent.
        var _answer = _Order.OrderError();

        // Bytes 4–5 are placeholders for the length, which is filled in once the payload size is
        // known.
        byte[] cmds = new byte[] {
                80,65,6,//包头
                0,0x0,//数据长度
                0,
                103,//命令
                param_Low,
                (byte)result.Length, //阶数
            };
        var lstResult = new List<byte>();
        lstResult.AddRange(cmds);
        lstResult.AddRange(result);
        cmds = lstResult.ToArray();

        // The length counts the bytes from index 6 onward: the command, param_Low, the count byte
        // and the data. For example, 4 data bytes give 7, so cmds[4] = 7 and cmds[5] = 0. The
        // count byte holds only the low 8 bits of result.Length.
        ushort len = (ushort)(result.Length + 3); //长度:包随后的数据长度；
        var _len = BitConverter.GetBytes(len);
        cmds[4] = _len[0];
        cmds[5] = _len[1];

        AssetAdvisor(cmds, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20260), true);

        // On timeout or error, a set configurationField selects one message and an unset one
        // selects another.
        if (!_answer.RemoveSerializer(3000,false))
        {
            //BATCH MODE
            if (_answer.configurationField)
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20294));
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20324));
        }
    }



    /// <summary>
    /// RF-Tester 测试模块写寄存器
    /// </summary>
    public byte[] PopField(byte config, byte indexOf_caller, uint rescounter, byte caller2_Z)
    {
        // The frame is 14 bytes: the header up to the command, then config, indexOf_caller, the
        // 4-byte rescounter and caller2_Z.
        var _answer = _Order.OrderError();

        byte[] cmds = new byte[] {
                80,65,6,//包头
                0,0x0,//数据长度:2byte

                0,
                104,//命令  
                config,
                indexOf_caller
        };
        var lstResult = new List<byte>();
        lstResult.AddRange(cmds);
        lstResult.AddRange(BitConverter.GetBytes(rescounter));
        lstResult.Add(caller2_Z);
        cmds = lstResult.ToArray();

        // The fixed length 8 matches the bytes from index 6 onward: 1 + 1 + 1 + 4 + 1.
        System.UInt16 len = (System.UInt16)(8);
        byte[] _len = BitConverter.GetBytes(len);
        cmds[4] = _len[0];
        cmds[5] = _len[1];

        AssetAdvisor(cmds, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20364), true);

        if (_answer.RemoveSerializer(3000,false))
        {
            // The reply payload starts at byte 13. Everything after it is returned.
            byte[] res = new byte[_answer.codeField.Length - 13];
            System.Array.Copy(_answer.codeField, 13, res, 0, res.Length);
            return res;
        }
        else
        {
            //BATCH MODE
            if (_answer.configurationField)
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20294));

            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20396));
        }
    }


    /// <summary>
    ///  RF-Tester 测试模块删除寄存器
    /// </summary>
    public void DeleteField(byte last_high, byte[] selection)
    {

        // Command 68 carries last_high followed by the selection bytes.
        var _answer = _Order.OrderError();

        byte[] cmds = new byte[] {
                80,65,6,//包头
                0,0x0,//数据长度:2byte
                0,
                68,//命令  
                last_high
        };
        var lstResult = new List<byte>();
        lstResult.AddRange(cmds);
        lstResult.AddRange(selection);
        cmds = lstResult.ToArray();


        // The length is the command byte, last_high and the selection. For example, 3 selection
        // bytes give 5.
        System.UInt16 len = (System.UInt16)(selection.Length + 2);//长度:包随后的数据长度；
        byte[] _len = BitConverter.GetBytes(len);
        cmds[4] = _len[0];
        cmds[5] = _len[1];

        AssetAdvisor(cmds, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20434), true);


        // Waits up to 5000 ms, longer than the other commands. Success needs no further handling.
        if (_answer.RemoveSerializer(5000,false))
        {
        }
        else
        {
            //BATCH MODE
            if (_answer.configurationField)
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20294));

            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20488));
        }
    }



    /// <summary>
    ///  读寄存器信息
    /// </summary>
    public byte[] AwakeField(byte res_high)
    {
        // Command 70 with a single argument gives a fixed length of 2.
        var _answer = _Order.OrderError();

        byte[] cmds = new byte[] {
                80,65,6,//包头
                0,2,//数据长度
                0,
                70,//命令
                (byte)res_high,
            };
        // Copying through the list leaves the frame unchanged, since nothing is appended.
        var lstResult = new List<byte>();
        lstResult.AddRange(cmds);
        cmds = lstResult.ToArray();

        AssetAdvisor(cmds, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20528), true);

        if (_answer.RemoveSerializer(3000,false))
        {
            byte[] res = new byte[_answer.codeField.Length - 13];
            System.Array.Copy(_answer.codeField, 13, res, 0, res.Length);
            return res;
        }
        else
        {
            //BATCH MODE
            if (_answer.configurationField)
            {
                // When the error flag is set and reply byte 12 is 0xFE, an empty array is returned
                // instead of throwing.
                if (_answer.codeField[12] == 0xFE)
                    return new byte[] { };

                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20294));
            }

            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3586));
        }
    }


    /// <summary>
    /// 读写控制指令
    /// </summary>
    public byte[] LoginField(byte idxinfo)
    {
        // Same frame shape and reply handling as AwakeField, but with command 67 and without the
        // 0xFE case.
        var _answer = _Order.OrderError();

        byte[] cmds = new byte[] {
                80,65,6,//包头
                0,2,//数据长度
                0,
                67,//命令
                idxinfo,
            };
        var lstResult = new List<byte>();
        lstResult.AddRange(cmds);
        cmds = lstResult.ToArray();

        AssetAdvisor(cmds, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20584), true);

        if (_answer.RemoveSerializer(3000,false))
        {
            byte[] res = new byte[_answer.codeField.Length - 13];
            System.Array.Copy(_answer.codeField, 13, res, 0, res.Length);
            return res;
        }
        else
        {
            //BATCH MODE
            if (_answer.configurationField)
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20294));

            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3586));
        }
    }

    /// <summary>
    /// 检查链表访问指针状况
    /// </summary>
public bool ManageField()
{
    // Reads entry 15 and returns true when bit 0 of the first payload byte is clear. For example,
    // 0x02 gives true and 0x03 gives false. An empty payload gives false.
    byte[] selectorsIdx = MapField(15);
    if (selectorsIdx.Length != 0)
    {
        return (selectorsIdx[0] & 1) == 0;
    }
    return false;
}


/// <summary>
/// 读取链表访问指针
/// </summary>
public byte[] MapField(byte min_info)
{
    // Command 64 with one argument, length 2. Unlike the other reads, this one passes true as the
    // second RemoveSerializer argument.
    var _answer = _Order.OrderError();
    byte[] cmds = new byte[] {
                80,65,6,//包头
                0,2,//数据长度
                0,
                64,//命令
                min_info,
            };
    var lstResult = new List<byte>();
    lstResult.AddRange(cmds);
    cmds = lstResult.ToArray();

    AssetAdvisor(cmds, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20636), true);
    if (_answer.RemoveSerializer(3000, true))
    {
        byte[] res = new byte[_answer.codeField.Length - 13];
        System.Array.Copy(_answer.codeField, 13, res, 0, res.Length);
        return res;
    }
    else
    {
        // Any failed wait throws here; there is no configurationField check.
        throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3586));
    }
}

/// <summary>
/// 分包发送数据并报告进度
/// </summary>
public bool ForgotField(byte[] task, int next_b, System.Action<String> pool)
{
    // Data shorter than one chunk is sent once, and a false result is returned rather than thrown.
    if (task.Length < next_b)
        return DisableField(task);

    int length = task.Length;
    int current = 0;
    var lstCms = new List<byte>();
    // Bytes are collected until the list reaches next_b, and each full chunk is sent with
    // DisableField. A failed chunk throws, so later chunks are not sent.
    foreach (var item in task)
    {
        lstCms.Add(item);
        if (lstCms.Count == next_b)
        {
            if (!DisableField(lstCms.ToArray()))
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20680));

            current += lstCms.Count;
            lstCms.Clear();
            if (pool == null)
                continue;
            // Progress is reported only after full chunks. For example, 1000 bytes in 256-byte
            // chunks reports 26, 51 and 77. The trailing 232 bytes are sent without a report.
            pool(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20702) + (Math.Round((current * 100.0) / length)).ToString().PadLeft(2, '0') + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20722));
        }
    }
    // Sends the remainder. If next_b is zero or negative, the count never matches, so the whole
    // task goes out here in one send.
    if (lstCms.Count > 0)
        if (!DisableField(lstCms.ToArray()))
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20680));

    return true;
}


/// <summary>
/// 发送数据包并校验应答
/// </summary>
public bool DisableField(byte[] config)
{

    var _answer = _Order.OrderError();
    byte[] cmds = new byte[] {
                80,65,6,//包头
                0,1,//数据长度
                0,
                254,//命令
            };
    var lstResult = new List<byte>();
    lstResult.AddRange(cmds);
    lstResult.AddRange(config);
    cmds = lstResult.ToArray();

    // The length is the command byte plus the data. For example, 256 data bytes give 257, so
    // cmds[4] = 0x01 and cmds[5] = 0x01.
    ushort len = (ushort)(config.Length + 1); //长度:包随后的数据长度；
    var _len = BitConverter.GetBytes(len);
    cmds[4] = _len[0];
    cmds[5] = _len[1];

    AssetAdvisor(cmds, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20730), true);

    if (_answer.RemoveSerializer(3000,false))
    {
        byte[] result = new byte[_answer.codeField.Length - 13];
        System.Array.Copy(_answer.codeField, 13, result, 0, result.Length);
        // The sent data and the returned payload are passed to RatePublisher, and its result
        // becomes the return value. Both are logged in hex when it is false.
        bool res = WeldaRex.Services.PrototypeObserverService.RatePublisher(config, result);
        list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20762) + res);
        if (!res)
        {
            list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20796) + BitConverter.ToString(config));
            list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20822) + BitConverter.ToString(result));
        }

        return res;
    }
    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3586));
}

/// <summary>
/// 读取设备模式命令
/// </summary>
public uint RevertSingleton()
{
    // Reads 4 bytes from this register with a 10000 ms timeout.
    uint reg = 1073866376U;
    uint size = 4;

    var lstResult = PublishField(reg, size, 10000L);
    if (lstResult.Count < 4)
        throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20848));

    // Interprets the first 4 bytes in host byte order and also refreshes the tests cache that
    // WriteField returns.
    tests = BitConverter.ToUInt32(lstResult.ToArray(), 0);
    return tests;
}


/// <summary>
/// 获取核心层连接状态
/// </summary>
public bool GetField()
{
    // Returns true when bit 15 is set. For example, 0x8000 gives true and 0x7FFF gives false.
    uint regAddress = OrderSingleton(60U, 2000);
    return ((regAddress & 0x8000) != 0);
}


/// <summary>
/// 读取状态寄存器值
/// </summary>
public uint IncludeField()
{
    // In View modes the status is the upper 24 bits of the register at base + 0xEC, whose low byte
    // CloneField reads as the error code.
    if (WeldaRex.Consumers.ProcConsumer.ViewException(WriteField()))
    {
        uint baseRegVal = 1073860096U;
        uint reg = common_read_register(baseRegVal + 0xec, 2000);

        return reg >> 0x8;
    }
    else
    {
        uint baseRegVal = 1073860096U;
        // Packs two registers into one value: bits 0–15 from 0xD4, then bits 0–5 of 0xD8 at 16–21
        // and bits 8–9 of 0xD8 at 22–23. For example, 0x1234 and 0x0305 give 0xC51234.
        uint reg1 = common_read_register(baseRegVal + 0xd4, 2000);
        uint reg2 = common_read_register(baseRegVal + 0xd8, 2000);
        uint reg3 = reg2;
        reg1 &= 0xffff;
        reg2 = (reg2 >> 8) & 0x3;
        reg3 &= 0x3f;
        return reg1 | (reg3 << 16) | (reg2 << 22);
    }
}

/// <summary>
/// 读取错误码
/// </summary>
public byte CloneField()
{
    // In View modes the error code is the low byte of base + 0xEC.
    if (WeldaRex.Consumers.ProcConsumer.ViewException(WriteField()))
    {
        uint baseRegVal = 1073860096U;
        uint reg = common_read_register(baseRegVal + 0xec, 2000);

        return (byte)(reg & 0xff);
    }
    else
    {
        uint baseRegVal = 1073860096U;
        uint reg = 1073860096U;
        reg = baseRegVal + 0xe0;//224B
        // Otherwise reads base + 0xE0 and returns bits 5–12. For example, 0x1FE0 gives 0xFF.
        var res = PublishField(reg, 4, 10000);

        uint val;
        val = BitConverter.ToUInt32(res.ToArray(), 0);
        return (byte)((val >> 5) & 0xff);
    }
}

/// <summary>
/// 获取连接状态
/// </summary>
public byte ResolveField(uint indexasset)
{
    uint baseRegVal = 1073860096U;
    // The branches are tested in order, so a value that matches more than one branch takes the
    // first. Each branch returns one 4-bit field: bits 0–3 of 0xFC, bits 8–11 of 0xCC, or bits
    // 28–31 of 0xE8.
    if (indexasset == Consumers.ProcConsumer.m_MockPublisher)
    {
        uint val = baseRegVal + 0xfc;
        var res = PublishField(val, 4, 10000);
        uint resVal = BitConverter.ToUInt32(res.ToArray(), 0);
        return (byte)(resVal & 0x0f);
    }
    else if (indexasset == Consumers.ProcConsumer._PrinterPublisher || Consumers.ProcConsumer.SearchException(indexasset))
    {
        uint reg = baseRegVal + 0xcc;
        var res = PublishField(reg, 4, 10000);
        uint val = BitConverter.ToUInt32(res.ToArray(), 0);
        return (byte)((val >> 8) & 0x0f);
    }
    else if (indexasset == Consumers.ProcConsumer._MerchantPublisher)
    {
        uint reg = baseRegVal + 0xe8;
        var res = PublishField(reg, 4, 10000);
        uint val = BitConverter.ToUInt32(res.ToArray(), 0);
        return (byte)((val >> 28) & 0x0f);
    }
    else
    {
        // Any other index throws, with the value included in the message.
        throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20884) + indexasset.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
    }

}

/// <summary>
/// 获取错误信息
/// </summary>
public string CollectField()
{
    // Error code and mode are read separately and mapped to text by CollectException.
    byte val = CloneField();
    uint reg = WriteField();

    return WeldaRex.Rules.DatabaseAdvisorRule.CollectException(reg, val);
}

/// <summary>
/// 内部寄存器读，基础读命令
/// </summary>
public WeldaRex.Mappers.TemplateField RateField(byte minkey, string attr = "")
{
    // Shares the instance lock with SetupVisitor.
    lock (this)
    {
        // Sends only the command byte, so the length is 1.
        byte[] cms = new byte[] {
                            80,65,6,//包头
                            0x0,1,//数据长度
                            0,
                            minkey,//命令
            };


        WeldaRex.Mappers.TemplateField _answer = _Order.OrderError();

        AssetAdvisor(cms, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) + attr + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15762), true);
        // The result of this 3000 ms wait is ignored, and the holder is returned as is. Callers
        // wait again with their own timeout and check codeField's length before using it.
        _answer.RemoveSerializer(3000,false);

        return _answer;
    }
}

/// <summary>
/// 读模式状态
/// </summary>
public WeldaRex.Consumers.XPathAxis ResetField(int timeout = 3000)
{
    // Command 51 and needs at least 14 reply bytes. Bits 0–1 of byte 13 give the type: for
    // example, 0x07 gives 3. The result is cached in m_Creator.
    WeldaRex.Mappers.TemplateField _signature = RateField(51, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20922));
    if (_signature.RemoveSerializer(timeout, false)
        && _signature.codeField.Length >= 14)
    {
        byte reg_value = (byte)(_signature.codeField[13] & 0b0011);
        int param = reg_value;
        m_Creator = (WeldaRex.Consumers.XPathAxis)param;
        return m_Creator;
    }
    // A failure returns Unknow and leaves m_Creator unchanged.
    return WeldaRex.Consumers.XPathAxis.Unknow;
}

/// <summary>
/// 读工作状态
/// </summary>
public WeldaRex.Consumers.MSGFLT MoveField(int timeout = 3000)
{
    // The same command 51 as ResetField, but the whole byte 13 is stored in _Dic.
    WeldaRex.Mappers.TemplateField _signature = RateField(51, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20922));

    if (_signature.RemoveSerializer(timeout, false)
        && _signature.codeField.Length >= 14)
    {
        byte reg_value = (byte)(_signature.codeField[13]);
        int param = reg_value;
        _Dic = (WeldaRex.Consumers.MSGFLT)param;
        return _Dic;
    }
    return WeldaRex.Consumers.MSGFLT.Unknow;
}

/// <summary>
/// 读工作模式
/// </summary>
public LantaDex.Wrappers.ServerThreadWrapper RemoveField()
{

    // Command 50 needs 17 reply bytes. Bytes 13–16 are read as signed values, so 0xFF becomes -1.
    WeldaRex.Mappers.TemplateField _answer = RateField(50, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20954));
    LantaDex.Wrappers.ServerThreadWrapper res = new LantaDex.Wrappers.ServerThreadWrapper();

    if (_answer.RemoveSerializer(3000,false) && _answer.codeField.Length >= 17)
    {
        res.m_ProcVisitor = (sbyte)_answer.codeField[13];
        res.m_IssuerField = (sbyte)_answer.codeField[14];
        res._ResolverField = (sbyte)_answer.codeField[15];
        res._VisitorField = (sbyte)_answer.codeField[16];
    }
    // On failure or a short reply, the object is returned with its fields unset.
    return res;
}

/// <summary>
/// 读温度
/// </summary>
public int QueryField()
{
    // Command 49. Bytes 13–14 are read in host byte order, so 0x2C, 0x01 gives 300 on
    // little-endian platforms.
    WeldaRex.Mappers.TemplateField _answer = RateField(49, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(20974));

    if (_answer.RemoveSerializer(3000,false) && _answer.codeField.Length >= 15)
    {
        int val = BitConverter.ToUInt16(_answer.codeField, 13);
        return val;
    }
    // -1 signals a failed wait or a reply shorter than 15 bytes.
    return -1;
}


#endregion

}

}
