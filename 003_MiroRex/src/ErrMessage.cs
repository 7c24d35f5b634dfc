/*
 * Maps each ErrorCode to a fixed Japanese message and builds the text shown to the user.
 * CodeToMessage looks the code up in ErrorMessageDictionary and can add a second line of detail.
 * The table is created anew for each ErrMessage instance and is public, so callers can change it.
 * Any code looked up must have an entry here.
 */
using System.Collections.Generic;

namespace MiroRex
{
    public class ErrMessage
    {
        /// <summary>
        /// Some codes share the same text: IferrPdfCannotCopy and IferrPdfPermissionFailed map to
        /// the same message. IferrNone maps to an empty string.
        /// </summary>
        public Dictionary<ErrorCode, string> ErrorMessageDictionary = new Dictionary<ErrorCode, string>
        {
            { ErrorCode.IferrNone, "" },
            { ErrorCode.IferrInvalidlicense, "ライセンスが見つからないか不正です。" },
            { ErrorCode.IferrInvalidlicenseFormat, "ライセンスで出力先形式への変換が許可されていません。" },
            { ErrorCode.IferrExpirelicense, "ライセンスの有効期限が切れています。" },
            { ErrorCode.IferrEnvironmentValue, "環境変数 TBL10_HOME が設定されていません。" },
            { ErrorCode.IferrMaintenanceLimit, "ライセンスの保守期限以降に公開されたバージョンは使用できません。" },
            { ErrorCode.IferrOtherPlatformLicense, "他のプラットフォームのライセンスです。" },
            { ErrorCode.iferrOtherVersionLicense, "他のバージョンのライセンスです。" },
            { ErrorCode.IferrPdfInputFailed, "PDFファイルが開けません。" },
            { ErrorCode.IferrPdfInvalidPassw, "PDFファイルが開けません（正しいパスワードが必要です。）" },
            { ErrorCode.IferrPdfCannotCopy, "PDFの設定で内容のコピーが許可されていません。(権限パスワードが必要です。)" },
            { ErrorCode.IferrPdfInvalidSign, "署名付きPDFファイルは変換できません。" },
            { ErrorCode.IferrPdfPermissionFailed, "PDFの設定で内容のコピーが許可されていません。(権限パスワードが必要です。)" },
            { ErrorCode.IferrPdfCannotTrimming, "PDFの設定で内容のコピーが許可されていない場合はトリミング機能は使えません。既定値で変換します。" },
            { ErrorCode.IferrTrimmingNotAllowed, "PDFの設定で変更が許可されていない場合はトリミング機能は使えません。既定値で変換します。" },
            { ErrorCode.IferrWorkfileNotOpenW, "PDFから中間形式へ書き出せません" },
            { ErrorCode.IferrWorkfileNotOpenR, "中間形式から変換先へ書き出せません。" },
            { ErrorCode.IferrOutputPathNotexist, "出力先パスが指定されていないか、存在しないフォルダが指定されました。" },
            { ErrorCode.IferrOutputPathAccessdenied, "出力先パスに書き込み許可のされていないフォルダが指定されました。" },
            { ErrorCode.IferrOutputNotenoughmemory, "メモリ不足のため処理を完了できません。" },
            { ErrorCode.IferrOutputNotenoughresource, "リソース不足のため別のファイルを開けません。" },
            { ErrorCode.IferrOutputDiskProtected, "ディスクは書き込み禁止になっています。" },
            { ErrorCode.IferrOutputDiskCannotwrite, "書き込み処理中にディスクエラーが発生しました。" },
            { ErrorCode.IferrOutputDiskWritefull, "ディスク領域不足のため処理を完了できません。" },
            { ErrorCode.IferrOutputFailed, "Excelファイルへ書き出せません。" },
            { ErrorCode.IferrOutputErrfonts, "フォントの初期化でエラーが発生しました。" },
            { ErrorCode.IferrOutputColumover, "列数をオーバーしたデータを切り捨てました。" },
            { ErrorCode.IferrOutputRowover, "行数をオーバーしたデータを切り捨てました。" },
            { ErrorCode.IferrOutputLockviolation, "ファイルがロックされているためアクセスできません。" },
            { ErrorCode.IferrOutputFileAccessdenied, "上書き許可のされていないファイルが指定されました。" },
            { ErrorCode.IferrOutputInvalidFileName, "出力先ファイル名称が不正です。" },
            { ErrorCode.IferrBadprnname, "出力先フォーマットの指定が正しくありません。" },
            { ErrorCode.IferrOptInputFailed, "変換条件設定ファイルの読み込みでエラーが発生しました。" },
            { ErrorCode.IferrIllegalPageno, "ページ範囲の設定が正しくありません。既定値で変換します。" },
            { ErrorCode.IferrConvertingProcessFailed, "変換プロセス起動時にエラーが発生しました。" },
            { ErrorCode.IferrOptInputOpenFailed, "変換条件設定ファイルが開けません。" },
            { ErrorCode.IferrInvalidPrintername, "出力先形式の値に誤りがあります。" },
            { ErrorCode.IferrModifyNotAllowed, "PDFの設定で編集が許可されていません。既定値で変換します。" },
            { ErrorCode.IferrInvalidPassword, "指定されたパスワードは無効です。" },
            { ErrorCode.IferrOptionValue, "オプションの指定に誤りがあります。" },   
            { ErrorCode.IferrErrInterface, "原因不明なエラーが発生しました。処理を中断します。" }

        };

        /// <summary>
        /// The result is the table text, then a newline and addMessage when addMessage is not null.
        /// For example, IferrPdfInputFailed with "a.pdf" gives the PDF-open message, "\n", then
        /// "a.pdf". IferrNone with "x" gives just "\nx".
        /// </summary>
        public string CodeToMessage(ErrorCode errCode, string? addMessage)
        {
            // The Dictionary indexer throws KeyNotFoundException when errCode has no entry, so a
            // new ErrorCode value needs a row in the table above.
            string message = ErrorMessageDictionary[errCode];
            if (addMessage is not null)
            {
                message += "\n"+addMessage;
            }
            return message;
        }
    }
}
