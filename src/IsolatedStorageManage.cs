/*
 * Keeps small per-user files in the application's isolated storage: an empty marker file whose
 * presence means a login has happened, a token saved as an XML document, and one numeric setting
 * saved as XML. Each method opens the user store for itself and disposes it, so calls share no
 * state except the files. SetTokenIsolatedStorage writes a UserInfo root with seven child
 * elements, and GetTokenIsolatedStorage reads them back by name. SetSetting writes
 * Setting/FileSort and GetSetting parses that value as an integer. UpdataSetting deletes the
 * setting file and then calls SetSetting.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System.IO.IsolatedStorage;
using FenbeTec.Model;
using System.Windows;

namespace FenbeTec
{
    public class IsolatedStorageManage
    {

        /// <summary>
        /// 是否登入
        /// </summary>
        /// <param name="key">檔案名稱</param>
        public void SetIsLoginFlag(string key)
        {
            // Creates an empty marker file under a fixed name. Only its presence is ever checked,
            // never its content.
            using (IsolatedStorageFile settings = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The file is created only when it is absent, so repeated calls leave the existing
                // marker untouched.
                if (!settings.FileExists("userfalg"))
                {
                    // The stream is closed at once because the file stays empty.
                    FileStream fs = settings.CreateFile("userfalg");
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// 是否登入
        /// </summary>
        /// <param name="key">檔案名稱</param>
        public bool GetIsLoginFlag(string key)
        {
            // Stays false unless the marker file from SetIsLoginFlag exists.
            bool IsFlag = false;
            using (IsolatedStorageFile settings = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (settings.FileExists("userfalg"))
                {
                    IsFlag = true;
                }
            }
            return IsFlag;

        }

        /// <summary>
        /// 判斷帳號是否存在
        /// </summary>
        /// <param name="FileKey">檔案名稱</param>
        public bool ChkUserInfo(string FileKey)
        {
            using (IsolatedStorageFile settings = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Checks whether a file named FileKey exists in the store and never reads its
                // content.
                if (settings.FileExists(FileKey))
                {
                    settings.Dispose();
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// 取得個人資料
        /// </summary>
        /// <param name="FileKey">檔案名稱</param>
        public Token GetTokenIsolatedStorage(string FileKey)
        {
            // Any failure returns null instead of throwing. This covers a missing file, XML that
            // does not parse, and a missing element, because Element returns null and the
            // following .Value throws.
            try
            {
                Token p_Token = new Token();
                using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    IsolatedStorageFileStream userInfoFile;
                    // FileMode.Open throws when the file is missing, and the catch below turns
                    // that into a null result.
                    userInfoFile = myIsolatedStorage.OpenFile(FileKey, FileMode.Open, FileAccess.Read);
                    using (StreamReader userInfoReader = new StreamReader(userInfoFile))
                    {
                        XDocument doc = XDocument.Parse(userInfoReader.ReadToEnd());

                        XElement element = doc.Root;
                        // Element names are case-sensitive and must match the ones
                        // SetTokenIsolatedStorage writes, including the lowercase "searchserver".
                        p_Token.Id = element.Element("Id").Value;
                        p_Token.Password = element.Element("Password").Value;
                        p_Token.TokenString = element.Element("TokenString").Value;
                        p_Token.Inforelay = element.Element("Inforelay").Value;
                        p_Token.Webrelay = element.Element("Webrelay").Value;
                        p_Token.Searchserver = element.Element("searchserver").Value;
                        p_Token.Servicegateway = element.Element("Servicegateway").Value;
                        userInfoFile.Close();
                        userInfoReader.Close();
                    }


                }
                return p_Token;
            }
            catch (Exception)
            {

                return null;
            }
        }
        /// <summary>
        /// 儲存個人資料
        /// </summary>
        /// <param name="key">檔案名稱</param>
        /// <param name="p_Token">Token物件</param>
        public bool SetTokenIsolatedStorage(string key, Token p_Token)
        {
            // Returns false on any exception, so callers only learn that the write failed, not
            // why.
            try
            {
                using (IsolatedStorageFile userFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Create truncates an existing file, so a shorter token never leaves
                    // old bytes behind.
                    using (IsolatedStorageFileStream userInfoFile = new IsolatedStorageFileStream(key, FileMode.Create, userFile))
                    {

                        XmlWriterSettings xws = new XmlWriterSettings();
                        xws.Indent = true;

                        //寫檔xml
                        using (XmlWriter xw = XmlWriter.Create(userInfoFile, xws))
                        {

                            // The children are written in a different order than
                            // GetTokenIsolatedStorage reads them. This is harmless because reading
                            // looks each element up by name.
                            xw.WriteStartElement("UserInfo", "");
                            xw.WriteStartElement("Id", "");
                            xw.WriteString(p_Token.Id);
                            xw.WriteEndElement();

                            xw.WriteStartElement("Inforelay");
                            xw.WriteString(p_Token.Inforelay);
                            xw.WriteEndElement();

                            xw.WriteStartElement("Password");
                            xw.WriteString(p_Token.Password);
                            xw.WriteEndElement();

                            xw.WriteStartElement("TokenString");
                            xw.WriteString(p_Token.TokenString);
                            xw.WriteEndElement();

                            xw.WriteStartElement("Webrelay");
                            xw.WriteString(p_Token.Webrelay);
                            xw.WriteEndElement();

                            // This lowercase name is the one GetTokenIsolatedStorage looks up.
                            xw.WriteStartElement("searchserver");
                            xw.WriteString(p_Token.Searchserver);
                            xw.WriteEndElement();

                            xw.WriteStartElement("Servicegateway");
                            xw.WriteString(p_Token.Servicegateway);
                            xw.WriteEndElement();

                            xw.WriteEndElement();
                            xw.Flush();
                        }
                    }
                    // Reached only after the writer and the stream have been disposed, so true
                    // means the XML was fully written.
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// 取得編輯檔名
        /// </summary>
        public object GetIsolatedStorage(string key)
        {
            object value = null;
            return value;
        }


        /// <summary>
        /// 移除檔名
        /// </summary>
        public void RemoveIsolatedStorage(string key)
        {

        }

        /// <summary>
        /// 更新設定值
        /// </summary>
        public void UpdataSetting(string FileKey, string UpdataValue)
        {
            // The delete is needed because SetSetting opens with OpenOrCreate, which does not
            // truncate. Writing a shorter XML over a longer file would leave bytes from the old
            // content at the end.
            using (IsolatedStorageFile userFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (userFile.FileExists(FileKey))
                {
                    userFile.DeleteFile(FileKey);
                }
            }
            // SetSetting takes the value first and the file name second, the reverse of this
            // method's parameters.
            SetSetting(UpdataValue, FileKey);
        }
        /// <summary>
        /// 取得排序
        /// </summary>
        public int GetSetting(string FileKey)
        {
            // Nothing here is caught. A missing file, unparsable XML, a missing FileSort element
            // or a non-integer value all throw to the caller.
            string filesort = "";
            using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                IsolatedStorageFileStream filesortFile;
                filesortFile = myIsolatedStorage.OpenFile(FileKey, FileMode.Open, FileAccess.Read);
                using (StreamReader filesortReader = new StreamReader(filesortFile))
                {
                    XDocument doc = XDocument.Parse(filesortReader.ReadToEnd());

                    XElement element = doc.Root;
                    filesort = element.Element("FileSort").Value;
                    filesortFile.Close();
                    filesortReader.Close();
                }
            }
            // A stored "1", as written by NewEntry's constructor, returns 1.
            return int.Parse(filesort);
        }

        /// <summary>
        /// 儲存新的排序 
        /// </summary>
        public void SetSetting(string filesort, string FileKey)
        {
            // Every exception is swallowed, so a failed write is silent and the previous file
            // content, if any, stays.
            try
            {
                using (IsolatedStorageFile userFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // OpenOrCreate writes from the start of an existing file without shortening
                    // it. Use UpdataSetting when the old content must go.
                    using (IsolatedStorageFileStream fileSortFile = new IsolatedStorageFileStream(FileKey, FileMode.OpenOrCreate, userFile))
                    {

                        XmlWriterSettings xws = new XmlWriterSettings();
                        xws.Indent = true;
                        using (XmlWriter xw = XmlWriter.Create(fileSortFile, xws))
                        {
                            // This Setting/FileSort structure is what GetSetting reads.
                            xw.WriteStartElement("Setting", "");
                            xw.WriteStartElement("FileSort", "");
                            xw.WriteString(filesort);
                            xw.WriteEndElement();
                            xw.WriteEndElement();
                            xw.Flush();
                            xw.Close();
                        }
                        fileSortFile.Close();
                    }
                    userFile.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
