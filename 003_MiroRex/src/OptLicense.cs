/*
 * Each option is a distinct power of two, so options combine with bitwise OR and are tested with
 * AND.
 */
namespace MiroRex
{
    public enum OptLicense
    {
        TypeXlsx = 1,
        CancelPassword = 16,
        IgnoreCopy = 32,
        NoIndent = 64,
        NoImage = 128,
        NoChangeMinLine = 256, /* 最小線を変更しない */
        ChangeWhiteChar = 512, /* 白色文字の変更を行う(行がブロック化している場合を除く) */
        ClippingText = 1024, /* 矩形外テキストを除く */
    }
}
