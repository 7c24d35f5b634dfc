/*
 * Names the integer results of loading a license: zero is legal, and one to six each mark an
 * invalid, limited, expired, evaluation or mismatched state.
 */
using System;

namespace MiroRex
{
    internal static class LoadLicenseReturns
    {
        public const Int32 LicenseLegal = 0;
        public const Int32 LicenseInvalid = 1;
        public const Int32 LicenseMaintenanceLimit = 2;
        public const Int32 LicenseExpire = 3;
        public const Int32 LicenseEvaluation = 4;
        public const Int32 LicenseOtherPlatform = 5;
        public const Int32 LicenseOtherVersion = 6;
    }
}
