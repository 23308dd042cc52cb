/*
 * Pairs a report type with the GUID string from the assembly's GuidAttribute.
 */
using System.Reflection;

namespace Rennovel.Gescom.RenriBex.Classes
{
    internal class ReportEnumTag
    {
        #region Fields 

        private string _extensionGuid;
        private Enums.EReportTypeExtension _reportType;

        #endregion

        #region Constructors

        public ReportEnumTag(Enums.EReportTypeExtension reportType)
        {
            _reportType = reportType;
            // GetType() resolves to the runtime type, so this reads the attribute of the assembly
            // defining that type; without the attribute GetCustomAttribute returns null and
            // reading Value throws.
            _extensionGuid = GetType().Assembly.GetCustomAttribute<System.Runtime.InteropServices.GuidAttribute>().Value;
        }

        #endregion

        #region Properties

        public string ExtensionGuid { get { return _extensionGuid; } }
        /// <summary>
        /// Only the report type can change after construction.
        /// </summary>
        public Enums.EReportTypeExtension ReportType { get { return _reportType; } set { _reportType = value; } }

        #endregion
    }
}
