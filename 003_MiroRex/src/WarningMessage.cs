/*
 * Carries one ErrorCode with its message text, exposed as an int and a string.
 */
namespace MiroRex
{
    public class WarningMessage
    {
        public int GetErrorCode()
        {
            return (int)ErrCode;
        }
        public string GetErrorMessage()
        {
            return ErrMessage;
        }

        public ErrorCode ErrCode { get; set; }
        public string? ErrMessage { get; set; }
    }
}
