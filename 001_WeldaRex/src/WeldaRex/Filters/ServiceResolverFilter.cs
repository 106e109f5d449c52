/*
 * Holds one shared set of folder paths and file names and uses them to prepare, check, read and
 * clear the working files of a test run. The static constructor builds the only instance, which
 * GetStatus hands out. The private constructor fills every name from AwakeSingleton with a fixed
 * number. CloneStatus must run before the file methods: it moves _UtilsCustomer next to the task
 * file and creates the folders that ConcatStatus and AssetStatus name. The data methods either
 * pull records from the shared rulesConsumer and turn them into byte-array lists, or parse
 * key/value lines from the newest work file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace WeldaRex.Filters
{
    /// <summary>
    /// 代表服务器文件过滤器对象
    /// </summary>
    public class ServiceResolverFilter
    {
        /// <summary>
        /// 当调度器能够获得代码存储在服务器上时，为其定义为<c>真</c>，否则为<c>假</c>并且抛出错误
        /// 当赋值为<c>真</c>时，调度器自动从服务器上下载代码，如果服务器没有该代码，会自动上传。
        /// 如果赋值为<c>假</c>，诊断服务器产生报错值，代码未找到时不处理客户端任何请求
        /// </summary>
        public static bool m_DispatcherCustomer = true;
        /// <summary>
        /// 当分析自动的时候，用于检查测试数据的有效性
        /// </summary>
        public static bool descriptorCustomer = true;
        /// <summary>
        /// 当摄像头分析按钮操作的时候，用于检查采集数据的有效性
        /// </summary>
        public static bool _InitializerCustomer = true;
        /// <summary>
        /// 当一拖二自动分析按钮操作的时候，用于检查采集数据的有效性
        /// </summary>
        public static bool tokenizerCustomer = true;
        /// <summary>
        /// 查看性能数据按钮操作的时候，用于检查采集数据的有效性
        /// </summary>
        public static bool m_AuthenticationCustomer = false;
        /// <summary>
        /// 摄像头测试时，用于检查频偏回环时补偿时间是否在正常范围内，超差返回错误。
        /// </summary>
        public static bool _InterceptorCustomer = true;
        /// <summary>
        /// Stub时，必须为true
        /// </summary>
        public static bool stubCustomer = false;
        /// <summary>
        /// 是否需要上传log文件以及命令历史
        /// </summary>
        public static bool _RepositoryCustomer = false;
      

        //导入配置文件
        public string _ExpressionCustomer;
        /// <summary>
        /// 代表注册信息对象
        /// </summary>
        public string _RegCustomer;
        /// <summary>
        /// 代表性能数据表
        /// </summary>
        public string _ModelCustomer;
        /// <summary>
        /// 代表运行环境数据表
        /// </summary>
        public string messageCustomer;

        /// <summary>
        /// 命令解析文件
        /// </summary>
        public string m_ProccesorCustomer;

        /// <summary>
        /// 代表性能数据表
        /// </summary>
        public string m_FacadeCustomer;
        /// <summary>
        /// 时分频段表
        /// </summary>
        public string m_ManagerCustomer;
        /// <summary>
        /// 代表令牌对象
        /// </summary>
        public string m_TokenCustomer;
        /// <summary>
        /// 代表工具箱现场环境
        /// </summary>
        public string _UtilsCustomer;

        /// <summary>
        /// 上传的环境信息
        /// </summary>
        public string m_MethodCustomer;

        //各种下载的文件类型命令
        /// <summary>
        /// 服务器下载的指令1
        /// </summary>
        public string m_ReponseCustomer;
        /// <summary>
        /// 服务器下载的指令2
        /// </summary>
        public string m_RegistryCustomer;

        /// <summary>
        /// 服务器下载的指令4
        /// </summary>
        public string _ContextCustomer;
        /// <summary>
        /// 服务器下载的指令5
        /// </summary>
        public string m_ClassCustomer;
        /// <summary>
        /// 服务器下载的指令6
        /// </summary>
        public string _IndexerCustomer;
        /// <summary>
        /// 服务器下载的指令7
        /// </summary>
        public string _AlgoCustomer;
        /// <summary>
        /// 服务器下载的指令8
        /// </summary>
        public string requestCustomer;
        /// <summary>
        /// 服务器下载的指令9
        /// </summary>
        public string _BridgeCustomer;
        /// <summary>
        /// 服务器下载的指令10
        /// </summary>
        public string m_MapperCustomer;

        /// <summary>
        /// 上传代码限定值文件指令
        /// </summary>
        public string factoryCustomer;

        /// <summary>
        /// 用于校验代码的指令
        /// </summary>
        public string m_TaskCustomer;

        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string _DefinitionCustomer;

        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string procCustomer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string m_IssuerConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string resolverConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string m_VisitorConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string _FieldConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string advisorConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string observerConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string listenerConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string m_DatabaseConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string _ErrorConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string m_SerializerConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string m_PublisherConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string _PageConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string threadConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string annotationConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string roleConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string customerConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string consumerConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string _HelperConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string _CandidateConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string _StateConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string m_AdapterConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string _ParamsConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string _DecoratorConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string iteratorConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string _ProcessConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string infoConsumer;
        /// <summary>
        /// 客户端文件过滤器包含的文件名
        /// </summary>
        public string m_ExceptionConsumer;

        /// <summary>
        /// 属性页对象信息存储变量
        /// </summary>
        private LantaDex.Stubs.SingletonConsumer rulesConsumer = null;
        /// <summary>
        /// 解析后的参数信息对象
        /// </summary>
        private LantaDex.Stubs.RulesAnnotationStub.StructThreadWrapper m_ObjectConsumer = null;
        /// <summary>
        /// 是否写入log日志到服务器
        /// </summary>
        private bool m_ReaderConsumer;

        /// <summary>
        /// 当前频段索引号
        /// </summary>
        public int instanceConsumer = 20;
        
        /// <summary>
        /// Index into _RefConsumer, paired with instanceConsumer as an index into m_BaseConsumer by
        /// IncludeStatus. Both start at 20, and the constructor sets them to 20 again. Index 20 is
        /// the last entry of each table's first group.
        /// </summary>
        public int parserConsumer = 20;

        /// <summary>
        /// Holds 31 entries: a group of 21, a group of 9 and one more. Each entry keeps a code in
        /// bits 8 to 15. Entries in the second and third groups also carry 2 or 3 in bits 24 to 31.
        /// For example, index 0 is 0x0600 and index 21 is (2 &lt;&lt; 24) + 0x0600 = 0x02000600.
        /// Valid indexes run from 0 to 30.
        /// </summary>
        public static readonly uint[] m_BaseConsumer = {
            (0x06 << 8),
            (0x07 << 8),
            (0x08 << 8),
            (0x09 << 8),
            (0x0A << 8),
            (0x0B << 8),
            (0x0C << 8),
            (0x0D << 8),
            (0x0E << 8),
            (0x0F << 8),
            (0x10 << 8),
            (0x11 << 8),
            (0x12 << 8),
            (0x13 << 8),
            (0x14 << 8),
            (0x15 << 8),
            (0x16 << 8),
            (0x17 << 8),
            (0x18 << 8),
            (0x19 << 8),
            (0x1A << 8),

            (2 << 24) + (0x06 << 8),
            (2 << 24) + (0x07 << 8),
            (2 << 24) + (0x08 << 8),
            (2 << 24) + (0x09 << 8),
            (2 << 24) + (0x0A << 8),
            (2 << 24) + (0x0B << 8),
            (2 << 24) + (0x0C << 8),
            (2 << 24) + (0x0D << 8),
            (2 << 24) + (0x0E << 8),

            (3 << 24) + (0x06 << 8),
        };

        /// <summary>
        /// Has the same order and length as m_BaseConsumer, so one index picks matching codes from
        /// both tables. Here the code sits in bits 0 to 7 and the group number in bits 16 to 23.
        /// For example, index 21 is 0x00020006. These bits never overlap those of m_BaseConsumer,
        /// so OR-ing the two entries loses nothing.
        /// </summary>
        public static readonly uint[] _RefConsumer = {
            0x06,
            0x07,
            0x08,
            0x09,
            0x0A,
            0x0B,
            0x0C,
            0x0D,
            0x0E,
            0x0F,
            0x10,
            0x11,
            0x12,
            0x13,
            0x14,
            0x15,
            0x16,
            0x17,
            0x18,
            0x19,
            0x1A,

            (2 << 16) + 0x06,
            (2 << 16) + 0x07,
            (2 << 16) + 0x08,
            (2 << 16) + 0x09,
            (2 << 16) + 0x0A,
            (2 << 16) + 0x0B,
            (2 << 16) + 0x0C,
            (2 << 16) + 0x0D,
            (2 << 16) + 0x0E,

            (3 << 16) + 0x06,
        };


        /// <summary>
        /// 获取或设置服务器要求的频段数据
        /// </summary>        
        public string SearchStatus()
        {
            // Each path helper in this group joins _ExpressionCustomer with a fixed string from
            // AwakeSingleton and adds no separator. The base string alone decides where the path
            // points. _ExpressionCustomer is set once in the constructor, so these results stay
            // the same unless that public field is changed.
            return _ExpressionCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192138);
        }

        /// <summary>
        /// 获取或设置服务器来的代码存放路径
        /// </summary>        
        public string ChangeStatus()
        {
            // Same pattern as SearchStatus; only the number given to AwakeSingleton differs.
            return _ExpressionCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192204);
        }

        /// <summary>
        /// 获取或设置服务器来的频段任务描述
        /// </summary>        
        public string ReflectStatus()
        {
            return _ExpressionCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192270);
        }

        /// <summary>
        /// 获取或设置服务器来的系统数据
        /// </summary>        
        public string DestroyStatus()
        {
            return _ExpressionCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192334);
        }

        /// <summary>
        /// 获取或设置指定服务器的访问单一频段任务描述路径
        /// </summary>        
        public string VisitStatus()
        {
            return _ExpressionCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192406);
        }

        /// <summary>
        /// 获取或设置指定服务器的访问单一频段任务描述路径
        /// </summary>        
        public string PostStatus()
        {
            return _ExpressionCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192448);
        }

        /// <summary>
        /// 获取或设置指定服务器的访问单一频段任务描述路径
        /// </summary>        
        public string SelectStatus()
        {
            return _ExpressionCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192460);
        }

        /// <summary>
        /// 获取或设置客户端现场文件目录路径
        /// </summary>        
        public string ConcatStatus()
        {
            // Builds on _UtilsCustomer, not _ExpressionCustomer. Each CloneStatus call overwrites
            // that field, so the result follows the last task path passed there. Before any call
            // it uses the value from the constructor.
            return _UtilsCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192484);
        }

        /// <summary>
        /// 获取或设置客户端资源文件目录路径
        /// </summary>        
        public string AssetStatus()
        {
            // Same base as ConcatStatus, with a different suffix. Most of the file checks, reads
            // and deletes below work under this folder.
            return _UtilsCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192496);
        }

        /// <summary>
        /// 获取或设置是否写入log日志到服务器
        /// </summary>
        public bool InvokeStatus()
        {
            // Returns the flag stored by LogoutStatus. The constructor sets it to false, and no
            // other method in this class reads it.
            return m_ReaderConsumer;
        }

        /// <summary>
        /// 获取或设置是否写入log日志到服务器
        /// </summary>
        public void LogoutStatus(bool acceptinfo)
        {
            // Only stores the value; nothing here acts on it.
            m_ReaderConsumer = acceptinfo;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private ServiceResolverFilter()
        {
            // Called before any field is filled. The static constructor also calls it just before
            // creating the instance, so building the single instance calls PopFilter twice.
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            // Every string field below gets its value from AwakeSingleton with its own fixed
            // number. Changing a number changes the file or folder that the methods below touch.
            _ExpressionCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192514);  
            _RegCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192556);
            _ModelCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192604);
            messageCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192648);

            m_ProccesorCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192712);

            m_FacadeCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192754);
            m_ManagerCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192808);
            m_TokenCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192870);

            // Starting value only; CloneStatus replaces it with the folder of the task file.
            _UtilsCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192932);

            m_MethodCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192960);

            m_ReponseCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193022);
            m_RegistryCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193106);

            _ContextCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193166);
            m_ClassCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193214);
            _IndexerCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193270);
            _AlgoCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193326);
            requestCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193382);
            _BridgeCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193448);
            m_MapperCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193478);

            factoryCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193510);

            m_TaskCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193566);

            _DefinitionCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193614);

            procCustomer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193654);
            m_IssuerConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193694);
            resolverConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193732);
            m_VisitorConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193770);
            _FieldConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193812);
            advisorConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193854);
            observerConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193894);
            listenerConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193934);
            m_DatabaseConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(193986);
            _ErrorConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194038);
            m_SerializerConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194088);
            m_PublisherConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194138);
            _PageConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194200);
            threadConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194260);
            annotationConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194282);
            roleConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194316);
            customerConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194338);
            consumerConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194382);
            _HelperConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194418);
            _CandidateConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194460);
            _StateConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194506);
            m_AdapterConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194546);
            _ParamsConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194590);
            _DecoratorConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194628);
            iteratorConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194672);
            _ProcessConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194710);
            infoConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194754);
            m_ExceptionConsumer = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194796);

            // The two shared objects are created once here and handed out by RestartStatus and
            // CalcStatus. Only one instance exists, so every caller works on these same two
            // objects.
            rulesConsumer = new LantaDex.Stubs.SingletonConsumer();
            m_ObjectConsumer = new LantaDex.Stubs.RulesAnnotationStub.StructThreadWrapper();

            // Puts the log flag and both table indexes back to their defaults. Both indexes land
            // on position 20 of their tables.
            m_ReaderConsumer = false;
            instanceConsumer = 20;
            parserConsumer = 20;
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static ServiceResolverFilter()
        {
            // The runtime runs this once, before the type is first used. Initializers of the
            // static flag fields run before this body. m_SystemConsumer is declared further down,
            // but it has no initializer of its own, so the assignment here is never overwritten.
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            // If this constructor throws, the runtime turns that into a
            // TypeInitializationException, and every later use of the type fails.
            m_SystemConsumer = new ServiceResolverFilter();
        }

        /// <summary>
        /// 静态对象
        /// </summary>
        private static ServiceResolverFilter m_SystemConsumer;

        /// <summary>
        /// 获取服务器文件过滤器
        /// </summary>
        /// <returns>返回服务器文件过滤器</returns>
        public static ServiceResolverFilter GetStatus()
        {
            // Every caller gets the same object, so a change made through one reference, such as
            // CloneStatus moving _UtilsCustomer, is seen by all.
            return m_SystemConsumer;
        }

        /// <summary>
        /// 获取或设置解析后的参数信息
        /// </summary>
        /// <returns>返回解析后的参数信息</returns>
        public LantaDex.Stubs.RulesAnnotationStub.StructThreadWrapper CalcStatus()
        {
            // Returns the shared object made in the constructor, not a copy, so changes to it are
            // shared by all callers.
            return m_ObjectConsumer;
        }

        /// <summary>
        /// 获取或设置属性页信息
        /// </summary>
        /// <returns>返回属性页信息</returns>
        public LantaDex.Stubs.SingletonConsumer RestartStatus()
        {
            // The data methods below reach this same object through
            // m_SystemConsumer.RestartStatus(); since that is this instance, both routes give one
            // object.
            return rulesConsumer;
        }

        /// <summary>
        /// 将当前的频段发送到客户端
        /// </summary>
        /// <param name="instance">要设置工参数的对象信息</param>
        public void IncludeStatus(Interpreter instance)
        {
            // Both indexes must lie between 0 and 30, or the array read throws
            // IndexOutOfRangeException. With the defaults of 20 and 20, m is 0x1A00 and n is 0x1A.
            uint m = m_BaseConsumer[instanceConsumer];
            uint n = _RefConsumer[parserConsumer];
            // The bits of the two entries do not overlap, so OR keeps both whole. For the
            // defaults, 0x1A00 | 0x1A = 0x1A1A. For index 21 in both, 0x02000600 | 0x00020006 =
            // 0x02020606.
            uint i = m | n;/*!< 将两个数据合并成一个数据 */

            // Passes the combined value, along with fixed arguments, to the given object. Nothing
            // is returned, and any failure comes from that call.
            instance.common_write_register(1073859600, i, uint.MaxValue, 2000);
        }

        /// <summary>
        /// 清除临时代码文件
        /// </summary>
        /// <param name="task">任务文件头</param>
        public void CloneStatus(string task)
        {
            //根据服务器上的代码，获取临时代码路径
            FileInfo info = new FileInfo(task);
            // Keeps the folder that holds the task path, not the path itself. FileInfo does not
            // need the file to exist. The write goes to m_SystemConsumer, which is this same
            // single instance.
            m_SystemConsumer._UtilsCustomer = info.Directory.FullName;

            // Appends the AwakeSingleton(204) string only when the folder does not already end
            // with it. This keeps repeated calls from adding it twice and keeps ConcatStatus and
            // AssetStatus joins well formed.
            if (!m_SystemConsumer._UtilsCustomer.EndsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(204)))
            {
                m_SystemConsumer._UtilsCustomer = m_SystemConsumer._UtilsCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(204);
            }

            // Creates the folders right after the path changes, so later methods that read, copy
            // or delete under ConcatStatus and AssetStatus find them in place.
            ResolveStatus();
        }

        /// <summary>
        /// 解析服务器参数
        /// </summary>
        private void ResolveStatus()
        {
            //检查路径是否存在，不存在则创建
            if (!Directory.Exists(_UtilsCustomer)) Directory.CreateDirectory(_UtilsCustomer);
           
            // The base folder is made first, then the two sub-folders. Directory.CreateDirectory
            // also builds any missing parent folders, and the Exists checks skip folders already
            // present.
            if (!Directory.Exists(ConcatStatus())) Directory.CreateDirectory(ConcatStatus());
          
            if (!Directory.Exists(AssetStatus())) Directory.CreateDirectory(AssetStatus());
        }

        /// <summary>
        /// 清除诊断日志文件
        /// </summary>
        public void CollectStatus()
        {
            // Clears the threadConsumer file in the ConcatStatus folder. A missing file is not an
            // error, unlike in RateStatus below.
            string file = ConcatStatus() + threadConsumer;
            if (File.Exists(file)) File.Delete(file);
        }

        /// <summary>
        /// 检查是否存在诊断日志文件
        /// </summary>
        public void RateStatus()
        {
            // RateStatus makes the same path as CollectStatus but throws when the file is absent.
            // The message starts with the file name and ends with the AwakeSingleton(482) text,
            // which the missing-file checks in ResetStatus also use.
            if (!File.Exists(ConcatStatus() + threadConsumer)) throw new Exception(threadConsumer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(482));
        }

        /// <summary>
        /// 获取临时环境信息
        /// </summary>
        /// <returns>返回临时环境信息</returns>
        public int ResetStatus()
        {
            //检查文件是否存在
            if (!File.Exists(AssetStatus() + m_MethodCustomer)) throw new Exception(m_MethodCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(482));
            // All three files must be present before anything is parsed, and the first missing one
            // sets the message. Only the m_MethodCustomer file is read below.
            if (!File.Exists(AssetStatus() + _BridgeCustomer)) throw new Exception(_BridgeCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(482));

            if (!File.Exists(AssetStatus() + m_MapperCustomer)) throw new Exception(m_MapperCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(482));


            try
            {
                // Each line of the file goes to InterruptSerializer, which returns a key/value
                // dictionary. The value under the AwakeSingleton(191362) key is passed to
                // ComputeSerializer, and that result becomes the returned int.
                string[] info = File.ReadAllLines(AssetStatus() + m_MethodCustomer);
                Dictionary<string, string> dic = WeldaRex.Services.PrototypeObserverService.InterruptSerializer(info);
                // A missing key throws KeyNotFoundException inside the try, so it ends in the
                // catch like any other failure.
                return (int)WeldaRex.Services.PrototypeObserverService.ComputeSerializer(dic[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(191362)]);
            }
            catch (Exception xe)
            {
                // The original exception goes to CompareError first. A new exception naming the
                // file is then thrown; it does not carry the original as its inner exception.
                WeldaRex.Rules.HelperField.CalculateError().CompareError(xe);
                throw new Exception(m_MethodCustomer + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194844));
            }
           
        }

        /// <summary>
        /// 清除测试文件
        /// </summary>
        public void MoveStatus()
        {
            // Removes only these two work files from the AssetStatus folder; StartStatus clears a
            // larger list that holds both.
            string[] times = { m_ReponseCustomer, m_RegistryCustomer };

            foreach (string time in times)
            {
                string file = AssetStatus() + time;
                
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        public void RemoveStatus()
        {
            
        }

        /// <summary>
        /// 清除临时文件
        /// </summary>
        public void QueryStatus()
        {
            string path = AssetStatus();
            // Deletes every top-level file in the AssetStatus folder whose name matches the
            // pattern from AwakeSingleton(194860). Directory.GetFiles throws
            // DirectoryNotFoundException when the folder is missing, so CloneStatus or
            // ResolveStatus should have run first.
            string[] flies = Directory.GetFiles(path, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194860));
            foreach (string file in flies)
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// 发送发射机性能数据
        /// </summary>
        /// <returns>返回性能数据</returns>
        public List<byte[]> ExcludeStatus()
        {
            List<byte[]> buf = new List<byte[]>();
            // Looks up the record under importerConsumer in the shared rulesConsumer. A null
            // result stops the method with an exception before any bytes are gathered.
            var _Exporter = ServiceResolverFilter.m_SystemConsumer.RestartStatus().DestroyTag(LantaDex.Stubs.SingletonConsumer.importerConsumer);
            if (_Exporter == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194926));
            // MoveIterator chooses an entry by the SampleRateHT value of the same shared object.
            LantaDex.Wrappers.MerchantCustomer impl = _Exporter.MoveIterator(ServiceResolverFilter.m_SystemConsumer.RestartStatus().SampleRateHT);
            // If the entry has no _ImporterCustomer, a SetterCustomerObject is built from it. The
            // new object is not kept, only created. PublishSystem then runs with the HT selector
            // either way.
            if (impl._ImporterCustomer == null)
                new LantaDex.Objects.SetterCustomerObject(impl, _Exporter._EventError, false, WeldaRex.Consumers.ComparatorConsumer.HT, LantaDex.Stubs.RulesAnnotationStub.MapStatus());
            // The returned byte arrays are added in the order PublishSystem gives them.
            buf.AddRange(impl.PublishSystem(LantaDex.Stubs.RulesAnnotationStub.MapStatus(), WeldaRex.Consumers.ComparatorConsumer.HT));

            return buf;
        }

        /// <summary>
        /// 发送接收机性能数据
        /// </summary>
        /// <returns>返回性能数据</returns>
        public List<byte[]> ListStatus()
        {
            List<byte[]> buf = new List<byte[]>();

            // Follows the same steps as ExcludeStatus. The only differences are the
            // _ExporterConsumer tag, SampleRateMusic and the Music selector.
            var _Exporter = ServiceResolverFilter.m_SystemConsumer.RestartStatus().DestroyTag(LantaDex.Stubs.SingletonConsumer._ExporterConsumer);
            if (_Exporter == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(194992));
            LantaDex.Wrappers.MerchantCustomer impl = _Exporter.MoveIterator(ServiceResolverFilter.m_SystemConsumer.RestartStatus().SampleRateMusic);
            if (impl._ImporterCustomer == null)
                new LantaDex.Objects.SetterCustomerObject(impl, _Exporter._EventError, false, WeldaRex.Consumers.ComparatorConsumer.Music, LantaDex.Stubs.RulesAnnotationStub.MapStatus());
            buf.AddRange(impl.PublishSystem(LantaDex.Stubs.RulesAnnotationStub.MapStatus(), WeldaRex.Consumers.ComparatorConsumer.Music));
            return buf;
        }
        
        /// <summary>
        /// 获取频偏回环时补偿
        /// </summary>
        /// <param name="getinfo">需要获取频偏回环</param>
        /// <param name="forceattr">需要获取频偏回环时补偿</param>
        /// <returns>返回频偏回环时补偿</returns>
        public List<byte[]> PushStatus(bool getinfo, bool forceattr)
        {
            // The two flags are handled on their own. FF data comes first, then FB data, and the
            // list is empty when both flags are false.
            List<byte[]> facemap = new List<byte[]>();

            if (getinfo)
            {
                // The lookup tag comes from CalcTag(); the FB part below uses RestartTag() and the
                // same SampleRate.
                var _Exporter = ServiceResolverFilter.m_SystemConsumer.RestartStatus().DestroyTag(LantaDex.Stubs.SingletonConsumer.CalcTag());
                if (_Exporter == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195048));
                LantaDex.Wrappers.MerchantCustomer impl = _Exporter.MoveIterator(ServiceResolverFilter.m_SystemConsumer.RestartStatus().SampleRate);
                if (impl._ImporterCustomer == null)
                    new LantaDex.Objects.SetterCustomerObject(impl, _Exporter._EventError, false, WeldaRex.Consumers.ComparatorConsumer.FF, LantaDex.Stubs.RulesAnnotationStub.MapStatus());
                facemap.AddRange(impl.PublishSystem(LantaDex.Stubs.RulesAnnotationStub.MapStatus(), WeldaRex.Consumers.ComparatorConsumer.FF));

                //检查超差
                if (LantaDex.Stubs.RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                {
                    // This limit is checked only when MapStatus() equals PRU281. A value above 36
                    // throws after the bytes were added to the local list, so the caller gets
                    // nothing, and the FB part never runs.
                    if (_Exporter._InvocationError > 36)
                        throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195098));
                }
            }

            if (forceattr)
            {
                // Same steps as the FF part, with the FB tag and selector.
                var _Exporter = ServiceResolverFilter.m_SystemConsumer.RestartStatus().DestroyTag(LantaDex.Stubs.SingletonConsumer.RestartTag());
                if (_Exporter == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195184));
                LantaDex.Wrappers.MerchantCustomer impl = _Exporter.MoveIterator(ServiceResolverFilter.m_SystemConsumer.RestartStatus().SampleRate);
                if (impl._ImporterCustomer == null)
                    new LantaDex.Objects.SetterCustomerObject(impl, _Exporter._EventError, false, WeldaRex.Consumers.ComparatorConsumer.FB, LantaDex.Stubs.RulesAnnotationStub.MapStatus());
                facemap.AddRange(impl.PublishSystem(LantaDex.Stubs.RulesAnnotationStub.MapStatus(), WeldaRex.Consumers.ComparatorConsumer.FB));

                //检查超差
                if (LantaDex.Stubs.RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                {
                    // Same limit of 36 under the same PRU281 condition. Here FF data may already
                    // be in the list, but the throw still discards it.
                    if (_Exporter._InvocationError > 36)
                        throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195234));
                }
            }

            return facemap;
        }

        /// <summary>
        /// 获取指定频段的频偏回环时补偿数据
        /// </summary>
        /// <param name="setinfo">频偏回环时补偿</param>
        /// <param name="explicittoken">包含控制值</param>
        /// <returns>返回指定频段的频偏回环时补偿数据</returns>
        public List<byte[]> InstantiateStatus(bool setinfo, bool explicittoken)
        {
            List<byte[]> buf = new List<byte[]>();

            // The file source wins. FlushStatus gives the newer of two work files, and its lines
            // are parsed.
            string file = FlushStatus();
            if (file != null)
            {
                string[] dout = File.ReadAllLines(file);
                buf.AddRange(ReadStatus(dout, setinfo, explicittoken));
                return buf;
            }

            //当文件不存在时，读取临时文件中的内容
            string info = rulesConsumer.ReflectTag(LantaDex.Stubs.SingletonConsumer.m_CodeConsumer);
            // With no file and no stored text there is no input at all, so the method throws
            // rather than return an empty list.
            if (info == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195320));
            buf.AddRange(ReadStatus(info.Split('\n'), setinfo, explicittoken));
            return buf;
        }

        /// <summary>
        /// 读取特定频率频偏数据
        /// </summary>
        /// <returns>返回频偏回环时补偿</returns>
        public string[] TestStatus()
        {
            // Reads from the same two sources in the same order as InstantiateStatus. It returns
            // the raw lines without parsing, and null instead of throwing when both are missing.
            string file = FlushStatus();
            if (file != null)
            {
                return File.ReadAllLines(file);
            }

            //当文件不存在时，读取临时文件中的内容
            string info = rulesConsumer.ReflectTag(LantaDex.Stubs.SingletonConsumer.m_CodeConsumer);
            if (info != null) return info.Split('\n');

            return null;
        }

        /// <summary>
        /// 从临时环境中获取最新的一个文件名
        /// </summary>
        /// <returns>返回文件名</returns>
        public string FlushStatus()
        {
            // Only these two names are considered. For example, if both exist and the
            // m_ReponseCustomer file was written later, its full path is returned.
            string[] flies = { m_MethodCustomer, m_ReponseCustomer };
            List<FileInfo> mylist = new List<FileInfo>();

            foreach (string fly in flies)
            {
                string file = AssetStatus() + fly;
                if (File.Exists(file)) mylist.Add(new FileInfo(file));

            }
            if (mylist.Count == 0) return null;
            mylist.Sort(delegate(FileInfo x, FileInfo y)
            {
                // The list is sorted newest first by last write time, so index 0
                // is the more recently written of the two files. The method returns null when
                // neither file exists, and callers use that to fall back to the stored text.
                return y.LastWriteTime.CompareTo(x.LastWriteTime);
            });

            return mylist[0].FullName;
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        private List<byte[]> ReadStatus(string[] value, bool ispred, bool iscontrol)
        {
            // Turns the lines into a key/value dictionary; both branches below read from it.
            var dic = WeldaRex.Services.PrototypeObserverService.InterruptSerializer(value);
            List<byte[]> buf = new List<byte[]>();

            if (ispred)
            {
                // Needs all 54 keys, the prefix from AwakeSingleton(182632) followed by 0 to 53.
                // The first missing one throws with the key in the message, so a partial table
                // never returns.
                for (int i = 0; i < 54; i++)
                {
                    string key = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(182632) + i.ToString();
                    if (!dic.ContainsKey(key)) throw new Exception(key + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195380));
                    uint buffer = WeldaRex.Services.PrototypeObserverService.ComputeSerializer(dic[key]);
                    // BitConverter uses the machine's byte order. On a little-endian machine,
                    // 0x12345678 becomes {0x78, 0x56, 0x34, 0x12}. Clearing byte 3 then leaves
                    // {0x78, 0x56, 0x34, 0x00}, keeping the low 24 bits.
                    byte[] mybyte = BitConverter.GetBytes(buffer);
                    mybyte[3] = 0;
                    buf.Add(mybyte);
                }

                if (LantaDex.Stubs.RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                {
                    // For PRU281, the low byte of entry 2 moves into the cleared top byte of entry
                    // 1 and is then zeroed. For example, entry 2 {0xAB, 0x01, 0x02, 0} gives entry
                    // 1 a byte 3 of 0xAB, and entry 2 becomes {0, 0x01, 0x02, 0}.
                    buf[1][3] = buf[2][0];
                    buf[2][0] = 0;
                }
            }

            if (iscontrol)
            {
                // With iscontrol true, the method always throws, even after the ispred table was
                // built. Data comes back only when it is false, and the list is empty when both
                // flags are false.
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195404));
            }

            return buf;
        }
        /// <summary>
        /// 开始一次测试
        /// </summary>
        public void StartStatus()
        {
            // Clears ten work files, including the two MoveStatus removes. Because the
            // m_MethodCustomer and m_ReponseCustomer files go too, FlushStatus returns null
            // afterwards until new files appear.
            string[] times = { m_MethodCustomer, m_ReponseCustomer, m_RegistryCustomer, _ContextCustomer, m_ClassCustomer, _IndexerCustomer, _AlgoCustomer, requestCustomer, m_TaskCustomer, factoryCustomer };

            foreach (string time in times)
            {
                string file = AssetStatus() + time;

                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// 获取频偏采集临时数据
        /// </summary>
        public string EnableStatus()
        {
            string file = AssetStatus() + _IndexerCustomer;
            // There is no existence check, so File.ReadAllText throws FileNotFoundException when
            // the file is absent.
            string info = File.ReadAllText(file);
            // Only the file text is lowered, so a match needs the AwakeSingleton(43622) string to
            // be lower case itself. On a match, the whole text is returned behind a fixed prefix;
            // otherwise the result is null.
            if (info.ToLower().IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(43622)) != -1)
            {
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195442) + info;
            }
            return null;
        }
        /// <summary>
        /// 获取对讲采集临时数据
        /// </summary>
        public string InterruptStatus()
        {
            string file = AssetStatus() + _AlgoCustomer;
            // Same steps as EnableStatus, on the _AlgoCustomer file and with its own prefix.
            string info = File.ReadAllText(file);
            if (info.ToLower().IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(43622)) != -1)
            {
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195496) + info;
            }
            return null;
        }

        /// <summary>
        /// 获取采集类错误提示码
        /// </summary>
        public string CheckStatus()
        {
            string file = AssetStatus() + requestCustomer ;
            string info = File.ReadAllText(file);
            // Same steps again, on the requestCustomer file. It searches for a different string,
            // AwakeSingleton(195550), and uses its own prefix.
            if (info.ToLower().IndexOf(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195550)) != -1)
            {
                return WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195568) + info;
            }
            return null;
        }

        /// <summary>
        /// 为仪表分析准备的环境检查
        /// </summary>
        public void CalculateStatus()
        {
            //检查文件是否存在
            if (!File.Exists(AssetStatus() + m_MethodCustomer)) 
            {
                // The m_MethodCustomer file is checked first and then the three below, in order.
                // The first missing file stops the check, and its name ends the message.
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195636) + m_MethodCustomer);
            }

            string[] times = { m_RegistryCustomer, _ContextCustomer, m_ClassCustomer };
            foreach (string time in times)
            {
                string file = AssetStatus() + time ;
                if (!File.Exists(file))
                {
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195636) + time );
                }
            }
        }

    

        /// <summary>
        /// 插入补偿表
        /// </summary>
        public void InsertStatus()
        {
            //检查文件是否存在
            string[] times = { _DefinitionCustomer, procCustomer, m_IssuerConsumer, resolverConsumer, m_VisitorConsumer, _FieldConsumer, advisorConsumer, observerConsumer };

            // All eight files in the ConcatStatus folder must exist and be non-empty. The checks
            // go in list order, and the first failure throws, naming that file.
            foreach (string time in times)
            {
                string file = ConcatStatus() +time;
                if (!File.Exists(file))
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195636) + time );

                if (new FileInfo(file).Length == 0)
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195674) + time );
            }

            string fly = _ExpressionCustomer + m_ManagerCustomer ;
            // The source file comes from the _ExpressionCustomer folder: m_ManagerCustomer by
            // default, or m_TokenCustomer when MapStatus() equals PRU281.
            if (LantaDex.Stubs.RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                fly = _ExpressionCustomer + m_TokenCustomer;
            string _Info = ConcatStatus() + m_FacadeCustomer;

            //先需要尝试删除
            if (File.Exists(_Info))
            {
                // File.Copy without the overwrite flag throws IOException when the target exists,
                // so any old copy is deleted first.
                File.Delete(_Info);
            }
            // A missing source file throws here, after the old target has already been deleted.
            File.Copy(fly, _Info);
        }

        /// <summary>
        /// 从服务器下载的性能数据中显示仪表的关键性能数据
        /// </summary>
        /// <returns>返回关键性能数据</returns>
        public string ViewStatus()
        {
            // Unlike InsertStatus, this reads the m_FacadeCustomer file from the
            // _ExpressionCustomer folder, not from the ConcatStatus copy.
            string fly = _ExpressionCustomer + m_FacadeCustomer;
            if (!File.Exists(fly)) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195636) + fly);

            var info = new LantaDex.Adapter.EventErrorAdapter(fly, LantaDex.Stubs.RulesAnnotationStub.MapStatus(), false);
            // Joins the FF entry's _InvocationError with a fixed separator. Then comes
            // exporterError, formatted with the AwakeSingleton(2022) format string, and a fixed
            // closing string.
            return info.FF._InvocationError.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(195704) + info.FF.exporterError.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)) + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380);
        }
    }
}
