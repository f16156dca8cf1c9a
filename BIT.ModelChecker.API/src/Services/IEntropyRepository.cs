using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// A simple service for storing and retrieving entropy.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    internal interface IEntropyRepository
    {
        /// <summary>
        /// Retrieves the entropy used to encrypt at-rest data.
        /// </summary>
        [NotNull]
        byte[] GetEntropy();
    }
}
