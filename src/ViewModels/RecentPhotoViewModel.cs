/*
 * Exposes SearchViewModel's LoadDataFile under the name LoadData and returns its result unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace FenbeTec
{
    /// <summary>
    /// 最近照片，與搜尋結果的檔案相同
    /// </summary>
    public class RecentPhotoViewModel : SearchViewModel
    {
        public IEnumerable LoadData(IEnumerable<XElement> syncdata)
        {
            return LoadDataFile(syncdata);
        }
    }
}
