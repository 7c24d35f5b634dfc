/*
 * Holds the compile-time string and integer constants shared across the program: lookup keys, temp
 * folder and file prefix names, product and version labels, padded label prefixes for printed
 * license details, and numeric release and version values. Because they are const, their values
 * are copied into the code that uses them when it is compiled.
 */
using System.IO;

namespace MiroRex
{
    static class Constants
    {
        /// <summary>
        /// Starts in lower case, so it reads as the end of a sentence whose start is added in front
        /// of it.
        /// </summary>
        public const string GalbevanError = "occurred during GALBEVAN process.";
        public const string Path = "Path";
        public const string HomePath = "TBL10_HOME";
        public const string FdbPath = "PDF2OOXML_FDB";
        public const string TempFolder = "tblpdftocells";
        public const string TmpPrefix = "Pdf2Xml";
        public const string ProductName = "Nordfeld PDFtoCells";
        public const string ProductName64 = "Nordfeld PDFtoCells(x64)";
        public const string ProductName86 = "Nordfeld PDFtoCells(x86)";
        public const string VersionNo = "V1.0.3";
        public const string ReleaseNo = "MR3";
        public const string FileVersion = "1,0,2023,08,18";
        public const string ExpireDate = "Expiration Date         : ";
        public const string SerialNo = "Serial                  : ";
        public const string CompanyName = "Company                 : ";
        public const string SectionName = "Section                 : ";
        public const string UserName = "User                    : ";
        public const string MaintenanceLimit = "Maintenance Limit       : ";
        public const string AddStringXlsx = "\n -p @XLSX が指定可能です。";
        public const string AddStringEvaluation = "(Evaluation)";
        public const string CopyRight = "Copyright (c) 2021-2023 Nordfeld Software, Inc.";
        public const string FormatTypeXlsx = "@XLSX";
        /// <summary>
        /// These three values equal the last three comma-separated fields of FileVersion, so they
        /// must be changed together.
        /// </summary>
        public const int ReleaseYear = 2023;
        public const int ReleaseMonth = 8;
        public const int ReleaseDay = 18;

        public const string LicenseFile = "TblAHPDFtoCells.lic";
        public const string ProductType = "TBL";
        /// <summary>
        /// These equal the first two numbers in VersionNo and FileVersion.
        /// </summary>
        public const int MajorVersion = 1;
        public const int MinorVersion = 0;
        public const int Usableperiod = 30;
    }
}
