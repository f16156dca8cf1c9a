/*
 * Carries the view's answer to whether any input field is invalid.
 */
namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    internal class UIValidationArgs
    {
        public bool HasInvalidFields { get; set; }
    }
}
