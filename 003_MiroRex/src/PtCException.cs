/*
 * Exception that carries an ErrorCode and a message built by ErrMessage from that code and
 * optional extra text. It holds IferrNone and an empty message until SetError is called, so
 * callers set it before throwing.
 */
using System;

namespace MiroRex
{
    /// <summary>
    /// 変換処理のエラー。エラーコードと、ErrMessageから作ったメッセージを持つ。
    /// </summary>
    public class PtCException : Exception
    {
        private ErrorCode errorCode = ErrorCode.IferrNone;
        private string errorMessage = "";

        public void SetError(ErrorCode errCode)
        {
            SetError(errCode, null);
        }

        public void SetError(ErrorCode errCode, string? addMessage)
        {
            errorCode = errCode;
            errorMessage = new ErrMessage().CodeToMessage(errCode, addMessage);
        }

        public int GetErrorCode()
        {
            return (int)errorCode;
        }

        public string GetErrorMessage()
        {
            return errorMessage;
        }
    }
}
