/*
 * Builds a SettingsConfiguration from an XML settings file by reading the Title, Author,
 * Description, Image and Date attributes of the first COBieData element. It then fills in
 * fallbacks: a missing or unreadable date becomes the file's last write time, an empty title
 * becomes the file name, and an empty author or description becomes a localized unknown text.
 */
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.Common.API.Localization;
using System;
using System.IO;
using System.Xml;

namespace JALRANIX.BIT.COBie.Core
{
    public static class UIUtility
    {
        /// <summary>
        /// The whole file is read into memory and parsed before anything else, and errors from
        /// reading or loading the XML are not caught here, so they reach the caller.
        /// </summary>
        public static SettingsConfiguration GetSettingsConfiguration(string filePath)
        {
            //Open and Load
            string settingsContent = File.ReadAllText(filePath);
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(settingsContent);

            //Create data model
            SettingsConfiguration setting = new SettingsConfiguration { FilePath = filePath };

            // Get general properties from first COBieData element
            XmlNode cobieDataNode = xDoc.GetElementsByTagName("COBieData")[0];

            // Get Title attribute
            XmlAttribute titleAttr = cobieDataNode.Attributes?["Title"];
            if (titleAttr != null)
            {
                setting.Title = titleAttr.Value;
            }

            // Get Author attribute
            XmlAttribute authorAttr = cobieDataNode.Attributes?["Author"];
            if (authorAttr != null)
            {
                setting.Author = authorAttr.Value;
            }

            // Get Description attribute
            XmlAttribute descAttr = cobieDataNode.Attributes?["Description"];
            if (descAttr != null)
            {
                setting.Description = descAttr.Value;
            }

            // Get Image attribute
            XmlAttribute imageAttr = cobieDataNode.Attributes?["Image"];
            if (imageAttr != null)
            {
                setting.ImagePath = imageAttr.Value;
            }

            // Get Date attribute
            XmlAttribute dateAttr = cobieDataNode.Attributes?["Date"];
            if (dateAttr != null)
            {
                // A Date value that fails to parse is stored as DateTime.MinValue, so the check
                // below treats it like an absent date and replaces it.
                setting.Date = DateTime.TryParse(dateAttr.Value, out DateTime parsedDate)
                    ? parsedDate
                    : DateTime.MinValue;
            }

            // Set the date
            if (setting.Date == DateTime.MinValue)
            {
                // LastWriteTime is in local time, so a fallback date reflects the machine running
                // this code.
                setting.Date = new FileInfo(filePath).LastWriteTime;
            }

            // Ensure there are some defaults if still blank
            if (string.IsNullOrEmpty(setting.Title))
            {
                // An attribute present but empty also counts as blank, so for example
                // "settings/Default.xml" gets the title "Default".
                setting.Title = Path.GetFileNameWithoutExtension(filePath);
            }

            // The image path has no fallback and stays as read, possibly unset.
            if (string.IsNullOrEmpty(setting.Author))
            {
                setting.Author = CommonResources.DefaultText_Unknown;
            }

            if (string.IsNullOrEmpty(setting.Description))
            {
                setting.Description = CommonResources.DefaultText_Unknown;
            }

            return setting;
        }
    }
}
