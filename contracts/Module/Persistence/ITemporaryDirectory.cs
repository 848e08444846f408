using System;

namespace Melmedex.Artemis.Module.Contracts.Persistence
{
    /// <summary>
    /// A temporary folder, removed on dispose.
    /// </summary>
    public interface ITemporaryDirectory : IDisposable
    {
        /// <summary>
        /// The full path of the folder.
        /// </summary>
        string Path { get; }
    }
}
