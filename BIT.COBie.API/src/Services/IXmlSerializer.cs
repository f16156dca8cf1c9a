/*
 * Declares the conversion of contacts, settings and a parameter map into one XmlDocument, and
 * separate methods that read each of them back from a document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using JALRANIX.BIT.COBie.API.DataModel;


namespace JALRANIX.BIT.COBie.API.Services
{
    public interface IXmlSerializer
    {
        /// <summary>
        /// Title, author, description, image path and date are optional and default to null when
        /// omitted.
        /// </summary>
        XmlDocument SerializeData(ContactDialogVM contacts, SettingManager settings, ParameterMap parameterMap,
            string title = null, string author = null,
            string description = null, string imagePath = null, DateTime? date = null);

        ContactDialogVM DeSerializeContacts(XmlDocument doc);
        ParameterMap DeSerializeParameterMap(XmlDocument doc);

        /// <summary>
        /// Unlike the other two readers, reading settings needs the attribute template as well as
        /// the document.
        /// </summary>
        SettingManager DeSerializeSettings(XmlDocument doc,
            IEnumerable<CategoryParameterData> attributeTemplate);
    }
}
