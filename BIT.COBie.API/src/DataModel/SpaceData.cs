using System.Diagnostics;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// A room or space of the model, as the zone manager lists it.
    /// </summary>
    [DebuggerDisplay("{" + nameof(Number) + "} {" + nameof(Name) + "}")]
    public class SpaceData
    {
        public SpaceData(string name, string number)
        {
            this.Name = name;
            this.Number = number;
        }

        public string Name { get; }
        public string Number { get; }
        /// <summary>
        /// The element's UniqueId.
        /// </summary>
        public string ID { get; set; }
        public int LevelID { get; set; }
        public bool IsRoom { get; set; }
        /// <summary>
        /// Whether the element is placed and bounded (its area is above 0).
        /// </summary>
        public bool HasValidOutline { get; set; }
    }
}
