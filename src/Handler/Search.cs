/*
 * Holds one saved search; ToString joins the four fields as name, mark, srhopt, choice query
 * pairs, and null fields come out as empty text.
 */
namespace FenbeTec.Handler
{
    /// <summary>
    /// 儲存的搜尋條件，ToString()即儲存時的檔名(由SavedSearchEntity解析)
    /// </summary>
    public class Search
    {
        public string Srhopt { get; set; }
        public string Choice { get; set; }
        public string Name { get; set; }
        public string Mark { get; set; }

        public override string ToString()
        {
            return "name=" + Name + "&mark=" + Mark + "&srhopt=" + Srhopt + "&choice=" + Choice;
        }
    }
}
