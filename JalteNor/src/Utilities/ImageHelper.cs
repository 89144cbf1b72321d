/*
 * Converts an image file to a Base64 string after re-encoding it as GIF, PNG or JPEG according to
 * its file extension; any failure yields an empty string.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace JalteNor.Utilities
{
    class ImageHelper
    {
        public static string ImgToBase64String(string imgpath)
        {
            try
            {
                using Bitmap bmp = new Bitmap(imgpath);

                MemoryStream ms = new MemoryStream();

                // The extension runs from the last dot, so "a.b.PNG" gives ".png", and a path with
                // no dot makes Substring throw and the method return "". Anything other than gif
                // or png, such as .bmp, is re-encoded as JPEG, so the result is not the file's
                // original bytes.
                string extension = imgpath.Substring(imgpath.LastIndexOf('.'), imgpath.Length - imgpath.LastIndexOf('.')).ToLower();
                if (extension.IndexOf("gif") > -1)
                {
                    bmp.Save(ms, ImageFormat.Gif);
                }
                else if (extension.IndexOf("png") > -1)
                {
                    bmp.Save(ms, ImageFormat.Png);
                }
                else
                {
                    bmp.Save(ms, ImageFormat.Jpeg);
                }

                // The stream is rewound before Read because Save leaves the position at the end.
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(arr);
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }
}
