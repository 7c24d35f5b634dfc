/*
 * Gathers release numbers, path and temporary-file names, and license display labels as public
 * mutable fields, and each new instance starts with the same fixed values.
 */
namespace MiroRex
{
    public class VersionResource
    {
        public string ReleaseNo = "MR1";
        /// <summary>
        /// The five comma-separated parts repeat MajorVersion, MinorVersion, ReleaseYear,
        /// ReleaseMonth and ReleaseDay, so a change to one must be made in both places.
        /// </summary>
        public string FileVersion = "1,1,2024,12,05";
        public int ReleaseYear = 2024;
        public int ReleaseMonth = 12;
        public int ReleaseDay = 5;

        public string HomePath = "TBL11_HOME";
        public string VersionNo = "V1.1.1";
        public int MajorVersion = 1;
        public int MinorVersion = 1;
        public int Usableperiod = 1;
        public string FdbPath = "PDF2OOXML_FDB";
        public string GalbevanError = "occurred during GALBEVAN process.";
        public string Path = "Path";
        public string TempFolder = "tblpdftocells";
        public string TmpPrefix = "Pdf2Xml";

        public string ProductName = "AH PDFtoCells";
        public string ProductName64 = "AH PDFtoCells(x64)";
        public string ProductName86 = "AH PDFtoCells(x86)";
        /// <summary>
        /// These labels are space-padded to one width so the values printed after them line up in a
        /// column.
        /// </summary>
        public string ExpireDate = "Expiration Date         : ";
        public string SerialNo = "Serial                  : ";
        public string CompanyName = "Company                 : ";
        public string SectionName = "Section                 : ";
        public string UserName = "User                    : ";
        public string MaintenanceLimit = "Maintenance Limit       : ";
        /// <summary>
        /// The option named here is the same text as FormatTypeXlsx.
        /// </summary>
        public string AddStringXlsx = "\n -p @XLSX が指定可能です。";
        public string AddStringEvaluation = "(Evaluation)";
        public string FormatTypeXlsx = "@XLSX";
        public string LicenseFile = "TblAHPDFtoCells.lic";
        public string ProductType = "TBL";
        public string CopyRight = "Copyright (c) 2021-2024 Sample Works Ltd.";
    }

}
