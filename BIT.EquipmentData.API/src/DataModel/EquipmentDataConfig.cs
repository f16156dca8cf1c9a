using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.StandardizedData.API.DataModel;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using SharedParameterData = JALRANIX.BIT.Common.API.DataModel.SharedParameterData;
using System.Collections.Generic;

namespace JALRANIX.BIT.EquipmentData.API.DataModel
{
    /// <summary>
    /// A class representing the EquipmentData configuration.
    /// </summary>
    public class EquipmentDataConfig
    {
        /// <summary>
        /// The given short title of the configuration.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// The given author of the configuration.
        /// </summary>
        public string Author { get; set; }
        /// <summary>
        /// The given description of the configuration.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// The specified image path attached to the configuration.
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// The file path of the configuration.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The shared parameter file information.
        /// </summary>
        public SharedParameterFileData SharedParameterFile { get; set; }
        /// <summary>
        /// The sub-category parameter definition.
        /// </summary>
        public SharedParameterData SubcategoryParameter { get; set; }
        /// <summary>
        /// Whether the sub-category parameter should be an instance of not.
        /// </summary>
        public bool SubCategoryParameterIsInstance { get; set; }
        /// <summary>
        /// How the value usage should be set.
        /// </summary>
        public Common.API.Enums.ClassificationValueUseTypes SubcategoryUseType { get; set; }
        /// <summary>
        /// The string to use to concatenate the levels of the selected standard in generating a string for the sub-category parameter.
        /// </summary>
        public string ConcatenationString { get; set; }
        /// <summary>
        /// The sub-category parameter group.
        /// </summary>
        public RevitParameterGroupData SubcategoryGroup { get; set; }

        /// <summary>
        /// The classification database selected.
        /// </summary>
        public ClassificationDatabase ClassificationDatabase { get; set; }
        /// <summary>
        /// The classification system selected.
        /// </summary>
        public ClassificationSystem SelectedSystem { get; set; }
        /// <summary>
        /// The other paramters defined.
        /// </summary>
        public List<ParameterSetting> OtherParameters { get; set; }

        /// <summary>
        /// Basic constructor for <see cref="EquipmentDataConfig"/>.
        /// </summary>
        /// <param name="filePath">The full path to the as read file.</param>
        public EquipmentDataConfig(string filePath = null)
        {
            // The path may be null for a configuration not yet read from or saved to a file;
            // nothing here checks it.
            FilePath = filePath;
            // OtherParameters starts as an empty list so callers can add settings without a null
            // check; a setter can still replace it with null.
            OtherParameters = new List<ParameterSetting>();
        }
    }
}
