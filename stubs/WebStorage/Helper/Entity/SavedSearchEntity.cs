// Part of the in-process stand-in for the WebStorage client library and its service:
// a saved search, read back from the text FenbeTec.Handler.Search.ToString() writes:
// "name=<keyword>&mark=<mark>&srhopt=<srhopt>&choice=<codes>", codes "1" pictures, "0" documents, "3" music, "2" video.
using System;
using System.Linq;

namespace Com.Webstorage.Api.Helper.Entity
{
    public class SavedSearchEntity
    {
        const string DocExt = " html htm xml xls ppt doc xlsx pptx docx odt ods odp pdf epub rtf txt";
        const string MusicExt = " mp3 aac";
        const string PicExt = " jpg gif png jpeg bmp";
        const string VideoExt = " avi mp4 mpeg mpg m4v mov mkv vob vcd svcd rm rmvb divx wmv 3gp 3gpp flv";

        /// <summary>Parses leniently: any text (also a fragment of the format) is accepted.</summary>
        public SavedSearchEntity(string s)
        {
            Name = "";
            string[] codes = new string[0];
            foreach (string part in (s ?? "").Split('&'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string key = part.Substring(0, eq).Trim(), value = part.Substring(eq + 1);
                if (key.Equals("name", StringComparison.OrdinalIgnoreCase)) Name = value;
                else if (key.Equals("choice", StringComparison.OrdinalIgnoreCase))
                    codes = value.Split(',').Select(c => c.Trim()).ToArray();
            }
            IsDoc = codes.Contains("0");
            IsPics = codes.Contains("1");
            IsVideo = codes.Contains("2");
            IsMusic = codes.Contains("3");
            Ext = (IsDoc ? DocExt : "") + (IsMusic ? MusicExt : "") + (IsPics ? PicExt : "") + (IsVideo ? VideoExt : "");
        }

        public string Name { get; private set; }
        public bool IsPics { get; private set; }
        public bool IsDoc { get; private set; }
        public bool IsMusic { get; private set; }
        public bool IsVideo { get; private set; }

        /// <summary>Space-separated extensions of the chosen kinds (doc, music, pic, video), or "".</summary>
        public string Ext { get; private set; }
    }
}
