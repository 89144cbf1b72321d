/*
 * Request shape for seal data: a user's identity, key and certificate fields plus a list of
 * SealInfoVo seal entries. Each entry holds a serial, name, image, extension, size, type and
 * description as strings.
 */
using System;
using System.Collections.Generic;

namespace JalteNor.Model
{
    public class SealReqModel
    {
        public String userName { get; set; }
        public String phone { get; set; }
        public String keySn { get; set; }
        public String userCode { get; set; }
        public String password { get; set; }
        public String certBase64 { get; set; }
        public String isVirtual { get; set; }
        /// <summary>
        /// seals has no initializer and is null until assigned; String in this file is the same
        /// type as string.
        /// </summary>
        public List<SealInfoVo> seals { get; set; }
    }
    public class SealInfoVo
    {
        public String signSn { get; set; }
        public String signName { get; set; }
        public String signImg { get; set; }
        public String signExt { get; set; }
        public String signWidth { get; set; }
        public String signHeight { get; set; }
        public String signType { get; set; }
        public String signDescription { get; set; }
    }
}
