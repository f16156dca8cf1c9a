using System.ComponentModel;
using System.Xml;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.DataModel.PrebuiltChecks
{
    /// <summary>
    /// Options for a prebuilt check that round-trip through checkset XML. DeserializeFromXml fills
    /// this existing instance instead of returning a new one, and Clone gives an independent deep
    /// copy.
    /// </summary>
    public interface IPrebuiltOptions
    {
        /// <summary>
        ///     Creates a deep copy of the item
        /// </summary>
        IPrebuiltOptions Clone();

        /// <summary>
        ///     Creates a serialized Xml object representing the item
        /// </summary>
        [NotNull]
        XmlElement SerializeToXml(
            [NotNull]
            XmlDocument xDoc,
            [Localizable(false)] string nodeName);

        /// <summary>
        ///     Updates an existing object based on the values in the option node
        /// </summary>
        void DeserializeFromXml(
            [NotNull]
            XmlElement optionsNode);
    }
}
