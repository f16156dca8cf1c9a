namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
    /// <summary>
    /// The fixed entropy with which the stored login is encrypted.
    /// </summary>
    internal class EntropyRepository : IEntropyRepository
    {
        private static readonly byte[] _entropy = { 0x42, 0x49, 0x54, 0x2D, 0x4D, 0x43, 0x2D, 0x61, 0x76, 0x74, 0x2D, 0x31, 0x39, 0x07, 0x5A, 0xC3 };

        public byte[] GetEntropy() => (byte[])_entropy.Clone();
    }
}
