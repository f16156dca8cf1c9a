using JALRANIX.BIT.Common.API;
using System.Windows.Media;

namespace JALRANIX.BIT.ModelChecker.Core.Wizard
{
    /// <summary>One answer of a question page: its button, the page it leads to and what it hands on.</summary>
    public class Option : NotifyBase
    {
        private string _primaryText;

        public string NextPageId { get; set; }

        public string PrimaryText
        {
            get => _primaryText;
            set
            {
                _primaryText = value;
                OnPropertyChanged();
            }
        }

        public string DescriptionText { get; set; }

        public ImageSource ButtonImage { get; set; }

        /// <summary>The answer; also handed to the next page when it is a room/space choice or NamingArgs.</summary>
        public object AnswerArgs { get; set; }

        /// <summary>True where choosing this option adds the "instances only" filter.</summary>
        public bool GenerateInstanceFilter { get; set; }

        /// <summary>The room or space chosen earlier (page E220), set through SetRoomOrSpace.</summary>
        public WizardEnums.RoomSpaceOptions RoomSpaceOption { get; private set; }

        /// <summary>
        /// Applies the room/space choice: the text's &lt;RoomOrSpace&gt; is filled in, naming args for a
        /// room name the space instead, and an option with no answer of its own hands the choice on.
        /// </summary>
        public void SetRoomOrSpace(WizardEnums.RoomSpaceOptions roomOrSpace)
        {
            RoomSpaceOption = roomOrSpace;
            PrimaryText = PrimaryText?.Replace("<RoomOrSpace>", roomOrSpace == WizardEnums.RoomSpaceOptions.Room ? "room" : "space");
            if (AnswerArgs is NamingArgs args && (args.ObjectType == WizardEnums.NamingObjectTypes.Room || args.ObjectType == WizardEnums.NamingObjectTypes.Space))
            {
                args.ObjectType = roomOrSpace == WizardEnums.RoomSpaceOptions.Room ? WizardEnums.NamingObjectTypes.Room : WizardEnums.NamingObjectTypes.Space;
            }
            else if (AnswerArgs == null)
            {
                AnswerArgs = roomOrSpace;
            }
        }
    }
}
