/*
 * Lists the result codes as an enum with explicit integer values, so each code keeps its number
 * however members are reordered. Zero means success, and the nonzero codes are grouped by range:
 * the 8010s cover license checks, the 8020s the input PDF, 8031 to 8048 work files and output,
 * 8060 to 8077 printer and option errors, and 9000 stands alone for a failure inside the interface
 * layer. Some numbers inside the ranges, such as 8015, 8044 and 8045, have no member.
 */
namespace MiroRex
{
    public enum ErrorCode
    {
        /// <summary>
        /// As the zero value, this is also what default(ErrorCode) and an unset ErrorCode field
        /// hold.
        /// </summary>
        IferrNone = 0,
        IferrInvalidlicense = 8010,
        IferrInvalidlicenseFormat = 8011,
        IferrExpirelicense = 8012,
        IferrEnvironmentValue = 8013,
        IferrMaintenanceLimit = 8014,
        IferrOtherPlatformLicense = 8016,
        iferrOtherVersionLicense = 8017,

        /* PDF関連 */
        IferrPdfInputFailed = 8020, /* PDF入力ファイルのオープン/PDFのロードに失敗 */
        IferrPdfInvalidPassw = 8021, /* 入力PDFファイルのパスワードが不正 */
        IferrPdfCannotCopy = 8022, /* 入力PDFファイルに内容のコピーが許可されていない */
        IferrPdfInvalidSign = 8023, /* 入力PDFファイルが不正な署名付き */
        IferrPdfPermissionFailed = 8024, /* 入力PDFファイルのオープンパラメータが不正 */
        IferrPdfCannotTrimming = 8025, /* 入力PDFファイルの矩形座標が取得できない */
        IferrTrimmingNotAllowed = 8026, /* 入力PDFファイルのページがトリム不可状態 */

        IferrWorkfileNotOpenW = 8031, /* 出力時ワーク開放失敗 */
        IferrWorkfileNotOpenR = 8032, /* 入力時ワーク開放失敗 */

        /* 出力PDFファイル関連 */
        IferrOutputPathNotexist = 8033, /* 出力PDFパスが存在しない */
        IferrOutputPathAccessdenied = 8034, /* 出力PDFパスアクセス禁止 */
        IferrOutputNotenoughmemory = 8035, /* メモリ不足 */
        IferrOutputNotenoughresource = 8036, /* ファイルリソース不足 */
        IferrOutputDiskProtected = 8037, /* 出力ディスクが書込み禁止 */
        IferrOutputDiskCannotwrite = 8038, /* ディスクへの書込み失敗 */
        IferrOutputDiskWritefull = 8039, /* 出力ディスク容量を超過 */

        IferrOutputFailed = 8040, /* 処理中にエラーが発生 */
        IferrOutputErrfonts = 8041, /* フォントのWidth情報取得に失敗 */
        IferrOutputColumover = 8042, /* 列数が閾値(1024)を超過 */
        IferrOutputRowover = 8043, /* 行数が閾値(65535)を超過 */
        IferrOutputLockviolation = 8046, /* ファイルが排他アクセス中 */
        IferrOutputFileAccessdenied = 8047, /* 出力PDFアクセス禁止 */
        IferrOutputInvalidFileName = 8048, /* 出力するファイル名が不正*/

        IferrBadprnname = 8060, /* Badprncネーム指定 */

        /* オプション関連 */
        IferrOptInputFailed = 8070, /* オプションファイル読込み */
        IferrIllegalPageno = 8071, /* 不正ページ番号 */
        IferrConvertingProcessFailed = 8072, /* 矩形を文字列に変換エラー */
        IferrOptInputOpenFailed = 8073, /* オプションファイルオープンエラー */
        IferrInvalidPrintername = 8074, /* プリンタが無い */
        IferrModifyNotAllowed = 8075, /* 編集が出来ない（権限不正、印刷権限なし） */
        IferrInvalidPassword = 8076, /* パスワード不正 */
        IferrOptionValue = 8077, /* 不正オプション指定時 */

        /// <summary>
        /// A cast from any other integer also yields an ErrorCode without throwing, so a value
        /// outside this list can still reach callers.
        /// </summary>
        IferrErrInterface = 9000, /* TblPDFtoExcelInterfaceで処理中にエラー */
    }
}
