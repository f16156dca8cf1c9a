/*
 * Describes a Revit element found by a check; only Value raises a change notification, and the
 * debugger shows an instance as "Category : Name".
 */
using System.Diagnostics;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    [DebuggerDisplay("{CategoryName} : {Name}")]
    public class ElementDataRevit : ElementData
    {
        public int ID { get; set; }

        public string FamilyName { get; set; }
        public string TypeName { get; set; }
        public string CategoryName { get; set; }
        /// <summary>
        /// CheckResult sorts by the property names "Name" or "Value" depending on its list mode, so
        /// these names must stay as they are.
        /// </summary>
        public string Name { get; set; }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        private string _value = string.Empty;

        public ElementDataRevit()
        {
            ItemsCount = 1;
        }

        public ElementDataRevit Clone()
        {
            return MemberwiseClone() as ElementDataRevit;
        }
    }
}
