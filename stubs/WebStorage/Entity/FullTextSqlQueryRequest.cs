// Part of the in-process stand-in for the WebStorage client library and its service:
// the kinds of entry a search (sqlQuery) or a starred query (starQuery) asks for.
namespace Com.Webstorage.Api.Entity
{
    public class FullTextSqlQueryRequest
    {
        /// <summary>FOLDER: folders; FILE and POINT: files.</summary>
        public enum KIND { FOLDER, FILE, POINT }
    }

    public class FullTextSqlQueryStarRequest
    {
        public enum KIND { FOLDER, FILE }
    }
}
