/*
 * Declares a yes-or-no check of whether a contact field is required.
 */
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.API.Services
{
    public interface IFieldRequirementService
    {
        bool IsFieldRequired(ContactField field);
    }
}
