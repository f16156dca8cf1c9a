using System;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.ClassificationManager.API
{
    public static class Enums
    {
        /// <summary>
        /// The numeric values are explicit, so reordering members does not change values that may
        /// already be stored.
        /// </summary>
        public enum CobieParameterType
        {
            /// <summary>
            ///     Maps to COBie.Type.[Component]
            /// </summary>
            TypeCategory = 0,

            /// <summary>
            ///     Maps to COBie.Component.System
            /// </summary>
            SystemCategory = 1,

            /// <summary>
            ///     Maps to COBie.Facility.[Component]
            /// </summary>
            FacilityCategory = 2,

            /// <summary>
            ///     Maps to COBie.Space.[Component]
            /// </summary>
            SpaceCategory = 3,

            // Names that Standardized Data's callers give the same values
            Component = TypeCategory,
            System = SystemCategory,
            Space = SpaceCategory,
            // The project information, which is the COBie facility
            Type = FacilityCategory,

            // Names that the older Classification Manager's Revit services (BIT.ClassificationManager.Revit.API)
            // give the same values
            Universal = TypeCategory,
            Project = FacilityCategory
        }

        public enum GenericTabs
        {
            Options = 0
        }

        public enum IconTypes
        {
            Active = 0,
            Inactive = 1,
            Unavailable = 2,
            Disabled = Unavailable
        }

        /// <summary>
        /// Invalid is the last member; GetImagePath throws for it, while GetDisplayFunction returns
        /// error text.
        /// </summary>
        public enum SystemFunctions
        {
            Contact = 0,
            Facility = 1,
            Space = 2,
            Element = 3,
            Invalid = 4,

            // Names that Standardized Data's callers give the same values
            Contacts = Contact,
            ContactFunction = Contact,
            OmniClass = Facility,
            Levels = Facility,
            ProjectFunction = Facility,
            Spaces = Space,
            Rooms = Space,
            RoomAreaFunction = Space,
            Products = Element,
            Component = Element,
            FamilyFunction = Element,
            InternalFunction = Invalid,
            // No sheet has it, so no group is made for it
            Family = Invalid,

            // Names that the older Classification Manager views (BIT.ClassificationManager.Core) give the same values
            Zone = Facility,
            Unknown = Invalid,

            // Names that the older Classification Manager's Revit services (BIT.ClassificationManager.Revit.API)
            // give the same values
            None = Contact,
            Project = Facility
        }

        /// <summary>
        /// Any value without a tab name, including Invalid, falls to the shared error text instead
        /// of throwing, so callers always get a displayable string.
        /// </summary>
        public static string GetDisplayFunction(this SystemFunctions function)
        {
            switch (function)
            {
                case SystemFunctions.Contact:
                    return CMResources.TabName_Contact;
                case SystemFunctions.Facility:
                    return CMResources.TabName_Facility;
                case SystemFunctions.Space:
                    return CMResources.TabName_Space;
                case SystemFunctions.Element:
                    return CMResources.TabName_Element;
                default:
                    return CommonResources.DefaultText_Error;
            }
        }

        /// <summary>
        /// Custom is the template written by CreateDefaultDB from the embedded custom workbook.
        /// </summary>
        public enum TemplateTypes
        {
            US = 0,
            UK = 1,
            Custom = 2
        }
    }
}
