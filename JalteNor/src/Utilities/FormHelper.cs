/*
 * Provides WinForms helpers that read typed values out of TextBoxes, validate required and
 * formatted input, and show warning, success and confirmation message boxes. The three GetValue
 * overloads chain down to one reflective TryParse call, and the shorter ones supply a failure
 * action that focuses the box and explains the error. Validation methods show their message before
 * returning false, so callers only need to stop on false. The Top variants pass DefaultDesktopOnly
 * so the box appears on the active desktop rather than tied to a form.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace JalteNor.Utilities
{
    /// <summary>
    /// Form工具类
    /// </summary>
    public static class FormHelper
    {
        #region 将控件中的值转换成相应的类型
        /// <summary>
        /// 将控件中的值转换成相应的类型
        /// </summary>
        /// <typeparam name="TResult">转换成的类型</typeparam>
        /// <param name="textBox">文本控件</param>
        /// <param name="failed">转换失败,执行的动作</param>
        /// <returns>返回相应的值</returns>
        public static TResult GetValue<TResult>(this TextBox textBox, Action<TextBox> failed) where TResult : struct
        {
            // TResult must declare a public static TryParse(string, out TResult), as int, decimal
            // and DateTime do; the out parameter is matched with MakeByRefType.
            Type type = typeof(TResult);
            MethodInfo method = type.GetMethod("TryParse", new Type[] { typeof(string), type.MakeByRefType() });
            // Invoke writes the out value back into the argument array, so after a successful call
            // array[1] holds the parsed value, e.g. "42" with int gives 42.
            object[] array = new object[] { textBox.Text, default(TResult) };
            // On failure the callback runs first and InvalidCastException is thrown afterwards, so
            // callers need a catch even when the callback has already informed the user.
            if (!(bool)method.Invoke(null, array))
            {
                failed(textBox);
                throw new InvalidCastException("输入值格式不正确，请检查输入值。");
            }
            return (TResult)array[1];
        }
        #endregion

        #region 将控件中的值转换成相应的类型
        /// <summary>
        /// 将控件中的值转换成相应的类型
        /// </summary>
        /// <typeparam name="TResult">转换成的类型</typeparam>
        /// <param name="textBox">文本控件</param>
        /// <param name="isShowError">是否显示异常提示</param>
        /// <returns>返回相应的值</returns>
        public static TResult GetValue<TResult>(this TextBox textBox, bool isShowError) where TResult : struct
        {
            return GetValue<TResult>(textBox, p =>
            {
                // With isShowError false nothing is shown, but the InvalidCastException from the
                // inner overload is still thrown.
                if (isShowError)
                {
                    p.Focus();
                    p.SelectAll();
                    MessageBox.Show("输入值格式不正确，请重新输入！", "提示--值类型：" + typeof(TResult).Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            );
        }
        #endregion

        #region 获取TextBox中的值（扩展方法）
        /// <summary>
        /// 获取TextBox中的值（扩展方法）
        /// </summary>
        /// <typeparam name="TResult">转换成的值</typeparam>
        /// <param name="textBox"></param>
        /// <returns></returns>
        public static TResult GetValue<TResult>(this TextBox textBox) where TResult : struct
        {
            // Always shows the error dialog and focuses the box before the exception propagates.
            return GetValue<TResult>(textBox, true);
        }
        #endregion

        #region 验证值(若验证不通过返回false)
        /// <summary>
        /// 验证TextBox文本输入值
        /// </summary>
        /// <param name="textBox">TextBox文本控件的全名</param>
        /// <param name="_ValidateType">验证类型</param>
        /// <param name="errorName">错误名称，若验证不通过则显示为：值类型xxx输入值格式不正确，请重新输入！</param>
        public static bool ValidateValue(TextBox textBox, ValidateHelper.enumValidateType _ValidateType, string errorName)
        {
            // The text is trimmed for both the empty check and the format check, so surrounding
            // whitespace is ignored and whitespace-only input counts as empty.
            if (string.IsNullOrEmpty(textBox.Text.Trim()))
            {
                MessageBox.Show("请输入" + errorName + "！", "提示：" + errorName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (!ValidateHelper.Validate(textBox.Text.Trim(), _ValidateType))
            {
                MessageBox.Show(errorName + "输入值格式不正确，请重新输入！", "提示--值类型：" + errorName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证TextBox文本输入值
        /// </summary>
        /// <param name="v">值</param>
        /// <param name="_ValidateType">验证类型</param>
        /// <param name="errorName">错误名称，若验证不通过则显示为：值类型xxx输入值格式不正确，请重新输入！</param>
        public static bool ValidateValue(string v, ValidateHelper.enumValidateType _ValidateType, string errorName)
        {

            // Unlike the TextBox overload this one does not trim, so whitespace-only input passes
            // the empty check and goes to ValidateHelper.Validate as is.
            if (string.IsNullOrEmpty(v))
            {
                MessageBox.Show("请输入" + errorName + "！", "提示：" + errorName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (!ValidateHelper.Validate(v, _ValidateType))
            {
                MessageBox.Show(errorName + "输入值格式不正确，请重新输入！", "提示：" + errorName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }


        /// <summary>
        /// 验证TextBox文本输入值 不能为空
        /// </summary>
        /// <param name="textBox">TextBox文本控件的全名</param>
        /// <param name="errorName">错误名称，若验证不通过则显示为：值类型xxx输入值格式不正确，请重新输入！</param>
        public static bool ValidateEmpty(TextBox textBox, string errorName)
        {
            // Whitespace-only text counts as empty because of the Trim.
            if (string.IsNullOrEmpty(textBox.Text.Trim()))
            {
                MessageBox.Show("请输入" + errorName + "！", "提示：" + errorName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证TextBox文本输入值 不能为空
        /// </summary>
        /// <param name="v">值</param>
        /// <param name="errorName">错误名称，若验证不通过则显示为：值类型xxx输入值格式不正确，请重新输入！</param>
        public static bool ValidateEmpty(string v, string errorName)
        {
            // Only null or "" count as empty here; whitespace is accepted.
            if (string.IsNullOrEmpty(v))
            {
                MessageBox.Show("请输入" + errorName + "！", "提示：" + errorName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        #endregion
        /// <summary>
        /// 显示提示信息（警告,MessageBox跟着主窗体）
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="errorName"></param>
        public static void ShowTopWarning(string msg, string errorName)
        {
            MessageBox.Show(msg, "提示：" + errorName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
        /// <summary>
        /// 显示提示信息（警告）
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="errorName"></param>
        public static void ShowWarning(string msg, string errorName)
        {
            MessageBox.Show(msg, "提示：" + errorName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        /// <summary>
        /// 显示提示信息（警告）
        /// </summary>
        /// <param name="msg_errorName">格式msg-errorName</param>
        public static void ShowWarning(string msg_errorName)
        {
            // The text is split on '-': the first part is the message and the second the caption
            // suffix, so "Save failed-User" shows "Save failed" with caption 提示：User. Text after a
            // second dash is dropped, and text without a dash throws IndexOutOfRangeException.
            string msg = msg_errorName.Split('-')[0].ToString();
            string errorName = msg_errorName.Split('-')[1].ToString();
            MessageBox.Show(msg, "提示：" + errorName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// 显示提示信息（成功,MessageBox跟着主窗体）
        /// </summary>
        /// <param name="msg_successName">格式msg-successName</param>
        public static void ShowTopSuccess(string msg_successName)
        {
            // Uses the same msg-name split as ShowWarning, shown with the information icon on the
            // active desktop.
            string msg = msg_successName.Split('-')[0].ToString();
            string successName = msg_successName.Split('-')[1].ToString();
            MessageBox.Show(msg, "提示：" + successName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }


        /// <summary>
        /// 显示提示信息（成功）
        /// </summary>
        /// <param name="msg_successName">格式msg-successName</param>
        public static void ShowSuccess(string msg_successName)
        {
            // Same split rules as above: a missing dash throws IndexOutOfRangeException.
            string msg = msg_successName.Split('-')[0].ToString();
            string successName = msg_successName.Split('-')[1].ToString();
            MessageBox.Show(msg, "提示：" + successName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 显示提示信息是或否（MessageBox跟着主窗体）
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="confirmName"></param>
        /// <returns></returns>
        public static bool ShowTopConfirm(string msg, string confirmName)
        {
            // Returns true only when the user picks Yes.
            if (MessageBox.Show(msg, "提示：" + confirmName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Yes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 显示提示信息是或否
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="confirmName"></param>
        /// <returns></returns>
        public static bool ShowConfirm(string msg, string confirmName)
        {
            // Same as ShowTopConfirm but without the desktop-only option.
            if (MessageBox.Show(msg, "提示：" + confirmName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
