using System.Linq;

namespace JalteNor.Utilities
{
	/// <summary>
	/// 验证辅助类
	/// </summary>
	public static class ValidateHelper
	{
        /// <summary>
        /// Codes accepted by CheckSocialCreditCode without the checksum. They are compared after
        /// the input is upper-cased.
        /// </summary>
        static System.Collections.Generic.IList<string> _whiteList = new System.Collections.Generic.List<string>()
        {
            "91510100780134XXXX",
            "91350100M0000TXXXX",
            "91350100M0001TXXXX"
        };
		/// <summary>
		/// 检查字符串是否为指定类型
		/// </summary>
		/// <param name="_ValidateString">要检查的字符串</param>
		/// <param name="_ValidateType">字符串类型</param>
		/// <returns>TRUE则OK</returns>
		public static bool Validate(string _ValidateString, enumValidateType _ValidateType)
		{

			#region 防止注入
			// Only the local copy changes, so the caller's string is untouched. A null input
			// throws here.
			_ValidateString = _ValidateString.Replace("'", "‘");
			#endregion

			switch (_ValidateType)
			{
				case enumValidateType.Number:   				//数字
					if (System.Text.RegularExpressions.Regex.IsMatch(_ValidateString, @"^[0-9]+$"))
						return true;
					break;
				case enumValidateType.Phone:    				//电话号码
					if (System.Text.RegularExpressions.Regex.IsMatch(_ValidateString, @"^(\d{3,4}-)?\d{6,8}$"))
						return true;
					break;
				case enumValidateType.HandSet:  				//手机号码
					if (System.Text.RegularExpressions.Regex.IsMatch(_ValidateString, @"^(1)\d{10}$"))
						return true;
					break;
				case enumValidateType.IdCard:   				//身份证号码
					// Checks shape only: 17 digits, then a digit or an upper-case X. No checksum
					// is applied.
					if (System.Text.RegularExpressions.Regex.IsMatch(_ValidateString, @"^\d{17}(?:\d|X)$"))
						return true;
					break;
				case enumValidateType.Date:    //日期
					// Checks shape only; month and day ranges are not checked.
					if (System.Text.RegularExpressions.Regex.IsMatch(_ValidateString, @"^\d{4}-\d{1,2}-\d{1,2}$"))
						return true;
					break;
				case enumValidateType.Decimal:   				//浮点数
					if (System.Text.RegularExpressions.Regex.IsMatch(_ValidateString, @"^(0|\d+)(\.\d+)?$"))
						return true;
					break;
				case enumValidateType.PostMunber:   				//邮编
					if (System.Text.RegularExpressions.Regex.IsMatch(_ValidateString, @"^\d{6}$"))
						return true;
					break;
				case enumValidateType.EMail:   				//Email地址
					if (System.Text.RegularExpressions.Regex.IsMatch(_ValidateString, @"^[\w-]+(\.[\w-]+)*@[\w-]+(\.[\w-]+)+$"))
						return true;
					break;

				case enumValidateType.NegNumber: //数值
					if (System.Text.RegularExpressions.Regex.IsMatch(_ValidateString, @"^[1-9]\d*$|^\d+\.\d+$|^0$|^-\d+\.\d+$|^-[1-9]\d*$"))
						return true;
					break;
				case enumValidateType.Yzm6:    //6位纯数字
					if (System.Text.RegularExpressions.Regex.IsMatch(_ValidateString, @"^\d{6}$"))
						return true;
					break;
                case enumValidateType.SocialCreditCode: // 统一社会信用代码
                    // Checks the format only, through the regex; the checksum is in
                    // CheckSocialCreditCode.
                    if( IsNumAndEnCh(_ValidateString))
                        return true;
                    break;
			}

			return false;
		}

        /// <summary>
        /// 为数字或者英文字母
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool IsNumAndEnCh(string input)
        {
            // Either 18 characters from the upper-case set without I, O, S, V and Z, with digits
            // in places 3 to 8, or 15 digits not starting with 0.
            string regexStr = "^([0-9A-HJ-NPQRTUWXY]{2}\\d{6}[0-9A-HJ-NPQRTUWXY]{10}|[1-9]\\d{14})$";
            System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(regexStr);
            return rg.IsMatch(input);
        }

        /// <summary>
        /// 校验统一社会信用代码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static bool CheckSocialCreditCode(string code)
        {
            if (code == null || code.Length != 18) return false;
            code = code.ToUpper();
            if (_whiteList.Contains(code)) return true;
            var factor = new int[] {1,3,9,27,19,26,16,17,20,29,25,13,8,24,10,30,28 };
            string baseCode = "0123456789ABCDEFGHJKLMNPQRTUWXY";
            // Weights are 3^i mod 31, e.g. 3^4 = 81 and 81 mod 31 = 19. Each of the first 17
            // characters counts as its index in baseCode, and any other character counts as -1.
            int sum = factor.Select((p, i) => p * baseCode.IndexOf(code[i])).Sum();
            // The check index is (31 - sum mod 31) mod 31. A sum of 100 leaves 7, so n = 24 and
            // the last character must be 'Q'. A negative sum gives no index in baseCode.
            int n = sum % 31 == 0 ? 0 : 31 - sum % 31;
            return n < baseCode.Length && baseCode[n] == code.Last();
        }

		/// <summary>
		/// 验证类型
		/// </summary>
		public enum enumValidateType
		{
			/// <summary>
			/// 数字
			/// </summary>
			Number = 0,
			/// <summary>
			/// 电话
			/// </summary>
			Phone = 1,
			/// <summary>
			/// 手机
			/// </summary>
			HandSet = 2,
			/// <summary>
			/// 身份证
			/// </summary>
			IdCard = 3,
			/// <summary>
			/// 日期
			/// </summary>
			Date = 4,
			/// <summary>
			/// 浮点数
			/// </summary>
			Decimal = 5,
			/// <summary>
			/// 邮政编码
			/// </summary>
			PostMunber = 6,
			/// <summary>
			/// 邮箱
			/// </summary>
			EMail = 7,
			/// <summary>
			/// 数值
			/// </summary>
			NegNumber = 8,
			/// <summary>
			/// 6位纯数字
			/// </summary>
			Yzm6 = 9,
            /// <summary>
            /// 统一社会信任代码
            /// </summary>
            SocialCreditCode = 10,
        }
	}
}
