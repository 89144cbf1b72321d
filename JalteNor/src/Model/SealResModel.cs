/*
 * Generic response wrapper with code, data and message; unlike RetEntity, code has no default and
 * starts null.
 */
using System;

namespace JalteNor.Model
{
    public class SealResModel<T>
    {
        public String code { get; set; }
        public T data { get; set; }
        public String message { get; set; }
    }
}
