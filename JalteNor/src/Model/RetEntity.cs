/*
 * Generic result wrapper; code starts as the string "500" and data as default(T), so an untouched
 * instance reads as that code.
 */
namespace JalteNor.Model
{
    public class RetEntity<T>
    {
        public string code { get; set; } = "500";
        public T data { get; set; }
        public string msg { get; set; }
    }
}
