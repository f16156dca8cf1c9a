/*
 * Declares a validation pass over a whole contact collection that returns nothing to the caller.
 */
using System.Collections.Generic;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.API.Services
{
    public interface IContactValidator
    {
        void DoContactValidation(IEnumerable<Contact> allContacts);
    }
}
