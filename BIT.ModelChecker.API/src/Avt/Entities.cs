namespace JALRANIX.BIT.ModelChecker.API.Avt
{
    #region Enums
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ReportCheckType
    {
        [System.Runtime.Serialization.EnumMember(Value = "Custom")]
        Custom = 0,
        [System.Runtime.Serialization.EnumMember(Value = "FileSize")]
        FileSize = 1,
        [System.Runtime.Serialization.EnumMember(Value = "UnusedElements")]
        UnusedElements = 2,
        [System.Runtime.Serialization.EnumMember(Value = "AreaSpaceSchemes")]
        AreaSpaceSchemes = 3,
        [System.Runtime.Serialization.EnumMember(Value = "VolumeComputations")]
        VolumeComputations = 4,
        [System.Runtime.Serialization.EnumMember(Value = "LineStyles")]
        LineStyles = 5,
        [System.Runtime.Serialization.EnumMember(Value = "ObjectStyles")]
        ObjectStyles = 6,
        [System.Runtime.Serialization.EnumMember(Value = "ProjectInformation")]
        ProjectInformation = 7,
        [System.Runtime.Serialization.EnumMember(Value = "WarningCount")]
        WarningCount = 8,
        [System.Runtime.Serialization.EnumMember(Value = "DesignOptions")]
        DesignOptions = 9,
        [System.Runtime.Serialization.EnumMember(Value = "RasterImages")]
        RasterImages = 10,
        [System.Runtime.Serialization.EnumMember(Value = "ViewsNotOnSheets")]
        ViewsNotOnSheets = 11,
        [System.Runtime.Serialization.EnumMember(Value = "ViewsWithHiddenElements")]
        ViewsWithHiddenElements = 12,
        [System.Runtime.Serialization.EnumMember(Value = "Worksets")]
        Worksets = 13,
        [System.Runtime.Serialization.EnumMember(Value = "WorksetPlacement")]
        WorksetPlacement = 14,
        [System.Runtime.Serialization.EnumMember(Value = "FileName")]
        FileName = 15,
        [System.Runtime.Serialization.EnumMember(Value = "LinkedCad")]
        LinkedCad = 16,
        [System.Runtime.Serialization.EnumMember(Value = "PinnedLinks")]
        PinnedLinks = 17,
        [System.Runtime.Serialization.EnumMember(Value = "LinkMethod")]
        LinkMethod = 18,
        [System.Runtime.Serialization.EnumMember(Value = "BrowserOrganization")]
        BrowserOrganization = 19,
        [System.Runtime.Serialization.EnumMember(Value = "PhaseElements")]
        PhaseElements = 20,
        [System.Runtime.Serialization.EnumMember(Value = "Keynotes")]
        Keynotes = 21,
        [System.Runtime.Serialization.EnumMember(Value = "Legends")]
        Legends = 22,
        [System.Runtime.Serialization.EnumMember(Value = "RevitVersion")]
        RevitVersion = 23,
        [System.Runtime.Serialization.EnumMember(Value = "SharedParametersFile")]
        SharedParametersFile = 24,
        [System.Runtime.Serialization.EnumMember(Value = "ProjectCoordinates")]
        ProjectCoordinates = 25,
        [System.Runtime.Serialization.EnumMember(Value = "ImportedSkp")]
        ImportedSkp = 26,
        [System.Runtime.Serialization.EnumMember(Value = "TenLargestFamilies")]
        TenLargestFamilies = 27,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ReportCheckResultType
    {
        [System.Runtime.Serialization.EnumMember(Value = "NotRun")]
        NotRun = 0,
        [System.Runtime.Serialization.EnumMember(Value = "Error")]
        Error = 1,
        [System.Runtime.Serialization.EnumMember(Value = "Fail")]
        Fail = 2,
        [System.Runtime.Serialization.EnumMember(Value = "Pass")]
        Pass = 3,
        [System.Runtime.Serialization.EnumMember(Value = "Report")]
        Report = 4,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum WebhookEvent
    {
        [System.Runtime.Serialization.EnumMember(Value = "VersionAdded")]
        VersionAdded = 0,
        [System.Runtime.Serialization.EnumMember(Value = "VersionModified")]
        VersionModified = 1,
        [System.Runtime.Serialization.EnumMember(Value = "VersionDeleted")]
        VersionDeleted = 2,
        [System.Runtime.Serialization.EnumMember(Value = "VersionMoved")]
        VersionMoved = 3,
        [System.Runtime.Serialization.EnumMember(Value = "VersionCopied")]
        VersionCopied = 4,
        [System.Runtime.Serialization.EnumMember(Value = "FolderAdded")]
        FolderAdded = 5,
        [System.Runtime.Serialization.EnumMember(Value = "FolderModified")]
        FolderModified = 6,
        [System.Runtime.Serialization.EnumMember(Value = "FolderDeleted")]
        FolderDeleted = 7,
        [System.Runtime.Serialization.EnumMember(Value = "FolderMoved")]
        FolderMoved = 8,
        [System.Runtime.Serialization.EnumMember(Value = "FolderCopied")]
        FolderCopied = 9,
        [System.Runtime.Serialization.EnumMember(Value = "OperationStarted")]
        OperationStarted = 10,
        [System.Runtime.Serialization.EnumMember(Value = "OperationCompleted")]
        OperationCompleted = 11,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum WebhookAttributeType
    {
        [System.Runtime.Serialization.EnumMember(Value = "None")]
        None = 0,
        [System.Runtime.Serialization.EnumMember(Value = "String")]
        String = 1,
        [System.Runtime.Serialization.EnumMember(Value = "StringList")]
        StringList = 2,
        [System.Runtime.Serialization.EnumMember(Value = "Integer")]
        Integer = 3,
        [System.Runtime.Serialization.EnumMember(Value = "IntegerList")]
        IntegerList = 4,
        [System.Runtime.Serialization.EnumMember(Value = "Double")]
        Double = 5,
        [System.Runtime.Serialization.EnumMember(Value = "DoubleList")]
        DoubleList = 6,
        [System.Runtime.Serialization.EnumMember(Value = "Boolean")]
        Boolean = 7,
        [System.Runtime.Serialization.EnumMember(Value = "Nested")]
        Nested = 8,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.16.1.0 (NJsonSchema v10.7.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ProjectType
    {
        [System.Runtime.Serialization.EnumMember(Value = "Unknown")]
        Unknown = 0,
        [System.Runtime.Serialization.EnumMember(Value = "A360")]
        A360 = 1,
        [System.Runtime.Serialization.EnumMember(Value = "B360Team")]
        B360Team = 2,
        [System.Runtime.Serialization.EnumMember(Value = "B360Docs")]
        B360Docs = 3,
        [System.Runtime.Serialization.EnumMember(Value = "ACC")]
        ACC = 4,
    }
    #endregion
}
