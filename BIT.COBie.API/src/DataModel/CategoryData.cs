using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// Whether the elements of one Revit category are placed in rooms or in spaces.
    /// </summary>
    public class CategoryData : NotifyBase
    {
        private bool _asRoom;

        public CategoryData(string name, int bicId, string bicName, Enums.RoomOptionTypes defaultOption, Enums.RoomOptionTypes allMepOption, Enums.RoomOptionTypes mepRunOption)
        {
            this.Name = name;
            this.BicId = bicId;
            this.BicName = bicName;
            this.DefaultOption = defaultOption;
            this.AllMepOption = allMepOption;
            this.MepRunOption = mepRunOption;
            _asRoom = defaultOption == Enums.RoomOptionTypes.Room;
        }

        public string Name { get; }
        public int BicId { get; }
        /// <summary>
        /// The OST_ name of the category.
        /// </summary>
        public string BicName { get; }
        /// <summary>
        /// The option of the category in the default setting.
        /// </summary>
        public Enums.RoomOptionTypes DefaultOption { get; }
        /// <summary>
        /// The option of the category when all MEP elements are placed in spaces.
        /// </summary>
        public Enums.RoomOptionTypes AllMepOption { get; }
        /// <summary>
        /// The option of the category when MEP runs are placed in spaces.
        /// </summary>
        public Enums.RoomOptionTypes MepRunOption { get; }

        public bool AsRoom
        {
            get { return _asRoom; }
            set
            {
                if (_asRoom == value) { return; }
                _asRoom = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(RoomOption));
            }
        }

        public Enums.RoomOptionTypes RoomOption
        {
            get { return _asRoom ? Enums.RoomOptionTypes.Room : Enums.RoomOptionTypes.Space; }
            set { this.AsRoom = value == Enums.RoomOptionTypes.Room; }
        }

        public CategoryData Clone()
        {
            return new CategoryData(this.Name, this.BicId, this.BicName, this.DefaultOption, this.AllMepOption, this.MepRunOption) { AsRoom = this.AsRoom };
        }
    }
}
