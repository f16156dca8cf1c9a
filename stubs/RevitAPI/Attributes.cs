// Stand-in for Revit's add-in attributes (RevitAPI.dll).
using System;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual,
        ReadOnly
    }

    public enum RegenerationOption
    {
        Manual
    }

    public enum JournalingMode
    {
        UsingCommandData,
        NoCommandData
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) => Mode = mode;
        public TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) => Option = option;
        public RegenerationOption Option { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class JournalingAttribute : Attribute
    {
        public JournalingAttribute(JournalingMode mode) => Mode = mode;
        public JournalingMode Mode { get; }
    }
}
