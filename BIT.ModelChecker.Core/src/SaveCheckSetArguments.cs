/*
 * Pairs a CheckSet with a flag asking that the window stay open.
 */
using JALRANIX.BIT.ModelChecker.API.DataModel;

namespace JALRANIX.BIT.ModelChecker.Core
{
    public class SaveCheckSetArguments
    {
        public bool CancelWindowClose { get; set; }

        public CheckSet CheckSet { get; set; }
    }
}
