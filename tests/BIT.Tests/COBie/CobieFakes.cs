/*
 * Fake Revit-side services for the COBie API tests. FakeCategories gives each OST_ name a negative
 * id in the order the names are first asked for and maps ids back to names, so every other member
 * builds on that list. FakeModelStore keeps the settings XML in memory, keeps no zone data, and
 * builds its default settings and door parameters from the same FakeCategories.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using JALRANIX.BIT.COBie.API;
using JALRANIX.BIT.COBie.API.DataModel;
using JALRANIX.BIT.COBie.API.Services;

namespace BIT.Tests.COBie
{
    /// <summary>
    /// The Revit side that the COBie Revit API (BIT.COBie.Revit.API) gives BIT.COBie.API: category ids by OST_ name,
    /// the model's stored settings and its categories.
    /// </summary>
    internal class FakeCategories : IBuiltInCategoryService, ICategoryDataService
    {
        /// <summary>
        /// Position in this list decides a name's id, so the list must only grow.
        /// </summary>
        private readonly List<string> _names = new List<string>();

        /// <summary>
        /// The first name requested gets -2000000, the second -2000001; asking again returns the
        /// same id. For example, "OST_Doors" then "OST_Rooms" give -2000000 and -2000001.
        /// </summary>
        public int GetBuiltInCategoryId(string name)
        {
            if (!_names.Contains(name)) { _names.Add(name); }
            return -2000000 - _names.IndexOf(name);
        }

        /// <summary>
        /// Inverse of the id formula: -2000001 gives index 1. An id never handed out falls outside
        /// the list and the List indexer throws.
        /// </summary>
        public string GetBuiltInCategoryName(int id) => _names[-2000000 - id];
        public bool IsCategoryIdValid(int id) => true;
        public IEnumerable<int> GetFabricationCategoryIds() => new int[0];
        public IEnumerable<int> GetVersionSpecificCategories(string mappingBaseParameterName) => new int[0];

        /// <summary>
        /// Two categories, doors and duct terminals, registered on demand, each with the room
        /// options Room, Space, Room.
        /// </summary>
        public IEnumerable<CategoryData> GetCategories() =>
            new[] { "OST_Doors", "OST_DuctTerminal" }.Select(x => GetCategoryDataById(GetBuiltInCategoryId(x), Enums.RoomOptionTypes.Room, Enums.RoomOptionTypes.Space, Enums.RoomOptionTypes.Room));

        public CategoryData GetInvalidCategoryData(Enums.RoomOptionTypes d, Enums.RoomOptionTypes a, Enums.RoomOptionTypes m) => new CategoryData("?", -1, "INVALID", d, a, m);
        public CategoryData GetCategoryDataByName(string bicName, Enums.RoomOptionTypes d, Enums.RoomOptionTypes a, Enums.RoomOptionTypes m) => GetCategoryDataById(GetBuiltInCategoryId(bicName), d, a, m);
        public CategoryData GetCategoryDataById(int bicId, Enums.RoomOptionTypes d, Enums.RoomOptionTypes a, Enums.RoomOptionTypes m)
        {
            var name = GetBuiltInCategoryName(bicId);
            // The display name drops the prefix: "OST_Doors" becomes "Doors".
            return new CategoryData(name.Replace("OST_", ""), bicId, name, d, a, m);
        }
    }

    internal class FakeModelStore : IDataRepository, IDefaultSettingsService, ICategoryParameterDataService
    {
        private readonly FakeCategories _categories;
        public FakeModelStore(FakeCategories categories) { _categories = categories; }

        /// <summary>
        /// Null until the first save, so a fresh store hands the settings service no stored data.
        /// </summary>
        public XmlDocument Settings { get; private set; }
        public void SaveSettingsData(XmlDocument data) => Settings = data;
        public XmlDocument GetSettingsData() => Settings;
        /// <summary>
        /// Zone data is discarded and never read back.
        /// </summary>
        public void SaveZoneData(XmlDocument data) { }
        public XmlDocument GetZoneData() => null;

        public ContactDialogVM GetDefaultContacts() => new ContactDialogVM();
        public SettingManager GetDefaultSettings(IEnumerable<CategoryParameterData> attributeTemplate)
        {
            // Default settings list the two fake categories, and each attribute template entry is
            // cloned before being added.
            var s = new SettingManager(new System.Collections.ObjectModel.ObservableCollection<CategoryData>(_categories.GetCategories()));
            s.Attributes.AddRange(attributeTemplate.Select(x => x.Clone()));
            return s;
        }
        public ParameterMap GetDefaultParameterMap() => new ParameterMap();

        /// <summary>
        /// The doors carry an instance parameter "Fire Rating" and a type parameter "Cost".
        /// </summary>
        public List<CategoryParameterData> GetParameterData(IEnumerable<ParameterMapping> mappings)
        {
            // The mappings argument is not used; the same doors category is returned on every
            // call.
            var doors = new CategoryParameterData(_categories.GetBuiltInCategoryId("OST_Doors"), "OST_Doors") { CatName = "Doors" };
            doors.ParamLists[0].Params.Add(new ParamData { ParamName = "Cost" });
            doors.ParamLists[1].Params.Add(new ParamData { ParamName = "Fire Rating", IsInstance = true });
            return new List<CategoryParameterData> { doors };
        }
    }
}
