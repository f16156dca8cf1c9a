/*
 * Defines a single parameterless entry point for starting an automation run.
 */
namespace JALRANIX.BIT.ModelChecker.Revit.API.Services
{
  public interface IAutomationHandler
  {
    void RunAutomation();
  }
}
