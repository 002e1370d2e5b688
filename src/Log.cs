using System.Linq;
using SQLite;

namespace Rendator
{
    public class Log
    {
        public Log()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string ClassName { get; set; }

        public string Method { get; set; }

        public string JsonResponse { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

        public string CreatedAtUtc { get; set; }

        /// <summary>
        /// Column order is Id, ClassName, Method, JsonResponse, ErrorMessage, ErrorCode,
        /// CreatedAtUtc. A field holding a comma, quote or line break is quoted, with its quotes
        /// doubled; null fields come out as empty columns.
        /// </summary>
        public string GetCSVString()
        {
            string[] arr = new string[] {
                this.Id.ToString(), this.ClassName, this.Method, this.JsonResponse,
                this.ErrorMessage, this.ErrorCode.ToString(), this.CreatedAtUtc,
            };

            return string.Join(",", arr.Select(field => field != null && field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + field.Replace("\"", "\"\"") + "\"" : field));
        }
    }
}
