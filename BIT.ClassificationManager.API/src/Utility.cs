#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using JALRANIX.BIT.ClassificationManager.API.DataModel;

#endregion

// ReSharper disable once CheckNamespace
namespace JALRANIX.BIT.ClassificationManager.API
{
    public static class Utility
    {
        public static readonly Dictionary<int, string> CategoryIdMap = new Dictionary<int, string>();

        /// <summary>
        ///     Categories with children must match the category ID or have a valid child
        /// </summary>
        /// <param name="x">Category to check</param>
        /// <param name="catFilter">Category ID to filter</param>
        public static bool MeetsFilter(ValueEntry x, int catFilter)
        {
            if (x == null) throw new ArgumentNullException(nameof(x));
            // A catFilter of -1 means no filter. A parent passes when any descendant matches, so
            // the tree keeps the path down to matching children.
            return catFilter == -1 || x.CategoryId == catFilter || x.Children.Any(ve => MeetsFilter(ve, catFilter));
        }

        public static bool MeetsSearchFilter(ValueEntry x, int catFilter, string searchTerm)
        {
            if (x == null) throw new ArgumentNullException(nameof(x));
            //Check that the user has typed something
            if (string.IsNullOrEmpty(searchTerm) || (catFilter != -1 && x.CategoryId != catFilter))
            {
                return false;
            }

            // Words are split on spaces and any one word is enough, case-insensitive; "wall
            // door" matches "Door frame". Empty words are left out.
            return searchTerm.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Any(s => x.Display.ToLower().Contains(s.ToLower()));
        }

        public static Uri GetImagePath(Enums.IconTypes iconType, Enums.SystemFunctions function)
        {
            string value;
            switch (function)
            {
                case Enums.SystemFunctions.Contact:
                    value = $"Icon_Sidebar_Contact_{iconType}.png";
                    break;
                case Enums.SystemFunctions.Facility:
                    value = $"Icon_Sidebar_Facility_{iconType}.png";
                    break;
                case Enums.SystemFunctions.Space:
                    value = $"Icon_Sidebar_Spaces_{iconType}.png";
                    break;
                case Enums.SystemFunctions.Element:
                    value = $"Icon_Sidebar_Components_{iconType}.png";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(function), function, null);
            }

            // Pack URI into the resources of the Core assembly, so the image files must be
            // compiled there under Images with these exact names.
            return new Uri(@"pack://application:,,,/BIT.ClassificationManager.Core;component/Images/" + value);
        }

        public static Uri GetImagePath(Enums.IconTypes iconType, Enums.GenericTabs tab)
        {
            string value;
            switch (tab)
            {
                case Enums.GenericTabs.Options:
                    // The enum name becomes part of the file name, e.g. Active gives
                    // "Icon_Sidebar_Options_Active.png".
                    value = $"Icon_Sidebar_Options_{(iconType)}.png";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(tab), tab, null);
            }

            return new Uri(@"pack://application:,,,/BIT.ClassificationManager.Core;component/Images/" + value);
        }

        /// <summary>
        /// The icon of a database tab, e.g. "Icon_Sidebar_OmniClass_Active.png"; a database that is
        /// not built in, such as the pick list, has the pick-list icon.
        /// </summary>
        public static Uri GetImagePath(Enums.IconTypes iconType, Common.API.Enums.BuiltInDatabases db)
        {
            string name = db == Common.API.Enums.BuiltInDatabases.None ? "PickList" : db.ToString();
            return new Uri(@"pack://application:,,,/BIT.ClassificationManager.Core;component/Images/Icon_Sidebar_" + name + $"_{iconType}.png");
        }

        /// <summary>
        /// Returns only leaf entries, depth first: leaves of this level first, then leaves of each
        /// parent in order. An empty input gives an empty list.
        /// </summary>
        public static List<ValueEntry> GetLowestLevelValues(IEnumerable<ValueEntry> parents)
        {
            var parentList = parents.ToList();
            var values = parentList.Where(x => !x.Children.Any()).ToList();
            foreach (var parent in parentList.Where(x => x.Children.Any()))
            {
                var childValues = GetLowestLevelValues(parent.Children.ToList());
                if (childValues.Any()) values.AddRange(childValues);
            }

            return values;
        }
    }
}
