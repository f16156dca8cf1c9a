using JetBrains.Annotations;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using System.Xml;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Service for reading and storing checkset values in a variety of formats
    /// </summary>
    public interface ICheckSetService
    {
        /// <summary>
        /// Opens a checkset file from XML and returns a checkset object based on the file.
        /// </summary>
        /// <remarks>
        /// Faults if the checkset is malformatted.
        /// </remarks>
        [NotNull]
        CheckSet GetCheckSet(
            [NotNull] 
            string filePath);

        /// <summary>
        /// Opens a checkset from XML and returns a checkset object based on the file.
        /// </summary>
        /// <remarks>
        /// Faults if the checkset is malformatted.
        /// </remarks>
        [NotNull]
        CheckSet GetCheckSet(
            [NotNull] 
            XmlDocument xDoc);

        /// <summary>
        /// Saves a checkset object to an XML file with the specified filename, or the target filename of the object if not provided.
        /// </summary>
        void SaveCheckSet(
            [NotNull] CheckSet checkSet,
            [CanBeNull] string filePath = null);

        /// <summary>
        /// Converts a checkset object to a serialized XML document
        /// </summary>
        [NotNull]
        XmlDocument GetXml(
            [NotNull] 
            CheckSet checkSet);

        /// <summary>
        /// Makes a deep copy of the provided object
        /// </summary>
        [NotNull]
        CheckSet CloneCheckSet(
            [NotNull] 
            CheckSet original);
    }
}
