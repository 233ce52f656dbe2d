using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace JPTools
{
    /// <summary>
    /// FTP目录列表与文件下载(FtpWebRequest)
    /// </summary>
    public class FTPHelper
    {
        /// <summary>
        /// Base address kept without a trailing slash. Each request adds its own "/" before the
        /// name.
        /// </summary>
        private readonly string url;
        private readonly NetworkCredential credential;

        public FTPHelper(string url, string user, string password)
        {
            this.url = url.TrimEnd('/');
            this.credential = new NetworkCredential(user, password);
        }

        /// <summary>
        /// 获取目录下的文件名列表
        /// </summary>
        public bool GetFileList(out string[] names, out string msg)
        {
            // Both outputs are set before the request, so on failure names is an empty array and
            // never null.
            names = new string[0];
            msg = "";
            try
            {
                List<string> list = new List<string>();
                // The trailing "/" makes the request address the directory itself. ListDirectory
                // returns bare names, one per line.
                using (FtpWebResponse response = (FtpWebResponse)CreateRequest(url + "/", WebRequestMethods.Ftp.ListDirectory).GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Blank lines are dropped and names are trimmed, so an empty directory
                        // gives an empty array and still returns true.
                        if (line.Trim().Length > 0)
                        {
                            list.Add(line.Trim());
                        }
                    }
                }
                names = list.ToArray();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("FTP获取文件列表失败", ex);
                msg = "FTP获取文件列表失败：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 下载目录下的文件到本地路径
        /// </summary>
        public bool DownloadFile(string name, string path, ref string msg)
        {
            try
            {
                // The local file is created only after the server has answered, so a refused
                // request leaves any existing file at path as it was. Once reached, File.Create
                // truncates it.
                using (FtpWebResponse response = (FtpWebResponse)CreateRequest(url + "/" + name, WebRequestMethods.Ftp.DownloadFile).GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (FileStream file = File.Create(path))
                {
                    stream.CopyTo(file);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("FTP下载文件失败", ex);
                msg = "FTP下载文件失败：" + ex.Message;
                return false;
            }
        }

        private FtpWebRequest CreateRequest(string requestUrl, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(requestUrl);
            request.Method = method;
            request.Credentials = credential;
            return request;
        }
    }
}
