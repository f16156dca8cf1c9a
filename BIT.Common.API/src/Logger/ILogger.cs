/*
 * A logging contract with two AddLine overloads: one records the calling member automatically, the
 * other takes a module code.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JALRANIX.BIT.Common.API.Logger
{
    public interface ILogger
    {
        void AddLine([Localizable(false)]string txt, bool flush = true, [CallerMemberName]string callerMember = "");
        void AddLine([Localizable(false)]string txt, [Localizable(false)]string moduleCode, bool flush = true);
    }
}
