/*
 * Checks an 18-character resident ID number in three steps: its shape by regular expression,
 * characters 6 to 13 as a real yyyyMMdd birth date, and the last character against a weighted
 * checksum of the first 17 digits.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace JalteNor.Utilities
{
    /// <summary>
    /// 身份证号码校验
    /// </summary>
    public class IDCardValidation
    {
        /// <summary>
        /// 18位居民身份证号码校验：17位数字加校验位（数字或X），出生日期有效，校验位正确
        /// </summary>
        /// <param name="idNumber"></param>
        /// <returns></returns>
        public static bool CheckIDCard(string idNumber)
        {
            if (string.IsNullOrEmpty(idNumber) || !Regex.IsMatch(idNumber, @"^\d{17}[\dXx]$"))
            {
                return false;
            }
            DateTime birthday;
            // Substring(6, 8) takes the eight birth-date characters, and an impossible date such
            // as month 02, day 30 makes TryParseExact fail.
            if (!DateTime.TryParseExact(idNumber.Substring(6, 8), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday))
            {
                return false;
            }
            //加权因子与校验码
            int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
            string checkCodes = "10X98765432";
            int sum = 0;
            for (int i = 0; i < 17; i++)
            {
                sum += (idNumber[i] - '0') * weights[i];
            }
            // sum % 11 is 0 to 10, so it always indexes checkCodes; for example, remainder 2
            // expects 'X', and ToUpper lets a lowercase x pass.
            return char.ToUpper(idNumber[17]) == checkCodes[sum % 11];
        }
    }
}
