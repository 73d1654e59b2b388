// Stand-in for the support website that receives the Inspection Wizard's uploads (the setup tool's
// Inspection.upload). It listens on 127.0.0.1 only, reads the posted ServerInspection XML,
// decodes ContentData (base64) and stores the zip under its ServerInspectionFileName, then answers
// <SupportUploadResponse><StatusNum>0</StatusNum><Status>...</Status></SupportUploadResponse>.
// A body it cannot read gets a non-zero StatusNum and the reason in Status.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace SupportSite
{
    public class UploadServer
    {
        public const string DefaultUrl = "http://127.0.0.1:8750/upload";
        private HttpListener listener = new HttpListener();
        private Thread thread;
        private string upload_path;
        private string store_dir;

        /// <summary>
        /// url: where uploads are posted (host must be 127.0.0.1 or localhost); store_dir: where the
        /// received zips are written.
        /// </summary>
        public UploadServer(string url, string store_dir)
        {
            Uri uri = new Uri(url);
            if (!uri.IsLoopback)
            {
                throw new ArgumentException("The support site stand-in listens on this machine only: " + url);
            }
            upload_path = uri.AbsolutePath.TrimEnd('/');
            this.store_dir = store_dir;
            listener.Prefixes.Add(uri.Scheme + "://" + uri.Host + ":" + uri.Port + "/");
        }

        public void Start()
        {
            Directory.CreateDirectory(store_dir);
            listener.Start();
            thread = new Thread(serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
            thread.Join(5000);
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // listener closed
                }
                try
                {
                    handle(ctx);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("SupportSite: " + ex.Message);
                }
                finally
                {
                    ctx.Response.Close();
                }
            }
        }

        private void handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            if (req.HttpMethod != "POST" || string.Compare(req.Url.AbsolutePath.TrimEnd('/'), upload_path, true) != 0)
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            int status_num;
            string status;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(req.InputStream);
                XmlElement root = doc.DocumentElement;
                if (root.Name != "ServerInspection")
                {
                    throw new InvalidDataException("the document is not a ServerInspection");
                }
                string file_name = text_of(root, "ServerInspectionFileName");
                byte[] content = Convert.FromBase64String(text_of(root, "ContentData"));
                // Only the name is kept, so an upload cannot write outside the store folder.
                file_name = Path.GetFileName(file_name.Replace('\\', '/'));
                if (file_name.Length == 0)
                {
                    throw new InvalidDataException("ServerInspectionFileName is empty");
                }
                File.WriteAllBytes(Path.Combine(store_dir, file_name), content);
                status_num = 0;
                status = string.Format("Received {0} ({1} bytes) from {2} <{3}>, {4}. Thank you.",
                    file_name, content.Length, text_of(root, "SenderName"),
                    text_of(root, "SenderEmailAddress"), text_of(root, "SenderCompany"));
            }
            catch (Exception ex)
            {
                status_num = 1;
                status = "The inspection upload could not be read: " + ex.Message;
            }
            Console.WriteLine("SupportSite: StatusNum {0}: {1}", status_num, status);

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.OmitXmlDeclaration = true;
            using (XmlWriter w = XmlWriter.Create(sb, ws))
            {
                w.WriteStartElement("SupportUploadResponse");
                w.WriteElementString("StatusNum", status_num.ToString());
                w.WriteElementString("Status", status);
                w.WriteEndElement();
            }
            byte[] body = Encoding.UTF8.GetBytes(sb.ToString());
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }

        private static string text_of(XmlElement root, string name)
        {
            XmlNode n = root.SelectSingleNode(name);
            if (n == null)
            {
                throw new InvalidDataException(name + " is missing");
            }
            return n.InnerText;
        }
    }

    static class Program
    {
        /// <summary>
        /// SupportSite.exe [url] [folder]: serves until Enter is pressed or the process is ended.
        /// </summary>
        static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : UploadServer.DefaultUrl;
            string dir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SupportUploads");
            UploadServer server = new UploadServer(url, dir);
            server.Start();
            Console.WriteLine("SupportSite: listening at {0}, storing uploads in {1}", url, Path.GetFullPath(dir));
            if (Console.IsInputRedirected)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            Console.ReadLine();
            server.Stop();
            return 0;
        }
    }
}
