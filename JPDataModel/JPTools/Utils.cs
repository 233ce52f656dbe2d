using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JPTools
{
    /// <summary>
    /// 三个程序共用的工具方法：路径、JSON、HTTP、压缩包与开机自启动。
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// 当前用户的开机启动项注册表路径
        /// </summary>
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// 程序所在目录，不带结尾的分隔符
        /// </summary>
        public static string StartupPath()
        {
            // BaseDirectory normally ends with a separator. Trimming it gives, for example,
            // "C:\App\" -> "C:\App", so callers can append names the same way every time.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        /// <summary>
        /// 程序目录下的文件路径
        /// </summary>
        public static string GetPath(string name)
        {
            // The name is taken relative to the program directory, for example "Log.txt" ->
            // "C:\App\Log.txt".
            return Path.Combine(StartupPath(), name);
        }

        /// <summary>
        /// 对象写成JSON文件：成功返回0，失败返回1并写日志
        /// </summary>
        public static int ToJsonFile(object obj, string path, bool indented)
        {
            try
            {
                // WriteAllText replaces the whole file. A serialization or IO error leaves the
                // return value at 1 and is logged, never thrown.
                File.WriteAllText(path, JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None));
                return 0;
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("ToJsonFile:" + path, ex);
                return 1;
            }
        }

        /// <summary>
        /// 读取文件的全部文本
        /// </summary>
        public static string LoadResource(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        public static bool IsNullOrEmpty(string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// JSON文本转对象，无法解析时返回默认值(null)
        /// </summary>
        public static T FromJson<T>(string text)
        {
            try
            {
                // Any parse error gives default(T): null for reference types and zero for value
                // types. Callers must test the result before using it.
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("FromJson", ex);
                return default(T);
            }
        }

        public static JObject ParseJson(string text)
        {
            // There is no catch here. Invalid text, or text whose root is not an object, throws to
            // the caller.
            return JObject.Parse(text);
        }

        public static bool WebRequest_Get(string url, out string msg)
        {
            // A timeout of 0 keeps the request's own default timeout.
            return WebRequest_Get(url, 0, true, out msg);
        }

        /// <summary>
        /// GET请求：成功返回true，msg为应答内容；失败返回false，msg为错误信息
        /// </summary>
        /// <param name="timeOut">超时时间(单位：分钟)，0为默认超时</param>
        /// <param name="keepAlive">是否保持连接</param>
        public static bool WebRequest_Get(string url, int timeOut, bool keepAlive, out string msg)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.KeepAlive = keepAlive;
                if (timeOut > 0)
                {
                    // Converts minutes to milliseconds, for example 2 -> 120000. timeOut must stay
                    // at or below 35791 so the product still fits in an int.
                    request.Timeout = timeOut * 60 * 1000;
                }
                // GetResponse throws for non-success HTTP statuses, so those also end in the catch
                // below and return false with the exception message.
                msg = ReadResponse(request);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("WebRequest_Get:" + url, ex);
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// POST请求，请求对象以JSON发送，应答按JSON转为T；失败时抛出异常
        /// </summary>
        public static T PostJson<T>(string url, object request)
        {
            // Unlike WebRequest_Get, nothing is caught here. Network, status and JSON errors all
            // reach the caller.
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";
            // The request body is sent as UTF-8 JSON to match the declared content type.
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
            using (Stream stream = webRequest.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return JsonConvert.DeserializeObject<T>(ReadResponse(webRequest));
        }

        private static string ReadResponse(WebRequest request)
        {
            // The body is always decoded as UTF-8, whatever charset the server declares.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 截取前n个字符作为简短显示，被截断时以"..."结尾
        /// </summary>
        public static string GetTruncatedText(string text, int n)
        {
            // Null gives "" and text that already fits is returned unchanged. Only longer text is
            // cut.
            if (text == null || text.Length <= n)
            {
                return text ?? "";
            }
            // The result is n + 3 characters long, for example ("abcdef", 3) -> "abc...".
            return text.Substring(0, n) + "...";
        }

        /// <summary>
        /// 解析逗号分隔的n个整数，例如"10,20,300,40"；个数不符或不是整数时抛出异常
        /// </summary>
        public static int[] ParseIntArray(string text, int n)
        {
            // Null is treated as "", which splits into one empty part. So n = 1 fails in
            // int.Parse, and any other n fails the count check.
            string[] parts = (text ?? "").Split(',');
            // A trailing comma adds an empty part. "1,2,3," therefore counts as 4 parts and then
            // fails to parse.
            if (parts.Length != n)
            {
                throw new FormatException(string.Format("需要{0}个以逗号分隔的整数：{1}", n, text));
            }
            int[] result = new int[n];
            for (int i = 0; i < n; i++)
            {
                // Spaces around each number are allowed, so "10, 20 ,300,40" parses the same as
                // "10,20,300,40".
                result[i] = int.Parse(parts[i].Trim());
            }
            return result;
        }

        /// <summary>
        /// HTTP下载文件到本地路径
        /// </summary>
        public static bool HttpGet_DownloadFile(string url, string path, ref string msg)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // The file at path is replaced with the downloaded content.
                    client.DownloadFile(url, path);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("HttpGet_DownloadFile:" + url, ex);
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 解压缩到目录(覆盖已有文件)，fileList为各文件的相对路径，以'|'分隔
        /// </summary>
        public static bool UnZip(string zip, string folder, ref string fileList, ref string msg)
        {
            try
            {
                List<string> files = new List<string>();
                using (ZipArchive archive = ZipFile.OpenRead(zip))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // 目录条目没有文件名
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            continue;
                        }
                        // Entries keep their folder structure under folder, for example
                        // "x64/a.dll" -> folder\x64\a.dll.
                        string target = Path.Combine(folder, entry.FullName);
                        // The sub-folders of each file are created before extracting, because
                        // archives need not contain separate directory entries.
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        // overwrite is true, so files left by an earlier update are replaced.
                        entry.ExtractToFile(target, true);
                        files.Add(entry.FullName);
                    }
                }
                // Paths are joined as stored in the archive, for example "a.dll|x64/b.dll". An
                // archive holding only directories gives "".
                fileList = string.Join("|", files);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("UnZip:" + zip, ex);
                msg = "解压缩失败：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 本程序是否在当前用户的开机启动项中
        /// </summary>
        public static bool IsAutoRun()
        {
            // OpenSubKey opens the key read-only and returns null when the key is missing, which
            // counts as not set.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKeyPath))
            {
                // This is an exact, case-sensitive comparison with the quoted path. An entry
                // written with other quoting or casing reads as not set.
                return key != null && AutoRunCommand().Equals(key.GetValue(AutoRunName()));
            }
        }

        public static void SetAutoRun(bool autoRun)
        {
            // CreateSubKey opens the key for writing and creates it if it does not exist yet.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKeyPath))
            {
                if (autoRun)
                {
                    key.SetValue(AutoRunName(), AutoRunCommand());
                }
                else
                {
                    // Passing false makes removing an entry that is not there a no-op instead of
                    // an error.
                    key.DeleteValue(AutoRunName(), false);
                }
            }
        }

        private static string AutoRunName()
        {
            // The value name is the entry program's file name without extension, for example
            // "App.exe" -> "App".
            return Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
        }

        private static string AutoRunCommand()
        {
            // The path is quoted so a program folder containing spaces is read as one command.
            return "\"" + Assembly.GetEntryAssembly().Location + "\"";
        }
    }
}
