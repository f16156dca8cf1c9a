namespace JALRANIX.BIT.Common.API.Localization {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class CommonResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CommonResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JALRANIX.BIT.Common.API.Localization.CommonResources", typeof(CommonResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIT.
        /// </summary>
        public static string Application_Title_BIT {
            get {
                return ResourceManager.GetString("Application_Title_BIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COBie Extension.
        /// </summary>
        public static string Application_Title_CE_Short {
            get {
                return ResourceManager.GetString("Application_Title_CE_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Classification Manager.
        /// </summary>
        public static string Application_Title_CM_Short {
            get {
                return ResourceManager.GetString("Application_Title_CM_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configurator.
        /// </summary>
        public static string Application_Title_Configurator_Short {
            get {
                return ResourceManager.GetString("Application_Title_Configurator_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Equipment Data.
        /// </summary>
        public static string Application_Title_ED_Short {
            get {
                return ResourceManager.GetString("Application_Title_ED_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIT Model Checker.
        /// </summary>
        public static string Application_Title_MC_Long {
            get {
                return ResourceManager.GetString("Application_Title_MC_Long", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Model Checker.
        /// </summary>
        public static string Application_Title_MC_Short {
            get {
                return ResourceManager.GetString("Application_Title_MC_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spatial Data.
        /// </summary>
        public static string Application_Title_SD_Short {
            get {
                return ResourceManager.GetString("Application_Title_SD_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standardized Data.
        /// </summary>
        public static string Application_Title_StD_Short {
            get {
                return ResourceManager.GetString("Application_Title_StD_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIT Toolset.
        /// </summary>
        public static string Application_ToolsetName {
            get {
                return ResourceManager.GetString("Application_ToolsetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configuration read from {0}.
        /// </summary>
        public static string DefaultText_Description {
            get {
                return ResourceManager.GetString("DefaultText_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string DefaultText_Error {
            get {
                return ResourceManager.GetString("DefaultText_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No groups defined.
        /// </summary>
        public static string DefaultText_NoGroupsDefined {
            get {
                return ResourceManager.GetString("DefaultText_NoGroupsDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No parameters defined.
        /// </summary>
        public static string DefaultText_NoParametersDefined {
            get {
                return ResourceManager.GetString("DefaultText_NoParametersDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No unit type defined.
        /// </summary>
        public static string DefaultText_NoUnitTypeDefined {
            get {
                return ResourceManager.GetString("DefaultText_NoUnitTypeDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string DefaultText_Unknown {
            get {
                return ResourceManager.GetString("DefaultText_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unsaved file.
        /// </summary>
        public static string DefaultText_UnsavedFile {
            get {
                return ResourceManager.GetString("DefaultText_UnsavedFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} (not a display unit).
        /// </summary>
        public static string Default_NotDisplayUnit {
            get {
                return ResourceManager.GetString("Default_NotDisplayUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No configuration could be read from the file..
        /// </summary>
        public static string Error_ConfigNotFound {
            get {
                return ResourceManager.GetString("Error_ConfigNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The configuration could not be read: {0}.
        /// </summary>
        public static string Error_ConfigReadFailed {
            get {
                return ResourceManager.GetString("Error_ConfigReadFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The classification database has not been set..
        /// </summary>
        public static string Error_DBNotSet {
            get {
                return ResourceManager.GetString("Error_DBNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not get the directory of {0}..
        /// </summary>
        public static string Error_GetDirectoryFailed {
            get {
                return ResourceManager.GetString("Error_GetDirectoryFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The directory or the shared parameter file is not valid..
        /// </summary>
        public static string Error_InvalidDirectoryOrSharedParameterFile {
            get {
                return ResourceManager.GetString("Error_InvalidDirectoryOrSharedParameterFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The instance value of a parameter setting is missing or not valid..
        /// </summary>
        public static string Error_InvalidInstanceValue {
            get {
                return ResourceManager.GetString("Error_InvalidInstanceValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not move to the next page: {0}.
        /// </summary>
        public static string Error_MoveToNextPageFailed {
            get {
                return ResourceManager.GetString("Error_MoveToNextPageFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not move to the next page.
        /// </summary>
        public static string Error_MoveToNextPageFailed_Title {
            get {
                return ResourceManager.GetString("Error_MoveToNextPageFailed_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not move to the previous page: {0}.
        /// </summary>
        public static string Error_MoveToPreviousPageFailed {
            get {
                return ResourceManager.GetString("Error_MoveToPreviousPageFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No shared parameter file is set..
        /// </summary>
        public static string Error_NoSharedParametersFile {
            get {
                return ResourceManager.GetString("Error_NoSharedParametersFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The parameter setting is not set..
        /// </summary>
        public static string Error_NullSetting {
            get {
                return ResourceManager.GetString("Error_NullSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A parameter of the configuration was not found in the shared parameter file..
        /// </summary>
        public static string Error_ParameterSettingParameterNotFound {
            get {
                return ResourceManager.GetString("Error_ParameterSettingParameterNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The database could not be read: {0}.
        /// </summary>
        public static string Error_ReadDBFailed_Description {
            get {
                return ResourceManager.GetString("Error_ReadDBFailed_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading the database failed.
        /// </summary>
        public static string Error_ReadDBFailed_Title {
            get {
                return ResourceManager.GetString("Error_ReadDBFailed_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The database path is relative, but no root path is known..
        /// </summary>
        public static string Error_RelativeDBPathWithNoRoot {
            get {
                return ResourceManager.GetString("Error_RelativeDBPathWithNoRoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The shared parameter file path is relative, but no root path is known..
        /// </summary>
        public static string Error_RelativeSPWithoutRootPath {
            get {
                return ResourceManager.GetString("Error_RelativeSPWithoutRootPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selecting a value from Standardized Data failed..
        /// </summary>
        public static string Error_SelectFromCMFailed {
            get {
                return ResourceManager.GetString("Error_SelectFromCMFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The setup failed: {0}.
        /// </summary>
        public static string Error_SetupFailed_Description {
            get {
                return ResourceManager.GetString("Error_SetupFailed_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setup failed.
        /// </summary>
        public static string Error_SetupFailed_Title {
            get {
                return ResourceManager.GetString("Error_SetupFailed_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The shared parameter file has not been set..
        /// </summary>
        public static string Error_SharedParameterFileNotSet {
            get {
                return ResourceManager.GetString("Error_SharedParameterFileNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The shared parameter file path has not been set..
        /// </summary>
        public static string Error_SharedParametersPathNotSet {
            get {
                return ResourceManager.GetString("Error_SharedParametersPathNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to About.
        /// </summary>
        public static string Label_About {
            get {
                return ResourceManager.GetString("Label_About", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to and.
        /// </summary>
        public static string Label_And {
            get {
                return ResourceManager.GetString("Label_And", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Area.
        /// </summary>
        public static string Label_Area {
            get {
                return ResourceManager.GetString("Label_Area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Areas.
        /// </summary>
        public static string Label_Areas {
            get {
                return ResourceManager.GetString("Label_Areas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Author.
        /// </summary>
        public static string Label_Author {
            get {
                return ResourceManager.GetString("Label_Author", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category.
        /// </summary>
        public static string Label_Category {
            get {
                return ResourceManager.GetString("Label_Category", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date.
        /// </summary>
        public static string Label_Date {
            get {
                return ResourceManager.GetString("Label_Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string Label_Description {
            get {
                return ResourceManager.GetString("Label_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}.
        /// </summary>
        public static string Label_DialogTitleFormat {
            get {
                return ResourceManager.GetString("Label_DialogTitleFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Element ID.
        /// </summary>
        public static string Label_ElementId {
            get {
                return ResourceManager.GetString("Label_ElementId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string Label_Error {
            get {
                return ResourceManager.GetString("Label_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Family.
        /// </summary>
        public static string Label_Family {
            get {
                return ResourceManager.GetString("Label_Family", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help.
        /// </summary>
        public static string Label_Help {
            get {
                return ResourceManager.GetString("Label_Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ID.
        /// </summary>
        public static string Label_ID {
            get {
                return ResourceManager.GetString("Label_ID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level.
        /// </summary>
        public static string Label_Level {
            get {
                return ResourceManager.GetString("Label_Level", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string Label_Name {
            get {
                return ResourceManager.GetString("Label_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string Label_No {
            get {
                return ResourceManager.GetString("Label_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number.
        /// </summary>
        public static string Label_Number {
            get {
                return ResourceManager.GetString("Label_Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options.
        /// </summary>
        public static string Label_Options {
            get {
                return ResourceManager.GetString("Label_Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Room.
        /// </summary>
        public static string Label_Room {
            get {
                return ResourceManager.GetString("Label_Room", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rooms.
        /// </summary>
        public static string Label_Rooms {
            get {
                return ResourceManager.GetString("Label_Rooms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save changes?.
        /// </summary>
        public static string Label_SaveChangesTitle {
            get {
                return ResourceManager.GetString("Label_SaveChangesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setup.
        /// </summary>
        public static string Label_Setup {
            get {
                return ResourceManager.GetString("Label_Setup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string Label_Title {
            get {
                return ResourceManager.GetString("Label_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        public static string Label_Type {
            get {
                return ResourceManager.GetString("Label_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update.
        /// </summary>
        public static string Label_Update {
            get {
                return ResourceManager.GetString("Label_Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        public static string Label_Value {
            get {
                return ResourceManager.GetString("Label_Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Label_Yes {
            get {
                return ResourceManager.GetString("Label_Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete.
        /// </summary>
        public static string ProgressSteps_Complete {
            get {
                return ResourceManager.GetString("ProgressSteps_Complete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing.
        /// </summary>
        public static string ProgressSteps_Initializing {
            get {
                return ResourceManager.GetString("ProgressSteps_Initializing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setup Families.
        /// </summary>
        public static string Ribbon_CommandName_SetupFamilies {
            get {
                return ResourceManager.GetString("Ribbon_CommandName_SetupFamilies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save the configuration.
        /// </summary>
        public static string Title_ConfigSaveLocation {
            get {
                return ResourceManager.GetString("Title_ConfigSaveLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose a save location.
        /// </summary>
        public static string Title_SaveLocation {
            get {
                return ResourceManager.GetString("Title_SaveLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a configuration.
        /// </summary>
        public static string Title_SelectConfiguration {
            get {
                return ResourceManager.GetString("Title_SelectConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a shared parameter file.
        /// </summary>
        public static string Title_SelectSharedParameters {
            get {
                return ResourceManager.GetString("Title_SelectSharedParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Browse for an Equipment Data configuration file.
        /// </summary>
        public static string Tooltip_ED_Start {
            get {
                return ResourceManager.GetString("Tooltip_ED_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Browse for a Spatial Data configuration file.
        /// </summary>
        public static string Tooltip_SD_Start {
            get {
                return ResourceManager.GetString("Tooltip_SD_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add extensible storage for {0}.
        /// </summary>
        public static string TransactionName_AddExtensible {
            get {
                return ResourceManager.GetString("TransactionName_AddExtensible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set configuration path.
        /// </summary>
        public static string TransactionName_SetConfigPath {
            get {
                return ResourceManager.GetString("TransactionName_SetConfigPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set extensible storage.
        /// </summary>
        public static string TransactionName_SetExtensible {
            get {
                return ResourceManager.GetString("TransactionName_SetExtensible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The operation failed.
        /// </summary>
        public static string Warning_FailedTitle {
            get {
                return ResourceManager.GetString("Warning_FailedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file is not valid.
        /// </summary>
        public static string Warning_InvalidFileTitle {
            get {
                return ResourceManager.GetString("Warning_InvalidFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The link could not be opened.
        /// </summary>
        public static string Warning_LinkError {
            get {
                return ResourceManager.GetString("Warning_LinkError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The shared parameter file could not be read: {0}.
        /// </summary>
        public static string Warning_ReadSharedParametersFailed_Detail {
            get {
                return ResourceManager.GetString("Warning_ReadSharedParametersFailed_Detail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading the shared parameter file failed.
        /// </summary>
        public static string Warning_ReadSharedParametersFailed_Main {
            get {
                return ResourceManager.GetString("Warning_ReadSharedParametersFailed_Main", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web site could not be opened..
        /// </summary>
        public static string Warning_SiteOpeningError {
            get {
                return ResourceManager.GetString("Warning_SiteOpeningError", resourceCulture);
            }
        }
    }
}
