using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using WeldaRex.mmi_db;
using WeldaRex.mmi_excel2xml;
using Xunit;

namespace Tests.Mmi
{
    public class MmiDownloadTests
    {
        /// <summary>Serves each zip at its name below /MMIUpdate/ on 127.0.0.1 until disposed.</summary>
        sealed class ZipServer : IDisposable
        {
            readonly HttpListener _listener = new HttpListener();
            public readonly string Url;

            public ZipServer(Func<string, byte[]> zipFor)
            {
                int port = new Random().Next(20000, 40000);
                Url = "http://127.0.0.1:" + port + "/MMIUpdate/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext ctx = _listener.GetContext();
                            byte[] body = zipFor(Path.GetFileName(ctx.Request.Url.AbsolutePath));
                            ctx.Response.ContentLength64 = body.Length;
                            ctx.Response.OutputStream.Write(body, 0, body.Length);
                            ctx.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() { _listener.Close(); }
        }

        static byte[] Zip(params string[] nameThenText)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                for (int i = 0; i < nameThenText.Length; i += 2)
                    using (var w = new StreamWriter(zip.CreateEntry(nameThenText[i]).Open()))
                        w.Write(nameThenText[i + 1]);
            return ms.ToArray();
        }

        [Fact]
        public void HttpDownloadsUnpackTheServedPackages()
        {
            string url = FullImageFindXML.MMI_UPDATE_URL;
            using (new OutputBase())
            {
                FullImageFindXML.checkFolderExist();
                // A package already here from an earlier download is replaced by the served one.
                File.WriteAllText(FullImageFindXML.output_dir_config_dsp + "DSP_PARAM_21.xml.enc", "old");
                using (var server = new ZipServer(name =>
                    name == DownloadDspParamHTTP.Filename ? Zip("DSP_PARAM_21.xml.enc", "dsp", "notes.txt", "skip")
                    : name == DownloadVPEventXMLHTTP.Filename ? Zip("vp_event_4.csv", "1,POWER_ON")
                    : Zip("CUST_3_13_30_0_8_9.xml.enc", "cust")))
                {
                    FullImageFindXML.MMI_UPDATE_URL = server.Url;
                    new DownloadDspParamHTTP();
                    new DownloadVPEventXMLHTTP();
                    new DownloadCustXMLHTTP();
                }
                FullImageFindXML.MMI_UPDATE_URL = url;

                Assert.Equal("dsp", File.ReadAllText(FullImageFindXML.output_dir_config_dsp + "DSP_PARAM_21.xml.enc"));
                Assert.False(File.Exists(FullImageFindXML.output_dir_config_dsp + "notes.txt"));
                Assert.Equal("1,POWER_ON", File.ReadAllText(FullImageFindXML.output_dir_config_vp_event + "vp_event_4.csv"));
                Assert.Equal("cust", File.ReadAllText(FullImageFindXML.output_dir_config_cust + "CUST_3_13_30_0_8_9.xml.enc"));
                Assert.False(File.Exists(FullImageFindXML.output_dir + DownloadDspParamHTTP.Filename));
            }
        }
    }
}
