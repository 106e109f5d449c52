/*
 * Wraps a native capture library through four imported entry points. It reads a token and a block
 * of value lines from a settings file, starts the library once per process, and sends byte packets
 * to it as frames. LoginBroadcaster must run first: it loads the file through MapBroadcaster, runs
 * the start call only while the static _BroadcasterObserver is false, then asks the library
 * whether it is ready and stores the answer in singletonObserver. ManageBroadcaster drops every
 * packet while that answer is false, and the static flag is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
namespace LantaDex.Models
{
    public class TaskAnnotationModel : WeldaRex.Rules.ResolverAdvisorRule
    {
        private WeldaRex.Rules.HelperField productObserver;
        protected string ruleObserver;
        protected string _ComparatorObserver;
        protected bool singletonObserver ;
        protected static bool _BroadcasterObserver;
        [DllImport("LiveImportAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "InitializeLiveImport")]
        public static extern int RemoveRole([In, MarshalAs(UnmanagedType.LPStr)] string init, [In, MarshalAs(UnmanagedType.LPStr)] string caller, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] dir);
        [DllImport("LiveImportAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "IsAppReady")]
        public static extern int QueryRole([Out, MarshalAs(UnmanagedType.LPArray)] byte[] param);
        [DllImport("LiveImportAPI.dll", CharSet = CharSet.Ansi, SetLastError = true, EntryPoint = "ClearCapture")]
        public static extern int ExcludeRole();
        [DllImport("LiveImportAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "SendFrame")]
        public static extern int ListRole(int keyPosition, int positiontoken, byte[] role, int param2, int col3_offset, long rowt4);
        public TaskAnnotationModel()
        {
            singletonObserver = false;
            // productObserver is used here only to report packets whose mode byte has no case in
            // ManageBroadcaster.
            productObserver = WeldaRex.Rules.HelperField.CalculateError();
            ruleObserver = "";
            _ComparatorObserver = "";
        }

        public void LoginBroadcaster(string name)
        {
            MapBroadcaster(name);

            byte[] filter_ = new byte[1];
            // The start call writes a status byte into filter_, and a byte still 0 afterwards
            // raises an exception. The static flag means a second LoginBroadcaster, even on a new
            // instance, skips this block.
            if (!_BroadcasterObserver)
            {
                filter_[0] = 0;
                RemoveRole(ruleObserver, _ComparatorObserver, filter_);
                if (filter_[0] == 0) throw new Exception("既にサービスが起動中です:");
            }
            _BroadcasterObserver = true;
            // The byte is reset first so that a readiness call which leaves the buffer untouched
            // reads as not ready; only a value of exactly 1 enables sending.
            filter_[0] = 0;
            QueryRole(filter_);
            singletonObserver = filter_[0] == 1;
            LantaDex.Definitions.CustomerPublisherDef.OrderListener("サービス起動状態:" + singletonObserver);

        }



        public void ManageBroadcaster(byte[] filter_)
        {
            if (filter_ == null || filter_.Length==0) return;
            if (!singletonObserver) return;
            // A packet needs an 11-byte header, with byte 10 picking the mode and bytes 11 onward
            // forming the payload, so initIndx_ is the payload length: a 20-byte packet gives 9
            // payload bytes and initIndx_ 9.
            if (filter_.Length < 11) return;
            int initIndx_ = filter_.Length - 11;
            byte param = filter_[10];
            int asset_ = 0;
            int key_ = 0;
            switch (param)
            {
                case 0:
                    asset_ = 0;
                    key_ = 0;
                    break;
                case 1:
                    asset_ = 1;
                    key_ = 0;
                    break;
                case 2:
                    asset_ = 8;
                    key_ = 1;
                    break;
                case 3:
                    asset_ = 2;
                    key_ = 1;
                    break;
                case 4:
                    asset_ = 2;
                    key_ = 0;
                    break;
                default:
                    // An unknown mode is logged with a hex dump of the whole packet but is not
                    // dropped: it is still sent with both tokens left at 0.
                    productObserver.ChangeError("断定失敗：" + param + "\n" + BitConverter.ToString(filter_));
                    break;
            }
            List<byte> data_ = new List<byte>();
            for (int i = 11; i < filter_.Length; i++) data_.Add(filter_[i]);

            // The payload length goes in as both of the first two arguments. For the last one, the
            // local clock reading is relabelled as UTC, so ToFileTime encodes it with no time zone
            // shift.
            ListRole(initIndx_,//行のキービットフィールド内の位置（ビット単位） 
                initIndx_,//位置または実際の行数またはカラム数を表すトークン 
                data_.ToArray(),
                asset_,//ロウ：カラムのアクセス方法を表すトークン 
                key_,//カラム：行の位置を取得する方法の種類を表すトークン 
                DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc).ToFileTime());

        }


        /// <summary>
        /// Reads every line of the file at the given path. A line starting with [TOKEN] sets
        /// ruleObserver to its text with the marker removed, and a later such line overwrites it.
        /// After the first line whose trimmed text starts with [VALUE], each non-blank line is
        /// trimmed and added with a newline, [TOKEN] lines included: "[VALUE]", "a", "", "b" gives
        /// "a\nb\n".
        /// </summary>
        public void MapBroadcaster(String value)
        {
            //=======INIファイルの読み込み

            String[] data_ = File.ReadAllLines(value);
            StringBuilder asset_ = new StringBuilder();
            bool flg_ = false;
            foreach (String value_ in data_)
            {
                if (value_.StartsWith("[TOKEN]"))
                {
                    ruleObserver = value_.Replace("[TOKEN]", "");
                }
                //[VALUE]節得たら値変更
                if (value_.Trim().StartsWith("[VALUE]"))
                {
                    flg_ = true;
                }
                else if (flg_ && value_.Trim().Length > 0)
                {
                    asset_.Append(value_.Trim()).Append('\n');
                }

            }
            _ComparatorObserver = asset_.ToString();
        }
    }
}
