namespace JALRANIX.BIT.EquipmentData.Core.TraceManager
{
    /// <summary>
    /// Names the trace source of the Equipment Data views.
    /// </summary>
    public static class Trace
    {
        public static string Source => "BIT.EquipmentData.Core";
    }
}
