/*
 * Gathers fixed name strings, one number, a schema namespace string and the relative path of the
 * schema file, all shared by the configuration reader. None of the members holds state, so each
 * returns the same value on every access.
 */
using System.IO;

namespace PrineFen.XmlModuleConfigurationsProvider
{
    public static class XmlConstants
    {
        /// <summary>
        /// Expression-bodied members like this one are evaluated at run time, while const members
        /// are copied into any calling assembly at build time, so changing a const value needs
        /// those assemblies rebuilt.
        /// </summary>
        public static string AccessMode => "AccessMode";
        public static string EquipmentName => "EquipmentName";
        public const string Name = "Name";
        public const string FirmWareVersions = "FirmWareVersions";
        public const string FirmWareVisibility = "FirmWareVisibility";
        public const string SplitColumnsView = "SplitColumnsView";
        public const string Tag = "Tag";
        public const string Description = "Description";
        public const string AdditionalInfo = "AdditionalInfo";
        public const string DataTypes = "DataTypes";
        public const string Model = "Model";
        public static string Interface => "Interface";
        public static string Address => "Address";
        public static string Value => "Value";
        /// <summary>
        /// The only numeric member; it returns 2 on every access and, as a property, is not a
        /// compile-time constant.
        /// </summary>
        public static int AddressMultiplicator => 2;
        public const string Icon = "Icon";
        public const string ModuleLayout = "ModuleLayout";
        public const string RequestTimeout = "RequestTimeout";
        public const string FirmWareTagName = "FirmWareTagName";
        public const string ModuleNumberTagName = "ModuleNumberTagName";
        public const string SavingGroups = "SavingGroups";
        public const string ReportLayout = "ReportLayout";
        public const string PropertyCategory = "PropertyCategory";
        public const string Item = "Item";
        public const string ParameterFormats = "ParameterFormats";
        public const string ParameterFormat = "ParameterFormat";
        public static string Offset => "Offset";
        public static string RefreshPeriod => "RefreshPeriod";
        public const string Title = "Title";
        public static string TestConnectionPeriod => "TestConnectionPeriod";
        public const string Signature = "Signature";
        public const string XsdSchemaUrl = "http://tempuri.org/PrineFen.xsd";

        /// <summary>
        /// Built once at type initialization with Path.Combine, which joins the folder and file
        /// name with the platform's directory separator; as a relative path it resolves against the
        /// process's current directory when passed to file APIs.
        /// </summary>
        public static readonly string XsdSchemaFilePath =
            Path.Combine("configs", "PrineFen.xsd");
    }
}
