using System.Xml;

namespace JALRANIX.BIT.COBie.API.Services
{
    /// <summary>
    /// Low-level interface for manipulating sequences of bytes (streams) from storage i.e. serialized XML data
    /// </summary>
    /// <remarks>Clients that need to write data should call this interface.</remarks>
    public interface IDataRepository
    {
        /// <summary>
        /// Settings and zone data are stored as separate XML documents.
        /// </summary>
        void SaveSettingsData(XmlDocument data);
        XmlDocument GetSettingsData();

        /// <summary>
        /// Zone data is kept apart from settings, each with its own save and load pair.
        /// </summary>
        void SaveZoneData(XmlDocument data);
        XmlDocument GetZoneData();
    }
}
