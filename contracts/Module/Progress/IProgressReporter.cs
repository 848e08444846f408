using Melmedex.Artemis.Contracts.Data;

namespace Melmedex.Artemis.Module.Contracts.Progress
{
    /// <summary>
    /// Reports the progress of an operation to the clients.
    /// </summary>
    /// <typeparam name="T">The progress DTO.</typeparam>
    public interface IProgressReporter<T> where T : ArtemisDto
    {
        /// <summary>
        /// Reports the progress.
        /// </summary>
        /// <param name="progress">The progress.</param>
        void Report(T progress);
    }
}
